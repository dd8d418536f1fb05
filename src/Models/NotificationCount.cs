/*
 * Wraps a single integer notification count.
 */
namespace Jalvalia.Models
{
    public class NotificationCount
    {
        public int Count { get; set; }
    }
}
