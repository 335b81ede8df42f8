// Stand-in for Xamarin.Essentials' Preferences and Connectivity, which the served package only
// offers on a device: preferences live in a JSON file in the user's data folder, and network
// access is read from the machine's interfaces.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        private static string FilePath => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create),
            "preferences.json");

        private static Dictionary<string, object> Read() => File.Exists(FilePath)
            ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath))
            : new Dictionary<string, object>();

        public static bool Get(string key, bool defaultValue)
        {
            return Read().TryGetValue(key, out var value) ? Convert.ToBoolean(value) : defaultValue;
        }

        public static void Set(string key, bool value)
        {
            var all = Read();
            all[key] = value;
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(all));
        }
    }

    public enum NetworkAccess { Unknown, None, Local, ConstrainedInternet, Internet }

    public static class Connectivity
    {
        /// <summary>
        /// Internet when an interface other than loopback is up, otherwise None.
        /// </summary>
        public static NetworkAccess NetworkAccess =>
            NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up
                && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                ? NetworkAccess.Internet : NetworkAccess.None;
    }
}
