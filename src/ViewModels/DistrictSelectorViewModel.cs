/*
 * Loads the districts of the state GUID kept in Settings.GeoLocatorState as soon as the view model
 * is built. The constructor starts the fetch through a command without awaiting it, so Districts
 * stays null until the service replies. After the fetch, MessagingCenter is told so listeners can
 * filter the loaded list.
 */
namespace Jalvalia.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Jalvalia.Helpers;
    using Jalvalia.Models;
    using Jalvalia.Services.IService;
    using Xamarin.Forms;

    /// <summary>
    /// Lists the districts of the state picked before (Settings.GeoLocatorState).
    /// </summary>
    public class DistrictSelectorViewModel : Base.ViewModelBase
    {
        #region Objects...
        private IMasterService _masterService;

        private ObservableCollection<District> _districts;
        public ObservableCollection<District> Districts
        {
            get => _districts;
            set => SetPropertyValue(ref _districts, value);
        }

        private District _selectedDistrict;
        public District SelectedDistrict
        {
            get => _selectedDistrict;
            set => SetPropertyValue(ref _selectedDistrict, value);
        }

        /// <summary>
        /// A new command is built on each read; it is used only once, by the constructor.
        /// </summary>
        private ICommand FetchDistrictsCommand => new Command(async () => await FetchDistricts());

        #endregion

        #region Parameterized Constructor...

        public DistrictSelectorViewModel(IMasterService masterService)
        {
            // An empty District, so bindings to SelectedDistrict have an object before anything is
            // picked.
            SelectedDistrict = new District();
            _masterService = masterService;
            FetchDistrictsCommand.Execute(null);
        }

        #endregion

        #region Methods/Functions...

        private async Task FetchDistricts()
        {
            IsBusy = true;

            try
            {
                // A missing or unparsable setting leaves stateGuid as Guid.Empty, and that value
                // is still sent to the service.
                Guid.TryParse(Settings.GeoLocatorState, out var stateGuid);
                List<District> districts = await _masterService.GetDistrictsByStateGuid(stateGuid);
                Districts = new ObservableCollection<District>(districts);
            }
            catch (Exception e)
            {
                Logger.Error(e.Source + $"\n\n" + e.Message + $"\n" + e.StackTrace + $"\n=====================================================\n\n");
                IsBusy = false;
                // On failure the error is logged and the page is popped.
                await NavigationService.PopAsync();
            }
            // Sent after both success and failure, because the catch does not return.
            MessagingCenter.Send<object>(this, "FILTER_ON_LOAD");
            IsBusy = false;
        }
        #endregion
    }
}
