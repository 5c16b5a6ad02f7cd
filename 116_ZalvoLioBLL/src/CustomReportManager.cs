/*
 * Turns custom report data fetched through CustomReportManagerDAL into model lists and single
 * objects, and checks report edits before passing them to the same data layer. Each call creates
 * its own data-layer instance, so the class keeps no state between calls. In the methods that wrap
 * their work in try blocks, CrmCustomException passes through, and any other failure is logged
 * with the base unknown-error text and rethrown as ProgramException. GetReportQueryConditonField
 * also runs one value lookup per condition field.
 */
using ZalvoLio.Common.Resources;
namespace ZalvoLio.BLL
{
    using ZalvoLio.DAL;
    using ZalvoLio.Model;
    using static ZalvoLio.Common.Resources.UILang;
    using ZalvoLio.Common.Util;
    using ZalvoLio.Common.Exception;
    using System;
    using System.Collections.Generic;
    using System.Data;
    public class CustomReportManager : CrmBllBase
    {
        public List<CustomReportInfo> GetList(CustomReportFilter filter)
        {
            List<CustomReportInfo> list = new List<CustomReportInfo>();
            // The query runs before the try block, so a data-layer exception reaches the caller
            // unlogged and unwrapped. Only failures while building models are wrapped, and that
            // includes a null table failing on dt.Rows.
            DataTable dt = new CustomReportManagerDAL().SelectReportList(filter);
            try
            {
                foreach (DataRow row in dt.Rows)
                {
                    list.Add(new CustomReportInfo(row));
                }
            }
            catch (CrmCustomException ex)
            {
                // The application's own CrmCustomException family passes through unlogged and
                // unwrapped, so only unexpected failures reach the log.
                throw ex;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                // The new exception keeps only the message; the full exception text survives only
                // in the log entry written just above.
                throw new ProgramException(ex.Message);
            }
            return list;
        }
        /// <summary>
        /// 根据ID获取自定义报表信息
        /// </summary>
        /// <param name="id">自定义查询ID</param>
        /// <returns></returns>
        public CustomReportInfo GetItemInfo(int id)
        {
            CustomReportManagerDAL customReportDal = new CustomReportManagerDAL();
            DataTable dt = customReportDal.SelectReportInfo(id);
            // A null table and an empty one both count as a missing report. When several rows come
            // back, only the first is used.
            if (dt == null || dt.Rows.Count < 1)
            {
                throw new BusinessException(UILang.Reprot.CUSTOMREPORT_INFO_NOTFIND);
            }
            return new CustomReportInfo(dt.Rows[0]);
        }
        public int Edit(CustomReportInfo item)
        {
            // The name is checked before the source form, so an item missing both raises the
            // empty-name error.
            if (string.IsNullOrWhiteSpace(item.ReportName))
            {
                throw new BusinessException(UILang.Reprot.CUSTOMREPORT_REPORTNAME_ISEMPTY);
            }
            // A report without a source form is a business error.
            if (!item.FromID.HasValue)
            {
                throw new BusinessException(UILang.Reprot.CUSTOMREPORT_FORMNAME_ISEMPTY);
            }
            return new CustomReportManagerDAL().Edit(item);
        }
        public void Remove(List<int> lstId)
        {
            // The id list goes to the data layer without a null or empty check and without the
            // logging wrapper used elsewhere.
            new CustomReportManagerDAL().Delete(lstId);
        }

        /// <summary>
        /// 获取自定义表单的下拉框
        /// </summary>
        /// <returns> selectName 下拉框字段名称  selectValue 下拉框字段值</returns>
        public List<FormInfo> GetFormList()
        {
            try
            {
                CustomReportManagerDAL customReportDal = new CustomReportManagerDAL();
                DataTable dt = customReportDal.SelectForm();

                List<FormInfo> FormList = new List<FormInfo>();

                // A null or empty table yields an empty list rather than null, so callers can
                // enumerate the result without a null check.
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        FormList.Add(new FormInfo(row));
                    }
                }
                return FormList;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据挂接表单ID获取可在报表中查询的工作流条件
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public List<WorkFlowInfo> GetWorkFlowList(int id)
        {
            try
            {
                CustomReportManagerDAL customReportDal = new CustomReportManagerDAL();
                DataTable dt = customReportDal.SelectWorkFlow(id);

                List<WorkFlowInfo> FlowList = new List<WorkFlowInfo>();

                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        FlowList.Add(new WorkFlowInfo(row));
                    }
                }
                return FlowList;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public List<CustomReportInfo> GetList(string TypeID, string coObject, int IsFlow, string report = "")
        {
            try
            {
                CustomReportManagerDAL customReportDal = new CustomReportManagerDAL();
                // report defaults to an empty string when omitted and is forwarded unchanged with
                // the other filters.
                DataTable dt = customReportDal.SelectReport(TypeID, coObject, IsFlow,report);

                List<CustomReportInfo> list = new List<CustomReportInfo>();

                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        list.Add(new CustomReportInfo(row));
                    }
                }
                return list;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据报表ID获取所有报表查询条件字段
        /// </summary>
        /// <param name="reportId">报表ID</param>
        /// <returns>报表查询条件字段</returns>
        public List<QueryConditonl> GetReportQueryConditonField(int reportId)
        {
            // This method has no try block, so data-layer errors and parse failures reach the
            // caller unwrapped and unlogged.
            CustomReportManagerDAL customReportDal = new CustomReportManagerDAL();
            DataTable dt = customReportDal.SelectConditionFields(reportId);

            List<QueryConditonl> list = new List<QueryConditonl>();

            DataTable queryValue = null;

            if (dt != null && dt.Rows.Count > 0)
            {        
                foreach (DataRow dr in dt.Rows)
                {
                    List<FieldValueInfo> valueList = new List<FieldValueInfo>();

                    // One extra query runs per condition field, so N condition fields cost N+1
                    // queries. FieldType, FormID and FieldID are read as text and then parsed. A
                    // DBNull cell becomes an empty string, and Convert.ToInt32 then throws
                    // FormatException.
                    queryValue = customReportDal.SelectConditionFieldsValue(Convert.ToInt32(dr["FieldType"].ToString()), Convert.ToInt32(dr["FormID"].ToString()), Convert.ToInt32(dr["FieldID"].ToString()));

                    if (queryValue != null && queryValue.Rows.Count > 0)
                    {
                        foreach (DataRow value in queryValue.Rows)
                        {
                            // The lookup's value and display columns fill the value and dispaly
                            // members.
                            valueList.Add(new FieldValueInfo
                            {
                                value = value["value"].ToString(),
                                dispaly = value["display"].ToString()
                            });
                        }
                    }
                    // Every condition field is added even when its lookup returned no rows; in
                    // that case it carries an empty value list.
                    list.Add(new QueryConditonl(dr, valueList));
                }
            }
            return list;
        }
    }
}
