using System;

namespace Jalvalia.Helpers
{
    /// <summary>
    /// Addresses and MessagingCenter message names. The outside addresses come from environment
    /// variables (default: the backend stand-in on this machine) and have no trailing slash.
    /// </summary>
    public static class Constants
    {
        public static readonly string baseUri = (Environment.GetEnvironmentVariable("JALVALIA_BASE_URI") ?? "http://127.0.0.1:5080").TrimEnd('/');

        /// <summary>
        /// The partner shop's token API for buying online; JALVALIA_PARTNER_URI moves it.
        /// </summary>
        public static readonly string partnerApiUri = (Environment.GetEnvironmentVariable("JALVALIA_PARTNER_URI") ?? "http://127.0.0.1:5080").TrimEnd('/');

        /// <summary>
        /// The YouTube Data API (v3) the video lists come from; JALVALIA_YOUTUBE_URI moves it.
        /// </summary>
        public static readonly string youTubeApiUri = (Environment.GetEnvironmentVariable("JALVALIA_YOUTUBE_URI") ?? "http://127.0.0.1:5080/youtube/v3").TrimEnd('/');

        /// <summary>
        /// Replaced by the key the backend hands out with the playlists.
        /// </summary>
        public static string YOUTUBE_API_KEY = string.Empty;

        public const string JALVALIA_CHANNEL_ID = "JALVALIA";

        public const string NO_INTERNET = "NO_INTERNET";

        // Reply names of the selectors opened from the address page.
        public const string CUSP_SELECT_STATE = "CUSP_SELECT_STATE";
        public const string CUSP_SELECT_DISTRICT = "CUSP_SELECT_DISTRICT";
        public const string CUSP_SELECT_CITY = "CUSP_SELECT_CITY";
        public const string CUSP_SELECT_PINCODE = "CUSP_SELECT_PINCODE";

        // Reply names of the selectors opened from the store locator.
        public const string GEO_SELECT_STATE = "GEO_SELECT_STATE";
        public const string GEO_SELECT_CITY = "GEO_SELECT_CITY";
        public const string GEO_SELECT_PINCODE = "GEO_SELECT_PINCODE";

        // Reply names of the selectors opened from the installation/demo request.
        public const string IDR_SELECT_ADDRESS = "IDR_SELECT_ADDRESS";
        public const string IDR_SELECT_CAT = "IDR_SELECT_CAT";
        public const string IDR_SELECT_SUB_CAT = "IDR_SELECT_SUB_CAT";

        // Reply names of the selectors opened from the service request.
        public const string NSR_SELECT_ADDRESS = "NSR_SELECT_ADDRESS";
        public const string NSR_SELECT_CAT = "NSR_SELECT_CAT";
        public const string NSR_SELECT_SUB_CAT = "NSR_SELECT_SUB_CAT";

        // Reply names of the selectors opened from the product registration.
        public const string PRR_SELECT_ADDRESS = "PRR_SELECT_ADDRESS";
        public const string PRR_SELECT_CAT = "PRR_SELECT_CAT";
        public const string PRR_SELECT_SUB_CAT = "PRR_SELECT_SUB_CAT";
        public const string PRR_SELECT_MAST = "PRR_SELECT_MAST";
        public const string PRR_SELECT_PROD = "PRR_SELECT_PROD";
    }
}
