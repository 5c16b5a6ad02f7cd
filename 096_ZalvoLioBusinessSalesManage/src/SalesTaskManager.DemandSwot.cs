/*
 * Business-layer operations for sales tasks: add, edit, view and delete for the demand-plan and
 * SWOT-analysis records attached to a task, plus page-size lookup, state change, multi-id queries,
 * target adjustment and an audit-log text builder. Most public methods share one shape: normalize
 * the input, make a single DAL call, map rows to info objects, and route failures through a
 * two-level catch. Delete methods remove each record's attachments through AnnexManager before
 * deleting the rows in one DAL call. GetLogDescription reads the default SalesTask template's
 * field labels so the log text uses the configured display names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZalvoLio.Model;
using System.Data;
using ZalvoLio.Business.SalesManage;
using ZalvoLio.Common;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.Common.Exception;
using UILang = ZalvoLio.Common.Resources.UILang;
using ZalvoLio.PubBusiness.Configuration;
using ZalvoLio.PubBusiness.LogManage;
using ZalvoLio.Frame.Const;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.PubBusiness.Message;

namespace ZalvoLio.Business.SalesManage
{
    /// <summary>
    /// 销售计划任务
    /// </summary>
    public partial class SalesTaskManager : CrmBllBase, IComment
    {

        #region 销售任务直属需求计划
        /// <summary>
        /// 销售任务直属需求计划新建
        /// </summary>
        /// <param name="demandInfo"></param>
        /// <returns></returns>
        public int DemandAdd(SalesTaskDemandInfo demandInfo)
        {
            // CrmCustomException is rethrown unchanged so callers still see business errors. Any
            // other exception is logged and turned into a ProgramException, which is built from
            // the message text alone.
            try
            {
                // Null or empty text becomes string.Empty, so the DAL never gets null for these
                // three fields. IsNullOrEmpty keeps whitespace-only text such as "  " as it is,
                // while the SWOT methods below turn it into an empty string.
                demandInfo.Subject = string.IsNullOrEmpty(demandInfo.Subject) ? string.Empty : demandInfo.Subject;
                demandInfo.Content = string.IsNullOrEmpty(demandInfo.Content) ? string.Empty : demandInfo.Content;
                demandInfo.SolveDescription = string.IsNullOrEmpty(demandInfo.SolveDescription) ? string.Empty : demandInfo.SolveDescription;

                // The insert is tied to the current user's TypeID, and the method returns whatever
                // int the DAL insert produces.
                return DAL.InsertDemand(CurrentUserInfo.TypeID, demandInfo);
            }
            catch (CrmCustomException)
            {
                // A bare throw keeps the original stack trace of the business exception.
                throw;
            }
            catch (Exception e)
            {
                // The log line holds the localized unknown-error label, then the exception's full
                // ToString text on the next line.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                // Only e.Message reaches the caller; the stack trace survives only in the log
                // written above.
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 销售任务直属需求计划修改
        /// </summary>
        /// <param name="demandInfo"></param>
        public void DemandEdit(SalesTaskDemandInfo demandInfo)
        {
            try
            {
                // This is the same normalization as DemandAdd, so edited and new rows store text
                // in the same way.
                demandInfo.Subject = string.IsNullOrEmpty(demandInfo.Subject) ? string.Empty : demandInfo.Subject;
                demandInfo.Content = string.IsNullOrEmpty(demandInfo.Content) ? string.Empty : demandInfo.Content;
                demandInfo.SolveDescription = string.IsNullOrEmpty(demandInfo.SolveDescription) ? string.Empty : demandInfo.SolveDescription;

                // Unlike the insert, the update does not pass the current user's TypeID; the
                // record is found from demandInfo alone.
                DAL.UpdateDemand(demandInfo);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 销售任务直属需求计划 - 查看详细
        /// </summary>
        /// <param name="id">编号</param>
        /// <returns></returns>
        public SalesTaskDemandInfo GetDemandDetails(int id)
        {
            try
            {
                // A null table and a table with no rows are treated the same way.
                DataTable dt = DAL.GetDemandDetails(id);
                if (dt != null && dt.Rows.Count > 0)
                {
                    // Only the first row is used, even if the DAL returns more than one.
                    return new SalesTaskDemandInfo(dt.Rows[0]);
                }

                // A missing record is reported as a BusinessException carrying the localized
                // "demand does not exist" message.
                throw new BusinessException(UILang.SalesTaskManage.SALESTASKDEMAND_NOTEXIST);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 销售任务直属需求计划 - 删除
        /// </summary>
        /// <param name="ids">Ids</param>
        public void DemandRemove(string ids)
        {
            try
            {
                // Null, empty or whitespace-only input is a silent no-op: no attachments or rows
                // are touched.
                if (!string.IsNullOrWhiteSpace(ids))
                {
                    List<int> _ids = new List<int>();
                    // RemoveEmptyEntries drops empty parts, so "3,,5" gives ["3","5"]. int.Parse
                    // accepts surrounding spaces such as " 4", but a non-numeric part throws a
                    // FormatException, which the general catch wraps.
                    string[] demandIds = ids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var id in demandIds)
                    {
                        // Parsing happens inside the loop. If a later id fails to parse, the
                        // attachments of the ids before it have already been deleted and no rows
                        // are deleted.
                        _ids.Add(int.Parse(id));
                        // The raw string id is passed to the attachment deletion, not the parsed
                        // int. A new AnnexManager is created for every id.
                        new AnnexManager(CurrentUserInfo).DelAll(CrmBizObjectType.SalesTaskDemand, id);
                    }
                    // All demand rows are deleted in one DAL call, only after every id has been
                    // parsed and its attachments removed.
                    DAL.DeleteDemand(_ids);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        #endregion

        #region 销售任务SWOT竞争分析
        /// <summary>
        /// 销售任务直属竞争分析计划新建
        /// </summary>
        /// <param name="SWOTAnalyzefo"></param>
        /// <returns></returns>
        public int SWOTAnalyzeAdd(SalesTaskSWOTAnalyzeInfo SWOTAnalyzefo)
        {
            try
            {
                // IsNullOrWhiteSpace is used here, so whitespace-only text is also stored as an
                // empty string. For example, "   " becomes "".
                SWOTAnalyzefo.Subject = string.IsNullOrWhiteSpace(SWOTAnalyzefo.Subject) ? string.Empty : SWOTAnalyzefo.Subject;
                SWOTAnalyzefo.SWOT1 = string.IsNullOrWhiteSpace(SWOTAnalyzefo.SWOT1) ? string.Empty : SWOTAnalyzefo.SWOT1;
                SWOTAnalyzefo.SWOT2 = string.IsNullOrWhiteSpace(SWOTAnalyzefo.SWOT2) ? string.Empty : SWOTAnalyzefo.SWOT2;
                SWOTAnalyzefo.SWOT3 = string.IsNullOrWhiteSpace(SWOTAnalyzefo.SWOT3) ? string.Empty : SWOTAnalyzefo.SWOT3;
                SWOTAnalyzefo.SWOT4 = string.IsNullOrWhiteSpace(SWOTAnalyzefo.SWOT4) ? string.Empty : SWOTAnalyzefo.SWOT4;
                SWOTAnalyzefo.SWOT_Note = string.IsNullOrWhiteSpace(SWOTAnalyzefo.SWOT_Note) ? string.Empty : SWOTAnalyzefo.SWOT_Note;

                // The SWOT insert is scoped by the current user's TypeID, the same way as
                // DemandAdd.
                return DAL.InsertSWOTAnalyze(CurrentUserInfo.TypeID, SWOTAnalyzefo);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 销售任务直属竞争分析计划修改
        /// </summary>
        /// <param name="SWOTAnalyzefo"></param>
        public void SWOTAnalyzeEdit(SalesTaskSWOTAnalyzeInfo SWOTAnalyzefo)
        {
            try
            {
                // This matches the normalization in SWOTAnalyzeAdd, so add and edit store the six
                // text fields the same way.
                SWOTAnalyzefo.Subject = string.IsNullOrWhiteSpace(SWOTAnalyzefo.Subject) ? string.Empty : SWOTAnalyzefo.Subject;
                SWOTAnalyzefo.SWOT1 = string.IsNullOrWhiteSpace(SWOTAnalyzefo.SWOT1) ? string.Empty : SWOTAnalyzefo.SWOT1;
                SWOTAnalyzefo.SWOT2 = string.IsNullOrWhiteSpace(SWOTAnalyzefo.SWOT2) ? string.Empty : SWOTAnalyzefo.SWOT2;
                SWOTAnalyzefo.SWOT3 = string.IsNullOrWhiteSpace(SWOTAnalyzefo.SWOT3) ? string.Empty : SWOTAnalyzefo.SWOT3;
                SWOTAnalyzefo.SWOT4 = string.IsNullOrWhiteSpace(SWOTAnalyzefo.SWOT4) ? string.Empty : SWOTAnalyzefo.SWOT4;
                SWOTAnalyzefo.SWOT_Note = string.IsNullOrWhiteSpace(SWOTAnalyzefo.SWOT_Note) ? string.Empty : SWOTAnalyzefo.SWOT_Note;

                // Like DemandEdit, the update relies on the info object alone and does not pass
                // the user's TypeID.
                DAL.UpdateSWOTAnalyze(SWOTAnalyzefo);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// GetSWOTAnalyzeDetails - 查看详细
        /// </summary>
        /// <param name="id"></param>
        public SalesTaskSWOTAnalyzeInfo GetSWOTAnalyzeDetails(int id)
        {
            try
            {
                // Only the first returned row is mapped. No row gives a BusinessException with the
                // "competitor analysis does not exist" message.
                DataTable dt = DAL.GetSWOTAnalyzeDetails(id);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return new SalesTaskSWOTAnalyzeInfo(dt.Rows[0]);
                }

                throw new BusinessException(UILang.SalesTaskManage.SALESTASKCORRIVAL_NOTEXIST);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 删除直属竞争分析计划
        /// </summary>
        /// <param name="ids"></param>
        public void SWOTAnalyzeRemove(string ids)
        {
            try
            {
                // Blank input does nothing, as in DemandRemove.
                if (!string.IsNullOrWhiteSpace(ids))
                {
                    List<int> _ids = new List<int>();
                    string[] SWOTAnalyzeIds = ids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    // Each id is parsed and its SWOT attachments deleted in turn, so an unparsable
                    // id stops the loop after earlier attachments are gone.
                    foreach (var id in SWOTAnalyzeIds)
                    {
                        _ids.Add(int.Parse(id));
                        new AnnexManager(CurrentUserInfo).DelAll(CrmBizObjectType.SalesTaskSWOTAnalyze, id);
                    }
                    // The SWOT rows are removed in a single batch after the loop.
                    DAL.DeleteSWOTAnalyze(_ids);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        #endregion

        /// <summary>
        /// 得到销售任务管理列表分页
        /// </summary>
        /// <returns>分页数</returns>
        public int GetPageSize()
        {
            try
            {
                // The page size is read as a string from a new DAL instance, scoped to the current
                // user's TypeID.
                string size = new SalesTaskManagerDAL().SelectSalePageSize(CurrentUserInfo.TypeID);
                if (string.IsNullOrWhiteSpace(size))
                {
                    // A missing or blank setting gives 0 rather than an error.
                    return 0;
                }

                // Non-numeric text makes int.Parse throw, and the general catch wraps that as a
                // ProgramException.
                return int.Parse(size);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 修改销售任务状态
        /// </summary>
        /// <param name="typeId"></param>
        /// <param name="State"></param>
        public void EditSalesTaskState(string typeId, int State)
        {
            try
            {
                // The state value goes straight to the DAL with no range check and no log entry.
                new SalesTaskManagerDAL().UpdateState(typeId, State);

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }


        /// <summary>
        /// 获日志描述
        /// </summary>
        /// <param name="newInfo"></param>
        /// <returns></returns>
        private string GetLogDescription(SalesTaskInfo newInfo)
        {
            // The labels come from the default SalesTask template: its TempletID selects the
            // database fields shown in the detail view, and each field's TagObjectValue is used as
            // its display label.
            CRMSystemTemplateManager systemTemplateManager = new CRMSystemTemplateManager(CurrentUserInfo);
            var config = systemTemplateManager.GetDefaultTemplate(CrmBizObjectType.SalesTask, null);
            int templetID = config.TempletID;

            TemplateFieldManager tempManager = new TemplateFieldManager(CurrentUserInfo);
            List<ConstDefineCustomSettingInfo> list = tempManager.GetFieldList(new FieldTemplateListQueryFilter
            {
                CobjectType = CrmBizObjectType.SalesTask,
                FieldType = FieldTemplateFieldType.DataBaseField,
                TemplateId = templetID,
                TemplateUsedType = FieldTemplateUsedType.Detail
            }, null);

            StringBuilder builder = new StringBuilder();
            // Each entry is written as "label:value" followed by LogInfoManager's separator.
            // TypeID always comes first, under a fixed label.
            builder.Append("TypeID:" + newInfo.TypeID + LogInfoManager.Singleton.Seg);
            // If StyleName is empty, the name is looked up from the Style id through the DAL, so
            // the log still shows a readable style.
            if (!string.IsNullOrEmpty(newInfo.StyleName))
                builder.Append(list.Find((ConstDefineCustomSettingInfo item) => item.CoTableField == "StyleName").TagObjectValue + ":" + newInfo.StyleName + LogInfoManager.Singleton.Seg);
            else
                builder.Append(list.Find((ConstDefineCustomSettingInfo item) => item.CoTableField == "StyleName").TagObjectValue + ":" +
                    DAL.SelectStyleName(newInfo.Style) + LogInfoManager.Singleton.Seg);
            // Classification1Name, StyleName and Subject use Find with no Exists check, so the
            // template's field list must contain them. The other fields are optional and are
            // written only when present.
            builder.Append(list.Find((ConstDefineCustomSettingInfo item) => item.CoTableField == "Classification1Name").TagObjectValue + ":" + newInfo.Classification1Name + LogInfoManager.Singleton.Seg);
            // When the template has a Bonus field, its label is printed with newInfo.StatusName as
            // the value.
            if (list.Exists((ConstDefineCustomSettingInfo item) => item.CoTableField == "Bonus"))
                builder.Append(list.Find((ConstDefineCustomSettingInfo item) => item.CoTableField == "Bonus").TagObjectValue + ":" + newInfo.StatusName + LogInfoManager.Singleton.Seg);
            builder.Append(list.Find((ConstDefineCustomSettingInfo item) => item.CoTableField == "Subject").TagObjectValue + ":" + newInfo.Subject + LogInfoManager.Singleton.Seg);
            if (list.Exists((ConstDefineCustomSettingInfo item) => item.CoTableField == "InterunitName"))
                builder.Append(list.Find((ConstDefineCustomSettingInfo item) => item.CoTableField == "InterunitName").TagObjectValue + ":" + newInfo.InterunitName + LogInfoManager.Singleton.Seg);
            if (list.Exists((ConstDefineCustomSettingInfo item) => item.CoTableField == "Field1"))
                builder.Append(list.Find((ConstDefineCustomSettingInfo item) => item.CoTableField == "Field1").TagObjectValue + ":" + newInfo.Field1 + LogInfoManager.Singleton.Seg);
            if (list.Exists((ConstDefineCustomSettingInfo item) => item.CoTableField == "PlanEndTime"))
                builder.Append(list.Find((ConstDefineCustomSettingInfo item) => item.CoTableField == "PlanEndTime").TagObjectValue + ":" + newInfo.PlanEndTime + LogInfoManager.Singleton.Seg);
            if (list.Exists((ConstDefineCustomSettingInfo item) => item.CoTableField == "Sum"))
                builder.Append(list.Find((ConstDefineCustomSettingInfo item) => item.CoTableField == "Sum").TagObjectValue + ":" + newInfo.Sum + LogInfoManager.Singleton.Seg);

            // The OfficePhone, MobilePhone and Job labels are paired with Field3, Field4 and
            // Field5 of the task.
            if (list.Exists((ConstDefineCustomSettingInfo item) => item.CoTableField == "OfficePhone"))
                builder.Append(list.Find((ConstDefineCustomSettingInfo item) => item.CoTableField == "OfficePhone").TagObjectValue + ":" + newInfo.Field3 + LogInfoManager.Singleton.Seg);
            if (list.Exists((ConstDefineCustomSettingInfo item) => item.CoTableField == "MobilePhone"))
                builder.Append(list.Find((ConstDefineCustomSettingInfo item) => item.CoTableField == "MobilePhone").TagObjectValue + ":" + newInfo.Field4 + LogInfoManager.Singleton.Seg);

            if (list.Exists((ConstDefineCustomSettingInfo item) => item.CoTableField == "Job"))
                builder.Append(list.Find((ConstDefineCustomSettingInfo item) => item.CoTableField == "Job").TagObjectValue + ":" + newInfo.Field5 + LogInfoManager.Singleton.Seg);
            if (list.Exists((ConstDefineCustomSettingInfo item) => item.CoTableField == "DepartmentName"))
                builder.Append(list.Find((ConstDefineCustomSettingInfo item) => item.CoTableField == "DepartmentName").TagObjectValue + ":" + newInfo.DepartmentName + LogInfoManager.Singleton.Seg);
            if (list.Exists((ConstDefineCustomSettingInfo item) => item.CoTableField == "ExcutorName"))
                builder.Append(list.Find((ConstDefineCustomSettingInfo item) => item.CoTableField == "ExcutorName").TagObjectValue + ":" + newInfo.ExcutorName + LogInfoManager.Singleton.Seg);
            // The description is always appended last, under a fixed label that does not come from
            // the template.
            builder.Append("跟单详情:" + newInfo.Description + LogInfoManager.Singleton.Seg);
            return builder.ToString();
        }

        /// <summary>
        /// 获日志描述
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        private string GetLogDescriptionBy(string typeId)
        {
            // The task is reloaded by typeId, so the log reflects what is stored now, not what a
            // caller has in memory.
            SalesTaskInfo newInfo = GetSalesTaskDetail(typeId);
            return GetLogDescription(newInfo);
        }

        /// <summary>
        /// 取指定ids前8周的状态
        /// </summary>
        /// <param name="salestaskTypeIds"></param>
        /// <returns></returns>
        public List<SalesTaskDetailInfo> GetStatusListOf8WeeksByIds(string salestaskTypeIds)
        {
            try
            {
                List<SalesTaskDetailInfo> result = new List<SalesTaskDetailInfo>();
                // The comma-separated id string is passed to the DAL unchanged; splitting and week
                // selection happen there.
                DataTable dt = DAL.SelectStatusListOf8WeeksByIds(salestaskTypeIds);
                foreach (DataRow dr in dt.Rows)
                {
                    // One SalesTaskDetailInfo is produced per returned row, in the DAL's order.
                    result.Add(new SalesTaskDetailInfo(dr));
                }

                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 根据typeid字符串数组获列表
        /// </summary>
        /// <param name="typeids"></param>
        /// <returns></returns>
        public List<SalesTaskInfo> GetSalesTaskList(string typeids)
        {
            try
            {
                // The split keeps empty parts, so "a,,b" sends ["a","","b"] to the DAL. A null
                // typeids throws, and the general catch wraps it.
                string[] ids = typeids.Split(new char[] { ',' });
                List<SalesTaskInfo> list = new List<SalesTaskInfo>();
                DataTable dt = DAL.GetSalesTask(ids);
                // A null or empty result gives an empty list rather than an exception.
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        list.Add(new SalesTaskInfo(dr));
                    }
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获扩展字段列表
        /// </summary>
        /// <param name="templateID"></param>
        /// <returns></returns>
        public List<ConstDefineCustomSettingInfo> GetExtFiledsList(int? templateID)
        {
            try
            {
                // The nullable templateID is forwarded unchanged. Failures here are logged under
                // the data-access-error label, not the unknown-error label.
                DataTable constdefinecustomsettingDT = DAL.SelectExtFiledsList(templateID);
                List<ConstDefineCustomSettingInfo> ret = new List<ConstDefineCustomSettingInfo>();
                foreach (DataRow dr in constdefinecustomsettingDT.Rows)
                {
                    ret.Add(new ConstDefineCustomSettingInfo(dr));
                }
                return ret;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }


        /// <summary>
        /// 查询往来单位的销售任务
        /// </summary>
        /// <returns></returns>
        public List<ForInterunitInfo> GetSalesTaskForInterunit(string interunitTypeID, int top = 5, bool includeAll = false)
        {
            try
            {
                List<ForInterunitInfo> result = new List<ForInterunitInfo>();
                // Requested ids are split only for the in-memory grouping; the DAL gets the
                // original comma-separated string together with top and includeAll.
                string[] interTyps = interunitTypeID.Split(new char[] { ',' });
                DataTable dtsource = DAL.SelectSalesTaskForInterunit(CurrentUserInfo.TypeID, interunitTypeID, top, includeAll);
                List<SalesTaskInfo> forList = new List<SalesTaskInfo>();
                foreach (DataRow dr in dtsource.Rows)
                {
                    forList.Add(new SalesTaskInfo(dr));
                }

                // Every requested id gets an entry, even one with no tasks. For example, "U1,U2"
                // with tasks only for U1 gives [U1: tasks, U2: empty list]. A repeated id gives a
                // repeated entry.
                foreach (var typeID in interTyps)
                {
                    ForInterunitInfo forinfo = new ForInterunitInfo();
                    forinfo.InterunitTypeID = typeID;
                    // Tasks are matched to an id by exact string equality on InterunitTypeID, so a
                    // part with spaces, such as " U2", matches nothing.
                    forinfo.SalesTaskList = forList.FindAll((SalesTaskInfo item) => { return item.InterunitTypeID == typeID; });
                    result.Add(forinfo);
                }
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 调整目标
        /// </summary>
        /// <param name="typeId"></param>
        /// <param name="targettypeId"></param>
        public void AdjustSalesTarget(string typeId, string targettypeId)
        {
            try
            {
                //调整前的数据
                List<SalesTargetInfo> salesTargetLogInfoList = GetSalesTargetAdjustDetail(typeId);
                // The adjustment is applied to targettypeId using the snapshot taken from typeId.
                DAL.AdjustSalesTarget(targettypeId, salesTargetLogInfoList);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 查询销售任务调整日志
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public List<SalesTargetInfo> GetAdjustLog(string typeId)
        {
            try
            {
                List<SalesTargetInfo> forList = new List<SalesTargetInfo>();
                // The adjustment log is filtered by both the task typeId and the current user's
                // TypeID.
                DataTable dtsource = DAL.selectAdjustdata(typeId, CurrentUserInfo.TypeID);
                foreach (DataRow dr in dtsource.Rows)
                {
                    forList.Add(new SalesTargetInfo(dr));
                }
                return forList;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取已调整的目标
        /// </summary>
        /// <param name="id"></param>
        /// <param name="typeid"></param>
        /// <returns></returns>
        public List<SalesTargetInfo> GetAdjustLogInfo(int id, string typeid)
        {
            // This method has no try/catch, so DAL exceptions reach the caller unwrapped and are
            // not logged here.
            List<SalesTargetInfo> forList = new List<SalesTargetInfo>();
            DataTable dtsource = DAL.SelectAdjustLog(id, typeid, CurrentUserInfo.TypeID);
            // A null or empty table gives an empty list.
            if (dtsource != null && dtsource.Rows.Count > 0)
            {
                foreach (DataRow dr in dtsource.Rows)
                {
                    forList.Add(new SalesTargetInfo(dr));
                }
            }
            return forList;
        }

        /// <summary>
        /// 是否能操作
        /// </summary>
        /// <param name="typeid"></param>
        /// <param name="isAdjust"></param>
        /// <param name="isCheck"></param>
        /// <returns></returns>
        public bool IsCanOP(string typeid, bool isAdjust, bool isCheck)
        {
            try
            {
                // Both flags are forwarded to the DAL, which decides the rule. This method only
                // checks whether any row came back.
                DataTable dt = DAL.SelectTargetIsCanAudit(typeid, CurrentUserInfo.TypeID, isAdjust, isCheck);
                if (dt != null && dt.Rows.Count > 0)
                {
                    // One or more rows means the current user may perform the operation; no row
                    // means false.
                    return true;
                }
                return false;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
    }
}
