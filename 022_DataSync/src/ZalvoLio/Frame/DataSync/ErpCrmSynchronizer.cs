/*
 * Copies customer records between a CRM database and an ERP ("工贸") database, both opened as SQL
 * Server databases through Enterprise Library Data. Synchronization chooses a direction and a
 * customer type, then calls one of two init helpers. Each helper builds the reusable commands,
 * loads the source rows and returns true when the run must stop. Each source row is then matched
 * against the target by name and either inserted or updated. Per-row failures do not stop the
 * loop; they are gathered in a StringBuilder and reported through errMsg with errCode -1.
 * ProductVerIsOK is a separate check that the ERP connection points at the expected schema, and it
 * reports that database's version number.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data;
using System.Data.Common;
using ZalvoLio.Frame.Common;

namespace ZalvoLio.Frame.DataSync
{
    /// <summary>
    /// Implements IDataSync for the customer ("interunit") tables. It holds one connection per
    /// side, set once in the constructor and shared by every method.
    /// </summary>
    public class ErpCrmSynchronizer:IDataSync
    {
        /// <summary>
        /// CRM side: CRM_Interunit, CRM_LinkMan and CRM_InterunitStyle are read and written through
        /// this database.
        /// </summary>
        Database db;
        /// <summary>
        /// ERP side: the Btype table, the P_BAS_InsertB and P_BAS_UpdateB procedures and
        /// T_GBL_SysdataCW are reached through this database.
        /// </summary>
        Database erpdb;
        /// <summary>
        /// Only creates the two SqlDatabase objects from the connection strings; no connection is
        /// opened or tested here, so a bad string first fails when a command runs.
        /// </summary>
        public ErpCrmSynchronizer(string crmconstr,string erpconstr)
        {
            db = new Microsoft.Practices.EnterpriseLibrary.Data.Sql.SqlDatabase(crmconstr);
            erpdb = new Microsoft.Practices.EnterpriseLibrary.Data.Sql.SqlDatabase(erpconstr);
            
        }

        #region IDataSync 成员

        /// <summary>
        /// direction 0 pushes CRM customers into ERP; 1 pulls ERP customers into CRM; any other
        /// value does nothing. errCode ends as 0 on success, or when the init helpers stop early
        /// with a "nothing to sync" message, and -1 when a row failed or the ERP node is missing.
        /// isSyncVip is not read here.
        /// </summary>
        public void Synchronization(int direction, string crmTypeId, string erpTypeId, string strObject, string dept, out string errMsg, out int errCode, int isSyncVip = 0)
        {
            // Start from the success text for the chosen direction; later steps replace it only if
            // an init check fails, the object type is unknown or rows fail.
            errCode = 0;
            if (direction == 0)
            {
                errMsg = "从CRM到工贸数据同步完成";
            }
            else
            {
                errMsg = "从工贸到CRM数据同步完成";
            }
            // A blank department falls back to "001". It is only used when CRM insert commands are
            // built in the ERP-to-CRM branch.
            if (string.IsNullOrWhiteSpace(dept))
            {
                dept = "001";
            }
            // Collects one line per failed record, so a bad row is reported without aborting the
            // rest of the batch.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            DbCommand sqli = null;
            DbCommand sqll = null;
            DbCommand erpsqli = null;
            DbCommand erpsql = null;
            DbCommand erpupdate = null;
            DbCommand crmUpdate = null;
            DbCommand erpFindByName = null;
            DataSet ds = null;
            DataSet dsl;
            DataSet erpds = null;
            DataSet nds;
            object Classification1 = null;
            object Classification2 = null;
            object Classification3 = null;
            object Classification4 = null;
            object Classification6 = null;
            object Classification7 = null;
            object Classification8 = null;
            object typeid;
            int iReturn;
            DataRow dr;
            string strName = string.Empty;
            // Only the lower-cased values "interunit" and "isingle" are handled; any other object
            // type skips all work and yields the unsupported message.
            string strLowerObject = strObject.ToLower();
            if (strLowerObject == "interunit" || strLowerObject == "isingle")
            {
                strName = "客户";
                // "isingle" maps to type 1 and "interunit" to type 2. The init helpers branch on
                // this value, but in the shown code the two branches build the same SQL, apart
                // from the boolean passed to CrmSyncInterunitInit.
                int type = 0;
                if (strObject.ToLower() == "interunit")
                {
                    type = 2;
                }
                else
                {
                    type = 1;
                }
                switch (direction)
                {
                    case 0:
                        // The helper fills sqli, sqll, crmUpdate, erpFindByName and ds. A true
                        // result means errMsg and errCode are already set (no CRM rows, or a
                        // missing ERP node), so the method returns before the final formatting.
                        if (SynInitFromCrm(ref sqli, ref sqll, ref crmUpdate, ref erpFindByName, crmTypeId, erpTypeId, ref errMsg, ref errCode, type, ref ds)) return;
                        // The insert procedure's parameters are discovered from the database
                        // rather than declared by hand, so the default loop below must handle
                        // every name the procedure happens to have.
                        erpsqli = erpdb.GetStoredProcCommand("P_BAS_InsertB");
                        erpdb.AddParameter(erpsqli, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Default, DBNull.Value);
                        // The explicit "ReturnValue" parameter is added before discovery because
                        // the per-row code reads the procedure's status from that name after each
                        // ExecuteNonQuery.
                        erpdb.DiscoverParameters(erpsqli);
                        object person;
                        int isClient;
                        // The insert command is reused for every CRM row, and the loop sets only
                        // about fourteen parameters per row. Every other non-Output parameter
                        // keeps the value given here for the whole run: numeric flags as "0" or 0,
                        // free-text fields as "", and anything unlisted as DBNull.
                        foreach (DbParameter p in erpsqli.Parameters)
                        {
                            if (p.Direction != ParameterDirection.Output)
                            {
                                strLowerObject = p.ParameterName.ToLower();
                                switch (strLowerObject)
                                {
                                    // Every inserted customer is created under the ERP node the
                                    // caller chose. SynInitFromCrm has already checked that this
                                    // node exists and is not deleted.
                                    case "@parid":
                                        p.Value = erpTypeId;
                                        break;
                                    case "@dbname":
                                        p.Value = "btype";
                                        break;
                                    case "@artotal00"://给默认值
                                    case "@aptotal00":
                                    case "@upperlimit":
                                    case "@aplimit":
                                    case "@isweiwai":
                                        p.Value = "0";
                                        break;
                                    case "@rdate":
                                    case "@deleted":
                                    case "@preprice":
                                    case "@settlemode":
                                    case "@bquality":
                                        p.Value = 0;
                                        break;
                                    case "@name":
                                    case "@area":
                                    case "@areatypeid":
                                    case "@settleid":
                                    case "@attnid":
                                    case "@taxregnum":
                                    case "@mobile":
                                    case "@comment1":
                                    case "@comment2":
                                    case "@comment3":
                                    case "@comment4":
                                    case "@comment5":
                                    case "@comment6":
                                    case "@comment7":
                                    case "@comment8":
                                    case "@newtypeid":
                                        p.Value = "";
                                        break;
                                    // Unlisted input parameters, including the added ReturnValue,
                                    // start as DBNull so the procedure can apply its own defaults.
                                    default:
                                        p.Value = DBNull.Value;
                                        break;
                                }
                                if (p.Value == null) p.Value = DBNull.Value;
                            }
                        }
                        // The update procedure is prepared the same way. Fields that the per-row
                        // update does not overwrite keep these defaults, for example etypeid stays
                        // "00001" for every updated record.
                        erpupdate = erpdb.GetStoredProcCommand("P_BAS_UpdateB");
                        erpdb.AddParameter(erpupdate, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Default, DBNull.Value);
                        erpdb.DiscoverParameters(erpupdate);
                        foreach (DbParameter p in erpupdate.Parameters)
                        {
                            if (p.Direction != ParameterDirection.Output)
                            {
                                strLowerObject = p.ParameterName.ToLower();
                                switch (strLowerObject)
                                {
                                    case "@area":
                                    case "@telandaddress":
                                    case "@settleid":
                                    case "@attnid":
                                    case "@taxregnum":
                                    case "@mobile":
                                    case "@comment1":
                                    case "@comment2":
                                    case "@comment3":
                                    case "@comment4":
                                    case "@comment5":
                                    case "@comment6":
                                    case "@comment7":
                                    case "@comment8":
                                        p.Value = string.Empty;
                                        break;
                                    case "@etypeid":
                                        p.Value = "00001";
                                        break;
                                    case "@settlemode":
                                    case "@bquality":
                                        p.Value = 0;
                                        break;
                                    default:
                                        p.Value = DBNull.Value;
                                        break;
                                }
                                if (p.Value == null) p.Value = DBNull.Value;
                            }
                        }
                        // New ERP customers inherit the isClient flag of the target parent node.
                        // The row must exist here because SynInitFromCrm returns true, and this
                        // method returns, when the node is missing. The (int) unboxing still
                        // requires the column to hold an int.
                        DbCommand commandIsClient = erpdb.GetSqlStringCommand("select isClient from btype where typeId=@typeId");
                        erpdb.AddInParameter(commandIsClient, "typeId", DbType.AnsiString, erpTypeId);
                        isClient = (int)erpdb.ExecuteScalar(commandIsClient);
                        // Each CRM customer is handled independently; a failure is appended to sb
                        // and the loop moves on to the next row.
                        foreach (DataRow drr in ds.Tables[0].Rows)
                        {
                            // sqll returns the top linkman ordered by DefaultLinkMan descending.
                            // That contact's name becomes the ERP "Person" on insert, or an empty
                            // string when the customer has no linkman.
                            db.SetParameterValue(sqll, "InterunitTypeID", drr["TypeID"]);
                            dsl = db.ExecuteDataSet(sqll);
                            if (dsl != null && dsl.Tables.Count != 0 && dsl.Tables[0].Rows.Count != 0)
                            {
                                dr = dsl.Tables[0].Rows[0];
                                person = FunCommon.GetByteString(dr["name"], 50);
                            }
                            else
                            {
                                person = string.Empty;
                            }
                            // CRM and ERP customers are matched only by CRM Name equal to ERP
                            // Fullname. No match means insert; a match means update the first row
                            // returned.
                            erpdb.SetParameterValue(erpFindByName, "Fullname", drr["name"]);
                            nds = erpdb.ExecuteDataSet(erpFindByName);
                            if (nds.Tables[0].Rows.Count == 0)
                            {
                                #region 插入客户
                                // CRM columns map onto ERP columns with a length limit per field.
                                // telephone goes to "area", FullAddress to "telAndAddress",
                                // Field2, Field3, Field5 and Field6 to bank account, tax number,
                                // post code and account. Email is passed without a limit.
                                erpdb.SetParameterValue(erpsqli, "UserCode", FunCommon.GetByteString(drr["SerialNumber"], 26));
                                erpdb.SetParameterValue(erpsqli, "FullName", FunCommon.GetByteString(drr["Name"], 200));
                                erpdb.SetParameterValue(erpsqli, "area", FunCommon.GetByteString(drr["telephone"], 66));
                                erpdb.SetParameterValue(erpsqli, "Fax", FunCommon.GetByteString(drr["Fax"], 50));
                                erpdb.SetParameterValue(erpsqli, "Person", FunCommon.GetByteString(person, 50));
                                erpdb.SetParameterValue(erpsqli, "Comment", FunCommon.GetByteString(drr["Description"], 1000));
                                erpdb.SetParameterValue(erpsqli, "Email", drr["Email"].ToString());
                                erpdb.SetParameterValue(erpsqli, "telAndAddress", FunCommon.GetByteString(drr["FullAddress"], 66));
                                erpdb.SetParameterValue(erpsqli, "Bankacount", FunCommon.GetByteString(drr["Field2"], 50));
                                erpdb.SetParameterValue(erpsqli, "taxnumber", FunCommon.GetByteString(drr["Field3"], 50));
                                erpdb.SetParameterValue(erpsqli, "PostCode", FunCommon.GetByteString(drr["Field5"], 50));
                                erpdb.SetParameterValue(erpsqli, "Account", FunCommon.GetByteString(drr["Field6"], 50));
                                erpdb.SetParameterValue(erpsqli, "namepy", FunCommon.GetByteString(drr["interunitNamepy"], 66));
                                erpdb.SetParameterValue(erpsqli, "isclient", isClient);
                                #endregion
                                try
                                {
                                    // A non-zero return value from P_BAS_InsertB counts as a
                                    // failure for that customer; only the customer name in
                                    // brackets is recorded, with no reason.
                                    erpdb.ExecuteNonQuery(erpsqli);
                                    iReturn = Convert.ToInt32(erpdb.GetParameterValue(erpsqli, "ReturnValue"));
                                    if (iReturn != 0)
                                    {
                                        sb.AppendLine(string.Format("【{0}】", drr["name"].ToString()));
                                    }
                                    else
                                    {
                                        // CRM updateTime is stamped only after the ERP insert
                                        // returned 0, so a CRM row whose insert failed is not
                                        // marked as synced.
                                        db.SetParameterValue(crmUpdate, "TypeID", drr["TypeID"]);
                                        db.ExecuteNonQuery(crmUpdate);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Exceptions, for example from a procedure error, are recorded
                                    // with the customer name and message, and the loop continues
                                    // with the next row.
                                    sb.AppendLine(string.Format("从CRM到工贸同步客户【{0}】发生错误：{1}！", drr["name"].ToString(), ex.Message));
                                }
                            }
                            else
                            {
                                #region 修改客户
                                // The update starts from the matched ERP row. Identity, code,
                                // name, pinyin, balances, limits and flags are copied back from
                                // ERP unchanged, and only contact-type fields come from the CRM
                                // row.
                                dr = nds.Tables[0].Rows[0];
                                // On update the contact person is the one already stored in ERP.
                                // The CRM linkman name looked up at the top of this iteration is
                                // discarded.
                                person = dr["person"];
                                try
                                {
                                    // If the ERP row cannot supply TypeID, an empty string is sent
                                    // instead of leaving the previous row's value on the reused
                                    // command.
                                    erpdb.SetParameterValue(erpupdate, "TypeID", dr["TypeID"]);
                                }
                                catch (Exception)
                                {
                                    erpdb.SetParameterValue(erpupdate, "TypeID", string.Empty);
                                }
                                erpdb.SetParameterValue(erpupdate, "dbname", "btype");
                                erpdb.SetParameterValue(erpupdate, "FullName", dr["FullName"]);
                                erpdb.SetParameterValue(erpupdate, "UserCode", dr["UserCode"]);
                                erpdb.SetParameterValue(erpupdate, "Name", dr["Name"]);
                                erpdb.SetParameterValue(erpupdate, "NamePy", dr["NamePy"]);
                                // These values come from the CRM row, so CRM wins for address,
                                // phone, fax, post code, accounts, tax number, description and
                                // email.
                                erpdb.SetParameterValue(erpupdate, "TelAndAddress", drr["FullAddress"]);
                                erpdb.SetParameterValue(erpupdate, "area", FunCommon.GetByteString(drr["TelePhone"], 66));
                                erpdb.SetParameterValue(erpupdate, "Fax", FunCommon.GetByteString(drr["Fax"], 50));
                                erpdb.SetParameterValue(erpupdate, "PostCode", FunCommon.GetByteString(drr["Field5"], 50));
                                erpdb.SetParameterValue(erpupdate, "Person", FunCommon.GetByteString(person, 50));
                                erpdb.SetParameterValue(erpupdate, "Account", FunCommon.GetByteString(drr["Field6"], 50));
                                erpdb.SetParameterValue(erpupdate, "bankacount", FunCommon.GetByteString(drr["Field2"], 50));
                                erpdb.SetParameterValue(erpupdate, "TaxNumber", FunCommon.GetByteString(drr["Field3"], 50));
                                // Accounting values are passed straight from ERP so the procedure
                                // rewrites them with the values it already holds.
                                erpdb.SetParameterValue(erpupdate, "Artotal00", dr["Artotal00"]);
                                erpdb.SetParameterValue(erpupdate, "Aptotal00", dr["Aptotal00"]);
                                erpdb.SetParameterValue(erpupdate, "AreaTypeId", dr["AreaTypeId"].ToString());
                                erpdb.SetParameterValue(erpupdate, "Comment", FunCommon.GetByteString(drr["Description"], 1000));
                                erpdb.SetParameterValue(erpupdate, "EMail", drr["Email"].ToString());
                                erpdb.SetParameterValue(erpupdate, "isWeiWai", dr["isWeiWai"]);
                                erpdb.SetParameterValue(erpupdate, "isclient", dr["isclient"]);
                                erpdb.SetParameterValue(erpupdate, "preprice", dr["preprice"]);
                                // The procedure's upperlimit parameter is fed from the ERP arlimit
                                // column.
                                erpdb.SetParameterValue(erpupdate, "upperlimit", dr["arlimit"]);
                                erpdb.SetParameterValue(erpupdate, "deleted", dr["deleted"]);
                                erpdb.SetParameterValue(erpupdate, "aplimit", dr["aplimit"]);
                                erpdb.SetParameterValue(erpupdate, "rdate", dr["rdate"]);
                                #endregion
                                try
                                {
                                    erpdb.ExecuteNonQuery(erpupdate);
                                    iReturn = Convert.ToInt32(erpdb.GetParameterValue(erpupdate, "ReturnValue"));
                                    // -1124 is reported as a duplicate customer code. continue
                                    // skips the CRM timestamp for that row, and the message quotes
                                    // the ERP UserCode.
                                    if (iReturn == -1124)
                                    {
                                        sb.AppendLine(string.Format("【{0}】，客户编号【{1}】重复", drr["name"].ToString(),dr["UserCode"]));
                                        continue;
                                    }
                                    // As with insert, only a 0 result stamps CRM updateTime; any
                                    // other code records the customer name alone.
                                    if (iReturn == 0)
                                    {
                                        db.SetParameterValue(crmUpdate, "TypeID", drr["TypeID"]);
                                        db.ExecuteNonQuery(crmUpdate);
                                    }
                                    else
                                    {
                                        sb.AppendLine(string.Format("【{0}】", drr["name"].ToString()));
                                    }
                                }
                                catch (Exception ex)
                                {
                                    sb.AppendLine(string.Format("从CRM到工贸同步客户【{0}】发生错误：{1}！", drr["name"].ToString(), ex.Message));
                                }
                            }
                        }
                        break;
                    case 1:
                        // The helper fills sqli (CRM customer lookup by name), sqll (linkman
                        // lookup), erpsql and erpds (the ERP leaf customers) and Classification1.
                        // It returns true when the CRM class is missing or the ERP node has no
                        // rows; errMsg then holds whichever check ran last.
                        if (SynInitFromERP(ref sqli, ref sqll, ref erpsql, ref erpds, ref Classification1, Classification2, Classification3, Classification4, Classification6, Classification7, Classification8, crmTypeId, erpTypeId, ref errMsg, ref errCode, type)) return;
                        // The CRM insert command is bound to the department and CRM class chosen
                        // by the caller, so every new CRM customer lands there.
                        erpsqli = CrmParametersInit.CrmInterunitAddInit(db, dept, crmTypeId);
                        // erpsql is reused to hold the CRM linkman insert command. This is
                        // possible because the ERP rows were already loaded into erpds by the
                        // helper. The first linkman classification id fetched there is passed in.
                        erpsql = CrmParametersInit.CrmLinkManAddInit(db, Classification1);
                        crmUpdate = CrmParametersInit.CrmInterunitModifyInit(db);
                        // Each ERP leaf customer under the chosen node is pushed to CRM one at a
                        // time; exceptions are caught per row.
                        foreach (DataRow drr in erpds.Tables[0].Rows)
                        {
                            // The match is by CRM Name equal to ERP FullName. ExecuteScalar
                            // returns null when no CRM customer has that name, which selects the
                            // insert branch.
                            db.SetParameterValue(sqli, "Name", drr["FullName"]);
                            typeid = db.ExecuteScalar(sqli);
                            try
                            {
                                if (typeid == null)
                                {
                                    // The CRM serial number is the ERP UserCode followed by the
                                    // ERP typeId, for example "C01" and "0000100001" give
                                    // "C010000100001". The update branch limits the same value to
                                    // 30.
                                    db.SetParameterValue(erpsqli, "chvSerialNumber", Utility.ConvertToStr((drr["UserCode"].ToString() + drr["typeId"].ToString())));
                                    db.SetParameterValue(erpsqli, "chvName", FunCommon.GetByteString(Utility.ConvertToStr(drr["FullName"]), 400));
                                    db.SetParameterValue(erpsqli, "chvTelephone", FunCommon.GetByteString(Utility.ConvertToStr(drr["area"]), 200));
                                    db.SetParameterValue(erpsqli, "chvFax", FunCommon.GetByteString(Utility.ConvertToStr(drr["fax"]), 200));
                                    db.SetParameterValue(erpsqli, "chvEmail", FunCommon.GetByteString(Utility.ConvertToStr(drr["email"]), 100));
                                    db.SetParameterValue(erpsqli, "chvDescription", FunCommon.GetByteString(Utility.ConvertToStr(drr["comment"]), 8000));
                                    db.SetParameterValue(erpsqli, "chvField1", Utility.ConvertToStr(drr["telAndAddress"]));
                                    db.SetParameterValue(erpsqli, "chvField2", FunCommon.GetByteString(Utility.ConvertToStr((drr["BankAcount"])), 100));
                                    db.SetParameterValue(erpsqli, "chvField3", FunCommon.GetByteString(Utility.ConvertToStr((drr["TaxNumber"])), 100));

                                    db.SetParameterValue(erpsqli, "chvField5", FunCommon.GetByteString(Utility.ConvertToStr((drr["PostCode"])), 100));
                                    db.SetParameterValue(erpsqli, "chvField6", FunCommon.GetByteString(Utility.ConvertToStr(drr["BankAndAcount"]), 100));
                                    db.ExecuteNonQuery(erpsqli);
                                    // The new CRM typeid comes back in the chvTypeID output
                                    // parameter. It is used as the parent of the linkman created
                                    // just below.
                                    typeid = db.GetParameterValue(erpsqli, "chvTypeID");
                                    // The status comes from the RETURN_VALUE parameter of the CRM
                                    // insert command that just ran: 0 means the customer was
                                    // created.
                                    iReturn = Convert.ToInt32(erpdb.GetParameterValue(erpsqli, "RETURN_VALUE"));
                                    if (iReturn != 0)
                                    {
                                        // -102 is reported as "customer already exists", -101 as
                                        // "serial number duplicated", and any other non-zero code
                                        // as "unknown error"; no linkman is added in these cases.
                                        switch (iReturn)
                                        {
                                            case -102:
                                                sb.AppendLine(string.Format("从工贸到CRM同步客户【{0}】发生错误：该客户已经存在！", Utility.ConvertToStr(drr["FullName"])));
                                                break;
                                            case -101:
                                                sb.AppendLine(string.Format("从工贸到CRM同步客户【{0}】发生错误：客户编号重复！", Utility.ConvertToStr(drr["FullName"])));
                                                break;
                                            default:
                                                sb.AppendLine(string.Format("从工贸到CRM同步客户【{0}】发生错误：未知错误！", Utility.ConvertToStr(drr["FullName"])));
                                                break;
                                        }
                                    }
                                    else if (Utility.ConvertToStr(drr["Person"]).Length > 0)
                                    {
                                        // A linkman is created only when the ERP Person field is
                                        // non-empty, using the new CRM customer id.
                                        db.SetParameterValue(erpsql, "chvInterunitTypeID", typeid);
                                        db.SetParameterValue(erpsql, "chvName", drr["Person"]);
                                        db.ExecuteNonQuery(erpsql);
                                    }
                                }
                                else
                                {
                                    // The existing CRM customer found by name is overwritten with
                                    // the ERP contact and account fields. No return code is
                                    // checked, so only an exception marks this row as failed.
                                    db.SetParameterValue(crmUpdate, "chvSerialNumber", FunCommon.GetByteString(Utility.ConvertToStr((drr["UserCode"].ToString() + drr["typeId"].ToString())), 30));
                                    db.SetParameterValue(crmUpdate, "Typeid", typeid);
                                    db.SetParameterValue(crmUpdate, "chvName", FunCommon.GetByteString(Utility.ConvertToStr(drr["FullName"]), 400));
                                    db.SetParameterValue(crmUpdate, "chvTelephone", FunCommon.GetByteString(Utility.ConvertToStr(drr["area"]), 200));
                                    db.SetParameterValue(crmUpdate, "chvFax", FunCommon.GetByteString(Utility.ConvertToStr(drr["fax"]), 200));
                                    db.SetParameterValue(crmUpdate, "chvEmail", FunCommon.GetByteString(Utility.ConvertToStr(drr["email"]), 100));
                                    db.SetParameterValue(crmUpdate, "chvDescription", FunCommon.GetByteString(Utility.ConvertToStr(drr["comment"]), 8000));
                                    db.SetParameterValue(crmUpdate, "chvField1", FunCommon.GetByteString(Utility.ConvertToStr(drr["telAndAddress"]), 100));
                                    db.SetParameterValue(crmUpdate, "chvField2", FunCommon.GetByteString(Utility.ConvertToStr(drr["BankAcount"]), 100));
                                    db.SetParameterValue(crmUpdate, "chvField3", FunCommon.GetByteString(Utility.ConvertToStr((drr["TaxNumber"])), 100));
                                    db.SetParameterValue(crmUpdate, "chvField5", FunCommon.GetByteString(Utility.ConvertToStr((drr["PostCode"])), 100));
                                    db.SetParameterValue(crmUpdate, "chvField6", FunCommon.GetByteString(Utility.ConvertToStr(drr["BankAndAcount"]), 100));

                                    db.ExecuteNonQuery(crmUpdate);

                                    // The contact is added only if no linkman of that name already
                                    // exists under this customer, so repeated runs do not
                                    // duplicate contacts.
                                    if (Utility.ConvertToStr(drr["Person"]).Length > 0)
                                    {

                                        db.SetParameterValue(sqll, "InterunitTypeID", typeid);
                                        db.SetParameterValue(sqll, "name", drr["Person"]);
                                        // A null scalar means sqll found no CRM_LinkMan row with
                                        // this customer id and name.
                                        if (db.ExecuteScalar(sqll) == null)
                                        {
                                            db.SetParameterValue(erpsql, "chvInterunitTypeID", typeid);
                                            db.SetParameterValue(erpsql, "chvName", drr["Person"]);
                                            db.ExecuteNonQuery(erpsql);
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // The failure message names the ERP FullName, so it can be matched
                                // to the ERP record.
                                sb.AppendLine(string.Format("从工贸到CRM同步客户【{0}】发生错误：{1}！", drr["FullName"].ToString(), ex.Message));
                            }
                        }
                        break;
                    // Any direction other than 0 or 1 does no work, and errMsg keeps the "ERP to
                    // CRM complete" text set at the start.
                    default:
                        break;
                }
            }
            else
            {
                // An unknown object type leaves errCode 0 and sb empty, and the formatting below
                // leaves this text unchanged since it has no {0}.
                errMsg = "不支持该类型数据同步";
            }

            //更新客户信息
            if (sb.Length > 0)
            {
                // Failure lines turn the result into "completed, but the following {0} records
                // failed", with errCode -1.
                if (direction == 0)
                {
                    // Braces in names or exception messages are doubled so the string.Format below
                    // does not read them as placeholders. For example "【A{1}】" becomes "【A{{1}}】"
                    // and formats back to "【A{1}】", while the single {0} receives strName.
                    errMsg = "从CRM到工贸同步完成，下列{0}同步发生错误：" + sb.ToString().Replace("{", "{{").Replace("}", "}}");
                }
                else
                {
                    errMsg = "从工贸到CRM同步完成，下列{0}同步发生错误：" + sb.ToString().Replace("{", "{{").Replace("}", "}}");
                }
                errCode = -1;
            }
            // strName is "客户" (customer) for the handled types and empty otherwise. Messages
            // without {0} pass through unchanged.
            errMsg = string.Format(errMsg, strName);
        }
        /// <summary>
        /// 同步请求验证
        /// </summary>
        /// <param name="sqli">CRM客户查询命令</param>
        /// <param name="sqll">CRM 联系人查询命令</param>
        /// <param name="sqlUpdate">CRM客户同步修改时间命令</param>
        /// <param name="commandQuery">工贸客户查询命令</param>
        /// <param name="crmTypeId">指定的CRM类型</param>
        /// <param name="erpTypeid">指定的工贸版类型</param>
        /// <param name="ErrMsg">错误信息</param>
        /// <param name="ErrCode">错误代码</param>
        /// <param name="type">客户类型</param>
        /// <param name="dsInterunit">过滤后的CRM客户信息</param>
        /// <returns></returns>
        private bool SynInitFromCrm(ref DbCommand sqli, ref DbCommand sqll, ref DbCommand sqlUpdate, ref DbCommand commandQuery, string crmTypeId, string erpTypeid, ref string ErrMsg, ref int ErrCode, int type, ref DataSet dsInterunit)
        {
            // flag only ever goes from false to true, so any failed check makes the caller stop.
            // The checks still all run, so the later ERP check can overwrite the "no CRM data"
            // message.
            bool flag = false;
            if (type == 1)
            {
                sqli = CrmParametersInit.CrmSyncInterunitInit(db, true, crmTypeId);
                // sqli is built by CrmSyncInterunitInit for the chosen CRM class and executed at
                // once; its rows drive the CRM-to-ERP loop.
                dsInterunit = db.ExecuteDataSet(sqli);
                // An empty result is not treated as an error (ErrCode 0); the run just has nothing
                // to do.
                if (dsInterunit == null || dsInterunit.Tables.Count == 0 || dsInterunit.Tables[0].Rows.Count == 0)
                {
                    ErrMsg = "指定的客户主分类下没有客户数据需要同步！";
                    ErrCode = 0;
                    flag = true;
                }
                // The linkman query is left with an unset InterunitTypeID parameter; the caller
                // sets it per customer and gets the default contact first.
                sqll = db.GetSqlStringCommand(@"SELECT top 1 Name, Sex, BirthDay, Job, OfficePhone, Fax, OfficeEMail, PersonEMail, 
                                                                MailAddress, Address, PostalCode, HomePhone, Description, DefaultLinkMan,MobilePhone
                                                                FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID order by DefaultLinkMan desc ");
                db.AddInParameter(sqll, "InterunitTypeID", DbType.AnsiString);
                // The caller runs this only after a successful ERP write, to mark the CRM customer
                // as synced.
                sqlUpdate = db.GetSqlStringCommand("update CRM_Interunit set updateTime=getdate() where typeid=@TypeID");
                db.AddInParameter(sqlUpdate, "TypeID", DbType.AnsiString);
            }
            else
            {
                sqli = CrmParametersInit.CrmSyncInterunitInit(db, false, crmTypeId);
                dsInterunit = db.ExecuteDataSet(sqli);
                if (dsInterunit == null || dsInterunit.Tables.Count == 0 || dsInterunit.Tables[0].Rows.Count == 0)
                {
                    ErrMsg = "指定的客户主分类下没有客户数据需要同步！";
                    ErrCode = 0;
                    flag = true;
                }
                sqll = db.GetSqlStringCommand(@"SELECT top 1 Name, Sex, BirthDay, Job, OfficePhone, Fax, OfficeEMail, PersonEMail, 
                                                                MailAddress, Address, PostalCode, HomePhone, Description, DefaultLinkMan,MobilePhone
                                                                FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID order by DefaultLinkMan desc ");
                db.AddInParameter(sqll, "InterunitTypeID", DbType.AnsiString);
                sqlUpdate = db.GetSqlStringCommand("update CRM_Interunit set updateTime=getdate() where typeid=@TypeID");
                db.AddInParameter(sqlUpdate, "TypeID", DbType.AnsiString);
            }

                // The ERP target node must exist and not be deleted; otherwise ErrCode is -1, and
                // this message replaces any "no CRM data" message set above.
                DbCommand commandQuerytypeId = erpdb.GetSqlStringCommand("select 1 from btype where typeId=@typeId and deleted=0");
                erpdb.AddInParameter(commandQuerytypeId, "typeId", DbType.AnsiString, erpTypeid);
                DataSet dsExist = erpdb.ExecuteDataSet(commandQuerytypeId);
                if (dsExist == null || dsExist.Tables.Count == 0 || dsExist.Tables[0].Rows.Count == 0)
                {
                    ErrMsg = "指定的工贸版客户节点不存在！";
                    ErrCode = -1;
                    flag = true;
                }
            // commandQuery returns at most one ERP customer whose Fullname equals the CRM name.
            // Its columns are read by name in the update branch, so they must stay in this list.
            if (type == 1)
            {
                commandQuery = erpdb.GetSqlStringCommand(@"SELECT top 1 [typeId] ,[parid] ,[leveal] ,[soncount] ,[sonnum] ,[UserCode] ,[FullName] ,[Name] ,[Area] ,[TelAndAddress] ,[PostCode] ,[Person] ,[TaxNumber] ,[BankAndAcount] 
                                                                        ,[Comment] ,[ARTotal] ,[APTotal] ,[ARTotal00] ,[APTotal00] ,[deleted] ,[Namepy] ,[Rec] ,[ParRec] ,[isclient] ,[arlimit] ,[aplimit] ,[AreaTypeID] ,[otherar] ,[otherap] ,[arsaletax] 
                                                                        ,[apbuytax] ,[preprice] ,[fax] ,[otherar00] ,[otherap00]
                                                                        ,[arsaletax00] ,[apbuytax00] ,[SendGoods] ,[SendGoods00] ,[SendGoodsJ] ,[SendGoodsJ00] ,[OrderNo] ,[LastOperaterID],[LastOperatDay] ,[RDate] ,[BankAcount],[Email],[PreApTotal00]
                                                                        ,[PreARTotal00],[PreARTotal],[PreAPTotal],[WeiWaiAPTotal00],[WeiWaiPreAPTotal00],[WeiWaiAPTotal],[WeiWaiPreAPTotal],[isWeiWai],[EtypeId] FROM [Btype] where Fullname=@Fullname");
                erpdb.AddInParameter(commandQuery, "Fullname", DbType.AnsiString);
            }
            else
            {
                commandQuery = erpdb.GetSqlStringCommand(@"SELECT top 1 [typeId] ,[parid] ,[leveal] ,[soncount] ,[sonnum] ,[UserCode] ,[FullName] ,[Name] ,[Area] ,[TelAndAddress] ,[PostCode] ,[Person] ,[TaxNumber] ,[BankAndAcount] 
                                                                        ,[Comment] ,[ARTotal] ,[APTotal] ,[ARTotal00] ,[APTotal00] ,[deleted] ,[Namepy] ,[Rec] ,[ParRec] ,[isclient] ,[arlimit] ,[aplimit] ,[AreaTypeID] ,[otherar] ,[otherap] ,[arsaletax] 
                                                                        ,[apbuytax] ,[preprice] ,[fax] ,[otherar00] ,[otherap00]
                                                                        ,[arsaletax00] ,[apbuytax00] ,[SendGoods] ,[SendGoods00] ,[SendGoodsJ] ,[SendGoodsJ00] ,[OrderNo] ,[LastOperaterID],[LastOperatDay] ,[RDate] ,[BankAcount],[Email],[PreApTotal00]
                                                                        ,[PreARTotal00],[PreARTotal],[PreAPTotal],[WeiWaiAPTotal00],[WeiWaiPreAPTotal00],[WeiWaiAPTotal],[WeiWaiPreAPTotal],[isWeiWai],[EtypeId] FROM [Btype] where Fullname=@Fullname");
                erpdb.AddInParameter(commandQuery, "Fullname", DbType.AnsiString);
            }
            // True means "stop": ErrMsg and ErrCode already describe why.
            return flag;
        }
        /// <summary>
        /// 同步请求验证
        /// </summary>
        /// <param name="sqli">CRM客户检查语句</param>
        /// <param name="sqll">CRM 联系人检查语句</param>
        /// <param name="erpsql">工贸客户查询语句</param>
        /// <param name="erpds">工贸查询后的客户</param>
        /// <param name="crmTypeid">指定的CRM类型</param>
        /// <param name="erpTypeid">指定的工贸版类型</param>
        /// <param name="ErrMsg">错误信息</param>
        /// <param name="ErrCode">错误代码</param>
        /// <returns></returns>
        private bool SynInitFromERP(ref DbCommand sqli, ref DbCommand sqll, ref DbCommand erpsql, ref DataSet erpds, ref object Classification1, object Classification2, object Classification3, object Classification4, object Classification6, object Classification7, object Classification8, string crmTypeid, string erpTypeid, ref string ErrMsg, ref int ErrCode, int type)
        {
            // As in SynInitFromCrm, every check runs and any failure sets flag; ErrMsg keeps the
            // message of the last failing check.
            bool flag = false;
            if (type == 1)
            {
                // The CRM class given by the caller must exist in CRM_InterunitStyle, or the run
                // stops with ErrCode 0.
                DbCommand querysql = db.GetSqlStringCommand("select UsetempletID from CRM_InterunitStyle where TypeID=@TypeID");
                db.AddInParameter(querysql, "TypeID", DbType.AnsiString, crmTypeid);
                if (db.ExecuteScalar(querysql) == null)
                {
                    ErrMsg = "指定的crm主分类不存在！";
                    ErrCode = 0;
                    flag = true;
                }

                // The linkman classification with the lowest SortOrder is used for every linkman
                // created during this run; it stays null if the table is empty.
                Classification1 = db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_LinkManClassification1 order by SortOrder asc");

                Classification2 = string.Empty;
                Classification3 = string.Empty;
                Classification4 = string.Empty;
                Classification6 = string.Empty;
                Classification7 = string.Empty;
                Classification8 = string.Empty;
                // Both command texts are prepared with unset parameters; the caller fills Name,
                // InterunitTypeID and name per ERP row.
                sqli = db.GetSqlStringCommand(@"select typeid from CRM_Interunit where Name=@Name");
                db.AddInParameter(sqli, "Name", DbType.AnsiString);
                sqll = db.GetSqlStringCommand(@"SELECT typeid FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID and name=@name ");
                db.AddInParameter(sqll, "InterunitTypeID", DbType.AnsiString);
                db.AddInParameter(sqll, "name", DbType.AnsiString);
            }
            else
            {
                DbCommand querysql = db.GetSqlStringCommand("select UsetempletID from CRM_InterunitStyle where TypeID=@TypeID");
                db.AddInParameter(querysql, "TypeID", DbType.AnsiString, crmTypeid);
                if (db.ExecuteScalar(querysql) == null)
                {
                    ErrMsg = "指定的crm主分类不存在！";
                    ErrCode = 0;
                    flag = true;
                }

                Classification1 = db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_LinkManClassification1 order by SortOrder asc");

                Classification2 = string.Empty;
                Classification3 = string.Empty;
                Classification4 = string.Empty;
                Classification6 = string.Empty;
                Classification7 = string.Empty;
                Classification8 = string.Empty;
                sqli = db.GetSqlStringCommand(@"select typeid from CRM_Interunit where Name=@Name");
                db.AddInParameter(sqli, "Name", DbType.AnsiString);
                sqll = db.GetSqlStringCommand(@"SELECT typeid FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID and name=@name ");
                db.AddInParameter(sqll, "InterunitTypeID", DbType.AnsiString);
                db.AddInParameter(sqll, "name", DbType.AnsiString);
            }
            // Only leaf customers (sonnum=0) that are not deleted and lie under the chosen ERP
            // node are loaded, so group nodes are never copied into CRM.
            if (type == 1)
            {
                erpsql = erpdb.GetSqlStringCommand(@"SELECT [typeId], [parid], [leveal], [soncount], [sonnum], [UserCode], [FullName], 
                            [Name], [Area], [TelAndAddress], [PostCode], [Person], [TaxNumber], [BankAndAcount], [Comment], [ARTotal], 
                            [APTotal], [ARTotal00], [APTotal00], [deleted], [Namepy], [Rec], [ParRec], [isclient], [arlimit], [aplimit], 
                            [AreaTypeID], [otherar], [otherap], [arsaletax], [apbuytax], [preprice], [fax], [otherar00], [otherap00], 
                            [arsaletax00], [apbuytax00], [SendGoods], [SendGoods00], [SendGoodsJ], [SendGoodsJ00], [OrderNo], [LastOperaterID], 
                            [LastOperatDay], [RDate], [BankAcount], [Email], [PreApTotal00], [PreARTotal00], [PreARTotal], [PreAPTotal]
                            FROM [Btype] where deleted=0 and parId like @Typeid and sonnum=0");
                // The trailing % makes the parId match a prefix match on the tree code. For
                // example "00001" becomes "00001%", which matches parid "00001" and "0000100002"
                // but not "00002".
                erpTypeid += "%";
                erpdb.AddInParameter(erpsql, "typeId", DbType.AnsiString, erpTypeid);
                // The whole ERP subtree is loaded into memory at once; the caller iterates over
                // erpds.Tables[0].
                erpds = erpdb.ExecuteDataSet(erpsql);
                if (erpds == null || erpds.Tables.Count == 0 || erpds.Tables[0].Rows.Count == 0)
                {
                    // No matching ERP rows stops the run with ErrCode 0 and replaces any earlier
                    // "CRM class missing" message.
                    ErrMsg = "指定工贸版点下没有数据！";
                    ErrCode = 0;
                    flag = true;
                }
            }
            else
            {
                // As for type 1, this query for type 2 excludes deleted accounting records.
                erpsql = erpdb.GetSqlStringCommand(@"SELECT [typeId], [parid], [leveal], [soncount], [sonnum], [UserCode], [FullName], 
                            [Name], [Area], [TelAndAddress], [PostCode], [Person], [TaxNumber], [BankAndAcount], [Comment], [ARTotal], 
                            [APTotal], [ARTotal00], [APTotal00], [deleted], [Namepy], [Rec], [ParRec], [isclient], [arlimit], [aplimit], 
                            [AreaTypeID], [otherar], [otherap], [arsaletax], [apbuytax], [preprice], [fax], [otherar00], [otherap00], 
                            [arsaletax00], [apbuytax00], [SendGoods], [SendGoods00], [SendGoodsJ], [SendGoodsJ00], [OrderNo], [LastOperaterID], 
                            [LastOperatDay], [RDate], [BankAcount], [Email], [PreApTotal00], [PreARTotal00], [PreARTotal], [PreAPTotal]
                            FROM [Btype] where deleted=0 and  parId like @Typeid and sonnum=0");
                // Same prefix pattern as the type 1 branch.
                erpTypeid += "%";
                erpdb.AddInParameter(erpsql, "typeId", DbType.AnsiString, erpTypeid);
                erpds = erpdb.ExecuteDataSet(erpsql);
                if (erpds == null || erpds.Tables.Count == 0 || erpds.Tables[0].Rows.Count == 0)
                {
                    ErrMsg = "指定工贸版本下没有数据！";
                    ErrCode = 0;
                    flag = true;
                }
            }
            // True means the caller returns at once with the message set here.
            return flag;
        }
        #endregion

        /// <summary>
        /// Returns true only when the ERP database has the T_GBL_SysdataCW user table and a
        /// 'versionno' entry. errMsg then carries the version in upper case; otherwise it explains
        /// the failure.
        /// </summary>
        public bool ProductVerIsOK(out string errMsg)
        {
            errMsg = "";
            // A null scalar means the table is absent, which is taken as "not an ERP database of
            // the expected kind".
            object tableExists = erpdb.ExecuteScalar(CommandType.Text, @"select 1 from dbo.sysobjects where id = object_id(N'[dbo].[T_GBL_SysdataCW]') and OBJECTPROPERTY(id, N'IsUserTable') = 1");
            if (tableExists == null)
            {
                errMsg = "连接的数据库错误，请选择正确的工贸数据库!";
                return false;
            }
            else
            {
                try
                {
                    // A missing 'versionno' row gets the same wrong-database message as a missing
                    // table.
                    object versionNo = erpdb.ExecuteScalar(CommandType.Text, "select subValue from T_GBL_SysdataCW where subname='versionno'");
                    if (versionNo == null)
                    {
                        errMsg = "连接的数据库错误，请选择正确的工贸数据库!";
                        return false;
                    }
                    else
                    {
                        // The direct string cast throws if subValue is DBNull or not text; that
                        // exception is caught below and reported as an error.
                        string subvalue = (string)versionNo;
                        errMsg = string.Format("当前程序版本号为：{0}", subvalue.ToUpper());
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception, including a failed query, returns false with its message
                    // instead of throwing.
                    errMsg = string.Format("发生错误：{0}", ex.Message);

                    return false;

                }
            }
        }
    }
}
