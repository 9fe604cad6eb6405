using System;
using System.Windows.Forms;

namespace E_START_App_v4
{
    /// <summary>
    /// Opens the update window when the settings announce an installer newer than this program.
    /// </summary>
    public static class Updater
    {
        public const string WebViewName = "update_dialog";

        /// <summary>
        /// Runs the check now, then every update_check_period seconds on fresh settings.
        /// </summary>
        public static void Start()
        {
            Check();
            Timer timer = new Timer();
            timer.Interval = Settings.GetValue<int>(Settings.Key.update_check_period) * 1000;
            timer.Tick += (sender, e) =>
            {
                try
                {
                    Settings.Initialize();
                }
                catch (Exception)
                {
                }
                Check();
            };
            timer.Start();
        }

        /// <summary>
        /// Opens one update window while none is open and installer_version is newer.
        /// </summary>
        public static void Check()
        {
            Version installer = new Version(Settings.GetValue<string>(Settings.Key.installer_version));
            if (installer <= typeof(Updater).Assembly.GetName().Version
                || WebViewFormManager.forms.Exists(f => f.name == WebViewName))
            {
                return;
            }
            WebViewForm dialog = WebViewFormManager.Open(WebViewName,
                Settings.GetValue<string>(Settings.Key.update_dialog_url), 400, 300);
            dialog.StartPosition = FormStartPosition.CenterScreen;
            dialog.Show();
        }
    }
}
