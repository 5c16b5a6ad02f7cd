/*
 * Copies customer records and their contacts between a CRM SQL Server database and an ERP
 * database, in either direction. ProductVerIsOK reads the ERP version and fills vermsg and hhver.
 * Synchronization uses those two fields to choose which version-dependent stored-procedure
 * parameters to declare, so the version check has to run before a sync. Synchronization picks a
 * branch by object kind and direction, builds its parameterized commands once, then walks the
 * source rows. It matches each row to the other side by full name, inserts or updates it, and
 * gathers per-row failures into one message with ErrCode -1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;
using System.Data;
using System.Data.Common;
using ZalvoLio.Frame.Common;
using ZalvoLio.Frame.DataSync;
using ZalvoLio.Common.Resources;

/// <summary>
/// 2013-07-8,同步工贸版客户数据支持GJPCW1481001，其它部分支持
/// </summary>
public class CrmErpDataSync : IDataSync
{
    /// <summary>
    /// CRM database. Every CRM query and stored procedure in both directions runs through it,
    /// including the updateTime stamps that mark a customer as synced.
    /// </summary>
    Database db;
    /// <summary>
    /// ERP database. ProductVerIsOK reads its version table, and all btype lookups, inserts and
    /// updates run against it.
    /// </summary>
    Database erpdb;
    const string SOFT_NAME = "工贸版";
    const string CRM_NAME = "CRM";
    /// <summary>
    /// Only builds the two Database objects from the connection strings; no query runs until
    /// ProductVerIsOK or Synchronization is called.
    /// </summary>
    public CrmErpDataSync(string crmconstr, string erpconstr)
    {
        db = new SqlDatabase(crmconstr);
        erpdb = new SqlDatabase(erpconstr);
    }
    /// <summary>
    /// Version prefixes accepted by ProductVerIsOK, tested with StartsWith in list order, and the
    /// first match becomes vermsg. For example, a stored version gjpcw1481001sp is upper-cased to
    /// GJPCW1481001SP and matches GJPCW1481001. No entry is a prefix of another entry, so list
    /// order never changes which entry a version matches.
    /// </summary>
    private static List<string> supportVer = new List<string>() { "GJPCW55", "GJPCW60", "GJPCW68", "GJPCW1001", "GJPCW1111001", "GJPCW1351001", "GJPCW1481001", "GJPCW1581001" };
    /// <summary>
    /// Product family of the ERP database, set on a version match. It gates the EtypeId parameter,
    /// which only GM_68 gets on both procedures. When no prefix matches, it keeps whatever value it
    /// already had.
    /// </summary>
    SoftVer hhver;
    /// <summary>
    /// Upper-cased version string as read from T_GBL_SysdataCW; once a supported prefix matches,
    /// it holds that prefix instead. It stays null until ProductVerIsOK succeeds in reading it.
    /// The parameter blocks below compare it with == against whole version strings, so a value
    /// with a suffix after a supported prefix gets the same parameters as that prefix.
    /// </summary>
    string vermsg;
    /// <summary>
    /// 数据同步
    /// </summary>
    /// <param name="Direction">同步方向</param>
    /// <param name="crmTypeid">主分类typeid</param>
    /// <param name="erpTypeid">工贸版点</param>
    /// <param name="strObject">待同步对象(Interunit\Isingle)</param>
    /// <param name="ErrMsg">消息</param>
    /// <param name="ErrCode">错误码</param>
    public void Synchronization(int Direction, string crmTypeid, string erpTypeid, string strObject, string Dep, out string ErrMsg, out int ErrCode, int syncvip)
    {
        // ErrCode stays 0 unless the ERP node check fails or at least one row error is collected;
        // both set -1. The completion text chosen here is what the caller gets when nothing
        // replaces it. That includes a Direction other than 0 or 1: it takes the else text, and
        // the inner switch then does nothing.
        ErrCode = 0;
        if (Direction == 0)
        {
            ErrMsg = "从CRM到工贸版数据同步完成";
        }
        else
        {
            ErrMsg = "从工贸版到CRM数据同步完成";
        }
        // An empty department falls back to 001. Dep is read only when new CRM customers are
        // created from ERP records, where it is sent as chvDepartment.
        if (string.IsNullOrEmpty(Dep))
        {
            Dep = "001";
        }
        // Holds one line per failed row. Any content here turns the final message into an error
        // list and sets ErrCode to -1, even when most rows succeeded.
        StringBuilder errB = new StringBuilder();
        DbCommand dbCmd = null, cmd1 = null, cm2 = null, cm3 = null, cm4 = null;
        DataSet ds, ds1, ds2, ds3;
        // Values bound to the c1TypeID to c8TypeID parameters of spCRM_InterunitAdd.
        // AddInParameter stores the value the variable holds at that moment, so assigning to these
        // variables after the command is built does not change what is sent.
        object Classification1, Classification2, Classification3, Classification4, Classification6, Classification7, Classification8;
        object Linkcls1;
        object TypeId;
        int retvalue;
        DataRow dr;
        //同步时使用的单位
        string sbunitName = string.Empty;
        // The object kind is compared case-insensitively. interunit works on a CRM category or an
        // ERP node as a whole, while isingle starts from one CRM customer when sending to ERP. Any
        // other kind only sets an unsupported message with ErrCode 0. A null strObject throws
        // here, before any database access.
        switch (strObject.ToLower())
        {
            case "interunit":
                // Fills the {0} placeholder of the final error summary. It is set only for
                // interunit, so in the isingle branch the placeholder formats to an empty string.
                sbunitName = "客户";
                switch (Direction)
                {
                    case 0:
                        #region CRM到工贸版数据同步
                        // Selects customers of CRM category crmTypeid that pass the audit rule and
                        // changed since their last sync. The CASE lets every customer through when
                        // the category's IsAudit is 0; otherwise the customer's own IsAudit must
                        // be 1. A null updateTime means the customer was never synced, and an
                        // updateTime earlier than ModifyDate means it was edited after the last
                        // stamp. A stamp not earlier than ModifyDate keeps the customer out.
                        dbCmd = db.GetSqlStringCommand(@"SELECT a.TypeID,a.SerialNumber,a.CreateDate,a.Telephone,a.Fax,a.Email,a.interunitNamePy,a.Description,a.Field1,a.Field5,a.Field2,a.Field3,a.Field4,a.Field6,a.Name
                                                        FROM    CRM_Interunit AS a INNER JOIN dbo.CRM_InterunitStyle AS b ON a.Style = b.TypeID
                                                        WHERE  (CASE b.IsAudit WHEN 0 THEN 1 ELSE a.IsAudit END) = 1 AND a.IsDeleted = 0 AND a.Style = @Style AND ( a.updateTime IS NULL OR a.updateTime < a.ModifyDate )
                                                      ");
                        db.AddInParameter(dbCmd, "Style", DbType.AnsiString, crmTypeid);
                        ds = db.ExecuteDataSet(dbCmd);
                        // When there is nothing to send, the method returns at once with ErrCode
                        // 0. The ERP node is not checked in that case, and the closing
                        // string.Format is not reached.
                        if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                        {
                            ErrMsg = "指定的客户主分类下没有客户数据需要同步！";
                            ErrCode = 0;
                            return;
                        }
                        // Picks one contact per customer to send as the ERP person. Rows are
                        // ordered by DefaultLinkMan descending, so the highest flag value comes
                        // first. Only its Name column is used below, and a customer with no
                        // contacts sends an empty person.
                        cm2 = db.GetSqlStringCommand(@"SELECT top 1 Name, Sex, BirthDay, Job, OfficePhone, Fax, OfficeEMail, PersonEMail, 
                                                            MailAddress, Address, PostalCode, HomePhone, Description, DefaultLinkMan,MobilePhone
                                                            FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID order by DefaultLinkMan desc ");
                        db.AddInParameter(cm2, "InterunitTypeID", DbType.AnsiString);
                        // Marks a CRM customer as synced by setting updateTime to the server time;
                        // the statement sets no other column. It runs only after the ERP procedure
                        // returns 0, so a row that failed is selected again on the next run.
                        DbCommand updstate = db.GetSqlStringCommand("update CRM_Interunit set updateTime=getdate() where typeid=@TypeID");
                        db.AddInParameter(updstate, "TypeID", DbType.AnsiString);

                        // The target ERP node must exist and not be deleted; otherwise the method
                        // returns with ErrCode -1 before any write. Every new record below is
                        // created under this node through Parid.
                        cmd1 = erpdb.GetSqlStringCommand(@"select 1 from btype where typeId=@typeId and deleted=0");
                        erpdb.AddInParameter(cmd1, "typeId", DbType.AnsiString, erpTypeid);
                        ds1 = erpdb.ExecuteDataSet(cmd1);
                        if (ds1 == null || ds1.Tables.Count == 0 || ds1.Tables[0].Rows.Count == 0)
                        {
                            ErrMsg = "指定的工贸版版客户节点不存在！";
                            ErrCode = -1;
                            return;
                        }
                        // Finds an ERP record whose FullName equals the CRM customer name; full
                        // name is the only key linking the two sides here. TOP 1 has no ORDER BY,
                        // so when several records share a name the query does not define which one
                        // comes back. EtypeId is in the column list, so btype needs that column
                        // for this lookup to run.
                        DbCommand cmdFind = erpdb.GetSqlStringCommand(@"SELECT top 1 [typeId] ,[parid] ,[leveal] ,[soncount] ,[sonnum] ,[UserCode] ,[FullName] ,[Name] ,[Area] ,[TelAndAddress] ,[PostCode] ,[Person] ,[TaxNumber] ,[BankAndAcount] 
                                                                    ,[Comment] ,[ARTotal] ,[APTotal] ,[ARTotal00] ,[APTotal00] ,[deleted] ,[Namepy] ,[Rec] ,[ParRec] ,[isclient] ,[arlimit] ,[aplimit] ,[AreaTypeID] ,[otherar] ,[otherap] ,[arsaletax] 
                                                                    ,[apbuytax] ,[preprice] ,[fax] ,[otherar00] ,[otherap00]
                                                                    ,[arsaletax00] ,[apbuytax00] ,[SendGoods] ,[SendGoods00] ,[SendGoodsJ] ,[SendGoodsJ00] ,[OrderNo] ,[LastOperaterID],[LastOperatDay] ,[RDate] ,[BankAcount],[Email],[PreApTotal00]
                                                                    ,[PreARTotal00],[PreARTotal],[PreAPTotal],[WeiWaiAPTotal00],[WeiWaiPreAPTotal00],[WeiWaiAPTotal],[WeiWaiPreAPTotal],[isWeiWai],[EtypeId] FROM [Btype] where Fullname=@Fullname");
                        erpdb.AddInParameter(cmdFind, "Fullname", DbType.AnsiString);

                        // DBNull placeholder used as the starting value of both ReturnValue
                        // parameters; each procedure's return code replaces it after the call.
                        System.DBNull objNullValue = System.DBNull.Value;
                        DbCommand cmd2;
                        // Insert procedure, built once and re-bound for every row with
                        // SetParameterValue. Parid, dbname, the opening balances, the limits,
                        // rdate, deleted and isWeiWai are fixed here, so per row only the values
                        // taken from the CRM row, isClient and EtypeId change. A stored-procedure
                        // call binds parameters by name, so the set of names, not their order, has
                        // to match what the procedure declares.
                        DbCommand cmd = erpdb.GetStoredProcCommand("P_BAS_InsertB");
                        // Return code of the procedure. The loop treats 0 as success and any other
                        // value as a failed row.
                        erpdb.AddParameter(cmd, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Default, objNullValue);
                        erpdb.AddInParameter(cmd, "Parid", DbType.AnsiString, erpTypeid);
                        erpdb.AddInParameter(cmd, "dbname", DbType.AnsiString, "btype");
                        erpdb.AddInParameter(cmd, "FullName", DbType.AnsiString);
                        // Name is always sent empty. area starts empty and is overwritten for each
                        // row with the CRM telephone. The balance and limit parameters are strings
                        // holding 0.
                        erpdb.AddInParameter(cmd, "Name", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmd, "UserCode", DbType.AnsiString);
                        erpdb.AddInParameter(cmd, "area", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmd, "TelAndAddress", DbType.AnsiString);
                        erpdb.AddInParameter(cmd, "PostCode", DbType.AnsiString);
                        erpdb.AddInParameter(cmd, "Person", DbType.AnsiString);
                        erpdb.AddInParameter(cmd, "taxNumber", DbType.AnsiString);
                        erpdb.AddInParameter(cmd, "account", DbType.AnsiString);
                        erpdb.AddInParameter(cmd, "Artotal00", DbType.AnsiString, "0");
                        erpdb.AddInParameter(cmd, "Aptotal00", DbType.AnsiString, "0");
                        erpdb.AddInParameter(cmd, "Comment", DbType.AnsiString);
                        erpdb.AddInParameter(cmd, "namePy", DbType.AnsiString);
                        erpdb.AddInParameter(cmd, "isClient", DbType.Int32);
                        // These version blocks add to the same parameter set. For GJPCW1581001,
                        // for example, the insert gets SettleId, AttnID, TaxRegNum, NewTypeID,
                        // Mobile, Comment1 to Comment8 and SettleMode. SettleId alone goes to
                        // GJPCW1481001 and GJPCW1581001.
                        if (vermsg == "GJPCW1481001" || vermsg == "GJPCW1581001")
                        {
                            erpdb.AddInParameter(cmd, "SettleId", DbType.String, string.Empty);
                        }
                        erpdb.AddInParameter(cmd, "areaTypeId", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmd, "fax", DbType.AnsiString);
                        erpdb.AddInParameter(cmd, "preprice", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmd, "upperlimit", DbType.AnsiString, "0");
                        erpdb.AddInParameter(cmd, "aplimit", DbType.AnsiString, "0");
                        erpdb.AddInParameter(cmd, "rdate", DbType.Int32, 0);
                        erpdb.AddInParameter(cmd, "deleted", DbType.Int32, 0);
                        erpdb.AddInParameter(cmd, "BankAcount", DbType.AnsiString);
                        erpdb.AddInParameter(cmd, "email", DbType.AnsiString);
                        // EtypeId exists only for GM_68 databases. Inserts set it to an empty
                        // string, and updates pass back the value already on the record.
                        if (hhver == SoftVer.GM_68)
                        {
                            erpdb.AddInParameter(cmd, "EtypeId", DbType.AnsiString);
                        }

                        erpdb.AddInParameter(cmd, "isWeiWai", DbType.Int32, 0);
                        // GJPCW1351001, GJPCW1481001 and GJPCW1581001 take AttnID and TaxRegNum,
                        // both fixed empty, plus an output NewTypeID sized 50 characters.
                        if (vermsg == "GJPCW1351001" || vermsg == "GJPCW1481001" || vermsg == "GJPCW1581001")
                        {
                            erpdb.AddInParameter(cmd, "AttnID", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cmd, "TaxRegNum", DbType.AnsiString, string.Empty);
                            erpdb.AddOutParameter(cmd, "NewTypeID", DbType.String, 50);
                        }

                        // Mobile and Comment1 to Comment8 are sent as empty Unicode strings; no
                        // CRM value flows into them.
                        if (vermsg == "GJPCW1481001" || vermsg == "GJPCW1581001")
                        {
                            erpdb.AddInParameter(cmd, "Mobile", DbType.String, string.Empty);
                            erpdb.AddInParameter(cmd, "Comment1", DbType.String, string.Empty);
                            erpdb.AddInParameter(cmd, "Comment2", DbType.String, string.Empty);
                            erpdb.AddInParameter(cmd, "Comment3", DbType.String, string.Empty);
                            erpdb.AddInParameter(cmd, "Comment4", DbType.String, string.Empty);
                            erpdb.AddInParameter(cmd, "Comment5", DbType.String, string.Empty);
                            erpdb.AddInParameter(cmd, "Comment6", DbType.String, string.Empty);
                            erpdb.AddInParameter(cmd, "Comment7", DbType.String, string.Empty);
                            erpdb.AddInParameter(cmd, "Comment8", DbType.String, string.Empty);
                        }
                        if (vermsg == "GJPCW1581001")
                        {
                            // SettleMode is added for GJPCW1581001 as Int32 with a null value and
                            // is not set again in the loop.
                            erpdb.AddInParameter(cmd, "SettleMode", DbType.Int32, null);
                        }

                        // Update procedure, also built once. Most of its inputs are filled per row
                        // from the existing ERP record, so identity fields, balances, limits and
                        // flags go back unchanged and only the contact-style fields take CRM
                        // values.
                        cmd2 = erpdb.GetStoredProcCommand("P_BAS_UpdateB");
                        erpdb.AddParameter(cmd2, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Default, objNullValue);
                        erpdb.AddInParameter(cmd2, "typeId", DbType.AnsiString);
                        erpdb.AddInParameter(cmd2, "dbname", DbType.AnsiString);
                        erpdb.AddInParameter(cmd2, "FullName", DbType.AnsiString);
                        erpdb.AddInParameter(cmd2, "name", DbType.AnsiString);
                        erpdb.AddInParameter(cmd2, "UserCode", DbType.AnsiString);
                        erpdb.AddInParameter(cmd2, "area", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmd2, "telAndAddress", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmd2, "postcode", DbType.AnsiString);
                        erpdb.AddInParameter(cmd2, "person", DbType.AnsiString);
                        erpdb.AddInParameter(cmd2, "taxnumber", DbType.AnsiString);
                        erpdb.AddInParameter(cmd2, "account", DbType.AnsiString);
                        erpdb.AddInParameter(cmd2, "Artotal00", DbType.AnsiString);
                        erpdb.AddInParameter(cmd2, "Aptotal00", DbType.AnsiString);
                        erpdb.AddInParameter(cmd2, "comment", DbType.AnsiString);
                        erpdb.AddInParameter(cmd2, "namepy", DbType.AnsiString);
                        erpdb.AddInParameter(cmd2, "isclient", DbType.Int32);
                        if (vermsg == "GJPCW1481001" || vermsg == "GJPCW1581001")
                        {
                            erpdb.AddInParameter(cmd2, "SettleId", DbType.String, string.Empty);
                        }
                        erpdb.AddInParameter(cmd2, "areaTypeId", DbType.AnsiString);
                        erpdb.AddInParameter(cmd2, "fax", DbType.AnsiString);
                        erpdb.AddInParameter(cmd2, "preprice", DbType.AnsiString);
                        erpdb.AddInParameter(cmd2, "upperlimit", DbType.AnsiString);
                        erpdb.AddInParameter(cmd2, "aplimit", DbType.AnsiString);
                        erpdb.AddInParameter(cmd2, "rdate", DbType.Int32);
                        erpdb.AddInParameter(cmd2, "deleted", DbType.Int32);
                        erpdb.AddInParameter(cmd2, "bankacount", DbType.AnsiString);
                        erpdb.AddInParameter(cmd2, "EMail", DbType.AnsiString);
                        if (hhver == SoftVer.GM_68)
                        {
                            erpdb.AddInParameter(cmd2, "EtypeId", DbType.AnsiString);
                        }
                        // Apart from NewTypeID, which only the insert declares, the update gets
                        // the same version-gated parameters as the insert.
                        if (vermsg == "GJPCW1351001" || vermsg == "GJPCW1481001" || vermsg == "GJPCW1581001")
                        {
                            erpdb.AddInParameter(cmd2, "AttnID", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cmd2, "TaxRegNum", DbType.AnsiString, string.Empty);
                        }
                        erpdb.AddInParameter(cmd2, "isWeiWai", DbType.Int32);
                        if (vermsg == "GJPCW1481001" || vermsg == "GJPCW1581001")
                        {
                            erpdb.AddInParameter(cmd2, "Mobile", DbType.String, string.Empty);
                            erpdb.AddInParameter(cmd2, "Comment1", DbType.String, string.Empty);
                            erpdb.AddInParameter(cmd2, "Comment2", DbType.String, string.Empty);
                            erpdb.AddInParameter(cmd2, "Comment3", DbType.String, string.Empty);
                            erpdb.AddInParameter(cmd2, "Comment4", DbType.String, string.Empty);
                            erpdb.AddInParameter(cmd2, "Comment5", DbType.String, string.Empty);
                            erpdb.AddInParameter(cmd2, "Comment6", DbType.String, string.Empty);
                            erpdb.AddInParameter(cmd2, "Comment7", DbType.String, string.Empty);
                            erpdb.AddInParameter(cmd2, "Comment8", DbType.String, string.Empty);
                        }
                        if (vermsg == "GJPCW1581001")
                        {
                            erpdb.AddInParameter(cmd2, "SettleMode", DbType.Int32, null);
                        }
                        object person;
                        //是否侍服企业
                        object isclient;
                        string ef = "";
                        // isClient is read once from the target node and copied onto every record
                        // inserted in this run.
                        DbCommand clientCmd = erpdb.GetSqlStringCommand("select isClient from btype where typeId=@typeId");
                        erpdb.AddInParameter(clientCmd, "typeId", DbType.AnsiString, erpTypeid);
                        // The cast needs a non-null integer. The node is known to exist (checked
                        // above), but a null isClient on that row still throws, and it would
                        // throw outside any per-row handler.
                        isclient = (int)erpdb.ExecuteScalar(clientCmd);
                        #region 同步
                        // Rows are handled one at a time, and a failing procedure call only adds
                        // an error line. The contact query and the name lookup sit outside any
                        // try, so a database error there ends the whole method with that
                        // exception. Rows already handled keep their ERP changes and stamps.
                        foreach (DataRow item in ds.Tables[0].Rows)
                        {
                            db.SetParameterValue(cm2, "InterunitTypeID", item["TypeID"]);
                            ds2 = db.ExecuteDataSet(cm2);
                            if (ds2 != null && ds2.Tables.Count != 0 && ds2.Tables[0].Rows.Count != 0)
                            {
                                dr = ds2.Tables[0].Rows[0];
                                // Cuts the contact name with GetByteString to limit 50, the same
                                // limit applied again when it is bound as Person.
                                person = ZalvoLio.Frame.Common.FunCommon.GetByteString(dr["name"], 50);
                            }
                            else
                            {
                                person = string.Empty;
                            }

                            // The lookup uses only the current CRM name, so a customer whose name
                            // changed is not found under its old name and goes down the insert
                            // path.
                            erpdb.SetParameterValue(cmdFind, "Fullname", item["name"]);
                            ds3 = erpdb.ExecuteDataSet(cmdFind);
                            // No record with that name means insert; otherwise the first record
                            // returned is updated.
                            if (ds3.Tables[0].Rows.Count == 0)
                            {
                                //添加企业
                                erpdb.SetParameterValue(cmd, "UserCode", FunCommon.GetByteString(item["SerialNumber"], 26));
                                // Field mapping on insert: SerialNumber becomes UserCode (limit
                                // 26), Telephone goes into area, Field1 into TelAndAddress, Field2
                                // into BankAcount, Field3 into taxNumber, Field5 into PostCode and
                                // Field6 into account. Each value is cut with the GetByteString
                                // limit written on its line, from 26 up to 1000.
                                erpdb.SetParameterValue(cmd, "FullName", FunCommon.GetByteString(item["Name"], 200));
                                erpdb.SetParameterValue(cmd, "area", FunCommon.GetByteString(item["telephone"], 66));
                                erpdb.SetParameterValue(cmd, "Fax", FunCommon.GetByteString(item["Fax"], 50));
                                erpdb.SetParameterValue(cmd, "Person", FunCommon.GetByteString(person, 50));
                                erpdb.SetParameterValue(cmd, "Comment", FunCommon.GetByteString(item["Description"], 1000));
                                // Email is bound without a length limit; a DBNull column becomes
                                // an empty string through ToString.
                                ef = item["Email"].ToString();
                                erpdb.SetParameterValue(cmd, "Email", ef);
                                erpdb.SetParameterValue(cmd, "telAndAddress", FunCommon.GetByteString(item["Field1"], 66));
                                erpdb.SetParameterValue(cmd, "Bankacount", FunCommon.GetByteString(item["Field2"], 50));
                                erpdb.SetParameterValue(cmd, "taxnumber", FunCommon.GetByteString(item["Field3"], 50));
                                erpdb.SetParameterValue(cmd, "PostCode", FunCommon.GetByteString(item["Field5"], 50));
                                erpdb.SetParameterValue(cmd, "Account", FunCommon.GetByteString(item["Field6"], 50));
                                erpdb.SetParameterValue(cmd, "namepy", FunCommon.GetByteString(item["interunitNamepy"], 66));
                                
                                erpdb.SetParameterValue(cmd, "isclient", isclient);

                                if (hhver == SoftVer.GM_68)
                                {
                                    erpdb.SetParameterValue(cmd, "EtypeId", "");
                                }
                                // A non-zero return code logs just the bracketed customer name,
                                // and zero stamps the CRM row so it leaves the change filter. An
                                // exception from either the procedure or the stamp is caught and
                                // logged with its message, and the loop goes on.
                                try
                                {
                                    erpdb.ExecuteNonQuery(cmd);
                                    retvalue = Convert.ToInt32(erpdb.GetParameterValue(cmd, "ReturnValue"));
                                    if (retvalue != 0)
                                    {
                                        errB.AppendLine(string.Format("【{0}】", item["name"].ToString()));
                                    }
                                    else
                                    {
                                        //同步标记
                                        db.SetParameterValue(updstate, "TypeID", item["TypeID"]);
                                        db.ExecuteNonQuery(updstate);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    errB.AppendLine(string.Format("从CRM到工贸版同步客户【{0}】发生错误：{1}！", item["name"].ToString(), ex.Message));
                                }
                            }//更新企业
                            else
                            {
                                // First record returned by the name lookup. Its values feed most
                                // update parameters, so the ERP side keeps its own codes, balances
                                // and settings.
                                dr = ds3.Tables[0].Rows[0];
                                // The update path reuses person for the contact already stored in
                                // the accounting record, so the CRM contact never replaces it.
                                person = dr["person"];
                                try
                                {
                                    // If binding the type id throws, an empty id is bound instead
                                    // and the update still runs with it.
                                    erpdb.SetParameterValue(cmd2, "TypeID", dr["TypeID"]);
                                }
                                catch (Exception)
                                {
                                    erpdb.SetParameterValue(cmd2, "TypeID", string.Empty);
                                }
                                // dbname is bound for each row because it was added to the update
                                // command without a value.
                                erpdb.SetParameterValue(cmd2, "dbname", "btype");
                                // FullName, UserCode, Name and NamePy come from the ERP record, so
                                // the update sends the record's existing name and code back; the
                                // CRM SerialNumber is not used on this path.
                                erpdb.SetParameterValue(cmd2, "FullName", dr["FullName"]);
                                erpdb.SetParameterValue(cmd2, "UserCode", dr["UserCode"]);
                                erpdb.SetParameterValue(cmd2, "Name", dr["Name"]);
                                erpdb.SetParameterValue(cmd2, "NamePy", dr["NamePy"]);
                                // Field1 is passed as is here, while the insert cuts it to 66 with
                                // GetByteString.
                                erpdb.SetParameterValue(cmd2, "TelAndAddress", item["Field1"]);
                                erpdb.SetParameterValue(cmd2, "area", FunCommon.GetByteString(item["TelePhone"], 66));
                                erpdb.SetParameterValue(cmd2, "Fax", FunCommon.GetByteString(item["Fax"], 50));
                                erpdb.SetParameterValue(cmd2, "PostCode", FunCommon.GetByteString(item["Field5"], 50));
                                erpdb.SetParameterValue(cmd2, "Person", FunCommon.GetByteString(person, 50));
                                erpdb.SetParameterValue(cmd2, "Account", FunCommon.GetByteString(item["Field6"], 50));
                                erpdb.SetParameterValue(cmd2, "bankacount", FunCommon.GetByteString(item["Field2"], 50));
                                erpdb.SetParameterValue(cmd2, "TaxNumber", FunCommon.GetByteString(item["Field3"], 50));
                                // Balances, area type, limits, deleted, rdate, isWeiWai and
                                // isclient are echoed from the found row. The update procedure
                                // thus receives their current values rather than the insert's
                                // constants.
                                erpdb.SetParameterValue(cmd2, "Artotal00", dr["Artotal00"]);
                                erpdb.SetParameterValue(cmd2, "Aptotal00", dr["Aptotal00"]);
                                erpdb.SetParameterValue(cmd2, "AreaTypeId", dr["AreaTypeId"]);
                                erpdb.SetParameterValue(cmd2, "Comment", FunCommon.GetByteString(item["Description"], 1000));
                                ef = item["EMail"].ToString();
                                erpdb.SetParameterValue(cmd2, "EMail", ef);
                                erpdb.SetParameterValue(cmd2, "isWeiWai", dr["isWeiWai"]);
                                erpdb.SetParameterValue(cmd2, "isclient", dr["isclient"]);
                                erpdb.SetParameterValue(cmd2, "preprice", dr["preprice"]);
                                // The upperlimit parameter carries the record's arlimit column.
                                erpdb.SetParameterValue(cmd2, "upperlimit", dr["arlimit"]);
                                erpdb.SetParameterValue(cmd2, "deleted", dr["deleted"]);
                                erpdb.SetParameterValue(cmd2, "aplimit", dr["aplimit"]);
                                erpdb.SetParameterValue(cmd2, "rdate", dr["rdate"]);

                                if (hhver == SoftVer.GM_68)
                                {
                                    erpdb.SetParameterValue(cmd2, "EtypeId", dr["EtypeId"]);
                                }

                                try
                                {
                                    erpdb.ExecuteNonQuery(cmd2);
                                    retvalue = Convert.ToInt32(erpdb.GetParameterValue(cmd2, "ReturnValue"));
                                    // Return code -1124 is reported as a duplicate customer code,
                                    // quoting the record's UserCode. Any other non-zero code logs
                                    // only the name, and 0 stamps the CRM row.
                                    if (retvalue == -1124)
                                    {
                                        errB.AppendLine(string.Format("【{0}】，客户编号【{1}】重复", item["name"].ToString(), dr["UserCode"]));
                                    }
                                    else if (retvalue != 0)
                                    {
                                        errB.AppendLine(string.Format("【{0}】", item["name"].ToString()));
                                    }
                                    else
                                    {
                                        //同步标记
                                        db.SetParameterValue(updstate, "TypeID", item["TypeID"]);
                                        db.ExecuteNonQuery(updstate);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    errB.AppendLine(string.Format("从CRM到工贸版同步客户【{0}】发生错误：{1}！", item["name"].ToString(), ex.Message));
                                }
                            }
                        }
                        #endregion
                        #endregion
                        break;
                    case 1:
                        #region 工贸版到CRM数据同步
                        // Reads ERP leaf records (sonnum 0, not deleted) whose parid starts with
                        // the chosen node id. With erpTypeid 00001 the pattern is 00001%, which
                        // matches parid 00001 and also parid 0000100002, so records in nested
                        // nodes are included. A % or _ inside the id also acts as a LIKE wildcard.
                        cmd1 = erpdb.GetSqlStringCommand(@"SELECT [typeId], [parid], [leveal], [soncount], [sonnum], [UserCode], [FullName], 
                        [Name], [Area], [TelAndAddress], [PostCode], [Person], [TaxNumber], [BankAndAcount], [Comment], [ARTotal], 
                        [APTotal], [ARTotal00], [APTotal00], [deleted], [Namepy], [Rec], [ParRec], [isclient], [arlimit], [aplimit], 
                        [AreaTypeID], [otherar], [otherap], [arsaletax], [apbuytax], [preprice], [fax], [otherar00], [otherap00], 
                        [arsaletax00], [apbuytax00], [SendGoods], [SendGoods00], [SendGoodsJ], [SendGoodsJ00], [OrderNo], [LastOperaterID], 
                        [LastOperatDay], [RDate], [BankAcount], [Email], [PreApTotal00], [PreARTotal00], [PreARTotal], [PreAPTotal]
                        FROM [Btype] where deleted=0 and  parId like @Typeid and sonnum=0");
                        // The wildcard is appended to the argument itself; erpTypeid is not read
                        // again in this branch.
                        erpTypeid += "%";
                        erpdb.AddInParameter(cmd1, "typeId", DbType.AnsiString, erpTypeid);
                        ds1 = erpdb.ExecuteDataSet(cmd1);
                        // An empty source returns with ErrCode 0, before the CRM category is
                        // checked.
                        if (ds1 == null || ds1.Tables.Count == 0 || ds1.Tables[0].Rows.Count == 0)
                        {
                            ErrMsg = "指定工贸版版本下没有数据！";
                            ErrCode = 0;
                            return;
                        }
                        // The category must exist. ExecuteScalar returns null only when no
                        // CRM_InterunitStyle row has this TypeID. A row whose UsetempletID is NULL
                        // yields DBNull, which passes this check.
                        DbCommand checkNode = db.GetSqlStringCommand("select UsetempletID from CRM_InterunitStyle where TypeID=@TypeID");
                        db.AddInParameter(checkNode, "TypeID", DbType.AnsiString, crmTypeid);
                        object templetId = db.ExecuteScalar(checkNode);
                        if (templetId == null)
                        {
                            ErrMsg = "指定的crm主分类不存在！";
                            ErrCode = 0;
                            return;
                        }
                        // The first contact classification by SortOrder is bound as
                        // Classification1 for every contact created in this run. With an empty
                        // table the scalar is null.
                        Linkcls1 = db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_LinkManClassification1 order by SortOrder asc");
                        // This branch sends empty strings for classifications c1 to c4 and c6 to
                        // c8, and c5TypeID is declared with no value at all.
                        Classification1 = Classification2 = Classification3 = Classification4 = Classification6 = Classification7 = Classification8 = string.Empty;
                        // CRM customers are matched by a Name equal to the ERP FullName. The first
                        // typeid returned is updated, and a null result means the customer is
                        // created.
                        cm2 = db.GetSqlStringCommand(@"select typeid from CRM_Interunit where Name=@Name");
                        db.AddInParameter(cm2, "Name", DbType.AnsiString);
                        // Looks up an existing contact of a customer by name, so an update run
                        // does not add the same person twice.
                        cm3 = db.GetSqlStringCommand(@"SELECT typeid FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID and name=@name ");
                        db.AddInParameter(cm3, "InterunitTypeID", DbType.AnsiString);      
                        db.AddInParameter(cm3, "name", DbType.AnsiString);
                        // Customer creation procedure. Creator and manager come from
                        // ConstDefined.AdminTypeID, style is the CRM category, and numeric and
                        // extra fields default to 0 or empty. The new customer id comes back
                        // through the chvTypeID output parameter (30 characters), which the
                        // contact insert needs.
                        DbCommand cmd3 = db.GetStoredProcCommand("spCRM_InterunitAdd");
                        db.AddParameter(cmd3, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Default, System.DBNull.Value);
                        db.AddInParameter(cmd3, "chvSerialNumber", DbType.AnsiString);
                        db.AddInParameter(cmd3, "chvCreatorTypeID", DbType.AnsiString, ConstDefined.AdminTypeID);
                        db.AddInParameter(cmd3, "chvName", DbType.AnsiString);
                        db.AddInParameter(cmd3, "chvTelephone", DbType.AnsiString);
                        db.AddInParameter(cmd3, "chvFax", DbType.AnsiString);
                        db.AddInParameter(cmd3, "chvEmail", DbType.AnsiString);
                        db.AddInParameter(cmd3, "chvDescription", DbType.AnsiString);
                        db.AddInParameter(cmd3, "chvStyle", DbType.AnsiString, crmTypeid);
                        db.AddInParameter(cmd3, "c1TypeID", DbType.String, Classification1);
                        db.AddInParameter(cmd3, "c2TypeID", DbType.String, Classification2);
                        db.AddInParameter(cmd3, "c3TypeID", DbType.String, Classification3);
                        db.AddInParameter(cmd3, "c4TypeID", DbType.String, Classification4);
                        db.AddInParameter(cmd3, "c5TypeID", DbType.String);
                        db.AddInParameter(cmd3, "c6TypeID", DbType.String, Classification6);
                        db.AddInParameter(cmd3, "c7TypeID", DbType.String, Classification7);
                        db.AddInParameter(cmd3, "c8TypeID", DbType.String, Classification8);
                        db.AddInParameter(cmd3, "numDbl1", DbType.Decimal, 0);
                        db.AddInParameter(cmd3, "numDbl2", DbType.Decimal, 0);
                        db.AddInParameter(cmd3, "numDbl3", DbType.Decimal, 0);
                        db.AddInParameter(cmd3, "numDbl4", DbType.Decimal, 0);
                        db.AddInParameter(cmd3, "chvField1", DbType.AnsiString);
                        db.AddInParameter(cmd3, "chvField2", DbType.AnsiString);
                        db.AddInParameter(cmd3, "chvField3", DbType.AnsiString);
                        db.AddInParameter(cmd3, "chvField4", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd3, "chvField5", DbType.AnsiString);
                        db.AddInParameter(cmd3, "chvField6", DbType.AnsiString);
                        db.AddInParameter(cmd3, "chvField7", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd3, "chvField8", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd3, "chvField9", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd3, "chvField10", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd3, "chvField11", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd3, "chvField12", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd3, "chvField13", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd3, "chvField14", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd3, "chvField15", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd3, "chvField16", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd3, "chvField17", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd3, "chvField18", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd3, "chvField19", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd3, "chvField20", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd3, "chvField21", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd3, "chvField22", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd3, "chvField23", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd3, "chvField24", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd3, "chvField25", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd3, "chvField26", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd3, "chvField27", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd3, "chvField28", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd3, "chvField29", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd3, "chvField30", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd3, "chvField31", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd3, "chvField32", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd3, "chvField33", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd3, "chvField34", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd3, "chvField35", DbType.AnsiString, string.Empty);
                        // Every customer created in this run gets Dep as its department with range
                        // 0; the four extra department slots stay empty.
                        db.AddInParameter(cmd3, "chvDepartment", DbType.AnsiString, Dep);
                        db.AddInParameter(cmd3, "intDepartmentRange", DbType.Int32, 0);
                        db.AddInParameter(cmd3, "chvDepartment1", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd3, "intDepartment1Range", DbType.Int32, 0);
                        db.AddInParameter(cmd3, "chvDepartment2", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd3, "intDepartment2Range", DbType.Int32, 0);
                        db.AddInParameter(cmd3, "chvDepartment3", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd3, "intDepartment3Range", DbType.Int32, 0);
                        db.AddInParameter(cmd3, "chvDepartment4", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd3, "intDepartment4Range", DbType.Int32, 0);
                        db.AddInParameter(cmd3, "chvModifyer", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd3, "Classification4Name_DESCRIPTION", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd3, "@ManagerTypeID", DbType.String, ConstDefined.AdminTypeID);
                        db.AddInParameter(cmd3, "@UserTypeID1", DbType.String, string.Empty);
                        db.AddInParameter(cmd3, "@UserTypeID2", DbType.String, string.Empty);
                        db.AddInParameter(cmd3, "@Longitude", DbType.Decimal, null);
                        db.AddInParameter(cmd3, "@Latitude", DbType.Decimal, null);
                        db.AddOutParameter(cmd3, "chvTypeID", DbType.AnsiString, 30);

                        // Contact creation procedure with fixed defaults: a placeholder birthday,
                        // default-contact flag 1, isSL 1 and every optional text empty. Only the
                        // customer id and the name change per call.
                        cm4 = db.GetStoredProcCommand("spCRM_LinkManAdd");
                        db.AddInParameter(cm4, "chvInterunitTypeID", DbType.AnsiString);
                        db.AddInParameter(cm4, "chvCreatorTypeID", DbType.AnsiString, ConstDefined.AdminTypeID);
                        db.AddInParameter(cm4, "chvName", DbType.AnsiString);
                        db.AddInParameter(cm4, "chvSex", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm4, "dtmBirthday", DbType.DateTime, "1900-1-1");
                        db.AddInParameter(cm4, "chvJob", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm4, "chvDepartmentTypeID", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm4, "chvDepartment", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm4, "chvOfficePhone", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm4, "chvFax", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm4, "chvOfficeEMail", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm4, "chvPersonEMail", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm4, "chvMailAddress", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm4, "chvAddress", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm4, "chvPostalCode", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm4, "chvHomePhone", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm4, "chvCall", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm4, "chvMobilePhone", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm4, "chvMimiPhone", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm4, "chvDescription", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm4, "chvDefaultLinkMan", DbType.Int32, 1);
                        db.AddInParameter(cm4, "QQNum", DbType.String, string.Empty);
                        db.AddInParameter(cm4, "Instrist", DbType.String, string.Empty);
                        db.AddInParameter(cm4, "Hometown", DbType.String, string.Empty);
                        db.AddInParameter(cm4, "chvField1", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm4, "chvField2", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm4, "chvField3", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm4, "chvField4", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm4, "chvField5", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm4, "chvField6", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm4, "chvField7", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm4, "chvField8", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm4, "chvField9", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm4, "chvField10", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm4, "chvField11", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm4, "chvField12", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm4, "chvField13", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm4, "chvField14", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm4, "chvField15", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm4, "chvField16", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm4, "chvField17", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm4, "chvField18", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm4, "chvField19", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm4, "chvField20", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm4, "isSL", DbType.Int32, 1);
                        db.AddInParameter(cm4, "Classification1", DbType.Int32, Linkcls1);
                        db.AddOutParameter(cm4, "chvTypeID", DbType.AnsiString, 30);

                        // Direct update of an existing CRM customer. It also sets ModifyDate to
                        // the current time, so afterwards the customer's updateTime is earlier
                        // than ModifyDate, or null. The next CRM-to-ERP run of its category then
                        // picks it up.
                        DbCommand cm5 = db.GetSqlStringCommand(@"update crm_interunit set SerialNumber=@chvSerialNumber,[ModifyDate] = GETDATE(),[Name] = @chvName,[Telephone] = @chvTelephone,[Fax] = @chvFax,[Email] = @chvEmail,[Description] = @chvDescription,[Field1] = @chvField1,[Field2] = @chvField2,[Field3] = @chvField3,[Field5] = @chvField5,[Field6] = @chvField6 where TypeID=@Typeid");
                        db.AddInParameter(cm5, "chvSerialNumber", DbType.AnsiString);
                        db.AddInParameter(cm5, "chvName", DbType.AnsiString);
                        db.AddInParameter(cm5, "chvTelephone", DbType.AnsiString);
                        db.AddInParameter(cm5, "chvFax", DbType.AnsiString);
                        db.AddInParameter(cm5, "chvEmail", DbType.AnsiString);
                        db.AddInParameter(cm5, "chvDescription", DbType.AnsiString);
                        db.AddInParameter(cm5, "chvField1", DbType.AnsiString);
                        db.AddInParameter(cm5, "chvField2", DbType.AnsiString);
                        db.AddInParameter(cm5, "chvField3", DbType.AnsiString);
                        db.AddInParameter(cm5, "chvField5", DbType.AnsiString);
                        db.AddInParameter(cm5, "chvField6", DbType.AnsiString);
                        db.AddInParameter(cm5, "Typeid", DbType.AnsiString);
                        #region 循环
                        // Each ERP record is handled on its own. The name lookup runs before the
                        // try, so an error there ends the method with the exception; every later
                        // step of a row is caught and logged under the record's FullName.
                        foreach (DataRow item in ds1.Tables[0].Rows)
                        {
                            db.SetParameterValue(cm2, "Name", item["FullName"]);
                            TypeId = db.ExecuteScalar(cm2);
                            try
                            {
                                #region 不存在添加
                                if (TypeId == null)
                                {
                                    // The CRM serial number joins the ERP UserCode and typeId: for
                                    // UserCode C01 and typeId 0000100002 it is C010000100002. The
                                    // insert passes it without a length limit, and the update path
                                    // cuts it to 30.
                                    db.SetParameterValue(cmd3, "chvSerialNumber", Utility.ConvertToStr(item["userCode"].ToString() + item["typeId"].ToString()));
                                    db.SetParameterValue(cmd3, "chvName", FunCommon.GetByteString(Utility.ConvertToStr(item["FullName"]), 400));
                                    // Mapping back from ERP: area becomes Telephone, telAndAddress
                                    // becomes Field1, Bankacount Field2, TaxNumber Field3,
                                    // PostCode Field5 and BankAndAcount Field6. ConvertToStr and
                                    // GetByteString, with limits from 100 to 8000, shape most
                                    // values.
                                    db.SetParameterValue(cmd3, "chvTelephone", FunCommon.GetByteString(Utility.ConvertToStr(item["area"]), 200));
                                    db.SetParameterValue(cmd3, "chvFax", FunCommon.GetByteString(Utility.ConvertToStr(item["fax"]), 200));
                                    db.SetParameterValue(cmd3, "chvEmail", FunCommon.GetByteString(Utility.ConvertToStr(item["email"]), 100));
                                    db.SetParameterValue(cmd3, "chvDescription", FunCommon.GetByteString(Utility.ConvertToStr(item["comment"]), 8000));
                                    db.SetParameterValue(cmd3, "chvField1", Utility.ConvertToStr(item["telAndAddress"]));
                                    db.SetParameterValue(cmd3, "chvField2", FunCommon.GetByteString(Utility.ConvertToStr(item["Bankacount"]), 100));
                                    db.SetParameterValue(cmd3, "chvField3", FunCommon.GetByteString(Utility.ConvertToStr(item["TaxNumber"]), 100));
                                    db.SetParameterValue(cmd3, "chvField5", FunCommon.GetByteString(Utility.ConvertToStr(item["PostCode"]), 100));
                                    db.SetParameterValue(cmd3, "chvField6", FunCommon.GetByteString(Utility.ConvertToStr(item["BankAndAcount"]), 100));
                                 
                                    db.ExecuteNonQuery(cmd3);
                                    // The new customer id is read from the output parameter before
                                    // the return code is checked. It is passed to the contact
                                    // insert only when that code is 0.
                                    TypeId = db.GetParameterValue(cmd3, "chvTypeID");//typeId
                                    retvalue = Convert.ToInt32(erpdb.GetParameterValue(cmd3, "ReturnValue"));
                                    // Return code -102 is reported as an existing customer, -101
                                    // as a duplicate customer code, and anything else as an
                                    // unknown error. No contact is added in any of these cases.
                                    if (retvalue != 0)
                                    {
                                        switch (retvalue)
                                        {
                                            case -102: errB.AppendLine(string.Format("从工贸版到ECT同步客户【{0}】发生错误：该客户已经存在！", Utility.ConvertToStr(item["FullName"])));
                                                break;
                                            case -101: errB.AppendLine(string.Format("从工贸版到ECT同步客户【{0}】发生错误：客户编号重复！", Utility.ConvertToStr(item["FullName"])));
                                                break;
                                            default:
                                                errB.AppendLine(string.Format("从工贸版到ECT同步客户【{0}】发生错误：未知错误！", Utility.ConvertToStr(item["FullName"])));
                                                break;
                                        }
                                    }
                                    else
                                    {
                                        //添加联系人
                                        if (Utility.ConvertToStr(item["Person"]).Length > 0)
                                        {
                                            // A contact is created only when the ERP record names
                                            // a person, and the new customer id links it.
                                            db.SetParameterValue(cm4, "chvInterunitTypeID", TypeId);
                                            db.SetParameterValue(cm4, "chvName", item["Person"]);
                                            db.ExecuteNonQuery(cm4);
                                        }
                                    }
                                }
                                #endregion
                                else
                                {
                                    //修改客户
                                    db.SetParameterValue(cm5, "chvSerialNumber", FunCommon.GetByteString(Utility.ConvertToStr(item["userCode"].ToString() + item["typeId"].ToString()), 30));
                                    // For an existing customer, cm5 rewrites the customer's fields
                                    // from the ERP record. The ERP person is then added as a
                                    // contact unless a contact with that name is already linked.
                                    db.SetParameterValue(cm5, "Typeid", TypeId);
                                    db.SetParameterValue(cm5, "chvName", FunCommon.GetByteString(Utility.ConvertToStr(item["FullName"]), 400));//名称
                                    db.SetParameterValue(cm5, "chvTelephone", FunCommon.GetByteString(Utility.ConvertToStr(item["area"]), 200));//电话
                                    db.SetParameterValue(cm5, "chvFax", FunCommon.GetByteString(Utility.ConvertToStr(item["fax"]), 200));
                                    db.SetParameterValue(cm5, "chvEmail", FunCommon.GetByteString(Utility.ConvertToStr(item["email"]), 100));//电子邮箱
                                    db.SetParameterValue(cm5, "chvDescription", FunCommon.GetByteString(Utility.ConvertToStr(item["comment"]), 8000));
                                    db.SetParameterValue(cm5, "chvField1", FunCommon.GetByteString(Utility.ConvertToStr(item["telAndAddress"]), 100));//地址
                                    db.SetParameterValue(cm5, "chvField2", FunCommon.GetByteString(Utility.ConvertToStr(item["BankAcount"]), 100));//帐号
                                    db.SetParameterValue(cm5, "chvField3", FunCommon.GetByteString(Utility.ConvertToStr(item["TaxNumber"]), 100));
                                    db.SetParameterValue(cm5, "chvField5", FunCommon.GetByteString(Utility.ConvertToStr(item["PostCode"]), 100));
                                    db.SetParameterValue(cm5, "chvField6", FunCommon.GetByteString(Utility.ConvertToStr(item["BankAndAcount"]), 100));//开户银行
                                    db.ExecuteNonQuery(cm5);
                                    //添加联系人
                                    if (Utility.ConvertToStr(item["Person"]).Length > 0)
                                    {
                                        db.SetParameterValue(cm3, "InterunitTypeID", TypeId);
                                        db.SetParameterValue(cm3, "name", item["Person"]);
                                        object o = db.ExecuteScalar(cm3);
                                        //不存在添加
                                        if (o == null)
                                        {
                                            db.SetParameterValue(cm4, "chvInterunitTypeID", TypeId);
                                            db.SetParameterValue(cm4, "chvName", item["Person"]);
                                            db.ExecuteNonQuery(cm4);
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Any exception in the row, whether from the customer insert, the
                                // update or the contact calls, is logged with the ERP full name,
                                // and the loop continues. Work done earlier in that row stays in
                                // place.
                                errB.AppendLine(string.Format("从工贸版到CRM同步客户【{0}】发生错误：{1}！", item["FullName"].ToString(), ex.Message));
                            }
                        }
                        #endregion
                        break;
                        #endregion
                }
                break;
            // isingle reuses the interunit steps. Sending to ERP selects a single CRM customer,
            // and reading from ERP also calls GetFirstClassification for the category's template.
            case "isingle":
                switch (Direction)
                {
                    case 0:
                        #region CRM到工贸版数据同步
                        // Uses the same audit and change filter as the category query, but keyed
                        // on a.TypeID, so crmTypeid here is one customer's id and the customer's
                        // category is not compared. An unchanged customer returns the no-data
                        // message with ErrCode 0.
                        dbCmd = db.GetSqlStringCommand(@"SELECT a.TypeID,a.SerialNumber,a.CreateDate,a.Telephone,a.Fax,a.Email,a.interunitNamePy,a.Description,a.Field1,a.Field5,a.Field2,a.Field3,a.Field4,a.Field6,a.Name
                                                        FROM    CRM_Interunit AS a INNER JOIN dbo.CRM_InterunitStyle AS b ON a.Style = b.TypeID
                                                        WHERE  (CASE b.IsAudit WHEN 0 THEN 1 ELSE a.IsAudit END) = 1 AND a.IsDeleted = 0 AND a.TypeID=@TypeID AND ( a.updateTime IS NULL OR a.updateTime < a.ModifyDate )
                                                      ");
                        // In this direction crmTypeid is a customer id. In the ERP-to-CRM
                        // direction of this branch it is a category id, checked against
                        // CRM_InterunitStyle and sent as chvStyle.
                        db.AddInParameter(dbCmd, "TypeID", DbType.AnsiString, crmTypeid);
                        ds = db.ExecuteDataSet(dbCmd);
                        if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                        {
                            ErrMsg = "指定的客户主分类下没有客户数据需要同步！";
                            ErrCode = 0;
                            return;
                        }
                        cm2 = db.GetSqlStringCommand(@"SELECT top 1 Name, Sex, BirthDay, Job, OfficePhone, Fax, OfficeEMail, PersonEMail, 
                                                            MailAddress, Address, PostalCode, HomePhone, Description, DefaultLinkMan,MobilePhone
                                                            FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID order by DefaultLinkMan desc ");
                        db.AddInParameter(cm2, "InterunitTypeID", DbType.AnsiString);
                        DbCommand updstate = db.GetSqlStringCommand("update CRM_Interunit set updateTime=getdate() where typeid=@TypeID");
                        db.AddInParameter(updstate, "TypeID", DbType.AnsiString);

                        // Even for one customer, the ERP node must exist, because a new record is
                        // created under it.
                        cmd1 = erpdb.GetSqlStringCommand(@"select 1 from btype where typeId=@typeId and deleted=0");
                        erpdb.AddInParameter(cmd1, "typeId", DbType.AnsiString, erpTypeid);
                        ds1 = erpdb.ExecuteDataSet(cmd1);
                        if (ds1 == null || ds1.Tables.Count == 0 || ds1.Tables[0].Rows.Count == 0)
                        {
                            ErrMsg = "指定的工贸版版客户节点不存在！";
                            ErrCode = -1;
                            return;
                        }
                        // The name lookup is not limited to the chosen node, so a same-named
                        // record elsewhere in btype is the one that gets updated.
                        DbCommand cmdFind = erpdb.GetSqlStringCommand(@"SELECT top 1 [typeId] ,[parid] ,[leveal] ,[soncount] ,[sonnum] ,[UserCode] ,[FullName] ,[Name] ,[Area] ,[TelAndAddress] ,[PostCode] ,[Person] ,[TaxNumber] ,[BankAndAcount] 
                                                                    ,[Comment] ,[ARTotal] ,[APTotal] ,[ARTotal00] ,[APTotal00] ,[deleted] ,[Namepy] ,[Rec] ,[ParRec] ,[isclient] ,[arlimit] ,[aplimit] ,[AreaTypeID] ,[otherar] ,[otherap] ,[arsaletax] 
                                                                    ,[apbuytax] ,[preprice] ,[fax] ,[otherar00] ,[otherap00]
                                                                    ,[arsaletax00] ,[apbuytax00] ,[SendGoods] ,[SendGoods00] ,[SendGoodsJ] ,[SendGoodsJ00] ,[OrderNo] ,[LastOperaterID],[LastOperatDay] ,[RDate] ,[BankAcount],[Email],[PreApTotal00]
                                                                    ,[PreARTotal00],[PreARTotal],[PreAPTotal],[WeiWaiAPTotal00],[WeiWaiPreAPTotal00],[WeiWaiAPTotal],[WeiWaiPreAPTotal],[isWeiWai],[EtypeId] FROM [Btype] where Fullname=@Fullname");
                        erpdb.AddInParameter(cmdFind, "Fullname", DbType.AnsiString);

                        System.DBNull objNullValue = System.DBNull.Value;
                        DbCommand cmd2;
                        // Declared exactly as in the category path; a parameter change for one
                        // version has to be made in both places and in both update declarations.
                        DbCommand cmd = erpdb.GetStoredProcCommand("P_BAS_InsertB");
                        erpdb.AddParameter(cmd, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Default, objNullValue);
                        erpdb.AddInParameter(cmd, "Parid", DbType.AnsiString, erpTypeid);
                        erpdb.AddInParameter(cmd, "dbname", DbType.AnsiString, "btype");
                        erpdb.AddInParameter(cmd, "FullName", DbType.AnsiString);
                        erpdb.AddInParameter(cmd, "Name", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmd, "UserCode", DbType.AnsiString);
                        erpdb.AddInParameter(cmd, "area", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmd, "TelAndAddress", DbType.AnsiString);
                        erpdb.AddInParameter(cmd, "PostCode", DbType.AnsiString);
                        erpdb.AddInParameter(cmd, "Person", DbType.AnsiString);
                        erpdb.AddInParameter(cmd, "taxNumber", DbType.AnsiString);
                        erpdb.AddInParameter(cmd, "account", DbType.AnsiString);
                        erpdb.AddInParameter(cmd, "Artotal00", DbType.AnsiString, "0");
                        erpdb.AddInParameter(cmd, "Aptotal00", DbType.AnsiString, "0");
                        erpdb.AddInParameter(cmd, "Comment", DbType.AnsiString);
                        erpdb.AddInParameter(cmd, "namePy", DbType.AnsiString);
                        erpdb.AddInParameter(cmd, "isClient", DbType.Int32);
                        if (vermsg == "GJPCW1481001" || vermsg == "GJPCW1581001")
                        {
                            erpdb.AddInParameter(cmd, "SettleId", DbType.String, string.Empty);
                        }
                        erpdb.AddInParameter(cmd, "areaTypeId", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmd, "fax", DbType.AnsiString);
                        erpdb.AddInParameter(cmd, "preprice", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmd, "upperlimit", DbType.AnsiString, "0");
                        erpdb.AddInParameter(cmd, "aplimit", DbType.AnsiString, "0");
                        erpdb.AddInParameter(cmd, "rdate", DbType.Int32, 0);
                        erpdb.AddInParameter(cmd, "deleted", DbType.Int32, 0);
                        erpdb.AddInParameter(cmd, "BankAcount", DbType.AnsiString);
                        erpdb.AddInParameter(cmd, "email", DbType.AnsiString);
                        if (hhver == SoftVer.GM_68)
                        {
                            erpdb.AddInParameter(cmd, "EtypeId", DbType.AnsiString);
                        }

                        erpdb.AddInParameter(cmd, "isWeiWai", DbType.Int32, 0);
                        if (vermsg == "GJPCW1351001" || vermsg == "GJPCW1481001" || vermsg == "GJPCW1581001")
                        {
                            erpdb.AddInParameter(cmd, "AttnID", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cmd, "TaxRegNum", DbType.AnsiString, string.Empty);
                            erpdb.AddOutParameter(cmd, "NewTypeID", DbType.String, 50);
                        }

                        if (vermsg == "GJPCW1481001" || vermsg == "GJPCW1581001")
                        {
                            erpdb.AddInParameter(cmd, "Mobile", DbType.String, string.Empty);
                            erpdb.AddInParameter(cmd, "Comment1", DbType.String, string.Empty);
                            erpdb.AddInParameter(cmd, "Comment2", DbType.String, string.Empty);
                            erpdb.AddInParameter(cmd, "Comment3", DbType.String, string.Empty);
                            erpdb.AddInParameter(cmd, "Comment4", DbType.String, string.Empty);
                            erpdb.AddInParameter(cmd, "Comment5", DbType.String, string.Empty);
                            erpdb.AddInParameter(cmd, "Comment6", DbType.String, string.Empty);
                            erpdb.AddInParameter(cmd, "Comment7", DbType.String, string.Empty);
                            erpdb.AddInParameter(cmd, "Comment8", DbType.String, string.Empty);
                        }
                        if (vermsg == "GJPCW1581001")
                        {
                            erpdb.AddInParameter(cmd, "SettleMode", DbType.Int32, null);
                        }

                        // The update procedure gets the same version-gated parameters as in the
                        // category path.
                        cmd2 = erpdb.GetStoredProcCommand("P_BAS_UpdateB");
                        erpdb.AddParameter(cmd2, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Default, objNullValue);
                        erpdb.AddInParameter(cmd2, "typeId", DbType.AnsiString);
                        erpdb.AddInParameter(cmd2, "dbname", DbType.AnsiString);
                        erpdb.AddInParameter(cmd2, "FullName", DbType.AnsiString);
                        erpdb.AddInParameter(cmd2, "name", DbType.AnsiString);
                        erpdb.AddInParameter(cmd2, "UserCode", DbType.AnsiString);
                        erpdb.AddInParameter(cmd2, "area", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmd2, "telAndAddress", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(cmd2, "postcode", DbType.AnsiString);
                        erpdb.AddInParameter(cmd2, "person", DbType.AnsiString);
                        erpdb.AddInParameter(cmd2, "taxnumber", DbType.AnsiString);
                        erpdb.AddInParameter(cmd2, "account", DbType.AnsiString);
                        erpdb.AddInParameter(cmd2, "Artotal00", DbType.AnsiString);
                        erpdb.AddInParameter(cmd2, "Aptotal00", DbType.AnsiString);
                        erpdb.AddInParameter(cmd2, "comment", DbType.AnsiString);
                        erpdb.AddInParameter(cmd2, "namepy", DbType.AnsiString);
                        erpdb.AddInParameter(cmd2, "isclient", DbType.Int32);
                        if (vermsg == "GJPCW1481001" || vermsg == "GJPCW1581001")
                        {
                            erpdb.AddInParameter(cmd2, "SettleId", DbType.String, string.Empty);
                        }
                        erpdb.AddInParameter(cmd2, "areaTypeId", DbType.AnsiString);
                        erpdb.AddInParameter(cmd2, "fax", DbType.AnsiString);
                        erpdb.AddInParameter(cmd2, "preprice", DbType.AnsiString);
                        erpdb.AddInParameter(cmd2, "upperlimit", DbType.AnsiString);
                        erpdb.AddInParameter(cmd2, "aplimit", DbType.AnsiString);
                        erpdb.AddInParameter(cmd2, "rdate", DbType.Int32);
                        erpdb.AddInParameter(cmd2, "deleted", DbType.Int32);
                        erpdb.AddInParameter(cmd2, "bankacount", DbType.AnsiString);
                        erpdb.AddInParameter(cmd2, "EMail", DbType.AnsiString);
                        if (hhver == SoftVer.GM_68)
                        {
                            erpdb.AddInParameter(cmd2, "EtypeId", DbType.AnsiString);
                        }
                        if (vermsg == "GJPCW1351001" || vermsg == "GJPCW1481001" || vermsg == "GJPCW1581001")
                        {
                            erpdb.AddInParameter(cmd2, "AttnID", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cmd2, "TaxRegNum", DbType.AnsiString, string.Empty);
                        }
                        erpdb.AddInParameter(cmd2, "isWeiWai", DbType.Int32);
                        if (vermsg == "GJPCW1481001" || vermsg == "GJPCW1581001")
                        {
                            erpdb.AddInParameter(cmd2, "Mobile", DbType.String, string.Empty);
                            erpdb.AddInParameter(cmd2, "Comment1", DbType.String, string.Empty);
                            erpdb.AddInParameter(cmd2, "Comment2", DbType.String, string.Empty);
                            erpdb.AddInParameter(cmd2, "Comment3", DbType.String, string.Empty);
                            erpdb.AddInParameter(cmd2, "Comment4", DbType.String, string.Empty);
                            erpdb.AddInParameter(cmd2, "Comment5", DbType.String, string.Empty);
                            erpdb.AddInParameter(cmd2, "Comment6", DbType.String, string.Empty);
                            erpdb.AddInParameter(cmd2, "Comment7", DbType.String, string.Empty);
                            erpdb.AddInParameter(cmd2, "Comment8", DbType.String, string.Empty);
                        }
                        if (vermsg == "GJPCW1581001")
                        {
                            erpdb.AddInParameter(cmd2, "SettleMode", DbType.Int32, null);
                        }
                        object person;
                        //是否侍服企业
                        object isclient;
                        string ef = "";
                        // Same single read of the node's isClient as in the category path; every
                        // insert in this run gets that value.
                        DbCommand clientCmd = erpdb.GetSqlStringCommand("select isClient from btype where typeId=@typeId");
                        erpdb.AddInParameter(clientCmd, "typeId", DbType.AnsiString, erpTypeid);
                        isclient = (int)erpdb.ExecuteScalar(clientCmd);
                        #region 同步
                        // The loop body matches the category path. It inserts when the name is new
                        // to btype, otherwise updates the first same-named record, and stamps
                        // updateTime only on a zero return code.
                        foreach (DataRow item in ds.Tables[0].Rows)
                        {
                            db.SetParameterValue(cm2, "InterunitTypeID", item["TypeID"]);
                            ds2 = db.ExecuteDataSet(cm2);
                            if (ds2 != null && ds2.Tables.Count != 0 && ds2.Tables[0].Rows.Count != 0)
                            {
                                dr = ds2.Tables[0].Rows[0];
                                person = ZalvoLio.Frame.Common.FunCommon.GetByteString(dr["name"], 50);
                            }
                            else
                            {
                                person = string.Empty;
                            }

                            erpdb.SetParameterValue(cmdFind, "Fullname", item["name"]);
                            ds3 = erpdb.ExecuteDataSet(cmdFind);
                            if (ds3.Tables[0].Rows.Count == 0)
                            {
                                //添加企业
                                erpdb.SetParameterValue(cmd, "UserCode", FunCommon.GetByteString(item["SerialNumber"], 26));
                                erpdb.SetParameterValue(cmd, "FullName", FunCommon.GetByteString(item["Name"], 200));
                                erpdb.SetParameterValue(cmd, "area", FunCommon.GetByteString(item["telephone"], 66));
                                erpdb.SetParameterValue(cmd, "Fax", FunCommon.GetByteString(item["Fax"], 50));
                                erpdb.SetParameterValue(cmd, "Person", FunCommon.GetByteString(person, 50));
                                erpdb.SetParameterValue(cmd, "Comment", FunCommon.GetByteString(item["Description"], 1000));
                                ef = item["Email"].ToString();
                                erpdb.SetParameterValue(cmd, "Email", ef);
                                erpdb.SetParameterValue(cmd, "telAndAddress", FunCommon.GetByteString(item["Field1"], 66));
                                erpdb.SetParameterValue(cmd, "Bankacount", FunCommon.GetByteString(item["Field2"], 50));
                                erpdb.SetParameterValue(cmd, "taxnumber", FunCommon.GetByteString(item["Field3"], 50));
                                erpdb.SetParameterValue(cmd, "PostCode", FunCommon.GetByteString(item["Field5"], 50));
                                erpdb.SetParameterValue(cmd, "Account", FunCommon.GetByteString(item["Field6"], 50));
                                erpdb.SetParameterValue(cmd, "namepy", FunCommon.GetByteString(item["interunitNamepy"], 66));

                                erpdb.SetParameterValue(cmd, "isclient", isclient);

                                if (hhver == SoftVer.GM_68)
                                {
                                    erpdb.SetParameterValue(cmd, "EtypeId", "");
                                }
                                try
                                {
                                    erpdb.ExecuteNonQuery(cmd);
                                    retvalue = Convert.ToInt32(erpdb.GetParameterValue(cmd, "ReturnValue"));
                                    if (retvalue != 0)
                                    {
                                        errB.AppendLine(string.Format("【{0}】", item["name"].ToString()));
                                    }
                                    else
                                    {
                                        //同步标记
                                        db.SetParameterValue(updstate, "TypeID", item["TypeID"]);
                                        db.ExecuteNonQuery(updstate);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    errB.AppendLine(string.Format("从CRM到工贸版同步客户【{0}】发生错误：{1}！", item["name"].ToString(), ex.Message));
                                }
                            }//更新企业
                            else
                            {
                                dr = ds3.Tables[0].Rows[0];
                                person = dr["person"];
                                try
                                {
                                    erpdb.SetParameterValue(cmd2, "TypeID", dr["TypeID"]);
                                }
                                catch (Exception)
                                {
                                    erpdb.SetParameterValue(cmd2, "TypeID", string.Empty);
                                }
                                erpdb.SetParameterValue(cmd2, "dbname", "btype");
                                erpdb.SetParameterValue(cmd2, "FullName", dr["FullName"]);
                                erpdb.SetParameterValue(cmd2, "UserCode", dr["UserCode"]);
                                erpdb.SetParameterValue(cmd2, "Name", dr["Name"]);
                                erpdb.SetParameterValue(cmd2, "NamePy", dr["NamePy"]);
                                erpdb.SetParameterValue(cmd2, "TelAndAddress", item["Field1"]);
                                erpdb.SetParameterValue(cmd2, "area", FunCommon.GetByteString(item["TelePhone"], 66));
                                erpdb.SetParameterValue(cmd2, "Fax", FunCommon.GetByteString(item["Fax"], 50));
                                erpdb.SetParameterValue(cmd2, "PostCode", FunCommon.GetByteString(item["Field5"], 50));
                                erpdb.SetParameterValue(cmd2, "Person", FunCommon.GetByteString(person, 50));
                                erpdb.SetParameterValue(cmd2, "Account", FunCommon.GetByteString(item["Field6"], 50));
                                erpdb.SetParameterValue(cmd2, "bankacount", FunCommon.GetByteString(item["Field2"], 50));
                                erpdb.SetParameterValue(cmd2, "TaxNumber", FunCommon.GetByteString(item["Field3"], 50));
                                erpdb.SetParameterValue(cmd2, "Artotal00", dr["Artotal00"]);
                                erpdb.SetParameterValue(cmd2, "Aptotal00", dr["Aptotal00"]);
                                erpdb.SetParameterValue(cmd2, "AreaTypeId", dr["AreaTypeId"]);
                                erpdb.SetParameterValue(cmd2, "Comment", FunCommon.GetByteString(item["Description"], 1000));
                                ef = item["EMail"].ToString();
                                erpdb.SetParameterValue(cmd2, "EMail", ef);
                                erpdb.SetParameterValue(cmd2, "isWeiWai", dr["isWeiWai"]);
                                erpdb.SetParameterValue(cmd2, "isclient", dr["isclient"]);
                                erpdb.SetParameterValue(cmd2, "preprice", dr["preprice"]);
                                erpdb.SetParameterValue(cmd2, "upperlimit", dr["arlimit"]);
                                erpdb.SetParameterValue(cmd2, "deleted", dr["deleted"]);
                                erpdb.SetParameterValue(cmd2, "aplimit", dr["aplimit"]);
                                erpdb.SetParameterValue(cmd2, "rdate", dr["rdate"]);

                                if (hhver == SoftVer.GM_68)
                                {
                                    erpdb.SetParameterValue(cmd2, "EtypeId", dr["EtypeId"]);
                                }

                                try
                                {
                                    erpdb.ExecuteNonQuery(cmd2);
                                    retvalue = Convert.ToInt32(erpdb.GetParameterValue(cmd2, "ReturnValue"));
                                    if (retvalue == -1124)
                                    {
                                        errB.AppendLine(string.Format("【{0}】，客户编号【{1}】重复", item["name"].ToString(), dr["UserCode"]));
                                    }
                                    else if (retvalue != 0)
                                    {
                                        errB.AppendLine(string.Format("【{0}】", item["name"].ToString()));
                                    }
                                    else
                                    {
                                        //同步标记
                                        db.SetParameterValue(updstate, "TypeID", item["TypeID"]);
                                        db.ExecuteNonQuery(updstate);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    errB.AppendLine(string.Format("从CRM到工贸版同步客户【{0}】发生错误：{1}！", item["name"].ToString(), ex.Message));
                                }
                            }
                        }
                        #endregion
                        #endregion
                        break;
                    case 1:
                        #region 工贸版到CRM数据同步
                        // As in the category path, deleted leaf records under the node are not
                        // read.
                        cmd1 = erpdb.GetSqlStringCommand(@"SELECT [typeId], [parid], [leveal], [soncount], [sonnum], [UserCode], [FullName], 
                        [Name], [Area], [TelAndAddress], [PostCode], [Person], [TaxNumber], [BankAndAcount], [Comment], [ARTotal], 
                        [APTotal], [ARTotal00], [APTotal00], [deleted], [Namepy], [Rec], [ParRec], [isclient], [arlimit], [aplimit], 
                        [AreaTypeID], [otherar], [otherap], [arsaletax], [apbuytax], [preprice], [fax], [otherar00], [otherap00], 
                        [arsaletax00], [apbuytax00], [SendGoods], [SendGoods00], [SendGoodsJ], [SendGoodsJ00], [OrderNo], [LastOperaterID], 
                        [LastOperatDay], [RDate], [BankAcount], [Email], [PreApTotal00], [PreARTotal00], [PreARTotal], [PreAPTotal]
                        FROM [Btype] where deleted=0 and parId like @Typeid and sonnum=0");
                        // The pattern is built from the node id here too, so this direction syncs
                        // every leaf record under the node, not one customer.
                        erpTypeid += "%";
                        erpdb.AddInParameter(cmd1, "typeId", DbType.AnsiString, erpTypeid);
                        ds1 = erpdb.ExecuteDataSet(cmd1);
                        if (ds1 == null || ds1.Tables.Count == 0 || ds1.Tables[0].Rows.Count == 0)
                        {
                            ErrMsg = "指定工贸版版点下没有数据！";
                            ErrCode = 0;
                            return;
                        }
                        // A missing category ends the run with ErrCode 0 and no CRM write; the
                        // template id fetched here feeds the classification lookups below.
                        DbCommand checkNode2 = db.GetSqlStringCommand("select UsetempletID from CRM_InterunitStyle where TypeID=@TypeID");
                        db.AddInParameter(checkNode2, "TypeID", DbType.AnsiString, crmTypeid);
                        object templetId = db.ExecuteScalar(checkNode2);
                        if (templetId == null)
                        {
                            ErrMsg = "指定的crm主分类不存在！";
                            ErrCode = 0;
                            return;
                        }
                        // For classification tables 1 to 4 and 6 to 8, fetches the first typeId by
                        // SortOrder within the category's template. Table 5 has no lookup,
                        // matching c5TypeID, which gets no value.
                        Classification1 = GetFirstClassification(1, templetId);
                        Classification2 = GetFirstClassification(2, templetId);
                        Classification3 = GetFirstClassification(3, templetId);
                        Classification4 = GetFirstClassification(4, templetId);
                        Classification6 = GetFirstClassification(6, templetId);
                        Classification7 = GetFirstClassification(7, templetId);
                        Classification8 = GetFirstClassification(8, templetId);
                        Linkcls1 = db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_LinkManClassification1 order by SortOrder asc");
                        Classification1 = Classification2 = Classification3 = Classification4 = Classification6 = Classification7 = Classification8 = string.Empty;
                        cm2 = db.GetSqlStringCommand(@"select typeid from CRM_Interunit where Name=@Name");
                        db.AddInParameter(cm2, "Name", DbType.AnsiString);
                        cm3 = db.GetSqlStringCommand(@"SELECT typeid FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID and name=@name ");
                        db.AddInParameter(cm3, "InterunitTypeID", DbType.AnsiString);
                        db.AddInParameter(cm3, "name", DbType.AnsiString);
                        // cmd4 is the customer-creation procedure here, set up the same way as
                        // cmd3 in the category path.
                        DbCommand cmd4 = db.GetStoredProcCommand("spCRM_InterunitAdd");
                        db.AddParameter(cmd4, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Default, System.DBNull.Value);
                        db.AddInParameter(cmd4, "chvSerialNumber", DbType.AnsiString);
                        db.AddInParameter(cmd4, "chvCreatorTypeID", DbType.AnsiString, ConstDefined.AdminTypeID);
                        db.AddInParameter(cmd4, "chvName", DbType.AnsiString);
                        db.AddInParameter(cmd4, "chvTelephone", DbType.AnsiString);
                        db.AddInParameter(cmd4, "chvFax", DbType.AnsiString);
                        db.AddInParameter(cmd4, "chvEmail", DbType.AnsiString);
                        db.AddInParameter(cmd4, "chvDescription", DbType.AnsiString);
                        db.AddInParameter(cmd4, "chvStyle", DbType.AnsiString, crmTypeid);
                        db.AddInParameter(cmd4, "c1TypeID", DbType.String, Classification1);
                        db.AddInParameter(cmd4, "c2TypeID", DbType.String, Classification2);
                        db.AddInParameter(cmd4, "c3TypeID", DbType.String, Classification3);
                        db.AddInParameter(cmd4, "c4TypeID", DbType.String, Classification4);
                        db.AddInParameter(cmd4, "c5TypeID", DbType.String);
                        db.AddInParameter(cmd4, "c6TypeID", DbType.String, Classification6);
                        db.AddInParameter(cmd4, "c7TypeID", DbType.String, Classification7);
                        db.AddInParameter(cmd4, "c8TypeID", DbType.String, Classification8);
                        db.AddInParameter(cmd4, "numDbl1", DbType.Decimal, 0);
                        db.AddInParameter(cmd4, "numDbl2", DbType.Decimal, 0);
                        db.AddInParameter(cmd4, "numDbl3", DbType.Decimal, 0);
                        db.AddInParameter(cmd4, "numDbl4", DbType.Decimal, 0);
                        db.AddInParameter(cmd4, "chvField1", DbType.AnsiString);
                        db.AddInParameter(cmd4, "chvField2", DbType.AnsiString);
                        db.AddInParameter(cmd4, "chvField3", DbType.AnsiString);
                        db.AddInParameter(cmd4, "chvField4", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd4, "chvField5", DbType.AnsiString);
                        db.AddInParameter(cmd4, "chvField6", DbType.AnsiString);
                        db.AddInParameter(cmd4, "chvField7", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd4, "chvField8", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd4, "chvField9", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd4, "chvField10", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd4, "chvField11", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd4, "chvField12", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd4, "chvField13", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd4, "chvField14", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd4, "chvField15", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd4, "chvField16", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd4, "chvField17", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd4, "chvField18", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd4, "chvField19", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd4, "chvField20", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd4, "chvField21", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd4, "chvField22", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd4, "chvField23", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd4, "chvField24", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd4, "chvField25", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd4, "chvField26", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd4, "chvField27", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd4, "chvField28", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd4, "chvField29", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd4, "chvField30", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd4, "chvField31", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd4, "chvField32", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd4, "chvField33", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd4, "chvField34", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd4, "chvField35", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd4, "chvDepartment", DbType.AnsiString, Dep);
                        db.AddInParameter(cmd4, "intDepartmentRange", DbType.Int32, 0);
                        db.AddInParameter(cmd4, "chvDepartment1", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd4, "intDepartment1Range", DbType.Int32, 0);
                        db.AddInParameter(cmd4, "chvDepartment2", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd4, "intDepartment2Range", DbType.Int32, 0);
                        db.AddInParameter(cmd4, "chvDepartment3", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd4, "intDepartment3Range", DbType.Int32, 0);
                        db.AddInParameter(cmd4, "chvDepartment4", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd4, "intDepartment4Range", DbType.Int32, 0);
                        db.AddInParameter(cmd4, "chvModifyer", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd4, "Classification4Name_DESCRIPTION", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cmd4, "@ManagerTypeID", DbType.String, ConstDefined.AdminTypeID);
                        db.AddInParameter(cmd4, "@UserTypeID1", DbType.String, string.Empty);
                        db.AddInParameter(cmd4, "@UserTypeID2", DbType.String, string.Empty);
                        db.AddInParameter(cmd4, "@Longitude", DbType.Decimal, null);
                        db.AddInParameter(cmd4, "@Latitude", DbType.Decimal, null);
                        db.AddOutParameter(cmd4, "chvTypeID", DbType.AnsiString, 30);

                        // In this branch cm5 is the contact procedure and cm6 the customer update,
                        // the reverse of the category path. A change copied between the two
                        // branches has to follow the right variable.
                        DbCommand cm5 = db.GetStoredProcCommand("spCRM_LinkManAdd");
                        db.AddInParameter(cm5, "chvInterunitTypeID", DbType.AnsiString);
                        db.AddInParameter(cm5, "chvCreatorTypeID", DbType.AnsiString, ConstDefined.AdminTypeID);
                        db.AddInParameter(cm5, "chvName", DbType.AnsiString);
                        db.AddInParameter(cm5, "chvSex", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm5, "dtmBirthday", DbType.DateTime, "1900-1-1");
                        db.AddInParameter(cm5, "chvJob", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm5, "chvDepartmentTypeID", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm5, "chvDepartment", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm5, "chvOfficePhone", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm5, "chvFax", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm5, "chvOfficeEMail", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm5, "chvPersonEMail", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm5, "chvMailAddress", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm5, "chvAddress", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm5, "chvPostalCode", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm5, "chvHomePhone", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm5, "chvCall", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm5, "chvMobilePhone", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm5, "chvMimiPhone", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm5, "chvDescription", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm5, "chvDefaultLinkMan", DbType.Int32, 1);
                        db.AddInParameter(cm5, "QQNum", DbType.String, string.Empty);
                        db.AddInParameter(cm5, "Instrist", DbType.String, string.Empty);
                        db.AddInParameter(cm5, "Hometown", DbType.String, string.Empty);
                        db.AddInParameter(cm5, "chvField1", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm5, "chvField2", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm5, "chvField3", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm5, "chvField4", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm5, "chvField5", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm5, "chvField6", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm5, "chvField7", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm5, "chvField8", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm5, "chvField9", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm5, "chvField10", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm5, "chvField11", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm5, "chvField12", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm5, "chvField13", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm5, "chvField14", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm5, "chvField15", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm5, "chvField16", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm5, "chvField17", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm5, "chvField18", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm5, "chvField19", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm5, "chvField20", DbType.AnsiString, string.Empty);
                        db.AddInParameter(cm5, "isSL", DbType.Int32, 1);
                        db.AddInParameter(cm5, "Classification1", DbType.Int32, Linkcls1);
                        db.AddOutParameter(cm5, "chvTypeID", DbType.AnsiString, 30);

                        DbCommand cm6 = db.GetSqlStringCommand(@"update crm_interunit set SerialNumber=@chvSerialNumber,[ModifyDate] = GETDATE(),[Name] = @chvName,[Telephone] = @chvTelephone,[Fax] = @chvFax,[Email] = @chvEmail,[Description] = @chvDescription,[Field1] = @chvField1,[Field2] = @chvField2,[Field3] = @chvField3,[Field5] = @chvField5,[Field6] = @chvField6 where TypeID=@Typeid");
                        db.AddInParameter(cm6, "chvSerialNumber", DbType.AnsiString);
                        db.AddInParameter(cm6, "chvName", DbType.AnsiString);
                        db.AddInParameter(cm6, "chvTelephone", DbType.AnsiString);
                        db.AddInParameter(cm6, "chvFax", DbType.AnsiString);
                        db.AddInParameter(cm6, "chvEmail", DbType.AnsiString);
                        db.AddInParameter(cm6, "chvDescription", DbType.AnsiString);
                        db.AddInParameter(cm6, "chvField1", DbType.AnsiString);
                        db.AddInParameter(cm6, "chvField2", DbType.AnsiString);
                        db.AddInParameter(cm6, "chvField3", DbType.AnsiString);
                        db.AddInParameter(cm6, "chvField5", DbType.AnsiString);
                        db.AddInParameter(cm6, "chvField6", DbType.AnsiString);
                        db.AddInParameter(cm6, "Typeid", DbType.AnsiString);
                        #region 循环
                        // Same per-record flow as the category path: create when no CRM customer
                        // has this FullName, otherwise update and add a missing contact. Failures
                        // are logged under the FullName.
                        foreach (DataRow item in ds1.Tables[0].Rows)
                        {
                            db.SetParameterValue(cm2, "Name", item["FullName"]);
                            TypeId = db.ExecuteScalar(cm2);
                            try
                            {
                                #region 不存在添加
                                if (TypeId == null)
                                {
                                    db.SetParameterValue(cmd4, "chvSerialNumber", Utility.ConvertToStr(item["userCode"].ToString() + item["typeId"].ToString()));
                                    db.SetParameterValue(cmd4, "chvName", FunCommon.GetByteString(Utility.ConvertToStr(item["FullName"]), 400));
                                    db.SetParameterValue(cmd4, "chvTelephone", FunCommon.GetByteString(Utility.ConvertToStr(item["area"]), 200));
                                    db.SetParameterValue(cmd4, "chvFax", FunCommon.GetByteString(Utility.ConvertToStr(item["fax"]), 200));
                                    db.SetParameterValue(cmd4, "chvEmail", FunCommon.GetByteString(Utility.ConvertToStr(item["email"]), 100));
                                    db.SetParameterValue(cmd4, "chvDescription", FunCommon.GetByteString(Utility.ConvertToStr(item["comment"]), 8000));
                                    db.SetParameterValue(cmd4, "chvField1", Utility.ConvertToStr(item["telAndAddress"]));
                                    db.SetParameterValue(cmd4, "chvField2", FunCommon.GetByteString(Utility.ConvertToStr(item["Bankacount"]), 100));
                                    db.SetParameterValue(cmd4, "chvField3", FunCommon.GetByteString(Utility.ConvertToStr(item["TaxNumber"]), 100));
                                    db.SetParameterValue(cmd4, "chvField5", FunCommon.GetByteString(Utility.ConvertToStr(item["PostCode"]), 100));
                                    db.SetParameterValue(cmd4, "chvField6", FunCommon.GetByteString(Utility.ConvertToStr(item["BankAndAcount"]), 100));
                                    db.ExecuteNonQuery(cmd4);
                                    TypeId = db.GetParameterValue(cmd4, "chvTypeID");//typeId
                                    retvalue = Convert.ToInt32(erpdb.GetParameterValue(cmd4, "ReturnValue"));
                                    if (retvalue != 0)
                                    {
                                        switch (retvalue)
                                        {
                                            case -102: errB.AppendLine(string.Format("从工贸版到ECT同步客户【{0}】发生错误：该客户已经存在！", Utility.ConvertToStr(item["FullName"])));
                                                break;
                                            case -101: errB.AppendLine(string.Format("从工贸版到ECT同步客户【{0}】发生错误：客户编号重复！", Utility.ConvertToStr(item["FullName"])));
                                                break;
                                            default:
                                                errB.AppendLine(string.Format("从工贸版到ECT同步客户【{0}】发生错误：未知错误！", Utility.ConvertToStr(item["FullName"])));
                                                break;
                                        }
                                    }
                                    else
                                    {
                                        //添加联系人
                                        if (Utility.ConvertToStr(item["Person"]).Length > 0)
                                        {
                                            db.SetParameterValue(cm5, "chvInterunitTypeID", TypeId);
                                            db.SetParameterValue(cm5, "chvName", item["Person"]);
                                            db.ExecuteNonQuery(cm5);
                                        }
                                    }
                                }
                                #endregion
                                else
                                {
                                    //修改客户
                                    db.SetParameterValue(cm6, "chvSerialNumber", FunCommon.GetByteString(Utility.ConvertToStr(item["userCode"].ToString() + item["typeId"].ToString()), 30));
                                    db.SetParameterValue(cm6, "Typeid", TypeId);
                                    db.SetParameterValue(cm6, "chvName", FunCommon.GetByteString(Utility.ConvertToStr(item["FullName"]), 400));//名称
                                    db.SetParameterValue(cm6, "chvTelephone", FunCommon.GetByteString(Utility.ConvertToStr(item["area"]), 200));//电话
                                    db.SetParameterValue(cm6, "chvFax", FunCommon.GetByteString(Utility.ConvertToStr(item["fax"]), 200));
                                    db.SetParameterValue(cm6, "chvEmail", FunCommon.GetByteString(Utility.ConvertToStr(item["email"]), 100));//电子邮箱
                                    db.SetParameterValue(cm6, "chvDescription", FunCommon.GetByteString(Utility.ConvertToStr(item["comment"]), 8000));
                                    db.SetParameterValue(cm6, "chvField1", FunCommon.GetByteString(Utility.ConvertToStr(item["telAndAddress"]), 100));//地址
                                    db.SetParameterValue(cm6, "chvField2", FunCommon.GetByteString(Utility.ConvertToStr(item["BankAcount"]), 100));//帐号
                                    db.SetParameterValue(cm6, "chvField3", FunCommon.GetByteString(Utility.ConvertToStr(item["TaxNumber"]), 100));
                                    db.SetParameterValue(cm6, "chvField5", FunCommon.GetByteString(Utility.ConvertToStr(item["PostCode"]), 100));
                                    db.SetParameterValue(cm6, "chvField6", FunCommon.GetByteString(Utility.ConvertToStr(item["BankAndAcount"]), 100));//开户银行
                                    db.ExecuteNonQuery(cm6);
                                    //添加联系人
                                    if (Utility.ConvertToStr(item["Person"]).Length > 0)
                                    {
                                        db.SetParameterValue(cm3, "InterunitTypeID", TypeId);
                                        db.SetParameterValue(cm3, "name", item["Person"]);
                                        object o = db.ExecuteScalar(cm3);
                                        //不存在添加
                                        if (o == null)
                                        {
                                            db.SetParameterValue(cm5, "chvInterunitTypeID", TypeId);
                                            db.SetParameterValue(cm5, "chvName", item["Person"]);
                                            db.ExecuteNonQuery(cm5);
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                errB.AppendLine(string.Format("从工贸版到CRM同步客户【{0}】发生错误：{1}！", item["FullName"].ToString(), ex.Message));
                            }
                        }
                        #endregion
                        break;
                        #endregion
                }
                break;
            // An unknown kind leaves errB empty and ErrCode 0, so the closing Format returns this
            // message unchanged.
            default:
                ErrMsg = "不支持该类型数据同步";
                break;
        }
        // After any branch that did not return early, collected errors replace the completion
        // text. For example, two failed rows in an interunit CRM-to-ERP run give the prefix, with
        // {0} later filled from sbunitName, followed by two error lines and ErrCode -1.
        if (errB.Length > 0)
        {
            if (Direction == 0)
            {
                ErrMsg = "从CRM到工贸版同步完成，下列{0}同步发生错误：" + errB.ToString().Replace("{", "{{").Replace("}", "}}");
            }
            else
            {
                ErrMsg = "从工贸版到CRM同步完成，下列{0}同步发生错误：" + errB.ToString().Replace("{", "{{").Replace("}", "}}");

            }
            ErrCode = -1;
        }
        // {0} becomes sbunitName. Braces in the collected error lines are doubled above, so they
        // come through as written.
        ErrMsg = string.Format(ErrMsg, sbunitName);

    }

    /// <summary>
    /// 取模板下排序第一的客户分类
    /// </summary>
    private object GetFirstClassification(int index, object templetId)
    {
        // The classification table is chosen by appending index to the name, so index 3 queries
        // CRM_InterunitClassification3. templetId is passed as text, and a DBNull template becomes
        // an empty string. ExecuteScalar returns null when the template has no row in that table.
        DbCommand cmd = db.GetSqlStringCommand("select top 1 typeId from CRM_InterunitClassification" + index + " where CoTempletID=@CoTempletID order by SortOrder asc");
        db.AddInParameter(cmd, "CoTempletID", DbType.AnsiString, templetId.ToString());
        return db.ExecuteScalar(cmd);
    }

    /// <summary>
    /// Checks that erpdb has a T_GBL_SysdataCW user table, reads its versionno value and accepts it
    /// if it starts with a supportVer prefix. On success it sets hhver and vermsg for
    /// Synchronization. On failure it returns false with an explanation in ErrMsg.
    /// </summary>
    public bool ProductVerIsOK(out string ErrMsg)
    {
        ErrMsg = "";
        // A null result from the sysobjects lookup means the table is missing, and the connection
        // is treated as the wrong database. This query runs outside the try, so a connection error
        // here propagates to the caller.
        object c = erpdb.ExecuteScalar(CommandType.Text, "select 1 from dbo.sysobjects where id = object_id(N'[dbo].[T_GBL_SysdataCW]') and OBJECTPROPERTY(id, N'IsUserTable') = 1");
        if (c == null)
        {
            ErrMsg = "连接的数据库错误，请选择正确的工贸版数据库!";
            return false; ;
        }
        try
        {
            // A missing versionno row gives null and the same wrong-database message.
            c = erpdb.ExecuteScalar(CommandType.Text, "select subValue from T_GBL_SysdataCW where subname='versionno'");
            if (c == null)
            {
                ErrMsg = "连接的数据库错误，请选择正确的工贸版数据库!";
                return false;
            }
            // The cast needs a string. A NULL subValue arrives as DBNull and the cast throws,
            // which the catch turns into an error message and false.
            string ver = (string)c;
            ver = ver.ToUpper();
            // vermsg first takes the whole upper-cased version, and keeps it when no prefix
            // matches; on a match it is replaced by the prefix. For example, GJPCW60 with any
            // suffix sets hhver to GMT3_55 and vermsg to GJPCW60. Then none of the vermsg tests in
            // Synchronization add their parameters, and EtypeId is left out.
            vermsg = ver;
            foreach (string item in supportVer)
            {
                if (ver.StartsWith(item))
                {
                    // Together the two tests cover every supportVer entry, so each match sets
                    // hhver: GJPCW55 and GJPCW60 give GMT3_55, and the rest give GM_68.
                    if (ver.StartsWith("GJPCW55") || ver.StartsWith("GJPCW60"))
                        hhver = SoftVer.GMT3_55;
                    if (ver.StartsWith("GJPCW68") || ver.StartsWith("GJPCW1001") || ver.StartsWith("GJPCW1111001") || ver.StartsWith("GJPCW1351001") || ver.StartsWith("GJPCW1481001")|| ver.StartsWith("GJPCW1581001"))
                        hhver = SoftVer.GM_68;
                    vermsg = item;
                    return true;
                }
            }
            // An unsupported version returns false, with vermsg still holding the full version
            // string and hhver unchanged.
            ErrMsg = "不支持的版本，现在只支持到工贸版T3、T8、T9 15.8(含TOP版)";
            return false;
        }
        catch (Exception ex)
        {
            // Any exception while reading or matching the version, including the cast, becomes an
            // error message, and the method returns false.
            ErrMsg = "发生错误：" + ex.Message;
            return false;
        }
    }
}
