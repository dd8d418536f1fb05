namespace Jalvalia.Helpers
{
    /// <summary>
    /// What a selector lists, and the message name its pick is sent back under.
    /// </summary>
    public class Filter
    {
        public string FilterCriteria { get; set; }

        public string BroadcasterMessage { get; set; }
    }
}
