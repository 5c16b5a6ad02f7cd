/*
 * Copies customer and product master data between two databases, in the direction the caller
 * picks. The db field works on the CRM tables (CRM_Interunit, CRM_LinkMan, CRM_Commodity) and
 * erpdb on the ERP tables (btype, ptype). One method switches on the kind of object. Each branch
 * first checks that the source has rows and that the target node exists, then builds its
 * parameterized commands once and reuses them for every row. For each row it looks the record up
 * by name in the target and then inserts or updates it. The hhver field selects column names and
 * procedure parameters per ERP version. Failures of single rows are collected in one
 * StringBuilder, so the loop goes on past them, and are turned into ErrMsg and ErrCode at the end.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Frame.Common;

namespace ZalvoLio.Frame.DataSync
{
    public partial class ECT2HH : IDataSync
    {

        #region IDataSync 成员

        /// <summary>
        /// Direction 0 pushes CRM rows into the ERP and Direction 1 pulls ERP rows into the CRM.
        /// Any other value does no work and keeps the ERP-to-CRM completion message. strObject
        /// picks the kind. "interunit" and "commodity" work on a whole CRM style and an ERP node.
        /// "isingle" and "csingle" push one CRM record by its TypeID; "isingle" does nothing when
        /// pulling. Results come back only through ErrMsg and ErrCode. ErrCode is 0 on success and
        /// when there is nothing to sync, and -1 when the ERP node is absent or any row failed.
        /// </summary>
        public void SynchronizationHHII_10_22(int Direction, string crmTypeid, string erpTypeid, string strObject, string Dep, out string ErrMsg, out int ErrCode)
        {
            // These default messages stand only if no branch replaces them and err stays empty.
            // They contain no {0}, so the string.Format at the end leaves them unchanged.
            ErrCode = 0;
            if (Direction == 0)
            {
                ErrMsg = "从CRM到辉煌版数据同步完成";
            }
            else
            {
                ErrMsg = "从辉煌版到CRM数据同步完成";
            }
            // Dep is used only as chvDepartment when new CRM customers or commodities are created
            // in the pull branches. A null or empty value falls back to "001" here, so the
            // procedures never receive an empty department.
            if (string.IsNullOrEmpty(Dep))
            {
                Dep = "001";
            }
            // Each failed row adds one line here. After the switch, whether this builder is empty
            // decides if ErrCode becomes -1 and if the failed rows are appended to ErrMsg.
            StringBuilder err = new StringBuilder();  // 错误信息
            DbCommand queryCustomerCommand;       // CRM客户物料查询命令
            DbCommand queryErpCustCommand;         // 辉煌客户物料查询命令
            DbCommand queryEtLinkManCommand;      // ECT客户联系人信息查询命令
            DbCommand insertErpCustomerCommand;   // 辉煌客户物料插入命令
            DbCommand updateErpCustommerCommand;  // 辉煌客户物料更新命令

            DbCommand queryFxErpCustCommand;         // CRM联系人查询命令

            DbCommand insertErpProductCommand;    // 辉煌产品插入命令
            DbCommand updateErpProductCommand;    // 辉煌产品更新命令
            DbCommand updateCRMProdCommand;      // CRM商品更新命令
            DbCommand queryCRMProdCommand;       // CRM商品检索命令
            // Each branch reuses this variable for a different lookup. When pulling customers or
            // commodities it finds the CRM row by name. When pushing commodities it finds the ERP
            // product by name or code.
            DbCommand queryErpCommand; // 辉煌客户物料查询命令

            DataSet ds;              // CRM产品客户数据集
            DataSet dsErp;          //  ERP数据集
            DataSet dsLinkMan;     //  ECT联系人
            // Holds the RETURN status of the stored procedure that ran last. Every check below
            // treats 0 as success. Some branches give -1124, -102 or -101 their own message; any
            // other non-zero value is logged with the row name only.
            int returnValue;
            // Fills the {0} placeholder in the final error message, so every branch sets it before
            // it can add to err. The default case leaves it empty. Its messages have no
            // placeholder, so this does no harm there.
            string ObjectName = string.Empty;

            // Lower-casing makes the kind match regardless of case, so "Interunit" and "INTERUNIT"
            // reach the same case. A null strObject throws here, before any database is touched.
            string typeid = strObject.ToLower();

            switch (typeid)
            {
                // Customer sync for a whole class. When pushing, crmTypeid is a CRM_InterunitStyle
                // TypeID and erpTypeid is the btype node that new customers are created under.
                // When pulling, erpTypeid is a btype ID prefix and crmTypeid becomes the style of
                // newly created CRM customers.
                case "interunit":
                    ObjectName = "客户";
                    if (Direction == 0)  // 从CRM到辉煌版本 选片节点为所对应的ERP的分类
                    {
                        // The CASE makes audit optional per style. If the style's IsAudit is 0,
                        // every customer of the style counts; otherwise a customer counts only
                        // when its own IsAudit is 1. The updateTime test picks rows that were
                        // never synced or were edited after the last sync. Example: ModifyDate
                        // 10:00 with updateTime null is picked. After a successful push,
                        // updateTime becomes the push time, say 10:05, and the row is skipped
                        // until an edit moves ModifyDate past 10:05.
                        queryCustomerCommand = db.GetSqlStringCommand("SELECT a.TypeID,a.SerialNumber,a.CreateDate,a.Telephone,a.Fax,a.Email,a.Description,a.Field1,a.Field5,a.Field2,a.Field3,a.Field4,a.Field6,a.Name\r\n                                                            FROM    CRM_Interunit AS a INNER JOIN dbo.CRM_InterunitStyle AS b ON a.Style = b.TypeID\r\n                                                            WHERE  (CASE b.IsAudit WHEN 0 THEN 1 ELSE a.IsAudit END) = 1 AND a.IsDeleted = 0 AND a.Style = @Style AND ( a.updateTime IS NULL OR a.updateTime < a.ModifyDate )\r\n                                                            ");
                        db.AddInParameter(queryCustomerCommand, "Style", DbType.AnsiString, crmTypeid);
                        // The whole selection is loaded into memory before any ERP call. Stamping
                        // rows during the loop therefore does not change which rows this run
                        // handles.
                        ds = db.ExecuteDataSet(queryCustomerCommand);
                        // An empty selection ends the call here with ErrCode 0 and this message,
                        // before the ERP is contacted. The return also skips the final formatting,
                        // which this message does not need because it has no {0}.
                        if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                        {
                            ErrMsg = "指定的客户主分类下没有客户数据需要同步！";
                            ErrCode = 0;
                            return;
                        }
                        // Returns one contact per customer. Rows with the highest DefaultLinkMan
                        // value come first, so a contact marked as default wins over the others.
                        // Only a newly inserted ERP customer receives this name as Person.
                        queryEtLinkManCommand = db.GetSqlStringCommand(@"SELECT top 1 Name, Sex, BirthDay, Job, OfficePhone, Fax, OfficeEMail, PersonEMail, 
                                                                MailAddress, Address, PostalCode, HomePhone, Description, DefaultLinkMan,MobilePhone
                                                                FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID order by DefaultLinkMan desc ");
                        // Only the parameter slot is created here. The loop sets a new customer
                        // TypeID before each execution.
                        db.AddInParameter(queryEtLinkManCommand, "InterunitTypeID", DbType.AnsiString);

                        // Marks a CRM customer as synced. It runs only after the ERP procedure
                        // returned 0. A failed row keeps its old updateTime and is selected again
                        // on the next run.
                        DbCommand updateEtInterunitCommand = db.GetSqlStringCommand("update CRM_Interunit set updateTime=getdate() where typeid=@TypeID");
                        db.AddInParameter(updateEtInterunitCommand, "TypeID", DbType.AnsiString);

                        // The versions in this list name the btype key btypeId; every other
                        // version names it typeId. Copies of this list below also decide which
                        // extra parameters the insert and update procedures receive, so adding a
                        // version means changing every copy, including those in the
                        // single-customer case.
                        if (hhver == HHVer.HHII || hhver == HHVer.HH366 || hhver == HHVer.GRASP2HHJ1022520 || hhver == HHVer.GRASP2HHJ1030314 || hhver == HHVer.GRASP2HH1030314 || hhver == HHVer.GRASP2HHJ1050162 || hhver == HHVer.GRASP2HH1050162 || hhver == HHVer.GRASP2HHJ1060086 || hhver == HHVer.GRASP2HH1060086 || hhver == HHVer.GRASP2HHJ1061089 || hhver == HHVer.GRASP2HHJ1110003)
                        {
                            queryErpCustCommand = erpdb.GetSqlStringCommand("select 1 from btype where btypeId=@typeId and deleted=0");
                        }
                        else
                        {
                            queryErpCustCommand = erpdb.GetSqlStringCommand("select 1 from btype where typeId=@typeId and deleted=0");
                        }
                        // erpTypeid must be an undeleted btype row. If not, the call stops with
                        // ErrCode -1 before any customer is pushed, so nothing is written to
                        // either side.
                        erpdb.AddInParameter(queryErpCustCommand, "typeId", DbType.AnsiString, erpTypeid);
                        dsErp = erpdb.ExecuteDataSet(queryErpCustCommand);
                        if (dsErp == null || dsErp.Tables.Count == 0 || dsErp.Tables[0].Rows.Count == 0)
                        {
                            ErrMsg = "指定的辉煌版客户节点不存在！";
                            ErrCode = -1;
                            return;
                        }

                        // Chooses the query that finds an existing ERP customer by full name,
                        // keeping only the first match. The nine GRASP2 versions alias their
                        // b-prefixed columns back to plain names (typeId, usercode, fullName,
                        // Name, namePy), so the update code can read one set of names; their query
                        // has no PriceType column. Every other version, including HHII and HH366
                        // in this case, reads the plain columns and PriceType.
                        switch (hhver)
                        {
                            case HHVer.GRASP2HHJ1022520:
                            case HHVer.GRASP2HHJ1030314:
                            case HHVer.GRASP2HH1030314:
                            case HHVer.GRASP2HHJ1050162:
                            case HHVer.GRASP2HH1050162:
                            case HHVer.GRASP2HHJ1060086:
                            case HHVer.GRASP2HH1060086:
                            case HHVer.GRASP2HHJ1061089:
                            case HHVer.GRASP2HHJ1110003:
                                queryCustomerCommand = erpdb.GetSqlStringCommand(@"SELECT top 1 [btypeId] as typeId, [parid], [leveal], [soncount], [bsonnum] as sonNum, [bUserCode] as usercode, [bFullName] as fullName,[bName] as Name, [Area], [TelAndAddress], [PostCode], [Person],[TaxNumber], [BankAndAcount], [bComment] as comment, [ARTotal],[APTotal], [ARTotal00], [APTotal00], [deleted], [bNamepy] as namePy, [bRec] as rec, [ParRec], [R_WARNUP], [P_WARNUP], [AreaTypeID],[Fax], [SKQX], [ROWINDEX], [ChangeDay], [ChangeRate], [EMail], [isStop],[BankAccounts], [YRTotal],[YPTotal], [YRTotal00], [YPTotal00] from btype where deleted=0 and bFullname=@Fullname");
                                break;
                            case HHVer.GRASP2HHJ1022521:
                            default:
                                queryCustomerCommand = erpdb.GetSqlStringCommand(@"SELECT top 1 [typeId], [parid], [leveal], [soncount], [sonnum], [UserCode], [FullName],[Name], [Area], [TelAndAddress], [PostCode], [Person],[TaxNumber], [BankAndAcount], [Comment], [ARTotal],[APTotal], [ARTotal00], [APTotal00], [deleted], [Namepy], [Rec], [ParRec], [R_WARNUP], [P_WARNUP], [AreaTypeID],[Fax], [SKQX], [ROWINDEX], [ChangeDay], [ChangeRate], [PriceType], [EMail], [isStop],[BankAccounts], [YRTotal],[YPTotal], [YRTotal00], [YPTotal00] from btype where deleted=0 and Fullname=@Fullname");
                                break;
                        }                        
                        // Only the slot is created here. The loop sets the CRM customer name
                        // before each lookup.
                        erpdb.AddInParameter(queryCustomerCommand, "Fullname", DbType.AnsiString);

                        // Insert procedure for new ERP customers. Parameters without a value here
                        // (FullName, UserCode, Address, Tel, FaxNo, PostCode, Person, Bank,
                        // BankAccounts, TaxNo and Comment) are filled for each row. The others
                        // keep the fixed start values given below for every inserted customer.
                        insertErpCustomerCommand = erpdb.GetStoredProcCommand("p_hh_BasicInsertB");
                        // ReturnValue receives the RETURN status of the procedure. It is read
                        // after each ExecuteNonQuery and is the only thing that tells success (0)
                        // from failure on this side.
                        erpdb.AddParameter(insertErpCustomerCommand, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Default, DBNull.Value);
                        // Parid is fixed to erpTypeid for the whole call, so every customer
                        // created here becomes a child of the node checked above.
                        erpdb.AddInParameter(insertErpCustomerCommand, "Parid", DbType.AnsiString, erpTypeid);
                        erpdb.AddInParameter(insertErpCustomerCommand, "FullName", DbType.AnsiString);
                        erpdb.AddInParameter(insertErpCustomerCommand, "UserCode", DbType.AnsiString);
                        // Name and NamePy go in empty on insert. The ERP's values for them are
                        // carried over unchanged when an existing customer is updated.
                        erpdb.AddInParameter(insertErpCustomerCommand, "Name", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(insertErpCustomerCommand, "NamePy", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(insertErpCustomerCommand, "Address", DbType.AnsiString);
                        erpdb.AddInParameter(insertErpCustomerCommand, "Tel", DbType.AnsiString);

                        // The procedure for these versions takes four more text inputs, sent
                        // empty, and an errorValue output of up to 150 characters. Other versions
                        // get neither. The list must match the procedure signature on the ERP
                        // side, or the call fails for every row.
                        if (hhver == HHVer.HH366 || hhver == HHVer.HHII || hhver == HHVer.GRASP2HHJ1022520 || hhver == HHVer.GRASP2HHJ1030314 || hhver == HHVer.GRASP2HH1030314 || hhver == HHVer.GRASP2HHJ1050162 || hhver == HHVer.GRASP2HH1050162 || hhver == HHVer.GRASP2HHJ1060086 || hhver == HHVer.GRASP2HH1060086 || hhver == HHVer.GRASP2HHJ1061089 || hhver == HHVer.GRASP2HHJ1110003)
                        {
                            erpdb.AddInParameter(insertErpCustomerCommand, "Tel2", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(insertErpCustomerCommand, "moPhone", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(insertErpCustomerCommand, "Person2", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(insertErpCustomerCommand, "defInput", DbType.AnsiString, string.Empty);
                            erpdb.AddOutParameter(insertErpCustomerCommand, "errorValue", DbType.AnsiString, 150);
                        }
                        erpdb.AddInParameter(insertErpCustomerCommand, "FaxNo", DbType.AnsiString);
                        erpdb.AddInParameter(insertErpCustomerCommand, "PostCode", DbType.AnsiString);
                        erpdb.AddInParameter(insertErpCustomerCommand, "Person", DbType.AnsiString);
                        erpdb.AddInParameter(insertErpCustomerCommand, "Bank", DbType.AnsiString);
                        erpdb.AddInParameter(insertErpCustomerCommand, "BankAccounts", DbType.AnsiString);
                        erpdb.AddInParameter(insertErpCustomerCommand, "TaxNo", DbType.AnsiString);
                        // New customers start with zero opening totals and warning limits,
                        // ChangeDay "0" and ChangeRate "100". None of these values comes from the
                        // CRM.
                        erpdb.AddInParameter(insertErpCustomerCommand, "Artotal00", DbType.AnsiString, "0");
                        erpdb.AddInParameter(insertErpCustomerCommand, "Aptotal00", DbType.AnsiString, "0");
                        erpdb.AddInParameter(insertErpCustomerCommand, "YRTotal00", DbType.AnsiString, "0");
                        erpdb.AddInParameter(insertErpCustomerCommand, "YPTotal00", DbType.AnsiString, "0");
                        erpdb.AddInParameter(insertErpCustomerCommand, "AreaTypeId", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(insertErpCustomerCommand, "ArUp", DbType.AnsiString, "0");
                        erpdb.AddInParameter(insertErpCustomerCommand, "ApUp", DbType.AnsiString, "0");
                        // skqx, PriceType and Isstop start at 0 for each new customer. These
                        // values are passed as Int32, while most other inputs are text.
                        erpdb.AddInParameter(insertErpCustomerCommand, "skqx", DbType.Int32, 0);
                        erpdb.AddInParameter(insertErpCustomerCommand, "Comment", DbType.AnsiString);
                        erpdb.AddInParameter(insertErpCustomerCommand, "ChangeDay", DbType.AnsiString, "0");
                        erpdb.AddInParameter(insertErpCustomerCommand, "ChangeRate", DbType.AnsiString, "100");
                        erpdb.AddInParameter(insertErpCustomerCommand, "EMail", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(insertErpCustomerCommand, "PriceType", DbType.Int32, 0);
                        erpdb.AddInParameter(insertErpCustomerCommand, "Isstop", DbType.Int32, 0);
                        // RltTypeID is an output of up to 25 characters meant for the new ERP ID.
                        // Success is still judged by ReturnValue alone.
                        erpdb.AddOutParameter(insertErpCustomerCommand, "RltTypeID", DbType.AnsiString, 25);
                        // Only these four versions take the extra gatherBtypeid input. It is sent
                        // empty, and the same four versions get it on the update below.
                        if (hhver == HHVer.GRASP2HHJ1060086 || hhver == HHVer.GRASP2HH1060086 || hhver == HHVer.GRASP2HHJ1061089 || hhver == HHVer.GRASP2HHJ1110003)
                        {
                            erpdb.AddInParameter(insertErpCustomerCommand, "gatherBtypeid", DbType.AnsiString, "");
                        }
                        // The update procedure receives a full customer record. ERP-owned values
                        // are read back from the matched ERP row, and only contact-type data comes
                        // from the CRM, so a push does not reset balances or settings.
                        updateErpCustommerCommand = erpdb.GetStoredProcCommand("p_hh_BasicUpdateB");  // 更新ERP客户资料，字段类型匹配交给ERP数据库进行判断
                        erpdb.AddParameter(updateErpCustommerCommand, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Default, DBNull.Value);
                        erpdb.AddInParameter(updateErpCustommerCommand, "typeId", DbType.AnsiString);
                        erpdb.AddInParameter(updateErpCustommerCommand, "FullName", DbType.AnsiString);
                        // This UserCode default does not reach the ERP. Before each call it is
                        // replaced by the matched row's own code.
                        erpdb.AddInParameter(updateErpCustommerCommand, "UserCode", DbType.AnsiString, new Guid());
                        erpdb.AddInParameter(updateErpCustommerCommand, "Name", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(updateErpCustommerCommand, "NamePy", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(updateErpCustommerCommand, "Address", DbType.AnsiString);
                        erpdb.AddInParameter(updateErpCustommerCommand, "Tel", DbType.AnsiString);
                        // Same version list as the insert. The update gets the same four empty
                        // extras but no errorValue output.
                        if (hhver == HHVer.HH366 || hhver == HHVer.HHII || hhver == HHVer.GRASP2HHJ1022520 || hhver == HHVer.GRASP2HHJ1030314 || hhver == HHVer.GRASP2HH1030314 || hhver == HHVer.GRASP2HHJ1050162 || hhver == HHVer.GRASP2HH1050162 || hhver == HHVer.GRASP2HHJ1060086 || hhver == HHVer.GRASP2HH1060086 || hhver == HHVer.GRASP2HHJ1061089 || hhver == HHVer.GRASP2HHJ1110003)
                        {
                            erpdb.AddInParameter(updateErpCustommerCommand, "Tel2", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(updateErpCustommerCommand, "moPhone", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(updateErpCustommerCommand, "Person2", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(updateErpCustommerCommand, "defInput", DbType.AnsiString, string.Empty);
                        }
                        erpdb.AddInParameter(updateErpCustommerCommand, "FaxNo", DbType.AnsiString);
                        erpdb.AddInParameter(updateErpCustommerCommand, "PostCode", DbType.AnsiString);
                        erpdb.AddInParameter(updateErpCustommerCommand, "Person", DbType.AnsiString);
                        erpdb.AddInParameter(updateErpCustommerCommand, "Bank", DbType.AnsiString);
                        erpdb.AddInParameter(updateErpCustommerCommand, "BankAccounts", DbType.AnsiString);
                        erpdb.AddInParameter(updateErpCustommerCommand, "TaxNo", DbType.AnsiString);
                        erpdb.AddInParameter(updateErpCustommerCommand, "Artotal00", DbType.AnsiString);
                        erpdb.AddInParameter(updateErpCustommerCommand, "Aptotal00", DbType.AnsiString);
                        erpdb.AddInParameter(updateErpCustommerCommand, "YRTotal00", DbType.AnsiString);
                        erpdb.AddInParameter(updateErpCustommerCommand, "YPTotal00", DbType.AnsiString);
                        erpdb.AddInParameter(updateErpCustommerCommand, "AreaTypeId", DbType.AnsiString);
                        erpdb.AddInParameter(updateErpCustommerCommand, "ArUp", DbType.AnsiString);
                        erpdb.AddInParameter(updateErpCustommerCommand, "ApUp", DbType.AnsiString);
                        erpdb.AddInParameter(updateErpCustommerCommand, "skqx", DbType.Int32);
                        erpdb.AddInParameter(updateErpCustommerCommand, "Comment", DbType.AnsiString);
                        erpdb.AddInParameter(updateErpCustommerCommand, "ChangeDay", DbType.AnsiString);
                        erpdb.AddInParameter(updateErpCustommerCommand, "ChangeRate", DbType.AnsiString);
                        erpdb.AddInParameter(updateErpCustommerCommand, "EMail", DbType.AnsiString);
                        erpdb.AddInParameter(updateErpCustommerCommand, "PriceType", DbType.Int32);
                        erpdb.AddInParameter(updateErpCustommerCommand, "Isstop", DbType.Int32, 0);
                        if (hhver == HHVer.GRASP2HHJ1060086 || hhver == HHVer.GRASP2HH1060086 || hhver == HHVer.GRASP2HHJ1061089 || hhver == HHVer.GRASP2HHJ1110003)
                        {
                            erpdb.AddInParameter(updateErpCustommerCommand, "gatherBtypeid", DbType.AnsiString, "");
                        }
                        // For each CRM customer: find its preferred contact, look up an ERP
                        // customer with the same full name, then insert or update. Each branch
                        // wraps its ERP call in its own try/catch, so an error is logged and the
                        // loop moves on to the next customer.
                        foreach (DataRow DataRow in ds.Tables[0].Rows)  // CRM到ERP
                        {
                            // The contact query runs once per customer, keyed by that customer's
                            // CRM TypeID.
                            db.SetParameterValue(queryEtLinkManCommand, "InterunitTypeID", DataRow["TypeID"]);
                            dsLinkMan = db.ExecuteDataSet(queryEtLinkManCommand);
                            object linkMan;
                            // A customer without any CRM contact sends an empty Person.
                            if (dsLinkMan != null && dsLinkMan.Tables.Count > 0 && dsLinkMan.Tables[0].Rows.Count != 0)
                            {
                                DataRow drLinkMan = dsLinkMan.Tables[0].Rows[0];
                                // The contact name is passed through FunCommon.GetByteString with
                                // a limit of 50, the same limit used here for fax, postcode and
                                // bank fields.
                                linkMan = FunCommon.GetByteString(drLinkMan["name"], 50);
                            }
                            else
                            {
                                linkMan = string.Empty;
                            }

                            // Matching is by name alone. If the CRM name was edited since the last
                            // push, the old ERP customer is not found and a new one is inserted
                            // beside it.
                            erpdb.SetParameterValue(queryCustomerCommand, "Fullname", DataRow["name"]);
                            dsErp = erpdb.ExecuteDataSet(queryCustomerCommand);
                            // No ERP customer with this name: create one under erpTypeid from the
                            // CRM values.
                            if (dsErp.Tables[0].Rows.Count == 0)
                            {                                
                                // CRM SerialNumber becomes the ERP user code (limit 26), Name
                                // becomes the full name (limit 200) and Telephone becomes Tel
                                // (limit 66). Field5, Field6, Field2 and Field3 go to postcode,
                                // bank, bank accounts and tax number. The pull branch reads
                                // PostCode, BankAndAcount, BankAccounts and TaxNumber back into
                                // Field5, Field6, Field2 and Field3.
                                erpdb.SetParameterValue(insertErpCustomerCommand, "UserCode", FunCommon.GetByteString(DataRow["SerialNumber"], 26));
                                erpdb.SetParameterValue(insertErpCustomerCommand, "FullName", FunCommon.GetByteString(DataRow["Name"], 200));
                                // A database null in Field1 comes back as DBNull, whose ToString
                                // is empty, so the address is sent as "". Field1 is not
                                // length-limited on this path.
                                erpdb.SetParameterValue(insertErpCustomerCommand, "Address", DataRow["Field1"] == null ? "" : DataRow["Field1"].ToString());
                                erpdb.SetParameterValue(insertErpCustomerCommand, "Tel", FunCommon.GetByteString(DataRow["TelePhone"], 66));
                                erpdb.SetParameterValue(insertErpCustomerCommand, "FaxNo", FunCommon.GetByteString(DataRow["Fax"], 50));
                                erpdb.SetParameterValue(insertErpCustomerCommand, "PostCode", FunCommon.GetByteString(DataRow["Field5"], 50));
                                erpdb.SetParameterValue(insertErpCustomerCommand, "Person", linkMan);

                                erpdb.SetParameterValue(insertErpCustomerCommand, "Comment", FunCommon.GetByteString(DataRow["Description"], 1000));
                                // Empty e-mail text is sent as string.Empty. Any other value is
                                // sent as the raw column value.
                                erpdb.SetParameterValue(insertErpCustomerCommand, "Email", DataRow["Email"].ToString().Length == 0 ? string.Empty : DataRow["Email"]);
                                erpdb.SetParameterValue(insertErpCustomerCommand, "Bank", FunCommon.GetByteString(DataRow["Field6"], 50));
                                erpdb.SetParameterValue(insertErpCustomerCommand, "BankAccounts", FunCommon.GetByteString(DataRow["Field2"], 50));
                                erpdb.SetParameterValue(insertErpCustomerCommand, "TaxNo", FunCommon.GetByteString(DataRow["Field3"], 50));
                                try
                                {
                                    // ExecuteNonQuery fills the return and output parameters.
                                    // ReturnValue is read from the same command right after.
                                    erpdb.ExecuteNonQuery(insertErpCustomerCommand);
                                    returnValue = Convert.ToInt32(erpdb.GetParameterValue(insertErpCustomerCommand, "ReturnValue"));
                                    // Any non-zero status logs only the bracketed name. A zero
                                    // status stamps updateTime, so the customer is not pushed
                                    // again until it is edited.
                                    if (returnValue != 0)
                                    {
                                        err.AppendLine(string.Format("【{0}】", DataRow["name"].ToString()));
                                    }
                                    else
                                    {
                                        db.SetParameterValue(updateEtInterunitCommand, "TypeID", DataRow["TypeID"]);
                                        db.ExecuteNonQuery(updateEtInterunitCommand);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // An exception from the ERP insert or from the CRM stamp is
                                    // logged with its message. If the insert worked but the stamp
                                    // failed, the next run selects the customer again, finds it by
                                    // name in the ERP and takes the update path.
                                    err.AppendLine(string.Format("从CRM到辉煌同步客户【{0}】发生错误：{1}！", DataRow["name"].ToString(), ex.Message));
                                }
                            }
                            else
                            {
                                // drErp is the first ERP row with the same full name. Its
                                // ERP-owned columns are copied into the update below.
                                DataRow drErp = dsErp.Tables[0].Rows[0];
                                // On update the ERP keeps its own contact. Person comes from the
                                // ERP row, so the CRM contact looked up above is used only for
                                // inserts.
                                linkMan = drErp["person"];
                                // If the result has no TypeID column, the indexer throws and an
                                // empty key is sent instead. The aliases in the GRASP2 query keep
                                // the column present for those versions.
                                try
                                {
                                    erpdb.SetParameterValue(updateErpCustommerCommand, "TypeID", drErp["TypeID"]);
                                }
                                catch (Exception)
                                {
                                    erpdb.SetParameterValue(updateErpCustommerCommand, "TypeID", string.Empty);
                                }
                                
                                // Full name, user code, Name and NamePy are sent as the ERP
                                // already has them. Only the contact-type fields below are
                                // overwritten from the CRM.
                                erpdb.SetParameterValue(updateErpCustommerCommand, "FullName", drErp["FullName"]);
                                erpdb.SetParameterValue(updateErpCustommerCommand, "UserCode", drErp["UserCode"]);
                                erpdb.SetParameterValue(updateErpCustommerCommand, "Name", drErp["Name"]);
                                erpdb.SetParameterValue(updateErpCustommerCommand, "NamePy", drErp["NamePy"]);

                                // Here Address takes Field1 as it is, with no length limit and no
                                // DBNull-to-empty conversion as in the insert path.
                                erpdb.SetParameterValue(updateErpCustommerCommand, "Address", DataRow["Field1"]);
                                erpdb.SetParameterValue(updateErpCustommerCommand, "Tel", FunCommon.GetByteString(DataRow["TelePhone"], 66));
                                erpdb.SetParameterValue(updateErpCustommerCommand, "FaxNo", FunCommon.GetByteString(DataRow["Fax"], 50));
                                erpdb.SetParameterValue(updateErpCustommerCommand, "PostCode", FunCommon.GetByteString(DataRow["Field5"], 50));
                                erpdb.SetParameterValue(updateErpCustommerCommand, "Person", linkMan);

                                erpdb.SetParameterValue(updateErpCustommerCommand, "Bank", FunCommon.GetByteString(DataRow["Field6"], 50));
                                erpdb.SetParameterValue(updateErpCustommerCommand, "BankAccounts", FunCommon.GetByteString(DataRow["Field2"], 50));
                                erpdb.SetParameterValue(updateErpCustommerCommand, "TaxNo", FunCommon.GetByteString(DataRow["Field3"], 50));
                                // Opening totals, area, warning limits (R_WarnUp into ArUp,
                                // P_WarnUp into ApUp), skqx, ChangeDay and ChangeRate are read
                                // from the ERP row and sent back unchanged, so this update leaves
                                // them as they were.
                                erpdb.SetParameterValue(updateErpCustommerCommand, "Artotal00", drErp["Artotal00"]);
                                erpdb.SetParameterValue(updateErpCustommerCommand, "Aptotal00", drErp["Aptotal00"]);
                                erpdb.SetParameterValue(updateErpCustommerCommand, "YRTotal00", drErp["YRTotal00"]);
                                erpdb.SetParameterValue(updateErpCustommerCommand, "YPTotal00", drErp["YPTotal00"]);
                                erpdb.SetParameterValue(updateErpCustommerCommand, "AreaTypeId", drErp["AreaTypeId"]);
                                erpdb.SetParameterValue(updateErpCustommerCommand, "ArUp", drErp["R_WarnUp"]);
                                erpdb.SetParameterValue(updateErpCustommerCommand, "ApUp", drErp["P_WarnUp"]);
                                erpdb.SetParameterValue(updateErpCustommerCommand, "skqx", drErp["skqx"]);

                                erpdb.SetParameterValue(updateErpCustommerCommand, "Comment", FunCommon.GetByteString(DataRow["Description"], 1000));
                                erpdb.SetParameterValue(updateErpCustommerCommand, "ChangeDay", drErp["ChangeDay"]);
                                erpdb.SetParameterValue(updateErpCustommerCommand, "ChangeRate", drErp["ChangeRate"]);
                                // As on insert, empty e-mail text becomes string.Empty; otherwise
                                // the raw CRM value is sent.
                                erpdb.SetParameterValue(updateErpCustommerCommand, "EMail", DataRow["EMail"].ToString().Length > 0 ? DataRow["EMail"] : string.Empty);
                                // The GRASP2 queries return no PriceType column, so the indexer
                                // throws for those versions and PriceType 0 is sent. Other
                                // versions send their stored value.
                                try
                                {
                                    erpdb.SetParameterValue(updateErpCustommerCommand, "PriceType", drErp["PriceType"]);
                                }
                                catch
                                {
                                    erpdb.SetParameterValue(updateErpCustommerCommand, "PriceType", 0);
                                }
                                erpdb.SetParameterValue(updateErpCustommerCommand, "IsStop", drErp["IsStop"]);
                                try
                                {
                                    // The status decides the outcome. -1124 logs the ERP user code
                                    // as a duplicate. Any other non-zero value logs only the name.
                                    // Zero stamps the CRM row as synced.
                                    erpdb.ExecuteNonQuery(updateErpCustommerCommand);
                                    returnValue = Convert.ToInt32(erpdb.GetParameterValue(updateErpCustommerCommand, "ReturnValue"));
                                    if (returnValue == -1124)  // 操作失败，返回-1124
                                    {
                                        err.AppendLine(string.Format("【{0}】，客户编号【{1}】重复", DataRow["name"].ToString(), drErp["UserCode"]));
                                    }
                                    else if (returnValue != 0)
                                    {
                                        err.AppendLine(string.Format("【{0}】", DataRow["name"].ToString()));
                                    }
                                    else
                                    {
                                        // The CRM row is stamped only after a zero status, as in
                                        // the insert path. A rejected update is retried on the
                                        // next run.
                                        db.SetParameterValue(updateEtInterunitCommand, "TypeID", DataRow["TypeID"]);
                                        db.ExecuteNonQuery(updateEtInterunitCommand);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    err.AppendLine(string.Format("从CRM到辉煌同步客户【{0}】发生错误：{1}！", DataRow["name"].ToString(), ex.Message));
                                }
                            }
                        }
                        break;
                    }
                    else if (Direction == 1)  //  从辉煌到CRM 数据传输  // 0（CRM->HHII）1（HHII->CRM）
                    {
                        // bt is one of two fixed literals joined into the SQL text. erpTypeid
                        // itself is always bound as a parameter and never joined into the string.
                        string bt = " deleted =0 and  bTypeid like @Typeid";
                        // "00000" selects every btype row but keeps the deleted filter. The
                        // parameter added below is then unused by the SQL.
                        if (erpTypeid == "00000")
                        {
                            bt = " deleted =0";
                        }
                        // HHII and HH366 read b-prefixed columns aliased to plain names, including
                        // PriceType. The GRASP2 versions below read the same columns without
                        // PriceType, and any other version reads plain columns. Each query keeps
                        // only rows with no children (bsonnum or sonnum = 0) and also returns
                        // moPhone, linker and linkerTel for the contacts.
                        if(hhver ==HHVer.HHII || hhver ==HHVer.HH366){
                             queryErpCustCommand = erpdb.GetSqlStringCommand(@"SELECT [btypeId] as typeId, [parid], [leveal], [soncount], [bsonnum] as sonNum, [bUserCode] as userCode, [bFullName]  as fullName, 
                                [bName] as name, [Area], [TelAndAddress], [PostCode], [Person], [TaxNumber], [BankAndAcount], [bComment] as comment, [ARTotal], [APTotal],
                                [ARTotal00], [APTotal00], [deleted], [bNamepy] as namePy, [bRec] as rec, [ParRec], [R_WARNUP],[P_WARNUP], [AreaTypeID], [Fax], [SKQX], 
                                [ROWINDEX], [ChangeDay], [ChangeRate], [PriceType], [EMail], [isStop], [BankAccounts], [YRTotal],[YPTotal], [YRTotal00], 
                                [moPhone],[linker],[linkerTel],
                                [YPTotal00] FROM [btype] where " + bt+ " and bsonnum=0");
                        }
                        else  if (hhver == HHVer.GRASP2HHJ1022520 || hhver ==HHVer.GRASP2HHJ1030314 || hhver ==HHVer.GRASP2HH1030314 || hhver ==HHVer.GRASP2HHJ1050162 || hhver ==HHVer.GRASP2HH1050162
                            || hhver ==HHVer.GRASP2HHJ1060086 || hhver ==HHVer.GRASP2HH1060086 || hhver ==HHVer.GRASP2HHJ1061089 || hhver ==HHVer.GRASP2HHJ1110003)
                        {
                            queryErpCustCommand = erpdb.GetSqlStringCommand(@"SELECT [btypeId] as typeId, [parid], [leveal], [soncount], [bsonnum] as sonNum, [bUserCode] as userCode, [bFullName]  as fullName, 
                                [bName] as name, [Area], [TelAndAddress], [PostCode], [Person], [TaxNumber], [BankAndAcount], [bComment] as comment, [ARTotal], [APTotal],
                                [ARTotal00], [APTotal00], [deleted], [bNamepy] as namePy, [bRec] as rec, [ParRec], [R_WARNUP],[P_WARNUP], [AreaTypeID], [Fax], [SKQX], 
                                [ROWINDEX], [ChangeDay], [ChangeRate], [EMail], [isStop], [BankAccounts], [YRTotal],[YPTotal], [YRTotal00], 
                                [moPhone],[linker],[linkerTel],
                                [YPTotal00] FROM [btype] where " + bt + " and bsonnum=0");
                        }
                        else
                        {
                             // This query has its own fixed filter instead of bt. For these
                             // versions the prefix filter applies even when erpTypeid is "00000",
                             // which becomes the pattern "00000%".
                             queryErpCustCommand = erpdb.GetSqlStringCommand(@"SELECT [typeId], [parid], [leveal], [soncount], [sonnum], [UserCode], [FullName], 
                                [Name], [Area], [TelAndAddress], [PostCode], [Person], [TaxNumber], [BankAndAcount], [Comment], [ARTotal], [APTotal],
                                [ARTotal00], [APTotal00], [deleted], [Namepy], [Rec], [ParRec], [R_WARNUP],[P_WARNUP], [AreaTypeID], [Fax], [SKQX], 
                                [ROWINDEX], [ChangeDay], [ChangeRate], [PriceType], [EMail], [isStop], [BankAccounts], [YRTotal],[YPTotal], [YRTotal00], 
                                [moPhone],[linker],[linkerTel],
                                [YPTotal00] FROM [btype] where Typeid like @Typeid and sonnum=0");
                        }
                        // Turns erpTypeid into a prefix pattern. For example "00002" becomes
                        // "00002%", which matches 00002 itself and IDs such as 0000200001. The
                        // son-count filter then keeps only leaves.
                        erpTypeid = erpTypeid + "%";
                        erpdb.AddInParameter(queryErpCustCommand, "typeId", DbType.AnsiString, erpTypeid);
                        // Every matching ERP customer is loaded at once. The loop below then works
                        // only on CRM commands.
                        dsErp = erpdb.ExecuteDataSet(queryErpCustCommand);
                        // No leaf customer under the node ends the call with ErrCode 0 and no CRM
                        // changes.
                        if (dsErp == null || dsErp.Tables.Count == 0 || dsErp.Tables[0].Rows.Count == 0)
                        {
                            ErrMsg = "指定辉煌版点下没有数据！";
                            ErrCode = 0;
                            return;
                        }

                        // Confirms that the target CRM style exists before anything is written.
                        // ExecuteScalar returns null only when no row matches. A style whose
                        // UsetempletID is NULL still passes, because that comes back as DBNull.
                        DbCommand tempCmd = db.GetSqlStringCommand("select UsetempletID from CRM_InterunitStyle where TypeID=@TypeID");
                        db.AddInParameter(tempCmd, "TypeID", DbType.AnsiString, crmTypeid);

                        if (db.ExecuteScalar(tempCmd) == null)
                        {
                            ErrMsg = "指定的crm主分类不存在！";
                            ErrCode = 0;
                            return;
                        }

                        // The first linkman classification by SortOrder becomes Classification1 of
                        // every contact created in this run.
                        object linkManClassID = db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_LinkManClassification1 order by SortOrder asc");
                        // groupID1 to groupID8 are empty strings that fill c1TypeID to c8TypeID of
                        // each new customer. c5TypeID is added without a value.
                        object groupID1 = "";
                        object groupID2 = "";
                        object groupID3 = "";
                        object groupID4 = "";
                        object groupID6 = "";
                        object groupID7 = "";
                        object groupID8 = "";

                        // Existing CRM customers are found by Name equal to the ERP full name. A
                        // hit is updated, a miss is inserted.
                        queryErpCommand = db.GetSqlStringCommand("select typeid from CRM_Interunit where Name=@Name");
                        db.AddInParameter(queryErpCommand, "Name", DbType.AnsiString);
                        // Looks for a contact with a given name under a given CRM customer, so the
                        // update path does not add the same contact twice.
                        queryFxErpCustCommand = db.GetSqlStringCommand("SELECT typeid FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID and name=@name ");
                        db.AddInParameter(queryFxErpCustCommand, "InterunitTypeID", DbType.AnsiString);
                        db.AddInParameter(queryFxErpCustCommand, "name", DbType.AnsiString);

                        // Insert procedure for new CRM customers. Style is crmTypeid and
                        // Department is Dep with range 0. Field4 and Field7 to Field35 are sent
                        // empty. Per row only SerialNumber, Name, Telephone, Fax, Email,
                        // Description and Field1, Field2, Field3, Field5 and Field6 are set.
                        insertErpCustomerCommand = db.GetStoredProcCommand("spCRM_InterunitAdd");
                        db.AddParameter(insertErpCustomerCommand, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Default, DBNull.Value);
                        db.AddInParameter(insertErpCustomerCommand, "chvSerialNumber", DbType.AnsiString);
                        // Creator and manager IDs are the same fixed string for every customer
                        // created by this sync.
                        db.AddInParameter(insertErpCustomerCommand, "chvCreatorTypeID", DbType.AnsiString, "0000000000");
                        db.AddInParameter(insertErpCustomerCommand, "chvName", DbType.AnsiString);
                        db.AddInParameter(insertErpCustomerCommand, "chvTelephone", DbType.AnsiString);
                        db.AddInParameter(insertErpCustomerCommand, "chvFax", DbType.AnsiString);
                        db.AddInParameter(insertErpCustomerCommand, "chvEmail", DbType.AnsiString);
                        db.AddInParameter(insertErpCustomerCommand, "chvDescription", DbType.AnsiString);
                        db.AddInParameter(insertErpCustomerCommand, "chvStyle", DbType.AnsiString, crmTypeid);
                        db.AddInParameter(insertErpCustomerCommand, "c1TypeID", DbType.String, groupID1);
                        db.AddInParameter(insertErpCustomerCommand, "c2TypeID", DbType.String, groupID2);
                        db.AddInParameter(insertErpCustomerCommand, "c3TypeID", DbType.String, groupID3);
                        db.AddInParameter(insertErpCustomerCommand, "c4TypeID", DbType.String, groupID4);
                        db.AddInParameter(insertErpCustomerCommand, "c5TypeID", DbType.String);
                        db.AddInParameter(insertErpCustomerCommand, "c6TypeID", DbType.String, groupID6);
                        db.AddInParameter(insertErpCustomerCommand, "c7TypeID", DbType.String, groupID7);
                        db.AddInParameter(insertErpCustomerCommand, "c8TypeID", DbType.String, groupID8);
                        db.AddInParameter(insertErpCustomerCommand, "numDbl1", DbType.Decimal, 0);
                        db.AddInParameter(insertErpCustomerCommand, "numDbl2", DbType.Decimal, 0);
                        db.AddInParameter(insertErpCustomerCommand, "numDbl3", DbType.Decimal, 0);
                        db.AddInParameter(insertErpCustomerCommand, "numDbl4", DbType.Decimal, 0);
                        db.AddInParameter(insertErpCustomerCommand, "chvField1", DbType.AnsiString);
                        db.AddInParameter(insertErpCustomerCommand, "chvField2", DbType.AnsiString);
                        db.AddInParameter(insertErpCustomerCommand, "chvField3", DbType.AnsiString);
                        db.AddInParameter(insertErpCustomerCommand, "chvField4", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertErpCustomerCommand, "chvField5", DbType.AnsiString);
                        db.AddInParameter(insertErpCustomerCommand, "chvField6", DbType.AnsiString);
                        db.AddInParameter(insertErpCustomerCommand, "chvField7", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertErpCustomerCommand, "chvField8", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertErpCustomerCommand, "chvField9", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertErpCustomerCommand, "chvField10", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertErpCustomerCommand, "chvField11", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertErpCustomerCommand, "chvField12", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertErpCustomerCommand, "chvField13", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertErpCustomerCommand, "chvField14", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertErpCustomerCommand, "chvField15", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertErpCustomerCommand, "chvField16", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertErpCustomerCommand, "chvField17", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertErpCustomerCommand, "chvField18", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertErpCustomerCommand, "chvField19", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertErpCustomerCommand, "chvField20", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertErpCustomerCommand, "chvField21", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertErpCustomerCommand, "chvField22", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertErpCustomerCommand, "chvField23", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertErpCustomerCommand, "chvField24", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertErpCustomerCommand, "chvField25", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertErpCustomerCommand, "chvField26", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertErpCustomerCommand, "chvField27", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertErpCustomerCommand, "chvField28", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertErpCustomerCommand, "chvField29", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertErpCustomerCommand, "chvField30", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertErpCustomerCommand, "chvField31", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertErpCustomerCommand, "chvField32", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertErpCustomerCommand, "chvField33", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertErpCustomerCommand, "chvField34", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertErpCustomerCommand, "chvField35", DbType.AnsiString, string.Empty);
                        // Only the main department gets Dep. The four extra department slots are
                        // empty with range 0.
                        db.AddInParameter(insertErpCustomerCommand, "chvDepartment", DbType.AnsiString, Dep);
                        db.AddInParameter(insertErpCustomerCommand, "intDepartmentRange", DbType.Int32, 0);
                        db.AddInParameter(insertErpCustomerCommand, "chvDepartment1", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertErpCustomerCommand, "intDepartment1Range", DbType.Int32, 0);
                        db.AddInParameter(insertErpCustomerCommand, "chvDepartment2", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertErpCustomerCommand, "intDepartment2Range", DbType.Int32, 0);
                        db.AddInParameter(insertErpCustomerCommand, "chvDepartment3", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertErpCustomerCommand, "intDepartment3Range", DbType.Int32, 0);
                        db.AddInParameter(insertErpCustomerCommand, "chvDepartment4", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertErpCustomerCommand, "intDepartment4Range", DbType.Int32, 0);
                        db.AddInParameter(insertErpCustomerCommand, "chvModifyer", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertErpCustomerCommand, "Classification4Name_DESCRIPTION", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertErpCustomerCommand, "@ManagerTypeID", DbType.String, "0000000000");
                        db.AddInParameter(insertErpCustomerCommand, "@UserTypeID1", DbType.String, "");
                        db.AddInParameter(insertErpCustomerCommand, "@UserTypeID2", DbType.String, "");
                        // The mobile, QQNum, sex, birthday, holiday and coordinate inputs are sent
                        // empty or null, and IsEssenceCRM is false. The pull does not fill these
                        // from the ERP.
                        db.AddInParameter(insertErpCustomerCommand, "@InterunitMobilePhone", DbType.String, "");
                        db.AddInParameter(insertErpCustomerCommand, "@InterunitQQNum", DbType.String, "");
                        db.AddInParameter(insertErpCustomerCommand, "@InterunitSex", DbType.String, "");
                        db.AddInParameter(insertErpCustomerCommand, "@InterunitBirthday", DbType.DateTime, null);
                        db.AddInParameter(insertErpCustomerCommand, "@Holiday1", DbType.DateTime, null);
                        db.AddInParameter(insertErpCustomerCommand, "@Holiday2", DbType.DateTime, null);
                        db.AddInParameter(insertErpCustomerCommand, "@Holiday3", DbType.DateTime, null);
                        db.AddInParameter(insertErpCustomerCommand, "@Holiday4", DbType.DateTime, null);
                        db.AddInParameter(insertErpCustomerCommand, "@Holiday5", DbType.DateTime, null);
                        db.AddInParameter(insertErpCustomerCommand, "@IsEssenceCRM", DbType.Boolean, false);
                        db.AddInParameter(insertErpCustomerCommand, "@Longitude", DbType.Decimal, null);
                        db.AddInParameter(insertErpCustomerCommand, "@Latitude", DbType.Decimal, null);
                        // chvTypeID returns the new CRM customer's TypeID, up to 30 characters. It
                        // is the key the new contacts are attached to.
                        db.AddOutParameter(insertErpCustomerCommand, "chvTypeID", DbType.AnsiString, 30);

                        // Contact insert procedure shared by both paths. Each call sets only the
                        // customer ID, name and mobile phone; every other field keeps its empty
                        // default.
                        DbCommand insertEtLinkManCommand = db.GetStoredProcCommand("spCRM_LinkManAdd");
                        db.AddInParameter(insertEtLinkManCommand, "chvInterunitTypeID", DbType.AnsiString);
                        db.AddInParameter(insertEtLinkManCommand, "chvCreatorTypeID", DbType.AnsiString, "0000000000");
                        db.AddInParameter(insertEtLinkManCommand, "chvName", DbType.AnsiString);
                        db.AddInParameter(insertEtLinkManCommand, "chvSex", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertEtLinkManCommand, "dtmBirthday", DbType.DateTime, "1900-1-1");
                        db.AddInParameter(insertEtLinkManCommand, "chvJob", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertEtLinkManCommand, "chvDepartmentTypeID", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertEtLinkManCommand, "chvDepartment", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertEtLinkManCommand, "chvOfficePhone", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertEtLinkManCommand, "chvFax", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertEtLinkManCommand, "chvOfficeEMail", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertEtLinkManCommand, "chvPersonEMail", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertEtLinkManCommand, "chvMailAddress", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertEtLinkManCommand, "chvAddress", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertEtLinkManCommand, "chvPostalCode", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertEtLinkManCommand, "chvHomePhone", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertEtLinkManCommand, "chvCall", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertEtLinkManCommand, "chvMobilePhone", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertEtLinkManCommand, "chvMimiPhone", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertEtLinkManCommand, "chvDescription", DbType.AnsiString, string.Empty);
                        // chvDefaultLinkMan is 1 for every contact created here. A customer that
                        // gets both Person and linker therefore has two contacts marked as
                        // default.
                        db.AddInParameter(insertEtLinkManCommand, "chvDefaultLinkMan", DbType.Int32, 1);
                        db.AddInParameter(insertEtLinkManCommand, "QQNum", DbType.String, string.Empty);
                        db.AddInParameter(insertEtLinkManCommand, "Instrist", DbType.String, string.Empty);
                        db.AddInParameter(insertEtLinkManCommand, "Hometown", DbType.String, string.Empty);
                        db.AddInParameter(insertEtLinkManCommand, "chvField1", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertEtLinkManCommand, "chvField2", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertEtLinkManCommand, "chvField3", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertEtLinkManCommand, "chvField4", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertEtLinkManCommand, "chvField5", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertEtLinkManCommand, "chvField6", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertEtLinkManCommand, "chvField7", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertEtLinkManCommand, "chvField8", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertEtLinkManCommand, "chvField9", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertEtLinkManCommand, "chvField10", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertEtLinkManCommand, "chvField11", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertEtLinkManCommand, "chvField12", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertEtLinkManCommand, "chvField13", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertEtLinkManCommand, "chvField14", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertEtLinkManCommand, "chvField15", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertEtLinkManCommand, "chvField16", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertEtLinkManCommand, "chvField17", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertEtLinkManCommand, "chvField18", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertEtLinkManCommand, "chvField19", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertEtLinkManCommand, "chvField20", DbType.AnsiString, string.Empty);
                        // isSL is 1 and Classification1 is the first classification for each
                        // contact created here.
                        db.AddInParameter(insertEtLinkManCommand, "isSL", DbType.Int32, 1);
                        db.AddOutParameter(insertEtLinkManCommand, "chvTypeID", DbType.AnsiString, 30);
                        db.AddInParameter(insertEtLinkManCommand, "Classification1", DbType.Int32, linkManClassID);

                        // Overwrites a matched CRM customer's code, name, phone, fax, e-mail,
                        // description and Field1, Field2, Field3, Field5 and Field6, and sets
                        // ModifyDate to now. updateTime is left alone, so the customer then meets
                        // updateTime < ModifyDate and is picked up by the next push of its style,
                        // if it passes the audit test.
                        updateErpCustommerCommand = db.GetSqlStringCommand(@"update crm_interunit set SerialNumber=@chvSerialNumber,[ModifyDate] = GETDATE(),[Name] = @chvName,[Telephone] = @chvTelephone,
                            	                                            [Fax] = @chvFax,
	                                                                        [Email] = @chvEmail,
	                                                                        [Description] = @chvDescription,
	                                                                        [Field1] = @chvField1,
	                                                                        [Field2] = @chvField2,
	                                                                        [Field3] = @chvField3,
	                                                                        [Field5] = @chvField5,
	                                                                        [Field6] = @chvField6 where TypeID=@Typeid");
                        db.AddInParameter(updateErpCustommerCommand, "chvSerialNumber", DbType.AnsiString);
                        db.AddInParameter(updateErpCustommerCommand, "chvName", DbType.AnsiString);
                        db.AddInParameter(updateErpCustommerCommand, "chvTelephone", DbType.AnsiString);
                        db.AddInParameter(updateErpCustommerCommand, "chvFax", DbType.AnsiString);
                        db.AddInParameter(updateErpCustommerCommand, "chvEmail", DbType.AnsiString);
                        db.AddInParameter(updateErpCustommerCommand, "chvDescription", DbType.AnsiString);
                        db.AddInParameter(updateErpCustommerCommand, "chvField1", DbType.AnsiString);
                        db.AddInParameter(updateErpCustommerCommand, "chvField2", DbType.AnsiString);
                        db.AddInParameter(updateErpCustommerCommand, "chvField3", DbType.AnsiString);
                        db.AddInParameter(updateErpCustommerCommand, "chvField5", DbType.AnsiString);
                        db.AddInParameter(updateErpCustommerCommand, "chvField6", DbType.AnsiString);
                        db.AddInParameter(updateErpCustommerCommand, "Typeid", DbType.AnsiString);
                        // For each ERP leaf customer: look up the CRM customer by name, then
                        // insert it with its contacts, or update it and add any contacts it lacks.
                        // One try/catch per row logs a failure and moves on.
                        foreach (DataRow DataRow in dsErp.Tables[0].Rows)
                        {
                            // The lookup uses the FullName column, which the b-prefixed queries
                            // provide through their alias.
                            db.SetParameterValue(queryErpCommand, "Name", DataRow["FullName"]);

                            // ExecuteScalar returns null when no CRM customer has this name. That
                            // null selects the insert path.
                            object crmInterunitID = db.ExecuteScalar(queryErpCommand);
                            try
                            {
                                if (crmInterunitID == null)
                                {
                                    // ERP to CRM mapping: UserCode to SerialNumber, FullName to
                                    // Name, TelAndAddress to Telephone, Comment to Description,
                                    // Area to Field1, BankAccounts to Field2, TaxNumber to Field3,
                                    // PostCode to Field5 and BankAndAcount to Field6.
                                    // Utility.ConvertToStr turns each value into text first.
                                    db.SetParameterValue(insertErpCustomerCommand, "chvSerialNumber", Utility.ConvertToStr(DataRow["UserCode"]));
                                    db.SetParameterValue(insertErpCustomerCommand, "chvName", Utility.ConvertToStr(DataRow["FullName"]));
                                    db.SetParameterValue(insertErpCustomerCommand, "chvTelephone", Utility.ConvertToStr(DataRow["TelAndAddress"]));
                                    db.SetParameterValue(insertErpCustomerCommand, "chvFax", Utility.ConvertToStr(DataRow["Fax"]));
                                    db.SetParameterValue(insertErpCustomerCommand, "chvEmail", Utility.ConvertToStr(DataRow["Email"]));
                                    db.SetParameterValue(insertErpCustomerCommand, "chvDescription", Utility.ConvertToStr(DataRow["Comment"]));
                                    db.SetParameterValue(insertErpCustomerCommand, "chvField1", Utility.ConvertToStr(DataRow["Area"]));
                                    db.SetParameterValue(insertErpCustomerCommand, "chvField2", Utility.ConvertToStr(DataRow["BankAccounts"]));
                                    db.SetParameterValue(insertErpCustomerCommand, "chvField3", Utility.ConvertToStr(DataRow["TaxNumber"]));
                                    db.SetParameterValue(insertErpCustomerCommand, "chvField5", Utility.ConvertToStr(DataRow["PostCode"]));
                                    db.SetParameterValue(insertErpCustomerCommand, "chvField6", Utility.ConvertToStr(DataRow["BankAndAcount"]));
                                    db.ExecuteNonQuery(insertErpCustomerCommand);
                                    // The new TypeID is read before the status check, so the
                                    // contacts below can attach to it.
                                    crmInterunitID = db.GetParameterValue(insertErpCustomerCommand, "chvTypeID");
                                    returnValue = Convert.ToInt32(erpdb.GetParameterValue(insertErpCustomerCommand, "ReturnValue"));
                                    // Per the messages, -102 means the customer already exists and
                                    // -101 means a duplicated code. Any other non-zero status is
                                    // logged as unknown. A rejected customer gets no contacts.
                                    if (returnValue != 0)
                                    {
                                        if (returnValue == -102)
                                        {
                                            err.AppendLine(string.Format("从辉煌到ECT同步客户【{0}】发生错误：该客户已经存在！", Utility.ConvertToStr(DataRow["FullName"])));
                                        }
                                        else if (returnValue == -101)
                                        {
                                            err.AppendLine(string.Format("从辉煌到ECT同步客户【{0}】发生错误：客户编号重复！", Utility.ConvertToStr(DataRow["FullName"])));
                                        }
                                        else
                                        {
                                            err.AppendLine(string.Format("从辉煌到ECT同步客户【{0}】发生错误：未知错误！", Utility.ConvertToStr(DataRow["FullName"])));
                                        }
                                    }
                                    else
                                    {
                                        // A new customer gets up to two contacts: Person with
                                        // moPhone, and linker with linkerTel. Each is added only
                                        // when its name is not empty. Both use the same command,
                                        // so the three changing parameters are set again before
                                        // each call.
                                        if (Utility.ConvertToStr(DataRow["Person"]).Length > 0)
                                        {
                                            db.SetParameterValue(insertEtLinkManCommand, "chvInterunitTypeID", crmInterunitID);
                                            db.SetParameterValue(insertEtLinkManCommand, "chvName", DataRow["Person"]);
                                            db.SetParameterValue(insertEtLinkManCommand, "chvMobilePhone", DataRow["moPhone"]);
                                            db.ExecuteNonQuery(insertEtLinkManCommand);
                                        }
                                        if (Utility.ConvertToStr(DataRow["linker"]).Length > 0)
                                        {
                                            // The linker contact reuses the command just run for
                                            // Person. Setting all three values again keeps
                                            // Person's name and phone from leaking into it.
                                            db.SetParameterValue(insertEtLinkManCommand, "chvInterunitTypeID", crmInterunitID);
                                            db.SetParameterValue(insertEtLinkManCommand, "chvName", DataRow["linker"]);
                                            db.SetParameterValue(insertEtLinkManCommand, "chvMobilePhone", DataRow["linkerTel"]);
                                            db.ExecuteNonQuery(insertEtLinkManCommand);
                                        }
                                    }
                                }
                                else
                                {
                                    // Same field mapping as the insert, applied to the CRM TypeID
                                    // found by name.
                                    db.SetParameterValue(updateErpCustommerCommand, "chvSerialNumber", Utility.ConvertToStr(DataRow["UserCode"]));
                                    db.SetParameterValue(updateErpCustommerCommand, "chvName", Utility.ConvertToStr(DataRow["FullName"]));
                                    db.SetParameterValue(updateErpCustommerCommand, "chvTelephone", Utility.ConvertToStr(DataRow["TelAndAddress"]));
                                    db.SetParameterValue(updateErpCustommerCommand, "chvFax", Utility.ConvertToStr(DataRow["Fax"]));
                                    db.SetParameterValue(updateErpCustommerCommand, "chvEmail", Utility.ConvertToStr(DataRow["Email"]));
                                    db.SetParameterValue(updateErpCustommerCommand, "chvDescription", Utility.ConvertToStr(DataRow["Comment"]));
                                    db.SetParameterValue(updateErpCustommerCommand, "chvField1", Utility.ConvertToStr(DataRow["Area"]));
                                    db.SetParameterValue(updateErpCustommerCommand, "chvField2", Utility.ConvertToStr(DataRow["BankAccounts"]));
                                    db.SetParameterValue(updateErpCustommerCommand, "chvField3", Utility.ConvertToStr(DataRow["TaxNumber"]));
                                    db.SetParameterValue(updateErpCustommerCommand, "chvField5", Utility.ConvertToStr(DataRow["PostCode"]));
                                    db.SetParameterValue(updateErpCustommerCommand, "chvField6", Utility.ConvertToStr(DataRow["BankAndAcount"]));
                                    db.SetParameterValue(updateErpCustommerCommand, "Typeid", crmInterunitID);
                                    // The update runs without a status check. Only an exception
                                    // would log this row.
                                    db.ExecuteNonQuery(updateErpCustommerCommand);

                                    // A contact is added only if no CRM_LinkMan with that name
                                    // exists under the customer. An existing contact's phone is
                                    // not changed.
                                    if (Utility.ConvertToStr(DataRow["Person"]).Length > 0)
                                    {
                                        db.SetParameterValue(queryFxErpCustCommand, "InterunitTypeID", crmInterunitID);
                                        db.SetParameterValue(queryFxErpCustCommand, "name", DataRow["Person"]);
                                        if (db.ExecuteScalar(queryFxErpCustCommand) == null)
                                        {
                                            db.SetParameterValue(insertEtLinkManCommand, "chvInterunitTypeID", crmInterunitID);
                                            db.SetParameterValue(insertEtLinkManCommand, "chvName", DataRow["Person"]);
                                            db.SetParameterValue(insertEtLinkManCommand, "chvMobilePhone", DataRow["moPhone"]);
                                            db.ExecuteNonQuery(insertEtLinkManCommand);
                                        }
                                    }
                                    if (Utility.ConvertToStr(DataRow["linker"]).Length > 0)
                                    {
                                        // The linker contact goes through the same duplicate-name
                                        // test before it is inserted.
                                        db.SetParameterValue(queryFxErpCustCommand, "InterunitTypeID", crmInterunitID);
                                        db.SetParameterValue(queryFxErpCustCommand, "name", DataRow["linker"]);
                                        if (db.ExecuteScalar(queryFxErpCustCommand) == null)
                                        {
                                            db.SetParameterValue(insertEtLinkManCommand, "chvInterunitTypeID", crmInterunitID);
                                            db.SetParameterValue(insertEtLinkManCommand, "chvName", DataRow["linker"]);
                                            db.SetParameterValue(insertEtLinkManCommand, "chvMobilePhone", DataRow["linkerTel"]);
                                            db.ExecuteNonQuery(insertEtLinkManCommand);
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // An exception anywhere in the row, including a contact insert,
                                // ends only that row. A customer that was already inserted stays
                                // even if its contacts failed.
                                err.AppendLine(string.Format("从辉煌到CRM同步客户【{0}】发生错误：{1}！", DataRow["FullName"].ToString(), ex.Message));
                            }
                        }
                        // Ends the pull. No updateTime stamp is made in this direction.
                        break;
                    }
                    // Reached when Direction is neither 0 nor 1. Nothing is synced and the default
                    // message stands.
                    break;

                    
                // Single-customer push: crmTypeid is one CRM_Interunit TypeID instead of a style.
                // The steps match the class push above; the customer filter and the version
                // queries are what differ.
                case "isingle":
                    ObjectName = "客户";
                    // Pulling a single customer is not supported. Any non-zero Direction leaves
                    // with the default message and ErrCode 0.
                    if (Direction != 0)  //  从辉煌到CRM 数据传输基础档案 1（HHII->CRM）
                    {
                        break;
                    }
                    else
                    {
                        // Applies the same audit and changed-since-sync test to one customer. An
                        // unchanged or unaudited customer gives the nothing-to-sync return.
                        queryCustomerCommand = db.GetSqlStringCommand("SELECT a.TypeID,a.SerialNumber,a.CreateDate,a.Telephone,a.Fax,a.Email,a.Description,a.Field1,a.Field5,a.Field2,a.Field3,a.Field4,a.Field6,a.Name\r\n                                                            FROM    CRM_Interunit AS a INNER JOIN dbo.CRM_InterunitStyle AS b ON a.Style = b.TypeID\r\n                                                            WHERE  (CASE b.IsAudit WHEN 0 THEN 1 ELSE a.IsAudit END) = 1 AND a.IsDeleted = 0 AND a.TypeID=@TypeID AND ( a.updateTime IS NULL OR a.updateTime < a.ModifyDate )\r\n                                                            ");
                        db.AddInParameter(queryCustomerCommand, "TypeID", DbType.AnsiString, crmTypeid);
                        ds = db.ExecuteDataSet(queryCustomerCommand);
                        if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                        {
                            ErrMsg = "没有客户数据需要同步！";
                            ErrCode = 0;
                            return;
                        }
                        // Same preferred-contact query as in the class push. Its name is used only
                        // if the customer is inserted.
                        queryEtLinkManCommand = db.GetSqlStringCommand(@"SELECT top 1 Name, Sex, BirthDay, Job, OfficePhone, Fax, OfficeEMail, PersonEMail, 
                                                                MailAddress, Address, PostalCode, HomePhone, Description, DefaultLinkMan,MobilePhone
                                                                FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID order by DefaultLinkMan desc ");
                        db.AddInParameter(queryEtLinkManCommand, "InterunitTypeID", DbType.AnsiString);

                        // Stamps the single customer once the ERP returns 0, so it is not pushed
                        // again until edited.
                        DbCommand updateEtInterunitCommand = db.GetSqlStringCommand("update CRM_Interunit set updateTime=getdate() where typeid=@TypeID");
                        db.AddInParameter(updateEtInterunitCommand, "TypeID", DbType.AnsiString);

                        // Same key-column version list as in the class push; erpTypeid must be an
                        // undeleted btype node.
                        if (hhver == HHVer.HHII || hhver == HHVer.HH366 || hhver == HHVer.GRASP2HHJ1022520 || hhver == HHVer.GRASP2HHJ1030314 || hhver == HHVer.GRASP2HH1030314 || hhver == HHVer.GRASP2HHJ1050162 || hhver == HHVer.GRASP2HH1050162 || hhver == HHVer.GRASP2HHJ1060086 || hhver == HHVer.GRASP2HH1060086 || hhver == HHVer.GRASP2HHJ1061089 || hhver == HHVer.GRASP2HHJ1110003)
                        {
                            queryErpCustCommand = erpdb.GetSqlStringCommand("select 1 from btype where btypeId=@typeId and deleted=0");
                        }
                        else
                        {
                            queryErpCustCommand = erpdb.GetSqlStringCommand("select 1 from btype where typeId=@typeId and deleted=0");
                        }
                        erpdb.AddInParameter(queryErpCustCommand, "typeId", DbType.AnsiString, erpTypeid);
                        dsErp = erpdb.ExecuteDataSet(queryErpCustCommand);
                        if (dsErp == null || dsErp.Tables.Count == 0 || dsErp.Tables[0].Rows.Count == 0)
                        {
                            ErrMsg = "指定的辉煌版客户节点不存在！";
                            ErrCode = -1;
                            return;
                        }

                        // Unlike the class push, HHII and HH366 get their own query here, with
                        // b-prefixed columns aliased to plain names and with PriceType. The nine
                        // GRASP2 versions have no PriceType, and every other version reads plain
                        // columns.
                        switch (hhver)
                        {
                            case HHVer.GRASP2HHJ1022520:
                            case HHVer.GRASP2HHJ1030314:
                            case HHVer.GRASP2HH1030314:
                            case HHVer.GRASP2HHJ1050162:
                            case HHVer.GRASP2HH1050162:
                            case HHVer.GRASP2HHJ1060086:
                            case HHVer.GRASP2HH1060086:
                            case HHVer.GRASP2HHJ1061089:
                            case HHVer.GRASP2HHJ1110003:
                                queryCustomerCommand = erpdb.GetSqlStringCommand(@"SELECT top 1 [btypeId] as typeId, [parid], [leveal], [soncount], [bsonnum] as sonNum, [bUserCode] as usercode, [bFullName] as fullName,[bName] as Name, [Area], [TelAndAddress], [PostCode], [Person],[TaxNumber], [BankAndAcount], [bComment] as comment, [ARTotal],[APTotal], [ARTotal00], [APTotal00], [deleted], [bNamepy] as namePy, [bRec] as rec, [ParRec], [R_WARNUP], [P_WARNUP], [AreaTypeID],[Fax], [SKQX], [ROWINDEX], [ChangeDay], [ChangeRate], [EMail], [isStop],[BankAccounts], [YRTotal],[YPTotal], [YRTotal00], [YPTotal00] from btype where deleted = 0 and  bFullname=@Fullname");
                                break;
                            case HHVer.HH366:
                            case HHVer.HHII:
                                queryCustomerCommand = erpdb.GetSqlStringCommand(@"SELECT top 1 [btypeId] as typeId, [parid], [leveal], [soncount], [bsonnum] as sonNum, [bUserCode] as usercode, [bFullName] as fullName,[bName] as Name, [Area], [TelAndAddress], [PostCode], [Person],[TaxNumber], [BankAndAcount], [bComment] as comment, [ARTotal],[APTotal], [ARTotal00], [APTotal00], [deleted], [bNamepy] as namePy, [bRec] as rec, [ParRec], [R_WARNUP], [P_WARNUP], [AreaTypeID],[Fax], [SKQX], [ROWINDEX], [ChangeDay], [ChangeRate], [PriceType], [EMail], [isStop],[BankAccounts], [YRTotal],[YPTotal], [YRTotal00], [YPTotal00] from btype where deleted = 0 and  bFullname=@Fullname");
                                break;
                            default:
                                queryCustomerCommand = erpdb.GetSqlStringCommand(@"SELECT top 1 [typeId], [parid], [leveal], [soncount], [sonnum], [UserCode], [FullName],[Name], [Area], [TelAndAddress], [PostCode], [Person],[TaxNumber], [BankAndAcount], [Comment], [ARTotal],[APTotal], [ARTotal00], [APTotal00], [deleted], [Namepy], [Rec], [ParRec], [R_WARNUP], [P_WARNUP], [AreaTypeID],[Fax], [SKQX], [ROWINDEX], [ChangeDay], [ChangeRate], [PriceType], [EMail], [isStop],[BankAccounts], [YRTotal],[YPTotal], [YRTotal00], [YPTotal00] from btype where deleted = 0 and  Fullname=@Fullname");
                                break;
                        }
                        erpdb.AddInParameter(queryCustomerCommand, "Fullname", DbType.AnsiString);

                        // Same insert procedure and start values as in the class push. New
                        // customers are created under erpTypeid.
                        insertErpCustomerCommand = erpdb.GetStoredProcCommand("p_hh_BasicInsertB");
                        erpdb.AddParameter(insertErpCustomerCommand, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Default, DBNull.Value);
                        erpdb.AddInParameter(insertErpCustomerCommand, "Parid", DbType.AnsiString, erpTypeid);
                        erpdb.AddInParameter(insertErpCustomerCommand, "FullName", DbType.AnsiString);
                        erpdb.AddInParameter(insertErpCustomerCommand, "UserCode", DbType.AnsiString);
                        erpdb.AddInParameter(insertErpCustomerCommand, "Name", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(insertErpCustomerCommand, "NamePy", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(insertErpCustomerCommand, "Address", DbType.AnsiString);
                        erpdb.AddInParameter(insertErpCustomerCommand, "Tel", DbType.AnsiString);
                        if (hhver == HHVer.HH366 || hhver == HHVer.HHII || hhver == HHVer.GRASP2HHJ1022520 || hhver == HHVer.GRASP2HHJ1030314 || hhver == HHVer.GRASP2HH1030314 || hhver == HHVer.GRASP2HHJ1050162 || hhver == HHVer.GRASP2HH1050162 || hhver == HHVer.GRASP2HHJ1060086 || hhver == HHVer.GRASP2HH1060086 || hhver == HHVer.GRASP2HHJ1061089 || hhver == HHVer.GRASP2HHJ1110003)
                        {
                            erpdb.AddInParameter(insertErpCustomerCommand, "Tel2", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(insertErpCustomerCommand, "moPhone", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(insertErpCustomerCommand, "Person2", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(insertErpCustomerCommand, "defInput", DbType.AnsiString, string.Empty);
                            erpdb.AddOutParameter(insertErpCustomerCommand, "errorValue", DbType.AnsiString, 150);
                        }
                        erpdb.AddInParameter(insertErpCustomerCommand, "FaxNo", DbType.AnsiString);
                        erpdb.AddInParameter(insertErpCustomerCommand, "PostCode", DbType.AnsiString);
                        erpdb.AddInParameter(insertErpCustomerCommand, "Person", DbType.AnsiString);
                        erpdb.AddInParameter(insertErpCustomerCommand, "Bank", DbType.AnsiString);
                        erpdb.AddInParameter(insertErpCustomerCommand, "BankAccounts", DbType.AnsiString);
                        erpdb.AddInParameter(insertErpCustomerCommand, "TaxNo", DbType.AnsiString);
                        erpdb.AddInParameter(insertErpCustomerCommand, "Artotal00", DbType.AnsiString, "0");
                        erpdb.AddInParameter(insertErpCustomerCommand, "Aptotal00", DbType.AnsiString, "0");
                        erpdb.AddInParameter(insertErpCustomerCommand, "YRTotal00", DbType.AnsiString, "0");
                        erpdb.AddInParameter(insertErpCustomerCommand, "YPTotal00", DbType.AnsiString, "0");
                        erpdb.AddInParameter(insertErpCustomerCommand, "AreaTypeId", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(insertErpCustomerCommand, "ArUp", DbType.AnsiString, "0");
                        erpdb.AddInParameter(insertErpCustomerCommand, "ApUp", DbType.AnsiString, "0");
                        erpdb.AddInParameter(insertErpCustomerCommand, "skqx", DbType.Int32, 0);
                        erpdb.AddInParameter(insertErpCustomerCommand, "Comment", DbType.AnsiString);
                        erpdb.AddInParameter(insertErpCustomerCommand, "ChangeDay", DbType.AnsiString, "0");
                        erpdb.AddInParameter(insertErpCustomerCommand, "ChangeRate", DbType.AnsiString, "100");
                        erpdb.AddInParameter(insertErpCustomerCommand, "EMail", DbType.AnsiString);
                        erpdb.AddInParameter(insertErpCustomerCommand, "PriceType", DbType.Int32, 0);
                        erpdb.AddInParameter(insertErpCustomerCommand, "Isstop", DbType.Int32, 0);
                        erpdb.AddOutParameter(insertErpCustomerCommand, "RltTypeID", DbType.AnsiString, 25);
                        if (hhver == HHVer.GRASP2HHJ1060086 || hhver == HHVer.GRASP2HH1060086 || hhver == HHVer.GRASP2HHJ1061089 || hhver == HHVer.GRASP2HHJ1110003)
                        {
                            erpdb.AddInParameter(insertErpCustomerCommand, "gatherBtypeid", DbType.AnsiString, "");
                        }
                        // Same update procedure as the class push. ERP-owned fields are read back
                        // from the matched row.
                        updateErpCustommerCommand = erpdb.GetStoredProcCommand("p_hh_BasicUpdateB");  // 更新ERP客户资料，字段类型匹配交给ERP数据库进行判断
                        erpdb.AddParameter(updateErpCustommerCommand, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Default, DBNull.Value);
                        erpdb.AddInParameter(updateErpCustommerCommand, "typeId", DbType.AnsiString);
                        erpdb.AddInParameter(updateErpCustommerCommand, "FullName", DbType.AnsiString);
                        erpdb.AddInParameter(updateErpCustommerCommand, "UserCode", DbType.AnsiString, new Guid());
                        erpdb.AddInParameter(updateErpCustommerCommand, "Name", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(updateErpCustommerCommand, "NamePy", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(updateErpCustommerCommand, "Address", DbType.AnsiString);
                        erpdb.AddInParameter(updateErpCustommerCommand, "Tel", DbType.AnsiString);
                        if (hhver == HHVer.HH366 || hhver == HHVer.HHII || hhver == HHVer.GRASP2HHJ1022520 || hhver == HHVer.GRASP2HHJ1030314 || hhver == HHVer.GRASP2HH1030314 || hhver == HHVer.GRASP2HHJ1050162 || hhver == HHVer.GRASP2HH1050162 || hhver == HHVer.GRASP2HHJ1060086 || hhver == HHVer.GRASP2HH1060086 || hhver == HHVer.GRASP2HHJ1061089 || hhver == HHVer.GRASP2HHJ1110003)
                        {
                            erpdb.AddInParameter(updateErpCustommerCommand, "Tel2", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(updateErpCustommerCommand, "moPhone", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(updateErpCustommerCommand, "Person2", DbType.AnsiString, string.Empty);
                            erpdb.AddInParameter(updateErpCustommerCommand, "defInput", DbType.AnsiString, string.Empty);
                        }
                        erpdb.AddInParameter(updateErpCustommerCommand, "FaxNo", DbType.AnsiString);
                        erpdb.AddInParameter(updateErpCustommerCommand, "PostCode", DbType.AnsiString);
                        erpdb.AddInParameter(updateErpCustommerCommand, "Person", DbType.AnsiString);
                        erpdb.AddInParameter(updateErpCustommerCommand, "Bank", DbType.AnsiString);
                        erpdb.AddInParameter(updateErpCustommerCommand, "BankAccounts", DbType.AnsiString);
                        erpdb.AddInParameter(updateErpCustommerCommand, "TaxNo", DbType.AnsiString);
                        erpdb.AddInParameter(updateErpCustommerCommand, "Artotal00", DbType.AnsiString);
                        erpdb.AddInParameter(updateErpCustommerCommand, "Aptotal00", DbType.AnsiString);
                        erpdb.AddInParameter(updateErpCustommerCommand, "YRTotal00", DbType.AnsiString);
                        erpdb.AddInParameter(updateErpCustommerCommand, "YPTotal00", DbType.AnsiString);
                        erpdb.AddInParameter(updateErpCustommerCommand, "AreaTypeId", DbType.AnsiString);
                        erpdb.AddInParameter(updateErpCustommerCommand, "ArUp", DbType.AnsiString);
                        erpdb.AddInParameter(updateErpCustommerCommand, "ApUp", DbType.AnsiString);
                        erpdb.AddInParameter(updateErpCustommerCommand, "skqx", DbType.Int32);
                        erpdb.AddInParameter(updateErpCustommerCommand, "Comment", DbType.AnsiString);
                        erpdb.AddInParameter(updateErpCustommerCommand, "ChangeDay", DbType.AnsiString);
                        erpdb.AddInParameter(updateErpCustommerCommand, "ChangeRate", DbType.AnsiString);
                        erpdb.AddInParameter(updateErpCustommerCommand, "EMail", DbType.AnsiString);
                        erpdb.AddInParameter(updateErpCustommerCommand, "PriceType", DbType.Int32);
                        erpdb.AddInParameter(updateErpCustommerCommand, "Isstop", DbType.Int32, 0);
                        if (hhver == HHVer.GRASP2HHJ1060086 || hhver == HHVer.GRASP2HH1060086 || hhver == HHVer.GRASP2HHJ1061089 || hhver == HHVer.GRASP2HHJ1110003)
                        {
                            erpdb.AddInParameter(updateErpCustommerCommand, "gatherBtypeid", DbType.AnsiString, "");
                        }
                        // Same per-row flow as the class push. Insert with the CRM preferred
                        // contact, or update while keeping ERP-owned fields and the ERP contact.
                        // Stamp updateTime only on status 0.
                        foreach (DataRow DataRow in ds.Tables[0].Rows)  // CRM到ERP
                        {
                            db.SetParameterValue(queryEtLinkManCommand, "InterunitTypeID", DataRow["TypeID"]);
                            dsLinkMan = db.ExecuteDataSet(queryEtLinkManCommand);
                            object linkMan;
                            if (dsLinkMan != null && dsLinkMan.Tables.Count > 0 && dsLinkMan.Tables[0].Rows.Count != 0)
                            {
                                DataRow drLinkMan = dsLinkMan.Tables[0].Rows[0];
                                linkMan = FunCommon.GetByteString(drLinkMan["name"], 50);
                            }
                            else
                            {
                                linkMan = string.Empty;
                            }

                            // The ERP customer is matched by the CRM name alone, as in the class
                            // push.
                            erpdb.SetParameterValue(queryCustomerCommand, "Fullname", DataRow["name"]);
                            dsErp = erpdb.ExecuteDataSet(queryCustomerCommand);
                            if (dsErp.Tables[0].Rows.Count == 0)
                            {
                                erpdb.SetParameterValue(insertErpCustomerCommand, "UserCode", FunCommon.GetByteString(DataRow["SerialNumber"], 26));
                                erpdb.SetParameterValue(insertErpCustomerCommand, "FullName", FunCommon.GetByteString(DataRow["Name"], 200));
                                erpdb.SetParameterValue(insertErpCustomerCommand, "Address", DataRow["Field1"] == null ? "" : DataRow["Field1"].ToString());
                                erpdb.SetParameterValue(insertErpCustomerCommand, "Tel", FunCommon.GetByteString(DataRow["TelePhone"], 66));
                                erpdb.SetParameterValue(insertErpCustomerCommand, "FaxNo", FunCommon.GetByteString(DataRow["Fax"], 50));
                                erpdb.SetParameterValue(insertErpCustomerCommand, "PostCode", FunCommon.GetByteString(DataRow["Field5"], 50));
                                erpdb.SetParameterValue(insertErpCustomerCommand, "Person", linkMan);
                                erpdb.SetParameterValue(insertErpCustomerCommand, "Comment", FunCommon.GetByteString(DataRow["Description"], 1000));
                                erpdb.SetParameterValue(insertErpCustomerCommand, "Email", DataRow["Email"].ToString().Length > 0 ? DataRow["Email"] : string.Empty);
                                erpdb.SetParameterValue(insertErpCustomerCommand, "Bank", FunCommon.GetByteString(DataRow["Field6"], 50));
                                erpdb.SetParameterValue(insertErpCustomerCommand, "BankAccounts", FunCommon.GetByteString(DataRow["Field2"], 50));
                                erpdb.SetParameterValue(insertErpCustomerCommand, "TaxNo", FunCommon.GetByteString(DataRow["Field3"], 50));
                                try
                                {
                                    erpdb.ExecuteNonQuery(insertErpCustomerCommand);
                                    returnValue = Convert.ToInt32(erpdb.GetParameterValue(insertErpCustomerCommand, "ReturnValue"));
                                    if (returnValue != 0)
                                    {
                                        err.AppendLine(string.Format("【{0}】", DataRow["name"].ToString()));
                                    }
                                    else
                                    {
                                        // Zero status: mark the customer as synced in the CRM.
                                        db.SetParameterValue(updateEtInterunitCommand, "TypeID", DataRow["TypeID"]);
                                        db.ExecuteNonQuery(updateEtInterunitCommand);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    err.AppendLine(string.Format("从CRM到辉煌同步客户【{0}】发生错误：{1}！", DataRow["name"].ToString(), ex.Message));
                                }
                            }
                            else
                            {
                                DataRow drErp = dsErp.Tables[0].Rows[0];
                                linkMan = drErp["person"];
                                try
                                {
                                    // Falls back to an empty key if the result has no TypeID
                                    // column.
                                    erpdb.SetParameterValue(updateErpCustommerCommand, "TypeID", drErp["TypeID"]);
                                }
                                catch (Exception)
                                {
                                    erpdb.SetParameterValue(updateErpCustommerCommand, "TypeID", string.Empty);
                                }

                                // Full name, codes and names are sent back as the ERP has them, so
                                // this push does not rename the ERP customer.
                                erpdb.SetParameterValue(updateErpCustommerCommand, "FullName", drErp["FullName"]);
                                erpdb.SetParameterValue(updateErpCustommerCommand, "UserCode", drErp["UserCode"]);
                                erpdb.SetParameterValue(updateErpCustommerCommand, "Name", drErp["Name"]);
                                erpdb.SetParameterValue(updateErpCustommerCommand, "NamePy", drErp["NamePy"]);

                                erpdb.SetParameterValue(updateErpCustommerCommand, "Address", DataRow["Field1"]);
                                erpdb.SetParameterValue(updateErpCustommerCommand, "Tel", FunCommon.GetByteString(DataRow["TelePhone"], 66));
                                erpdb.SetParameterValue(updateErpCustommerCommand, "FaxNo", FunCommon.GetByteString(DataRow["Fax"], 50));
                                erpdb.SetParameterValue(updateErpCustommerCommand, "PostCode", FunCommon.GetByteString(DataRow["Field5"], 50));
                                erpdb.SetParameterValue(updateErpCustommerCommand, "Person", linkMan);

                                erpdb.SetParameterValue(updateErpCustommerCommand, "Bank", FunCommon.GetByteString(DataRow["Field6"], 50));
                                erpdb.SetParameterValue(updateErpCustommerCommand, "BankAccounts", FunCommon.GetByteString(DataRow["Field2"], 50));
                                erpdb.SetParameterValue(updateErpCustommerCommand, "TaxNo", FunCommon.GetByteString(DataRow["Fax"], 50));
                                // These ERP-owned values are read from dsErp's first row, the same
                                // row as drErp, and sent back unchanged.
                                erpdb.SetParameterValue(updateErpCustommerCommand, "Artotal00", dsErp.Tables[0].Rows[0]["Artotal00"]);
                                erpdb.SetParameterValue(updateErpCustommerCommand, "Aptotal00", dsErp.Tables[0].Rows[0]["Aptotal00"]);
                                erpdb.SetParameterValue(updateErpCustommerCommand, "YRTotal00", dsErp.Tables[0].Rows[0]["YRTotal00"]);
                                erpdb.SetParameterValue(updateErpCustommerCommand, "YPTotal00", dsErp.Tables[0].Rows[0]["YPTotal00"]);
                                erpdb.SetParameterValue(updateErpCustommerCommand, "AreaTypeId", dsErp.Tables[0].Rows[0]["AreaTypeId"]);
                                erpdb.SetParameterValue(updateErpCustommerCommand, "ArUp", dsErp.Tables[0].Rows[0]["R_WarnUp"]);
                                erpdb.SetParameterValue(updateErpCustommerCommand, "ApUp", dsErp.Tables[0].Rows[0]["P_WarnUp"]);
                                erpdb.SetParameterValue(updateErpCustommerCommand, "skqx", dsErp.Tables[0].Rows[0]["skqx"]);
                                erpdb.SetParameterValue(updateErpCustommerCommand, "Comment", FunCommon.GetByteString(DataRow["Description"], 1000));
                                erpdb.SetParameterValue(updateErpCustommerCommand, "ChangeDay", dsErp.Tables[0].Rows[0]["ChangeDay"]);
                                erpdb.SetParameterValue(updateErpCustommerCommand, "ChangeRate", dsErp.Tables[0].Rows[0]["ChangeRate"]);
                                erpdb.SetParameterValue(updateErpCustommerCommand, "EMail", DataRow["Email"].ToString().Length > 0 ? DataRow["Email"] : string.Empty);
                                // The GRASP2 queries have no PriceType column, so the indexer
                                // throws and 0 is sent. HHII, HH366 and the plain-column versions
                                // send their stored value.
                                try
                                {
                                    erpdb.SetParameterValue(updateErpCustommerCommand, "PriceType", dsErp.Tables[0].Rows[0]["PriceType"]);
                                }
                                catch (Exception)
                                {
                                    erpdb.SetParameterValue(updateErpCustommerCommand, "PriceType", 0);
                                }

                                erpdb.SetParameterValue(updateErpCustommerCommand, "IsStop", dsErp.Tables[0].Rows[0]["IsStop"]);
                                try
                                {
                                    // Statuses are handled as in the class push. Only a zero
                                    // status stamps the CRM row.
                                    erpdb.ExecuteNonQuery(updateErpCustommerCommand);
                                    returnValue = Convert.ToInt32(erpdb.GetParameterValue(updateErpCustommerCommand, "ReturnValue"));
                                    if (returnValue == -1124)  // 操作失败，返回-1124
                                    {
                                        err.AppendLine(string.Format("【{0}】，客户编号【{1}】重复", DataRow["name"].ToString(), dsErp.Tables[0].Rows[0]["UserCode"]));
                                    }
                                    else if (returnValue != 0)
                                    {
                                        err.AppendLine(string.Format("【{0}】", DataRow["name"].ToString()));
                                    }
                                    else
                                    {
                                        db.SetParameterValue(updateEtInterunitCommand, "TypeID", DataRow["TypeID"]);
                                        db.ExecuteNonQuery(updateEtInterunitCommand);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    err.AppendLine(string.Format("从CRM到辉煌同步客户【{0}】发生错误：{1}！", DataRow["name"].ToString(), ex.Message));
                                }
                            }
                        }
                        break;
                    }

                // Product sync for a whole class. When pushing, crmTypeid is a CRM_Commodity style
                // and erpTypeid a ptype node that must exist. When pulling, erpTypeid is a ptype
                // ID prefix, or "00000" for all leaf products, and crmTypeid becomes the style of
                // new CRM commodities.
                case "commodity":
                    ObjectName = "商品";
				    if (Direction == 0)   // 从CRM到辉煌版本
					    {
							// Products have no audit test. Every product of the style that was
							// never synced or was edited since its last sync is selected.
							queryCRMProdCommand = db.GetSqlStringCommand("select TypeID,SerialNumber, CreateDate, Description, price,Field1,Field2, Name from CRM_Commodity where style=@Style and (updateTime is null or updateTime<ModifyDate)");
                            db.AddInParameter(queryCRMProdCommand, "Style", DbType.AnsiString, crmTypeid);
						    ds = db.ExecuteDataSet(queryCRMProdCommand);
						    if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                            {
                                ErrMsg = "没有商品数据需要同步！";
                                ErrCode = 0;
                                return;
                            }

						    // Stamps CRM_Commodity.updateTime. In the push loop it runs only after
						    // an ERP update.
						    DbCommand updateEtInterunitCommand = db.GetSqlStringCommand("update CRM_Commodity set updateTime=getdate() where typeid=@TypeID");
                            db.AddInParameter(updateEtInterunitCommand, "TypeID", DbType.AnsiString);
                            

						    // Checks the target node in ptype. An absent or deleted node stops the
						    // call with ErrCode -1 before any product is written.
						    queryErpCustCommand = erpdb.GetSqlStringCommand("select 1 from ptype where ptypeId=@typeId and deleted=0");
						    erpdb.AddInParameter(queryErpCustCommand, "typeId", DbType.AnsiString, erpTypeid);
						    dsErp = erpdb.ExecuteDataSet(queryErpCustCommand);
						    if (dsErp == null || dsErp.Tables.Count == 0 || dsErp.Tables[0].Rows.Count == 0) 
                            {
                                ErrMsg = "指定的分销商品节点不存在！";
                                ErrCode = -1;
                                return;
                            }
						

						    // A product matches if its full name equals the CRM name, or if its
						    // user code equals the CRM serial number on a row not marked
						    // deleted=1. The first row returned is used. The name test has no
						    // deleted filter.
						    queryErpCommand = erpdb.GetSqlStringCommand(@"SELECT top 1 pTypeID ,pUserCode, pFullName, standard,type,Area FROM dbo.ptype where pFullname=@Fullname or (pusercode=@usercode and deleted<>1)");
						    erpdb.AddInParameter(queryErpCommand, "Fullname", DbType.AnsiString);
						    erpdb.AddInParameter(queryErpCommand, "usercode", DbType.AnsiString);
						    erpdb.AddInParameter(queryErpCommand, "parId", DbType.AnsiString);
						
						    // Insert procedure for new ERP products under erpTypeid. CostMode,
						    // property, LifeDay and the unit rate start at 0 and uErueMode at 1.
						    // RltTypeID and errorValue are outputs. There is no ReturnValue
						    // parameter.
						    insertErpProductCommand = erpdb.GetStoredProcCommand("p_hh_BasicInsertP");
						    erpdb.AddInParameter(insertErpProductCommand, "Parid", DbType.AnsiString, erpTypeid);
						    erpdb.AddInParameter(insertErpProductCommand, "FullName", DbType.AnsiString);
						    erpdb.AddInParameter(insertErpProductCommand, "UserCode", DbType.AnsiString);
						    erpdb.AddInParameter(insertErpProductCommand, "Name", DbType.AnsiString, string.Empty);
						    erpdb.AddInParameter(insertErpProductCommand, "NamePy", DbType.AnsiString, string.Empty);
						    erpdb.AddInParameter(insertErpProductCommand, "Replace", DbType.AnsiString, string.Empty);
						    erpdb.AddInParameter(insertErpProductCommand, "Type", DbType.AnsiString, string.Empty);
						    erpdb.AddInParameter(insertErpProductCommand, "Standard", DbType.AnsiString, string.Empty);
						    erpdb.AddInParameter(insertErpProductCommand, "Area", DbType.AnsiString, string.Empty);
						    erpdb.AddInParameter(insertErpProductCommand, "CostMode", DbType.Int16, 0);
						    erpdb.AddInParameter(insertErpProductCommand, "property", DbType.Int32, 0);
						    erpdb.AddInParameter(insertErpProductCommand, "LifeDay", DbType.Int16, 0);
						    erpdb.AddInParameter(insertErpProductCommand, "Comment", DbType.String, string.Empty);
						    erpdb.AddInParameter(insertErpProductCommand, "@IsStop", DbType.Int16, 0);
						    erpdb.AddInParameter(insertErpProductCommand, "SideUnit", DbType.AnsiString, string.Empty);
						    erpdb.AddInParameter(insertErpProductCommand, "pgManCode", DbType.Int32, 0);
						    erpdb.AddInParameter(insertErpProductCommand, "snManCode", DbType.Int16, 0);
						    erpdb.AddInParameter(insertErpProductCommand, "Pgholunit", DbType.AnsiString, string.Empty);
						    erpdb.AddInParameter(insertErpProductCommand, "Pgholunitrate", DbType.Decimal, 0);
						    erpdb.AddInParameter(insertErpProductCommand, "uErueMode", DbType.Int32, 1);
						    erpdb.AddOutParameter(insertErpProductCommand, "RltTypeID", DbType.AnsiString, 25);
						    erpdb.AddOutParameter(insertErpProductCommand, "errorValue", DbType.AnsiString, 50);
						
						    // The product update sends its numeric settings as the 0 defaults on
						    // every call instead of reading them back from the ERP row. Only the
						    // key comes from the matched product.
						    updateErpProductCommand = erpdb.GetStoredProcCommand("p_hh_BasicUpdateP");
						    erpdb.AddInParameter(updateErpProductCommand, "typeId", DbType.AnsiString);
						    erpdb.AddInParameter(updateErpProductCommand, "FullName", DbType.AnsiString);
						    erpdb.AddInParameter(updateErpProductCommand, "UserCode", DbType.AnsiString);
						    erpdb.AddInParameter(updateErpProductCommand, "Name", DbType.AnsiString, string.Empty);
						    erpdb.AddInParameter(updateErpProductCommand, "NamePy", DbType.AnsiString, string.Empty);
						    erpdb.AddInParameter(updateErpProductCommand, "Replace", DbType.AnsiString, string.Empty);
						    erpdb.AddInParameter(updateErpProductCommand, "Type", DbType.AnsiString, string.Empty);
						    erpdb.AddInParameter(updateErpProductCommand, "Standard", DbType.AnsiString, string.Empty);
						    erpdb.AddInParameter(updateErpProductCommand, "Area", DbType.AnsiString, string.Empty);
						    erpdb.AddInParameter(updateErpProductCommand, "CostMode", DbType.Int16, 0);
						    erpdb.AddInParameter(updateErpProductCommand, "property", DbType.Int32, 0);
						    erpdb.AddInParameter(updateErpProductCommand, "LifeDay", DbType.Int16, 0);
						    erpdb.AddInParameter(updateErpProductCommand, "Comment", DbType.String, string.Empty);
						    erpdb.AddInParameter(updateErpProductCommand, "IsStop", DbType.Int16, 0);
						    erpdb.AddInParameter(updateErpProductCommand, "SideUnit", DbType.AnsiString, string.Empty);
						    erpdb.AddInParameter(updateErpProductCommand, "pgManCode", DbType.Int32, 0);
						    erpdb.AddInParameter(updateErpProductCommand, "snManCode", DbType.Int16, 0);
						    erpdb.AddInParameter(updateErpProductCommand, "Pgholunit", DbType.AnsiString, string.Empty);
						    erpdb.AddInParameter(updateErpProductCommand, "Pgholunitrate", DbType.Decimal, 0);

						    // For each CRM product: look it up by name or code, insert it under
						    // erpTypeid if absent, otherwise update the match.
						    foreach (DataRow DataRow in ds.Tables[0].Rows)
						    {
							    erpdb.SetParameterValue(queryErpCommand, "Fullname", DataRow["name"]);
							    // The code used for matching gets the same 26 limit as the code
							    // that is stored, so a product inserted earlier is found again by
							    // its stored code.
							    erpdb.SetParameterValue(queryErpCommand, "UserCode", FunCommon.GetByteString(DataRow["SerialNumber"], 26));
							    erpdb.SetParameterValue(queryErpCommand, "parId", erpTypeid);
							    dsErp = erpdb.ExecuteDataSet(queryErpCommand);
							    if (dsErp.Tables[0].Rows.Count == 0)
							    {
								    // Serial number is limited to 26, name to 66, Field1 (as
								    // Standard) to 40, Field2 (as Area) to 30 and description to
								    // 250. namepy comes from GetPYString of the product name.
								    erpdb.SetParameterValue(insertErpProductCommand, "UserCode", FunCommon.GetByteString(DataRow["SerialNumber"], 26));
								    erpdb.SetParameterValue(insertErpProductCommand, "FullName", FunCommon.GetByteString(DataRow["Name"], 66));
								    erpdb.SetParameterValue(insertErpProductCommand, "Standard", FunCommon.GetByteString(DataRow["Field1"], 40));
								    erpdb.SetParameterValue(insertErpProductCommand, "Area", FunCommon.GetByteString(DataRow["Field2"], 30));
								    erpdb.SetParameterValue(insertErpProductCommand, "Comment", FunCommon.GetByteString(DataRow["Description"], 250));
                                    erpdb.SetParameterValue(insertErpProductCommand, "namepy", GetPYString(DataRow["name"].ToString()));
								    try
								    {
									    // Without a ReturnValue, success is judged by the
									    // affected-row count, and a count of 0 logs the bare name.
									    // The insert path does not stamp updateTime. A new product
									    // is selected again on the next run, matched by name,
									    // updated, and stamped then.
									    if (erpdb.ExecuteNonQuery(insertErpProductCommand) == 0) err.AppendLine(string.Format("【{0}】", DataRow["name"].ToString()));
								    }
								    catch (Exception ex)
								    {
									    err.AppendLine(string.Format("从ECT到分销同步商品【{0}】发生错误：{1}！", DataRow["name"].ToString(), ex.Message));
								    }
							    }
							    else
							    {
								    // The key comes from pTypeID of the matched row. If that
								    // column were absent, the indexer would throw and an empty key
								    // would be sent.
								    DataRow drErp = dsErp.Tables[0].Rows[0];
								    try
								    {
									    erpdb.SetParameterValue(updateErpProductCommand, "TypeID", drErp["pTypeID"]);
								    }
								    catch (Exception)
								    {
									    erpdb.SetParameterValue(updateErpProductCommand, "TypeID", string.Empty);
								    }
								    // Code, name, standard, area and description are overwritten
								    // from the CRM. The description uses a limit of 256 here.
								    erpdb.SetParameterValue(updateErpProductCommand, "UserCode", FunCommon.GetByteString(DataRow["SerialNumber"], 26));
								    erpdb.SetParameterValue(updateErpProductCommand, "FullName", FunCommon.GetByteString(DataRow["Name"], 66));
								    erpdb.SetParameterValue(updateErpProductCommand, "Standard", FunCommon.GetByteString(DataRow["Field1"], 40));
								    erpdb.SetParameterValue(updateErpProductCommand, "Area", FunCommon.GetByteString(DataRow["Field2"], 30));
								    erpdb.SetParameterValue(updateErpProductCommand, "Comment", FunCommon.GetByteString(DataRow["Description"], 256));
								    try
								    {
									    // The ERP update's result is not inspected. If it returns
									    // without throwing, the CRM product is stamped as synced.
									    erpdb.ExecuteNonQuery(updateErpProductCommand);
									    db.SetParameterValue(updateEtInterunitCommand, "TypeID", DataRow["TypeID"]);
									    db.ExecuteNonQuery(updateEtInterunitCommand);
								    }
								    catch (Exception ex)
								    {
									    err.AppendLine(string.Format("从ECT到分销同步商品【{0}】发生错误：{1}！", DataRow["name"].ToString(), ex.Message));
								    }
							    }
						    }
						    break;
					    }
					    else if (Direction == 1)  //  从辉煌到CRM 数据传输基础档案 1（HHII->CRM）
					    {
						    // "00000" means every undeleted leaf product and binds no parameter.
						    // Any other value is a prefix; for example "00003" becomes "00003%".
						    if(erpTypeid == "00000")
						    {
							    queryErpCommand = erpdb.GetSqlStringCommand("SELECT pTypeID,pUserCode, pFullName, Area, Standard FROM dbo.ptype where deleted=0 and psonnum=0");
						    }
						    else
						    {
							    queryErpCommand = erpdb.GetSqlStringCommand("SELECT pTypeID,pUserCode,pFullName, Area, Standard FROM dbo.ptype where deleted=0 and pTypeid like @Typeid and psonnum=0");
							    erpTypeid = erpTypeid + "%";
							    erpdb.AddInParameter(queryErpCommand, "typeId", DbType.AnsiString, erpTypeid);
						    }
						    // Every matching ERP product is loaded at once before any CRM write.
						    dsErp = erpdb.ExecuteDataSet(queryErpCommand);
						    if (dsErp == null || dsErp.Tables.Count == 0 || dsErp.Tables[0].Rows.Count == 0) 
                            {
                                ErrMsg = "指定分销节点下没有数据！";
                                ErrCode = 0;
                                return;
                            }

						    // The first entry by SortOrder of each of the three classification
						    // tables becomes the classification of every new commodity.
						    object groupID1 = db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_CommodityClassification1 order by SortOrder asc");
						    object groupID2 = db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_CommodityClassification2 order by SortOrder asc");
						    object groupID3 = db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_CommodityClassification3 order by SortOrder asc");
						    // An empty classification table makes ExecuteScalar return null. 0 is
						    // used instead so the Int32 parameter gets a number.
						    if (groupID1 == null) groupID1 = 0;
						    if (groupID2 == null) groupID2 = 0;
						    if (groupID3 == null) groupID3 = 0;

						    // Existing CRM commodities are matched by Name equal to pFullName.
						    queryErpCommand = db.GetSqlStringCommand("select typeid from CRM_Commodity where Name=@Name");
						    db.AddInParameter(queryErpCommand, "Name", DbType.AnsiString);
						
						    // Insert procedure for new CRM commodities. Cost and repair fields and
						    // the order-form flags start at 0, Department is Dep, and Field3 to
						    // Field15 are empty. Per row only the style, serial number, name,
						    // Field1 and Field2 are set.
						    insertErpProductCommand = db.GetStoredProcCommand("spCRM_CommodityAdd");
						    db.AddParameter(insertErpProductCommand, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Default, DBNull.Value);
						    db.AddInParameter(insertErpProductCommand, "chvSerialNumber", DbType.AnsiString);
						    db.AddInParameter(insertErpProductCommand, "chvCreatorTypeID", DbType.AnsiString, "0000000000");
						    db.AddInParameter(insertErpProductCommand, "chvName", DbType.AnsiString);
						    db.AddInParameter(insertErpProductCommand, "chvUnit", DbType.AnsiString, string.Empty);
						    db.AddInParameter(insertErpProductCommand, "numPrice", DbType.Decimal);
						    db.AddInParameter(insertErpProductCommand, "chvDescription", DbType.AnsiString);
						    db.AddInParameter(insertErpProductCommand, "intClassification1", DbType.Int32, groupID1);
						    db.AddInParameter(insertErpProductCommand, "intClassification2", DbType.Int32, groupID2);
						    db.AddInParameter(insertErpProductCommand, "intClassification3", DbType.Int32, groupID3);
						    db.AddInParameter(insertErpProductCommand, "chvField1", DbType.AnsiString);
						    db.AddInParameter(insertErpProductCommand, "chvField2", DbType.AnsiString);
						    db.AddInParameter(insertErpProductCommand, "chvField3", DbType.AnsiString, string.Empty);
						    db.AddInParameter(insertErpProductCommand, "chvField4", DbType.AnsiString, string.Empty);
						    db.AddInParameter(insertErpProductCommand, "chvField5", DbType.AnsiString, string.Empty);
						    db.AddInParameter(insertErpProductCommand, "chvField6", DbType.AnsiString, string.Empty);
						    db.AddInParameter(insertErpProductCommand, "chvField7", DbType.AnsiString, string.Empty);
						    db.AddInParameter(insertErpProductCommand, "chvField8", DbType.AnsiString, string.Empty);
						    db.AddInParameter(insertErpProductCommand, "chvField9", DbType.AnsiString, string.Empty);
						    db.AddInParameter(insertErpProductCommand, "chvField10", DbType.AnsiString, string.Empty);
						    db.AddInParameter(insertErpProductCommand, "chvField11", DbType.AnsiString, string.Empty);
						    db.AddInParameter(insertErpProductCommand, "chvField12", DbType.AnsiString, string.Empty);
						    db.AddInParameter(insertErpProductCommand, "chvField13", DbType.AnsiString, string.Empty);
						    db.AddInParameter(insertErpProductCommand, "chvField14", DbType.AnsiString, string.Empty);
						    db.AddInParameter(insertErpProductCommand, "chvField15", DbType.AnsiString, string.Empty);
						    db.AddInParameter(insertErpProductCommand, "chvCostsPrice", DbType.Decimal, 0);
						    db.AddInParameter(insertErpProductCommand, "chvCostRound", DbType.Decimal, 0);
						    db.AddInParameter(insertErpProductCommand, "chvCostUnit", DbType.Decimal, 0);
						    db.AddInParameter(insertErpProductCommand, "chvRepariRound", DbType.Decimal, 0);
						    db.AddInParameter(insertErpProductCommand, "chvRepariUnit", DbType.Decimal, 0);
						    db.AddInParameter(insertErpProductCommand, "chvDepartment", DbType.AnsiString, Dep);
						    db.AddInParameter(insertErpProductCommand, "intDepartmentRange", DbType.Int32, 0);
						    db.AddInParameter(insertErpProductCommand, "intIsOrderFormShow", DbType.Int32, 0);
						    db.AddInParameter(insertErpProductCommand, "intIsOrderFormPriceShow", DbType.Int32, 0);
						    // The value given here never reaches the procedure. It is replaced
						    // with crmTypeid before every call.
						    db.AddInParameter(insertErpProductCommand, "chvStyle", DbType.AnsiString, 30);
						    db.AddOutParameter(insertErpProductCommand, "chvTypeID", DbType.AnsiString, 30);
						
						    // Update for matched CRM commodities. It sets ModifyDate to now, so
						    // the commodity qualifies for the next push of its style. The loop
						    // sets only serial number, name, Field1, Field2 and the key.
						    updateCRMProdCommand = db.GetSqlStringCommand(@"update CRM_Commodity set SerialNumber=@chvSerialNumber,[ModifyDate] = GETDATE(),[Name] = @chvName,
                            	                                            [Price] = @Price,
	                                                                        [Description] = @chvDescription,
	                                                                        [Field1] = @chvField1,
	                                                                        [Field2] = @chvField2 where TypeID=@Typeid");
						    db.AddInParameter(updateCRMProdCommand, "chvSerialNumber", DbType.AnsiString);
						    db.AddInParameter(updateCRMProdCommand, "chvName", DbType.AnsiString);
						    db.AddInParameter(updateCRMProdCommand, "Price", DbType.Decimal);
						    db.AddInParameter(updateCRMProdCommand, "chvDescription", DbType.AnsiString);
						    db.AddInParameter(updateCRMProdCommand, "chvField1", DbType.AnsiString);
						    db.AddInParameter(updateCRMProdCommand, "chvField2", DbType.AnsiString);
						    db.AddInParameter(updateCRMProdCommand, "Typeid", DbType.AnsiString);

						    // For each ERP leaf product: match by name, insert with a status
						    // check, or update. Standard goes to Field1 and Area to Field2, which
						    // is the reverse of the push.
						    foreach (DataRow DataRow in dsErp.Tables[0].Rows)
						    {
							    db.SetParameterValue(queryErpCommand, "Name", DataRow["pFullName"]);
							    // A null result means no CRM commodity has this name, so a new one
							    // is created.
							    object crmProdID = db.ExecuteScalar(queryErpCommand);
							    try
							    {
								    if (crmProdID == null)
								    {
									    // Every new commodity is put under the crmTypeid style
									    // given by the caller.
									    db.SetParameterValue(insertErpProductCommand, "chvStyle", crmTypeid);
									    db.SetParameterValue(insertErpProductCommand, "chvSerialNumber", Utility.ConvertToStr(DataRow["pUserCode"]));
									    db.SetParameterValue(insertErpProductCommand, "chvName", Utility.ConvertToStr(DataRow["pFullName"]));
									    db.SetParameterValue(insertErpProductCommand, "chvField1", Utility.ConvertToStr(DataRow["Standard"]));
									    db.SetParameterValue(insertErpProductCommand, "chvField2", Utility.ConvertToStr(DataRow["Area"]));
                                        db.ExecuteNonQuery(insertErpProductCommand);
                                        // The status is read from the CRM command. 0 means the
                                        // commodity was created.
                                        returnValue = Convert.ToInt32(db.GetParameterValue(insertErpProductCommand, "ReturnValue"));
									    if (returnValue != 0)
									    {
										    // -101 is reported as a duplicated commodity code. Any
										    // other non-zero status is logged as unknown.
										    if (returnValue == -101)
										    {
											    err.AppendLine(string.Format("从分销到ECT同步商品【{0}】发生错误：商品编号重复！", Utility.ConvertToStr(DataRow["PFullName"])));
										    }
										    else
										    {
											    err.AppendLine(string.Format("从分销到ECT同步客户【{0}】发生错误：未知错误！", Utility.ConvertToStr(DataRow["PFullName"])));
										    }
									    }
								    }
								    else
								    {
									    // The update path has no status check. Only an exception
									    // would log the row.
									    db.SetParameterValue(updateCRMProdCommand, "chvSerialNumber", Utility.ConvertToStr(DataRow["pUserCode"]));
									    db.SetParameterValue(updateCRMProdCommand, "chvName", Utility.ConvertToStr(DataRow["pFullName"]));
									    db.SetParameterValue(updateCRMProdCommand, "chvField1", Utility.ConvertToStr(DataRow["Standard"]));
									    db.SetParameterValue(updateCRMProdCommand, "chvField2", Utility.ConvertToStr(DataRow["Area"]));
									    db.SetParameterValue(updateCRMProdCommand, "Typeid", crmProdID);
									    db.ExecuteNonQuery(updateCRMProdCommand);
								    }
							    }
							    catch (Exception ex)
							    {
								    // An exception ends only the current product. Rows already
								    // written stay in the CRM.
								    err.AppendLine(string.Format("从分销到ECT同步商品【{0}】发生错误：{1}！", DataRow["PFullName"].ToString(), ex.Message));
							    }
						    }
						    break;
					    }
					    // Reached for a Direction that is neither 0 nor 1. Nothing is synced.
					    break;


				// Single-product push: crmTypeid is one CRM_Commodity TypeID, and the rest matches
				// the class push. The pull half repeats the commodity pull, again writing
				// crmTypeid as the style of new commodities.
				case "csingle":
                    ObjectName = "商品";
                    if (Direction == 0)   // 从CRM到辉煌版本
                    {
                        // One product, selected only if it was never synced or was edited since
                        // its last sync.
                        queryCRMProdCommand = db.GetSqlStringCommand("select TypeID,SerialNumber, CreateDate, Description, price,Field1,Field2, Name from CRM_Commodity where typeId=@TypeID and (updateTime is null or updateTime<ModifyDate)");
                        db.AddInParameter(queryCRMProdCommand, "TypeID", DbType.AnsiString, crmTypeid);
                        ds = db.ExecuteDataSet(queryCRMProdCommand);
                        if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                        {
                            ErrMsg = "没有商品数据需要同步！";
                            ErrCode = 0;
                            return;
                        }
                        // Stamps the product in CRM_Commodity once its ERP update has run.
                        DbCommand updateEtInterunitCommand = db.GetSqlStringCommand("update CRM_Commodity set updateTime=getdate() where typeid=@TypeID");
                        db.AddInParameter(updateEtInterunitCommand, "TypeID", DbType.AnsiString);


                        // The ptype node must exist and be undeleted, or the call stops with
                        // ErrCode -1.
                        queryErpCustCommand = erpdb.GetSqlStringCommand("select 1 from ptype where ptypeId=@typeId and deleted=0");
                        erpdb.AddInParameter(queryErpCustCommand, "typeId", DbType.AnsiString, erpTypeid);
                        dsErp = erpdb.ExecuteDataSet(queryErpCustCommand);
                        if (dsErp == null || dsErp.Tables.Count == 0 || dsErp.Tables[0].Rows.Count == 0)
                        {
                            ErrMsg = "指定的分销商品节点不存在！";
                            ErrCode = -1;
                            return;
                        }


                        // Matches by full name, or by user code on a row not marked deleted=1, as
                        // in the class push.
                        queryErpCommand = erpdb.GetSqlStringCommand(@"SELECT top 1 pTypeID ,pUserCode, pFullName, standard,type,Area FROM dbo.ptype where pFullname=@Fullname or (pusercode=@usercode and deleted<>1)");
                        erpdb.AddInParameter(queryErpCommand, "Fullname", DbType.AnsiString);
                        erpdb.AddInParameter(queryErpCommand, "usercode", DbType.AnsiString);
                        erpdb.AddInParameter(queryErpCommand, "parId", DbType.AnsiString);

                        // Same product insert procedure and defaults as in the class push. New
                        // products are placed under erpTypeid.
                        insertErpProductCommand = erpdb.GetStoredProcCommand("p_hh_BasicInsertP");
                        erpdb.AddInParameter(insertErpProductCommand, "Parid", DbType.AnsiString, erpTypeid);
                        erpdb.AddInParameter(insertErpProductCommand, "FullName", DbType.AnsiString);
                        erpdb.AddInParameter(insertErpProductCommand, "UserCode", DbType.AnsiString);
                        erpdb.AddInParameter(insertErpProductCommand, "Name", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(insertErpProductCommand, "NamePy", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(insertErpProductCommand, "Replace", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(insertErpProductCommand, "Type", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(insertErpProductCommand, "Standard", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(insertErpProductCommand, "Area", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(insertErpProductCommand, "CostMode", DbType.Int16, 0);
                        erpdb.AddInParameter(insertErpProductCommand, "property", DbType.Int32, 0);
                        erpdb.AddInParameter(insertErpProductCommand, "LifeDay", DbType.Int16, 0);
                        erpdb.AddInParameter(insertErpProductCommand, "Comment", DbType.String, string.Empty);
                        erpdb.AddInParameter(insertErpProductCommand, "@IsStop", DbType.Int16, 0);
                        erpdb.AddInParameter(insertErpProductCommand, "SideUnit", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(insertErpProductCommand, "pgManCode", DbType.Int32, 0);
                        erpdb.AddInParameter(insertErpProductCommand, "snManCode", DbType.Int16, 0);
                        erpdb.AddInParameter(insertErpProductCommand, "Pgholunit", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(insertErpProductCommand, "Pgholunitrate", DbType.Decimal, 0);
                        erpdb.AddInParameter(insertErpProductCommand, "uErueMode", DbType.Int32, 1);
                        erpdb.AddOutParameter(insertErpProductCommand, "RltTypeID", DbType.AnsiString, 25);
                        erpdb.AddOutParameter(insertErpProductCommand, "errorValue", DbType.AnsiString, 50);

                        // Same product update procedure. Its numeric settings go out as 0 on every
                        // call.
                        updateErpProductCommand = erpdb.GetStoredProcCommand("p_hh_BasicUpdateP");
                        erpdb.AddInParameter(updateErpProductCommand, "typeId", DbType.AnsiString);
                        erpdb.AddInParameter(updateErpProductCommand, "FullName", DbType.AnsiString);
                        erpdb.AddInParameter(updateErpProductCommand, "UserCode", DbType.AnsiString);
                        erpdb.AddInParameter(updateErpProductCommand, "Name", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(updateErpProductCommand, "NamePy", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(updateErpProductCommand, "Replace", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(updateErpProductCommand, "Type", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(updateErpProductCommand, "Standard", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(updateErpProductCommand, "Area", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(updateErpProductCommand, "CostMode", DbType.Int16, 0);
                        erpdb.AddInParameter(updateErpProductCommand, "property", DbType.Int32, 0);
                        erpdb.AddInParameter(updateErpProductCommand, "LifeDay", DbType.Int16, 0);
                        erpdb.AddInParameter(updateErpProductCommand, "Comment", DbType.String, string.Empty);
                        erpdb.AddInParameter(updateErpProductCommand, "IsStop", DbType.Int16, 0);
                        erpdb.AddInParameter(updateErpProductCommand, "SideUnit", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(updateErpProductCommand, "pgManCode", DbType.Int32, 0);
                        erpdb.AddInParameter(updateErpProductCommand, "snManCode", DbType.Int16, 0);
                        erpdb.AddInParameter(updateErpProductCommand, "Pgholunit", DbType.AnsiString, string.Empty);
                        erpdb.AddInParameter(updateErpProductCommand, "Pgholunitrate", DbType.Decimal, 0);

                        // Same per-row flow as the class push. Only an ERP update leads to the CRM
                        // stamp.
                        foreach (DataRow DataRow in ds.Tables[0].Rows)
                        {
                            erpdb.SetParameterValue(queryErpCommand, "Fullname", DataRow["name"]);
                            erpdb.SetParameterValue(queryErpCommand, "UserCode", FunCommon.GetByteString(DataRow["SerialNumber"], 26));
                            erpdb.SetParameterValue(queryErpCommand, "parId", erpTypeid);
                            dsErp = erpdb.ExecuteDataSet(queryErpCommand);
                            if (dsErp.Tables[0].Rows.Count == 0)
                            {
                                erpdb.SetParameterValue(insertErpProductCommand, "UserCode", FunCommon.GetByteString(DataRow["SerialNumber"], 26));
                                erpdb.SetParameterValue(insertErpProductCommand, "FullName", FunCommon.GetByteString(DataRow["Name"], 66));
                                erpdb.SetParameterValue(insertErpProductCommand, "Standard", FunCommon.GetByteString(DataRow["Field1"], 40));
                                erpdb.SetParameterValue(insertErpProductCommand, "Area", FunCommon.GetByteString(DataRow["Field2"], 30));
                                erpdb.SetParameterValue(insertErpProductCommand, "Comment", FunCommon.GetByteString(DataRow["Description"], 250));
                                erpdb.SetParameterValue(insertErpProductCommand, "namepy", GetPYString(DataRow["name"].ToString()));
                                try
                                {
                                    // A zero affected-row count logs the bare name. The insert
                                    // path leaves updateTime unstamped.
                                    if (erpdb.ExecuteNonQuery(insertErpProductCommand) == 0) err.AppendLine(string.Format("【{0}】", DataRow["name"].ToString()));
                                }
                                catch (Exception ex)
                                {
                                    err.AppendLine(string.Format("从ECT到分销同步商品【{0}】发生错误：{1}！", DataRow["name"].ToString(), ex.Message));
                                }
                            }
                            else
                            {
                                DataRow drErp = dsErp.Tables[0].Rows[0];
                                try
                                {
                                    // An empty key is sent if the matched row has no pTypeID
                                    // column.
                                    erpdb.SetParameterValue(updateErpProductCommand, "TypeID", drErp["pTypeID"]);
                                }
                                catch (Exception)
                                {
                                    erpdb.SetParameterValue(updateErpProductCommand, "TypeID", string.Empty);
                                }
                                erpdb.SetParameterValue(updateErpProductCommand, "UserCode", FunCommon.GetByteString(DataRow["SerialNumber"], 26));
                                erpdb.SetParameterValue(updateErpProductCommand, "FullName", FunCommon.GetByteString(DataRow["Name"], 66));
                                erpdb.SetParameterValue(updateErpProductCommand, "Standard", FunCommon.GetByteString(DataRow["Field1"], 40));
                                erpdb.SetParameterValue(updateErpProductCommand, "Area", FunCommon.GetByteString(DataRow["Field2"], 30));
                                erpdb.SetParameterValue(updateErpProductCommand, "Comment", FunCommon.GetByteString(DataRow["Description"], 256));
                                try
                                {
                                    // The CRM stamp follows the ERP update only if no exception
                                    // was thrown.
                                    erpdb.ExecuteNonQuery(updateErpProductCommand);
                                    db.SetParameterValue(updateEtInterunitCommand, "TypeID", DataRow["TypeID"]);
                                    db.ExecuteNonQuery(updateEtInterunitCommand);
                                }
                                catch (Exception ex)
                                {
                                    err.AppendLine(string.Format("从ECT到分销同步商品【{0}】发生错误：{1}！", DataRow["name"].ToString(), ex.Message));
                                }
                            }
                        }
                        break;
                    }
                    else if (Direction == 1)  //  从辉煌到CRM 数据传输基础档案 1（HHII->CRM）
                    {
                        // Pull identical to the commodity case. "00000" takes every undeleted leaf
                        // product; other values are prefixes.
                        if (erpTypeid == "00000")
                        {
                            queryErpCommand = erpdb.GetSqlStringCommand("SELECT pTypeID,pUserCode, pFullName, Area, Standard FROM dbo.ptype where deleted=0 and psonnum=0");
                        }
                        else
                        {
                            queryErpCommand = erpdb.GetSqlStringCommand("SELECT pTypeID,pUserCode,pFullName, Area, Standard FROM dbo.ptype where deleted=0 and pTypeid like @Typeid and psonnum=0");
                            erpTypeid = erpTypeid + "%";
                            erpdb.AddInParameter(queryErpCommand, "typeId", DbType.AnsiString, erpTypeid);
                        }
                        dsErp = erpdb.ExecuteDataSet(queryErpCommand);
                        if (dsErp == null || dsErp.Tables.Count == 0 || dsErp.Tables[0].Rows.Count == 0)
                        {
                            ErrMsg = "指定分销节点下没有数据！";
                            ErrCode = 0;
                            return;
                        }

                        // The first classification of each level becomes the classification of new
                        // commodities, or 0 if its table is empty.
                        object groupID1 = db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_CommodityClassification1 order by SortOrder asc");
                        object groupID2 = db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_CommodityClassification2 order by SortOrder asc");
                        object groupID3 = db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_CommodityClassification3 order by SortOrder asc");
                        if (groupID1 == null) groupID1 = 0;
                        if (groupID2 == null) groupID2 = 0;
                        if (groupID3 == null) groupID3 = 0;

                        // CRM commodities are matched by Name equal to pFullName.
                        queryErpCommand = db.GetSqlStringCommand("select typeid from CRM_Commodity where Name=@Name");
                        db.AddInParameter(queryErpCommand, "Name", DbType.AnsiString);

                        // Same CRM commodity insert procedure as in the class pull. Only the
                        // style, serial number, name, Field1 and Field2 change per row.
                        insertErpProductCommand = db.GetStoredProcCommand("spCRM_CommodityAdd");
                        db.AddParameter(insertErpProductCommand, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Default, DBNull.Value);
                        db.AddInParameter(insertErpProductCommand, "chvSerialNumber", DbType.AnsiString);
                        db.AddInParameter(insertErpProductCommand, "chvCreatorTypeID", DbType.AnsiString, "0000000000");
                        db.AddInParameter(insertErpProductCommand, "chvName", DbType.AnsiString);
                        db.AddInParameter(insertErpProductCommand, "chvUnit", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertErpProductCommand, "numPrice", DbType.Decimal);
                        db.AddInParameter(insertErpProductCommand, "chvDescription", DbType.AnsiString);
                        db.AddInParameter(insertErpProductCommand, "intClassification1", DbType.Int32, groupID1);
                        db.AddInParameter(insertErpProductCommand, "intClassification2", DbType.Int32, groupID2);
                        db.AddInParameter(insertErpProductCommand, "intClassification3", DbType.Int32, groupID3);
                        db.AddInParameter(insertErpProductCommand, "chvField1", DbType.AnsiString);
                        db.AddInParameter(insertErpProductCommand, "chvField2", DbType.AnsiString);
                        db.AddInParameter(insertErpProductCommand, "chvField3", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertErpProductCommand, "chvField4", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertErpProductCommand, "chvField5", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertErpProductCommand, "chvField6", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertErpProductCommand, "chvField7", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertErpProductCommand, "chvField8", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertErpProductCommand, "chvField9", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertErpProductCommand, "chvField10", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertErpProductCommand, "chvField11", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertErpProductCommand, "chvField12", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertErpProductCommand, "chvField13", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertErpProductCommand, "chvField14", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertErpProductCommand, "chvField15", DbType.AnsiString, string.Empty);
                        db.AddInParameter(insertErpProductCommand, "chvCostsPrice", DbType.Decimal, 0);
                        db.AddInParameter(insertErpProductCommand, "chvCostRound", DbType.Decimal, 0);
                        db.AddInParameter(insertErpProductCommand, "chvCostUnit", DbType.Decimal, 0);
                        db.AddInParameter(insertErpProductCommand, "chvRepariRound", DbType.Decimal, 0);
                        db.AddInParameter(insertErpProductCommand, "chvRepariUnit", DbType.Decimal, 0);
                        db.AddInParameter(insertErpProductCommand, "chvDepartment", DbType.AnsiString, Dep);
                        db.AddInParameter(insertErpProductCommand, "intDepartmentRange", DbType.Int32, 0);
                        db.AddInParameter(insertErpProductCommand, "intIsOrderFormShow", DbType.Int32, 0);
                        db.AddInParameter(insertErpProductCommand, "intIsOrderFormPriceShow", DbType.Int32, 0);
                        // This start value is replaced with crmTypeid before each call.
                        db.AddInParameter(insertErpProductCommand, "chvStyle", DbType.AnsiString, 30);
                        db.AddOutParameter(insertErpProductCommand, "chvTypeID", DbType.AnsiString, 30);

                        // Overwrites code, name, Field1 and Field2 and sets ModifyDate to now,
                        // which makes the commodity eligible for the next push.
                        updateCRMProdCommand = db.GetSqlStringCommand(@"update CRM_Commodity set SerialNumber=@chvSerialNumber,[ModifyDate] = GETDATE(),[Name] = @chvName,
                            	                                            [Price] = @Price,
	                                                                        [Description] = @chvDescription,
	                                                                        [Field1] = @chvField1,
	                                                                        [Field2] = @chvField2 where TypeID=@Typeid");
                        db.AddInParameter(updateCRMProdCommand, "chvSerialNumber", DbType.AnsiString);
                        db.AddInParameter(updateCRMProdCommand, "chvName", DbType.AnsiString);
                        db.AddInParameter(updateCRMProdCommand, "Price", DbType.Decimal);
                        db.AddInParameter(updateCRMProdCommand, "chvDescription", DbType.AnsiString);
                        db.AddInParameter(updateCRMProdCommand, "chvField1", DbType.AnsiString);
                        db.AddInParameter(updateCRMProdCommand, "chvField2", DbType.AnsiString);
                        db.AddInParameter(updateCRMProdCommand, "Typeid", DbType.AnsiString);

                        // For each ERP leaf product: insert it into the CRM or update the
                        // commodity with the same name.
                        foreach (DataRow DataRow in dsErp.Tables[0].Rows)
                        {
                            db.SetParameterValue(queryErpCommand, "Name", DataRow["pFullName"]);
                            object crmProdID = db.ExecuteScalar(queryErpCommand);
                            try
                            {
                                if (crmProdID == null)
                                {
                                    db.SetParameterValue(insertErpProductCommand, "chvStyle", crmTypeid);
                                    db.SetParameterValue(insertErpProductCommand, "chvSerialNumber", Utility.ConvertToStr(DataRow["pUserCode"]));
                                    db.SetParameterValue(insertErpProductCommand, "chvName", Utility.ConvertToStr(DataRow["pFullName"]));
                                    db.SetParameterValue(insertErpProductCommand, "chvField1", Utility.ConvertToStr(DataRow["Standard"]));
                                    db.SetParameterValue(insertErpProductCommand, "chvField2", Utility.ConvertToStr(DataRow["Area"]));
                                    // Status -101 is reported as a duplicated code. Other non-zero
                                    // values are logged as unknown.
                                    db.ExecuteNonQuery(insertErpProductCommand);
                                    returnValue = Convert.ToInt32(db.GetParameterValue(insertErpProductCommand, "ReturnValue"));
                                    if (returnValue != 0)
                                    {
                                        if (returnValue == -101)
                                        {
                                            err.AppendLine(string.Format("从分销到ECT同步商品【{0}】发生错误：商品编号重复！", Utility.ConvertToStr(DataRow["PFullName"])));
                                        }
                                        else
                                        {
                                            err.AppendLine(string.Format("从分销到ECT同步客户【{0}】发生错误：未知错误！", Utility.ConvertToStr(DataRow["PFullName"])));
                                        }
                                    }
                                }
                                else
                                {
                                    // The update path has no status check.
                                    db.SetParameterValue(updateCRMProdCommand, "chvSerialNumber", Utility.ConvertToStr(DataRow["pUserCode"]));
                                    db.SetParameterValue(updateCRMProdCommand, "chvName", Utility.ConvertToStr(DataRow["pFullName"]));
                                    db.SetParameterValue(updateCRMProdCommand, "chvField1", Utility.ConvertToStr(DataRow["Standard"]));
                                    db.SetParameterValue(updateCRMProdCommand, "chvField2", Utility.ConvertToStr(DataRow["Area"]));
                                    db.SetParameterValue(updateCRMProdCommand, "Typeid", crmProdID);
                                    db.ExecuteNonQuery(updateCRMProdCommand);
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failure ends only this product and is logged under its ERP
                                // full name.
                                err.AppendLine(string.Format("从分销到ECT同步商品【{0}】发生错误：{1}！", DataRow["PFullName"].ToString(), ex.Message));
                            }
                        }
                        break;
                    }
                    break;

                    // Any other kind sets the unsupported message. err stays empty, so ErrCode
                    // stays 0.
                    default:                    
                        ErrMsg = "不支持该类型数据同步";
                    break;
            }
            // Any logged row makes the whole result ErrCode -1, and the message lists each failed
            // row on its own line.
            if (err.Length > 0)
            {
                if (Direction == 0)
                {
                    // err may contain braces from names or exception text. Doubling them makes
                    // string.Format print them literally while {0} still becomes ObjectName. For
                    // example, err "【A{1}】" becomes "【A{{1}}】" and prints as "【A{1}】".
                    ErrMsg = "从CRM到辉煌同步完成，下列{0}同步发生错误：" + err.ToString().Replace("{", "{{").Replace("}", "}}");
                }
                else
                {
                    ErrMsg = "从辉煌到CRM同步完成，下列{0}同步发生错误：" + err.ToString().Replace("{", "{{").Replace("}", "}}");
                }
                ErrCode = -1;
            }
            // Runs on every path that reaches the end of the switch. Early returns skip it, and
            // their messages have no {0}. For a message without {0}, Format returns it unchanged.
            ErrMsg = string.Format(ErrMsg, ObjectName);
        }

        #endregion
    }
}
