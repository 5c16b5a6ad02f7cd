/*
 * Starts the data export application by turning on visual styles and GDI+ text rendering defaults,
 * then running the main export form until it closes.
 */
using System;
using System.Windows.Forms;

namespace DataExport
{
    static class DataExportProgram
    {
        /// <summary>
        /// 应用程序的主入口点：数据导出（DataExport.exe）。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FrmDataExport());
        }
    }
}
