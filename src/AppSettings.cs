using System.IO.IsolatedStorage;

namespace Soccer_News
{
    /// <summary>
    /// The app's settings, kept in the phone's isolated storage.
    /// </summary>
    public static class AppSettings
    {
        public static bool TryGetSetting<T>(string key, out T value)
        {
            return IsolatedStorageSettings.ApplicationSettings.TryGetValue<T>(key, out value);
        }

        public static void StoreSetting(string key, object value)
        {
            IsolatedStorageSettings.ApplicationSettings[key] = value;
        }
    }
}
