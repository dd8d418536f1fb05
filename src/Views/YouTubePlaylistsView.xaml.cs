/*
 * Forwards each playlist selection to the view model's SelectPlaylistCommand.
 */
using Jalvalia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Jalvalia.Views
{
    /// <summary>
    /// The product-video playlists; picking one opens its videos.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class YouTubePlaylistsView : ContentPage
    {
        public YouTubePlaylistsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The command gets no parameter. The handler runs on every selection change, clearing
        /// included, and casts BindingContext to YouTubePlaylistsViewModel.
        /// </summary>
        private void playlistList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            (BindingContext as YouTubePlaylistsViewModel).SelectPlaylistCommand.Execute(null);
        }
    }
}
