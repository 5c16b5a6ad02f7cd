/*
 * Synchronizes customer (往来单位) records between a CRM SQL Server database and an ERP database, each
 * reached through an Enterprise Library SqlDatabase built in the constructor. Synchronization_M
 * does the real work. Direction 0 pushes CRM customers that carry a given label and changed since
 * their last sync into the ERP btype tree under a chosen parent node. Direction 1 pulls ERP btype
 * rows under a node prefix into CRM, creating customers, default contacts and the label link as
 * needed. Each direction prepares its parameterized commands once, reuses them per row by
 * resetting parameter values, and collects per-row failures in a StringBuilder instead of
 * stopping. ProductVerIsOK checks the ERP version string against a fixed list and stores the match
 * in HHver, while SelectMaxCode and GetInterunitCode together build the next date-stamped code for
 * CRM customers created in direction 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Frame.Common;
using System.Data.Common;
using System.Data;

namespace ZalvoLio.Frame.DataSync
{

    /// <summary>
    /// Each member has the same text as one entry of supportVer, and ProductVerIsOK maps a matched
    /// version prefix to the member of the same name.
    /// </summary>
    internal enum SoftwareVer
    {
        GRASP2HHJ1030314,
        GRASP2HH1030314
    }

    /// <summary>
    /// 辉煌II，包括TOP版
    /// </summary>
    public class CRMMassesHH : IDataSync
    {
        /// <summary>
        /// CRM connection built from crmconstr; it reads labelled customers and contacts, stamps
        /// LastSyncTime, and takes all writes in direction 1.
        /// </summary>
        Database db;
        /// <summary>
        /// ERP connection built from erpconstr; it holds the btype and sysdata tables and takes the
        /// inserts and updates of direction 0.
        /// </summary>
        Database erpdb;
        /// <summary>
        /// Version prefixes accepted by ProductVerIsOK, compared with StartsWith against the
        /// upper-cased DBVersion value; filled once by the static constructor and shared by all
        /// instances.
        /// </summary>
        private static List<string> supportVer;
        /// <summary>
        /// Set only by a successful ProductVerIsOK call; until then it holds the enum default,
        /// which is the first member.
        /// </summary>
        private SoftwareVer HHver;

        /// <summary>
        /// Runs once before the type is first used, so supportVer is filled before any instance
        /// checks a version.
        /// </summary>
        static CRMMassesHH()
        {
            supportVer = new List<string>();
            supportVer.Add("GRASP2HHJ1030314");
            supportVer.Add("GRASP2HH1030314");
        }

        /// <summary>
        /// Only builds the two connection objects; nothing is queried until a sync or version check
        /// runs.
        /// </summary>
        public CRMMassesHH(string crmconstr, string erpconstr)
        {
            db = new Microsoft.Practices.EnterpriseLibrary.Data.Sql.SqlDatabase(crmconstr);
            erpdb = new Microsoft.Practices.EnterpriseLibrary.Data.Sql.SqlDatabase(erpconstr);
        }

        /// <summary>
        /// Sets ErrMsg to empty and ErrCode to 0 and returns without reading or writing either
        /// database, whatever the arguments.
        /// </summary>
        public void Synchronization(int Direction, string crmTypeid, string erpTypeid, string strObject, string Dep, out string ErrMsg, out int ErrCode, int syncvip)
        {
            ErrMsg = string.Empty;
            ErrCode = 0;
        }

        /// <summary>
        /// Direction 0 copies CRM to ERP and 1 copies ERP to CRM; any other direction, or a
        /// strObject other than "interunit", skips all database work and returns the starting
        /// message with ErrCode 0. lableId is a CRM label id, erpTypeid a btype id, and employeeID
        /// becomes the Creator of CRM rows made in direction 1. A null strObject throws at ToLower.
        /// </summary>
        public void Synchronization_M(int Direction, string lableId, string erpTypeid, string strObject, string Dep, string employeeID, out string ErrMsg, out int ErrCode)
        {
            ErrCode = 0;
            // Default messages for a run with no per-row errors; they contain no {0} placeholder,
            // so the closing string.Format leaves them unchanged.
            if (Direction == 0)
                ErrMsg = "从CRM到辉煌版数据同步完成";
            else
                ErrMsg = "从辉煌版到CRM数据同步完成";
            if (string.IsNullOrEmpty(Dep))
                Dep = "001";
            // Collects one line per failed row; a non-empty builder at the end turns the result
            // into an error report with ErrCode -1.
            StringBuilder errInfo = new StringBuilder();
            // Name of the object kind for the closing error header; it stays empty when strObject
            // matches no case.
            string strObjName = string.Empty;
            // Lower-casing makes the object match case-insensitive; only "interunit" has a branch.
            switch (strObject.ToLower())
            {
                case "interunit"://往来单位
                    strObjName = "客户";
                    switch (Direction)
                    {
                        case 0://crm--->辉煌
                            #region crm-->辉煌
                            // Selects CRM customers tagged with lableId through crm_interunitlabel
                            // that were never synced or were updated after their LastSyncTime;
                            // distinct keeps each customer once even if the joins return it
                            // repeatedly.
                            DbCommand dbCommand3 = db.GetSqlStringCommand(@"select distinct a.id, b.labelid,a.code,namePy,[address],a.name,simplename,fixephone,email,description from crm_interunit a 
                                                             inner join crm_interunitlabel b on a.id =b.interunitId
                                                             inner join crm_label c on b.labelId = c.id where c.id=@style and (LastSyncTime is null or updatetime>lastSyncTime)");
                            db.AddInParameter(dbCommand3, "style", DbType.AnsiString, lableId);
                            DataSet dsTestBDD = db.ExecuteDataSet(dbCommand3);

                            // Nothing pending under the label counts as success: ErrCode 0 and an
                            // early return, before the ERP node is even checked.
                            if (dsTestBDD == null || dsTestBDD.Tables.Count == 0 || dsTestBDD.Tables[0].Rows.Count == 0)
                            {
                                ErrMsg = "指定的客户主标签下没有客户数据需要同步！";
                                ErrCode = 0;
                                return;
                            }

                            // Prepared once and re-run for each customer; ordering by isdefault
                            // desc puts a default contact first, and only that contact's name is
                            // used, as the ERP Person.
                            DbCommand contactCommand = db.GetSqlStringCommand("SELECT top 1 Name, namePY,Sex, FixPhone,mobilephone, EMail FROM dbo.CRM_LinkMan   where InterunitID=@InterunitID order by isdefault desc");
                            db.AddInParameter(contactCommand, "InterunitID", DbType.AnsiString);

                            // Stamped only after a row's ERP write succeeds, so a failed row keeps
                            // its old LastSyncTime and is selected again on the next run.
                            DbCommand lblcmdUpdate = db.GetSqlStringCommand(@"update CRM_Interunit set [LastSyncTime]=getdate() where Id=@ID");
                            db.AddInParameter(lblcmdUpdate, "ID", DbType.AnsiString);

                            // The target parent node must exist and not be deleted; otherwise the
                            // run stops with ErrCode -1 before any row is written.
                            DbCommand dbCommand = erpdb.GetSqlStringCommand("select 1 from btype where btypeId=@typeId and deleted=0");
                            erpdb.AddInParameter(dbCommand, "typeId", DbType.AnsiString, erpTypeid);
                            DataSet dsTestButype = erpdb.ExecuteDataSet(dbCommand);

                            if (dsTestButype == null || dsTestButype.Tables.Count == 0 || dsTestButype.Tables[0].Rows.Count == 0)
                            {
                                ErrMsg = "指定的辉煌版客户节点不存在！";
                                ErrCode = -1;
                                return;
                            }
                            bool isGuest = erpTypeid.StartsWith("00001");

                            // Finds an existing ERP customer by exact full name among non-deleted
                            // rows; the CRM name is the only key that decides between insert and
                            // update.
                            DbCommand cmdContact = erpdb.GetSqlStringCommand("SELECT top 1 [btypeId] as typeId, [parid], [leveal], [soncount], [bsonnum] as sonNum, [bUserCode] as usercode, [bFullName] as fullName,[bName] as Name, [Area], [TelAndAddress], [PostCode], [Person],[TaxNumber], [BankAndAcount], [bComment] as comment, [ARTotal],[APTotal], [ARTotal00], [APTotal00], [deleted], [bNamepy] as namePy, [bRec] as rec, [ParRec], [R_WARNUP], [P_WARNUP], [AreaTypeID],[Fax], [SKQX], [ROWINDEX], [ChangeDay], [ChangeRate], [EMail], [isStop],[BankAccounts], [YRTotal],[YPTotal], [YRTotal00], [YPTotal00] from btype where deleted=0 and bFullname=@Fullname");
                            erpdb.AddInParameter(cmdContact, "Fullname", DbType.AnsiString);

                            // Insert procedure for new ERP customers under Parid = erpTypeid;
                            // fields the CRM does not supply are fixed here to empty strings, "0"
                            // totals and limits, ChangeRate "100" and Isstop 0, the same for every
                            // row.
                            DbCommand cmdInsert = erpdb.GetStoredProcCommand("p_hh_BasicInsertB");
                            // The procedure's return value is read after each insert, and anything
                            // other than 0 is treated as a failed row.
                            erpdb.AddParameter(cmdInsert, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Default, DBNull.Value);
                            erpdb.AddInParameter(cmdInsert, "Parid", DbType.AnsiString, erpTypeid);
                            erpdb.AddInParameter(cmdInsert, "FullName", DbType.AnsiString);
                            erpdb.AddInParameter(cmdInsert, "UserCode", DbType.AnsiString);
                            erpdb.AddInParameter(cmdInsert, "Name", DbType.AnsiString);
                            erpdb.AddInParameter(cmdInsert, "NamePy", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cmdInsert, "Address", DbType.AnsiString);
                            erpdb.AddInParameter(cmdInsert, "Tel", DbType.AnsiString);
                            erpdb.AddInParameter(cmdInsert, "Tel2", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cmdInsert, "moPhone", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cmdInsert, "Person2", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cmdInsert, "defInput", DbType.AnsiString, string.Empty);
                            erpdb.AddOutParameter(cmdInsert, "errorValue", DbType.AnsiString, 150);
                            erpdb.AddInParameter(cmdInsert, "FaxNo", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cmdInsert, "PostCode", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cmdInsert, "Person", DbType.AnsiString);
                            erpdb.AddInParameter(cmdInsert, "Bank", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cmdInsert, "BankAccounts", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cmdInsert, "TaxNo", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cmdInsert, "Artotal00", DbType.AnsiString, "0");
                            erpdb.AddInParameter(cmdInsert, "Aptotal00", DbType.AnsiString, "0");
                            erpdb.AddInParameter(cmdInsert, "YRTotal00", DbType.AnsiString, "0");
                            erpdb.AddInParameter(cmdInsert, "YPTotal00", DbType.AnsiString, "0");
                            erpdb.AddInParameter(cmdInsert, "AreaTypeId", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cmdInsert, "ArUp", DbType.AnsiString, "0");
                            erpdb.AddInParameter(cmdInsert, "ApUp", DbType.AnsiString, "0");
                            erpdb.AddInParameter(cmdInsert, "skqx", DbType.Int32, 0);
                            erpdb.AddInParameter(cmdInsert, "Comment", DbType.AnsiString);
                            erpdb.AddInParameter(cmdInsert, "ChangeDay", DbType.AnsiString, "0");
                            erpdb.AddInParameter(cmdInsert, "ChangeRate", DbType.AnsiString, "100");
                            erpdb.AddInParameter(cmdInsert, "EMail", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(cmdInsert, "PriceType", DbType.Int32, 0);
                            erpdb.AddInParameter(cmdInsert, "Isstop", DbType.Int32, 0);
                            erpdb.AddOutParameter(cmdInsert, "RltTypeID", DbType.AnsiString, 25);

                            // Changes only address (into telAndaddress), email, person and comment
                            // of the matched btype row; code, names and totals keep their ERP
                            // values.
                            DbCommand cmdUpdate = erpdb.GetSqlStringCommand("update btype set telAndaddress=@address, EMail=@EMail, Person=@Person, bComment=@Comment where btypeId=@typeId");
                            erpdb.AddInParameter(cmdUpdate, "typeId", DbType.AnsiString);
                            erpdb.AddInParameter(cmdUpdate, "Address", DbType.AnsiString);
                            erpdb.AddInParameter(cmdUpdate, "Tel", DbType.AnsiString);
                            erpdb.AddInParameter(cmdUpdate, "Person", DbType.AnsiString);
                            erpdb.AddInParameter(cmdUpdate, "Comment", DbType.AnsiString);
                            erpdb.AddInParameter(cmdUpdate, "EMail", DbType.AnsiString);

                            // Holds the contact name for the insert path; the update path replaces
                            // it with the Person already stored on the ERP row.
                            object person;
                            foreach (DataRow dr in dsTestBDD.Tables[0].Rows)
                            {
                                // One CRM query per customer for its contact; with no linked
                                // contact the ERP Person is sent as an empty string.
                                db.SetParameterValue(contactCommand, "InterunitID", dr["ID"]);
                                DataSet contactDS = db.ExecuteDataSet(contactCommand);
                                if (contactDS != null && contactDS.Tables.Count != 0 && contactDS.Tables[0].Rows.Count != 0)
                                {
                                    DataRow contactDR = contactDS.Tables[0].Rows[0];
                                    // The contact name passes through FunCommon.GetByteString with
                                    // a limit of 50 before it becomes the ERP Person.
                                    person = FunCommon.GetByteString(contactDR["name"], 50);//联系人姓名
                                }
                                else
                                {
                                    person = string.Empty;
                                }
                                // The first result table is read directly; an empty table, meaning
                                // no ERP row has this full name, sends the customer to the insert
                                // path.
                                erpdb.SetParameterValue(cmdContact, "Fullname", dr["name"]);
                                DataSet ds = erpdb.ExecuteDataSet(cmdContact);
                                if (ds.Tables[0].Rows.Count == 0)
                                {
                                    // Code is limited to 26 and the names to 200 through
                                    // FunCommon.GetByteString; FullName and Name both take the CRM
                                    // name column.
                                    erpdb.SetParameterValue(cmdInsert, "UserCode", FunCommon.GetByteString(dr["Code"], 26));
                                    erpdb.SetParameterValue(cmdInsert, "FullName", FunCommon.GetByteString(dr["Name"], 200));
                                    erpdb.SetParameterValue(cmdInsert, "Name", FunCommon.GetByteString(dr["Name"], 200));
                                    erpdb.SetParameterValue(cmdInsert, "Address", FunCommon.GetByteString(Utility.ConvertToStr(dr["address"]), 200));
                                    erpdb.SetParameterValue(cmdInsert, "Tel", FunCommon.GetByteString(dr["fixephone"], 50));
                                    erpdb.SetParameterValue(cmdInsert, "Person", person);//联系人
                                    erpdb.SetParameterValue(cmdInsert, "Comment", FunCommon.GetByteString(dr["description"].ToString(), 250));
                                    //如果CRM 有写入新增公司的E-MAIL, 并且辉煌需要同步这个数据
                                    erpdb.SetParameterValue(cmdInsert, "Email", dr["Email"].ToString().Length == 0 ? string.Empty : dr["Email"]);
                                    // Each insert has its own try, so one failing customer is
                                    // logged and the loop moves on to the next row.
                                    try
                                    {
                                        erpdb.ExecuteNonQuery(cmdInsert);
                                        // ErrCode is overwritten for each inserted row; the final
                                        // value is settled after the loop, where any recorded
                                        // error forces -1.
                                        ErrCode = Convert.ToInt32(erpdb.GetParameterValue(cmdInsert, "ReturnValue"));
                                        // A non-zero return records only the bracketed customer
                                        // name, with no reason, and leaves LastSyncTime untouched.
                                        if (ErrCode != 0)
                                            errInfo.AppendLine(string.Format("【{0}】", dr["name"].ToString()));
                                        else
                                        {
                                            db.SetParameterValue(lblcmdUpdate, "ID", dr["ID"]);
                                            db.ExecuteNonQuery(lblcmdUpdate);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // An exception is logged with its message and the customer
                                        // stays unstamped for the next run.
                                        errInfo.AppendLine(string.Format("从CRM到辉煌同步客户【{0}】发生错误：{1}！", dr["name"].ToString(), ex.Message));
                                    }
                                }
                                else
                                {
                                    // Only the first matching row is updated when several ERP
                                    // customers share the full name.
                                    DataRow drEXIST = ds.Tables[0].Rows[0];
                                    // Keeps the ERP's own contact person, so the CRM default
                                    // contact found above is not written on update.
                                    person = drEXIST["person"];
                                    try
                                    {
                                        // Falls back to an empty id if the typeId column cannot be
                                        // read; the update then targets btypeId equal to the empty
                                        // string.
                                        erpdb.SetParameterValue(cmdUpdate, "TypeID", drEXIST["TypeID"]);
                                    }
                                    catch (Exception) { erpdb.SetParameterValue(cmdUpdate, "TypeID", string.Empty); }
                                    // The address is passed without a length limit here, while the
                                    // insert path limits it to 200.
                                    erpdb.SetParameterValue(cmdUpdate, "Address", dr["address"]);
                                    erpdb.SetParameterValue(cmdUpdate, "Tel", FunCommon.GetByteString(dr["fixephone"], 66));
                                    erpdb.SetParameterValue(cmdUpdate, "Person", person);
                                    erpdb.SetParameterValue(cmdUpdate, "Comment", FunCommon.GetByteString(dr["description"], 250));
                                    //如果CRM 有写入修改公司的E-MAIL, 并且辉煌需要同步这个数据
                                    erpdb.SetParameterValue(cmdUpdate, "EMail", dr["EMail"].ToString().Length > 0 ? dr["EMail"] : string.Empty);
                                    // The ERP update and the CRM timestamp share one try: if the
                                    // update throws, the row is logged and stays unstamped, and
                                    // the timestamp is written even when the update matched no
                                    // row.
                                    try
                                    {
                                        erpdb.ExecuteNonQuery(cmdUpdate);
                                        db.SetParameterValue(lblcmdUpdate, "ID", dr["ID"]);
                                        db.ExecuteNonQuery(lblcmdUpdate);
                                    }
                                    catch (Exception ex)
                                    {
                                        errInfo.AppendLine(string.Format("从CRM到辉煌同步客户【{0}】发生错误：{1}！", dr["name"].ToString(), ex.Message));
                                    }
                                }
                            }
                            #endregion
                            break;
                        // Direction 1: ERP btype rows under erpTypeid become CRM customers,
                        // matched by name.
                        case 1:
                            #region
                            {
                                string typeSql = " deleted =0 and  bTypeid like @Typeid";
                                // The root node "00000" drops the prefix filter but keeps the
                                // deleted filter.
                                // The @Typeid parameter is then unused by the SQL.
                                if (erpTypeid == "00000") typeSql = " deleted =0";

                                // Reads every non-deleted row in scope whose bsonnum is 0; the
                                // aliases (typeId, fullName, name, comment, namePy) are the column
                                // names the loop below reads.
                                DbCommand cmdEx = erpdb.GetSqlStringCommand("SELECT [btypeId] as typeId, [parid], [leveal], [soncount], [bsonnum] as sonNum, [bUserCode] as userCode, [bFullName]  as fullName, \r\n                                [bName] as name, [Area], [TelAndAddress], [PostCode], [Person], [TaxNumber], [BankAndAcount], [bComment] as comment, [ARTotal], [APTotal],\r\n                                [ARTotal00], [APTotal00], [deleted], [bNamepy] as namePy, [bRec] as rec, [ParRec], [R_WARNUP],[P_WARNUP], [AreaTypeID], [Fax], [SKQX], \r\n                                [ROWINDEX], [ChangeDay], [ChangeRate], [EMail], [isStop], [BankAccounts], [YRTotal],[YPTotal], [YRTotal00], \r\n                                [YPTotal00] FROM [btype] where " + typeSql + " and bsonnum=0");

                                // Turns the id into a LIKE prefix: "00001" becomes "00001%", which
                                // matches "00001" itself and every id that starts with it.
                                erpTypeid += "%";
                                erpdb.AddInParameter(cmdEx, "typeId", DbType.AnsiString, erpTypeid);
                                DataSet ds8Ex = erpdb.ExecuteDataSet(cmdEx);
                                // An empty node is reported as success with ErrCode 0 and an early
                                // return, before any CRM command is prepared.
                                if (ds8Ex == null || ds8Ex.Tables.Count == 0 || ds8Ex.Tables[0].Rows.Count == 0)
                                {
                                    ErrMsg = "指定辉煌版点下没有数据！";
                                    ErrCode = 0;
                                    return;
                                }

                                // CRM customers are matched by Name equal to the ERP full name;
                                // ExecuteScalar gives null when no customer has that name, which
                                // selects the insert path.
                                DbCommand cmd7 = db.GetSqlStringCommand("select ID from CRM_Interunit where Name=@Name");
                                db.AddInParameter(cmd7, "Name", DbType.AnsiString);

                                // Looks for a contact with the ERP Person name under the customer,
                                // so repeated runs do not add the same contact twice.
                                DbCommand contactCmd = db.GetSqlStringCommand("SELECT iD FROM dbo.CRM_LinkMan  where InterunitID=@InterunitID and name=@name ");
                                db.AddInParameter(contactCmd, "InterunitID", DbType.AnsiString);
                                db.AddInParameter(contactCmd, "name", DbType.AnsiString);

                                // Creates the CRM customer; the custom-field parameters get no
                                // value, State is 0, Creator is employeeID, and the new id comes
                                // back in the ID output.
                                DbCommand cmd7Insert = db.GetStoredProcCommand("spCRM_Interunit_Insert");
                                db.AddInParameter(cmd7Insert, "@Name", DbType.AnsiString);
                                db.AddInParameter(cmd7Insert, "@NamePY", DbType.AnsiString);
                                db.AddInParameter(cmd7Insert, "@SimpleName", DbType.AnsiString);
                                db.AddInParameter(cmd7Insert, "@Code", DbType.AnsiString);
                                db.AddInParameter(cmd7Insert, "@FixePhone", DbType.AnsiString);
                                db.AddInParameter(cmd7Insert, "@Email", DbType.AnsiString);
                                db.AddInParameter(cmd7Insert, "@HomePage", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cmd7Insert, "@MicLetter", DbType.String, string.Empty);
                                db.AddInParameter(cmd7Insert, "@MicBlog", DbType.String, string.Empty);
                                db.AddInParameter(cmd7Insert, "@QQ", DbType.String, string.Empty);
                                db.AddInParameter(cmd7Insert, "@State", DbType.String, 0);
                                db.AddInParameter(cmd7Insert, "@Address", DbType.String);
                                db.AddInParameter(cmd7Insert, "@Description", DbType.String);
                                db.AddInParameter(cmd7Insert, "@Creator", DbType.String, employeeID);
                                db.AddInParameter(cmd7Insert, "@Longitude", DbType.Double);
                                db.AddInParameter(cmd7Insert, "@Latitude", DbType.Double);
                                db.AddInParameter(cmd7Insert, "@Text1", DbType.AnsiString);
                                db.AddInParameter(cmd7Insert, "@Text2", DbType.AnsiString);
                                db.AddInParameter(cmd7Insert, "@Text3", DbType.AnsiString);
                                db.AddInParameter(cmd7Insert, "@Text4", DbType.AnsiString);
                                db.AddInParameter(cmd7Insert, "@Text5", DbType.AnsiString);
                                db.AddInParameter(cmd7Insert, "@Text6", DbType.AnsiString);
                                db.AddInParameter(cmd7Insert, "@Text7", DbType.AnsiString);
                                db.AddInParameter(cmd7Insert, "@Text8", DbType.AnsiString);
                                db.AddInParameter(cmd7Insert, "@Date1", DbType.DateTime);
                                db.AddInParameter(cmd7Insert, "@Date2", DbType.DateTime);
                                db.AddInParameter(cmd7Insert, "@Date3", DbType.DateTime);
                                db.AddInParameter(cmd7Insert, "@Date4", DbType.DateTime);
                                db.AddInParameter(cmd7Insert, "@Date5", DbType.DateTime);
                                db.AddInParameter(cmd7Insert, "@DropdownField1", DbType.String);
                                db.AddInParameter(cmd7Insert, "@DropdownField2", DbType.String);
                                db.AddInParameter(cmd7Insert, "@DropdownField3", DbType.String);
                                db.AddInParameter(cmd7Insert, "@DropdownField4", DbType.String);
                                db.AddInParameter(cmd7Insert, "@DropdownField5", DbType.String);
                                db.AddInParameter(cmd7Insert, "@Number1", DbType.Decimal);
                                db.AddInParameter(cmd7Insert, "@Number2", DbType.Decimal);
                                db.AddInParameter(cmd7Insert, "@Number3", DbType.Decimal);
                                db.AddInParameter(cmd7Insert, "@Number4", DbType.Decimal);
                                db.AddInParameter(cmd7Insert, "@Number5", DbType.Decimal);
                                db.AddInParameter(cmd7Insert, "@Image1", DbType.AnsiString);
                                db.AddInParameter(cmd7Insert, "@Radio1", DbType.AnsiString);
                                db.AddInParameter(cmd7Insert, "@Radio2", DbType.AnsiString);
                                db.AddInParameter(cmd7Insert, "@Radio3", DbType.AnsiString);
                                db.AddInParameter(cmd7Insert, "@Radio4", DbType.AnsiString);
                                db.AddInParameter(cmd7Insert, "@Radio5", DbType.AnsiString);
                                db.AddInParameter(cmd7Insert, "@CheckBox1", DbType.AnsiString);
                                db.AddInParameter(cmd7Insert, "@CheckBox2", DbType.AnsiString);
                                db.AddInParameter(cmd7Insert, "@CheckBox3", DbType.AnsiString);
                                db.AddInParameter(cmd7Insert, "@CheckBox4", DbType.AnsiString);
                                db.AddInParameter(cmd7Insert, "@CheckBox5", DbType.AnsiString);
                                db.AddInParameter(cmd7Insert, "@Trade", DbType.Int32);
                                db.AddInParameter(cmd7Insert, "@Region1", DbType.Int32);
                                db.AddInParameter(cmd7Insert, "@Region2", DbType.Int32);
                                db.AddInParameter(cmd7Insert, "@Region3", DbType.Int32);
                                db.AddInParameter(cmd7Insert, "@Region4", DbType.Int32);
                                db.AddOutParameter(cmd7Insert, "ID", DbType.Int32, 4);

                                // ObjectType 7 is used for both label procedures, and the delete
                                // always runs before the insert for the same object id.
                                DbCommand cmdlabel = db.GetStoredProcCommand("spCRM_CoLabel_Delete");
                                db.AddInParameter(cmdlabel, "ObjectType", DbType.Int32, 7);
                                db.AddInParameter(cmdlabel, "ObjectID", DbType.Int32);

                                DbCommand cmdlabel7Insert = db.GetStoredProcCommand("spCRM_CoLabel_Insert");
                                db.AddInParameter(cmdlabel7Insert, "ObjectType", DbType.Int32, 7);
                                db.AddInParameter(cmdlabel7Insert, "ObjectID", DbType.Int32);
                                // lableId is parsed once, outside the per-row try; a non-numeric
                                // lableId throws out of the method before any row is processed.
                                db.AddInParameter(cmdlabel7Insert, "LabelID", DbType.Int32, int.Parse(lableId));

                                // Contacts created here get IsDefault 1 and carry only the name,
                                // customer id and customer names; phone, email and the rest stay
                                // empty or 0.
                                DbCommand cmd8Insert = db.GetStoredProcCommand("spCRM_Linkman_Insert");
                                db.AddInParameter(cmd8Insert, "@InterunitID", DbType.AnsiString);
                                db.AddInParameter(cmd8Insert, "@InterunitName", DbType.AnsiString);
                                db.AddInParameter(cmd8Insert, "@InterunitNamePY", DbType.AnsiString);
                                db.AddInParameter(cmd8Insert, "@Name", DbType.AnsiString);
                                db.AddInParameter(cmd8Insert, "@NamePY", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cmd8Insert, "@Sex", DbType.AnsiString, 0);
                                db.AddInParameter(cmd8Insert, "@Department", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cmd8Insert, "@Post", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cmd8Insert, "@FixPhone", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cmd8Insert, "@MobilePhone", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cmd8Insert, "@Email", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cmd8Insert, "@QQ", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cmd8Insert, "@MicBlog", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cmd8Insert, "@MicLetter", DbType.AnsiString, string.Empty);
                                db.AddInParameter(cmd8Insert, "@LeaderID", DbType.AnsiString, 0);
                                db.AddInParameter(cmd8Insert, "@Creator", DbType.String, employeeID);
                                db.AddInParameter(cmd8Insert, "@FixPhone1", DbType.AnsiString);
                                db.AddInParameter(cmd8Insert, "@IsDefault", DbType.Int32, 1);
                                db.AddInParameter(cmd8Insert, "@Description", DbType.AnsiString);
                                db.AddOutParameter(cmd8Insert, "@ID", DbType.Int32, 4);
                                db.AddOutParameter(cmd8Insert, "@erorrkey", DbType.AnsiString, 30);

                                // Refreshes phone, email, description, pinyin name and address of
                                // an existing CRM customer; its Name and Code are not changed by
                                // this statement.
                                DbCommand cmd7Update = db.GetSqlStringCommand(@"update crm_interunit set 
                                                                           
                                                                            [FixePhone] = @fixephone,
	                                                                        [Email] = @Email,
                                                                            [description]=@description,
                                                                            NamePY=@NamePY,
                                                                            address=@address
	                                                                        where ID=@ID");

                                db.AddInParameter(cmd7Update, "Code", DbType.AnsiString);
                                db.AddInParameter(cmd7Update, "Name", DbType.AnsiString);
                                db.AddInParameter(cmd7Update, "fixephone", DbType.AnsiString);
                                db.AddInParameter(cmd7Update, "Email", DbType.AnsiString);
                                db.AddInParameter(cmd7Update, "address", DbType.AnsiString);
                                db.AddInParameter(cmd7Update, "description", DbType.AnsiString);
                                db.AddInParameter(cmd7Update, "NamePY", DbType.AnsiString);
                                db.AddInParameter(cmd7Update, "ID", DbType.AnsiString);
                                // Every ERP row runs in its own try, so a failure is logged with
                                // the row's full name and the next row still runs.
                                foreach (DataRow dr in ds8Ex.Tables[0].Rows)
                                {
                                    db.SetParameterValue(cmd7, "Name", dr["FullName"]);
                                    object obj = db.ExecuteScalar(cmd7);
                                    try
                                    {
                                        if (obj == null)
                                        {
                                            // The current maximum is queried again for every new
                                            // customer, after any earlier insert in this loop has
                                            // run, and GetInterunitCode derives the next code from
                                            // it.
                                            db.SetParameterValue(cmd7Insert, "Code", GetInterunitCode(SelectMaxCode()));
                                            // FullName becomes the CRM Name, the match key above,
                                            // and the ERP short name becomes SimpleName;
                                            // TelAndAddress fills FixePhone and Area fills
                                            // Address.
                                            db.SetParameterValue(cmd7Insert, "Name", Utility.ConvertToStr(dr["FullName"]));
                                            db.SetParameterValue(cmd7Insert, "SimpleName", Utility.ConvertToStr(dr["name"]));
                                            db.SetParameterValue(cmd7Insert, "FixePhone", Utility.ConvertToStr(dr["TelAndAddress"]));
                                            db.SetParameterValue(cmd7Insert, "Address", Utility.ConvertToStr(dr["Area"]));
                                            db.SetParameterValue(cmd7Insert, "Email", Utility.ConvertToStr(dr["Email"]));
                                            db.SetParameterValue(cmd7Insert, "Description", Utility.ConvertToStr(dr["Comment"]));
                                            db.SetParameterValue(cmd7Insert, "NamePY", Utility.ConvertToStr(dr["namePy"]));
                                            db.ExecuteNonQuery(cmd7Insert);
                                            // The new id is read from the output parameter; a
                                            // DBNull there makes int.Parse of an empty string
                                            // throw, and the catch logs that row.
                                            obj = db.GetParameterValue(cmd7Insert, "ID");
                                            // A zero or negative id counts as a failed insert: no
                                            // contact or label is written and the name is logged.
                                            if (obj != null && int.Parse(obj.ToString()) > 0)
                                            {
                                                // A contact is created only when the ERP row names a
                                                // Person.
                                                if (Utility.ConvertToStr(dr["Person"]).Length > 0)
                                                {
                                                    db.SetParameterValue(cmd8Insert, "InterunitID", obj);
                                                    db.SetParameterValue(cmd8Insert, "name", dr["Person"]);
                                                    db.SetParameterValue(cmd8Insert, "InterunitName", Utility.ConvertToStr(dr["FullName"]));
                                                    db.SetParameterValue(cmd8Insert, "InterunitNamePY", Utility.ConvertToStr(dr["namePy"]));
                                                    db.ExecuteNonQuery(cmd8Insert);
                                                }
                                                // Runs the label delete procedure and then attaches
                                                // lableId through the insert procedure for the new
                                                // customer; customers matched by name on later runs
                                                // keep their labels as they are.
                                                db.SetParameterValue(cmdlabel, "ObjectID", int.Parse(obj.ToString()));
                                                db.ExecuteNonQuery(cmdlabel);

                                                db.SetParameterValue(cmdlabel7Insert, "ObjectID", int.Parse(obj.ToString()));
                                                db.ExecuteNonQuery(cmdlabel7Insert);
                                            }
                                            else
                                            {
                                                errInfo.AppendLine(string.Format("从辉煌到CRM同步客户【{0}】发生错误！", dr["FullName"].ToString()));
                                            }
                                        }
                                        else
                                        {
                                            // Existing customer: the same ERP fields as in the
                                            // insert path are copied over, keyed by the id found
                                            // by name.
                                            db.SetParameterValue(cmd7Update, "fixephone", Utility.ConvertToStr(dr["TelAndAddress"]));
                                            db.SetParameterValue(cmd7Update, "Email", Utility.ConvertToStr(dr["Email"]));
                                            db.SetParameterValue(cmd7Update, "Description", Utility.ConvertToStr(dr["Comment"]));
                                            db.SetParameterValue(cmd7Update, "NamePY", Utility.ConvertToStr(dr["namePy"]));
                                            db.SetParameterValue(cmd7Update, "address", Utility.ConvertToStr(dr["area"]));
                                            db.SetParameterValue(cmd7Update, "ID", obj);
                                            db.ExecuteNonQuery(cmd7Update);

                                            if (Utility.ConvertToStr(dr["Person"]).Length > 0)
                                            {
                                                db.SetParameterValue(contactCmd, "InterunitID", obj);
                                                db.SetParameterValue(contactCmd, "name", dr["Person"]);
                                                // Adds the contact only when none of that name
                                                // exists under this customer; an existing contact is
                                                // not updated.
                                                object objid = db.ExecuteScalar(contactCmd);
                                                if (objid == null)
                                                {
                                                    db.SetParameterValue(cmd8Insert, "InterunitID", obj);
                                                    db.SetParameterValue(cmd8Insert, "Name", dr["Person"]);
                                                    db.SetParameterValue(cmd8Insert, "InterunitName", Utility.ConvertToStr(dr["FullName"]));
                                                    db.SetParameterValue(cmd8Insert, "InterunitNamePY", Utility.ConvertToStr(dr["namePy"]));
                                                    db.ExecuteNonQuery(cmd8Insert);
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        errInfo.AppendLine(string.Format("从辉煌到CRM同步客户【{0}】发生错误：{1}！", dr["FullName"].ToString(), ex.Message));
                                    }
                                }
                            }
                            #endregion
                            break;
                    }
                    break;
            }
            // Any recorded row error replaces the default message with a header naming the object
            // kind plus the collected lines, and ErrCode becomes -1 even when other rows
            // succeeded.
            if (errInfo.Length > 0)
            {
                if (Direction == 0)
                    ErrMsg = string.Format("从CRM到辉煌同步完成，下列{0}同步发生错误：", strObjName) + errInfo.ToString();
                else
                    ErrMsg = string.Format("从辉煌到CRM同步完成，下列{0}同步发生错误：", strObjName) + errInfo.ToString();
                ErrCode = -1;
            }
            else
                ErrMsg = string.Format(ErrMsg, strObjName);
        }

        /// <summary>
        /// 检查辉煌版是否由支持同步的能力（辉煌2的13.5版本，包含++）
        /// </summary>
        /// <param name="ErrMsg"></param>
        public bool ProductVerIsOK(out string ErrMsg)
        {
            ErrMsg = "";
            // First confirms that a user table named sysdata exists; this query sits outside the
            // try, so a connection failure throws to the caller instead of returning false.
            object obj = erpdb.ExecuteScalar(CommandType.Text, "select 1 from dbo.sysobjects where id = object_id(N'[dbo].[sysdata]') and OBJECTPROPERTY(id, N'IsUserTable') = 1");
            if (obj == null)
            {
                ErrMsg = "连接的数据库错误，请选择正确的辉煌版数据库!";
                return false;
            }
            try
            {
                // DBVersion must be present; a missing row gives null and the same wrong-database
                // message.
                obj = erpdb.ExecuteScalar(CommandType.Text, "select SubValue from sysdata where SubName='DBVersion'");
                if (obj == null)
                {
                    ErrMsg = "连接的数据库错误，请选择正确的辉煌版数据库!";
                    return false;
                }
                // A DBNull or non-string SubValue makes this cast throw, which the catch reports
                // as a general error.
                string ver = (string)obj;
                // Only the stored value is upper-cased; the prefixes in supportVer are already
                // upper case, which makes the match case-insensitive.
                ver = ver.ToUpper();
                foreach (var support in supportVer)
                {
                    // Prefix match, so extra text after a supported version still passes:
                    // "grasp2hh1030314x" becomes "GRASP2HH1030314X" and matches the second entry.
                    // The two prefixes differ at the ninth character, so a value can match only
                    // one of them.
                    if (ver.StartsWith(support))
                    {
                        // Stores which supported version matched in HHver before reporting
                        // success.
                        if (ver.StartsWith("GRASP2HHJ1030314")) HHver = SoftwareVer.GRASP2HHJ1030314;
                        else if (ver.StartsWith("GRASP2HH1030314")) HHver = SoftwareVer.GRASP2HH1030314;

                        return true;
                    }
                }
                ErrMsg = "不支持的版本，现在只支持辉煌II、+、++的13.5版本(含TOP版)";
                return false;
            }
            catch (Exception ex)
            {
                // Any exception after the table check, including a failed cast, returns false with
                // the exception message.
                ErrMsg = "发生错误：" + ex.Message;
                return false;
            }
        }


        /// <summary>
        /// Asks spCRM_SelectMaxInterunitCode for the highest code under today's "C-" plus yyyyMMdd
        /// prefix and returns it, or null when the output is null or DBNull; GetInterunitCode
        /// consumes the result.
        /// </summary>
        public string SelectMaxCode()
        {
            string format = string.Format("C-{0}", DateTime.Now.ToString("yyyyMMdd"));
            // Parameters are added to a fresh command on each call, and the command is disposed on
            // exit.
            using (DbCommand dbCommand = db.GetStoredProcCommand("spCRM_SelectMaxInterunitCode"))
            {
                db.AddInParameter(dbCommand, "format", DbType.String, format);
                db.AddOutParameter(dbCommand, "MaxCode", DbType.String, 50);
                db.ExecuteNonQuery(dbCommand);

                object parameterValue = db.GetParameterValue(dbCommand, "MaxCode");
                return (parameterValue == null || parameterValue == DBNull.Value) ? null : parameterValue.ToString();
            }
        }

        /// <summary>
        /// Builds the next code from today's prefix: null, empty or whitespace gives the prefix
        /// plus "0001"; otherwise the prefix is removed and the remaining digits are incremented.
        /// </summary>
        public string GetInterunitCode(string maxcode)
        {
            string format = string.Format("C-{0}", DateTime.Now.ToString("yyyyMMdd"));
            if (string.IsNullOrWhiteSpace(maxcode))//字符串null,"",空格都满足
            {
                format = string.Format("{0}{1}", format, "0001");
            }
            else
            {
                // Both methods read DateTime.Now separately, and Replace strips the prefix only
                // when maxcode carries the same day's text; any leftover non-digit text makes
                // int.Parse throw.
                maxcode = maxcode.Replace(format, "");
                // With maxcode equal to the prefix followed by "0041", the remainder "0041" parses
                // as 41, becomes 42 and pads to "0042". PadLeft only widens short numbers, so 9999
                // becomes "10000".
                format = string.Format("{0}{1}", format, (int.Parse(maxcode) + 1).ToString().PadLeft(4, '0'));
            }
            return format;
        }
    }
}
