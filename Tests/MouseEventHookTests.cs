/*
 * Shows three borderless 200 by 100 windows at fixed spots, parks the pointer inside main, feeds
 * button and move events straight to MouseEventHook and checks where the windows end up.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace E_START_App_v4.Tests
{
    /// <summary>
    /// Runs under Xvfb with the Windows stand-in: the pointer decides which window is active.
    /// </summary>
    public class MouseEventHookTests : IDisposable
    {
        private readonly WebViewForm main = Open("main", 100, 50);
        private readonly WebViewForm other = Open("other", 100, 300);
        private readonly WebViewForm update = Open(Updater.WebViewName, 500, 300);

        private static WebViewForm Open(string name, int x, int y)
        {
            WebViewForm f = WebViewFormManager.Open(name, "about:blank", 200, 100);
            // Manual placement makes Show keep the Location set next instead of a system-chosen
            // spot.
            f.StartPosition = FormStartPosition.Manual;
            f.Location = new Point(x, y);
            f.Show();
            return f;
        }

        private static void PointerAt(int x, int y)
        {
            Cursor.Position = new Point(x, y);
            Application.DoEvents();
        }

        public MouseEventHookTests()
        {
            PointerAt(150, 80);
        }

        /// <summary>
        /// Releasing the button ends any drag a test left open in the hook's static state; closing
        /// takes each window off WebViewFormManager.forms.
        /// </summary>
        public void Dispose()
        {
            MouseEventHook.OnLButtonUp(0, 0);
            new[] { main, other, update }.ToList().ForEach(f => f.Close());
        }

        [Fact]
        public void PressInsideThenMovesDragAllButTheUpdateWindowUntilRelease()
        {
            MouseEventHook.OnLButtonDown(150, 80);
            MouseEventHook.OnMouseMove(155, 78);
            MouseEventHook.OnMouseMove(158, 79);
            MouseEventHook.OnLButtonUp(158, 79);
            MouseEventHook.OnMouseMove(170, 90);
            // Moves of (+5,-2) then (+3,+1) add up to (+8,-1), so main goes from (100,50) to
            // (108,49); the move after release changes nothing.
            Assert.Equal(new Point(108, 49), main.DesktopLocation);
            Assert.Equal(new Point(108, 299), other.DesktopLocation);
            Assert.Equal(new Point(500, 300), update.DesktopLocation);
        }

        [Fact]
        public void PressJustRightOfAFormStartsNoDrag()
        {
            // Main spans x 100 to 299, so x 300 is the first column outside it.
            MouseEventHook.OnLButtonDown(300, 80);
            MouseEventHook.OnMouseMove(310, 90);
            Assert.False(MouseEventHook.isDrag);
            Assert.Equal(new Point(100, 50), main.DesktopLocation);
        }

        [Fact]
        public void LosingActivationCancelsTheDrag()
        {
            MouseEventHook.OnLButtonDown(150, 80);
            // (50,250) lies outside all three windows, which deactivates main before the move
            // arrives.
            PointerAt(50, 250);
            MouseEventHook.OnMouseMove(155, 78);
            Assert.False(MouseEventHook.isDrag);
            Assert.Equal(new Point(100, 50), main.DesktopLocation);
        }
    }
}
