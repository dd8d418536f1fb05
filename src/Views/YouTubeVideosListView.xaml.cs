/*
 * Page code-behind that reads its view model from the binding context, loads a playlist's videos
 * when built with a playlist id, opens playback on selection, and pages in more videos at the
 * list's end.
 */
using System;
using Jalvalia.ViewModels;
using Jalvalia.ViewModels.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Jalvalia.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class YouTubeVideosListView : ContentPage
	{
		public YouTubeVideosListView()
		{
			InitializeComponent();
		}

		public YouTubeVideosListView(string playlistId)
		{
			InitializeComponent();

			var vm = BindingContext as YouTubeVideosListViewModel;
			// The id is set before the load command runs, so the command reads it.
			vm.PlaylistId = playlistId;
			vm.GetVideosFromPlaylistCommand.Execute(null);
		}

		private void videoList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			var vm = BindingContext as YouTubeVideosListViewModel;
			vm.OpenVideoPlaybackViewCommand.Execute(null);
		}

		private void videoList_ItemAppearing(object sender, ItemVisibilityEventArgs e)
		{
			var vm = BindingContext as YouTubeVideosListViewModel;
			if (vm.NextPageAvailable)
			{
				var currentYouTubeItem = e.Item as Models.YouTubeItem;
				if (vm.YouTubeItems.IndexOf(currentYouTubeItem) == vm.YouTubeItems.Count - 1)
				{
					// The flag is cleared first, so further appearances of the last item don't
					// start duplicate loads.
					vm.NextPageAvailable = false;
					vm.LoadMoreVideosCommand.Execute(null);
				}
			}
		}
	}
}
