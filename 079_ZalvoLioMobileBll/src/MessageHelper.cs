/*
 * Serves the mobile client's message, goal and external-contact queries. Each BllBase subclass
 * deserializes the incoming JSON into a CmdLight, reads named entries from its Parameters (plus
 * paging where needed), calls a stored procedure or a business manager on behalf of CurrentUser,
 * and returns a Map.FetchResult. MessageHelper pulls an embedded [RESLINK:...] marker out of
 * message text, and both message queries pass every returned row through it before returning.
 * GetGoalKpi assembles one KPI scoring view and decides, per item, whether scoring is still open.
 * Each Excute catches any exception and returns IsSuccess false with the exception message instead
 * of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ZalvoLio.Common.Util;

namespace ZalvoLio.Mobile.Bll
{
    /// <summary>
    /// Stateless parser; the message queries create one instance per call and reuse it for every
    /// row.
    /// </summary>
    public class MessageHelper
    {
        /// <summary>
        /// Splits a message into its visible text and the fields of a resource link. Example:
        /// "Hello『[RESLINK:Report|123|16]』" yields Content "Hello", TypeId "123" and Type "16".
        /// </summary>
        public MessageFormatObj FormatMessage(string message)
        {
            // These defaults survive for null or whitespace input, so a blank message returns
            // empty Content with isFormatted still true.
            var result = new MessageFormatObj() { Type = Tool.STR_10000, TypeId = string.Empty, Content = string.Empty };
            try
            {
                // Group 1 is an optional lazy label, groups 2 and 3 are optional digit runs, and
                // any further "|..." segments are absorbed by groups 4 and 5 and ignored.
                var pattern = @"\[RESLINK\:(.+?)?\|(\d+)?\|(\d+)?(\|(.+?)?)*\]";
                if (!string.IsNullOrWhiteSpace(message))
                {
                    // The marker test here is case-sensitive, so a lowercase "[reslink:" skips the
                    // regex and is returned unchanged as Content.
                    if (message.IndexOf("[RESLINK:") != -1)
                    {
                        var reg = new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);
                        // Every match overwrites the result from the original message, so with
                        // several links only the last one's fields and removal take effect. If the
                        // marker text is present but no match is found, Content stays empty.
                        foreach (Match match in reg.Matches(message))
                        {
                            var gVal = match.Groups;
                            if (gVal.Count >= 4)
                            {
                                // Only a link wrapped in the 『』 brackets is removed; a bare link
                                // stays in the content while its fields are still extracted. An
                                // absent digit group yields an empty string.
                                result.Content = message.Replace("『" + gVal[0].Value + "』", "");
                                result.TypeId = gVal[2].Value;
                                result.Type = gVal[3].Value;
                            }
                        }
                    }
                    else
                    {
                        result.Content = message;
                    }
                }

                // Reached whenever no exception was thrown, including when no link was found.
                result.isFormatted = true;
            }
            catch (Exception)
            {
                result.isFormatted = false;
            }


            return result;
        }
    }

    /// <summary>
    /// Holds FormatMessage's output; Type and TypeId are the raw group text and are not checked to
    /// be numeric.
    /// </summary>
    public class MessageFormatObj
    {
        /// <summary>
        /// 业务类型
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// 业务ID
        /// </summary>
        public string TypeId { get; set; }

        /// <summary>
        /// 消息内容
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// 是否格式化成功
        /// </summary>
        public bool isFormatted { get; set; }
    }

    /// <summary>
    /// 获取消息数据
    /// </summary>
    public class GetMessageData : Map.BllBase
    {
        /// <summary>
        /// Returns the current user's message list, one row per conversation, with link markers
        /// stripped from each row's last message.
        /// </summary>
        public override Map.FetchResult Excute(string cmdJson)
        {
            try
            {
                var cmd = Newtonsoft.Json.JsonConvert.DeserializeObject<Map.CmdLight>(cmdJson);
                // The "as string" cast yields null for a non-string value, which then compares
                // unequal to "1" and requests all messages, not just unread ones.
                string onlyHaveNoRead = cmd.Parameters["OnlyHaveNoRead"] as string;
                var messageHelper = new MessageHelper();
                string messageSource = CurrentUser.Config.MessageSourceType;
                // Turns the configured comma list into quoted SQL literals, e.g. "a,b" becomes
                // "'a','b'"; a blank setting passes null instead of an empty list.
                messageSource = String.IsNullOrWhiteSpace(messageSource) ? null : String.Join(",", messageSource.Split(new char[] { ',' }).Select(typeid => string.Format("'{0}'", typeid)));
                // Fixed set of source codes handed to the procedure as its filter list, in the
                // same quoted, comma-separated form.
                string sourceFilter = "'001','001011','001018','001020','001023','001012','001017','001021','001024','001025','001026'";  //过滤

                var fetchCmd = Map.CmdHelper.CommandProc<Model.MessageDataInfo>();
                fetchCmd.Text = "spCRM_SelectMessageDataInfo";
                fetchCmd.Parameters = new List<Map.DbParam>()
                {
                    Map.CmdHelper.CreateParam("@CurrentUser", CurrentUser.TypeID,Model.DataType.String),
                    Map.CmdHelper.CreateParam("@OnlyHaveNoRead", onlyHaveNoRead== "1",Model.DataType.Boolean),
                    Map.CmdHelper.CreateParam("@MessageSource", messageSource,Model.DataType.String),
                    Map.CmdHelper.CreateParam("@SourceFilter", sourceFilter,Model.DataType.String)
                };

                var fetchResult = Map.DbContext.Execute(fetchCmd);

                // A null result is returned as is, and an empty one is returned without the row
                // loop.
                if (fetchResult != null && fetchResult.Entities.Count > 0)
                {
                    foreach (Model.MessageDataInfo item in fetchResult.Entities)
                    {
                        // A row with no last message has its unread count forced to zero, whatever
                        // the procedure returned.
                        if (item.LastMessageID == 0)
                        {
                            item.NoReadCount = 0;
                        }

                        // Only the display text is kept; the link's Type and TypeId are dropped
                        // for the list view.
                        var formatted = messageHelper.FormatMessage(item.LastMessageContent);
                        item.LastMessageContent = formatted.Content;
                    }
                }

                return fetchResult;
            }
            catch (Exception ex)
            {
                return new Map.FetchResult { IsSuccess = false, Msg = ex.Message };
            }
        }
    }

    /// <summary>
    /// 获取消息详情
    /// </summary>
    public class GetMessageDataDetail : Map.BllBase
    {
        /// <summary>
        /// Returns one page of messages under ParentID, decoding each message's link into an object
        /// type plus a flow or goal object.
        /// </summary>
        public override Map.FetchResult Excute(string cmdJson)
        {
            try
            {
                var cmd = Newtonsoft.Json.JsonConvert.DeserializeObject<Map.CmdLight>(cmdJson);
                string parentId = cmd.Parameters["ParentID"] as string;
                // Paging values are converted to strings here but declared as Int32 parameters, so
                // the conversion back is left to the data layer.
                var pageIndex = cmd.PageIndex.ToString();
                var pageSize = cmd.PageSize.ToString();



                var messageHelper = new MessageHelper();
                string messageSource = CurrentUser.Config.MessageSourceType;
                messageSource = String.IsNullOrWhiteSpace(messageSource) ? null : String.Join(",", messageSource.Split(new char[] { ',' }).Select(typeid => string.Format("'{0}'", typeid)));

                var fetchCmd = Map.CmdHelper.CommandProc<Model.CrmImMessageInfo>();
                fetchCmd.Text = "spCRM_SelectMessageDeailInfo";
                // @TotalCount is an output parameter, seeded with zero, that the procedure fills
                // in.
                fetchCmd.Parameters = new List<Map.DbParam>()
                {
                    Map.CmdHelper.CreateParam("@ParentID", parentId,Model.DataType.String),
                    Map.CmdHelper.CreateParam("@CurrentUser", CurrentUser.TypeID,Model.DataType.String),
                    Map.CmdHelper.CreateParam("@MessageSource", messageSource,Model.DataType.String),
                    Map.CmdHelper.CreateParam("@PageSize", pageSize,Model.DataType.Int32),
                    Map.CmdHelper.CreateParam("@PageIndex", pageIndex,Model.DataType.Int32),
                    Map.CmdHelper.CreateParam("@TotalCount", 0,Model.DataType.Int32, Map.ParamDirection.Output)
                };

                var fetchResult = Map.DbContext.Execute(fetchCmd);

                if (fetchResult != null && fetchResult.Entities.Count > 0)
                {
                    foreach (Model.CrmImMessageInfo item in fetchResult.Entities)
                    {
                        var formatted = messageHelper.FormatMessage(item.Content);
                        // Converts the link's type text to a number, so the row's ObjectType
                        // follows the parsed Type, or the helper's default when no link was found.
                        item.ObjectType = Convert.ToInt32(formatted.Type);
                        item.Content = formatted.Content;

                        // The lookup uses the row's own TypeId, not the TypeId parsed from the
                        // link.
                        item.FlowObj = Tool.GetFlowObj(CurrentUser, formatted.Type, item.TypeId);

                        // The goal lookup is attempted only for type 16 when no flow object was
                        // found.
                        if (item.FlowObj == null && Convert.ToInt32(formatted.Type) == 16)
                        {
                            try
                            {
                                // Failures are swallowed so one unreadable goal leaves GoalObj
                                // unset instead of failing the whole page.
                                item.GoalObj = Tool.GetGoalObj(CurrentUser, "", "", "", "0", "", item.TypeId);
                            }
                            catch (Exception)
                            {

                            }
                        }
                    }
                }

                return fetchResult;
            }
            catch (Exception ex)
            {
                return new Map.FetchResult { IsSuccess = false, Msg = ex.Message };
            }
        }
    }

    /// <summary>
    /// 目标考评
    /// </summary>
    public class GetGoalKpi : Map.BllBase
    {
        /// <summary>
        /// Builds the KPI scoring sheet for one assessed user and period, returned as a single
        /// KpiInfo with Tag "1", or a message with Tag "0" when no KPI applies.
        /// </summary>
        public override Map.FetchResult Excute(string cmdJson)
        {
            try
            {
                var json = Newtonsoft.Json.JsonConvert.DeserializeObject<Map.CmdLight>(cmdJson);
                var userTypeId = json.Parameters["userTypeId"] as string;
                string kpiTypeId = string.Empty;
                // kpiTypeId and taskTypeId are optional and default to empty; beginDate, endDate
                // and taskType are read directly.
                if (json.Parameters.ContainsKey("kpiTypeId") && !string.IsNullOrWhiteSpace(json.Parameters["kpiTypeId"].ToString()))
                {
                    kpiTypeId = json.Parameters["kpiTypeId"] as string;
                }
                string taskTypeId = string.Empty;
                if (json.Parameters.ContainsKey("taskTypeId") && !string.IsNullOrWhiteSpace(json.Parameters["taskTypeId"].ToString()))
                {
                    taskTypeId = json.Parameters["taskTypeId"].ToString();
                }
                var taskType = json.Parameters["taskType"] as string;
                var beginDate = json.Parameters["beginDate"] as string;
                var endDate = json.Parameters["endDate"] as string;


                // Checked before any date parsing, so a missing assessee is reported with its own
                // message rather than a parse error.
                if (String.IsNullOrWhiteSpace(userTypeId))
                {
                    return new Map.FetchResult { IsSuccess = false, Msg = "请选择被考评人。" };
                }

                // firstday is the start of beginDate's day and is the key used for the stored
                // score lookup below.
                var firstday = UtilityManager.ToMorning(DateTime.Parse(beginDate));
                var lastday = UtilityManager.ToLateNight(DateTime.Parse(endDate));

                var re = new Map.FetchResult();
                var checkTaskAssess = false;
                // A missing, blank or "0" kpiTypeId leaves scheme null, which leads to the "not
                // found" reply.
                var scheme = String.IsNullOrWhiteSpace(kpiTypeId) || kpiTypeId == "0" ? null : (new Business.MyTask.TaskSetSchemeManager(CurrentUser)).GetTaskSetSchemeInfo(Convert.ToInt32(kpiTypeId));
                if (scheme != null)
                {
                    // Task type "5" checks the day flag, "4" the week flag and "3" the month flag;
                    // any other type leaves assessment off and also ends in the "not found" reply.
                    switch (taskType)
                    {
                        case "5":
                            checkTaskAssess = scheme.IsDayKPI != null ? scheme.IsDayKPI.Value : false;
                            break;
                        case "4":
                            checkTaskAssess = scheme.IsWeekKPI != null ? scheme.IsWeekKPI.Value : false;
                            break;
                        case "3":
                            checkTaskAssess = scheme.IsMonthKPI != null ? scheme.IsMonthKPI.Value : false;
                            break;
                    }
                }

                if (checkTaskAssess)
                {
                    // Derives the end of the assessed period from its type and start date; this
                    // bounds both the exception-date lookup and the scoring window.
                    var targetEndDate = Business.MyTask.MyTaskManager.TaskEndDateTranslate((ZalvoLio.Model.TaskType)Convert.ToInt32(taskType), Convert.ToDateTime(beginDate));
                    var exceptionDate = new Business.MyTask.ExceptionTimeManager(CurrentUser).GetExceptionList(Convert.ToDateTime(beginDate), targetEndDate);
                    bool isEnableScoreRight = true;
                    var manager = new Business.MyTask.TaskAssessSchemeManager(CurrentUser);
                    // Loads the scheme the assessed user belongs to for this period type and start
                    // date; null means the user is in no scheme.
                    var entity = manager.GetKPIScheme(userTypeId, (ZalvoLio.Model.TaskType)Convert.ToInt32(taskType), Convert.ToDateTime(beginDate));
                    if (entity != null)
                    {
                        var kpiInfo = new Model.KpiInfo
                        {
                            TypeId = entity.TypeID,
                            Name = entity.Name,
                            CreateTime = entity.CreateTime != null ? entity.CreateTime.Value.ToCommonFormat() : string.Empty,
                            CreatorTypeId = entity.CreatorTypeId,
                            CreatorName = entity.CreatorName,
                            MaxScore = entity.MaxScore,
                            TaskType = int.Parse(taskType),
                            ScorePattern = (int)entity.ScorePattern,
                            TargetDate = beginDate,
                            CheckScoreDay = entity.CheckScoreDay != null ? entity.CheckScoreDay.Value : false,
                            ScoreInDays = entity.ScoreInDays != null ? entity.ScoreInDays.Value : 0
                        };

                        // Without a positive ScoreInDays the window check is skipped and scoring
                        // stays enabled.
                        if (kpiInfo.CheckScoreDay && kpiInfo.ScoreInDays > 0)
                        {
                            // Scoring is open only after the period's last day ends and up to the
                            // end of the day ScoreInDays later. Example: with ScoreInDays 3, a
                            // period ending on day D can be scored from after D's late night until
                            // D+3's late night.
                            isEnableScoreRight =  DateTime.Now <= UtilityManager.ToLateNight(targetEndDate.AddDays(kpiInfo.ScoreInDays)) && DateTime.Now > UtilityManager.ToLateNight(targetEndDate);
                        }

                        if (taskType == "5")
                        {
                            // A day assessment whose start date is an exception date cannot be
                            // scored; the comparison is exact DateTime equality with the parsed
                            // beginDate.
                            isEnableScoreRight = isEnableScoreRight && !(exceptionDate.Exists(dt => dt == Convert.ToDateTime(beginDate)));    //过滤日考评例外时间
                        }

                        kpiInfo.IsScorer = manager.IsScorer(entity.TypeID, CurrentUser.TypeID, userTypeId);
                        kpiInfo.IsCheck = true;

                        var kpiItemList = new List<ZalvoLio.Model.TaskAssessKPIItemInfo>();
                        var kpiModel = new List<Model.KpiItemInfo>();
                        // Picks the item list matching the period type; other types keep the empty
                        // list and produce no items.
                        if (int.Parse(taskType) == 4)
                        {
                            kpiItemList = entity.WeekKPIList;
                        }
                        else if (int.Parse(taskType) == 5)
                        {
                            kpiItemList = entity.DayKPIList;
                        }
                        else if (int.Parse(taskType) == 3)
                        {
                            kpiItemList = entity.MonthKPIList;
                        }
                        // Returns the stored scores keyed by item TypeID, plus optional "ScoreMan"
                        // and "TotalScore" entries; null means nothing has been scored yet.
                        var currentScore = new Business.MyTask.TaskAssessScoreManager(CurrentUser).GetKpiScore(firstday, userTypeId, entity.TypeID, (ZalvoLio.Model.TaskType)int.Parse(taskType), entity.ScorePattern);
                        if (currentScore == null)
                        {
                            // An empty dictionary lets the item loop and the total below fall back
                            // to defaults without null checks.
                            currentScore = new Dictionary<string, object>();
                            kpiInfo.ScorerName = "";
                            kpiInfo.HasScore = false;
                        }
                        else
                        {
                            kpiInfo.ScorerName = currentScore.ContainsKey("ScoreMan") ? currentScore["ScoreMan"].ToString() : "";
                            kpiInfo.HasScore = true;
                        }
                        if (kpiItemList.Count > 0)
                        {
                            for (int i = 0; i < kpiItemList.Count; i++)
                            {
                                var item = kpiItemList[i];
                                // For Direct scoring, an unscored item shows its default Score (or
                                // 0.0); other patterns show 0 until scored. Values go through
                                // ToString and decimal.Parse, e.g. a stored 8.5 becomes 8.5m. An
                                // item is scorable only when its own right is 1 and the time
                                // window is open.
                                kpiModel.Add(new Model.KpiItemInfo
                                {
                                    TypeId = item.TypeID,
                                    Name = item.Name,
                                    Description = item.Description,
                                    Percentage = item.Percentage,
                                    Score = entity.ScorePattern == ZalvoLio.Model.ScorePatternType.Direct ? decimal.Parse((currentScore.ContainsKey(item.TypeID) ? currentScore[item.TypeID] : (item.Score != null ? item.Score.Value : 0.0)).ToString()) : decimal.Parse((currentScore.ContainsKey(item.TypeID) ? currentScore[item.TypeID] : 0).ToString()),
                                    SourceType = item.SourceType,
                                    HaveScoreRight = item.HaveScoreRight == 1 && isEnableScoreRight ? 1:0 //目标考评权限 && 时间权限
                                });
                            }
                        }
                        kpiInfo.KpiList = kpiModel;

                        // The total comes from the stored "TotalScore" entry, not from summing the
                        // items; it is 0 when absent.
                        kpiInfo.SumScore = decimal.Parse((currentScore.ContainsKey("TotalScore") ? currentScore["TotalScore"] : 0).ToString());

                        // The score log is visible with any view right other than None, or to an
                        // administrator.
                        kpiInfo.KpiSocreLogView = new ZalvoLio.PubBusiness.RightManage.RightManager(CurrentUser).GetViewRight(ZalvoLio.Model.RightModuleViewType.KpiSocreLogView) != ZalvoLio.Model.ViewRightType.None || CurrentUser.IsAdmin;

                        re.Entities = new List<object>();
                        re.IsSuccess = true;
                        re.Entities.Add(kpiInfo);
                        // Tag "1" marks that Entities holds the KpiInfo; both "0" replies succeed
                        // with a message and no entities.
                        re.Tag = "1";

                    }
                    else
                    {
                        re.IsSuccess = true;
                        re.Msg = "找不到考评项，请确认被考评人是否已加入考评方案。";
                        re.Tag = "0";
                    }
                }
                else
                {
                    re.IsSuccess = true;
                    re.Msg = "找不到考评项，请确认被考评人是否已加入考评方案。";
                    re.Tag = "0";
                }

                return re;
            }
            catch (Exception ex)
            {
                return new Map.FetchResult { IsSuccess = false, Msg = ex.Message };
            }

        }
    }

    /// <summary>
    /// 目标进度
    /// </summary>
    public class GetGoalSchedule : Map.BllBase
    {
        /// <summary>
        /// Delegates to Tool.GetGoalObj with the request's user, range and task parameters and
        /// wraps the result as the single entity.
        /// </summary>
        public override Map.FetchResult Excute(string cmdJson)
        {
            try
            {
                var json = Newtonsoft.Json.JsonConvert.DeserializeObject<Map.CmdLight>(cmdJson);

                var userTypeId = json.Parameters["userTypeId"] as string;
                var typeId = json.Parameters["typeId"] as string;
                var beginDate = json.Parameters["beginDate"] as string;
                var endDate = json.Parameters["endDate"] as string;
                var viewRangeType = json.Parameters["viewRangeType"] as string;//选中日/周/...
                var taskType = json.Parameters["taskType"] as string; //当前任务

                // Either a goal TypeId or a user TypeId is enough; only when both are blank is the
                // request rejected.
                if (String.IsNullOrWhiteSpace(typeId) && String.IsNullOrWhiteSpace(userTypeId))
                {
                    return new Map.FetchResult { IsSuccess = false, Msg = "请选择被查看的目标创建人。" };
                }


                var obj = Tool.GetGoalObj(CurrentUser, userTypeId, beginDate, endDate, viewRangeType, taskType, typeId);

                return new Map.FetchResult { IsSuccess = true, Entities = new List<object> { obj } };
            }
            catch (Exception ex)
            {
                return new Map.FetchResult { IsSuccess = false, Msg = ex.Message };
            }
        }
    }

    /// <summary>
    /// 获取外部联系人详细信息
    /// </summary>
    public class GetInterunitDetail : Map.BllBase
    {
        /// <summary>
        /// Returns the attachment list of one customer, echoed back with its TypeId as an anonymous
        /// object.
        /// </summary>
        public override Map.FetchResult Excute(string cmdJson)
        {
            try
            {
                var json = Newtonsoft.Json.JsonConvert.DeserializeObject<Map.CmdLight>(cmdJson);
                var idKey = json.Parameters["typeId"] as string;

                if (String.IsNullOrWhiteSpace(idKey))
                {
                    return new Map.FetchResult { IsSuccess = false, Msg = "请选择要查看详情的客户。" };
                }

                // Attachments are looked up under the Customer business object type using the
                // given key.
                var annexList = UtilityManager.GetAnnexList(CurrentUser, ZalvoLio.Model.CrmBizObjectType.Customer, idKey);

                return new Map.FetchResult { IsSuccess = true, Entities = new List<object> { new { typeId = idKey, annexList = annexList } } };
            }
            catch (Exception ex)
            {
                return new Map.FetchResult { IsSuccess = false, Msg = ex.Message };
            }

        }
    }

    /// <summary>
    /// 获取外部联系人列表
    /// </summary>
    public class GetInterunitInfo : Map.BllBase
    {
        /// <summary>
        /// Returns one page of audited external contacts matching optional keywords, projected to a
        /// small camel-case shape.
        /// </summary>
        public override Map.FetchResult Excute(string cmdJson)
        {
            try
            {
                var cmd = Newtonsoft.Json.JsonConvert.DeserializeObject<Map.CmdLight>(cmdJson);

                string keywords = string.Empty;
                // A missing or whitespace keyword leaves an empty string, so no keyword narrowing
                // is requested.
                if (cmd.Parameters.ContainsKey("keyWords") && !string.IsNullOrWhiteSpace(cmd.Parameters["keyWords"].ToString()))
                {
                    keywords = cmd.Parameters["keyWords"] as string;
                }

                var interunitMgr = new ZalvoLio.Business.InterunitManage.InterunitManager(CurrentUser);
                var filter = new ZalvoLio.Model.InterunitSearchFilter();
                filter.Keywords = keywords;
                filter.PageIndex = cmd.PageIndex;
                filter.PageSize = cmd.PageSize;
                // Restricts the list to audited customers; unaudited entries do not appear.
                filter.IsAudit = ZalvoLio.Model.CustomerAuditStatus.Audit;  //过滤未审核客户

                var entityModel = interunitMgr.GetInterunitList(filter);

                // RowCount carries the manager's total across all pages, while Entities holds only
                // the current page.
                var re = new Map.FetchResult { IsSuccess = true, RowCount = entityModel.TotalCount };
                re.Entities = new List<object>();

                // Anonymous objects keep the serialized property names lowercase-first for the
                // mobile client; StyleName is exposed as "style".
                entityModel.List.ForEach(item => { re.Entities.Add(new { typeId = item.TypeID, name = item.Name, fullAddress = item.FullAddress, email = item.Email, telephone = item.Telephone, style = item.StyleName }); });

                return re;
            }
            catch (Exception ex)
            {
                return new Map.FetchResult { IsSuccess = false, Msg = ex.Message };
            }
        }
    }
}
