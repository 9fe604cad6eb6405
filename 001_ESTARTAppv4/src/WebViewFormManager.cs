using System.Collections.Generic;

namespace E_START_App_v4
{
    /// <summary>
    /// Opens the app's windows and keeps the list of those still open.
    /// </summary>
    public static class WebViewFormManager
    {
        public static List<WebViewForm> forms = new List<WebViewForm>();

        /// <summary>
        /// Creates the window and lists it until it closes; showing it is left to the caller.
        /// </summary>
        public static WebViewForm Open(string name, string url, int width, int height)
        {
            WebViewForm f = new WebViewForm(name, url, width, height);
            f.FormClosed += (sender, e) => forms.Remove(f);
            forms.Add(f);
            return f;
        }
    }
}
