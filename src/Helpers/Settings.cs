using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace Jalvalia.Helpers
{
    /// <summary>
    /// The app's stored values, kept in Application.Current.Properties and saved on every change,
    /// so they outlive the process.
    /// </summary>
    public static class Settings
    {
        public static string UserName
        {
            get => Get(string.Empty);
            set => Set(value);
        }

        public static string Password
        {
            get => Get(string.Empty);
            set => Set(value);
        }

        /// <summary>
        /// Empty when nobody is signed in; NavigationService starts at Home then.
        /// </summary>
        public static string CustomerId
        {
            get => Get(string.Empty);
            set => Set(value);
        }

        public static string FirstName
        {
            get => Get(string.Empty);
            set => Set(value);
        }

        public static string LastName
        {
            get => Get(string.Empty);
            set => Set(value);
        }

        public static string MobileNumber
        {
            get => Get(string.Empty);
            set => Set(value);
        }

        /// <summary>
        /// Non-empty once the customer has an address.
        /// </summary>
        public static string PinCode
        {
            get => Get(string.Empty);
            set => Set(value);
        }

        public static string RecId
        {
            get => Get(string.Empty);
            set => Set(value);
        }

        /// <summary>
        /// Guid texts of the state, city and district picked last, which narrow the selectors.
        /// </summary>
        public static string GeoLocatorState
        {
            get => Get<string>(null);
            set => Set(value);
        }

        public static string GeoLocatorCity
        {
            get => Get<string>(null);
            set => Set(value);
        }

        public static string GeoLocatorDistrict
        {
            get => Get<string>(null);
            set => Set(value);
        }

        public static int NotificationUnredCount
        {
            get => Get(0);
            set => Set(value);
        }

        public static bool ShouldCheckForUpdate
        {
            get => Get(true);
            set => Set(value);
        }

        public static bool ShouldLogOut
        {
            get => Get(false);
            set => Set(value);
        }

        static T Get<T>(T defaultValue, [CallerMemberName] string key = null)
        {
            if (!Application.Current.Properties.TryGetValue(key, out object value) || value == null)
                return defaultValue;
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        static void Set<T>(T value, [CallerMemberName] string key = null)
        {
            Application.Current.Properties[key] = value;
            Application.Current.SavePropertiesAsync();
        }
    }
}
