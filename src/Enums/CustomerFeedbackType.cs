namespace Jalvalia.Enums
{
    /// <summary>
    /// Sent as its number.
    /// </summary>
    public enum CustomerFeedbackType
    {
        General
    }
}
