/*
 * Builds the list of video playlists for the videos screen from a service response that also
 * carries the YouTube API key. Construction and pull-to-refresh both go through
 * GetPlaylistsAndKeyFromServiceAsync and differ only in which busy flag they raise, while
 * selecting a playlist opens YouTubeVideosListViewModel with its id. The helper writes the key
 * into the static Constants.YOUTUBE_API_KEY, so the key later screens read depends on the last
 * fetch, and any failure falls back to one fixed playlist.
 */
using Jalvalia.Helpers;
using Jalvalia.Models;
using Jalvalia.Services.IService;
using Jalvalia.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Jalvalia.ViewModels
{
    public class YouTubePlaylistsViewModel : ViewModelBase
    {
        IMasterService _masterService;
        
        public YouTubePlaylistsViewModel(IMasterService masterService)
        {
            _masterService = masterService;

            // Started without awaiting, so the constructor returns while the initial load runs
            // under IsBusy.
            GetPlaylistsAndKeyFromServiceCommand.Execute(null);
        }

        string title;
        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        string channelId = Constants.JALVALIA_CHANNEL_ID;
        public string ChannelId
        {
            get { return channelId; }
            set { SetProperty(ref channelId, value); }
        }

        bool nextPageAvailable;
        public bool NextPageAvailable
        {
            get { return nextPageAvailable; }
            set { SetProperty(ref nextPageAvailable, value); }
        }

        string nextPageToken;
        public string NextPageToken
        {
            get { return nextPageToken; }
            set { SetProperty(ref nextPageToken, value); }
        }

        List<YouTubePlaylist> youTubePlaylists;
        public List<YouTubePlaylist> YouTubePlaylists
        {
            get { return youTubePlaylists; }
            set { SetProperty(ref youTubePlaylists, value); }
        }

        YouTubePlaylist selectedPlaylist;
        public YouTubePlaylist SelectedPlaylist
        {
            get { return selectedPlaylist; }
            set { SetProperty(ref selectedPlaylist, value); }
        }

        bool isPlaylistRefreshing;
        public bool IsPlaylistRefreshing
        {
            get { return isPlaylistRefreshing; }
            set { SetProperty(ref isPlaylistRefreshing, value); }
        }

        public ICommand GetPlaylistsAndKeyFromServiceCommand => new Command(async () => await OnGetPlaylistsAndKeyFromService());
        public ICommand RefreshPlaylistsFromChannelCommand => new Command(async () => await OnRefreshPlaylists());
        public ICommand SelectPlaylistCommand => new Command(async () => await OnSelectPlaylist());
        public ICommand OpenNotificationsCommand => new Command(async () => await OnOpenNotificationsTapped());
        
        #region ON SELECT PLAYLIST
        async Task OnSelectPlaylist()
        {
            if (SelectedPlaylist == null)
                return;

            await NavigationService.NavigateToAsync<YouTubeVideosListViewModel>(SelectedPlaylist.Id);
            // Clearing the selection after navigation returns lets the same playlist be chosen
            // again; a call made while nothing is selected is ignored by the guard above.
            SelectedPlaylist = null;
        }
        #endregion
        
        #region ON GET PLAYLISTS AND KEY FROM SERVICE
        async Task OnGetPlaylistsAndKeyFromService()
        {
            if (CheckConnection.DoINotHaveInternet())
            {
                await DialogService.DisplayAlert("", "Need internet connectivity to fetch videos!".ToUpper(), "OK");
                // The busy flag is reset on the offline path too, so a binding to it does not stay
                // in the busy state.
                IsBusy = false;
                return;
            }

            IsBusy = true;

            YouTubePlaylists = await GetPlaylistsAndKeyFromServiceAsync();

            IsBusy = false;
        }
        #endregion

        #region ON REFRESH PLAYLISTS
        async Task OnRefreshPlaylists()
        {
            if (CheckConnection.DoINotHaveInternet())
            {
                await DialogService.DisplayAlert("", "Need internet connectivity to fetch videos!".ToUpper(), "OK");
                IsPlaylistRefreshing = false;
                return;
            }

            // Refresh raises IsPlaylistRefreshing instead of IsBusy, so bindings can show the two
            // kinds of load differently.
            IsPlaylistRefreshing = true;

            YouTubePlaylists = await GetPlaylistsAndKeyFromServiceAsync();

            IsPlaylistRefreshing = false;
        }
        #endregion

        #region ON OPEN NOTIFICATIONS
        async Task OnOpenNotificationsTapped()
        {
            try
            {
                if (CheckConnection.DoINotHaveInternet())
                {
                    await DialogService.DisplayAlert("", "Need internet connectivity to view notifications!".ToUpper(), "OK");
                    return;
                }

                await NavigationService.NavigateToAsync<NotificationsViewModel>();
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Source + "\n\n" + ex.Message + "\n" + ex.StackTrace + "\n=====================================================\n\n");
            }
        }
        #endregion

        static HttpClient _client = new HttpClient();

        async Task<List<YouTubePlaylist>> GetPlaylistsAndKeyFromServiceAsync()
        {
            var youtubePlaylists = new List<YouTubePlaylist>();

            // Captures the key in effect when the call starts. After an earlier successful fetch
            // this is the service's key, not the constant's initial value, and it is what both
            // fallback paths restore.
            var defaultApiKey = Constants.YOUTUBE_API_KEY;

            // Repeats the connectivity test, so an offline call returns an empty list rather than
            // reaching the service.
            if (CheckConnection.DoINotHaveInternet())
            {
                await DialogService.DisplayAlert("", "Need internet connectivity to fetch videos!".ToUpper(), "OK");
                IsBusy = false;
                return youtubePlaylists;
            }

            try
            {
                var youTubeApiResponse = await _masterService.GetYouTubePlaylistsData();

                if (youTubeApiResponse != null)
                {
                    Constants.YOUTUBE_API_KEY = youTubeApiResponse.YoutubeKey;

                    // The three comma-separated strings are parallel: ids "a,b", names "X,Y" and
                    // images "p,q" yield the playlists (a, X, p) and (b, Y, q). Trim only strips
                    // the ends of each whole string, so spaces after commas stay inside the items.
                    var playlistIdsAry = youTubeApiResponse.PlaylistIds.Trim().Split(',').ToList();
                    var playlistNamesAry = youTubeApiResponse.PlaylistNames.Trim().Split(',').ToList();
                    var playlistImagesAry = youTubeApiResponse.PlaylistImages.Trim().Split(',').ToList();

                    // The loop is bounded by the id count. If names or images have fewer entries,
                    // the indexer throws and the catch replaces everything with the fallback
                    // playlist; extra names or images are ignored.
                    for (int i = 0; i < playlistIdsAry.Count; i++)
                    {
                        youtubePlaylists.Add(new YouTubePlaylist
                        {
                            Id = playlistIdsAry[i],
                            Title = playlistNamesAry[i],
                            DefaultThumbnailUrl = playlistImagesAry[i]
                        });
                    }
                }
                else
                {
                    // A null response restores the captured key and returns one fixed playlist,
                    // the same result as the catch below.
                    Constants.YOUTUBE_API_KEY = defaultApiKey;
                    youtubePlaylists = new List<YouTubePlaylist>
                    {
                        new YouTubePlaylist
                        {
                            Id = "PL0klbzvKPnfg45Fcxf_5SKnjWPLicV3t8",
                            Title = "Consumer",
                            DefaultThumbnailUrl = "http://s.ytimg.com/yts/img/no_thumbnail-vfl4t3-4R.jpg"
                        }
                    };
                }
            }
            catch (Exception)
            {
                // Any exception ends here, including a null field reaching Trim or lists of
                // mismatched length, and the exception is not logged.
                Constants.YOUTUBE_API_KEY = defaultApiKey;
                youtubePlaylists = new List<YouTubePlaylist>
                {
                    new YouTubePlaylist
                    {
                        Id = "PL0klbzvKPnfg45Fcxf_5SKnjWPLicV3t8",
                        Title = "Consumer",
                        DefaultThumbnailUrl = "http://s.ytimg.com/yts/img/no_thumbnail-vfl4t3-4R.jpg"
                    }
                };
            }

            return youtubePlaylists;
        }
    }
}
