/*
 * Resolves application settings by key, looking first in the registry, then in a JSON document
 * downloaded by Initialize, and then in built-in defaults. Registry paths come from string
 * resources and are filled lazily by both Initialize and GetValue, so GetValue works before
 * Initialize has run, though until then it sees only registry values and defaults. Initialize
 * itself calls GetValue to find the JSON URL, so on the first call that URL comes from the
 * registry or the default.
 */
using MiniJSON;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Net;
using E_START_App.Properties;

namespace E_START_App_v4
{
    public static class Settings
    {
        /// <summary>
        /// Registry and JSON value names are the member names exactly as written, for example
        /// update_check_period.
        /// </summary>
        public enum Key
        {
            registry_key,
            json_url,
            main_url,
            visible,
            installer_url,
            update_dialog_url,
            installer_version,
            product_url,
            update_check_period,
            main_width,
            main_height,
            registry_top_key,
            logging_period
        }

        private static string registryTopKey = null;
        private static string registryKey = null;
        /// <summary>
        /// Null until Initialize succeeds, and also when the downloaded JSON's top level is not an
        /// object, because the as cast then yields null.
        /// </summary>
        private static Dictionary<string, object> json = null;
        public static string rawJson = null;

        public static void Initialize()
        {
            if( registryTopKey == null)
            {
                registryTopKey = E_START_App.Properties.Strings.RegistryTopKey;
            }
            if(registryKey == null)
            {
                registryKey = E_START_App.Properties.Strings.RegistryKey;
            }
            // If the download throws, the exception leaves Initialize before rawJson or json
            // change.
            using (WebClient wc = new WebClient())
            {
                rawJson = wc.DownloadString(Settings.GetValue<string>(Settings.Key.json_url));
                json = Json.Deserialize(rawJson) as Dictionary<string, object>;
            }
        }

        /// <summary>
        /// For a registry value T must match the stored type exactly, because unboxing a boxed value
        /// to another type throws InvalidCastException.
        /// </summary>
        public static T GetValue<T>(Settings.Key key)
        {
            // Ensure registryTopKey is initialized
            if (registryTopKey == null)
            {
                registryTopKey = E_START_App.Properties.Strings.RegistryTopKey;
            }
            // Ensure registryKey is initialized
            if (registryKey == null)
            {
                registryKey = E_START_App.Properties.Strings.RegistryKey;
            }
            // Try to get value from registry
            object val = Registry.GetValue(registryKey, key.ToString(), null);
            // The registry is read on every call, and a value found there always wins over JSON
            // and defaults.
            if (val != null)
            {
                return (T)val;
            }
            // Try to get value from json
            else if (json != null && json.ContainsKey(key.ToString()))
            { 
                // JSON numbers come back as the deserializer's own number types, so convert to T.
                return (T)System.Convert.ChangeType(json[key.ToString()], typeof(T));
            }
            // Return default value
            else
            {
                // Every Key member has a case, so default(T) is reached only for a value cast to
                // Key from outside the enum. Defaults are boxed with a fixed type:
                // update_check_period is an int 1800, so GetValue<int> returns 1800 while
                // GetValue<long> throws InvalidCastException.
                switch (key)
                {
                    case Key.registry_key:
                        // registry_key and registry_top_key return the resource-based paths
                        // already loaded at the top of this method.
                        return (T)(object)registryKey;
                    case Key.registry_top_key:
                        return (T)(object)registryTopKey;
                    case Key.json_url:
                        return (T)(object)E_START_App.Properties.Strings.DefaultJsonUrl;
                    case Key.main_url:
                        return (T)(object)E_START_App.Properties.Strings.DefaultMainUrl;
                    case Key.visible:
                        return (T)(object)true;
                    case Key.installer_version:
                        return (T)(object)"0.0.0.0";
                    case Key.installer_url:
                        return (T)(object)E_START_App.Properties.Strings.DefaultInstallerUrl;
                    case Key.update_dialog_url:
                        return (T)(object)E_START_App.Properties.Strings.DefaultUpdateDialogUrl;
                    case Key.update_check_period:
                        return (T)(object)1800;
                    case Key.logging_period:
                        return (T)(object)3600;
                    case Key.product_url:
                        return (T)(object)E_START_App.Properties.Strings.DefaultProductUrl;
                    case Key.main_width:
                        return (T)(object)500;
                    case Key.main_height:
                        return (T)(object)95;
                    default:
                        return default(T);
                }
            }
        }
    }
}
