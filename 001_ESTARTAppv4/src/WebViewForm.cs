using System.Windows.Forms;

namespace E_START_App_v4
{
    /// <summary>
    /// A borderless window showing one web page; the global mouse hook is what moves it.
    /// </summary>
    public class WebViewForm : Form
    {
        /// <summary>
        /// Tells the windows apart, e.g. Updater.WebViewName for the update window.
        /// </summary>
        public string name;

        public WebViewForm(string name, string url, int width, int height)
        {
            this.name = name;
            FormBorderStyle = FormBorderStyle.None;
            ClientSize = new System.Drawing.Size(width, height);
            WebBrowser browser = new WebBrowser();
            browser.Dock = DockStyle.Fill;
            Controls.Add(browser);
            browser.Navigate(url);
        }
    }
}
