/*
 * Contract that lets the user pick a contact and returns a string.
 */
using System.Threading.Tasks;

namespace LayersAppV3.Core.Service
{
    public interface IContactService
    {
        Task<string> PickContact();
    }
}
