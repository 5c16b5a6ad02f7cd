/*
 * Copies customers, commodities, employees and departments between a CRM SQL Server database and
 * an ERP SQL Server database, in either direction. Synchronization is the single entry point. It
 * lowercases the object kind and loads the source rows from one side. It then confirms that the
 * target node exists on the other side, prepares its lookup, insert and update commands once, and
 * walks the rows, matching each by name to choose between insert and update. Per-record failures
 * collect in one StringBuilder, which becomes errCode -1 and a combined message at the end.
 * Departments form a tree, so two recursive helpers carry the target-side parent id down each
 * level; ProductVerIsOK separately checks the ERP schema.
 */
using Microsoft.Practices.EnterpriseLibrary.Data;
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using ZalvoLio.Frame.Common;

namespace ZalvoLio.Frame.DataSync
{
    /// <summary>
    /// Keeps one Enterprise Library Database per side and no other state between calls. Every
    /// command, DataSet and error buffer therefore lives inside a single method call, and calls do
    /// not see each other's prepared commands.
    /// </summary>
    public class V3 : IDataSync
    {
        /// <summary>
        /// CRM side. Synchronization reads from it when direction is 0 and writes to it when
        /// direction is 1; the updateTime stamps after a CRM-to-ERP copy also go here.
        /// </summary>
        private Database db;
        /// <summary>
        /// ERP side: the write target when direction is 0 and the read source when direction is 1.
        /// ProductVerIsOK inspects only this database.
        /// </summary>
        private Database erpdb;
        /// <summary>
        /// Takes two connection strings, CRM first and ERP second; passing them in the other order
        /// would send every query to the wrong schema.
        /// </summary>
        public V3(string crmconstr, string erpconstr)
        {
           // Both are SqlDatabase instances, whose parameter helpers add a leading @ to a name
           // that lacks one, so calls below that use "UserCode" and "@UserCode" address the same
           // parameter.
           db = new Microsoft.Practices.EnterpriseLibrary.Data.Sql.SqlDatabase(crmconstr);
           erpdb = new Microsoft.Practices.EnterpriseLibrary.Data.Sql.SqlDatabase(erpconstr);
        }

        /// <summary>
        /// 从CRM到V3部门同步
        /// </summary>
        void CrmToV3DeptSync(DataSet ds, string sourceParent, string destParent,StringBuilder errs)
        {
            // Walks one level of the CRM department tree. It takes the rows of ds whose ParentID
            // equals sourceParent and makes sure each has an ERP department with the same full
            // name under destParent. It then recurses into that row's children, passing the ERP id
            // it found or created as the new destParent. Example: with rows A (ParentID P) and B
            // (ParentID A), a call with P and ERP node E finds or creates A under E, say as E1,
            // and then B under E1. Insert failures go to errs; the lookup at the top of each pass
            // runs outside the try.
            object findd;
            int addreturn;
            string addparent;
            // ds already holds every department below the chosen CRM root, so filtering on
            // ParentID in memory finds this level's children without another query. An empty
            // result ends this branch of the recursion.
            DataRow[] drs = ds.Tables[0].Select(string.Format("ParentID='{0}'", sourceParent));
            if (drs.Length == 0) { return; }
            // The lookup and insert commands are built once per level because destParent is the
            // same for every sibling; only the name and code change inside the loop. The name
            // match is limited to destParent, so the same name under another ERP parent does not
            // count as existing.
            DbCommand getdepartmentcommand = erpdb.GetSqlStringCommand("SELECT top 1 TypeID FROM dbo.department where Fullname=@Fullname and Parid=@Parid");
            erpdb.AddInParameter(getdepartmentcommand, "@Fullname", DbType.AnsiString);
            erpdb.AddInParameter(getdepartmentcommand, "@Parid", DbType.AnsiString, destParent);

            // Gp_InsertDForCrm is the procedure that Synchronization creates when the ERP database
            // lacks it. Its return value reports the outcome, and its @Typeid output carries the
            // new ERP id.
            DbCommand adddepartmentcommand = erpdb.GetStoredProcCommand("Gp_InsertDForCrm");
            // ReturnValue is added by hand because this command does not use parameter discovery;
            // its value is read back after each execution.
            erpdb.AddParameter(adddepartmentcommand, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Default, DBNull.Value);
            erpdb.AddInParameter(adddepartmentcommand, "@Parid", DbType.AnsiString, destParent);
            erpdb.AddInParameter(adddepartmentcommand, "@DbName", DbType.AnsiString, "Department");
            erpdb.AddInParameter(adddepartmentcommand, "@UserCode", DbType.String);
            erpdb.AddInParameter(adddepartmentcommand, "@FullName", DbType.AnsiString);
            // Optional text inputs go out as empty strings. Because @PyCode is empty, the
            // installed procedure takes PyCode from fun_getPy applied to the full name.
            erpdb.AddInParameter(adddepartmentcommand, "@SimpleName", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(adddepartmentcommand, "@Comment", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(adddepartmentcommand, "@LinkMan", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(adddepartmentcommand, "@Tel", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(adddepartmentcommand, "@Fax", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(adddepartmentcommand, "@PyCode", DbType.AnsiString, string.Empty);
            // @Typeid is an output of up to 25 characters, matching the varchar(25) declaration in
            // the installed procedure.
            erpdb.AddOutParameter(adddepartmentcommand, "@Typeid", DbType.AnsiString, 25);

            foreach (DataRow dr in drs)
            {
                // This lookup runs before the try block. A database error here therefore leaves
                // the method and unwinds every enclosing recursion level, not just this row.
                erpdb.SetParameterValue(getdepartmentcommand, "@Fullname", dr["name"]);
                findd = erpdb.ExecuteScalar(getdepartmentcommand);
                addparent = string.Empty;
                try
                {
                    // Only a missing department is inserted. An existing one is reused as the
                    // parent for the children, and nothing about it is updated.
                    if (findd == null)
                    {
                        // Each insert gets a fresh code from Utility.GetGuid. SqlDatabase adds the
                        // missing @, so this sets @UserCode, and FullName likewise reaches
                        // @FullName.
                        erpdb.SetParameterValue(adddepartmentcommand, "UserCode",Utility.GetGuid());
                        erpdb.SetParameterValue(adddepartmentcommand, "FullName", dr["Name"]);
                        erpdb.ExecuteNonQuery(adddepartmentcommand);
                        addreturn = Convert.ToInt32(erpdb.GetParameterValue(adddepartmentcommand, "ReturnValue"));
                        // The installed procedure sets @Typeid to an empty string before its
                        // checks. On an early error return this read therefore yields an empty
                        // string rather than an id.
                        addparent = erpdb.GetParameterValue(adddepartmentcommand, "TypeId").ToString();
                        // In the installed procedure these codes mean the parent id already
                        // appears in Billindex or Employee (-301), OrderIndex (-501),
                        // FapiaoBillIndex (-511) or LendIndex (-502). Every sibling shares that
                        // parent, so break ends this whole level instead of trying each remaining
                        // row. The caller's level then continues with its next row.
                        if (addreturn == -301 || addreturn == -501 || addreturn == -511 || addreturn == -502)
                        {
                            errs.AppendLine(string.Format("【{0}】指定的父节点部门已经使用，无法分类", dr["name"].ToString()));
                            break;
                        }
                        // Any other non-zero return, such as -1, -2 or -303 from the procedure, is
                        // reported with its code and skips this department and its children.
                        if (addreturn != 0)
                        {
                            errs.AppendLine(string.Format("【{0}】发生错误，代码【{1}】", dr["name"].ToString(), addreturn));
                            continue;
                        }
                        // Read again once the return code is zero; this is the id under which this
                        // row's children will be placed.
                        addparent = erpdb.GetParameterValue(adddepartmentcommand, "TypeId").ToString();
                    }
                    else
                    {
                        // An existing match supplies its TypeID directly as the parent for the
                        // next level.
                        addparent = findd.ToString();
                    }
                }
                catch (Exception ex)
                {
                    // An exception skips this department and its children.
                    errs.AppendLine((string.Format("从CRM到V3同步部门【{0}】发生错误：{1}！", dr["Name"].ToString(), ex.Message)));
                    continue;
                }
                // Recursion happens only when the CRM row has children in ds. DataRow column
                // lookup falls back to a case-insensitive match, so "Typeid" and "TypeId" both
                // reach the TypeID column of the source query.
                if (ds.Tables[0].Select(string.Format("ParentID='{0}'", dr["Typeid"])).Length !=0)
                {
                    // This row's CRM id becomes the new sourceParent, and the ERP id held in
                    // addparent becomes the new destParent. Recursion depth therefore equals the
                    // depth of the CRM subtree.
                    CrmToV3DeptSync(ds, dr["TypeId"].ToString(), addparent, errs);
                }
            }
        }


        /// <summary>
        /// 从V3到CRM部门同步
        /// </summary>
        void V3ToCrmDeptSync(DataSet ds, string sourceParent, string destParent, StringBuilder errs)
        {
            // Mirror of CrmToV3DeptSync for the opposite direction. Here ds holds ERP departments
            // with TypeId, FullName and Parid, sourceParent is an ERP id and destParent is a CRM
            // department id. Each child is found in CRM_Department by Name and Parentid, or added
            // through spCRM_DepartmentAdd, and the resulting CRM id is passed down to that row's
            // own children.
            object findd;
            string addparent="";
            // The in-memory filter selects the ERP rows whose Parid equals sourceParent; no rows
            // ends this branch. At the first call those are the direct children of erpTypeId.
            DataRow[] drs = ds.Tables[0].Select(string.Format("ParID='{0}'", sourceParent));
            if (drs.Length == 0) { return; }
            // Parentid is fixed to destParent for the whole level, so only @Name changes per row
            // and a name match is scoped to this CRM parent.
            DbCommand getdepartmentcommand = db.GetSqlStringCommand("select typeid from CRM_Department where Name=@Name and Parentid=@parenttypeID");
            db.AddInParameter(getdepartmentcommand, "@Name", DbType.AnsiString);
            db.AddInParameter(getdepartmentcommand, "@parenttypeID", DbType.AnsiString, destParent);
            string insertstoredname = "spCRM_DepartmentAdd";
            DbCommand adddepartmentcommand = db.GetStoredProcCommand(insertstoredname);
            // DiscoverParameters asks the server for the procedure's parameter list, so the loop
            // below can preset inputs by name without spelling out the whole signature. Because
            // the command is rebuilt on every call, each recursion level costs one discovery round
            // trip.
            db.DiscoverParameters(adddepartmentcommand);
            // Every input except @chvparentid starts as DBNull. @chvName is filled per row later,
            // so any other parameter the procedure declares reaches it as a database null.
            foreach (DbParameter param in adddepartmentcommand.Parameters)  //参数的初始化设置，样的可以参考ie的储存过程，减小添加后了又要修改的麻烦
            {
                //如果是返回参数，启动一次循环
                if (param.Direction == ParameterDirection.Output) continue;
                // Names are lowercased so that the case labels match discovered names whatever
                // their case on the server.
                string paraname = param.ParameterName.ToLower();
                switch (paraname)
                {
                    
                    case "@chvparentid":
                         param.Value = destParent;
                        break;
                        
                    default:
                        param.Value = DBNull.Value;
                        break;
                }
                // Covers a null destParent. A parameter whose Value is null is treated by ADO.NET
                // as not supplied, whereas DBNull sends an explicit database null.
                if (param.Value == null) param.Value = DBNull.Value;
            }
            foreach (DataRow dr in drs)
            {
                // The CRM lookup runs outside the try, so a failure here ends the whole walk with
                // an exception.
                db.SetParameterValue(getdepartmentcommand, "@name", dr["Fullname"]);
                findd = db.ExecuteScalar(getdepartmentcommand);
                addparent = string.Empty;
                try
                {
                    // Only new names are inserted. An existing CRM department is left unchanged,
                    // and only its TypeID is used as the parent for the next level.
                    if (findd == null)
                    {
                        db.SetParameterValue(adddepartmentcommand, "@chvName", dr["FullName"]);
                        db.ExecuteNonQuery(adddepartmentcommand);
                        // A non-zero return skips this department and its subtree and reports the
                        // name only.
                        int addreturn = Convert.ToInt32(db.GetParameterValue(adddepartmentcommand, "@RETURN_VALUE"));
                        // @chvTypeID is read before the return code is checked; it is used only
                        // when the code is zero.
                        addparent = db.GetParameterValue(adddepartmentcommand, "@chvTypeID").ToString();
                        if (addreturn != 0)
                        {
                            // Only the bracketed name is logged here, without the return code.
                            errs.AppendLine(string.Format("【{0}】", dr["FullName"].ToString()));
                            continue;
                        }
                    }
                    else
                    {
                        addparent = findd.ToString();
                    }
                }
                catch (Exception ex)
                {
                    // After an exception the loop continues with the next row; the children of
                    // this row are skipped.
                    errs.AppendLine((string.Format("从V3到CRM同步部门【{0}】发生错误：{1}！", dr["FullName"].ToString(), ex.Message)));
                    continue;
                }
                // Descends only when the ERP row has children in ds. It passes the ERP id as the
                // new source parent and the CRM id now in addparent as the new target parent.
                if (ds.Tables[0].Select(string.Format("ParID='{0}'", dr["Typeid"])).Length != 0)
                {
                    V3ToCrmDeptSync(ds, dr["TypeId"].ToString(), addparent, errs);
                }
            }
        }
        /// <summary>
        /// 数据同步
        /// </summary>
        /// <param name="direction">方向  0:crm到ERP  1:ERP到CRM</param>
        /// <param name="crmTypeId">主Crm类型ID</param>
        /// <param name="erpTypeId">ERPTypeID</param>
        /// <param name="strObject">对象字符串</param>
        public void Synchronization(int direction, string crmTypeId, string erpTypeId, string strObject,string dept, out string errMsg, out int errCode,int syncVip=0)
        {
            // Entry point for every sync. direction 0 copies CRM to ERP and 1 copies ERP to CRM,
            // and strObject selects the kind of record. crmTypeId and erpTypeId name the category
            // or node on each side; for csingle crmTypeId is one commodity's TypeID. dept is
            // handed to the CRM insert commands, and syncVip adds VIP card rows when customers go
            // to CRM. On return errCode is 0 or -1 and errMsg holds a readable summary. The method
            // returns early, with a specific message, when there is nothing to copy or the target
            // node is missing.
            errCode = 0;
            // Any direction other than 0 takes the second template. Only 0 and 1 do work inside
            // the switch, so another value returns that success text with errCode 0 and nothing
            // changed.
            if (direction == 0)
                errMsg = "从CRM到V3{0}同步完成。";
            else
                errMsg = "从V3到CRM{0}同步完成。";
            // A blank department code is replaced with "001" before any CRM insert command that
            // takes dept is prepared.
            if (string.IsNullOrWhiteSpace(dept))
            {
                dept = "001";
            }
            // Collects one line per failed record across the whole run. Its length alone decides
            // at the end whether errCode becomes -1.
            StringBuilder errs = new StringBuilder();
            // Command variables are declared once here but assigned afresh inside each branch, so
            // no prepared command is shared between kinds or directions.
            DbCommand canSynchronizationCommand,findbillindexObjectCommand,findLinkManCommand,findVipCardCommand,
                getDataSourceCommand, addCommand, addLinkManCommand,addVipCardCommand, modifyCommand,modifyLinkmanCommand,modifyVipCardCommand,
                modifyUpdateTimeCommand;
            DataSet dsRes, dsSource,dsLinkMan;
            object findObjectResult, findbillindexObjectResult, findLinkManResult,defaultLinkmanClassId;
            int sqlReturnValue;
            DataRow drSource;
            string tname = string.Empty;
            string insertStoreName = string.Empty;
            // Lowercasing makes the kind match case-insensitive. A null strObject throws
            // NullReferenceException here, before either database is touched.
            strObject = strObject.ToLower();
            switch (strObject)
            {
                case "interunit":
                case "isingle":
                    // tname is the display word that fills the {0} slot of the final message. It
                    // is set before any early return, but the early-return messages contain no
                    // slot.
                    tname = "客户"; 
                    if (direction == 0) //从CRM往V3同步
                    {
                        //判断主分类下是否有客户数据，或者单个客户是否存在
                        if (strObject == "interunit")//主分类
                        {
                            // For a category sync, CrmParametersInit.CrmSyncInterunitInit builds
                            // the source query against the CRM database. An empty result returns
                            // errCode 0 with a no-data message.
                            getDataSourceCommand = CrmParametersInit.CrmSyncInterunitInit(db, false, crmTypeId);
                            dsSource = db.ExecuteDataSet(getDataSourceCommand);
                            // Each empty-result check treats a null DataSet, zero tables and zero
                            // rows alike as no data.
                            if (dsSource == null || dsSource.Tables.Count == 0 || dsSource.Tables[0].Rows.Count == 0)
                            {
                                errMsg = "指定的客户主分类下没有客户数据需要同步！";
                                errCode = 0;
                                return;
                            }
                        }
                        else if (strObject == "isingle")//单个客户
                        {
                            // The same helper called with true builds the single-customer variant
                            // for crmTypeId.
                            getDataSourceCommand = CrmParametersInit.CrmSyncInterunitInit(db, true, crmTypeId);
                            dsSource = db.ExecuteDataSet(getDataSourceCommand);
                            if (dsSource == null || dsSource.Tables.Count == 0 || dsSource.Tables[0].Rows.Count == 0)
                            {
                                errMsg = "没有客户数据需要同步！";
                                errCode = 0;
                                return;
                            }
                        }
                        else
                        {
                            throw new Exception("无法确定同步类型。");
                        }

                        //关系人查询命令
                        findLinkManCommand = db.GetSqlStringCommand("SELECT top 2 Name, Sex, BirthDay, Job, OfficePhone, Fax, OfficeEMail, PersonEMail, \r\n                                                                MailAddress, Address, PostalCode, HomePhone, Description, DefaultLinkMan,MobilePhone\r\n                                                                FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID order by DefaultLinkMan desc ");
                        // At most two contacts are read per customer, rows with the higher
                        // DefaultLinkMan value first, so that contact becomes contact 1 of the ERP
                        // row. The ERP row has slots for exactly two contacts.
                        db.AddInParameter(findLinkManCommand, "@InterunitTypeID", DbType.AnsiString);

                        //更新updateTime 
                        modifyUpdateTimeCommand = db.GetSqlStringCommand("update CRM_Interunit set updateTime=getdate() where typeid=@TypeID");
                        // Sets CRM_Interunit.updateTime to the server's current time for one
                        // customer. It runs only after that customer's ERP write succeeded.
                        db.AddInParameter(modifyUpdateTimeCommand, "@TypeID", DbType.AnsiString);
                        //查找ERP节点是否存V3在命令
                        canSynchronizationCommand = erpdb.GetSqlStringCommand("select 1 from btype where typeId=@typeId and deleted=0");
                        // The call stops with errCode -1, before any customer is written, unless
                        // erpTypeId is a btype row with deleted=0.
                        erpdb.AddInParameter(canSynchronizationCommand, "@typeId", DbType.AnsiString, erpTypeId);
                        dsRes = erpdb.ExecuteDataSet(canSynchronizationCommand);
                        if (dsRes == null || dsRes.Tables.Count == 0 || dsRes.Tables[0].Rows.Count == 0)
                        {
                            errMsg = "指定的V3客户节点不存在！";
                            errCode = -1;
                            return;
                        }

                        
                        // Existing ERP customers are matched by Fullname across every non-deleted
                        // btype row, not only below erpTypeId. A same-named customer elsewhere in
                        // the tree is therefore updated in place rather than added under the
                        // chosen node. Only the TypeID of the match is used later.
                        DbCommand findInterunitCommand = (erpdb.GetSqlStringCommand("SELECT top 1 TypeID,UserCode, FullName, Name, Area, TelAndAddress, PostCode, Person, TaxNumber, \r\n                                                      BankAndAcount, Comment, APTotal, ARTotal, CreateDate, ARTotal00, APTotal00, \r\n                                                      Client, ARLimit, Tel1, Tel2, Tel3, Fax, WWW, Bank, BankName, Email, LinkMan1, \r\n                                                      LinkSex1, LinkBirthDay1, LinkJob1, LinkCall1, LinkTel1, LinkMobile1, LinkPost1, \r\n                                                      LinkAddress1, LinkEMail1, LinkComment1, LinkMan2, LinkSex2, LinkBirthDay2, \r\n                                                      LinkJob2, LinkCall2, LinkTel2, LinkMobile2, LinkPost2, LinkAddress2, LinkEMail2, \r\n                                                      LinkComment2, ARLimitTime, paymentLTime, SaleZekou, BuyZekou, PyCode, Price, \r\n                                                      AreaTypeID FROM dbo.btype where deleted = 0 and Fullname=@Fullname"));
                        erpdb.AddInParameter(findInterunitCommand, "@Fullname", DbType.AnsiString);
                        //遍历参数，

                        bool asclient = erpTypeId.StartsWith("00001");//以客户插入，以供应商插入

                        // Gp_InsertB adds the ERP customer. asclient, true when erpTypeId starts
                        // with "00001", is passed to it as @client.
                        insertStoreName = "Gp_InsertB";//
                        
                        addCommand = erpdb.GetStoredProcCommand(insertStoreName);
                        // Discovery supplies the procedure's full parameter list, including
                        // @RETURN_VALUE. Presetting every input once means each row only
                        // overwrites the columns it actually has values for.
                        erpdb.DiscoverParameters(addCommand);
                        // Named inputs get fixed values: @parid the target node, @dbname the table
                        // name, a group of amounts and flags 0, and @client the asclient flag.
                        // Every other input starts as DBNull until a row sets it.
                        foreach (DbParameter param in addCommand.Parameters)
                        {
                            //如果是返回参数，启动一次循环
                            if (param.Direction == ParameterDirection.Output) continue;
                            string paraname=param.ParameterName.ToLower();
                            switch (paraname)
                            {
                                case "@parid":
                                    param.Value = erpTypeId;
                                    break;
                                case "@dbname":
                                     param.Value ="btype";
                                    break;
                                case "@artotal00":
                                case "@aptotal00":
                                case "@ifstype":
                                case "@valeditprice":
                                case "@backlimitday":
                                case "@backpercent":
                                case "@pricetrackenable":
                                case "@price":
                                case "@buyprice":
                                case "@iscarrier":
                                    param.Value = 0;
                                    break;
                                case "@client":
                                    param.Value = asclient;
                                    break;
                                case "@createdate":
                                    // @createdate receives the local time as text in a fixed
                                    // format, not as a DateTime value.
                                    param.Value = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                                    
                                    break;
                                default:
                                    param.Value = DBNull.Value;
                                    break;
                            }
                            // Catches an input whose assigned value is null, for example a null
                            // erpTypeId under @parid, and sends a database null instead.
                            if (param.Value == null) param.Value = System.DBNull.Value;

                        }
                        // The update writes only the main customer columns. The contact values
                        // gathered per row are used on insert alone, so an existing customer's ERP
                        // contact slots are left as they were.
                        modifyCommand = erpdb.GetSqlStringCommand(@"
                                                                UPDATE [dbo].[btype] SET [usercode]  =@usercode,[FullName]  = @FullName,[TelANDAddress]  = @TelANDAddress,[PostCode]  = @PostCode,
                                                                                         [TaxNumber]  = @TaxNumber,[Comment]  = @Comment,[Tel1]=@Tel1,[WWW]=@WWW,[Email]= @Email,[Fax]= @Fax,[BankName]= @BankName
                                                                WHERE [typeId]  = @typeId
                                                                ");
                        // All twelve parameters are declared once without values and filled for
                        // each matched customer.
                        erpdb.AddInParameter(modifyCommand, "@TypeID", DbType.AnsiString);
                        erpdb.AddInParameter(modifyCommand, "@UserCode", DbType.AnsiString);
                        erpdb.AddInParameter(modifyCommand, "@FullName", DbType.AnsiString);
                        erpdb.AddInParameter(modifyCommand, "@TelAndAddress", DbType.AnsiString);
                        erpdb.AddInParameter(modifyCommand, "@PostCode", DbType.AnsiString);
                        erpdb.AddInParameter(modifyCommand, "@TaxNumber", DbType.AnsiString);
                        erpdb.AddInParameter(modifyCommand, "@Comment", DbType.AnsiString);
                        erpdb.AddInParameter(modifyCommand, "@Tel1", DbType.AnsiString);
                        erpdb.AddInParameter(modifyCommand, "@WWW", DbType.AnsiString);
                        erpdb.AddInParameter(modifyCommand, "@Email", DbType.AnsiString);
                        erpdb.AddInParameter(modifyCommand, "@Fax", DbType.AnsiString);
                        erpdb.AddInParameter(modifyCommand, "@BankName", DbType.AnsiString);
                        //遍历每行
                        foreach (DataRow row in dsSource.Tables[0].Rows)
                        {
                            #region 主要信息
                            // These locals hold up to two contacts in the fixed shape the insert
                            // expects. C#'s definite-assignment rule forces every branch below to
                            // assign all of them before the insert reads them.
                            string LinkMan1, linkjob1, linkcall1, linkTel1, linkmobile1, linkemail1, linkAddress1, linkcomment1;
                            string LinkMan2, linkjob2, linkcall2, linkTel2, linkmobile2, linkemail2, linkAddress2, linkcomment2;
                            object linkpost1, linkpost2;
                            bool linksex1, linksex2;
                            DateTime linkbirthday1, linkbirthday2;
                            //查询是否存在
                            db.SetParameterValue(findLinkManCommand, "@InterunitTypeID", row["TypeID"]);
                            dsLinkMan = db.ExecuteDataSet(findLinkManCommand);
                            // Three cases. No contacts blanks both slots; one row fills slot 1 and
                            // blanks slot 2; two rows fill both in query order. Empty birthdays
                            // get the same early default date in every blank case.
                            if (dsLinkMan != null && dsLinkMan.Tables.Count != 0 && dsLinkMan.Tables[0].Rows.Count != 0)
                            {
                                if (dsLinkMan.Tables[0].Rows.Count > 1)
                                {
                                    DataRow tempLink1 = dsLinkMan.Tables[0].Rows[0];
                                    // Each text field is passed through FunCommon.GetByteString
                                    // with a length argument, 50 for most contact fields and 256
                                    // for the description.
                                    LinkMan1 =FunCommon.GetByteString( tempLink1["name"],50);
                                    // Sex becomes true only when the CRM text equals "Male"
                                    // exactly. Any other value, including another letter case or
                                    // an empty value, becomes false.
                                    linksex1 = Utility.ConvertToStr(tempLink1["Sex"]) == "Male";
                                    linkbirthday1 = Utility.ConvertToDateTime(tempLink1["BirthDay"]);
                                    linkjob1 = FunCommon.GetByteString(tempLink1["Job"], 50);
                                    linkpost1 = Utility.ConvertToStr(tempLink1["PostalCode"]);
                                    // No CRM column feeds LinkCall, so it is always sent as an
                                    // empty string.
                                    linkcall1 = string.Empty;
                                    linkTel1 = FunCommon.GetByteString(tempLink1["OfficePhone"], 50);
                                    linkmobile1 = FunCommon.GetByteString(tempLink1["MobilePhone"], 50);
                                    linkemail1 = FunCommon.GetByteString(tempLink1["OfficeEMail"], 50);
                                    linkAddress1 = FunCommon.GetByteString(tempLink1["Address"], 50);
                                    linkcomment1 = FunCommon.GetByteString(tempLink1["Description"], 256);

                                    // The second row exists only in this branch and fills slot 2
                                    // with the same conversions as slot 1.
                                    DataRow tempLink2 = dsLinkMan.Tables[0].Rows[1];
                                    LinkMan2 = FunCommon.GetByteString(tempLink2["name"], 50);
                                    linksex2 = Utility.ConvertToStr(tempLink2["Sex"]) == "Male";
                                    linkbirthday2 = Utility.ConvertToDateTime(tempLink2["BirthDay"]);
                                    linkjob2 = FunCommon.GetByteString(tempLink2["Job"], 50);
                                    linkpost2 = Utility.ConvertToStr(tempLink2["PostalCode"]);
                                    linkcall2 = string.Empty;
                                    linkTel2 = FunCommon.GetByteString(tempLink2["OfficePhone"], 50);
                                    linkmobile2 = FunCommon.GetByteString(tempLink2["MobilePhone"], 50);
                                    linkemail2 = FunCommon.GetByteString(tempLink2["OfficeEMail"], 50);
                                    linkAddress2 = FunCommon.GetByteString(tempLink2["Address"], 50);
                                    linkcomment2 = FunCommon.GetByteString(tempLink2["Description"], 256);
                                }
                                else
                                {
                                    DataRow tempLink1 = dsLinkMan.Tables[0].Rows[0];
                                    LinkMan1 = FunCommon.GetByteString(tempLink1["name"], 50);
                                    linksex1 = Utility.ConvertToStr(tempLink1["Sex"]) == "Male";
                                    linkbirthday1 = Utility.ConvertToDateTime(tempLink1["BirthDay"]);
                                    linkjob1 = FunCommon.GetByteString(tempLink1["Job"], 50);
                                    // Unlike the two-contact branch, the postcode here is kept as
                                    // the raw column value, which can be DBNull.
                                    linkpost1 = tempLink1["PostalCode"];
                                    linkcall1 = string.Empty;
                                    linkTel1 = FunCommon.GetByteString(tempLink1["OfficePhone"], 50);
                                    linkmobile1 = FunCommon.GetByteString(tempLink1["MobilePhone"], 50);
                                    linkemail1 = FunCommon.GetByteString(tempLink1["OfficeEMail"], 50);
                                    linkAddress1 = FunCommon.GetByteString(tempLink1["Address"], 50);
                                    linkcomment1 = FunCommon.GetByteString(tempLink1["Description"], 256);

                                    LinkMan2 = string.Empty;
                                    linksex2 = false;
                                    linkbirthday2 = new DateTime(1900, 1, 1);
                                    linkjob2 = string.Empty;
                                    linkpost2 = string.Empty;
                                    linkcall2 = string.Empty;
                                    linkTel2 = string.Empty;
                                    linkmobile2 = string.Empty;
                                    linkemail2 = string.Empty;
                                    linkAddress2 = string.Empty;
                                    linkcomment2 = string.Empty;
                                }
                            }
                            else
                            {
                                // No contacts found: every field of both slots is set to an empty
                                // value.
                                linkpost1 = string.Empty;
                                linkjob1 = string.Empty;
                                LinkMan1 = string.Empty;
                                linksex1 = false;
                                linkbirthday1 = new DateTime(1900, 1, 1);
                                linkcall1 = string.Empty;
                                linkTel1 = string.Empty;
                                linkmobile1 = string.Empty;
                                linkemail1 = string.Empty;
                                linkAddress1 = string.Empty;
                                linkcomment1 = string.Empty;

                                LinkMan2 = string.Empty;
                                linksex2 = false;
                                linkbirthday2 = new DateTime(1900, 1, 1);
                                linkcall2 = string.Empty;
                                linkTel2 = string.Empty;
                                linkmobile2 = string.Empty;
                                linkemail2 = string.Empty;
                                linkAddress2 = string.Empty;
                                linkcomment2 = string.Empty;

                                linkpost2 = string.Empty;
                                linkjob2 = string.Empty;
                            }

                            // From here on dsSource holds the ERP lookup result. The foreach above
                            // evaluated the CRM DataSet's Rows collection once when it began, so
                            // reassigning the variable does not change which rows are iterated.
                            erpdb.SetParameterValue(findInterunitCommand, "@Fullname", row["name"]);
                            dsSource = erpdb.ExecuteDataSet(findInterunitCommand);
                            // No ERP match means insert through Gp_InsertB; otherwise the first
                            // match is updated.
                            if (dsSource.Tables[0].Rows.Count == 0)
                            {
                                // The CRM columns map as the trailing comments show. Field2 feeds
                                // the account inputs, Field3 the tax number, Field4 the web site,
                                // Field5 the postcode and Field6 the bank name. Each value passes
                                // through GetByteString with its own length argument, for example
                                // 26 for the code and 66 for the name.
                                erpdb.SetParameterValue(addCommand, "@UserCode", FunCommon.GetByteString(row["SerialNumber"], 26)); //编号
                                erpdb.SetParameterValue(addCommand, "@FullName", FunCommon.GetByteString(row["Name"], 66)); //全称
                                erpdb.SetParameterValue(addCommand, "@TelAndAddress", FunCommon.GetByteString(row["FullAddress"], 66)); //地址
                                erpdb.SetParameterValue(addCommand, "@PostCode", FunCommon.GetByteString(row["Field5"], 10)); //邮编
                                erpdb.SetParameterValue(addCommand, "@TaxNumber", FunCommon.GetByteString(row["Field3"], 20)); //税号
                                // @Account and @bankandacount are set only when the discovered
                                // signature contains them. The same code therefore works whether
                                // or not the procedure declares those inputs.
                                if (addCommand.Parameters.Contains("@Account"))
                                    erpdb.SetParameterValue(addCommand, "@Account", FunCommon.GetByteString(row["Field2"], 66)); //银行账户
                                erpdb.SetParameterValue(addCommand, "@Comment", FunCommon.GetByteString(row["Description"], 255)); //备注
                                erpdb.SetParameterValue(addCommand, "@Tel1", FunCommon.GetByteString(row["TelePhone"], 50)); //电话
                                erpdb.SetParameterValue(addCommand, "@WWW", FunCommon.GetByteString(row["Field4"], 50));
                                erpdb.SetParameterValue(addCommand, "@Email", FunCommon.GetByteString(row["Email"], 50));
                                erpdb.SetParameterValue(addCommand, "@Fax", FunCommon.GetByteString(row["Fax"], 50));
                                erpdb.SetParameterValue(addCommand, "@BankName", FunCommon.GetByteString(row["Field6"], 50));
                                if (addCommand.Parameters.Contains("@bankandacount"))
                                    erpdb.SetParameterValue(addCommand, "@bankandacount", FunCommon.GetByteString(row["Field2"], 50));
                                erpdb.SetParameterValue(addCommand, "@LinkMan1", LinkMan1);
                                erpdb.SetParameterValue(addCommand, "@LinkSex1", linksex1);
                                // Birthdays are sent as text in a fixed yyyy-MM-dd HH:mm:ss
                                // pattern, so the value does not depend on the current culture.
                                // Convert.ToDateTime on a DateTime returns it unchanged.
                                erpdb.SetParameterValue(addCommand, "@LinkBirthDay1", Convert.ToDateTime(linkbirthday1).ToString("yyyy-MM-dd HH:mm:ss"));
                                erpdb.SetParameterValue(addCommand, "@LinkJob1", linkjob1);
                                erpdb.SetParameterValue(addCommand, "@LinkCall1", linkcall1);
                                erpdb.SetParameterValue(addCommand, "@LinkTel1", linkTel1);
                                erpdb.SetParameterValue(addCommand, "@LinkMobile1", linkmobile1);
                                erpdb.SetParameterValue(addCommand, "@LinkEmail1", linkemail1);
                                erpdb.SetParameterValue(addCommand, "@LinkPost1", linkpost1);
                                erpdb.SetParameterValue(addCommand, "@LinkAddress1", linkAddress1);
                                erpdb.SetParameterValue(addCommand, "@LinkComment1", linkcomment1);


                                erpdb.SetParameterValue(addCommand, "@LinkMan2", LinkMan2);
                                erpdb.SetParameterValue(addCommand, "@LinkSex2", linksex2);
                                erpdb.SetParameterValue(addCommand, "@LinkBirthDay2",Convert.ToDateTime(linkbirthday2).ToString("yyyy-MM-dd HH:mm:ss"));
                                erpdb.SetParameterValue(addCommand, "@LinkJob2", linkjob2);
                                erpdb.SetParameterValue(addCommand, "@LinkCall2", linkcall2);
                                erpdb.SetParameterValue(addCommand, "@LinkTel2", linkTel2);
                                erpdb.SetParameterValue(addCommand, "@LinkMobile2", linkmobile2);
                                erpdb.SetParameterValue(addCommand, "@LinkEMail2", linkemail2);
                                erpdb.SetParameterValue(addCommand, "@LinkPost2", linkpost2);
                                erpdb.SetParameterValue(addCommand, "@LinkAddress2", linkAddress2);
                                erpdb.SetParameterValue(addCommand, "@LinkComment2", linkcomment2);
                                // The insert is wrapped so that one failing customer is logged and
                                // the loop moves on to the next row.
                                try
                                {
                                    erpdb.ExecuteNonQuery(addCommand);
                                    // A non-zero @RETURN_VALUE is logged with its code, and the
                                    // CRM row is left without a new updateTime.
                                    sqlReturnValue = Convert.ToInt32(erpdb.GetParameterValue(addCommand, "@RETURN_VALUE"));
                                    if (sqlReturnValue != 0)
                                    {
                                        errs.AppendLine(string.Format("【{0}】添加失败，错误代码：【{1}】。", row["name"], sqlReturnValue));
                                    }
                                    else
                                    {
                                        // The name without @ still reaches @TypeID because
                                        // SqlDatabase adds the prefix.
                                        db.SetParameterValue(modifyUpdateTimeCommand, "TypeID", row["TypeID"]);
                                        db.ExecuteNonQuery(modifyUpdateTimeCommand);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    errs.AppendLine(string.Format("从CRM到V3同步客户【{0}】执行添加时发生错误：{1}！", row["name"].ToString(), ex.Message));
                                }
                            }
                            else
                            {
                                // Only TypeID is taken from the ERP match; every written value
                                // comes from the CRM row.
                                drSource = dsSource.Tables[0].Rows[0];
                                erpdb.SetParameterValue(modifyCommand, "@TypeID", drSource["TypeID"]);
                                erpdb.SetParameterValue(modifyCommand, "@UserCode", FunCommon.GetByteString(row["SerialNumber"], 26)); //编号
                                erpdb.SetParameterValue(modifyCommand, "@FullName", FunCommon.GetByteString(row["Name"], 66)); //全称
                                erpdb.SetParameterValue(modifyCommand, "@TelAndAddress", FunCommon.GetByteString(row["FullAddress"], 66)); //地址
                                erpdb.SetParameterValue(modifyCommand, "@PostCode", FunCommon.GetByteString(row["Field5"], 10)); //邮编
                                erpdb.SetParameterValue(modifyCommand, "@TaxNumber", FunCommon.GetByteString(row["Field3"], 20)); //税号
                                erpdb.SetParameterValue(modifyCommand, "@Comment", FunCommon.GetByteString(row["Description"], 255)); //备注
                                erpdb.SetParameterValue(modifyCommand, "@Tel1", FunCommon.GetByteString(row["TelePhone"], 50)); //电话
                                erpdb.SetParameterValue(modifyCommand, "@WWW", FunCommon.GetByteString(row["Field4"], 50));
                                erpdb.SetParameterValue(modifyCommand, "@Email", FunCommon.GetByteString(row["Email"], 50));
                                erpdb.SetParameterValue(modifyCommand, "@Fax", FunCommon.GetByteString(row["Fax"], 50));
                                erpdb.SetParameterValue(modifyCommand, "@BankName", FunCommon.GetByteString(row["Field6"], 50));
                                try
                                {
                                    erpdb.ExecuteNonQuery(modifyCommand);
                                    db.SetParameterValue(modifyUpdateTimeCommand, "TypeID", row["TypeID"]);
                                    db.ExecuteNonQuery(modifyUpdateTimeCommand);
                                }
                                catch (Exception ex)
                                {
                                    // One message covers a failure of either the ERP update or the
                                    // CRM stamp.
                                    errs.AppendLine(string.Format("从CRM到V3同步客户【{0}】执行修改时发生错误：{1}！", row["name"].ToString(), ex.Message));
                                }

                            }
                            #endregion
                        }
                        #region  补全V3客户表中为空的denominatedid
                        // After all customers are processed, fills denominatedid with typeId on
                        // btype rows where it is null or empty. A syscolumns check leaves
                        // databases without that column alone. The command object is created from
                        // db but executed through erpdb, so it runs on the ERP connection.
                        DbCommand denominatedCommand = db.GetSqlStringCommand(@"
                                                                        IF EXISTS ( SELECT 1 FROM syscolumns WHERE   id = OBJECT_ID(N'dbo.[btype]')  AND OBJECTPROPERTY(id, N'IsUserTable') = 1 AND name = 'denominatedid' ) 
                                                                        BEGIN
	                                                                        update btype set denominatedid=typeId where ISNULL(denominatedid,'') = ''
                                                                        END
                                                                    ");
                        // This statement is outside any try, so an error here ends the call with
                        // an exception after every customer has been processed.
                        erpdb.ExecuteNonQuery(denominatedCommand);
                        #endregion
                    }
                    else if (direction == 1)
                    {
                        // With syncVip 0 only btype is read. Any other value left-joins
                        // nVipCardSign on btypeid, so each row also carries VIP card columns, and
                        // a customer with several cards appears once per card.
                        if (syncVip == 0)
                        {
                            canSynchronizationCommand = erpdb.GetSqlStringCommand("SELECT TypeID,UserCode, FullName, Name, Area, TelAndAddress, PostCode, Person, TaxNumber, \r\n                                                      BankAndAcount, Comment, Tel1, Fax, WWW, Bank, BankName, Email, LinkMan1, \r\n                                                      LinkSex1, LinkBirthDay1, LinkJob1, LinkCall1, LinkTel1, LinkMobile1, LinkPost1, \r\n                                                      LinkAddress1, LinkEMail1, LinkComment1, LinkMan2, LinkSex2, LinkBirthDay2, \r\n                                                      LinkJob2, LinkCall2, LinkTel2, LinkMobile2, LinkPost2, LinkAddress2, LinkEMail2, \r\n                                                      LinkComment2 FROM dbo.btype where deleted = 0 and  Typeid like @Typeid and sonnum=0");

                        }
                        else 
                        {
                            canSynchronizationCommand = erpdb.GetSqlStringCommand(@"
                                                      SELECT TypeID,UserCode, FullName, Name, Area, TelAndAddress, PostCode, Person, TaxNumber, 
                                                      BankAndAcount, a.Comment, Tel1, Fax, WWW, Bank, BankName, Email, LinkMan1, 
                                                      LinkSex1, LinkBirthDay1, LinkJob1, LinkCall1, LinkTel1, LinkMobile1, LinkPost1, 
                                                      LinkAddress1, LinkEMail1, LinkComment1, LinkMan2, LinkSex2, LinkBirthDay2, 
                                                      LinkJob2, LinkCall2, LinkTel2, LinkMobile2, LinkPost2, LinkAddress2, LinkEMail2, 
                                                      LinkComment2 ,b.bname,b.vipCardCode,b.bsex,bbirthday,btel,baddr,bpostcode,btrade,b.createDate,b.Comment as bcomment,b.VipCardId FROM dbo.btype a
                                                      left join nVipCardSign b on a.typeid = b.btypeid where a.deleted = 0 and  a.Typeid like @Typeid and sonnum=0");

                        }
                        // The trailing % turns erpTypeId into a prefix match. Example: "X" becomes
                        // "X%", which selects X itself and every id starting with it; sonnum=0
                        // then keeps only rows whose sonnum is 0.
                        erpTypeId = erpTypeId + "%";
                        erpdb.AddInParameter(canSynchronizationCommand, "@typeId", DbType.AnsiString, erpTypeId);
                        dsRes = erpdb.ExecuteDataSet(canSynchronizationCommand);
                        // An empty ERP result returns errCode 0 with a no-data message, before the
                        // CRM category is checked.
                        if (dsRes == null || dsRes.Tables.Count == 0 || dsRes.Tables[0].Rows.Count == 0)
                        {
                            errMsg = "指定V3节点下没有数据！";
                            errCode = 0;
                            return;
                        }

                        //查找CRM主分类是否存在
                        getDataSourceCommand = db.GetSqlStringCommand("select UsetempletID from CRM_InterunitStyle where TypeID=@TypeID");
                        db.AddInParameter(getDataSourceCommand, "TypeID", DbType.AnsiString, crmTypeId);
                        // ExecuteScalar returns null only when CRM_InterunitStyle has no row for
                        // crmTypeId, which stops the call with errCode -1. The UsetempletID value
                        // itself is not read again, because findObjectResult is reassigned for
                        // each customer.
                        findObjectResult = db.ExecuteScalar(getDataSourceCommand);

                        if (findObjectResult == null)
                        {
                            errMsg = "指定的crm主分类不存在！"; errCode = -1;
                            return;
                        }
                        // The linkman classification with the lowest SortOrder becomes the class
                        // of every contact created in this run. It is null when that table is
                        // empty.
                        defaultLinkmanClassId = db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_LinkManClassification1 order by SortOrder asc");

                        // CRM customers are matched by Name over all of CRM_Interunit, not only
                        // within crmTypeId.
                        findbillindexObjectCommand = db.GetSqlStringCommand("select typeid from CRM_Interunit where Name=@Name");
                        db.AddInParameter(findbillindexObjectCommand, "@Name", DbType.AnsiString);

                        findLinkManCommand = db.GetSqlStringCommand("SELECT typeid FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID and name=@name ");
                        db.AddInParameter(findLinkManCommand, "@InterunitTypeID", DbType.AnsiString);
                        db.AddInParameter(findLinkManCommand, "@name", DbType.AnsiString);

                        // A VIP card row is identified by the customer's CRM TypeID together with
                        // the card code.
                        findVipCardCommand = db.GetSqlStringCommand("select InterunitTypeID from CRM_InterunitVip where InterunitTypeID=@InterunitTypeID and cardCode=@cardcode");
                        db.AddInParameter(findVipCardCommand, "@InterunitTypeID", DbType.AnsiString);
                        db.AddInParameter(findVipCardCommand, "@cardcode", DbType.AnsiString);

                        // The customer insert, contact insert, customer update and contact update
                        // commands come from CrmParametersInit. dept and crmTypeId go to the
                        // customer insert, and the default classification goes to the contact
                        // insert.
                        addCommand = CrmParametersInit.CrmInterunitAddInit(db, dept, crmTypeId);
                        addLinkManCommand = CrmParametersInit.CrmLinkManAddInit(db, defaultLinkmanClassId);
                        modifyCommand = CrmParametersInit.CrmInterunitModifyInit(db);
                        modifyLinkmanCommand = CrmParametersInit.CrmLinkManModifyInit(db);
                        // A new card row takes every card field from the joined nVipCardSign
                        // columns, including vipCardId.
                        string insertvipstr = @"insert into CRM_InterunitVip(interunitTypeID,cardCode,cardType,name,sex,birthday,tel,[address],[postcode],trade,createDate,comment,vipCardId)
                                Values(@interunitTypeID,@cardCode,@cardType,@name,@sex,@birthday,@tel,@address,@postcode,@trade,@createDate,@comment,@vipCardId)";
                        addVipCardCommand = db.GetSqlStringCommand(insertvipstr);
                        db.AddInParameter(addVipCardCommand, "interunitTypeID", DbType.AnsiString);
                        db.AddInParameter(addVipCardCommand, "cardCode", DbType.AnsiString);
                        db.AddInParameter(addVipCardCommand, "cardType", DbType.DateTime);
                        db.AddInParameter(addVipCardCommand, "name", DbType.AnsiString);
                        db.AddInParameter(addVipCardCommand, "sex", DbType.AnsiString);
                        db.AddInParameter(addVipCardCommand, "birthday", DbType.AnsiString);
                        db.AddInParameter(addVipCardCommand, "tel", DbType.AnsiString);
                        db.AddInParameter(addVipCardCommand, "address", DbType.AnsiString);
                        db.AddInParameter(addVipCardCommand, "postcode", DbType.AnsiString);
                        db.AddInParameter(addVipCardCommand, "trade", DbType.AnsiString);
                        db.AddInParameter(addVipCardCommand, "createDate", DbType.AnsiString);
                        db.AddInParameter(addVipCardCommand, "comment", DbType.AnsiString);
                        db.AddInParameter(addVipCardCommand, "vipCardId", DbType.AnsiString);
                        // The card update keys on customer TypeID plus card code and rewrites the
                        // descriptive fields; vipCardId is not in its SET list.
                        string upvipstr = @"update CRM_InterunitVip set  cardType=@cardType,name=@name,sex=@sex,birthday=@birthday,tel=@tel,[address]=@address,[postcode]=@postcode,trade=@trade,createDate=@createDate,comment=@comment where InterunitTypeID=@interunitTypeID and cardCode=@cardCode";
                        modifyVipCardCommand = db.GetSqlStringCommand(upvipstr);
                        db.AddInParameter(modifyVipCardCommand, "interunitTypeID", DbType.AnsiString);
                        db.AddInParameter(modifyVipCardCommand, "cardCode", DbType.AnsiString);
                        db.AddInParameter(modifyVipCardCommand, "cardType", DbType.DateTime);
                        db.AddInParameter(modifyVipCardCommand, "name", DbType.AnsiString);
                        db.AddInParameter(modifyVipCardCommand, "sex", DbType.AnsiString);
                        db.AddInParameter(modifyVipCardCommand, "birthday", DbType.AnsiString);
                        db.AddInParameter(modifyVipCardCommand, "tel", DbType.AnsiString);
                        db.AddInParameter(modifyVipCardCommand, "address", DbType.AnsiString);
                        db.AddInParameter(modifyVipCardCommand, "postcode", DbType.AnsiString);
                        db.AddInParameter(modifyVipCardCommand, "trade", DbType.AnsiString);
                        db.AddInParameter(modifyVipCardCommand, "createDate", DbType.AnsiString);
                        db.AddInParameter(modifyVipCardCommand, "comment", DbType.AnsiString);
                        // For each ERP row: find the CRM customer by FullName, then either add it
                        // together with its VIP card and up to two contacts, or update it and
                        // insert or update the card and contacts.
                        foreach (DataRow row in dsRes.Tables[0].Rows)
                        {
                            #region 主要信息
                            //查询是否存在

                            db.SetParameterValue(findbillindexObjectCommand, "Name", row["FullName"]);
                            //查询是否存在
                            findbillindexObjectResult = db.ExecuteScalar(findbillindexObjectCommand);
                            // The name lookup just above runs outside this try, so its failure
                            // ends the whole call. Everything below is caught and logged for this
                            // customer only.
                            try
                            {
                                //添加
                                if (findbillindexObjectResult == null)
                                {
                                    // Every value passes through Utility.ConvertToStr. UserCode
                                    // maps to the serial number and FullName to the name.
                                    // TelAndAddress, BankAndAcount, TaxNumber, WWW, PostCode and
                                    // BankName go to Field1 through Field6.
                                    db.SetParameterValue(addCommand, "chvSerialNumber", Utility.ConvertToStr(row["UserCode"]));//编号
                                    db.SetParameterValue(addCommand, "chvName", Utility.ConvertToStr(row["FullName"])); //全称
                                    db.SetParameterValue(addCommand, "chvTelephone", Utility.ConvertToStr(row["Tel1"])); //电话
                                    db.SetParameterValue(addCommand, "chvFax", Utility.ConvertToStr(row["Fax"])); //电话
                                    db.SetParameterValue(addCommand, "chvEmail", Utility.ConvertToStr(row["Email"]));
                                    db.SetParameterValue(addCommand, "chvDescription", Utility.ConvertToStr(row["Comment"]));
                                    db.SetParameterValue(addCommand, "chvField1", Utility.ConvertToStr(row["TelAndAddress"]));
                                    db.SetParameterValue(addCommand, "chvField2", Utility.ConvertToStr(row["BankAndAcount"]));
                                    db.SetParameterValue(addCommand, "chvField3", Utility.ConvertToStr(row["TaxNumber"]));
                                    db.SetParameterValue(addCommand, "chvField4", Utility.ConvertToStr(row["WWW"]));
                                    db.SetParameterValue(addCommand, "chvField5", Utility.ConvertToStr(row["PostCode"]));
                                    db.SetParameterValue(addCommand, "chvField6", Utility.ConvertToStr(row["BankName"]));
                                    db.ExecuteNonQuery(addCommand);

                                    // findObjectResult now holds the new customer's CRM TypeID
                                    // from the chvTypeID output; the card and contact inserts
                                    // below attach to it.
                                    findObjectResult = db.GetParameterValue(addCommand, "chvTypeID");
                                    // The return code decides whether dependent rows are written.
                                    // Any non-zero value logs one line and skips the card and both
                                    // contacts.
                                    sqlReturnValue = Convert.ToInt32(erpdb.GetParameterValue(addCommand, "RETURN_VALUE"));
                                    if (sqlReturnValue != 0)
                                    {
                                        // Going by the messages, -101 is reported as an existing
                                        // customer and -102 as a duplicate customer code; any
                                        // other code is reported as unknown.
                                        if (sqlReturnValue == -101)
                                        {
                                            errs.AppendLine(string.Format("从V3到CRM同步客户【{0}】发生错误：该客户已经存在！", Utility.ConvertToStr(row["FullName"])));
                                        }
                                        else if (sqlReturnValue == -102)
                                        {
                                            errs.AppendLine(string.Format("从V3到CRM同步客户【{0}】发生错误：客户编号重复！", Utility.ConvertToStr(row["FullName"])));
                                        }
                                        else
                                        {
                                            errs.AppendLine(string.Format("从V3到CRM同步客户【{0}】发生错误：未知错误！", Utility.ConvertToStr(row["FullName"])));
                                        }
                                    }
                                    else
                                    {
                                        // A card row is added only when VIP sync is on and the ERP
                                        // row carries a non-empty card code.
                                        if (syncVip != 0)
                                        {
                                            if (Utility.ConvertToStr(row["vipCardCode"]) != string.Empty)
                                            {
                                                db.SetParameterValue(addVipCardCommand, "interunitTypeID", findObjectResult);
                                                db.SetParameterValue(addVipCardCommand, "cardCode", Utility.ConvertToStr(row["vipCardCode"]));
                                                db.SetParameterValue(addVipCardCommand, "name", Utility.ConvertToStr(row["bname"]));
                                                db.SetParameterValue(addVipCardCommand, "sex", Utility.ConvertToStr(row["bsex"]));
                                                db.SetParameterValue(addVipCardCommand, "birthday", Utility.ConvertToStr(row["bbirthday"]));
                                                db.SetParameterValue(addVipCardCommand, "tel", Utility.ConvertToStr(row["btel"]));
                                                db.SetParameterValue(addVipCardCommand, "address", Utility.ConvertToStr(row["baddr"]));
                                                db.SetParameterValue(addVipCardCommand, "postcode", Utility.ConvertToStr(row["bpostcode"]));
                                                db.SetParameterValue(addVipCardCommand, "trade", Utility.ConvertToStr(row["btrade"]));
                                                db.SetParameterValue(addVipCardCommand, "createDate", Utility.ConvertToStr(row["createDate"]));
                                                db.SetParameterValue(addVipCardCommand, "comment", Utility.ConvertToStr(row["bcomment"]));
                                                db.SetParameterValue(addVipCardCommand, "vipCardid", Utility.ConvertToStr(row["vipCardid"]));
                                                // The card insert has no try of its own. An
                                                // exception here lands in the per-customer catch
                                                // after the CRM customer row already exists.
                                                db.ExecuteNonQuery(addVipCardCommand);
                                            }
                                        }
                                        //添加关系人
                                        if (Utility.ConvertToStr(row["LinkMan1"]).Length > 0)
                                        {
                                            db.SetParameterValue(addLinkManCommand, "chvInterunitTypeID", findObjectResult);
                                            db.SetParameterValue(addLinkManCommand, "chvName", Utility.ConvertToStr(row["LinkMan1"]));
                                            db.SetParameterValue(addLinkManCommand, "chvSex", Utility.ConvertToBool(row["LinkSex1"]) ? "Male" : "FeMale");
                                            db.SetParameterValue(addLinkManCommand, "dtmBirthday", Utility.ConvertToDateTime(row["LinkBirthDay1"]));
                                            db.SetParameterValue(addLinkManCommand, "chvJob", Utility.ConvertToStr(row["LinkJob1"]));
                                            db.SetParameterValue(addLinkManCommand, "chvPostalCode", Utility.ConvertToStr(row["LinkPost1"]));
                                            db.SetParameterValue(addLinkManCommand, "chvOfficePhone", Utility.ConvertToStr(row["LinkTel1"]));
                                            db.SetParameterValue(addLinkManCommand, "chvMobilePhone", Utility.ConvertToStr(row["LinkMobile1"]));
                                            db.SetParameterValue(addLinkManCommand, "chvOfficeEMail", Utility.ConvertToStr(row["LinkEMail1"]));
                                            db.SetParameterValue(addLinkManCommand, "chvAddress", Utility.ConvertToStr(row["LinkAddress1"]));
                                            db.SetParameterValue(addLinkManCommand, "chvDescription", Utility.ConvertToStr(row["LinkComment1"]));
                                            db.ExecuteNonQuery(addLinkManCommand);
                                        }
                                        if (Utility.ConvertToStr(row["LinkMan2"]).Length > 0)
                                        {
                                            db.SetParameterValue(addLinkManCommand, "chvInterunitTypeID", findObjectResult);
                                            db.SetParameterValue(addLinkManCommand, "chvName", Utility.ConvertToStr(row["LinkMan2"]));
                                            db.SetParameterValue(addLinkManCommand, "chvSex", Utility.ConvertToBool(row["LinkSex2"]) ? "Male" : "FeMale");
                                            db.SetParameterValue(addLinkManCommand, "dtmBirthday", Utility.ConvertToDateTime(row["LinkBirthDay2"]));
                                            db.SetParameterValue(addLinkManCommand, "chvJob", Utility.ConvertToStr(row["LinkJob2"]));
                                            db.SetParameterValue(addLinkManCommand, "chvPostalCode", Utility.ConvertToStr(row["LinkPost2"]));
                                            db.SetParameterValue(addLinkManCommand, "chvOfficePhone", Utility.ConvertToStr(row["LinkTel2"]));
                                            db.SetParameterValue(addLinkManCommand, "chvMobilePhone", Utility.ConvertToStr(row["LinkMobile2"]));
                                            db.SetParameterValue(addLinkManCommand, "chvOfficeEMail", Utility.ConvertToStr(row["LinkEMail2"]));
                                            db.SetParameterValue(addLinkManCommand, "chvAddress", Utility.ConvertToStr(row["LinkAddress2"]));
                                            db.SetParameterValue(addLinkManCommand, "chvDescription", Utility.ConvertToStr(row["LinkComment2"]));
                                            db.ExecuteNonQuery(addLinkManCommand);
                                        }
                                    }
                                }
                                else
                                {
                                    // An existing customer keeps its CRM TypeID. The update
                                    // overwrites the serial number, name, telephone, fax, email,
                                    // description and Field1, Field2, Field3, Field5 and Field6
                                    // from the ERP row.
                                    findObjectResult = findbillindexObjectResult;
                                    db.SetParameterValue(modifyCommand, "chvSerialNumber", Utility.ConvertToStr(row["UserCode"]));//编号
                                    db.SetParameterValue(modifyCommand, "chvName", Utility.ConvertToStr(row["FullName"]));//全称
                                    db.SetParameterValue(modifyCommand, "chvTelephone", Utility.ConvertToStr(row["Tel1"]));//电话
                                    db.SetParameterValue(modifyCommand, "chvFax", Utility.ConvertToStr(row["Fax"])); //电话
                                    db.SetParameterValue(modifyCommand, "chvEmail", Utility.ConvertToStr(row["Email"]));
                                    db.SetParameterValue(modifyCommand, "chvDescription", Utility.ConvertToStr(row["Comment"]));
                                    db.SetParameterValue(modifyCommand, "chvField1", Utility.ConvertToStr(row["TelAndAddress"]));
                                    db.SetParameterValue(modifyCommand, "chvField2", Utility.ConvertToStr(row["BankAndAcount"]));
                                    db.SetParameterValue(modifyCommand, "chvField3", Utility.ConvertToStr(row["TaxNumber"]));
                                    db.SetParameterValue(modifyCommand, "chvField5", Utility.ConvertToStr(row["PostCode"]));
                                    db.SetParameterValue(modifyCommand, "chvField6", Utility.ConvertToStr(row["BankName"]));
                                    db.SetParameterValue(modifyCommand, "Typeid", findObjectResult);
                                    db.ExecuteNonQuery(modifyCommand);
                                    // For an existing customer the card is looked up by customer
                                    // and card code, inserted when absent and updated otherwise.
                                    if (syncVip != 0)
                                    {
                                        if (Utility.ConvertToStr(row["vipCardCode"]) != string.Empty)
                                        {
                                            db.SetParameterValue(findVipCardCommand, "InterunitTypeID", findObjectResult);
                                            db.SetParameterValue(findVipCardCommand, "cardcode", Utility.ConvertToStr(row["vipCardCode"]));
                                            if (db.ExecuteScalar(findVipCardCommand) == null)//添加
                                            {
                                                db.SetParameterValue(addVipCardCommand, "interunitTypeID", findObjectResult);
                                                db.SetParameterValue(addVipCardCommand, "cardCode", Utility.ConvertToStr(row["vipCardCode"]));
                                                db.SetParameterValue(addVipCardCommand, "name", Utility.ConvertToStr(row["bname"]));
                                                db.SetParameterValue(addVipCardCommand, "sex", Utility.ConvertToStr(row["bsex"]));
                                                db.SetParameterValue(addVipCardCommand, "birthday", Utility.ConvertToStr(row["bbirthday"]));
                                                db.SetParameterValue(addVipCardCommand, "tel", Utility.ConvertToStr(row["btel"]));
                                                db.SetParameterValue(addVipCardCommand, "address", Utility.ConvertToStr(row["baddr"]));
                                                db.SetParameterValue(addVipCardCommand, "postcode", Utility.ConvertToStr(row["bpostcode"]));
                                                db.SetParameterValue(addVipCardCommand, "trade", Utility.ConvertToStr(row["btrade"]));
                                                db.SetParameterValue(addVipCardCommand, "createDate", Utility.ConvertToStr(row["createDate"]));
                                                db.SetParameterValue(addVipCardCommand, "comment", Utility.ConvertToStr(row["bcomment"]));
                                                db.SetParameterValue(addVipCardCommand, "vipCardid", Utility.ConvertToStr(row["vipCardid"]));
                                                db.ExecuteNonQuery(addVipCardCommand);
                                            }
                                            else //修改
                                            {
                                                db.SetParameterValue(modifyVipCardCommand, "interunitTypeID", findObjectResult);
                                                db.SetParameterValue(modifyVipCardCommand, "cardCode", Utility.ConvertToStr(row["vipCardCode"]));
                                                db.SetParameterValue(modifyVipCardCommand, "name", Utility.ConvertToStr(row["bname"]));
                                                db.SetParameterValue(modifyVipCardCommand, "sex", Utility.ConvertToStr(row["bsex"]));
                                                db.SetParameterValue(modifyVipCardCommand, "birthday", Utility.ConvertToStr(row["bbirthday"]));
                                                db.SetParameterValue(modifyVipCardCommand, "tel", Utility.ConvertToStr(row["btel"]));
                                                db.SetParameterValue(modifyVipCardCommand, "address", Utility.ConvertToStr(row["baddr"]));
                                                db.SetParameterValue(modifyVipCardCommand, "postcode", Utility.ConvertToStr(row["bpostcode"]));
                                                db.SetParameterValue(modifyVipCardCommand, "trade", Utility.ConvertToStr(row["btrade"]));
                                                db.SetParameterValue(modifyVipCardCommand, "createDate", Utility.ConvertToStr(row["createDate"]));
                                                db.SetParameterValue(modifyVipCardCommand, "comment", Utility.ConvertToStr(row["bcomment"]));
                                                db.ExecuteNonQuery(modifyVipCardCommand);
                                            }
                                        }
                                    }
                                    //修改关系人
                                    if (Utility.ConvertToStr(row["LinkMan1"]).Length > 0)
                                    {
                                        // Contacts of an existing customer are matched by customer
                                        // TypeID and contact name. A contact renamed on the ERP
                                        // side is therefore added as a new CRM contact, and the
                                        // old row stays.
                                        db.SetParameterValue(findLinkManCommand, "InterunitTypeID", findObjectResult);
                                        db.SetParameterValue(findLinkManCommand, "name", row["LinkMan1"]);
                                        findLinkManResult = db.ExecuteScalar(findLinkManCommand);
                                        if (findLinkManResult == null)
                                        {
                                            db.SetParameterValue(addLinkManCommand, "chvInterunitTypeID", findObjectResult);
                                            db.SetParameterValue(addLinkManCommand, "chvName", Utility.ConvertToStr(row["LinkMan1"]));
                                            db.SetParameterValue(addLinkManCommand, "chvSex", Utility.ConvertToBool(row["LinkSex1"]) ? "Male" : "FeMale");
                                            db.SetParameterValue(addLinkManCommand, "dtmBirthday", Utility.ConvertToDateTime(row["LinkBirthDay1"]));
                                            db.SetParameterValue(addLinkManCommand, "chvJob", Utility.ConvertToStr(row["LinkJob1"]));
                                            db.SetParameterValue(addLinkManCommand, "chvPostalCode", Utility.ConvertToStr(row["LinkPost1"]));
                                            db.SetParameterValue(addLinkManCommand, "chvOfficePhone", Utility.ConvertToStr(row["LinkTel1"]));
                                            db.SetParameterValue(addLinkManCommand, "chvMobilePhone", Utility.ConvertToStr(row["LinkMobile1"]));
                                            db.SetParameterValue(addLinkManCommand, "chvOfficeEMail", Utility.ConvertToStr(row["LinkEMail1"]));
                                            db.SetParameterValue(addLinkManCommand, "chvAddress", Utility.ConvertToStr(row["LinkAddress1"]));
                                            db.SetParameterValue(addLinkManCommand, "chvDescription", Utility.ConvertToStr(row["LinkComment1"]));
                                            db.ExecuteNonQuery(addLinkManCommand);
                                        }
                                        else
                                        {
                                            // The contact update keys on the contact's own TypeID
                                            // found by the lookup.
                                            db.SetParameterValue(modifyLinkmanCommand, "TypeID", findLinkManResult);
                                            db.SetParameterValue(modifyLinkmanCommand, "chvName", Utility.ConvertToStr(row["LinkMan1"]));
                                            db.SetParameterValue(modifyLinkmanCommand, "chvSex", Utility.ConvertToBool(row["LinkSex1"]) ? "Male" : "FeMale");
                                            db.SetParameterValue(modifyLinkmanCommand, "dtmBirthday", Utility.ConvertToDateTime(row["LinkBirthDay1"]));
                                            db.SetParameterValue(modifyLinkmanCommand, "chvJob", Utility.ConvertToStr(row["LinkJob1"]));
                                            db.SetParameterValue(modifyLinkmanCommand, "chvPostalCode", Utility.ConvertToStr(row["LinkPost1"]));
                                            db.SetParameterValue(modifyLinkmanCommand, "chvOfficePhone", Utility.ConvertToStr(row["LinkTel1"]));
                                            db.SetParameterValue(modifyLinkmanCommand, "chvMobilePhone", Utility.ConvertToStr(row["LinkMobile1"]));
                                            db.SetParameterValue(modifyLinkmanCommand, "chvOfficeEMail", Utility.ConvertToStr(row["LinkEMail1"]));
                                            db.SetParameterValue(modifyLinkmanCommand, "chvAddress", Utility.ConvertToStr(row["LinkAddress1"]));
                                            db.SetParameterValue(modifyLinkmanCommand, "chvDescription", Utility.ConvertToStr(row["LinkComment1"]));
                                            db.ExecuteNonQuery(modifyLinkmanCommand);
                                        }
                                    }
                                    // Slot 2 repeats the same find, then add or update, steps
                                    // using the columns ending in 2.
                                    if (Utility.ConvertToStr(row["LinkMan2"]).Length > 0)
                                    {
                                        db.SetParameterValue(findLinkManCommand, "InterunitTypeID", findObjectResult);
                                        db.SetParameterValue(findLinkManCommand, "name", row["LinkMan2"]);
                                        findLinkManResult = db.ExecuteScalar(findLinkManCommand);
                                        if (findLinkManResult == null)
                                        {
                                            db.SetParameterValue(addLinkManCommand, "chvInterunitTypeID", findObjectResult);
                                            db.SetParameterValue(addLinkManCommand, "chvName", Utility.ConvertToStr(row["LinkMan2"]));
                                            db.SetParameterValue(addLinkManCommand, "chvSex", Utility.ConvertToBool(row["LinkSex2"]) ? "Male" : "FeMale");
                                            db.SetParameterValue(addLinkManCommand, "dtmBirthday", Utility.ConvertToDateTime(row["LinkBirthDay2"]));
                                            db.SetParameterValue(addLinkManCommand, "chvJob", Utility.ConvertToStr(row["LinkJob2"]));
                                            db.SetParameterValue(addLinkManCommand, "chvPostalCode", Utility.ConvertToStr(row["LinkPost2"]));
                                            db.SetParameterValue(addLinkManCommand, "chvOfficePhone", Utility.ConvertToStr(row["LinkTel2"]));
                                            db.SetParameterValue(addLinkManCommand, "chvMobilePhone", Utility.ConvertToStr(row["LinkMobile2"]));
                                            db.SetParameterValue(addLinkManCommand, "chvOfficeEMail", Utility.ConvertToStr(row["LinkEMail2"]));
                                            db.SetParameterValue(addLinkManCommand, "chvAddress", Utility.ConvertToStr(row["LinkAddress2"]));
                                            db.SetParameterValue(addLinkManCommand, "chvDescription", Utility.ConvertToStr(row["LinkComment2"]));
                                            db.ExecuteNonQuery(addLinkManCommand);
                                        }
                                        else
                                        {
                                            db.SetParameterValue(modifyLinkmanCommand, "TypeID", findLinkManResult);
                                            db.SetParameterValue(modifyLinkmanCommand, "chvName", Utility.ConvertToStr(row["LinkMan2"]));
                                            db.SetParameterValue(modifyLinkmanCommand, "chvSex", Utility.ConvertToBool(row["LinkSex2"]) ? "Male" : "FeMale");
                                            db.SetParameterValue(modifyLinkmanCommand, "dtmBirthday", Utility.ConvertToDateTime(row["LinkBirthDay2"]));
                                            db.SetParameterValue(modifyLinkmanCommand, "chvJob", Utility.ConvertToStr(row["LinkJob2"]));
                                            db.SetParameterValue(modifyLinkmanCommand, "chvPostalCode", Utility.ConvertToStr(row["LinkPost2"]));
                                            db.SetParameterValue(modifyLinkmanCommand, "chvOfficePhone", Utility.ConvertToStr(row["LinkTel2"]));
                                            db.SetParameterValue(modifyLinkmanCommand, "chvMobilePhone", Utility.ConvertToStr(row["LinkMobile2"]));
                                            db.SetParameterValue(modifyLinkmanCommand, "chvOfficeEMail", Utility.ConvertToStr(row["LinkEMail2"]));
                                            db.SetParameterValue(modifyLinkmanCommand, "chvAddress", Utility.ConvertToStr(row["LinkAddress2"]));
                                            db.SetParameterValue(modifyLinkmanCommand, "chvDescription", Utility.ConvertToStr(row["LinkComment2"]));
                                            db.ExecuteNonQuery(modifyLinkmanCommand);
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Any exception during add or update, including card and contact
                                // writes, is logged under the customer's name and the loop
                                // continues. Writes already completed for that customer remain in
                                // place.
                                errs.AppendLine(string.Format("从V3到CRM同步客户【{0}】发生try--catch错误：{1}！", row["FullName"], ex.Message));
                            }
                            #endregion
                        }
                    }
                    // Leaves the customer branch; control continues at the shared error summary
                    // after the switch.
                    break;
                case "commodity":
                case "csingle":
                    tname = "商品";
                    if (direction == 0) //从CRM往V3同步
                    {
                        // Only commodities whose updateTime is null or older than ModifyDate are
                        // read. After a successful ERP write updateTime is stamped with the
                        // current time, which keeps the row out of later runs until ModifyDate
                        // moves past that stamp. A category sync selects by style.
                        if (strObject == "commodity")//主分类
                        {
                            getDataSourceCommand = db.GetSqlStringCommand("select TypeID,SerialNumber, CreateDate, Description, price,Field1,Field2, Name from CRM_Commodity where style=@TypeID and (updateTime is null or updateTime<ModifyDate)");
                            db.AddInParameter(getDataSourceCommand, "@TypeID", DbType.AnsiString, crmTypeId);
                            dsSource = db.ExecuteDataSet(getDataSourceCommand);
                            if (dsSource == null || dsSource.Tables.Count == 0 || dsSource.Tables[0].Rows.Count == 0)
                            {
                                errMsg = "没有商品数据需要同步！";
                                errCode = 0;
                                return;
                            }
                        }
                        else if (strObject == "csingle")//单个商品
                        {
                            // The single-commodity variant selects by the commodity's own TypeID,
                            // with the same updateTime filter.
                            getDataSourceCommand = db.GetSqlStringCommand("select TypeID,SerialNumber, CreateDate, Description, price,Field1,Field2, Name from CRM_Commodity where TypeID=@TypeID and (updateTime is null or updateTime<ModifyDate)");
                            db.AddInParameter(getDataSourceCommand, "@TypeID", DbType.AnsiString, crmTypeId);
                            dsSource = db.ExecuteDataSet(getDataSourceCommand);
                            if (dsSource == null || dsSource.Tables.Count == 0 || dsSource.Tables[0].Rows.Count == 0)
                            {
                                errMsg = "没有商品数据需要同步！";
                                errCode = 0;
                                return;
                            }
                        }
                        else
                        {
                            throw new Exception("无法确定同步类型。");
                        }

                            
                    
                        // Holds the CRM_Commodity stamp command; it runs only after a successful
                        // ERP write for that commodity.
                        DbCommand updateTime;
                        //更新updateTime 
                        updateTime = db.GetSqlStringCommand("update CRM_Commodity set updateTime=getdate() where typeid=@TypeID");
                        db.AddInParameter(updateTime, "TypeID", DbType.AnsiString);
                        //查找ERP节点是否存V3在命令
                        canSynchronizationCommand = erpdb.GetSqlStringCommand("select 1 from ptype where typeId=@typeId and deleted=0");
                        // The call stops with errCode -1 unless erpTypeId is a ptype row with
                        // deleted=0.
                        erpdb.AddInParameter(canSynchronizationCommand, "@typeId", DbType.AnsiString, erpTypeId);
                        dsRes = erpdb.ExecuteDataSet(canSynchronizationCommand);
                        if (dsRes == null || dsRes.Tables.Count == 0 || dsRes.Tables[0].Rows.Count == 0)
                        {
                            errMsg = "指定的V3商品节点不存在！";
                            errCode = -1;
                            return;
                        }
                        // An ERP product matches when either its full name or its user code equals
                        // the CRM value, over all non-deleted ptype rows; the first row the server
                        // returns is used.
                        DbCommand findProductCommand = (erpdb.GetSqlStringCommand("SELECT top 1 TypeID,UserCode, FullName, standard,type,Area,preprice1 FROM dbo.ptype where (Fullname=@Fullname or usercode=@usercode) and deleted=0"));
                        erpdb.AddInParameter(findProductCommand, "Fullname", DbType.AnsiString);
                        erpdb.AddInParameter(findProductCommand, "usercode", DbType.AnsiString);
                        //遍历参数，

                        insertStoreName = "QP_Gp_InsertP";
                        // QP_Gp_InsertP's inputs are discovered once and preset in the loop that
                        // follows.
                        addCommand = erpdb.GetStoredProcCommand(insertStoreName);
                        erpdb.DiscoverParameters(addCommand);
                        // Presets: @parid the target node and @dbname the table name. A long list
                        // of counts, prices and flags gets 0, and @sortid plus four unit ids get
                        // 1. Anything else starts as DBNull.
                        foreach (DbParameter param in addCommand.Parameters)
                        {
                            //如果是返回参数，启动一次循环
                            if (param.Direction == ParameterDirection.Output) continue;
                            string paraname = param.ParameterName.ToLower();
                            switch (paraname)
                            {
                                case "@parid":
                                    param.Value = erpTypeId;
                                    break;
                                case "@dbname":
                                    param.Value = "ptype";
                                    break;
                                case "@unitrate1":
                                case "@unitrate2":
                                case "@usefullifemonth":
                                case "@usefullifeday":
                                case "@colorgroupid":
                                case "@sizegroupid":
                                case "@ifserial":
                                case "@serialcount":
                                case "@validdays":
                                case "@prebuyprice2":
                                case "@prebuyprice3":
                                case "@prebuyprice4":
                                case "@prebuyprice5":
                                case "@presaleprice2":
                                case "@presaleprice3":
                                case "@presaleprice4":
                                case "@presaleprice5":
                                case "@presaleprice6":
                                case "@presaleprice7":
                                case "@presaleprice8":
                                case "@presaleprice9":
                                case "@presaleprice10":
                                case "@retailprice":
                                case "@topsaleprice":
                                case "@lowsaleprice":
                                case "@weight":
                                case "@taxrate":
                                case "@fcprice":
                                case "@integral":
                                case "@topbuyprice":
                                case "@ifuseentrycode":
                                case "@ifusegoodsnum":
                                case "@unitstype":
                                case "@isservice":
                                case "@omuse":
                                case "@iscombinationproduct":
                                case "@isscaleweight":
                                case "@scaleweighttype":
                                    param.Value = 0;
                                    break;
                                default:
                                    param.Value = DBNull.Value;
                                    break;
                                // The default label sits before this group. C# matches case labels
                                // by value regardless of their order, so these names still receive
                                // 1 rather than DBNull.
                                case "@sortid":
                                case "@baseunitid":
                                case "@stockunitid":
                                case "@buyunitid":
                                case "@saleunitid":
                                    param.Value = 1;
                                    break;
                            }
                            if (param.Value == null) param.Value = System.DBNull.Value;

                        }
                        // The update touches the code, name, standard, area, first price and
                        // comment only.
                        modifyCommand = erpdb.GetSqlStringCommand(@"Update Ptype set UserCode=@UserCode,FullName=@FullName,Standard=@Standard,Area=@Area,Preprice1=@Preprice1,Comment=@Comment where TypeId=@TypeID");
                        erpdb.AddInParameter(modifyCommand, "@UserCode", DbType.AnsiString);
                        erpdb.AddInParameter(modifyCommand, "@FullName", DbType.AnsiString);
                        erpdb.AddInParameter(modifyCommand, "@Standard", DbType.AnsiString);
                        erpdb.AddInParameter(modifyCommand, "@Area", DbType.AnsiString);
                        erpdb.AddInParameter(modifyCommand, "@Preprice1", DbType.Decimal);
                        erpdb.AddInParameter(modifyCommand, "@Comment", DbType.String);
                        erpdb.AddInParameter(modifyCommand, "@TypeID", DbType.String);
                        DbCommand backCommand;
                        // Runs once after all rows. These statements replace nulls with 0 or an
                        // empty string in several ptype columns across the whole table, including
                        // rows the loop did not write.
                        backCommand = erpdb.GetSqlStringCommand(@"
                                    UPDATE ptype SET CanModify=0 where CanModify is null
                                    UPDATE ptype SET Name=0 where Name is null
                                    UPDATE ptype SET type='' where type is null
                                    UPDATE ptype SET Unit1='' where Unit1 is null
                                    UPDATE ptype SET Unit2='' where Unit2 is null
                                    UPDATE ptype SET EntryCode='' where EntryCode is null
                                    UPDATE ptype SET DwgNo='' where DwgNo is null
                                    UPDATE ptype SET ImgURL='' where ImgURL is null
                                    UPDATE ptype SET OmPrice=0 where OmPrice is null
                                    ");
                        //遍历每行
                        foreach (DataRow row in dsSource.Tables[0].Rows)
                        {
                            #region 主要信息
                            //查询是否存在
                            erpdb.SetParameterValue(findProductCommand, "Fullname", row["name"]);
                            // The same GetByteString result is both the lookup key and the value
                            // later written, so the code comparison matches what would be stored.
                            erpdb.SetParameterValue(findProductCommand, "UserCode", FunCommon.GetByteString(row["SerialNumber"], 26));
                            // dsLinkMan is reused here to hold the product lookup; it has no
                            // connection to contacts in this branch.
                            dsLinkMan = erpdb.ExecuteDataSet(findProductCommand);
                            if (dsLinkMan.Tables[0].Rows.Count == 0)
                            {
                                erpdb.SetParameterValue(addCommand, "@UserCode", FunCommon.GetByteString(row["SerialNumber"], 26)); //编号
                                erpdb.SetParameterValue(addCommand, "@FullName", FunCommon.GetByteString(row["Name"], 66)); //名称
                                // Name and FullName both come from the CRM name, with length
                                // arguments 30 and 66. @Pycode is computed from the name by
                                // Utility.GetPYString.
                                erpdb.SetParameterValue(addCommand, "@Name", FunCommon.GetByteString(row["Name"], 30)); //名称
                                erpdb.SetParameterValue(addCommand, "@Pycode", Utility.GetPYString(row["name"].ToString()));
                                erpdb.SetParameterValue(addCommand, "@Standard", FunCommon.GetByteString(row["Field1"], 10)); //规格
                                erpdb.SetParameterValue(addCommand, "@Area", FunCommon.GetByteString(row["Field2"], 20)); //产地
                                erpdb.SetParameterValue(addCommand, "@Comment", FunCommon.GetByteString(row["Description"], 66));
                                // A database null price becomes an empty string through ToString,
                                // so "0" is sent in its place. Any other value goes unchanged to
                                // both the buy price and the sale price.
                                erpdb.SetParameterValue(addCommand, "@PreBuyPrice1", row["Price"].ToString() == "" ? "0" : row["Price"]); //价格
                                erpdb.SetParameterValue(addCommand, "@PreSalePrice1", row["Price"].ToString() == "" ? "0" : row["Price"]); //价格
                                try
                                {
                                    erpdb.ExecuteNonQuery(addCommand);
                                    sqlReturnValue = Convert.ToInt32(erpdb.GetParameterValue(addCommand, "RETURN_VALUE"));
                                    // A non-zero return logs only the name and leaves the CRM row
                                    // unstamped, so it is read again on the next run.
                                    if (sqlReturnValue != 0)
                                    {
                                        errs.AppendLine(string.Format("【{0}】添加失败。", row["name"].ToString()));
                                    }
                                    else
                                    {
                                        db.SetParameterValue(updateTime, "TypeID", row["TypeID"]);
                                        db.ExecuteNonQuery(updateTime);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    errs.AppendLine(string.Format("从CRM到V3同步商品【{0}】发生try--catch错误：{1}！", row["name"].ToString(), ex.Message));
                                }
                            }
                            else
                            {
                                // Only TypeID comes from the ERP match; all written values come
                                // from the CRM row.
                                drSource = dsLinkMan.Tables[0].Rows[0];
                                erpdb.SetParameterValue(modifyCommand, "TypeID", drSource["TypeID"]);
                                erpdb.SetParameterValue(modifyCommand, "UserCode", FunCommon.GetByteString(row["SerialNumber"], 26)); //编号
                                erpdb.SetParameterValue(modifyCommand, "FullName", FunCommon.GetByteString(row["Name"], 66)); //名称
                                erpdb.SetParameterValue(modifyCommand, "Standard", FunCommon.GetByteString(row["Field1"], 40)); //规格
                                erpdb.SetParameterValue(modifyCommand, "Area", FunCommon.GetByteString(row["Field2"], 30)); //产地
                                // Unlike the insert, the price is passed raw here, so a null CRM
                                // price becomes a null Preprice1.
                                erpdb.SetParameterValue(modifyCommand, "Preprice1", row["Price"]); //售价
                                erpdb.SetParameterValue(modifyCommand, "Comment", FunCommon.GetByteString(row["Description"], 256));
                                try
                                {
                                    erpdb.ExecuteNonQuery(modifyCommand);
                                    db.SetParameterValue(updateTime, "TypeID", row["TypeID"]);
                                    db.ExecuteNonQuery(updateTime);
                                }
                                catch (Exception ex)
                                {
                                    errs.AppendLine(string.Format("从CRM到V3同步商品【{0}】发生try--catch错误：{1}！", row["name"].ToString(), ex.Message));
                                }

                            }
                            #endregion
                        }
                        // The null backfill is outside any try, so an error in it ends the call
                        // with an exception after every row was handled.
                        erpdb.ExecuteNonQuery(backCommand);
                    }
                    else if (direction == 1)
                    {
                        // "00000" selects every ptype row with sonnum 0 and deleted=0. Any other
                        // id becomes a prefix match: "A" selects "A" and every id starting with
                        // "A".
                        if (erpTypeId == "00000")
                        {
                            canSynchronizationCommand = erpdb.GetSqlStringCommand("SELECT TypeID,UserCode, FullName, Area, Standard, preprice1, Comment FROM dbo.ptype where deleted=0 and sonnum=0");
                        }
                        else
                        {
                            canSynchronizationCommand = erpdb.GetSqlStringCommand("SELECT TypeID,UserCode, FullName, Area, Standard, preprice1, Comment FROM dbo.ptype where deleted=0 and Typeid like @Typeid and sonnum=0");
                            erpTypeId = erpTypeId + "%";
                            erpdb.AddInParameter(canSynchronizationCommand, "@typeId", DbType.AnsiString, erpTypeId);
                        }
                        dsRes = erpdb.ExecuteDataSet(canSynchronizationCommand);

                        // An empty ERP result returns errCode 0 before any CRM lookup runs.
                        if (dsRes == null || dsRes.Tables.Count == 0 || dsRes.Tables[0].Rows.Count == 0)
                        {
                            errMsg = "指定V3节点下没有数据！";
                            errCode = 0;
                            return;
                        }


                        //主分类ID
                        defaultLinkmanClassId = db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_CommodityClassification1 order by SortOrder asc");
                        //副分类Id
                        object classification2Id = db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_CommodityClassification2 order by SortOrder asc");
                        //三级分类ID
                        object classification3Id = db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_CommodityClassification3 order by SortOrder asc");
                        //分类不存在时取0
                        if (defaultLinkmanClassId == null) defaultLinkmanClassId = 0;
                        // Each of the three classifications takes the first id by SortOrder. An
                        // empty table gives null from ExecuteScalar, which is replaced with 0 so
                        // the insert receives a number. defaultLinkmanClassId holds the first
                        // commodity classification in this branch.
                        if (classification2Id == null) classification2Id = 0;
                        if (classification3Id == null) classification3Id = 0;
                        // Unlike customers, commodities are matched by Name only within the CRM
                        // category crmTypeId, through the style column.
                        findbillindexObjectCommand = db.GetSqlStringCommand("select typeid from crm_commodity where Name=@Name and style=@parenttypeID");
                        db.AddInParameter(findbillindexObjectCommand, "Name", DbType.AnsiString);
                        db.AddInParameter(findbillindexObjectCommand, "parenttypeID", DbType.AnsiString, crmTypeId);
                        insertStoreName = "spCRM_CommodityAdd";
                        addCommand = db.GetStoredProcCommand(insertStoreName);
                        db.DiscoverParameters(addCommand);
                        // Presets for spCRM_CommodityAdd: the creator is ConstDefined.AdminTypeID,
                        // and the three classifications are the ids found above. Several cost and
                        // display flags get 0, @chvdepartment gets dept, and everything else is
                        // DBNull until set per row.
                        foreach (DbParameter param in addCommand.Parameters)  //参数的初始化设置，样的可以参考ie的储存过程，减小添加后了又要修改的麻烦
                        {
                            //如果是返回参数，启动一次循环
                            if (param.Direction == ParameterDirection.Output) continue;
                            string paraname = param.ParameterName.ToLower();
                            switch (paraname)
                            {
                                case "@chvcreatortypeid":
                                    param.Value = ZalvoLio.Common.Resources.ConstDefined.AdminTypeID;
                                    break;
                                case "@intclassification1":
                                    param.Value = defaultLinkmanClassId;
                                    break;
                                case "@intclassification2":
                                    param.Value = classification2Id;
                                    break;
                                case "@intclassification3":
                                    param.Value = classification3Id;
                                    break;
                                case "@chvcostsprice":
                                case "@chvcostround":
                                case "@chvcostunit":
                                case "@chvrepariround":
                                case "@chvrepariunit":
                                case "@intdepartmentrange":
                                case "@intisorderformshow":
                                case "@intisorderformpriceshow":
                                    param.Value = 0;
                                    break;
                                case "@chvdepartment":
                                    param.Value = dept;
                                    break;
                                default:
                                    param.Value = DBNull.Value;
                                    break;
                            }
                            if (param.Value == null) param.Value = DBNull.Value;
                        }
                        //修改条目命令
                        modifyCommand = db.GetSqlStringCommand(@"update CRM_Commodity set SerialNumber=@chvSerialNumber,[ModifyDate] = GETDATE(),[Name] = @chvName,
                            	                                            [Price] = @Price,
	                                                                        [Description] = @chvDescription,
	                                                                        [Field1] = @chvField1,
	                                                                        [Field2] = @chvField2 where TypeID=@Typeid");
                        // The CRM update also sets ModifyDate to the server's current time. The
                        // CRM-to-ERP query selects rows whose updateTime is older than ModifyDate,
                        // so a commodity updated here is picked up again by the next CRM-to-ERP
                        // run.
                        db.AddInParameter(modifyCommand, "chvSerialNumber", DbType.AnsiString);
                        db.AddInParameter(modifyCommand, "chvName", DbType.AnsiString);
                        db.AddInParameter(modifyCommand, "Price", DbType.Decimal);
                        db.AddInParameter(modifyCommand, "chvDescription", DbType.AnsiString);
                        db.AddInParameter(modifyCommand, "chvField1", DbType.AnsiString);
                        db.AddInParameter(modifyCommand, "chvField2", DbType.AnsiString);
                        db.AddInParameter(modifyCommand, "Typeid", DbType.AnsiString);
                        foreach (DataRow row in dsRes.Tables[0].Rows)
                        {
                            #region 主要信息
                            //查询是否存在

                            db.SetParameterValue(findbillindexObjectCommand, "@Name", row["FullName"]);

                            //查询是否存在
                            findbillindexObjectResult = db.ExecuteScalar(findbillindexObjectCommand);
                            // The name lookup just above ran outside this try. Add or update
                            // failures from here on are logged per commodity.
                            try
                            {
                                //添加
                                if (findbillindexObjectResult == null)
                                {
                                    // @chvStyle places the new commodity in the CRM category
                                    // crmTypeId. The price comes from preprice1 through
                                    // Utility.ConvertToDec.
                                    db.SetParameterValue(addCommand, "@chvStyle", crmTypeId); //分类ID
                                    db.SetParameterValue(addCommand, "@chvSerialNumber", Utility.ConvertToStr(row["UserCode"]));//编号
                                    db.SetParameterValue(addCommand, "@chvName", Utility.ConvertToStr(row["FullName"])); //名称
                                    db.SetParameterValue(addCommand, "@numPrice", Utility.ConvertToDec(row["preprice1"])); //价格
                                    db.SetParameterValue(addCommand, "@chvDescription", Utility.ConvertToStr(row["Comment"]));
                                    db.SetParameterValue(addCommand, "@chvField1", Utility.ConvertToStr(row["Standard"]));
                                    db.SetParameterValue(addCommand, "@chvField2", Utility.ConvertToStr(row["Area"]));
                                    //执行
                                    db.ExecuteNonQuery(addCommand);
                                    // The return code is read from the command that
                                    // spCRM_CommodityAdd just executed.
                                    sqlReturnValue = Convert.ToInt32(db.GetParameterValue(addCommand, "RETURN_VALUE"));
                                    if (sqlReturnValue != 0)
                                    {
                                        // -101 is reported as a duplicate commodity code; any
                                        // other non-zero code is reported as unknown.
                                        if (sqlReturnValue == -101)
                                        {
                                            errs.AppendLine(string.Format("从V3到CRM同步商品【{0}】发生错误：商品编号重复！", Utility.ConvertToStr(row["FullName"])));
                                        }
                                        else
                                        {
                                            errs.AppendLine(string.Format("从V3到CRM同步商品【{0}】发生错误：未知错误！", Utility.ConvertToStr(row["FullName"])));
                                        }
                                    }
                                }//更新
                                else
                                {
                                    db.SetParameterValue(modifyCommand, "@chvSerialNumber", Utility.ConvertToStr(row["UserCode"]));//编号
                                    db.SetParameterValue(modifyCommand, "@chvName", Utility.ConvertToStr(row["FullName"]));//名称
                                    db.SetParameterValue(modifyCommand, "@Price", Utility.ConvertToDec(row["preprice1"]));//价格
                                    db.SetParameterValue(modifyCommand, "@chvDescription", Utility.ConvertToStr(row["Comment"]));
                                    db.SetParameterValue(modifyCommand, "@chvField1", Utility.ConvertToStr(row["Standard"]));
                                    db.SetParameterValue(modifyCommand, "@chvField2", Utility.ConvertToStr(row["Area"]));
                                    // The update keys on the CRM TypeID that the name lookup
                                    // returned.
                                    db.SetParameterValue(modifyCommand, "@Typeid", findbillindexObjectResult);
                                    db.ExecuteNonQuery(modifyCommand);
                                }
                            }
                            catch (Exception ex)
                            {
                                // Failures are logged under the ERP full name, and the loop
                                // continues with the next commodity.
                                errs.AppendLine(string.Format("从V3到CRM同步商品【{0}】发生try--catch错误：{1}！", row["FullName"].ToString(), ex.Message));
                            }
                            #endregion
                        }
                    }
                    break;
                case "employee":
                    tname = "职员"; 
                    if (direction == 0) //从CRM往V3同步
                    {
                        // Reads the whole CRM_Employee table, not one category. It keeps active
                        // rows of style Employee whose updateTime is null or older than
                        // ModifyDate, and excludes the row with TypeID '0000000000'.
                        getDataSourceCommand = db.GetSqlStringCommand("select TypeID,SerialNumber, CreateDate, Gender, Birthday,Duty,Telephone,Fax,MobilePhone,Email,Description,Field1,Field2, Name from CRM_Employee where typeid<>'0000000000' and EmployeeObjectStyle='Employee' and IsActive=1 and (updateTime is null or updateTime<ModifyDate) ");
                        dsSource = db.ExecuteDataSet(getDataSourceCommand);
                        if (dsSource == null || dsSource.Tables.Count == 0 || dsSource.Tables[0].Rows.Count == 0)
                        {
                            errMsg = "没有职员数据需要同步！";
                            errCode = 0;
                            return;
                        }
                        DbCommand updateTime;
                        //更新updateTime 
                        updateTime = db.GetSqlStringCommand("update CRM_Employee set updateTime=getdate() where typeid=@TypeID");
                        // Stamp command for CRM_Employee.updateTime; it keeps a copied employee
                        // out of later runs until it changes again.
                        db.AddInParameter(updateTime,"@TypeID", DbType.AnsiString);
                        //查找ERP节点是否存V3在命令
                        if (string.IsNullOrWhiteSpace(erpTypeId)) erpTypeId = "00000";
                        // A blank erpTypeId has already been replaced with "00000". The node must
                        // exist as an employee row with deleted=0, or the call stops with errCode
                        // -1.
                        canSynchronizationCommand = erpdb.GetSqlStringCommand("select 1 from employee where typeId=@typeId and deleted=0");
                        erpdb.AddInParameter(canSynchronizationCommand, "@typeId", DbType.AnsiString, erpTypeId);
                        dsRes = erpdb.ExecuteDataSet(canSynchronizationCommand);
                        if (dsRes == null || dsRes.Tables.Count == 0 || dsRes.Tables[0].Rows.Count == 0)
                        {
                            errMsg = "指定的V3职员节点不存在！";
                            errCode = -1;
                            return;
                        }
                        
                        
                        // ERP employees are matched by Fullname alone across the whole employee
                        // table, with no deleted filter.
                        DbCommand findemploycommand = erpdb.GetSqlStringCommand(@"SELECT top 1 TypeID FROM dbo.employee where Fullname=@Fullname");
                        erpdb.AddInParameter(findemploycommand, "@Fullname", DbType.AnsiString);

                        // The department is resolved by name in two hops. The CRM employee's
                        // Department id gives a CRM department name, and that name is then looked
                        // up by Fullname in the ERP Department table.
                        DbCommand findemployeedeptnamecommand = db.GetSqlStringCommand(@"SELECT top 1 Name FROM dbo.CRM_Department WHERE TypeID in (SELECT Department FROM CRM_Employee  WHERE Name=@Name)");
                        db.AddInParameter(findemployeedeptnamecommand, "@Name", DbType.AnsiString);
                        DbCommand finddepartment = erpdb.GetSqlStringCommand(@"SELECT top 1 TypeID FROM dbo.Department where Fullname=@Fullname");
                        erpdb.AddInParameter(finddepartment, "@Fullname", DbType.AnsiString);
                        insertStoreName = "Gp_InsertE";
                        addCommand = erpdb.GetStoredProcCommand(insertStoreName);
                        erpdb.DiscoverParameters(addCommand);
                        // Presets for Gp_InsertE: @parid gets the target node, several id, flag
                        // and limit inputs get fixed constants, and everything else is DBNull.
                        // @DtypeID is later overwritten per row with the matched ERP department.
                        foreach (DbParameter param in addCommand.Parameters)
                        {
                            //如果是返回参数，启动一次循环
                            if (param.Direction == ParameterDirection.Output) continue;
                            string paraname = param.ParameterName.ToLower();
                            switch (paraname)
                            {
                                case "@parid":
                                    param.Value = erpTypeId;
                                    break;
                                case "@stypeid":
                                case "@dtypeid":
                                    param.Value = "00001";
                                    break;
                                case "@dbname":
                                    param.Value = "employee";
                                    break;
                                case "@btypeid":
                                    param.Value = "00000";
                                    break;
                                case "@marriage":
                                    param.Value = false;
                                    break;
                                case "@jobtime":
                                    param.Value = "2050-01-01";
                                    break;
                                case "@pycode":
                                    param.Value = "fdsfdsfds";
                                    break;
                                case "@tichengrate":
                                    param.Value = 0;
                                    break;
                                case "@maxpre":
                                    param.Value =  -999999999918.99;
                                    break;
                                default: 
                                    param.Value = DBNull.Value ;
                                    break;
                            }
                            if (param.Value == null) param.Value = DBNull.Value;
                        }
                        modifyCommand = erpdb.GetSqlStringCommand(@"Update employee set UserCode=@UserCode,FullName=@FullName,Tel=@Tel,Comment=@Comment,Sex=@Sex,
                                                                    BirthDay=@BirthDay,Job=@Job,Mob=@Mob,Mail=@Mail where TypeId=@TypeID");
                        // The update changes personal and contact fields but not the department,
                        // so an employee moved to another CRM department keeps its ERP department.
                        erpdb.AddInParameter(modifyCommand, "UserCode", DbType.AnsiString);
                        erpdb.AddInParameter(modifyCommand, "FullName", DbType.AnsiString);
                        erpdb.AddInParameter(modifyCommand, "Tel", DbType.AnsiString);
                        erpdb.AddInParameter(modifyCommand, "Comment", DbType.AnsiString);
                        erpdb.AddInParameter(modifyCommand, "Sex", DbType.Boolean);
                        erpdb.AddInParameter(modifyCommand, "BirthDay", DbType.DateTime);
                        erpdb.AddInParameter(modifyCommand, "Job", DbType.AnsiString);
                        erpdb.AddInParameter(modifyCommand, "Mob", DbType.AnsiString);
                        erpdb.AddInParameter(modifyCommand, "Mail", DbType.AnsiString);
                        erpdb.AddInParameter(modifyCommand, "TypeID", DbType.AnsiString);
                        // Holds the parsed birthday for both the insert path and the update path.
                        DateTime birthdaytime;
                        foreach (DataRow row in dsSource.Tables[0].Rows)
                        {
                            #region 主要信息
                            //查询是否存在
                            erpdb.SetParameterValue(findemploycommand, "@Fullname", row["name"]);
                            // The ERP lookup and both department queries run outside the try, so a
                            // failure in any of them ends the whole call.
                            dsRes = erpdb.ExecuteDataSet(findemploycommand);
                                db.SetParameterValue(findemployeedeptnamecommand, "@Name", row["name"]);
                                DataTable deptdatarow=null;
                                DataTable deptdata = db.ExecuteDataSet(findemployeedeptnamecommand).Tables[0];
                                // deptdatarow is set only when the CRM employee has a department
                                // name. Otherwise it stays null, and an insert is refused below.
                                if (deptdata != null && deptdata.Rows.Count > 0)
                                {
                                    //如果存在
                                    DataRow deptrow = deptdata.Rows[0];
                                    erpdb.SetParameterValue(finddepartment, "@Fullname", deptrow["name"]);;
                                    deptdatarow =erpdb.ExecuteDataSet(finddepartment).Tables[0];
                                 }
                                
                            //添加

                            try
                            {
                                // No ERP match means insert, which needs an ERP department; the
                                // update path does not.
                                if (dsRes.Tables[0].Rows.Count == 0)
                                {
                                    // Without a matching ERP department the employee is not added.
                                    // One line is logged and the row stays unstamped, so it is
                                    // tried again on the next run.
                                    if (deptdatarow != null && deptdatarow.Rows.Count > 0)
                                    {
                                        DataRow deptrow = deptdatarow.Rows[0];
                                        // @DtypeID comes from the matched ERP department and
                                        // replaces the fixed preset.
                                        erpdb.SetParameterValue(addCommand, "@DtypeID", FunCommon.GetByteString(deptrow["TypeID"], 50));
                                        erpdb.SetParameterValue(addCommand, "@UserCode", FunCommon.GetByteString(row["SerialNumber"], 26)); //编号
                                        erpdb.SetParameterValue(addCommand, "@FullName", FunCommon.GetByteString(row["Name"], 66)); //姓名
                                        erpdb.SetParameterValue(addCommand, "@Tel", FunCommon.GetByteString(row["Telephone"], 20)); //电话
                                        erpdb.SetParameterValue(addCommand, "@Comment", FunCommon.GetByteString(row["Description"], 256)); //备注
                                        // Sex is true when the gender text, lowercased, equals
                                        // "male"; "Female" or an empty value gives false.
                                        erpdb.SetParameterValue(addCommand, "@Sex", Utility.ConvertToStr(row["Gender"]).ToLower() == "male");
                                        // Birthday mapping: a value that fails to parse, or that
                                        // equals the early default date used on the CRM side, is
                                        // replaced with the late default date used on the ERP
                                        // side. ERP-to-CRM sync reverses this. Example: an empty
                                        // Birthday fails TryParse and is sent as the late default.
                                        if (DateTime.TryParse(Utility.ConvertToStr(row["Birthday"]), out birthdaytime))
                                        {
                                            if (birthdaytime == new DateTime(1900, 01, 01))
                                            {
                                                birthdaytime = new DateTime(2050, 01, 01);
                                            }
                                        }
                                        else birthdaytime = new DateTime(2050, 01, 01);

                                        // ToShortDateString formats with the current culture, so
                                        // the text sent depends on the machine's regional
                                        // settings.
                                        erpdb.SetParameterValue(addCommand, "@BirthDay", birthdaytime.ToShortDateString()); //生日
                                        erpdb.SetParameterValue(addCommand, "@Job", FunCommon.GetByteString(row["Duty"], 50)); //职务
                                        erpdb.SetParameterValue(addCommand, "@Mob", FunCommon.GetByteString(row["MobilePhone"], 50)); //手机
                                        erpdb.SetParameterValue(addCommand, "@Mail", FunCommon.GetByteString(row["Email"], 50)); //邮箱
                                        erpdb.ExecuteNonQuery(addCommand);
                                        sqlReturnValue = Convert.ToInt32(erpdb.GetParameterValue(addCommand, "@RETURN_VALUE"));
                                        // These four codes are logged as a duplicate code or name,
                                        // with the CRM serial number in the message. Other
                                        // non-zero codes are logged together with the code.
                                        if (sqlReturnValue == -3 || sqlReturnValue == -10 || sqlReturnValue == -31 || sqlReturnValue == -101)
                                        {
                                            errs.AppendLine(string.Format("【{0}】,职员编号或名称{1}重复", row["name"], row["SerialNumber"]));
                                        }
                                        else if (sqlReturnValue != 0)
                                        {
                                            errs.AppendLine(string.Format("【{0}】添加错误，错误代码【{1}】", row["name"].ToString(), sqlReturnValue));
                                        }
                                        else
                                        {
                                            // The stamp follows only a zero return, marking the
                                            // employee as copied at the server's current time.
                                            db.SetParameterValue(updateTime, "TypeID", row["TypeID"]);
                                            db.ExecuteNonQuery(updateTime);
                                        }
                                    }
                                    else
                                    {
                                        // Logged under the CRM name; nothing is written to ERP for
                                        // this employee.
                                        errs.AppendLine(string.Format("【{0}】在V3中部门不存在", row["name"].ToString()));
                                    }
                                }
                                else
                                {
                                    // The update keys on the first ERP match's TypeID; every other
                                    // value comes from the CRM row.
                                    drSource = dsRes.Tables[0].Rows[0];
                                    erpdb.SetParameterValue(modifyCommand, "TypeID", drSource["TypeID"]);
                                    erpdb.SetParameterValue(modifyCommand, "UserCode", FunCommon.GetByteString(row["SerialNumber"], 26)); //编号
                                    erpdb.SetParameterValue(modifyCommand, "FullName", FunCommon.GetByteString(row["Name"], 66)); //姓名
                                    erpdb.SetParameterValue(modifyCommand, "Tel", FunCommon.GetByteString(row["Telephone"], 20)); //电话
                                    erpdb.SetParameterValue(modifyCommand, "Comment", FunCommon.GetByteString(row["Description"], 256)); //备注
                                    erpdb.SetParameterValue(modifyCommand, "Sex", Utility.ConvertToStr(row["Gender"]).ToLower() == "male");
                                    if (DateTime.TryParse(Utility.ConvertToStr(row["Birthday"]), out birthdaytime))
                                    {
                                        if (birthdaytime == new DateTime(1900, 01, 01))
                                        {
                                            birthdaytime = new DateTime(2050, 01, 01);
                                        }
                                    }
                                    else birthdaytime = new DateTime(2050, 01, 01);
                                    // Same birthday mapping as the insert path, sent as
                                    // culture-formatted text.
                                    erpdb.SetParameterValue(modifyCommand, "BirthDay", birthdaytime.ToShortDateString()); //生日
                                    erpdb.SetParameterValue(modifyCommand, "Job", FunCommon.GetByteString(row["Duty"], 50)); //职务
                                    erpdb.SetParameterValue(modifyCommand, "Mob", FunCommon.GetByteString(row["MobilePhone"], 50)); //手机
                                    erpdb.SetParameterValue(modifyCommand, "Mail", FunCommon.GetByteString(row["Email"], 50)); //邮箱
                                    // The update has no return code to check, so the stamp follows
                                    // directly whenever it does not throw.
                                    erpdb.ExecuteNonQuery(modifyCommand);
                                    db.SetParameterValue(updateTime, "TypeID", row["TypeID"]);
                                    db.ExecuteNonQuery(updateTime);
                                }
                              }
                                catch (Exception ex)
                                {
                                    // Catches per-employee insert or update failures so the loop
                                    // continues.
                                    errs.AppendLine(string.Format("从CRM到V3同步职员【{0}】发生try--catch错误：{1}！", row["name"].ToString(), ex.Message));
                                }
                                #endregion
                            }
                        
                    }
                    else if (direction == 1)
                    {
                        // Reads ERP employees below erpTypeId by prefix, with sonnum 0 and not
                        // deleted. Unlike direction 0 a blank erpTypeId is not replaced here, so
                        // "" + "%" matches every id.
                        canSynchronizationCommand = erpdb.GetSqlStringCommand("SELECT  TypeID,UserCode, FullName, Tel, Comment, BirthDay, Job,Mob,Mail,Sex FROM dbo.employee where Typeid like @Typeid and sonnum=0 and deleted=0");
                        erpTypeId = erpTypeId + "%";
                        erpdb.AddInParameter(canSynchronizationCommand, "@typeId", DbType.AnsiString, erpTypeId);
                        dsRes = erpdb.ExecuteDataSet(canSynchronizationCommand);
                        if (dsRes == null || dsRes.Tables.Count == 0 || dsRes.Tables[0].Rows.Count == 0)
                        {
                            errMsg = "指定V3节点下没有数据！";
                            errCode = 0;
                            return;
                        }

                        //数据库类型分类ID
                        defaultLinkmanClassId = db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_EmployeeStyle order by SortOrder asc");
                        // The first CRM_EmployeeStyle id by SortOrder becomes @intstyle for every
                        // new employee, or 0 when that table is empty.
                        if (defaultLinkmanClassId == null) defaultLinkmanClassId = 0;
                        // CRM employees are matched by Name over the whole table.
                        findbillindexObjectCommand = db.GetSqlStringCommand("select typeid from CRM_Employee where Name=@Name");
                        db.AddInParameter(findbillindexObjectCommand, "@Name", DbType.AnsiString);
                        insertStoreName = "spCRM_EmployeeAdd";
                        addCommand = db.GetStoredProcCommand(insertStoreName);
                        db.DiscoverParameters(addCommand);
                        // Presets: the creator is AdminTypeID, the style is the id found above,
                        // the department is dept, the object style is "Employee", and a few flags
                        // are fixed. Every other input is DBNull.
                        foreach (DbParameter param in addCommand.Parameters)  //参数的初始化设置，样的可以参考ie的储存过程，减小添加后了又要修改的麻烦
                        {
                            //如果是返回参数，启动一次循环
                            if (param.Direction == ParameterDirection.Output) continue;
                            string paraname = param.ParameterName.ToLower();
                            switch (paraname)
                            {
                                case "@chvcreatortypeid":
                                    param.Value = ZalvoLio.Common.Resources.ConstDefined.AdminTypeID;
                                    break;
                                case "@nserviceclassification3":
                                    param.Value = 0;
                                    break;
                                case "@intstyle":
                                    param.Value = defaultLinkmanClassId;
                                    break;
                                case "@chvdepartment":
                                    param.Value = dept;
                                    break;
                                case "@issl":
                                    param.Value = 1;
                                    break;
                                case "@chvisservice":
                                case "@leadertypeid":
                                    param.Value = "";
                                    break;
                                case "@employeeobjectstyle":
                                    param.Value = "Employee";
                                    break;
                                default:
                                    param.Value = DBNull.Value;
                                    break;
                            }
                            if (param.Value == null) param.Value = DBNull.Value;
                        }
                        //修改条目命令
                        modifyCommand = db.GetSqlStringCommand(@"update CRM_Employee set SerialNumber=@chvSerialNumber,[ModifyDate] = GETDATE(),[Name] = @chvName,
                            	                                            [Gender] = @chvGender,
	                                                                        [Birthday] = @dtmBirthday,
	                                                                        [Duty] = @chvDuty,
	                                                                        [Telephone] = @chvTelephone,
	                                                                        [MobilePhone] = @chvMobilePhone,
	                                                                        [Email] = @chvEmail,
	                                                                        [Description] = @chvDescription
                                                                            where TypeID=@Typeid");
                        // The CRM update sets ModifyDate to now. The employee then satisfies the
                        // updateTime<ModifyDate filter of the CRM-to-ERP query on the next run.
                        db.AddInParameter(modifyCommand, "@chvSerialNumber", DbType.AnsiString);
                        db.AddInParameter(modifyCommand, "@chvName", DbType.AnsiString);
                        db.AddInParameter(modifyCommand, "@chvGender", DbType.AnsiString);
                        db.AddInParameter(modifyCommand, "@dtmBirthday", DbType.DateTime);
                        db.AddInParameter(modifyCommand, "@chvDuty", DbType.AnsiString);
                        db.AddInParameter(modifyCommand, "@chvTelephone", DbType.AnsiString);
                        db.AddInParameter(modifyCommand, "@chvMobilePhone", DbType.AnsiString);
                        db.AddInParameter(modifyCommand, "@chvEmail", DbType.AnsiString);
                        db.AddInParameter(modifyCommand, "@chvDescription", DbType.AnsiString);
                        db.AddInParameter(modifyCommand, "@Typeid", DbType.AnsiString);
                        DateTime birthdaytime;
                        foreach (DataRow row in dsRes.Tables[0].Rows)
                        {
                            #region 主要信息
                            //查询是否存在

                            db.SetParameterValue(findbillindexObjectCommand, "@Name", row["FullName"]);
                            
                            //查询是否存在
                            findbillindexObjectResult = db.ExecuteScalar(findbillindexObjectCommand);
                            try
                            {
                                //添加
                                if (findbillindexObjectResult == null)
                                {
                                    // ToString on a DBNull UserCode yields an empty string instead
                                    // of throwing.
                                    db.SetParameterValue(addCommand, "@chvSerialNumber", row["UserCode"].ToString());//编号
                                    db.SetParameterValue(addCommand, "@chvName", row["FullName"].ToString()); //名称
                                    // The ERP bool Sex becomes "Male" or "Female".
                                    db.SetParameterValue(addCommand, "@chvGender", Utility.ConvertToBool(row["sex"]) ? "Male" : "Female");
                                    // Reverse of the CRM-to-ERP mapping: the late default date, or
                                    // a value that cannot be parsed, becomes the early default
                                    // date.
                                    if (DateTime.TryParse(Utility.ConvertToStr(row["Birthday"]),out birthdaytime))
                                    {
                                        if(birthdaytime==new DateTime(2050,01,01))
                                        {
                                            birthdaytime=new DateTime(1900,01,01);
                                        }
                                    }else birthdaytime=new DateTime(1900,01,01);
                                    db.SetParameterValue(addCommand, "@dtmBirthday", birthdaytime);
                                    db.SetParameterValue(addCommand, "@chvDuty", Utility.ConvertToStr(row["Job"]));
                                    db.SetParameterValue(addCommand, "@chvTelephone", Utility.ConvertToStr(row["Tel"]));
                                    db.SetParameterValue(addCommand, "@chvMobilePhone", Utility.ConvertToStr(row["Mob"]));
                                    db.SetParameterValue(addCommand, "@chvEmail", Utility.ConvertToStr(row["Mail"]));
                                    db.SetParameterValue(addCommand, "@chvDescription", Utility.ConvertToStr(row["Comment"]));
                                    //执行
                                    db.ExecuteNonQuery(addCommand);
                                    // The return value is read from the parameter that discovery
                                    // added to this command.
                                    sqlReturnValue = Convert.ToInt32(erpdb.GetParameterValue(addCommand, "@RETURN_VALUE"));
                                    // -101 is reported as a duplicate code. Any other non-zero
                                    // return logs only the name.
                                    if (sqlReturnValue == -101)
                                    {
                                        errs.AppendLine(string.Format("【{0}】编号重复", row["FullName"].ToString()));
                                    }
                                    else if (sqlReturnValue != 0)
                                        errs.AppendLine(string.Format("【{0}】", row["FullName"].ToString()));
                                }
                                //修改
                                else
                                {
                                    db.SetParameterValue(modifyCommand, "@chvSerialNumber", row["UserCode"].ToString());//编号
                                    db.SetParameterValue(modifyCommand, "@chvName", row["FullName"].ToString()); //名称
                                    db.SetParameterValue(modifyCommand, "@chvGender", Utility.ConvertToBool(row["sex"]) ? "Male" : "Female");
                                    // The update passes the ERP BirthDay unchanged, without the
                                    // default-date swap done on insert.
                                    db.SetParameterValue(modifyCommand, "@dtmBirthday", row["Birthday"]);
                                    db.SetParameterValue(modifyCommand, "@chvDuty", Utility.ConvertToStr(row["Job"]));
                                    db.SetParameterValue(modifyCommand, "@chvTelephone", Utility.ConvertToStr(row["Tel"]));
                                    db.SetParameterValue(modifyCommand, "@chvMobilePhone", Utility.ConvertToStr(row["Mob"]));
                                    db.SetParameterValue(modifyCommand, "@chvEmail", Utility.ConvertToStr(row["Mail"]));
                                    db.SetParameterValue(modifyCommand, "@chvDescription", Utility.ConvertToStr(row["Comment"]));
                                    // The update keys on the CRM TypeID from the name lookup.
                                    db.SetParameterValue(modifyCommand, "@Typeid", findbillindexObjectResult);
                                    db.ExecuteNonQuery(modifyCommand);
                                }
                            }
                            catch (Exception ex)
                            {
                                // Failures are logged under the ERP full name, and the loop moves
                                // on.
                                errs.AppendLine(string.Format("从V3到CRM同步职员【{0}】发生try--catch错误：{1}！", row["FullName"].ToString(), ex.Message));
                            }
                        #endregion
                        }
                    }
                    break;
                case "department":
                    tname = "部门"; 
                    if (direction == 0) //从CRM往V3同步
                    {
                        //添加部门过程不存在，就添加
                        dsRes = erpdb.ExecuteDataSet(CommandType.Text, "select * from dbo.sysobjects where id = object_id(N'[dbo].[Gp_InsertDForCrm]') and OBJECTPROPERTY(id, N'IsProcedure') = 1");
                        // Gp_InsertDForCrm is created on the ERP database only when sysobjects
                        // shows no procedure by that name, so an existing definition is never
                        // replaced.
                        if (dsRes.Tables[0].Rows.Count == 0)
                        {
                        // The procedure returns -301, -501, -502 or -511 when the parent id is
                        // already used in Billindex or Employee, OrderIndex, LendIndex or
                        // FapiaoBillIndex. It gets a new id and the parent's counters from
                        // Gp_createId, passing on -1 or -2. It returns -303 on any clash of id,
                        // code or name with an existing department. Then, in one transaction, it
                        // inserts at the parent's leveal plus one, sets XiWaMaxNumber to the table
                        // maximum plus one, and raises the parent's sonnum and soncount, rolling
                        // back with -1 if that update touches no row.
                        string ct=@"
                                            CREATE PROCEDURE Gp_InsertDForCrm
                                            (
	                                            @Parid   [varchar](25),
	                                            @DbName         [varchar](30),
	                                            @UserCode  [varchar](100),
	                                            @FullName  [varchar](100),
	                                            @SimpleName [varchar](100),
	                                            @Comment  [varchar](100),
	                                            @LinkMan varchar(50),
	                                            @Tel varchar(50),
	                                            @Fax varchar(50),
	                                            @PyCode varchar(200),
	                                            @Typeid	varchar(25) out
                                            )

                                            AS
                                            begin
                                            SET NOCOUNT ON
                                            declare @nReturntype int,@EtypeId_1 [varchar](25),@nSoncount int,@nSonnum int,@leveal smallint
 

                                            set @Typeid=''

                                            -- 判断经营
                                            if exists (select DTypeID from Billindex where DTypeID=@parid ) or exists (Select typeid From Employee where DtypeID=@parid) 
                                            begin
	                                            --print '['+@FullName+']分支机构已经经营过，不能分类'
	                                            return -301
                                            end 
                                            if exists (select DTypeID from OrderIndex where DTypeID=@parid )
                                            begin
	                                            -- print '订单用过'
	                                            return -501
                                            end
                                            if exists (select DTypeID from LendIndex where DTypeID=@parid )
                                            begin
	                                            -- print '借欠用过'
	                                            return -502
                                            end
                                            if exists (select DTypeID from FapiaoBillIndex where DTypeID=@parid )
                                            begin
	                                            -- print '借欠用过'
	                                            return -511
                                            end

                                            -- 获得新的ID号
                                            exec @nReturntype=Gp_createId @ParId,@dbname,@EtypeId_1 out,@nSonnum out,@nSoncount out
                                            if @nReturntype=-1 return -1
                                            if @nReturntype=-2 return -2
                                            -- 判断重复的ID,UserCode

                                            if exists(select * from [DepartMent] where typeId=@EtypeId_1 or (usercode=@usercode and deleted<>1) or (fullname=@fullname and deleted<>1))
                                            begin
	                                            --print '['+@usercode+']分支机构已存在'

	                                            return -303
                                            end
                                            -- 判断重复的ID,UserCode
                                            if exists(select * from [DepartMent] where typeId=@EtypeId_1 or (usercode=@fullname and deleted<>1) or (fullname=@usercode and deleted<>1))
                                            begin
	                                            --print '['+@usercode+']分支机构已存在'
	                                            return -303
                                            end

                                            -- 判断重复的ID,UserCode
                                            if exists(select * from [DepartMent] where typeId=@EtypeId_1 or (usercode=@usercode and deleted=1) or (fullname=@fullname and deleted=1))
                                            begin
	                                            --print '['+@usercode+']分支机构已存在'
	                                            return -303
                                            end
                                            -- 判断重复的ID,UserCode
                                            if exists(select * from [DepartMent] where typeId=@EtypeId_1 or (usercode=@fullname and deleted=1) or (fullname=@usercode and deleted=1))
                                            begin
	                                            --print '['+@usercode+']分支机构已存在'
	                                            return -303
                                            end

                                            /*
                                            -- 判断分支机构的最大使用数量
                                            declare @nCount int
                                            select @nCount=Count(*) from DepartMent 
                                            where sonnum = 0 
                                             and deleted=0
                                            if @nCount > 10
                                            begin
                                            -- print '分支机构数量大于10'
                                             return -99
                                            end
                                            */

                                            DECLARE @returnPym varchar(1000)
                                            EXEC @returnPym = fun_getPy @FullName

                                            IF @PyCode <>'' 
                                            SET @returnPym=@PyCode

                                            set @Typeid=@EtypeId_1

                                            begin tran insertproc
                                            select @leveal=leveal from DepartMent where typeid=@Parid
                                            select @leveal=@leveal+1
                                            INSERT INTO [DepartMent] 
                                              ( [typeId],
                                              [Parid],
                                              [leveal],
                                              [soncount],
                                              [sonnum],
                                              [FullName],
                                              [Name], 
                                              [UserCode],
                                              [Comment],
                                              [LinkMan],
                                              [Tel],
                                              [Fax],
                                              [PyCode]
                                             )  
                                            VALUES 
                                             ( @EtypeId_1,
                                              @Parid,
                                              @leveal,
                                              0,
                                              0,
                                              @FullName,
                                              @simplename,
                                              @UserCode,
                                              @Comment,
                                              @LinkMan ,
                                              @Tel ,
                                              @Fax,
                                              @returnPym
                                             )

                                             --修改XiWa的XiWaMaxNumber
                                            DECLARE @XiWaMaxNumber numeric(18,0)
                                            SELECT @XiWaMaxNumber = Max(XiWaMaxNumber)+1 FROM Department
                                            UPDATE Department SET XiWaMaxNumber = @XiWaMaxNumber WHERE TypeId = @EtypeId_1

                                            if @@rowcount=0 
                                            begin
                                             rollback tran insertproc 
                                             return -1
                                            end else 
                                            begin
                                             update [DepartMent]
                                             set sonnum=@nSonnum+1,soncount=@nSoncount+1
                                             where typeid=@Parid
                                            end
 
                                            commit tran insertproc
                                            end

                                            --if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[Gp_InsertDForCrm]') and OBJECTPROPERTY(id, N'IsProcedure') = 1)
	                                            --drop procedure [dbo].[Gp_InsertDForCrm]
                                    ";
                            // CREATE PROCEDURE must be the first statement of its batch. The
                            // existence check is therefore a separate query, and this text is sent
                            // on its own.
                            DbCommand createprocCommand = erpdb.GetSqlStringCommand(ct);
                            erpdb.ExecuteNonQuery(createprocCommand);
                        }

                        // Reads the CRM department subtree under crmTypeId by prefix, in TypeID
                        // order and excluding the '000' row. The recursive helper then filters
                        // this one table by ParentID.
                        getDataSourceCommand = db.GetSqlStringCommand("select TypeID,Name,ParentID from CRM_Department where TypeID<>'000' and TypeID like @Typeid order by typeid");
                        db.AddInParameter(getDataSourceCommand, "@Typeid", DbType.AnsiString, crmTypeId + "%");
                        dsSource =db.ExecuteDataSet(getDataSourceCommand);
                        if (dsSource == null || dsSource.Tables.Count == 0 || dsSource.Tables[0].Rows.Count == 0)
                        {
                            errMsg = "没有部门数据需要同步！";
                            errCode = 0;
                            return;
                        }

                        // The ERP parent node must exist with deleted=0, or the call stops with
                        // errCode -1 before anything is written.
                        canSynchronizationCommand = erpdb.GetSqlStringCommand("select 1 from department where typeId=@typeId and deleted=0");
                        erpdb.AddInParameter(canSynchronizationCommand, "typeId", DbType.AnsiString, erpTypeId);
                        dsRes = erpdb.ExecuteDataSet(canSynchronizationCommand);
                        if (dsRes == null || dsRes.Tables.Count == 0 || dsRes.Tables[0].Rows.Count == 0)
                        {
                            errMsg = "指定的V3部门节点不存在！";
                            errCode = -1;
                            return;
                        }

                        // Children of crmTypeId in CRM are placed under erpTypeId in ERP, and so
                        // on down the tree; any errors go into the shared errs buffer.
                        CrmToV3DeptSync(dsSource,crmTypeId,erpTypeId,errs);
                        
                    }
                    else if (direction == 1)
                    {
                        // "00000" loads every live ERP department, and any other id loads its
                        // prefix subtree. The walk then starts from rows whose Parid equals
                        // erpTypeId and places them under the CRM department crmTypeId.
                        if (erpTypeId != "00000")
                        {
                            canSynchronizationCommand = erpdb.GetSqlStringCommand("SELECT TypeId,FullName,Parid FROM dbo.Department where Typeid like @Typeid and deleted=0");
                            erpdb.AddInParameter(canSynchronizationCommand, "@typeId", DbType.AnsiString, erpTypeId + "%");
                        }
                        else
                        {
                            canSynchronizationCommand = erpdb.GetSqlStringCommand("SELECT TypeId,FullName,Parid FROM dbo.Department where deleted=0");
                        }
                        dsRes = erpdb.ExecuteDataSet(canSynchronizationCommand);
                        if (dsRes == null || dsRes.Tables.Count == 0 || dsRes.Tables[0].Rows.Count == 0)
                        {
                            errMsg = "指定V3节点下没有数据！";
                            errCode = 0;
                            return;
                        }
                        //数据数据到CRM
                        V3ToCrmDeptSync(dsRes,erpTypeId,crmTypeId,errs);
                    }
                    break;
                default:
                    // An unknown kind leaves tname empty and sets a message without a {0} slot, so
                    // the final Format leaves it unchanged; errCode stays 0.
                    errMsg = "不支持该类型数据同步";
                    break;
            }
            // Any logged line turns the result into errCode -1 with every error line appended,
            // even when other records succeeded.
            if (errs.Length > 0)
            {
                // Braces in the collected error text are doubled so that the string.Format below
                // treats them as literal text; an unescaped { or } in a database error message
                // would make Format throw. Example: "a{b}" becomes "a{{b}}" and is printed back as
                // "a{b}".
                if (direction == 0)
                    errMsg = "从CRM到V3同步完成，下列{0}同步发生错误：" + errs.ToString().Replace("{", "{{").Replace("}", "}}");
                else
                    errMsg = "从V3到CRM同步完成，下列{0}同步发生错误：" + errs.ToString().Replace("{", "{{").Replace("}", "}}");
                errCode = -1;

            }
            // Fills the {0} slot with the kind's display word. Early returns above skip this step,
            // so their messages are returned as written.
            errMsg = string.Format(errMsg, tname);
        }

        /// <summary>
        /// 判断ERP版本是否匹配
        /// </summary>
        public bool ProductVerIsOK(out string errMsg)
        {
            // Checks that the ERP connection points at the expected schema: a user table named
            // sysdata must exist and hold a row with SubName 'Version'. It returns true with the
            // version text in errMsg, and false with a reason otherwise.
            errMsg = "";
            // This first query runs outside the try, so a connection failure surfaces as an
            // exception rather than as a false result.
            object isErpDb = erpdb.ExecuteScalar(CommandType.Text, "select 1 from dbo.sysobjects where id = object_id(N'[dbo].[sysdata]') and OBJECTPROPERTY(id, N'IsUserTable') = 1");
            if (isErpDb == null)
            {
                errMsg = "连接的数据库错误，请选择正确的V3数据库!";
                return false;
            }
            try
            {
                //version
                object vers = erpdb.ExecuteScalar(CommandType.Text, "select SubValue from sysdata where SubName='Version'");
                // ExecuteScalar returns null only when no Version row exists. A row whose SubValue
                // is a database null comes back as DBNull, passes this check, and shows an empty
                // version text.
                if (vers == null)
                {
                    errMsg = "数据库版本错误，请选择正确的数据库版本。";
                    return false;
                }
                else
                {
                    errMsg = "当前程序版本号为："+vers.ToString();
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Any error in the version query becomes a false result, with the exception
                // message in errMsg.
                errMsg = "发生错误：" + ex.Message;
                return false;
            }
        }
    }
  
}
