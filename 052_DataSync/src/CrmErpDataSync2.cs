/*
 * Wraps a CRM database and an ERP database, each built as a SQL Server database from its own
 * connection string, and passes a synchronization request to one of two versioned routines.
 * Synchronization checks the private IsRENMETRA_NET flag and forwards the direction, type ids,
 * object and Dep to Synchronization_net_v12 or Synchronization_v11, whose ErrMsg and ErrCode
 * become the caller's.
 */
using System.Collections.Generic;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;
using System.Data.SqlClient;
using ZalvoLio.Frame.DataSync;

public partial class CrmErpDataSync2 : IDataSync
{
    private const string SOFT_NAME = "财贸双全";
    private const string CRM_NAME = "CRM";    
    private bool IsRENMETRA_NET { get; set; }
    Database db;
    Database erpdb;
    /// <summary>
    /// The static constructor fills this once, before any instance exists, with eleven version
    /// codes in the order they are added.
    /// </summary>
    private static List<string>  supportVer = new List<string>();
    /// <summary>
    /// Each connection string gets its own SqlDatabase: crmconstr becomes db and erpconstr becomes
    /// erpdb.
    /// </summary>
    public CrmErpDataSync2(string crmconstr, string erpconstr)
    {
        this.db = new SqlDatabase(crmconstr);
        this.erpdb = new SqlDatabase(erpconstr);
    }
    static CrmErpDataSync2()
    {
        supportVer.Add("GJPCW88");
        supportVer.Add("GJPCW95");
        supportVer.Add("GJPCW98");
        supportVer.Add("GJPCW1001");
        supportVer.Add("GJPCW1101001");
        supportVer.Add("GJPCW1201001");
        supportVer.Add("GJPCW1351001");
        supportVer.Add("GJPCW1401001");
        supportVer.Add("GJPCW1451001");
        supportVer.Add("GJPCW1481001");
        supportVer.Add("GJPCW1581001");
    }
    public bool IsRenmetraNet { get; set; }
    private SoftVer hhver;
    public void Synchronization(int Direction, string crmTypeid, string erpTypeid, string strObject, string Dep, out string ErrMsg, out int ErrCode, int syncvip)
    {
        // The branch reads the private IsRENMETRA_NET, not the public IsRenmetraNet; when it is true the
        // v12 routine runs and the method returns before the v11 routine.
        if (this.IsRENMETRA_NET)
        {
            Synchronization_net_v12(Direction, crmTypeid, erpTypeid, strObject, Dep, out ErrMsg, out ErrCode);
            return;
        }

        // This runs only when the flag is false, and its out values become this method's result.
        Synchronization_v11(Direction, crmTypeid, erpTypeid, strObject, Dep, out ErrMsg, out ErrCode);

    }
}
