/*
 * Contract for submitting a single ReportDto asynchronously.
 */
using LayersDTO;
using System.Threading.Tasks;

namespace LayersAppV3.Core.Logic.Interfaces
{
    public interface IReportLogic
    {
        Task SendReport(ReportDto reportDto);
    }
}
