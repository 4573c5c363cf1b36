using LayersAppV3.Core.Localization;
using LayersAppV3.Core.Logic.Interfaces;
using LayersAppV3.Core.Service;
using LayersDTO;
using System.Threading.Tasks;

namespace LayersAppV3.Core.Logic
{
    /// <summary>
    /// Sends a user's report about a layer or page; the report carries the email only when the
    /// user did not choose to stay anonymous.
    /// </summary>
    public class ReportLogic : BaseLogic, IReportLogic
    {
        private readonly ISpacetimeService _service;

        public ReportLogic(ITranslator translator, IServiceDataContext context) : base(translator)
        {
            _service = context.GetLayersService();
        }

        public async Task SendReport(ReportDto reportDto)
        {
            await PerformServiceCall(() => _service.Report(reportDto));
        }
    }
}
