/*
 * Copies customer and commodity records between a CRM SQL Server database and an ERP SQL Server
 * database, in either direction, and reports per-record failures in one message. Synchronization
 * picks the record kind, then calls SynInitFromCrm or SynInitFromERP, which load the source rows
 * and build the lookup and stamp commands through ref parameters. It then prepares insert and
 * update commands with default parameter values and loops over the rows. Each row is looked up on
 * the target side, mainly by name, and is inserted when absent or updated when found.
 * ProductVerIsOK checks the ERP database, and GetPYString with GetPYChar build the letter
 * abbreviation sent as a commodity's ERP namepy.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;
using ZalvoLio.Frame.Common;
using ZalvoLio.Frame.DataSync;
using Microsoft.Practices.EnterpriseLibrary.Data;


namespace ZalvoLio.Frame.DataSync
{
    /// <summary>
    /// Implements IDataSync over two Enterprise Library SqlDatabase handles. The instance keeps no
    /// other state, so every Synchronization call builds all of its commands and data sets again.
    /// </summary>
    public class CrmErpDataSync:IDataSync
    {
        /// <summary>
        /// CRM side. It holds CRM_Interunit, CRM_LinkMan and CRM_Commodity, which are read in the
        /// CRM-to-ERP direction, written in the ERP-to-CRM direction, and stamped with updateTime
        /// after successful CRM-to-ERP writes.
        /// </summary>
        private Database db;
        /// <summary>
        /// ERP side. It holds btype for customers and ptype for commodities. This is also the only
        /// database that ProductVerIsOK inspects.
        /// </summary>
        private Database erpdb;

        /// <summary>
        /// Both connection strings go straight into SqlDatabase, so both sides are addressed as SQL
        /// Server through the same Enterprise Library API.
        /// </summary>
        public CrmErpDataSync(string crmconstr, string erpconstr)
        {
            // The first string must point at the CRM database and the second at the ERP one,
            // because every query below is written for that fixed pairing.
            db = new Microsoft.Practices.EnterpriseLibrary.Data.Sql.SqlDatabase(crmconstr);
            erpdb = new Microsoft.Practices.EnterpriseLibrary.Data.Sql.SqlDatabase(erpconstr);
        }

        //数据同步
        public void Synchronization(int direction, string crmTypeId, string erpTypeId, string strObject, string dept, out string errMsg, out int errCode, int isSyncVip =0)
        {
            // direction 0 sends CRM records to the ERP and direction 1 sends ERP records to the
            // CRM. strObject is matched case-insensitively against interunit, isingle, commodity
            // and csingle. errCode ends at 0 when all records succeed or there is nothing to do.
            // It ends at -1 when any record failed or the ERP node check fails. errMsg always ends
            // with a readable summary.
            errCode = 0;
            // The success text is chosen first and is replaced later only when records fail or an
            // init check stops the run. Any direction other than 0 gets the ERP-to-CRM text, while
            // the branches below act only on 0 and 1.
            if (direction == 0)
                errMsg = "从CRM到财贸双全数据同步完成";
            else
                errMsg = "从财贸双全到CRM数据同步完成";

            // An empty or blank department falls back to "001". It is used only for the CRM
            // customer and commodity adds.
            if (String.IsNullOrWhiteSpace(dept))
                dept = "001"; //默认组织机构

            //错误记录对象
            StringBuilder rtnErrRecord = new StringBuilder();

            
            #region 申明相关对象
            // Which role each command plays depends on the direction, because the init helpers
            // fill them by ref. For example, sqlList2 is the pending CRM rows query when it comes
            // from SynInitFromCrm, and the CRM lookup by name when it comes from SynInitFromERP.
            // rtnErrRecord, declared just above, collects one line per failed record, and the
            // loops carry on after each failure.
            DbCommand sqlList = null;               //CRM添加联系人命令
            DbCommand sqlList1 = null;              //CRM联系人查询命令
            DbCommand sqlList2 = null;              //CRM待同步记录的查询命令
            DbCommand sqlInsert = null;             //插入命令
            DbCommand sqlUpdate = null;             //更新命令
            DbCommand sqlClientLink = null;         //CRM修改数据同步时间命令
            // In the CRM-to-ERP direction this holds the ERP lookup built by SynInitFromCrm. It is
            // named for products but is also used for customers.
            DbCommand sqlProductLink = null;        //ERP查询命令
            DbCommand commandQuery = null;          //用于查询的ERP命令

            // dsInterunit holds the CRM rows to send in direction 0. erpDataSet holds the ERP rows
            // to send in direction 1, and in direction 0 it holds the ERP lookup result for the
            // current row.
            DataSet dsInterunit = null;             //CRM查询数据集
            DataSet erpDataSet = null;              //ERP查询数据集

            // Classification slots for SynInitFromERP. Only the first three are ref parameters and
            // come back filled. The customer path passes bpDefaultLinkMan in the first slot, and
            // the commodity path passes Classification1.
            object Classification1 = null;          //CRM一级分类ID
            object Classification2 = null;          //CRM2级分类ID
            object Classification3 = null;          //CRM3级分类ID
            object Classification4 = null;          //业务伙伴2级分类ID
            object Classification6 = null;          //业务伙伴4级分类ID
            object Classification7 = null;          //业务伙伴5级分类ID
            object Classification8 = null;          //业务伙伴6级分类ID
            object bpDefaultLinkMan = null;        //联系人分类ID

            // Holds the stored procedure return value of the most recent insert or update. Every
            // check below treats 0 as success.
            int ReturnOff = 0;              //返回参数 是否执行成功
            DataRow InterunitRow;

            // CrmType stays empty for any strObject outside the four names, and that selects the
            // unsupported-type message. Otherwise it is the word placed into {0} of the final
            // error message.
            string CrmType = string.Empty;
            string ErpType = string.Empty;
            // Lowercasing first lets "Interunit", "ISINGLE" and other casings reach the same case
            // labels and the same branch tests further down.
            string tmpStr = strObject.ToLower();
            switch (tmpStr)
            {
                case "interunit":
                case "isingle":
                    CrmType = "客户";
                    break;
                case "commodity":
                case "csingle":
                    CrmType = "商品";
                    break;
            }
            #endregion

            // An unsupported type ends here with errCode still 0. The final string.Format leaves
            // this message unchanged because it contains no {0}.
            if (CrmType == string.Empty)
            {
                errMsg = "不支持该类型数据同步";
            }
            #region CRM到分销
            else if (direction == 0) 
            {
                #region 同步客户


                // _type 2 reads every pending customer under a CRM class, and _type 1 reads a
                // single customer. SynInitFromCrm treats any positive type as a customer and 1 as
                // the single case.
                if (tmpStr == "interunit" || tmpStr == "isingle")
                {
                    int _type = 0;
                    if (strObject.ToLower() == "interunit")
                        _type = 2;
                    else
                        _type = 1;

                    // SynInitFromCrm fills the ref arguments by position. sqlList2 receives the
                    // pending CRM rows query, sqlList1 the first-contact query, sqlClientLink the
                    // updateTime stamp and sqlProductLink the ERP lookup by Fullname, and
                    // dsInterunit receives the rows. A true result means there is nothing to sync
                    // or the ERP node is missing. The method then returns with errMsg and errCode
                    // from the helper and skips the final formatting step.
                    if (SynInitFromCrm(ref sqlList2, ref sqlList1, ref sqlClientLink, ref sqlProductLink,
                        crmTypeId, erpTypeId, ref errMsg, ref errCode, _type, ref dsInterunit))
                    {
                        return;
                    }

                    // The ERP customer insert procedure gets a ReturnValue parameter before its
                    // other parameters are discovered. Its value is read after each call to tell
                    // success (0) from failure.
                    ErpType = "P_BAS_InsertB";
                    sqlInsert = erpdb.GetStoredProcCommand(ErpType);
                    erpdb.AddParameter(sqlInsert, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Default, DBNull.Value);
                    erpdb.DiscoverParameters(sqlInsert);
                    #region 同步客户
                    // Every discovered parameter, except those whose direction is Output, gets a
                    // default here, so the per-row code only overrides the fields it names. For
                    // example, @parid becomes erpTypeId, so every new customer is created under
                    // that ERP node. Names are compared lowercased, so the case used in the
                    // procedure does not matter.
                    foreach (DbParameter param in sqlInsert.Parameters)
                    {
                        if (param.Direction != ParameterDirection.Output)
                        {
                            string paramName = param.ParameterName.ToLower();
                            switch (paramName)
                            {
                                case "@parid"://当前客户节点，默认为根节点
                                    param.Value = erpTypeId;
                                    break;
                                case "@dbname"://固定
                                    param.Value = "btype";
                                    break;
                                case "@name":
                                case "@area":
                                case "@areatypeid":
                                case "@attnid":
                                case "@taxregnum":
                                case "@settleid":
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
                                    param.Value = string.Empty;
                                    break;
                                // A new customer's balances and limits start at zero. The update
                                // path instead copies these values from the existing ERP row.
                                case "@artotal00":
                                case "@aptotal00":
                                case "@upperlimit":
                                case "@aplimit":
                                    param.Value = "0";
                                    break;
                                case "@rdate":
                                case "@deleted":
                                case "@isweiwai":
                                case "@preprice":
                                case "@settlemode":
                                case "@bquality":
                                    param.Value = 0;
                                    break;
                                // @etypeid gets the same fixed value on insert and on update, so
                                // no per-row value is ever sent for it.
                                case "@etypeid":
                                    param.Value = "00001";
                                    break;
                                default://其他参数系统不允许为空
                                    param.Value = DBNull.Value;
                                    break;
                            }

                            if (param.Value == null) param.Value = DBNull.Value;//兼容性控制
                        }
                    }

                    // The update procedure has a shorter default list. The per-row code fills
                    // nearly all other fields, mostly from the existing ERP record found by the
                    // lookup.
                    ErpType = "P_BAS_UpdateB";
                    sqlUpdate = erpdb.GetStoredProcCommand(ErpType);
                    erpdb.AddParameter(sqlUpdate, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Default, DBNull.Value);
                    erpdb.DiscoverParameters(sqlUpdate);
                    foreach (DbParameter param in sqlUpdate.Parameters)
                    {
                        if (param.Direction != ParameterDirection.Output)
                        {
                            string paramName = param.ParameterName.ToLower();
                            switch (paramName)
                            {
                                case "@area":
                                case "@telandaddress":
                                case "@attnid":
                                case "@taxregnum":
                                case "@mobile":
                                case "@settleid":
                                    param.Value = string.Empty;
                                    break;
                                case "@etypeid":
                                    param.Value = "00001";
                                    break;
                                case "@settlemode":
                                case "@bquality":
                                case "@isweiwai":
                                    param.Value = 0;
                                    break;
                                default://其他参数系统不允许为空
                                    param.Value = DBNull.Value;
                                    break;
                            }

                            if (param.Value == null) param.Value = DBNull.Value;//兼容性控制
                        }
                    }

                    #endregion
                    // For each pending CRM customer, the loop reads its contact, looks up the ERP
                    // customer by name, and then inserts or updates it. The CRM row is stamped
                    // only when the ERP procedure returns 0, so a failed row is never stamped by
                    // this run.
                    foreach (DataRow row in dsInterunit.Tables[0].Rows)
                    {
                        //查询联系人
                        db.SetParameterValue(sqlList1, "InterunitTypeID", row["TypeID"]);
                        // The contact query returns at most one row, with the default contact
                        // first. With no contact, bpName is the empty string and the insert sends
                        // an empty Person.
                        DataSet bpLinkManDataSet = db.ExecuteDataSet(sqlList1);
                        object bpName;//联系人
                        if (bpLinkManDataSet != null && bpLinkManDataSet.Tables.Count != 0 && bpLinkManDataSet.Tables[0].Rows.Count != 0)
                        {
                            InterunitRow = bpLinkManDataSet.Tables[0].Rows[0];
                            bpName = FunCommon.GetByteString(InterunitRow["name"], 50);
                        }
                        else
                        {
                            bpName = string.Empty;
                        }

                        int isclient = 0;
                        //查找财贸双全系统是否存在这个客户
                        erpdb.SetParameterValue(sqlProductLink, "Fullname", row["name"]);
                        // Only Fullname is set, and the lookup returns at most one ERP row. The
                        // choice between insert and update therefore depends on the full name
                        // alone, not on the serial number.
                        erpDataSet = erpdb.ExecuteDataSet(sqlProductLink);
                        // Zero rows means no ERP customer has this full name, so a new one is
                        // inserted under erpTypeId.
                        if (erpDataSet.Tables[0].Rows.Count == 0)
                        {
                            //查询父节点是否为客户
                            DbCommand isClientQuery = erpdb.GetSqlStringCommand("select isClient from btype where typeId=@typeId");
                            erpdb.AddInParameter(isClientQuery, "typeId", DbType.AnsiString, erpTypeId);
                            // The new customer's isclient is copied from the parent node
                            // erpTypeId. This command is built again for every inserted row.
                            isclient = (int)erpdb.ExecuteScalar(isClientQuery);

                            // CRM SerialNumber becomes the ERP UserCode. CRM Name fills both Name
                            // and FullName, with the different limits 26 and 200. CRM TelePhone is
                            // stored in the ERP area field.
                            erpdb.SetParameterValue(sqlInsert, "UserCode", FunCommon.GetByteString(row["SerialNumber"], 26));
                            erpdb.SetParameterValue(sqlInsert, "Name", FunCommon.GetByteString(row["Name"], 26));
                            erpdb.SetParameterValue(sqlInsert, "NamePy", FunCommon.GetByteString(row["interunitNamepy"], 66));
                            erpdb.SetParameterValue(sqlInsert, "area", FunCommon.GetByteString(row["TelePhone"], 66));

                            erpdb.SetParameterValue(sqlInsert, "telAndAddress", FunCommon.GetByteString(row["FullAddress"], 66));
                            erpdb.SetParameterValue(sqlInsert, "Fax", FunCommon.GetByteString(row["Fax"], 50));
                            erpdb.SetParameterValue(sqlInsert, "PostCode", FunCommon.GetByteString(row["Field5"], 50));
                            // Person is the name of the CRM contact read at the top of the loop,
                            // or empty when the customer has no contact.
                            erpdb.SetParameterValue(sqlInsert, "Person", FunCommon.GetByteString(bpName, 50));
                            erpdb.SetParameterValue(sqlInsert, "account", FunCommon.GetByteString(row["Field6"], 50)); //CRM开户名称对应开户银行
                            erpdb.SetParameterValue(sqlInsert, "bankacount", FunCommon.GetByteString(row["Field2"], 50)); //CRM银行帐号对应开户账户
                            erpdb.SetParameterValue(sqlInsert, "TaxNumber", FunCommon.GetByteString(row["Field3"], 50));
                            erpdb.SetParameterValue(sqlInsert, "FullName", FunCommon.GetByteString(row["Name"], 200));
                            erpdb.SetParameterValue(sqlInsert, "Comment", FunCommon.GetByteString(row["Description"], 1000));
                            erpdb.SetParameterValue(sqlInsert, "Email", FunCommon.GetByteString(row["Email"], 100));
                            erpdb.SetParameterValue(sqlInsert, "isclient", isclient);

                            // A nonzero ReturnValue or an exception records the customer name and
                            // moves on to the next row, leaving the CRM row unstamped.
                            try
                            {
                                erpdb.ExecuteNonQuery(sqlInsert);
                                ReturnOff = Convert.ToInt32(erpdb.GetParameterValue(sqlInsert, "ReturnValue"));
                                if (ReturnOff != 0)
                                {
                                    rtnErrRecord.AppendLine(string.Format("【{0}】", row["name"].ToString()));
                                }
                                else
                                {
                                    // Stamping updateTime here is the only place a successfully
                                    // inserted customer is marked in the CRM.
                                    db.SetParameterValue(sqlClientLink, "TypeID", row["TypeID"]);
                                    db.ExecuteNonQuery(sqlClientLink);
                                }
                            }
                            catch (Exception ex)
                            {
                                rtnErrRecord.AppendLine(string.Format("从CRM到财贸双全同步客户【{0}】发生错误：{1}！", row["name"].ToString(), ex.Message));
                            }

                        }
                        else
                        {
                            // On a match the first ERP row supplies the key and most stored
                            // fields. UserCode, Name, FullName, NamePy, balances, limits, flags
                            // and Comment1 to Comment8 therefore keep their ERP values. The CRM
                            // supplies only phone, address, fax, post code, bank details, tax
                            // number, description and email.
                            InterunitRow = erpDataSet.Tables[0].Rows[0];
                            // bpName is replaced by the ERP Person, so on the update path the CRM
                            // contact read above is not sent.
                            bpName = InterunitRow["person"];
                            try
                            {
                                erpdb.SetParameterValue(sqlUpdate, "TypeID", InterunitRow["TypeID"]);
                            }
                            catch (Exception)
                            {
                                erpdb.SetParameterValue(sqlUpdate, "TypeID", string.Empty);//如存在相同的客户存在，无法更新合作伙伴类型，兼容由产品开发物流同步的客户数据
                            }
                            erpdb.SetParameterValue(sqlUpdate, "dbname", "btype");
                            // These identity fields are read back from the ERP row and not from
                            // the CRM, so an update never renames or renumbers the ERP customer.
                            erpdb.SetParameterValue(sqlUpdate, "FullName", FunCommon.GetByteString(InterunitRow["FullName"], 200));
                            erpdb.SetParameterValue(sqlUpdate, "UserCode", FunCommon.GetByteString(InterunitRow["UserCode"], 26));
                            erpdb.SetParameterValue(sqlUpdate, "Name", FunCommon.GetByteString(InterunitRow["Name"], 26));
                            erpdb.SetParameterValue(sqlUpdate, "NamePy", FunCommon.GetByteString(InterunitRow["NamePy"], 66));
                            erpdb.SetParameterValue(sqlUpdate, "area", FunCommon.GetByteString(row["TelePhone"], 66));
                            erpdb.SetParameterValue(sqlUpdate, "telAndAddress", FunCommon.GetByteString(row["FullAddress"], 66));
                            erpdb.SetParameterValue(sqlUpdate, "Fax", FunCommon.GetByteString(row["Fax"], 50));
                            erpdb.SetParameterValue(sqlUpdate, "PostCode", FunCommon.GetByteString(row["Field5"], 50));
                            erpdb.SetParameterValue(sqlUpdate, "Person", FunCommon.GetByteString(bpName, 50));
                            erpdb.SetParameterValue(sqlUpdate, "account", FunCommon.GetByteString(row["Field6"], 50));
                            erpdb.SetParameterValue(sqlUpdate, "bankacount", FunCommon.GetByteString(row["Field2"], 50));
                            erpdb.SetParameterValue(sqlUpdate, "TaxNumber", FunCommon.GetByteString(row["Field3"], 50));
                            erpdb.SetParameterValue(sqlUpdate, "Artotal00", InterunitRow["Artotal00"]);
                            erpdb.SetParameterValue(sqlUpdate, "Aptotal00", InterunitRow["Aptotal00"]);
                            erpdb.SetParameterValue(sqlUpdate, "AreaTypeId", InterunitRow["AreaTypeId"].ToString());
                            erpdb.SetParameterValue(sqlUpdate, "Comment", FunCommon.GetByteString(row["Description"], 1000));
                            erpdb.SetParameterValue(sqlUpdate, "EMail", row["EMail"]);
                            erpdb.SetParameterValue(sqlUpdate, "isclient", InterunitRow["isclient"]);
                            erpdb.SetParameterValue(sqlUpdate, "preprice", InterunitRow["preprice"]);
                            // upperlimit is filled from the ERP arlimit column of the matched row.
                            erpdb.SetParameterValue(sqlUpdate, "upperlimit", InterunitRow["arlimit"]);
                            erpdb.SetParameterValue(sqlUpdate, "deleted", InterunitRow["deleted"]);
                            erpdb.SetParameterValue(sqlUpdate, "aplimit", InterunitRow["aplimit"]);
                            erpdb.SetParameterValue(sqlUpdate, "rdate", InterunitRow["rdate"]);
                            erpdb.SetParameterValue(sqlUpdate, "Comment1", InterunitRow["Comment1"]);
                            erpdb.SetParameterValue(sqlUpdate, "Comment2", InterunitRow["Comment2"]);
                            erpdb.SetParameterValue(sqlUpdate, "Comment3", InterunitRow["Comment3"]);
                            erpdb.SetParameterValue(sqlUpdate, "Comment4", InterunitRow["Comment4"]);
                            erpdb.SetParameterValue(sqlUpdate, "Comment5", InterunitRow["Comment5"]);
                            erpdb.SetParameterValue(sqlUpdate, "Comment6", InterunitRow["Comment6"]);
                            erpdb.SetParameterValue(sqlUpdate, "Comment7", InterunitRow["Comment7"]);
                            erpdb.SetParameterValue(sqlUpdate, "Comment8", InterunitRow["Comment8"]);
                            try
                            {
                                erpdb.ExecuteNonQuery(sqlUpdate);
                                ReturnOff = Convert.ToInt32(erpdb.GetParameterValue(sqlUpdate, "ReturnValue"));

                                // -1124 gets a message that also names the ERP UserCode. Any other
                                // nonzero code only names the customer. Neither case stamps the
                                // CRM row.
                                if (ReturnOff == -1124)//ERP系统客户名称重复
                                {
                                    rtnErrRecord.AppendLine(string.Format("【{0}】，客户编号【{1}】重复", row["name"].ToString(), InterunitRow["UserCode"]));
                                }
                                else if (ReturnOff != 0)
                                {
                                    rtnErrRecord.AppendLine(string.Format("【{0}】", row["name"].ToString()));
                                }
                                else
                                {
                                    // The stamp is written only after a zero return code, the same
                                    // rule as on the insert path.
                                    db.SetParameterValue(sqlClientLink, "TypeID", row["TypeID"]);
                                    db.ExecuteNonQuery(sqlClientLink);
                                }
                            }
                            catch (Exception ex)
                            {
                                rtnErrRecord.AppendLine(string.Format("从CRM到财贸双全同步客户【{0}】发生错误：{1}！", row["name"].ToString(), ex.Message));
                            }
                        }
                    }
                }
                #endregion

                #region 同步商品
                // _type 0 reads all pending commodities of a CRM style, and -1 reads a single
                // commodity by TypeID. SynInitFromCrm sends both to its commodity branch because
                // neither is positive.
                if (tmpStr == "commodity" || tmpStr == "csingle")
                {
                    int _type = 0;
                    if (strObject.ToLower() == "commodity")
                        _type = 0;
                    else
                        _type = -1;

                    // For commodities SynInitFromCrm leaves sqlList1 untouched. sqlProductLink
                    // becomes the ptype lookup by Fullname or UserCode.
                    if (SynInitFromCrm(ref sqlList2, ref sqlList1, ref sqlClientLink, ref sqlProductLink,
                        crmTypeId, erpTypeId, ref errMsg, ref errCode, _type, ref dsInterunit))
                    {
                        return;
                    }
                                      
                    // The commodity procedures get no ReturnValue parameter. Insert success is
                    // judged from the affected-row count, and update success only from the absence
                    // of an exception.
                    ErpType = "P_BAS_InsertP";
                    sqlInsert = erpdb.GetStoredProcCommand(ErpType);
                    erpdb.DiscoverParameters(sqlInsert);

                    // Commodity insert defaults include unit rates of 1, a tax of 17 and goodsprop
                    // "00001". Per-row values set below replace only the fields they name.
                    foreach (DbParameter param in sqlInsert.Parameters)
                    {
                        // As with customers, only Output parameters are skipped. Every input,
                        // input-output and return-value parameter gets a value before any row is
                        // processed.
                        if (param.Direction != ParameterDirection.Output)
                        {
                            string paramName = param.ParameterName.ToLower();
                            switch (paramName)
                            {
                                case "@parid"://当前商品节点，默认为根节点
                                    param.Value = erpTypeId;
                                    break;
                                case "@dbname"://固定
                                    param.Value = "ptype";
                                    break;
                                case "@btypeid":
                                case "@name":
                                case "@standard":
                                case "@type":
                                case "@area":
                                case "@unit1":
                                case "@unit2":
                                case "@comment":
                                case "@namepy":
                                case "@barcode":
                                case "@brandtype":
                                case "@custom1":
                                case "@custom2":
                                case "@custom3":
                                case "@custom4":
                                case "@custom5":
                                case "@unitother":
                                case "@comment1":
                                case "@comment2":
                                case "@comment3":
                                case "@comment4":
                                case "@comment5":
                                case "@comment6":
                                case "@comment7":
                                case "@comment8":
                                case "@barcode1":
                                case "@barcode2":
                                case "@ktypeid":
                                case "@workshop":
                                    param.Value = string.Empty;
                                    break;
                                case "@safedaycount":
                                case "@preprice1":
                                case "@preprice2":
                                case "@preprice3":
                                case "@preprice4":
                                case "@preprice5":
                                case "@preprice6":
                                case "@price9":
                                case "@lifemonth":
                                case "@lifeday":
                                case "@costmode":
                                case "@assist":
                                case "@serial":
                                case "@classp2":
                                case "@minsaleprice":

                                case "@quoteprice":
                                case "@uselistcode":
                                case "@checkcustom":
                                case "@refprice":
                                case "@safeqty":
                                case "@definunit":
                                case "@defoutunit":
                                case "@shelflife":

                                case "@bpurchase":
                                case "@bproduce":
                                case "@bconsign":
                                case "@costprice":
                                case "@workplanvchcode":
                                case "@beforedate":
                                case "@producebeforeday":
                                case "@consignbeforeday":
                                    param.Value = 0;
                                    break;
                                case "@unitrate1":
                                case "@unitrate2":
                                    param.Value = 1;
                                    break;
                                case "@deleted":
                                case "@istaxprice":

                                case "@bblockno":
                                case "@bcustom1":
                                case "@bcustom2":
                                case "@bcustom3":
                                case "@bcustom4":
                                case "@manserialnum":
                                    param.Value = false;
                                    break;
                                case "@goodsprop":
                                    param.Value = "00001";
                                    break;
                                case "@tax":
                                    param.Value = 17;
                                    break;
                                default://其他参数系统不允许为空
                                    param.Value = DBNull.Value;
                                    break;
                            }

                            if (param.Value == null) param.Value = DBNull.Value;//兼容性控制
                        }
                    }

                    // The update defaults repeat most insert defaults. Unlike the insert,
                    // @bblockno, @bcustom1 to @bcustom4 and @manserialnum default to 0 here
                    // instead of false, and @takeout, @unit3 and @unitfz are listed only here.
                    ErpType = "P_BAS_updateP";
                    sqlUpdate = erpdb.GetStoredProcCommand(ErpType);
                    erpdb.DiscoverParameters(sqlUpdate);
                    
                    foreach (DbParameter param in sqlUpdate.Parameters)
                    {
                        if (param.Direction != ParameterDirection.Output)
                        {
                            string paramName = param.ParameterName.ToLower();
                            switch (paramName)
                            {
                                // The update also sets @parid to erpTypeId, so every updated
                                // commodity is sent with that ERP node as its parent.
                                case "@parid":
                                    param.Value = erpTypeId;
                                    break;
                                case "@dbname":
                                    param.Value = "ptype";
                                    break;
                                case "@btypeid":
                                case "@ktypeid":
                                case "@name":
                                case "@standard":
                                case "@type":
                                case "@area":
                                case "@unit1":
                                case "@unit2":
                                case "@comment":
                                case "@namepy":
                                case "@barcode":
                                case "@brandtype":
                                case "@custom1":
                                case "@custom2":
                                case "@custom3":
                                case "@custom4":
                                case "@custom5":
                                case "@unitother":
                                case "@workshop":
                                case "@comment1":
                                case "@comment2":
                                case "@comment3":
                                case "@comment4":
                                case "@comment5":
                                case "@comment6":
                                case "@comment7":
                                case "@comment8":
                                case "@barcode1":
                                case "@barcode2":
                                    param.Value = string.Empty;
                                    break;
                                case "@goodsprop":
                                    param.Value = "00001";
                                    break;
                                case "@safedaycount":
                                case "@preprice1":
                                case "@preprice2":
                                case "@preprice3":
                                case "@preprice4":
                                case "@preprice5":
                                case "@preprice6":
                                case "@price9":
                                case "@lifemonth":
                                case "@lifeday":
                                case "@costmode":
                                case "@assist":
                                case "@serial":
                                case "@classp2":
                                case "@minsaleprice":
                                case "@quoteprice":
                                case "@checkcustom":
                                case "@uselistcode":
                                case "@safeqty":
                                case "@beforedate":
                                case "@workplanvchcode":
                                case "@costprice":
                                case "@bblockno":
                                case "@bcustom1":
                                case "@bcustom2":
                                case "@refprice":
                                case "@manserialnum":
                                case "@unit3":
                                case "@unitfz":
                                case "@definunit":
                                case "@defoutunit":
                                case "@bpurchase":
                                case "@bproduce":
                                case "@bconsign":
                                case "@bcustom3":
                                case "@bcustom4":
                                case "@shelflife":
                                case "@producebeforeday":
                                case "@consignbeforeday":
                                    param.Value = 0;
                                    break;
                                case "@unitrate1":
                                case "@unitrate2":
                                    param.Value = 1;
                                    break;
                                case "@deleted":
                                case "@istaxprice":
                                case "@takeout":
                                    param.Value = false;
                                    break;
                                case "@tax":
                                    param.Value = 17;
                                    break;
                                default:
                                    param.Value = DBNull.Value;
                                    break;
                            }

                            if (param.Value == null) param.Value = DBNull.Value;//兼容性控制
                        }
                    }

                    // Each pending CRM commodity is matched in the ERP by full name, or by an
                    // undeleted UserCode taken from its SerialNumber. One hit is enough to choose
                    // the update.
                    foreach (DataRow row in dsInterunit.Tables[0].Rows)
                    {
                        //查找财贸双全系统是否存在这个商品
                        erpdb.SetParameterValue(sqlProductLink, "Fullname", row["name"]);
                        erpdb.SetParameterValue(sqlProductLink, "UserCode", FunCommon.GetByteString(row["SerialNumber"], 26));
                        erpdb.SetParameterValue(sqlProductLink, "parId", erpTypeId);
                        erpDataSet = erpdb.ExecuteDataSet(sqlProductLink);

                        // No row on either criterion means the commodity is new to the ERP, so it
                        // is inserted under erpTypeId.
                        if (erpDataSet.Tables[0].Rows.Count == 0)
                        {
                            // CRM SerialNumber, Name, Field1, Field2, Price and Description become
                            // the ERP UserCode, FullName, Standard, Area, Preprice1 and Comment.
                            // All other fields keep the defaults set above.
                            erpdb.SetParameterValue(sqlInsert, "UserCode", FunCommon.GetByteString(row["SerialNumber"], 26));
                            erpdb.SetParameterValue(sqlInsert, "FullName", FunCommon.GetByteString(row["Name"], 66));
                            erpdb.SetParameterValue(sqlInsert, "Standard", FunCommon.GetByteString(row["Field1"], 40));
                            erpdb.SetParameterValue(sqlInsert, "Area", FunCommon.GetByteString(row["Field2"], 30));
                            // An empty or DBNull price is sent as 0, because DBNull.ToString() is
                            // the empty string. Any other value is sent as the raw Price object.
                            erpdb.SetParameterValue(sqlInsert, "Preprice1", row["Price"].ToString() == "" ? 0 : row["Price"]);
                            erpdb.SetParameterValue(sqlInsert, "Comment", FunCommon.GetByteString(row["Description"], 250));
                            // namepy is built from the name by GetPYString. For example, "AB 1"
                            // becomes "AB1", and each character outside printable ASCII becomes
                            // one initial or "*".
                            erpdb.SetParameterValue(sqlInsert, "namepy", GetPYString(row["name"].ToString()));

                            try
                            {
                                // The insert counts as failed only when ExecuteNonQuery reports
                                // 0 affected rows; otherwise the CRM row is stamped.
                                if (erpdb.ExecuteNonQuery(sqlInsert) != 0)
                                {
                                    // Stamping updateTime makes the query in SynInitFromCrm skip
                                    // this commodity until its ModifyDate moves past the stamp
                                    // again.
                                    db.SetParameterValue(sqlClientLink, "TypeID", row["TypeID"]);
                                    db.ExecuteNonQuery(sqlClientLink);
                                }
                                else
                                {
                                    // A zero count records the name and leaves the CRM row
                                    // unstamped, so it is read again on the next run.
                                    rtnErrRecord.AppendLine(string.Format("【{0}】", row["name"].ToString()));
                                }
                            }
                            catch (Exception ex)
                            {
                                rtnErrRecord.AppendLine(string.Format("从财贸双全到分销同步商品【{0}】发生错误：{1}！", row["name"].ToString(), ex.Message));
                            }
                        }
                        else
                        {                            
                            // The found ERP TypeID identifies the commodity to update. CRM values
                            // overwrite UserCode, FullName, Standard, Area, Preprice1 and Comment,
                            // and every other parameter keeps its default from above.
                            InterunitRow = erpDataSet.Tables[0].Rows[0];
                            try
                            {
                                erpdb.SetParameterValue(sqlUpdate, "TypeID", InterunitRow["TypeID"]);
                            }
                            catch (Exception)
                            {
                                erpdb.SetParameterValue(sqlUpdate, "TypeID", string.Empty);
                            }
                            erpdb.SetParameterValue(sqlUpdate, "UserCode", FunCommon.GetByteString(row["SerialNumber"], 26));
                            erpdb.SetParameterValue(sqlUpdate, "FullName", FunCommon.GetByteString(row["Name"], 66));
                            erpdb.SetParameterValue(sqlUpdate, "Standard", FunCommon.GetByteString(row["Field1"], 40));
                            erpdb.SetParameterValue(sqlUpdate, "Area", FunCommon.GetByteString(row["Field2"], 30));
                            erpdb.SetParameterValue(sqlUpdate, "Preprice1", row["Price"].ToString() == "" ? 0 : row["Price"]);
                            // The update allows 256 for Comment, while the insert allows 250.
                            erpdb.SetParameterValue(sqlUpdate, "Comment", FunCommon.GetByteString(row["Description"], 256));

                            // Any update that does not throw stamps the CRM row, whatever the
                            // procedure reported, because no return value is read on this path.
                            try
                            {
                                erpdb.ExecuteNonQuery(sqlUpdate);
                                db.SetParameterValue(sqlClientLink, "TypeID", row["TypeID"]);
                                db.ExecuteNonQuery(sqlClientLink);
                            }
                            catch (Exception ex)
                            {
                                rtnErrRecord.AppendLine(string.Format("从财贸双全到分销同步商品【{0}】发生错误：{1}！", row["name"].ToString(), ex.Message));
                            }
                        }
                    }
                }
                #endregion
            }
            #endregion
            #region 分销到CRM
            else if (direction == 1)
            {
                #region 同步客户
                // In this direction only "interunit" is acted on. Every undeleted ERP leaf
                // customer whose parId begins with erpTypeId is sent to the CRM.
                if (tmpStr == "interunit" || tmpStr == "isingle")
                {
                    if (strObject.ToLower() == "interunit")
                    {
                        // Type 2 makes SynInitFromERP take its customer branch. bpDefaultLinkMan
                        // receives the first linkman classification id through the Classification1
                        // slot, sqlList2 the CRM lookup by name, sqlList1 the contact lookup, and
                        // erpDataSet the ERP rows.
                        if (SynInitFromERP(ref sqlList2, ref sqlList1, ref commandQuery, ref erpDataSet, ref bpDefaultLinkMan, ref Classification2, ref Classification3, Classification4, Classification6,
                           Classification7, Classification8, crmTypeId, erpTypeId, ref errMsg, ref errCode, 2))
                        {
                            return;
                        }

                        // The CRM add, contact-add and modify commands come from
                        // CrmParametersInit. The contact command is built with the default linkman
                        // classification returned by SynInitFromERP.
                        sqlInsert = CrmParametersInit.CrmInterunitAddInit(db, dept, crmTypeId);
                        sqlList = CrmParametersInit.CrmLinkManAddInit(db, bpDefaultLinkMan);
                        // The modify command is used only when a CRM customer with the ERP
                        // FullName already exists.
                        sqlUpdate = CrmParametersInit.CrmInterunitModifyInit(db);

                        // Each ERP customer is matched to the CRM by its FullName against CRM
                        // Name. ExecuteScalar returns null when no CRM customer has that name, and
                        // that selects the insert.
                        foreach (DataRow row in erpDataSet.Tables[0].Rows)
                        {
                            db.SetParameterValue(sqlList2, "Name", row["FullName"]);
                            object Typeid = db.ExecuteScalar(sqlList2);

                            try
                            {
                                if (Typeid == null)
                                {
                                    // The CRM serial number is UserCode followed by the ERP
                                    // typeId, so UserCode "K01" and typeId "0001" give "K010001".
                                    // ERP area becomes the CRM telephone. telAndAddress,
                                    // Bankacount, TaxNumber, PostCode and BankAndAcount go to
                                    // Field1, Field2, Field3, Field5 and Field6.
                                    db.SetParameterValue(sqlInsert, "chvSerialNumber", FunCommon.GetByteString(Utility.ConvertToStr(row["UserCode"].ToString() + row["typeId"].ToString()), 30));
                                    db.SetParameterValue(sqlInsert, "chvName", FunCommon.GetByteString(Utility.ConvertToStr(row["FullName"]), 400));
                                    db.SetParameterValue(sqlInsert, "chvTelephone", FunCommon.GetByteString(Utility.ConvertToStr(row["area"]), 200));
                                    db.SetParameterValue(sqlInsert, "chvFax", FunCommon.GetByteString(Utility.ConvertToStr(row["fax"]), 200));
                                    db.SetParameterValue(sqlInsert, "chvEmail", FunCommon.GetByteString(Utility.ConvertToStr(row["email"]), 100));
                                    db.SetParameterValue(sqlInsert, "chvDescription", FunCommon.GetByteString(Utility.ConvertToStr(row["comment"]), 8000));
                                    db.SetParameterValue(sqlInsert, "chvField1", FunCommon.GetByteString(Utility.ConvertToStr(row["telAndAddress"]), 100));
                                    db.SetParameterValue(sqlInsert, "chvField2", FunCommon.GetByteString(Utility.ConvertToStr(row["Bankacount"]), 100));
                                    db.SetParameterValue(sqlInsert, "chvField3", FunCommon.GetByteString(Utility.ConvertToStr(row["TaxNumber"]), 100));
                                    db.SetParameterValue(sqlInsert, "chvField5", FunCommon.GetByteString(Utility.ConvertToStr(row["PostCode"]), 100));
                                    db.SetParameterValue(sqlInsert, "chvField6", FunCommon.GetByteString(Utility.ConvertToStr(row["BankAndAcount"]), 100));


                                    // On success the new CRM id comes back through the chvTypeID
                                    // parameter and replaces the null lookup result in Typeid.
                                    db.ExecuteNonQuery(sqlInsert);
                                    Typeid = db.GetParameterValue(sqlInsert, "chvTypeID"); //初始化执行的时候返回了一个值，需要在这里再次获取id 
                                    ReturnOff = Convert.ToInt32(erpdb.GetParameterValue(sqlInsert, "RETURN_VALUE"));

                                    // A nonzero return code records the customer, and no contact
                                    // is added. -102 reports an existing customer, -101 a
                                    // duplicate number, and any other code an unknown error.
                                    if (ReturnOff != 0)
                                    {
                                        if (ReturnOff == -102)
                                        {
                                            rtnErrRecord.AppendLine(string.Format("从财贸双全到ECT同步客户【{0}】发生错误：该客户已经存在！", Utility.ConvertToStr(row["FullName"])));
                                        }
                                        else if (ReturnOff == -101)
                                        {
                                            rtnErrRecord.AppendLine(string.Format("从财贸双全到ECT同步客户【{0}】发生错误：客户编号重复！", Utility.ConvertToStr(row["FullName"])));
                                        }
                                        else
                                        {
                                            rtnErrRecord.AppendLine(string.Format("从财贸双全到ECT同步客户【{0}】发生错误：未知错误！", Utility.ConvertToStr(row["FullName"])));
                                        }
                                    }
                                    else
                                    {
                                        //ERP和CRM中至少输入一个，允许重复输入
                                        if (Utility.ConvertToStr(row["Person"]).Length > 0)
                                        {
                                            // Typeid here is the id read back from chvTypeID, so
                                            // the contact is attached to the customer just
                                            // created.
                                            db.SetParameterValue(sqlList, "chvInterunitTypeID", Typeid);
                                            db.SetParameterValue(sqlList, "chvName", row["Person"]);
                                            db.ExecuteNonQuery(sqlList);
                                        }
                                    }
                                }
                                else
                                {
                                    // On a match the CRM customer is rewritten with the same field
                                    // mapping as the insert, keyed by the Typeid found by name.
                                    db.SetParameterValue(sqlUpdate, "Typeid", Typeid);
                                    db.SetParameterValue(sqlUpdate, "chvSerialNumber", FunCommon.GetByteString(Utility.ConvertToStr(row["UserCode"].ToString() + row["typeId"].ToString()), 30));
                                    db.SetParameterValue(sqlUpdate, "chvName", FunCommon.GetByteString(Utility.ConvertToStr(row["FullName"]), 400));
                                    db.SetParameterValue(sqlUpdate, "chvTelephone", FunCommon.GetByteString(Utility.ConvertToStr(row["area"]), 200));
                                    db.SetParameterValue(sqlUpdate, "chvFax", FunCommon.GetByteString(Utility.ConvertToStr(row["fax"]), 200));
                                    db.SetParameterValue(sqlUpdate, "chvEmail", FunCommon.GetByteString(Utility.ConvertToStr(row["email"]), 100));
                                    db.SetParameterValue(sqlUpdate, "chvDescription", FunCommon.GetByteString(Utility.ConvertToStr(row["comment"]), 8000));
                                    db.SetParameterValue(sqlUpdate, "chvField1", FunCommon.GetByteString(Utility.ConvertToStr(row["telAndAddress"]), 100));
                                    db.SetParameterValue(sqlUpdate, "chvField2", FunCommon.GetByteString(Utility.ConvertToStr(row["BankAcount"]), 100));
                                    db.SetParameterValue(sqlUpdate, "chvField3", FunCommon.GetByteString(Utility.ConvertToStr(row["TaxNumber"]), 100));
                                    db.SetParameterValue(sqlUpdate, "chvField5", FunCommon.GetByteString(Utility.ConvertToStr(row["PostCode"]), 100));
                                    db.SetParameterValue(sqlUpdate, "chvField6", FunCommon.GetByteString(Utility.ConvertToStr(row["BankAndAcount"]), 100));
                                    // No return value is read for the modify, so only an exception
                                    // records this customer.
                                    db.ExecuteNonQuery(sqlUpdate);

                                    //ERP和CRM中至少输入一个，允许重复输入
                                    if (Utility.ConvertToStr(row["Person"]).Length > 0)
                                    {
                                        // A contact is added only when this customer has no
                                        // contact with the same name, so repeated runs do not add
                                        // it twice. The insert path skips this check because its
                                        // customer is new.
                                        db.SetParameterValue(sqlList1, "InterunitTypeID", Typeid);
                                        db.SetParameterValue(sqlList1, "name", row["Person"]);
                                        if (db.ExecuteScalar(sqlList1) == null)
                                        {
                                            db.SetParameterValue(sqlList, "chvInterunitTypeID", Typeid);
                                            db.SetParameterValue(sqlList, "chvName", row["Person"]);
                                            db.ExecuteNonQuery(sqlList);
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // One failing customer is recorded and the loop continues with the
                                // next ERP row.
                                rtnErrRecord.AppendLine(string.Format("从财贸双全到CRM同步客户【{0}】发生错误：{1}！", row["FullName"].ToString(), ex.Message));
                            }
                        }
                    }
                }
                #endregion

                #region 同步商品
                else if (tmpStr == "commodity" || tmpStr == "csingle")
                {                    
                    // Type -1 makes SynInitFromERP load the first id of each CRM commodity
                    // classification table into Classification1 to Classification3, or 0 for an
                    // empty table, before the add procedure's defaults below use them.
                    if (SynInitFromERP(ref sqlList2, ref sqlList1, ref commandQuery, ref erpDataSet, ref Classification1, ref Classification2, ref Classification3, Classification4, Classification6,
                       Classification7, Classification8, crmTypeId, erpTypeId, ref errMsg, ref errCode, -1))
                    {
                        return;
                    }


                    // The CRM add procedure gets a ReturnValue parameter before discovery, so its
                    // result can be read by name after every call.
                    ErpType = "spCRM_CommodityAdd";
                    sqlInsert = db.GetStoredProcCommand(ErpType);
                    db.AddParameter(sqlInsert, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Default, DBNull.Value);
                    db.DiscoverParameters(sqlInsert);
                    foreach (DbParameter param in sqlInsert.Parameters)
                    {
                        if (param.Direction != ParameterDirection.Output)
                        {
                            string paramName = param.ParameterName.ToLower();
                            switch (paramName)
                            {
                                // Every commodity added by this run is recorded with the same
                                // creator id and department.
                                case "@chvcreatortypeid":
                                    param.Value = ZalvoLio.Common.Resources.ConstDefined.AdminTypeID;
                                    break;
                                // 30 is only a default. The row loop replaces @chvstyle with
                                // crmTypeId before every insert.
                                case "@chvstyle":
                                    param.Value = 30;
                                    break;
                                case "@chvdepartment":
                                    param.Value = dept;
                                    break;
                                case "@chvunit":
                                case "@chvfield3":
                                case "@chvfield4":
                                case "@chvfield7":
                                case "@chvfield8":
                                case "@chvfield9":
                                case "@chvfield10":
                                case "@chvfield11":
                                case "@chvfield12":
                                case "@chvfield13":
                                case "@chvfield14":
                                case "@chvfield15":
                                    param.Value = string.Empty;
                                    break;
                                // Every new CRM commodity gets these three classification ids from
                                // SynInitFromERP, whatever its ERP node.
                                case "@intclassification1":
                                    param.Value = Classification1;
                                    break;

                                case "@intclassification2":
                                    param.Value = Classification2;
                                    break;

                                case "@intclassification3":
                                    param.Value = Classification3;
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
                                default:
                                    param.Value = DBNull.Value;
                                    break;
                            }

                            // A classification that came back null would be turned into DBNull
                            // here. SynInitFromERP already replaces null with 0.
                            if (param.Value == null) param.Value = DBNull.Value;//兼容性控制
                        }
                    }

                    // This update stamps ModifyDate with the current time. The CRM-to-ERP
                    // commodity query in SynInitFromCrm selects rows whose updateTime is null or earlier
                    // than ModifyDate. So a commodity updated here becomes pending again for the
                    // opposite direction.
                    sqlUpdate = db.GetSqlStringCommand(@"update CRM_Commodity set SerialNumber=@chvSerialNumber,[ModifyDate] = GETDATE(),[Name] = @chvName,
                            	                                            [Price] = @Price,
	                                                                        [Description] = @chvDescription,
	                                                                        [Field1] = @chvField1,
	                                                                        [Field2] = @chvField2 where TypeID=@Typeid");
                    // Each parameter is declared once here and given its value per row below.
                    // Price is declared as decimal and its value comes from Utility.ConvertToDec.
                    db.AddInParameter(sqlUpdate, "chvSerialNumber", DbType.AnsiString);
                    db.AddInParameter(sqlUpdate, "chvName", DbType.AnsiString);
                    db.AddInParameter(sqlUpdate, "Price", DbType.Decimal);
                    db.AddInParameter(sqlUpdate, "chvDescription", DbType.AnsiString);
                    db.AddInParameter(sqlUpdate, "chvField1", DbType.AnsiString);
                    db.AddInParameter(sqlUpdate, "chvField2", DbType.AnsiString);
                    db.AddInParameter(sqlUpdate, "Typeid", DbType.AnsiString);

                    // Each ERP leaf commodity is matched to CRM_Commodity by FullName against
                    // Name. A null scalar selects the insert, and any found TypeID selects the
                    // update.
                    foreach (DataRow row in erpDataSet.Tables[0].Rows)
                    {
                        db.SetParameterValue(sqlList2, "Name", row["FullName"]);
                        object Typeid = db.ExecuteScalar(sqlList2);
                        try
                        {
                            if (Typeid == null)
                            {
                                db.SetParameterValue(sqlInsert, "chvStyle", crmTypeId);
                                // ERP UserCode, FullName, preprice1, Comment, Standard and Area
                                // become CRM SerialNumber, Name, Price, Description, Field1 and
                                // Field2.
                                db.SetParameterValue(sqlInsert, "chvSerialNumber", Utility.ConvertToStr(row["UserCode"]));
                                db.SetParameterValue(sqlInsert, "chvName", Utility.ConvertToStr(row["FullName"]));
                                db.SetParameterValue(sqlInsert, "numPrice", Utility.ConvertToDec(row["preprice1"]));
                                db.SetParameterValue(sqlInsert, "chvDescription", Utility.ConvertToStr(row["Comment"]));
                                db.SetParameterValue(sqlInsert, "chvField1", Utility.ConvertToStr(row["Standard"]));
                                db.SetParameterValue(sqlInsert, "chvField2", Utility.ConvertToStr(row["Area"]));

                                db.ExecuteNonQuery(sqlInsert);

                                ReturnOff = Convert.ToInt32(db.GetParameterValue(sqlInsert, "ReturnValue"));
                                // Only nonzero return codes are recorded. -101 reports a duplicate
                                // commodity number, and any other code an unknown error.
                                if (ReturnOff != 0)
                                {
                                    if (ReturnOff == -101)
                                    {
                                        rtnErrRecord.AppendLine(string.Format("从分销到ECT同步商品【{0}】发生错误：商品编号重复！", Utility.ConvertToStr(row["FullName"])));
                                    }
                                    else
                                    {
                                        rtnErrRecord.AppendLine(string.Format("从分销到ECT同步客户【{0}】发生错误：未知错误！", Utility.ConvertToStr(row["FullName"])));
                                    }
                                }
                                
                            }
                            else
                            {
                                // The update writes the same six fields as the insert and leaves
                                // classification, department and creator as they are in the CRM.
                                db.SetParameterValue(sqlUpdate, "chvSerialNumber", Utility.ConvertToStr(row["UserCode"]));
                                db.SetParameterValue(sqlUpdate, "chvName", Utility.ConvertToStr(row["FullName"]));
                                db.SetParameterValue(sqlUpdate, "Price", Utility.ConvertToDec(row["preprice1"]));
                                db.SetParameterValue(sqlUpdate, "chvDescription", Utility.ConvertToStr(row["Comment"]));
                                db.SetParameterValue(sqlUpdate, "chvField1", Utility.ConvertToStr(row["Standard"]));
                                db.SetParameterValue(sqlUpdate, "chvField2", Utility.ConvertToStr(row["Area"]));
                                db.SetParameterValue(sqlUpdate, "Typeid", Typeid);
                                db.ExecuteNonQuery(sqlUpdate);
                            }
                        }
                        catch (Exception ex)
                        {
                            // An exception records this commodity, and the loop continues with the
                            // next ERP row.
                            rtnErrRecord.AppendLine(string.Format("从分销到ECT同步商品【{0}】发生错误：{1}！", row["FullName"].ToString(), ex.Message));
                        }
                    }
                }
                #endregion
            }

            #endregion
            // If any record failed, the text becomes a header plus the list, and errCode becomes
            // -1. Braces in the list are doubled so that string.Format below treats them as text.
            // A name such as "A{1}" would otherwise be read as a placeholder and make Format
            // throw.
            if (rtnErrRecord.Length > 0)
            {
                if (direction == 0)
                {
                    errMsg = "从CRM到财贸双全同步完成，下列{0}同步发生错误：" + rtnErrRecord.ToString().Replace("{", "{{").Replace("}", "}}");
                }
                else
                {
                    errMsg = "从财贸双全到CRM同步完成，下列{0}同步发生错误：" + rtnErrRecord.ToString().Replace("{", "{{").Replace("}", "}}");
                }
                errCode = -1;
            }
            // Fills {0} with CrmType. The success messages have no placeholder and pass through
            // unchanged.
            errMsg = string.Format(errMsg, CrmType);

            return;
        }

        
        //CRM到财贸双全初始化
        private bool SynInitFromCrm(ref DbCommand sqli, ref DbCommand sqll, ref DbCommand sqlUpdate, ref DbCommand commandQuery,
            string crmTypeId, string erpTypeid, ref string ErrMsg, ref int ErrCode, int type, ref DataSet dsInterunit)
        {
            // Prepares the CRM-to-ERP run. It loads the pending CRM rows into dsInterunit and
            // builds the commands that Synchronization receives through its ref arguments. It
            // returns true when there is nothing to do or the ERP node is missing. The checks do
            // not stop early, so all commands are still built and a later failing check overwrites
            // ErrMsg and ErrCode. For example, no customers plus a missing node ends with ErrCode
            // -1.
            bool ErrReturn = false;

            #region 客户初始化
            // A positive type means customers (1 single, 2 by class). 0 and -1 mean commodities
            // (by class, single).
            if (type > 0) //客户同步
            {
                #region 同步客户
                if (type == 1)
                {
                    // The boolean passed to CrmSyncInterunitInit is true for the single-customer
                    // case (type 1) and false for the by-class case below.
                    sqli = CrmParametersInit.CrmSyncInterunitInit(db, true,crmTypeId);
                    dsInterunit = db.ExecuteDataSet(sqli);
                    // Nothing to sync is reported with ErrCode 0, which Synchronization passes on
                    // as a normal outcome.
                    if (dsInterunit == null || dsInterunit.Tables.Count == 0 || dsInterunit.Tables[0].Rows.Count == 0)
                    {
                        ErrMsg = "没有客户数据需要同步！";
                        ErrCode = 0;
                        ErrReturn = true;
                    }

                    // The contacts are ordered by DefaultLinkMan descending, so the default
                    // contact comes first. Only the first row is read, by Synchronization.
                    sqll = db.GetSqlStringCommand(@"SELECT top 1 Name, Sex, BirthDay, Job, OfficePhone, Fax, OfficeEMail, PersonEMail, 
                                                                MailAddress, Address, PostalCode, HomePhone, Description, DefaultLinkMan,MobilePhone
                                                                FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID order by DefaultLinkMan desc ");
                    db.AddInParameter(sqll, "InterunitTypeID", DbType.AnsiString);

                    // Stamps updateTime on a CRM customer. Synchronization runs it only after a
                    // successful ERP write.
                    sqlUpdate = db.GetSqlStringCommand("update CRM_Interunit set updateTime=getdate() where typeid=@TypeID");
                    db.AddInParameter(sqlUpdate, "TypeID", DbType.AnsiString);
                }
                else
                {
                    // Same commands as the single case, but the customers are read by CRM class,
                    // and an empty result gets a class-specific message.
                    sqli = CrmParametersInit.CrmSyncInterunitInit(db, false, crmTypeId);
                    dsInterunit = db.ExecuteDataSet(sqli);
                    if (dsInterunit == null || dsInterunit.Tables.Count == 0 || dsInterunit.Tables[0].Rows.Count == 0)
                    {
                        ErrMsg = "指定的客户主分类下没有客户数据需要同步！";
                        ErrCode = 0;
                        ErrReturn = true;
                    }

                    sqll = db.GetSqlStringCommand(@"SELECT top 1 Name, Sex, BirthDay, Job, OfficePhone, Fax, OfficeEMail, PersonEMail, 
                                                                MailAddress, Address, PostalCode, HomePhone, Description, DefaultLinkMan,MobilePhone
                                                                FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID order by DefaultLinkMan desc ");
                    db.AddInParameter(sqll, "InterunitTypeID", DbType.AnsiString);

                    sqlUpdate = db.GetSqlStringCommand("update CRM_Interunit set updateTime=getdate() where typeid=@TypeID");
                    db.AddInParameter(sqlUpdate, "TypeID", DbType.AnsiString);
                }
                #endregion

                if (type == 1)
                {
                    // This command is first used to check that erpTypeid is an undeleted btype
                    // node, and is then replaced by the per-row lookup that Synchronization runs.
                    commandQuery = erpdb.GetSqlStringCommand("select 1 from btype where typeId=@typeId and deleted=0");
                    erpdb.AddInParameter(commandQuery, "typeId", DbType.AnsiString, erpTypeid);
                    DataSet ds = erpdb.ExecuteDataSet(commandQuery);
                    if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                    {
                        ErrMsg = "指定的财贸双全版客户节点不存在！";
                        ErrCode = -1;
                        ErrReturn = true;
                    }
                    // The lookup is by Fullname with top 1, so when several ERP customers share a
                    // name, an arbitrary one of them is updated. The class variant below also
                    // returns Comment1 to Comment8, which the customer update in Synchronization reads back.
                    commandQuery = erpdb.GetSqlStringCommand(@"SELECT top 1 [typeId], [parid], [leveal], [soncount], [sonnum], [UserCode], [FullName], [Name], [Area], [TelAndAddress], [PostCode], [Person], [TaxNumber], [BankAndAcount], [Comment], [ARTotal], [APTotal], [ARTotal00], [APTotal00], [deleted], [Namepy], [Rec], [ParRec], [isclient], [arlimit], [aplimit], [AreaTypeID], [otherar], [otherap], [arsaletax], [apbuytax], [preprice], [fax], [otherar00], [otherap00], [arsaletax00], [apbuytax00], [SendGoods], [SendGoods00], [SendGoodsJ], [SendGoodsJ00], [OrderNo], [LastOperaterID], [LastOperatDay], [RDate], [BankAcount], [Email], [PreApTotal00], [PreARTotal00], [PreARTotal], [PreAPTotal],Comment1,Comment2,Comment3,Comment4,Comment5,Comment6,Comment7,Comment8 FROM [Btype] where Fullname=@Fullname");
                    // Only Fullname is declared. Synchronization sets it from the CRM customer
                    // name for every row.
                    erpdb.AddInParameter(commandQuery, "Fullname", DbType.AnsiString);
                }
                else
                {
                    // The by-class case runs the same node check through a separate command, so
                    // commandQuery holds only the lookup.
                    DbCommand sqlTemp = erpdb.GetSqlStringCommand("select 1 from btype where typeId=@typeId and deleted=0");
                    erpdb.AddInParameter(sqlTemp, "typeId", DbType.AnsiString, erpTypeid);
                    DataSet ds = erpdb.ExecuteDataSet(sqlTemp);
                    if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                    {
                        ErrMsg = "指定的财贸双全版客户节点不存在！";
                        ErrCode = -1;
                        ErrReturn = true;
                    }

                    // Identical to the single-customer lookup, including the Comment1 to Comment8
                    // columns that the update path copies back.
                    commandQuery = erpdb.GetSqlStringCommand(@"SELECT top 1 [typeId], [parid], [leveal], [soncount], [sonnum], [UserCode], [FullName], [Name], [Area], [TelAndAddress], [PostCode], [Person], [TaxNumber], [BankAndAcount], [Comment], [ARTotal], [APTotal], [ARTotal00], [APTotal00], [deleted], [Namepy], [Rec], [ParRec], [isclient], [arlimit], [aplimit], [AreaTypeID], [otherar], [otherap], [arsaletax], [apbuytax], [preprice], [fax], [otherar00], [otherap00], [arsaletax00], [apbuytax00], [SendGoods], [SendGoods00], [SendGoodsJ], [SendGoodsJ00], [OrderNo], [LastOperaterID], [LastOperatDay], [RDate], [BankAcount], [Email], [PreApTotal00], [PreARTotal00], [PreARTotal], [PreAPTotal],Comment1,Comment2,Comment3,Comment4,Comment5,Comment6,Comment7,Comment8 FROM [Btype] where Fullname=@Fullname");                        
                    erpdb.AddInParameter(commandQuery, "Fullname", DbType.AnsiString);
                }
            }
            #endregion
            #region 商品初始化
            else
            {
                // Commodities are read by CRM style for type 0, and by the commodity's own TypeID
                // for any other non-positive type.
                if (type == 0) //按商品主分类
                {
                    // Only commodities never synced (updateTime null) or modified since the last
                    // sync are read. A row leaves this set only when the updateTime stamp below
                    // is written for it.
                    sqli = db.GetSqlStringCommand("select TypeID,SerialNumber, CreateDate, Description, price,Field1,Field2, Name from CRM_Commodity where style=@style and (updateTime is null or updateTime<ModifyDate)");
                    db.AddInParameter(sqli, "style", DbType.AnsiString, crmTypeId);
                }
                else //单个商品
                {
                    sqli = db.GetSqlStringCommand("select TypeID,SerialNumber, CreateDate, Description, price,Field1,Field2, Name from CRM_Commodity where typeId=@typeId and (updateTime is null or updateTime<ModifyDate)");
                    db.AddInParameter(sqli, "typeId", DbType.AnsiString, crmTypeId);
                }
                
                // Only the first table of the result is used. A null data set, no tables or no
                // rows all count as nothing to sync.
                dsInterunit = db.ExecuteDataSet(sqli);
                if (dsInterunit == null || dsInterunit.Tables.Count == 0 || dsInterunit.Tables[0].Rows.Count == 0)
                {
                    ErrMsg = "没有商品数据需要同步！";
                    ErrCode = 0;
                    ErrReturn = true;
                }

                // Stamping updateTime with the current time takes a commodity out of the pending
                // set until its ModifyDate is later again.
                sqlUpdate = db.GetSqlStringCommand("update CRM_Commodity set updateTime=getdate() where typeid=@TypeID");
                db.AddInParameter(sqlUpdate, "TypeID", DbType.AnsiString);

                // New commodities are created under erpTypeid, so that node must exist in ptype
                // and must not be deleted. Otherwise ErrCode becomes -1.
                DbCommand sqlTemp = erpdb.GetSqlStringCommand("select 1 from ptype where typeId=@typeId and deleted=0");
                erpdb.AddInParameter(sqlTemp, "typeId", DbType.AnsiString, erpTypeid);
                DataSet ds = erpdb.ExecuteDataSet(sqlTemp);
                if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                {
                    ErrMsg = "指定的分销商品节点不存在！";
                    ErrCode = -1;
                    ErrReturn = true;
                }

                // A commodity matches by full name, or by an undeleted UserCode, and deleted rows
                // still match on name. Synchronization reads only TypeID from the result.
                commandQuery = erpdb.GetSqlStringCommand("SELECT top 1 TypeID,UserCode, FullName, standard,type,Area,preprice1 FROM dbo.ptype where Fullname=@Fullname or (usercode=@usercode and deleted<>1)");
                erpdb.AddInParameter(commandQuery, "Fullname", DbType.AnsiString);
                erpdb.AddInParameter(commandQuery, "usercode", DbType.AnsiString);
                erpdb.AddInParameter(commandQuery, "parId", DbType.AnsiString);
            }
            #endregion

            // True tells Synchronization to return at once without touching any row.
            return ErrReturn;
        }
        //财贸双全初始化
        private bool SynInitFromERP(ref DbCommand sqli,
            ref DbCommand sqll,
            ref DbCommand erpsql,
            ref DataSet erpds,            
            ref object Classification1,
            ref object Classification2,
            ref object Classification3,
            object Classification4,
            object Classification6,
            object Classification7,
            object Classification8,
            string crmTypeid,
            string erpTypeid,
            ref string ErrMsg,
            ref int ErrCode,int type)
        {
            // Prepares the ERP-to-CRM run. It loads ERP leaf rows (sonnum=0) into erpds and builds
            // the CRM lookups used per row. type greater than 0 selects customers, and any other
            // value selects commodities. As in SynInitFromCrm, a failed check sets the flag
            // without returning early, so the last failing check decides ErrMsg and ErrCode.
            bool ErrReturn = false;
            
            if (type > 0) //客户
            {
                // This checks only that crmTypeid names a CRM customer class. The UsetempletID
                // value itself is not used.
                DbCommand crmSql = db.GetSqlStringCommand("select UsetempletID from CRM_InterunitStyle where TypeID=@TypeID");
                db.AddInParameter(crmSql, "TypeID", DbType.AnsiString, crmTypeid);
                // A null result means no CRM_InterunitStyle row with that TypeID. The flag is set,
                // but the remaining queries still run. ErrMsg may then be overwritten by the
                // ERP-side check below, so the last failing check decides the message.
                if (db.ExecuteScalar(crmSql) == null)
                {
                    ErrMsg = "指定的crm主分类不存在！";
                    ErrCode = 0;
                    ErrReturn = true;
                }

                // For customers, the first linkman classification by SortOrder is returned through
                // the Classification1 slot. The customer sync passes bpDefaultLinkMan there and
                // later hands it to CrmLinkManAddInit.
                Classification1 = db.ExecuteScalar(System.Data.CommandType.Text, "select top 1 id from CRM_LinkManClassification1 order by SortOrder asc");
                // On the customer path Classification2 and Classification3 return as empty
                // strings, and only the first slot carries an id back.
                Classification2 = string.Empty;
                Classification3 = string.Empty;
                Classification4 = string.Empty;
                Classification6 = string.Empty;
                Classification7 = string.Empty;
                Classification8 = string.Empty;

                // CRM customer lookup by exact Name. Synchronization fills Name with the ERP
                // FullName of each row.
                sqli = db.GetSqlStringCommand("select typeid from CRM_Interunit where Name=@Name");
                db.AddInParameter(sqli, "Name", DbType.AnsiString);

                // Used in Synchronization to check whether a contact with this name already belongs to the
                // customer.
                sqll = db.GetSqlStringCommand("SELECT typeid FROM dbo.CRM_LinkMan  where InterunitTypeID=@InterunitTypeID and name=@name ");
                db.AddInParameter(sqll, "InterunitTypeID", DbType.AnsiString);
                db.AddInParameter(sqll, "name", DbType.AnsiString);
                // Reads undeleted ERP leaf customers whose parId starts with erpTypeid.
                erpsql = erpdb.GetSqlStringCommand(@"SELECT [typeId], [parid], [leveal], [soncount], [sonnum], [UserCode], [FullName], 
                            [Name], [Area], [TelAndAddress], [PostCode], [Person], [TaxNumber], [BankAndAcount], [Comment], [ARTotal], 
                            [APTotal], [ARTotal00], [APTotal00], [deleted], [Namepy], [Rec], [ParRec], [isclient], [arlimit], [aplimit], 
                            [AreaTypeID], [otherar], [otherap], [arsaletax], [apbuytax], [preprice], [fax], [otherar00], [otherap00], 
                            [arsaletax00], [apbuytax00], [SendGoods], [SendGoods00], [SendGoodsJ], [SendGoodsJ00], [OrderNo], [LastOperaterID], 
                            [LastOperatDay], [RDate], [BankAcount], [Email], [PreApTotal00], [PreARTotal00], [PreARTotal], [PreAPTotal]
                            FROM [Btype] where deleted=0 and parId like @Typeid and sonnum=0");
                // The LIKE pattern is built by appending %. For example, "A01" becomes "A01%" and
                // matches parId "A01" and "A0105" alike.
                erpTypeid = erpTypeid + "%";
                erpdb.AddInParameter(erpsql, "typeId", DbType.AnsiString, erpTypeid);
                erpds = erpdb.ExecuteDataSet(erpsql);
                // No ERP customers under the node ends the run with ErrCode 0 and no CRM change.
                if (erpds == null || erpds.Tables.Count == 0 || erpds.Tables[0].Rows.Count == 0)
                {
                    ErrMsg = "指定财贸双全版点下没有数据！";
                    ErrCode = 0;
                    ErrReturn = true;
                }
            }
            else //商品
            {
                // The first id by SortOrder from each CRM commodity classification table becomes
                // the classification of every commodity added in this run.
                Classification1 = db.ExecuteScalar(System.Data.CommandType.Text, "select top 1 id from CRM_CommodityClassification1 order by SortOrder asc");
                Classification2 = db.ExecuteScalar(System.Data.CommandType.Text, "select top 1 id from CRM_CommodityClassification2 order by SortOrder asc");
                Classification3 = db.ExecuteScalar(System.Data.CommandType.Text, "select top 1 id from CRM_CommodityClassification3 order by SortOrder asc");

                // ExecuteScalar gives null when the classification table has no rows. Zero is used
                // instead, so the add procedure spCRM_CommodityAdd always receives a value.
                if (Classification1 == null) Classification1 = 0;
                if (Classification2 == null) Classification2 = 0;
                if (Classification3 == null) Classification3 = 0;
                // CRM commodity lookup by exact Name. Synchronization fills Name with the ERP
                // FullName of each row.
                sqli = db.GetSqlStringCommand("select typeid from CRM_Commodity where Name=@Name");
                db.AddInParameter(sqli, "Name", DbType.AnsiString);

                //获取最末节点 sonnum=0
                if (erpTypeid == "00000")
                    erpsql = erpdb.GetSqlStringCommand(@"SELECT TypeID,UserCode, FullName, Area, Standard, preprice1, Comment FROM dbo.ptype where sonnum=0");
                else
                {
                    // For erpTypeid "00000", the query just above reads every leaf ptype row, with
                    // no TypeID or deleted filter. Any other value reads only leaves whose TypeID
                    // starts with erpTypeid, for example "A01" gives "A01%".
                    erpsql = erpdb.GetSqlStringCommand(@"SELECT TypeID,UserCode, FullName, Area, Standard, preprice1, Comment FROM dbo.ptype where Typeid like @Typeid and sonnum=0");
                    erpTypeid = erpTypeid + "%";
                    erpdb.AddInParameter(erpsql, "typeId", DbType.AnsiString, erpTypeid);
                }
                
                erpds = erpdb.ExecuteDataSet(erpsql);
                if (erpds == null || erpds.Tables.Count == 0 || erpds.Tables[0].Rows.Count == 0)
                {
                    // No ERP commodities under the node ends the run with ErrCode 0 and no CRM
                    // change.
                    ErrMsg = "指定分销节点下没有数据！";
                    ErrCode = 0;
                    ErrReturn = true;
                }
            }


            return ErrReturn;
        }

        /// <summary>
        /// 检验财贸双全数据库的产品版本
        /// </summary>
        public bool ProductVerIsOK(out string errMsg)
        {
            // Returns true when the ERP database has a user table T_GBL_SysdataCW with a versionno
            // row, and puts the uppercased version text into errMsg. Otherwise it returns false
            // with a message.
            errMsg = "";

            //检验是否为财贸双全数据库
            object id = erpdb.ExecuteScalar(System.Data.CommandType.Text, @"select 1 from dbo.sysobjects where id = object_id(N'[dbo].[T_GBL_SysdataCW]') and OBJECTPROPERTY(id, N'IsUserTable') = 1");
            // The query above only tests whether the table exists. A null scalar means it is
            // missing or is not a user table.
            if (id == null)
            {
                errMsg = "连接的数据库错误，请选择正确的财贸双全版数据库!";
                return false;
            }

            //获取版本信息
            try
            {
                id = erpdb.ExecuteScalar(System.Data.CommandType.Text, "select subValue from T_GBL_SysdataCW where subname='versionno'");
                // A missing versionno row gives the same message as a missing table, so the caller
                // cannot tell the two apart.
                if (id == null)
                {
                    errMsg = "连接的数据库错误，请选择正确的财贸双全版数据库!";
                    return false;
                }

                // The cast needs subValue to be a string. Any other type, including DBNull, throws
                // and is reported through the catch below.
                string ver = (string)id;                
                ver = ver.ToUpper();
                errMsg = "当前程序版本号为：" + ver.ToUpper() ;
                return true;
            }
            catch (Exception ex)
            {
                errMsg = "发生错误：" + ex.Message;
                return false;
            }
        }


        /// <summary>
        /// Builds the abbreviation that is sent as a commodity's ERP namepy. Some characters are
        /// first stripped. Printable ASCII is then kept, and every other character becomes one
        /// letter or "*" from GetPYChar.
        /// </summary>
        public string GetPYString(string str)
        {
            string tempStr;
            try
            {                
                // Spaces, line feeds, carriage returns and backslashes are removed first. Tabs and
                // other control characters are kept, and they come out as "*" below because they
                // encode to a single byte.
                str = str.Replace(" ", "");
                str = str.Replace("\n", "");
                str = str.Replace("\r", "");
                str = str.Replace("\\", "");

                // The result is built by string concatenation, one character at a time, so its
                // length equals the length of the stripped input.
                tempStr = "";
                foreach (char c in str)
                {
                    // Codes 33 to 126 are the printable ASCII characters except space. They are
                    // kept as they are, so "Ab-3" stays "Ab-3".
                    if ((int)c >= 33 && (int)c <= 126) //字母和符号原样保留
                    {
                        tempStr += c.ToString();
                    }
                    else//累加拼音声母
                    {
                        // Every other character adds exactly one letter or "*", never a whole
                        // syllable.
                        tempStr += GetPYChar(c.ToString());
                    }
                }
                str = tempStr;
            }
            catch (Exception)
            {
                // Any exception, including a null str failing on Replace, produces the empty
                // string.
                str = "";
            }
            return str;
        }

        /// <summary>
        /// Maps one character to a lowercase initial from its two-byte encoding in the GB2312 code
        /// page. It returns "*" when the value is below the first threshold, above the last, or the
        /// character encodes to a single byte.
        /// </summary>
        public string GetPYChar(string c)
        {
            byte[] array;
            // The bytes come from the GB2312 code page, which the thresholds below are based on.
            // Only the first two bytes are read. Any input that encodes to fewer than two bytes
            // returns "*".
            array = System.Text.Encoding.GetEncoding("GB2312").GetBytes(c);
            if (array.Length < 2) return "*";
            // The two bytes are combined big-endian into one number. For example, bytes 0xB0 and
            // 0xC5 give 0xB0*256+0xC5 = 0xB0C5, which fails the "a" test and passes the "b" test
            // because it is below 0xB2C1.
            int i = array[0] * 256 + array[1];

            // The thresholds rise in order, so the first bound that i falls below decides the
            // letter. Each range starts at the previous bound.
            if (i < 0xB0A1) return "*";
            if (i < 0xB0C5) return "a";
            if (i < 0xB2C1) return "b";
            if (i < 0xB4EE) return "c";
            if (i < 0xB6EA) return "d";
            if (i < 0xB7A2) return "e";
            if (i < 0xB8C1) return "f";
            if (i < 0xB9FE) return "g";
            if (i < 0xBBF7) return "h";
            if (i < 0xBFA6) return "g";//拼音有变动
            if (i < 0xC0AC) return "k";
            if (i < 0xC2E8) return "l";
            if (i < 0xC4C3) return "m";
            if (i < 0xC5B6) return "n";
            if (i < 0xC5BE) return "o";//拼音有变动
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
