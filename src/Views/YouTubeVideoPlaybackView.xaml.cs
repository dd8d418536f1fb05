/*
 * Plays one YouTube video inside a WebView by building an HTML page around an embedded player. The
 * constructor that takes a YouTubeItem puts its VideoId into a markup template, wraps it in html
 * and body tags and sets it as the WebView source. A script in that markup loads the YouTube
 * iframe API and covers the player when playback ends or pauses. The navigation handlers block
 * some URLs and show a Loading indicator between Navigating and Navigated. A tap gesture pops the
 * page off the main navigation stack.
 */
using Jalvalia.Models;
using System;
using System.Linq;
using Jalvalia.Controls;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Jalvalia.ViewModels.Base;

using Plugin.Connectivity;
using Acr.UserDialogs;

namespace Jalvalia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class YouTubeVideoPlaybackView : CustomContentPage
    {
        /// <summary>
        /// Only builds the XAML, so the WebView is given no source and shows nothing.
        /// </summary>
        public YouTubeVideoPlaybackView()
        {
            InitializeComponent();
        }

        public YouTubeVideoPlaybackView(YouTubeItem selectedVideo)
        {
            InitializeComponent();
           
            // Because this goes through string.Format, every literal brace in the CSS and script
            // is doubled and {0} is the only placeholder, so any new brace added here must also be
            // doubled or Format throws a FormatException. On DOMContentLoaded the script checks
            // window.hideYTActivated so it runs only once. It queues a callback that creates a
            // YT.Player, whose state changes add the "ended" or "paused" class and clear both when
            // playing. Those classes draw the black ::after cover, and a click on it seeks to 0
            // when ended or resumes when paused.
            var html = string.Format(@"<!-- https://snippets.example/hideyt --><style>.hytPlayerWrap.ended::after{{content:""""; position: absolute; top: 0; left: 0; bottom: 0; right: 0; cursor: pointer; background-color: black; background-repeat: no-repeat; background-position: center; background-size: 64px 64px; background-image: url(data:image/svg+xml;utf8;base64,PHN2ZyB4bWxucz0iaHR0cDovL3d3dy53My5vcmcvMjAwMC9zdmciIHdpZHRoPSIxMjgiIGhlaWdodD0iMTI4IiB2aWV3Qm94PSIwIDAgNTEwIDUxMCI+PHBhdGggZD0iTTI1NSAxMDJWMEwxMjcuNSAxMjcuNSAyNTUgMjU1VjE1M2M4NC4xNSAwIDE1MyA2OC44NSAxNTMgMTUzcy02OC44NSAxNTMtMTUzIDE1My0xNTMtNjguODUtMTUzLTE1M0g1MWMwIDExMi4yIDkxLjggMjA0IDIwNCAyMDRzMjA0LTkxLjggMjA0LTIwNC05MS44LTIwNC0yMDQtMjA0eiIgZmlsbD0iI0ZGRiIvPjwvc3ZnPg==);}}.hytPlayerWrap.paused::after{{content:""""; position: absolute; top: 70px; left: 0; bottom: 50px; right: 0; cursor: pointer; background-color: black; background-repeat: no-repeat; background-position: center; background-size: 40px 40px; background-image: url(data:image/svg+xml;utf8;base64,PHN2ZyB4bWxucz0iaHR0cDovL3d3dy53My5vcmcvMjAwMC9zdmciIHZlcnNpb249IjEiIHdpZHRoPSIxNzA2LjY2NyIgaGVpZ2h0PSIxNzA2LjY2NyIgdmlld0JveD0iMCAwIDEyODAgMTI4MCI+PHBhdGggZD0iTTE1Ny42MzUgMi45ODRMMTI2MC45NzkgNjQwIDE1Ny42MzUgMTI3Ny4wMTZ6IiBmaWxsPSIjZmZmIi8+PC9zdmc+);}}</style><div class=""hytPlayerWrapOuter""> <div class=""hytPlayerWrap""> <iframe style=""height: 97vh; width: 100%;"" src=""https://www.youtube-nocookie.com/embed/{0}?showinfo=0&modestbranding=1&rel=0&enablejsapi=1"" allow=""accelerometer; autoplay; encrypted - media; gyroscope; picture -in-picture"" allowfullscreen=""allowfullscreen"" frameborder=""0"" ></iframe> </div></div><script>""use strict""; document.addEventListener('DOMContentLoaded', function(){{if (window.hideYTActivated) return; let onYouTubeIframeAPIReadyCallbacks=[]; for (let playerWrap of document.querySelectorAll("".hytPlayerWrap"")){{let playerFrame=playerWrap.querySelector(""iframe""); let tag=document.createElement('script'); tag.src=""https://www.youtube.com/iframe_api""; let firstScriptTag=document.getElementsByTagName('script')[0]; firstScriptTag.parentNode.insertBefore(tag, firstScriptTag); let onPlayerStateChange=function(event){{if (event.data==YT.PlayerState.ENDED){{playerWrap.classList.add(""ended"");}}else if (event.data==YT.PlayerState.PAUSED){{playerWrap.classList.add(""paused"");}}else if (event.data==YT.PlayerState.PLAYING){{playerWrap.classList.remove(""ended""); playerWrap.classList.remove(""paused"");}}}}; let player; onYouTubeIframeAPIReadyCallbacks.push(function(){{player=new YT.Player(playerFrame,{{events:{{'onStateChange': onPlayerStateChange}}}});}}); playerWrap.addEventListener(""click"", function(){{let playerState=player.getPlayerState(); if (playerState==YT.PlayerState.ENDED){{player.seekTo(0);}}else if (playerState==YT.PlayerState.PAUSED){{player.playVideo();}}}});}}window.onYouTubeIframeAPIReady=function(){{for (let callback of onYouTubeIframeAPIReadyCallbacks){{callback();}}}}; window.hideYTActivated=true;}});</script>", selectedVideo.VideoId);
            // Hidden overflow keeps the 97vh-high iframe from making the WebView scroll.
            var page = $"<html style=\"overflow: hidden;\"><body>{html}</body></html>";
            VideoView.Source = new HtmlWebViewSource() { Html = page };
          
        }

        /// <summary>
        /// If MainPage is not a MainView, or its Detail is not a CustomNavigationView, an `as` cast
        /// yields null and the member access throws a NullReferenceException.
        /// </summary>
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            await ((Application.Current.MainPage as MainView).Detail as CustomNavigationView).PopAsync();
        }

        /// <summary>
        /// Every navigation that passes this filter shows Loading, and VideoView_Navigated hides it
        /// again.
        /// </summary>
        private void VideoView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            // This is a plain substring test on the whole URL, so a match anywhere, including in
            // the query string, blocks the page: the navigation is cancelled and the player stays.
            if (e.Url.Contains("channel") || e.Url.Contains("signin") || e.Url.Contains("watch")
                || e.Url.Contains("facebook") || e.Url.Contains("twitter") || e.Url.Contains("support"))
            {
              
                // Cancelling keeps the WebView on the player page, and Loading is left unchanged.
                e.Cancel = true;
            }
            else
                Loading.IsVisible = true;
        }

        private void VideoView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            // WebNavigatedEventArgs.Result is not checked, so a failed load also clears the
            // indicator.
            Loading.IsVisible = false;
        }
    }
}
