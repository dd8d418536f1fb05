/*
 * Loads the list of states from the master service as soon as the view model is built, and exposes
 * them with a selected state for a picker. A missing list or a thrown error closes the page. On
 * every path the view model then broadcasts "FILTER_ON_LOAD" through MessagingCenter and clears
 * IsBusy.
 */
namespace Jalvalia.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Jalvalia.Models;
    using Jalvalia.Services.IService;
    using Xamarin.Forms;

    public class StateSelectorViewModel : Base.ViewModelBase
    {
        #region Objects...
        private IMasterService _masterService;

        private ObservableCollection<State> _states;
        public ObservableCollection<State> States
        {
            get => _states;
            set => SetPropertyValue(ref _states, value);
        }

        private State _selectedState;
        public State SelectedState
        {
            get => _selectedState;
            set => SetPropertyValue(ref _selectedState, value);
        }

        /// <summary>
        /// Built anew on each read; it is used only by the constructor.
        /// </summary>
        private ICommand FetchStatesCommand => new Command(async () => await FetchStates());

        #endregion

        #region Parameterized Constructor...

        public StateSelectorViewModel(IMasterService masterService)
        {
            // Starts with an empty State rather than null, so bindings to SelectedState have an
            // object before any choice is made.
            SelectedState = new State();
            _masterService = masterService;
            // Execute starts the async load without awaiting it, so the constructor returns before
            // States is filled.
            FetchStatesCommand.Execute(null);
        }

        #endregion

        #region Methods/Functions...

        /// <summary>
        /// Method to fetch States.
        /// </summary>
        private async Task FetchStates()
        {
            IsBusy = true;

            try
            {
                List<State> states = await _masterService.GetAllStates();
                // A null result from the service leaves States null, which the next check treats
                // as no connectivity.
                States = states == null ? null : new ObservableCollection<State>(states);
                if (States == null)
                {
                    await DialogService.DisplayAlert("", "Need internet connectivity to fetch States.", "OK");
                    await NavigationService.PopAsync();
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.Source + $"\n\n" + e.Message + $"\n" + e.StackTrace + $"\n=====================================================\n\n");
                IsBusy = false;
                await NavigationService.PopAsync();
            }
            // Sent on every path after the try, including after the page was popped, with this
            // view model as sender.
            MessagingCenter.Send<object>(this, "FILTER_ON_LOAD");
            IsBusy = false;
        }
        #endregion
    }
}
