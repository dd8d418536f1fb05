namespace Jalvalia.Models
{
    /// <summary>
    /// One video of a playlist.
    /// </summary>
    public class YouTubeItem
    {
        public string VideoId { get; set; }

        public string Title { get; set; }

        public string DefaultThumbnailUrl { get; set; }
    }
}
