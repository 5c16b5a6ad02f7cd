/*
 * Reads the rows of the Excel sheet shown in dgExcel and writes them to the database as
 * commodities, as customers with their contacts, or as employees. The branch is chosen by the
 * lower-cased SelectedValue of BasicClass. Before any database work the handler checks that a
 * type, a sheet, a column mapping and a creator source are all present, and that at least one
 * mapping row names an Excel column. The mapping rows are then keyed by TagObjectName in a sorted
 * dictionary. For each Excel row the code visits those keys in sorted order, reads the mapped cell
 * and writes it into parameters of stored-procedure commands that are built once and reused for
 * every row. The commodity and customer branches each wrap all rows in one transaction: a thrown
 * exception rolls back every row, while some customer return codes are only listed in lvErrorData
 * and the run goes on.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using OfficeOpenXml;
using ZalvoLio.Frame.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using System.Data.SqlClient;
using ZalvoLio.Frame.SqlHandle;
using ZalvoLio.Frame.Const;
using ZalvoLio.Model;
using ZalvoLio.Frame.Db;

namespace DataExport
{
   public partial class FrmDataImport : Form
   {
       #region 导入数据
       /// <summary>
       /// 导入数据
       /// </summary>
       /// <param name="sender"></param>
       /// <param name="e"></param>
       private void btnImport_Click(object sender, EventArgs e)
       {
           // An empty BasicClass text stops the handler at once. Every return before btnImport is
           // disabled leaves the button and cursor untouched, so these early exits have nothing to
           // restore.
           if (BasicClass.Text == "")
           {
               MessageBox.Show(this, "没有选择基础资料类型", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
               return;
           }
           // The rows of dgExcel's DataSource drive the whole import. When nothing is bound, the
           // handler switches tabControl1 to its first page (index 0) and returns without touching
           // the database.
           if (dgExcel.DataSource == null)
           {
               MessageBox.Show(this, "请选择Excel文件", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
               tabControl1.SelectedIndex = 0;
               return;
           }
           // lvErrorData is cleared on every click. Afterwards it only lists rows that the
           // customer branch logged during this run instead of aborting.
           lvErrorData.Items.Clear();
           // A null DataSource passes through the cast and reaches the null check, which means no
           // column mapping has been loaded into dgFieldMap.
           DataTable dt = (DataTable)dgFieldMap.DataSource;
           if (dt == null)
           {
               MessageBox.Show(this, "没有列名映射", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
               return;
           }
           //没有选择创建人
           if (BasicClass.SelectedIndex == 2 && cbCreatorList.SelectedIndex == 0 
               && dgFieldMap.Rows[nIndexofInterunitCreat - 1].Cells[4].Value.ToString()=="")
           {
               // Reached for SelectedIndex 2 when cbCreatorList is still on its first entry (index
               // 0) and the fifth cell (Cells[4]) of mapping row nIndexofInterunitCreat - 1 is
               // empty. With neither a chosen creator nor a creator column, no customer row could
               // get a creator, so the import is refused.
               MessageBox.Show(this, "没有选定或映射创建人", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
               return;
           }
           else if (BasicClass.SelectedIndex == 2 && dgFieldMap.Rows[nIndexofInterunitCreat - 1].Cells[4].Value.ToString() != "")
           {
               // The fifth cell holds an Excel column name, and strInterunitCreatCloName keeps it.
               // The customer branch reads that column per row whenever cbCreatorList is on index
               // 0. If the combo has a selection but the cell is empty, neither branch here runs
               // and the field keeps the value it already had.
               strInterunitCreatCloName = dgFieldMap.Rows[nIndexofInterunitCreat - 1].Cells[4].Value.ToString();
           }
           
           // The same guard for SelectedIndex 1 pairs cbCreatorList1 with mapping row
           // nIndexofCommodity - 1. The -1 turns the stored position into a zero-based row index:
           // a stored 3 reads dgFieldMap.Rows[2].
           if (BasicClass.SelectedIndex == 1 && cbCreatorList1.SelectedIndex == 0&&
                dgFieldMap.Rows[nIndexofCommodity-1].Cells[4].Value.ToString()=="")
           {
                MessageBox.Show(this, "没有选定或映射创建人", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
           }
           else if (BasicClass.SelectedIndex == 1 && dgFieldMap.Rows[nIndexofCommodity - 1].Cells[4].Value.ToString() != "")
           {
               // strCommodityCreatCloName is read once per Excel row in the commodity branch,
               // after all mapped tags of that row have been handled.
               strCommodityCreatCloName = dgFieldMap.Rows[nIndexofCommodity - 1].Cells[4].Value.ToString();
           }
           // SelectedIndex 3 has no mapped-column fallback. Only cbCreatorList2 can supply the
           // creator, so its index 0 blocks the import on its own, whatever the mapping holds.
           if (BasicClass.SelectedIndex == 3 && cbCreatorList2.SelectedIndex == 0)
           {
               MessageBox.Show(this, "没有选定或映射创建人", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
               return;
           }
           // dtExcel is the sheet itself. Each of its DataRows is one pass of the per-row loop in
           // whichever branch runs below.
           DataTable dtExcel = (DataTable)dgExcel.DataSource;
           bool misFieldMap=true;
           // AcceptChanges finishes any mapping row still in edit mode and drops rows marked
           // deleted. The loops below then read only live rows, since reading a deleted row's
           // fields would throw.
           dt.AcceptChanges();

           // misFieldMap stays true only when every mapping row has an empty ExcelCol. A single
           // mapped row is enough: ten rows with one ExcelCol filled pass this check.
           foreach (DataRow dtrow in dt.Rows)
           {
               if(dtrow["ExcelCol"].ToString()!=string.Empty)
               {
                   misFieldMap=false;
                   break;
               }
           }
           if(misFieldMap)
           {
               MessageBox.Show(this,"没有列名映射","系统提示",MessageBoxButtons.OK,MessageBoxIcon.Warning);
               return;
           }

           // These locals are shared by the branches below. In the customer branch, typeid, result
           // and strCreatorTypeID also carry their values from one Excel row to the next.
           String typeid;
           int val = 0;
           DbConnection con;
           DbTransaction myTrans;
           DbCommand com;
           object objColvalue;
           int nClassificationStyleid;
           String currtypeid, strCreatorTypeID;
           // result starts at 0, so the contact check after the customer switch compares against 0
           // if no customer call has run yet.
           int result = 0;
           string errmsg;
           string tableflag;
           string strCommodityName;
           // The switch below matches lower-case table names, so the combo value is lowered first.
           // A value of "CRM_Commodity" still selects the commodity branch.
           String ProductBelong = BasicClass.SelectedValue.ToString().ToLower();
           string strProc;

           // CheckProcExists runs against Constr before the button is disabled. When it returns
           // false, the message it fills in errmsg is shown as is and the handler returns with the
           // form unchanged.
           if (!CheckProcExists(Constr, out errmsg))
           {
               MessageBox.Show(this, errmsg, "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
               return;
           }
           // From here on the button stays disabled and the wait cursor stays up until the last
           // lines of the method. DoEvents lets the disabled button repaint before the long row
           // loop blocks the UI thread.
           btnImport.Enabled = false;
           Application.DoEvents();
           this.Cursor = Cursors.WaitCursor;

           //遍历映射，以TagObjectName为主键，生成一个有序集合
           SortedDictionary<string, DataRow> sortDicTemp = new SortedDictionary<string, DataRow>();
           // When several mapping rows share a TagObjectName, only the first one met is kept. Keys
           // are visited in sorted string order, not grid order, and that order decides the order
           // in which the tags of one Excel row are handled. For example, LTAG_LINKMAN_MOBILEPHONE
           // is visited before LTAG_LINKMAN_NAME.
           foreach (DataRow dtrow in dt.Rows)
           {
               if (!sortDicTemp.ContainsKey(dtrow["TagObjectName"].ToString()))
               {
                   sortDicTemp.Add(dtrow["TagObjectName"].ToString(), dtrow);
               }
           }

           // b_result turns true when at least one customer row was written to lvErrorData instead
           // of aborting. It only chooses which completion message the customer branch shows.
           bool b_result = false;
           // objDatabase is created for SQL Server from Constr. Every command in all three
           // branches is built and executed through it.
           Database objDatabase = DbFactory.CreateDatabaseInstance(SupportDBType.MSSql, Constr);

           switch (ProductBelong)
           {
               #region 导入产品
               // The commodity branch makes one call to the commodity procedure per Excel row, all
               // inside one transaction.
               case "crm_commodity":
                   // One command object is built here and reused for every row. Each mapped tag
                   // rewrites its parameter on every row, while parameters whose tags are absent
                   // from the mapping keep the initial values given below.
                   strProc = "spCRM_CommodityAddForImportOnline";
                   tableflag = String.Empty;
                   string strProductBelong = cbProductBelong.SelectedValue.ToString();
                   int nDepartmentRange = 0;//暂定为0
                   DbCommand parameterComCommand = objDatabase.GetStoredProcCommand(strProc);
                   // chvSerialNumber, chvName and the three classification ids get no initial
                   // value. Later they are set only when their tags appear in the mapping.
                   objDatabase.AddInParameter(parameterComCommand, "chvSerialNumber", System.Data.DbType.String);
                   objDatabase.AddInParameter(parameterComCommand, "chvCreatorTypeID", System.Data.DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterComCommand, "chvName", System.Data.DbType.String);
                   objDatabase.AddInParameter(parameterComCommand, "chvUnit", System.Data.DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterComCommand, "numPrice", System.Data.DbType.Decimal, 0);
                   objDatabase.AddInParameter(parameterComCommand, "chvDescription", System.Data.DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterComCommand, "intClassification1", System.Data.DbType.Int32);
                   objDatabase.AddInParameter(parameterComCommand, "intClassification2", System.Data.DbType.Int32);
                   objDatabase.AddInParameter(parameterComCommand, "intClassification3", System.Data.DbType.Int32);
                   objDatabase.AddInParameter(parameterComCommand, "chvField1", System.Data.DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterComCommand, "chvField2", System.Data.DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterComCommand, "chvField3", System.Data.DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterComCommand, "chvField4", System.Data.DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterComCommand, "chvField5", System.Data.DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterComCommand, "chvField6", System.Data.DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterComCommand, "chvField7", System.Data.DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterComCommand, "chvField8", System.Data.DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterComCommand, "chvField9", System.Data.DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterComCommand, "chvField10", System.Data.DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterComCommand, "chvField11", System.Data.DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterComCommand, "chvField12", System.Data.DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterComCommand, "chvField13", System.Data.DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterComCommand, "chvField14", System.Data.DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterComCommand, "chvField15", System.Data.DbType.String, string.Empty);
                   // chvDepartment takes cbProductBelong's value once. Every commodity in the run
                   // gets the same department, with intDepartmentRange fixed at nDepartmentRange.
                   objDatabase.AddInParameter(parameterComCommand, "chvDepartment", System.Data.DbType.String, strProductBelong);
                   objDatabase.AddInParameter(parameterComCommand, "intDepartmentRange", System.Data.DbType.Int32, nDepartmentRange);
                   objDatabase.AddInParameter(parameterComCommand, "intIsOrderFormShow", System.Data.DbType.Int32, 0);
                   objDatabase.AddInParameter(parameterComCommand, "intIsOrderFormPriceShow", System.Data.DbType.Int32, 0);
                   // intAutoCreateCode is 1 when cbProductCodeAutoCreate is ticked, else 0. The
                   // same checkbox also lets a blank serial number pass the required check further
                   // down.
                   if (cbProductCodeAutoCreate.Checked)
                   {
                       objDatabase.AddInParameter(parameterComCommand, "intAutoCreateCode", System.Data.DbType.Int32, 1);
                   }
                   else
                   {
                       objDatabase.AddInParameter(parameterComCommand, "intAutoCreateCode", System.Data.DbType.Int32, 0);
                   }

                   objDatabase.AddInParameter(parameterComCommand, "CostsPrice", System.Data.DbType.Decimal, 0);
                   // chvStyle is fixed for the whole run from cbCommodityStyle's selected value,
                   // so one import cannot mix commodity styles.
                   objDatabase.AddInParameter(parameterComCommand, "chvStyle", System.Data.DbType.String, cbCommodityStyle.SelectedValue.ToString());
                   // The three output parameters are read after each call. chvTypeID is sized 30,
                   // ErrorCode is compared with DataReturnCode.KEYERROR, and chrErrMsg (sized 200)
                   // goes into the exception text.
                   objDatabase.AddOutParameter(parameterComCommand, "chvTypeID", System.Data.DbType.String, 30);
                   objDatabase.AddOutParameter(parameterComCommand, "ErrorCode", System.Data.DbType.Int32, 0);
                   objDatabase.AddOutParameter(parameterComCommand, "chrErrMsg", System.Data.DbType.String, 200);

                   DbCommand comClassification = objDatabase.GetStoredProcCommand("spCRM_GetClassificationForImport");
                   objDatabase.AddInParameter(comClassification, "strStyle", System.Data.DbType.String, string.Empty);
                   objDatabase.AddInParameter(comClassification, "strClassificationName", System.Data.DbType.String);
                   objDatabase.AddInParameter(comClassification, "intAutoAdd", System.Data.DbType.Int32);
                   objDatabase.AddInParameter(comClassification, "TableFlag", System.Data.DbType.Int32);
                   objDatabase.AddInParameter(comClassification, "DataFlag", System.Data.DbType.Int32);
                   objDatabase.AddInParameter(comClassification, "strTagObjectName", System.Data.DbType.String);
                   objDatabase.AddOutParameter(comClassification, "ClassificationID", System.Data.DbType.Int32, 0);
                   objDatabase.AddOutParameter(comClassification, "strErrMsg", System.Data.DbType.String, 200);

                   //当全过程异常时全局回滚
                   con = objDatabase.CreateConnection();
                   // The connection opens and one transaction starts before the first row, so all
                   // commodities in the sheet commit together or not at all.
                   con.Open();
                   myTrans = con.BeginTransaction();
                   try
                   {
                       // Outer loop: one pass per Excel row, ending in exactly one call of the
                       // commodity procedure unless a check throws first.
                       foreach (DataRow exceldr in dtExcel.Rows)
                       {
                           // Inner loop: every key in sortDicTemp is visited for this row,
                           // including tags whose ExcelCol is empty.
                           foreach (string key in sortDicTemp.Keys)
                           {
                               //遍历dt，根据TagName取值处理
                               if (sortDicTemp[key]["ExcelCol"].ToString() == string.Empty)
                               {
                                   // A tag with no Excel column is treated like a blank cell. A
                                   // required tag left unmapped therefore fails on the very first
                                   // row.
                                   objColvalue = DBNull.Value;
                               }
                               else
                               {
                                   // ExcelCol must name a column of dtExcel. A name missing from
                                   // the sheet makes the indexer throw, which lands in the catch
                                   // and rolls back every row done so far.
                                   objColvalue = exceldr[sortDicTemp[key]["ExcelCol"].ToString()];
                               }

                               // Keys not listed as cases are ignored, so mapping rows with other
                               // TagObjectName values have no effect in this branch.
                               switch (key.ToString())
                               {
                                   // isAllowNull 0 marks a required tag. A null, empty or
                                   // whitespace-only cell then throws, and TagObjectValue names
                                   // the field in the message. For the serial number, a ticked
                                   // cbProductCodeAutoCreate waives the rule, and a blank cell is
                                   // passed on unchanged.
                                   case "TAG_COMMODITY_SERIALNUMBER":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if ((objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0) && (cbProductCodeAutoCreate.Checked == false))
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           // An optional blank serial is sent as an empty string
                                           // rather than DBNull.
                                           objColvalue = "";
                                       }
                                       objDatabase.SetParameterValue(parameterComCommand, "chvSerialNumber", objColvalue);
                                       break;
                                   // The name is required or optional under the same isAllowNull
                                   // rule, with no auto-code exemption. A required blank such as "
                                   // " aborts the import.
                                   case "TAG_COMMODITY_NAME":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = "";
                                       }
                                       strCommodityName = objColvalue.ToString();          
                                       objDatabase.SetParameterValue(parameterComCommand, "chvName", objColvalue);
                                       // tableflag labels this row in later error messages. If
                                       // TAG_COMMODITY_NAME is not mapped, tableflag stays empty
                                       // for every row and the messages show an empty name.
                                       tableflag = strCommodityName;
                                       break;
                                   // The unit follows the standard rule: a required blank throws,
                                   // an optional blank becomes an empty string, and chvUnit
                                   // otherwise keeps its empty default when the tag is unmapped.
                                   case "TAG_COMMODITY_UNIT":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = "";
                                       }
                                       objDatabase.SetParameterValue(parameterComCommand, "chvUnit", objColvalue);
                                       break;
                                   // An optional blank price becomes 0 before parsing. A required
                                   // blank throws before any parsing is tried.
                                   case "TAG_COMMODITY_PRICE":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = 0;
                                       }
                                       decimal decPrice;
                                       // decimal.TryParse uses the current culture. Text that
                                       // fails to parse is sent as 0: "12.50" gives 12.50, while
                                       // "n/a" gives 0 rather than an error.
                                       if (!decimal.TryParse(objColvalue.ToString(), out decPrice))
                                       {
                                           decPrice = 0;
                                       }
                                       objDatabase.SetParameterValue(parameterComCommand, "numPrice", decPrice);
                                       break;
                                   // The cost price is keyed by its display text instead of a TAG_
                                   // name. It feeds CostsPrice, which stays 0 when this tag is not
                                   // mapped.
                                   case "成本单价":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = 0;
                                       }
                                       decimal decCostPrice;
                                       // When parsing fails, TryParse has already set decCostPrice
                                       // to 0, so unparsable text such as "abc" sends 0 to
                                       // CostsPrice.
                                       if (!decimal.TryParse(objColvalue.ToString(), out decCostPrice))
                                       {
                                           decPrice = 0;
                                       }
                                       objDatabase.SetParameterValue(parameterComCommand, "CostsPrice", decCostPrice);
                                       break;
                                   // The description follows the standard required/optional rule
                                   // and fills chvDescription, whose default is an empty string.
                                   case "TAG_COMMODITY_DESCRIPTION":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = "";
                                       }
                                       objDatabase.SetParameterValue(parameterComCommand, "chvDescription", objColvalue);
                                       break;
                                   // Classification tags skip the required check: a blank cell
                                   // becomes an empty string. GetCommodityStyle then turns the
                                   // text into an integer id from the slot name "Classification1",
                                   // the text, the state of cbproduct1 and objDatabase.
                                   case "TAG_COMMODITY_CLASSIFICATION1":
                                       if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0) { objColvalue = ""; }
                                       nClassificationStyleid = GetCommodityStyle("Classification1", objColvalue.ToString(), cbproduct1.Checked, objDatabase);
                                       objDatabase.SetParameterValue(parameterComCommand, "intClassification1", nClassificationStyleid);
                                       break;
                                   // Slot 2 works the same way, passing "Classification2" and
                                   // cbproduct2. The returned integer fills intClassification2.
                                   case "TAG_COMMODITY_CLASSIFICATION2":

                                       if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0) { objColvalue = ""; }
                                       nClassificationStyleid = GetCommodityStyle("Classification2", objColvalue.ToString(), cbproduct2.Checked, objDatabase);
                                       objDatabase.SetParameterValue(parameterComCommand, "intClassification2", nClassificationStyleid);
                                       break;
                                   // Slot 3 passes "Classification3" and cbproduct3 to
                                   // GetCommodityStyle. The returned integer fills
                                   // intClassification3.
                                   case "TAG_COMMODITY_CLASSIFICATION3":
                                       if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0) { objColvalue = ""; }
                                       nClassificationStyleid = GetCommodityStyle("Classification3", objColvalue.ToString(), cbproduct3.Checked, objDatabase);
                                       objDatabase.SetParameterValue(parameterComCommand, "intClassification3", nClassificationStyleid);
                                       break;
                                   // TAG_COMMODITY_FIELD1 to FIELD5 map one-to-one onto chvField1
                                   // to chvField5, each with the standard required/optional rule.
                                   case "TAG_COMMODITY_FIELD1":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = "";
                                       }
                                       objDatabase.SetParameterValue(parameterComCommand, "chvField1", objColvalue);
                                       break;
                                   // FIELD2 fills chvField2. A required blank aborts the run, and
                                   // an optional blank sends an empty string.
                                   case "TAG_COMMODITY_FIELD2":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = "";
                                       }
                                       objDatabase.SetParameterValue(parameterComCommand, "chvField2", objColvalue);
                                       break;
                                   // FIELD3 fills chvField3 under the same rule.
                                   case "TAG_COMMODITY_FIELD3":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = "";
                                       }
                                       objDatabase.SetParameterValue(parameterComCommand, "chvField3", objColvalue);
                                       break;
                                   // FIELD4 fills chvField4 under the same rule.
                                   case "TAG_COMMODITY_FIELD4":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = "";
                                       }
                                       objDatabase.SetParameterValue(parameterComCommand, "chvField4", objColvalue);
                                       break;
                                   // FIELD5 fills chvField5, the last of the fixed slots. The
                                   // extension tags below start at chvField6.
                                   case "TAG_COMMODITY_FIELD5":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = "";
                                       }
                                       objDatabase.SetParameterValue(parameterComCommand, "chvField5", objColvalue);
                                       break;
                                   // Extension tag 扩展资料n lands in chvField(n+5) for commodities,
                                   // so 扩展资料1 fills chvField6. The same key maps differently in
                                   // the customer branch.
                                   case "扩展资料1":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = "";
                                       }
                                       objDatabase.SetParameterValue(parameterComCommand, "chvField6", objColvalue);
                                       break;
                                   // 扩展资料2 fills chvField7 (2 + 5).
                                   case "扩展资料2":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = "";
                                       }
                                       objDatabase.SetParameterValue(parameterComCommand, "chvField7", objColvalue);
                                       break;
                                   // 扩展资料3 fills chvField8 (3 + 5).
                                   case "扩展资料3":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = "";
                                       }
                                       objDatabase.SetParameterValue(parameterComCommand, "chvField8", objColvalue);
                                       break;
                                   // 扩展资料4 fills chvField9 (4 + 5).
                                   case "扩展资料4":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = "";
                                       }
                                       objDatabase.SetParameterValue(parameterComCommand, "chvField9", objColvalue);
                                       break;
                                   // 扩展资料5 fills chvField10 (5 + 5).
                                   case "扩展资料5":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = "";
                                       }
                                       objDatabase.SetParameterValue(parameterComCommand, "chvField10", objColvalue);
                                       break;
                                   // 扩展资料6 fills chvField11 (6 + 5).
                                   case "扩展资料6":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = "";
                                       }
                                       objDatabase.SetParameterValue(parameterComCommand, "chvField11", objColvalue);
                                       break;
                                   // 扩展资料7 fills chvField12 (7 + 5).
                                   case "扩展资料7":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = "";
                                       }
                                       objDatabase.SetParameterValue(parameterComCommand, "chvField12", objColvalue);
                                       break;
                                   // 扩展资料8 fills chvField13 (8 + 5).
                                   case "扩展资料8":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = "";
                                       }
                                       objDatabase.SetParameterValue(parameterComCommand, "chvField13", objColvalue);
                                       break;
                                   // 扩展资料9 fills chvField14 (9 + 5).
                                   case "扩展资料9":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = "";
                                       }
                                       objDatabase.SetParameterValue(parameterComCommand, "chvField14", objColvalue);
                                       break;
                                   // 扩展资料10 fills chvField15, the last commodity field parameter.
                                   // A mapped 扩展资料11 or higher has no case here and is ignored.
                                   case "扩展资料10":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = "";
                                       }
                                       objDatabase.SetParameterValue(parameterComCommand, "chvField15", objColvalue);
                                       break;
                               }//end switch
                           }//end foreach

                           // The creator is resolved after all tags of the row. strCreatorTypeID
                           // is cleared per row, so with cbCreatorList1 on index 0 and no creator
                           // column the procedure receives an empty creator.
                           strCreatorTypeID = "";
                           if (cbCreatorList1.SelectedIndex != 0)
                           {
                               // A creator picked in cbCreatorList1 applies to every row and wins
                               // over any mapped creator column.
                               strCreatorTypeID = cbCreatorList1.SelectedValue.ToString();
                           }
                           else if (cbCreatorList1.SelectedIndex == 0 && strCommodityCreatCloName != "")
                           {
                               // Otherwise the mapped column's cell text is passed to
                               // GetReturnCreatTypeID. An empty result aborts the whole import and
                               // names the failing row by tableflag.
                               strCreatorTypeID = GetReturnCreatTypeID(exceldr[strCommodityCreatCloName].ToString());
                               if (strCreatorTypeID == "")
                               {
                                   throw new Exception("新增产品【" + tableflag + "】发生错误：该产品的创建人在数据库中不存在!");
                               }
                           }
                           objDatabase.SetParameterValue(parameterComCommand, "chvCreatorTypeID", strCreatorTypeID);
                           // The call runs inside myTrans, so the Rollback in the catch undoes it
                           // if any later row fails.
                           objDatabase.ExecuteNonQuery(parameterComCommand,myTrans);
                           currtypeid = Convert.ToString(objDatabase.GetParameterValue(parameterComCommand, "chvTypeID"));
                           result = Convert.ToInt32(objDatabase.GetParameterValue(parameterComCommand, "ErrorCode"));
                           errmsg = Convert.ToString(objDatabase.GetParameterValue(parameterComCommand, "chrErrMsg"));

                           // Only DataReturnCode.KEYERROR is treated as fatal here. The
                           // procedure's other codes are not checked, and the loop goes on to the
                           // next row.
                           if (result == (int)DataReturnCode.KEYERROR)
                           {
                               throw new Exception("导入商品【" + tableflag + "】发生错误：" + errmsg);
                           }
                       } //end foreach
                       // Commit runs once, after the last row. An exception on any row jumps past
                       // it to the Rollback.
                       myTrans.Commit();

                       MessageBox.Show(this, "导入商品数据完成", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                   }//end try
                   catch (Exception ex)
                   {
                       // Rollback undoes every commodity already sent. The message shows
                       // ex.Message, which for validation failures is the TagObjectValue-based
                       // text thrown above.
                       myTrans.Rollback();
                       MessageBox.Show(this, "导入商品发生错误:" + ex.Message, "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                   }
                   finally
                   {
                       // Close runs on success and on failure alike, so each click opens and
                       // releases exactly one connection in this branch.
                       con.Close();
                   }
                   break;
               #endregion
               #region 导入客户及联系人
               // The customer branch inserts one customer for each group of Excel rows and at most
               // one contact per row. The customer id returned by the procedure links the two.
               case "crm_interunit":
                   // The settings object captures the form's checkboxes and combos once. The same
                   // instance is passed to every GetCoParmID call, so all rows use the same
                   // classification options.
                   ImportCustomerSettingInfo objImportCustomerSettingInfo = new ImportCustomerSettingInfo();
                   objImportCustomerSettingInfo.AutoCreateInterunitCode = cbAutoCreateInterunitCode.Checked;
                   objImportCustomerSettingInfo.BasicClass = BasicClass.SelectedValue.ToString();
                   objImportCustomerSettingInfo.BelongToDepartment = cbInterunitBelongtoDep.SelectedValue.ToString();
                   objImportCustomerSettingInfo.Classification1 = cbClassification1.Checked;
                   objImportCustomerSettingInfo.Classification2 = cbClassification2.Checked;
                   objImportCustomerSettingInfo.Classification3 = cbClassification3.Checked;
                   objImportCustomerSettingInfo.Classification4 = cbClassification4.Checked;
                   objImportCustomerSettingInfo.Classification6 = cbClassification6.Checked;
                   objImportCustomerSettingInfo.Classification7 = cbClassification7.Checked;
                   objImportCustomerSettingInfo.Classification8 = cbClassification8.Checked;
                   objImportCustomerSettingInfo.Code = cbCode.Checked;
                   objImportCustomerSettingInfo.Creator = cbCreatorList.SelectedValue.ToString();
                   objImportCustomerSettingInfo.Dbname = DataBase;
                   objImportCustomerSettingInfo.LinkManClass = cbLinkManClass.Checked;
                   objImportCustomerSettingInfo.Name = cbName.Checked;
                   objImportCustomerSettingInfo.Style = cbInterunitStyle.SelectedValue.ToString();

                   string interunitStyle = cbInterunitStyle.SelectedValue.ToString();
                   string belongToDepartment = cbInterunitBelongtoDep.SelectedValue.ToString();
                   // belongToDepartmentRange stays 0 and is sent as intDepartmentRange. The four
                   // extra department slots keep empty values with range 0.
                   int belongToDepartmentRange = 0;

                   // An empty layout choice ends the import silently. The button was already
                   // disabled at this point, so this return restores the button and cursor itself.
                   if (cbExcelFormat.Text == string.Empty)
                   {
                       btnImport.Enabled = true;
                       this.Cursor = Cursors.Default;
                       return;
                   }
                   //生成导入
                   //从数据库中获取一个客户扩展域中分类在common_parameter表中是否存在
                   int CoTempalteType = 0;
                   // CoTempalteType is 1 only for "格式二" and 0 for "格式一" or any other text. It
                   // decides both when a blank serial or name is allowed and when a row creates a
                   // new customer.
                   if (cbExcelFormat.Text == "格式一")
                   {
                       CoTempalteType = 0;
                   }
                   if (cbExcelFormat.Text == "格式二")
                   {
                       CoTempalteType = 1;
                   }

                   // com is the lookup command handed to GetCoParmID for every classification tag.
                   // It is built once and passed along with myTrans on each call.
                   com = objDatabase.GetStoredProcCommand("spCRM_GetColParFromExcelForInterunitOnline");
                   objDatabase.AddInParameter(com, "@CoType", DbType.String, 30);
                   objDatabase.AddInParameter(com, "@CoTemoletStyleID", DbType.String, 30);
                   objDatabase.AddInParameter(com, "@CoTypeValue", DbType.String, 500);
                   objDatabase.AddInParameter(com, "@IsAutoAdd", DbType.Int32);

                   // parameterCommand is the customer insert, reused for all rows. Every mapped
                   // tag rewrites its parameter on each row, and the rest keep these initial
                   // values.
                   DbCommand parameterCommand = objDatabase.GetStoredProcCommand("spCRM_InterunitAddForImportOnline");
                   objDatabase.AddInParameter(parameterCommand, "chvSerialNumber", DbType.String);
                   objDatabase.AddInParameter(parameterCommand, "chvCreatorTypeID", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterCommand, "chvName", DbType.String);
                   objDatabase.AddInParameter(parameterCommand, "chvTelephone", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterCommand, "chvFax", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterCommand, "chvEmail", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterCommand, "chvDescription", DbType.String, string.Empty);
                   // chvStyle and chvDepartment are taken from the combos once, so every customer
                   // in one import shares the same style and department.
                   objDatabase.AddInParameter(parameterCommand, "chvStyle", DbType.String, interunitStyle);
                   objDatabase.AddInParameter(parameterCommand, "intClassification1", DbType.Int32, 0);
                   objDatabase.AddInParameter(parameterCommand, "intClassification2", DbType.Int32, 0);
                   objDatabase.AddInParameter(parameterCommand, "intClassification3", DbType.Int32, 0);
                   objDatabase.AddInParameter(parameterCommand, "intClassification4", DbType.Int32, 0);
                   objDatabase.AddInParameter(parameterCommand, "intClassification5", DbType.Int32, 0);
                   objDatabase.AddInParameter(parameterCommand, "numDbl1", DbType.Decimal, 0);
                   objDatabase.AddInParameter(parameterCommand, "numDbl2", DbType.Decimal, 0);
                   objDatabase.AddInParameter(parameterCommand, "numDbl3", DbType.Decimal, 0);
                   objDatabase.AddInParameter(parameterCommand, "numDbl4", DbType.Decimal, 0);
                   objDatabase.AddInParameter(parameterCommand, "chvField1", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterCommand, "chvField2", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterCommand, "chvField3", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterCommand, "chvField4", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterCommand, "chvField5", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterCommand, "chvField6", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterCommand, "chvField7", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterCommand, "chvField8", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterCommand, "chvField9", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterCommand, "chvField10", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterCommand, "chvField11", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterCommand, "chvField12", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterCommand, "chvField13", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterCommand, "chvField14", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterCommand, "chvField15", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterCommand, "chvField16", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterCommand, "chvField17", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterCommand, "chvField18", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterCommand, "chvField19", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterCommand, "chvField20", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterCommand, "chvField21", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterCommand, "chvField22", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterCommand, "chvField23", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterCommand, "chvField24", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterCommand, "chvField25", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterCommand, "chvField26", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterCommand, "chvField27", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterCommand, "chvField28", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterCommand, "chvField29", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterCommand, "chvField30", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterCommand, "chvField31", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterCommand, "chvField32", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterCommand, "chvField33", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterCommand, "chvField34", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterCommand, "chvField35", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterCommand, "chvClassification4Name_DESCRIPTION", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterCommand, "chvDepartment", DbType.String, belongToDepartment);
                   objDatabase.AddInParameter(parameterCommand, "intDepartmentRange", DbType.Int32, belongToDepartmentRange);
                   objDatabase.AddInParameter(parameterCommand, "chvDepartment1", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterCommand, "intDepartment1Range", DbType.Int32, 0);
                   objDatabase.AddInParameter(parameterCommand, "chvDepartment2", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterCommand, "intDepartment2Range", DbType.Int32, 0);
                   objDatabase.AddInParameter(parameterCommand, "chvDepartment3", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterCommand, "intDepartment3Range", DbType.Int32, 0);
                   objDatabase.AddInParameter(parameterCommand, "chvDepartment4", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterCommand, "intDepartment4Range", DbType.Int32, 0);
                   objDatabase.AddInParameter(parameterCommand, "chvInterunitExpField1", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterCommand, "chvInterunitExpField2", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterCommand, "chvInterunitExpField3", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterCommand, "chvModifyer", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterCommand, "@InterunitMobilePhone", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterCommand, "@InterunitQQNum", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterCommand, "@InterunitSex", DbType.String, string.Empty);
                   // The birthday and holiday dates start as null. A blank optional cell sets null
                   // again on each row, so one row's date never carries over to the next.
                   objDatabase.AddInParameter(parameterCommand, "@InterunitBirthday", DbType.DateTime, null);
                   objDatabase.AddInParameter(parameterCommand, "@Holiday1", DbType.DateTime, null);
                   objDatabase.AddInParameter(parameterCommand, "@Holiday2", DbType.DateTime, null);
                   objDatabase.AddInParameter(parameterCommand, "@Holiday3", DbType.DateTime, null);
                   objDatabase.AddInParameter(parameterCommand, "@Holiday4", DbType.DateTime, null);
                   objDatabase.AddInParameter(parameterCommand, "@Holiday5", DbType.DateTime, null);
                   // ManagerTypeID is later set to the same id as chvCreatorTypeID on every
                   // insert, so the resolved creator also becomes the manager.
                   objDatabase.AddInParameter(parameterCommand, "ManagerTypeID", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterCommand, "UserTypeID1", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterCommand, "UserTypeID2", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterCommand, "@MobilePhone", DbType.String, string.Empty);
                   // intAutoCreateCode follows cbAutoCreateInterunitCode. That checkbox also
                   // relaxes the serial-number check and changes both layouts' rule for starting a
                   // new customer.
                   if (cbAutoCreateInterunitCode.Checked)
                   {
                       objDatabase.AddInParameter(parameterCommand, "intAutoCreateCode", DbType.Int32, 1);
                   }
                   else
                   {
                       objDatabase.AddInParameter(parameterCommand, "intAutoCreateCode", DbType.Int32, 0);
                   }
                   objDatabase.AddInParameter(parameterCommand, "IsAllowSamSn", DbType.Int32, 0);
                   objDatabase.AddInParameter(parameterCommand, "IsAllowSamName", DbType.Int32, 0);
                   // chvTypeID returns the new customer's id, which later contact rows are linked
                   // to. ErrorCode is compared with KEYERROR, NAMEERROR and PARAMETERERROR after
                   // each call.
                   objDatabase.AddOutParameter(parameterCommand, "chvTypeID", DbType.String, 30);
                   objDatabase.AddOutParameter(parameterCommand, "ErrorCode", DbType.Int32, 0);
                   objDatabase.AddOutParameter(parameterCommand, "chrErrMsg", DbType.String, 200);

                   // parameterLinkManCommand inserts one contact for each row that has a contact
                   // name. Its own chvTypeID output is never read back here.
                   DbCommand parameterLinkManCommand = objDatabase.GetStoredProcCommand("spCRM_LinkManAddForImportOnline");
                   objDatabase.AddInParameter(parameterLinkManCommand, "chvInterunitTypeID", DbType.String);
                   objDatabase.AddInParameter(parameterLinkManCommand, "chvCreatorTypeID", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterLinkManCommand, "chvName", DbType.String);
                   objDatabase.AddInParameter(parameterLinkManCommand, "chvSex", DbType.String);
                   // dtmBirthday starts with a fixed text value. The birthday case below falls
                   // back to the same text when a cell is blank or unparsable.
                   objDatabase.AddInParameter(parameterLinkManCommand, "dtmBirthday", DbType.Date, "1900-1-1");
                   objDatabase.AddInParameter(parameterLinkManCommand, "chvJob", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterLinkManCommand, "chvDepartmentTypeID", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterLinkManCommand, "chvDepartment", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterLinkManCommand, "chvOfficePhone", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterLinkManCommand, "chvFax", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterLinkManCommand, "chvOfficeEMail", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterLinkManCommand, "chvPersonEMail", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterLinkManCommand, "chvMailAddress", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterLinkManCommand, "chvAddress", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterLinkManCommand, "chvPostalCode", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterLinkManCommand, "chvHomePhone", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterLinkManCommand, "chvCall", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterLinkManCommand, "chvMobilePhone", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterLinkManCommand, "chvMimiPhone", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterLinkManCommand, "chvDescription", DbType.String, string.Empty);
                   // chvDefaultLinkMan is always 0 in this import, so no inserted contact is
                   // flagged through this parameter.
                   objDatabase.AddInParameter(parameterLinkManCommand, "chvDefaultLinkMan", DbType.Int32, 0);
                   objDatabase.AddInParameter(parameterLinkManCommand, "QQNum", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterLinkManCommand, "Instrist", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterLinkManCommand, "Hometown", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterLinkManCommand, "intCLASSIFICATION1", DbType.Int32);
                   objDatabase.AddInParameter(parameterLinkManCommand, "chvField1", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterLinkManCommand, "chvField2", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterLinkManCommand, "chvField3", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterLinkManCommand, "chvField4", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterLinkManCommand, "chvField5", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterLinkManCommand, "chvField6", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterLinkManCommand, "chvField7", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterLinkManCommand, "chvField8", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterLinkManCommand, "chvField9", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterLinkManCommand, "chvField10", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterLinkManCommand, "chvField11", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterLinkManCommand, "chvField12", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterLinkManCommand, "chvField13", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterLinkManCommand, "chvField14", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterLinkManCommand, "chvField15", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterLinkManCommand, "chvField16", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterLinkManCommand, "chvField17", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterLinkManCommand, "chvField18", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterLinkManCommand, "chvField19", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterLinkManCommand, "chvField20", DbType.String, string.Empty);
                   objDatabase.AddInParameter(parameterLinkManCommand, "@Holiday1", DbType.DateTime, null);
                   objDatabase.AddInParameter(parameterLinkManCommand, "@Holiday2", DbType.DateTime, null);
                   objDatabase.AddInParameter(parameterLinkManCommand, "@Holiday3", DbType.DateTime, null);
                   objDatabase.AddInParameter(parameterLinkManCommand, "@Holiday4", DbType.DateTime, null);
                   objDatabase.AddInParameter(parameterLinkManCommand, "@Holiday5", DbType.DateTime, null);
                   objDatabase.AddOutParameter(parameterLinkManCommand, "chvTypeID", DbType.String, 30);

                   // These variables persist across rows. strPrevInterunitSN and
                   // strPrevInterunitName hold the last customer actually sent, typeid holds its
                   // returned id, and strCreatorTypeID holds the creator last resolved. A row that
                   // creates no customer reuses all of them for its contact.
                   strCreatorTypeID = "";
                   string strPrevInterunitSN = string.Empty;
                   string strPrevInterunitName = string.Empty;
                   string strInterunitSN = string.Empty;
                   string strInterunitName = string.Empty;
                   typeid = string.Empty;
                   bool bLinkmanOrNot;

                   // One transaction covers all customers and contacts. Errors that are only
                   // logged keep it alive, while thrown ones undo everything.
                   con = objDatabase.CreateConnection();
                   con.Open();
                   myTrans = con.BeginTransaction();

                   try
                   {
                       // Outer loop: one pass per Excel row. A pass may send a customer, a
                       // contact, both or neither.
                       foreach (DataRow exceldr in dtExcel.Rows)
                       {
                           // bLinkmanOrNot is reset on each row and turns true only when
                           // LTAG_LINKMAN_NAME holds non-blank text.
                           bLinkmanOrNot = false;
                           foreach (string key in sortDicTemp.Keys)
                           {
                               //遍历dt，根据TagName取值处理
                               if (sortDicTemp[key]["ExcelCol"].ToString() == string.Empty)
                               {
                                   // An unmapped tag reads as DBNull, the same as a blank cell, so
                                   // required checks on unmapped tags fail on the first row.
                                   objColvalue = DBNull.Value;
                               }
                               else
                               {
                                   // A column name missing from dtExcel makes the indexer throw,
                                   // which rolls back the whole customer import.
                                   objColvalue = exceldr[sortDicTemp[key]["ExcelCol"].ToString()];
                               }

                               switch (key.ToString())
                               {
                                   // A required blank serial fails unless auto-coding is on. In
                                   // layout 1 it fails only while no customer has been sent. Once
                                   // strPrevInterunitSN is set, a blank serial marks a follow-on
                                   // row, such as a second contact line under the same customer.
                                   case "TAG_INTERUNIT_SERIALNUMBER":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if ((objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0) && !cbAutoCreateInterunitCode.Checked)
                                           {
                                               if (CoTempalteType == 0)
                                               {
                                                   throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                               }
                                               else
                                               {
                                                   if (strPrevInterunitSN == string.Empty)
                                                   {
                                                       throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                                   }
                                               }

                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           // An optional blank serial becomes an empty string. In
                                           // layout 1 without auto-coding, an empty serial means
                                           // the row creates no customer.
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterCommand, "chvSerialNumber", objColvalue);
                                       // DBNull.ToString() gives an empty string, so a required
                                       // blank let through in layout 1 also leaves strInterunitSN
                                       // empty.
                                       strInterunitSN = objColvalue.ToString();
                                       break;
                                   // The name follows the serial's layout rule: layout 0 always
                                   // rejects a required blank, and layout 1 rejects it only before
                                   // the first customer is sent. Auto-coding gives the name no
                                   // exemption.
                                   case "TAG_INTERUNIT_NAME":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               if (CoTempalteType == 0)
                                               {
                                                   throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                               }
                                               else
                                               {
                                                   if (strPrevInterunitName == string.Empty)
                                                   {
                                                       throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                                   }
                                               }
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterCommand, "chvName", objColvalue);
                                       // strInterunitName is used after the loop twice: to decide
                                       // whether a customer is sent, and to label the row in every
                                       // logged or thrown message.
                                       strInterunitName = objColvalue.ToString();
                                       break;
                                   // The telephone follows the standard rule: a required blank
                                   // throws, an optional blank becomes an empty string.
                                   case "TAG_INTERUNIT_TELEPHONE":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterCommand, "chvTelephone", objColvalue);
                                       break;
                                   // The fax fills chvFax under the same rule.
                                   case "TAG_INTERUNIT_FAX":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterCommand, "chvFax", objColvalue);
                                       break;
                                   // The e-mail fills chvEmail under the same rule. The text is
                                   // passed on without any format check.
                                   case "TAG_INTERUNIT_EMAIL":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterCommand, "chvEmail", objColvalue);
                                       break;
                                   // The description fills chvDescription under the same rule.
                                   case "TAG_INTERUNIT_DESCRIPTION":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterCommand, "chvDescription", objColvalue);
                                       break;
                                   // Classification tags go through GetCoParmID with the settings,
                                   // the transaction, the lookup command, the cell value, the
                                   // mapping, the key and a slot name. The id comes back in val,
                                   // and here "intclassification1" fills slot 1.
                                   case "TAG_INTERUNIT_CLASSIFICATION1":
                                       GetCoParmID(objImportCustomerSettingInfo, myTrans, com, objColvalue, sortDicTemp, key, "intclassification1", out val, objDatabase);
                                       objDatabase.SetParameterValue(parameterCommand, "intclassification1", val);
                                       break;
                                   // Slot name "intclassification2" is used for the second
                                   // classification. The resulting val is set on the same-named
                                   // parameter.
                                   case "TAG_INTERUNIT_CLASSIFICATION2":
                                       GetCoParmID(objImportCustomerSettingInfo, myTrans, com, objColvalue, sortDicTemp, key, "intclassification2", out val, objDatabase);
                                       objDatabase.SetParameterValue(parameterCommand, "intclassification2", val);
                                       break;
                                   // Slot name "intclassification3" works the same way.
                                   case "TAG_INTERUNIT_CLASSIFICATION3":
                                       GetCoParmID(objImportCustomerSettingInfo, myTrans, com, objColvalue, sortDicTemp, key, "intclassification3", out val, objDatabase);
                                       objDatabase.SetParameterValue(parameterCommand, "intclassification3", val);
                                       break;
                                   // Slot name "intclassification4" works the same way. Its
                                   // free-text description is a separate tag, handled next.
                                   case "TAG_INTERUNIT_CLASSIFICATION4":
                                       GetCoParmID(objImportCustomerSettingInfo, myTrans, com, objColvalue, sortDicTemp, key, "intclassification4", out val, objDatabase);
                                       objDatabase.SetParameterValue(parameterCommand, "intclassification4", val);
                                       break;
                                   // The classification 4 description is plain text under the
                                   // standard rule and goes to chvClassification4Name_DESCRIPTION.
                                   case "TAG_INTERUNIT_CLASSIFICATION4_DESCRIPTION":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterCommand, "chvClassification4Name_DESCRIPTION", objColvalue);
                                       break;
                                   // Only when cbClassification6 was ticked is the cell resolved
                                   // through GetCoParmID with slot "intclassification6", and the
                                   // integer result goes into the string parameter
                                   // chvInterunitExpField1. Unticked, the field is sent empty
                                   // whatever the cell holds.
                                   case "TAG_INTERUNIT_EXPANFIELD1":
                                       if (objImportCustomerSettingInfo.Classification6)
                                       {
                                           GetCoParmID(objImportCustomerSettingInfo, myTrans, com, objColvalue, sortDicTemp, key, "intclassification6", out val, objDatabase);
                                           objDatabase.SetParameterValue(parameterCommand, "chvInterunitExpField1", val);
                                       }
                                       else
                                       {
                                           objDatabase.SetParameterValue(parameterCommand, "chvInterunitExpField1", "");
                                       }
                                       break;
                                   // The same pattern for the second expansion field, gated by
                                   // cbClassification7 and using slot "intclassification7".
                                   case "TAG_INTERUNIT_EXPANFIELD2":
                                       if (objImportCustomerSettingInfo.Classification7)
                                       {
                                           GetCoParmID(objImportCustomerSettingInfo, myTrans, com, objColvalue, sortDicTemp, key, "intclassification7", out val, objDatabase);
                                           objDatabase.SetParameterValue(parameterCommand, "chvInterunitExpField2", val);
                                       }
                                       else
                                       {
                                           objDatabase.SetParameterValue(parameterCommand, "chvInterunitExpField2", "");
                                       }
                                       break;
                                   // The same pattern for the third expansion field, gated by
                                   // cbClassification8 and using slot "intclassification8".
                                   case "TAG_INTERUNIT_EXPANFIELD3":
                                       if (objImportCustomerSettingInfo.Classification8)
                                       {
                                           GetCoParmID(objImportCustomerSettingInfo, myTrans, com, objColvalue, sortDicTemp, key, "intclassification8", out val, objDatabase);
                                           objDatabase.SetParameterValue(parameterCommand, "chvInterunitExpField3", val);
                                       }
                                       else
                                       {
                                           objDatabase.SetParameterValue(parameterCommand, "chvInterunitExpField3", "");
                                       }
                                       break;
                                   // TAG_INTERUNIT_FIELD1 to FIELD6 fill chvField1 to chvField6
                                   // directly, each with the standard required/optional rule.
                                   case "TAG_INTERUNIT_FIELD1":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterCommand, "chvField1", objColvalue);
                                       break;
                                   // FIELD2 fills chvField2.
                                   case "TAG_INTERUNIT_FIELD2":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterCommand, "chvField2", objColvalue);
                                       break;
                                   // FIELD3 fills chvField3.
                                   case "TAG_INTERUNIT_FIELD3":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterCommand, "chvField3", objColvalue);
                                       break;
                                   // FIELD4 fills chvField4.
                                   case "TAG_INTERUNIT_FIELD4":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterCommand, "chvField4", objColvalue);
                                       break;
                                   // FIELD5 fills chvField5.
                                   case "TAG_INTERUNIT_FIELD5":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterCommand, "chvField5", objColvalue);
                                       break;
                                   // FIELD6 fills chvField6, the last fixed slot. Extension tags
                                   // below continue at chvField7.
                                   case "TAG_INTERUNIT_FIELD6":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterCommand, "chvField6", objColvalue);
                                       break;
                                   // For customers, 扩展资料n lands in chvField(n+6), so 扩展资料1 fills
                                   // chvField7. The commodity branch shifts the same keys by 5
                                   // instead.
                                   case "扩展资料1":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterCommand, "chvField7", objColvalue);
                                       break;
                                   // 扩展资料2 fills chvField8 (2 + 6).
                                   case "扩展资料2":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterCommand, "chvField8", objColvalue);
                                       break;
                                   // 扩展资料3 fills chvField9 (3 + 6).
                                   case "扩展资料3":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterCommand, "chvField9", objColvalue);
                                       break;
                                   // 扩展资料4 fills chvField10 (4 + 6).
                                   case "扩展资料4":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterCommand, "chvField10", objColvalue);
                                       break;
                                   // 扩展资料5 fills chvField11 (5 + 6).
                                   case "扩展资料5":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterCommand, "chvField11", objColvalue);
                                       break;
                                   // 扩展资料6 fills chvField12 (6 + 6).
                                   case "扩展资料6":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterCommand, "chvField12", objColvalue);
                                       break;
                                   // 扩展资料7 fills chvField13 (7 + 6).
                                   case "扩展资料7":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterCommand, "chvField13", objColvalue);
                                       break;
                                   // 扩展资料8 fills chvField14 (8 + 6).
                                   case "扩展资料8":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterCommand, "chvField14", objColvalue);
                                       break;
                                   // 扩展资料9 fills chvField15 (9 + 6).
                                   case "扩展资料9":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterCommand, "chvField15", objColvalue);
                                       break;
                                   // 扩展资料10 fills chvField16 (10 + 6).
                                   case "扩展资料10":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterCommand, "chvField16", objColvalue);
                                       break;
                                   // 扩展资料11 fills chvField17 (11 + 6).
                                   case "扩展资料11":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterCommand, "chvField17", objColvalue);
                                       break;
                                   // 扩展资料12 fills chvField18 (12 + 6).
                                   case "扩展资料12":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterCommand, "chvField18", objColvalue);
                                       break;
                                   // 扩展资料13 fills chvField19 (13 + 6).
                                   case "扩展资料13":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterCommand, "chvField19", objColvalue);
                                       break;
                                   // 扩展资料14 fills chvField20 (14 + 6).
                                   case "扩展资料14":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterCommand, "chvField20", objColvalue);
                                       break;
                                   // 扩展资料15 fills chvField21 (15 + 6).
                                   case "扩展资料15":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterCommand, "chvField21", objColvalue);
                                       break;
                                   // 扩展资料16 fills chvField22 (16 + 6).
                                   case "扩展资料16":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterCommand, "chvField22", objColvalue);
                                       break;
                                   // 扩展资料17 fills chvField23 (17 + 6).
                                   case "扩展资料17":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterCommand, "chvField23", objColvalue);
                                       break;
                                   // 扩展资料18 fills chvField24 (18 + 6).
                                   case "扩展资料18":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterCommand, "chvField24", objColvalue);
                                       break;
                                   // 扩展资料19 fills chvField25 (19 + 6).
                                   case "扩展资料19":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterCommand, "chvField25", objColvalue);
                                       break;
                                   // 扩展资料20 fills chvField26 (20 + 6).
                                   case "扩展资料20":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterCommand, "chvField26", objColvalue);
                                       break;
                                   // 扩展资料21 fills chvField27 (21 + 6).
                                   case "扩展资料21":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterCommand, "chvField27", objColvalue);
                                       break;
                                   // 扩展资料22 fills chvField28 (22 + 6).
                                   case "扩展资料22":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterCommand, "chvField28", objColvalue);
                                       break;
                                   // 扩展资料23 fills chvField29 (23 + 6).
                                   case "扩展资料23":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterCommand, "chvField29", objColvalue);
                                       break;
                                   // 扩展资料24 fills chvField30 (24 + 6).
                                   case "扩展资料24":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterCommand, "chvField30", objColvalue);
                                       break;
                                   // 扩展资料25 fills chvField31 (25 + 6).
                                   case "扩展资料25":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterCommand, "chvField31", objColvalue);
                                       break;
                                   // 扩展资料26 fills chvField32 (26 + 6).
                                   case "扩展资料26":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterCommand, "chvField32", objColvalue);
                                       break;
                                   // 扩展资料27 fills chvField33 (27 + 6).
                                   case "扩展资料27":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterCommand, "chvField33", objColvalue);
                                       break;
                                   // 扩展资料28 fills chvField34 (28 + 6).
                                   case "扩展资料28":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterCommand, "chvField34", objColvalue);
                                       break;
                                   // 扩展资料29 fills chvField35, the last customer field parameter. A
                                   // mapped 扩展资料30 has no case here and is ignored.
                                   case "扩展资料29":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterCommand, "chvField35", objColvalue);
                                       break;
                                   // The customer's own mobile number goes to
                                   // @InterunitMobilePhone. It is separate from the MobilePhone
                                   // parameter, which is filled from the contact after the loop.
                                   case "TAG_INTERUNIT_MOBILEPHONE":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterCommand, "@InterunitMobilePhone", objColvalue);
                                       break;
                                   // The customer QQ number goes to @InterunitQQNum under the
                                   // standard rule.
                                   case "TAG_INTERUNIT_QQ":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterCommand, "@InterunitQQNum", objColvalue);
                                       break;
                                   // After the required check, the blank-to-empty step here is not
                                   // in an else branch, so it always runs.
                                   case "TAG_INTERUNIT_SEX":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       // The value is trimmed, then "男" becomes "Male" and "女"
                                       // becomes "FeMale". Any other text, such as "M", is sent as
                                       // an empty string.
                                       if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       else
                                           if (objColvalue.ToString().Trim() == "男")
                                           {
                                               objColvalue = "Male";
                                           }
                                           else
                                               if (objColvalue.ToString().Trim() == "女")
                                               {
                                                   objColvalue = "FeMale";
                                               }
                                               else
                                               {
                                                   objColvalue = string.Empty;
                                               }
                                       objDatabase.SetParameterValue(parameterCommand, "@InterunitSex", objColvalue);
                                       break;
                                   // A required birthday must be non-blank and is then converted
                                   // with DateTime.TryParse under the current culture. The parse
                                   // result is not checked, so text that fails to parse sends
                                   // DateTime.MinValue.
                                   case "TAG_INTERUNIT_BIRTHDAY":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                           DateTime dtmRequiredBirthday;
                                           DateTime.TryParse(objColvalue.ToString(), out dtmRequiredBirthday);
                                           objDatabase.SetParameterValue(parameterCommand, "@InterunitBirthday", dtmRequiredBirthday);
                                       }
                                       else
                                       {
                                           // For an optional birthday, non-blank text is parsed
                                           // the same way, with DateTime.MinValue on failure, and
                                           // a blank cell sends null.
                                           if (objColvalue != DBNull.Value && Convert.ToString(objColvalue).Trim().Length > 0)
                                           {
                                               DateTime dtmInterunitBirthday;
                                               DateTime.TryParse(objColvalue.ToString(), out dtmInterunitBirthday);
                                               objDatabase.SetParameterValue(parameterCommand, "@InterunitBirthday", dtmInterunitBirthday);
                                           }
                                           else
                                           {
                                               objDatabase.SetParameterValue(parameterCommand, "@InterunitBirthday", null);
                                           }
                                       }
                                       break;
                                   // Holidays have no required check. Non-blank text is parsed
                                   // with TryParse (DateTime.MinValue when parsing fails), and a
                                   // blank cell sends null, which clears the previous row's value.
                                   case "TAG_INTERUNIT_HOLIDAY1":
                                       if (objColvalue != DBNull.Value && Convert.ToString(objColvalue).Trim().Length > 0)
                                       {
                                           DateTime dtmHoliday1;
                                           DateTime.TryParse(objColvalue.ToString(), out dtmHoliday1);
                                           objDatabase.SetParameterValue(parameterCommand, "@Holiday1", dtmHoliday1);
                                       }
                                       else
                                       {
                                           objDatabase.SetParameterValue(parameterCommand, "@Holiday1", null);
                                       }
                                       break;
                                   // Holiday 2 follows the same parse-or-null rule and fills
                                   // @Holiday2.
                                   case "TAG_INTERUNIT_HOLIDAY2":
                                       if (objColvalue != DBNull.Value && Convert.ToString(objColvalue).Trim().Length > 0)
                                       {
                                           DateTime dtmHoliday2;
                                           DateTime.TryParse(objColvalue.ToString(), out dtmHoliday2);
                                           objDatabase.SetParameterValue(parameterCommand, "@Holiday2", dtmHoliday2);
                                       }
                                       else
                                       {
                                           objDatabase.SetParameterValue(parameterCommand, "@Holiday2", null);
                                       }
                                       break;
                                   // Holiday 3 follows the same rule and fills @Holiday3.
                                   case "TAG_INTERUNIT_HOLIDAY3":
                                       if (objColvalue != DBNull.Value && Convert.ToString(objColvalue).Trim().Length > 0)
                                       {
                                           DateTime dtmHoliday3;
                                           DateTime.TryParse(objColvalue.ToString(), out dtmHoliday3);
                                           objDatabase.SetParameterValue(parameterCommand, "@Holiday3", dtmHoliday3);
                                       }
                                       else
                                       {
                                           objDatabase.SetParameterValue(parameterCommand, "@Holiday3", null);
                                       }
                                       break;
                                   // Holiday 4 follows the same rule and fills @Holiday4.
                                   case "TAG_INTERUNIT_HOLIDAY4":
                                       if (objColvalue != DBNull.Value && Convert.ToString(objColvalue).Trim().Length > 0)
                                       {
                                           DateTime dtmHoliday4;
                                           DateTime.TryParse(objColvalue.ToString(), out dtmHoliday4);
                                           objDatabase.SetParameterValue(parameterCommand, "@Holiday4", dtmHoliday4);
                                       }
                                       else
                                       {
                                           objDatabase.SetParameterValue(parameterCommand, "@Holiday4", null);
                                       }
                                       break;
                                   // Holiday 5 follows the same rule and fills @Holiday5.
                                   case "TAG_INTERUNIT_HOLIDAY5":
                                       if (objColvalue != DBNull.Value && Convert.ToString(objColvalue).Trim().Length > 0)
                                       {
                                           DateTime dtmHoliday5;
                                           DateTime.TryParse(objColvalue.ToString(), out dtmHoliday5);
                                           objDatabase.SetParameterValue(parameterCommand, "@Holiday5", dtmHoliday5);
                                       }
                                       else
                                       {
                                           objDatabase.SetParameterValue(parameterCommand, "@Holiday5", null);
                                       }
                                       break;
                                   // This is the only tag that decides whether the row gets a
                                   // contact. Whitespace-only text counts as blank, so a cell of "
                                   // " yields no contact.
                                   case "LTAG_LINKMAN_NAME":

                                       if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       if (objColvalue.ToString() != string.Empty)
                                       {
                                           bLinkmanOrNot = true;
                                       }
                                       objDatabase.SetParameterValue(parameterLinkManCommand, "chvName", objColvalue);
                                       break;
                                   // A blank contact sex defaults to "Male", and "男" and "女" map
                                   // to "Male" and "FeMale" without trimming. Any other text
                                   // passes through unchanged: "F" stays "F", and " 女" is not
                                   // mapped.
                                   case "LTAG_LINKMAN_SEX":
                                       if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = "Male";
                                       }
                                       else if (objColvalue.ToString() == "男")
                                       {
                                           objColvalue = "Male";
                                       }
                                       else if (objColvalue.ToString() == "女")
                                       {
                                           objColvalue = "FeMale";
                                       }
                                       objDatabase.SetParameterValue(parameterLinkManCommand, "chvSex", objColvalue);
                                       break;
                                   // A blank or unparsable contact birthday falls back to the same
                                   // fixed text as the parameter default. Parseable text is
                                   // converted with Convert.ToDateTime, so a valid date string
                                   // becomes that date at midnight.
                                   case "LTAG_LINKMAN_BIRTHDAY":
                                       if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = "1900-1-1";
                                       }
                                       else
                                       {
                                           DateTime dtmBirthday;
                                           if (DateTime.TryParse(objColvalue.ToString(), out dtmBirthday))
                                           {
                                               objColvalue = Convert.ToDateTime(objColvalue);
                                           }
                                           else
                                           {
                                               objColvalue = "1900-1-1";
                                           }
                                       }
                                       objDatabase.SetParameterValue(parameterLinkManCommand, "dtmBirthday", objColvalue);
                                       break;
                                   // The contact's department is stored as text in chvDepartment,
                                   // while chvDepartmentTypeID keeps its empty default. A blank
                                   // cell sends an empty string.
                                   case "LTAG_LINKMAN_DEPARTMENT":
                                       if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterLinkManCommand, "chvDepartment", objColvalue);
                                       break;
                                   // The job title goes to chvJob. Contact text tags like this one
                                   // have no required check, so blanks simply become empty
                                   // strings.
                                   case "LTAG_LINKMAN_JOB":
                                       if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterLinkManCommand, "chvJob", objColvalue);
                                       break;
                                   // The office phone goes to chvOfficePhone, with blanks sent as
                                   // an empty string.
                                   case "LTAG_LINKMAN_OFFICEPHONE":
                                       if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterLinkManCommand, "chvOfficePhone", objColvalue);
                                       break;
                                   // The contact fax goes to the contact command's chvFax, which
                                   // is a different command from the customer's chvFax.
                                   case "LTAG_LINKMAN_FAX":
                                       if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterLinkManCommand, "chvFax", objColvalue);
                                       break;
                                   // The contact mobile number is stored on the contact command.
                                   // After the loop it is also copied to the customer's
                                   // MobilePhone when the row has a contact.
                                   case "LTAG_LINKMAN_MOBILEPHONE":
                                       if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterLinkManCommand, "chvMobilePhone", objColvalue);
                                       if (bLinkmanOrNot)
                                       {
                                           objDatabase.SetParameterValue(parameterCommand, "MobilePhone", objColvalue);
                                       }
                                       break;
                                   // chvCall receives this cell as text, with blanks sent as an
                                   // empty string.
                                   case "LTAG_LINKMAN_CALL":
                                       if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterLinkManCommand, "chvCall", objColvalue);
                                       break;
                                   // The home phone goes to chvHomePhone, with blanks sent as an
                                   // empty string.
                                   case "LTAG_LINKMAN_HOMEPHONE":
                                       if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterLinkManCommand, "chvHomePhone", objColvalue);
                                       break;
                                   // chvMimiPhone receives the cell, with blanks sent as an empty
                                   // string.
                                   case "LTAG_LINKMAN_MIMIPHONE":
                                       if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterLinkManCommand, "chvMimiPhone", objColvalue);
                                       break;
                                   // The office e-mail goes to chvOfficeEMail, and the text is not
                                   // checked for format.
                                   case "LTAG_LINKMAN_OFFICEEMAIL":
                                       if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterLinkManCommand, "chvOfficeEMail", objColvalue);
                                       break;
                                   // The personal e-mail goes to chvPersonEMail, with blanks sent
                                   // as an empty string.
                                   case "LTAG_LINKMAN_PERSONEMAIL":
                                       if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterLinkManCommand, "chvPersonEMail", objColvalue);
                                       break;
                                   // The mail address goes to chvMailAddress, with blanks sent as
                                   // an empty string.
                                   case "LTAG_LINKMAN_MAILADDRESS":
                                       if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterLinkManCommand, "chvMailAddress", objColvalue);
                                       break;
                                   // The postal code is passed on as text, so a value such as
                                   // "01234" keeps its leading zero when the sheet holds it as
                                   // text.
                                   case "LTAG_LINKMAN_POSTALCODE":
                                       if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterLinkManCommand, "chvPostalCode", objColvalue);
                                       break;
                                   // The street address goes to chvAddress, with blanks sent as an
                                   // empty string.
                                   case "LTAG_LINKMAN_ADDRESS":
                                       if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterLinkManCommand, "chvAddress", objColvalue);
                                       break;
                                   // The contact note goes to the contact command's
                                   // chvDescription, separate from the customer description.
                                   case "LTAG_LINKMAN_DESCRIPTION":
                                       if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterLinkManCommand, "chvDescription", objColvalue);
                                       break;
                                   // The contact classification uses GetCoParmID with slot
                                   // "intLinkManClassification1". The returned val goes to
                                   // intCLASSIFICATION1.
                                   case "LTAG_LINKMAN_CLASSIFICATION1":
                                       GetCoParmID(objImportCustomerSettingInfo, myTrans, com, objColvalue, sortDicTemp, key, "intLinkManClassification1", out val, objDatabase);
                                       objDatabase.SetParameterValue(parameterLinkManCommand, "intCLASSIFICATION1", val);
                                       break;
                                   // The contact QQ number goes to QQNum, separate from the
                                   // customer's @InterunitQQNum.
                                   case "LTAG_LINKMAN_QQ":
                                       if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterLinkManCommand, "QQNum", objColvalue);
                                       break;
                                   // The interest text is sent under the parameter name Instrist,
                                   // spelled as the contact command declares it.
                                   case "LTAG_LINKMAN_INTEREST":
                                       if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterLinkManCommand, "Instrist", objColvalue);
                                       break;
                                   // The hometown goes to Hometown, with blanks sent as an empty
                                   // string.
                                   case "LTAG_LINKMAN_HOMETOWN":
                                       if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterLinkManCommand, "Hometown", objColvalue);
                                       break;
                                   // Contact extension tags L扩展资料1 to L扩展资料10 map one-to-one onto
                                   // the contact's chvField1 to chvField10. Unlike other contact
                                   // tags, they keep the isAllowNull required check.
                                   case "L扩展资料1":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterLinkManCommand, "chvField1", objColvalue);
                                       break;
                                   // L扩展资料2 fills the contact's chvField2.
                                   case "L扩展资料2":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterLinkManCommand, "chvField2", objColvalue);
                                       break;
                                   // L扩展资料3 fills the contact's chvField3.
                                   case "L扩展资料3":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterLinkManCommand, "chvField3", objColvalue);
                                       break;
                                   // L扩展资料4 fills the contact's chvField4.
                                   case "L扩展资料4":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterLinkManCommand, "chvField4", objColvalue);
                                       break;
                                   // L扩展资料5 fills the contact's chvField5.
                                   case "L扩展资料5":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterLinkManCommand, "chvField5", objColvalue);
                                       break;
                                   // L扩展资料6 fills the contact's chvField6.
                                   case "L扩展资料6":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterLinkManCommand, "chvField6", objColvalue);
                                       break;
                                   // L扩展资料7 fills the contact's chvField7.
                                   case "L扩展资料7":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterLinkManCommand, "chvField7", objColvalue);
                                       break;
                                   // L扩展资料8 fills the contact's chvField8.
                                   case "L扩展资料8":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterLinkManCommand, "chvField8", objColvalue);
                                       break;
                                   // L扩展资料9 fills the contact's chvField9.
                                   case "L扩展资料9":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterLinkManCommand, "chvField9", objColvalue);
                                       break;
                                   // L扩展资料10 fills the contact's chvField10, the last contact
                                   // field parameter.
                                   case "L扩展资料10":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = string.Empty;
                                       }
                                       objDatabase.SetParameterValue(parameterLinkManCommand, "chvField10", objColvalue);
                                       break;
                                   // Contact holidays keep the required check but are not parsed.
                                   // Non-blank text is passed as is to the DateTime parameter, and
                                   // an optional blank sends null.
                                   case "LTAG_LINKMAN_HOLIDAY1":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = null;
                                       }
                                       objDatabase.SetParameterValue(parameterLinkManCommand, "@Holiday1", objColvalue);
                                       break;
                                   // Contact holiday 2 follows the same rule and fills @Holiday2
                                   // on the contact command.
                                   case "LTAG_LINKMAN_HOLIDAY2":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = null;
                                       }
                                       objDatabase.SetParameterValue(parameterLinkManCommand, "@Holiday2", objColvalue);
                                       break;
                                   // Contact holiday 3 follows the same rule and fills @Holiday3.
                                   case "LTAG_LINKMAN_HOLIDAY3":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = null;
                                       }
                                       objDatabase.SetParameterValue(parameterLinkManCommand, "@Holiday3", objColvalue);
                                       break;
                                   // Contact holiday 4 follows the same rule and fills @Holiday4.
                                   case "LTAG_LINKMAN_HOLIDAY4":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = null;
                                       }
                                       objDatabase.SetParameterValue(parameterLinkManCommand, "@Holiday4", objColvalue);
                                       break;
                                   // Contact holiday 5 follows the same rule and fills @Holiday5.
                                   case "LTAG_LINKMAN_HOLIDAY5":
                                       if (Convert.ToInt32(sortDicTemp[key]["isAllowNull"]) == 0)
                                       {
                                           if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                           {
                                               throw new Exception(sortDicTemp[key]["TagObjectValue"].ToString() + "不能为空，请检查Excel数据");
                                           }
                                       }
                                       else if (objColvalue == DBNull.Value || Convert.ToString(objColvalue).Trim().Length == 0)
                                       {
                                           objColvalue = null;
                                       }
                                       objDatabase.SetParameterValue(parameterLinkManCommand, "@Holiday5", objColvalue);
                                       break;
                               }//end switch

                           }//end foreach

                           // After all tags, the customer's MobilePhone takes the contact
                           // command's chvMobilePhone when the row has a contact, and an empty
                           // string otherwise. Without an LTAG_LINKMAN_MOBILEPHONE mapping, the
                           // contact value stays its empty default.
                           objDatabase.SetParameterValue(parameterCommand, "MobilePhone", bLinkmanOrNot ? objDatabase.GetParameterValue(parameterLinkManCommand, "chvMobilePhone") : string.Empty);

                           // The layout now decides whether this row sends a new customer or only
                           // adds a contact to the last one sent.
                           switch (CoTempalteType)
                           {
                               case 0://格式一
                                   // Without auto-coding, a new customer is sent only when both
                                   // the serial and the name differ from the last one sent. With
                                   // auto-coding, only the name must differ. For rows (S1,N1),
                                   // (S1,N1), (S2,N2), N1 and N2 are sent, and the second row only
                                   // adds its contact to N1; a row (S1,N9) right after S1 is also
                                   // not sent.
                                   if ((strPrevInterunitSN != strInterunitSN && strPrevInterunitName != strInterunitName && !cbAutoCreateInterunitCode.Checked) || (cbAutoCreateInterunitCode.Checked && strPrevInterunitName != strInterunitName))
                                   {
                                       // strCreatorTypeID is not reset per row here. With
                                       // cbCreatorList on index 0 and no mapped creator column, it
                                       // keeps its last value, which starts empty.
                                       if (cbCreatorList.SelectedIndex != 0)
                                       {
                                           strCreatorTypeID = cbCreatorList.SelectedValue.ToString();
                                       }
                                       else if (cbCreatorList.SelectedIndex == 0 && strInterunitCreatCloName != "")
                                       {
                                           // The creator column's cell text is looked up with
                                           // GetReturnCreatTypeID. An empty id aborts the whole
                                           // import and names the customer.
                                           strCreatorTypeID = GetReturnCreatTypeID(exceldr[strInterunitCreatCloName].ToString());
                                           if (strCreatorTypeID == "")
                                           {
                                               throw new Exception("新增客户【" + strInterunitName + "】发生错误：该客户的创建人在数据库中不存在!");
                                           }
                                       }
                                       objDatabase.SetParameterValue(parameterCommand, "chvCreatorTypeID", strCreatorTypeID);
                                       objDatabase.SetParameterValue(parameterCommand, "ManagerTypeID", strCreatorTypeID);
                                       // The insert runs under myTrans, so a later throw rolls
                                       // this customer back too.
                                       objDatabase.ExecuteNonQuery(parameterCommand, myTrans);
                                       // The previous serial and name are updated before ErrorCode
                                       // is checked, so a customer that failed with a logged error
                                       // still groups the rows after it.
                                       strPrevInterunitSN = strInterunitSN;
                                       strPrevInterunitName = strInterunitName;
                                       // typeid is taken from the output even when an error code
                                       // follows, and it becomes the link for this row's contact
                                       // and any follow-on rows.
                                       typeid = Convert.ToString(objDatabase.GetParameterValue(parameterCommand, "chvTypeID"));
                                       result = Convert.ToInt32(objDatabase.GetParameterValue(parameterCommand, "ErrorCode"));
                                       errmsg = Convert.ToString(objDatabase.GetParameterValue(parameterCommand, "chrErrMsg"));
                                       switch (result)
                                       {
                                           // When cbCode is ticked and auto-coding is off, the
                                           // message is logged to lvErrorData. When cbCode is
                                           // ticked with auto-coding on, nothing is logged. When
                                           // cbCode is unticked, the exception rolls back the
                                           // whole import.
                                           case (int)DataReturnCode.KEYERROR://客户编码存在
                                               if (cbCode.Checked)
                                               {
                                                   if (!cbAutoCreateInterunitCode.Checked)
                                                   {
                                                       lvErrorData.Items.Add("新增客户【" + strInterunitName + "】发生错误：" + errmsg);
                                                       b_result = true;
                                                   }
                                               }
                                               else //如果这里不处理客户编码存在的错误，后续代码同样会因为外键被引用报另一个错误，这里需要回滚
                                               {
                                                   throw new Exception("新增客户【" + strInterunitName + "】发生错误：" + errmsg);
                                               }

                                               break;
                                           // A NAMEERROR is only logged when cbName is ticked.
                                           // Otherwise the exception rolls back everything
                                           // imported in this run.
                                           case (int)DataReturnCode.NAMEERROR://客户名称存在
                                               if (cbName.Checked)
                                               {
                                                   lvErrorData.Items.Add("新增客户【" + strInterunitName + "】发生错误：" + errmsg);
                                                   b_result = true;
                                               }
                                               else
                                               {
                                                   throw new Exception("新增客户【" + strInterunitName + "】发生错误：" + errmsg);
                                               }

                                               break;
                                           // A PARAMETERERROR is always logged and never aborts
                                           // the run.
                                           case (int)DataReturnCode.PARAMETERERROR://参数值中包含重复或未定义的扩展字段值
                                               
                                               lvErrorData.Items.Add("新增客户【" + strInterunitName + "】发生错误：" + errmsg);
                                               b_result = true;
                                               break;
                                           // Any other code, including success, needs no action,
                                           // and the row goes on to the contact step.
                                           default:
                                               break;
                                       }
                                   }
                                   break;
                               // Layout 1 sends a customer whenever the row has its own serial and
                               // name, or just a name with auto-coding. Other rows are follow-on
                               // rows whose contact joins the last customer: rows (S1,N1,P) and
                               // (blank,blank,Q) give one customer with contacts P and Q.
                               case 1://格式二
                                   if (strInterunitSN != string.Empty && strInterunitName != string.Empty && !cbAutoCreateInterunitCode.Checked
                                       || (cbAutoCreateInterunitCode.Checked && strInterunitName != string.Empty))
                                   {
                                       // The creator is resolved exactly as in layout 0, and an
                                       // empty lookup result aborts the run.
                                       if (cbCreatorList.SelectedIndex != 0)
                                       {
                                           strCreatorTypeID = cbCreatorList.SelectedValue.ToString();
                                       }
                                       else if (cbCreatorList.SelectedIndex == 0 && strInterunitCreatCloName != "")
                                       {
                                           // The cell under strInterunitCreatCloName is looked up
                                           // for this row only. A name not found in the database
                                           // throws and rolls back all rows.
                                           strCreatorTypeID = GetReturnCreatTypeID(exceldr[strInterunitCreatCloName].ToString());
                                           if (strCreatorTypeID == "")
                                           {
                                               throw new Exception("新增客户【" + strInterunitName + "】发生错误：该客户的创建人在数据库中不存在!");
                                           }
                                       }
                                       objDatabase.SetParameterValue(parameterCommand, "chvCreatorTypeID", strCreatorTypeID);
                                       objDatabase.SetParameterValue(parameterCommand, "ManagerTypeID", strCreatorTypeID);
                                       // The customer is inserted inside the shared transaction.
                                       objDatabase.ExecuteNonQuery(parameterCommand, myTrans);
                                       // The previous serial and name are recorded before the
                                       // error check, the same as in layout 0.
                                       strPrevInterunitSN = strInterunitSN;
                                       strPrevInterunitName = strInterunitName;
                                       // typeid is refreshed only when a customer is sent.
                                       // Follow-on rows keep the id from the last insert.
                                       typeid = Convert.ToString(objDatabase.GetParameterValue(parameterCommand, "chvTypeID"));
                                       result = Convert.ToInt32(objDatabase.GetParameterValue(parameterCommand, "ErrorCode"));
                                       errmsg = Convert.ToString(objDatabase.GetParameterValue(parameterCommand, "chrErrMsg"));

                                       switch (result)
                                       {
                                           // KEYERROR handling matches layout 0: logged with
                                           // cbCode ticked and auto-coding off, silent with both
                                           // ticked, fatal with cbCode unticked.
                                           case (int)DataReturnCode.KEYERROR://客户编码存在
                                               if (cbCode.Checked)
                                               {
                                                   if (!cbAutoCreateInterunitCode.Checked)
                                                   {
                                                       lvErrorData.Items.Add("新增客户【" + strInterunitName + "】发生错误：" + errmsg);
                                                       b_result = true;
                                                   }
                                               }
                                               else
                                               {
                                                   throw new Exception("新增客户【" + strInterunitName + "】发生错误：" + errmsg);

                                               }


                                               break;
                                           // NAMEERROR is logged when cbName is ticked and fatal
                                           // otherwise.
                                           case (int)DataReturnCode.NAMEERROR://客户名称存在
                                               if (cbName.Checked)
                                               {
                                                   lvErrorData.Items.Add("新增客户【" + strInterunitName + "】发生错误：" + errmsg);
                                                   b_result = true;
                                               }
                                               else
                                               {
                                                   throw new Exception("新增客户【" + strInterunitName + "】发生错误：" + errmsg);
                                               }

                                               break;
                                           // PARAMETERERROR is logged and sets b_result, and the
                                           // import continues.
                                           case (int)DataReturnCode.PARAMETERERROR://参数值中包含重复或未定义的扩展字段值
                                               lvErrorData.Items.Add("新增客户【" + strInterunitName + "】发生错误：" + errmsg);
                                               b_result = true;
                                               break;
                                           // Other codes, success included, leave the row to the
                                           // contact step.
                                           default:
                                               break;
                                       }
                                   }
                                   break;
                           }

                           // result is the code of the last customer call, which may come from an
                           // earlier row. When that customer ended in KEYERROR, NAMEERROR or
                           // PARAMETERERROR, the contacts of its follow-on rows are skipped too.
                           if (bLinkmanOrNot)
                           {
                               //在联系人不为空的情况下才新增联系人
                               if ((result != (int)DataReturnCode.KEYERROR) && (result != (int)DataReturnCode.NAMEERROR) && (result != (int)DataReturnCode.PARAMETERERROR))
                               {
                                   // The contact gets the creator and customer id of the last
                                   // customer sent. For a follow-on row these come from an earlier
                                   // row.
                                   objDatabase.SetParameterValue(parameterLinkManCommand, "chvCreatorTypeID", strCreatorTypeID);
                                   objDatabase.SetParameterValue(parameterLinkManCommand, "chvInterunitTypeID", typeid);
                                   objDatabase.ExecuteNonQuery(parameterLinkManCommand, myTrans);
                               }
                           }
                       }//end foreach

                       // Commit runs once after all rows, keeping every customer and contact whose
                       // errors were only logged.
                       myTrans.Commit();
                       // b_result only changes the wording: it tells the user to check lvErrorData
                       // for rows that were not imported.
                       if (b_result)
                       {
                           MessageBox.Show(this, "导入客户及联系人数据完成，但有错误发生，请查看不符合要求的数据。", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                       }
                       else
                       {
                           MessageBox.Show(this, "导入客户及联系人数据完成", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                       }
                   }
                   catch (Exception ex)
                   {
                       // Rollback undoes every customer and contact in the run, including rows
                       // that succeeded before the failing one.
                       myTrans.Rollback();
                       MessageBox.Show(this, "导入客户及联系人发生错误:" + ex.Message, "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                   }
                   finally
                   {
                       // The connection is closed on both outcomes.
                       con.Close();
                   }
                   break;
               #endregion
               #region 导入员工
               // Employee rows use their own mapping wrapper: each first-seen TagObjectName row is
               // wrapped in DataMapInfo, keyed the same way as sortDicTemp.
               case "crm_employee":
                   SortedDictionary<string, DataMapInfo> sortedDictEmployee = new SortedDictionary<string, DataMapInfo>();
                   foreach (DataRow dtrow in dt.Rows)
                   {
                       if (!sortedDictEmployee.ContainsKey(dtrow["TagObjectName"].ToString()))
                       {
                           sortedDictEmployee.Add(dtrow["TagObjectName"].ToString(), new DataMapInfo(dtrow));
                       }
                   }

                   //员工是相对原子的操作，执行过程是在导入方法内部
                   con = objDatabase.CreateConnection();
                   // This branch opens the connection and starts the transaction, but never
                   // commits, rolls back or closes them itself. Both are passed by ref to
                   // ImportEmployee along with the sheet and the mapping.
                   con.Open();
                   myTrans = con.BeginTransaction();
                   ImportEmployee(ref con, ref myTrans, objDatabase, dtExcel, sortedDictEmployee);

                   break;
               #endregion
               // Any value that is none of the three table names only shows a warning, and the
               // button is still restored below.
               default:
                   MessageBox.Show(this, "无效的数据类型", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                   break;
           }//end switch

           // Reached after each switch branch that finishes without an uncaught exception,
           // including after the import errors caught above. The early return in the customer
           // branch restores the button and cursor itself.
           btnImport.Enabled = true;
           this.Cursor = Cursors.Default;
       }


       #endregion
   }
}
