/*
 * RegistryValues writes chosen settings under the app's registry key and deletes them on dispose;
 * SettingsTests pairs it with a temporary or missing JSON file to check which source each lookup
 * reads and what a failed or non-object download leaves.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Microsoft.Win32;
using Xunit;

namespace E_START_App_v4.Tests
{
    /// <summary>
    /// Sets the app's registry values for one test and deletes them again.
    /// </summary>
    public class RegistryValues : IDisposable
    {
        private readonly string key = Settings.GetValue<string>(Settings.Key.registry_key);
        private readonly List<string> names = new List<string>();

        public void Set(Settings.Key name, object value)
        {
            Registry.SetValue(key, name.ToString(), value);
            names.Add(name.ToString());
        }

        public void Dispose()
        {
            // The stored key starts with a hive name, so the part after the first backslash is
            // opened under CurrentUser; this only works if registry_key points into
            // HKEY_CURRENT_USER.
            using (RegistryKey k = Registry.CurrentUser.OpenSubKey(key.Substring(key.IndexOf('\\') + 1), true))
            {
                // Passing false means a name set twice, or already gone, is skipped rather than
                // raising.
                names.ForEach(n => k.DeleteValue(n, false));
            }
        }
    }

    public class SettingsTests : IDisposable
    {
        private readonly RegistryValues registry = new RegistryValues();

        public void Dispose()
        {
            registry.Dispose();
        }

        [Fact]
        public void GetValueTakesRegistryThenDownloadedJsonThenDefault()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "{\"main_width\": 640, \"main_height\": 120, \"update_check_period\": 60.0}");
            // A file URI serves the JSON without a server.
            registry.Set(Settings.Key.json_url, new Uri(file).AbsoluteUri);
            // The registry's 200 must beat the JSON's 120 for main_height.
            registry.Set(Settings.Key.main_height, 200);
            Settings.Initialize();
            Assert.Equal(200, Settings.GetValue<int>(Settings.Key.main_height));
            Assert.Equal(640, Settings.GetValue<int>(Settings.Key.main_width));
            Assert.Equal("0.0.0.0", Settings.GetValue<string>(Settings.Key.installer_version));
            // A number that the deserializer does not hand back as int is still read as int.
            Assert.Equal(60, Settings.GetValue<int>(Settings.Key.update_check_period));

            // A document whose top level is no object leaves only registry values and defaults.
            File.WriteAllText(file, "[]");
            Settings.Initialize();
            File.Delete(file);
            // The earlier 640 is gone, so each Initialize discards what the previous download
            // supplied.
            Assert.Equal(500, Settings.GetValue<int>(Settings.Key.main_width));
        }

        [Fact]
        public void FailedDownloadThrowsAndLookupsGiveDefaults()
        {
            string missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            registry.Set(Settings.Key.json_url, new Uri(missing).AbsoluteUri);
            // Initialize passes the failure on, which is why Main and the Updater timer catch it.
            Assert.Throws<WebException>(() => Settings.Initialize());
            Assert.Equal(500, Settings.GetValue<int>(Settings.Key.main_width));
            Assert.Equal(95, Settings.GetValue<int>(Settings.Key.main_height));
        }
    }
}
