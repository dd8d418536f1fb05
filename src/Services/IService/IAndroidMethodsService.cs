namespace Jalvalia.Services.IService
{
    /// <summary>
    /// Platform calls that shared code cannot make itself; implemented by the platform.
    /// </summary>
    public interface IAndroidMethodsService
    {
        void CloseApp();
    }
}
