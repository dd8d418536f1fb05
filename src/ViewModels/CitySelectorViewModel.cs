/*
 * Loads the list of cities for selection, filtered by the state and district stored in Settings
 * when they are set. The constructor fires FetchCitiesCommand, so loading begins as soon as the
 * view model is built and runs without being awaited. FetchCities picks one of three service calls
 * and wraps the result in Cities. It pops the page if no list came back or the call threw, and
 * broadcasts FILTER_ON_LOAD when done.
 */
using Jalvalia.Helpers;
using Jalvalia.Models;
using Jalvalia.Services.IService;
using Jalvalia.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Jalvalia.ViewModels
{
#pragma warning disable CS1591
    public class CitySelectorViewModel : ViewModelBase
    {
        #region ------------ Fields -------------------

        private IMasterService _masterService;
    
        private ObservableCollection<City> _cities;
        private City _selectedCity;

        #endregion

        #region --------- Public Properties ------------
    
        public ObservableCollection<City> Cities 
        {
            get => _cities;
            set
            {
                if (Equals(_cities, value))
                {
                    return;
                }
                _cities = value;
                RaisePropertyChanged(() => Cities);
            }
        }

        public City SelectedCity 
        {
            get => _selectedCity;
            set
            {
                if (Equals(_selectedCity, value))
                {
                    return;
                }
                _selectedCity = value;
                RaisePropertyChanged(() => SelectedCity);
            }
        }

        #endregion

        #region ----------- ICommand Methods ----------------
        
        private ICommand FetchCitiesCommand => new Command(async () => await FetchCities());

        #endregion

        #region ------------- Constructor ------------------

        public CitySelectorViewModel(IMasterService masterService)
        {
            // Starts as an empty City, so bindings see an object before any choice is made.
            SelectedCity = new City();
            _masterService = masterService;
            // Command runs the async lambda without awaiting it, so the constructor returns while
            // the fetch is still in progress.
            FetchCitiesCommand.Execute(null);
        }

        #endregion

        #region ------------- Helper Methods ---------------

        private async Task FetchCities()
        {
            IsBusy = true;
            try
            {
                List<City> result;
                // The branch depends on the settings. Neither state nor district set calls
                // GetAllCities; only a state set calls GetCitiesByStateGuid; a district set, with
                // or without a state, calls GetCitiesByDistrictGuid with both values.
                if (string.IsNullOrEmpty(Settings.GeoLocatorState) && string.IsNullOrEmpty(Settings.GeoLocatorDistrict))
                {
                    result = await _masterService.GetAllCities();
                    Cities = result == null ? null : new ObservableCollection<City>(result);
                }
                else if (!string.IsNullOrEmpty(Settings.GeoLocatorState) && string.IsNullOrEmpty(Settings.GeoLocatorDistrict))
                {
                    // The TryParse result is ignored, so whatever value parsing leaves is sent to
                    // the service.
                    Guid.TryParse(Settings.GeoLocatorState, out var stateGuid);
                    result = await _masterService.GetCitiesByStateGuid(stateGuid);
                    Cities = result == null ? null : new ObservableCollection<City>(result);
                }
                else
                {
                    Guid.TryParse(Settings.GeoLocatorDistrict, out var districtGuid);
                    Guid.TryParse(Settings.GeoLocatorState, out var stateGuid);
                    result = await _masterService.GetCitiesByDistrictGuid(stateGuid, districtGuid);
                    Cities = result == null ? null : new ObservableCollection<City>(result);
                }
                // A null service result leaves Cities null, which is treated as lost connectivity
                // and closes the page.
                if (Cities == null)
                {
                    await DialogService.DisplayAlert("", "Need internet connectivity to fetch cities.".ToUpper(), "OK");
                    await NavigationService.PopAsync();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
                IsBusy = false;
                // On an exception, IsBusy is cleared before popping and cleared again after the
                // message below.
                await NavigationService.PopAsync();
            }
            // Sent on success, on a null result after the pop, and after an exception.
            MessagingCenter.Send<object>(this, "FILTER_ON_LOAD");
            IsBusy = false;
        }
        #endregion
    }
}
