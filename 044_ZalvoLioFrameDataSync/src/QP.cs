/*
 * Copies customer records, each with up to two contact people (linkmen), between a CRM SQL Server
 * database (db, CRM_* tables) and a second database (erpdb) whose customers live in the btype
 * table. Synchronization is the entry point: it picks a direction, lets SynInitFromCrm or
 * SynInitFromERP build the shared commands and load the source rows through ref parameters, then
 * walks those rows and inserts or updates each one on the other side. Per-row failures are
 * collected in a StringBuilder and folded into errMsg and errCode at the end, so one bad row does
 * not stop the rest. ProductVerIsOK checks that erpdb is the expected kind of database and reads
 * its version, and GetPYString with GetPYChar turn text into a one-letter-per-character code
 * through GB2312 byte ranges.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;
using System.Data;
using System.Data.Common;
using Utility = ZalvoLio.Frame.DataSync.Utility;
using ZalvoLio.Frame.Common;

namespace ZalvoLio.Frame.DataSync
{
    /// <summary>
    /// Implements IDataSync over two SQL Server connections; the commands and datasets built during
    /// a sync live only in that call's locals, so the two Database fields are the only state shared
    /// between calls.
    /// </summary>
    public class QP : IDataSync
    {
        /// <summary>
        /// db serves the CRM_* tables and the CRM procedures; erpdb serves btype, sysdata and the
        /// Gp_* procedures. Each statement picks its connection explicitly, so moving a query to
        /// the other field points it at the wrong schema.
        /// </summary>
        private Database db, erpdb ;
        /// <summary>
        /// Both connection strings go straight to SqlDatabase and nothing is opened here;
        /// connection problems only surface when the first command runs.
        /// </summary>
        public QP(String crmconstr, string erpconstr)
        {
            db = new SqlDatabase(crmconstr);
            this.erpdb = new SqlDatabase(erpconstr);
        }

        /// <summary>
        /// Runs one sync pass and reports through errMsg and errCode rather than throwing for
        /// per-row failures. direction 0 pushes CRM customers into btype; direction 1 pulls btype
        /// customers into CRM. strObject is compared after ToLower, so it must not be null:
        /// "interunit" is handled in both directions, "isingle" only in direction 0, and any other
        /// value gets the unsupported-type message. errCode stays 0 unless a preparation check sets
        /// it or at least one row fails.
        /// </summary>
        public void Synchronization(int direction, string crmTypeId, string erpTypeid, string strObject, string dept, out string errMsg, out int errCode, int isSyncVip = 0)
        {
            // errCode starts at 0 and changes only when a preparation helper sets it or the error
            // summary at the end sets -1.
            errCode = 0;
            // errMsg keeps a {0} placeholder until the final string.Format fills it with the
            // object label. Any message assigned later must either keep {0} or contain no
            // unescaped braces at all.
            switch (direction)
            {
                // Only 0 selects the CRM-to-btype wording; every other value, including ones the
                // inner switch does not handle, gets the reverse wording.
                case 0:
                    errMsg = "从CRM到汽配{0}同步完成";
                    break;
                default:
                    errMsg = "从汽配到CRM{0}同步完成";
                    break;
            }
            // An empty or whitespace dept falls back to "001"; dept is only used when building the
            // CRM add-customer command in direction 1.
            if (String.IsNullOrWhiteSpace(dept))
            {
                dept = "001";
            }
            // Collects one line per failed row; whether it is empty after the loops decides if the
            // summary message and errCode -1 replace the success text.
            StringBuilder sbErrors = new StringBuilder();
            // These commands are created by the SynInit helpers through ref parameters, so the
            // same local holds different queries per direction: in direction 1, commandExist
            // receives the CRM linkman lookup by customer and name, while in direction 0 it is the
            // btype lookup by Fullname.
            DbCommand sql = null;
            DbCommand erpsql = null;
            DbCommand sqll = null;
            DbCommand crmLinkManModify = null;
            DbCommand crmInterunitModify = null;
            DbCommand sqlUpdate = null;
            DbCommand crmInterunitAdd = null;
            DbCommand commandExist = null;
            DataSet dsInterunit = null;
            DataSet dsLinkman = null;
            DataSet dsErpClients = null;
            DataSet erpds = null;

            // Only Classification1 is passed by ref to SynInitFromERP, so it is the only one
            // filled for this method; the others are passed by value and stay null here.
            object Classification1 = null;
            object Classification2 = null;
            object Classification3 = null;
            object Classification4 = null;
            object Classification6 = null;
            object Classification7 = null;
            object Classification8 = null;
            // interunitid holds the CRM customer TypeID found by name, or the id returned by the
            // add procedure; defaultLinkMan holds the TypeID of a matching CRM linkman, or null
            // when there is none.
            object interunitid = null;
            object defaultLinkMan = null;
            int ret;
            // strMsg is the label substituted for {0} in the final message; it stays empty for
            // unsupported types, whose message has no placeholder.
            string strMsg = string.Empty;

            // objectType is reused below as a scratch variable for lower-cased parameter names, so
            // after the first parameter loop it no longer holds the object type; later checks call
            // strObject.ToLower() again for that reason.
            string objectType = strObject.ToLower();
            // "isingle" passes this check in both directions, but only direction 0 acts on it.
            if (objectType == "interunit" || objectType == "isingle")
            {
                strMsg = "客户";
                switch (direction)
                {
                    case 0:
                        //从CRM到汽配同步客户

                        int type = strObject.ToLower() == "interunit"?2:1;
                        // type 2 for "interunit" and 1 for "isingle" selects which CRM query
                        // SynInitFromCrm runs. A true result means a preparation check failed and
                        // errMsg and errCode already hold its message, so the method returns
                        // before any write and before the final string.Format.
                        if (SynInitFromCrm(ref sql, ref sqll, ref sqlUpdate, ref commandExist, crmTypeId, erpTypeid, ref errMsg, ref errCode, type, ref dsInterunit))
                        {
                            return;
                        }

                        // Gp_InsertB's parameters are discovered from the server after an explicit
                        // ReturnValue parameter is added, so the procedure's status can be read
                        // back after each insert. The command is built once and reused for every
                        // row; each row only overwrites the values it sets by name below.
                        DbCommand erpInsertCommand = erpdb.GetStoredProcCommand("Gp_InsertB");
                        erpdb.AddParameter(erpInsertCommand, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Default, DBNull.Value);
                        erpdb.DiscoverParameters(erpInsertCommand);
                        // True when the target btype node id starts with "00001"; the result is
                        // sent as @client on every insert of this call.
                        bool isClienttype = erpTypeid.StartsWith("00001");
                        // Gives every non-Output parameter a default so the procedure receives a
                        // value even for columns the row loop never sets. Strings get empty text,
                        // counters and limits integer 0, prices the text "0", and anything not
                        // listed DBNull.
                        foreach (DbParameter p in erpInsertCommand.Parameters)
                        {
                            if (p.Direction != ParameterDirection.Output)
                            {
                                // Matching on the lower-cased name makes the switch independent of
                                // how the server spells the parameter: "@ParId" and "@parid" both
                                // hit the same case.
                                objectType = p.ParameterName.ToLower();
                                switch (objectType)
                                {
                                    case "@parid":
                                        p.Value = erpTypeid;
                                        break;
                                    case "@dbname":
                                        p.Value = "btype";
                                        break;
                                    case "@client":
                                        p.Value = isClienttype;
                                        break;
                                    case "@limitdate":
                                        // @limitdate is set once, before the loop, so every
                                        // customer inserted in this call gets the same timestamp.
                                        p.Value = DateTime.Now;
                                        break;
                                    case "@createdate":
                                        // CreateDate is sent as the current culture's short date
                                        // text rather than a DateTime; the update path uses the
                                        // same format.
                                        p.Value = DateTime.Now.ToShortDateString();
                                        break;
                                    case "@price":
                                    case "@buyprice":
                                        p.Value = "0";
                                        break;
                                    case "@name":
                                    case "@area":
                                    case "@person":
                                    case "@tel2":
                                    case "@tel3":
                                    case "@bank":
                                    case "@pycode":
                                    case "@areatypeid":
                                    case "@etypeid":
                                    case "@consignee":
                                    case "@consigneetel":
                                    case "@consigneeaddress":
                                    case "@linkmanpycode1":
                                    case "@linkmanpycode2":
                                    case "@papers":
                                        p.Value = string.Empty;
                                        break;
                                    case "@artotal00":
                                    case "@aptotal00":
                                    case "@ifstype":
                                    case "@arlimit":
                                    case "@arlimittime":
                                    case "@paymentltime":
                                        p.Value = 0;
                                        break;
                                    default:
                                        p.Value = DBNull.Value;
                                        break;
                                }
                                if (p.Value == null)
                                {
                                    p.Value = DBNull.Value;
                                }
                            }
                        }
                        // Gp_UpdateB is prepared the same way with fewer defaults, because most of
                        // its parameters are filled per row from the CRM row or from the existing
                        // btype row; any parameter the row loop does not set keeps the DBNull
                        // default.
                        DbCommand erpUpdateCommand = erpdb.GetStoredProcCommand("Gp_UpdateB");
                        erpdb.AddParameter(erpUpdateCommand, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Default, DBNull.Value);
                        erpdb.DiscoverParameters(erpUpdateCommand);
                        foreach (DbParameter p in erpUpdateCommand.Parameters)
                        {
                            if (p.Direction != ParameterDirection.Output)
                            {
                                objectType = p.ParameterName.ToLower();
                                switch (objectType)
                                {
                                    case "@etypeid":
                                    case "@linkmanpycode1":
                                    case "@linkmanpycode2":
                                    case "@consignee":
                                    case "@consigneetel":
                                    case "@consigneeaddress":
                                    case "@papers":
                                        p.Value = string.Empty;
                                        break;
                                    case "@ifstype":
                                        p.Value = 0;
                                        break;
                                    case "@buyprice":
                                        p.Value = "0";
                                        break;
                                    case "@limitdate":
                                        p.Value = DateTime.Now;
                                        break;
                                    default:
                                        p.Value = DBNull.Value;
                                        break;
                                }
                                if (p.Value == null)
                                {
                                    p.Value = DBNull.Value;
                                }
                            }
                        }
                        // One pass per CRM customer row. The linkman query returns at most two
                        // rows ordered by DefaultLinkMan descending, so the row with the highest
                        // DefaultLinkMan value becomes linkman 1. LinkmanNum records how many CRM
                        // linkmen were found (0, 1 or 2) and later decides how much of an existing
                        // btype record's linkman data is kept.
                        foreach (DataRow dr in dsInterunit.Tables[0].Rows)
                        {
                            db.SetParameterValue(sqll, "InterunitTypeID", dr["TypeID"]);
                            // The linkman query runs once per customer, so each CRM row costs a
                            // linkman read, a btype lookup and one write.
                            dsLinkman = db.ExecuteDataSet(sqll);
                            object Name = "", Sex = false, BirthDay = null, Job = "", PostalCode = "", MobilePhone = "", OfficeEMail = "", Address = "", HomePhone = "", tempDescription = "", LinkCall = "";
                            object Name2 = "", Sex2 = false, BirthDay2 = null, Job2 = "", PostalCode2 = "", HomePhone2 = "", OfficeEMail2 = "", Address2 = "", MobilePhone2 = "", tempDescription2 = "", LinkCall2 = "";
                            int LinkmanNum = 0;
                            if (dsLinkman != null && dsLinkman.Tables.Count != 0 && dsLinkman.Tables[0].Rows.Count != 0)
                            {
                                // With two or more rows both slots are filled from CRM; the
                                // query's top 2 means a third row never arrives.
                                if (dsLinkman.Tables[0].Rows.Count > 1)
                                {
                                    DataRow dtrLinkman = dsLinkman.Tables[0].Rows[0];
                                    Name = FunCommon.GetByteString(dtrLinkman["name"], 50);
                                    // Sex becomes a boolean that is true only for the exact text
                                    // "Male"; "FeMale", empty or any other text gives false.
                                    Sex = Utility.ConvertToStr(dtrLinkman["Sex"]) == "Male";
                                    BirthDay = Utility.ConvertToDateTime(dtrLinkman["BirthDay"]);
                                    Job = FunCommon.GetByteString(dtrLinkman["Job"], 50);
                                    PostalCode = Utility.ConvertToStr(dtrLinkman["PostalCode"]);
                                    LinkCall = string.Empty;
                                    // The variable MobilePhone receives the CRM OfficePhone column
                                    // and HomePhone receives the CRM MobilePhone column; the
                                    // writes below send MobilePhone to LinkTel1 and HomePhone to
                                    // LinkMobile1, so office phone lands in LinkTel1 and mobile
                                    // phone in LinkMobile1.
                                    MobilePhone = FunCommon.GetByteString(dtrLinkman["OfficePhone"], 50);
                                    HomePhone = FunCommon.GetByteString(dtrLinkman["MobilePhone"], 50);
                                    OfficeEMail = FunCommon.GetByteString(dtrLinkman["OfficeEMail"], 50);
                                    Address = FunCommon.GetByteString(dtrLinkman["Address"], 50);
                                    tempDescription = FunCommon.GetByteString(dtrLinkman["Description"], 256);

                                    // The second linkman goes through exactly the same conversions
                                    // and column pairing as the first.
                                    DataRow dtrLinkman2 = dsLinkman.Tables[0].Rows[1];
                                    Name2 = FunCommon.GetByteString(dtrLinkman2["name"], 50);
                                    Sex2 = Utility.ConvertToStr(dtrLinkman2["Sex"]) == "Male";
                                    BirthDay2 = Utility.ConvertToDateTime(dtrLinkman2["BirthDay"]);
                                    Job2 = FunCommon.GetByteString(dtrLinkman2["Job"], 50);
                                    PostalCode2 = Utility.ConvertToStr(dtrLinkman2["PostalCode"]);
                                    LinkCall2 = string.Empty;
                                    MobilePhone2 = FunCommon.GetByteString(dtrLinkman2["OfficePhone"], 50);
                                    HomePhone2 = FunCommon.GetByteString(dtrLinkman2["MobilePhone"], 50);
                                    OfficeEMail2 = FunCommon.GetByteString(dtrLinkman2["OfficeEMail"], 50);
                                    Address2 = FunCommon.GetByteString(dtrLinkman2["Address"], 50);
                                    tempDescription2 = FunCommon.GetByteString(dtrLinkman2["Description"], 256);
                                    LinkmanNum = 2;
                                }
                                else
                                {
                                    DataRow dtrLinkman = dsLinkman.Tables[0].Rows[0];
                                    Name = FunCommon.GetByteString(dtrLinkman["name"], 50);
                                    Sex = Utility.ConvertToStr(dtrLinkman["Sex"]) == "Male";
                                    BirthDay = Utility.ConvertToDateTime(dtrLinkman["BirthDay"]);
                                    Job = FunCommon.GetByteString(dtrLinkman["Job"], 50);
                                    PostalCode = dtrLinkman["PostalCode"];
                                    LinkCall = string.Empty;
                                    MobilePhone = FunCommon.GetByteString(dtrLinkman["OfficePhone"], 50);
                                    HomePhone = FunCommon.GetByteString(dtrLinkman["MobilePhone"], 50);
                                    OfficeEMail = FunCommon.GetByteString(dtrLinkman["OfficeEMail"], 50);
                                    Address = FunCommon.GetByteString(dtrLinkman["Address"], 50);
                                    tempDescription = FunCommon.GetByteString(dtrLinkman["Description"], 256);

                                    // With a single CRM linkman, slot 2 is blanked and its
                                    // birthday set to 1900-01-01, so the procedure receives a
                                    // concrete date instead of the null the variable started with.
                                    Name2 = string.Empty;
                                    Sex2 = false;
                                    BirthDay2 = new DateTime(1900, 01, 01);
                                    Job2 = string.Empty;
                                    PostalCode2 = string.Empty;
                                    LinkCall2 = string.Empty;
                                    HomePhone2 = string.Empty;
                                    MobilePhone2 = string.Empty;
                                    OfficeEMail2 = string.Empty;
                                    Address2 = string.Empty;
                                    tempDescription2 = string.Empty;
                                    PostalCode2 = string.Empty;
                                    Job2 = string.Empty;
                                    LinkmanNum = 1;
                                }
                            }
                            else
                            {
                                // No CRM linkman: both slots get blanks and 1900-01-01 birthdays.
                                // A new btype record is inserted with these blanks, while for an
                                // existing one LinkmanNum 0 makes the update path reload both
                                // slots from btype, so its linkmen are kept.
                                LinkmanNum = 0;
                                PostalCode = string.Empty;
                                Job = string.Empty;
                                Name = string.Empty;
                                Sex = false;
                                BirthDay = new DateTime(1900,1,1);
                                LinkCall = string.Empty;
                                HomePhone = string.Empty;
                                MobilePhone = string.Empty;
                                OfficeEMail = string.Empty;
                                Address = string.Empty;
                                tempDescription = string.Empty;
                                Name2 = string.Empty;
                                Sex2 = false;
                                BirthDay2 = new DateTime(1900, 1, 1);
                                Job2 = string.Empty;
                                PostalCode2 = string.Empty;
                                LinkCall2 = string.Empty;
                                HomePhone2 = string.Empty;
                                MobilePhone2 = string.Empty;
                                OfficeEMail2 = string.Empty;
                                Address2 = string.Empty;
                                tempDescription2 = string.Empty;
                            }
                            // Matches btype by full name only (top 1, deleted=0), not by code, so
                            // CRM customers sharing a name resolve to the same btype record.
                            // Tables[0] is read without a table-count check, so the query must
                            // return a result set.
                            erpdb.SetParameterValue(commandExist, "Fullname", dr["name"]);
                            dsErpClients = erpdb.ExecuteDataSet(commandExist);
                            // Zero matches selects insert; one or more selects an update of the
                            // first row returned.
                            if (dsErpClients.Tables[0].Rows.Count == 0)
                            {
                                // Insert path: each CRM column passes through
                                // FunCommon.GetByteString with its own limit (26 for UserCode, 66
                                // for name and address, 10 for postcode, 20 for tax number, 250
                                // for comment, 50 for the rest) before being set on the shared
                                // command.
                                erpdb.SetParameterValue(erpInsertCommand, "UserCode", FunCommon.GetByteString(dr["SerialNumber"], 26));
                                erpdb.SetParameterValue(erpInsertCommand, "FullName", FunCommon.GetByteString(dr["Name"], 66));
                                erpdb.SetParameterValue(erpInsertCommand, "TelAndAddress", FunCommon.GetByteString(dr["FullAddress"], 66));
                                erpdb.SetParameterValue(erpInsertCommand, "PostCode", FunCommon.GetByteString(dr["Field5"], 10));
                                erpdb.SetParameterValue(erpInsertCommand, "TaxNumber", FunCommon.GetByteString(dr["Field3"], 20));
                                erpdb.SetParameterValue(erpInsertCommand, "Comment", FunCommon.GetByteString(dr["Description"], 250));
                                erpdb.SetParameterValue(erpInsertCommand, "Tel1", FunCommon.GetByteString(dr["TelePhone"], 50));
                                erpdb.SetParameterValue(erpInsertCommand, "WWW", FunCommon.GetByteString(dr["Field4"], 50));
                                erpdb.SetParameterValue(erpInsertCommand, "Email", FunCommon.GetByteString(dr["Email"], 50));
                                erpdb.SetParameterValue(erpInsertCommand, "Fax", FunCommon.GetByteString(dr["Fax"], 50));
                                erpdb.SetParameterValue(erpInsertCommand, "BankName", FunCommon.GetByteString(dr["Field6"], 50));
                                // On insert, bankandacount comes from the CRM Field2 column; the
                                // update path instead sends back BankAndAcount from the existing
                                // btype row.
                                erpdb.SetParameterValue(erpInsertCommand, "bankandacount", FunCommon.GetByteString(dr["Field2"], 50));

                                // The slot values are the ones prepared above, which are blanks
                                // with a 1900-01-01 birthday when the CRM customer has fewer than
                                // two linkmen.
                                erpdb.SetParameterValue(erpInsertCommand, "LinkMan1", Name);
                                erpdb.SetParameterValue(erpInsertCommand, "LinkSex1", Sex);
                                erpdb.SetParameterValue(erpInsertCommand, "LinkBirthDay1", BirthDay);
                                erpdb.SetParameterValue(erpInsertCommand, "LinkJob1", Job);
                                // LinkCall1 and LinkCall2 are sent empty on insert; on update they
                                // are copied back from btype, since the CRM linkman query has no
                                // such column.
                                erpdb.SetParameterValue(erpInsertCommand, "LinkCall1", "");
                                erpdb.SetParameterValue(erpInsertCommand, "LinkTel1", MobilePhone);
                                erpdb.SetParameterValue(erpInsertCommand, "LinkMobile1", HomePhone);
                                erpdb.SetParameterValue(erpInsertCommand, "LinkEmail1", OfficeEMail);
                                erpdb.SetParameterValue(erpInsertCommand, "LinkPost1", PostalCode);
                                erpdb.SetParameterValue(erpInsertCommand, "LinkAddress1", Address);
                                erpdb.SetParameterValue(erpInsertCommand, "LinkComment1", tempDescription);


                                erpdb.SetParameterValue(erpInsertCommand, "LinkMan2", Name2);
                                erpdb.SetParameterValue(erpInsertCommand, "LinkSex2", Sex2);
                                erpdb.SetParameterValue(erpInsertCommand, "LinkBirthDay2", BirthDay2);
                                erpdb.SetParameterValue(erpInsertCommand, "LinkJob2", Job2);
                                erpdb.SetParameterValue(erpInsertCommand, "LinkCall2", "");
                                erpdb.SetParameterValue(erpInsertCommand, "LinkTel2", MobilePhone2);
                                erpdb.SetParameterValue(erpInsertCommand, "LinkMobile2", HomePhone2);
                                erpdb.SetParameterValue(erpInsertCommand, "LinkEMail2", OfficeEMail2);
                                erpdb.SetParameterValue(erpInsertCommand, "LinkPost2", PostalCode2);
                                erpdb.SetParameterValue(erpInsertCommand, "LinkAddress2", Address2);
                                erpdb.SetParameterValue(erpInsertCommand, "LinkComment2", tempDescription2);
                                // The procedure's status decides the outcome: 0 stamps
                                // CRM_Interunit.updateTime for this customer through sqlUpdate,
                                // any other code records only the customer name. An exception from
                                // either database, including from the stamp, is caught per row, so
                                // the loop goes on with the next customer.
                                try
                                {
                                    erpdb.ExecuteNonQuery(erpInsertCommand);
                                    ret = System.Convert.ToInt32(erpdb.GetParameterValue(erpInsertCommand, "ReturnValue"));
                                    if (ret != 0)//失败
                                    {
                                        sbErrors.AppendLine(string.Format("【{0}】", dr["name"].ToString()));
                                    }
                                    else
                                    {
                                        // sqlUpdate is keyed by the CRM row's TypeID, so
                                        // updateTime changes only for customers whose btype write
                                        // returned 0.
                                        db.SetParameterValue(sqlUpdate, "TypeID", dr["TypeID"]);
                                        db.ExecuteNonQuery(sqlUpdate);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    sbErrors.AppendLine(string.Format("从汽配3S到汽配同步客户【{0}】发生错误：{1}！", dr["name"].ToString(), ex.Message));
                                }
                                continue;
                            }
                            else
                            {
                                // Update path: only the first matching btype row is used, and its
                                // LinkCall values are always kept.
                                DataRow dtrErp = dsErpClients.Tables[0].Rows[0];
                                LinkCall = dtrErp["LinkCall1"]; 
                                LinkCall2 = dtrErp["LinkCall2"];
                                // How much btype linkman data survives depends on LinkmanNum: 0
                                // reloads both slots from btype, 1 reloads only slot 2 so the
                                // single CRM linkman replaces slot 1, and 2 overwrites both slots
                                // with CRM data. Example: a CRM customer with one linkman,
                                // updating a btype record that has two, keeps btype's second
                                // linkman.
                                if (LinkmanNum == 0)
                                {
                                    Name = dtrErp["LinkMan1"];
                                    Sex = dtrErp["LinkSex1"];
                                    BirthDay = dtrErp["LinkBirthDay1"];
                                    Job = dtrErp["LinkJob1"];
                                    PostalCode = dtrErp["LinkPost1"];
                                    MobilePhone = dtrErp["LinkTel1"];
                                    HomePhone = dtrErp["LinkMobile1"];
                                    OfficeEMail = dtrErp["LinkEMail1"];
                                    Address = dtrErp["LinkAddress1"];
                                    tempDescription = dtrErp["LinkComment1"];

                                    Name2 = dtrErp["LinkMan2"];
                                    Sex2 = dtrErp["LinkSex2"];
                                    BirthDay2 = dtrErp["LinkBirthDay2"];
                                    Job2 = dtrErp["LinkJob2"];
                                    PostalCode2 = dtrErp["LinkPost2"];
                                    MobilePhone2 = dtrErp["LinkTel2"];
                                    HomePhone2 = dtrErp["LinkMobile2"];
                                    OfficeEMail2 = dtrErp["LinkEMail2"];
                                    Address2 = dtrErp["LinkAddress2"];
                                    tempDescription2 = dtrErp["LinkComment2"];
                                }
                                else
                                {
                                    if (LinkmanNum == 1)
                                    {

                                        Name2 = dtrErp["LinkMan2"];
                                        Sex2 = dtrErp["LinkSex2"];
                                        BirthDay2 = dtrErp["LinkBirthDay2"];
                                        Job2 = dtrErp["LinkJob2"];
                                        PostalCode2 = dtrErp["LinkPost2"];
                                        MobilePhone2 = dtrErp["LinkTel2"];
                                        HomePhone2 = dtrErp["LinkMobile2"];
                                        OfficeEMail2 = dtrErp["LinkEMail2"];
                                        Address2 = dtrErp["LinkAddress2"];
                                        tempDescription2 = dtrErp["LinkComment2"];
                                    }
                                }
                                // Reading TypeID is wrapped so a failure falls back to an empty
                                // TypeID instead of aborting the whole sync.
                                try
                                {
                                    erpdb.SetParameterValue(erpUpdateCommand, "TypeID", dtrErp["TypeID"]);
                                }
                                catch (Exception)
                                {
                                    erpdb.SetParameterValue(erpUpdateCommand, "TypeID", string.Empty);
                                }
                                // Unlike the insert path, CRM values go in straight from the row,
                                // without GetByteString.
                                erpdb.SetParameterValue(erpUpdateCommand, "UserCode", dr["SerialNumber"]);
                                erpdb.SetParameterValue(erpUpdateCommand, "FullName", dr["Name"]);
                                erpdb.SetParameterValue(erpUpdateCommand, "TelAndAddress", dr["FullAddress"]);
                                erpdb.SetParameterValue(erpUpdateCommand, "PostCode", dr["Field5"]);
                                erpdb.SetParameterValue(erpUpdateCommand, "TaxNumber", dr["Field3"]);
                                erpdb.SetParameterValue(erpUpdateCommand, "Comment", dr["Description"]);
                                erpdb.SetParameterValue(erpUpdateCommand, "Tel1", dr["TelePhone"]);
                                erpdb.SetParameterValue(erpUpdateCommand, "WWW", dr["Field4"]);
                                erpdb.SetParameterValue(erpUpdateCommand, "Email", dr["Email"]);
                                erpdb.SetParameterValue(erpUpdateCommand, "Fax", dr["Fax"]);
                                erpdb.SetParameterValue(erpUpdateCommand, "BankName", dr["Field6"]);

                                // These btype-only fields are passed back from the current btype
                                // row, so the update procedure receives their existing values;
                                // only the CRM-owned columns above and the linkman slots below
                                // take new data.
                                erpdb.SetParameterValue(erpUpdateCommand, "Name", dtrErp["Name"]);
                                erpdb.SetParameterValue(erpUpdateCommand, "Area", dtrErp["Area"]);
                                erpdb.SetParameterValue(erpUpdateCommand, "Person", dtrErp["Person"]);
                                erpdb.SetParameterValue(erpUpdateCommand, "Tel2", dtrErp["Tel2"]);
                                erpdb.SetParameterValue(erpUpdateCommand, "Tel3", dtrErp["Tel3"]);
                                erpdb.SetParameterValue(erpUpdateCommand, "Bank", dtrErp["Bank"]);
                                // CreateDate keeps the existing btype date when its text form is
                                // non-empty, reformatted as the current culture's short date;
                                // DBNull gives empty text, so a missing date falls back to today.
                                // Example: a null CreateDate is sent as today's short date.
                                string dtime = DateTime.Now.ToShortDateString();
                                if(!string.IsNullOrEmpty(dtrErp["CreateDate"].ToString()))
                                {
                                    dtime = Convert.ToDateTime(dtrErp["CreateDate"]).ToShortDateString();
                                }
                                erpdb.SetParameterValue(erpUpdateCommand, "CreateDate", dtime);
                                erpdb.SetParameterValue(erpUpdateCommand, "PyCode", dtrErp["PyCode"]);
                                erpdb.SetParameterValue(erpUpdateCommand, "Price", dtrErp["Price"]);
                                erpdb.SetParameterValue(erpUpdateCommand, "AreaTypeID", dtrErp["AreaTypeID"]);
                                erpdb.SetParameterValue(erpUpdateCommand, "Client", dtrErp["Client"]);
                                erpdb.SetParameterValue(erpUpdateCommand, "ARTotal00", dtrErp["ARTotal00"]);
                                erpdb.SetParameterValue(erpUpdateCommand, "APTotal00", dtrErp["APTotal00"]);
                                erpdb.SetParameterValue(erpUpdateCommand, "ARLimit", dtrErp["ARLimit"]);
                                erpdb.SetParameterValue(erpUpdateCommand, "ARLimitTime", dtrErp["ARLimitTime"]);
                                erpdb.SetParameterValue(erpUpdateCommand, "paymentLTime", dtrErp["paymentLTime"]);
                                erpdb.SetParameterValue(erpUpdateCommand, "SaleZekou", dtrErp["SaleZekou"]);
                                erpdb.SetParameterValue(erpUpdateCommand, "BuyZekou", dtrErp["BuyZekou"]);
                                erpdb.SetParameterValue(erpUpdateCommand, "bankandacount", dtrErp["BankAndAcount"]);

                                // The slot values here are the mix chosen by LinkmanNum: CRM data
                                // where CRM has a linkman for that slot, btype data otherwise.
                                erpdb.SetParameterValue(erpUpdateCommand, "LinkMan1", Name);
                                erpdb.SetParameterValue(erpUpdateCommand, "LinkSex1", Sex);
                                erpdb.SetParameterValue(erpUpdateCommand, "LinkBirthDay1", BirthDay);
                                erpdb.SetParameterValue(erpUpdateCommand, "LinkJob1", Job);
                                erpdb.SetParameterValue(erpUpdateCommand, "LinkCall1", LinkCall);
                                erpdb.SetParameterValue(erpUpdateCommand, "LinkTel1", MobilePhone);
                                erpdb.SetParameterValue(erpUpdateCommand, "LinkMobile1", HomePhone);
                                erpdb.SetParameterValue(erpUpdateCommand, "LinkEMail1", OfficeEMail);
                                erpdb.SetParameterValue(erpUpdateCommand, "LinkPost1", PostalCode);
                                erpdb.SetParameterValue(erpUpdateCommand, "LinkAddress1", Address);
                                erpdb.SetParameterValue(erpUpdateCommand, "LinkComment1", tempDescription);


                                erpdb.SetParameterValue(erpUpdateCommand, "LinkMan2", Name2);
                                erpdb.SetParameterValue(erpUpdateCommand, "LinkSex2", Sex2);
                                erpdb.SetParameterValue(erpUpdateCommand, "LinkBirthDay2", BirthDay2);
                                erpdb.SetParameterValue(erpUpdateCommand, "LinkJob2", Job2);
                                erpdb.SetParameterValue(erpUpdateCommand, "LinkCall2", LinkCall2);
                                erpdb.SetParameterValue(erpUpdateCommand, "LinkTel2", MobilePhone2);
                                erpdb.SetParameterValue(erpUpdateCommand, "LinkMobile2", HomePhone2);
                                erpdb.SetParameterValue(erpUpdateCommand, "LinkEMail2", OfficeEMail2);
                                erpdb.SetParameterValue(erpUpdateCommand, "LinkPost2", PostalCode2);
                                erpdb.SetParameterValue(erpUpdateCommand, "LinkAddress2", Address2);
                                erpdb.SetParameterValue(erpUpdateCommand, "LinkComment2", tempDescription2);

                                // Same status handling as the insert: 0 stamps the CRM row's
                                // updateTime, other codes record the name, and exceptions are
                                // recorded with their message.
                                try
                                {
                                    erpdb.ExecuteNonQuery(erpUpdateCommand);
                                    ret = System.Convert.ToInt32(erpdb.GetParameterValue(erpUpdateCommand, "ReturnValue"));
                                    if (ret != 0)//失败
                                    {
                                        sbErrors.AppendLine(string.Format("【{0}】", dr["name"].ToString()));
                                    }
                                    else
                                    {
                                        db.SetParameterValue(sqlUpdate, "TypeID", dr["TypeID"]);
                                        db.ExecuteNonQuery(sqlUpdate);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    sbErrors.AppendLine(string.Format("从汽配3S到汽配同步客户【{0}】发生错误：{1}！", dr["name"].ToString(), ex.Message));
                                }
                            }
                        }
                        break;
                    // Direction 1 only handles "interunit"; for "isingle" no rows are touched and
                    // the default completion message is returned with errCode 0.
                    case 1:
                        if (strObject.ToLower() == "interunit")                       //从汽配到CRM同步客户信息
                        {
                            // SynInitFromERP fills sql with the CRM customer lookup by name,
                            // commandExist with the CRM linkman lookup by customer and name, erpds
                            // with the btype rows to import, and Classification1 with a linkman
                            // classification id. A true result means a check failed and errMsg and
                            // errCode already describe it.
                            if (SynInitFromERP(ref sql, ref commandExist, ref erpsql, ref erpds, ref Classification1, Classification2, Classification3, Classification4, Classification6, Classification7, Classification8, crmTypeId, erpTypeid, ref errMsg, ref errCode, 1))
                            {
                                return;
                            }
                            // The CRM add and modify commands are built by CrmParametersInit once
                            // per call and reused for every row; dept and crmTypeId go into the
                            // add-customer command, Classification1 into the add-linkman command.
                            // sqll is reassigned here and from now on is the add-linkman command,
                            // not a query.
                            crmInterunitAdd = CrmParametersInit.CrmInterunitAddInit(db, dept, crmTypeId);//添加客户
                            sqll = CrmParametersInit.CrmLinkManAddInit(db, Classification1);
                            crmInterunitModify = CrmParametersInit.CrmInterunitModifyInit(db);//修改客户
                            crmLinkManModify = CrmParametersInit.CrmLinkManModifyInit(db);
                            // Each btype row is matched to CRM by exact name, FullName against
                            // CRM_Interunit.Name. ExecuteScalar returns null when no customer
                            // matches, which selects the add branch; a found TypeID selects the
                            // modify branch.
                            foreach (DataRow dr in erpds.Tables[0].Rows)
                            {
                                // Because the name is the only key, a customer renamed in either
                                // database is treated as a new one here.
                                db.SetParameterValue(sql, "Name", dr["FullName"]);
                                interunitid = db.ExecuteScalar(sql);

                                // The whole row, including its linkman writes, sits in one try; an
                                // exception records the btype FullName with its message and moves
                                // on, and writes already made for this row are not undone.
                                try
                                {
                                    if (interunitid == null)
                                    {
                                        db.SetParameterValue(crmInterunitAdd, "chvSerialNumber", Utility.ConvertToStr(dr["UserCode"]));
                                        db.SetParameterValue(crmInterunitAdd, "chvName", Utility.ConvertToStr(dr["FullName"]));
                                        db.SetParameterValue(crmInterunitAdd, "chvTelephone", Utility.ConvertToStr(dr["Tel1"]));
                                        db.SetParameterValue(crmInterunitAdd, "chvFax", Utility.ConvertToStr(dr["Fax"]));
                                        db.SetParameterValue(crmInterunitAdd, "chvEmail", Utility.ConvertToStr(dr["Email"]));
                                        db.SetParameterValue(crmInterunitAdd, "chvDescription", Utility.ConvertToStr(dr["Comment"]));

                                        // CRM Field1 to Field6 receive btype's TelAndAddress,
                                        // BankAndAcount, TaxNumber, WWW, PostCode and BankName;
                                        // direction 0 reads Field2 to Field6 back into the same
                                        // btype columns.
                                        db.SetParameterValue(crmInterunitAdd, "chvField1", Utility.ConvertToStr(dr["TelAndAddress"]));
                                        db.SetParameterValue(crmInterunitAdd, "chvField2", Utility.ConvertToStr(dr["BankAndAcount"]));
                                        db.SetParameterValue(crmInterunitAdd, "chvField3", Utility.ConvertToStr(dr["TaxNumber"]));
                                        db.SetParameterValue(crmInterunitAdd, "chvField4", Utility.ConvertToStr(dr["WWW"]));
                                        db.SetParameterValue(crmInterunitAdd, "chvField5", Utility.ConvertToStr(dr["PostCode"]));
                                        db.SetParameterValue(crmInterunitAdd, "chvField6", Utility.ConvertToStr(dr["BankName"]));

                                        db.ExecuteNonQuery(crmInterunitAdd);

                                        // The add procedure returns the new customer id through
                                        // chvTypeID and its status through RETURN_VALUE; both are
                                        // read only after ExecuteNonQuery. Status 0 means success,
                                        // -101 and -102 each get their own message, and any other
                                        // non-zero code gets a generic one.
                                        interunitid = db.GetParameterValue(crmInterunitAdd, "chvTypeID");
                                        ret = System.Convert.ToInt32(erpdb.GetParameterValue(crmInterunitAdd, "RETURN_VALUE"));
                                        if (ret != 0)//失败
                                        {
                                            if (ret == -101)
                                            {
                                                sbErrors.AppendLine(string.Format("从汽配到ECT同步客户【{0}】发生错误：该客户已经存在！", Utility.ConvertToStr(dr["FullName"])));
                                            }
                                            else if (ret == -102)
                                            {
                                                sbErrors.AppendLine(string.Format("从汽配到ECT同步客户【{0}】发生错误：客户编号重复！", Utility.ConvertToStr(dr["FullName"])));
                                            }
                                            else
                                            {
                                                sbErrors.AppendLine(string.Format("从汽配到ECT同步客户【{0}】发生错误：未知错误！", Utility.ConvertToStr(dr["FullName"])));
                                            }
                                        }
                                        else
                                        {
                                            // Linkmen are added only after a successful add and
                                            // only for slots whose btype name is non-empty; the
                                            // same sqll command serves both slots, so every
                                            // parameter is set again for slot 2.
                                            if (Utility.ConvertToStr(dr["LinkMan1"]).Length > 0)
                                            {
                                                // interunitid is now the chvTypeID output, so the
                                                // new linkmen attach to the customer just created.
                                                db.SetParameterValue(sqll, "chvInterunitTypeID", interunitid);
                                                db.SetParameterValue(sqll, "chvName", Utility.ConvertToStr(dr["LinkMan1"]));
                                                // The btype boolean sex turns back into the CRM text
                                                // "Male" or "FeMale", the reverse of the direction 0
                                                // conversion.
                                                db.SetParameterValue(sqll, "chvSex", Utility.ConvertToBool(dr["LinkSex1"]) ? "Male" : "FeMale");
                                                db.SetParameterValue(sqll, "dtmBirthday", Utility.ConvertToDateTime(dr["LinkBirthDay1"]));
                                                db.SetParameterValue(sqll, "chvJob", Utility.ConvertToStr(dr["LinkJob1"]));
                                                db.SetParameterValue(sqll, "chvPostalCode", Utility.ConvertToStr(dr["LinkPost1"]));
                                                db.SetParameterValue(sqll, "chvOfficePhone", Utility.ConvertToStr(dr["LinkTel1"]));
                                                db.SetParameterValue(sqll, "chvMobilePhone", Utility.ConvertToStr(dr["LinkMobile1"]));
                                                db.SetParameterValue(sqll, "chvOfficeEMail", Utility.ConvertToStr(dr["LinkEMail1"]));
                                                db.SetParameterValue(sqll, "chvAddress", Utility.ConvertToStr(dr["LinkAddress1"]));
                                                db.SetParameterValue(sqll, "chvDescription", Utility.ConvertToStr(dr["LinkComment1"]));
                                                db.ExecuteNonQuery(sqll);
                                            }
                                            if (Utility.ConvertToStr(dr["LinkMan2"]).Length > 0)
                                            {
                                                db.SetParameterValue(sqll, "chvInterunitTypeID", interunitid);
                                                db.SetParameterValue(sqll, "chvName", Utility.ConvertToStr(dr["LinkMan2"]));
                                                db.SetParameterValue(sqll, "chvSex", Utility.ConvertToBool(dr["LinkSex2"]) ? "Male" : "FeMale");
                                                db.SetParameterValue(sqll, "dtmBirthday", Utility.ConvertToDateTime(dr["LinkBirthDay2"]));
                                                db.SetParameterValue(sqll, "chvJob", Utility.ConvertToStr(dr["LinkJob2"]));
                                                db.SetParameterValue(sqll, "chvPostalCode", Utility.ConvertToStr(dr["LinkPost2"]));
                                                db.SetParameterValue(sqll, "chvOfficePhone", Utility.ConvertToStr(dr["LinkTel2"]));
                                                db.SetParameterValue(sqll, "chvMobilePhone", Utility.ConvertToStr(dr["LinkMobile2"]));
                                                db.SetParameterValue(sqll, "chvOfficeEMail", Utility.ConvertToStr(dr["LinkEMail2"]));
                                                db.SetParameterValue(sqll, "chvAddress", Utility.ConvertToStr(dr["LinkAddress2"]));
                                                db.SetParameterValue(sqll, "chvDescription", Utility.ConvertToStr(dr["LinkComment2"]));
                                                db.ExecuteNonQuery(sqll);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Modify path: customer fields are set on
                                        // crmInterunitModify and keyed by the found interunitid.
                                        // Its status code is not read, so problems here only show
                                        // up when they throw.
                                        db.SetParameterValue(crmInterunitModify, "chvSerialNumber", Utility.ConvertToStr(dr["UserCode"]));
                                        db.SetParameterValue(crmInterunitModify, "chvName", Utility.ConvertToStr(dr["FullName"]));
                                        db.SetParameterValue(crmInterunitModify, "chvTelephone", Utility.ConvertToStr(dr["Tel1"]));
                                        db.SetParameterValue(crmInterunitModify, "chvFax", Utility.ConvertToStr(dr["Fax"]));
                                        db.SetParameterValue(crmInterunitModify, "chvEmail", Utility.ConvertToStr(dr["Email"]));
                                        db.SetParameterValue(crmInterunitModify, "chvDescription", Utility.ConvertToStr(dr["Comment"]));

                                        db.SetParameterValue(crmInterunitModify, "chvField1", Utility.ConvertToStr(dr["TelAndAddress"]));
                                        db.SetParameterValue(crmInterunitModify, "chvField2", Utility.ConvertToStr(dr["BankAndAcount"]));
                                        db.SetParameterValue(crmInterunitModify, "chvField3", Utility.ConvertToStr(dr["TaxNumber"]));
                                        db.SetParameterValue(crmInterunitModify, "chvField5", Utility.ConvertToStr(dr["PostCode"]));
                                        db.SetParameterValue(crmInterunitModify, "chvField6", Utility.ConvertToStr(dr["BankName"]));

                                        // The key is the first column of the first CRM customer
                                        // whose Name equals the btype FullName.
                                        db.SetParameterValue(crmInterunitModify, "Typeid", interunitid);
                                        db.ExecuteNonQuery(crmInterunitModify);
                                        // Each non-empty btype linkman is looked up under this CRM
                                        // customer by exact name: no match adds it through sqll, a
                                        // match updates that linkman's TypeID through
                                        // crmLinkManModify. CRM linkmen whose names do not appear
                                        // in btype are left as they are.
                                        if (Utility.ConvertToStr(dr["LinkMan1"]).Length > 0)
                                        {
                                            db.SetParameterValue(commandExist, "InterunitTypeID", interunitid);
                                            db.SetParameterValue(commandExist, "name", dr["LinkMan1"]);
                                            // commandExist is the linkman lookup built by
                                            // SynInitFromERP; its first column is the linkman
                                            // TypeID, or null when no linkman of that name belongs
                                            // to this customer.
                                            defaultLinkMan = db.ExecuteScalar(commandExist);
                                            if (defaultLinkMan == null)
                                            {
                                                db.SetParameterValue(sqll, "chvInterunitTypeID", interunitid);
                                                db.SetParameterValue(sqll, "chvName", Utility.ConvertToStr(dr["LinkMan1"]));
                                                db.SetParameterValue(sqll, "chvSex", Utility.ConvertToBool(dr["LinkSex1"]) ? "Male" : "FeMale");
                                                db.SetParameterValue(sqll, "dtmBirthday", Utility.ConvertToDateTime(dr["LinkBirthDay1"]));
                                                db.SetParameterValue(sqll, "chvJob", Utility.ConvertToStr(dr["LinkJob1"]));
                                                db.SetParameterValue(sqll, "chvPostalCode", Utility.ConvertToStr(dr["LinkPost1"]));
                                                db.SetParameterValue(sqll, "chvOfficePhone", Utility.ConvertToStr(dr["LinkTel1"]));
                                                db.SetParameterValue(sqll, "chvMobilePhone", Utility.ConvertToStr(dr["LinkMobile1"]));
                                                db.SetParameterValue(sqll, "chvOfficeEMail", Utility.ConvertToStr(dr["LinkEMail1"]));
                                                db.SetParameterValue(sqll, "chvAddress", Utility.ConvertToStr(dr["LinkAddress1"]));
                                                db.SetParameterValue(sqll, "chvDescription", Utility.ConvertToStr(dr["LinkComment1"]));
                                                db.ExecuteNonQuery(sqll);
                                            }
                                            else
                                            {
                                                db.SetParameterValue(crmLinkManModify, "TypeID", defaultLinkMan);
                                                db.SetParameterValue(crmLinkManModify, "chvName", Utility.ConvertToStr(dr["LinkMan1"]));
                                                db.SetParameterValue(crmLinkManModify, "chvSex", Utility.ConvertToBool(dr["LinkSex1"]) ? "Male" : "FeMale");
                                                db.SetParameterValue(crmLinkManModify, "dtmBirthday", Utility.ConvertToDateTime(dr["LinkBirthDay1"]));
                                                db.SetParameterValue(crmLinkManModify, "chvJob", Utility.ConvertToStr(dr["LinkJob1"]));
                                                db.SetParameterValue(crmLinkManModify, "chvPostalCode", Utility.ConvertToStr(dr["LinkPost1"]));
                                                db.SetParameterValue(crmLinkManModify, "chvOfficePhone", Utility.ConvertToStr(dr["LinkTel1"]));
                                                db.SetParameterValue(crmLinkManModify, "chvMobilePhone", Utility.ConvertToStr(dr["LinkMobile1"]));
                                                db.SetParameterValue(crmLinkManModify, "chvOfficeEMail", Utility.ConvertToStr(dr["LinkEMail1"]));
                                                db.SetParameterValue(crmLinkManModify, "chvAddress", Utility.ConvertToStr(dr["LinkAddress1"]));
                                                db.SetParameterValue(crmLinkManModify, "chvDescription", Utility.ConvertToStr(dr["LinkComment1"]));
                                                db.ExecuteNonQuery(crmLinkManModify);
                                            }

                                        }
                                        // Slot 2 repeats the same lookup-then-add-or-modify logic;
                                        // if both slots carry the same name, the second pass finds
                                        // the linkman the first pass wrote and modifies it.
                                        if (Utility.ConvertToStr(dr["LinkMan2"]).Length > 0)
                                        {
                                            db.SetParameterValue(commandExist, "InterunitTypeID", interunitid);
                                            db.SetParameterValue(commandExist, "name", dr["LinkMan2"]);
                                            defaultLinkMan = db.ExecuteScalar(commandExist);
                                            if (defaultLinkMan == null)
                                            {
                                                db.SetParameterValue(sqll, "chvInterunitTypeID", interunitid);
                                                db.SetParameterValue(sqll, "chvName", Utility.ConvertToStr(dr["LinkMan2"]));
                                                db.SetParameterValue(sqll, "chvSex", Utility.ConvertToBool(dr["LinkSex2"]) ? "Male" : "FeMale");
                                                db.SetParameterValue(sqll, "dtmBirthday", Utility.ConvertToDateTime(dr["LinkBirthDay2"]));
                                                db.SetParameterValue(sqll, "chvJob", Utility.ConvertToStr(dr["LinkJob2"]));
                                                db.SetParameterValue(sqll, "chvPostalCode", Utility.ConvertToStr(dr["LinkPost2"]));
                                                db.SetParameterValue(sqll, "chvOfficePhone", Utility.ConvertToStr(dr["LinkTel2"]));
                                                db.SetParameterValue(sqll, "chvMobilePhone", Utility.ConvertToStr(dr["LinkMobile2"]));
                                                db.SetParameterValue(sqll, "chvOfficeEMail", Utility.ConvertToStr(dr["LinkEMail2"]));
                                                db.SetParameterValue(sqll, "chvAddress", Utility.ConvertToStr(dr["LinkAddress2"]));
                                                db.SetParameterValue(sqll, "chvDescription", Utility.ConvertToStr(dr["LinkComment2"]));
                                                db.ExecuteNonQuery(sqll);
                                            }
                                            else
                                            {
                                                db.SetParameterValue(crmLinkManModify, "TypeID", defaultLinkMan);
                                                db.SetParameterValue(crmLinkManModify, "chvName", Utility.ConvertToStr(dr["LinkMan2"]));
                                                db.SetParameterValue(crmLinkManModify, "chvSex", Utility.ConvertToBool(dr["LinkSex2"]) ? "Male" : "FeMale");
                                                db.SetParameterValue(crmLinkManModify, "dtmBirthday", Utility.ConvertToDateTime(dr["LinkBirthDay2"]));
                                                db.SetParameterValue(crmLinkManModify, "chvJob", Utility.ConvertToStr(dr["LinkJob2"]));
                                                db.SetParameterValue(crmLinkManModify, "chvPostalCode", Utility.ConvertToStr(dr["LinkPost2"]));
                                                db.SetParameterValue(crmLinkManModify, "chvOfficePhone", Utility.ConvertToStr(dr["LinkTel2"]));
                                                db.SetParameterValue(crmLinkManModify, "chvMobilePhone", Utility.ConvertToStr(dr["LinkMobile2"]));
                                                db.SetParameterValue(crmLinkManModify, "chvOfficeEMail", Utility.ConvertToStr(dr["LinkEMail2"]));
                                                db.SetParameterValue(crmLinkManModify, "chvAddress", Utility.ConvertToStr(dr["LinkAddress2"]));
                                                db.SetParameterValue(crmLinkManModify, "chvDescription", Utility.ConvertToStr(dr["LinkComment2"]));
                                                db.ExecuteNonQuery(crmLinkManModify);
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    sbErrors.AppendLine(string.Format("从汽配到ECT同步客户【{0}】发生错误：{1}！", dr["FullName"], ex.Message));
                                }
                            }
                        }
                        break;
                }
            }
            else
            {
                //不支持该类对象同步
                errMsg = "不支持该类型数据同步";
            }

            // Any recorded row failure turns the message into a completion-with-errors summary
            // that lists the collected lines; rows that succeeded stay written.
            if (sbErrors.Length > 0)
            {
                if (direction == 0)
                {
                    errMsg = "从CRM到汽配同步完成，下列{0}同步发生错误：" + sbErrors.ToString().Replace("{", "{{").Replace("}", "}}");
                }
                else
                {
                    errMsg = "从汽配到CRM同步完成，下列{0}同步发生错误：" + sbErrors.ToString().Replace("{", "{{").Replace("}", "}}");
                }
                // errCode -1 is set when at least one row failed, however many others succeeded.
                errCode = -1;
            }
            // Whatever is appended from sbErrors goes through string.Format. Braces from a
            // customer name or exception message are doubled above, so they come out as written.
            errMsg = string.Format(errMsg, strMsg);
        }

        /// <summary>
        /// Prepares direction 0: runs the CRM customer query, builds the top-2 linkman query and
        /// the updateTime stamp on the CRM side, checks that erpTypeid names a non-deleted btype
        /// node, and builds the btype lookup by Fullname. Checks do not stop early: each failure
        /// sets ErrMsg, ErrCode and the true result, so a later failure overwrites an earlier one.
        /// Example: no CRM rows plus a missing btype node returns true with the node message and
        /// ErrCode -1. A type of 0 or less builds nothing and returns false.
        /// </summary>
        private bool SynInitFromCrm(ref DbCommand sqli, ref DbCommand sqll, ref DbCommand sqlUpdate, ref DbCommand commandQuery, String crmTypeId, string erpTypeid, ref string ErrMsg, ref int ErrCode, int type, ref DataSet dsInterunit)
        {
            bool blError = false;
            if (type > 0)
            {
                switch (type)
                {
                    // type 1 and every other positive type differ only in the flag passed to
                    // CrmSyncInterunitInit and in the empty-result message; the linkman and stamp
                    // commands are identical.
                    case 1:
                        sqli = CrmParametersInit.CrmSyncInterunitInit(db, true, crmTypeId);
                        dsInterunit = db.ExecuteDataSet(sqli);
                        if (dsInterunit == null || dsInterunit.Tables.Count == 0 || dsInterunit.Tables[0].Rows.Count == 0)
                        {
                            // An empty CRM result reports ErrCode 0, so the caller returns without
                            // a failure code.
                            ErrMsg = "没有客户数据需要同步！";
                            ErrCode = 0;
                            blError = true;
                        }
                        sqll = db.GetSqlStringCommand(@"SELECT top 2 Name, Sex, BirthDay, Job, OfficePhone, Fax, OfficeEMail, PersonEMail, 
                                                                MailAddress, Address, PostalCode, HomePhone, Description, DefaultLinkMan,MobilePhone
                                                                FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID order by DefaultLinkMan desc ");
                        // The linkman query's parameter is added without a value; Synchronization
                        // sets it for each customer row.
                        db.AddInParameter(sqll, "InterunitTypeID", DbType.AnsiString);
                        sqlUpdate = db.GetSqlStringCommand("update CRM_Interunit set updateTime=getdate() where typeid=@TypeID");
                        db.AddInParameter(sqlUpdate, "TypeID", DbType.AnsiString);
                        break;
                    default:
                        sqli = CrmParametersInit.CrmSyncInterunitInit(db, false, crmTypeId);
                        dsInterunit = db.ExecuteDataSet(sqli);
                        if (dsInterunit == null || dsInterunit.Tables.Count == 0 || dsInterunit.Tables[0].Rows.Count == 0)
                        {
                            ErrMsg = "指定的客户主分类下没有客户数据需要同步！";
                            ErrCode = 0;
                            blError = true;
                        }
                        sqll = db.GetSqlStringCommand(@"SELECT top 2 Name, Sex, BirthDay, Job, OfficePhone, Fax, OfficeEMail, PersonEMail, 
                                                                MailAddress, Address, PostalCode, HomePhone, Description, DefaultLinkMan,MobilePhone
                                                                FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID order by DefaultLinkMan desc ");
                        db.AddInParameter(sqll, "InterunitTypeID", DbType.AnsiString);
                        sqlUpdate = db.GetSqlStringCommand("update CRM_Interunit set updateTime=getdate() where typeid=@TypeID");
                        db.AddInParameter(sqlUpdate, "TypeID", DbType.AnsiString);
                        break;
                }

                // Both branches run the same btype existence check and build the same Fullname
                // lookup, so the type value makes no difference from here on.
                if (type == 1)
                {
                    // erpTypeid is bound when the command is created, so this check runs once per
                    // call; deleted=0 leaves out removed nodes.
                    DbCommand isExist = erpdb.GetSqlStringCommand("select 1 from btype where typeId=@typeId and deleted=0");
                    erpdb.AddInParameter(isExist, "typeId", DbType.AnsiString, erpTypeid);
                    DataSet dsExists = erpdb.ExecuteDataSet(isExist);
                    if (dsExists == null || dsExists.Tables.Count == 0 || dsExists.Tables[0].Rows.Count == 0)
                    {
                        ErrMsg = "指定的汽配客户节点不存在！";
                        ErrCode = -1;
                        blError = true;
                    }
                    // Returns at most one non-deleted btype row per full name, with every column
                    // the update path sends back; its Fullname value is set per CRM row.
                    commandQuery = erpdb.GetSqlStringCommand(@"SELECT top 1 TypeID,UserCode, FullName, Name, Area, TelAndAddress, PostCode, Person, TaxNumber, 
                                                      BankAndAcount, Comment, APTotal, ARTotal, CreateDate, ARTotal00, APTotal00, 
                                                      Client, ARLimit, Tel1, Tel2, Tel3, Fax, WWW, Bank, BankName, Email, LinkMan1, 
                                                      LinkSex1, LinkBirthDay1, LinkJob1, LinkCall1, LinkTel1, LinkMobile1, LinkPost1, 
                                                      LinkAddress1, LinkEMail1, LinkComment1, LinkMan2, LinkSex2, LinkBirthDay2, 
                                                      LinkJob2, LinkCall2, LinkTel2, LinkMobile2, LinkPost2, LinkAddress2, LinkEMail2, 
                                                      LinkComment2, ARLimitTime, paymentLTime, SaleZekou, BuyZekou, PyCode, Price, 
                                                      AreaTypeID FROM dbo.btype where deleted = 0 and Fullname=@Fullname");
                    erpdb.AddInParameter(commandQuery, "Fullname", DbType.AnsiString);
                }
                else
                {
                    DbCommand isExist = erpdb.GetSqlStringCommand("select 1 from btype where typeId=@typeId and deleted=0");
                    erpdb.AddInParameter(isExist, "typeId", DbType.AnsiString, erpTypeid);
                    DataSet dsExists = erpdb.ExecuteDataSet(isExist);
                    if (dsExists == null || dsExists.Tables.Count == 0 || dsExists.Tables[0].Rows.Count == 0)
                    {
                        ErrMsg = "指定的汽配客户节点不存在！";
                        ErrCode = -1;
                        blError = true;
                    }
                    commandQuery = erpdb.GetSqlStringCommand(@"SELECT top 1 TypeID,UserCode, FullName, Name, Area, TelAndAddress, PostCode, Person, TaxNumber, 
                                                      BankAndAcount, Comment, APTotal, ARTotal, CreateDate, ARTotal00, APTotal00, 
                                                      Client, ARLimit, Tel1, Tel2, Tel3, Fax, WWW, Bank, BankName, Email, LinkMan1, 
                                                      LinkSex1, LinkBirthDay1, LinkJob1, LinkCall1, LinkTel1, LinkMobile1, LinkPost1, 
                                                      LinkAddress1, LinkEMail1, LinkComment1, LinkMan2, LinkSex2, LinkBirthDay2, 
                                                      LinkJob2, LinkCall2, LinkTel2, LinkMobile2, LinkPost2, LinkAddress2, LinkEMail2, 
                                                      LinkComment2, ARLimitTime, paymentLTime, SaleZekou, BuyZekou, PyCode, Price, 
                                                      AreaTypeID FROM dbo.btype where deleted = 0 and Fullname=@Fullname");
                    erpdb.AddInParameter(commandQuery, "Fullname", DbType.AnsiString);
                }
            }
            return blError;
        }


        /// <summary>
        /// Prepares direction 1 and, like SynInitFromCrm, keeps going after a failed check, so the
        /// last failure's message wins. It confirms crmTypeid exists in CRM_InterunitStyle, picks
        /// Classification1, builds the two CRM lookups and loads the btype rows to import. A
        /// missing CRM category or an empty btype node reports ErrCode 0, so the caller returns
        /// without a failure code.
        /// </summary>
        private bool SynInitFromERP(ref DbCommand sqli, ref DbCommand sqll, ref DbCommand erpsql, ref DataSet erpds, ref object Classification1, object Classification2, object Classification3, object Classification4, object Classification6, object Classification7, object Classification8, string crmTypeid, string erpTypeid, ref string ErrMsg, ref int ErrCode, int type)
        {
            bool blError = false;
            if (type > 0)
            {
                DbCommand styleQuery = db.GetSqlStringCommand("select UsetempletID from CRM_InterunitStyle where TypeID=@TypeID");
                db.AddInParameter(styleQuery, "TypeID", DbType.AnsiString, crmTypeid);
                // ExecuteScalar yields null when no style row has this TypeID, which sets the
                // missing-category message.
                if (db.ExecuteScalar(styleQuery) == null)
                {
                    ErrMsg = "指定的crm主分类不存在！";
                    ErrCode = 0;
                    blError = true;
                }
                // Takes the first linkman classification by SortOrder; ExecuteScalar gives null if
                // the table is empty, and that null is what CrmLinkManAddInit receives.
                Classification1 = db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_LinkManClassification1 order by SortOrder asc");

                Classification2 = string.Empty;
                Classification3 = string.Empty;
                Classification4 = string.Empty;
                Classification6 = string.Empty;
                Classification7 = string.Empty;
                Classification8 = string.Empty;

                //存在则修改，不存在则添加
                sqli = db.GetSqlStringCommand("select typeid from CRM_Interunit where Name=@Name");
                db.AddInParameter(sqli, "Name", DbType.AnsiString);
                // This command becomes the caller's commandExist; both parameters are set for each
                // linkman in the modify path.
                sqll = db.GetSqlStringCommand("SELECT typeid FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID and name=@name ");
                db.AddInParameter(sqll, "InterunitTypeID", DbType.AnsiString);
                db.AddInParameter(sqll, "name", DbType.AnsiString);
                // Loads only leaf btype nodes (sonnum=0) that are not deleted and whose TypeID
                // starts with erpTypeid. Example: erpTypeid "00001" becomes the LIKE pattern
                // "00001%", matching "0000100002" and "00001" itself if it is a leaf, but not
                // "00002". Any % or _ inside erpTypeid also acts as a LIKE wildcard.
                erpsql = erpdb.GetSqlStringCommand("SELECT TypeID,UserCode, FullName, Name, Area, TelAndAddress, PostCode, Person, TaxNumber, \r\n                                                      BankAndAcount, Comment, Tel1, Fax, WWW, Bank, BankName, Email, LinkMan1, \r\n                                                      LinkSex1, LinkBirthDay1, LinkJob1, LinkCall1, LinkTel1, LinkMobile1, LinkPost1, \r\n                                                      LinkAddress1, LinkEMail1, LinkComment1, LinkMan2, LinkSex2, LinkBirthDay2, \r\n                                                      LinkJob2, LinkCall2, LinkTel2, LinkMobile2, LinkPost2, LinkAddress2, LinkEMail2, \r\n                                                      LinkComment2 FROM dbo.btype where deleted = 0 and  Typeid like @Typeid and sonnum=0");
                // The % is appended to this method's own copy; the caller's erpTypeid is
                // unchanged.
                erpTypeid = erpTypeid + "%";
                erpdb.AddInParameter(erpsql, "typeId", DbType.AnsiString, erpTypeid);
                // All matching rows are read into memory at once; an empty result sets the no-data
                // message with ErrCode 0.
                erpds = erpdb.ExecuteDataSet(erpsql);
                if (erpds == null || erpds.Tables.Count == 0 || erpds.Tables[0].Rows.Count == 0)
                {
                    ErrMsg = "指定汽配节点下没有数据！";
                    ErrCode = 0;
                    blError = true;
                }
            }
            return blError;
        }

        /// <summary>
        /// Checks that erpdb holds a user table named sysdata and returns true with its Version
        /// entry, upper-cased, in errMsg. A missing table or row returns false with a
        /// wrong-database message. Only the second query is inside the try, so a connection failure
        /// on the first one propagates to the caller.
        /// </summary>
        public bool ProductVerIsOK(out string errMsg)
        {
            errMsg = "";
            // object_id combined with OBJECTPROPERTY IsUserTable returns a row only for an
            // existing user table, so a missing table or a view of that name gives null.
            object obj = erpdb.ExecuteScalar(CommandType.Text, "select 1 from dbo.sysobjects where id = object_id(N'[dbo].[sysdata]') and OBJECTPROPERTY(id, N'IsUserTable') = 1");

            if (obj == null)
            {
                errMsg = "连接的数据库错误，请选择正确的汽配汽修数据库!";
                return false;
            }

            try
            {
                // SubValue must come back as a string; DBNull or any other type fails the cast
                // below and ends in the catch with an error message.
                obj = erpdb.ExecuteScalar(CommandType.Text, "select SubValue from sysdata where SubName='Version'");
                if (obj == null)
                {
                    errMsg = "连接的数据库错误，请选择正确的汽配汽修数据库!";
                    return false;
                }
                string verInfo = (string)obj;
                // On success errMsg carries the version text rather than an error, so callers have
                // to check the return value, not errMsg.
                errMsg = "当前程序版本号为：" + verInfo.ToUpper();
                return true;
            }
            catch (Exception ex)
            {
                errMsg = "发生错误：" + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Builds a code string: printable ASCII (codes 33 to 126) is kept as is, and every other
        /// character becomes one letter from GetPYChar or "*". Spaces, CR, LF and backslashes are
        /// removed first; the backslash needs explicit removal because code 92 falls inside the
        /// kept range. Example: "A b\r\n1" becomes "Ab1", while a tab (code 9) becomes "*". Any
        /// exception, including from a null input, yields an empty string.
        /// </summary>
        public string GetPYString(String str)
        {
            string tempStr = "";
            try
            {
                str = str.Replace(" ", "").Replace("\n", "").Replace("\r", "").Replace(@"\", "");
                tempStr = "";
                foreach (char c in str)
                {
                    if ((int)c >= 33 && (int)c <= 126)
                    {//字母和符号原样保留  
                        tempStr += c.ToString();
                    }
                    else//累加拼音声母  
                    {
                        tempStr += GetPYChar(c.ToString());
                    }
                }
            }
            catch (Exception)
            {
                // A failure discards any partial output, so the caller sees the same empty string
                // as for an empty input.
                tempStr = "";
            }
            return tempStr;
        }

        /// <summary>
        /// The bytes come from the GB2312 code page, which the thresholds below are based on. A
        /// character that encodes to a single byte gets "*". The two bytes are combined
        /// big-endian: bytes 0xB0 and 0xA1 give 0xB0A1.
        /// </summary>
        public string GetPYChar(String c)
        {
            // GB2312 must be available on the runtime; where it is not, GetEncoding throws, which
            // GetPYString catches and turns into an empty result.
            byte[] array;
            array = System.Text.Encoding.GetEncoding("GB2312").GetBytes(c);
            // Only the first two bytes are examined, so a longer input still returns a single
            // letter. Example: "ab" encodes to 0x61 0x62, giving 0x6162, which is below 0xB0A1, so
            // the result is "*".
            if (array.Length < 2) return "*";
            int i = array[0] * 256 + array[1];
            // The bounds are checked in ascending order, so the first upper bound the code falls
            // below picks the letter. Example: 0xB0C5 is not below 0xB0C5 but is below 0xB2C1, so
            // it gives "b". The table has no bounds for i, u or v, and codes from 0xD7FA upward
            // give "*".
            if (i < 0xB0A1) return "*";
            if (i < 0xB0C5) return "a";
            if (i < 0xB2C1) return "b";
            if (i < 0xB4EE) return "c";
            if (i < 0xB6EA) return "d";
            if (i < 0xB7A2) return "e";
            if (i < 0xB8C1) return "f";
            if (i < 0xB9FE) return "g";
            if (i < 0xBBF7) return "h";
            if (i < 0xBFA6) return "j";
            if (i < 0xC0AC) return "k";
            if (i < 0xC2E8) return "l";
            if (i < 0xC4C3) return "m";
            if (i < 0xC5B6) return "n";
            if (i < 0xC5BE) return "o";
            if (i < 0xC6DA) return "p";
            if (i < 0xC8BB) return "q";
            if (i < 0xC8F6) return "r";
            if (i < 0xCBFA) return "s";
            if (i < 0xCDDA) return "t";
            if (i < 0xCEF4) return "w";
            if (i < 0xD1B9) return "x";
            if (i < 0xD4D1) return "y";
            if (i < 0xD7FA) return "z";
            return "*";
        }
    }
}
