/*
 * Sets up a data-sync object that implements IDataSync and holds two Enterprise Library SQL Server
 * database handles, one built from a CRM connection string and one from an ERP connection string.
 * A static list of sixteen handheld version strings is filled once by the static constructor and
 * shared by every instance, as a reference for sync checks.
 */
namespace ZalvoLio.Frame.DataSync
{
    using System;
    using System.Collections.Generic;
    using System.Data.Common;
    using ZalvoLio.Frame.Common.BaseObject;
    using ZalvoLio.Frame.Common.Constants;
    using ZalvoLio.Frame.Common.Helper;
    using ZalvoLio.Frame.Common.Log;
    using ZalvoLio.Frame.Common.StoredProcedure;
    using ZalvoLio.Frame.DataSync.Parameters;
    using ZalvoLio.Frame.DataSync.SQLBuilder;
    using ZalvoLio.Frame.DataSync.Utils;
    using Microsoft.Practices.EnterpriseLibrary.Data;
    using Microsoft.Practices.EnterpriseLibrary.Data.Sql;
    using ZalvoLio.Frame.Common.BaseFunction;

    /// <summary>
    /// 同步机器对象
    /// </summary>
    public partial class ECT2HH : IDataSync
    {
        #region 变量
        /// <summary>
        /// Handle for the CRM database, built from the constructor's first argument.
        /// </summary>
        private Database db = null;
        /// <summary>
        /// Handle for the ERP database, built from the second argument, so the two connection
        /// strings must be passed in that order.
        /// </summary>
        private Database erpdb = null;

        /// <summary>
        ///支持的手持版本;
        /// 数据同步检查的时候可以作为参考
        /// </summary>
        private static List<String> supportVer = new List<String>();

        /// <summary>
        /// 手持设备的版本
        /// </summary>
        private HHVer hhver;
        #endregion

        #region 构造函数一
        /// <summary>
        /// 初始化同步机器
        /// </summary>
        /// <param name="crmconstr">crm数据库的连接字符串</param>
        /// <param name="erpconstr">erp数据库的连接字符串</param>
        public ECT2HH(String crmconstr, String erpconstr)
        {
            this.db = new SqlDatabase(crmconstr);
            this.erpdb = new SqlDatabase(erpconstr);
        }
        #endregion

        #region static ECT2HH()
        /// <summary>
        /// 初始化支持的手持版本
        /// </summary>
        static ECT2HH()
        {
            // The runtime runs this constructor once, before the class is first used, so every
            // instance sees the same filled list.
            supportVer.Add("GRASPHH200860");
            supportVer.Add("GRASPHH2008J60");
            supportVer.Add("GRASPHH2008JJ60");
            supportVer.Add("GRASPHH366");
            supportVer.Add("GRASPHH366_711");

            // The five entries above use the GRASPHH prefix, and the eleven from here on use
            // GRASP2HH.
            supportVer.Add("GRASP2HH");
            supportVer.Add("GRASP2HHJ1011322");
            supportVer.Add("GRASP2HHJ1022520");
            supportVer.Add("GRASP2HHJ1022521");
            supportVer.Add("GRASP2HHJ1030314");
            supportVer.Add("GRASP2HH1030314");
            supportVer.Add("GRASP2HHJ1050162");
            supportVer.Add("GRASP2HH1050162");
            supportVer.Add("GRASP2HHJ1060086");
            supportVer.Add("GRASP2HH1060086");
            supportVer.Add("GRASP2HHJ1061089");
       }
        #endregion
    }
}
