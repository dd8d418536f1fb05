/*
 * Fetches a playlist's videos from the YouTube Data API ten at a time and keeps them in
 * YouTubeItems. The first load and a refresh replace the list with page one, while loading more
 * appends the page named by the token that the previous response left in nextPageToken.
 * GetVideosAsync is the only fetch path and also sets NextPageAvailable. Without internet it
 * returns an empty list, so the list is replaced by nothing or extended by nothing; PlaylistId
 * should be set before any fetch.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Jalvalia.Helpers;
using Jalvalia.Models;
using Jalvalia.ViewModels.Base;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace Jalvalia.ViewModels
{
    /// <summary>
    /// The videos of one playlist, a page at a time, from the YouTube Data API with the key the
    /// backend handed out (Constants.YOUTUBE_API_KEY).
    /// </summary>
    public class YouTubeVideosListViewModel : ViewModelBase
    {
        /// <summary>
        /// One client is shared by all instances, so repeated page loads reuse it instead of
        /// creating a client for each request.
        /// </summary>
        static readonly HttpClient Client = new HttpClient();

        /// <summary>
        /// Token of the page after the last one fetched; each successful response overwrites it,
        /// with null when the response has none.
        /// </summary>
        string nextPageToken;

        public YouTubeVideosListViewModel()
        {
            Title = "Product Videos";
            YouTubeItems = new ObservableCollection<YouTubeItem>();
        }

        string title;
        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        public string PlaylistId { get; set; }

        ObservableCollection<YouTubeItem> youTubeItems;
        public ObservableCollection<YouTubeItem> YouTubeItems
        {
            get { return youTubeItems; }
            set { SetProperty(ref youTubeItems, value); }
        }

        YouTubeItem selectedVideo;
        public YouTubeItem SelectedVideo
        {
            get { return selectedVideo; }
            set { SetProperty(ref selectedVideo, value); }
        }

        bool isVideoListRefreshing;
        public bool IsVideoListRefreshing
        {
            get { return isVideoListRefreshing; }
            set { SetProperty(ref isVideoListRefreshing, value); }
        }

        /// <summary>
        /// True while the playlist has another page; the view clears it before loading that page.
        /// </summary>
        public bool NextPageAvailable { get; set; }

        #region COMMANDS

        public ICommand GetVideosFromPlaylistCommand => new Command(async () => await OnGetVideos());
        public ICommand LoadMoreVideosCommand => new Command(async () => await OnLoadMoreVideos());
        public ICommand RefreshVideosFromChannelCommand => new Command(async () => await OnRefreshVideos());
        public ICommand OpenVideoPlaybackViewCommand => new Command(async () => await OnOpenVideoPlayback());
        public ICommand OpenNotificationsCommand => new Command(async () => await OpenNotificationsAsync());

        #endregion

        async Task OnGetVideos()
        {
            IsBusy = true;
            YouTubeItems = new ObservableCollection<YouTubeItem>(await GetVideosAsync(null));
            IsBusy = false;
        }

        async Task OnLoadMoreVideos()
        {
            IsBusy = true;
            // Uses the token from the previous fetch. If that token is null, GetVideosAsync leaves
            // out pageToken and page one is appended again.
            foreach (var item in await GetVideosAsync(nextPageToken))
                YouTubeItems.Add(item);
            IsBusy = false;
        }

        async Task OnRefreshVideos()
        {
            // Sets the list's refreshing flag instead of IsBusy, so the refresh indicator shows
            // while page one reloads.
            IsVideoListRefreshing = true;
            YouTubeItems = new ObservableCollection<YouTubeItem>(await GetVideosAsync(null));
            IsVideoListRefreshing = false;
        }

        /// <summary>
        /// Clearing the selection raises ItemSelected again with null, which returns here.
        /// </summary>
        async Task OnOpenVideoPlayback()
        {
            if (SelectedVideo == null)
                return;

            await NavigationService.NavigateToAsync<YouTubeVideoPlaybackViewModel>(SelectedVideo);
            SelectedVideo = null;
        }

        /// <summary>
        /// One page of the playlist (playlistItems.list); a failure is logged and gives no videos.
        /// </summary>
        async Task<List<YouTubeItem>> GetVideosAsync(string pageToken)
        {
            var videos = new List<YouTubeItem>();
            // Without a connection the user is told and an empty list comes back; nextPageToken
            // and NextPageAvailable keep their values.
            if (CheckConnection.DoINotHaveInternet())
            {
                await DialogService.DisplayAlert("", "Need internet connectivity to fetch videos!".ToUpper(), "OK");
                return videos;
            }

            try
            {
                // maxResults=10 sets the page size. Each value is URL-escaped and a null
                // PlaylistId or key becomes empty; pageToken is added only when present, so null
                // or empty asks for the first page.
                var url = Constants.youTubeApiUri + "/playlistItems?part=snippet&maxResults=10"
                    + "&playlistId=" + Uri.EscapeDataString(PlaylistId ?? "")
                    + "&key=" + Uri.EscapeDataString(Constants.YOUTUBE_API_KEY ?? "")
                    + (string.IsNullOrEmpty(pageToken) ? "" : "&pageToken=" + Uri.EscapeDataString(pageToken));
                var page = JObject.Parse(await Client.GetStringAsync(url));

                // A missing token reads as null, which turns NextPageAvailable off.
                nextPageToken = (string)page["nextPageToken"];
                NextPageAvailable = !string.IsNullOrEmpty(nextPageToken);
                // videoId and title are read through snippet; a missing thumbnails or default
                // entry only leaves DefaultThumbnailUrl null, while a missing snippet throws and
                // the catch below logs it.
                videos.AddRange(page["items"].Select(item => new YouTubeItem
                {
                    VideoId = (string)item["snippet"]["resourceId"]["videoId"],
                    Title = (string)item["snippet"]["title"],
                    DefaultThumbnailUrl = (string)item["snippet"]["thumbnails"]?["default"]?["url"]
                }));
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
            }
            return videos;
        }
    }
}
