namespace Jalvalia.Enums
{
    /// <summary>
    /// Attachment types; None marks a file that cannot be sent.
    /// </summary>
    public enum FileType
    {
        None,
        JPG,
        PNG,
        PDF,
        DOC,
        GIF,
        TIFF,
        BMP
    }
}
