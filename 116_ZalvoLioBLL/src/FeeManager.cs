/*
 * Loads, lists, saves, deletes and exports fee records. It turns DataTable rows from FeeManagerDAL
 * into FeeDetail, FeeInfo and related objects, and stamps the current user from CurrentUserInfo
 * onto what it writes. Detail reads go through GetFeeDataTableDetails and then load the fee's
 * items. Saves normalise the FeeDetail, write it, log an operation text built by re-reading the
 * stored fee through GetFeeDetails, rebuild its object relations, and then send sign and audit
 * messages according to FeeConfigInfo. List queries first run the caller's FeeSearchFilter through
 * initFilter, which rewrites it in place; public methods other than GetAllExportData and
 * GetColumnCHNName rethrow CrmCustomException and log and rewrap anything else.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using ZalvoLio.Model;
using ZalvoLio.DAL;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using System.Collections;
using static ZalvoLio.Common.Resources.UILang;
using System.Data.SqlClient;
using ZalvoLio.Frame.Configuration;
using System.Reflection;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.BLL
{
    /// <summary>
    /// 费用管理服务类
    /// </summary>
    public class FeeManager : CrmBllBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public FeeManager()
        {
        }

        /// <summary>
        /// Rewrites the caller's filter in place before a list query, so the same object carries
        /// the defaults afterwards. Blank text fields become empty, null classifications become 0
        /// and null amount bounds widen to -10000000 and 10000000. EmployeeTypeID and SortField are
        /// always overwritten. Example: a filter with only MinAmount = 50 leaves with MinAmount 50,
        /// MaxAmount 10000000, Classification1 0 and the current user's TypeID.
        /// </summary>
        private void initFilter(FeeSearchFilter filter)
        {
            // Keywords are trimmed and passed through ReplaceSqlInjectChar before they reach the
            // DAL; null or blank keywords become an empty string.
            filter.Keywords = !string.IsNullOrWhiteSpace(filter.Keywords) ? filter.Keywords.Trim().ReplaceSqlInjectChar() : string.Empty;
            // A blank or null department falls back to the fixed code "001" rather than staying
            // empty.
            filter.Department = !string.IsNullOrWhiteSpace(filter.Department) ? filter.Department.Trim() : "001";
            // Style is tested with IsNullOrEmpty, so a whitespace-only style is trimmed down to an
            // empty string rather than replaced.
            filter.Style = !string.IsNullOrEmpty(filter.Style) ? filter.Style.Trim() : string.Empty;
            filter.Classification1 = filter.Classification1.HasValue ? filter.Classification1 : 0;
            filter.Classification2 = filter.Classification2.HasValue ? filter.Classification2 : 0;
            // Only non-null bounds are adjusted: lower date bounds go through ToMorning and upper
            // bounds through ToLateNight, while a null bound stays null.
            filter.RealDateLowerLimit = filter.RealDateLowerLimit != null ? filter.RealDateLowerLimit.Value.ToMorning() : filter.RealDateLowerLimit;
            filter.RealDateUpperLimit = filter.RealDateUpperLimit != null ? filter.RealDateUpperLimit.Value.ToLateNight() : filter.RealDateUpperLimit;
            filter.DateLowerLimit = filter.DateLowerLimit != null ? filter.DateLowerLimit.Value.ToMorning() : filter.DateLowerLimit;
            filter.DateUpperLimit = filter.DateUpperLimit != null ? filter.DateUpperLimit.Value.ToLateNight() : filter.DateUpperLimit;

            // Missing amount bounds get wide fixed limits, so the amount range always has two
            // values; a bound the caller set is kept as it is.
            filter.MinAmount = filter.MinAmount.HasValue ? filter.MinAmount : -10000000;
            filter.MaxAmount = filter.MaxAmount.HasValue ? filter.MaxAmount : 10000000;
            // The employee is always the current user, whatever the caller put in the filter, so
            // every query built on initFilter is scoped by CurrentUserInfo.
            filter.EmployeeTypeID = CurrentUserInfo.TypeID;
            // A null Flag becomes 0.
            filter.Flag = filter.Flag.HasValue ? filter.Flag.Value : 0;
            // Any sort field supplied by the caller is discarded.
            filter.SortField = string.Empty;
        }
        #region 费用

        /// <summary>
        /// 取费用详情
        /// </summary>
        /// <param name="typeId">费用标识号</param>
        /// <returns>费用详情信息</returns>
        public FeeDetail GetFeeDetails(string typeId)
        {
            // Loads the fee header, then its items, and returns a FeeDetail. A missing fee raises
            // BusinessException with FEE_ISNOTEXIST instead of returning null, so callers such as
            // GetLogDescriptionBy get either a detail or an exception.
            try
            {
                // The id is trimmed and sanitised inside GetFeeDataTableDetails. A null typeId
                // fails there on Trim and reaches the caller as a ProgramException.
                DataTable dt = GetFeeDataTableDetails(typeId);

                if (dt != null && dt.Rows.Count > 0)
                {
                    // Only the first row is used; any further rows returned for the id are
                    // ignored.
                    var detail = new FeeDetail(dt.Rows[0]);

                    // Items are looked up by the TypeID read from the header row, not by the raw
                    // argument, and the header table variable is reused for them.
                    dt = new FeeManagerDAL().SelectFeeItems(detail.TypeID);

                    // Items is always a fresh list, so it is empty rather than null when the fee
                    // has no item rows.
                    detail.Items = new List<FeeItemInfo>();

                    foreach (DataRow row in dt.Rows)
                    {
                        detail.Items.Add(new FeeItemInfo(row));
                    }

                    // For fees entered in the 规范 format, the fee's style comes from its first
                    // item: StyleID and StyleName copy that item's FeeType and FeeTypeName. With
                    // no items, the style fields keep whatever the header row gave.
                    if (detail.EditMethod == FeeInputFormat.规范)
                    {
                        if (detail.Items.Count > 0)
                        {
                            detail.StyleID = detail.Items[0].FeeType;
                            detail.StyleName = detail.Items[0].FeeTypeName;
                        }
                    }

                    return detail;
                }
                else
                {
                    // Reached when the DAL returns null or an empty table for the id.
                    throw new BusinessException(UILang.FlowManage.FEE_ISNOTEXIST);
                }
            }
            catch (CrmCustomException)
            {
                // Exceptions of type CrmCustomException pass through unchanged, keeping their own
                // type and message for the caller.
                throw;
            }
            catch (Exception ex)
            {
                // Any other exception is logged in full after Base.UNKNOWN_ERROR and replaced by a
                // ProgramException carrying only the original message, so the stack trace survives
                // only in the log. The other wrapped methods in this class follow the same
                // pattern.
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 取出我最近一次费用申报的详情信息
        /// </summary>
        /// <param name="currentTypeId">当前正在建立的费用标识号</param>
        /// <returns>费用详情信息</returns>
        public FeeDetail GetActivityDetailOfMyLast(string currentTypeId)
        {
            // Shapes its result like GetFeeDetails, but for the latest fee that
            // SelectFeeDetailOfMyLast finds relative to the fee being created. When no row comes
            // back it returns null instead of throwing.
            try
            {
                // currentTypeId is passed on as given, without the Trim and ReplaceSqlInjectChar
                // that other id lookups here apply.
                DataTable dt = new FeeManagerDAL().SelectFeeDetailOfMyLast(currentTypeId);

                if (dt.Rows.Count > 0)
                {
                    var detail = new FeeDetail(dt.Rows[0]);

                    dt = new FeeManagerDAL().SelectFeeItems(detail.TypeID);

                    detail.Items = new List<FeeItemInfo>();

                    foreach (DataRow row in dt.Rows)
                    {
                        detail.Items.Add(new FeeItemInfo(row));
                    }

                    // Same rule as in GetFeeDetails: for 规范 fees the first item supplies StyleID
                    // and StyleName.
                    if (detail.EditMethod == FeeInputFormat.规范)
                    {
                        if (detail.Items.Count > 0)
                        {
                            detail.StyleID = detail.Items[0].FeeType;
                            detail.StyleName = detail.Items[0].FeeTypeName;
                        }
                    }

                    return detail;
                }
                else
                    return null;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 取费用详情
        /// </summary>
        /// <param name="typeId">费用标识号</param>
        /// <returns>费用详情信息</returns>
        public DataTable GetFeeDataTableDetails(string typeId)
        {
            try
            {
                // Trims and sanitises the id before the lookup. The raw table is returned,
                // possibly empty, and GetFeeDetails decides what an empty result means.
                return new FeeManagerDAL().SelectFeeDetails(typeId.Trim().ReplaceSqlInjectChar());
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 添加一条费用进度记录
        /// </summary>
        /// <param name="record">进度记录</param>
        public void AddProgressRecord(FeeProgressRecordInfo record)
        {
            try
            {
                // The creator is always stamped with the current user, overwriting any value the
                // caller set, before the record is inserted.
                record.CreatorTypeID = CurrentUserInfo.TypeID;
                new FeeManagerDAL().InsertFeeRecord(record);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 取费用处理跟踪列表
        /// </summary>
        /// <param name="feeTypeId">费用标识号</param>
        /// <returns>费用处理跟踪列表</returns>
        public List<ProgressRecordInfo> GetFeeProgressRecord2(string feeTypeId)
        {
            try
            {
                // Builds a list typed by the base ProgressRecordInfo but filled with
                // FeeProgressRecordInfo objects, one per row in the order the DAL returns them. No
                // rows yields an empty list.
                List<ProgressRecordInfo> list = new List<ProgressRecordInfo>();

                DataTable dt = new FeeManagerDAL().SelectFeeRecord(feeTypeId.Trim().ReplaceSqlInjectChar());

                foreach (DataRow row in dt.Rows)
                {
                    list.Add(new FeeProgressRecordInfo(row));
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 添加批注
        /// </summary>
        /// <param name="commentInfo"></param>
        public void AddComment(CommentInfo commentInfo)
        {
            try
            {
                // The comment is stored first, and only then is the fee reloaded to find who must
                // be told. If the reload throws, the comment is already saved and no message goes
                // out.
                commentInfo.CreatorTypeID = CurrentUserInfo.TypeID;
                new ZalvoLio.DAL.FeeManagerDAL().InsertFeeComment(commentInfo);
                FeeDetail feeDetail = GetFeeDetails(commentInfo.TypeID);
                if (feeDetail != null)
                {
                    List<string> receivers = new List<string>();
                    // Receivers are the fee's creator, unless that is the current user or empty,
                    // plus every co-employee other than the current user; the Contains check keeps
                    // an id from appearing twice. Example: creator "u1", co-employees "u1", "u2"
                    // and "me", current user "me" gives receivers "u1" and "u2".
                    if (CurrentUserInfo.TypeID != feeDetail.CreatorTypeID && !string.IsNullOrEmpty(feeDetail.CreatorTypeID))
                    {
                        receivers.Add(feeDetail.CreatorTypeID);
                    }
                    // Co-employees are read for the fee's TypeID through a flow manager bound to
                    // 费用; a null or empty list adds nobody.
                    var list = new FlowCoEmployeeManager(CrmBizObjectType.费用).GetList(feeDetail.TypeID);
                    if (list != null && list.Count > 0)
                    {
                        foreach (FlowCoEmployeeInfo fc in list)
                        {
                            if (fc.EmployeeTypeID != CurrentUserInfo.TypeID && !receivers.Contains(fc.EmployeeTypeID))
                            {
                                receivers.Add(fc.EmployeeTypeID);
                            }
                        }
                    }
                    // With no receivers, no message is sent. Otherwise one system message from the
                    // admin id quotes the fee subject and the comment text and ends with a RESLINK
                    // token holding the fee id and the numeric 费用 type.
                    if (receivers != null && receivers.Count > 0)
                    {
                        new MessageManager().SendWithoutException(new CrmImMessageInfo
                        {
                            MsgType = MessageType.System,
                            Content = "费用【 " + feeDetail.Subject + " 】有了新的批注：" + commentInfo.Content + "『[RESLINK:查看详情|" + feeDetail.TypeID + "|" + (int)CrmBizObjectType.费用 + "]』",
                            SenderName = "管理员",
                            SenderTypeID = ConstDefined.AdminTypeID,
                            BeginSendTime = DateTime.Now,
                            IsRead = false,
                            SourceType = MessageSourceType.批注,
                            SourceTypeID = commentInfo.TypeID
                        }, receivers, false);
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除批注
        /// </summary>
        /// <param name="id"></param>
        public void RemoveComment(int id)
        {
            try
            {
                // Deletes by comment id only; unlike AddComment, nobody is notified.
                new ZalvoLio.DAL.FeeManagerDAL().DeleteComment(id);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 取费用批注记录
        /// </summary>
        /// <param name="feeTypeId"></param>
        /// <returns></returns>
        public List<CommentInfo> GetCommentList(string feeTypeId)
        {
            try
            {
                List<CommentInfo> list = new List<CommentInfo>();

                DataTable dt = new ZalvoLio.DAL.FeeManagerDAL().SelectCommentList(feeTypeId.Trim().ReplaceSqlInjectChar());

                foreach (DataRow row in dt.Rows)
                {
                    // Each row becomes a comment entity through CommentEntityBuilder, with the
                    // object type fixed to 费用.
                    list.Add(CommentEntityBuilder.Create(CrmBizObjectType.费用, row));
                }

                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除费用
        /// </summary>
        /// <param name="ids">费用标识号</param>
        public void FeeRemove(List<string> ids)
        {
            try
            {
                // Removes each id in turn using shared DAL and manager instances. Nothing undoes
                // earlier ids, so if one id fails, the ids before it stay removed and the ones
                // after it are untouched.
                ZalvoLio.DAL.FeeManagerDAL dal = new ZalvoLio.DAL.FeeManagerDAL();
                AnnexManager am = new AnnexManager();
                BasicObjectManagerDAL basicDAL = new BasicObjectManagerDAL();
                foreach (string id in ids)
                {
                    // The log entry has to be written before DeleteFee. GetLogDescriptionBy
                    // reloads the fee through GetFeeDetails, which throws FEE_ISNOTEXIST once the
                    // record is gone.
                    LogInfoManager.Singleton.AddLog(LogAction.DelData, CrmBizObjectType.费用, GetLogDescriptionBy(id));
                    dal.DeleteFee(id);
                    // After the fee row is deleted, its relations as a subordinate object, its
                    // concern records, its favourites and its annexes are cleared for the same id.
                    basicDAL.DeleteBatchCoObjectRelation(CoObjectDirection.当前作为从对象参数, CrmBizObjectType.费用, id);
                    basicDAL.DeleteConcern(CrmBizObjectType.费用, id);
                    basicDAL.DeleteBatchFavoriteByObject(CrmBizObjectType.费用, id);
                    am.DelAll(CrmBizObjectType.费用, id);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 保存费用
        /// </summary>
        /// <param name="opaction">表示费用执行的操作类型，此处可能是urlencode动过的</param>
        /// <param name="feeInfo">费用基本信息实体</param>
        /// <param name="crmObjectA">费用关联的第一个对象类型</param>
        /// <param name="coObjectOP">第一个对象操作类型</param>
        /// <param name="relationInfo"></param>
        public void FeeSave(string opaction, FeeDetail feeInfo, CrmBizObjectType? crmObjectA, string coObjectOP, RelationInfo relationInfo, string strObjectATypeId, string orignalTypeID)
        {
            // Writes a fee either as new ("add") or as an update ("edit"), then rebuilds its
            // relations and sends sign and audit messages. Any other opaction writes nothing,
            // leaves returnValue empty and still runs the message block.
            try
            {
                string returnValue = "";

                BasicObjectManagerDAL basicDAL = new BasicObjectManagerDAL();
                ZalvoLio.DAL.FeeManagerDAL feeDAL = new ZalvoLio.DAL.FeeManagerDAL();
                FlowCoEmployeeManager flowCoEmployeeManager = new FlowCoEmployeeManager(CrmBizObjectType.费用);

                // Normalises the detail before any write. A null Amount becomes 0, and a null
                // Description becomes empty so DescriptionLen is its length. The creator is set to
                // the current user and Classification2 is forced to 0, on edits as well as adds.
                feeInfo.Amount = feeInfo.Amount.HasValue ? feeInfo.Amount : 0;
                feeInfo.Description = !string.IsNullOrEmpty(feeInfo.Description) ? feeInfo.Description : string.Empty;
                feeInfo.DescriptionLen = feeInfo.Description.Length;
                feeInfo.CreatorTypeID = CurrentUserInfo.TypeID;
                feeInfo.Classification2 = 0;

                // In a trial configuration no save is allowed once the DAL reports 100 or more
                // fees. The check also runs for edits, so with 100 stored fees even updating an
                // existing one throws.
                if (Configuration.Instance.isTrialVer && feeDAL.SelectFeeTotal() >= 100)
                {
                    throw new BusinessException(string.Format(Base.TrialVer_MAXData_INFO, "费用", 100));
                }
                if (opaction == "add")
                {
                    // New fees always start as CheckBefore. feeInfo is passed by ref, and the code
                    // below reads feeInfo.TypeID for the log and the relations, so the id the
                    // insert assigns must come back through it.
                    feeInfo.CheckStatus = CheckStateType.CheckBefore;
                    returnValue = feeDAL.InsertFee(ref feeInfo);
                    // Follow-up work runs only when the DAL returns "0". "-101" becomes
                    // FEE_SERIALNUMBERISEXIST further down, and any other value skips both without
                    // an error.
                    if (returnValue == "0")
                    {

                        // The log text is built by re-reading the stored fee, so it shows what was
                        // saved rather than the incoming object.
                        LogInfoManager.Singleton.AddLog(LogAction.Add, CrmBizObjectType.费用, GetLogDescriptionBy(feeInfo.TypeID));
                        // The first related object is linked only when both its type and its id
                        // are given and it is not 单团体; 单团体 links come from relationInfo.Interunit
                        // instead.
                        if (crmObjectA != null && !string.IsNullOrEmpty(strObjectATypeId) && crmObjectA.Value != CrmBizObjectType.单团体)
                            basicDAL.InsertCoObjectRelation(CoObjectDirection.当前作为从对象参数, CrmBizObjectType.费用, feeInfo.TypeID, crmObjectA.Value, strObjectATypeId, 0, "", coObjectOP);
                        // relationInfo must be non-null on this path, because RelationObject
                        // receives it and its Interunit is read right after.
                        flowCoEmployeeManager.RelationObject(relationInfo, feeInfo.TypeID);
                        if (!string.IsNullOrWhiteSpace(relationInfo.Interunit))
                        {
                            // Interunit is a comma-separated id list. Empty entries are dropped
                            // and each id is trimmed, so "a,,b " links "a" and "b".
                            string[] interunitids = relationInfo.Interunit.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                            foreach (string interunitid in interunitids)
                            {
                                // Each id is linked as a 单团体 object, with the fee on the
                                // subordinate side of the relation.
                                basicDAL.InsertCoObjectRelation(CoObjectDirection.当前作为从对象参数, CrmBizObjectType.费用, feeInfo.TypeID, CrmBizObjectType.单团体, interunitid.Trim(), 0, "", "");
                            }
                        }
                        // When the fee resubmits an earlier one, the old fee's relations and
                        // annexes are copied onto the new id, and FeeResubmit is told the current
                        // user, the old id and the new id.
                        if (!string.IsNullOrWhiteSpace(orignalTypeID))
                        {
                            basicDAL.CopyCoObjectRelations(CrmBizObjectType.费用, feeInfo.TypeID, orignalTypeID);
                            new AnnexManager().Copy(CrmBizObjectType.费用, orignalTypeID, CrmBizObjectType.费用, feeInfo.TypeID);
                            feeDAL.FeeResubmit(CurrentUserInfo.TypeID, orignalTypeID, feeInfo.TypeID);
                        }
                    }
                }
                else if (opaction == "edit")
                {
                    // An edit with a blank TypeID does nothing here: returnValue stays empty and
                    // no messages are removed.
                    if (!string.IsNullOrWhiteSpace(feeInfo.TypeID))
                    {
                        // ModifyDate is stamped before the update, so the stored record carries
                        // the edit time.
                        feeInfo.ModifyDate = DateTime.Now;
                        returnValue = new ZalvoLio.DAL.FeeManagerDAL().UpdateFee(feeInfo);
                        if (returnValue == "0")
                        {
                            LogInfoManager.Singleton.AddLog(LogAction.Edit, CrmBizObjectType.费用, GetLogDescriptionBy(feeInfo.TypeID));
                            flowCoEmployeeManager.RelationObject(relationInfo, feeInfo.TypeID);
                            // 单团体 links are replaced wholesale: all existing ones are deleted and
                            // rebuilt from Interunit, so an empty Interunit leaves the fee with
                            // none.
                            basicDAL.DeleteBatchCoObjectRelation(CrmBizObjectType.费用, feeInfo.TypeID, CrmBizObjectType.单团体, CoObjectDirection.当前作为从对象参数);
                            if (!string.IsNullOrWhiteSpace(relationInfo.Interunit))
                            {
                                string[] interunitids = relationInfo.Interunit.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                foreach (string interunitid in interunitids)
                                {
                                    basicDAL.InsertCoObjectRelation(CoObjectDirection.当前作为从对象参数, CrmBizObjectType.费用, feeInfo.TypeID, CrmBizObjectType.单团体, interunitid.Trim(), 0, "", "");
                                }
                            }
                        }
                        // Existing 费用 messages for this fee are removed whenever TypeID is
                        // present, even when UpdateFee did not return "0", before the new messages
                        // below are sent.
                        new MessageManager().Remove(MessageSourceType.费用, feeInfo.TypeID);
                    }
                }
                //修复费用不能重复编号
                if (returnValue == "-101")
                {
                    // Checked after both branches, so a duplicate serial number stops the save
                    // before any message goes out.
                    throw new BusinessException(ZalvoLio.Common.Resources.UILang.FlowManage.FEE_SERIALNUMBERISEXIST);
                }

                
                #region 费用需要审批的通知代码逻辑处理
                // One StringBuilder and one CrmImMessageInfo serve both the sign and the audit
                // message; only Content differs between them.
                StringBuilder content = new StringBuilder();
                {
                    // The loaded fee configuration gates each message separately: FeeMsgCtrRecOP
                    // controls the sign message and FeeMsgCtrSignOKOP the audit message, so one
                    // save can send both.
                    FeeConfigInfo feeConfig = ConfigBuilder.Create<FeeConfigInfo>(true);
                    CrmImMessageInfo msgInfo = new CrmImMessageInfo
                    {
                        MsgType = MessageType.业务消息,
                        SenderName = CurrentUserInfo.Name,
                        SenderTypeID = CurrentUserInfo.TypeID,
                        BeginSendTime = DateTime.Now,
                        IsRead = false,
                        SourceType = MessageSourceType.费用,
                        SourceTypeID = feeInfo.TypeID
                    };
                    List<string> msgReceivers = new List<string>();
                    //需要签收同时签收为空才通知签收人
                    if (feeConfig.FeeMsgCtrRecOP)
                    {
                        // isNeedSign is set when SignType is 无须签收, or otherwise when relationInfo
                        // has an empty Auditor. A message then goes out only if Signed also lists
                        // someone.
                        bool isNeedSign = false;
                        if (feeInfo.SignType == ZalvoLio.Model.SignMethodType.无须签收)
                        {
                            isNeedSign = true;
                        }
                        else if (relationInfo != null && string.IsNullOrEmpty(relationInfo.Auditor))
                        {
                            isNeedSign = true;
                        }
                        if (isNeedSign && relationInfo != null && !string.IsNullOrWhiteSpace(relationInfo.Signed))
                        {
                            // Signed is split on commas without dropping empty parts, so "a,,b"
                            // yields three receivers, one of them an empty string; the Count check
                            // below is therefore true whenever Signed is non-blank.
                            foreach (var m in relationInfo.Signed.Split(','))
                            {
                                msgReceivers.Add(m);
                            }
                            if ((msgReceivers != null && msgReceivers.Count > 0))
                            {
                                content.Append("请签收费用：【费用主题】" + feeInfo.Subject);
                                content.Append("【提交人】" + CurrentUserInfo.Name);
                                // The creation time written into the text is the current server
                                // time at sending, not a date stored on the fee.
                                content.Append("【创建时间】" + DateTime.Now);
                                ////添加链接

                                content.Append("『[RESLINK:查看详情|" + feeInfo.TypeID + "|" + (int)CrmBizObjectType.费用 + "]』");

                                msgInfo.Content = content.ToString();
                                new MessageManager().SendWithoutException(msgInfo, msgReceivers, false);
                            }
                        }
                    }
                    //需要审批同时审批为空才通知审批人
                    if (feeConfig.FeeMsgCtrSignOKOP && relationInfo != null && !string.IsNullOrWhiteSpace(relationInfo.Auditor))
                    {
                        // The signers from the sign message are cleared, so they are not also sent
                        // the audit message.
                        msgReceivers.Clear();
                        // With 全部通过 every listed auditor is told at once; with any other CheckType
                        // only the first id is told. Example: Auditor "a,b,c" notifies a, b and c
                        // under 全部通过 and only a otherwise.
                        if (feeInfo.CheckType == ZalvoLio.Model.CheckMethodType.全部通过)
                        {
                            foreach (var m in relationInfo.Auditor.Split(','))
                            {
                                msgReceivers.Add(m);
                            }
                        }
                        else
                        {
                            msgReceivers.Add(relationInfo.Auditor.Split(new char[] { ',' })[0]);
                        }
                        if ((msgReceivers != null && msgReceivers.Count > 0))
                        {
                            // Clearing drops the sign text built above, so the audit message
                            // stands alone.
                            content.Clear();
                            content.Append("请审批费用：【费用主题】" + feeInfo.Subject);
                            content.Append("【提交人】" + CurrentUserInfo.Name);
                            content.Append("【创建时间】" + DateTime.Now);
                            ////添加链接

                            content.Append("『[RESLINK:查看详情|" + feeInfo.TypeID + "|" + (int)CrmBizObjectType.费用 + "]』");

                            msgInfo.Content = content.ToString();
                            new MessageManager().SendWithoutException(msgInfo, msgReceivers, false);
                        }
                    }
                }
                #endregion
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        //新的保存方式
        public void FeeSave2(FeeDetail feeInfo, CrmBizObjectType? crmObjectA, string coObjectOP, RelationInfo relationInfo, string strObjectATypeId, string orignalTypeID)
        {
            // Saves a fee and its item lines through one DAL call. Add or edit is chosen by
            // whether feeInfo.TypeID is blank, not by an operation string. The items are checked
            // against the database before anything is written.
            try
            {
                ZalvoLio.DAL.FeeManagerDAL dal = new ZalvoLio.DAL.FeeManagerDAL();
                if (Configuration.Instance.isTrialVer && dal.SelectFeeTotal() >= 100)
                {
                    throw new BusinessException(string.Format(Base.TrialVer_MAXData_INFO, "费用", 100));
                }
                // At least one item is required: null or empty Items throws FEE_ITEMS_ISEMPTY,
                // after the trial limit check and before any write.
                if (feeInfo.Items == null || feeInfo.Items.Count <= 0)
                {
                    throw new BusinessException(UILang.FlowManage.FEE_ITEMS_ISEMPTY);
                }
                string returnValue = "";
                FlowCoEmployeeManager flowCoEmployeeManager = new FlowCoEmployeeManager(CrmBizObjectType.费用);
                BasicObjectManagerDAL basicDAL = new BasicObjectManagerDAL();

                feeInfo.Amount = feeInfo.Amount.HasValue ? feeInfo.Amount : 0;
                feeInfo.Description = !string.IsNullOrEmpty(feeInfo.Description) ? feeInfo.Description : string.Empty;
                feeInfo.DescriptionLen = feeInfo.Description.Length;
                feeInfo.CreatorTypeID = CurrentUserInfo.TypeID;
                feeInfo.Classification2 = 0;
                // IsOldData is set to false on every save through this method; FeeSave does not
                // touch it.
                feeInfo.IsOldData = false;

                // Items are serialised into one XML string under a Root element. Each Item has
                // FeeType, SourceBillType, SourceBillTypeID and Money as attributes, a RealDate
                // attribute only when set, and its Remark inside CDATA. Values are placed with
                // string.Format, so a null becomes empty attribute text. Example: an item with
                // Remark "taxi" and no RealDate ends in " ><![CDATA[taxi]]></Item>".
                StringBuilder itemsSb = new StringBuilder();
                itemsSb.Append("<Root>");
                itemsSb.Append( string.Join("", feeInfo.Items.Select((item) => { return string.Format("<Item FeeType=\"{0}\" SourceBillType=\"{1}\" SourceBillTypeID=\"{2}\" Money=\"{3}\" {4}><![CDATA[{5}]]></Item>", item.FeeType, item.SourceBillType, item.SourceBillTypeID, item.Money, item.RealDate != null ? string.Format("RealDate=\"{0}\"", item.RealDate.Value) : string.Empty, item.Remark); })));
                itemsSb.Append("</Root>");

                // The same XML first goes to GetFeeItemCheckInfo, keyed by the fee's TypeID or,
                // for a new fee, by orignalTypeID. Every returned row counts as an error, and
                // their Error texts, joined by line breaks, become one BusinessException, so
                // nothing is saved.
                DataTable dt = dal.GetFeeItemCheckInfo(string.IsNullOrWhiteSpace(feeInfo.TypeID) ? orignalTypeID : feeInfo.TypeID, itemsSb.ToString());
                if (dt.Rows.Count > 0)
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (DataRow dr in dt.Rows)
                    {
                        sb.Append(dr["Error"].ToString() + "\r\n");
                    }
                    throw new BusinessException(sb.ToString());
                }
                if (string.IsNullOrWhiteSpace(feeInfo.TypeID))
                {
                    feeInfo.CheckStatus = CheckStateType.CheckBefore;
                    // The insert receives the same XML text that was just checked, so the checked
                    // and the stored item sets match.
                    returnValue = dal.InsertFee2(feeInfo, itemsSb.ToString());
                    if (returnValue == "0")
                    {

                        // The follow-up matches FeeSave: log from the stored fee, first related
                        // object unless 单团体, co-employees, then 单团体 links from Interunit.
                        LogInfoManager.Singleton.AddLog(LogAction.Add, CrmBizObjectType.费用, GetLogDescriptionBy(feeInfo.TypeID));
                        if (crmObjectA != null && !string.IsNullOrEmpty(strObjectATypeId) && crmObjectA.Value != CrmBizObjectType.单团体)
                            new ZalvoLio.DAL.BasicObjectManagerDAL().InsertCoObjectRelation(CoObjectDirection.当前作为从对象参数, CrmBizObjectType.费用, feeInfo.TypeID, crmObjectA.Value, strObjectATypeId, 0, "", coObjectOP);
                        flowCoEmployeeManager.RelationObject(relationInfo, feeInfo.TypeID);
                        if (!string.IsNullOrWhiteSpace(relationInfo.Interunit))
                        {
                            string[] interunitids = relationInfo.Interunit.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                            foreach (string interunitid in interunitids)
                            {
                                basicDAL.InsertCoObjectRelation(CoObjectDirection.当前作为从对象参数, CrmBizObjectType.费用, feeInfo.TypeID, CrmBizObjectType.单团体, interunitid.Trim(), 0, "", "");
                            }
                        }
                        // Each item that names both a source bill type and a source bill id also
                        // links the fee to that bill as a subordinate relation; items missing
                        // either are skipped.
                        foreach (var f in feeInfo.Items)
                        {
                            if (f.SourceBillType != null && !string.IsNullOrWhiteSpace(f.SourceBillTypeID))
                            {
                                basicDAL.InsertCoObjectRelation(CoObjectDirection.当前作为从对象参数, CrmBizObjectType.费用, feeInfo.TypeID, f.SourceBillType.Value, f.SourceBillTypeID, 0, "", "");
                            }
                        }
                        if (!string.IsNullOrWhiteSpace(orignalTypeID))
                        {
                            basicDAL.CopyCoObjectRelations(CrmBizObjectType.费用, feeInfo.TypeID, orignalTypeID);
                            new AnnexManager().Copy(CrmBizObjectType.费用, orignalTypeID, CrmBizObjectType.费用, feeInfo.TypeID);
                            dal.FeeResubmit(CurrentUserInfo.TypeID, orignalTypeID, feeInfo.TypeID);
                        }
                    }
                }
                else
                {
                    // The update path stamps ModifyDate and sends the same checked XML. On "0" it
                    // re-creates the 单团体 links from Interunit.
                    feeInfo.ModifyDate = DateTime.Now;
                    returnValue = dal.UpdateFee2(feeInfo, itemsSb.ToString());
                    if (returnValue == "0")
                    {
                        LogInfoManager.Singleton.AddLog(LogAction.Edit, CrmBizObjectType.费用, GetLogDescriptionBy(feeInfo.TypeID));
                        flowCoEmployeeManager.RelationObject(relationInfo, feeInfo.TypeID);
                        basicDAL.DeleteBatchCoObjectRelation(CrmBizObjectType.费用, feeInfo.TypeID, CrmBizObjectType.单团体, CoObjectDirection.当前作为从对象参数);
                        if (!string.IsNullOrWhiteSpace(relationInfo.Interunit))
                        {
                            string[] interunitids = relationInfo.Interunit.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                            foreach (string interunitid in interunitids)
                            {
                                basicDAL.InsertCoObjectRelation(CoObjectDirection.当前作为从对象参数, CrmBizObjectType.费用, feeInfo.TypeID, CrmBizObjectType.单团体, interunitid.Trim(), 0, "", "");
                            }
                        }
                        //先删除
                        basicDAL.DeleteBatchCoObjectRelation(CrmBizObjectType.费用, feeInfo.TypeID, CrmBizObjectType.商机产品, CoObjectDirection.当前作为从对象参数);
                        basicDAL.DeleteBatchCoObjectRelation(CrmBizObjectType.费用, feeInfo.TypeID, CrmBizObjectType.合同产品, CoObjectDirection.当前作为从对象参数);
                        // Together with the deletes for 商机产品 and 合同产品 just above, this re-creates
                        // source-bill links from the current items only. An item dropped in this
                        // edit therefore loses its link.
                        foreach (var f in feeInfo.Items)
                        {
                            if (f.SourceBillType != null && !string.IsNullOrWhiteSpace(f.SourceBillTypeID))
                            {
                                basicDAL.InsertCoObjectRelation(CoObjectDirection.当前作为从对象参数, CrmBizObjectType.费用, feeInfo.TypeID, f.SourceBillType.Value, f.SourceBillTypeID, 0, "", "");
                            }
                        }
                    }
                    // As in FeeSave, old 费用 messages for the fee are removed on every update,
                    // whatever UpdateFee returned.
                    new MessageManager().Remove(MessageSourceType.费用, feeInfo.TypeID);
                }
                //修复费用不能重复编号
                if (returnValue == "-101")
                {
                    // Checked before the message block, so a duplicate serial number sends
                    // nothing.
                    throw new BusinessException(ZalvoLio.Common.Resources.UILang.FlowManage.FEE_SERIALNUMBERISEXIST);
                }
                #region 费用需要审批的通知代码逻辑处理
                StringBuilder content = new StringBuilder();
                {
                    // Same message rules as FeeSave: FeeMsgCtrRecOP gates the sign message and
                    // FeeMsgCtrSignOKOP the audit message, with both sharing one message object
                    // and one builder.
                    FeeConfigInfo feeConfig = ConfigBuilder.Create<FeeConfigInfo>(true);
                    CrmImMessageInfo msgInfo = new CrmImMessageInfo
                    {
                        MsgType = MessageType.业务消息,
                        SenderName = CurrentUserInfo.Name,
                        SenderTypeID = CurrentUserInfo.TypeID,
                        BeginSendTime = DateTime.Now,
                        IsRead = false,
                        SourceType = MessageSourceType.费用,
                        SourceTypeID = feeInfo.TypeID
                    };
                    List<string> msgReceivers = new List<string>();
                    //需要签收同时签收为空才通知签收人
                    if (feeConfig.FeeMsgCtrRecOP)
                    {
                        bool isNeedSign = false;
                        // Same isNeedSign rule as in FeeSave: 无须签收, or otherwise an empty Auditor,
                        // turns it on.
                        if (feeInfo.SignType == ZalvoLio.Model.SignMethodType.无须签收)
                        {
                            isNeedSign = true;
                        }
                        else if (relationInfo != null && string.IsNullOrEmpty(relationInfo.Auditor))
                        {
                            isNeedSign = true;
                        }
                        if (isNeedSign && relationInfo != null && !string.IsNullOrWhiteSpace(relationInfo.Signed))
                        {
                            foreach (var m in relationInfo.Signed.Split(','))
                            {
                                msgReceivers.Add(m);
                            }
                            if ((msgReceivers != null && msgReceivers.Count > 0))
                            {
                                content.Append("请签收费用：【费用主题】" + feeInfo.Subject);
                                content.Append("【提交人】" + CurrentUserInfo.Name);
                                content.Append("【创建时间】" + DateTime.Now);
                                ////添加链接

                                content.Append("『[RESLINK:查看详情|" + feeInfo.TypeID + "|" + (int)CrmBizObjectType.费用 + "]』");

                                msgInfo.Content = content.ToString();
                                new MessageManager().SendWithoutException(msgInfo, msgReceivers, false);
                            }
                        }
                    }
                    //需要审批同时审批为空才通知审批人
                    if (feeConfig.FeeMsgCtrSignOKOP && relationInfo != null && !string.IsNullOrWhiteSpace(relationInfo.Auditor))
                    {
                        msgReceivers.Clear();
                        // Same receiver rule as in FeeSave: all auditors under 全部通过, otherwise
                        // only the first.
                        if (feeInfo.CheckType == ZalvoLio.Model.CheckMethodType.全部通过)
                        {
                            foreach (var m in relationInfo.Auditor.Split(','))
                            {
                                msgReceivers.Add(m);
                            }
                        }
                        else
                        {
                            // The split keeps empty parts, so an Auditor value starting with a
                            // comma, such as ",b", yields an empty first receiver.
                            msgReceivers.Add(relationInfo.Auditor.Split(new char[] { ',' })[0]);
                        }
                        if ((msgReceivers != null && msgReceivers.Count > 0))
                        {
                            content.Clear();
                            content.Append("请审批费用：【费用主题】" + feeInfo.Subject);
                            content.Append("【提交人】" + CurrentUserInfo.Name);
                            content.Append("【创建时间】" + DateTime.Now);
                            ////添加链接

                            content.Append("『[RESLINK:查看详情|" + feeInfo.TypeID + "|" + (int)CrmBizObjectType.费用 + "]』");

                            msgInfo.Content = content.ToString();
                            new MessageManager().SendWithoutException(msgInfo, msgReceivers, false);
                        }
                    }
                }
                #endregion

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 取出费用基本信息列表
        /// </summary>
        /// <param name="searchFilter">查询参数对象</param>
        /// <param name="pageIndex">起始查询的页索引</param>
        /// <param name="pageSize">每页记录数</param>
        /// <param name="returnAll">是否返回全部 0：返回页数据，1：返回全部数据</param>
        /// <returns>费用基本信息列表</returns>
        public ListAndTotalCount<FeeInfo> GetMyFeeList(FeeSearchFilter searchFilter, int pageIndex, int pageSize, int returnAll)
        {
            try
            {
                // The filter is rewritten by initFilter first, so after the call the caller sees
                // the defaults on its own object.
                initFilter(searchFilter);
                // The final false asks for page rows rather than the column totals that
                // GetMyFeeList_ColTotal asks for with true.
                DataTable dataTable = new ZalvoLio.DAL.FeeManagerDAL().SelectMyFeeList(searchFilter, pageIndex, pageSize, returnAll, false);
                List<FeeInfo> returnList = new List<FeeInfo>();
                foreach (DataRow row in dataTable.Rows)
                {
                    returnList.Add(new FeeInfo(row));
                }
                // TotalCount comes from the RecordCount column of the first row, so a page with no
                // rows reports 0.
                return new ListAndTotalCount<FeeInfo>
                {
                    TotalCount = dataTable.Rows.Count > 0 && dataTable.Rows[0]["RecordCount"] != null ? (int)dataTable.Rows[0]["RecordCount"] : 0,
                    List = returnList
                };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Runs the same query as GetMyFeeList with paging arguments zeroed and the last flag true,
        /// and returns the DAL's table unchanged.
        /// </summary>
        public DataTable GetMyFeeList_ColTotal(FeeSearchFilter searchFilter)
        {
            try
            {
                initFilter(searchFilter);
                return new ZalvoLio.DAL.FeeManagerDAL().SelectMyFeeList(searchFilter, 0, 0, 0, true);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取费用审批列表基本面。
        /// </summary>
        /// <param name="searchFilter">查询参数对象</param>
        /// <param name="pageIndex">起始记录的页索引</param>
        /// <param name="pageSize">每页的费用记录数</param>
        /// <param name="returnAll">是否返回全部 0：返回页数据，1：返回全部数据</param>
        /// <returns></returns>
        public ListAndTotalCount<FeeInfo> GetCheckFeeList(FeeSearchFilter searchFilter, int pageIndex, int pageSize, int returnAll)
        {
            try
            {
                // Same shape as GetMyFeeList, over SelectCheckFeeList, and with the same
                // initFilter rewrite of the caller's filter.
                initFilter(searchFilter);
                DataTable dataTable = new ZalvoLio.DAL.FeeManagerDAL().SelectCheckFeeList(searchFilter, pageIndex, pageSize, returnAll, false);
                List<FeeInfo> returnList = new List<FeeInfo>();
                foreach (DataRow row in dataTable.Rows)
                {
                    returnList.Add(new FeeInfo(row));
                }
                return new ListAndTotalCount<FeeInfo>
                {
                    TotalCount = dataTable.Rows.Count > 0 && dataTable.Rows[0]["RecordCount"] != null ? (int)dataTable.Rows[0]["RecordCount"] : 0,
                    List = returnList
                };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Column-total counterpart of GetCheckFeeList: paging zeroed, last flag true, raw table
        /// returned.
        /// </summary>
        public DataTable GetCheckFeeList_ColTotal(FeeSearchFilter searchFilter)
        {
            try
            {
                initFilter(searchFilter);
                return new ZalvoLio.DAL.FeeManagerDAL().SelectCheckFeeList(searchFilter, 0, 0, 0, true);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取费用审批列表基本面。
        /// </summary>
        /// <param name="searchFilter">查询参数对象</param>
        /// <param name="pageIndex">起始记录的页索引</param>
        /// <param name="pageSize">每页的费用记录数</param>
        /// <param name="returnAll">是否返回全部 0：返回页数据，1：返回全部数据</param>
        /// <returns></returns>
        public ListAndTotalCount<FeeInfo> GetFeeReceiveList(FeeSearchFilter searchFilter, int pageIndex, int pageSize, int returnAll)
        {
            try
            {
                // Same shape as GetMyFeeList, over SelectFeeReceiveList.
                initFilter(searchFilter);
                DataTable dataTable = new ZalvoLio.DAL.FeeManagerDAL().SelectFeeReceiveList(searchFilter, pageIndex, pageSize, returnAll, false);
                List<FeeInfo> returnList = new List<FeeInfo>();
                foreach (DataRow row in dataTable.Rows)
                {
                    returnList.Add(new FeeInfo(row));
                }
                return new ListAndTotalCount<FeeInfo>
                {
                    TotalCount = dataTable.Rows.Count > 0 && dataTable.Rows[0]["RecordCount"] != null ? (int)dataTable.Rows[0]["RecordCount"] : 0,
                    List = returnList
                };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Column-total counterpart of GetFeeReceiveList, returning the DAL's table as is.
        /// </summary>
        public DataTable GetFeeReceiveList_ColTotal(FeeSearchFilter searchFilter)
        {
            try
            {
                initFilter(searchFilter);
                return new ZalvoLio.DAL.FeeManagerDAL().SelectFeeReceiveList(searchFilter, 0, 0, 0, true);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 取出所有费用基本信息列表
        /// </summary>
        /// <param name="searchFilter">查询参数对象</param>
        /// <param name="pageIndex">起始查询的页索引</param>
        /// <param name="pageSize">每页记录数</param>
        /// <param name="returnAll">是否返回全部 0：返回页数据，1：返回全部数据</param>
        /// <returns>费用基本信息列表</returns>
        public ListAndTotalCount<FeeInfo> GetAllFeeList(FeeSearchFilter searchFilter, int pageIndex, int pageSize, int returnAll)
        {
            try
            {
                initFilter(searchFilter);
                DataTable dataTable = new ZalvoLio.DAL.FeeManagerDAL().SelectAllFeeList(searchFilter, pageIndex, pageSize, returnAll, false);

                // The result is built empty and filled in place, so retObj.List must already be a
                // list after ListAndTotalCount's parameterless construction.
                ListAndTotalCount<FeeInfo> retObj = new ListAndTotalCount<FeeInfo>();
                retObj.TotalCount = dataTable.Rows.Count > 0 && dataTable.Rows[0]["RecordCount"] != null ? (int)dataTable.Rows[0]["RecordCount"] : 0;
                foreach (DataRow row in dataTable.Rows)
                {
                    retObj.List.Add(new FeeInfo(row));
                }

                return retObj;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Column-total counterpart of GetAllFeeList: paging zeroed, last flag true.
        /// </summary>
        public DataTable GetAllFeeList_ColTotal(FeeSearchFilter searchFilter)
        {
            try
            {
                initFilter(searchFilter);
                return new ZalvoLio.DAL.FeeManagerDAL().SelectAllFeeList(searchFilter, 0, 0, 0, true);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 取出所有可用的费用基本信息列表
        /// </summary>
        /// <param name="searchFilter">查询参数对象</param>
        /// <param name="pageIndex">起始查询的页索引</param>
        /// <param name="pageSize">每页记录数</param>
        /// <param name="returnAll">是否返回全部 0：返回页数据，1：返回全部数据</param>
        /// <returns>费用基本信息列表</returns>
        public List<FeeInfo> GetAllFee(FeeSearchFilter searchFilter, int pageIndex, int pageSize, int returnAll)
        {
            try
            {
                // Same query as GetAllFeeList, but it returns only the rows and drops RecordCount.
                initFilter(searchFilter);
                DataTable dataTable = new ZalvoLio.DAL.FeeManagerDAL().SelectAllFeeList(searchFilter, pageIndex, pageSize, returnAll, false);

                List<FeeInfo> list = new List<FeeInfo>();
                foreach (DataRow row in dataTable.Rows)
                {
                    list.Add(new FeeInfo(row));
                }

                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion

        #region 费用列表关系到的对象
        /// <summary>
        /// 费用列表关系到的对象
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <param name="pageIndex">起始查询的页索引</param>
        /// <param name="pageSize">每页记录数</param>
        /// <param name="sortStr">排序字符串</param>
        /// <returns>费用信息列表</returns>
        public ListAndTotalCount<FeeInfo> GetCoFeeList(FeeSearchFilter filter, int pageIndex, int pageSize, string sortStr)
        {
            try
            {
                int totalCount;
                // Unlike the other list methods, this one does not run the filter through
                // initFilter, so no defaults are applied and the caller's EmployeeTypeID stays in
                // effect. The total comes back through the out parameter, not a RecordCount
                // column.
                DataTable dataTable = new ZalvoLio.DAL.FeeManagerDAL().SelectCoFeeList(filter, pageIndex, pageSize, sortStr, out totalCount);
                ListAndTotalCount<FeeInfo> retObj = new ListAndTotalCount<FeeInfo>
                {
                    List = new List<FeeInfo>(),
                    TotalCount = totalCount
                };
                // A null or empty table still yields a result with a non-null, empty List and the
                // DAL's total.
                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    foreach (DataRow row in dataTable.Rows)
                    {
                        retObj.List.Add(new FeeInfo(row));
                    }
                }
                return retObj;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 取出相关费用列表
        /// </summary>
        /// <param name="mainObjectType">对象类型</param>
        /// <param name="mainObjectId">对象标识号</param>
        /// <returns>相关费用列表</returns>
        public DataTable GetCoFeeList(CrmBizObjectType mainObjectType, string mainObjectId)
        {
            try
            {
                // Returns the DAL's table directly, with the paging arguments fixed in the call.
                return new ZalvoLio.DAL.FeeManagerDAL().SelectCoFeeList(mainObjectType, mainObjectId, 0, -1, 30);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion
        #region 批量导出
        /// <summary>
        /// 构造导出数据
        /// </summary>
        /// <param name="ColumnName"></param>
        /// <param name="feelist"></param>
        /// <returns></returns>
        private DataTable BulidExportTable(List<string> ColumnName, List<FeeInfo> feelist)
        {
            // Builds an export table whose columns are the display names of the requested keys, in
            // request order, each typed object. Two keys that map to the same name share one
            // column.
            DataTable dt = new DataTable();
            string colname;

            foreach (string key in ColumnName)
            {
                colname = GetColumnCHNName(key);
                if (!dt.Columns.Contains(colname))
                {
                    dt.Columns.Add(colname, typeof(object));
                }
            }
            Type type;
            DataRow row;
            foreach (FeeInfo item in feelist)
            {
                type = item.GetType();
                row = dt.NewRow();
                foreach (var key in ColumnName)
                {
                    colname = GetColumnCHNName(key);
                    // Values are read by reflection from the FeeInfo property with exactly the
                    // key's name. A key with no such property still gets a column, but its cells
                    // stay DBNull. Example: keys "Subject", "Amount" and "Foo" give columns 费用主题,
                    // 金额 and Foo, and Foo stays empty when FeeInfo has no Foo property.
                    if (type.GetProperty(key) != null && dt.Columns.Contains(colname))
                    {
                        row[colname] = type.GetProperty(key).GetValue(item, null);
                    }
                }
                dt.Rows.Add(row);
            }
            return dt;
        }

        /// <summary>
        /// Exports what SelectFeeListForExport returns for the filter and pageSize after initFilter
        /// has rewritten the filter. Exceptions from this method are not wrapped and reach the
        /// caller as thrown.
        /// </summary>
        public DataTable GetAllExportData(List<string> ColumnName, FeeSearchFilter filter, int pageIndex, int pageSize)
        {
            initFilter(filter);
            List<FeeInfo> feelist = new List<FeeInfo>();
            DataTable dt = new ZalvoLio.DAL.FeeManagerDAL().SelectFeeListForExport(filter, pageSize);
            foreach (DataRow row in dt.Rows)
            {
                feelist.Add(new FeeInfo(row));
            }
            // The export is logged even when no rows were found.
            LogInfoManager.Singleton.AddLog(ZalvoLio.Model.LogAction.DataExport, ZalvoLio.Model.CrmBizObjectType.费用, "批量导出数据");
            return BulidExportTable(ColumnName, feelist);
        }

        public DataTable GetExportData(string typeId, List<string> ColumnName)
        {
            try
            {
                List<FeeInfo> feelist = new List<FeeInfo>();
                DataTable dt = new ZalvoLio.DAL.FeeManagerDAL().SelectFeeListForExport(typeId);
                foreach (DataRow row in dt.Rows)
                {
                    feelist.Add(new FeeInfo(row));
                }
                // A log entry is written only when a row came back, and it names that first row's
                // Subject.
                if (feelist.Count > 0)
                {
                    LogInfoManager.Singleton.AddLog(ZalvoLio.Model.LogAction.DataExport, ZalvoLio.Model.CrmBizObjectType.费用, "导出一条数据:" + feelist[0].Subject);
                }
                return BulidExportTable(ColumnName, feelist);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Maps property keys to the Chinese captions used in export columns and log text. The
        /// Hashtable compares keys case-sensitively, and an unknown key comes back unchanged.
        /// Example: "Amount" returns 金额 and "amount" returns amount.
        /// </summary>
        public string GetColumnCHNName(string htKey)
        {
            Hashtable htValues = new Hashtable();
            htValues.Add("Subject", "费用主题");
            htValues.Add("Amount", "金额");
            htValues.Add("StyleName", "费用类型");
            htValues.Add("Classification1Name", "关联项目");
            htValues.Add("CheckTypeName", "审批方式");
            htValues.Add("SignTypeName", "签收方式");
            htValues.Add("SerialNumber", "费用编号");
            htValues.Add("CheckStatusName", "费用状态");
            htValues.Add("DepartmentName", "归属部门");
            htValues.Add("ActualOccurTime", "费用发生时间");

            htValues.Add("CreatorName", "申报人");
            htValues.Add("CreateDate", "申报时间");
            htValues.Add("ModifyDate", "修改时间");
            htValues.Add("Description", "描述");

            if (htValues.ContainsKey(htKey))
            {
                return htValues[htKey].ToString();
            }
            return htKey;
        }
        #endregion

        public bool HasHistory(string szTypeID)
        {
            try
            {
                // Delegates to the DAL with the object type fixed to 费用.
                return new ZalvoLio.DAL.FeeManagerDAL().HasHistory(szTypeID, CrmBizObjectType.费用);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #region LogDescription

        /// <summary>
        /// Builds the operation-log text for a fee as caption:value pairs. Captions come from
        /// GetColumnCHNName, and every pair, the last one included, is followed by
        /// LogInfoManager.Singleton.Seg. Example: "TypeID:" + id + Seg + "费用编号:" + SerialNumber +
        /// Seg and so on.
        /// </summary>
        private string GetLogDescription(FeeDetail newInfo)
        {
            FieldTemplateListQueryFilter fieldtempFilter = new FieldTemplateListQueryFilter
            {
                CobjectType = CrmBizObjectType.费用,
                FieldType = FieldTemplateFieldType.自定义的,
                TemplateId = 1,
                TemplateUsedType = FieldTemplateUsedType.NewOrEditUiUsed

            };

            new TemplateFieldManager().GetFieldList(fieldtempFilter, null, null, null);

            StringBuilder logDescription = new StringBuilder();


            // TypeID has no caption entry, so it is written under its literal name.
            logDescription.Append("TypeID:" + newInfo.TypeID + LogInfoManager.Singleton.Seg);
            logDescription.Append(GetColumnCHNName("SerialNumber") + ":" + newInfo.SerialNumber + LogInfoManager.Singleton.Seg);
            logDescription.Append(GetColumnCHNName("Subject") + ":" + newInfo.Subject + LogInfoManager.Singleton.Seg);
            logDescription.Append(GetColumnCHNName("ActualOccurTime") + ":" + newInfo.ActualOccurTime + LogInfoManager.Singleton.Seg);
            logDescription.Append(GetColumnCHNName("Amount") + ":" + newInfo.Amount + LogInfoManager.Singleton.Seg);
            logDescription.Append(GetColumnCHNName("StyleName") + ":" + newInfo.StyleName + LogInfoManager.Singleton.Seg);
            logDescription.Append(GetColumnCHNName("Classification1Name") + ":" + newInfo.Classification1Name + LogInfoManager.Singleton.Seg);
            logDescription.Append(GetColumnCHNName("DepartmentName") + ":" + newInfo.DepartmentName + LogInfoManager.Singleton.Seg);
            
            logDescription.Append(GetColumnCHNName("CheckTypeName") + ":" + newInfo.CheckTypeName + LogInfoManager.Singleton.Seg);
            logDescription.Append(GetColumnCHNName("SignTypeName") + ":" + newInfo.SignTypeName + LogInfoManager.Singleton.Seg);

            logDescription.Append(GetColumnCHNName("Description") + ":" + newInfo.Description + LogInfoManager.Singleton.Seg);

            return logDescription.ToString();
        }

        private string GetLogDescriptionBy(string typeId)
        {
            // Reloads the stored fee, so this works only while the fee exists. FeeRemove calls it
            // before deleting, and the save paths call it after writing.
            return GetLogDescription(GetFeeDetails(typeId));
        }

        #endregion
    }
}
