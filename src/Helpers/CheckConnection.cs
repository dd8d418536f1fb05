using Plugin.Connectivity;

namespace Jalvalia.Helpers
{
    public static class CheckConnection
    {
        /// <summary>
        /// True when the device has no network connection.
        /// </summary>
        public static bool DoINotHaveInternet()
        {
            return !CrossConnectivity.Current.IsConnected;
        }
    }
}
