/*
 * Declares a synchronous image resize from bytes to bytes, bounded by one size limit.
 */
namespace Jalvalia.Services.IService
{
    public interface IImageResizerService
    {
        byte[] ResizeImage(byte[] imageData, float maxWidthHeight);
    }
}
