/*
 * Holds the loyalty points fetched for Settings.CustomerId and the shared notifications command.
 */
using System.Windows.Input;
using Jalvalia.Helpers;
using Jalvalia.Models;
using Jalvalia.Services.IService;
using Xamarin.Forms;

namespace Jalvalia.ViewModels
{
    /// <summary>
    /// The customer's loyalty membership and points balance.
    /// </summary>
    public class LoyaltyPointsViewModel : Base.ViewModelBase
    {
        public LoyaltyPointsViewModel(ILoyaltyPointService loyaltyPointService)
        {
            // Fetched once, synchronously, while the view model is built; LoyaltyPoints has no
            // setter, so the value is never refreshed.
            LoyaltyPoints = loyaltyPointService.GetLoyaltyPoints(Settings.CustomerId);
        }

        public LoyaltyPoints LoyaltyPoints { get; }

        public ICommand OpenNotificationsCommand => new Command(async () => await OpenNotificationsAsync());
    }
}
