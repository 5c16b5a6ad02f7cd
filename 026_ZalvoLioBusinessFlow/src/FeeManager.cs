/*
 * Expense claim business logic that turns UI requests into FeeManagerDAL calls, maps the returned
 * tables into FeeInfo, FeeDetail and statistic objects, and sends notices. Most public methods
 * share one handler: CrmCustomException is rethrown untouched, and anything else is logged with
 * UILang.Base.UNKNOWN_ERROR and rethrown as ProgramException carrying only its message. FeeSave2
 * validates a claim, writes it and its items as XML, rebuilds object relations, drives the
 * workflow, sends notices and queues a background task. List and export methods first normalise
 * the caller's FeeSearchFilter with initFilter. Most reads also lazily clean each record's HTML
 * description through the GetAbstractAndMobileDescption overloads, which can write back to the
 * database.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;
using ZalvoLio.BaseClass;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Frame.BehindTask;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.Configuration;
using ZalvoLio.PubBusiness.LogManage;
using ZalvoLio.PubBusiness.Message;
using ZalvoLio.PubBusiness.Template;

namespace ZalvoLio.Business.Flow
{
    /// <summary>
    /// Keeps one FeeManagerDAL per instance and the logged-in user passed to the base class.
    /// CurrentUserInfo is stamped onto filters, records, relations and log entries throughout, so
    /// one instance acts for one user.
    /// </summary>
    public class FeeManager : CrmBllBase, IComment
    {
        /// <summary>
        /// Created in the constructor and reused for the fee table queries and updates. The other
        /// DAL and manager objects in this class are created per call instead.
        /// </summary>
        private FeeManagerDAL Dal;

        public FeeManager(LoginUserInfo user)
            : base(user)
        {
            this.Dal = new FeeManagerDAL();
        }

        #region 费用-统计
        /// <summary>
        /// Passes the chart filter straight to the data layer and returns its table unchanged.
        /// </summary>
        public DataTable GetFeeStyleChart(OperateChartFilter filter)
        {
            try
            {
                return Dal.SelectFeeStyleChart(filter);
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
        /// Returns the first row of the summary query. It returns null when the query yields no
        /// table or no rows, so callers must check for null before reading columns.
        /// </summary>
        public DataRow GetFeeStyleReport(OperateChartFilter filter)
        {
            try
            {
                DataTable ret = Dal.SelectFeeStyleReport(filter);
                if (ret != null && ret.Rows.Count > 0)
                {
                    return ret.Rows[0];
                }
                else
                {
                    return null;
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

        /// <summary>
        /// Same pass-through as GetFeeStyleChart, using the employee chart query instead.
        /// </summary>
        public DataTable GetFeeEmployeeChart(OperateChartFilter filter)
        {
            try
            {
                return Dal.SelectFeeEmployeeChart(filter);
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
        /// Like GetFeeStyleReport: the first row of the employee report query, or null when nothing
        /// comes back.
        /// </summary>
        public DataRow GetFeeEmployeeReport(OperateChartFilter filter)
        {
            try
            {
                DataTable ret = Dal.SelectFeeEmployeeReport(filter);
                if (ret != null && ret.Rows.Count > 0)
                {
                    return ret.Rows[0];
                }
                else
                {
                    return null;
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

        #region 费用-单条历史数据清洗 for 批注
        /// <summary>
        /// Lazily cleans one list record. The stored description is reloaded only when
        /// DataCleaningOk is null or 0; any other flag value leaves the record alone. It then
        /// derives the plain-text abstract and the mobile text and writes them with the flag set to
        /// 1. If no detail row is found it returns without writing, so a later call tries again.
        /// </summary>
        public void GetAbstractAndMobileDescption(FeeInfo topic)
        {
            if (topic == null)
            {
                return;
            }
            if (!topic.DataCleaningOk.HasValue || (topic.DataCleaningOk.HasValue && topic.DataCleaningOk.Value == 0))
            {
                string desc;
                DataTable dt = Dal.SelectFeeDetails(topic.TypeID);
                if (dt != null && dt.Rows.Count > 0)
                {
                    desc = Convert.ToString(dt.Rows[0]["description"]);
                }
                else
                {
                    return;
                }
                // A separate FeeDetail is built for the update, holding only the id, the flag and
                // the derived texts. With an empty description the update still runs and sets the
                // flag, leaving the text fields null, so the record is not retried.
                FeeDetail param = new FeeDetail();
                param.TypeID = topic.TypeID;
                param.DataCleaningOk = 1;
                if (!string.IsNullOrEmpty(desc))
                {
                    param.ClearHtmlAbstract = desc.ClearHtml();
                    param.MobileDescription = desc.HtmlDataClearingForMobile();
                    param.Description = desc;
                }
                Dal.UpdateAbstractAndMobileDescption(param);
                // The write is mirrored onto the in-memory record so the caller sees the abstract
                // without another query. Only the abstract is copied back; MobileDescription on
                // the FeeInfo stays as it was loaded.
                topic.DataCleaningOk = 1;
                topic.ClearHtmlAbstract = param.ClearHtmlAbstract;
            }
        }

        /// <summary>
        /// Cleans a FeeDetail in place. For an uncleaned record (flag null or 0) it uses the
        /// object's own Description and queries the database only when that is empty; the texts and
        /// flag are set on the object, which is then passed whole to the update. For an already
        /// cleaned record whose ClearHtmlAbstract is null, the stored cleaned texts are copied in
        /// from the database with no write.
        /// </summary>
        public void GetAbstractAndMobileDescption(FeeDetail topic)
        {
            if (topic == null)
            {
                return;
            }
            if (!topic.DataCleaningOk.HasValue || (topic.DataCleaningOk.HasValue && topic.DataCleaningOk.Value == 0))
            {
                string desc = topic.Description;
                if (string.IsNullOrEmpty(desc))
                {
                    DataTable dt = Dal.SelectFeeDetails(topic.TypeID);
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        desc = Convert.ToString(dt.Rows[0]["description"]);
                    }
                    else
                    {
                        return;
                    }
                }
                if (!string.IsNullOrEmpty(desc))
                {
                    topic.ClearHtmlAbstract = desc.ClearHtml();
                    topic.MobileDescription = desc.HtmlDataClearingForMobile();
                    topic.Description = desc;
                }
                // The flag is set even when no description text exists, so a record with an empty
                // description is written once and skipped on later calls.
                topic.DataCleaningOk = 1;
                Dal.UpdateAbstractAndMobileDescption(topic);
                // Returning here keeps the freshly derived texts from being overwritten by the
                // stored-values reload below.
                return;
            }
            if (topic.ClearHtmlAbstract == null)
            {
                // 如果历史数据一直被修改导致没有被消重  并且已经被静态化 则在发费用消息的时候需要补上消重的文本
                DataTable dt = Dal.SelectFeeDetails(topic.TypeID);
                if (dt != null && dt.Rows.Count > 0)
                {
                    topic.ClearHtmlAbstract = Convert.ToString(dt.Rows[0]["ClearHtmlAbstract"]);
                    topic.MobileDescription = Convert.ToString(dt.Rows[0]["MobileDescription"]);
                    topic.Description = Convert.ToString(dt.Rows[0]["description"]);
                }
            }
        }

        /// <summary>
        /// Row overload for raw tables. It returns true only when it wrote an update, which tells
        /// the caller to reload the row. It returns false when the row has no DataCleaningOk
        /// column, when the flag is already truthy, or when no detail row can be found.
        /// </summary>
        public bool GetAbstractAndMobileDescption(DataRow dr)
        {
            if (dr.Table.Columns.IndexOf("DataCleaningOk") > -1)
            {
                // DBNull counts as not cleaned. Other values go through Convert.ToBoolean, so a
                // stored 1 means cleaned and 0 means not cleaned.
                if (Convert.ToBoolean(dr["DataCleaningOk"] == DBNull.Value ? false : dr["DataCleaningOk"]))
                {
                    return false;
                }
                string desc = null;
                // A row that carries a ContractItem column uses that text as the description and
                // skips the detail query.
                if (dr.Table.Columns.IndexOf("ContractItem") > -1)
                {
                    desc = dr["ContractItem"].ToString();
                }
                else
                {
                    DataTable dt = Dal.SelectFeeDetails(dr["typeid"].ToString());
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        desc = Convert.ToString(dt.Rows[0]["description"]);
                    }
                    else
                    {
                        return false;
                    }
                }
                FeeDetail param = new FeeDetail();
                param.DataCleaningOk = 1;
                param.TypeID = dr["TypeID"].ToString();
                if (!string.IsNullOrEmpty(desc))
                {
                    param.ClearHtmlAbstract = desc.ClearHtml();
                    param.MobileDescription = desc.HtmlDataClearingForMobile();
                    param.Description = desc;
                }
                Dal.UpdateAbstractAndMobileDescption(param);
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion

        #region 查询
        /// <summary>
        /// 对查询条件入参进行转换
        /// </summary>
        /// <param name="filter">入参</param>
        private void initFilter(FeeSearchFilter filter)
        {
            // Fallback amount limits, applied below when MinAmount or MaxAmount is unset, so the
            // list queries always receive both bounds.
            long minAmount = -99999999999L;
            long maxAmount = 99999999999L;
            // Keywords are trimmed and passed through ReplaceSqlInjectChar. Null or whitespace
            // becomes an empty string rather than null, and the same applies to an empty Style
            // below.
            filter.Keywords = filter.Keywords != null && !string.IsNullOrWhiteSpace(filter.Keywords) ? filter.Keywords.Trim().ReplaceSqlInjectChar() : string.Empty;
            filter.Style = filter.Style != null && !string.IsNullOrEmpty(filter.Style) ? filter.Style.Trim() : string.Empty;
            // Unset classifications become 0, so the query always receives a number.
            filter.Classification1 = filter.Classification1.HasValue ? filter.Classification1 : 0;
            filter.Classification2 = filter.Classification2.HasValue ? filter.Classification2 : 0;
            // Each date bound is adjusted only when it is set: lower limits go through ToMorning
            // and upper limits through ToLateNight. Unset bounds stay null.
            if (filter.RealDateLowerLimit.HasValue)
            {
                filter.RealDateLowerLimit = filter.RealDateLowerLimit.Value.ToMorning();
            }
            if (filter.RealDateUpperLimit.HasValue)
            {
                filter.RealDateUpperLimit = filter.RealDateUpperLimit.Value.ToLateNight();
            }
            if (filter.DateLowerLimit.HasValue)
            {
                filter.DateLowerLimit = filter.DateLowerLimit.Value.ToMorning();
            }
            if (filter.DateUpperLimit.HasValue)
            {
                filter.DateUpperLimit = filter.DateUpperLimit.Value.ToLateNight();
            }
            filter.MinAmount = filter.MinAmount.HasValue ? filter.MinAmount : minAmount;
            filter.MaxAmount = filter.MaxAmount.HasValue ? filter.MaxAmount : maxAmount;
            // The employee id is always overwritten with the current user's, whatever the caller
            // set, and SortField is always cleared below. The filter object is changed in place,
            // so a caller that reuses it sees these values.
            filter.EmployeeTypeID = CurrentUserInfo.TypeID;
            filter.Flag = filter.Flag.HasValue ? filter.Flag : 0;
            filter.SortField = string.Empty;
        }

        /// <summary>
        /// 获得指定费用详细信息
        /// </summary>
        /// <param name="typeId">费用TypeID</param>
        /// <returns>费用详细</returns>
        public FeeDetail GetFeeDetails(string typeId)
        {
            try
            {
                // The id is trimmed and run through ReplaceSqlInjectChar before the lookup. A null
                // typeId throws on Trim, and the catch below turns that into a ProgramException.
                DataTable dtFee = Dal.SelectFeeDetails(typeId.Trim().ReplaceSqlInjectChar());
                if (dtFee != null && dtFee.Rows.Count > 0)
                {
                    FeeDetail feeItem = new FeeDetail(dtFee.Rows[0]);
                    // Items are loaded with the TypeID read from the header row, not with the raw
                    // argument.
                    dtFee = Dal.SelectFeeItems(feeItem.TypeID);
                    feeItem.Items = new List<FeeItemInfo>();

                    foreach (DataRow itemRow in dtFee.Rows)
                    {
                        feeItem.Items.Add(new FeeItemInfo(itemRow));
                    }

                    // For the 规范 input format, StyleID and StyleName come from the first item.
                    // Other formats keep the header values, as does a 规范 claim that has no items.
                    if (feeItem.EditMethod == FeeInputFormat.规范 && feeItem.Items.Count > 0)
                    {
                        feeItem.StyleID = feeItem.Items[0].FeeType;
                        feeItem.StyleName = feeItem.Items[0].FeeTypeName;
                    }

                    // Cleaning runs after the items are attached, so loading a claim here can also
                    // write its derived abstract and mobile text back to the database.
                    GetAbstractAndMobileDescption(feeItem);

                    return feeItem;
                }
                else
                {
                    // A missing claim raises an error here, whereas GetActivityDetailOfMyLast
                    // returns null in the same case.
                    throw new BusinessException(UILang.FlowManage.FEE_ISNOTEXIST);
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

        /// <summary>
        /// 最后一次活的详细
        /// </summary>
        /// <param name="currentTypeId">当前activitytypeid</param>
        public FeeDetail GetActivityDetailOfMyLast(string currentTypeId)
        {
            try
            {
                // Builds the record returned by SelectFeeDetailOfMyLast the same way GetFeeDetails
                // does, with items, style and cleaning. An empty result returns null. The id is
                // passed on without trimming or ReplaceSqlInjectChar.
                DataTable dtFee = Dal.SelectFeeDetailOfMyLast(currentTypeId);
                if (dtFee.Rows.Count > 0)
                {
                    FeeDetail feeItem = new FeeDetail(dtFee.Rows[0]);
                    dtFee = Dal.SelectFeeItems(feeItem.TypeID);
                    feeItem.Items = new List<FeeItemInfo>();

                    foreach (DataRow itemRow in dtFee.Rows)
                    {
                        feeItem.Items.Add(new FeeItemInfo(itemRow));
                    }

                    if (feeItem.EditMethod == FeeInputFormat.规范 && feeItem.Items.Count > 0)
                    {
                        feeItem.StyleID = feeItem.Items[0].FeeType;
                        feeItem.StyleName = feeItem.Items[0].FeeTypeName;
                    }

                    GetAbstractAndMobileDescption(feeItem);

                    return feeItem;
                }
                else
                {
                    return null;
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

        /// <summary>
        /// 获得指定费用的数据（无转义HTML）
        /// </summary>
        /// <param name="typeId">费用主键</param>
        /// <returns>费用数据行</returns>
        public DataTable GetFeeDataTableDetails(string typeId)
        {
            try
            {
                // Returns the raw detail table after cleaning its first row in place through the
                // DataRow overload. When that overload reports a write, the table is fetched again
                // so the returned row carries the new ClearHtmlAbstract, MobileDescription and
                // flag.
                DataTable dtFee = Dal.SelectFeeDetails(typeId.Trim().ReplaceSqlInjectChar());
                if (this.GetAbstractAndMobileDescption(dtFee.Rows[0]))
                {
                    dtFee = Dal.SelectFeeDetails(typeId.Trim().ReplaceSqlInjectChar());
                }
                return dtFee;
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

        #region 保存
        /// <summary>
        /// 添加记录
        /// </summary>
        /// <param name="record">记录实例</param>
        public void AddProgressRecord(FeeProgressRecordInfo record)
        {
            try
            {
                // The creator is always the current user, overriding any value the caller set.
                record.CreatorTypeID = CurrentUserInfo.TypeID;
                Dal.InsertFeeRecord(record);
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

        public List<ProgressRecordInfo> GetFeeProgressRecord2(string feeTypeId)
        {
            try
            {
                List<ProgressRecordInfo> ret = new List<ProgressRecordInfo>();
                // Each row becomes a FeeProgressRecordInfo, held in the list under its
                // ProgressRecordInfo base type. An empty result gives an empty list.
                DataTable dtResult = Dal.SelectFeeRecord(feeTypeId.Trim().ReplaceSqlInjectChar());
                foreach (DataRow dr in dtResult.Rows)
                {
                    ret.Add(new FeeProgressRecordInfo(dr));
                }

                return ret;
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

        public void AfterAddComnentSendMsg(CommentInfo model, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            try
            {
                // The comment's CoObjectTypeId is used as the fee id, and GetFeeDetails throws
                // when no such fee exists.
                FeeDetail fee = this.GetFeeDetails(model.CoObjectTypeId);

                if (fee != null)
                {
                    List<string> toUser = new List<string>();
                    // Recipients are the creator, unless the commenter is the creator or no
                    // creator is stored, followed by every co-employee except the commenter, with
                    // ids already listed skipped. Example: creator E1, co-employees E1 and E2, and
                    // commenter E2 give just E1.
                    if (this.CurrentUserInfo.TypeID != fee.CreatorTypeID && !string.IsNullOrEmpty(fee.CreatorTypeID))
                    {
                        toUser.Add(fee.CreatorTypeID);
                    }

                    FlowCoEmployeeManager man = new FlowCoEmployeeManager(CrmBizObjectType.Fee, this.CurrentUserInfo);
                    List<FlowCoEmployeeInfo> coEmployees = man.GetList(fee.TypeID, null);
                    if (coEmployees != null && coEmployees.Count > 0)
                    {
                        foreach (FlowCoEmployeeInfo info in coEmployees)
                        {
                            if (info.EmployeeTypeID != this.CurrentUserInfo.TypeID && !toUser.Contains(info.EmployeeTypeID))
                            {
                                toUser.Add(info.EmployeeTypeID);
                            }
                        }
                    }

                    // Nothing is sent when no recipient remains, for example when the commenter is
                    // the only person on the claim.
                    if (toUser != null && toUser.Count > 0)
                    {
                        // The system message goes out under the admin sender id. Its RESLINK token
                        // carries the fee id and the numeric value of CrmBizObjectType.Fee.
                        MessageManager.Instance
                            .SendWithoutException(this.CurrentUserInfo, new CrmImMessageInfo()
                            {
                                MsgType = MessageType.System,
                                Content = this.CurrentUserInfo.Name + " 对费用【 " + fee.Subject + " 】有了新的批注：" + model.Content +
                                    "『[RESLINK:查看详情|" + fee.TypeID + "|" + ((int)CrmBizObjectType.Fee).ToString() + "]』",
                                SenderName = "管理员",
                                SenderTypeID = ConstDefined.AdminTypeID,
                                BeginSendTime = DateTime.Now,
                                IsRead = false,
                                SourceType = MessageSourceType.批注,
                                SourceTypeID = model.CoObjectTypeId,
                                Subject = fee.Subject
                            }, null, toUser, false);

                        // AppMessageInit can fill or replace wxmessageinfo through ref. The WeChat
                        // app message is sent only when it ends up non-null, and it goes to the
                        // same recipients with its own title and text.
                        this.AppMessageInit(model.CoObjectTypeId, ref wxmessageinfo);

                        if (wxmessageinfo != null)
                        {
                            wxmessageinfo.AppKey = "WeiXinApp_Fee";
                            wxmessageinfo.messagecontent = this.CurrentUserInfo.Name + " 对费用：【 " + fee.Subject + " 】有了新的批注：" + model.Content;
                            wxmessageinfo.Title = "费用批注";
                            wxmessageinfo.toUser = toUser;
                            WeiXinManage.CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo);
                        }


                    }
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

        #region 删除
        /// <summary>
        /// 删除费用
        /// </summary>
        /// <param name="ids">费用Ids</param>
        public void FeeRemove(List<string> ids)
        {
            try
            {
                // These helpers are created once and reused for every id in the list.
                AnnexManager annexman = new AnnexManager(CurrentUserInfo);
                BasicObjectManagerDAL bom = new BasicObjectManagerDAL();
                FavoriteManageDAL favoriteDAL = new FavoriteManageDAL();

                foreach (string id in ids)
                {
                    // The log entry is built before DeleteFee because GetLogDescriptionBy loads
                    // the claim through GetFeeDetails, which throws once the record is gone. For
                    // the same reason, an id that does not exist stops the loop, leaving the ids
                    // before it already processed.
                    LogInfoManager.Singleton.AddLog(CurrentUserInfo, LogAction.Delete, CrmBizObjectType.Fee, GetLogDescriptionBy(id));
                    Dal.DeleteFee(id);
                    //触发物理删除
                    bom.DeleteBatchCoObjectRelation(CoObjectDirection.Both, CrmBizObjectType.Fee, id);

                    // DeleteConcern receives the current user's id along with the fee id. The
                    // other clean-up calls are keyed only on the fee.
                    bom.DeleteConcern(CurrentUserInfo.TypeID, CrmBizObjectType.Fee, id);

                    favoriteDAL.DeleteBatchFavoriteByObject(CrmBizObjectType.Fee, id);

                    //附件删除
                    annexman.DelAll(CrmBizObjectType.Fee, id);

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
        /// Prepares the description before a save. When MobilePostData is 1, the text first goes
        /// through LineToBR; then the abstract and mobile text are derived from it and
        /// DataCleaningOk is set to 1, so a saved record skips the lazy cleaning. Description must
        /// not be null, which is why FeeSave2 replaces null with an empty string before calling
        /// this.
        /// </summary>
        private void InitData(FeeDetail data)
        {
            if (data.MobilePostData.HasValue)
            {
                if (data.MobilePostData.Value == 1)
                {
                    data.Description = data.Description.LineToBR();
                }
            }
            data.ClearHtmlAbstract = data.Description.ClearHtml();
            data.MobileDescription = data.Description.HtmlDataClearingForMobile();
            data.DataCleaningOk = 1;
        }
        /// <summary>
        /// 费用新增保存，修改保存，重新提交保存
        /// </summary>
        /// <param name="feeInfo">费用对象</param>
        /// <param name="crmObjectA">客户，联系人等不同类型对象</param>
        /// <param name="coObjectOP">操作人员  操作人员</param>
        public void FeeSave2(FeeDetail feeInfo,
                                CrmBizObjectType? crmObjectA,
                                string coObjectOP,
                                RelationInfo relationInfo,
                                string strObjectATypeId,
                                string orignalTypeID,
                                /* for 工作流  */
                                out int isHandNext,
                                out string style,
                                out int nextNodeId,
                                out CrmMsgSendResult msgResult,
                                out int FlowID,
                                out int curNodeID,
                                Dictionary<string, object> formMasterValue = null,
                                string[] formDetailValue = null,
                                CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            // Every out value gets its default first. These defaults are what the caller receives
            // whenever no workflow step changes them, for example when no flow is configured.
            isHandNext = 0;
            style = "";
            nextNodeId = 0;
            msgResult = new CrmMsgSendResult();
            FlowID = 0;
            curNodeID = 0;
            // Marks a 规范 claim being restarted: either resubmitted after rejection without a
            // workflow instance, or edited after its workflow ended. The flag changes how
            // UpdateFee2 saves, how form details are written and which notices go out.
            bool IsUpdateFlow = false;
            try
            {
                #region  权限不足操作禁止
                // On a trial or expired installation, no save is allowed once SelectFeeTotal
                // reports 100 or more. This applies to edits as well as to new claims.
                if (Configuration.Instance.isTrialVer || Configuration.Instance.Expired)
                {
                    if (Dal.SelectFeeTotal() >= 100)
                    {
                        throw new BusinessException(string.Format(UILang.Base.TrialVer_MAXData_INFO, "费用", 100));
                    }
                }
                #endregion
                // A claim must have at least one item and a fee user before anything is written.
                if (feeInfo.Items == null || feeInfo.Items.Count <= 0)
                {
                    throw new BusinessException(UILang.FlowManage.FEE_ITEMS_ISEMPTY);
                }
                if (string.IsNullOrWhiteSpace(feeInfo.FeeUseTypeID))
                {
                    throw new BusinessException(UILang.FlowManage.FEE_USER_ISEMPTY);
                }

                int result;//返回结果
                FlowCoEmployeeManager fcerMan = new FlowCoEmployeeManager(CrmBizObjectType.Fee, CurrentUserInfo);
                BasicObjectManagerDAL bomDAL = new BasicObjectManagerDAL();
                // Normalisation before the XML is built: a null Amount becomes 0 and a null
                // Description becomes empty so InitData can run. DescriptionLen records the length
                // before InitData rewrites the text, the creator is always the current user, and
                // Classification2 is forced to 0.
                feeInfo.Amount = feeInfo.Amount ?? 0.0M;
                feeInfo.Description = !string.IsNullOrEmpty(feeInfo.Description) ? feeInfo.Description : string.Empty;
                feeInfo.DescriptionLen = feeInfo.Description.Length;
                feeInfo.CreatorTypeID = CurrentUserInfo.TypeID;
                feeInfo.Classification2 = 0;
                feeInfo.IsOldData = false;

                this.InitData(feeInfo);

                // Items go to the data layer as one XML string with one Item element per item.
                // RealDate is emitted only when set, the remark sits in a CDATA section, and an
                // item without its own FeeUseTypeID or Department takes the claim's. Example: an
                // item with FeeType 3 and Money 50, no RealDate and no user, on a claim whose
                // FeeUseTypeID is U1, yields FeeType="3", Money="50" and FeeUseTypeID="U1", with
                // no RealDate attribute.
                StringBuilder strXML = new StringBuilder();
                strXML.Append("<Root>");
                strXML.Append(string.Join("", feeInfo.Items.Select<FeeItemInfo, string>(item =>
                    string.Format("<Item FeeType=\"{0}\" SourceBillType=\"{1}\" SourceBillTypeID=\"{2}\" Money=\"{3}\" {4} " +
                        "InterunitTypeId=\"{6}\" FeeUseTypeID=\"{7}\" Department=\"{8}\"><![CDATA[{5}]]></Item>", 
                            item.FeeType,
                            item.SourceBillType,
                            item.SourceBillTypeID,
                            item.Money,
                            item.RealDate.HasValue ? string.Format("RealDate=\"{0}\"", item.RealDate.Value) : string.Empty,
                            item.Remark,
                            item.InterunitTypeId,
                            !string.IsNullOrWhiteSpace(item.FeeUseTypeID) ? item.FeeUseTypeID : feeInfo.FeeUseTypeID,
                            !string.IsNullOrWhiteSpace(item.Department) ? item.Department : feeInfo.Department)
                   )));
                strXML.Append("</Root>");

                // The XML is validated before any write. A resubmission that has no TypeID yet is
                // checked against orignalTypeID. Each returned row is one problem, and all their
                // Error texts are joined, one per line, into a single BusinessException.
                DataTable feeItemCheck = Dal.GetFeeItemCheckInfo(string.IsNullOrWhiteSpace(feeInfo.TypeID) ? orignalTypeID : feeInfo.TypeID, strXML.ToString());
                if (feeItemCheck.Rows.Count > 0)
                {
                    StringBuilder error = new StringBuilder();
                    foreach (DataRow info in feeItemCheck.Rows)
                    {
                        error.Append(info["Error"].ToString() + "\r\n");
                    }
                    throw new BusinessException(error.ToString());
                }

                bool isInsertFee = false;
                //设置为首次提交
                if (string.IsNullOrWhiteSpace(feeInfo.TypeID))
                {
                    // A new claim starts as CheckBefore. The steps below use feeInfo.TypeID as the
                    // new claim's id once InsertFee2 returns.
                    isInsertFee = true;
                    feeInfo.CheckStatus = CheckStateType.CheckBefore;
                    // InsertFee2 also receives the original id, which is set for resubmissions.
                    // None of the follow-up steps in this branch run unless it returns Success.
                    result = Dal.InsertFee2(feeInfo, strXML.ToString(), orignalTypeID);
                    if (result == (int)FeeReturnCode.Success)
                    {
                        LogInfoManager.Singleton.AddLog(this.CurrentUserInfo, LogAction.New, CrmBizObjectType.Fee, GetLogDescriptionBy(feeInfo.TypeID));
                        // The caller's related object is linked both ways unless it is an
                        // Interunit. Interunit links come only from the comma list in
                        // relationInfo.Interunit below.
                        if (crmObjectA != null && !string.IsNullOrEmpty(strObjectATypeId) && crmObjectA != CrmBizObjectType.Interunit)
                        {
                            //关联关系
                            new BasicObjectManagerDAL().InsertCoObjectRelation(
                                        this.CurrentUserInfo.TypeID, CoObjectDirection.Both, CrmBizObjectType.Fee,
                                        feeInfo.TypeID, (CrmBizObjectType)crmObjectA,
                                        strObjectATypeId, 0, "", coObjectOP);
                        }
                        //相关人
                        fcerMan.RelationObject(relationInfo, feeInfo.TypeID);

                        // relationInfo is read here without a null check, so it must be supplied
                        // when inserting. Ids are split on commas with empty entries dropped, and
                        // each is trimmed: "A, B," links A and B.
                        if (!string.IsNullOrWhiteSpace(relationInfo.Interunit))
                        {
                            foreach (string coId in relationInfo.Interunit.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                            {
                                bomDAL.InsertCoObjectRelation(
                                        this.CurrentUserInfo.TypeID, CoObjectDirection.Both, CrmBizObjectType.Fee,
                                        feeInfo.TypeID, CrmBizObjectType.Interunit,
                                        coId.Trim(), 0, "", "");
                            }
                        }

                        //费用项目关联对象
                        foreach (var item in feeInfo.Items.Where(item => item.SourceBillType.HasValue && !string.IsNullOrWhiteSpace(item.SourceBillTypeID)))
                        {
                            // Each item that has both a source bill type and a non-blank source id
                            // gets its own two-way link to the claim.
                            bomDAL.InsertCoObjectRelation(this.CurrentUserInfo.TypeID, CoObjectDirection.Both, CrmBizObjectType.Fee,
                                        feeInfo.TypeID, item.SourceBillType.Value, item.SourceBillTypeID, 0, "", "");
                        }

                        //复制关联对象
                        if (!string.IsNullOrWhiteSpace(orignalTypeID))
                        {
                            // When this insert resubmits an earlier claim, that claim's relations
                            // and attachments are copied onto the new id. FeeResubmit is then
                            // called with the current user, the old id and the new id.
                            bomDAL.CopyCoObjectRelations(CrmBizObjectType.Fee, feeInfo.TypeID, orignalTypeID);
                            //附件
                            AnnexManager annexmanager = new AnnexManager(CurrentUserInfo);
                            annexmanager.Copy(CrmBizObjectType.Fee, orignalTypeID, CrmBizObjectType.Fee, feeInfo.TypeID);

                            Dal.FeeResubmit(this.CurrentUserInfo.TypeID, orignalTypeID, feeInfo.TypeID);
                        }

                    }
                }
                else //修改或者重新提交
                {
                    // An edit always refreshes ModifyDate. Only the 规范 input format can set
                    // IsUpdateFlow; for every other format the update does not restart a flow.
                    feeInfo.ModifyDate = DateTime.Now;
                    if (feeInfo.EditMethod == FeeInputFormat.规范)
                    {
                        if (string.IsNullOrEmpty(feeInfo.WFInstanceTypeId)
                            && feeInfo.CheckStatus.HasValue && feeInfo.CheckStatus.Value == CheckStateType.CheckFailure)//重新提交
                        {
                            IsUpdateFlow = true;
                        }
                        else if (!string.IsNullOrEmpty(feeInfo.WFInstanceTypeId) && feeInfo.WFStatus.HasValue && feeInfo.WFStatus.Value == (int)FlowStatusType.End)
                        {
                            IsUpdateFlow = true;
                        }
                    }
                    // UpdateFee2 receives the restart flag, and the follow-up steps below run only
                    // when it returns Success.
                    result = Dal.UpdateFee2(this.CurrentUserInfo.TypeID, feeInfo, strXML.ToString(), IsUpdateFlow);//费用基础信息及关联  (对是否重新启动一个新的流程进行了封装 2011-4-27)
                    if (result == (int)FeeReturnCode.Success)
                    {
                        LogInfoManager.Singleton.AddLog(this.CurrentUserInfo, LogAction.UPDATE, CrmBizObjectType.Fee, GetLogDescriptionBy(feeInfo.TypeID));
                        // The check state is read back from the stored record after the update,
                        // through GetFeeDetails, which also runs description cleaning. The
                        // decisions below depend on the state as saved, not on the values the
                        // caller sent.
                        CheckStateType? checkState = this.GetFeeDetails(feeInfo.TypeID).CheckStatus;
                        // Co-employees are related again unless the stored state is CheckFailure.
                        if (checkState == null || checkState.Value != CheckStateType.CheckFailure)
                        {
                            //相关人
                            fcerMan.RelationObject(relationInfo, feeInfo.TypeID);
                        }

                        // Interunit links are rebuilt only for a claim without a workflow instance
                        // whose stored state is null or CheckBefore. In that case the existing
                        // Interunit links are deleted and the comma list is inserted again; other
                        // claims keep their current links.
                        if (string.IsNullOrEmpty(feeInfo.WFInstanceTypeId))
                        {
                            if (checkState == null || checkState.Value == CheckStateType.CheckBefore)
                            {
                                bomDAL.DeleteBatchCoObjectRelation(CrmBizObjectType.Fee, feeInfo.TypeID, CrmBizObjectType.Interunit, CoObjectDirection.Both);
                                if (!string.IsNullOrWhiteSpace(relationInfo.Interunit))
                                {
                                    foreach (string coId in relationInfo.Interunit.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                                    {
                                        bomDAL.InsertCoObjectRelation(
                                                this.CurrentUserInfo.TypeID, CoObjectDirection.Both, CrmBizObjectType.Fee,
                                                feeInfo.TypeID, CrmBizObjectType.Interunit,
                                                coId.Trim(), 0, "", "");
                                    }
                                }
                            }
                        }

                        // Workflow-instance links and 单团体 links are dropped on every successful
                        // update. The item source links are then inserted again from the current
                        // items.
                        bomDAL.DeleteBatchCoObjectRelation(CrmBizObjectType.Fee, feeInfo.TypeID, CrmBizObjectType.WF_WorkFlowInstance, CoObjectDirection.Both);
                        bomDAL.DeleteBatchCoObjectRelation(CrmBizObjectType.Fee, feeInfo.TypeID, CrmBizObjectType.单团体, CoObjectDirection.Both);
                        //费用项目关联对象
                        foreach (var item in feeInfo.Items.Where(item => item.SourceBillType.HasValue && !string.IsNullOrWhiteSpace(item.SourceBillTypeID)))
                        {
                            bomDAL.InsertCoObjectRelation(this.CurrentUserInfo.TypeID, CoObjectDirection.Both, CrmBizObjectType.Fee,
                                        feeInfo.TypeID, item.SourceBillType.Value, item.SourceBillTypeID, 0, "", "");
                        }
                    }
                    // Pending messages for this claim are removed after every update attempt,
                    // whether or not it succeeded.
                    MessageManager.Instance.Remove(MessageSourceType.Fee, feeInfo.TypeID);
                }

                // The claim id, whether new or existing, is handed back through msgResult.
                msgResult.ObjectTypeID = feeInfo.TypeID;

                //定义返回值
                if (result == (int)FeeReturnCode.Success)
                {
                }
                else
                {
                    // Only the edit-locked code and the duplicate serial number code raise a
                    // BusinessException here, each with its own message.
                    if (result == (int)FeeReturnCode.Failure_Edit)
                    {
                        throw new BusinessException(UILang.FlowManage.FEE_STATUSMODIFYCANTEDIT);
                    }
                    else
                    {
                        if (result == (int)FeeReturnCode.Failure_RepeatSerialNumber)
                        {
                            throw new BusinessException(UILang.FlowManage.FEE_SERIALNUMBERISEXIST);
                        }
                    }
                }
                //表单
                if (feeInfo.FormID.HasValue && feeInfo.FormID.Value != 0 && formMasterValue != null && formMasterValue.Count > 0)
                {
                    // Custom form values are saved only when the claim has a non-zero FormID and
                    // the caller sent master values. SetValue returns the value id the detail rows
                    // attach to. When the flow is being restarted, details go through
                    // SetDetailValues_ForLog instead of SetDetailValues.
                    FormValueManager fvm = new FormValueManager(this.CurrentUserInfo);
                    int vid = fvm.SetValue(feeInfo.FormID.Value, feeInfo.TypeID, FormDataType.Fee, formMasterValue, true, null, IsUpdateFlow);
                    if (formDetailValue != null && formDetailValue.Length > 0)
                    {
                        if (!IsUpdateFlow)
                        {
                            fvm.SetDetailValues(feeInfo.FormID.Value, vid, feeInfo.TypeID, FormDataType.Fee, formDetailValue);
                        }
                        else
                        {
                            fvm.SetDetailValues_ForLog(feeInfo.FormID.Value, vid, feeInfo.TypeID, FormDataType.Fee, formDetailValue);
                        }
                    }
                }

                // AppMessageInit prepares the WeChat payload by ref before the workflow step. When
                // a payload is produced, its AppKey is set for workflow use here, and the notice
                // branches below may change it again.
                this.AppMessageInit(feeInfo.TypeID, ref wxmessageinfo);

                if (wxmessageinfo != null)
                {
                    wxmessageinfo.AppKey = "WeiXinApp_DoWork";
                }

                // The default Fee template decides whether a new claim enters a workflow. A
                // workflow step runs for a new claim whose template has flow enabled with a
                // positive FlowID, or for any claim that already has a workflow instance id.
                CRMSystemTemplateInfo template = new CRMSystemTemplateManager(this.CurrentUserInfo).GetDefaultTemplate(CrmBizObjectType.Fee, "");

                if ((isInsertFee && template.EnabledFlow && template.FlowID > 0) || !string.IsNullOrEmpty(feeInfo.WFInstanceTypeId))
                {
                    WorkFlowManageDAL wfMDal = new WorkFlowManageDAL();
                    WorkFlowManager wfm = new WorkFlowManager(this.CurrentUserInfo);
                    //首次提交
                    WorkFlowInstanceInfo instance;
                    // No instance id means a first submission: a new instance is built from the
                    // claim and inserted, and afterwards the claim takes its instance id from
                    // instance.TypeID. Otherwise the existing instance is loaded.
                    if (string.IsNullOrEmpty(feeInfo.WFInstanceTypeId))
                    {
                        instance = new WorkFlowInstanceInfo();
                        instance.FlowID = template.FlowID;
                        instance.TypeID = feeInfo.WFInstanceTypeId;
                        instance.CreatorTypeID = feeInfo.CreatorTypeID;
                        instance.SerialNumber = "";
                        instance.Subject = feeInfo.Subject;
                        instance.Department = feeInfo.Department;
                        instance.CoSysObject = CrmBizObjectType.Fee;
                        instance.CoSysObjectTypeID = feeInfo.TypeID;
                        wfMDal.InsertWorkFlowIndex(this.CurrentUserInfo.TypeID, instance);
                        feeInfo.WFInstanceTypeId = instance.TypeID;
                    }
                    else
                    {
                        instance = wfm.GetWorkFlowInstanceByTypeId(feeInfo.WFInstanceTypeId);
                    }
                    //设置表单填写时间
                    wfMDal.UpdateWriteFormTime(this.CurrentUserInfo.TypeID, instance.TypeID, instance.NodeID.Value);
                    // FlowID is reported from the template even for an instance that already
                    // existed. curNodeID comes from the instance, whose NodeID must have a value
                    // here or the save fails.
                    FlowID = template.FlowID;
                    curNodeID = instance.NodeID.Value;

                    // The flow moves only when the caller asked for it with GotoNext set to 1.
                    if (feeInfo.GotoNext == 1)
                    {
                        int canEdit, canDel, canWrite;
                        wfMDal.CheckModify(this.CurrentUserInfo.TypeID, instance.NodeID.Value, instance.TypeID, out canEdit, out canDel, out canWrite);
                        // The flow advances only when GotoNext is 1 and CheckModify reports canEdit
                        // == 1.
                        if (canEdit == 1)
                        {
                            // If the next node lets the current user pick its writer, nothing is
                            // advanced: isHandNext becomes 1, and the node's Style and NodeID go
                            // back to the caller to finish the step. Otherwise GotoNext advances
                            // the instance right away, and any errors it reports are added to
                            // msgResult.
                            DataTable dt = wfMDal.SelectNextNodeForWrite(instance);
                            if (dt.Rows.Count > 0 && Convert.ToInt32(dt.Rows[0]["WritorMode"]) == (int)WriterHandleMode.ManuallySetForCurrentUser)
                            {
                                isHandNext = 1;
                                style = dt.Rows[0]["Style"].ToString();
                                nextNodeId = Convert.ToInt32(dt.Rows[0]["NodeID"]);
                            }
                            else
                            {
                                msgResult.Errors.AddRange(wfm.GotoNext(instance, CrmBizObjectType.Fee, "Writor", wxmessageinfo).Errors);
                            }
                        }
                    }
                }
                FlowSendMsgManager fsmm = new FlowSendMsgManager(this.CurrentUserInfo);

                // The notice switches come from the fee configuration. recerIds is one list reused
                // by each notice branch below.
                FeeConfigInfo config = SystemConfigManager.Create<FeeConfigInfo>(true);
                List<string> recerIds = new List<string>();
                // On a normal save, signers and auditors are notified according to the two config
                // switches. A restart takes the else branch, which instead tells everyone involved
                // about the change.
                if (!IsUpdateFlow)  //重新启动
                {
                    if (config.FeeMsgRecOP)
                    {
                        bool isSendMsg = false;
                        // Signers are notified when the sign type is 无须签收 or when there is no
                        // auditor.
                        if (feeInfo.SignType == SignMethodType.无须签收)
                        {
                            isSendMsg = true;
                        }
                        else if (relationInfo != null && string.IsNullOrEmpty(relationInfo.Auditor))
                        {
                            isSendMsg = true;
                        }
                        // Signed is split on commas without dropping empty entries, and every
                        // resulting id is passed to AddFeeSendSign.
                        if (isSendMsg && relationInfo != null && !string.IsNullOrWhiteSpace(relationInfo.Signed))
                        {
                            recerIds.AddRange(relationInfo.Signed.Split(new char[] { ',' }));
                            if (recerIds != null && recerIds.Count > 0)
                            {
                                fsmm.AddFeeSendSign(recerIds, feeInfo, ref msgResult, wxmessageinfo);
                            }
                        }
                    }
                    if (config.FeeMsgSignOP)
                    {
                        if (relationInfo != null && !string.IsNullOrWhiteSpace(relationInfo.Auditor))
                        {
                            // The list is cleared first so the signers notified above do not also
                            // get the audit notice. Example: Auditor "E1,E2,E3" notifies all three
                            // under 全部通过 and only E1 under any other check type.
                            recerIds.Clear();
                            // With 全部通过 every auditor is notified; otherwise only the first
                            // auditor in the list is.
                            if (feeInfo.CheckType == CheckMethodType.全部通过)
                            {
                                recerIds.AddRange(relationInfo.Auditor.Split(new char[] { ',' }));
                            }
                            else
                            {
                                recerIds.Add(relationInfo.Auditor.Split(new char[] { ',' })[0]);
                            }

                            if (recerIds != null && recerIds.Count > 0)
                            {
                                fsmm.AddFeeSendChk(recerIds, feeInfo, ref msgResult, wxmessageinfo);
                            }
                        }
                    }
                }
                else//修改费用送审信息
                {
                    #region  提醒签收人和审核人( 签收人和审核人没有审核的情况下　还是需要提醒的　不然就没有收到通知消息)
                    // Without a workflow instance, the recipients are the signers followed by any
                    // auditors not already listed; with one, they are every executor of the flow.
                    // Example: Signed "E1,E2" and Auditor "E2,E3" give E1, E2, E3.
                    if (string.IsNullOrEmpty(feeInfo.WFInstanceTypeId))
                    {
                        if (relationInfo != null && !string.IsNullOrWhiteSpace(relationInfo.Signed))
                        {
                            foreach (string info in relationInfo.Signed.Split(new char[] { ',' }))
                            {
                                recerIds.Add(info);
                            }
                        }
                        if (relationInfo != null && !string.IsNullOrWhiteSpace(relationInfo.Auditor))
                        {
                            foreach (string info in relationInfo.Auditor.Split(new char[] { ',' }))
                            {
                                if (!recerIds.Contains(info))
                                {
                                    recerIds.Add(info);
                                }
                            }
                        }
                    }
                    else
                    {
                        recerIds = new WorkFlowManager(CurrentUserInfo).GetFlowAllExecutor(feeInfo.WFInstanceTypeId);
                    }
                    if (recerIds != null && recerIds.Count > 0)
                    {
                        // The editor is removed so they are not told about their own change.
                        // List.Remove drops only the first matching entry.
                        if (recerIds.Contains(this.CurrentUserInfo.TypeID))
                        {
                            recerIds.Remove(this.CurrentUserInfo.TypeID);
                        }
                        if (wxmessageinfo != null)
                        {
                            wxmessageinfo.AppKey = "WeiXinApp_Fee";
                        }
                        fsmm.ModifyFeeSend(recerIds, feeInfo, ref msgResult, wxmessageinfo);
                    }
                    #endregion
                }

                //添加费用后置任务
                BehindTaskManager btm = new BehindTaskManager(this.CurrentUserInfo);
                // Every save that reaches this point queues a FeeAfterPro background task for the
                // claim, in the waiting state with no errors counted. A throw anywhere above skips
                // it.
                btm.Add(new BehindTaskInfo()
                {
                    CreatorTypeID = CurrentUserInfo.TypeID,
                    TaskType = BehindTaskType.FeeAfterPro,
                    TaskState = BehindTaskStateType.Wait,
                    CobjectTypeId = feeInfo.TypeID,
                    ErrorCount = 0
                });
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

        #region 我创建的费用
        /// <summary>
        /// 我的费用列表
        /// </summary>
        /// <param name="searchFilter">搜索条件</param>
        /// <param name="pageIndex">当前页数</param>
        /// <param name="pageSize">页总量</param>
        /// <returns>返回我的费用列表</returns>
        public ListAndTotalCount<FeeInfo> GetMyFeeList(FeeSearchFilter searchFilter, int pageIndex, int pageSize, int returnAll)
        {
            try
            {
                // initFilter changes searchFilter in place before the query. Each returned row
                // becomes a FeeInfo and is then cleaned, which can cost one lookup and one update
                // for each row not yet cleaned.
                initFilter(searchFilter);
                DataTable datatable = Dal.SelectMyFeeList(searchFilter, pageIndex, pageSize, returnAll, false);
                List<FeeInfo> feelist = new List<FeeInfo>();
                foreach (DataRow dr in datatable.Rows)
                {
                    feelist.Add(new FeeInfo(dr));
                }
                feelist.ForEach((item) =>
                {
                    this.GetAbstractAndMobileDescption(item);
                    return;
                });
                // The total comes from the RecordCount column of the first row, read with a direct
                // int cast. An empty page gives 0.
                return new ListAndTotalCount<FeeInfo>()
                {
                    TotalCount = datatable.Rows.Count > 0 && datatable.Rows[0]["RecordCount"] != null
                                ? (int)datatable.Rows[0]["RecordCount"] : 0,
                    List = feelist
                };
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
        /// 我的费用列表  合计
        /// </summary>
        /// <param name="searchFilter">搜索条件</param>
        /// <returns>返回我的费用列表  合计</returns>
        public DataTable GetMyFeeList_ColTotal(FeeSearchFilter searchFilter)
        {
            try
            {
                initFilter(searchFilter);
                // The same query called with zero paging and a final argument of true, as the
                // totals variant. The table is returned unmapped and without cleaning.
                return Dal.SelectMyFeeList(searchFilter, 0, 0, 0, true);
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

        #region 我审核的费用
        /// <summary>
        /// 我审核的费用列表
        /// </summary>
        /// <param name="searchFilter">搜索条件</param>
        /// <param name="pageIndex">当前页数</param>
        /// <param name="pageSize">页总量</param>
        /// <returns>返回我的费用列表</returns>
        public ListAndTotalCount<FeeInfo> GetCheckFeeList(FeeSearchFilter searchFilter, int pageIndex, int pageSize, int returnAll)
        {
            try
            {
                // Same pipeline as GetMyFeeList over SelectCheckFeeList: normalise the filter, map
                // rows, clean each one, then read the total.
                initFilter(searchFilter);
                DataTable datatable = Dal.SelectCheckFeeList(searchFilter, pageIndex, pageSize, returnAll, false);
                List<FeeInfo> feelist = new List<FeeInfo>();
                foreach (DataRow dr in datatable.Rows)
                {
                    feelist.Add(new FeeInfo(dr));
                }
                feelist.ForEach((item) =>
                {
                    this.GetAbstractAndMobileDescption(item);
                    return;
                });
                return new ListAndTotalCount<FeeInfo>()
                {
                    TotalCount = datatable.Rows.Count > 0 && datatable.Rows[0]["RecordCount"] != null
                                ? (int)datatable.Rows[0]["RecordCount"] : 0,
                    List = feelist
                };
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
        /// 我审核的费用列表  合计
        /// </summary>
        /// <param name="searchFilter">搜索条件</param>
        /// <returns>返回我审核的费用列表  合计</returns>
        public DataTable GetCheckFeeList_ColTotal(FeeSearchFilter searchFilter)
        {
            try
            {
                initFilter(searchFilter);
                // Totals variant of SelectCheckFeeList, called the same way as
                // GetMyFeeList_ColTotal.
                return Dal.SelectCheckFeeList(searchFilter, 0, 0, 0, true);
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

        #region 我签收和我的费用
        /// <summary>
        /// 我签收的费用列表
        /// </summary>
        /// <param name="searchFilter">搜索条件</param>
        /// <param name="pageIndex">当前页数</param>
        /// <param name="pageSize">页总量</param>
        /// <returns>返回我的费用列表</returns>
        public ListAndTotalCount<FeeInfo> GetFeeReceiveList(FeeSearchFilter searchFilter, int pageIndex, int pageSize, int returnAll)
        {
            try
            {
                // Same pipeline as GetMyFeeList over SelectFeeReceiveList.
                initFilter(searchFilter);
                DataTable datatable = Dal.SelectFeeReceiveList(searchFilter, pageIndex, pageSize, returnAll, false);
                List<FeeInfo> feelist = new List<FeeInfo>();
                foreach (DataRow dr in datatable.Rows)
                {
                    feelist.Add(new FeeInfo(dr));
                }
                feelist.ForEach((item) =>
                {
                    this.GetAbstractAndMobileDescption(item);
                    return;
                });
                return new ListAndTotalCount<FeeInfo>()
                {
                    TotalCount = datatable.Rows.Count > 0 && datatable.Rows[0]["RecordCount"] != null
                                ? (int)datatable.Rows[0]["RecordCount"] : 0,
                    List = feelist
                };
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
        /// 我签收的费用列表 合计
        /// </summary>
        /// <param name="searchFilter">搜索条件</param>
        /// <returns>返回我的费用列表 合计</returns>
        public DataTable GetFeeReceiveList_ColTotal(FeeSearchFilter searchFilter)
        {
            try
            {
                initFilter(searchFilter);
                // Totals variant of SelectFeeReceiveList, returned unmapped.
                return Dal.SelectFeeReceiveList(searchFilter, 0, 0, 0, true);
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

        #region 所有费用
        /// <summary>
        /// 所有费用列表
        /// </summary>
        /// <param name="searchFilter">搜索条件</param>
        /// <param name="pageIndex">当前页数</param>
        /// <param name="pageSize">页总量</param>
        /// <returns>返回我的费用列表</returns>
        public ListAndTotalCount<FeeInfo> GetAllFeeList(FeeSearchFilter searchFilter, int pageIndex, int pageSize, int returnAll)
        {
            try
            {
                initFilter(searchFilter);
                DataTable datatable = Dal.SelectAllFeeList(searchFilter, pageIndex, pageSize, returnAll, false);
                // Rows are added straight to ret.List here, so ListAndTotalCount must create its
                // List itself. The total is read before the rows are mapped.
                ListAndTotalCount<FeeInfo> ret = new ListAndTotalCount<FeeInfo>();
                ret.TotalCount = datatable.Rows.Count > 0 && datatable.Rows[0]["RecordCount"] != null
                                 ? (int)datatable.Rows[0]["RecordCount"] : 0;
                foreach (DataRow dr in datatable.Rows)
                {
                    ret.List.Add(new FeeInfo(dr));
                }
                ret.List.ForEach((item) =>
                {
                    this.GetAbstractAndMobileDescption(item);
                    return;
                });

                return ret;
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
        /// 所有费用列表 合计
        /// </summary>
        /// <param name="searchFilter">搜索条件</param>
        /// <returns>所有费用列表 合计</returns>
        public DataTable GetAllFeeList_ColTotal(FeeSearchFilter searchFilter)
        {
            try
            {
                initFilter(searchFilter);
                // Totals variant of SelectAllFeeList, called with zero paging.
                return Dal.SelectAllFeeList(searchFilter, 0, 0, 0, true);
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
        ///  for  费用合计
        /// </summary>
        public List<FeeInfo> GetAllFee(FeeSearchFilter searchFilter, int pageIndex, int pageSize, int returnAll)
        {
            try
            {
                // Runs the same query as GetAllFeeList but returns only the cleaned list, without
                // a total.
                initFilter(searchFilter);
                DataTable datatable = Dal.SelectAllFeeList(searchFilter, pageIndex, pageSize, returnAll, false);
                List<FeeInfo> ret = new List<FeeInfo>();
                foreach (DataRow dr in datatable.Rows)
                {
                    ret.Add(new FeeInfo(dr));
                }
                ret.ForEach((item) =>
                {
                    this.GetAbstractAndMobileDescption(item);
                    return;
                });

                return ret;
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

        #region 关联费用
        public ListAndTotalCount<FeeInfo> GetCoFeeList(FeeSearchFilter filter, int pageIndex, int pageSize, string sortStr)
        {
            try
            {
                int outAllCount;
                // The related-fee query takes the current user id and the caller's sort string,
                // and returns the total through its out argument. This path skips initFilter and
                // description cleaning, so filter values reach the data layer as given.
                DataTable demandTable = Dal.SelectCoFeeList(this.CurrentUserInfo.TypeID, filter, pageIndex, pageSize, sortStr, out outAllCount);

                ListAndTotalCount<FeeInfo> result = new ListAndTotalCount<FeeInfo>()
                {
                    List = new List<FeeInfo>(),
                    TotalCount = outAllCount
                };

                // A null or empty table leaves an empty list alongside the reported total.
                if (demandTable != null && demandTable.Rows.Count > 0)
                {
                    foreach (DataRow dr in demandTable.Rows)
                    {
                        result.List.Add(new FeeInfo(dr));
                    }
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
        #endregion

        #region 备份数据
        /// <summary>
        /// 构建费用数据表
        /// </summary>
        /// <param name="ColumnName">列排序</param>
        /// <param name="feelist">费用集</param>
        /// <returns>返回组装好的数据表</returns>
        private DataTable BulidExportTable(List<string> ColumnName, List<FeeInfo> feelist)
        {
            // Header columns use the display names from GetColumnCHNName and are all typed string.
            // A name that maps to a header already added is skipped, so duplicates in ColumnName
            // produce a single column.
            DataTable ExportTable = new DataTable();
            string characterName;
            foreach (string columnEnName in ColumnName)
            {
                characterName = GetColumnCHNName(columnEnName);
                if (!ExportTable.Columns.Contains(characterName))
                    ExportTable.Columns.Add(characterName, typeof(string));
            }

            // tempkey holds the previous row's TypeID, and a claim's rows (one per item) are
            // expected next to each other. The first row of a claim is filled in full. Later rows
            // carry only StyleName, Amount, ActualOccurTime, FeeUseName and DepartmentName, with
            // the rest blank. Example: a claim with two items exports two rows, and the second
            // shows its subject empty but its own amount.
            string tempkey = string.Empty;
            foreach (FeeInfo feeData in feelist)
            {
                Type tp = feeData.GetType();
                DataRow dr = ExportTable.NewRow();
                foreach (string columnName in ColumnName)
                {
                    characterName = GetColumnCHNName(columnName);
                    // A column is filled by reflection when FeeInfo has a public property with
                    // that exact name. A name with no matching property that is not CoInterunit
                    // leaves the cell DBNull.
                    if (tp.GetProperty(columnName) != null && ExportTable.Columns.Contains(characterName))
                    {
                        if (feeData.TypeID.Equals(tempkey))
                        {
                            if (columnName.Equals("StyleName") || columnName.Equals("Amount") || 
                                columnName.Equals("ActualOccurTime") || columnName.Equals("FeeUseName") || 
                                columnName.Equals("DepartmentName")) 
                            {
                                dr[characterName] = tp.GetProperty(columnName).GetValue(feeData, null);
                            }
                            else
                            {
                                dr[characterName] = string.Empty;
                            }
                        }
                        else
                        {
                            dr[characterName] = tp.GetProperty(columnName).GetValue(feeData, null);
                        }
                    }
                    else if (columnName.Equals("CoInterunit") && ExportTable.Columns.Contains(characterName))
                    {
                        // CoInterunit is computed rather than read from a property. On a claim's
                        // first row, the claim's related Interunit objects are queried and their
                        // Name values joined with commas; continuation rows leave the cell blank.
                        if (feeData.TypeID.Equals(tempkey))
                        {
                            dr[characterName] = string.Empty;
                        }
                        else
                        {
                            BasicObjectManagerDAL ot = new BasicObjectManagerDAL();
                            List<string> lstInterunit = ot.SelectCoObjectListByObject(CurrentUserInfo.TypeID, CrmBizObjectType.Fee, feeData.TypeID, CrmBizObjectType.Interunit, 0, true)
                            .Rows.Cast<DataRow>().Select(row => row["Name"].ToString()).ToList();

                            dr[characterName] = string.Join(",", lstInterunit.ToArray());
                        }
                    }
                }
                // Updated after every row, so grouping works only when the data layer returns each
                // claim's rows consecutively.
                tempkey = feeData.TypeID;
                ExportTable.Rows.Add(dr);
            }
            return ExportTable;
        }

        /// <summary>
        /// 导出费用
        /// </summary>
        /// <param name="ColumnName">列出的字段集合</param>
        /// <returns>费用集</returns>
        public DataTable GetAllExportData(List<string> ColumnName, FeeSearchFilter filter, int pageIndex, int pageSize)
        {
            // The export query receives the normalised filter and pageSize. The export is logged
            // as a batch export with a fixed description before the table is built.
            initFilter(filter);
            List<FeeInfo> feelist = new List<FeeInfo>();
            foreach (DataRow dr in Dal.SelectFeeListForExport(filter, pageSize).Rows)
            {
                feelist.Add(new FeeInfo(dr));
            }

            LogInfoManager.Singleton.AddLog(this.CurrentUserInfo, LogAction.BatchExport, CrmBizObjectType.Fee, "批量导出数据");
            return this.BulidExportTable(ColumnName, feelist);
        }

        /// <summary>
        /// 根据typeId导出费用
        /// </summary>
        /// <param name="typeId">费用主键</param>
        /// <param name="ColumnName">列出的字段集合</param>
        /// <returns>返回费用集合</returns>
        public DataTable GetExportData(string typeId, List<string> ColumnName)
        {
            try
            {
                List<FeeInfo> feelist = new List<FeeInfo>();
                // Exports one claim's rows. The log entry names the first row's Subject and is
                // skipped when nothing was found; in that case a table with headers and no rows is
                // still returned.
                foreach (DataRow dr in Dal.SelectFeeListForExport(typeId).Rows)
                {
                    feelist.Add(new FeeInfo(dr));
                }

                if (feelist.Count > 0)
                {
                    LogInfoManager.Singleton.AddLog(this.CurrentUserInfo, LogAction.BatchExport, CrmBizObjectType.Fee, "导出一条数据:" + feelist[0].Subject);
                }

                return this.BulidExportTable(ColumnName, feelist);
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
        /// 获得字段的中文名
        /// </summary>
        /// <param name="htKey">原始字段名</param>
        /// <returns>返回中午数据</returns>
        public string GetColumnCHNName(string htKey)
        {
            // The lookup table is rebuilt on each call. Known field names map to a Chinese display
            // label, for example Amount to 金额. Any other name comes back unchanged, so
            // BulidExportTable uses it as the header as it is.
            Hashtable ht = new Hashtable();
            ht.Add("Subject", "费用主题");
            ht.Add("Amount", "金额");
            ht.Add("StyleName", "费用科目");
            ht.Add("Classification1Name", "关联项目");
            ht.Add("CheckTypeName", "审批方式");
            ht.Add("SignTypeName", "签收方式");
            ht.Add("SerialNumber", "费用编号");
            ht.Add("CheckStatusName", "费用状态");
            ht.Add("DepartmentName", "归属部门");
            ht.Add("ActualOccurTime", "费用发生时间");
            ht.Add("CreatorName", "申报人");
            ht.Add("CreateDate", "申报时间");
            ht.Add("ModifyDate", "修改时间");
            ht.Add("Description", "描述");
            ht.Add("CoInterunit", "关联客户");
            ht.Add("FeeUseName", "使用人");
            if (ht.ContainsKey(htKey))
                return ht[htKey].ToString();
            return htKey;
        }
        #endregion

        /// <summary>
        /// 是否有历史记录
        /// </summary>
        public bool HasHistory(string szTypeID)
        {
            try
            {
                // Delegates to the history check with the Fee object type.
                return Dal.HasHistory(szTypeID, CrmBizObjectType.Fee);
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
        #region 记录修改日志

        private string GetLogDescription(FeeDetail newInfo)
        {
            List<ConstDefineCustomSettingInfo> fields = new TemplateFieldManager(this.CurrentUserInfo).GetFieldList(
                new FieldTemplateListQueryFilter
                {
                    CobjectType = CrmBizObjectType.Fee,
                    FieldType = FieldTemplateFieldType.自定义的,
                    TemplateId = 1,
                    TemplateUsedType = FieldTemplateUsedType.DetailsUiUsed
                });

            // The entry is a run of label:value pairs, each followed by
            // LogInfoManager.Singleton.Seg. It starts with the raw TypeID, and the later labels
            // come from GetColumnCHNName. Null values print as empty text, so missing fields log
            // as blanks.
            StringBuilder desc = new StringBuilder();
            desc.Append("TypeID:" + newInfo.TypeID + LogInfoManager.Singleton.Seg);
            desc.Append(this.GetColumnCHNName("SerialNumber") + ":" + newInfo.SerialNumber + LogInfoManager.Singleton.Seg);
            desc.Append(this.GetColumnCHNName("Subject") + ":" + newInfo.Subject + LogInfoManager.Singleton.Seg);
            desc.Append(this.GetColumnCHNName("ActualOccurTime") + ":" + newInfo.ActualOccurTime + LogInfoManager.Singleton.Seg);
            desc.Append(this.GetColumnCHNName("Amount") + ":" + newInfo.Amount + LogInfoManager.Singleton.Seg);
            desc.Append(this.GetColumnCHNName("StyleName") + ":" + newInfo.StyleName + LogInfoManager.Singleton.Seg);
            desc.Append(this.GetColumnCHNName("Classification1Name") + ":" + newInfo.Classification1Name + LogInfoManager.Singleton.Seg);
            desc.Append(this.GetColumnCHNName("DepartmentName") + ":" + newInfo.DepartmentName + LogInfoManager.Singleton.Seg);
            desc.Append(this.GetColumnCHNName("CheckTypeName") + ":" + newInfo.CheckTypeName + LogInfoManager.Singleton.Seg);
            desc.Append(this.GetColumnCHNName("SignTypeName") + ":" + newInfo.SignTypeName + LogInfoManager.Singleton.Seg);

            desc.Append(this.GetColumnCHNName("Description") + ":" + newInfo.Description + LogInfoManager.Singleton.Seg);
            return desc.ToString();
        }

        private string GetLogDescriptionBy(string typeId)
        {
            // Loads the stored claim first, so logging throws when the id does not exist, and it
            // also triggers description cleaning on that claim.
            return this.GetLogDescription(this.GetFeeDetails(typeId));
        }

        #endregion

        //统计分析
        #region  费用类型统计
        /// <summary>
        /// 费用类型统计
        /// </summary>
        public List<FeeTypeStatistic> GetFeeTypeStatistic(FeeSearchFilter filter)
        {
            try
            {
                // Maps each statistic row to a FeeTypeStatistic in the order the data layer
                // returns them.
                DataTable feeTypeTable = Dal.SelectFeeTypeData(filter);
                List<FeeTypeStatistic> feeTypeList = new List<FeeTypeStatistic>();
                foreach (DataRow row in feeTypeTable.Rows)
                {
                    feeTypeList.Add(new FeeTypeStatistic(row));
                }
                return feeTypeList;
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

        #region 费用设置
        /// <summary>
        /// 费用设置
        /// </summary>
        /// <param name="checker">审核人</param>
        /// <param name="signer">签收人</param>
        /// <param name="post">审核岗位</param>
        /// <param name="post2">签收岗位</param>
        public void FeeTypeStatisticSet(string checker, string signer, string post, string post2)
        {
            try
            {
                // Each comma list may hold at most 180 entries. Split keeps empty entries, so a
                // trailing comma counts: 180 ids plus a trailing comma make 181 and are rejected.
                // Blank lists are not checked and are passed on as they are.
                if (!string.IsNullOrWhiteSpace(checker) && checker.Split(new char[] { ',' }).Length > 180)
                {
                    throw new BusinessException("审核人不能超过180个。");
                }
                if (!string.IsNullOrWhiteSpace(signer) && signer.Split(new char[] { ',' }).Length > 180)
                {
                    throw new BusinessException("签收人不能超过180个。");
                }
                if (!string.IsNullOrWhiteSpace(post) && post.Split(new char[] { ',' }).Length > 180)
                {
                    throw new BusinessException("审核人岗位不能超过180个。");
                }
                if (!string.IsNullOrWhiteSpace(post2) && post2.Split(new char[] { ',' }).Length > 180)
                {
                    throw new BusinessException("签收人岗位不能超过180个。");
                }
                Dal.InsertFeeTypeSet(checker, signer, post, post2);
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
        /// 费用设置
        /// </summary>
        public DataSet GetFeeTypeSet()
        {
            try
            {
                return Dal.SelectFeeTypeSet();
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

        public DataTable GetFeeTypeSetTable()
        {
            try
            {
                return Dal.SelectFeeTypeSetTable();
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

        #region 费用统计部门统计
        /// <summary>
        /// 费用统计目标部门统计
        /// </summary>
        public List<FeeTypeStatistic> GetFeepartmentStatistic(FeeSearchFilter filter)
        {
            // Department statistics mapped in returned order. Exceptions from the query reach the
            // caller as they were thrown, without the log-and-wrap handler.
            DataTable feeDeptTable = Dal.SelectFeedepartmentData(filter);
            List<FeeTypeStatistic> feeDeptList = new List<FeeTypeStatistic>();
            foreach (DataRow row in feeDeptTable.Rows)
            {
                feeDeptList.Add(new FeeTypeStatistic(row));
            }
            return feeDeptList;
        }
        #endregion

        #region 费用统计申报人统计 排名

        /// <summary>
        /// 费用统计申报人统计 排名
        /// </summary>
        public List<FeeTypeStatistic> GetFeeEmplyeeStatistic(FeeSearchFilter filter)
        {
            DataTable feeEmployeeTable = Dal.SelectEmployeeData(filter);
            List<FeeTypeStatistic> feelist = new List<FeeTypeStatistic>();
            // Rank numbers follow the row order from SelectEmployeeData, starting at 1, so the
            // ranking depends on how that query orders its rows.
            int order = 1;
            foreach (DataRow row in feeEmployeeTable.Rows)
            {
                feelist.Add(new FeeTypeStatistic(row, order));
                order++;
            }
            return feelist;
        }
        #endregion  
   
        #region 费用统计环比

        /// <summary>
        /// 费用统计环比统计
        /// </summary>
        public List<FeeTypeStatistic> GetFeeThreadStatistic(FeeSearchFilter filter)
        {
            // Maps the rows of SelectThreadData into FeeTypeStatistic objects in returned order.
            DataTable feeThreadTable = Dal.SelectThreadData(filter);
            List<FeeTypeStatistic> feeThreadList = new List<FeeTypeStatistic>();
            foreach (DataRow row in feeThreadTable.Rows)
            {
                feeThreadList.Add(new FeeTypeStatistic(row));
            }
            return feeThreadList;

        }
        #endregion

        #region 关联费用 统计分析

        /// <summary>
        ///  关联费用 统计分析
        /// </summary>
        public ListAndTotalCount<FeeInterunitAnalysisInfo> GetFeeInterunitAnalysis(FeeSearchFilter filter)
        {
            try
            {
                // TotalCount is read back from filter.TotalCount after the query instead of
                // counting the rows, so the data layer call must supply it.
                DataTable table = Dal.SelectFeeInterunitAnalysis(filter);
                List<FeeInterunitAnalysisInfo> list = new List<FeeInterunitAnalysisInfo>();
                foreach (DataRow row in table.Rows)
                {
                    list.Add(new FeeInterunitAnalysisInfo(row));
                }

                return new ListAndTotalCount<FeeInterunitAnalysisInfo>()
                {
                    List = list,
                    TotalCount = filter.TotalCount
                };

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

        public ListAndTotalCount<FeeInterunitAnalysisInfo> GetFeeInterunitAnalysisDetail(FeeSearchFilter filter)
        {
            try
            {
                // Detail variant of the analysis, with the same row mapping and the total taken
                // from the filter.
                DataTable table = Dal.SelectFeeInterunitAnalysisDetail(filter);
                List<FeeInterunitAnalysisInfo> list = new List<FeeInterunitAnalysisInfo>();
                foreach (DataRow row in table.Rows)
                {
                    list.Add(new FeeInterunitAnalysisInfo(row));
                }

                return new ListAndTotalCount<FeeInterunitAnalysisInfo>()
                {
                    List = list,
                    TotalCount = filter.TotalCount
                };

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

        #region 费用统计报表及明细
        public string GetNextCheck(string typeId)
        {
            try
            {
                // Returns the EmployeeTypeID of the first row, or null when the query gives no
                // table or no rows.
                var table = Dal.SelectNextCheck(typeId);
                if (table != null && table.Rows.Count > 0)
                {
                    return table.Rows[0]["EmployeeTypeID"].ToString();
                }
                return null;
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

        public ListAndTotalCount<FeeDataDetails> GetFeeDetails(FeeSearchFilter filter, string t, int pageSize = 30, int pageIndex = 1)
        {

            ListAndTotalCount<FeeDataDetails> entity = new ListAndTotalCount<FeeDataDetails>();

            DataTable dt = new DataTable();
            List<FeeDataDetails> list = new List<FeeDataDetails>();
            // Picks the detail query by t: "type", "dep", "emp" or "chain", where "chain" uses the
            // same employee detail query as "emp". Any other value leaves the empty table, which
            // gives an empty list and a total of 0.
            if (t == "type")
            {
                dt = Dal.SelectFeeTypeDetailData(filter, pageSize, pageIndex);
            }
            else if (t == "dep")
            {
                dt = Dal.SelectFeeDepDetaildata(filter, pageSize, pageIndex);
            }
            else if (t == "emp")
            {
                dt = Dal.SelectFeeEmployeeDetail(filter, pageSize, pageIndex);
            }
            else if (t == "chain")
            {
                dt = Dal.SelectFeeEmployeeDetail(filter, pageSize, pageIndex);
            }
            foreach (DataRow row in dt.Rows)
            {
                list.Add(new FeeDataDetails(row));
            }
            entity.List = list;
            // The total comes from TotalRow on the first mapped row. It is 0 when that value is
            // missing or when there are no rows.
            entity.TotalCount = list != null && list.Count > 0 ? (list[0].TotalRow.HasValue ? list[0].TotalRow.Value : 0) : 0;

            return entity;
        }

        /// <summary>
        /// 获取某年某周的所有日期 
        /// </summary>
        /// <param name="index">第index周</param>
        /// <param name="year">年</param>
        /// <param name="first">返回日期</param>
        /// <returns>第一个日期</returns>
        public bool GetWeekDate(int index, int year, out DateTime first, out DateTime last)
        {
            // Weeks run Sunday to Saturday, and week 1 starts on January 1, so it may be short.
            // Both outputs start at DateTime.MinValue and stay there, with false returned, when
            // the year is outside 1700 to 9999 or the index is outside 1 to 53.
            first = DateTime.MinValue;
            last = DateTime.MinValue;
            if (year < 1700 || year > 9999)
            {
                return false;
            }
            if (index < 1 || index > 53)
            {
                return false;
            }
            DateTime theDate = new DateTime(year, 1, 1);
            DateTime yearLast = new DateTime(year + 1, 1, 1).AddMilliseconds(-1);
            // DayOfWeek formatted with "d" gives its number, from Sunday 0 to Saturday 6. That
            // number is January 1's offset within its week.
            int dayOfWeek = 0;
            if (Convert.ToInt32(theDate.DayOfWeek.ToString("d")) > 0)
            {
                dayOfWeek = Convert.ToInt32(theDate.DayOfWeek.ToString("d"));
            }
            if (dayOfWeek == 7)
            {
                dayOfWeek = 0;
            }
            // Week 1 ends on the first Saturday, which falls 6 minus the offset days after January
            // 1. Example: if January 1 is a Wednesday (3), week 1 runs from January 1 to January
            // 4.
            if (index == 1)
            {
                first = theDate;
                if (dayOfWeek == 6)
                {
                    last = first;
                }
                else
                {
                    last = theDate.AddDays(6 - dayOfWeek);
                }
            }
            else
            {
                // Later weeks start on the Sunday after week 1, which is 7 minus the offset days
                // after January 1, plus 7 days for each week beyond week 2. In the Wednesday
                // example, week 2 is January 5 to 11 and week 3 is January 12 to 18. The last week
                // is cut at the year's final millisecond.
                first = theDate.AddDays(7 - dayOfWeek + (index - 2) * 7);
                last = first.AddDays(6);
                if (last > yearLast)
                {
                    last = yearLast;
                }
            }
            // An index past the year's last week starts after the year ends and returns false. In
            // that case first keeps the computed date in the next year, and last is capped at the
            // year's end.
            if (first > yearLast)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取某年某月的第一天跟最后一天
        /// </summary>
        public void GetMonthDate(int index, int year, out DateTime first, out DateTime last)
        {
            // Builds "year-month-01" and parses it with Convert.ToDateTime, so index is a month
            // from 1 to 12. The last day is the day before the first of the next month. December
            // is written as the 31st directly because month 13 would not parse. Example: index 2
            // gives February 1 and the 28th or 29th.
            first = Convert.ToDateTime(year.ToString() + "-" + index + "-01");
            if (index == 12)
            {
                last = Convert.ToDateTime(year.ToString() + "-" + index.ToString() + "-31");
            }
            else
            {
                last = Convert.ToDateTime(year.ToString() + "-" + (index + 1).ToString() + "-01").AddDays(-1);
            }
        }
        /// <summary>
        /// 获取某年某季度的开始时间跟结束时间
        /// </summary>
        public void GetQuaterDate(int index, int year, out DateTime first, out DateTime last)
        {
            // Quarter index 1 to 4 starts in month index*3-2, that is 1, 4, 7 or 10. The end is
            // the day before the first of month index*3+1; for example, quarter 2 ends the day
            // before July 1, on June 30. Quarter 4 is set to December 31 directly because month 13
            // would not parse.
            first = Convert.ToDateTime(year.ToString() + "-" + (index * 3 - 2).ToString() + "-01");
            if (index != 4)
            {
                last = Convert.ToDateTime(year.ToString() + "-" + (index * 3 + 1).ToString() + "-01").AddDays(-1);
            }
            else
            {
                last = Convert.ToDateTime(year.ToString() + "-12-31");
            }
        }
        #endregion

        #region 费用送审前校验
        /// <summary>
        /// 送审前校验
        /// </summary>
        /// <param name="typeId">费用typeId</param>
        public DataSet GetFeeCheckBeforeValidation(string typeId)
        {
            try
            {
                // Returns the data layer's validation DataSet unchanged and leaves reading its
                // tables to the caller.
                return Dal.SelectFeeCheckBeforeValidation(typeId);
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

        #region 新费用统计
        public DataTable GetFeeStatisticsData(FeeStatisticsFilter filter)
        {
            try
            {
                // The current user's id is always written onto the filter before the query,
                // replacing any value the caller set.
                filter.CurrUserTypeID = this.CurrentUserInfo.TypeID;
                return Dal.SelectFeeStatisticsData(filter);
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

        public ListAndTotalCount<FeeStatisticReversionInfo> GetFeeStatisticsDetailData(FeeStatisticsFilter filter)
        {
            try
            {
                filter.CurrUserTypeID = this.CurrentUserInfo.TypeID;
                // TotalCount equals the number of rows returned, since this detail result is not
                // paged here.
                DataTable dt = Dal.SelectFeeStatisticsDetailData(filter);
                List<FeeStatisticReversionInfo> list = new List<FeeStatisticReversionInfo>();
                foreach (DataRow dr in dt.Rows)
                {
                    list.Add(new FeeStatisticReversionInfo(dr));
                }
                return new ListAndTotalCount<FeeStatisticReversionInfo>()
                {
                    List = list,
                    TotalCount = list.Count
                };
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
    }
}
