namespace Jalvalia.Enums
{
    /// <summary>
    /// Sent as its number; the order follows SignUpViewModel's salutation buttons.
    /// </summary>
    public enum Salutation
    {
        Miss,
        Mr,
        Mrs,
        Dr,
        MS
    }
}
