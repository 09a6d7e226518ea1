/*
 * Starts the Windows Forms application with visual styles on and the default text rendering, and
 * runs Form1 until it closes.
 */
using System;
using System.Windows.Forms;
using WebBrowser;

namespace NicoNico
{
    static class Program
    {
        /// <summary>
        /// アプリケーションのメイン エントリポイントです。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            // Must run before any window is created, which is why it comes before Application.Run.
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}
