/*
 * Synchronizes customer ("interunit") records between a CRM database and an ERP database through
 * two Enterprise Library SqlDatabase handles created in the constructor. ProductVerIsOK checks
 * that the ERP side has a sysdata table whose DBVersion begins with one of the prefixes held in
 * the static list. Synchronization either pushes CRM clients of a type prefix into an ERP btype
 * node, inserting or updating by full name through stored procedures, or pulls ERP leaf entries
 * into CRM clients and linkmen through AddClient and AddLinkMan. Row failures are collected into
 * one message rather than stopping the run, and the trial flag caps how many clients AddClient may
 * create.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using System.Text;

using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;

using ZalvoLio.Frame.Common;

namespace ZalvoLio.Frame.DataSync
{
    /// <summary>
    /// 普及版与辉煌版数据同步实现
    /// </summary>
    public class Pub2HH : IDataSync 
    {
        /// <summary>
        /// Handle on the CRM database; every client, linkman, objectType and configuration query in
        /// this class goes through it.
        /// </summary>
        Database db;
        /// <summary>
        /// Handle on the ERP database, used for the version check and for reading and writing btype
        /// rows.
        /// </summary>
        Database erpdb;
        //辉煌版支持的版本
        static List<string> supportVer;
        /// <summary>
        /// When true, AddClient refuses to create a client once the CRM already holds 50 clients
        /// for the given epId; it is set only from the constructor argument.
        /// </summary>
        bool m_isTrialVer; 

        /// <summary>
        /// 初始化构造实例
        /// </summary>
        /// <param name="crmconstr">普及版数据库连接串</param>
        /// <param name="erpconstr">辉煌数据库连接串</param>
        public Pub2HH(string crmconstr, string erpconstr, bool isTrialVer)
        {
            // No query runs here, so a wrong connection string shows up only at the first call
            // that uses the handle.
            db = new SqlDatabase(crmconstr);
            erpdb = new SqlDatabase(erpconstr);
            this.m_isTrialVer = isTrialVer;
        }
        /// <summary>
        /// Runs once before the class is first used, so the prefix list is filled before any
        /// instance can call ProductVerIsOK, and all instances share it.
        /// </summary>
        static Pub2HH() 
        {
            supportVer = new List<string>();
            // A reported version matches when it starts with any of these strings, so longer
            // values that begin with one of them are accepted too.
            supportVer.Add("GRASPHH200860");
            supportVer.Add("GRASPHH2008J60");
            supportVer.Add("GRASPHH2008JJ60");
        }

        /// <summary>
        /// 检测辉煌版产品版本
        /// </summary>
        /// <param name="ErrMsg"></param>
        /// <returns></returns>
        public bool ProductVerIsOK(out string ErrMsg)
        {
            // Cleared first so callers see an empty message on success; every failure path below
            // overwrites it.
            ErrMsg = "";
            // ExecuteScalar yields null when the query returns no row, so null here means the ERP
            // database has no user table named sysdata. This query sits outside the try block, so
            // a connection failure here propagates to the caller instead of becoming ErrMsg.
            Object obj = erpdb.ExecuteScalar(CommandType.Text, "select 1 from dbo.sysobjects where id = object_id(N'[dbo].[sysdata]') and OBJECTPROPERTY(id, N'IsUserTable') = 1");
            if (obj == null)
            {
                ErrMsg = "连接的数据库错误，请选择正确的辉煌版数据库!";
                return false;
            }
            try
            {
                // Reads the single DBVersion setting; a missing row gives null and is reported
                // with the same wrong-database message as a missing table.
                obj = erpdb.ExecuteScalar(CommandType.Text, "select SubValue from sysdata where SubName='DBVersion'");
                if (obj == null)
                {
                    ErrMsg = "连接的数据库错误，请选择正确的辉煌版数据库!";
                    return false;
                }
                // The cast throws if the column holds DBNull or a non-string value; the catch
                // below turns that into an error message.
                string ver = (string)obj;
                // Prefix match in list order: a value that begins with the second entry followed
                // by any suffix returns true at that entry, while a value matching none falls
                // through to the unsupported-version message.
                foreach (string s in supportVer)
                {
                    if (ver.StartsWith(s))
                        return true;
                }
                ErrMsg = "不支持的版本，现在只支持辉煌II、+、++ 10.01(含TOP版)";
                return false;
            }
            catch (Exception ex)
            {
                // Any exception from the version lookup becomes a false result with the exception
                // text appended, so from here on the method reports rather than throws.
                ErrMsg = "发生错误：" + ex.Message;
                return false;
            }

        }

          /// <summary>
        /// 普及版与辉煌版数据同步实现接口
        /// </summary>
        /// <param name="Direction">同步数据方向</param>
        /// <param name="crmTypeid">普及版客户类型</param>
        /// <param name="erpTypeid">辉煌版客户类型</param>
        /// <param name="strObject">客户 供应商 关联单位同步</param>
        /// <param name="Dep">部门</param>
        /// <param name="ErrMsg">错误信息</param>
        public void Synchronization(Int32 Direction, String crmTypeid, String erpTypeid, String strObject, String Dep, out String ErrMsg, out Int32 ErrCode, Int32 syncVip = 0)
        {
            // Defaults assume success: ErrCode 0 and a completion message chosen by Direction,
            // where 0 means CRM to ERP and any nonzero value reports the ERP-to-CRM message,
            // although only 1 runs the pull branch below.
            ErrCode = 0;
            ErrMsg = "从CRM到辉煌版数据同步完成";
            if (Direction != 0)
                ErrMsg = "从辉煌版到CRM数据同步完成";
            // An empty or null department falls back to "001".
            if (string.IsNullOrEmpty(Dep))
                Dep = "001";
            // The admin login's emid becomes the employee and creator id for records created in
            // CRM; if that row is missing ExecuteScalar returns null and Convert.ToInt32 turns it
            // into 0.
            Int32 emId = Convert.ToInt32(db.ExecuteScalar(CommandType.Text, "select emid from employee where loginName='admin'"));
            // Collects per-client failures so one bad row does not abort the loop; a non-empty
            // buffer turns the result into ErrCode -1 at the end.
            StringBuilder sbErr = new StringBuilder();
            // Only the interunit object type is handled, compared case-insensitively via ToLower;
            // any other value keeps the default success message and writes nothing to either
            // database.
            switch (strObject.ToLower())
            {
                case "interunit":
                    {
                        #region interunit
                        switch (Direction)
                        {
                            case 0:
                                {
                                    #region 到辉煌版
                                    // Selects CRM clients whose objectTypeId begins with
                                    // crmTypeid, because the parameter is concatenated with '%'
                                    // inside LIKE; for example crmTypeid "0001" picks up types
                                    // "0001" and "00010003". The inner join to objectType drops
                                    // clients whose type row is missing.
                                    DbCommand cmdGetCrm = db.GetSqlStringCommand("SELECT [CLID], [CLCode], [CLName], [CLPY], [PostCode], [Address], [Homepage], [Tel], [Fax], [Email], [Field1], [Field2], [Field3], [Field4], [Field5], [Field6], [Field7], [Field8], [Field9], [Field10], [Field11], [Field12], [EMID], a.[objectTypeId], [Field13], [Field14], [Field15], [Field16], [Field17], [Field18], [Field19], [Field20],[Field21], [Field22], [Field23], [Field24], [Field25] from client a join objectType b on a.objecttypeId=b.objectTypeId and a.objectTypeId like @crmTypeId+'%'");
                                    db.AddInParameter(cmdGetCrm, "crmTypeId", DbType.AnsiString, crmTypeid);
                                    DataSet dsCrm = db.ExecuteDataSet(cmdGetCrm);
                                    // No matching clients is not treated as an error: the method
                                    // returns with ErrCode 0 and a no-data message before the ERP
                                    // node is even checked.
                                    if (dsCrm == null || dsCrm.Tables.Count == 0||dsCrm.Tables[0].Rows.Count==0)
                                    {
                                        ErrMsg = "指定的客户分类下没有客户数据需要同步！";
                                        ErrCode = 0;
                                        return;
                                    }
                                    // The target ERP node must exist and not be marked deleted;
                                    // otherwise the run stops with ErrCode -1 before any write
                                    // happens.
                                    DbCommand cmdHHTypeExists = erpdb.GetSqlStringCommand("select 1 from btype where typeId=@typeId and deleted=0");
                                    erpdb.AddInParameter(cmdHHTypeExists, "typeId", DbType.AnsiString, erpTypeid);
                                    DataSet ds = erpdb.ExecuteDataSet(cmdHHTypeExists);
                                    if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                                    {
                                        ErrMsg = "指定的辉煌版客户节点不存在！";
                                        ErrCode = -1;
                                        return;
                                    }

                                    //取出辉煌版客户编码
                                    bool allowAutoCode = erpTypeid.StartsWith("00001");

                                    //取CRM联系人 
                                    DbCommand cmdGetLink = db.GetSqlStringCommand("select top 1 a.[CLID], a.[LMID], a.[LMName], a.[Duty], a.[Sex], a.[Tel], a.[Mobile], a.[Email], a.[MSN], a.[QQ], a.[Birthday], a.[Note], a.[isDefault], a.[CreatorID] from linkman a join client b on a.clId=b.clId and a.clId=@InterunitTypeID order by isDefault desc");
                                    // The client id parameter is declared without a value and set
                                    // per client in the loop; the query returns that client's
                                    // single linkman with isDefault sorted first, so a default
                                    // contact is preferred over others.
                                    db.AddInParameter(cmdGetLink, "InterunitTypeID", DbType.AnsiString);
                                    // ERP rows are matched to CRM clients by exact full name among
                                    // non-deleted btype rows, taking the top row, so when several
                                    // ERP entries share a name only the first one returned is
                                    // updated.
                                    DbCommand cmdGetHH = erpdb.GetSqlStringCommand("SELECT top 1 [typeId], [parid], [leveal], [soncount], [sonnum], [UserCode], [FullName],[Name], [Area], [TelAndAddress], [PostCode], [Person],[TaxNumber], [BankAndAcount], [Comment], [ARTotal],[APTotal], [ARTotal00], [APTotal00], [deleted], [Namepy], [Rec], [ParRec], [R_WARNUP], [P_WARNUP], [AreaTypeID],[Fax], [SKQX], [ROWINDEX], [ChangeDay], [ChangeRate], [PriceType], [EMail], [isStop],[BankAccounts], [YRTotal],[YPTotal], [YRTotal00], [YPTotal00] from btype where deleted = 0 and  Fullname=@Fullname");
                                    erpdb.AddInParameter(cmdGetHH, "Fullname", DbType.AnsiString);

                                    // Insert procedure for new ERP entries: the parent is the
                                    // chosen node, opening balances, warning limits and flags are
                                    // fixed at "0" or 0, and ChangeRate is fixed at "100".
                                    // RltTypeID is an output of up to 25 characters that is read
                                    // back after each call.
                                    DbCommand cmdInsertHH = erpdb.GetStoredProcCommand("p_hh_BasicInsertB");
                                    erpdb.AddInParameter(cmdInsertHH, "Parid", DbType.AnsiString, erpTypeid);
                                    erpdb.AddInParameter(cmdInsertHH, "FullName", DbType.AnsiString);
                                    erpdb.AddInParameter(cmdInsertHH, "UserCode", DbType.AnsiString);
                                    erpdb.AddInParameter(cmdInsertHH, "Name", DbType.AnsiString, string.Empty);
                                    erpdb.AddInParameter(cmdInsertHH, "NamePy", DbType.AnsiString, string.Empty);                                   
                                    erpdb.AddInParameter(cmdInsertHH, "Address", DbType.AnsiString);
                                    erpdb.AddInParameter(cmdInsertHH, "Tel", DbType.AnsiString);
                                    erpdb.AddInParameter(cmdInsertHH, "FaxNo", DbType.AnsiString);
                                    erpdb.AddInParameter(cmdInsertHH, "PostCode", DbType.AnsiString);
                                    erpdb.AddInParameter(cmdInsertHH, "Person", DbType.AnsiString);
                                    erpdb.AddInParameter(cmdInsertHH, "Bank", DbType.AnsiString, string.Empty);
                                    erpdb.AddInParameter(cmdInsertHH, "BankAccounts", DbType.AnsiString, string.Empty);
                                    erpdb.AddInParameter(cmdInsertHH, "TaxNo", DbType.AnsiString, string.Empty);
                                    erpdb.AddInParameter(cmdInsertHH, "Artotal00", DbType.AnsiString, "0");
                                    erpdb.AddInParameter(cmdInsertHH, "Aptotal00", DbType.AnsiString, "0");
                                    erpdb.AddInParameter(cmdInsertHH, "YRTotal00", DbType.AnsiString, "0");
                                    erpdb.AddInParameter(cmdInsertHH, "YPTotal00", DbType.AnsiString, "0");
                                    erpdb.AddInParameter(cmdInsertHH, "AreaTypeId", DbType.AnsiString,string.Empty);
                                    erpdb.AddInParameter(cmdInsertHH, "ArUp", DbType.AnsiString, "0");
                                    erpdb.AddInParameter(cmdInsertHH, "ApUp", DbType.AnsiString, "0");
                                    erpdb.AddInParameter(cmdInsertHH, "skqx", DbType.Int32, 0);
                                    erpdb.AddInParameter(cmdInsertHH, "Comment", DbType.AnsiString);
                                    erpdb.AddInParameter(cmdInsertHH, "ChangeDay", DbType.AnsiString, "0");
                                    erpdb.AddInParameter(cmdInsertHH, "ChangeRate", DbType.AnsiString, "100");
                                    erpdb.AddInParameter(cmdInsertHH, "EMail", DbType.AnsiString);
                                    erpdb.AddInParameter(cmdInsertHH, "PriceType", DbType.Int32, 0);
                                    erpdb.AddInParameter(cmdInsertHH, "Isstop", DbType.Int32, 0);   
                                    erpdb.AddOutParameter(cmdInsertHH, "RltTypeID", DbType.AnsiString, 25);
                                    
                                    // Update procedure for existing ERP entries; every value is
                                    // reassigned per row in the loop, mostly from the existing ERP
                                    // row, so that only contact fields change.
                                    DbCommand cmdUpdateHH = erpdb.GetStoredProcCommand("p_hh_BasicUpdateB");
                                    erpdb.AddInParameter(cmdUpdateHH, "typeId", DbType.AnsiString);
                                    erpdb.AddInParameter(cmdUpdateHH, "FullName", DbType.AnsiString);
                                    erpdb.AddInParameter(cmdUpdateHH, "UserCode", DbType.AnsiString, Guid.Empty);
                                    erpdb.AddInParameter(cmdUpdateHH, "Name", DbType.AnsiString, string.Empty);
                                    erpdb.AddInParameter(cmdUpdateHH, "NamePy", DbType.AnsiString, string.Empty);
                                    erpdb.AddInParameter(cmdUpdateHH, "Address", DbType.AnsiString);
                                    erpdb.AddInParameter(cmdUpdateHH, "Tel", DbType.AnsiString);
                                    erpdb.AddInParameter(cmdUpdateHH, "FaxNo", DbType.AnsiString);
                                    erpdb.AddInParameter(cmdUpdateHH, "PostCode", DbType.AnsiString);
                                    erpdb.AddInParameter(cmdUpdateHH, "Person", DbType.AnsiString);
                                    erpdb.AddInParameter(cmdUpdateHH, "Bank", DbType.AnsiString);
                                    erpdb.AddInParameter(cmdUpdateHH, "BankAccounts", DbType.AnsiString);
                                    erpdb.AddInParameter(cmdUpdateHH, "TaxNo", DbType.AnsiString);
                                    erpdb.AddInParameter(cmdUpdateHH, "Artotal00", DbType.AnsiString);
                                    erpdb.AddInParameter(cmdUpdateHH, "Aptotal00", DbType.AnsiString);
                                    erpdb.AddInParameter(cmdUpdateHH, "YRTotal00", DbType.AnsiString);
                                    erpdb.AddInParameter(cmdUpdateHH, "YPTotal00", DbType.AnsiString);
                                    erpdb.AddInParameter(cmdUpdateHH, "AreaTypeId", DbType.AnsiString);
                                    erpdb.AddInParameter(cmdUpdateHH, "ArUp", DbType.AnsiString);
                                    erpdb.AddInParameter(cmdUpdateHH, "ApUp", DbType.AnsiString);
                                    erpdb.AddInParameter(cmdUpdateHH, "skqx", DbType.Int32);
                                    erpdb.AddInParameter(cmdUpdateHH, "Comment", DbType.AnsiString);
                                    erpdb.AddInParameter(cmdUpdateHH, "ChangeDay", DbType.AnsiString);
                                    erpdb.AddInParameter(cmdUpdateHH, "ChangeRate", DbType.AnsiString);
                                    erpdb.AddInParameter(cmdUpdateHH, "EMail", DbType.AnsiString);
                                    erpdb.AddInParameter(cmdUpdateHH, "PriceType", DbType.Int32);
                                    erpdb.AddInParameter(cmdUpdateHH, "Isstop", DbType.Int32, 0);   

                                    // One pass per CRM client: look up its default linkman, find
                                    // an ERP row with the same name, then insert or update. The
                                    // command objects built above are reused, so a parameter set
                                    // in one iteration stays in place for the next unless it is
                                    // overwritten.
                                    foreach (DataRow dr in dsCrm.Tables[0].Rows)
                                    {
                                        // The client id column is sent as text to match the
                                        // AnsiString parameter declared above.
                                        db.SetParameterValue(cmdGetLink, "InterunitTypeID", dr["clId"].ToString());
                                        DataSet dsLinkman = db.ExecuteDataSet(cmdGetLink);
                                        DataRow drLinkInfo = null;
                                        Object person;
                                        // Without a linkman the contact person is an empty string;
                                        // on the insert path this value becomes the ERP Person
                                        // field.
                                        if (dsLinkman != null && dsLinkman.Tables.Count != 0 && dsLinkman.Tables[0].Rows.Count != 0)
                                        {
                                            drLinkInfo = dsLinkman.Tables[0].Rows[0];
                                            person = FunCommon.GetByteString(drLinkInfo["lmName"].ToString(), 50);
                                        }
                                        else
                                        {
                                            person = string.Empty;
                                        }
                                       
                                        
                                        //根据客户的name判断是否需要插入辉煌版
                                        erpdb.SetParameterValue(cmdGetHH, "Fullname", dr["clName"]);
                                        // Full names are passed to the lookup as stored in CRM,
                                        // while the insert below sends a shortened form through
                                        // FunCommon.GetByteString with a limit of 200.
                                        DataSet dsHH = erpdb.ExecuteDataSet(cmdGetHH);

                                        // No ERP row with this full name means a new entry under
                                        // erpTypeid; otherwise the first matching row is updated
                                        // in place.
                                        if (dsHH.Tables[0].Rows.Count == 0)
                                        {
                                            #region 插入辉煌版
                                            erpdb.SetParameterValue(cmdInsertHH, "FullName", FunCommon.GetByteString(dr["clName"].ToString(), 200));
                                            // The new user code is cut from a fresh GUID: its
                                            // 36-character text in 8-4-4-4-12 hex groups keeps
                                            // only the first 26 characters, which ends two
                                            // characters into the last group.
                                            erpdb.SetParameterValue(cmdInsertHH, "UserCode", Guid.NewGuid().ToString().Remove(26));
                                            erpdb.SetParameterValue(cmdInsertHH, "Address", FunCommon.GetByteString(dr["address"].ToString(), 1000));
                                            erpdb.SetParameterValue(cmdInsertHH, "Tel", FunCommon.GetByteString(dr["tel"].ToString(), 66));
                                            erpdb.SetParameterValue(cmdInsertHH, "FaxNo", FunCommon.GetByteString(dr["Fax"].ToString(), 50));
                                            erpdb.SetParameterValue(cmdInsertHH, "PostCode", FunCommon.GetByteString(dr["postcode"].ToString(), 50));
                                            // Person comes from the CRM linkman found above, or is
                                            // empty when the client has none.
                                            erpdb.SetParameterValue(cmdInsertHH, "Person", FunCommon.GetByteString(person.ToString(), 50));
                                            // CRM Field11 is carried into the ERP comment; the
                                            // same pairing is used on update and, in reverse, as
                                            // the CRM note when pulling from ERP.
                                            erpdb.SetParameterValue(cmdInsertHH, "Comment", FunCommon.GetByteString(dr["field11"].ToString(), 1000));
                                            erpdb.SetParameterValue(cmdInsertHH, "EMail", FunCommon.GetByteString(dr["email"].ToString(), 100));

                                            try
                                            {
                                                erpdb.ExecuteNonQuery(cmdInsertHH);
                                                // An empty RltTypeID is treated as a failed insert
                                                // and only the client name is logged; an exception
                                                // from the call or from the cast is logged with its
                                                // message instead.
                                                string rlt = (string)erpdb.GetParameterValue(cmdInsertHH, "RltTypeID");
                                                if (rlt == "")
                                                    sbErr.AppendLine(string.Format("【{0}】", dr["clName"].ToString()));
                                            }
                                            catch (Exception e)
                                            {
                                                // A failed insert does not stop the loop; the
                                                // message names the client and the exception text.
                                                sbErr.AppendLine(string.Format("从CRM到辉煌版同步客户【{0}】发生错误：{1}！", dr["clName"].ToString(), e.Message));
                                            }
                                            #endregion
                                        }
                                        else
                                        {
                                            #region 更新辉煌版
                                            DataRow drHH = dsHH.Tables[0].Rows[0];
                                            // On update the Person value comes from the existing
                                            // ERP row, so the CRM linkman looked up earlier is
                                            // used only when creating new entries.
                                            person = drHH["person"];
                                            try
                                            {
                                                // If assigning the row's id throws, an empty string
                                                // is sent as the id instead.
                                                erpdb.SetParameterValue(cmdUpdateHH, "TypeID", drHH["TypeID"]);
                                            }
                                            catch (Exception)
                                            {
                                                erpdb.SetParameterValue(cmdUpdateHH, "TypeID", string.Empty);                                                
                                            }
                                            // Name, codes, bank, tax, opening totals, warning
                                            // limits, skqx, change day and rate, price type and
                                            // stop flag are copied back from the ERP row, while
                                            // address, tel, fax, postcode, comment and email take
                                            // the CRM values, so the update overwrites only
                                            // contact data.
                                            erpdb.SetParameterValue(cmdUpdateHH, "FullName", FunCommon.GetByteString(drHH["FullName"].ToString(), 200));
                                            erpdb.SetParameterValue(cmdUpdateHH, "UserCode", FunCommon.GetByteString(drHH["UserCode"].ToString(), 26));
                                            erpdb.SetParameterValue(cmdUpdateHH, "Name", FunCommon.GetByteString(drHH["Name"].ToString(), 38));
                                            erpdb.SetParameterValue(cmdUpdateHH, "NamePy", FunCommon.GetByteString(drHH["NamePy"].ToString(), 66));
                                            erpdb.SetParameterValue(cmdUpdateHH, "Address", FunCommon.GetByteString(dr["Address"].ToString(), 1000));
                                            erpdb.SetParameterValue(cmdUpdateHH, "Tel", FunCommon.GetByteString(dr["Tel"].ToString(), 66));
                                            erpdb.SetParameterValue(cmdUpdateHH, "FaxNo", FunCommon.GetByteString(dr["fax"].ToString(), 50));
                                            erpdb.SetParameterValue(cmdUpdateHH, "PostCode", FunCommon.GetByteString(dr["PostCode"].ToString(), 50));
                                            erpdb.SetParameterValue(cmdUpdateHH, "Person", FunCommon.GetByteString(person.ToString(), 50));
                                            erpdb.SetParameterValue(cmdUpdateHH, "Bank", FunCommon.GetByteString(drHH["BankAndAcount"].ToString(), 50));
                                            erpdb.SetParameterValue(cmdUpdateHH, "BankAccounts", FunCommon.GetByteString(drHH["BankAccounts"].ToString(), 50));
                                            erpdb.SetParameterValue(cmdUpdateHH, "TaxNo", FunCommon.GetByteString(drHH["TaxNumber"].ToString(), 50));
                                            // Opening totals are passed as the raw column values
                                            // from the ERP row rather than through
                                            // FunCommon.GetByteString.
                                            erpdb.SetParameterValue(cmdUpdateHH, "Artotal00", drHH["Artotal00"]);
                                            erpdb.SetParameterValue(cmdUpdateHH, "Aptotal00", drHH["Aptotal00"]);
                                            erpdb.SetParameterValue(cmdUpdateHH, "YRTotal00", drHH["YRTotal00"]);
                                            erpdb.SetParameterValue(cmdUpdateHH, "YPTotal00", drHH["YPTotal00"]);
                                            erpdb.SetParameterValue(cmdUpdateHH, "AreaTypeId", FunCommon.GetByteString(drHH["AreaTypeId"].ToString(), 25));
                                            // The ERP columns R_WARNUP and P_WARNUP feed the
                                            // procedure's ArUp and ApUp parameters.
                                            erpdb.SetParameterValue(cmdUpdateHH, "ArUp", drHH["R_WarnUp"]);
                                            erpdb.SetParameterValue(cmdUpdateHH, "ApUp", drHH["P_WarnUp"]);
                                            erpdb.SetParameterValue(cmdUpdateHH, "skqx", drHH["skqx"]);
                                            erpdb.SetParameterValue(cmdUpdateHH, "Comment", FunCommon.GetByteString(dr["field11"].ToString(), 1000));
                                            erpdb.SetParameterValue(cmdUpdateHH, "ChangeDay", drHH["ChangeDay"]);
                                            erpdb.SetParameterValue(cmdUpdateHH, "ChangeRate", drHH["ChangeRate"]);
                                            erpdb.SetParameterValue(cmdUpdateHH, "EMail", FunCommon.GetByteString(dr["EMail"].ToString(), 100));
                                            // PriceType falls back to 0 if assigning the ERP value
                                            // throws.
                                            try
                                            {
                                                erpdb.SetParameterValue(cmdUpdateHH, "PriceType", drHH["PriceType"]);
                                            }
                                            catch (Exception )
                                            {
                                                erpdb.SetParameterValue(cmdUpdateHH, "PriceType",0);                                                
                                            }
                                            // The stop flag is copied from the ERP row, so syncing
                                            // never changes whether an entry is stopped.
                                            erpdb.SetParameterValue(cmdUpdateHH, "IsStop", drHH["IsStop"]);   
                                            try
                                            {
                                                // A failed update logs the client name followed by a
                                                // detailed line, and the loop moves on to the next
                                                // client.
                                                erpdb.ExecuteNonQuery(cmdUpdateHH);
                                            }
                                            catch (Exception e)
                                            {
                                                sbErr.AppendLine(string.Format("【{0}】", dr["clName"].ToString()));
                                                sbErr.AppendLine(string.Format("从CRM到辉煌版同步客户【{0}】发生错误：{1}！", dr["clName"].ToString(), e.Message));
                                            }
                                            #endregion
                                        }


                                    }

                                    #endregion
                                    break;
                                }
                            // Pull direction: ERP leaf entries under erpTypeid become new CRM
                            // clients of crmTypeid or refresh existing ones with the same name.
                            case 1:
                                {
                                    #region 到CRM
                                    // The code "00000" is widened to "0" before '%' is appended,
                                    // so the LIKE filter becomes "0%" and matches every type id
                                    // beginning with 0; any other code, for example "0000100002",
                                    // matches itself and ids that extend it.
                                    if (erpTypeid == "00000")
                                        erpTypeid = "0";
                                    // sonnum=0 keeps only entries with no children, so group nodes
                                    // are not copied as clients.
                                    DbCommand cmdGetHH = erpdb.GetSqlStringCommand("SELECT [typeId], [parid], [leveal], [soncount], [sonnum], [UserCode], [FullName], \r\n                                [Name], [Area], [TelAndAddress], [PostCode], [Person], [TaxNumber], [BankAndAcount], [Comment], [ARTotal], [APTotal],\r\n                                [ARTotal00], [APTotal00], [deleted], [Namepy], [Rec], [ParRec], [R_WARNUP],[P_WARNUP], [AreaTypeID], [Fax], [SKQX], \r\n                                [ROWINDEX], [ChangeDay], [ChangeRate], [PriceType], [EMail], [isStop], [BankAccounts], [YRTotal],[YPTotal], [YRTotal00], \r\n                                [YPTotal00] FROM [btype] where Typeid like @Typeid and sonnum=0");
                                    erpTypeid = erpTypeid + "%";
                                    erpdb.AddInParameter(cmdGetHH, "typeId", DbType.AnsiString, erpTypeid);
                                    DataSet dsHH = erpdb.ExecuteDataSet(cmdGetHH);
                                    // An empty node ends the run with ErrCode 0 and a no-data
                                    // message, before any CRM command is prepared.
                                    if (dsHH == null || dsHH.Tables.Count == 0 || dsHH.Tables[0].Rows.Count == 0)
                                    {
                                        ErrMsg = "指定辉煌版点下没有数据！";
                                        ErrCode = 0;
                                        return;
                                    }
                                    
                                    // CRM clients are matched to ERP rows by exact name, clName
                                    // against FullName; ExecuteScalar returns the first client id,
                                    // or null when none exists.
                                    DbCommand cmdGetCrm = db.GetSqlStringCommand("select clId from client where clName=@Name");
                                    db.AddInParameter(cmdGetCrm, "Name", DbType.AnsiString);
                                    // Finds a linkman of a given client with a given name, which
                                    // is used to avoid adding the same contact twice.
                                    DbCommand cmdGetLmId = db.GetSqlStringCommand("SELECT a.lmId FROM linkman a join client b on a.clId=b.clId and a.clId=@clId and lmName=@name ");
                                    db.AddInParameter(cmdGetLmId, "clId", DbType.Int32);
                                    db.AddInParameter(cmdGetLmId, "name", DbType.AnsiString);

                                    //修改客户信息
                                    DbCommand cmdUpdateInterunit = db.GetSqlStringCommand("update client set \r\n                                                                            [tel] = @tel,\r\n                            \t                                            [Fax] = @fax,\r\n\t                                                                        [Email] = @email,\r\n\t                                                                        [field11] = @note,\r\n\t                                                                        [postcode] = @postcode,\r\n\t                                                                        [address] = @address where clName=@clName");
                                    db.AddInParameter(cmdUpdateInterunit, "clName", DbType.AnsiString);
                                    db.AddInParameter(cmdUpdateInterunit, "tel", DbType.AnsiString);
                                    db.AddInParameter(cmdUpdateInterunit, "Fax", DbType.AnsiString);
                                    db.AddInParameter(cmdUpdateInterunit, "Email", DbType.AnsiString);
                                    db.AddInParameter(cmdUpdateInterunit, "note", DbType.AnsiString);
                                    db.AddInParameter(cmdUpdateInterunit, "postcode", DbType.AnsiString);
                                    db.AddInParameter(cmdUpdateInterunit, "address", DbType.AnsiString);
                                    //修改联系人姓名
                                    DbCommand cmdUpdateLinkmanName = db.GetSqlStringCommand("UPDATE linkman set\t[lmName] = @lmName where lmId=@lmId");
                                    db.AddInParameter(cmdUpdateLinkmanName, "lmName", DbType.AnsiString);
                                    db.AddInParameter(cmdUpdateLinkmanName, "clId", DbType.AnsiString);
                                    // Holds the id of the client just added or looked up; it is
                                    // reassigned in each branch before AddLinkMan uses it.
                                    Int32 clId = -1;

                                    foreach (DataRow dr in dsHH.Tables[0].Rows)
                                    {
                                        db.SetParameterValue(cmdGetCrm, "Name", dr["FullName"]);
                                        // The lookup result decides the branch: null creates the
                                        // client, anything else updates all clients carrying that
                                        // name.
                                        Object obj = db.ExecuteScalar(cmdGetCrm);

                                        try
                                        {
                                            // No CRM client with this name: resolve the otId of
                                            // the CRM type under epId 1 and create the client.
                                            if (obj == null)
                                            {
                                                DbCommand cmdGetOtId = db.GetSqlStringCommand("select otId from objectType where objectTypeId=@objectTypeId and epId=1");
                                                db.AddInParameter(cmdGetOtId, "objectTypeId", DbType.AnsiString, crmTypeid);
                                                // Convert.ToInt32 gives 0 when the type row is
                                                // missing, since ExecuteScalar then returns null.
                                                Int32 otId = Convert.ToInt32(db.ExecuteScalar(cmdGetOtId));
                                                // Address is taken from area and tel from
                                                // telAndAddress, the ERP comment becomes the note
                                                // stored in Field11, and the remaining attributes
                                                // are passed as empty strings. crmTypeid goes by ref
                                                // and AddClient replaces it with the objectTypeId
                                                // found for otId, so later rows use that value.
                                                // Duplicate-name and trial-limit exceptions land in
                                                // the catch below.
                                                AddClient(ref clId, 1, dr["fullname"].ToString(), FunCommon.GetByteString(dr["area"].ToString(), 200), FunCommon.GetByteString(dr["postcode"].ToString(), 20), "", FunCommon.GetByteString(dr["telAndAddress"].ToString(), 50), FunCommon.GetByteString(dr["fax"].ToString(), 20), dr["email"].ToString(), "", "", "", "", "", "", "", "", "", dr["comment"].ToString(), emId, otId, ref crmTypeid);
                                                // A contact is added only when the ERP entry names a
                                                // person; the client id is read again by name rather
                                                // than taken from AddClient.
                                                if (dr["person"].ToString().Length > 0)
                                                {
                                                    clId = Convert.ToInt32(db.ExecuteScalar(cmdGetCrm));
                                                    // The linkman gets only its name, client, a true sex
                                                    // flag and emId as creator; AddLinkMan returns false
                                                    // rather than throwing when its insert fails.
                                                    AddLinkMan(1, clId.ToString(), FunCommon.GetByteString(dr["person"].ToString(), 40), "", true, "", "", "", "", "", null, "", emId);
                                                }

                                            }
                                            else
                                            {
                                                // Existing client: push ERP contact fields onto the
                                                // CRM rows with this name, then make sure the named
                                                // person exists as a linkman of the client.
                                                db.SetParameterValue(cmdUpdateInterunit, "clName", FunCommon.GetByteString(dr["fullname"].ToString(), 200));
                                                db.SetParameterValue(cmdUpdateInterunit, "tel", FunCommon.GetByteString(dr["telAndAddress"].ToString(), 50));
                                                db.SetParameterValue(cmdUpdateInterunit, "Fax", FunCommon.GetByteString(dr["fax"].ToString(), 20));
                                                db.SetParameterValue(cmdUpdateInterunit, "Email", FunCommon.GetByteString(dr["Email"].ToString(), 100));
                                                db.SetParameterValue(cmdUpdateInterunit, "note", FunCommon.GetByteString(dr["comment"].ToString(), 1000));
                                                db.SetParameterValue(cmdUpdateInterunit, "postcode", FunCommon.GetByteString(dr["postcode"].ToString(), 20));
                                                db.SetParameterValue(cmdUpdateInterunit, "address", FunCommon.GetByteString(dr["area"].ToString(), 200));
                                                // The update runs before the linkman step, so a
                                                // failure here skips the contact check for this
                                                // entry and goes to the catch.
                                                db.ExecuteNonQuery(cmdUpdateInterunit);
                                                if (dr["person"].ToString().Length > 0)
                                                {
                                                    // The linkman lookup is scoped to the client id
                                                    // found by name, so a person with the same name
                                                    // under another client does not count.
                                                    clId = Convert.ToInt32(db.ExecuteScalar(cmdGetCrm));
                                                    db.SetParameterValue(cmdGetLmId, "clId", clId);
                                                    db.SetParameterValue(cmdGetLmId, "name", dr["person"].ToString());
                                                    Object obj_lm = db.ExecuteScalar(cmdGetLmId);//获取联系人编号
                                                    if (obj_lm == null)//为空则增加联系人
                                                        AddLinkMan(1, clId.ToString(), FunCommon.GetByteString(dr["person"].ToString(), 40), "", true, "", "", "", "", "", null, "", emId);
                                                }
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            // Any exception for this ERP entry, including those
                                            // thrown by AddClient, is logged under its full name
                                            // and the loop continues with the next entry.
                                            sbErr.AppendLine(string.Format("从辉煌版到CRM同步客户【{0}】发生错误：{1}！", dr["FullName"].ToString(), e.Message));
                                        }
                                    }
                                    #endregion
                                    break;
                                }
                            default:
                                break;
                        }
                        #endregion
                        break;
                    }
                default:
                    break;
            }

            // Any per-client failure replaces the completion message with a summary followed by
            // the collected lines and sets ErrCode -1; the early returns above skip this step.
            if (sbErr.Length > 0)
            {
                ErrMsg = "数据同步完成，下列客户同步发生错误：" + sbErr.ToString();
                ErrCode = -1;
            }


        }

        /// <summary>
        /// 添加联系人
        /// </summary>
        /// <param name="epId"></param>
        /// <param name="clId"></param>
        /// <param name="lmName"></param>
        /// <param name="duty"></param>
        /// <param name="sex"></param>
        /// <param name="tel"></param>
        /// <param name="mobile"></param>
        /// <param name="email"></param>
        /// <param name="msn"></param>
        /// <param name="qq"></param>
        /// <param name="birthday"></param>
        /// <param name="note"></param>
        /// <param name="creatorId"></param>
        /// <returns></returns>
        private bool AddLinkMan(int epId, string clId, string lmName, string duty, bool sex,
            string tel, string mobile, string email, string msn, string qq, DateTime? birthday, string note, int creatorId)
        {
            // Any failure while building or running the insert is swallowed and reported as false,
            // so callers receive no exception text.
            try
            {
                StringBuilder sbInsert = new StringBuilder();
                sbInsert.Append("insert into LinkMan(");
                sbInsert.Append("EpID,CLID,LMName,Duty,Sex,Tel,Mobile,Email,MSN,QQ,Birthday,Note,CreatorID)");
                sbInsert.Append(" values (");
                sbInsert.Append("@EpID,@CLID,@LMName,@Duty,@Sex,@Tel,@Mobile,@Email,@MSN,@QQ,@Birthday,@Note,@CreatorID)");

                DbCommand cmd_ins = db.GetSqlStringCommand(sbInsert.ToString());
                db.AddInParameter(cmd_ins, "EpID", DbType.Int32, epId);
                // The client id arrives as a string, since callers convert the numeric id with
                // ToString, and is bound as an AnsiString parameter.
                db.AddInParameter(cmd_ins, "CLID", DbType.AnsiString, clId);
                db.AddInParameter(cmd_ins, "LMName", DbType.AnsiString, lmName);
                db.AddInParameter(cmd_ins, "Duty", DbType.AnsiString, duty);
                db.AddInParameter(cmd_ins, "Sex", DbType.Boolean, sex);
                db.AddInParameter(cmd_ins, "Tel", DbType.AnsiString, tel);
                db.AddInParameter(cmd_ins, "Mobile", DbType.AnsiString, mobile);
                db.AddInParameter(cmd_ins, "Email", DbType.AnsiString, email);
                db.AddInParameter(cmd_ins, "MSN", DbType.AnsiString, msn);
                db.AddInParameter(cmd_ins, "QQ", DbType.AnsiString, qq);
                // Callers in this class pass null for birthday.
                db.AddInParameter(cmd_ins, "Birthday", DbType.DateTime, birthday);
                db.AddInParameter(cmd_ins, "Note", DbType.AnsiString, note);
                db.AddInParameter(cmd_ins, "CreatorID", DbType.Int32, creatorId);

                db.ExecuteNonQuery(cmd_ins);
            }
            catch (Exception)
            {
                return false;
            }
            // True means only that the insert ran without an exception.
            return true;
        }
        /// <summary>
        /// 添加客户
        /// </summary>
        /// <param name="clId"></param>
        /// <param name="epId"></param>
        /// <param name="clName"></param>
        /// <param name="address"></param>
        /// <param name="postcode"></param>
        /// <param name="homepage"></param>
        /// <param name="tel"></param>
        /// <param name="fax"></param>
        /// <param name="email"></param>
        /// <param name="industry"></param>
        /// <param name="district"></param>
        /// <param name="personTotal"></param>
        /// <param name="fundationDate"></param>
        /// <param name="salesAmount"></param>
        /// <param name="bank"></param>
        /// <param name="account"></param>
        /// <param name="tax"></param>
        /// <param name="description"></param>
        /// <param name="note"></param>
        /// <param name="emId"></param>
        /// <param name="otId"></param>
        /// <param name="objTypeId"></param>
        private void AddClient(ref Int32 clId, int epId, string clName, string address, string postcode, string homepage, string tel, string fax, string email, string industry, string district,
                            string personTotal, string fundationDate, string salesAmount, string bank, string account, string tax, string description,
                            string note, int emId, Int32 otId, ref string objTypeId)
        {

            // The duplicate-name check runs only when the CRM configuration enables unique
            // customer names; a duplicate then throws with the name in the message.
            if (IsOnlyOneClName())
            {
                // A clId above zero is excluded from the count, so an existing client is not
                // reported as a duplicate of itself.
                if (IsRepeatName(clName, clId))
                    throw new Exception("【" + clName + "】与系统内的客户名相同，请修改后再保存");
            }

            // The allowance stays 0 for full versions, where it is never used because isinsert is
            // set to true directly.
            int customerAllowTotal = 0;
            bool isinsert = false; //表示是否是添加客户操作
            // Trial mode caps clients per epId at 50: for example 49 existing rows allow this
            // insert, while 50 or more throw with the limit in the message.
            if (m_isTrialVer)
            {
                customerAllowTotal = 50;
                int clientTotal = Convert.ToInt32(db.ExecuteScalar(CommandType.Text, "select count(*) from client where epId=" + epId));
                if (clientTotal < customerAllowTotal)
                    isinsert = true;
                else
                    isinsert = false;
            }
            else
            {
                isinsert = true;
            }
            if (!isinsert)
                throw new Exception("试用版只能添加" + customerAllowTotal + "个客户");

            // The ref argument is overwritten with the objectTypeId stored for otId under epId 1;
            // the insert below uses this looked-up value rather than the one the caller passed in.
            objTypeId = (string)db.ExecuteScalar(CommandType.Text, "select objectTypeId from objectType where otId=" + otId + " and epId=1");

            StringBuilder sbInsert = new StringBuilder();
            sbInsert.Append("insert into Client(");
            sbInsert.Append("EpID,CLName,PostCode,Address,Homepage,Tel,Fax,Email,Field1,Field2,Field3,Field4,Field5,Field6,Field7,Field8,Field9,Field10,Field11,EMID,objectTypeId");
            sbInsert.Append(")");
            sbInsert.Append(" values (");
            sbInsert.Append("@EpID,@CLName,@PostCode,@Address,@Homepage,@Tel,@Fax,@Email,@Field1,@Field2,@Field3,@Field4,@Field5,@Field6,@Field7,@Field8,@Field9,@Field10,@Field11,@EMID,@objectTypeId");
            sbInsert.Append(")");
            // SCOPE_IDENTITY returns the identity generated by this insert in the same batch, and
            // it becomes the new clId through the ref parameter.
            sbInsert.Append(";select SCOPE_IDENTITY()");
            DbCommand cmd_add = db.GetSqlStringCommand(sbInsert.ToString());
            db.AddInParameter(cmd_add, "EpID", DbType.Int32, epId);
            db.AddInParameter(cmd_add, "CLName", DbType.AnsiString, clName);
            db.AddInParameter(cmd_add, "PostCode", DbType.AnsiString, postcode);
            db.AddInParameter(cmd_add, "Address", DbType.AnsiString, address);
            db.AddInParameter(cmd_add, "Homepage", DbType.AnsiString, homepage);
            db.AddInParameter(cmd_add, "Tel", DbType.AnsiString, tel);
            db.AddInParameter(cmd_add, "Fax", DbType.AnsiString, fax);
            db.AddInParameter(cmd_add, "Email", DbType.AnsiString, email);
            // Field1 is always written empty; Field2 through Field10 take the descriptive
            // attributes in parameter order and Field11 holds the note.
            db.AddInParameter(cmd_add, "Field1", DbType.AnsiString, "");
            db.AddInParameter(cmd_add, "Field2", DbType.AnsiString, industry);
            db.AddInParameter(cmd_add, "Field3", DbType.AnsiString, district);
            db.AddInParameter(cmd_add, "Field4", DbType.AnsiString, personTotal);
            db.AddInParameter(cmd_add, "Field5", DbType.AnsiString, fundationDate);
            db.AddInParameter(cmd_add, "Field6", DbType.AnsiString, salesAmount);
            db.AddInParameter(cmd_add, "Field7", DbType.AnsiString, bank);
            db.AddInParameter(cmd_add, "Field8", DbType.AnsiString, account);
            db.AddInParameter(cmd_add, "Field9", DbType.AnsiString, tax);
            db.AddInParameter(cmd_add, "Field10", DbType.AnsiString, description);
            db.AddInParameter(cmd_add, "Field11", DbType.AnsiString, note);
            db.AddInParameter(cmd_add, "EMID", DbType.Int32, emId);
            db.AddInParameter(cmd_add, "objectTypeId", DbType.AnsiString, objTypeId);
            // ExecuteScalar returns the identity as a numeric value, which Convert.ToInt32 narrows
            // to the int client id.
            clId = Convert.ToInt32(db.ExecuteScalar(cmd_add));
        }
        /// <summary>
        /// 检查是否开启客户名称唯一
        /// </summary>
        /// <returns></returns>
        private bool IsOnlyOneClName()
        {
            // Reads customer settings from a stored procedure; only the first row's
            // CustomerNameOnlyOne is examined, and only the text "1" enables the rule.
            DbCommand cmd = db.GetStoredProcCommand("spCRM_GetCustomerConfig");
            DataSet ds = db.ExecuteDataSet(cmd);
            if (CheckDataSet(ds))
            {
                if (ds.Tables[0].Rows[0]["CustomerNameOnlyOne"].ToString() == "1")
                    return true;
                else
                    return false;
            }
            // A missing result set or an empty table leaves the unique-name rule off.
            return false;
        }

        /// <summary>
        /// Returns true when at least one client already carries the trimmed name; a positive clId
        /// is appended as an int literal to exclude that row, while zero or a negative id counts
        /// every client.
        /// </summary>
        private bool IsRepeatName(string clname, int clId)
        {
            string excludeSelf = "";
            if (clId > 0)
                excludeSelf = " and clId<>" + clId;
            DbCommand cmd = db.GetSqlStringCommand("select count(*) from client where clName=@clName" + excludeSelf);
            db.AddInParameter(cmd, "clName", DbType.AnsiString, clname.Trim());
            // Convert.ToInt32 turns the count(*) result into an int, and any count above zero
            // means the name is taken.
            int cnt = Convert.ToInt32(db.ExecuteScalar(cmd));
            if (cnt > 0)
            {
                return true;
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// True only when the set exists, has a first table and that table has at least one row;
        /// IsOnlyOneClName relies on it before indexing row 0.
        /// </summary>
        public static bool CheckDataSet(DataSet ds)
        {
            return ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0;
        }
    }
}
