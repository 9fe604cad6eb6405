/*
 * Checks that Updater.Check opens nothing when installer_version equals this program's version and
 * exactly one update window when it is newer, however often Check runs.
 */
using Xunit;

namespace E_START_App_v4.Tests
{
    public class UpdaterTests
    {
        [Fact]
        public void NewerInstallerOpensOneUpdateWindowAndAnEqualOneNone()
        {
            using (RegistryValues registry = new RegistryValues())
            {
                registry.Set(Settings.Key.installer_version, "4.0.0.0");
                Updater.Check();
                Assert.DoesNotContain(WebViewFormManager.forms, f => f.name == Updater.WebViewName);

                registry.Set(Settings.Key.installer_version, "4.0.1.0");
                Updater.Check();
                // The second call finds the open window in WebViewFormManager.forms and returns.
                Updater.Check();
                WebViewForm dialog = Assert.Single(WebViewFormManager.forms, f => f.name == Updater.WebViewName);
                dialog.Close();
            }
        }
    }
}
