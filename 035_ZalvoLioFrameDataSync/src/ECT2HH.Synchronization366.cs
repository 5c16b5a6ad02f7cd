/*
 * Copies customer records between a CRM database reached through db and an ERP database reached
 * through erpdb, in the direction the caller picks, and reports the outcome only through the
 * ErrMsg and ErrCode out parameters. Synchronization366_711 chooses a branch from strObject and
 * Direction, builds each command once with empty parameters, then loops over the source rows, sets
 * values per row and decides between insert and update by looking the customer up by name on the
 * target side. Failures on a single row are collected in a StringBuilder instead of stopping the
 * loop, and are folded into the final message at the end. GetClassificationCmd builds the lookups
 * that give default classification ids to customers created in the CRM, and hhver decides which
 * btype column names and optional procedure parameters are used.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Frame.Common;


namespace ZalvoLio.Frame.DataSync
{
	public partial class ECT2HH: IDataSync
    {
        /// <summary>
        /// 同步ECT366和好好365客户资料
        /// </summary>
        /// <param name="Direction">交换方向  0: ECT to 好好 </param>
        /// <param name="crmTypeid">ECT的客户分类Typeid</param>
        /// <param name="erpTypeid">好好的节点代码bTypeid</param>
        /// <param name="strObject">数据类型</param>
        /// <param name="Dep">ECT部门ID,默认认为001</param>
        /// <param name="ErrMsg">返回错误内容</param>
        /// <param name="ErrCode">返回错误代码</param>
        public void Synchronization366_711(int Direction, string crmTypeid, string erpTypeid, 
            string strObject, string Dep ,out string ErrMsg, out int ErrCode)
        {
            // ErrCode starts at 0 and only becomes -1 when a target node is missing or when at
            // least one row failed; a run that finds nothing to copy still returns 0.
            ErrCode = 0;
            // This success text is the default result. The early returns below replace it, and the
            // error summary at the end replaces it when any row failed.
            if (Direction == 0) 
                ErrMsg = "从CRM到辉煌版数据同步完成";
            else ErrMsg = "从辉煌版到CRM数据同步完成";
            // The department id is only used by the ERP-to-CRM insert, as the chvDepartment value
            // of each newly created CRM customer.
            if (string.IsNullOrEmpty(Dep)) Dep = "001";
            // Collects one line per failed row across the whole loop. Because errors land here
            // rather than being thrown, one bad customer does not stop the rest from being copied.
            StringBuilder sberr = new StringBuilder();
            // These locals are shared by both directions and reused by several steps. In
            // particular cmd is reassigned more than once inside a branch, so the order in which
            // it is reassigned matters.
            DbCommand cmd;
            DbCommand InsertCmd, UpdateCmd,cmd2;
            DataSet ds, erpds,ds2;
            // These hold single values read with ExecuteScalar. The classification values are
            // fetched once before the ERP-to-CRM loop and then fixed on the insert command for
            // every new customer.
            object o, manager, dptype5, dptype10, dptype120, isaudit, linkman;
            int ret;
            DataRow drtmp;
            // Fills the {0} placeholder of the final error summary; it stays empty for an
            // unsupported strObject, and that message has no placeholder anyway.
            string zlx = string.Empty;//子类型名称
            // strObject must not be null, because ToLower is called on it directly. The comparison
            // ignores case, so values such as "Interunit" also match.
            switch (strObject.ToLower())
            {
                // Bulk branch: crmTypeid is treated as a CRM customer style for CRM-to-ERP, and as
                // the CRM style that receives new customers for ERP-to-CRM.
                case "interunit":
                    zlx = "客户";
                    switch (Direction)						//Direction:int类型，交换方向 = 0是CRM到ERP，= 1是ERP到CRM
                    {
                        // CRM-to-ERP: reads the changed CRM customers of one style, pushes each
                        // one into the ERP under the node erpTypeid, and stamps the CRM row once
                        // it has succeeded.
                        case 0:	//CRM向ERP同步
                            // A row is picked only when it is not deleted, belongs to the given
                            // style, has changed since its last successful sync, and passes the
                            // audit rule. The CASE lets every customer through when the style's
                            // IsAudit is 0, and otherwise requires the customer's own IsAudit to
                            // be 1. For example, a style with IsAudit 1 and a customer with
                            // IsAudit 0 gives CASE = 0, so that customer is skipped.
                            cmd = db.GetSqlStringCommand(@"SELECT a.TypeID,a.SerialNumber,a.CreateDate,a.Telephone,a.Fax,a.Email,a.Description,a.Field1,a.Field5,a.Field2,a.Field3,a.Field4,a.Field6,a.Name
                                                            FROM    CRM_Interunit AS a INNER JOIN dbo.CRM_InterunitStyle AS b ON a.Style = b.TypeID
                                                            WHERE  (CASE b.IsAudit WHEN 0 THEN 1 ELSE a.IsAudit END) = 1 AND a.IsDeleted = 0 AND a.Style = @Style AND ( a.updateTime IS NULL OR a.updateTime < a.ModifyDate )
                                                            ");
                            db.AddInParameter(cmd, "Style", DbType.AnsiString, crmTypeid);
                            ds = db.ExecuteDataSet(cmd);
                            // An empty result is not an error here: ErrCode stays 0 and the method
                            // returns before touching the ERP.
                            if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                            { ErrMsg = "指定的客户主分类下没有客户数据需要同步！"; ErrCode = 0; return; }

                            //获得联系人命令对像
                            DbCommand GetLinkManCmd = db.GetSqlStringCommand(@"SELECT top 1 Name, Sex, BirthDay, Job, OfficePhone, Fax, OfficeEMail, PersonEMail, 
                                                                MailAddress, Address, PostalCode, HomePhone, Description, DefaultLinkMan,MobilePhone
                                                                FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID order by DefaultLinkMan desc ");
                            // The parameter is declared without a value; the loop sets it once per
                            // customer before running the query.
                            db.AddInParameter(GetLinkManCmd, "InterunitTypeID", DbType.AnsiString);

                            // The stamp sets updateTime to the current time. That makes updateTime
                            // < ModifyDate false, so the customer drops out of the query above
                            // until its ModifyDate moves past the stamp again.
                            DbCommand UpdateCrmCmd = db.GetSqlStringCommand(@"update CRM_Interunit set updateTime=getdate() where typeid=@TypeID");
                            db.AddInParameter(UpdateCrmCmd, "TypeID", DbType.AnsiString);

                            //预检查业务DB中是否存在同步客户的节点
                            if (hhver == HHVer.HHII || hhver == HHVer.HH366)
                                cmd = erpdb.GetSqlStringCommand("select 1 from btype where btypeId=@typeId and deleted=0");
                            else cmd = erpdb.GetSqlStringCommand("select 1 from btype where typeId=@typeId and deleted=0");
                            // The HHII and HH366 versions name the key column btypeId, while the
                            // other versions use typeId. Either way, the run stops with ErrCode -1
                            // when the target parent node is missing or marked deleted.
                            erpdb.AddInParameter(cmd, "typeId", DbType.AnsiString, erpTypeid);
                            erpds = erpdb.ExecuteDataSet(cmd);
                            if (erpds == null || erpds.Tables.Count == 0 || erpds.Tables[0].Rows.Count == 0)
                            { ErrMsg = "指定的辉煌版客户节点不存在！"; ErrCode = -1; return; }

                            //检查辉煌版数据库中是否已经存在该记录
                            if (hhver == HHVer.HHII || hhver == HHVer.HH366)
                                cmd = erpdb.GetSqlStringCommand(@"SELECT top 1 [btypeId] as typeId, [parid], [leveal], [soncount], [bsonnum] as sonNum, [bUserCode] as usercode, [bFullName] as fullName,[bName] as Name, [Area], [TelAndAddress], [PostCode], [Person],[TaxNumber], [BankAndAcount], [bComment] as comment, [ARTotal],[APTotal], [ARTotal00], [APTotal00], [deleted], [bNamepy] as namePy, [bRec] as rec, [ParRec], [R_WARNUP], [P_WARNUP], [AreaTypeID],[Fax], [SKQX], [ROWINDEX], [ChangeDay], [ChangeRate], [PriceType], [EMail], [isStop],[BankAccounts], [YRTotal],[YPTotal], [YRTotal00], [YPTotal00] from btype where deleted=0 and bFullname=@Fullname");
                            else cmd = erpdb.GetSqlStringCommand(@"SELECT top 1 [typeId], [parid], [leveal], [soncount], [sonnum], [UserCode], [FullName],[Name], [Area], [TelAndAddress], [PostCode], [Person],[TaxNumber], [BankAndAcount], [Comment], [ARTotal],[APTotal], [ARTotal00], [APTotal00], [deleted], [Namepy], [Rec], [ParRec], [R_WARNUP], [P_WARNUP], [AreaTypeID],[Fax], [SKQX], [ROWINDEX], [ChangeDay], [ChangeRate], [PriceType], [EMail], [isStop],[BankAccounts], [YRTotal],[YPTotal], [YRTotal00], [YPTotal00] from btype where deleted=0 and Fullname=@Fullname");
                            // This lookup is left in cmd for the whole loop below, so the loop
                            // reuses it once per customer. It matches the ERP on the full name
                            // alone and takes only the first row. The aliases in the HHII/HH366
                            // form rename the b-prefixed columns, so later reads such as
                            // drtmp["FullName"] work for every version; DataRow column lookups
                            // ignore case.
                            erpdb.AddInParameter(cmd, "Fullname", DbType.AnsiString);

                            //插入数据库命令及参数
                            InsertCmd = erpdb.GetStoredProcCommand("p_hh_BasicInsertB");
                            // Holds the procedure's return code. The loop treats 0 as success and
                            // any other value as a failure for that customer.
                            erpdb.AddParameter(InsertCmd, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Default, DBNull.Value);
                            // Parid is fixed to the chosen ERP node, so every customer created in
                            // this run goes under that node.
                            erpdb.AddInParameter(InsertCmd, "Parid", DbType.AnsiString, erpTypeid);
                            erpdb.AddInParameter(InsertCmd, "FullName", DbType.AnsiString);
                            erpdb.AddInParameter(InsertCmd, "UserCode", DbType.AnsiString);
                            erpdb.AddInParameter(InsertCmd, "Name", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(InsertCmd, "NamePy", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(InsertCmd, "Address", DbType.AnsiString);
                            erpdb.AddInParameter(InsertCmd, "Tel", DbType.AnsiString);
                            // moPhone is added only for these versions. The parameter set the
                            // procedure receives therefore depends on hhver, and it is always sent
                            // empty.
                            if (hhver == HHVer.HH366 || hhver == HHVer.HHII || hhver == HHVer.HH366_711 || hhver == HHVer.HH366_711PJ)
                                erpdb.AddInParameter(InsertCmd, "moPhone", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(InsertCmd, "FaxNo", DbType.AnsiString);
                            erpdb.AddInParameter(InsertCmd, "PostCode", DbType.AnsiString);
                            erpdb.AddInParameter(InsertCmd, "Person", DbType.AnsiString);
                            erpdb.AddInParameter(InsertCmd, "Bank", DbType.AnsiString);
                            erpdb.AddInParameter(InsertCmd, "BankAccounts", DbType.AnsiString);
                            erpdb.AddInParameter(InsertCmd, "TaxNo", DbType.AnsiString);
                            // A new ERP customer starts with zero balances and warning limits, a
                            // payment term of 0, ChangeDay 0, ChangeRate "100", PriceType 0 and
                            // not stopped. Only the text fields below are taken from the CRM row.
                            erpdb.AddInParameter(InsertCmd, "Artotal00", DbType.AnsiString, "0");
                            erpdb.AddInParameter(InsertCmd, "Aptotal00", DbType.AnsiString, "0");
                            erpdb.AddInParameter(InsertCmd, "YRTotal00", DbType.AnsiString, "0");
                            erpdb.AddInParameter(InsertCmd, "YPTotal00", DbType.AnsiString, "0");
                            erpdb.AddInParameter(InsertCmd, "AreaTypeId", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(InsertCmd, "ArUp", DbType.AnsiString, "0");
                            erpdb.AddInParameter(InsertCmd, "ApUp", DbType.AnsiString, "0");
                            erpdb.AddInParameter(InsertCmd, "skqx", DbType.Int32, 0);
                            erpdb.AddInParameter(InsertCmd, "Comment", DbType.AnsiString);
                            erpdb.AddInParameter(InsertCmd, "ChangeDay", DbType.AnsiString, "0");
                            erpdb.AddInParameter(InsertCmd, "ChangeRate", DbType.AnsiString, "100");
                            erpdb.AddInParameter(InsertCmd, "EMail", DbType.AnsiString);
                            erpdb.AddInParameter(InsertCmd, "PriceType", DbType.Int32, 0);
                            erpdb.AddInParameter(InsertCmd, "Isstop", DbType.Int32, 0);
                            erpdb.AddOutParameter(InsertCmd, "RltTypeID", DbType.AnsiString, 25);
                            // gatherBtypeid is added only for these two versions, and always with
                            // an empty value, on both the insert and the update command.
                            if (hhver == HHVer.GRASP2HHJ1060086 || hhver == HHVer.GRASP2HH1060086)
                                erpdb.AddInParameter(InsertCmd, "gatherBtypeid", DbType.AnsiString, string.Empty);

                            //更新数据库命令及参数
                            UpdateCmd = erpdb.GetStoredProcCommand("p_hh_BasicUpdateB");
                            // Same return-code convention as the insert: 0 means success, -1124 is
                            // reported as a duplicate customer code, and any other value is
                            // reported with the customer name only.
                            erpdb.AddParameter(UpdateCmd, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Default, DBNull.Value);
                            erpdb.AddInParameter(UpdateCmd, "typeId", DbType.AnsiString);
                            erpdb.AddInParameter(UpdateCmd, "FullName", DbType.AnsiString);
                            // The Guid default is only a placeholder value. The loop always
                            // overwrites UserCode with the ERP's existing code before the update
                            // runs.
                            erpdb.AddInParameter(UpdateCmd, "UserCode", DbType.AnsiString, new System.Guid());
                            erpdb.AddInParameter(UpdateCmd, "Name", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(UpdateCmd, "NamePy", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(UpdateCmd, "Address", DbType.AnsiString);
                            erpdb.AddInParameter(UpdateCmd, "Tel", DbType.AnsiString);
                            if (hhver == HHVer.HH366 || hhver == HHVer.HHII || hhver == HHVer.HH366_711 || hhver == HHVer.HH366_711PJ)
                                erpdb.AddInParameter(UpdateCmd, "moPhone", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(UpdateCmd, "FaxNo", DbType.AnsiString);
                            erpdb.AddInParameter(UpdateCmd, "PostCode", DbType.AnsiString);
                            erpdb.AddInParameter(UpdateCmd, "Person", DbType.AnsiString);
                            erpdb.AddInParameter(UpdateCmd, "Bank", DbType.AnsiString);
                            erpdb.AddInParameter(UpdateCmd, "BankAccounts", DbType.AnsiString);
                            erpdb.AddInParameter(UpdateCmd, "TaxNo", DbType.AnsiString);
                            erpdb.AddInParameter(UpdateCmd, "Artotal00", DbType.AnsiString);
                            erpdb.AddInParameter(UpdateCmd, "Aptotal00", DbType.AnsiString);
                            erpdb.AddInParameter(UpdateCmd, "YRTotal00", DbType.AnsiString);
                            erpdb.AddInParameter(UpdateCmd, "YPTotal00", DbType.AnsiString);
                            erpdb.AddInParameter(UpdateCmd, "AreaTypeId", DbType.AnsiString);
                            erpdb.AddInParameter(UpdateCmd, "ArUp", DbType.AnsiString);
                            erpdb.AddInParameter(UpdateCmd, "ApUp", DbType.AnsiString);
                            erpdb.AddInParameter(UpdateCmd, "skqx", DbType.Int32);
                            erpdb.AddInParameter(UpdateCmd, "Comment", DbType.AnsiString);
                            erpdb.AddInParameter(UpdateCmd, "ChangeDay", DbType.AnsiString);
                            erpdb.AddInParameter(UpdateCmd, "ChangeRate", DbType.AnsiString);
                            erpdb.AddInParameter(UpdateCmd, "EMail", DbType.AnsiString);
                            erpdb.AddInParameter(UpdateCmd, "PriceType", DbType.Int32);
                            // Starts at 0, but every update replaces it with the ERP row's own
                            // IsStop value, so an update never changes the stop flag.
                            erpdb.AddInParameter(UpdateCmd, "Isstop", DbType.Int32, 0);
                            if (hhver == HHVer.GRASP2HHJ1060086 || hhver == HHVer.GRASP2HH1060086)
                                erpdb.AddInParameter(UpdateCmd, "gatherBtypeid", DbType.AnsiString, string.Empty);

                            // Each row runs up to three queries: the CRM contact lookup, the ERP
                            // lookup by name, and the insert or update. The stamp is a fourth
                            // query, run only on success. Parameter values stay on the shared
                            // commands between rows, so every value the insert or update reads
                            // must be set again inside the loop.
                            foreach (DataRow dr in ds.Tables[0].Rows)
                            {
                                // Defaults to an empty string, so a customer without any CRM
                                // contact sends an empty Person to the ERP insert.
                                object person = string.Empty;
                                //循环获得与该客户相关联的联系人
                                db.SetParameterValue(GetLinkManCmd, "InterunitTypeID", dr["TypeID"]);
                                // The contact query sorts by DefaultLinkMan descending and takes
                                // one row, so the default contact is preferred. Only its name is
                                // used, passed through FunCommon.GetByteString with a limit of 50.
                                ds2 = db.ExecuteDataSet(GetLinkManCmd);
                                if (ds2 != null && ds2.Tables.Count != 0 && ds2.Tables[0].Rows.Count != 0)
                                {
                                    drtmp = ds2.Tables[0].Rows[0];
                                    person = FunCommon.GetByteString(drtmp["name"], 50);
                                }
                                // cmd holds the ERP lookup by full name at this point. A CRM Name
                                // that matches an existing ERP full name leads to an update;
                                // otherwise a new ERP customer is created.
                                erpdb.SetParameterValue(cmd, "Fullname", dr["name"]);
                                //获得该多单位客户的详细信息
                                erpds = erpdb.ExecuteDataSet(cmd);
                                // No matching ERP record: insert. Exceptions thrown by the lookup
                                // above are outside any try block and end the whole method.
                                if (erpds.Tables[0].Rows.Count == 0)
                                {
                                    // Each text value goes through FunCommon.GetByteString with
                                    // its own limit: 26 for the code, 200 for the name, 66 for the
                                    // phone, 1000 for the description and 50 for the rest. Address
                                    // and Email are passed without a limit.
                                    erpdb.SetParameterValue(InsertCmd, "UserCode", FunCommon.GetByteString(dr["SerialNumber"], 26));
                                    erpdb.SetParameterValue(InsertCmd, "FullName", FunCommon.GetByteString(dr["Name"], 200));
                                    erpdb.SetParameterValue(InsertCmd, "Address", dr["Field1"] == null ? "" : dr["Field1"].ToString());
                                    erpdb.SetParameterValue(InsertCmd, "Tel", FunCommon.GetByteString(dr["TelePhone"], 66));
                                    erpdb.SetParameterValue(InsertCmd, "FaxNo", FunCommon.GetByteString(dr["Fax"], 50));
                                    erpdb.SetParameterValue(InsertCmd, "PostCode", FunCommon.GetByteString(dr["Field5"], 50));
                                    erpdb.SetParameterValue(InsertCmd, "Person", person);
                                    erpdb.SetParameterValue(InsertCmd, "Comment", FunCommon.GetByteString(dr["Description"], 1000));
                                    erpdb.SetParameterValue(InsertCmd, "Email", dr["Email"]);
                                    // Mapping into the ERP: Field6 goes to Bank, Field2 to
                                    // BankAccounts, Field3 to TaxNo, Field5 to PostCode and Field1
                                    // to Address. The ERP-to-CRM branch reads the matching columns
                                    // back into these same CRM fields.
                                    erpdb.SetParameterValue(InsertCmd, "Bank", FunCommon.GetByteString(dr["Field6"], 50));
                                    erpdb.SetParameterValue(InsertCmd, "BankAccounts", FunCommon.GetByteString(dr["Field2"], 50));
                                    erpdb.SetParameterValue(InsertCmd, "TaxNo", FunCommon.GetByteString(dr["Field3"], 50));
                                    try
                                    {
                                        erpdb.ExecuteNonQuery(InsertCmd);
                                        // The insert only counts as successful when the return
                                        // value is 0. Any other value logs the customer's name in
                                        // brackets with no reason attached.
                                        ret = Convert.ToInt32(erpdb.GetParameterValue(InsertCmd, "ReturnValue"));
                                        if (ret != 0)
                                        {
                                            sberr.AppendLine(string.Format("【{0}】", dr["name"].ToString()));
                                        }
                                        else
                                        {
                                            //更新客户最后更新时间
                                            db.SetParameterValue(UpdateCrmCmd, "TypeID", dr["TypeID"]);
                                            // The CRM stamp is written only after the ERP accepted
                                            // the row. A failed customer keeps its old updateTime
                                            // and is picked up again on the next run.
                                            db.ExecuteNonQuery(UpdateCrmCmd);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // An exception from the insert is logged with its message,
                                        // and the loop moves on to the next customer.
                                        sberr.AppendLine(string.Format("从CRM到辉煌同步客户【{0}】发生错误：{1}！", dr["name"].ToString(), ex.Message));
                                    }
                                    // Skips the update code below, so a customer goes through
                                    // exactly one of insert or update.
                                    continue;
                                }
                                // For an existing ERP customer, the ERP keeps its own identity and
                                // accounting fields: type id, full name, code, short name, pinyin,
                                // Person, balances, warning limits, payment term, change day/rate,
                                // price type and stop flag. Only address, phone, fax, post code,
                                // bank, bank account, tax number, comment and email are taken from CRM.
                                drtmp = erpds.Tables[0].Rows[0];
                                // The contact found in the CRM is discarded here; the update
                                // always resends the ERP's own Person.
                                person = drtmp["person"];
                                // If the lookup result has no TypeID column, the DataRow indexer
                                // throws, and the update is sent with an empty typeId instead.
                                try { erpdb.SetParameterValue(UpdateCmd, "TypeID", drtmp["TypeID"]); }
                                catch (Exception) { erpdb.SetParameterValue(UpdateCmd, "TypeID", string.Empty); }
                                erpdb.SetParameterValue(UpdateCmd, "FullName", drtmp["FullName"]);
                                erpdb.SetParameterValue(UpdateCmd, "UserCode", drtmp["UserCode"]);
                                erpdb.SetParameterValue(UpdateCmd, "Name", drtmp["Name"]);
                                erpdb.SetParameterValue(UpdateCmd, "NamePy", drtmp["NamePy"]);
                                // Address is passed straight from Field1, without the length limit
                                // used for the other CRM text fields.
                                erpdb.SetParameterValue(UpdateCmd, "Address", dr["Field1"]);
                                erpdb.SetParameterValue(UpdateCmd, "Tel", FunCommon.GetByteString(dr["TelePhone"], 66));
                                erpdb.SetParameterValue(UpdateCmd, "FaxNo", FunCommon.GetByteString(dr["Fax"], 50));
                                erpdb.SetParameterValue(UpdateCmd, "PostCode", FunCommon.GetByteString(dr["Field5"], 50));
                                erpdb.SetParameterValue(UpdateCmd, "Person", person);
                                erpdb.SetParameterValue(UpdateCmd, "Bank", FunCommon.GetByteString(dr["Field6"], 50));
                                erpdb.SetParameterValue(UpdateCmd, "BankAccounts", FunCommon.GetByteString(dr["Field2"], 50));
                                erpdb.SetParameterValue(UpdateCmd, "TaxNo", FunCommon.GetByteString(dr["Field3"], 50));
                                // The balance, area, limit and term values are read from the ERP
                                // lookup row and written back unchanged, so the update keeps them
                                // as they are.
                                erpdb.SetParameterValue(UpdateCmd, "Artotal00", drtmp["Artotal00"]);
                                erpdb.SetParameterValue(UpdateCmd, "Aptotal00", drtmp["Aptotal00"]);
                                erpdb.SetParameterValue(UpdateCmd, "YRTotal00", drtmp["YRTotal00"]);
                                erpdb.SetParameterValue(UpdateCmd, "YPTotal00", drtmp["YPTotal00"]);
                                erpdb.SetParameterValue(UpdateCmd, "AreaTypeId", drtmp["AreaTypeId"]);
                                erpdb.SetParameterValue(UpdateCmd, "ArUp", drtmp["R_WarnUp"]);
                                erpdb.SetParameterValue(UpdateCmd, "ApUp", drtmp["P_WarnUp"]);
                                erpdb.SetParameterValue(UpdateCmd, "skqx", drtmp["skqx"]);
                                erpdb.SetParameterValue(UpdateCmd, "Comment", FunCommon.GetByteString(dr["Description"], 1000));
                                erpdb.SetParameterValue(UpdateCmd, "ChangeDay", drtmp["ChangeDay"]);
                                erpdb.SetParameterValue(UpdateCmd, "ChangeRate", drtmp["ChangeRate"]);
                                erpdb.SetParameterValue(UpdateCmd, "EMail", dr["EMail"]);
                                // A missing PriceType column falls back to 0 rather than failing
                                // the row.
                                try { erpdb.SetParameterValue(UpdateCmd, "PriceType", drtmp["PriceType"]); }
                                catch (Exception) { erpdb.SetParameterValue(UpdateCmd, "PriceType", 0); }
                                erpdb.SetParameterValue(UpdateCmd, "IsStop", drtmp["IsStop"]);
                                try
                                {
                                    erpdb.ExecuteNonQuery(UpdateCmd);
                                    ret = Convert.ToInt32(erpdb.GetParameterValue(UpdateCmd, "ReturnValue"));
                                    // The code reports -1124 as a duplicate customer code and
                                    // includes the ERP code in the message. In that case, as with
                                    // any other non-zero code, the CRM stamp is not written.
                                    if (ret == -1124) { sberr.AppendLine(string.Format("【{0}】，客户编号【{1}】重复", dr["name"].ToString(), drtmp["UserCode"])); }
                                    else if (ret != 0)
                                    {
                                        sberr.AppendLine(string.Format("【{0}】", dr["name"].ToString()));
                                    }
                                    else 
                                    {
                                        //更新客户最后更新时间
                                        db.SetParameterValue(UpdateCrmCmd, "TypeID", dr["TypeID"]);
                                        // Same stamp as on the insert path, so an updated customer
                                        // leaves the change query until it is modified in the CRM
                                        // again.
                                        db.ExecuteNonQuery(UpdateCrmCmd);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Update errors are collected in the same way as insert
                                    // errors, so the loop continues with the next CRM customer.
                                    sberr.AppendLine(string.Format("从CRM到辉煌同步客户【{0}】发生错误：{1}！", dr["name"].ToString(), ex.Message));

                                }
                            }
                            break;
                        // ERP-to-CRM: reads ERP customers under a node, creates or refreshes them
                        // in the CRM under the style crmTypeid, and adds up to two contacts for
                        // each one.
                        case 1:	//ERP向CRM同步
                            //获得同步对象节点下所有客户、供应商及它们的所有子节点  
                            string crmwhere = "bTypeid like @Typeid";
                            // "00000" removes the node filter in the HHII/HH366 query only; the
                            // other query always keeps its Typeid LIKE condition. Both queries
                            // keep only rows whose son count column is 0.
                            if (erpTypeid == "00000") crmwhere = "1=1";
                            // The column aliases give both versions the same result column names,
                            // including moPhone, linker and linkerTel, which the contact steps
                            // read.
                            if (hhver == HHVer.HHII || hhver == HHVer.HH366)
                                cmd = erpdb.GetSqlStringCommand(@"SELECT [btypeId] as typeId, [parid], [leveal], [soncount], [bsonnum] as sonNum, [bUserCode] as userCode, [bFullName]  as fullName, 
                                [bName] as name, [Area], [TelAndAddress], [PostCode], [Person], [TaxNumber], [BankAndAcount], [bComment] as comment, [ARTotal], [APTotal],
                                [ARTotal00], [APTotal00], [deleted], [bNamepy] as namePy, [bRec] as rec, [ParRec], [R_WARNUP],[P_WARNUP], [AreaTypeID], [Fax], [SKQX], 
                                [ROWINDEX], [ChangeDay], [ChangeRate], [PriceType], [EMail], [isStop], [BankAccounts], [YRTotal],[YPTotal], [YRTotal00], 
                                [moPhone],[linker],[linkerTel],
                                [YPTotal00] FROM [btype] where " + crmwhere + " and bsonnum=0");
                            //过滤子节点
                            else cmd = erpdb.GetSqlStringCommand(@"SELECT [typeId], [parid], [leveal], [soncount], [sonnum], [UserCode], [FullName], 
                                [Name], [Area], [TelAndAddress], [PostCode], [Person], [TaxNumber], [BankAndAcount], [Comment], [ARTotal], [APTotal],
                                [ARTotal00], [APTotal00], [deleted], [Namepy], [Rec], [ParRec], [R_WARNUP],[P_WARNUP], [AreaTypeID], [Fax], [SKQX], 
                                [ROWINDEX], [ChangeDay], [ChangeRate], [PriceType], [EMail], [isStop], [BankAccounts], [YRTotal],[YPTotal], [YRTotal00], 
                                [moPhone],[linker],[linkerTel],
                                [YPTotal00] FROM [btype] where Typeid like @Typeid and sonnum=0");
                            // Turns the node id into a prefix pattern after the SQL is built. For
                            // example "00012" becomes "00012%", which matches that id and every id
                            // that begins with it.
                            erpTypeid = erpTypeid + "%";
                            erpdb.AddInParameter(cmd, "typeId", DbType.AnsiString, erpTypeid);
                            erpds = erpdb.ExecuteDataSet(cmd);
                            // An ERP node with no matching rows ends the run with ErrCode 0.
                            if (erpds == null || erpds.Tables.Count == 0 || erpds.Tables[0].Rows.Count == 0)
                            { ErrMsg = "指定辉煌版点下没有数据！"; ErrCode = 0; return; }

                            cmd2 = db.GetSqlStringCommand("select UsetempletID from CRM_InterunitStyle where TypeID=@TypeID");
                            db.AddInParameter(cmd2, "TypeID", DbType.AnsiString, crmTypeid);
                            // The style's UsetempletID is the template id that selects the default
                            // classifications. ExecuteScalar returns null only when no style row
                            // has this TypeID, and in that case the run stops.
                            manager = db.ExecuteScalar(cmd2);
                            if (manager == null) { ErrMsg = "指定的crm主分类不存在！"; ErrCode = 0; return; }
                            // Each call runs one GetClassificationCmd query and keeps the first id
                            // of that classification table by SortOrder. The seven results are
                            // fixed on the insert command for all new customers of this run.
                            dptype5 = db.ExecuteScalar(GetClassificationCmd("CRM_InterunitClassification1", manager));
                            object class2 = db.ExecuteScalar(GetClassificationCmd("CRM_InterunitClassification2", manager));
                            object class3 = db.ExecuteScalar(GetClassificationCmd("CRM_InterunitClassification3", manager));
                            object class4 = db.ExecuteScalar(GetClassificationCmd("CRM_InterunitClassification4", manager));
                            dptype120 = db.ExecuteScalar(GetClassificationCmd("CRM_InterunitClassification6", manager));
                            dptype10 = db.ExecuteScalar(GetClassificationCmd("CRM_InterunitClassification7", manager));
                            isaudit = db.ExecuteScalar(GetClassificationCmd("CRM_InterunitClassification8", manager));

                            //预检查客户是否存在
                            cmd = db.GetSqlStringCommand("select typeid from CRM_Interunit where Name=@Name");
                            // Existence is checked by CRM Name equal to the ERP full name. The
                            // first typeid found decides which customer gets updated.
                            db.AddInParameter(cmd, "Name", DbType.AnsiString);

                            //预检查联系人是否存在
                            DbCommand GetObjectLinkManCmd = db.GetSqlStringCommand(@"SELECT typeid FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID and name=@name ");
                            // Used only on the update path, to avoid adding a contact whose name
                            // already exists under that customer.
                            db.AddInParameter(GetObjectLinkManCmd, "InterunitTypeID", DbType.AnsiString);
                            db.AddInParameter(GetObjectLinkManCmd, "name", DbType.AnsiString);

                            //插入数据库命令及参数
                            InsertCmd = db.GetStoredProcCommand("spCRM_InterunitAdd");
                            // Captures the procedure's return code, which decides between the
                            // error messages and the contact inserts below.
                            db.AddParameter(InsertCmd, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Default, DBNull.Value);
                            db.AddInParameter(InsertCmd, "chvSerialNumber", DbType.AnsiString);
                            // The creator, manager and user ids are constants here; the per-row
                            // values are the serial number, name, phone, fax, email, description
                            // and Field1 to Field6 set in the loop.
                            db.AddInParameter(InsertCmd, "chvCreatorTypeID", DbType.AnsiString, "0000000000");
                            db.AddInParameter(InsertCmd, "chvName", DbType.AnsiString);
                            db.AddInParameter(InsertCmd, "chvTelephone", DbType.AnsiString);
                            db.AddInParameter(InsertCmd, "chvFax", DbType.AnsiString);
                            db.AddInParameter(InsertCmd, "chvEmail", DbType.AnsiString);
                            db.AddInParameter(InsertCmd, "chvDescription", DbType.AnsiString);
                            db.AddInParameter(InsertCmd, "chvStyle", DbType.AnsiString, crmTypeid);
                            // The classification ids come from the lookups above; Classification5
                            // is always 0.
                            db.AddInParameter(InsertCmd, "intClassification1", DbType.Int32, dptype5);
                            db.AddInParameter(InsertCmd, "intClassification2", DbType.Int32, class2);
                            db.AddInParameter(InsertCmd, "intClassification3", DbType.Int32, class3);
                            db.AddInParameter(InsertCmd, "intClassification4", DbType.Int32, class4);
                            db.AddInParameter(InsertCmd, "intClassification5", DbType.Int32, 0);
                            db.AddInParameter(InsertCmd, "numDbl1", DbType.Decimal, 0);
                            db.AddInParameter(InsertCmd, "numDbl2", DbType.Decimal, 0);
                            db.AddInParameter(InsertCmd, "numDbl3", DbType.Decimal, 0);
                            db.AddInParameter(InsertCmd, "numDbl4", DbType.Decimal, 0);
                            db.AddInParameter(InsertCmd, "chvField1", DbType.AnsiString);
                            db.AddInParameter(InsertCmd, "chvField2", DbType.AnsiString);
                            db.AddInParameter(InsertCmd, "chvField3", DbType.AnsiString);
                            db.AddInParameter(InsertCmd, "chvField4", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertCmd, "chvField5", DbType.AnsiString);
                            db.AddInParameter(InsertCmd, "chvField6", DbType.AnsiString);
                            db.AddInParameter(InsertCmd, "chvField7", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertCmd, "chvField8", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertCmd, "chvField9", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertCmd, "chvField10", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertCmd, "chvField11", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertCmd, "chvField12", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertCmd, "chvField13", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertCmd, "chvField14", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertCmd, "chvField15", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertCmd, "chvField16", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertCmd, "chvField17", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertCmd, "chvField18", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertCmd, "chvField19", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertCmd, "chvField20", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertCmd, "chvField21", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertCmd, "chvField22", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertCmd, "chvField23", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertCmd, "chvField24", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertCmd, "chvField25", DbType.AnsiString, string.Empty);
                            // New CRM customers get the department given by the caller, "001" when
                            // none was passed, with every department range set to 0 and the other
                            // department slots left empty.
                            db.AddInParameter(InsertCmd, "chvDepartment", DbType.AnsiString, Dep);
                            db.AddInParameter(InsertCmd, "intDepartmentRange", DbType.Int32, 0);
                            db.AddInParameter(InsertCmd, "chvDepartment1", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertCmd, "intDepartment1Range", DbType.Int32, 0);
                            db.AddInParameter(InsertCmd, "chvDepartment2", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertCmd, "intDepartment2Range", DbType.Int32, 0);
                            db.AddInParameter(InsertCmd, "chvDepartment3", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertCmd, "intDepartment3Range", DbType.Int32, 0);
                            db.AddInParameter(InsertCmd, "chvDepartment4", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertCmd, "intDepartment4Range", DbType.Int32, 0);
                            // The values looked up from classification tables 6, 7 and 8 are sent
                            // as the three extended fields.
                            db.AddInParameter(InsertCmd, "chvInterunitExpField1", DbType.AnsiString, dptype120);
                            db.AddInParameter(InsertCmd, "chvInterunitExpField2", DbType.AnsiString, dptype10);
                            db.AddInParameter(InsertCmd, "chvInterunitExpField3", DbType.AnsiString, isaudit);
                            db.AddInParameter(InsertCmd, "chvModifyer", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertCmd, "@ManagerTypeID", DbType.String, "0000000000");
                            db.AddInParameter(InsertCmd, "@UserTypeID1", DbType.String, string.Empty);
                            db.AddInParameter(InsertCmd, "@UserTypeID2", DbType.String, string.Empty);
                            db.AddInParameter(InsertCmd, "@InterunitMobilePhone", DbType.String, string.Empty);
                            db.AddInParameter(InsertCmd, "@InterunitQQNum", DbType.String, string.Empty);
                            db.AddInParameter(InsertCmd, "@InterunitSex", DbType.String, string.Empty);
                            db.AddInParameter(InsertCmd, "@InterunitBirthday", DbType.DateTime, null);
                            db.AddInParameter(InsertCmd, "@Holiday1", DbType.DateTime, null);
                            db.AddInParameter(InsertCmd, "@Holiday2", DbType.DateTime, null);
                            db.AddInParameter(InsertCmd, "@Holiday3", DbType.DateTime, null);
                            db.AddInParameter(InsertCmd, "@Holiday4", DbType.DateTime, null);
                            db.AddInParameter(InsertCmd, "@Holiday5", DbType.DateTime, null);
                            db.AddInParameter(InsertCmd, "@IsEssenceCRM", DbType.Boolean, false);
                            // Returns the new CRM customer id. The contact inserts need this id to
                            // attach contacts to the customer.
                            db.AddOutParameter(InsertCmd, "chvTypeID", DbType.AnsiString, 30);

                            //插入联系人命令与参数
                            DbCommand InsertlMLinkManCmd = db.GetStoredProcCommand("spCRM_LinkManAdd");
                            // Only the customer id, name and mobile phone are set per contact;
                            // every other field keeps the constant given here.
                            db.AddInParameter(InsertlMLinkManCmd, "chvInterunitTypeID", DbType.AnsiString);
                            db.AddInParameter(InsertlMLinkManCmd, "chvCreatorTypeID", DbType.AnsiString, "0000000000");
                            db.AddInParameter(InsertlMLinkManCmd, "chvName", DbType.AnsiString);
                            db.AddInParameter(InsertlMLinkManCmd, "chvSex", DbType.AnsiString, string.Empty);
                            // Every contact created by this run gets the same fixed birthday
                            // value.
                            db.AddInParameter(InsertlMLinkManCmd, "dtmBirthday", DbType.DateTime, "1900-1-1");
                            db.AddInParameter(InsertlMLinkManCmd, "chvJob", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertlMLinkManCmd, "chvDepartmentTypeID", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertlMLinkManCmd, "chvDepartment", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertlMLinkManCmd, "chvOfficePhone", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertlMLinkManCmd, "chvFax", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertlMLinkManCmd, "chvOfficeEMail", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertlMLinkManCmd, "chvPersonEMail", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertlMLinkManCmd, "chvMailAddress", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertlMLinkManCmd, "chvAddress", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertlMLinkManCmd, "chvPostalCode", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertlMLinkManCmd, "chvHomePhone", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertlMLinkManCmd, "chvCall", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertlMLinkManCmd, "chvMobilePhone", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertlMLinkManCmd, "chvMimiPhone", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertlMLinkManCmd, "chvDescription", DbType.AnsiString, string.Empty);
                            // Every contact inserted here is flagged with DefaultLinkMan 1,
                            // including the second contact added for the same customer.
                            db.AddInParameter(InsertlMLinkManCmd, "chvDefaultLinkMan", DbType.Int32, 1);
                            db.AddInParameter(InsertlMLinkManCmd, "QQNum", DbType.String, string.Empty);
                            db.AddInParameter(InsertlMLinkManCmd, "Instrist", DbType.String, string.Empty);
                            db.AddInParameter(InsertlMLinkManCmd, "Hometown", DbType.String, string.Empty);
                            db.AddInParameter(InsertlMLinkManCmd, "chvField1", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertlMLinkManCmd, "chvField2", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertlMLinkManCmd, "chvField3", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertlMLinkManCmd, "chvField4", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertlMLinkManCmd, "chvField5", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertlMLinkManCmd, "chvField6", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertlMLinkManCmd, "chvField7", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertlMLinkManCmd, "chvField8", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertlMLinkManCmd, "chvField9", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertlMLinkManCmd, "chvField10", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertlMLinkManCmd, "chvField11", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertlMLinkManCmd, "chvField12", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertlMLinkManCmd, "chvField13", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertlMLinkManCmd, "chvField14", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertlMLinkManCmd, "chvField15", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertlMLinkManCmd, "chvField16", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertlMLinkManCmd, "chvField17", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertlMLinkManCmd, "chvField18", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertlMLinkManCmd, "chvField19", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertlMLinkManCmd, "chvField20", DbType.AnsiString, string.Empty);
                            db.AddInParameter(InsertlMLinkManCmd, "isSL", DbType.Int32, 1);
                            // Declared as an output, but the loop never reads it back.
                            db.AddOutParameter(InsertlMLinkManCmd, "chvTypeID", DbType.AnsiString, 30);
                            //修改的sql
                            UpdateCmd = db.GetSqlStringCommand(@"update crm_interunit set SerialNumber=@chvSerialNumber,[ModifyDate] = GETDATE(),[Name] = @chvName,[Telephone] = @chvTelephone,
                            	                                            [Fax] = @chvFax,
	                                                                        [Email] = @chvEmail,
	                                                                        [Description] = @chvDescription,
	                                                                        [Field1] = @chvField1,
	                                                                        [Field2] = @chvField2,
	                                                                        [Field3] = @chvField3,
	                                                                        [Field5] = @chvField5,
	                                                                        [Field6] = @chvField6 where TypeID=@Typeid");
                            // The update rewrites only the serial number, name, phone, fax, email,
                            // description and fields 1, 2, 3, 5 and 6, and sets ModifyDate to now.
                            // Style, classifications and departments are left alone. The new
                            // ModifyDate is later than any earlier updateTime, so the customer
                            // becomes eligible for the next CRM-to-ERP run.
                            db.AddInParameter(UpdateCmd, "chvSerialNumber", DbType.AnsiString);
                            db.AddInParameter(UpdateCmd, "chvName", DbType.AnsiString);
                            db.AddInParameter(UpdateCmd, "chvTelephone", DbType.AnsiString);
                            db.AddInParameter(UpdateCmd, "chvFax", DbType.AnsiString);
                            db.AddInParameter(UpdateCmd, "chvEmail", DbType.AnsiString);
                            db.AddInParameter(UpdateCmd, "chvDescription", DbType.AnsiString);
                            db.AddInParameter(UpdateCmd, "chvField1", DbType.AnsiString);
                            db.AddInParameter(UpdateCmd, "chvField2", DbType.AnsiString);
                            db.AddInParameter(UpdateCmd, "chvField3", DbType.AnsiString);
                            db.AddInParameter(UpdateCmd, "chvField5", DbType.AnsiString);
                            db.AddInParameter(UpdateCmd, "chvField6", DbType.AnsiString);
                            db.AddInParameter(UpdateCmd, "Typeid", DbType.AnsiString);
                            //循环插入供应商
                            foreach (DataRow dr in erpds.Tables[0].Rows)
                            {
                                // cmd now holds the CRM lookup by name. The ExecuteScalar call
                                // runs outside the try block, so a failure there ends the whole
                                // method instead of being logged.
                                db.SetParameterValue(cmd, "Name", dr["FullName"]);
                                o = db.ExecuteScalar(cmd);
                                try
                                {
                                    // A null result means no CRM customer has this name, so one is
                                    // created; otherwise o is that customer's typeid and the
                                    // update path runs.
                                    if (o == null)
                                    {
                                        // Mapping into the CRM: UserCode goes to SerialNumber,
                                        // FullName to Name, TelAndAddress to Telephone, Comment to
                                        // Description, Area to Field1, BankAccounts to Field2,
                                        // TaxNumber to Field3, PostCode to Field5 and
                                        // BankAndAcount to Field6. Utility.ConvertToStr is applied
                                        // to each value.
                                        db.SetParameterValue(InsertCmd, "chvSerialNumber", Utility.ConvertToStr(dr["UserCode"]));
                                        db.SetParameterValue(InsertCmd, "chvName", Utility.ConvertToStr(dr["FullName"]));
                                        db.SetParameterValue(InsertCmd, "chvTelephone", Utility.ConvertToStr(dr["TelAndAddress"]));
                                        db.SetParameterValue(InsertCmd, "chvFax", Utility.ConvertToStr(dr["Fax"]));
                                        db.SetParameterValue(InsertCmd, "chvEmail", Utility.ConvertToStr(dr["Email"]));
                                        db.SetParameterValue(InsertCmd, "chvDescription", Utility.ConvertToStr(dr["Comment"]));
                                        db.SetParameterValue(InsertCmd, "chvField1", Utility.ConvertToStr(dr["Area"]));
                                        db.SetParameterValue(InsertCmd, "chvField2", Utility.ConvertToStr(dr["BankAccounts"]));
                                        db.SetParameterValue(InsertCmd, "chvField3", Utility.ConvertToStr(dr["TaxNumber"]));
                                        db.SetParameterValue(InsertCmd, "chvField5", Utility.ConvertToStr(dr["PostCode"]));
                                        db.SetParameterValue(InsertCmd, "chvField6", Utility.ConvertToStr(dr["BankAndAcount"]));
                                        db.ExecuteNonQuery(InsertCmd);
                                        // o is replaced by the new CRM customer id from the output
                                        // parameter. Both contact inserts below use it as the
                                        // owning customer.
                                        o = db.GetParameterValue(InsertCmd, "chvTypeID");
                                        ret = Convert.ToInt32(erpdb.GetParameterValue(InsertCmd, "ReturnValue"));
                                        if (ret != 0)
                                        {
                                            // Each known return code gets its own message: -102
                                            // says the customer already exists and -101 says the
                                            // customer number is a duplicate. Any other non-zero
                                            // code is reported as unknown, and no contacts are
                                            // added.
                                            if (ret == -102) sberr.AppendLine(string.Format("从辉煌到ECT同步客户【{0}】发生错误：该客户已经存在！", Utility.ConvertToStr(dr["FullName"])));
                                            else if (ret == -101) sberr.AppendLine(string.Format("从辉煌到ECT同步客户【{0}】发生错误：客户编号重复！", Utility.ConvertToStr(dr["FullName"])));
                                            else sberr.AppendLine(string.Format("从辉煌到ECT同步客户【{0}】发生错误：未知错误！", Utility.ConvertToStr(dr["FullName"])));
                                        }
                                        else//插入成功
                                        {
                                            // After a successful insert, the ERP Person becomes a
                                            // contact together with moPhone. There is no existence
                                            // check here because the customer was just created.
                                            if (Utility.ConvertToStr(dr["Person"]).Length > 0)
                                            {
                                                db.SetParameterValue(InsertlMLinkManCmd, "chvInterunitTypeID", o);
                                                db.SetParameterValue(InsertlMLinkManCmd, "chvName", dr["Person"]);
                                                db.SetParameterValue(InsertlMLinkManCmd, "chvMobilePhone", dr["moPhone"]);
                                                db.ExecuteNonQuery(InsertlMLinkManCmd);
                                            }
                                            //多添加一个联系人
                                            if (Utility.ConvertToStr(dr["linker"]).Length > 0)
                                            {
                                                // The ERP linker becomes a second contact with
                                                // linkerTel, using the same command. Each insert
                                                // sets the name and phone again, so no value is
                                                // carried over from the Person insert.
                                                db.SetParameterValue(InsertlMLinkManCmd, "chvInterunitTypeID", o);
                                                db.SetParameterValue(InsertlMLinkManCmd, "chvName", dr["linker"]);
                                                db.SetParameterValue(InsertlMLinkManCmd, "chvMobilePhone", dr["linkerTel"]);
                                                db.ExecuteNonQuery(InsertlMLinkManCmd);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        //更新
                                        db.SetParameterValue(UpdateCmd, "chvSerialNumber", Utility.ConvertToStr(dr["UserCode"]));
                                        // The update uses the same mapping as the insert path and
                                        // targets the typeid found by name.
                                        db.SetParameterValue(UpdateCmd, "chvName", Utility.ConvertToStr(dr["FullName"]));
                                        db.SetParameterValue(UpdateCmd, "chvTelephone", Utility.ConvertToStr(dr["TelAndAddress"]));
                                        db.SetParameterValue(UpdateCmd, "chvFax", Utility.ConvertToStr(dr["Fax"]));
                                        db.SetParameterValue(UpdateCmd, "chvEmail", Utility.ConvertToStr(dr["Email"]));
                                        db.SetParameterValue(UpdateCmd, "chvDescription", Utility.ConvertToStr(dr["Comment"]));
                                        db.SetParameterValue(UpdateCmd, "chvField1", Utility.ConvertToStr(dr["Area"]));
                                        db.SetParameterValue(UpdateCmd, "chvField2", Utility.ConvertToStr(dr["BankAccounts"]));
                                        db.SetParameterValue(UpdateCmd, "chvField3", Utility.ConvertToStr(dr["TaxNumber"]));
                                        db.SetParameterValue(UpdateCmd, "chvField5", Utility.ConvertToStr(dr["PostCode"]));
                                        db.SetParameterValue(UpdateCmd, "chvField6", Utility.ConvertToStr(dr["BankAndAcount"]));
                                        db.SetParameterValue(UpdateCmd, "Typeid", o);
                                        db.ExecuteNonQuery(UpdateCmd);
                                        //先检查联系人是否存在，如果不存在则插入
                                        if (Utility.ConvertToStr(dr["Person"]).Length > 0)
                                        {
                                            // A contact is added only when none with the same name
                                            // is already under the customer. For example, if
                                            // Person and linker are both "A" and no contact "A"
                                            // exists, Person is inserted first, and the linker
                                            // check then finds it and skips.
                                            db.SetParameterValue(GetObjectLinkManCmd, "InterunitTypeID", o);
                                            db.SetParameterValue(GetObjectLinkManCmd, "name", dr["Person"]);
                                            linkman = db.ExecuteScalar(GetObjectLinkManCmd);
                                            if (linkman == null)
                                            {
                                                db.SetParameterValue(InsertlMLinkManCmd, "chvInterunitTypeID", o);
                                                db.SetParameterValue(InsertlMLinkManCmd, "chvName", dr["Person"]);
                                                db.SetParameterValue(InsertlMLinkManCmd, "chvMobilePhone", dr["moPhone"]);
                                                db.ExecuteNonQuery(InsertlMLinkManCmd);
                                            }
                                        }
                                        //如果不存在则插入联系人
                                        if (Utility.ConvertToStr(dr["linker"]).Length > 0)
                                        {
                                            // The same check-then-insert step for linker, paired
                                            // with linkerTel as the mobile phone.
                                            db.SetParameterValue(GetObjectLinkManCmd, "InterunitTypeID", o);
                                            db.SetParameterValue(GetObjectLinkManCmd, "name", dr["linker"]);
                                            linkman = db.ExecuteScalar(GetObjectLinkManCmd);
                                            if (linkman == null)
                                            {
                                                db.SetParameterValue(InsertlMLinkManCmd, "chvInterunitTypeID", o);
                                                db.SetParameterValue(InsertlMLinkManCmd, "chvName", dr["linker"]);
                                                db.SetParameterValue(InsertlMLinkManCmd, "chvMobilePhone", dr["linkerTel"]);
                                                db.ExecuteNonQuery(InsertlMLinkManCmd);
                                            }
                                        }


                                    }
                                }
                                catch (Exception ex) { sberr.AppendLine(string.Format("从辉煌到CRM同步客户【{0}】发生错误：{1}！", dr["FullName"].ToString(), ex.Message)); }
                            }
                            // Failures in any step of this row, including the contact inserts, are
                            // caught by the shared catch and recorded under the ERP full name.
                            break;
                        // Any Direction other than 0 or 1 copies nothing and keeps the success
                        // message chosen at the start.
                        default:
                            break;
                    }
                    break;
                // Single-customer branch: crmTypeid is a CRM customer TypeID here, not a style.
                // Only CRM-to-ERP is handled; Direction 1 falls to default and does nothing.
                case "isingle"://增加
                    zlx = "客户";
                    switch (Direction)
                    {
                        case 0:
                            {
                                // The filters are the same as in the bulk query, but the customer
                                // is selected by its own TypeID. An unchanged, deleted or
                                // unaudited customer therefore yields no row, and the method
                                // returns with ErrCode 0.
                                cmd = db.GetSqlStringCommand(@"SELECT a.TypeID,a.SerialNumber,a.CreateDate,a.Telephone,a.Fax,a.Email,a.Description,a.Field1,a.Field5,a.Field2,a.Field3,a.Field4,a.Field6,a.Name
                                                            FROM    CRM_Interunit AS a INNER JOIN dbo.CRM_InterunitStyle AS b ON a.Style = b.TypeID
                                                            WHERE  (CASE b.IsAudit WHEN 0 THEN 1 ELSE a.IsAudit END) = 1 AND a.IsDeleted = 0 AND a.TypeID=@TypeID AND ( a.updateTime IS NULL OR a.updateTime < a.ModifyDate )
                                                            ");
                                db.AddInParameter(cmd, "TypeID", DbType.AnsiString, crmTypeid);
                                ds = db.ExecuteDataSet(cmd);
                                if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                                { ErrMsg = "没有客户数据需要同步！"; ErrCode = 0; return; }

                                //获得联系人命令对像
                                DbCommand GetLinkManCmd = db.GetSqlStringCommand(@"SELECT top 1 Name, Sex, BirthDay, Job, OfficePhone, Fax, OfficeEMail, PersonEMail, 
                                                                MailAddress, Address, PostalCode, HomePhone, Description, DefaultLinkMan,MobilePhone
                                                                FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID order by DefaultLinkMan desc ");
                                db.AddInParameter(GetLinkManCmd, "InterunitTypeID", DbType.AnsiString);

                                DbCommand UpdateCrmCmd = db.GetSqlStringCommand(@"update CRM_Interunit set updateTime=getdate() where typeid=@TypeID");
                                db.AddInParameter(UpdateCrmCmd, "TypeID", DbType.AnsiString);

                                // Same parent-node check as the bulk branch: a missing or deleted
                                // ERP node returns ErrCode -1.
                                if (hhver == HHVer.HHII || hhver == HHVer.HH366)
                                    cmd = erpdb.GetSqlStringCommand("select 1 from btype where btypeId=@typeId and deleted=0");
                                else cmd = erpdb.GetSqlStringCommand("select 1 from btype where typeId=@typeId and deleted=0");
                                erpdb.AddInParameter(cmd, "typeId", DbType.AnsiString, erpTypeid);
                                erpds = erpdb.ExecuteDataSet(cmd);
                                if (erpds == null || erpds.Tables.Count == 0 || erpds.Tables[0].Rows.Count == 0)
                                { ErrMsg = "指定的辉煌版客户节点不存在！"; ErrCode = -1; return; }

                                //检查辉煌版数据库中是否已经存在该记录
                                if (hhver == HHVer.HHII || hhver == HHVer.HH366)
                                    cmd = erpdb.GetSqlStringCommand(@"SELECT top 1 [btypeId] as typeId, [parid], [leveal], [soncount], [bsonnum] as sonNum, [bUserCode] as Usercode, [bFullName] as FullName,[bName] as name, [Area], [TelAndAddress], [PostCode], [Person],[TaxNumber], [BankAndAcount], [bComment] as comment, [ARTotal],[APTotal], [ARTotal00], [APTotal00], [deleted], [bNamepy] as NamePy, [bRec] as rec, [ParRec], [R_WARNUP], [P_WARNUP], [AreaTypeID],[Fax], [SKQX], [ROWINDEX], [ChangeDay], [ChangeRate], [PriceType], [EMail], [isStop],[BankAccounts], [YRTotal],[YPTotal], [YRTotal00], [YPTotal00] from btype where deleted=0 and bFullname=@Fullname");
                                else cmd = erpdb.GetSqlStringCommand(@"SELECT top 1 [typeId], [parid], [leveal], [soncount], [sonnum], [UserCode], [FullName],[Name], [Area], [TelAndAddress], [PostCode], [Person],[TaxNumber], [BankAndAcount], [Comment], [ARTotal],[APTotal], [ARTotal00], [APTotal00], [deleted], [Namepy], [Rec], [ParRec], [R_WARNUP], [P_WARNUP], [AreaTypeID],[Fax], [SKQX], [ROWINDEX], [ChangeDay], [ChangeRate], [PriceType], [EMail], [isStop],[BankAccounts], [YRTotal],[YPTotal], [YRTotal00], [YPTotal00] from btype where deleted=0 and Fullname=@Fullname");

                                // This name lookup stays in cmd for the loop below. Its aliases
                                // follow the bulk branch, with different letter case, which does
                                // not matter because DataRow lookups ignore case.
                                erpdb.AddInParameter(cmd, "Fullname", DbType.AnsiString);

                                //插入数据库命令及参数
                                InsertCmd = erpdb.GetStoredProcCommand("p_hh_BasicInsertB");
                                // The insert and update commands are built with the same
                                // parameters and defaults as in the bulk branch, so both branches
                                // send the same values to the ERP procedures.
                                erpdb.AddParameter(InsertCmd, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Default, DBNull.Value);
                                erpdb.AddInParameter(InsertCmd, "Parid", DbType.AnsiString, erpTypeid);
                                erpdb.AddInParameter(InsertCmd, "FullName", DbType.AnsiString);
                                erpdb.AddInParameter(InsertCmd, "UserCode", DbType.AnsiString);
                                erpdb.AddInParameter(InsertCmd, "Name", DbType.AnsiString, string.Empty);
                                erpdb.AddInParameter(InsertCmd, "NamePy", DbType.AnsiString, string.Empty);
                                erpdb.AddInParameter(InsertCmd, "Address", DbType.AnsiString);
                                erpdb.AddInParameter(InsertCmd, "Tel", DbType.AnsiString);
                                if (hhver == HHVer.HH366 || hhver == HHVer.HHII || hhver == HHVer.HH366_711 || hhver == HHVer.HH366_711PJ)
                                    erpdb.AddInParameter(InsertCmd, "moPhone", DbType.AnsiString, string.Empty);
                                erpdb.AddInParameter(InsertCmd, "FaxNo", DbType.AnsiString);
                                erpdb.AddInParameter(InsertCmd, "PostCode", DbType.AnsiString);
                                erpdb.AddInParameter(InsertCmd, "Person", DbType.AnsiString);
                                erpdb.AddInParameter(InsertCmd, "Bank", DbType.AnsiString);
                                erpdb.AddInParameter(InsertCmd, "BankAccounts", DbType.AnsiString);
                                erpdb.AddInParameter(InsertCmd, "TaxNo", DbType.AnsiString);
                                erpdb.AddInParameter(InsertCmd, "Artotal00", DbType.AnsiString, "0");
                                erpdb.AddInParameter(InsertCmd, "Aptotal00", DbType.AnsiString, "0");
                                erpdb.AddInParameter(InsertCmd, "YRTotal00", DbType.AnsiString, "0");
                                erpdb.AddInParameter(InsertCmd, "YPTotal00", DbType.AnsiString, "0");
                                erpdb.AddInParameter(InsertCmd, "AreaTypeId", DbType.AnsiString, string.Empty);
                                erpdb.AddInParameter(InsertCmd, "ArUp", DbType.AnsiString, "0");
                                erpdb.AddInParameter(InsertCmd, "ApUp", DbType.AnsiString, "0");
                                erpdb.AddInParameter(InsertCmd, "skqx", DbType.Int32, 0);
                                erpdb.AddInParameter(InsertCmd, "Comment", DbType.AnsiString);
                                erpdb.AddInParameter(InsertCmd, "ChangeDay", DbType.AnsiString, "0");
                                erpdb.AddInParameter(InsertCmd, "ChangeRate", DbType.AnsiString, "100");
                                erpdb.AddInParameter(InsertCmd, "EMail", DbType.AnsiString);
                                erpdb.AddInParameter(InsertCmd, "PriceType", DbType.Int32, 0);
                                erpdb.AddInParameter(InsertCmd, "Isstop", DbType.Int32, 0);
                                erpdb.AddOutParameter(InsertCmd, "RltTypeID", DbType.AnsiString, 25);
                                if (hhver == HHVer.GRASP2HHJ1060086 || hhver == HHVer.GRASP2HH1060086)
                                    erpdb.AddInParameter(InsertCmd, "gatherBtypeid", DbType.AnsiString, string.Empty);

                                //更新数据库命令及参数
                                UpdateCmd = erpdb.GetStoredProcCommand("p_hh_BasicUpdateB");
                                // The Guid default of UserCode is again always replaced by the
                                // ERP's own code before execution.
                                erpdb.AddParameter(UpdateCmd, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Default, DBNull.Value);
                                erpdb.AddInParameter(UpdateCmd, "typeId", DbType.AnsiString);
                                erpdb.AddInParameter(UpdateCmd, "FullName", DbType.AnsiString);
                                erpdb.AddInParameter(UpdateCmd, "UserCode", DbType.AnsiString, new System.Guid());
                                erpdb.AddInParameter(UpdateCmd, "Name", DbType.AnsiString, string.Empty);
                                erpdb.AddInParameter(UpdateCmd, "NamePy", DbType.AnsiString, string.Empty);
                                erpdb.AddInParameter(UpdateCmd, "Address", DbType.AnsiString);
                                erpdb.AddInParameter(UpdateCmd, "Tel", DbType.AnsiString);
                                if (hhver == HHVer.HH366 || hhver == HHVer.HHII || hhver == HHVer.HH366_711 || hhver == HHVer.HH366_711PJ)
                                    erpdb.AddInParameter(UpdateCmd, "moPhone", DbType.AnsiString, string.Empty);
                                erpdb.AddInParameter(UpdateCmd, "FaxNo", DbType.AnsiString);
                                erpdb.AddInParameter(UpdateCmd, "PostCode", DbType.AnsiString);
                                erpdb.AddInParameter(UpdateCmd, "Person", DbType.AnsiString);
                                erpdb.AddInParameter(UpdateCmd, "Bank", DbType.AnsiString);
                                erpdb.AddInParameter(UpdateCmd, "BankAccounts", DbType.AnsiString);
                                erpdb.AddInParameter(UpdateCmd, "TaxNo", DbType.AnsiString);
                                erpdb.AddInParameter(UpdateCmd, "Artotal00", DbType.AnsiString);
                                erpdb.AddInParameter(UpdateCmd, "Aptotal00", DbType.AnsiString);
                                erpdb.AddInParameter(UpdateCmd, "YRTotal00", DbType.AnsiString);
                                erpdb.AddInParameter(UpdateCmd, "YPTotal00", DbType.AnsiString);
                                erpdb.AddInParameter(UpdateCmd, "AreaTypeId", DbType.AnsiString);
                                erpdb.AddInParameter(UpdateCmd, "ArUp", DbType.AnsiString);
                                erpdb.AddInParameter(UpdateCmd, "ApUp", DbType.AnsiString);
                                erpdb.AddInParameter(UpdateCmd, "skqx", DbType.Int32);
                                erpdb.AddInParameter(UpdateCmd, "Comment", DbType.AnsiString);
                                erpdb.AddInParameter(UpdateCmd, "ChangeDay", DbType.AnsiString);
                                erpdb.AddInParameter(UpdateCmd, "ChangeRate", DbType.AnsiString);
                                erpdb.AddInParameter(UpdateCmd, "EMail", DbType.AnsiString);
                                erpdb.AddInParameter(UpdateCmd, "PriceType", DbType.Int32);
                                erpdb.AddInParameter(UpdateCmd, "Isstop", DbType.Int32, 0);
                                if (hhver == HHVer.GRASP2HHJ1060086 || hhver == HHVer.GRASP2HH1060086)
                                    erpdb.AddInParameter(UpdateCmd, "gatherBtypeid", DbType.AnsiString, string.Empty);

                                // The query selects by TypeID, so this loop runs at most once per
                                // matching CRM row. The steps are the same as in the bulk loop,
                                // with if/else in place of continue.
                                foreach (DataRow dr in ds.Tables[0].Rows)
                                {
                                // Empty unless the CRM has a contact for this customer; in that
                                // case the default contact's name is used, with the limit of 50.
                                object person = string.Empty;
                                //循环获得与该客户相关联的联系人
                                db.SetParameterValue(GetLinkManCmd, "InterunitTypeID", dr["TypeID"]);
                                ds2 = db.ExecuteDataSet(GetLinkManCmd);
                                if (ds2 != null && ds2.Tables.Count != 0 && ds2.Tables[0].Rows.Count != 0)
                                {
                                    drtmp = ds2.Tables[0].Rows[0];
                                    person = FunCommon.GetByteString(drtmp["name"], 50);
                                }
                                erpdb.SetParameterValue(cmd, "Fullname", dr["name"]);
                                //获得该多单位客户的详细信息
                                erpds = erpdb.ExecuteDataSet(cmd);
                                // A customer whose name is not found in the ERP is inserted under
                                // erpTypeid, with the same field limits and defaults as in the
                                // bulk branch.
                                if (erpds.Tables[0].Rows.Count == 0)
                                {
                                    erpdb.SetParameterValue(InsertCmd, "UserCode", FunCommon.GetByteString(dr["SerialNumber"], 26));
                                    erpdb.SetParameterValue(InsertCmd, "FullName", FunCommon.GetByteString(dr["Name"], 200));
                                    erpdb.SetParameterValue(InsertCmd, "Address", dr["Field1"] == null ? "" : dr["Field1"].ToString());
                                    erpdb.SetParameterValue(InsertCmd, "Tel", FunCommon.GetByteString(dr["TelePhone"], 66));
                                    erpdb.SetParameterValue(InsertCmd, "FaxNo", FunCommon.GetByteString(dr["Fax"], 50));
                                    erpdb.SetParameterValue(InsertCmd, "PostCode", FunCommon.GetByteString(dr["Field5"], 50));
                                    erpdb.SetParameterValue(InsertCmd, "Person", person);
                                    erpdb.SetParameterValue(InsertCmd, "Comment", FunCommon.GetByteString(dr["Description"], 1000));
                                    erpdb.SetParameterValue(InsertCmd, "Email", dr["Email"]);
                                    erpdb.SetParameterValue(InsertCmd, "Bank", FunCommon.GetByteString(dr["Field6"], 50));
                                    erpdb.SetParameterValue(InsertCmd, "BankAccounts", FunCommon.GetByteString(dr["Field2"], 50));
                                    erpdb.SetParameterValue(InsertCmd, "TaxNo", FunCommon.GetByteString(dr["Field3"], 50));
                                    try
                                    {
                                        erpdb.ExecuteNonQuery(InsertCmd);
                                        ret = Convert.ToInt32(erpdb.GetParameterValue(InsertCmd, "ReturnValue"));
                                        if (ret != 0)
                                        {
                                            sberr.AppendLine(string.Format("【{0}】", dr["name"].ToString()));
                                        }
                                        else
                                        {
                                            //更新客户最后更新时间
                                            db.SetParameterValue(UpdateCrmCmd, "TypeID", dr["TypeID"]);
                                            db.ExecuteNonQuery(UpdateCrmCmd);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        sberr.AppendLine(string.Format("从CRM到辉煌同步客户【{0}】发生错误：{1}！", dr["name"].ToString(), ex.Message));
                                    }
                                }
                                else
                                {
                                    // On update, the ERP keeps its own Person, codes, names,
                                    // balances, limits, terms, price type and stop flag; only the
                                    // contact and bank fields and the comment and email come from
                                    // the CRM.
                                    drtmp = erpds.Tables[0].Rows[0];
                                    person = drtmp["person"];
                                    try { erpdb.SetParameterValue(UpdateCmd, "TypeID", drtmp["TypeID"]); }
                                    catch (Exception) { erpdb.SetParameterValue(UpdateCmd, "TypeID", string.Empty); }
                                    erpdb.SetParameterValue(UpdateCmd, "FullName", drtmp["FullName"]);
                                    erpdb.SetParameterValue(UpdateCmd, "UserCode", drtmp["UserCode"]);
                                    erpdb.SetParameterValue(UpdateCmd, "Name", drtmp["Name"]);
                                    erpdb.SetParameterValue(UpdateCmd, "NamePy", drtmp["NamePy"]);
                                    erpdb.SetParameterValue(UpdateCmd, "Address", dr["Field1"]);
                                    erpdb.SetParameterValue(UpdateCmd, "Tel", FunCommon.GetByteString(dr["TelePhone"], 66));
                                    erpdb.SetParameterValue(UpdateCmd, "FaxNo", FunCommon.GetByteString(dr["Fax"], 50));
                                    erpdb.SetParameterValue(UpdateCmd, "PostCode", FunCommon.GetByteString(dr["Field5"], 50));
                                    erpdb.SetParameterValue(UpdateCmd, "Person", person);
                                    erpdb.SetParameterValue(UpdateCmd, "Bank", FunCommon.GetByteString(dr["Field6"], 50));
                                    erpdb.SetParameterValue(UpdateCmd, "BankAccounts", FunCommon.GetByteString(dr["Field2"], 50));
                                    erpdb.SetParameterValue(UpdateCmd, "TaxNo", FunCommon.GetByteString(dr["Field3"], 50));
                                    erpdb.SetParameterValue(UpdateCmd, "Artotal00", drtmp["Artotal00"]);
                                    erpdb.SetParameterValue(UpdateCmd, "Aptotal00", drtmp["Aptotal00"]);
                                    erpdb.SetParameterValue(UpdateCmd, "YRTotal00", drtmp["YRTotal00"]);
                                    erpdb.SetParameterValue(UpdateCmd, "YPTotal00", drtmp["YPTotal00"]);
                                    erpdb.SetParameterValue(UpdateCmd, "AreaTypeId", drtmp["AreaTypeId"]);
                                    erpdb.SetParameterValue(UpdateCmd, "ArUp", drtmp["R_WarnUp"]);
                                    erpdb.SetParameterValue(UpdateCmd, "ApUp", drtmp["P_WarnUp"]);
                                    erpdb.SetParameterValue(UpdateCmd, "skqx", drtmp["skqx"]);
                                    erpdb.SetParameterValue(UpdateCmd, "Comment", FunCommon.GetByteString(dr["Description"], 1000));
                                    erpdb.SetParameterValue(UpdateCmd, "ChangeDay", drtmp["ChangeDay"]);
                                    erpdb.SetParameterValue(UpdateCmd, "ChangeRate", drtmp["ChangeRate"]);
                                    erpdb.SetParameterValue(UpdateCmd, "EMail", dr["EMail"]);
                                    try { erpdb.SetParameterValue(UpdateCmd, "PriceType", drtmp["PriceType"]); }
                                    catch (Exception) { erpdb.SetParameterValue(UpdateCmd, "PriceType", 0); }
                                    erpdb.SetParameterValue(UpdateCmd, "IsStop", drtmp["IsStop"]);
                                    try
                                    {
                                        erpdb.ExecuteNonQuery(UpdateCmd);
                                        ret = Convert.ToInt32(erpdb.GetParameterValue(UpdateCmd, "ReturnValue"));
                                        // -1124 is reported as a duplicate customer code, and
                                        // every non-zero code skips the CRM stamp, so the customer
                                        // is retried on the next run.
                                        if (ret == -1124) { sberr.AppendLine(string.Format("【{0}】，客户编号【{1}】重复", dr["name"].ToString(), drtmp["UserCode"])); }
                                        else if (ret != 0)
                                        {
                                            sberr.AppendLine(string.Format("【{0}】", dr["name"].ToString()));
                                        }
                                        else
                                        {
                                            //更新客户最后更新时间
                                            db.SetParameterValue(UpdateCrmCmd, "TypeID", dr["TypeID"]);
                                            db.ExecuteNonQuery(UpdateCrmCmd);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        sberr.AppendLine(string.Format("从CRM到辉煌同步客户【{0}】发生错误：{1}！", dr["name"].ToString(), ex.Message));
                                    }
                                }
                                }
                            }
                            break;
                        // Direction 1 and any other value do nothing in this branch, so the
                        // default success message is returned.
                        default:
                            break;
                    }
                    break;
                default:
                    // An unknown object type only changes the message; ErrCode stays 0 because
                    // sberr is empty.
                    ErrMsg = "不支持该类型数据同步";
                    break;
            }
            // When at least one row failed, the message is replaced by a summary that lists the
            // failed customers, and ErrCode becomes -1, even if other rows succeeded.
            if (sberr.Length > 0)
            {
                // Braces in the collected errors are doubled because the text becomes a format
                // string in the call below. For example, an error line containing "{1}" is stored
                // as "{{1}}" and comes out as "{1}", rather than making string.Format throw.
                if (Direction == 0)
                    ErrMsg = "从CRM到辉煌同步完成，下列{0}同步发生错误：" + sberr.ToString().Replace("{", "{{").Replace("}", "}}");
                else ErrMsg = "从辉煌到CRM同步完成，下列{0}同步发生错误：" + sberr.ToString().Replace("{", "{{").Replace("}", "}}");
                ErrCode = -1;
            }
            // Replaces {0} with zlx, giving "客户" in the summary for both branches. Messages
            // without a placeholder pass through unchanged; the early returns above never reach
            // this call.
            ErrMsg = string.Format(ErrMsg, zlx);
        }

        /// <summary>
        /// 获得指定客户分类表中按排序取第一个分类ID的命令
        /// </summary>
        /// <param name="table">客户分类表名</param>
        /// <param name="templetId">客户模板ID</param>
        private DbCommand GetClassificationCmd(string table, object templetId)
        {
            // The table name is joined into the SQL text, so callers must pass a fixed table name;
            // all callers above do. The query returns the first id in SortOrder for the template,
            // and ExecuteScalar yields null when the table has no row for it.
            DbCommand classCmd = db.GetSqlStringCommand("select top 1 id from " + table + " where CoTempletID=@CoTempletID order by SortOrder asc");
            // The template id is bound as a parameter, and the command is returned without being
            // run; the caller runs it with ExecuteScalar.
            db.AddInParameter(classCmd, "CoTempletID", DbType.AnsiString, templetId);
            return classCmd;
        }
    }
}
