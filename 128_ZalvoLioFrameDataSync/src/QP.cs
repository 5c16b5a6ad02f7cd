/*
 * Copies customer records, each with up to two contacts, between a CRM database and a second SQL
 * Server database, using the Enterprise Library data block. QP builds one Database object for each
 * side in its constructor. Synchronization then runs either the CRM-to-other-side pass or the
 * reverse pass for the "interunit" or "isingle" objects, matching customers by name and choosing
 * an insert or an update for each row. Commands are prepared once before each row loop and reused
 * with fresh parameter values on every row. Failures on single rows are collected into one message
 * instead of stopping the run. ProductVerIsOK checks that the second connection points at a
 * database with a sysdata table and reports its Version value.
 */
using System;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;
using System.Data;
using System.Data.Common;
using System.Text;
using ZalvoLio.Frame.Common;

namespace ZalvoLio.Frame.DataSync
{
    /// <summary>
    /// Implements IDataSync. Every call works against the two Database objects built in the
    /// constructor, so one instance always talks to the same pair of databases.
    /// </summary>
    public class QP : IDataSync
    {
        /// <summary>
        /// CRM side. All CRM_* tables and all commands built by CrmParametersInit run through this
        /// instance.
        /// </summary>
        private Database db;
        /// <summary>
        /// Other side. The btype table, the Gp_InsertB procedure and sysdata are all read or
        /// written through this instance.
        /// </summary>
        private Database erpdb;

        /// <summary>
        /// The first connection string feeds db and the second feeds erpdb. Swapping them would
        /// send CRM queries to the other database.
        /// </summary>
        public QP(string crmconstr, string erpconstr)
        {
            db = new SqlDatabase(crmconstr);
            erpdb = new SqlDatabase(erpconstr);
        }

        /// <summary>
        /// 同步业务
        /// </summary>
        /// <param name="direction">同步方向 0=CRM到汽配 1=汽配到CRM</param>
        /// <param name="crmTypeId">本方业务类型Id</param>
        /// <param name="erpTypeId">对方业务类型Id</param>
        /// <param name="strObject">同步对象：interunit、isingle 客户</param>
        /// <param name="errMsg"></param>
        /// <param name="errCode"></param>
        /// <param name="dept">部门</param>
        public void Synchronization(int direction, string crmTypeId, string erpTypeId, string strObject, string dept, out string errMsg, out int errCode, int isSyncVip = 0)
        {
            // errCode starts at 0 and changes only when the target node is missing in direction 0
            // (-1) or when at least one row fails (-1). errMsg starts as a template with a {0}
            // slot that is filled with tablename at the very end, so every early return leaves its
            // own literal message unformatted. Directions other than 0 and 1 fall to the empty
            // default case. For example, direction 2 ends as "从汽配到CRM客户同步完成" with errCode 0.
            errCode = 0;

            if (direction == 0)
            {
                errMsg = "从CRM到汽配{0}同步完成";
            }
            else
            {
                errMsg = "从汽配到CRM{0}同步完成";
            }

            // A null, empty or whitespace-only dept becomes "001". dept is only used by
            // CrmInterunitAddInit in the direction 1 pass.
            if (string.IsNullOrWhiteSpace(dept))
                dept = "001";

            // Collects one line for each failing customer across the whole loop. Its length
            // decides at the end whether errCode becomes -1 and which message template is used.
            StringBuilder err = new StringBuilder();

            DbCommand cmdfc;
            DbCommand cmdcontact;
            DbCommand cmdupdatetime;
            DbCommand cmdsource;
            DbCommand cmdfb;
            DbCommand cmdfu;
            DbCommand cmdfcfullname;

            DataSet ds;
            DataSet dscontact;
            DataSet dsfull;
            DataSet dsfcfullname;
            object result;
            object contactkey;
            int return_key;
            DataRow drfirstcontact;
            string tablename = string.Empty;
            // strObject is lowered first, so "Interunit" and "ISINGLE" are accepted. A null
            // strObject throws here, before any database work.
            strObject = strObject.ToLower();
            if (strObject == "interunit" || strObject == "isingle")
            {
                // tablename is the word put into the {0} slot of the final message.
                tablename = "客户";
                // Each direction prepares its commands once, checks its preconditions, then walks
                // the source rows one by one.
                switch (direction)
                {
                    case 0:
                        // The two object kinds differ only in the boolean passed to
                        // CrmSyncInterunitInit (false for interunit, true for isingle) and in the
                        // message returned when the query yields no rows. Both empty cases return
                        // with errCode 0 and write nothing.
                        if (strObject == "interunit")
                        {
                            cmdsource = CrmParametersInit.CrmSyncInterunitInit(db, false, crmTypeId);
                            ds = db.ExecuteDataSet(cmdsource);
                            if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                            {
                                errMsg = "指定的客户主分类下没有客户数据需要同步！";
                                errCode = 0;

                                return;
                            }
                        }
                        else if (strObject == "isingle")
                        {
                            cmdsource = CrmParametersInit.CrmSyncInterunitInit(db, true, crmTypeId);
                            ds = db.ExecuteDataSet(cmdsource);
                            if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                            {
                                errMsg = "没有客户数据需要同步！";
                                errCode = 0;
                                return;
                            }
                        }
                        else
                        {
                            throw (new Exception("无法确定同步类型。"));
                        }
                        // Fetches at most two contacts per customer, sorted by DefaultLinkMan
                        // descending, so the row with the highest DefaultLinkMan value becomes
                        // contact 1. The parameter is declared without a value here and filled per
                        // customer inside the loop.
                        cmdsource = db.GetSqlStringCommand("SELECT top 2 Name, Sex, BirthDay, Job, OfficePhone, Fax, OfficeEMail, PersonEMail, \r\n                                                                MailAddress, Address, PostalCode, HomePhone, Description, DefaultLinkMan,MobilePhone\r\n                                                                FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID order by DefaultLinkMan desc ");
                        db.AddInParameter(cmdsource, "InterunitTypeID", DbType.AnsiString);
                        // Stamps the CRM customer's updateTime after a successful write to the
                        // other side. It runs only on success, so a failed row keeps its old
                        // timestamp.
                        cmdupdatetime = db.GetSqlStringCommand("update CRM_Interunit set updateTime=getdate() where typeid=@TypeID");
                        db.AddInParameter(cmdupdatetime, "TypeID", DbType.AnsiString);

                        // Guards the target node: erpTypeId must name a non-deleted btype row.
                        // Otherwise the method returns with errCode -1 before touching any
                        // customer.
                        cmdfc = erpdb.GetSqlStringCommand("select 1 from btype where typeId=@typeId and deleted=0");
                        erpdb.AddInParameter(cmdfc, "@typeId", DbType.AnsiString, erpTypeId);


                        // Only the presence of a row matters here. The selected constant itself is
                        // never read.
                        dsfull = erpdb.ExecuteDataSet(cmdfc);
                        if (dsfull == null || dsfull.Tables.Count == 0 || dsfull.Tables[0].Rows.Count == 0)
                        {
                            errMsg = "指定的汽配版客户节点不存在！";
                            errCode = -1;

                            return;
                        }

                        // Existing customers on the other side are found by exact fullname among
                        // non-deleted rows. If several rows share a name, TOP 1 picks one and only
                        // that row is updated.
                        cmdfcfullname = erpdb.GetSqlStringCommand("SELECT top 1 * from btype where deleted = 0 and  fullname=@Fullname");
                        erpdb.AddInParameter(cmdfcfullname, "@Fullname", DbType.AnsiString);

                        // Gp_InsertB gets its parameter list from DiscoverParameters, so the names
                        // used later in SetParameterValue must match the procedure's own parameter
                        // names. The ReturnValue parameter is what the insert step reads to decide
                        // success.
                        cmdfb = erpdb.GetStoredProcCommand("Gp_InsertB");
                        erpdb.AddParameter(cmdfb, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Default, DBNull.Value);
                        erpdb.DiscoverParameters(cmdfb);



                        // isClient is true only when erpTypeId begins with "00001" and is sent as
                        // @client. For example, "0000100003" gives true and "0000200001" gives
                        // false.
                        bool isClient = erpTypeId.StartsWith("00001");
                        // These locals carry the two contacts' fields from the contact query into
                        // the Gp_InsertB parameters. Each branch below assigns all of them, so
                        // they are definitely assigned before the insert uses them.
                        object LinkMan1, LinkJob1, LinkCall1, LinkTel1, LinkMobile1, LinkEmail1, LinkPost1, LinkAddress1, LinkComment1;
                        object LinkMan2, LinkJob2, LinkCall2, LinkTel2, LinkMobile2, LinkEMail2, LinkPost2, LinkAddress2, LinkComment2;
                        bool LinkSex1, LinkSex2;
                        DateTime LinkBirthDay1, LinkBirthDay2;
                        // Fills every parameter of Gp_InsertB that is not an Output parameter with
                        // a fixed default, matched by lower-cased name; any name not listed gets
                        // DBNull. Input, InputOutput and ReturnValue parameters all pass this
                        // test. The customer and contact fields set per row later overwrite these
                        // defaults, while the remaining parameters keep them for every insert.
                        foreach (DbParameter par in cmdfb.Parameters)
                        {
                            if (par.Direction != ParameterDirection.Output)
                            {
                                switch (par.ParameterName.ToLower())
                                {
                                    case "@parid": par.Value = erpTypeId; break;
                                    case "@dbname": par.Value = "btype"; break;
                                    case "@client": par.Value = isClient; break;
                                    // @limitdate and @createdate are taken once, before the loop,
                                    // so every customer inserted in one run gets the same values.
                                    // @createdate is sent as a short date string in the current
                                    // culture's format.
                                    case "@limitdate": par.Value = DateTime.Now; break;
                                    case "@createdate": par.Value = DateTime.Now.ToShortDateString(); break;
                                    case "@price": par.Value = "0"; break;
                                    case "@buyprice": par.Value = "0"; break;
                                    case "@name": par.Value = string.Empty; break;
                                    case "@area": par.Value = string.Empty; break;
                                    case "@person": par.Value = string.Empty; break;
                                    case "@tel2": par.Value = string.Empty; break;
                                    case "@tel3": par.Value = string.Empty; break;
                                    case "@artotal00": par.Value = 0; break;
                                    case "@aptotal00": par.Value = 0; break;
                                    case "@bank": par.Value = string.Empty; break;
                                    case "@pycode": par.Value = string.Empty; break;
                                    case "@areatypeid": par.Value = string.Empty; break;
                                    case "@ifstype": par.Value = 0; break;
                                    case "@etypeid": par.Value = string.Empty; break;
                                    case "@arlimit": par.Value = 0; break;
                                    case "@arlimittime": par.Value = 0; break;
                                    case "@paymentltime": par.Value = 0; break;
                                    case "@consignee": par.Value = string.Empty; break;
                                    case "@consigneetel": par.Value = string.Empty; break;
                                    case "@consigneeaddress": par.Value = string.Empty; break;
                                    case "@linkmanpycode1": par.Value = string.Empty; break;
                                    case "@linkmanpycode2": par.Value = string.Empty; break;
                                    case "@papers": par.Value = string.Empty; break;
                                    default:
                                        par.Value = DBNull.Value;
                                        break;

                                }
                                if (par.Value == null)
                                {
                                    par.Value = DBNull.Value;
                                }
                            }
                        }

                        // Update path for customers already present on the other side. Only these
                        // eleven columns change; contact fields are not written on update.
                        cmdfu = erpdb.GetSqlStringCommand(@"
                                                                UPDATE [dbo].[btype] SET [usercode]  =@usercode,[FullName]  = @FullName,[TelANDAddress]  = @TelANDAddress,[PostCode]  = @PostCode,
                                                                                         [TaxNumber]  = @TaxNumber,[Comment]  = @Comment,[Tel1]=@Tel1,[WWW]=@WWW,[Email]= @Email,[Fax]= @Fax,[BankName]= @BankName
                                                                WHERE [typeId]  = @typeId
                                                                ");
                        erpdb.AddInParameter(cmdfu, "@TypeID", DbType.AnsiString);
                        erpdb.AddInParameter(cmdfu, "@UserCode", DbType.AnsiString);
                        erpdb.AddInParameter(cmdfu, "@FullName", DbType.AnsiString);
                        erpdb.AddInParameter(cmdfu, "@TelAndAddress", DbType.AnsiString);
                        erpdb.AddInParameter(cmdfu, "@PostCode", DbType.AnsiString);
                        erpdb.AddInParameter(cmdfu, "@TaxNumber", DbType.AnsiString);
                        erpdb.AddInParameter(cmdfu, "@Comment", DbType.AnsiString);
                        erpdb.AddInParameter(cmdfu, "@Tel1", DbType.AnsiString);
                        erpdb.AddInParameter(cmdfu, "@WWW", DbType.AnsiString);
                        erpdb.AddInParameter(cmdfu, "@Email", DbType.AnsiString);
                        erpdb.AddInParameter(cmdfu, "@Fax", DbType.AnsiString);
                        erpdb.AddInParameter(cmdfu, "@BankName", DbType.AnsiString);
                        // For each CRM customer: load its contacts, look up the same name on the
                        // other side, then insert through Gp_InsertB or update through cmdfu.
                        // Exceptions from the contact query or the name lookup sit outside the try
                        // blocks and leave the method. Only the insert and update steps are caught
                        // per row.
                        foreach (DataRow dr in ds.Tables[0].Rows)
                        {
                            #region 第一联系人 其他联系人

                            // cmdsource is reused for every customer. Setting InterunitTypeID here
                            // replaces the previous customer's value before each query.
                            db.SetParameterValue(cmdsource, "InterunitTypeID", dr["TypeID"]);
                            dscontact = db.ExecuteDataSet(cmdsource);
                            if (dscontact != null && dscontact.Tables.Count != 0 && dscontact.Tables[0].Rows.Count != 0)
                            {
                                // Two rows fill both contact slots, one row fills slot 1 and
                                // blanks slot 2, and no rows blank both slots. Blank text fields
                                // are empty strings and a blank birthday is 1 Jan 1900.
                                if (dscontact.Tables[0].Rows.Count > 1)
                                {
                                    drfirstcontact = dscontact.Tables[0].Rows[0];

                                    LinkMan1 = FunCommon.GetByteString(drfirstcontact["name"], 50);//联系人姓名
                                    // Sex becomes true only for the exact string "Male". Any other
                                    // value, including an empty one, maps to false.
                                    LinkSex1 = (Utility.ConvertToStr(drfirstcontact["Sex"]) == "Male"); //联系人性别
                                    LinkBirthDay1 = Utility.ConvertToDateTime(drfirstcontact["BirthDay"]);//联系人生日
                                    LinkJob1 = FunCommon.GetByteString(drfirstcontact["Job"], 50);//联系人职位
                                    LinkPost1 = Utility.ConvertToStr(drfirstcontact["PostalCode"]);//联系人邮编
                                    // The contact query has no extension-number column, so this
                                    // field is always sent empty.
                                    LinkCall1 = string.Empty;//联系人分机号
                                    LinkTel1 = FunCommon.GetByteString(drfirstcontact["OfficePhone"], 50);//联系人电话
                                    LinkMobile1 = FunCommon.GetByteString(drfirstcontact["MobilePhone"], 50);//联系人手机
                                    LinkEmail1 = FunCommon.GetByteString(drfirstcontact["OfficeEMail"], 50);//联系人Email
                                    LinkAddress1 = FunCommon.GetByteString(drfirstcontact["Address"], 50);//联系人地址
                                    LinkComment1 = FunCommon.GetByteString(drfirstcontact["Description"], 256);//联系人备注

                                    DataRow drsecondcontact = dscontact.Tables[0].Rows[1];
                                    LinkMan2 = FunCommon.GetByteString(drsecondcontact["name"], 50);//联系人姓名
                                    LinkSex2 = (Utility.ConvertToStr(drsecondcontact["Sex"]) == "Male"); //联系人性别
                                    LinkBirthDay2 = Utility.ConvertToDateTime(drsecondcontact["BirthDay"]);//联系人生日
                                    LinkJob2 = FunCommon.GetByteString(drsecondcontact["Job"], 50);//联系人职位
                                    LinkPost2 = Utility.ConvertToStr(drsecondcontact["PostalCode"]);//联系人邮编
                                    LinkCall2 = string.Empty;//联系人分机号
                                    LinkTel2 = FunCommon.GetByteString(drsecondcontact["OfficePhone"], 50);//联系人电话
                                    LinkMobile2 = FunCommon.GetByteString(drsecondcontact["MobilePhone"], 50);//联系人手机
                                    LinkEMail2 = FunCommon.GetByteString(drsecondcontact["OfficeEMail"], 50);//联系人Email
                                    LinkAddress2 = FunCommon.GetByteString(drsecondcontact["Address"], 50);//联系人地址
                                    LinkComment2 = FunCommon.GetByteString(drsecondcontact["Description"], 256);//联系人备注

                                }
                                else//设置默认值
                                {
                                    // A single contact goes into slot 1 only. Slot 2 gets the
                                    // blank values below.
                                    drfirstcontact = dscontact.Tables[0].Rows[0];

                                    LinkMan1 = FunCommon.GetByteString(drfirstcontact["name"], 50);//联系人姓名
                                    LinkSex1 = (Utility.ConvertToStr(drfirstcontact["Sex"]) == "Male"); //联系人性别
                                    LinkBirthDay1 = Utility.ConvertToDateTime(drfirstcontact["BirthDay"]);//联系人生日
                                    LinkJob1 = FunCommon.GetByteString(drfirstcontact["Job"], 50);//联系人职位
                                    LinkPost1 = drfirstcontact["PostalCode"];//联系人邮编
                                    LinkCall1 = string.Empty;//联系人分机号
                                    LinkTel1 = FunCommon.GetByteString(drfirstcontact["OfficePhone"], 50);//联系人电话
                                    LinkMobile1 = FunCommon.GetByteString(drfirstcontact["MobilePhone"], 50);//联系人手机
                                    LinkEmail1 = FunCommon.GetByteString(drfirstcontact["OfficeEMail"], 50);//联系人Email
                                    LinkAddress1 = FunCommon.GetByteString(drfirstcontact["Address"], 50);//联系人地址
                                    LinkComment1 = FunCommon.GetByteString(drfirstcontact["Description"], 256);//联系人备注

                                    LinkMan2 = string.Empty;//联系人姓名
                                    LinkSex2 = false; //联系人性别
                                    LinkBirthDay2 = new DateTime(1900, 1, 1);//联系人生日
                                    LinkJob2 = string.Empty;//联系人职位
                                    LinkPost2 = string.Empty;//联系人邮编
                                    LinkCall2 = string.Empty;//联系人分机号
                                    LinkTel2 = string.Empty;//联系人电话
                                    LinkMobile2 = string.Empty;//联系人手机
                                    LinkEMail2 = string.Empty;//联系人Email
                                    LinkAddress2 = string.Empty;//联系人地址
                                    LinkComment2 = string.Empty;//联系人备注
                                }
                            }
                            else
                            {
                                // With no contacts, every field of both slots is set to its blank
                                // value so Gp_InsertB still receives a complete parameter set.
                                LinkPost1 = string.Empty;//联系人邮编
                                LinkJob1 = string.Empty;//联系人职位
                                LinkMan1 = string.Empty;//联系人姓名
                                LinkSex1 = false; //联系人性别
                                LinkBirthDay1 = new DateTime(1900, 1, 1);//联系人生日
                                LinkCall1 = string.Empty;//联系人分机号
                                LinkTel1 = string.Empty;//联系人电话
                                LinkMobile1 = string.Empty;//联系人手机
                                LinkEmail1 = string.Empty;//联系人Email
                                LinkAddress1 = string.Empty;//联系人地址
                                LinkComment1 = string.Empty;//联系人备注
                                LinkPost2 = string.Empty;//联系人邮编
                                LinkJob2 = string.Empty;//联系人职位
                                LinkMan2 = string.Empty;//联系人姓名
                                LinkSex2 = false; //联系人性别
                                LinkBirthDay2 = new DateTime(1900, 1, 1);//联系人生日
                                LinkCall2 = string.Empty;//联系人分机号
                                LinkTel2 = string.Empty;//联系人电话
                                LinkMobile2 = string.Empty;//联系人手机
                                LinkEMail2 = string.Empty;//联系人Email
                                LinkAddress2 = string.Empty;//联系人地址
                                LinkComment2 = string.Empty;//联系人备注
                            }
                            #endregion

                            erpdb.SetParameterValue(cmdfcfullname, "Fullname", dr["name"]);
                            dsfcfullname = erpdb.ExecuteDataSet(cmdfcfullname);
                            // Zero rows means no non-deleted btype has this fullname, so the
                            // customer is inserted. Otherwise the first match is updated.
                            if (dsfcfullname.Tables[0].Rows.Count == 0)
                            {
                                #region 添加
                                // Customer fields map from CRM columns to the procedure's
                                // parameters, each through FunCommon.GetByteString with the number
                                // shown. These are SerialNumber to UserCode (26), Name to FullName
                                // (66), FullAddress to TelAndAddress (66), Field5 to PostCode
                                // (10), Field3 to TaxNumber (20) and Description to Comment (255).
                                // The remaining fields use 50.
                                erpdb.SetParameterValue(cmdfb, "UserCode", FunCommon.GetByteString(dr["SerialNumber"], 26));
                                erpdb.SetParameterValue(cmdfb, "FullName", FunCommon.GetByteString(dr["Name"], 66));
                                erpdb.SetParameterValue(cmdfb, "TelAndAddress", FunCommon.GetByteString(dr["FullAddress"], 66));
                                erpdb.SetParameterValue(cmdfb, "PostCode", FunCommon.GetByteString(dr["Field5"], 10));
                                erpdb.SetParameterValue(cmdfb, "TaxNumber", FunCommon.GetByteString(dr["Field3"], 20));
                                erpdb.SetParameterValue(cmdfb, "Comment", FunCommon.GetByteString(dr["Description"], 255));
                                erpdb.SetParameterValue(cmdfb, "Tel1", FunCommon.GetByteString(dr["TelePhone"], 50));
                                erpdb.SetParameterValue(cmdfb, "WWW", FunCommon.GetByteString(dr["Field4"], 50));
                                erpdb.SetParameterValue(cmdfb, "Email", FunCommon.GetByteString(dr["Email"], 50));
                                erpdb.SetParameterValue(cmdfb, "Fax", FunCommon.GetByteString(dr["Fax"], 50));
                                erpdb.SetParameterValue(cmdfb, "BankName", FunCommon.GetByteString(dr["Field6"], 50));
                                erpdb.SetParameterValue(cmdfb, "bankandacount", FunCommon.GetByteString(dr["Field2"], 50));
                                // Contact values come from the locals filled above, where most
                                // were already passed through GetByteString.
                                erpdb.SetParameterValue(cmdfb, "LinkMan1", LinkMan1);
                                erpdb.SetParameterValue(cmdfb, "LinkSex1", LinkSex1);
                                erpdb.SetParameterValue(cmdfb, "LinkBirthDay1", LinkBirthDay1);
                                erpdb.SetParameterValue(cmdfb, "LinkJob1", LinkJob1);
                                erpdb.SetParameterValue(cmdfb, "LinkCall1", LinkCall1);
                                erpdb.SetParameterValue(cmdfb, "LinkTel1", LinkTel1);
                                erpdb.SetParameterValue(cmdfb, "LinkMobile1", LinkMobile1);
                                erpdb.SetParameterValue(cmdfb, "LinkEmail1", LinkEmail1);
                                erpdb.SetParameterValue(cmdfb, "LinkPost1", LinkPost1);
                                erpdb.SetParameterValue(cmdfb, "LinkAddress1", LinkAddress1);
                                erpdb.SetParameterValue(cmdfb, "LinkComment1", LinkComment1);

                                erpdb.SetParameterValue(cmdfb, "LinkMan2", LinkMan2);
                                erpdb.SetParameterValue(cmdfb, "LinkSex2", LinkSex2);
                                erpdb.SetParameterValue(cmdfb, "LinkBirthDay2", LinkBirthDay2);
                                erpdb.SetParameterValue(cmdfb, "LinkJob2", LinkJob2);
                                erpdb.SetParameterValue(cmdfb, "LinkCall2", LinkCall2);
                                erpdb.SetParameterValue(cmdfb, "LinkTel2", LinkTel2);
                                erpdb.SetParameterValue(cmdfb, "LinkMobile2", LinkMobile2);
                                erpdb.SetParameterValue(cmdfb, "LinkEMail2", LinkEMail2);
                                erpdb.SetParameterValue(cmdfb, "LinkPost2", LinkPost2);
                                erpdb.SetParameterValue(cmdfb, "LinkAddress2", LinkAddress2);
                                erpdb.SetParameterValue(cmdfb, "LinkComment2", LinkComment2);

                                try
                                {
                                    // Runs the insert, then reads ReturnValue. A non-zero return
                                    // puts the customer's name in brackets into err, e.g. "【A】".
                                    // Only a zero return stamps updateTime on the CRM row.
                                    erpdb.ExecuteNonQuery(cmdfb);

                                    // The ReturnValue parameter is read after ExecuteNonQuery and
                                    // converted with Convert.ToInt32.
                                    return_key = Convert.ToInt32(erpdb.GetParameterValue(cmdfb, "ReturnValue"));

                                    if (return_key != 0)
                                    {
                                        err.AppendLine(string.Format("【{0}】", dr["name"].ToString()));
                                    }
                                    else
                                    {
                                        db.SetParameterValue(cmdupdatetime, "TypeID", dr["TypeID"]);
                                        db.ExecuteNonQuery(cmdupdatetime);

                                    }

                                }
                                catch (Exception ex)
                                {
                                    // An exception from the insert or the timestamp update is
                                    // recorded with the customer's name and the exception message,
                                    // and the loop moves on to the next customer.
                                    err.AppendLine(string.Format("从汽配3S到汽配同步客户【{0}】执行添加时发生错误：{1}！", dr["name"].ToString(), ex.Message));
                                }
                                #endregion
                            }
                            else
                            {
                                #region 修改
                                // drfirstcontact is reused here to hold the matched btype row, not
                                // a contact. Its TypeID selects the row that cmdfu updates.
                                drfirstcontact = dsfcfullname.Tables[0].Rows[0];
                                erpdb.SetParameterValue(cmdfu, "@TypeID", drfirstcontact["TypeID"]);
                                // Uses the same field mapping and GetByteString numbers as the
                                // insert branch, so inserts and updates write the same shapes.
                                erpdb.SetParameterValue(cmdfu, "@UserCode", FunCommon.GetByteString(dr["SerialNumber"], 26));
                                erpdb.SetParameterValue(cmdfu, "@FullName", FunCommon.GetByteString(dr["Name"], 66));
                                erpdb.SetParameterValue(cmdfu, "@TelAndAddress", FunCommon.GetByteString(dr["FullAddress"], 66));
                                erpdb.SetParameterValue(cmdfu, "@PostCode", FunCommon.GetByteString(dr["Field5"], 10));
                                erpdb.SetParameterValue(cmdfu, "@TaxNumber", FunCommon.GetByteString(dr["Field3"], 20));
                                erpdb.SetParameterValue(cmdfu, "@Comment", FunCommon.GetByteString(dr["Description"], 255));
                                erpdb.SetParameterValue(cmdfu, "@Tel1", FunCommon.GetByteString(dr["TelePhone"], 50));
                                erpdb.SetParameterValue(cmdfu, "@WWW", FunCommon.GetByteString(dr["Field4"], 50));
                                erpdb.SetParameterValue(cmdfu, "@Email", FunCommon.GetByteString(dr["Email"], 50));
                                erpdb.SetParameterValue(cmdfu, "@Fax", FunCommon.GetByteString(dr["Fax"], 50));
                                erpdb.SetParameterValue(cmdfu, "@BankName", FunCommon.GetByteString(dr["Field6"], 50));

                                try
                                {
                                    // The CRM timestamp update follows only if cmdfu returns
                                    // without an exception. ExecuteNonQuery's row count is
                                    // discarded, so success here means only that nothing was
                                    // thrown.
                                    erpdb.ExecuteNonQuery(cmdfu);
                                    db.SetParameterValue(cmdupdatetime, "TypeID", dr["TypeID"]);
                                    db.ExecuteNonQuery(cmdupdatetime);
                                }
                                catch (Exception ex)
                                {
                                    err.AppendLine(string.Format("从CRM到汽配3S到汽配同步客户【{0}】执行修改时发生错误：{1}！", dr["name"].ToString(), ex.Message));
                                }
                                #endregion
                            }

                        }
                        break;
                    case 1:
                        // Reverse pass: reads only non-deleted btype rows whose TypeID begins with
                        // erpTypeId and whose sonnum and soncount are both 0.
                        cmdfc = erpdb.GetSqlStringCommand("select * from btype where deleted=0 and TypeID like @Typeid and sonnum=0 and soncount=0");
                        // Appending "%" turns the id into a LIKE prefix. For example, "00001"
                        // becomes "00001%", which matches any TypeID starting with "00001", such
                        // as "0000100002".
                        erpTypeId += "%";
                        erpdb.AddInParameter(cmdfc, "@typeId", DbType.AnsiString, erpTypeId);


                        ds = erpdb.ExecuteDataSet(cmdfc);
                        // If no rows match, the method returns with errCode 0 and writes nothing.
                        if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                        {
                            errMsg = "指定汽配节点下没有数据！";
                            errCode = 0;
                            return;
                        }
                        // The CRM category is confirmed by looking for a CRM_InterunitStyle row
                        // with this TypeID. ExecuteScalar returns null when no row comes back,
                        // which ends the run with errCode 0.
                        DbCommand cmdexist = db.GetSqlStringCommand("select UsetempletID from CRM_InterunitStyle where TypeID=@TypeID");
                        db.AddInParameter(cmdexist, "TypeID", DbType.AnsiString, crmTypeId);

                        if (db.ExecuteScalar(cmdexist) == null)
                        {
                            errMsg = "指定的crm主分类不存在！";
                            errCode = 0;
                            return;
                        }
                        // contactkey first holds the id of the first contact group by SortOrder
                        // and is handed to CrmLinkManAddInit. The variable is later reused for
                        // contact lookups. Reassigning the local does not change the value already
                        // passed in.
                        contactkey = db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_LinkManClassification1 order by SortOrder asc"); //联系人分组

                        // Customers are matched by exact Name against the other side's FullName. A
                        // null result means there is no CRM customer with that name yet.
                        cmdsource = db.GetSqlStringCommand("select typeid from CRM_Interunit where Name=@Name");
                        db.AddInParameter(cmdsource, "@Name", DbType.AnsiString);

                        // Finds an existing contact by customer TypeID plus contact name, so a
                        // contact whose name changed is treated as a new one.
                        cmdcontact = db.GetSqlStringCommand("SELECT typeid FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID and name=@name");
                        db.AddInParameter(cmdcontact, "@InterunitTypeID", DbType.AnsiString);
                        db.AddInParameter(cmdcontact, "@name", DbType.AnsiString);

                        // The four CRM commands are built once and reused for every row. Each use
                        // below sets the parameters it needs before executing, overwriting the
                        // previous row's values.
                        cmdfc = CrmParametersInit.CrmInterunitAddInit(db, dept, crmTypeId);
                        DbCommand cmdcontactadd = CrmParametersInit.CrmLinkManAddInit(db, contactkey);
                        cmdupdatetime = CrmParametersInit.CrmInterunitModifyInit(db);
                        DbCommand cmdcontactmodify = CrmParametersInit.CrmLinkManModifyInit(db);
                        // Each row is wrapped in one try. A failure in the customer write or in
                        // either contact write is logged with the FullName, and the loop continues
                        // with the next row.
                        foreach (DataRow dr in ds.Tables[0].Rows)
                        {
                            db.SetParameterValue(cmdsource, "Name", dr["FullName"]);
                            result = db.ExecuteScalar(cmdsource);
                            try
                            {
                                if (result == null)
                                {
                                    // For a new customer, the other side's columns map onto the
                                    // add command's chv* parameters. For example, UserCode goes to
                                    // chvSerialNumber, TelAndAddress to chvField1, BankAndAcount
                                    // to chvField2, WWW to chvField4 and BankName to chvField6.
                                    db.SetParameterValue(cmdfc, "chvSerialNumber", Utility.ConvertToStr(dr["UserCode"]));
                                    db.SetParameterValue(cmdfc, "chvName", Utility.ConvertToStr(dr["FullName"]));
                                    db.SetParameterValue(cmdfc, "chvTelephone", Utility.ConvertToStr(dr["Tel1"]));
                                    db.SetParameterValue(cmdfc, "chvFax", Utility.ConvertToStr(dr["Fax"]));
                                    db.SetParameterValue(cmdfc, "chvEmail", Utility.ConvertToStr(dr["Email"]));
                                    db.SetParameterValue(cmdfc, "chvDescription", Utility.ConvertToStr(dr["Comment"]));
                                    db.SetParameterValue(cmdfc, "chvField1", Utility.ConvertToStr(dr["TelAndAddress"]));
                                    db.SetParameterValue(cmdfc, "chvField2", Utility.ConvertToStr(dr["BankAndAcount"]));
                                    db.SetParameterValue(cmdfc, "chvField3", Utility.ConvertToStr(dr["TaxNumber"]));
                                    db.SetParameterValue(cmdfc, "chvField4", Utility.ConvertToStr(dr["WWW"]));
                                    db.SetParameterValue(cmdfc, "chvField5", Utility.ConvertToStr(dr["PostCode"]));
                                    db.SetParameterValue(cmdfc, "chvField6", Utility.ConvertToStr(dr["BankName"]));


                                    db.ExecuteNonQuery(cmdfc);
                                    // chvTypeID is read back as the new CRM customer's key and
                                    // stored in result. The contact inserts below use it as
                                    // chvInterunitTypeID.
                                    result = db.GetParameterValue(cmdfc, "chvTypeID");

                                    return_key = Convert.ToInt32(erpdb.GetParameterValue(cmdfc, "RETURN_VALUE"));
                                    // A non-zero return code skips both contacts and records a
                                    // message: -101 for a customer that already exists, -102 for a
                                    // duplicate serial number, and any other value as unknown.
                                    if (return_key != 0)
                                    {
                                        switch (return_key)
                                        {
                                            case -101:
                                                err.AppendLine(string.Format("从汽配到ECT同步客户【{0}】发生错误：该客户已经存在！", Utility.ConvertToStr(dr["FullName"])));
                                                break;
                                            case -102:
                                                err.AppendLine(string.Format("从汽配到ECT同步客户【{0}】发生错误：客户编号重复！", Utility.ConvertToStr(dr["FullName"])));
                                                break;
                                            default:
                                                err.AppendLine(string.Format("从汽配到ECT同步客户【{0}】发生错误：未知错误！", Utility.ConvertToStr(dr["FullName"])));
                                                break;
                                        }

                                    }
                                    else
                                    {
                                        #region 第一联系人
                                        // A contact is added only when its LinkMan name is
                                        // non-empty after Utility.ConvertToStr. A true sex value
                                        // maps to "Male" and false maps to "FeMale".
                                        if (Utility.ConvertToStr(dr["LinkMan1"]).Length > 0)
                                        {
                                            db.SetParameterValue(cmdcontactadd, "chvInterunitTypeID", result);
                                            db.SetParameterValue(cmdcontactadd, "chvName", Utility.ConvertToStr(dr["LinkMan1"]));
                                            db.SetParameterValue(cmdcontactadd, "chvSex", Utility.ConvertToBool(dr["LinkSex1"]) ? "Male" : "FeMale");
                                            db.SetParameterValue(cmdcontactadd, "dtmBirthday", Utility.ConvertToDateTime(dr["LinkBirthDay1"]));
                                            db.SetParameterValue(cmdcontactadd, "chvJob", Utility.ConvertToStr(dr["LinkJob1"]));
                                            db.SetParameterValue(cmdcontactadd, "chvPostalCode", Utility.ConvertToStr(dr["LinkPost1"]));
                                            db.SetParameterValue(cmdcontactadd, "chvOfficePhone", Utility.ConvertToStr(dr["LinkTel1"]));
                                            db.SetParameterValue(cmdcontactadd, "chvMobilePhone", Utility.ConvertToStr(dr["LinkMobile1"]));
                                            db.SetParameterValue(cmdcontactadd, "chvOfficeEMail", Utility.ConvertToStr(dr["LinkEMail1"]));
                                            db.SetParameterValue(cmdcontactadd, "chvAddress", Utility.ConvertToStr(dr["LinkAddress1"]));
                                            db.SetParameterValue(cmdcontactadd, "chvDescription", Utility.ConvertToStr(dr["LinkComment1"]));
                                            db.ExecuteNonQuery(cmdcontactadd);
                                        }
                                        #endregion

                                        #region 第二联系人
                                        // cmdcontactadd is shared with contact 1, and every
                                        // parameter set there is set again here, so no value from
                                        // the first contact carries into the second.
                                        if (Utility.ConvertToStr(dr["LinkMan2"]).Length > 0)
                                        {
                                            db.SetParameterValue(cmdcontactadd, "chvInterunitTypeID", result);
                                            db.SetParameterValue(cmdcontactadd, "chvName", Utility.ConvertToStr(dr["LinkMan2"]));
                                            db.SetParameterValue(cmdcontactadd, "chvSex", Utility.ConvertToBool(dr["LinkSex2"]) ? "Male" : "FeMale");
                                            db.SetParameterValue(cmdcontactadd, "dtmBirthday", Utility.ConvertToDateTime(dr["LinkBirthDay2"]));
                                            db.SetParameterValue(cmdcontactadd, "chvJob", Utility.ConvertToStr(dr["LinkJob2"]));
                                            db.SetParameterValue(cmdcontactadd, "chvPostalCode", Utility.ConvertToStr(dr["LinkPost2"]));
                                            db.SetParameterValue(cmdcontactadd, "chvOfficePhone", Utility.ConvertToStr(dr["LinkTel2"]));
                                            db.SetParameterValue(cmdcontactadd, "chvMobilePhone", Utility.ConvertToStr(dr["LinkMobile2"]));
                                            db.SetParameterValue(cmdcontactadd, "chvOfficeEMail", Utility.ConvertToStr(dr["LinkEMail2"]));
                                            db.SetParameterValue(cmdcontactadd, "chvAddress", Utility.ConvertToStr(dr["LinkAddress2"]));
                                            db.SetParameterValue(cmdcontactadd, "chvDescription", Utility.ConvertToStr(dr["LinkComment2"]));
                                            db.ExecuteNonQuery(cmdcontactadd);
                                        }
                                        #endregion

                                    }
                                }
                                else
                                {
                                    #region 修改客户
                                    // For an existing customer, the mapping is the same as the add
                                    // path except chvField4, which this branch does not set. The
                                    // customer key found by name selects the row.
                                    db.SetParameterValue(cmdupdatetime, "chvSerialNumber", Utility.ConvertToStr(dr["UserCode"]));
                                    db.SetParameterValue(cmdupdatetime, "chvName", Utility.ConvertToStr(dr["FullName"]));
                                    db.SetParameterValue(cmdupdatetime, "chvTelephone", Utility.ConvertToStr(dr["Tel1"]));
                                    db.SetParameterValue(cmdupdatetime, "chvFax", Utility.ConvertToStr(dr["Fax"]));
                                    db.SetParameterValue(cmdupdatetime, "chvEmail", Utility.ConvertToStr(dr["Email"]));
                                    db.SetParameterValue(cmdupdatetime, "chvDescription", Utility.ConvertToStr(dr["Comment"]));
                                    db.SetParameterValue(cmdupdatetime, "chvField1", Utility.ConvertToStr(dr["TelAndAddress"]));
                                    db.SetParameterValue(cmdupdatetime, "chvField2", Utility.ConvertToStr(dr["BankAndAcount"]));
                                    db.SetParameterValue(cmdupdatetime, "chvField3", Utility.ConvertToStr(dr["TaxNumber"]));

                                    db.SetParameterValue(cmdupdatetime, "chvField5", Utility.ConvertToStr(dr["PostCode"]));
                                    db.SetParameterValue(cmdupdatetime, "chvField6", Utility.ConvertToStr(dr["BankName"]));

                                    db.SetParameterValue(cmdupdatetime, "Typeid", result);

                                    db.ExecuteNonQuery(cmdupdatetime);
                                    #endregion

                                    #region 第1联系人
                                    // Each named contact is looked up under this customer. No
                                    // match adds it through cmdcontactadd; a match updates it
                                    // through cmdcontactmodify using the returned TypeID.
                                    if (Utility.ConvertToStr(dr["LinkMan1"]).Length > 0)
                                    {
                                        db.SetParameterValue(cmdcontact, "InterunitTypeID", result);
                                        db.SetParameterValue(cmdcontact, "name", dr["LinkMan1"]);

                                        // contactkey now holds the found contact's key, or null.
                                        // The contact-group id kept earlier is no longer in this
                                        // variable.
                                        contactkey = db.ExecuteScalar(cmdcontact);
                                        if (contactkey == null)
                                        {
                                            #region 添加客户联系人
                                            db.SetParameterValue(cmdcontactadd, "chvInterunitTypeID", result);
                                            db.SetParameterValue(cmdcontactadd, "chvName", Utility.ConvertToStr(dr["LinkMan1"]));
                                            db.SetParameterValue(cmdcontactadd, "chvSex", Utility.ConvertToBool(dr["LinkSex1"]) ? "Male" : "FeMale");
                                            db.SetParameterValue(cmdcontactadd, "dtmBirthday", Utility.ConvertToDateTime(dr["LinkBirthDay1"]));
                                            db.SetParameterValue(cmdcontactadd, "chvJob", Utility.ConvertToStr(dr["LinkJob1"]));
                                            db.SetParameterValue(cmdcontactadd, "chvPostalCode", Utility.ConvertToStr(dr["LinkPost1"]));
                                            db.SetParameterValue(cmdcontactadd, "chvOfficePhone", Utility.ConvertToStr(dr["LinkTel1"]));
                                            db.SetParameterValue(cmdcontactadd, "chvMobilePhone", Utility.ConvertToStr(dr["LinkMobile1"]));
                                            db.SetParameterValue(cmdcontactadd, "chvOfficeEMail", Utility.ConvertToStr(dr["LinkEMail1"]));
                                            db.SetParameterValue(cmdcontactadd, "chvAddress", Utility.ConvertToStr(dr["LinkAddress1"]));
                                            db.SetParameterValue(cmdcontactadd, "chvDescription", Utility.ConvertToStr(dr["LinkComment1"]));

                                            db.ExecuteNonQuery(cmdcontactadd);
                                            #endregion
                                        }
                                        else
                                        {
                                            #region 修改联系人
                                            db.SetParameterValue(cmdcontactmodify, "TypeID", contactkey);
                                            db.SetParameterValue(cmdcontactmodify, "chvName", Utility.ConvertToStr(dr["LinkMan1"]));
                                            db.SetParameterValue(cmdcontactmodify, "chvSex", Utility.ConvertToBool(dr["LinkSex1"]) ? "Male" : "FeMale");
                                            db.SetParameterValue(cmdcontactmodify, "dtmBirthday", Utility.ConvertToDateTime(dr["LinkBirthDay1"]));
                                            db.SetParameterValue(cmdcontactmodify, "chvJob", Utility.ConvertToStr(dr["LinkJob1"]));
                                            db.SetParameterValue(cmdcontactmodify, "chvPostalCode", Utility.ConvertToStr(dr["LinkPost1"]));
                                            db.SetParameterValue(cmdcontactmodify, "chvOfficePhone", Utility.ConvertToStr(dr["LinkTel1"]));
                                            db.SetParameterValue(cmdcontactmodify, "chvMobilePhone", Utility.ConvertToStr(dr["LinkMobile1"]));
                                            db.SetParameterValue(cmdcontactmodify, "chvOfficeEMail", Utility.ConvertToStr(dr["LinkEMail1"]));
                                            db.SetParameterValue(cmdcontactmodify, "chvAddress", Utility.ConvertToStr(dr["LinkAddress1"]));
                                            db.SetParameterValue(cmdcontactmodify, "chvDescription", Utility.ConvertToStr(dr["LinkComment1"]));
                                            db.ExecuteNonQuery(cmdcontactmodify);

                                            #endregion
                                        }
                                    }
                                    #endregion

                                    #region 第2联系人
                                    // Same add-or-modify logic as contact 1, using the *2 columns.
                                    // A blank LinkMan2 leaves any existing second contact
                                    // untouched.
                                    if (Utility.ConvertToStr(dr["LinkMan2"]).Length > 0)
                                    {
                                        db.SetParameterValue(cmdcontact, "InterunitTypeID", result);
                                        db.SetParameterValue(cmdcontact, "name", dr["LinkMan2"]);

                                        contactkey = db.ExecuteScalar(cmdcontact);
                                        if (contactkey == null)
                                        {
                                            #region 添加客户联系人
                                            db.SetParameterValue(cmdcontactadd, "chvInterunitTypeID", result);
                                            db.SetParameterValue(cmdcontactadd, "chvName", Utility.ConvertToStr(dr["LinkMan2"]));
                                            db.SetParameterValue(cmdcontactadd, "chvSex", Utility.ConvertToBool(dr["LinkSex2"]) ? "Male" : "FeMale");
                                            db.SetParameterValue(cmdcontactadd, "dtmBirthday", Utility.ConvertToDateTime(dr["LinkBirthDay2"]));
                                            db.SetParameterValue(cmdcontactadd, "chvJob", Utility.ConvertToStr(dr["LinkJob2"]));
                                            db.SetParameterValue(cmdcontactadd, "chvPostalCode", Utility.ConvertToStr(dr["LinkPost2"]));
                                            db.SetParameterValue(cmdcontactadd, "chvOfficePhone", Utility.ConvertToStr(dr["LinkTel2"]));
                                            db.SetParameterValue(cmdcontactadd, "chvMobilePhone", Utility.ConvertToStr(dr["LinkMobile2"]));
                                            db.SetParameterValue(cmdcontactadd, "chvOfficeEMail", Utility.ConvertToStr(dr["LinkEMail2"]));
                                            db.SetParameterValue(cmdcontactadd, "chvAddress", Utility.ConvertToStr(dr["LinkAddress2"]));
                                            db.SetParameterValue(cmdcontactadd, "chvDescription", Utility.ConvertToStr(dr["LinkComment2"]));

                                            db.ExecuteNonQuery(cmdcontactadd);
                                            #endregion
                                        }
                                        else
                                        {
                                            #region 修改联系人
                                            db.SetParameterValue(cmdcontactmodify, "TypeID", contactkey);
                                            db.SetParameterValue(cmdcontactmodify, "chvName", Utility.ConvertToStr(dr["LinkMan2"]));
                                            db.SetParameterValue(cmdcontactmodify, "chvSex", Utility.ConvertToBool(dr["LinkSex2"]) ? "Male" : "FeMale");
                                            db.SetParameterValue(cmdcontactmodify, "dtmBirthday", Utility.ConvertToDateTime(dr["LinkBirthDay2"]));
                                            db.SetParameterValue(cmdcontactmodify, "chvJob", Utility.ConvertToStr(dr["LinkJob2"]));
                                            db.SetParameterValue(cmdcontactmodify, "chvPostalCode", Utility.ConvertToStr(dr["LinkPost2"]));
                                            db.SetParameterValue(cmdcontactmodify, "chvOfficePhone", Utility.ConvertToStr(dr["LinkTel2"]));
                                            db.SetParameterValue(cmdcontactmodify, "chvMobilePhone", Utility.ConvertToStr(dr["LinkMobile2"]));
                                            db.SetParameterValue(cmdcontactmodify, "chvOfficeEMail", Utility.ConvertToStr(dr["LinkEMail2"]));
                                            db.SetParameterValue(cmdcontactmodify, "chvAddress", Utility.ConvertToStr(dr["LinkAddress2"]));
                                            db.SetParameterValue(cmdcontactmodify, "chvDescription", Utility.ConvertToStr(dr["LinkComment2"]));
                                            db.ExecuteNonQuery(cmdcontactmodify);
                                            #endregion
                                        }
                                    }
                                    #endregion
                                }
                            }
                            catch (Exception ex)
                            {
                                // The message includes the FullName and the exception text. Any
                                // braces in either are escaped later, before formatting.
                                err.AppendLine(string.Format("从汽配到CRM同步客户【{0}】发生错误：{1}！", dr["FullName"], ex.Message));
                            }
                        }

                        break;
                    // Any other direction leaves err empty, so the run reports success with
                    // nothing done.
                    default:
                        break;
                }
            }
            else
            {
                // Unsupported objects return here with errCode 0. The message has no {0} slot, so
                // it is already final.
                errMsg = "不支持该类型数据同步";
                return;
            }
            // Any recorded failure switches the message to the error template and sets errCode to
            // -1.
            if (err.Length > 0)
            {
                if (direction == 0)
                {
                    // Braces in the collected text are doubled so string.Format treats them as
                    // literals. For example, a customer named "A{1}" becomes "A{{1}}" and prints
                    // as "A{1}" instead of making Format throw.
                    errMsg = "从CRM到汽配同步完成，下列{0}同步发生错误：" + err.ToString().Replace("{", "{{").Replace("}", "}}");
                }
                else
                {
                    errMsg = "从汽配到CRM同步完成，下列{0}同步发生错误：" + err.ToString().Replace("{", "{{").Replace("}", "}}");
                }
                errCode = -1;
            }

            // Fills {0} with tablename. For example, "从CRM到汽配{0}同步完成" becomes "从CRM到汽配客户同步完成".
            errMsg = string.Format(errMsg, tablename);
        }

        public bool ProductVerIsOK(out string errMsg)
        {
            // Returns true only when the other database has a user table named sysdata with a
            // Version row. errMsg then carries the upper-cased version, e.g. "v1.2" becomes
            // "V1.2".
            errMsg = "";

            // This first check runs outside the try, so a connection failure throws to the caller
            // instead of returning false.
            object objResult = erpdb.ExecuteScalar(CommandType.Text, "select 1 from dbo.sysobjects where id = object_id(N'[dbo].[sysdata]') and OBJECTPROPERTY(id, N'IsUserTable') = 1");
            if (objResult == null)
            {
                errMsg = "连接的数据库错误，请选择正确的汽配汽修数据库!";
                return false;
            }

            try
            {
                // ExecuteScalar gives null when there is no row with SubName 'Version', which is
                // reported as the wrong database.
                objResult = erpdb.ExecuteScalar(CommandType.Text, "select SubValue from sysdata where SubName='Version'");
                if (objResult == null)
                {
                    errMsg = "连接的数据库错误，请选择正确的汽配汽修数据库!";
                    return false;
                }
                // A SubValue that is not a string, including DBNull, fails this cast and is
                // reported through the catch with a false result.
                string version = (string)objResult;
                errMsg = "当前程序版本号为：" + version.ToUpper();
                return true;
            }
            catch (Exception ex)
            {
                errMsg = "发生错误：" + ex.Message;
                return false;
            }

        }


    }
}
