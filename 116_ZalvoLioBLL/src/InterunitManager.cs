/*
 * Provides the business layer for Interunit records. Each public method wraps calls on the shared
 * InterunitManageDAL instance and turns the returned DataRows or DataTables into model objects.
 * Most methods let CrmCustomException through and log and wrap any other exception. Create and
 * edit run a fixed sequence: normalize the model with InitInterunitInfo, enforce the leaf-node
 * settings on the Style and Department trees, and collect duplicate matches through
 * GetValidateInfo. Only when validation passes do they write the row, phone entries, dynamic form
 * values, a log entry and a background search-index task. Merge, removal and recycle-bin clearing
 * keep the full-text index in step, and the export methods build DataTables whose captions come
 * from an export template and whose cells are read from model properties by reflection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

using ZalvoLio.DAL;
using ZalvoLio.Frame.BehindTask;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using Res = ZalvoLio.Common.Resources.UILang;

namespace ZalvoLio.BLL
{
    /// <summary>
    /// 客户管理的业务逻辑类。
    /// </summary>
    public class InterunitManager : CrmBllBase
    {
        /// <summary>
        /// Data-access object shared by every method of this instance. It is assigned only in the
        /// constructor, so each manager instance works through one InterunitManageDAL for its whole
        /// life.
        /// </summary>
        private InterunitManageDAL DAL;

        /// <summary>
        /// 构造方法
        /// </summary>
        public InterunitManager()
        {
            // Created eagerly so that every method can use DAL without a null check once
            // construction has finished.
            DAL = new InterunitManageDAL();
        }

        /// <summary>
        /// 根据类型编码，得到一个客户的Model
        /// </summary>
        /// <param name="typeId">类型编码</param>
        public InterunitInfo GetInterunitInfo(string typeId)
        {
            try
            {   
                // SelectInterunitInfo is also used by RemoveInterunit, GetLogDescriptionBy and
                // GetLogDescriptionByDel, so the same row shape feeds the model here and the log
                // text built elsewhere.
                DataRow dr = DAL.SelectInterunitInfo(typeId);
                // A missing row becomes a BusinessException with the not-found message rather than
                // a null result. Callers such as GetExportData therefore use the returned object
                // directly, and one unknown id stops them.
                if (dr == null)
                {
                    throw new BusinessException(Res.CustomerManage.CUSTOMER_NOTFIND);
                }
                InterunitInfo temp = new InterunitInfo(dr);
                FormValueManager formValueManager = new FormValueManager();
                // Dynamic template-defined properties are loaded separately from the main row,
                // keyed by the record's template id and typeId in grid form. The template id must
                // be present on the row, because its Value is read without a check.
                temp.DynamicPropertys = formValueManager.GetValue(FormFieldType.Interunit, temp.UsetempletID.Value, typeId, FormDataType.Grid);
                return temp;
            }
            catch (CrmCustomException)
            {
                // Rethrown with a bare throw so the original stack trace is kept. Only exceptions
                // outside the CrmCustomException family reach the logging branch below.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure is logged with the full exception text, including its stack
                // trace. It is then replaced by a ProgramException that carries only the message,
                // so callers see one exception type for unexpected errors. The same pattern is
                // repeated in most methods of this class.
                Logger.Write(string.Format("{0}\r\n{1}", Res.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 新建Interunit对象
        /// </summary>
        /// <param name="newInfo">Model对象</param>
        /// <param name="linkMan">客户联系人</param>
        /// <param name="coObjectA">关联业务对象</param>
        /// <param name="coObjectATypeId">关联业务对象编码（当新建客户创建时需要）</param>
        /// <param name="coObjectOP">业务操作（商谈过程，客戶分享等）</param>
        public InterunitValidateResult CreateInterunit(InterunitInfo newInfo, LinkManInfo linkMan, CrmBizObjectType? coObjectA = null, string coObjectATypeId = "", string coObjectOP = "")
        {
            try
            {
                // In a trial configuration creation stops once the stored total reaches 100. For
                // example, with 100 existing records the next attempt throws here, before
                // normalization, validation or any write runs.
                if (Configuration.Instance.isTrialVer && DAL.SelectInterunitTotal() >= 100)
                {
                    throw new BusinessException(string.Format(Res.Base.TrialVer_MAXData_INFO,"客户",100));
                }
                // Normalization runs before the leaf checks, so a blank Department has already
                // been replaced by the current user's department when the department rule is
                // tested. The rule is therefore checked against the value that will be stored.
                InitInterunitInfo(newInfo);

                //如果配置选项中不允许在叶子部门或叶子类别下创建客户，检查创建到的节点是否为叶子节点。
                CustomerConfigInfo configInfo = ConfigBuilder.Create<CustomerConfigInfo>(true);
                // When AllowCreateInLeafStyle is false and HasChildren reports children under the
                // chosen Style node, the call is refused. The Style check runs first, so its
                // message wins when both Style and Department would fail.
                if (!configInfo.AllowCreateInLeafStyle
                    && new TreeCommonManager(TreeType.Style).HasChildren(newInfo.Style, 1))
                {
                    throw new BusinessException(Res.CustomerManage.CUSTOMER_DENYCREATEINLEAFSTYLE);
                }
                // Same rule for the Department tree, tested against the Department value that
                // InitInterunitInfo may just have filled in.
                if (!configInfo.AllowCreateInLeafDepartment
                    && new TreeCommonManager(TreeType.Department).HasChildren(newInfo.Department, 1))
                {
                    throw new BusinessException(Res.CustomerManage.CUSTOMER_DENYCREATEINLEAFDEPT);
                }
                // The link man's mobile number is copied onto the record before validation. This
                // lets the duplicate check also compare that number against existing records;
                // without a link man, MobilePhone keeps whatever the caller set.
                if (linkMan != null)
                {
                    newInfo.MobilePhone = linkMan.MobilePhone;
                }
                //先验证新建客户信息
                InterunitValidateResult validateInfo = GetValidateInfo(newInfo);
                //如果验证通过则执行新建客户
                if (validateInfo.ValidatePass)
                {
                    // InsertInterunit takes the model by ref. Every later step (log, form values,
                    // phone rows, link man, relation and index task) reads newInfo.TypeID after
                    // this call, so they all depend on the values the insert leaves in the model.
                    int createResult = DAL.InsertInterunit(ref newInfo);
                    // Zero means success. The code -101 maps to the serial-number-exists message,
                    // -102 to the name-exists message, and any other non-zero value to the generic
                    // create-failure message. Throwing here means no validation result is returned
                    // and none of the follow-up steps run.
                    if (createResult != 0)
                    {
                        switch (createResult)
                        {
                            case -101:
                                throw new BusinessException(Res.CustomerManage.CUSTOMER_SERIALNUMBER_EXIST);
                            case -102:
                                throw new BusinessException(Res.CustomerManage.CUSTOMER_NAME_EXIST);
                            default:
                                throw new BusinessException(Res.CustomerManage.CUSTOMER_CREATEFAIL);
                        }
                    }
                    // The log description is rebuilt by GetLogDescriptionByDel from the stored row
                    // looked up by TypeID. It therefore shows database values, not the submitted
                    // model, and is empty if that lookup finds no row.
                    LogInfoManager.Singleton.AddLog(LogAction.Add, CrmBizObjectType.Interunit, GetLogDescriptionByDel(newInfo.TypeID, newInfo.Style));

                    FormValueManager formValueManager = new FormValueManager();
                    // Template-defined values are saved after the main insert because they are
                    // keyed by the TypeID the insert left on the model.
                    formValueManager.SetValue(FormFieldType.Interunit, newInfo.UsetempletID.Value, newInfo.TypeID, FormDataType.Grid, newInfo.DynamicPropertys);

                    //插入客户全文检索电话号码信息
                    if (!string.IsNullOrWhiteSpace(newInfo.Telephone))
                    {
                        // Telephone may hold several numbers separated by ASCII or full-width
                        // commas and semicolons, so "a,b；c" splits into three parts. Here each
                        // part is tested exactly as typed, without the character stripping that
                        // EditInterunit applies. Only parts accepted by IsMobileNo or IsPhoneNo
                        // get a phone row.
                        string[] telephones = newInfo.Telephone.Split(',', '，', ';', '；');
                        foreach (var item in telephones)
                        {
                            if (DataFormatValidate.IsMobileNo(item) || DataFormatValidate.IsPhoneNo(item))
                            {
                                // Each accepted number gets its own row for the record, passed
                                // with an empty string and 0 as the last two arguments.
                                // EditInterunit calls the same method once with an empty number
                                // and -1 before adding numbers.
                                DAL.InsertInterunitPhoneNo(item, newInfo.TypeID, string.Empty, 0);
                            }
                        }
                    }

                    //插入客户联系人(如果为非公海客户，则一并生成一个联系人)
                    if (linkMan != null)
                    {
                        // The link man is tied to the record through the TypeID read after the
                        // insert, so this step must stay below InsertInterunit. LinkManOperation
                        // is then handed the completed link man.
                        linkMan.InterunitTypeID = newInfo.TypeID;
                        (new LinkMananager()).LinkManOperation(linkMan);
                    }

                    // A relation to another business object is written only when both its type and
                    // a non-blank id are given. A whitespace id skips the relation even when
                    // coObjectA is set, and coObjectOP is passed through as given.
                    if (coObjectA != null && !string.IsNullOrWhiteSpace(coObjectATypeId))
                    {
                        var objectRelationDal = new BasicObjectManagerDAL();
                        objectRelationDal.InsertCoObjectRelation(CoObjectDirection.Default, coObjectA.Value, coObjectATypeId, CrmBizObjectType.Interunit, newInfo.TypeID, 0, "", coObjectOP);
                    }

                    //添加索引生成任务。
                    new BehindTaskManager().Add(new BehindTaskInfo
                    {
                        CreatorTypeID = CurrentUserInfo.TypeID,
                        TaskType = BehindTaskType.CreateSearchIndex,
                        TaskState = BehindTaskStateType.Wait,
                        CobjectTypeId = newInfo.TypeID,
                        ErrorCount = 0
                    });
                }

                // On failed validation nothing is written and the result carries the matching
                // existing records. Callers must check ValidatePass rather than assume a record
                // now exists.
                return validateInfo;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Res.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 批量新建客户列表
        /// </summary>
        /// <param name="bacthInfo"></param>
        /// <returns></returns>
        public object BatchCreateInterunit(InterunitBacthInputInfo bacthInfo)
        {
            try
            {

                // Leaf rules are checked once for the whole batch, because every item is placed
                // under the batch's StyleTypeId and DepartmentTypeId.
                CustomerConfigInfo configInfo = ConfigBuilder.Create<CustomerConfigInfo>(true);
                if (!configInfo.AllowCreateInLeafStyle
                    && new TreeCommonManager(TreeType.Style).HasChildren(bacthInfo.StyleTypeId, 1))
                {
                    throw new BusinessException(Res.CustomerManage.CUSTOMER_DENYCREATEINLEAFSTYLE);
                }
                if (!configInfo.AllowCreateInLeafDepartment
                    && new TreeCommonManager(TreeType.Department).HasChildren(bacthInfo.DepartmentTypeId, 1))
                {
                    throw new BusinessException(Res.CustomerManage.CUSTOMER_DENYCREATEINLEAFDEPT);
                }

                // Every item is validated before anything is inserted. The first failing item
                // stops the method and returns an anonymous object with validate set to 0 and that
                // item's result, so a batch with any failing item inserts nothing.
                foreach (var item in bacthInfo.Items)
                {
                    // The probe model carries only the template id, name, telephone and the two
                    // link men's mobile numbers. A missing LinkMan1 or LinkMan2 gives an empty
                    // mobile number, and the other compared fields stay unset because
                    // InitInterunitInfo is not applied here.
                    InterunitValidateResult result = GetValidateInfo(
                        new InterunitInfo
                        {
                            UsetempletID = bacthInfo.TemplateId,
                            Name = item.Name,
                            Telephone = item.Telephone,
                            MobilePhone = item.LinkMan1 != null ? item.LinkMan1.Mobilephone : string.Empty,
                            MobilePhone2 = item.LinkMan2 != null ? item.LinkMan2.Mobilephone : string.Empty
                        });
                    if (!result.ValidatePass)
                    {
                        return new { validate = 0, result = result };
                    }
                }

                int validate;

                // The DAL performs the insert and returns rows carrying Name, Description, TypeID
                // and an IsFailed code. It also sets validate, which is handed back to the caller
                // unchanged.
                DataTable dt = DAL.BatchInsertInterunit(bacthInfo, out validate);

                List<object> error = new List<object>();

                List<string> normal = new List<string>();
                List<string> uncomplete = new List<string>();

                foreach (DataRow item in dt.Rows)
                {
                    // IsFailed 1 puts the TypeID in normal and 2 puts it in uncomplete; any other
                    // code is reported back with its Name and Description. For example, codes 1, 2
                    // and 0 give one search-index entry, one UncompleteBatchInterunit entry and
                    // one error item.
                    if (Convert.ToInt32(item["IsFailed"]) != 1 && Convert.ToInt32(item["IsFailed"]) != 2)
                    {
                        error.Add(new { Name = item["Name"].ToString(), Description = item["Description"].ToString() });
                        continue;
                    }
                    else
                    {
                        int temp = Convert.ToInt32(item["IsFailed"]);
                        if (temp == 1)
                        {
                            normal.Add(item["TypeID"].ToString());
                        }
                        else if (temp == 2)
                        {
                            uncomplete.Add(item["TypeID"].ToString());
                        }
                    }
                }

                // Index tasks for all normal rows are queued in one AddBatch call. The shared
                // template has an empty CobjectTypeId, and the TypeIDs travel in the list; nothing
                // is queued when the list is empty.
                if (normal.Count > 0)
                {
                    new BehindTaskManager().AddBatch(new BehindTaskInfo
                    {
                        CreatorTypeID = CurrentUserInfo.TypeID,
                        TaskType = BehindTaskType.CreateSearchIndex,
                        TaskState = BehindTaskStateType.Wait,
                        CobjectTypeId = "",
                        ErrorCount = 0
                    }, normal);
                }

                // Rows with code 2 are queued the same way but as UncompleteBatchInterunit tasks,
                // so their later processing is left to the background task runner.
                if (uncomplete.Count > 0)
                {
                    new BehindTaskManager().AddBatch(new BehindTaskInfo
                    {
                        CreatorTypeID = CurrentUserInfo.TypeID,
                        TaskType = BehindTaskType.UncompleteBatchInterunit,
                        TaskState = BehindTaskStateType.Wait,
                        CobjectTypeId = "",
                        ErrorCount = 0
                    }, uncomplete);
                }

                // This success shape differs from the early validation failure: it has validate
                // and error instead of result. Callers must tell the two apart by their members.
                return new { validate = validate, error = error };

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Res.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 修改Interunit对象
        /// </summary>
        /// <param name="newInfo">InterunitInfo对象</param>
        /// <returns></returns>
        public InterunitValidateResult EditInterunit(InterunitInfo newInfo)
        {
            try
            {
                // Edits use the same normalization as creation, so the model passed to
                // UpdateInterunit always carries empty Department1-4 values and zero Range and Dbl
                // values. Blank optional text becomes an empty string.
                InitInterunitInfo(newInfo);

                //如果配置选项中不允许在叶子部门或叶子类别下创建客户，检查创建到的节点是否为叶子节点。
                CustomerConfigInfo configInfo = ConfigBuilder.Create<CustomerConfigInfo>(true);
                // The leaf rules are rechecked on edit, so moving a record into a Style or
                // Department node with children is refused under the same settings as creation.
                if (!configInfo.AllowCreateInLeafStyle
                    && new TreeCommonManager(TreeType.Style).HasChildren(newInfo.Style, 1))
                {
                    throw new BusinessException(Res.CustomerManage.CUSTOMER_DENYCREATEINLEAFSTYLE);
                }
                if (!configInfo.AllowCreateInLeafDepartment
                    && new TreeCommonManager(TreeType.Department).HasChildren(newInfo.Department, 1))
                {
                    throw new BusinessException(Res.CustomerManage.CUSTOMER_DENYCREATEINLEAFDEPT);
                }

                //验证编辑之后的客户信息
                InterunitValidateResult validateInfo = GetValidateInfo(newInfo);
                //如果验证通过则执行修改客户
                if (validateInfo.ValidatePass)
                {
                    // Return codes are read exactly as in CreateInterunit, including the
                    // create-failure message for any non-zero code other than -101 and -102.
                    int createResult = DAL.UpdateInterunit(newInfo);
                    if (createResult != 0)
                    {
                        switch (createResult)
                        {
                            case -101:
                                throw new BusinessException(Res.CustomerManage.CUSTOMER_SERIALNUMBER_EXIST);
                            case -102:
                                throw new BusinessException(Res.CustomerManage.CUSTOMER_NAME_EXIST);
                            default:
                                throw new BusinessException(Res.CustomerManage.CUSTOMER_CREATEFAIL);
                        }
                    }

                    // This call runs after every successful update, even when Telephone is empty,
                    // and always before the loop that adds the current numbers. That order must be
                    // kept.
                    DAL.InsertInterunitPhoneNo(string.Empty, newInfo.TypeID, string.Empty, -1);

                    if (!string.IsNullOrWhiteSpace(newInfo.Telephone))
                    {
                        string[] telephones = newInfo.Telephone.Split(',', '，', ';', '；');
                        foreach (var item in telephones)
                        {
                            // Dashes, parentheses and spaces are removed before checking and
                            // storing. For example, "(0755) 123-4567" becomes "07551234567", so
                            // the stored number and the format check both see only the remaining
                            // characters.
                            string telephone = item.Replace("-", "").Replace("(", "").Replace(")", "").Replace(" ", "");
                            if (DataFormatValidate.IsMobileNo(telephone) || DataFormatValidate.IsPhoneNo(telephone))
                            {
                                DAL.InsertInterunitPhoneNo(telephone, newInfo.TypeID, string.Empty, 0);
                            }
                        }
                    }

                    FormValueManager formValueManager = new FormValueManager();
                    // Template-defined values are written after the main update for the same
                    // TypeID. A failure here leaves the main update already done.
                    formValueManager.SetValue(FormFieldType.Interunit, newInfo.UsetempletID.Value, newInfo.TypeID, FormDataType.Grid, newInfo.DynamicPropertys);

                    // The edit is logged with a description read back from the stored row after
                    // the update, so it shows the new values.
                    LogInfoManager.Singleton.AddLog(LogAction.Edit, CrmBizObjectType.Interunit, GetLogDescriptionByDel(newInfo.TypeID, newInfo.Style));

                    //添加索引生成任务。
                    new BehindTaskManager().Add(new BehindTaskInfo
                    {
                        CreatorTypeID = CurrentUserInfo.TypeID,
                        TaskType = BehindTaskType.CreateSearchIndex,
                        TaskState = BehindTaskStateType.Wait,
                        CobjectTypeId = newInfo.TypeID,
                        ErrorCount = 0
                    });
                }

                // As in creation, a failed validation returns the matches without writing
                // anything, and the caller decides what to show.
                return validateInfo;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Res.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 合并客户
        /// </summary>
        /// <param name="settingXML"></param>
        public void MargeInterunit(string settingXML)
        {
            // The DAL performs the merge described by settingXML and reports two ids: the record
            // removed and the one that absorbed it. This method has no try/catch, so DAL
            // exceptions reach the caller unwrapped and unlogged.
            string delTypeId, margedTypeId;
            DAL.MargeInterunit(settingXML, out delTypeId, out margedTypeId);
            // The removed record's index entry is taken out immediately; a blank id skips this
            // step.
            if (!string.IsNullOrWhiteSpace(delTypeId))
            {
                new FullIndexManager().Remove(CrmBizObjectType.Interunit, delTypeId);
            }
            // The surviving record is only queued for re-indexing, so search results can show its
            // old content until the background task runs.
            if (!string.IsNullOrWhiteSpace(margedTypeId))
            {
                new BehindTaskManager().Add(new BehindTaskInfo
                {
                    CreatorTypeID = CurrentUserInfo.TypeID,
                    TaskType = BehindTaskType.CreateSearchIndex,
                    TaskState = BehindTaskStateType.Wait,
                    CobjectTypeId = margedTypeId,
                    ErrorCount = 0
                });
            }
        }

        /// <summary>
        /// 合并数据预览
        /// </summary>
        /// <param name="settingXML"></param>
        /// <returns></returns>
        public DataSet ViewMargeInterunit(string settingXML)
        {
            // Preview takes the same settings XML as MargeInterunit, but no index or task step
            // follows it here.
            return DAL.ViewMargeInterunit(settingXML);
        }
        /// <summary>
        /// 修改客户类别
        /// </summary>
        public void ChangeInterunitStyle(string newStyle, List<string> interunitTypeIDLst, out List<string> cantEditNames)
        {
            // cantEditNames is an out parameter and must be assigned on every path. With an empty
            // input list, no rights check and no update run.
            if (interunitTypeIDLst.Count > 0)
            {
                RightManager rightManager = new RightManager();
                // The list is narrowed to the records the current user may edit, and the names of
                // the others come back through cantEditNames. UPdateInterunitStyle is then called
                // with the narrowed list even if it has become empty.
                interunitTypeIDLst = rightManager.GetHasEditRightObjects(CrmBizObjectType.Interunit, interunitTypeIDLst, out cantEditNames);
                DAL.UPdateInterunitStyle(newStyle, interunitTypeIDLst);
            }
            else
            {
                cantEditNames = new List<string>();
            }
        }


        /// <summary>
        /// Moves records to the recycle bin after a remove-rights check and returns, through
        /// cantRemoveNames, the names of records the user may not remove.
        /// </summary>
        public void MarkRemove(List<string> typeIds, out List<string> cantRemoveNames)
        {
            if (typeIds.Count > 0)
            {
                //验证权限
                RightManager rightManager = new RightManager();
                // The rights check replaces typeIds with the removable subset. The flag update and
                // the log entry below run only when at least one id remains.
                typeIds = rightManager.GetHasRemoveRightObjects(CrmBizObjectType.Interunit, typeIds, out cantRemoveNames);
                if (typeIds.Count > 0)
                {
                    //标记到回收站
                    DAL.Delete(InterunitDelFlagType.MarkDel, typeIds);
                    // Names are looked up after the MarkDel flag update and joined with commas by
                    // GetInterunitNamesByTypeIds, then appended after the log separator.
                    LogInfoManager.Singleton.AddLog(LogAction.MarkDelete, CrmBizObjectType.Interunit, "将以下客户标记为删除" + LogInfoManager.Singleton.Seg + GetInterunitNamesByTypeIds(typeIds));
                }
            }
            else
            {
                cantRemoveNames = new List<string>();
            }
        }

        /// <summary>
        /// A paged query whose total count is read from the RecordCount column of the first row. An
        /// empty page returns an empty list and leaves TotalCount unset. The (int) cast unboxes, so
        /// that column must arrive as a 32-bit integer or an InvalidCastException is wrapped below.
        /// </summary>
        public ListAndTotalCount<InterunitInfo> GetCoInterunitList(InterunitSearchFilter filter, int pageIndex, int pageSize, string sortStr)
        {
            try
            {
                DataTable dt = DAL.SelectCoInterunitList(filter, pageIndex, pageSize, sortStr);
                ListAndTotalCount<InterunitInfo> Res = new ListAndTotalCount<InterunitInfo>();
                Res.List = new List<InterunitInfo>();
                if (dt.Rows.Count > 0)
                {
                    Res.TotalCount = (int)dt.Rows[0]["RecordCount"];
                    foreach (DataRow dr in dt.Rows)
                    {
                        Res.List.Add(new InterunitInfo(dr));
                    }
                }
                return Res;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Res.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Same paging pattern as GetCoInterunitList, driven by the merge filter: total from the
        /// first row's RecordCount, one InterunitInfo per row.
        /// </summary>
        public ListAndTotalCount<InterunitInfo> GetMargeInterunitList(InterunitMergeFilter filter, int pageIndex, int pageSize, string sortStr)
        {
            try
            {
                DataTable dt = DAL.SelectMargeInterunitList(filter, pageIndex, pageSize, sortStr);
                ListAndTotalCount<InterunitInfo> Res = new ListAndTotalCount<InterunitInfo>();
                Res.List = new List<InterunitInfo>();
                if (dt.Rows.Count > 0)
                {
                    Res.TotalCount = (int)dt.Rows[0]["RecordCount"];
                    foreach (DataRow dr in dt.Rows)
                    {
                        Res.List.Add(new InterunitInfo(dr));
                    }
                }
                return Res;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Res.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 得到客户列表记录
        /// </summary>
        public ListAndTotalCount<InterunitInfo> GetInterunitList(InterunitSearchFilter filter, int pageIndex, int pageSize, string sortStr, int returnAll = 0)
        {
            try
            {
                // returnAll is forwarded to the DAL. GetAllExportData calls this overload with 1
                // and an empty sort string.
                DataTable dt = DAL.SelectInterunitList(filter, pageIndex, pageSize, sortStr, returnAll);
                ListAndTotalCount<InterunitInfo> Res = new ListAndTotalCount<InterunitInfo>();
                Res.List = new List<InterunitInfo>();
                if (dt.Rows.Count > 0)
                {
                    Res.TotalCount = (int)dt.Rows[0]["RecordCount"];
                    FormValueManager formValueManager = new FormValueManager();
                    foreach (DataRow dr in dt.Rows)
                    {
                        InterunitInfo interunitInfo = new InterunitInfo(dr);
                        Res.List.Add(interunitInfo);
                    }
                }
                return Res;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Res.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 得到客户列表记录
        /// </summary>
        public ListAndTotalCount<InterunitInfo> GetInterunitList(InterunitQuickQueryFilter filter, int pageIndex, int pageSize, string sortStr)
        {
            try
            {
                // Quick-query overload with the same mapping as the search-filter version but
                // without a returnAll argument.
                DataTable dt = DAL.SelectInterunitList(filter, pageIndex, pageSize, sortStr);
                ListAndTotalCount<InterunitInfo> Res = new ListAndTotalCount<InterunitInfo>();
                Res.List = new List<InterunitInfo>();
                if (dt.Rows.Count > 0)
                {
                    Res.TotalCount = (int)dt.Rows[0]["RecordCount"];
                    foreach (DataRow dr in dt.Rows)
                    {
                        Res.List.Add(new InterunitInfo(dr));
                    }
                }
                return Res;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Res.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        
        /// <summary>
        /// 得到客户Key列表记录
        /// </summary>
        public ListAndTotalCount<InterunitKeyInfo> GetInterunitKeyList(InterunitKeyQueryFilter filter, int pageIndex, int pageSize)
        {
            try
            {
                int count;
                // The total comes from the DAL's out parameter here rather than from a RecordCount
                // column, and it is copied only when the page has rows.
                DataTable dt = DAL.SelectInterunitKey(filter, pageIndex, pageSize, out count);
                ListAndTotalCount<InterunitKeyInfo> Res = new ListAndTotalCount<InterunitKeyInfo>();
                Res.List = new List<InterunitKeyInfo>();
                if (dt.Rows.Count > 0)
                {
                    RightManager rightManager = new RightManager();
                    Res.TotalCount = count;
                    foreach (DataRow dr in dt.Rows)
                    {
                        InterunitKeyInfo keyInfo = new InterunitKeyInfo(dr);
                        // Rights are checked row by row, so a page of N keys makes N list-view
                        // checks. A detail-view check for the link man is added only when
                        // LinkTypeID is non-blank; otherwise HasLinkmanViewRight keeps its initial
                        // value.
                        keyInfo.HasInterunitViewRight = rightManager.HasViewRight(CrmBizObjectType.Interunit, RightModuleViewType.List, keyInfo.TypeID);
                        if (!string.IsNullOrWhiteSpace(keyInfo.LinkTypeID))
                        {
                            keyInfo.HasLinkmanViewRight = rightManager.HasViewRight(CrmBizObjectType.Linkman, RightModuleViewType.Detail, keyInfo.LinkTypeID);
                        }
                        Res.List.Add(keyInfo);
                    }
                }
                return Res;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Res.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取名称匹配的同类型客户列表
        /// </summary>
        /// <param name="name">名称</param>
        /// <returns></returns>
        public List<InterunitInfo> GetNameMatchInterunits(string name)
        {
            try
            {
                // Matching runs only for a non-blank name while InterunitAutoCheck is greater than
                // zero. Otherwise an empty list comes back, so callers cannot tell a disabled
                // check from a check with no matches.
                if (!string.IsNullOrWhiteSpace(name) && ConfigBuilder.Create<CustomerConfigInfo>(true).InterunitAutoCheck > 0)
                {
                    var dt = DAL.SelectNameMatchInterunits(name);
                    return (from DataRow row in dt.Rows select new InterunitInfo(row)).ToList();
                }
                return new List<InterunitInfo>();
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Res.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 得到客户列表记录
        /// </summary>
        public ListAndTotalCount<InterunitInfo> GetDetetedInterunitList(InterunitSearchFilter filter, int pageIndex, int pageSize, string sortStr, int returnAll)
        {
            try
            {
                // Recycle-bin listing with the same paging and RecordCount handling as the other
                // list methods. GetAllExportData uses it when isDelete is set.
                DataTable dt = DAL.SelectDetetedInterunitList(filter, pageIndex, pageSize, sortStr, returnAll);
                ListAndTotalCount<InterunitInfo> Res = new ListAndTotalCount<InterunitInfo>();
                Res.List = new List<InterunitInfo>();
                if (dt.Rows.Count > 0)
                {
                    Res.TotalCount = (int)dt.Rows[0]["RecordCount"];
                    foreach (DataRow dr in dt.Rows)
                    {
                        Res.List.Add(new InterunitInfo(dr));
                    }
                }
                return Res;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Res.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 得到客户列表记录
        /// </summary>
        public ListAndTotalCount<InterunitInfo> GetInterunitCommonList(InterunitSearchFilter filter, int pageIndex, int pageSize, string sortfield, int returnAll)
        {
            try
            {
                // Common list query. It is also used by GetInterunitTransferTypeIDS and by
                // GetAllExportData when neither isCustomerList nor isDelete is set.
                DataTable dt = DAL.SelectInterunitCommonList(filter, pageIndex, pageSize, sortfield, returnAll);
                ListAndTotalCount<InterunitInfo> Res = new ListAndTotalCount<InterunitInfo>();
                Res.List = new List<InterunitInfo>();
                if (dt.Rows.Count > 0)
                {
                    Res.TotalCount = (int)dt.Rows[0]["RecordCount"];
                    foreach (DataRow dr in dt.Rows)
                    {
                        Res.List.Add(new InterunitInfo(dr));
                    }
                }
                return Res;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Res.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 得到批量转移客户的对象的TypeID集合(用逗号分隔)
        /// </summary>
        /// <returns></returns>
        public string GetInterunitTransferTypeIDS(InterunitSearchFilter filter, int pageIndex, int pageSize, string sortfield)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // Reuses the common list query with returnAll fixed at 1 and keeps only each row's
                // typeid.
                DataTable dt = DAL.SelectInterunitCommonList(filter, pageIndex, pageSize, sortfield, 1);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        // A comma is written before every id except the first, so rows A, B and C
                        // give "A,B,C" and no rows give an empty string.
                        if (sb.Length > 0)
                        {
                            sb.Append(",");
                            sb.Append(dr["typeid"].ToString());
                        }
                        else
                        {
                            sb.Append(dr["typeid"].ToString());
                        }
                    }
                }
                return sb.ToString();
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Res.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 客户显示设置
        /// </summary>
        /// <param name="styleTypeId"></param>
        /// <param name="colName"></param>
        /// <param name="checkeRight">判断权限</param>
        /// <returns></returns>
        public List<InterunitDetailObjectType> GetDetailSetting(string styleTypeId, string colName, bool checkeRight = true)
        {
            try
            {
                List<InterunitDetailObjectType> res = new List<InterunitDetailObjectType>();
                // checkeRight is passed to the DAL, so any rights filtering happens there.
                DataTable dt = DAL.SelectDetailSetting(styleTypeId, colName, checkeRight);
                foreach (DataRow dr in dt.Rows)
                {
                    // Each object value is converted to int and cast to InterunitDetailObjectType.
                    // An enum cast accepts any int, so values without a named member pass through
                    // unchanged.
                    res.Add((InterunitDetailObjectType)Convert.ToInt32(dr["object"]));
                }
                return res;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Res.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Reads the list setting for a style and casts the DAL's value straight to
        /// InterunitListCoObjectType, with no range check in this method.
        /// </summary>
        public InterunitListCoObjectType GetListSetting(string styleTypeId)
        {
            try
            {
                return (InterunitListCoObjectType)DAL.SelectListSetting(styleTypeId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Res.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 设置显示详细
        /// </summary>
        /// <param name="styleTypeId"></param>
        /// <param name="leftObjects"></param>
        /// <param name="rightObjects"></param>
        public void ChangeDetailSetting(string styleTypeId, InterunitDetailObjectType[] leftObjects, InterunitDetailObjectType[] rightObjects, InterunitListCoObjectType listObjectFlag)
        {
            // The left and right arrays and the list flag go to the DAL exactly as given, with no
            // normalization and no exception wrapping.
            DAL.UpdateDetailSetting(styleTypeId, leftObjects, rightObjects, listObjectFlag);

        }
        /// <summary>
        /// 客户统计表归属调整
        /// </summary>
        public void InterunitChange(string interunitTypeId)
        {
            try
            {
                // A single DAL call for the given id, with exceptions handled by the usual
                // rethrow-or-wrap pattern.
                DAL.InterunitChange(interunitTypeId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Res.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// Maps every row of the DAL table to a ConstDefineCustomSettingInfo, in table order.
        /// </summary>
        public List<ConstDefineCustomSettingInfo> GetLinkManCustomerFieldList()
        {
            try
            {
                List<ConstDefineCustomSettingInfo> list = new List<ConstDefineCustomSettingInfo>();
                DataTable dt = DAL.SelectLinkManCustomerFieldList();
                foreach (DataRow dr in dt.Rows)
                {
                    list.Add(new ConstDefineCustomSettingInfo(dr));
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Res.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 得到查询数据
        /// </summary>
        /// <returns></returns>
        /// <param name="templateId">模板编号</param>
        public List<ConstDefineCustomSettingInfo> GetKeyWordsColumnList(int templateId = 1)
        {
            try
            {
                List<ConstDefineCustomSettingInfo> list = new List<ConstDefineCustomSettingInfo>();
                // templateId defaults to 1 when the caller omits it, and the rows are mapped in
                // the order the DAL returns them.
                DataTable dt = DAL.SelectKeyWordsColumnList(templateId);
                foreach (DataRow dr in dt.Rows)
                {
                    list.Add(new ConstDefineCustomSettingInfo(dr));
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Res.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 得到高级查询字段列表
        /// </summary>
        /// <param name="template">模板编号</param>
        /// <returns></returns>
        public List<AdvancedFieldQueryInfo> GetAdvancedFieldList(int template)
        {
            try
            {
                List<AdvancedFieldQueryInfo> list = new List<AdvancedFieldQueryInfo>();
                // The DataSet is expected to hold two tables. Rows in the first are typed by
                // TagObjectName below; rows in the second are typed from their ShowType column.
                DataSet ds = DAL.SelectAdvancedFieldList(template);
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    AdvancedFieldQueryInfo afInfo = new AdvancedFieldQueryInfo();
                    // Names not listed here leave DataType unassigned. For example,
                    // TAG_INTERUNIT_EXPANFIELD1 maps to Int, TAG_INTERUNIT_CREATEDATE to Date and
                    // TAG_INTERUNIT_NAME to String.
                    switch (dr["TagObjectName"].ToString())
                    {
                        case "TAG_INTERUNIT_SERIALNUMBER":
                            afInfo.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_INTERUNIT_NAME":
                            afInfo.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_INTERUNIT_TELEPHONE":
                            afInfo.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_INTERUNIT_FAX":
                            afInfo.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_INTERUNIT_EMAIL":
                            afInfo.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_INTERUNIT_FIELD1":
                            afInfo.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_INTERUNIT_FIELD2":
                            afInfo.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_INTERUNIT_FIELD3":
                            afInfo.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_INTERUNIT_FIELD4":
                            afInfo.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_INTERUNIT_FIELD5":
                            afInfo.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_INTERUNIT_FIELD6":
                            afInfo.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_INTERUNIT_DESCRIPTION":
                            afInfo.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_INTERUNIT_EXPANFIELD1":
                            afInfo.DataType = FieldAbstractDataType.Int;
                            break;
                        case "TAG_INTERUNIT_EXPANFIELD2":
                            afInfo.DataType = FieldAbstractDataType.Int;
                            break;
                        case "TAG_INTERUNIT_EXPANFIELD3":
                            afInfo.DataType = FieldAbstractDataType.Int;
                            break;
                        case "TAG_INTERUNIT_CLASSIFICATION1":
                            afInfo.DataType = FieldAbstractDataType.Int;
                            break;
                        case "TAG_INTERUNIT_CLASSIFICATION2":
                            afInfo.DataType = FieldAbstractDataType.Int;
                            break;
                        case "TAG_INTERUNIT_CLASSIFICATION3":
                            afInfo.DataType = FieldAbstractDataType.Int;
                            break;
                        case "TAG_INTERUNIT_CLASSIFICATION4":
                            afInfo.DataType = FieldAbstractDataType.Int;
                            break;
                        case "TAG_INTERUNIT_CLASSIFICATION4_DESCRIPTION":
                            afInfo.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_INTERUNIT_CREATEDATE":
                            afInfo.DataType = FieldAbstractDataType.Date;
                            break;
                        case "TAG_INTERUNIT_MODIFYDATE":
                            afInfo.DataType = FieldAbstractDataType.Date;
                            break;
                        case "TAG_INTERUNIT_DEPARTMENT":
                            afInfo.DataType = FieldAbstractDataType.String;
                            break;
                    }
                    afInfo.DisplayName = dr["TagObjectValue"].ToString();
                    afInfo.TagObjectName = dr["TagObjectName"].ToString();
                    afInfo.FieldName = dr["CoTableField"].ToString(); ;
                    // Convert.ToBoolean throws on DBNull, so isSysData must be filled for every
                    // row or the whole call fails with a ProgramException.
                    afInfo.IsSyaData = Convert.ToBoolean(dr["isSysData"]);
                    list.Add(afInfo);
                }
                // A creator-name field is added in code, not read from the database. It sits after
                // every first-table field and before every second-table field.
                list.Add(new AdvancedFieldQueryInfo()
                {
                    DataType = FieldAbstractDataType.String,
                    DisplayName = "创建人",
                    FieldName = "CreatorName",
                    IsSyaData = true,
                    TagObjectName = "TAG_INTERUNIT_CREATORNAME"
                });

                foreach (DataRow dr in ds.Tables[1].Rows)
                {
                    list.Add(new AdvancedFieldQueryInfo()
                    {
                        DataType = TemplateFieldManager.GetDataTypeByFormFieldType((FormFieldShowType)Convert.ToInt32(dr["ShowType"])),
                        DisplayName = dr["TagObjectValue"].ToString(),
                        TagObjectName = dr["TagObjectName"].ToString(),
                        FieldName = dr["CoTableField"].ToString(),
                        IsSyaData = Convert.ToBoolean(dr["isSysData"])
                    });
                }

                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Res.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 从回收站恢复
        /// </summary>
        public void RestoreInterunit(string typeId)
        {
            // Only the DAL restore runs here; no index task or log entry follows it in this
            // method.
            DAL.RestoreInterunit(typeId);
        }
        /// <summary>
        /// 删除客户资料
        /// </summary>
        /// <param name="typeId"></param>
        public void RemoveInterunit(string typeId)
        {
            // A blank id makes the call a no-op. The log entry is written before the delete so
            // that GetLogDescriptionByDel reads the row ahead of the Removed flag update.
            if (!string.IsNullOrWhiteSpace(typeId))
            {
                DataRow dr = DAL.SelectInterunitInfo(typeId);
                // The style is read from the same row and passed on with the id to
                // GetLogDescriptionByDel.
                string styletypeid = dr["style"].ToString();
                LogInfoManager.Singleton.AddLog(LogAction.DelData, CrmBizObjectType.Interunit, GetLogDescriptionByDel(typeId, styletypeid));
                DAL.Delete(InterunitDelFlagType.Removed, new List<string>() { typeId });
                // After the Removed flag update the index entry is dropped at once rather than
                // through a background task.
                new FullIndexManager().Remove(CrmBizObjectType.Interunit, typeId);
            }
        }
        /// <summary>
        /// 清空回收站中的客户。
        /// </summary>
        public void ClearRecover()
        {
            List<string> removedTypeIds;
            // The DAL reports which ids it cleared. A null or empty list skips the index call;
            // otherwise all of them are removed from the index in one call.
            DAL.ClearRecover(out removedTypeIds);
            if (removedTypeIds != null && removedTypeIds.Count > 0)
            {
                new FullIndexManager().Remove(CrmBizObjectType.Interunit, removedTypeIds);
            }
        }

        /// <summary>
        /// Pass-through to the DAL with no rights check, logging or exception wrapping; the same
        /// holds for the two methods below.
        /// </summary>
        public void AuditInterunit(List<string> typeIds)
        {
            DAL.AuditInterunit(typeIds);
        }

        public void CancelAuditInterunit(List<string> typeIds)
        {
            DAL.CancelAuditInterunit(typeIds);
        }

        public bool NeedAudit(string styleTypeid)
        {
            return DAL.NeedAudit(styleTypeid);
        }

        /// <summary>
        /// 初始化客户信息
        /// </summary>
        /// <param name="newInfo"></param>
        private void InitInterunitInfo(InterunitInfo newInfo)
        {
            // A blank Department falls back to the current user's department. Department1-4, every
            // Range value and Dbl1-4 are then reset unconditionally, so anything the caller set
            // there is discarded.
            newInfo.Department = string.IsNullOrWhiteSpace(newInfo.Department) ? CurrentUserInfo.DepartmentTypeId : newInfo.Department;
            newInfo.Department1 = string.Empty;
            newInfo.Department2 = string.Empty;
            newInfo.Department3 = string.Empty;
            newInfo.Department4 = string.Empty;
            newInfo.DepartmentRange = 0;
            newInfo.Department1Range = 0;
            newInfo.Department2Range = 0;
            newInfo.Department3Range = 0;
            newInfo.Department4Range = 0;
            newInfo.Dbl1 = 0;
            newInfo.Dbl2 = 0;
            newInfo.Dbl3 = 0;
            newInfo.Dbl4 = 0;
            // Null classifications become 0. Values that are already set, including 0, are kept.
            newInfo.Classification1 = newInfo.Classification1.HasValue ? newInfo.Classification1 : 0;
            newInfo.Classification2 = newInfo.Classification2.HasValue ? newInfo.Classification2 : 0;
            newInfo.Classification3 = newInfo.Classification3.HasValue ? newInfo.Classification3 : 0;
            newInfo.Classification4 = newInfo.Classification4.HasValue ? newInfo.Classification4 : 0;
            newInfo.Classification5 = newInfo.Classification5.HasValue ? newInfo.Classification5 : 0;

            // Description is tested with IsNullOrEmpty, so a whitespace-only description is kept.
            // Field1-35 use IsNullOrWhiteSpace, so "  " stays in Description but becomes an empty
            // string in Field1.
            newInfo.Description = string.IsNullOrEmpty(newInfo.Description) ? string.Empty : newInfo.Description;
            // A blank or whitespace-only Classification4Name_DESCRIPTION becomes an empty string,
            // so the DAL never receives null for it.
            newInfo.Classification4Name_DESCRIPTION = !string.IsNullOrWhiteSpace(newInfo.Classification4Name_DESCRIPTION) ? newInfo.Classification4Name_DESCRIPTION : string.Empty;
            newInfo.Field1 = string.IsNullOrWhiteSpace(newInfo.Field1) ? string.Empty : newInfo.Field1;
            newInfo.Field2 = string.IsNullOrWhiteSpace(newInfo.Field2) ? string.Empty : newInfo.Field2;
            newInfo.Field3 = string.IsNullOrWhiteSpace(newInfo.Field3) ? string.Empty : newInfo.Field3;
            newInfo.Field4 = string.IsNullOrWhiteSpace(newInfo.Field4) ? string.Empty : newInfo.Field4;
            newInfo.Field5 = string.IsNullOrWhiteSpace(newInfo.Field5) ? string.Empty : newInfo.Field5;
            newInfo.Field6 = string.IsNullOrWhiteSpace(newInfo.Field6) ? string.Empty : newInfo.Field6;
            newInfo.Field7 = string.IsNullOrWhiteSpace(newInfo.Field7) ? string.Empty : newInfo.Field7;
            newInfo.Field8 = string.IsNullOrWhiteSpace(newInfo.Field8) ? string.Empty : newInfo.Field8;
            newInfo.Field9 = string.IsNullOrWhiteSpace(newInfo.Field9) ? string.Empty : newInfo.Field9;
            newInfo.Field10 = string.IsNullOrWhiteSpace(newInfo.Field10) ? string.Empty : newInfo.Field10;
            newInfo.Field11 = string.IsNullOrWhiteSpace(newInfo.Field11) ? string.Empty : newInfo.Field11;
            newInfo.Field12 = string.IsNullOrWhiteSpace(newInfo.Field12) ? string.Empty : newInfo.Field12;
            newInfo.Field13 = string.IsNullOrWhiteSpace(newInfo.Field13) ? string.Empty : newInfo.Field13;
            newInfo.Field14 = string.IsNullOrWhiteSpace(newInfo.Field14) ? string.Empty : newInfo.Field14;
            newInfo.Field15 = string.IsNullOrWhiteSpace(newInfo.Field15) ? string.Empty : newInfo.Field15;
            newInfo.Field16 = string.IsNullOrWhiteSpace(newInfo.Field16) ? string.Empty : newInfo.Field16;
            newInfo.Field17 = string.IsNullOrWhiteSpace(newInfo.Field17) ? string.Empty : newInfo.Field17;
            newInfo.Field18 = string.IsNullOrWhiteSpace(newInfo.Field18) ? string.Empty : newInfo.Field18;
            newInfo.Field19 = string.IsNullOrWhiteSpace(newInfo.Field19) ? string.Empty : newInfo.Field19;
            newInfo.Field20 = string.IsNullOrWhiteSpace(newInfo.Field20) ? string.Empty : newInfo.Field20;
            newInfo.Field21 = string.IsNullOrWhiteSpace(newInfo.Field21) ? string.Empty : newInfo.Field21;
            newInfo.Field22 = string.IsNullOrWhiteSpace(newInfo.Field22) ? string.Empty : newInfo.Field22;
            newInfo.Field23 = string.IsNullOrWhiteSpace(newInfo.Field23) ? string.Empty : newInfo.Field23;
            newInfo.Field24 = string.IsNullOrWhiteSpace(newInfo.Field24) ? string.Empty : newInfo.Field24;
            newInfo.Field25 = string.IsNullOrWhiteSpace(newInfo.Field25) ? string.Empty : newInfo.Field25;
            newInfo.Field26 = string.IsNullOrWhiteSpace(newInfo.Field26) ? string.Empty : newInfo.Field26;
            newInfo.Field27 = string.IsNullOrWhiteSpace(newInfo.Field27) ? string.Empty : newInfo.Field27;
            newInfo.Field28 = string.IsNullOrWhiteSpace(newInfo.Field28) ? string.Empty : newInfo.Field28;
            newInfo.Field29 = string.IsNullOrWhiteSpace(newInfo.Field29) ? string.Empty : newInfo.Field29;
            newInfo.Field30 = string.IsNullOrWhiteSpace(newInfo.Field30) ? string.Empty : newInfo.Field30;
            newInfo.Field31 = string.IsNullOrWhiteSpace(newInfo.Field31) ? string.Empty : newInfo.Field31;
            newInfo.Field32 = string.IsNullOrWhiteSpace(newInfo.Field32) ? string.Empty : newInfo.Field32;
            newInfo.Field33 = string.IsNullOrWhiteSpace(newInfo.Field33) ? string.Empty : newInfo.Field33;
            newInfo.Field34 = string.IsNullOrWhiteSpace(newInfo.Field34) ? string.Empty : newInfo.Field34;
            newInfo.Field35 = string.IsNullOrWhiteSpace(newInfo.Field35) ? string.Empty : newInfo.Field35;
        }

        /// <summary>
        /// 获取客户创建信息验证结果
        /// </summary>
        /// <param name="model">客户信息</param>
        /// <returns></returns>
        private InterunitValidateResult GetValidateInfo(InterunitInfo model)
        {
            try
            {
                InterunitValidateResult result = new InterunitValidateResult();
                // The DAL compares the model with stored records and returns rows tagged with
                // CheckType. The tag is lower-cased, so "Name" and "NAME" both land in NameEauals.
                DataTable dt = DAL.SelectInterunitValidateInfo(model);
                foreach (DataRow dr in dt.Rows)
                {
                    var checkType = dr["CheckType"].ToString().ToLower();
                    // Rows with an unlisted CheckType are ignored. ValidatePass is never assigned
                    // in this method, so callers read whatever InterunitValidateResult reports
                    // after these lists are filled.
                    switch (checkType)
                    {
                        case "name":
                            result.NameEauals.Add(new InterunitEqualInfo(dr));
                            break;
                        case "namepy":
                            result.NamePyEauals.Add(new InterunitEqualInfo(dr));
                            break;
                        case "field1":
                            result.Field1Eauals.Add(new InterunitEqualInfo(dr));
                            break;
                        case "field2":
                            result.Field2Eauals.Add(new InterunitEqualInfo(dr));
                            break;
                        case "field3":
                            result.Field3Eauals.Add(new InterunitEqualInfo(dr));
                            break;
                        case "field4":
                            result.Field4Eauals.Add(new InterunitEqualInfo(dr));
                            break;
                        case "field5":
                            result.Field5Eauals.Add(new InterunitEqualInfo(dr));
                            break;
                        case "field6":
                            result.Field6Eauals.Add(new InterunitEqualInfo(dr));
                            break;
                        case "email":
                            result.EmailEauals.Add(new InterunitEqualInfo(dr));
                            break;
                        case "fax":
                            result.FaxEauals.Add(new InterunitEqualInfo(dr));
                            break;
                        case "telephone":
                            result.TelephoneEauals.Add(new InterunitEqualInfo(dr));
                            break;
                        case "mobilephone":
                            result.MobilePhoneEauals.Add(new InterunitEqualInfo(dr));
                            break;
                    }
                }
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Res.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 客户分享
        /// </summary>
        /// <param name="shareInfo"></param>
        public void ShareInterunit(InterunitShareInfo shareInfo)
        {
            try
            {
                // Null or whitespace values of the four ids and CoObject become empty strings. The
                // DAL therefore never receives null for these five fields.
                shareInfo.InterunitTypeID = string.IsNullOrWhiteSpace(shareInfo.InterunitTypeID) ? string.Empty : shareInfo.InterunitTypeID;
                shareInfo.PersonalTypeID = string.IsNullOrWhiteSpace(shareInfo.PersonalTypeID) ? string.Empty : shareInfo.PersonalTypeID;
                shareInfo.GroupTypeID = string.IsNullOrWhiteSpace(shareInfo.GroupTypeID) ? string.Empty : shareInfo.GroupTypeID;
                shareInfo.DepartmentTypeID = string.IsNullOrWhiteSpace(shareInfo.DepartmentTypeID) ? string.Empty : shareInfo.DepartmentTypeID;
                shareInfo.CoObject = string.IsNullOrWhiteSpace(shareInfo.CoObject) ? string.Empty : shareInfo.CoObject;
                DAL.ShareInterunit(shareInfo);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Res.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 得到分享信息
        /// </summary>
        /// <param name="interunitTypeID"></param>
        /// <returns></returns>
        public InterunitShareInfo GetInterunitShareInfo(string interunitTypeID)
        {
            try
            {
                // Only the first row the reader returns is used.
                IDataReader reader = DAL.SelectShareInterunitInfo(interunitTypeID);
                InterunitShareInfo info;
                if (reader.Read())
                {
                    info = new InterunitShareInfo
                    {
                        ShareStartDate = reader["shareStart"] != DBNull.Value ? Convert.ToDateTime(reader["shareStart"]) : (DateTime?)null,
                        ShareEndDate = reader["shareend"] != DBNull.Value ? Convert.ToDateTime(reader["shareend"]) : (DateTime?)null,
                        CoObject = reader["shareobject"].ToString(),
                        InterunitTypeID = reader["shareobjectTypeId"].ToString(),
                        InterunitName = reader["InterunitName"].ToString()
                    };
                }
                else
                {
                    // With no share row, a default window from now to one month ahead is returned.
                    // AddMonths clamps the day to the length of the target month.
                    info = new InterunitShareInfo { ShareStartDate = DateTime.Now, ShareEndDate = DateTime.Now.AddMonths(1) };
                }
                // Close and Dispose run before returning on the success path.
                reader.Close();
                reader.Dispose();
                return info;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Res.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 解除分享
        /// </summary>
        /// <param name="interunitIds"></param>
        public void ShareInterunitRemove(string interunitIds)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(interunitIds))
                {
                    string joinStr = ",";
                    // Empty segments are dropped, then each id is wrapped in single quotes with
                    // any embedded quote doubled. For example, "a,,b'c" becomes "'a','b''c'", a
                    // comma-separated list of SQL string literals for DeleteShareInterunit.
                    string[] ids = interunitIds.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    string arrStr = string.Join(joinStr, ids.Select(o => "'" + o.Replace("'", "''") + "'"));
                    // The list is handed to the DAL only when at least one entry survived the
                    // split.
                    if (!string.IsNullOrWhiteSpace(arrStr))
                    {
                        DAL.DeleteShareInterunit(arrStr);
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Res.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 得到导出信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetExportData(List<string> ColumnName, List<string> ContactColumnName, string typeId, bool exprotcontact, int templateID = 1)
        {
            try
            {
                // Captions come from the export template for templateID. Each requested field is
                // looked up by CoTableField, so a name missing from the template makes Find return
                // null and the caption read fails.
                List<ConstDefineCustomSettingInfo> list = new TemplateFieldManager().GetFieldList(new FieldTemplateListQueryFilter { CobjectType = CrmBizObjectType.Interunit, FieldType = FieldTemplateFieldType.Standard, TemplateId = templateID, TemplateUsedType = FieldTemplateUsedType.Export });
                DataTable Res = new DataTable();
                String columnCaption;
                foreach (String s in ColumnName)
                {
                    columnCaption = list.Find(p => p.CoTableField == s).TagObjectValue;
                    // A caption already present is skipped. Two fields that share a caption yield
                    // one column, and in each row the later field in ColumnName order overwrites
                    // the earlier one.
                    if (!Res.Columns.Contains(columnCaption))
                    {
                        Res.Columns.Add(columnCaption, typeof(object));
                    }
                }

                List<ConstDefineCustomSettingInfo> ContactList = null;
                if (exprotcontact && ContactColumnName != null && ContactColumnName.Count > 0)
                {
                    // Link-man captions always use template 1, whatever templateID is. They get
                    // the 联系人_ prefix so they cannot collide with record captions.
                    ContactList = new TemplateFieldManager().GetFieldList(new FieldTemplateListQueryFilter { CobjectType = CrmBizObjectType.Linkman, FieldType = FieldTemplateFieldType.Standard, TemplateId = 1, TemplateUsedType = FieldTemplateUsedType.Export });
                    foreach (String s in ContactColumnName)
                    {
                        columnCaption = "联系人_" + ContactList.Find(p => p.CoTableField == s).TagObjectValue;
                        if (!Res.Columns.Contains(columnCaption))
                        {
                            Res.Columns.Add(columnCaption, typeof(object));
                        }
                    }
                }

                // typeId is split on commas without dropping empty parts. Each id is loaded
                // through GetInterunitInfo, so one unknown id stops the whole export.
                string[] typeIds = typeId.Split(',');
                LinkMananager linkManMan = new LinkMananager();
                foreach (String tId in typeIds)
                {
                    InterunitInfo intInfo = GetInterunitInfo(tId);
                    //联系人信息
                    List<LinkManInfo> linkManInfo = linkManMan.GetLinkManList(tId).List;
                    // One row per record when it has no link men or contacts are not exported;
                    // otherwise one row per link man, repeating the record columns. A record with
                    // three link men exported with contacts gives three rows, one per link man.
                    if (linkManInfo.Count == 0 || !exprotcontact || ContactList == null)
                    {
                        Type t = intInfo.GetType();
                        DataRow dr = Res.NewRow();
                        foreach (String s in ColumnName)
                        {
                            columnCaption = list.Find(p => p.CoTableField == s).TagObjectValue;
                            if (t.GetProperty(s) != null && Res.Columns.Contains(columnCaption))
                            {
                                // Values are read by reflection, using the requested field name as
                                // the property name. A field without a matching public property
                                // leaves that cell at DBNull.
                                dr[columnCaption] = t.GetProperty(s).GetValue(intInfo, null);
                            }
                        }
                        Res.Rows.Add(dr);
                    }
                    else
                    {
                        if (linkManInfo.Count > 0 && ContactList != null)
                        {
                            foreach (LinkManInfo lmInfo in linkManInfo)
                            {
                                Type t = intInfo.GetType();
                                Type lmType = lmInfo.GetType();
                                DataRow dr = Res.NewRow();
                                foreach (String s in ColumnName)
                                {
                                    columnCaption = list.Find(p => p.CoTableField == s).TagObjectValue;
                                    if (t.GetProperty(s) != null && Res.Columns.Contains(columnCaption))
                                    {
                                        dr[columnCaption] = t.GetProperty(s).GetValue(intInfo, null);
                                    }
                                }
                                foreach (String s in ContactColumnName)
                                {
                                    columnCaption = "联系人_" + ContactList.Find(p => p.CoTableField == s).TagObjectValue;
                                    // Some link-man field names differ from their property names,
                                    // so they are remapped. Sex reads SexCnName, Classification1
                                    // reads Classification1Name, Mobilephone reads MobilePhone,
                                    // DEPARTMENT reads Department and Birthday reads BirthDay.
                                    string prop = s;
                                    if (s == "Sex")
                                    {
                                        prop = "SexCnName";
                                    }
                                    else if (s == "Classification1")
                                    {
                                        prop = "Classification1Name";
                                    }
                                    else if (s == "Mobilephone")
                                    {
                                        prop = "MobilePhone";
                                    }
                                    else if (s == "DEPARTMENT")
                                    {
                                        prop = "Department";
                                    }
                                    else if (s == "Birthday")
                                    {
                                        prop = "BirthDay";
                                    }
                                    if (lmType.GetProperty(prop) != null && Res.Columns.Contains(columnCaption))
                                    {
                                        // Inactive is written as 是 when its value's text is "1"
                                        // and 否 otherwise. For this field prop equals s, so the
                                        // property read is the one that was checked.
                                        if (s == "Inactive")
                                        {
                                            var str = lmType.GetProperty(s).GetValue(lmInfo, null).ToString();
                                            if (str == "1")
                                            {
                                                dr[columnCaption] = "是";
                                            }
                                            else
                                            {
                                                dr[columnCaption] = "否";
                                            }
                                        }
                                        else
                                        {
                                            dr[columnCaption] = lmType.GetProperty(prop).GetValue(lmInfo, null);
                                        }

                                    }
                                }
                                Res.Rows.Add(dr);
                            }
                        }
                    }
                }
                // One DataExport log entry is written per call, whatever the number of ids
                // exported.
                LogInfoManager.Singleton.AddLog(LogAction.DataExport, CrmBizObjectType.Interunit, "导出一条数据");
                return Res;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Res.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 批量导出数据
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="isCustomerList">是否客户列表调用</param>
        /// <param name="ColumnNames"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="exprotcontact">是否导出联系人</param>
        /// <param name="isDelete">是否在回收站调用</param>
        /// <returns></returns>
        public DataTable GetAllExportData(InterunitSearchFilter filter, List<string> ColumnNames, List<string> ContactColumnName,
                                          int pageIndex, int pageSize, bool exprotcontact, bool isDelete, bool isCustomerList)
        {
            try
            {
                List<InterunitInfo> datalist;
                // isCustomerList takes precedence over isDelete, and with both false the common
                // list is used. Every source is queried with returnAll set to 1 and an empty sort
                // string.
                if (isCustomerList)
                {
                    datalist = GetInterunitList(filter, pageIndex, pageSize, "", 1).List;
                }
                else if (isDelete)
                {
                    datalist = GetDetetedInterunitList(filter, pageIndex, pageSize, "", 1).List;
                }
                else
                {
                    datalist = GetInterunitCommonList(filter, pageIndex, pageSize, "", 1).List;
                }

                // Here the record captions come from filter.TempletId rather than from a
                // parameter.
                List<ConstDefineCustomSettingInfo> list = new TemplateFieldManager().GetFieldList(new FieldTemplateListQueryFilter { CobjectType = CrmBizObjectType.Interunit, FieldType = FieldTemplateFieldType.Standard, TemplateId = filter.TempletId, TemplateUsedType = FieldTemplateUsedType.Export });
                DataTable Res = new DataTable();
                String columnCaption;
                foreach (String s in ColumnNames)
                {
                    columnCaption = list.Find(p => p.CoTableField == s).TagObjectValue;
                    if (!Res.Columns.Contains(columnCaption))
                    {
                        Res.Columns.Add(columnCaption, typeof(object));
                    }
                }
                List<ConstDefineCustomSettingInfo> ContactList = null;
                // Contact columns are added whenever exprotcontact is true, so ContactColumnName
                // must then be non-null. Their captions always use link-man template 1.
                if (exprotcontact)
                {
                    ContactList = new TemplateFieldManager().GetFieldList(new FieldTemplateListQueryFilter { CobjectType = CrmBizObjectType.Linkman, FieldType = FieldTemplateFieldType.Standard, TemplateId = 1, TemplateUsedType = FieldTemplateUsedType.Export });
                    foreach (String s in ContactColumnName)
                    {
                        columnCaption = "联系人_" + ContactList.Find(p => p.CoTableField == s).TagObjectValue;
                        if (!Res.Columns.Contains(columnCaption))
                        {
                            Res.Columns.Add(columnCaption, typeof(object));
                        }
                    }
                }

                LinkMananager linkManMan = new LinkMananager();
                foreach (InterunitInfo intInfo in datalist)
                {
                    //联系人信息
                    if (exprotcontact)
                    {
                        // Link men are fetched per record, one query for each record in datalist.
                        List<LinkManInfo> linkManInfo = linkManMan.GetLinkManList(intInfo.TypeID).List;
                        if (linkManInfo.Count == 0)
                        {
                            Type t = intInfo.GetType();
                            DataRow dr = Res.NewRow();
                            foreach (String s in ColumnNames)
                            {
                                columnCaption = list.Find(p => p.CoTableField == s).TagObjectValue;
                                if (t.GetProperty(s) != null && Res.Columns.Contains(columnCaption))
                                {
                                    dr[columnCaption] = t.GetProperty(s).GetValue(intInfo, null);
                                }
                            }
                            Res.Rows.Add(dr);
                        }
                        else
                        {
                            foreach (LinkManInfo lmInfo in linkManInfo)
                            {
                                Type t = intInfo.GetType();
                                Type lmType = lmInfo.GetType();
                                DataRow dr = Res.NewRow();
                                foreach (String s in ColumnNames)
                                {
                                    columnCaption = list.Find(p => p.CoTableField == s).TagObjectValue;
                                    if (t.GetProperty(s) != null && Res.Columns.Contains(columnCaption))
                                    {
                                        dr[columnCaption] = t.GetProperty(s).GetValue(intInfo, null);
                                    }
                                }
                                foreach (String s in ContactColumnName)
                                {
                                    columnCaption = "联系人_" + ContactList.Find(p => p.CoTableField == s).TagObjectValue;
                                    string prop = s;
                                    if (s == "Sex")
                                    {
                                        prop = "SexCnName";
                                    }
                                    else if (s == "Classification1")
                                    {
                                        prop = "Classification1Name";
                                    }
                                    else if (s == "Mobilephone")
                                    {
                                        prop = "MobilePhone";
                                    }
                                    else if (s == "DEPARTMENT")
                                    {
                                        prop = "Department";
                                    }
                                    else if (s == "Birthday")
                                    {
                                        prop = "BirthDay";
                                    }
                                    if (lmType.GetProperty(prop) != null && Res.Columns.Contains(columnCaption))
                                    {
                                        if (s == "Inactive")
                                        {
                                            var str = lmType.GetProperty(s).GetValue(lmInfo, null).ToString();
                                            if (str == "1")
                                            {
                                                dr[columnCaption] = "是";
                                            }
                                            else
                                            {
                                                dr[columnCaption] = "否";
                                            }
                                        }
                                        else
                                        {
                                            dr[columnCaption] = lmType.GetProperty(prop).GetValue(lmInfo, null);
                                        }
                                    }
                                }
                                Res.Rows.Add(dr);
                            }
                        }
                    }
                    else
                    {
                        Type t = intInfo.GetType();
                        DataRow dr = Res.NewRow();
                        foreach (String s in ColumnNames)
                        {
                            // Only in the no-contact path is Department exported as DepartmentName
                            // under the fixed caption 归属部门. The value is written only if the
                            // template produced a column with that caption.
                            if (s == "Department")
                            {
                                columnCaption = "归属部门";
                                if (t.GetProperty("DepartmentName") != null && Res.Columns.Contains(columnCaption))
                                {
                                    dr[columnCaption] = t.GetProperty("DepartmentName").GetValue(intInfo, null);
                                }
                                continue;
                            }

                            columnCaption = list.Find(p => p.CoTableField == s).TagObjectValue;
                            if (t.GetProperty(s) != null && Res.Columns.Contains(columnCaption))
                            {
                                dr[columnCaption] = t.GetProperty(s).GetValue(intInfo, null);
                            }
                        }
                        Res.Rows.Add(dr);
                    }
                }
                // One log entry per batch call, with a fixed description.
                LogInfoManager.Singleton.AddLog(LogAction.DataExport, CrmBizObjectType.Interunit, "批量导出数据");
                return Res;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Res.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取使用的模板
        /// </summary>
        /// <param name="interunitStyle"></param>
        /// <returns></returns>
        public int? GetUseTemplate(string interunitStyle)
        {
            // A null result means no template is set for the style. The logging helpers in this
            // class fall back to 1 in that case.
            return DAL.SelectUseTemplate(interunitStyle);
        }

        /// <summary>
        /// 是否启用审核
        /// </summary>
        /// <param name="interunitStyle"></param>
        /// <returns></returns>
        public bool hasAudit(string interunitStyle)
        {
            // Pass-through to the DAL with no caching, so each call queries again.
            return DAL.hasAudit(interunitStyle);
        }
        /// <summary>
        /// 得到来电客户匹配的客户
        /// </summary>
        /// <param name="phoneNumber"></param>
        /// <returns></returns>
        public string GetInetunitForIncomingCall(string phoneNumber)
        {
            try
            {
                // The number is passed on without normalization, and the DAL's string is returned
                // as it is.
                return DAL.SelectInetunitForIncomingCall(phoneNumber);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Res.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 得到客户日志相关信息
        /// </summary>
        /// <param name="newInfo"></param>
        /// <returns></returns>
        private string GetLogDescription(InterunitInfo newInfo)
        {

            var useTemplate = new InterunitManager().GetUseTemplate(newInfo.Style);
            if (!useTemplate.HasValue)
            {
                useTemplate = 1;
            }
            // Captions come from export template 1, and each entry is written as caption:value
            // followed by the log separator.
            List<ConstDefineCustomSettingInfo> list = new TemplateFieldManager().GetFieldList(new FieldTemplateListQueryFilter { CobjectType = CrmBizObjectType.Interunit, FieldType = FieldTemplateFieldType.Standard, TemplateId = 1, TemplateUsedType = FieldTemplateUsedType.Export });
            StringBuilder Res = new StringBuilder();
            Res.Append("TypeID:" + newInfo.TypeID + LogInfoManager.Singleton.Seg);
            // SerialNumber, Name and StyleName are appended without an Exists check, so export
            // template 1 must contain them. The fields below appear only when the template has
            // them.
            Res.Append(list.Find(item => item.CoTableField == "SerialNumber").TagObjectValue + ":" + newInfo.SerialNumber + LogInfoManager.Singleton.Seg);
            Res.Append(list.Find(item => item.CoTableField == "Name").TagObjectValue + ":" + newInfo.Name + LogInfoManager.Singleton.Seg);
            Res.Append(list.Find(item => item.CoTableField == "StyleName").TagObjectValue + ":" + newInfo.StyleName + LogInfoManager.Singleton.Seg);
            if (list.Exists(item => item.CoTableField == "Telephone"))
            {
                Res.Append(list.Find(item => item.CoTableField == "Telephone").TagObjectValue + ":" + newInfo.Telephone + LogInfoManager.Singleton.Seg);
            }
            if (list.Exists(item => item.CoTableField == "Fax"))
            {
                Res.Append(list.Find(item => item.CoTableField == "Fax").TagObjectValue + ":" + newInfo.Fax + LogInfoManager.Singleton.Seg);
            }
            if (list.Exists(item => item.CoTableField == "Email"))
            {
                Res.Append(list.Find(item => item.CoTableField == "Email").TagObjectValue + ":" + newInfo.Email + LogInfoManager.Singleton.Seg);
            }
            if (list.Exists(item => item.CoTableField == "Classification1Name"))
            {
                Res.Append(list.Find(item => item.CoTableField == "Classification1Name").TagObjectValue + ":" + newInfo.Classification1Name + LogInfoManager.Singleton.Seg);
            }
            if (list.Exists(item => item.CoTableField == "Classification2Name"))
            {
                Res.Append(list.Find(item => item.CoTableField == "Classification2Name").TagObjectValue + ":" + newInfo.Classification2Name + LogInfoManager.Singleton.Seg);
            }
            if (list.Exists(item => item.CoTableField == "Classification3Name"))
            {
                Res.Append(list.Find(item => item.CoTableField == "Classification3Name").TagObjectValue + ":" + newInfo.Classification3Name + LogInfoManager.Singleton.Seg);
            }
            if (list.Exists(item => item.CoTableField == "Classification4Name"))
            {
                Res.Append(list.Find(item => item.CoTableField == "Classification4Name").TagObjectValue + ":" + newInfo.Classification4Name + LogInfoManager.Singleton.Seg);
            }
            if (list.Exists(item => item.CoTableField == "Classification4Name_DESCRIPTION"))
            {
                Res.Append(list.Find(item => item.CoTableField == "Classification4Name_DESCRIPTION").TagObjectValue + ":" + newInfo.Classification4Name_DESCRIPTION + LogInfoManager.Singleton.Seg);
            }
            if (list.Exists(item => item.CoTableField == "Field1"))
            {
                Res.Append(list.Find(item => item.CoTableField == "Field1").TagObjectValue + ":" + newInfo.Field1 + LogInfoManager.Singleton.Seg);
            }
            if (list.Exists(item => item.CoTableField == "Field2"))
            {
                Res.Append(list.Find(item => item.CoTableField == "Field2").TagObjectValue + ":" + newInfo.Field2 + LogInfoManager.Singleton.Seg);
            }
            if (list.Exists(item => item.CoTableField == "Field3"))
            {
                Res.Append(list.Find(item => item.CoTableField == "Field3").TagObjectValue + ":" + newInfo.Field3 + LogInfoManager.Singleton.Seg);
            }
            if (list.Exists(item => item.CoTableField == "Field4"))
            {
                Res.Append(list.Find(item => item.CoTableField == "Field4").TagObjectValue + ":" + newInfo.Field4 + LogInfoManager.Singleton.Seg);
            }
            if (list.Exists(item => item.CoTableField == "Field5"))
            {
                Res.Append(list.Find(item => item.CoTableField == "Field5").TagObjectValue + ":" + newInfo.Field5 + LogInfoManager.Singleton.Seg);
            }
            if (list.Exists(item => item.CoTableField == "Field6"))
            {
                Res.Append(list.Find(item => item.CoTableField == "Field6").TagObjectValue + ":" + newInfo.Field6 + LogInfoManager.Singleton.Seg);
            }
            if (list.Exists(item => item.CoTableField == "LinkMan"))
            {
                Res.Append(list.Find(item => item.CoTableField == "LinkMan").TagObjectValue + ":" + newInfo.LinkMan + LogInfoManager.Singleton.Seg);
            }
            if (list.Exists(item => item.CoTableField == "LinkManTel"))
            {
                Res.Append(list.Find(item => item.CoTableField == "LinkManTel").TagObjectValue + ":" + newInfo.LinkManTel + LogInfoManager.Singleton.Seg);
            }
            if (list.Exists(item => item.CoTableField == "Description"))
            {
                Res.Append(list.Find(item => item.CoTableField == "Description").TagObjectValue + ":" + newInfo.Description + LogInfoManager.Singleton.Seg);
            }

            return Res.ToString();
        }

        /// <summary>
        /// 得到客户日志相关信息
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        private DataRow GetLogDescriptionBy(string typeId)
        {
            try
            {
                // Returns the stored row as it is, or whatever the DAL returns when no row exists;
                // no not-found check is made here.
                return DAL.SelectInterunitInfo(typeId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Res.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 得到客户日志相关信息(内置模板)
        /// </summary>
        /// <param name="typeId"></param>
        /// <param name="styleTypeId"></param>
        /// <returns></returns>
        private string GetLogDescriptionByDel(string typeId, string styleTypeId)
        {
            var useTemplate = new InterunitManager().GetUseTemplate(styleTypeId);
            if (!useTemplate.HasValue)
            {
                useTemplate = 1;
            }
            // Fields come in template order. Each label is TagObjectValue, or OldTagObjectName
            // when that is blank, followed by the row's value for CoTableField, or nothing when
            // the column is missing or DBNull.
            List<ConstDefineCustomSettingInfo> list = new TemplateFieldManager().GetFieldList(new FieldTemplateListQueryFilter { CobjectType = CrmBizObjectType.Interunit, FieldType = FieldTemplateFieldType.Standard, TemplateId = 1, TemplateUsedType = FieldTemplateUsedType.Export });
            DataRow dr = DAL.SelectInterunitInfo(typeId);
            if (dr != null)
            {
                StringBuilder sbLog = new StringBuilder();
                sbLog.Append("TypeID:" + typeId + LogInfoManager.Singleton.Seg);
                for (int i = 0; i < list.Count; i++)
                {
                    //此处用old属性是因为当在回收站中彻底删除时，其所用的字段信息是从在线数据表中取得的，而回收站中的模板字段会与在线表的不同所以会找不到
                    sbLog.Append(!string.IsNullOrWhiteSpace(list[i].TagObjectValue) ? list[i].TagObjectValue : list[i].OldTagObjectName);
                    sbLog.Append(":");
                    if (dr.Table.Columns.Contains(list[i].CoTableField) && dr[list[i].CoTableField] != DBNull.Value)
                    {

                        // For a template with Name and Fax where Fax is DBNull, the text is
                        // "TypeID:x" + Seg + "<Name caption>:value" + Seg + "<Fax caption>:" +
                        // Seg.
                        sbLog.Append(dr[list[i].CoTableField].ToString() != "" ? dr[list[i].CoTableField].ToString() : string.Empty);
                    }
                    else
                    {
                        sbLog.Append("");
                    }
                    sbLog.Append(LogInfoManager.Singleton.Seg);
                }
                return sbLog.ToString();
            }
            // When the row no longer exists, an empty string is returned and the log entry carries
            // no description.
            return string.Empty;
        }

        /// <summary>
        /// 获取客名称
        /// </summary>
        /// <param name="typeIds"></param>
        /// <returns></returns>
        public string GetInterunitNamesByTypeIds(List<string> typeIds)
        {
            try
            {
                string typeidstr = "";
                // Builds a quoted id list for the DAL. Null ids become empty strings and single
                // quotes are doubled, so ["a", "o'b"] gives 'a','o''b'.
                for (int i = 0; i < typeIds.Count; i++)
                {
                    if (i == 0)
                    {
                        typeidstr = "'" + (typeIds[i] ?? string.Empty).Replace("'", "''") + "'";
                    }
                    else
                    {
                        typeidstr = typeidstr + ",'" + (typeIds[i] ?? string.Empty).Replace("'", "''") + "'";
                    }
                }

                // The same variable is reused for the result. The first column of each row is
                // appended with a trailing comma, which is trimmed afterwards; no rows give an
                // empty string.
                DataTable dt = DAL.SelectInterunitNamesByTypeIds(typeidstr);
                typeidstr = "";
                foreach (DataRow dr in dt.Rows)
                {
                    typeidstr = typeidstr + dr[0].ToString() + ",";
                }
                if (typeidstr.Length > 0)
                {
                    typeidstr = typeidstr.Remove(typeidstr.Length - 1);
                }
                return typeidstr;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Res.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 客户服务中心调用
        /// </summary>
        /// <param name="keyWords"></param>
        /// <param name="employeeTypeID"></param>
        /// <param name="SearchRange">服务查范围</param>
        /// <param name="pageIndex"></param>
        /// <returns></returns>
        public ListAndTotalCount<InterunitInfo> GetCustomerFastSearchResult(string keyWords, string employeeTypeID, string SearchRange, int pageIndex)
        {
            try
            {
                int recordCount = 0;
                // keyWords and employeeTypeID are passed through ReplaceSqlInjectChar before they
                // reach the DAL.
                keyWords = keyWords.ReplaceSqlInjectChar();
                employeeTypeID = employeeTypeID.ReplaceSqlInjectChar();
                // The total comes from the DAL's out parameter and is set even when the page is
                // empty.
                var dt = DAL.SelectCustomerFastSearchResult(keyWords, employeeTypeID, SearchRange, pageIndex, out recordCount);
                ListAndTotalCount<InterunitInfo> list = new ListAndTotalCount<InterunitInfo>
                {
                    TotalCount = recordCount,
                    List = new List<InterunitInfo>()
                };
                foreach (DataRow dr in dt.Rows)
                {
                    list.List.Add(new InterunitInfo(dr));
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Res.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取指定树节点的路径
        /// </summary>
        /// <param name="treetype"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetTreePath(TreeTypeInfo treetype, int id)
        {
            try
            {
                var dal = new TreeCommonManagerDAL();
                string path = "";

                // When no node comes back, the path stays empty and an empty string is returned.
                var treeNode = dal.SelectNode(treetype, id);
                if (treeNode != null)
                {
                    var typeId = treeNode["TypeID"].ToString();
                    int length = typeId.Length;
                    // TypeID is read as a chain of 6-character segments, and each prefix ending on
                    // a segment boundary is quoted. An 18-character id gives level 3 and prefixes
                    // of 6, 12 and 18 characters. A shorter id gives level 0 and no query.
                    int level = length / 6;
                    string temp = "";
                    for (int i = 1; i <= level; i++)
                    {
                        temp = temp + "'" + typeId.Substring(0, i * 6) + "',";
                    }
                    temp = temp.TrimEnd(',');

                    if (level > 0 && treetype != null)
                    {
                        var pathData = dal.SelectNodePath(treetype, temp);
                        if (pathData != null && pathData.Rows.Count > 0)
                        {
                            foreach (DataRow row in pathData.Rows)
                            {
                                // Names are joined with / in the order the DAL returns the rows,
                                // and the trailing slash is trimmed before returning.
                                path += row["Name"] + "/";
                            }
                        }
                    }
                }
                return path.TrimEnd('/');
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Res.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

    }
}
