/*
 * Runs the database check of each of the four sales-register exporters in turn and prints one line
 * for each. The exit code is 0 only when every check passed, otherwise 1.
 */
using System;
using ZalvoLio.Frame.IErpDataChange;

namespace SalesRegisterDataExport
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点：用 setup.config 中的 CRM 和 ERP 连接，逐个创建各账套（A8、HH2、RENMETRA、V3）的
        /// 销售登记导出类，检查 ERP 数据库是否是该账套的数据库，输出结果。
        /// </summary>
        static int Main(string[] args)
        {
            int failed = 0;
            // Holds factories rather than instances, so a constructor that throws is caught by the
            // per-item try and the loop moves on to the next exporter.
            foreach (Func<IExportData> create in new Func<IExportData>[] {
                () => new SalesRegisterExportA8(),
                () => new SalesRegisterExportHH2(),
                () => new SalesRegisterExportRENMETRA(),
                () => new SalesRegisterExportV3() })
            {
                try
                {
                    IExportData export = create();
                    string errMsg;
                    bool ok = export.IsRightDb(out errMsg);
                    Console.WriteLine("{0}: {1}", export.GetType().Name, ok ? "数据库正确" : errMsg);
                    if (!ok)
                    {
                        failed++;
                    }
                }
                catch (Exception ex)
                {
                    // A thrown exception counts as a failure, like a false result from IsRightDb,
                    // but only its message is printed, without the exporter's name.
                    Console.WriteLine("{0}", ex.Message);
                    failed++;
                }
            }
            return failed == 0 ? 0 : 1;
        }
    }
}
