using System;
using System.Windows.Forms;

namespace SelbeZa
{
    internal static class Program
    {
        /// <summary>
        /// SelbeZa.exe &lt;xml file&gt;: reads the sign parameters from the XML file, then shows MainForm,
        /// which starts the signing service and sends the sign request.
        /// </summary>
        [STAThread]
        private static int Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            if (args.Length < 1)
            {
                LogHelper.writeLog("缺少XML参数文件");
                return 1;
            }

            MainForm form = new MainForm();
            bool read = form.ReadXml(args[0]);
            LogHelper.writeLog("ReadXml " + args[0] + " : " + read);
            if (!read)
            {
                return 1;
            }

            Application.Run(form);
            return 0;
        }
    }
}
