/*
 * Declares a store location lookup filtered by a State, a City and a PinCode passed together.
 */
using Jalvalia.Models;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Jalvalia.Services.IService
{
    public interface IStoreLocatorService
    {
        Task<ObservableCollection<GeoLocator>> GetStoreLocations(State state, City city, PinCode pinCode);
    }
}
