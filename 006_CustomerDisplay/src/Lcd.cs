/*
 * Locates the customer-facing screen: with exactly two screens attached, it runs the Windows
 * display switcher to extend the desktop, waits for it to exit, and returns the bounds of the
 * second screen.
 */
namespace CustomerDisplay
{
    using System;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;

    public class Lcd
    {
        /// <summary>
        /// True only for exactly two screens; a single screen gives false, and so do three or more.
        /// </summary>
        public bool HasSecondLcd => Screen.AllScreens.Length == 2;

        public Rectangle SecondLcdRectangle()
        {
            if (!this.HasSecondLcd)
            {
                throw new Exception("Can not find the second display");
            }

            // Going through Sysnative lets a 32-bit process on 64-bit Windows reach the native
            // System32 copy of the switcher.
            var displaySwitcher = Path.Combine(
                Path.Combine(Environment.GetEnvironmentVariable("SystemRoot"), "Sysnative"),
                "DisplaySwitch.exe");
            var p = new Process
                        {
                            StartInfo =
                            {
                                CreateNoWindow = true,
                                WindowStyle = ProcessWindowStyle.Hidden,
                                FileName = displaySwitcher,
                                Arguments = "/extend",
                                UseShellExecute = false
                            }
                        };
            p.Start();
            p.WaitForExit();
            return Screen.AllScreens[1].Bounds;
        }
    }
}
