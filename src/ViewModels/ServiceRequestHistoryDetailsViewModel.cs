/*
 * Holds one service request for a details page and offers a notifications command. SelectedRequest
 * raises a change only when a different object is assigned. Opening notifications first checks
 * connectivity and stops with an uppercase alert when offline. Any exception is logged without
 * being shown.
 */
using Jalvalia.Helpers;
using Jalvalia.Models;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Jalvalia.ViewModels
{
    public class ServiceRequestHistoryDetailsViewModel : Base.ViewModelBase
    {
        private ServiceRequestHistory _selectedRequest;
        public ServiceRequestHistory SelectedRequest
        {
            get => _selectedRequest;
            set
            {
                if (Equals(_selectedRequest, value))
                {
                    return;
                }

                _selectedRequest = value;
                OnPropertyChanged(nameof(SelectedRequest));
            }
        }


        /// <summary>
        /// Each read builds a new Command instance.
        /// </summary>
        public ICommand OpenNotificationsCommand => new Command(async () => await OnOpenNotificationsTapped());

        private async Task OnOpenNotificationsTapped()
        {
            try
            {
                // The early return after the alert means no navigation is attempted while offline.
                if(CheckConnection.DoINotHaveInternet())
                {
                    await DialogService.DisplayAlert("", "Need internet connectivity to view notifications!".ToUpper(), "Ok");
                    return;
                }
                await NavigationService.NavigateToAsync<NotificationsViewModel>();
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n" +
                          "=====================================================\n\n");
            }
        }
    }
}
