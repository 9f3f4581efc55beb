/*
 * Starts the program: switches on keyboard cues, then runs SakaForm as the main window.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace EldaVan
{
    static class Program
    {
        [DllImport("user32.dll")]
        static extern int SystemParametersInfo(int uAction, int uParam, int lpvParam, int fuWinIni);

        const int SPI_SETKEYBOARDCUES = 0x100B;
        const int SPIF_SENDWININICHANGE = 0x2;        

        /// <summary>
        /// Main entry point for application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Sets the system-wide option to always underline access keys and broadcasts the
            // change to open windows, so it affects all programs, not only this one.
            SystemParametersInfo(SPI_SETKEYBOARDCUES, 0, 1, SPIF_SENDWININICHANGE);

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new SakaForm());
        }
    }
}
