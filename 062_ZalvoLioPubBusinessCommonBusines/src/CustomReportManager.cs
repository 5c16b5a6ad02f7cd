/*
 * Business layer for user-defined reports that hands every database operation to one
 * CustomReportManagerDAL, created in the constructor and shared by all methods of the instance.
 * Read methods turn returned DataTable rows into model objects one row at a time, and several of
 * them return an empty list when the table is null or has no rows. Edit and Remove call the DAL
 * first and write an operation log entry afterwards, so a write that throws leaves no log entry.
 * Preview, GetReportData, GetItemInfo and GetReportQueryConditonField have no try/catch, so their
 * exceptions reach the caller unchanged.
 */
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using ZalvoLio.Model;

namespace ZalvoLio.PubBusiness.CommonBusiness
{
    public class CustomReportManager : CrmBllBase
    {
        /// <summary>
        /// Created once per manager, so all calls on one instance go through the same DAL object.
        /// </summary>
        private CustomReportManagerDAL DAL;


        public CustomReportManager(LoginUserInfo user) : base(user) 
        {
            this.DAL = new CustomReportManagerDAL();
        }


        /// <summary>
        /// 根据条件，获取报表视图列表
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public List<CustomReportInfo> GetList(CustomReportFilter filter)
        {

            try
            {
                // Unlike the list methods further down, this one has no null check: a null table
                // from SelectReportList throws here, and the general catch logs it and wraps it as
                // ProgramException.
                return this.DAL.SelectReportList(filter).Rows.Cast<DataRow>().Select(row =>
                {
                    return new CustomReportInfo(row);
                }).ToList();

            }
            catch (ZalvoLio.Common.Exception.CrmCustomException e)
            {
                throw e;
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据ID获取视图信息
        /// </summary>
        /// <param name="id">视图主键</param>
        /// <returns></returns>
        public CustomReportInfo GetItemInfo(int id)
        {
            // The DataSet is expected to hold three tables: the report row in table 0, plus two
            // row collections in tables 1 and 2 that are passed to the CustomReportInfo
            // constructor.
            DataSet ds = this.DAL.SelectReportInfo(id);
            // An ID with no matching row raises BusinessException rather than returning null.
            if (ds.Tables[0].Rows.Count < 1) throw new BusinessException(UILang.Reprot.CUSTOMREPORT_INFO_NOTFIND);
            return new CustomReportInfo(ds.Tables[0].Rows[0], ds.Tables[1].Rows, ds.Tables[2].Rows);
        }
        /// <summary>
        /// 自定义报表表格
        /// </summary>
        /// <param name="report"></param>
        /// <returns></returns>
        public int Edit(CustomReportInfo report, List<CustomReportFormJoinInfo> formjoinlst, List<CustomReportFieldInfo> filterFields, List<CustomReportFieldInfo> templates, List<ReportOuterFieldInfo> outerFields)
        {
            // Validation runs before any write: an empty or whitespace name raises a
            // BusinessException, and so does a null or empty Forms collection. The other list
            // arguments go to the DAL unchecked.
            if (string.IsNullOrWhiteSpace(report.ReportName))
                throw new BusinessException(UILang.Reprot.CUSTOMREPORT_REPORTNAME_ISEMPTY);
            if (report.Forms != null && report.Forms.Count > 0)
            {
                // The ID returned by the DAL is what Edit returns in both branches below.
                int reportId = this.DAL.Update(report, formjoinlst, filterFields, templates, outerFields);
                // A null ID or an ID of 0 counts as a new report and logs AddCustomReport; any
                // other value logs EditCustomReport. The test reads the ID on the passed model
                // after Update has run.
                if ((report.ID.HasValue && report.ID.Value == 0) || !report.ID.HasValue)
                {

                    ZalvoLio.PubBusiness.LogManage.LogInfoManager.Singleton.AddLog(CurrentUserInfo,
                     LogAction.AddCustomReport,
                     CrmBizObjectType.CRM_CUSTOMREPORT,
                     "自定义报表添加"
                    );
                    return reportId;
                }
                else
                {

                    ZalvoLio.PubBusiness.LogManage.LogInfoManager.Singleton.AddLog(CurrentUserInfo,
                     LogAction.EditCustomReport,
                     CrmBizObjectType.CRM_CUSTOMREPORT,
                     "自定义报表修改"
                    );
                    return reportId;
                }
            }
            else
            {
                throw new BusinessException(UILang.Reprot.CUSTOMREPORT_FORMNAME_ISEMPTY);
            }

        }


        public DataSet Preview(CustomReportInfo model, List<CustomReportFormJoinInfo> formjoinlst, List<CustomReportFieldInfo> templates)
        {
            // Direct pass-through with no validation, logging or error wrapping, unlike Edit.
            return this.DAL.Preview(model, formjoinlst, templates);
        }

        /// <summary>
        /// 删除自定义报表
        /// </summary>
        /// <param name="lstId"></param>
        public void Remove(List<int> lstId)
        {
            // One log entry is written for the whole call, however many IDs lstId holds.
            this.DAL.Delete(lstId);

            ZalvoLio.PubBusiness.LogManage.LogInfoManager.Singleton.AddLog(CurrentUserInfo,
             LogAction.RemoveCustomReport,
             CrmBizObjectType.CRM_CUSTOMREPORT,
             "自定义报表删除"
         );
        }




        /// <summary>
        /// 根据工作流获取所有表单
        /// </summary>
        /// <param name="workflowid"></param>
        /// <returns></returns>
        public List<FormInfo> GetFormList(int? workflowid)
        {
            try
            {
                System.Data.DataTable dtFormList = this.DAL.SelectForm(workflowid);
                List<FormInfo> lst = new List<FormInfo>();
                // A null table and an empty table both yield an empty list, never null, so callers
                // can iterate without checking.
                if (dtFormList != null && dtFormList.Rows.Count > 0)
                {
                    foreach (System.Data.DataRow row in dtFormList.Rows)
                    {
                        lst.Add(new FormInfo(row));
                    }
                }
                return lst;
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException e)
            {
                throw e;
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取所有TablePrefix
        /// </summary>

        /// <returns></returns>
        public Dictionary<string, List<int>> GetTablePrefixs()
        {
            try
            {
                // Groups TablePrefix values by ConfigType. For example, rows (A,1), (A,3), (B,2)
                // give {A: [1, 3], B: [2]}, with values kept in reader order and repeats kept.
                Dictionary<string, List<int>> prefixesByConfigType = new Dictionary<string, List<int>>();
                System.Data.IDataReader dr = this.DAL.SelectTablePrefix();
                while (dr.Read())
                {
                    var configtype = dr["ConfigType"].ToString();
                    if (!prefixesByConfigType.ContainsKey(configtype))
                    {
                        prefixesByConfigType.Add(configtype, new List<int>());
                    }
                    // The value goes through ToString before Convert.ToInt32, so a DBNull prefix
                    // becomes an empty string and raises FormatException, which the general catch
                    // logs and wraps.
                    prefixesByConfigType[configtype].Add(Convert.ToInt32(dr["TablePrefix"].ToString()));
                }
                dr.Close();
                dr.Dispose();
                return prefixesByConfigType;
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException e)
            {
                throw e;
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取所有工作流
        /// </summary>
        /// <returns></returns>
        public List<WorkFlowInfo> GetWorkFlowList()
        {
            try
            {
                System.Data.DataTable dtWorkFlowList = this.DAL.SelectWorkFlow();
                List<WorkFlowInfo> lst = new List<WorkFlowInfo>();
                // Same conversion pattern as GetFormList: null or empty input gives an empty list.
                if (dtWorkFlowList != null && dtWorkFlowList.Rows.Count > 0)
                {
                    foreach (System.Data.DataRow row in dtWorkFlowList.Rows)
                    {
                        lst.Add(new WorkFlowInfo(row));
                    }
                }
                return lst;
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException e)
            {
                throw e;
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        public List<CustomReportInfo> GetList(string TypeID, string coObject, int IsFlow, string report = "")
        {
            try
            {
                // TypeID, coObject, IsFlow and the optional report string go unchanged to
                // SelectReport; all filtering by them happens in the DAL.
                System.Data.DataTable dt = this.DAL.SelectReport(TypeID, coObject, IsFlow, report);
                List<CustomReportInfo> lst = new List<CustomReportInfo>();
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (System.Data.DataRow row in dt.Rows)
                    {
                        lst.Add(new CustomReportInfo(row));
                    }
                }
                return lst;
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException e)
            {
                throw e;
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 根据报表Id，获取这个报表的查询条件
        /// </summary>
        /// <param name="reportId"></param>
        /// <returns></returns>
        public List<QueryConditonl> GetReportQueryConditonField(int reportId)
        {
            // With no try/catch here, exceptions from SelectConditionFields or the QueryConditonl
            // constructor reach the caller unwrapped and unlogged.
            System.Data.DataTable dt = this.DAL.SelectConditionFields(reportId);
            List<QueryConditonl> lst = new List<QueryConditonl>();

            if (dt != null && dt.Rows.Count > 0)
            {

                foreach (System.Data.DataRow row in dt.Rows)
                {
                    lst.Add(new QueryConditonl(row));
                }

            }
            return lst;
        }

        /// <summary>
        /// 按表单获取表单字段
        /// </summary>
        /// <param name="formId"></param>
        /// <returns></returns>
        public List<CustomReportFieldInfo> GetFieldList(string formId, CustomReportFieldType type, int report = 0)
        {
            try
            {
                // report defaults to 0 and is passed together with formId and type straight to
                // SelectFields.
                System.Data.DataTable dt = this.DAL.SelectFields(formId, type, report);
                List<CustomReportFieldInfo> lst = new List<CustomReportFieldInfo>();
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (System.Data.DataRow row in dt.Rows)
                    {
                        lst.Add(new CustomReportFieldInfo(row));
                    }
                }
                return lst;
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException e)
            {
                throw e;
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }
        public DataSet GetReportData(string employeeTypeId, int reportId, string sqlCondtion)
        {
            // Direct pass-through: the DataSet comes back exactly as the DAL builds it, and errors
            // are neither logged nor wrapped here.
            return DAL.SelectReportData(employeeTypeId, reportId, sqlCondtion);
        }

        public List<ReportOuterFieldInfo> GetOuterFields(int reportid)
        {
            try
            {
                // Like GetList(filter), this projects rows with LINQ and does not check the table
                // for null, so a null table ends in the general catch as a ProgramException.
                return this.DAL.SelectOuterFields(reportid).Rows.Cast<DataRow>().Select(row =>
                    {
                        return new ReportOuterFieldInfo(row);
                    }).ToList();

            }
            catch (ZalvoLio.Common.Exception.CrmCustomException e)
            {
                throw e;
            }
            catch (Exception ex)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

    }
}
