/*
 * Shows a banner carousel with one small dot per item, darkens the dot whose ClassId matches the
 * carousel position, and advances the view model's position every three seconds, wrapping to the
 * start. On appearing it may run an update check, and the back button asks before closing the app.
 */
using System;
using System.Linq;
using Jalvalia.Helpers;
using Jalvalia.Services.IService;
using Jalvalia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Jalvalia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeView : ContentPage
    {
        /// <summary>
        /// Numbers each dot so its ClassId equals its carousel index.
        /// </summary>
        short Counter;
        public HomeView()
        {
            InitializeComponent();
            
            
            // BindingContext must already be a HomeViewModel at this point.
            foreach (var item in ViewModel.CarouselItemSource)
            {
                var circle = new Button
                {
                    WidthRequest = 6,
                    HeightRequest = 6,
                    CornerRadius = 3,
                    BackgroundColor = Color.FromHex("DDDDDD"),
                    ClassId = Counter.ToString()
                };
                Indicators.Children.Add(circle);
                Counter++;
            }
            // Runs on any carousel property change: it greys every dot, then blackens the dot for
            // the current Position.
            CarouselBanners.PropertyChanged += (sender, e) =>
            {
                foreach (View item in Indicators.Children)
                {
                    item.BackgroundColor = Color.FromHex("DDDDDD");
                    Indicators.Children.FirstOrDefault(x => x.ClassId == CarouselBanners.Position.ToString()).BackgroundColor = Color.FromHex("000000");
                }
            };
            Device.StartTimer(TimeSpan.FromSeconds(3), () =>
            {
                // Ticks with no bound HomeViewModel are skipped, but the timer keeps running.
                if (ViewModel == null)
                    return true;
                // With four items, position 3 wraps to 0.
                if(ViewModel.CarouselPosition == ViewModel.CarouselItemSource.Count - 1)
                    ViewModel.CarouselPosition = 0;
                else
                    ViewModel.CarouselPosition++;
                return true;

            });

        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (Settings.ShouldCheckForUpdate)
            {
                ViewModel.CheckForUpdateCommand.Execute(null);
            }
        }

        HomeViewModel ViewModel => BindingContext as HomeViewModel;

        /// <summary>
        /// Returning true swallows the back press at once, and only a "Yes" in the later dialog
        /// closes the app.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            bool answer = false;
            Device.BeginInvokeOnMainThread(async () =>
            {
                answer = await DisplayAlert("", "Do you really want to exit?".ToUpper(), "Yes", "No");
                if (answer)
                {
                    DependencyService.Get<IAndroidMethodsService>().CloseApp();
                }
            });
            return true;
        }
    }
}
