using System.ComponentModel;
using System.Threading.Tasks;
using Jalvalia.Logger;
using Jalvalia.Services.IService;
using Xamarin.Forms;

namespace Jalvalia.ViewModels.Base
{
    /// <summary>
    /// Services are resolved when the view model is built, so the locator and dependency service
    /// must be registered before any screen model is created.
    /// </summary>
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
            NavigationService = ViewModelLocator.Resolve<INavigationService>();
            DialogService = ViewModelLocator.Resolve<IDialogService>();

            Logger = DependencyService.Get<ILogManager>().GetLog();
        }

        /// <summary>
        /// Returns an already completed task, so screens without start-up work can still be
        /// awaited.
        /// </summary>
        public virtual Task InitializeAsync(object navigationData)
        {
            return Task.FromResult(false);
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, eventArgs);
            }
        }
    }
}
