/*
 * Declares lookups of reference data: states, districts, cities and pin codes, either all at once
 * or filtered by a parent Guid. It also declares request types for service and installation, a
 * feature flag and YouTube playlist data. Location lists come back as List and request types as
 * ObservableCollection.
 */
using Jalvalia.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Jalvalia.Services.IService
{
    public interface IMasterService
    {
        Task<List<State>> GetAllStates();
        Task<List<City>> GetAllCities();
        Task<List<PinCode>> GetAllPinCodes();
        Task<List<District>> GetDistrictsByStateGuid(Guid stateGuid);
        Task<List<City>> GetCitiesByStateGuid(Guid stateGuid);
        /// <summary>
        /// Takes both a state Guid and a district Guid, although the first parameter is named
        /// stateGuid.
        /// </summary>
        Task<List<City>> GetCitiesByDistrictGuid(Guid stateGuid, Guid districtGuid);
        Task<List<PinCode>> GetPinCodesByCityGuid(Guid cityGuid);
        Task<List<PinCode>> GetPinCodesByStateGuid(Guid stateGuid);
        Task<List<PinCode>> GetPinCodesByDistrictGuid(Guid districtGuid);
        Task<PinCode> GetCityAndStateByPinCode(PinCode pinCode);
        Task<ObservableCollection<RequestType>> GetRequestTypesForService();
        Task<ObservableCollection<RequestType>> GetRequestTypesForInstallation();
        Task<bool> GetFeatureInMaking();
        Task<YouTubeApi> GetYouTubePlaylistsData();
    }
}
