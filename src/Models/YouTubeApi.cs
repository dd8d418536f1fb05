namespace Jalvalia.Models
{
    /// <summary>
    /// The video settings: the API key and the playlists as comma-separated lists matched by
    /// position.
    /// </summary>
    public class YouTubeApi
    {
        public string YoutubeKey { get; set; }

        public string PlaylistIds { get; set; }

        public string PlaylistNames { get; set; }

        public string PlaylistImages { get; set; }
    }
}
