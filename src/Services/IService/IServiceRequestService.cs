/*
 * Declares creation of service tickets and installation or demo requests, plus the request
 * history. The installation call returns the same type it takes.
 */
using Jalvalia.Models;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Jalvalia.Services.IService
{
    public interface IServiceRequestService
    {
        Task<ServiceTicketResponse> CreateServiceRequest(ServiceTicketNew request);
        Task<InstallationDemoRequest> CreateInstallationDemoRequest(InstallationDemoRequest request);
        Task<ObservableCollection<ServiceRequestHistory>> GetServiceRequestHistories();
    }
}
