/*
 * Loads the pin codes for a picker page, choosing the service query from geolocation values stored
 * in settings. The constructor seeds an empty selection, stores the master service and starts the
 * fetch without awaiting it. When city, district and state are all empty, the fetch asks for every
 * pin code. Otherwise it queries by city, else district, else state. A null list leads to an alert
 * and a pop back to the previous page. An exception is logged and also pops, with the alert only
 * when no list is set. Either way, the FILTER_ON_LOAD message is then broadcast and IsBusy is
 * cleared.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Jalvalia.Helpers;
using Jalvalia.Models;
using Jalvalia.Services.IService;
using Jalvalia.ViewModels.Base;
using Xamarin.Forms;
using Settings = Jalvalia.Helpers.Settings;

namespace Jalvalia.ViewModels
{
    /// <summary>
    /// PinCodeSelectorViewModel
    /// </summary>
    public class PinCodeSelectorViewModel : ViewModelBase
    {
        #region Fields and Properties

        //Services
        private IMasterService _masterService;

        /// <summary>
        /// Replaced with a new collection built from the service result on each successful fetch.
        /// </summary>
        private ObservableCollection<PinCode> _pinCodes;

        /// <summary>
        /// PinCodes
        /// </summary>
        public ObservableCollection<PinCode> PinCodes
        {
            get
            {
                return _pinCodes;
            }
            set
            {
                if (Equals(_pinCodes, value)) return;
                _pinCodes = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// SelectedPinCode
        /// </summary>
        private PinCode _selectedPinCode;

        /// <summary>
        /// The selection starts as an empty PinCode instance rather than null.
        /// </summary>
        public PinCode SelectedPinCode
        {
            get
            {
                return _selectedPinCode;
            }
            set
            {
                if (Equals(_selectedPinCode, value)) return;
                _selectedPinCode = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// FetchPinCodesCommand
        /// </summary>
        private ICommand FetchPinCodesCommand => new Command(async () => await FetchPinCodes());

        #endregion

        /// <summary>
        /// PinCodeSelectorViewModel
        /// </summary>
        /// <param name="masterService"></param>
        public PinCodeSelectorViewModel(IMasterService masterService)
        {
            SelectedPinCode = new PinCode();
            _masterService = masterService;
            // The command runs the async fetch and returns at its first await, so the constructor
            // does not wait for the list.
            FetchPinCodesCommand.Execute(null);
        }

        #region Private Helpers

        /// <summary>
        /// FetchPinCodes
        /// </summary>
        /// <returns></returns>
        private async Task FetchPinCodes()
        {
            IsBusy = true;
            try
            {
                // Exactly one branch runs. For example, with an empty city and both district and
                // state set, only the district query is made and the state is ignored.
                if (string.IsNullOrEmpty(Settings.GeoLocatorCity) 
                    && string.IsNullOrEmpty(Settings.GeoLocatorState)
                    && string.IsNullOrEmpty(Settings.GeoLocatorDistrict))
                {
                    var pinCodes = await _masterService.GetAllPinCodes();
                    PinCodes = new ObservableCollection<PinCode>(pinCodes);
                }
                else if (!string.IsNullOrEmpty(Settings.GeoLocatorCity))
                {
                    // The parse result is not checked: text that is not a GUID leaves cityId as
                    // Guid.Empty, and that value is passed to the service.
                    Guid.TryParse(Settings.GeoLocatorCity, out Guid cityId);
                    var pinCodes = await _masterService.GetPinCodesByCityGuid(cityId);
                    PinCodes = new ObservableCollection<PinCode>(pinCodes);
                }
                else if (!string.IsNullOrEmpty(Settings.GeoLocatorDistrict))
                {
                    Guid.TryParse(Settings.GeoLocatorDistrict, out Guid districtId);
                    var pinCodes = await _masterService.GetPinCodesByDistrictGuid(districtId);
                    PinCodes = new ObservableCollection<PinCode>(pinCodes);
                }
                else if (!string.IsNullOrEmpty(Settings.GeoLocatorState))
                {
                    Guid.TryParse(Settings.GeoLocatorState, out Guid stateId);
                    var pinCodes = await _masterService.GetPinCodesByStateGuid(stateId);
                    PinCodes = new ObservableCollection<PinCode>(pinCodes);
                }
                
                // A null list is treated as no connectivity: the user is alerted and the page is
                // popped.
                if (PinCodes == null)
                {
                    await DialogService.DisplayAlert("", "Need internet connectivity to fetch pin codes.".ToUpper(), "OK");
                    await NavigationService.PopAsync();
                }
            }
            catch (Exception ex)
            {
                // The alert appears only when no list has been assigned, but the log entry and the
                // pop happen in every case.
                if (PinCodes == null)
                {
                    await DialogService.DisplayAlert("", "Need internet connectivity to fetch pin codes.".ToUpper(), "OK");
                }
                Logger.Error($"{ex.Source}" +
                             "\n\n" +
                             $"{ex.Message}" +
                             "\n" +
                             $"{ex.StackTrace}" +
                             "\n=====================================================\n\n");
                // Cleared before the pop, and cleared once more after the catch.
                IsBusy = false;
                await NavigationService.PopAsync();
            }
            // Sent after both the normal path and the caught-exception path, including after a
            // pop, so listeners are notified even when loading failed.
            MessagingCenter.Send<object>(this, "FILTER_ON_LOAD");
            IsBusy = false;
        }

        #endregion
    }
}
