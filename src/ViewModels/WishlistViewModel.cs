/*
 * Loads the user's wishlist from ICustomerService as soon as the view model is constructed and
 * exposes it, together with a flag for the empty state. The constructor fires the fetch command
 * without awaiting it, so it returns before the data arrives and the view first binds to an empty
 * collection.
 */
using Jalvalia.Helpers;
using Jalvalia.Models;
using Jalvalia.Services.IService;
using Jalvalia.ViewModels.Base;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Jalvalia.ViewModels
{
    public class WishlistViewModel : ViewModelBase
    {
        ICustomerService _customerService;
        
        public WishlistViewModel(ICustomerService customerService)
        {
            _customerService = customerService;
            // Starts true so the empty-state view stays hidden until a fetch reports a count.
            ListIsNotEmpty = true;
            Wishlists = new ObservableCollection<Wishlist>();

            FetchUserWishlistCommand.Execute(null);
        }
        
        bool listIsNotEmpty;
        public bool ListIsNotEmpty
        {
            get { return listIsNotEmpty; }
            set { SetProperty(ref listIsNotEmpty, value); }
        }

        ObservableCollection<Wishlist> wishlists;
        public ObservableCollection<Wishlist> Wishlists
        {
            get { return wishlists; }
            set { SetProperty(ref wishlists, value); }
        }
        
        public ICommand FetchUserWishlistCommand => new Command(async () => await OnFetchUserWishlist());
        public ICommand OpenNotificationsCommand => new Command(async () => await OpenNotificationsAsync());

        async Task OnFetchUserWishlist()
        {
            DialogService.ShowLoading("", Acr.UserDialogs.MaskType.Clear);
            try
            {
                var result = await _customerService.GetUserWishlist();

                // The collection is replaced rather than refilled, so the view rebinds through the
                // property change; ListIsNotEmpty becomes false only when the service returns zero
                // items.
                Wishlists = result;

                ListIsNotEmpty = result.Count > 0;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
            }

            // Placed after the try, so the overlay closes after success and after a logged
            // failure; on failure the previous list and flag stay as they were.
            DialogService.HideLoading();
        }
    }
}
