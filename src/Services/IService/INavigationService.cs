/*
 * Declares view-model-first navigation: callers name a ViewModelBase subclass as the type
 * argument, optionally with a parameter object, and can pop or trim the back stack.
 */
using Jalvalia.ViewModels.Base;
using System.Threading.Tasks;

namespace Jalvalia.Services.IService
{
    public interface INavigationService
    {
        ViewModelBase PreviousPageViewModel { get; }

        Task InitializeAsync();

        Task NavigateToAsync<TViewModel>() where TViewModel : ViewModelBase;

        Task NavigateToAsync<TViewModel>(object parameter) where TViewModel : ViewModelBase;
        Task RemoveLastFromBackStackAsync();
        Task RemoveBackStackAsync();
        Task PopAsync();
    }
}
