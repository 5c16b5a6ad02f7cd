/*
 * Copies commodity records in both directions between a CRM database reached through db and an ERP
 * database reached through erpdb, inserting only names not already present on the destination
 * side. Each direction builds one lookup command and one insert stored-procedure command before
 * its loop. It then reuses both for every row of the DataSet's first table, changing only the
 * per-row parameter values. Exceptions during an insert are appended to Errs and the loop moves
 * on. A reported insert failure also appends to Errs but ends the whole run, leaving later rows
 * unprocessed.
 */
using System;
using System.Web;
using System.Data;
using System.Data.OleDb;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using ZalvoLio.Frame.DataSync;
using ZalvoLio.Frame.Common;

namespace ZalvoLio.Frame.DataSync
{
    /// <summary>
    /// A8同步帮助类
    /// </summary>
    public partial class ECT2A8 : IDataSync
    {
        /// <summary>
        /// 由crm中导入ERP
        /// </summary>
        private void CommodityECTToA8(DataSet ds, string sourceParent, string destParent, StringBuilder Errs, object adminid)
        {
            // Holds each row's lookup result; a null here is what marks the row for insertion.
            object obj;
            // Looks up an existing ERP product type by full name; top 1 makes duplicate names on
            // the ERP side count as a single match.
            DbCommand erpcmd = erpdb.GetSqlStringCommand("SELECT top 1 typeId FROM ptype where Fullname=@Fullname");
            erpdb.AddInParameter(erpcmd, "Fullname", DbType.AnsiString);

            // The insert procedure's parameter set is built once with fixed defaults. Inside the
            // loop only UserCode, FullName and Pycode are reassigned, so every inserted product
            // gets these same zero or empty values for prices, units and other attributes.
            DbCommand erpinsertcmd = erpdb.GetStoredProcCommand("QP_Gp_InsertP");
            erpdb.AddInParameter(erpinsertcmd, "dbname", DbType.AnsiString, "Ptype");
            // ParId is fixed to destParent, so every new product from this call goes under the
            // same parent.
            erpdb.AddInParameter(erpinsertcmd, "ParId", DbType.AnsiString, destParent);
            erpdb.AddInParameter(erpinsertcmd, "UserCode", DbType.AnsiString);
            erpdb.AddInParameter(erpinsertcmd, "FullName", DbType.AnsiString);
            erpdb.AddInParameter(erpinsertcmd, "Pycode", DbType.AnsiString);
            erpdb.AddInParameter(erpinsertcmd, "Name", DbType.AnsiString);
            erpdb.AddInParameter(erpinsertcmd, "Standard", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(erpinsertcmd, "Type", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(erpinsertcmd, "Area", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(erpinsertcmd, "UnitsType", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(erpinsertcmd, "UnitRate1", DbType.AnsiString, '0');
            erpdb.AddInParameter(erpinsertcmd, "UnitRate2", DbType.AnsiString, '0');
            erpdb.AddInParameter(erpinsertcmd, "UsefulLifeMonth", DbType.AnsiString, '0');
            erpdb.AddInParameter(erpinsertcmd, "UsefulLifeDay", DbType.AnsiString, '0');
            erpdb.AddInParameter(erpinsertcmd, "Comment", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(erpinsertcmd, "ColorGroupID", DbType.AnsiString, '0');
            erpdb.AddInParameter(erpinsertcmd, "SizeGroupID", DbType.AnsiString, '0');
            erpdb.AddInParameter(erpinsertcmd, "EntryCode", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(erpinsertcmd, "IfSerial", DbType.AnsiString, '0');
            erpdb.AddInParameter(erpinsertcmd, "SerialCount", DbType.AnsiString, '0');
            erpdb.AddInParameter(erpinsertcmd, "ValidDays", DbType.AnsiString, '0');
            erpdb.AddInParameter(erpinsertcmd, "DwgNo", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(erpinsertcmd, "PreBuyPrice1", DbType.Decimal, 0);
            erpdb.AddInParameter(erpinsertcmd, "PreBuyPrice2", DbType.Decimal, 0);
            erpdb.AddInParameter(erpinsertcmd, "PreBuyPrice3", DbType.Decimal, 0);
            erpdb.AddInParameter(erpinsertcmd, "PreBuyPrice4", DbType.Decimal, 0);
            erpdb.AddInParameter(erpinsertcmd, "PreBuyPrice5", DbType.Decimal, 0);
            erpdb.AddInParameter(erpinsertcmd, "PreSalePrice1", DbType.Decimal, 0);
            erpdb.AddInParameter(erpinsertcmd, "PreSalePrice2", DbType.Decimal, 0);
            erpdb.AddInParameter(erpinsertcmd, "PreSalePrice3", DbType.Decimal, 0);
            erpdb.AddInParameter(erpinsertcmd, "PreSalePrice4", DbType.Decimal, 0);
            erpdb.AddInParameter(erpinsertcmd, "PreSalePrice5", DbType.Decimal, 0);
            erpdb.AddInParameter(erpinsertcmd, "PreSalePrice6", DbType.Decimal, 0);
            erpdb.AddInParameter(erpinsertcmd, "PreSalePrice7", DbType.Decimal, 0);
            erpdb.AddInParameter(erpinsertcmd, "PreSalePrice8", DbType.Decimal, 0);
            erpdb.AddInParameter(erpinsertcmd, "PreSalePrice9", DbType.Decimal, 0);
            erpdb.AddInParameter(erpinsertcmd, "PreSalePrice10", DbType.Decimal, 0);
            erpdb.AddInParameter(erpinsertcmd, "RetailPrice", DbType.Decimal, 0);
            erpdb.AddInParameter(erpinsertcmd, "TopSalePrice", DbType.Decimal, 0);
            erpdb.AddInParameter(erpinsertcmd, "LowSalePrice", DbType.Decimal, 0);
            erpdb.AddInParameter(erpinsertcmd, "Brand", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(erpinsertcmd, "Import", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(erpinsertcmd, "GeneralType", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(erpinsertcmd, "GeneralDwgNo", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(erpinsertcmd, "Property", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(erpinsertcmd, "PackageQty", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(erpinsertcmd, "Weight", DbType.AnsiString, "0");
            erpdb.AddInParameter(erpinsertcmd, "TaxNumber", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(erpinsertcmd, "Taxrate", DbType.AnsiString, "0");
            erpdb.AddInParameter(erpinsertcmd, "BTypeID", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(erpinsertcmd, "FcUnit", DbType.AnsiString, string.Empty);
            erpdb.AddInParameter(erpinsertcmd, "FcPrice", DbType.AnsiString, "0");
            erpdb.AddInParameter(erpinsertcmd, "integral", DbType.AnsiString, "0");
            erpdb.AddInParameter(erpinsertcmd, "TopBuyPrice", DbType.Decimal, 0);
            erpdb.AddInParameter(erpinsertcmd, "autotypepycode", DbType.AnsiString, string.Empty);
            // Extra parameters are appended only for the ERP schema variants these checks select,
            // and the list must match what that ERP's procedure declares.
            if (isVer61)
            {
                erpdb.AddInParameter(erpinsertcmd, "baseUnitid", DbType.AnsiString, 1);
                erpdb.AddInParameter(erpinsertcmd, "StockUnitId", DbType.AnsiString, 1);
                erpdb.AddInParameter(erpinsertcmd, "BuyUnitId", DbType.AnsiString, string.Empty);
                erpdb.AddInParameter(erpinsertcmd, "SaleUnitId", DbType.AnsiString, string.Empty);
                erpdb.AddInParameter(erpinsertcmd, "AssistantUnitId", DbType.AnsiString, string.Empty);
                erpdb.AddInParameter(erpinsertcmd, "ProduceUnitId", DbType.AnsiString, string.Empty);
                erpdb.AddInParameter(erpinsertcmd, "IfUseEntryCode", DbType.Int32, 0);
                erpdb.AddInParameter(erpinsertcmd, "IfUseGoodsNum", DbType.Int32, 0);
            }
            // Both literal version strings get these four parameters, and the second literal also
            // gets the two below, so the blocks add up rather than exclude each other.
            if (Ver == "9.5-2015.01.31" || Ver == "9.7-2015.12.15")
            {
                erpdb.AddInParameter(erpinsertcmd, "isservice", DbType.Int32, 0);
                erpdb.AddInParameter(erpinsertcmd, "sortid", DbType.Int32, 1);
                erpdb.AddInParameter(erpinsertcmd, "Omuse", DbType.Boolean, false);
                erpdb.AddInParameter(erpinsertcmd, "omprice", DbType.Decimal, null);
            }
            if (Ver == "9.7-2015.12.15")
            {
                erpdb.AddInParameter(erpinsertcmd, "BuyDefaultRate", DbType.Int32, null);
                erpdb.AddInParameter(erpinsertcmd, "SaleDefaultRate", DbType.Int32, null);
            }
            // Rows are processed in table order, which matters because a failed insert ends the
            // loop early.
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                // Matching uses the CRM name alone and ignores the serial number, so a product
                // renamed in CRM is inserted again under its new name.
                erpdb.SetParameterValue(erpcmd, "Fullname", dr["name"]);
                // ExecuteScalar returns null only when no row matches. A matching row whose typeId
                // is NULL yields DBNull, which is not null and so counts as existing. This lookup
                // runs outside the try, so its exceptions leave the method.
                obj = erpdb.ExecuteScalar(erpcmd);
                
                try
                {
                    if (obj == null)
                    {
                        // The ERP user code comes from the CRM serial number, while the name
                        // fields come from the CRM name.
                        erpdb.SetParameterValue(erpinsertcmd, "UserCode", dr["serialNumber"]);
                        erpdb.SetParameterValue(erpinsertcmd, "FullName", dr["Name"]);
                        // Pycode is computed by GetPYString from the same name that fills
                        // FullName, so the two stay consistent for each inserted product.
                        erpdb.SetParameterValue(erpinsertcmd, "Pycode", GetPYString(dr["Name"].ToString()));
                        // An affected-row count of zero is written to Errs as a failure and
                        // ends the method. Any other count falls through to the next row.
                        if (erpdb.ExecuteNonQuery(erpinsertcmd) == 0)
                        {
                            Errs.AppendLine(string.Format("【{0}】--{1}",dr["name"],"未能添加"));
                            return;
                        }
                    }
                }
                catch (Exception exp)
                {
                    // Before logging, the message has its employee-number wording 职员编号或 replaced
                    // with commodity-number wording 商品编号或.
                    string BugInfo = exp.Message.Replace("职员编号或", "商品编号或");
                    // The row's failure is recorded and the loop continues with the next row.
                    Errs.AppendLine(string.Format("从CRM到A8同步商品【{0}】发生错误：{1}！", dr["Name"].ToString(), BugInfo));
                }
            }
        }

        /// <summary>
        /// 由erp中导入crm
        /// </summary>
        private void CommodityA8ToECT(DataSet ds, string sourceParent, string destParent, StringBuilder Errs, string Dep)
        {
            // Strips percent signs from sourceParent, so "01%" becomes "01".
            sourceParent = sourceParent.Replace("%", "");
            // Returning on an empty table skips the three classification queries and the command
            // setup below.
            if (ds.Tables[0].Rows.Count == 0) return;
            object obj;
            // Existence is checked by name within the destination style only, so the same name
            // under a different style is inserted again.
            DbCommand cmd = db.GetSqlStringCommand("select typeid from crm_commodity where Name=@Name and style=@parenttypeID");
            db.AddInParameter(cmd, "Name", DbType.AnsiString);
            db.AddInParameter(cmd, "parenttypeID", DbType.AnsiString, destParent);
            //获得系统参数中默认商品分类
            int intClassification1 = System.Convert.ToInt32(db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_CommodityClassification1 order by SortOrder asc"));
            // Each default is the first id by SortOrder. If a classification table is empty,
            // ExecuteScalar returns null and Convert.ToInt32(null) gives 0, so 0 is passed to the
            // procedure. A NULL id would instead make Convert throw before any row is processed.
            int intClassification2 = System.Convert.ToInt32(db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_CommodityClassification2 order by SortOrder asc"));
            int intClassification3 = System.Convert.ToInt32(db.ExecuteScalar(CommandType.Text, "select top 1 id from CRM_CommodityClassification3 order by SortOrder asc"));


            DbCommand insertCmd = db.GetStoredProcCommand("spCRM_CommodityAdd");
            // ReturnValue captures the procedure's RETURN code, which is read after each call;
            // only zero is treated as success.
            db.AddParameter(insertCmd, "ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Default, DBNull.Value);
            db.AddInParameter(insertCmd, "chvSerialNumber", DbType.AnsiString);
            db.AddInParameter(insertCmd, "chvCreatorTypeID", DbType.AnsiString, "0000000000");
            db.AddInParameter(insertCmd, "chvName", DbType.AnsiString);
            db.AddInParameter(insertCmd, "chvUnit", DbType.AnsiString);
            db.AddInParameter(insertCmd, "numPrice", DbType.Decimal);
            db.AddInParameter(insertCmd, "chvDescription", DbType.AnsiString);
            db.AddInParameter(insertCmd, "intClassification1", DbType.Int32, intClassification1);
            db.AddInParameter(insertCmd, "intClassification2", DbType.Int32, intClassification2);
            db.AddInParameter(insertCmd, "intClassification3", DbType.Int32, intClassification3);
            db.AddInParameter(insertCmd, "chvField1", DbType.AnsiString);
            db.AddInParameter(insertCmd, "chvField2", DbType.AnsiString);
            db.AddInParameter(insertCmd, "chvField3", DbType.AnsiString, string.Empty);
            db.AddInParameter(insertCmd, "chvField4", DbType.AnsiString, string.Empty);
            db.AddInParameter(insertCmd, "chvField5", DbType.AnsiString, string.Empty);
            db.AddInParameter(insertCmd, "chvField6", DbType.AnsiString, string.Empty);
            db.AddInParameter(insertCmd, "chvField7", DbType.AnsiString, string.Empty);
            db.AddInParameter(insertCmd, "chvField8", DbType.AnsiString, string.Empty);
            db.AddInParameter(insertCmd, "chvField9", DbType.AnsiString, string.Empty);
            db.AddInParameter(insertCmd, "chvField10", DbType.AnsiString, string.Empty);
            db.AddInParameter(insertCmd, "chvField11", DbType.AnsiString, string.Empty);
            db.AddInParameter(insertCmd, "chvField12", DbType.AnsiString, string.Empty);
            db.AddInParameter(insertCmd, "chvField13", DbType.AnsiString, string.Empty);
            db.AddInParameter(insertCmd, "chvField14", DbType.AnsiString, string.Empty);
            db.AddInParameter(insertCmd, "chvField15", DbType.AnsiString, string.Empty);
            db.AddInParameter(insertCmd, "chvCostsPrice", DbType.Decimal, 0);
            db.AddInParameter(insertCmd, "chvCostRound", DbType.Decimal, 0);
            db.AddInParameter(insertCmd, "chvCostUnit", DbType.Decimal, 0);
            db.AddInParameter(insertCmd, "chvRepariRound", DbType.Decimal, 0);
            db.AddInParameter(insertCmd, "chvRepariUnit", DbType.Decimal, 0);
            // Dep becomes the department of every commodity inserted by this call.
            db.AddInParameter(insertCmd, "chvDepartment", DbType.AnsiString, Dep);
            db.AddInParameter(insertCmd, "intDepartmentRange", DbType.Int32, 0);
            db.AddInParameter(insertCmd, "intIsOrderFormShow", DbType.Int32, 0);
            db.AddInParameter(insertCmd, "intIsOrderFormPriceShow", DbType.Int32, 0);
            db.AddInParameter(insertCmd, "chvStyle", DbType.AnsiString, 30);
            // chvTypeID is an output parameter of size 30, filled by each insert.
            db.AddOutParameter(insertCmd, "chvTypeID", DbType.AnsiString, 30);

            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                // The ERP FullName is matched against the CRM Name column.
                db.SetParameterValue(cmd, "name", dr["Fullname"]);
                obj = db.ExecuteScalar(cmd);

                try
                {
                    // Only unmatched names are inserted; existing ones are skipped without any
                    // entry in Errs.
                    if (obj == null)
                    {
                        // The price comes from prebuyprice1 of the ERP row, and the description
                        // and two custom fields come from Comment, Standard and Area.
                        db.SetParameterValue(insertCmd, "numPrice", Utility.ConvertToDec(dr["prebuyprice1"]));
                        db.SetParameterValue(insertCmd, "chvDescription", Utility.ConvertToStr(dr["Comment"]));
                        db.SetParameterValue(insertCmd, "chvField1", Utility.ConvertToStr(dr["Standard"]));
                        db.SetParameterValue(insertCmd, "chvField2", Utility.ConvertToStr(dr["Area"]));
                        // Name and serial number pass through FunCommon.GetByteString with limits
                        // of 40 and 26, the same for every row.
                        db.SetParameterValue(insertCmd, "chvName", FunCommon.GetByteString(dr["FullName"], 40));
                        db.SetParameterValue(insertCmd, "chvSerialNumber", FunCommon.GetByteString(dr["usercode"], 26));
                        // chvStyle is set to destParent, which is the same style the lookup
                        // filters on, so inserted rows are found by later lookups.
                        db.SetParameterValue(insertCmd, "chvStyle", destParent);
                        db.ExecuteNonQuery(insertCmd);
                        // The return and output values are read only after ExecuteNonQuery,
                        // because the call is what fills them.
                        int rev = Convert.ToInt32(db.GetParameterValue(insertCmd, "ReturnValue"));
                        string strTypeID = db.GetParameterValue(insertCmd, "chvTypeID").ToString();
                        // Any nonzero return code logs only the bracketed name and ends the
                        // method. For example, with rows A, B and C where B returns 1, C is never
                        // attempted.
                        if (rev != 0)
                        {
                            Errs.AppendLine(string.Format("【{0}】", dr["FullName"].ToString()));
                            return;
                        }
                    }
                }
                catch (Exception exp)
                {
                    // Insert exceptions are logged with the row name and message, and the loop
                    // continues. Lookup exceptions at the top of the loop fall outside the try and
                    // end the method.
                    Errs.AppendLine(string.Format("从CRM到A8同步部门【{0}】发生错误：{1}！", dr["FullName"].ToString(), exp.Message));
                }
            }
        }
    }
}
