/*
 * Loads the user's notifications as soon as the view model is built and exposes them through
 * change-notifying properties, together with a flag saying whether the list has items. The
 * constructor stores the customer service and seeds an empty collection with the flag set to true.
 * It then runs the fetch command. The fetch shows a loading mask and queries the service with
 * today's date. It then either publishes the result and zeroes the stored unread count, or alerts
 * the user and reinitialises navigation.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Jalvalia.Helpers;
using Jalvalia.Models;
using Jalvalia.Services.IService;
using Jalvalia.ViewModels.Base;
using Xamarin.Forms;
using Settings = Jalvalia.Helpers.Settings;

namespace Jalvalia.ViewModels
{
    /// <summary>
    ///     NotificationsViewModel
    /// </summary>
    public class NotificationsViewModel : ViewModelBase
    {
        #region Fields and Properties

        //Services
        private ICustomerService _customerService;

        /// <summary>
        /// Backing field for Notifications; the fetch replaces the whole collection rather than
        /// adding items to it.
        /// </summary>
        private ObservableCollection<Notification> _notifications;

        /// <summary>
        /// Set to true in the constructor before any data arrives, then recomputed from the fetched
        /// count.
        /// </summary>
        private bool _listIsNotEmpty;

        /// <summary>
        ///     Notifications
        /// </summary>
        public ObservableCollection<Notification> Notifications
        {
            get
            {
                return _notifications;
            }
            set
            {
                // Assigning the same collection instance again raises no change event.
                if (Equals(_notifications, value)) return;
                _notifications = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        ///     ListIsNotEmpty
        /// </summary>
        public bool ListIsNotEmpty
        {
            get
            {
                return _listIsNotEmpty;
            }
            set
            {
                if (_listIsNotEmpty == value) return;
                _listIsNotEmpty = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region Commands

        /// <summary>
        ///     FetchUserPastNotificationsCommand
        /// </summary>
        public ICommand FetchUserPastNotificationsCommand => new Command(async () => await OnFetchUserPastNotifications());

        #endregion

        #region Private Helpers

        /// <summary>
        /// On fetching User's Past Notifications
        /// </summary>
        /// <returns></returns>
        private async Task OnFetchUserPastNotifications()
        {
            DialogService.ShowLoading("", MaskType.Gradient);
            try
            {
                // The request carries only the current local date as four-digit year, two-digit
                // month and two-digit day joined by hyphens; the service decides which
                // notifications match it.
                var notifications = await _customerService.GetNotifications(new Notification() 
                { QueryDate = DateTime.Now.ToString("yyyy-MM-dd") });

                if (notifications != null)
                {
                    Notifications = notifications;
                    // A non-null but empty result still replaces the collection; only the flag
                    // turns false.
                    ListIsNotEmpty = notifications.Count > 0;
                    // The persisted unread counter is reset only when the service returned a list,
                    // empty or not.
                    Settings.NotificationUnredCount = 0;
                }
                else
                {
                    ListIsNotEmpty = false;
                    // A null result is treated as a failure: the user is alerted, then navigation
                    // is reinitialised.
                    await DialogService.DisplayAlert("Ops!", "Unable to fetch your notifications. Please try again later.", "OK");
                    await NavigationService.InitializeAsync();
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged with source, message and stack trace and then swallowed;
                // this path shows no alert and leaves the flag unchanged.
                Logger.Error($"{ex.Source}" +
                             "\n\n" +
                             $"{ex.Message}" +
                             "\n" +
                             $"{ex.StackTrace}" +
                             "\n=====================================================\n\n");
            }
            // Reached after the success path, the null path and the caught-exception path, so the
            // mask is hidden in every case.
            DialogService.HideLoading();
        }

        #endregion

        /// <summary>
        ///     NotificationsViewModel
        /// </summary>
        public NotificationsViewModel(ICustomerService customerService)
        {
            _customerService = customerService;
            ListIsNotEmpty = true;
            Notifications = new ObservableCollection<Notification>();
            // Executing the async command returns at its first await, so the constructor finishes
            // while the request is still in flight.
            FetchUserPastNotificationsCommand.Execute(null);
        }
    }
}
