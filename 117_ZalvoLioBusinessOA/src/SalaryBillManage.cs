/*
 * Imports, lists and deletes salary bills by handing the work to a SalaryBillDAL created once per
 * instance. An import reads one worksheet into a DataTable and requires every column header to
 * match a money field of the chosen template. It records a snapshot for each column that maps the
 * sheet header to a table field, then passes the table, the snapshots and the target month to the
 * DAL. If the save succeeds and the DAL returns users with a type ID, a WeChat graphic message is
 * sent to them. Each method rethrows CrmCustomException unchanged; any other exception is logged,
 * then its message is wrapped in a ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

using ZalvoLio.Model;

using ZalvoLio.Common;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Exception;
using ZalvoLio.PubBusiness.LogManage;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.PubBusiness.OpenXml;

using ZalvoLio.Business.WeiXinManage;
using System.IO;

namespace ZalvoLio.Business.OA
{
    /// <summary>
    /// 工资单管理
    /// </summary>
    public class SalaryBillManage : CrmBllBase
    {
        #region 构造函数

        /// <summary>
        /// The constructor builds this data access object once, every method uses it, and no method
        /// replaces it.
        /// </summary>
        private SalaryBillDAL DAL;

        /// <summary>
        /// 构造函数
        /// </summary>
        public SalaryBillManage(ZalvoLio.Model.LoginUserInfo m_loginuserinfgo)
            : base(m_loginuserinfgo)
        {
            this.DAL = new SalaryBillDAL();
        }
        #endregion

        /// <summary>
        /// 删除工资单
        /// </summary>
        /// <returns></returns>
        public void RemoveAllSalaryBill()
        {
            try
            {
                // No arguments reach the DAL, so nothing here narrows which rows are removed; the
                // DAL alone decides the scope.
                DAL.RemoveAllSalaryBill();
            }
            catch (CrmCustomException)
            {
                // Custom exceptions are rethrown with their original stack, so callers see them
                // unchanged; only other exceptions are logged and wrapped below.
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                // The new exception carries only the message, so the full exception text and stack
                // survive only in the log entry written above.
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除工资单
        /// </summary>
        /// <param name="year"></param>
        /// <param name="month"></param>
        /// <param name="condition"></param>
        /// <param name="employeeTypeId"></param>
        public void RemoveSalaryBill(int year, int month, string condition, string employeeTypeId)
        {
            try
            {
                // Year, month, condition and employee TypeID pass through unchecked; any
                // validation happens inside the DAL.
                this.DAL.RemoveSalaryBill(year, month, condition, employeeTypeId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询工资单
        /// </summary>
        public ListAndTotalCount<SalaryBillRow> GetSalaryBill(SalaryBillListFilter filter)
        {
            try
            {
                // The current user's TypeID goes to the DAL along with the filter, so the same
                // filter can give different results for different logged-in users.
                return this.DAL.GetSalaryBillList(filter, this.CurrentUserInfo.TypeID);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 保存工资单（导入工资单）
        /// </summary>
        /// <param name="filepath">excel文件物理路径</param>
        /// <param name="sheetName">工作簿名字</param>
        /// <param name="years">年</param>
        /// <param name="mouth">月</param>
        /// <param name="tempid">模版id</param>
        /// <param name="icout">导入的数据行数</param>
        /// <param name="datarowcount">excel的总共行数</param>
        /// <returns></returns>
        public bool SaveSalaryBill(string filepath, string sheetName, string years, string mouth, int? tempid, out int icout, out int datarowcount, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            try
            {
                #region 获取当前工资单模板字段

                //从excel文件返回数据表
                System.Data.DataTable xlstable = ExcelUtility.WorksheetToDataTable(filepath, sheetName);
                // The DAL call below overwrites this value through its own out parameter, so
                // callers get the DAL's count and not this raw row count.
                icout = xlstable.Rows.Count;

                // Only money-type fields of the salary bill template tempid, as used in detail
                // editing, are fetched; these fields define which sheet headers are accepted.
                TemplateFieldManager mgr = new TemplateFieldManager(this.CurrentUserInfo);
                FieldTemplateListQueryFilter filter = new FieldTemplateListQueryFilter();
                filter.CobjectType = CrmBizObjectType.SalaryBill;
                filter.FieldType = FieldTemplateFieldType.Money;
                filter.TemplateId = tempid;
                filter.TemplateUsedType = FieldTemplateUsedType.DetailEdit;
                List<ConstDefineCustomSettingInfo> fieldslist = mgr.GetFieldList(filter);
                List<TemplateSnapshot> snaplist = new List<TemplateSnapshot>();
                string EmployeeNameExcelCol = string.Empty;
                #endregion
                // A single millisecond timestamp is shared by all snapshots of this import, so
                // they are stored together under one TemplatID.
                string timestamp = DateTime.Now.ToString("yyyyMMddHHmmssfff");

                //工资条对应列
                foreach (System.Data.DataColumn col in xlstable.Columns)
                {
                    // A header matches when it equals a field's TagObjectValue exactly (ordinal,
                    // case-sensitive); if several fields share that value, FindIndex takes the
                    // first.
                    int index = fieldslist.FindIndex(p => p.TagObjectValue == col.ColumnName);
                    //很重要的验证，当配置的名称和模板的名称一致的情况下才生成SnapShot
                    if (index >= 0)
                    {
                        // The column whose field is tagged TAG_SalaryBill_EmployeeName is
                        // remembered and passed to the DAL; if no column has that tag, the name
                        // stays empty.
                        if (fieldslist[index].TagObjectName == "TAG_SalaryBill_EmployeeName")
                        {
                            EmployeeNameExcelCol = col.ColumnName;
                        }

                        TemplateSnapshot snap = new TemplateSnapshot();
                        snap.TemplatID = timestamp;
                        snap.ColuName = col.ColumnName;
                        snap.ColuDataName = fieldslist[index].CoTableField;
                        snap.Remark = "";
                        snaplist.Add(snap);
                    }
                    else
                    { 
                        // One header without a matching field stops the whole import before the
                        // DAL is called.
                        throw new ProgramException("即将导入的数据和预先配置的模板的列名不匹配", null, -1);
                    }
                }

                //指定入账月份（工资条归属月份）
                DateTime sMonth = DateTime.ParseExact(years + mouth.PadLeft(2, '0') + "01", "yyyyMMdd", CultureInfo.InvariantCulture);

                // This is the total number of sheet rows, reported apart from icout, which the DAL
                // sets during the save.
                datarowcount = xlstable.Rows.Count;
                DataTable NoTypeIDTable;
                // sMonth is the first day of the billing month. For example, a mouth of "3" is
                // padded to "03", so the text becomes the year followed by 0301. ParseExact with
                // the invariant culture throws if the year or month is non-numeric or out of
                // range.
                bool issuccess = DAL.SaveSalaryBill(xlstable, snaplist, EmployeeNameExcelCol, fieldslist, this.CurrentUserInfo.TypeID, tempid, sMonth, out NoTypeIDTable, out icout);
                // Notification runs only after a successful save that returned at least one row; a
                // failed save returns false and messages no one.
                if (issuccess && NoTypeIDTable.Rows.Count > 0)
                {
                    List<string> UserIDs = new List<string>();

                    foreach (DataRow dr in NoTypeIDTable.Rows)
                    {
                        // Rows with a blank typeid are skipped, so a table holding only blank rows
                        // sends no message.
                        if (!string.IsNullOrWhiteSpace(dr["typeid"].ToString()))
                        {
                            UserIDs.Add(dr["typeid"].ToString());
                        }
                    }
                    if (null != wxmessageinfo && UserIDs.Count > 0)
                    {
                        CRMWeixin crmWeixinManage = new CRMWeixin(this.CurrentUserInfo);
                        var comp = crmWeixinManage.GetCompanyInfo();
                        // The link joins the company's WeChat callback base URL with the salary
                        // bill password-check page.
                        string path = Path.Combine(comp.WeiXinCallBackBaseUrl, "mp/WeiXinApp_SalaryBill/SalaryBillPwdAuth/WeiXin");
                        wxmessageinfo.JumpPageUrl = path;
                        wxmessageinfo.AppKey = "WeiXinApp_Message";
                        wxmessageinfo.messagecontent = years + "年" + mouth + "月的工资条已经导入，您可以点击详情查看。";
                        wxmessageinfo.Title = "工资条提醒";
                        wxmessageinfo.toUser = UserIDs;
                        // The caller's message object is filled in place before sending,
                        // overwriting any title, text, link, app key or recipients it already
                        // held.
                        CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo);

                    }
                }
                return issuccess;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
