using System;
using System.Windows.Forms;

namespace Albeno.Fiscal.WebViewHelper
{
    internal static class Program
    {
        /// <summary>
        /// Program consuming and extracting JIKR from SEF response
        /// </summary>
        /// <param name="args">
        /// The first arg - full path and name file where will be JIKR stored
        /// The second arg - request url that will be executed
        /// The third arg - folder of the WebView2 browser executable
        /// </param>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // The arguments must be in the order: file path, URL, browser folder.
            Application.Run(new Helper(args));
        }
    }
}
