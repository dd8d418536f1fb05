/*
 * Base for view models that supplies the shared navigation service, dialog service and logger. The
 * two services are resolved from ViewModelLocator and the logger comes from the Xamarin.Forms
 * DependencyService when any subclass is constructed. Property-change helpers all funnel into
 * OnPropertyChanged(PropertyChangedEventArgs). SetProperty stores a value and notifies only on a
 * real change, with the property name filled in by CallerMemberName. InitializeAsync is a virtual
 * hook for navigation data, and OpenNotificationsAsync is a common toolbar action guarded by a
 * connectivity check.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Jalvalia.Helpers;
using Jalvalia.Logger;
using Jalvalia.Services.IService;
using Xamarin.Forms;

namespace Jalvalia.ViewModels.Base
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        private bool _isBusy;

        public event PropertyChangedEventHandler PropertyChanged;

        protected readonly INavigationService NavigationService;
        protected readonly IDialogService DialogService;
        protected readonly ILogLogger Logger;

        public bool IsBusy
        {
            get => _isBusy;

            set
            {
                if (_isBusy == value)
                    return;

                _isBusy = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsBusy)));
            }
        }

        public ViewModelBase()
        {
            // These are resolved at construction, so the locator and dependency service must be
            // registered before any view model is created.
            NavigationService = ViewModelLocator.Resolve<INavigationService>();
            DialogService = ViewModelLocator.Resolve<IDialogService>();

            Logger = DependencyService.Get<ILogManager>().GetLog();
        }

        public virtual Task InitializeAsync(object navigationData)
        {
            // An already completed task lets awaiting callers continue at once. Derived classes
            // override this to read navigationData.
            return Task.FromResult(false);
        }

        /// <summary>
        /// What the notifications toolbar item of a page does: check the connection, then open
        /// the notifications.
        /// </summary>
        protected async Task OpenNotificationsAsync()
        {
            try
            {
                if (CheckConnection.DoINotHaveInternet())
                {
                    // When offline, only the alert is shown and no navigation happens.
                    await DialogService.DisplayAlert("", "Need internet connectivity to view Notifications!".ToUpper(), "Ok");
                    return;
                }

                await NavigationService.NavigateToAsync<NotificationsViewModel>();
            }
            catch (Exception ex)
            {
                // Failures from the check, alert or navigation are logged with source, message and
                // stack trace and are not rethrown, so the caller's await completes normally.
                Logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
            }
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, eventArgs);
            }
        }

        /// <summary>
        /// Raises the change for the calling property when no name is given.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // A null name, when no caller name is available, produces args with a null name, which
            // bindings treat as every property having changed.
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raises the change for the property the expression names, e.g. () => IsBusy.
        /// </summary>
        protected void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            // The expression body must be a member access, or the cast throws
            // InvalidCastException. For example, () => IsBusy yields "IsBusy".
            OnPropertyChanged(((MemberExpression)property.Body).Member.Name);
        }

        /// <summary>
        /// Stores the value and raises the change only when it differs from the stored one.
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = null)
        {
            // With a stored 5, setting 5 returns false and raises nothing. Setting 6 stores it,
            // raises the change for the calling property and returns true.
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected bool SetPropertyValue<T>(ref T storageField, T newValue, [CallerMemberName] string propertyName = null)
        {
            // The name is passed on explicitly. Otherwise CallerMemberName inside SetProperty
            // would report "SetPropertyValue" instead of the property that called this.
            return SetProperty(ref storageField, newValue, propertyName);
        }
    }
}
