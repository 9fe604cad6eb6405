using System;
using System.Windows.Forms;

namespace E_START_App_v4
{
    static class Program
    {
        /// <summary>
        /// Loads the settings, opens the main window, hooks the mouse and runs the message loop.
        /// </summary>
        [STAThread]
        static void Main()
        {
            try
            {
                Settings.Initialize();
            }
            catch (Exception)
            {
                // Lookups fall back to registry values and defaults.
            }
            WebViewForm main = WebViewFormManager.Open("main", Settings.GetValue<string>(Settings.Key.main_url),
                Settings.GetValue<int>(Settings.Key.main_width), Settings.GetValue<int>(Settings.Key.main_height));
            if (Settings.GetValue<bool>(Settings.Key.visible))
            {
                main.Show();
            }
            MouseEventHook.StartHook();
            Updater.Start();
            Application.Run();
        }
    }
}
