/*
 * Synchronizes customer records between a CRM database and an ERP database, using two Enterprise
 * Library SqlDatabase objects created in the constructor. ProductVerIsOK checks that the ERP side
 * has a known system table and a supported version prefix, and records the matched version in
 * hhver. Synchronization_M runs one direction per call. Direction 0 pushes changed CRM customers
 * carrying a given label into the ERP Btype table under a given node. Direction 1 pulls leaf ERP
 * customers under a node into CRM, giving new ones codes from SelectMaxCode and GetInterunitCode.
 * Failures on individual rows are collected and reported through the ErrMsg and ErrCode outputs
 * instead of being thrown.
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

namespace ZalvoLio.Frame.DataSync
{
    /// <summary>
    /// Holds one CRM connection (db) and one ERP connection (erpdb). Each DbCommand below is
    /// created by one of them and is always executed through that same Database object, so the two
    /// must not be swapped when adding commands.
    /// </summary>
    public class CRMMassesCM
    {
        private const string SOFT_NAME = "财贸双全";
        private const string CRM_NAME = "CRM";

        /// <summary>
        /// CRM side: every command against crm_ tables and CRM stored procedures is built and run
        /// on this object.
        /// </summary>
        private Database db;
        /// <summary>
        /// ERP side: used for the sysobjects and version checks, the Btype queries and the P_BAS_
        /// stored procedures.
        /// </summary>
        private Database erpdb;

        /// <summary>
        /// Version prefixes accepted by ProductVerIsOK. The stored version is upper-cased before
        /// comparison, so an entry here only matches if it is written in upper case.
        /// </summary>
        private static List<string> supportVer;

        /// <summary>
        /// Fills the prefix list once, before any instance or static member is used.
        /// </summary>
        static CRMMassesCM()
        {
            supportVer = new List<string>();
            supportVer.Add("GJPCW1351001");
        }

        /// <summary>
        /// Assigned only when ProductVerIsOK succeeds; otherwise it keeps the default SoftVer
        /// value.
        /// </summary>
        private SoftVer hhver;

        private bool IsRENMETRA_NET
        {
            get;set;
        }

        public bool IsRenmetraNet
        {
            get;set;
        }

        /// <summary>
        /// crmconstr backs every CRM command and erpconstr every ERP command. Neither string is
        /// checked here, so a wrong one only shows up when the first command runs.
        /// </summary>
        public CRMMassesCM(string crmconstr, string erpconstr)
        {
            this.db = new SqlDatabase(crmconstr);

            this.erpdb = new SqlDatabase(erpconstr);
        }

        /// <summary>
        /// 判断连接的数据库的版本是否正确，目前版本正确的版本依据实际情况修正
        /// </summary>
        /// <returns></returns>
        public bool ProductVerIsOK(out string ErrMsg)
        {
            ErrMsg = "";
            // ExecuteScalar returns null when the query yields no row, so null here means the
            // table is missing or is not a user table. This call sits outside the try block, so a
            // connection or SQL failure propagates to the caller instead of becoming ErrMsg.
            object oResult = erpdb.ExecuteScalar(CommandType.Text, "select 1 from dbo.sysobjects where id = object_id(N'[dbo].[T_GBL_SysdataCW]') and OBJECTPROPERTY(id, N'IsUserTable') = 1");
            if (oResult == null)
            {
                ErrMsg = "连接的数据库错误，请选择正确的财贸双全版数据库!";
                return false;
            }
            try
            {
                // Reads the stored version text. Null means the table exists but has no
                // 'versionno' row.
                oResult = erpdb.ExecuteScalar(CommandType.Text, "select subValue from T_GBL_SysdataCW where subname='versionno'");
                if (oResult == null)
                {
                    ErrMsg = "连接的数据库错误，请选择正确的财贸双全版数据库!";
                    return false;
                }
                // The cast throws if the column holds DBNull or a non-string value, and the catch
                // below turns that into an ErrMsg.
                var vuiVersion = (string)oResult;
                vuiVersion = vuiVersion.ToUpper();
                // The match is by prefix, so a stored version that starts with a listed entry and
                // has any further characters after it is still accepted.
                foreach (var ver in supportVer)
                {
                    if (!vuiVersion.StartsWith(ver))
                    {
                        continue;
                    }
                    // Each supported prefix needs its own branch here to map it to a SoftVer
                    // value. A list entry without a branch falls through to the
                    // unsupported-version message.
                    if (vuiVersion.StartsWith("GJPCW1351001"))
                    {
                        this.hhver = SoftVer.GJPCW1351001;
                        return true;
                    }
                }
                ErrMsg = "不支持的版本，现在只支持财贸双全、+、++ II 13.5(含TOP版)";
                return false;
            }
            catch (Exception err)
            {
                // Any exception from the version read is reported through ErrMsg, with false
                // returned.
                ErrMsg = "发生错误：" + err.Message;
                return false;
            }
        }
        #region 此方法废弃
        /// <summary>
        /// 废弃
        /// </summary>
        /// <param name="Direction"></param>
        /// <param name="crmTypeid"></param>
        /// <param name="erpTypeid"></param>
        /// <param name="strObject"></param>
        /// <param name="Dep"></param>
        /// <param name="ErrMsg"></param>
        /// <param name="ErrCode"></param>
        /// <param name="syncvip">1：同步到会员中心,0：同步系统资料</param>
        public void Synchronization(int Direction, string crmTypeid, string erpTypeid, string strObject, string Dep, out string ErrMsg, out int ErrCode,int syncvip)
        {
            ErrMsg = string.Empty;
            ErrCode = 0;
        }
        #endregion
        /// <summary>
        /// Handles only strObject "interunit". Direction 0 copies CRM to ERP, Direction 1 copies
        /// ERP to CRM, and any other Direction only reports completion. lableId is a CRM label id,
        /// erpTypeid an ERP Btype node id, and employeeID is stamped as creator on new CRM rows.
        /// Exceptions outside the per-row try blocks propagate to the caller, for example from the
        /// initial queries or from int.Parse(lableId).
        /// </summary>
        public void Synchronization_M(int Direction, string lableId, string erpTypeid, string strObject, string Dep, string employeeID, out string ErrMsg, out int ErrCode)
        {
            // ErrCode starts at 0. It becomes -1 when the ERP node is missing or any row failed,
            // and otherwise holds the last insert or update ReturnValue, which is 0 when every row
            // succeeded.
            ErrCode = 0;
            if (Direction == 0)
                ErrMsg = "从CRM到财贸双全数据同步完成";
            else
                ErrMsg = "从财贸双全到CRM数据同步完成";
            if (string.IsNullOrEmpty(Dep))
                Dep = "001";

            // Collects one line per failed row. A non-empty builder at the end is what turns the
            // outcome into an error.
            StringBuilder sbper = new StringBuilder();
            string objectName = string.Empty;

            // strObject must not be null. ToLower makes the match case-insensitive, so "InterUnit"
            // also selects the customer branch.
            switch (strObject.ToLower())
            {
                    #region 客户
                case "interunit":
                    objectName = "客户";
                    // crm到erp
                    if (Direction == 0)
                    {
                        #region crm到erp
                        // Selects CRM customers linked to label lableId that were never synced
                        // (LastSyncTime null) or were updated after their last sync; distinct
                        // removes duplicates from the joins. LastSyncTime is stamped only after a
                        // successful ERP write, so rows that failed are picked up again on the
                        // next run.
                        DbCommand crmCC = this.db.GetSqlStringCommand(@"select distinct a.id, b.labelid,a.code,namePy,[address],a.name,simplename,fixephone,email,description from crm_interunit a 
                                                             inner join crm_interunitlabel b on a.id =b.interunitId
                                                             inner join crm_label c on b.labelId = c.id where c.id=@style and (LastSyncTime is null or updatetime>lastSyncTime)");
                        this.db.AddInParameter(crmCC, "Style", DbType.AnsiString, lableId);
                        DataSet dscrmCC = this.db.ExecuteDataSet(crmCC);
                        if (dscrmCC != null && dscrmCC.Tables.Count != 0 && dscrmCC.Tables[0].Rows.Count != 0)
                        {

                            #region 联系人获取
                            // Prepared once without a value; the loop sets InterunitID for each
                            // customer. The default contact sorts first (isdefault desc), and if
                            // there is none, whichever single contact the server returns is used.
                            DbCommand crmccLC = this.db.GetSqlStringCommand(@"SELECT top 1 Name, namePY,Sex, FixPhone,mobilephone, EMail FROM dbo.CRM_LinkMan   where InterunitID=@InterunitID order by isdefault desc");

                            this.db.AddInParameter(crmccLC, "InterunitID", DbType.AnsiString);
                            #endregion

                            #region 同步后更新客户信息
                            // Marks a CRM customer as synced. It runs only after the ERP procedure
                            // returns 0.
                            DbCommand cmdup = this.db.GetSqlStringCommand(@"update CRM_Interunit set [LastSyncTime]=getdate() where Id=@ID");

                            this.db.AddInParameter(cmdup, "ID", DbType.AnsiString);
                            #endregion

                            #region 检测是否存在类型节点
                            // The target ERP node must exist and must not be deleted; otherwise no
                            // customer is written.
                            DbCommand erpccTC = this.erpdb.GetSqlStringCommand("select 1 from btype where typeId=@typeId and deleted=0");
                            this.erpdb.AddInParameter(erpccTC, "typeId", DbType.AnsiString, erpTypeid);
                            DataSet dserpccTC = this.erpdb.ExecuteDataSet(erpccTC);
                            if (dserpccTC == null || dserpccTC.Tables.Count == 0 || dserpccTC.Tables[0].Rows.Count == 0)
                            {
                                ErrMsg = "指定的财贸双全版客户节点不存在！";
                                ErrCode = -1;
                                // break leaves the switch and skips every row. ErrCode -1 survives
                                // because sbper stays empty, and ErrMsg keeps the missing-node
                                // text.
                                break;
                            }
                            #endregion

                            // Matches an ERP customer on exact FullName equal to the CRM name. A
                            // CRM customer renamed since its last sync therefore gets a new ERP
                            // record instead of updating the old one. With duplicate names, top 1
                            // takes whichever row the server returns first.
                            DbCommand erpccFind = this.erpdb.GetSqlStringCommand(@"SELECT top 1 [typeId], [parid], [leveal], [soncount], [sonnum], [UserCode], [FullName], [Name], [Area], [TelAndAddress], [PostCode], [Person], [TaxNumber], [BankAndAcount], [Comment], [ARTotal], [APTotal], [ARTotal00], [APTotal00], [deleted], [Namepy], [Rec], [ParRec], [isclient], [arlimit], [aplimit], [AreaTypeID], [otherar], [otherap], [arsaletax], [apbuytax], [preprice], [fax], [otherar00], [otherap00], [arsaletax00], [apbuytax00], [SendGoods], [SendGoods00], [SendGoodsJ], [SendGoodsJ00], [OrderNo], [LastOperaterID], [LastOperatDay], [RDate], [BankAcount], [Email], [PreApTotal00], [PreARTotal00], [PreARTotal], [PreAPTotal] FROM [Btype] where Fullname=@Fullname");
                            this.erpdb.AddInParameter(erpccFind, "Fullname", DbType.AnsiString);

                            #region 插入客户
                            // Built once, with fixed values for the parent node, table name, zero
                            // balances and limits, and operator id. The loop fills only the
                            // customer-specific parameters. ReturnValue carries the procedure's
                            // status and is read after each execution.
                            DbCommand erpccA = this.erpdb.GetStoredProcCommand("P_BAS_InsertB");
                            this.erpdb.AddParameter(erpccA, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Default, DBNull.Value);
                            this.erpdb.AddInParameter(erpccA, "Parid", DbType.AnsiString, erpTypeid);
                            this.erpdb.AddInParameter(erpccA, "dbname", DbType.AnsiString, "btype");
                            this.erpdb.AddInParameter(erpccA, "FullName", DbType.AnsiString);
                            this.erpdb.AddInParameter(erpccA, "Name", DbType.AnsiString, string.Empty);
                            this.erpdb.AddInParameter(erpccA, "UserCode", DbType.AnsiString);
                            this.erpdb.AddInParameter(erpccA, "area", DbType.AnsiString);
                            this.erpdb.AddInParameter(erpccA, "TelAndAddress", DbType.AnsiString);
                            this.erpdb.AddInParameter(erpccA, "PostCode", DbType.AnsiString);
                            this.erpdb.AddInParameter(erpccA, "Person", DbType.AnsiString);
                            this.erpdb.AddInParameter(erpccA, "taxNumber", DbType.AnsiString);
                            this.erpdb.AddInParameter(erpccA, "account", DbType.AnsiString);
                            this.erpdb.AddInParameter(erpccA, "Artotal00", DbType.AnsiString, "0");
                            this.erpdb.AddInParameter(erpccA, "Aptotal00", DbType.AnsiString, "0");
                            this.erpdb.AddInParameter(erpccA, "Comment", DbType.AnsiString);
                            this.erpdb.AddInParameter(erpccA, "namePy", DbType.AnsiString);
                            this.erpdb.AddInParameter(erpccA, "isClient", DbType.Int32);
                            this.erpdb.AddInParameter(erpccA, "areaTypeId", DbType.AnsiString, string.Empty);
                            this.erpdb.AddInParameter(erpccA, "fax", DbType.AnsiString, string.Empty);
                            this.erpdb.AddInParameter(erpccA, "preprice", DbType.AnsiString, string.Empty);
                            this.erpdb.AddInParameter(erpccA, "upperlimit", DbType.AnsiString, "0");
                            this.erpdb.AddInParameter(erpccA, "aplimit", DbType.AnsiString, "0");
                            this.erpdb.AddInParameter(erpccA, "rdate", DbType.Int32, 0);
                            this.erpdb.AddInParameter(erpccA, "deleted", DbType.Int32, 0);
                            this.erpdb.AddInParameter(erpccA, "BankAcount", DbType.AnsiString);
                            this.erpdb.AddInParameter(erpccA, "email", DbType.AnsiString);


                            this.erpdb.AddInParameter(erpccA, "isWeiWai", DbType.Int32, 0);
                            this.erpdb.AddInParameter(erpccA, "AttnID", DbType.AnsiString, string.Empty);
                            this.erpdb.AddInParameter(erpccA, "TaxRegNum", DbType.AnsiString, string.Empty);

                            this.erpdb.AddOutParameter(erpccA, "NewTypeID", DbType.String, 50);
                            this.erpdb.AddInParameter(erpccA, "etypeId", DbType.AnsiString, "00001");
                            #endregion

                            #region 更新客户
                            // Built once with few preset values. Each field not taken from CRM is
                            // filled in the loop from the matched ERP row, so that field keeps its
                            // current ERP value.
                            DbCommand erpccU = this.erpdb.GetStoredProcCommand("P_BAS_UpdateB");
                            this.erpdb.AddParameter(erpccU, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Default, DBNull.Value);
                            this.erpdb.AddInParameter(erpccU, "typeId", DbType.AnsiString);
                            this.erpdb.AddInParameter(erpccU, "dbname", DbType.AnsiString);
                            this.erpdb.AddInParameter(erpccU, "FullName", DbType.AnsiString);
                            this.erpdb.AddInParameter(erpccU, "name", DbType.AnsiString);
                            this.erpdb.AddInParameter(erpccU, "UserCode", DbType.AnsiString);
                            this.erpdb.AddInParameter(erpccU, "area", DbType.AnsiString);
                            this.erpdb.AddInParameter(erpccU, "telAndAddress", DbType.AnsiString);
                            this.erpdb.AddInParameter(erpccU, "postcode", DbType.AnsiString);
                            this.erpdb.AddInParameter(erpccU, "person", DbType.AnsiString);
                            this.erpdb.AddInParameter(erpccU, "taxnumber", DbType.AnsiString);
                            this.erpdb.AddInParameter(erpccU, "account", DbType.AnsiString);
                            this.erpdb.AddInParameter(erpccU, "Artotal00", DbType.AnsiString);
                            this.erpdb.AddInParameter(erpccU, "Aptotal00", DbType.AnsiString);
                            this.erpdb.AddInParameter(erpccU, "comment", DbType.AnsiString);
                            this.erpdb.AddInParameter(erpccU, "namepy", DbType.AnsiString);
                            this.erpdb.AddInParameter(erpccU, "isclient", DbType.Int32);
                            this.erpdb.AddInParameter(erpccU, "areaTypeId", DbType.AnsiString);
                            this.erpdb.AddInParameter(erpccU, "fax", DbType.AnsiString);
                            this.erpdb.AddInParameter(erpccU, "preprice", DbType.AnsiString);
                            this.erpdb.AddInParameter(erpccU, "upperlimit", DbType.AnsiString);
                            this.erpdb.AddInParameter(erpccU, "aplimit", DbType.AnsiString);
                            this.erpdb.AddInParameter(erpccU, "rdate", DbType.Int32);
                            this.erpdb.AddInParameter(erpccU, "deleted", DbType.Int32);
                            this.erpdb.AddInParameter(erpccU, "bankacount", DbType.AnsiString);
                            this.erpdb.AddInParameter(erpccU, "EMail", DbType.AnsiString);

                            this.erpdb.AddInParameter(erpccU, "isWeiWai", DbType.Int32, 0);
                            this.erpdb.AddInParameter(erpccU, "AttnID", DbType.AnsiString, string.Empty);
                            this.erpdb.AddInParameter(erpccU, "TaxRegNum", DbType.AnsiString, string.Empty);
                            this.erpdb.AddInParameter(erpccU, "ETypeID", DbType.AnsiString, "00001");
                            #endregion

                            // Each customer's ERP write runs in its own try, so one failing row is
                            // logged and the loop moves on to the next.
                            foreach (DataRow item in dscrmCC.Tables[0].Rows)
                            {
                                #region 联系人
                                this.db.SetParameterValue(crmccLC, "InterunitID", item["ID"]);
                                DataSet dscrmccLC = this.db.ExecuteDataSet(crmccLC);
                                DataRow aitem;
                                object oLinkManName;
                                // With no CRM contact, oLinkManName is empty and the ERP Person
                                // column is written empty on insert.
                                if (dscrmccLC != null && dscrmccLC.Tables.Count != 0 && dscrmccLC.Tables[0].Rows.Count != 0)
                                {
                                    // 取联系人中第一个作为默认的
                                    aitem = dscrmccLC.Tables[0].Rows[0];
                                    oLinkManName = FunCommon.GetByteString(aitem["name"], 50);
                                }
                                else
                                {
                                    oLinkManName = string.Empty;
                                }
                                #endregion

                                // New ERP customers are written with isclient 1. Updates pass
                                // through the ERP row's own isclient instead.
                                int isclient = 0;

                                // Sets the name to look up before each query. The command object
                                // is reused across rows.
                                erpdb.SetParameterValue(erpccFind, "Fullname", item["name"]);
                                DataSet dserpccFind = erpdb.ExecuteDataSet(erpccFind);
                                #region 确认是更新还是插入
                                // No row means no ERP customer has this exact name, so one is
                                // inserted. Otherwise the first match is updated.
                                if (dserpccFind.Tables[0].Rows.Count == 0)
                                {
                                    isclient = 1;
                                    // The length argument differs per field: 26 for code, 200 for
                                    // name, and 250 for comment on insert. On update, comment uses
                                    // 1000, area uses 66 and the contact name uses 50.
                                    erpdb.SetParameterValue(erpccA, "UserCode", FunCommon.GetByteString(item["Code"], 26));
                                    erpdb.SetParameterValue(erpccA, "FullName", FunCommon.GetByteString(item["Name"], 200));
                                    erpdb.SetParameterValue(erpccA, "telandAddress", Utility.ConvertToStr(item["address"]));
                                    erpdb.SetParameterValue(erpccA, "area", Utility.ConvertToStr(item["fixephone"]));
                                    erpdb.SetParameterValue(erpccA, "Person", oLinkManName);
                                    erpdb.SetParameterValue(erpccA, "Comment", FunCommon.GetByteString(item["description"].ToString(), 250));
                                    // DBNull also has an empty ToString, so both a missing and an
                                    // empty CRM email are sent as string.Empty. Any other value is
                                    // passed unchanged.
                                    erpdb.SetParameterValue(erpccA, "Email", item["Email"].ToString().Length == 0 ? string.Empty : item["Email"]);

                                    erpdb.SetParameterValue(erpccA, "isclient", isclient);

                                    try
                                    {
                                        // Inserts one customer under erpTypeid through the stored
                                        // procedure.
                                        erpdb.ExecuteNonQuery(erpccA);
                                        // A nonzero ReturnValue means the procedure rejected the
                                        // row. Only the name is logged, and LastSyncTime stays
                                        // unset so the row is retried next time.
                                        ErrCode = Convert.ToInt32(erpdb.GetParameterValue(erpccA, "ReturnValue"));
                                        if (ErrCode != 0)
                                            sbper.AppendLine(string.Format("【{0}】", item["name"].ToString()));
                                        else
                                        {
                                            // Stamps LastSyncTime so this customer is not selected
                                            // again until it changes.
                                            db.SetParameterValue(cmdup, "ID", item["ID"]);
                                            db.ExecuteNonQuery(cmdup);
                                        }
                                    }
                                    catch (Exception err)
                                    {
                                        sbper.AppendLine(string.Format("从CRM到财贸双全同步客户【{0}】发生错误：{1}！", item["name"].ToString(), err.Message));
                                    }

                                }
                                else
                                {
                                    // Update path: aitem now holds the existing ERP record. Fields
                                    // not taken from CRM are copied from it.
                                    aitem = dserpccFind.Tables[0].Rows[0];
                                    #region 更新
                                    // 新版本单位用：联系人
                                    oLinkManName = aitem["person"];
                                    try
                                    {
                                        // If reading TypeID from the ERP row throws, TypeID is
                                        // sent as empty instead.
                                        erpdb.SetParameterValue(erpccU, "TypeID", aitem["TypeID"]);
                                    }
                                    catch (Exception)
                                    {
                                        erpdb.SetParameterValue(erpccU, "TypeID", string.Empty);
                                    }

                                    erpdb.SetParameterValue(erpccU, "dbname", "btype");
                                    erpdb.SetParameterValue(erpccU, "FullName", aitem["FullName"]);
                                    erpdb.SetParameterValue(erpccU, "UserCode", aitem["UserCode"]);
                                    erpdb.SetParameterValue(erpccU, "Name", aitem["Name"]);
                                    erpdb.SetParameterValue(erpccU, "NamePy", aitem["NamePy"]);
                                    // Address is passed as the raw CRM value here, while the
                                    // insert path converts it with Utility.ConvertToStr first.
                                    erpdb.SetParameterValue(erpccU, "telandAddress", item["address"]);
                                    // The CRM fixed phone goes into the ERP "area" column in both
                                    // directions; the ERP-to-CRM branch reads it back into
                                    // FixePhone.
                                    erpdb.SetParameterValue(erpccU, "area", FunCommon.GetByteString(item["fixephone"], 66));
                                    // Fax and PostCode are cleared on every update, whatever the
                                    // ERP record held before.
                                    erpdb.SetParameterValue(erpccU, "Fax", string.Empty);
                                    erpdb.SetParameterValue(erpccU, "PostCode", string.Empty);
                                    // On update these fields are written back from the ERP row,
                                    // so existing ERP values for them are kept.
                                    erpdb.SetParameterValue(erpccU, "Person", oLinkManName);
                                    erpdb.SetParameterValue(erpccU, "account", aitem["BankAndAcount"]);
                                    erpdb.SetParameterValue(erpccU, "bankacount", aitem["BankAcount"]);
                                    erpdb.SetParameterValue(erpccU, "TaxNumber", aitem["TaxNumber"]);
                                    erpdb.SetParameterValue(erpccU, "Artotal00", aitem["Artotal00"]);
                                    erpdb.SetParameterValue(erpccU, "Aptotal00", aitem["Aptotal00"]);
                                    erpdb.SetParameterValue(erpccU, "AreaTypeId", aitem["AreaTypeId"]);
                                    // Comment and EMail come from CRM, so for these fields, as for
                                    // address and phone, the CRM value overwrites the ERP one.
                                    erpdb.SetParameterValue(erpccU, "Comment", FunCommon.GetByteString(item["Description"], 1000));
                                    erpdb.SetParameterValue(erpccU, "EMail", item["EMail"]);
                                    erpdb.SetParameterValue(erpccU, "isclient", aitem["isclient"]);
                                    erpdb.SetParameterValue(erpccU, "preprice", aitem["preprice"]);
                                    erpdb.SetParameterValue(erpccU, "upperlimit", aitem["arlimit"]);
                                    erpdb.SetParameterValue(erpccU, "deleted", aitem["deleted"]);
                                    erpdb.SetParameterValue(erpccU, "aplimit", aitem["aplimit"]);
                                    erpdb.SetParameterValue(erpccU, "rdate", aitem["rdate"]);
                                    try
                                    {
                                        erpdb.ExecuteNonQuery(erpccU);
                                        // Read after a successful call; any nonzero status leaves
                                        // the CRM row unstamped.
                                        ErrCode = Convert.ToInt32(erpdb.GetParameterValue(erpccU, "ReturnValue"));
                                        // -1124 gets a message that includes the ERP UserCode.
                                        // Other nonzero codes log only the name.
                                        if (ErrCode == -1124)
                                            sbper.AppendLine(string.Format("【{0}】，客户编号【{1}】重复", item["name"].ToString(), aitem["UserCode"]));
                                        else if (ErrCode != 0)
                                            sbper.AppendLine(string.Format("【{0}】", item["name"].ToString()));
                                        else
                                        {
                                            db.SetParameterValue(cmdup, "ID", item["ID"]);
                                            db.ExecuteNonQuery(cmdup);
                                        }
                                    }
                                    catch (Exception err)
                                    {
                                        sbper.AppendLine(string.Format("从CRM到财贸双全同步客户【{0}】发生错误：{1}！", item["name"].ToString(), err.Message));
                                    }
                                    #endregion
                                }
                                #endregion

                            }
                        }
                        else
                        {
                            // Having no changed customers under the label is not an error. ErrCode
                            // stays 0 and the message reports that nothing was found.
                            ErrMsg = "指定的客户主分类下没有客户数据需要同步！";
                            ErrCode = 0;
                        }
                        #endregion
                    }
                    else if (Direction == 1)
                    {
                        #region erp到 crm
                        // Selects non-deleted ERP customers whose parid starts with the node id
                        // and that have no children (sonnum 0). Branch nodes are skipped and only
                        // leaf records are copied.
                        DbCommand erpCC = this.erpdb.GetSqlStringCommand(@"SELECT [typeId], [parid], [leveal], [soncount], [sonnum], [UserCode], [FullName], 
                            [Name], [Area], [TelAndAddress], [PostCode], [Person], [TaxNumber], [BankAndAcount], [Comment], [ARTotal], 
                            [APTotal], [ARTotal00], [APTotal00], [deleted], [Namepy], [Rec], [ParRec], [isclient], [arlimit], [aplimit], 
                            [AreaTypeID], [otherar], [otherap], [arsaletax], [apbuytax], [preprice], [fax], [otherar00], [otherap00], 
                            [arsaletax00], [apbuytax00], [SendGoods], [SendGoods00], [SendGoodsJ], [SendGoodsJ00], [OrderNo], [LastOperaterID], 
                            [LastOperatDay], [RDate], [BankAcount], [Email], [PreApTotal00], [PreARTotal00], [PreARTotal], [PreAPTotal]
                            FROM [Btype] where  deleted=0 and  parId like @Typeid and sonnum=0");
                        // The % makes LIKE a prefix match. For example, erpTypeid "00001" becomes
                        // "00001%", which matches parid "00001" and also "0000100003".
                        erpTypeid += "%";
                        this.erpdb.AddInParameter(erpCC, "typeId", DbType.AnsiString, erpTypeid);
                        DataSet dserpCC = this.erpdb.ExecuteDataSet(erpCC);

                        if (dserpCC != null && dserpCC.Tables.Count != 0 && dserpCC.Tables[0].Rows.Count != 0)
                        {
                            #region 检测客户是否存在
                            // CRM customers are matched on exact Name equal to the ERP FullName.
                            // ExecuteScalar returns the first ID found, or null if there is none.
                            DbCommand crmccF = this.db.GetSqlStringCommand(
                                @"select ID from CRM_Interunit where Name=@Name");
                            this.db.AddInParameter(crmccF, "Name", DbType.AnsiString);

                            DbCommand crmlinkF = this.db.GetSqlStringCommand(
                                @"SELECT Id FROM dbo.CRM_LinkMan  where InterunitID=@InterunitID and name=@name ");
                            this.db.AddInParameter(crmlinkF, "InterunitID", DbType.AnsiString);
                            this.db.AddInParameter(crmlinkF, "name", DbType.AnsiString);
                            #endregion

                            #region 插入客户
                            // Only the basic fields are set per row. The custom Text, Date,
                            // Dropdown, Number, Radio, CheckBox, Trade and Region parameters are
                            // declared here but never given values by this method.
                            DbCommand crmccA = this.db.GetStoredProcCommand(
                                "spCRM_Interunit_Insert");
                            this.db.AddInParameter(crmccA, "@Name", DbType.AnsiString);
                            this.db.AddInParameter(crmccA, "@NamePY", DbType.AnsiString);
                            this.db.AddInParameter(crmccA, "@SimpleName", DbType.AnsiString);
                            this.db.AddInParameter(crmccA, "@Code", DbType.AnsiString);
                            this.db.AddInParameter(crmccA, "@FixePhone", DbType.AnsiString);
                            this.db.AddInParameter(crmccA, "@Email", DbType.AnsiString);
                            this.db.AddInParameter(crmccA, "@HomePage", DbType.AnsiString, string.Empty);
                            this.db.AddInParameter(crmccA, "@MicLetter", DbType.String, string.Empty);
                            this.db.AddInParameter(crmccA, "@MicBlog", DbType.String, string.Empty);
                            this.db.AddInParameter(crmccA, "@QQ", DbType.String, string.Empty);
                            this.db.AddInParameter(crmccA, "@State", DbType.String,0);
                            this.db.AddInParameter(crmccA, "@Address", DbType.String);
                            this.db.AddInParameter(crmccA, "@Description", DbType.String);
                            this.db.AddInParameter(crmccA, "@Creator", DbType.String, employeeID);
                            this.db.AddInParameter(crmccA, "@Longitude", DbType.Decimal);
                            this.db.AddInParameter(crmccA, "@Latitude", DbType.Decimal);

                            this.db.AddInParameter(crmccA, "@Text1", DbType.AnsiString);
                            this.db.AddInParameter(crmccA, "@Text2", DbType.AnsiString);
                            this.db.AddInParameter(crmccA, "@Text3", DbType.AnsiString);
                            this.db.AddInParameter(crmccA, "@Text4", DbType.AnsiString);
                            this.db.AddInParameter(crmccA, "@Text5", DbType.AnsiString);
                            this.db.AddInParameter(crmccA, "@Text6", DbType.AnsiString);
                            this.db.AddInParameter(crmccA, "@Text7", DbType.AnsiString);
                            this.db.AddInParameter(crmccA, "@Text8", DbType.AnsiString);

                            this.db.AddInParameter(crmccA, "@Date1", DbType.DateTime);
                            this.db.AddInParameter(crmccA, "@Date2", DbType.DateTime);
                            this.db.AddInParameter(crmccA, "@Date3", DbType.DateTime);
                            this.db.AddInParameter(crmccA, "@Date4", DbType.DateTime);
                            this.db.AddInParameter(crmccA, "@Date5", DbType.DateTime);

                            this.db.AddInParameter(crmccA, "@DropdownField1", DbType.String);
                            this.db.AddInParameter(crmccA, "@DropdownField2", DbType.String);
                            this.db.AddInParameter(crmccA, "@DropdownField3", DbType.String);
                            this.db.AddInParameter(crmccA, "@DropdownField4", DbType.String);
                            this.db.AddInParameter(crmccA, "@DropdownField5", DbType.String);

                            this.db.AddInParameter(crmccA, "@Number1", DbType.Decimal);
                            this.db.AddInParameter(crmccA, "@Number2", DbType.Decimal);
                            this.db.AddInParameter(crmccA, "@Number3", DbType.Decimal);
                            this.db.AddInParameter(crmccA, "@Number4", DbType.Decimal);
                            this.db.AddInParameter(crmccA, "@Number5", DbType.Decimal);                     

                            this.db.AddInParameter(crmccA, "@Image1", DbType.AnsiString);
                            this.db.AddInParameter(crmccA, "@Radio1", DbType.AnsiString);
                            this.db.AddInParameter(crmccA, "@Radio2", DbType.AnsiString);
                            this.db.AddInParameter(crmccA, "@Radio3", DbType.AnsiString);
                            this.db.AddInParameter(crmccA, "@Radio4", DbType.AnsiString);
                            this.db.AddInParameter(crmccA, "@Radio5", DbType.AnsiString);
                            this.db.AddInParameter(crmccA, "@CheckBox1", DbType.AnsiString);
                            this.db.AddInParameter(crmccA, "@CheckBox2", DbType.AnsiString);
                            this.db.AddInParameter(crmccA, "@CheckBox3", DbType.AnsiString);
                            this.db.AddInParameter(crmccA, "@CheckBox4", DbType.AnsiString);
                            this.db.AddInParameter(crmccA, "@CheckBox5", DbType.AnsiString);


                            this.db.AddInParameter(crmccA, "@Trade", DbType.Int32);

                            this.db.AddInParameter(crmccA, "@Region1", DbType.Int32);
                            this.db.AddInParameter(crmccA, "@Region2", DbType.Int32);
                            this.db.AddInParameter(crmccA, "@Region3", DbType.Int32);
                            this.db.AddInParameter(crmccA, "@Region4", DbType.Int32);
                            // The procedure returns the new customer id here. It is read after
                            // each insert to attach the contact and the label.
                            this.db.AddOutParameter(crmccA, "ID", DbType.Int32, 4);

                            #endregion

                            #region 插入新客户分类
                            // A label is assigned in two steps: the delete procedure, then the
                            // insert procedure. Both use object type 7 and the new customer id.
                            DbCommand crmlabelD = this.db.GetStoredProcCommand(
                                "spCRM_CoLabel_Delete");
                            this.db.AddInParameter(crmlabelD, "ObjectType", DbType.Int32, 7);
                            this.db.AddInParameter(crmlabelD, "ObjectID", DbType.Int32);

                            DbCommand crmlabelA = this.db.GetStoredProcCommand(
                                "spCRM_CoLabel_Insert");
                            this.db.AddInParameter(crmlabelA, "ObjectType", DbType.Int32, 7);
                            this.db.AddInParameter(crmlabelA, "ObjectID", DbType.Int32);
                            // int.Parse runs while the commands are being built, before the loop
                            // and outside any try, so a non-numeric lableId throws out of the
                            // method before any row is processed.
                            this.db.AddInParameter(crmlabelA, "LabelID", DbType.Int32, int.Parse(lableId));
                            #endregion 

                            #region 插入联系人
                            // Contacts created here carry only their name and the customer's id,
                            // name and pinyin. Phone, email and the other fields are fixed empty
                            // values.
                            DbCommand crmlinkA = this.db.GetStoredProcCommand("spCRM_Linkman_Insert");

                            this.db.AddInParameter(crmlinkA, "@InterunitID", DbType.AnsiString);
                            this.db.AddInParameter(crmlinkA, "@InterunitName", DbType.AnsiString);
                            this.db.AddInParameter(crmlinkA, "@InterunitNamePY", DbType.AnsiString);
                            this.db.AddInParameter(crmlinkA, "@Name", DbType.AnsiString);
                            this.db.AddInParameter(crmlinkA, "@NamePY", DbType.AnsiString, string.Empty);

                            this.db.AddInParameter(crmlinkA, "@Sex", DbType.AnsiString, 0);
                            this.db.AddInParameter(crmlinkA, "@Department", DbType.AnsiString, string.Empty);
                            this.db.AddInParameter(crmlinkA, "@Post", DbType.AnsiString, string.Empty);
                            this.db.AddInParameter(crmlinkA, "@FixPhone", DbType.AnsiString, string.Empty);
                            this.db.AddInParameter(crmlinkA, "@MobilePhone", DbType.AnsiString, string.Empty);


                            this.db.AddInParameter(crmlinkA, "@Email", DbType.AnsiString, string.Empty);
                            this.db.AddInParameter(crmlinkA, "@QQ", DbType.AnsiString, string.Empty);
                            this.db.AddInParameter(crmlinkA, "@MicBlog", DbType.AnsiString, string.Empty);
                            this.db.AddInParameter(crmlinkA, "@MicLetter", DbType.AnsiString, string.Empty);
                            this.db.AddInParameter(crmlinkA, "@LeaderID", DbType.AnsiString, 0);
                            this.db.AddInParameter(crmlinkA, "@Creator", DbType.AnsiString, employeeID);

                            this.db.AddInParameter(crmlinkA, "@FixPhone1", DbType.AnsiString);
                            this.db.AddInParameter(crmlinkA, "@Description", DbType.AnsiString);

                            // 同步的联系人，直接设置为默认的
                            this.db.AddInParameter(crmlinkA, "@IsDefault", DbType.Int32, 1);

                            this.db.AddOutParameter(crmlinkA, "@ID", DbType.AnsiString, 30);
                            this.db.AddOutParameter(crmlinkA, "@erorrkey", DbType.AnsiString, 30);
                            #endregion

                            #region 更新客户
                            // Overwrites only phone, email, description, pinyin and address. Code
                            // and Name on an existing CRM customer are left as they are.
                            DbCommand crmccU = this.db.GetSqlStringCommand(
                                @"update crm_interunit set 
                                                                           
                                                                            [FixePhone] = @fixephone,
	                                                                        [Email] = @Email,
                                                                            [description]=@description,
                                                                            NamePY=@NamePY,
                                                                            address=@address
	                                                                        where ID=@ID");
                            this.db.AddInParameter(crmccU, "Code", DbType.AnsiString);
                            this.db.AddInParameter(crmccU, "Name", DbType.AnsiString);
                            this.db.AddInParameter(crmccU, "fixephone", DbType.AnsiString);
                            this.db.AddInParameter(crmccU, "Email", DbType.AnsiString);
                            this.db.AddInParameter(crmccU, "description", DbType.AnsiString);
                            this.db.AddInParameter(crmccU, "address", DbType.AnsiString);
                            this.db.AddInParameter(crmccU, "NamePY", DbType.AnsiString);
                            this.db.AddInParameter(crmccU, "ID", DbType.AnsiString);
                            #endregion

                            // Each ERP record becomes an insert or an update of one CRM customer.
                            // Failures inside the try are logged and the loop continues.
                            foreach (DataRow item in dserpCC.Tables[0].Rows)
                            {
                                #region crm客户插入更新
                                this.db.SetParameterValue(crmccF, "Name", item["FullName"]);
                                // This lookup runs before the try, so a failure here aborts the
                                // whole pass instead of being logged.
                                object oInterunitID = this.db.ExecuteScalar(crmccF);
                                try
                                {
                                    if (oInterunitID == null)
                                    {
                                        // A fresh code is computed for each insert from the
                                        // current stored maximum, so each insert must be written
                                        // before the next row asks again. That is what keeps codes
                                        // within one run sequential.
                                        this.db.SetParameterValue(crmccA, "Code", GetInterunitCode(SelectMaxCode()));
                                        this.db.SetParameterValue(crmccA, "Name", Utility.ConvertToStr( item["FullName"]));
                                        this.db.SetParameterValue(crmccA, "SimpleName", Utility.ConvertToStr(item["name"]));
                                        // The ERP area column is read back as the CRM fixed phone,
                                        // mirroring the CRM-to-ERP direction.
                                        this.db.SetParameterValue(crmccA, "FixePhone", Utility.ConvertToStr(item["area"]));
                                        this.db.SetParameterValue(crmccA, "address", Utility.ConvertToStr(item["TelAndAddress"]));
                                        this.db.SetParameterValue(crmccA, "Email", Utility.ConvertToStr(item["Email"]));
                                        this.db.SetParameterValue(crmccA, "Description", Utility.ConvertToStr(item["Comment"]));
                                        this.db.SetParameterValue(crmccA, "NamePY", Utility.ConvertToStr(item["namePy"]));

                                        this.db.ExecuteNonQuery(crmccA);

                                        // The output ID must be positive. Otherwise the row is
                                        // logged as failed and no contact or label is added. A
                                        // DBNull output makes int.Parse throw, and the catch below
                                        // logs that too.
                                        oInterunitID = this.db.GetParameterValue(crmccA, "ID");
                                        if (oInterunitID != null && int.Parse(oInterunitID.ToString()) > 0)
                                        {
                                            #region 插入联系人
                                            // A contact is created only when the ERP Person field
                                            // is non-empty.
                                            if (Utility.ConvertToStr(item["Person"]).Length > 0)
                                            {
                                                this.db.SetParameterValue(crmlinkA, "InterunitID", oInterunitID);
                                                this.db.SetParameterValue(crmlinkA, "Name", item["Person"]);
                                                this.db.SetParameterValue(crmlinkA, "InterunitName", Utility.ConvertToStr(item["FullName"]));
                                                this.db.SetParameterValue(crmlinkA, "InterunitNamePY", Utility.ConvertToStr(item["namePy"]));
                                                this.db.ExecuteNonQuery(crmlinkA);
                                            }
                                            #endregion

                                            #region 插入分类
                                            // The delete call runs before the label insert for the
                                            // same customer id.
                                            this.db.SetParameterValue(crmlabelD, "ObjectID", int.Parse(oInterunitID.ToString()));
                                            this.db.ExecuteNonQuery(crmlabelD);

                                            this.db.SetParameterValue(crmlabelA, "ObjectID", int.Parse(oInterunitID.ToString()));
                                            this.db.ExecuteNonQuery(crmlabelA);
                                            #endregion
                                        }
                                        else
                                        {
                                            sbper.AppendLine(string.Format("从财贸到CRM同步客户【{0}】发生错误！", item["FullName"].ToString()));
                                        }
                                    }
                                    else
                                    {
                                        #region 更新客户
                                        // Existing CRM customer: the five updatable fields are
                                        // refreshed from the ERP record.
                                        this.db.SetParameterValue(crmccU, "fixephone", Utility.ConvertToStr(item["area"]));
                                        this.db.SetParameterValue(crmccU, "Email", Utility.ConvertToStr(item["Email"]));
                                        this.db.SetParameterValue(crmccU, "Description", Utility.ConvertToStr(item["Comment"]));
                                        this.db.SetParameterValue(crmccU, "NamePY", Utility.ConvertToStr(item["namePy"]));
                                        this.db.SetParameterValue(crmccU, "address", Utility.ConvertToStr(item["TelAndAddress"]));
                                        this.db.SetParameterValue(crmccU, "ID", oInterunitID);
                                        this.db.ExecuteNonQuery(crmccU);
                                        #endregion

                                        // A contact is added only when ERP Person is non-empty and
                                        // this customer has no contact with that name yet, so
                                        // repeated runs do not add the same contact twice.
                                        if (Utility.ConvertToStr(item["Person"]).Length > 0)
                                        {
                                            #region 判断联系人是否存在
                                            this.db.SetParameterValue(crmlinkF, "InterunitID", oInterunitID);
                                            this.db.SetParameterValue(crmlinkF, "name", item["Person"]);
                                            object oLinkManid = this.db.ExecuteScalar(crmlinkF);
                                            #endregion

                                            if (oLinkManid == null)
                                            {
                                                #region 插入联系人
                                                this.db.SetParameterValue(crmlinkA, "InterunitID", oInterunitID.ToString());
                                                this.db.SetParameterValue(crmlinkA, "Name", item["Person"]);
                                                this.db.SetParameterValue(crmlinkA, "InterunitName", Utility.ConvertToStr(item["FullName"]));
                                                this.db.SetParameterValue(crmlinkA, "InterunitNamePY", Utility.ConvertToStr(item["namePy"]));
                                                this.db.ExecuteNonQuery(crmlinkA);
                                                #endregion
                                            }
                                        }
                                    }
                                }
                                catch (Exception err)
                                {
                                    // A failing row is logged with its FullName and the exception
                                    // text, and the loop continues.
                                    sbper.AppendLine(string.Format("从财贸双全到CRM同步客户【{0}】发生错误：{1}！", item["FullName"].ToString(), err.Message));
                                }
                                #endregion                       
                            }
                        }
                        else
                        {
                            ErrMsg = "指定财贸双全版点下没有数据！";
                            ErrCode = 0;
                        }
                        #endregion
                    }
                    break;
                    #endregion
                // Unknown object types leave objectName empty and ErrCode at 0, with only this
                // message returned.
                default:
                    ErrMsg = "不支持该类型数据同步";
                    break;
            }

            // Any collected failure replaces the message with a summary for the run's direction
            // and forces ErrCode to -1.
            if (sbper.Length > 0)
            {
                if (Direction == 0)
                    ErrMsg = string.Format("从CRM到财贸双全同步完成，下列{{0}}同步发生错误：{0}", sbper.ToString());
                else
                    ErrMsg = string.Format("从财贸双全到CRM同步完成，下列{{0}}同步发生错误：{0}", sbper.ToString());
                ErrCode = -1;
            }

            // The summaries use {{0}}, which the first Format turns into a literal {0}; this call
            // then fills it with objectName. For "interunit", objectName is the customer label
            // text set in that case. Messages without a placeholder come back unchanged.
            ErrMsg = string.Format(ErrMsg, objectName);
        }

        /// <summary>
        /// 获取数据库中的最大客户编码
        /// </summary>
        /// <returns></returns>
        public string SelectMaxCode()
        {
            // The prefix is "C-" followed by today's date as yyyyMMdd. The same prefix is rebuilt
            // in GetInterunitCode, and the two must agree.
            string format = string.Format("C-{0}", DateTime.Now.ToString("yyyyMMdd"));
            using (DbCommand comm = this.db.GetStoredProcCommand("spCRM_SelectMaxInterunitCode"))
            {
                this.db.AddInParameter(comm, "format", DbType.String, format);
                this.db.AddOutParameter(comm, "MaxCode", DbType.String, 50);
                this.db.ExecuteNonQuery(comm);
                object obj = this.db.GetParameterValue(comm, "MaxCode");
                // A null or DBNull output becomes null, which GetInterunitCode treats as the first
                // code of the day.
                return (obj != null && obj != DBNull.Value) ? obj.ToString() : null;
            }
        }

        /// <summary>
        /// 生成客户编码
        /// </summary>
        /// <param name="maxcode"></param>
        /// <returns></returns>
        public string GetInterunitCode(string maxcode)
        {
            // A code is today's prefix plus a four-digit counter. For example, with prefix P and
            // maxcode P0007, the counter becomes 8 and the result is P0008; a null or blank
            // maxcode gives P0001.
            string code = string.Format("C-{0}", DateTime.Now.ToString("yyyyMMdd"));
            if (string.IsNullOrWhiteSpace(maxcode))
            {
                code = string.Format("{0}0001", code);
            }
            else
            {
                // Removing the prefix must leave only digits. If maxcode has a different prefix or
                // extra characters, int.Parse throws. Counters above 9999 are not cut by PadLeft,
                // so 10000 gives five digits.
                maxcode = maxcode.Replace(code, "");
                code = string.Format("{0}{1}", code, (int.Parse(maxcode) + 1).ToString().PadLeft(4, '0'));
            }
            return code;
        }
    }
}
