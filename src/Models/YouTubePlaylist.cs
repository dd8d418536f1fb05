/*
 * One playlist's id, title and thumbnail address, with no logic.
 */
namespace Jalvalia.Models
{
    public class YouTubePlaylist
    {
        public string Id { get; set; }

        public string Title { get; set; }

        public string DefaultThumbnailUrl { get; set; }
    }
}
