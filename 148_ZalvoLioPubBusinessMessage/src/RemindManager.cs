/*
 * Creates, updates, deletes, lists and exports reminder records. AppendRemindMessage saves the
 * reminder row through RemindManagerDAL. On an update it first clears the reminder's old receiver
 * messages and links. It then writes one message per receiver through RemindMessageManager and the
 * links to other business objects through BasicObjectManagerDAL. Each instance keeps one DAL
 * object and one logger, and Instance lazily builds a single shared instance. Most methods let
 * CrmCustomException pass unchanged, and log any other exception before rethrowing it as
 * ProgramException. Export runs GetRemindMessageList with returnAll set to true, then copies the
 * chosen properties into a DataTable by reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Reflection;
using System.Threading;

using ZalvoLio.Model;
using ZalvoLio.PubBusiness.CoObject;

namespace ZalvoLio.PubBusiness.Message
{
    /// <summary>
    /// Business layer for reminders; every data access goes through the dal field or a
    /// BasicObjectManagerDAL created inside each method.
    /// </summary>
    public class RemindManager
    {
        /// <summary>
        /// One DAL object per manager; callers that go through Instance all share this same object.
        /// </summary>
        private RemindManagerDAL dal;

        #region 构形 函数
        /// <summary>
        /// The constructor is public, so code can create its own managers alongside the shared
        /// Instance; each one gets its own DAL and logger.
        /// </summary>
        public RemindManager()
        {
            dal = new RemindManagerDAL();
            _logger = new Common.Util.CrmLogger();
        }

        private Common.Util.CrmLogger _logger;
        #endregion

        /// <summary>
        /// Filled once by the Instance getter and never reset, so the first manager created there
        /// is reused for the life of the process.
        /// </summary>
        private static RemindManager _instance = null;

        /// <summary>
        /// Lock object that serialises the first creation of _instance so that two threads cannot
        /// each build a manager.
        /// </summary>
        private static object s_lock = new Object();

        public static RemindManager Instance
        {
            get
            {
                // Fast path: once _instance is set, readers return it without taking the lock.
                if (_instance != null)
                {
                    return _instance;
                }
                lock (s_lock)
                {
                    // Checked again inside the lock because another thread may have created the
                    // manager between the first check and acquiring s_lock.
                    if (_instance == null)
                    {
                        RemindManager manager = new RemindManager();

                        // Interlocked.Exchange publishes the fully constructed manager as a
                        // full-fence write, so a thread on the lock-free path sees a complete
                        // object.
                        Interlocked.Exchange(ref _instance, manager);
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Saves a reminder and its receivers and links; uniqueCheck is only passed on to
        /// WriteRemindMessage for each receiver, and msg is changed in place (content,
        /// ObjectTypeID, ReciveTypeID).
        /// </summary>
        public void AppendRemindMessage(LoginUserInfo currentUser, ObjectRemindMessageInfo msg, bool uniqueCheck = false)
        {
            try
            {
                RemindMessageManager remindMessageManager = new RemindMessageManager(currentUser);
                BasicObjectManagerDAL bobDal = new BasicObjectManagerDAL();
                // A blank RemindTypeID means a new reminder; every later step is keyed on
                // msg.RemindTypeID, so it must hold the reminder's id by the time they run.
                if (string.IsNullOrWhiteSpace(msg.RemindTypeID))
                {
                    dal.InsertRemindMessage(currentUser.TypeID, msg);
                }
                else
                {
                    // The update path keeps the order update, remove messages, remove links, so
                    // the receiver and link lists below replace the old ones rather than adding to
                    // them.
                    dal.UpdateRemindMessage(currentUser.TypeID, msg);
                    remindMessageManager.RemoveRemindMessage(msg.ObjectType, msg.RemindTypeID);
                    // Deletes every reverse link of this reminder, of all object types at once,
                    // which is why each non-blank list below is inserted in full again.
                    bobDal.DeleteBatchCoObjectRelation(CoObjectDirection.Reverse, CrmBizObjectType.Reminder, msg.RemindTypeID);
                }

                // The shown remind time depends on UseRemindType: when it is 1, RemindDate is
                // used, otherwise BeginRemindDate; both are formatted as yyyy-MM-dd HH:mm and the
                // current date as yyyy-MM-dd. The RESLINK token carries the reminder id and the
                // numeric Reminder object type.
                msg.MsgContent = string.Format("提醒： 【日期】{0} 【主题】{1} 【提醒日期】{2} 『[RESLINK:查看详情|{3}|{4}]』",
                    DateTime.Now.ToString("yyyy-MM-dd"), msg.RemindSubject, msg.UseRemindType == 1 ? msg.RemindDate.ToString("yyyy-MM-dd HH:mm") : msg.BeginRemindDate.ToString("yyyy-MM-dd HH:mm"),
                    msg.RemindTypeID, (int)CrmBizObjectType.Reminder);
                // The message's object id is the reminder's own id, so messages written below
                // point back to this reminder.
                msg.ObjectTypeID = msg.RemindTypeID;
                // Builds the short text: the subject, then, only when the description is
                // non-empty, a line break and at most the first 400 characters of it; a
                // 550-character description therefore contributes characters 0 to 399.
                msg.WeiXinMsgContent = string.Format("{0}{1}\r\n设置的提醒时间到了",msg.RemindSubject,string.IsNullOrEmpty( msg.RemindDescription)?"":"\r\n"+(msg.RemindDescription.Length>400?msg.RemindDescription.Substring(0,400):msg.RemindDescription));
                //保存提醒人，需要分拆循环保存
                if (!string.IsNullOrWhiteSpace(msg.RemindReceiverLst))
                {
                    // Receivers are split on commas and used as-is, with no trimming or duplicate
                    // removal, so a list "a,b,a" writes three messages.
                    foreach (var receiverId in msg.RemindReceiverLst.Split(new[] { ',' }))
                    {
                        // ReciveTypeID is overwritten on each pass, so after the loop msg holds
                        // the last receiver's id.
                        msg.ReciveTypeID = receiverId;
                        remindMessageManager.WriteRemindMessage(msg,uniqueCheck);
                    }
                }
                //保存关联交流区，直接批量保存
                if (!string.IsNullOrWhiteSpace(msg.RemindBbsLst))
                {
                    // Each link list follows the same pattern: a blank list is skipped, otherwise
                    // every comma-separated id is linked in one batch as a reverse relation from
                    // this reminder to an object of the given type.
                    bobDal.InsertCoObjectRelations(currentUser.TypeID, CoObjectDirection.Reverse, CrmBizObjectType.Reminder, msg.RemindTypeID,
                        CrmBizObjectType.Community, msg.RemindBbsLst.Split(new[] { ',' }));
                }
                //保存关联桌面，直接批量保存
                if (!string.IsNullOrWhiteSpace(msg.RemindMyTaskLst))
                {
                    bobDal.InsertCoObjectRelations(currentUser.TypeID, CoObjectDirection.Reverse, CrmBizObjectType.Reminder, msg.RemindTypeID,
                        CrmBizObjectType.ToDoTask, msg.RemindMyTaskLst.Split(new[] { ',' }));
                }
                //保存日程，直接批量保存
                if (!string.IsNullOrWhiteSpace(msg.RemindSchedulesLst))
                {
                    bobDal.InsertCoObjectRelations(currentUser.TypeID, CoObjectDirection.Reverse, CrmBizObjectType.Reminder, msg.RemindTypeID,
                        CrmBizObjectType.Schedules, msg.RemindSchedulesLst.Split(new[] { ',' }));
                }
                //保存关联客户，直接批量保存
                if (!string.IsNullOrWhiteSpace(msg.RemindInterunitLst))
                {
                    bobDal.InsertCoObjectRelations(currentUser.TypeID, CoObjectDirection.Reverse, CrmBizObjectType.Reminder, msg.RemindTypeID,
                        CrmBizObjectType.Interunit, msg.RemindInterunitLst.Split(new[] { ',' }));
                }
                //保存关联联系人，直接批量保存
                if (!string.IsNullOrWhiteSpace(msg.RemindLinkManLst))
                {
                    bobDal.InsertCoObjectRelations(currentUser.TypeID, CoObjectDirection.Reverse, CrmBizObjectType.Reminder, msg.RemindTypeID,
                        CrmBizObjectType.LinkMan, msg.RemindLinkManLst.Split(new[] { ',' }));
                }
                //保存关联商机，直接批量保存
                if (!string.IsNullOrWhiteSpace(msg.RemindSalesTaskLst))
                {
                    bobDal.InsertCoObjectRelations(currentUser.TypeID, CoObjectDirection.Reverse, CrmBizObjectType.Reminder, msg.RemindTypeID,
                        CrmBizObjectType.SalesChance, msg.RemindSalesTaskLst.Split(new[] { ',' }));
                }
                //保存关联销售记录，直接批量保存
                if (!string.IsNullOrWhiteSpace(msg.RemindSalesRegisterLst))
                {
                    bobDal.InsertCoObjectRelations(currentUser.TypeID, CoObjectDirection.Reverse, CrmBizObjectType.Reminder, msg.RemindTypeID,
                        CrmBizObjectType.SalesRegister, msg.RemindSalesRegisterLst.Split(new[] { ',' }));
                }
                //保存关联服务单，直接批量保存
                if (!string.IsNullOrWhiteSpace(msg.RemindServiceLst))
                {
                    bobDal.InsertCoObjectRelations(currentUser.TypeID, CoObjectDirection.Reverse, CrmBizObjectType.Reminder, msg.RemindTypeID,
                        CrmBizObjectType.Service, msg.RemindServiceLst.Split(new[] { ',' }));
                }
                //保存关联活动，直接批量保存
                if (!string.IsNullOrWhiteSpace(msg.RemindActivityLst))
                {
                    bobDal.InsertCoObjectRelations(currentUser.TypeID, CoObjectDirection.Reverse, CrmBizObjectType.Reminder, msg.RemindTypeID,
                        CrmBizObjectType.Activity, msg.RemindActivityLst.Split(new[] { ',' }));
                }
                //保存关联费用单，直接批量保存
                if (!string.IsNullOrWhiteSpace(msg.RemindFeeLst))
                {
                    bobDal.InsertCoObjectRelations(currentUser.TypeID, CoObjectDirection.Reverse, CrmBizObjectType.Reminder, msg.RemindTypeID,
                        CrmBizObjectType.Fee, msg.RemindFeeLst.Split(new[] { ',' }));
                }
                //保存关联报价单，直接批量保存
                if (!string.IsNullOrWhiteSpace(msg.RemindPriceLst))
                {
                    bobDal.InsertCoObjectRelations(currentUser.TypeID, CoObjectDirection.Reverse, CrmBizObjectType.Reminder, msg.RemindTypeID,
                        CrmBizObjectType.Price, msg.RemindPriceLst.Split(new[] { ',' }));
                }
                //保存关联合同，直接批量保存
                if (!string.IsNullOrWhiteSpace(msg.RemindContractLst))
                {
                    bobDal.InsertCoObjectRelations(currentUser.TypeID, CoObjectDirection.Reverse, CrmBizObjectType.Reminder, msg.RemindTypeID,
                        CrmBizObjectType.Contract, msg.RemindContractLst.Split(new[] { ',' }));
                }
                //保存关联会议，直接批量保存
                if (!string.IsNullOrWhiteSpace(msg.RemindMeetLst))
                {
                    // Same batch pattern for meeting links; as with every list here, ids are not
                    // checked against existing objects at this level.
                    bobDal.InsertCoObjectRelations(currentUser.TypeID,CoObjectDirection.Reverse, CrmBizObjectType.Reminder, msg.RemindTypeID,
                        CrmBizObjectType.Meet, msg.RemindMeetLst.Split(new[] { ',' }));
                }
                //保存关联车辆，直接批量保存
                if (!string.IsNullOrWhiteSpace(msg.RemindCarLst))
                {
                    bobDal.InsertCoObjectRelations(currentUser.TypeID, CoObjectDirection.Reverse, CrmBizObjectType.Reminder, msg.RemindTypeID,
                        CrmBizObjectType.Car, msg.RemindCarLst.Split(new[] { ',' }));
                }
                //保存关联收款记录，直接批量保存
                if (!string.IsNullOrWhiteSpace(msg.RemindGatherLst))
                {
                    bobDal.InsertCoObjectRelations(currentUser.TypeID, CoObjectDirection.Reverse, CrmBizObjectType.Reminder, msg.RemindTypeID,
                        CrmBizObjectType.Gather, msg.RemindGatherLst.Split(new[] { ',' }));
                }
                //保存关联收款计划，直接批量保存
                if (!string.IsNullOrWhiteSpace(msg.RemindGatherContractLst))
                {
                    // The last link type written; any new link type added here is also covered by
                    // the delete on the update path, which removes all reverse links of the
                    // reminder.
                    bobDal.InsertCoObjectRelations(currentUser.TypeID, CoObjectDirection.Reverse, CrmBizObjectType.Reminder, msg.RemindTypeID,
                        CrmBizObjectType.GatherContract, msg.RemindGatherContractLst.Split(new[] { ',' }));
                }
            }
            catch (Common.Exception.CrmCustomException ex)
            {
                // Custom CRM exceptions are rethrown with their original stack and are not logged
                // here.
                throw;
            }
            catch (Exception ex)
            {
                // Any other exception is logged with its full text under the generic unknown-error
                // message.
                _logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                // The caller only sees a ProgramException carrying the original message and -1,
                // not the original exception type.
                throw new Common.Exception.ProgramException(ex.Message,null,-1);
            }
        }

        /// <summary>
        /// 删除提醒
        /// </summary>
        /// <param name="remindTypeId"></param>
        public void RemoveRemindMessage(LoginUserInfo currentUser,string remindTypeId)
        {
            try
            {
                // The reminder is loaded before deleting because its ObjectType is needed to
                // remove the receiver messages; if it is missing, GetRemindMessage throws and
                // nothing is deleted.
                ObjectRemindMessageInfo msg = GetRemindMessage(remindTypeId);
                // The reminder row goes first, then its receiver messages, then all its reverse
                // links; a failure part-way leaves the later steps undone.
                dal.DeleteRemindMessage(remindTypeId);
                RemindMessageManager remindMessageManager = new RemindMessageManager(currentUser);
                remindMessageManager.RemoveRemindMessage(msg.ObjectType, remindTypeId);
                BasicObjectManagerDAL bobDal = new BasicObjectManagerDAL();
                bobDal.DeleteBatchCoObjectRelation(CoObjectDirection.Reverse, CrmBizObjectType.Reminder, remindTypeId);
            }
            catch (Common.Exception.CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                _logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取通知列表
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public ListAndTotalCount<ObjectRemindMessageInfo> GetRemindMessageList(LoginUserInfo currentUser,SerachRemindQuery filter,bool returnAll)
        {
            try
            {
                List<ObjectRemindMessageInfo> lst = new List<ObjectRemindMessageInfo>();
                // returnAll is handed to the DAL together with the filter; the total returned
                // below is read from filter.TotalCount, not counted from the rows built here.
                var dt = dal.SelectRemindMessageList(currentUser.TypeID,filter,returnAll);

                List<string> coInterUnitList = new List<string>();
                DataTable tDT;
                foreach (DataRow row in dt.Rows)
                {
                    ObjectRemindMessageInfo info = new ObjectRemindMessageInfo(row);
                    // One extra query per reminder row fetches its linked customers, so a page of
                    // N reminders costs N+1 queries.
                    tDT = new BasicObjectManagerDAL().SelectCoObjectListByObject(currentUser.TypeID, CrmBizObjectType.Reminder, info.RemindTypeID, CrmBizObjectType.Interunit, 0,-1,0,true);
                    // The name list is reused across rows and cleared here, so one reminder's
                    // customers never carry over to the next.
                    coInterUnitList.Clear();
                    if (tDT != null && tDT.Rows.Count > 0)
                    {
                        foreach (DataRow rowItem in tDT.Rows)
                        {
                            coInterUnitList.Add(rowItem["Name"].ToString());
                        }
                    }
                    // Names are joined with commas: two linked customers "A" and "B" give "A,B",
                    // and none gives an empty string.
                    info.CoInterunit = string.Join(",", coInterUnitList);
                    lst.Add(info);
                }
                return new ListAndTotalCount<ObjectRemindMessageInfo> { List = lst, TotalCount = filter.TotalCount };
            }
            catch (Common.Exception.CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                _logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Returns the reminders between beginDate and endDate as plain rows, without the
        /// linked-customer names that GetRemindMessageList adds.
        /// </summary>
        public List<ObjectRemindMessageInfo> GetRemindMessageCalendar(LoginUserInfo currentUser, DateTime beginDate, DateTime endDate)
        {
            try
            {
                List<ObjectRemindMessageInfo> lst = new List<ObjectRemindMessageInfo>();
                var dt = dal.SelectRemindMessageCalendar(currentUser.TypeID,beginDate,endDate);
                foreach (DataRow row in dt.Rows)
                {
                    lst.Add(new ObjectRemindMessageInfo(row));
                }
                return lst;
            }
            catch (Common.Exception.CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                _logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 根据ID获取提醒信息
        /// </summary>
        /// <param name="remindTypeId"></param>
        /// <returns></returns>
        public ObjectRemindMessageInfo GetRemindMessage(string remindTypeId)
        {
            try
            {
                var row = dal.SelectRemindMessage(remindTypeId);
                // A missing row raises BusinessException with a user-facing message instead of
                // returning null, unlike GetRemindMessageBySystem.
                if (row == null) throw new Common.Exception.BusinessException("没有找到指定的提醒，它可能已被删除。", null, -1);
                return new ObjectRemindMessageInfo(row);
            }
            catch (Common.Exception.CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                _logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 根据对象类型和GUID获取对象所在的系提醒
        /// </summary>
        /// <param name="objectType"></param>
        /// <param name="objectTypeId"></param>
        /// <param name="flag"></param>
        /// <returns></returns>
        public ObjectRemindMessageInfo GetRemindMessageBySystem(CrmBizObjectType objectType, string objectTypeId, int? flag = null)
        {
            try
            {
                var row = dal.SelectRemindMessageBySystem(objectType, objectTypeId, flag);
                // No matching system reminder is a normal result here and yields null, so callers
                // must check for it.
                if (row == null) return null;
                return new ObjectRemindMessageInfo(row);
            }
            catch (Common.Exception.CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                _logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Has no try/catch, so DAL exceptions reach the caller unwrapped and unlogged.
        /// </summary>
        public DataTable GetReceiverList(string remindTypeId)
        {
            return dal.SelectRemindReceivers(remindTypeId);
        }

        /// <summary>
        /// 根据对象删除它所在的系统提醒
        /// </summary>
        /// <param name="type"></param>
        /// <param name="typeId"></param>
        /// <param name="flag"></param>
        public void RemoveRemindMessageByObject(CrmBizObjectType type, string typeId, int? flag = null)
        {
            try
            {
                // flag is optional and passed straight to the DAL; null is forwarded as null.
                dal.DeleteRemindMessageByObject(type, typeId, flag);
            }
            catch (Common.Exception.CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                _logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message, null, -1);
            }
        }

        public void BatchEditRemindUser(LoginUserInfo currentUser, string remindTypeIdStr, string employeeStr)
        {
            try
            {
                // Both the reminder id list and the employee list go to the DAL as raw strings; no
                // splitting or checking happens here.
                dal.BatchEditRemindUser(remindTypeIdStr, employeeStr);
            }
            catch (Common.Exception.CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                _logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message, null, -1);
            }
        }

        public void BatchMoveReplacement(LoginUserInfo currentUser, string remindTypeIdStr, string replacement)
        {
            try
            {
                // Same pass-through pattern: the id list and the replacement value are not parsed
                // at this level.
                dal.BatchMoveReplacement(remindTypeIdStr, replacement);
            }
            catch (Common.Exception.CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                _logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取导出时列的中文描述
        /// </summary>
        /// <param name="htKey"></param>
        /// <returns></returns>
        public string GetColumnCHNName(string htKey)
        {
            // The map is rebuilt on every call, so BulidExportTable rebuilds it once per column
            // per row.
            System.Collections.Hashtable htValue = new System.Collections.Hashtable();
            htValue.Add("RemindSubject", "提醒主题");
            htValue.Add("RemindDescription", "提醒内容");
            htValue.Add("CoInterunit", "关联客户");
            htValue.Add("RemindDateTime", "提醒时间");
            htValue.Add("CoRemindUser", "提醒人");

            // Unknown keys fall back to the key itself: "RemindSubject" maps to its header text,
            // while "Foo" returns "Foo".
            if (htValue.ContainsKey(htKey))
            {
                return htValue[htKey].ToString();
            }
            else
            {
                return htKey;
            }
        }

        /// <summary>
        /// 创建要导出的datatable
        /// </summary>
        /// <param name="ColumnName"></param>
        /// <param name="lst"></param>
        /// <returns></returns>
        private DataTable BulidExportTable(List<string> ColumnName, List<ObjectRemindMessageInfo> lst)
        {
            DataTable dt = new DataTable();

            string sName = "";
            foreach (string item in ColumnName)
            {
                sName = GetColumnCHNName(item);
                // Column keys that map to the same header collapse into one column, so a repeated
                // key in ColumnName adds no second column.
                if (!dt.Columns.Contains(sName))
                {
                    dt.Columns.Add(sName, typeof(string));
                }
            }
            //生成行数
            foreach (ObjectRemindMessageInfo item in lst)
            {
                // Cells are filled by reflection: each column key must be the exact property name
                // on ObjectRemindMessageInfo.
                Type itemType = item.GetType();
                DataRow dr = dt.NewRow();
                foreach (string rItem in ColumnName)
                {
                    sName = GetColumnCHNName(rItem);
                    // A key with no matching property leaves its cell DBNull; the row is still
                    // added.
                    if (itemType.GetProperty(rItem) != null && dt.Columns.Contains(sName))
                    {
                        // When the same key appears twice, the later assignment simply overwrites
                        // the same cell with the same value.
                        dr[sName] = itemType.GetProperty(rItem).GetValue(item, null);
                    }
                }
                dt.Rows.Add(dr);
            }
            return dt;
        }

        /// <summary>
        /// 导出Excel获取全部数据
        /// </summary>
        /// <param name="currentUser"></param>
        /// <param name="ColumnName"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
         public DataTable GetAllExportData(LoginUserInfo currentUser, List<string> ColumnName, SerachRemindQuery filter)
         {
             // Calls the list method with returnAll set to true, so the export includes the same
             // CoInterunit customer names as the list view before the table is built.
             ListAndTotalCount<ObjectRemindMessageInfo> remindList = GetRemindMessageList(currentUser, filter, true);
             return BulidExportTable(ColumnName, remindList.List);
         }
    }
}
