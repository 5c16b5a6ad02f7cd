/*
 * Local-only test harness for the mobile business layer. On every request it logs in through the
 * user-login command, cuts the first user object out of the serialized reply, and keeps that
 * user's Uhash as the session hash. On a first (non-postback) request it hands the request to the
 * to-do detail page with that hash in the query string. Each call method below follows one shape:
 * create a command object, fill a parameter dictionary or an entity list, wrap it with the hash in
 * a CmdLight envelope, serialize it to JSON, pass it to Excute, and serialize the reply back to
 * text. The shared field value carries the hash from Page_Load into every envelope, so login must
 * finish before any other request is built.
 */
using ZalvoLio.Mobile.Bll;
using ZalvoLio.Mobile.Map;
using ZalvoLio.Mobile.Model;
using ZalvoLio.Mobile.Model.Domain;
using ZalvoLio.Common.Resources;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;


/// <summary>
/// 移动端测试页面
/// </summary>
namespace ZalvoLio.Web.Service
{
    /// <summary>
    /// ASP.NET page whose code-behind holds one method per business command plus two button
    /// handlers. None of the call methods keeps state of its own; each only reads value when it
    /// builds its Token.
    /// </summary>
    public class testPage : System.Web.UI.Page
    {
        /// <summary>
        /// Server-control fields. ASP.NET binds each one to the control in the page markup whose ID
        /// matches the field name, so renaming a field means renaming its control as well.
        /// </summary>
        protected HtmlForm form1;
        protected FileUpload FileUpload1;
        protected Button Button1;
        protected Button Button2;
        protected Label Label1;

        /// <summary>
        /// Holds three things in turn inside Page_Load: the raw login reply, then the JSON text of
        /// the first user object, and finally that user's Uhash. After Page_Load it is the session
        /// hash placed in every Token below. It starts as an empty string, so an envelope built
        /// before Page_Load would carry an empty hash.
        /// </summary>
        public string value = string.Empty;
        protected void Page_Load(object sender, EventArgs e)
        {
            // Request.IsLocal is true only for requests coming from the server machine itself.
            // Remote callers get a bare 403 and none of the code below runs, not even the login.
            if (!Request.IsLocal)
            {
                Response.StatusCode = 403;
                Response.End();
                return;
            }
            // Login runs on every request, postbacks included. In the page life cycle the upload
            // click handlers fire after Page_Load, and they rely on value already holding the
            // hash.
            value = Login();
            // Drops everything before the first "[{" and also drops the "[" itself, so the text
            // now starts at the first object of the first JSON array. Example:
            // {"A":[{"Uhash":"k"}],"B":1} becomes {"Uhash":"k"}],"B":1}. If "[{" is absent,
            // IndexOf returns -1, the start index becomes 0 and the whole string is kept.
            value = value.Substring(value.IndexOf("[{") + 1);
            // Cuts at the first "}]" and keeps its closing brace, so the example above ends as
            // {"Uhash":"k"}. If no "}]" is found, IndexOf returns -1 and the length becomes 0. The
            // value then turns empty, the deserialize below yields null, and reading Uhash throws
            // NullReferenceException.
            value = value.Substring(0, value.IndexOf("}]") + 1);
            // Only that first array object is read as a User. Its Uhash is the hash every later
            // envelope sends.
            User user = JsonConvert.DeserializeObject<User>(value);
            value = user.Uhash;

            // On a first request the page never renders itself: Server.Transfer runs the to-do
            // detail page inside the same request and ends this page's response. The form and its
            // upload buttons below are only handled on a postback.
            if (!IsPostBack)
            {
                // Appends the login hash as uhash, next to fixed objectType, typeId and isContent
                // arguments. The target page receives all four through its query string.
                Server.Transfer("ToDoDetail.aspx?uhash=" + value + "&objectType=Service&typeId=0000000698&isContent=2");
            }
        }

        #region 登录

        /// <summary>
        /// Builds the pre-login request. It sets no Token, because no hash exists yet, and sends
        /// only versionType, so it does not depend on value and can run before Login.
        /// </summary>
        private string LoginBeforeInit()
        {
            //--(1)登录前，客户端先获取初始化信息
            LoginBeforeInit loginBeforeInit = new LoginBeforeInit();
            // Parameters are keyed by name. Dictionary.Add throws ArgumentException on a repeated
            // key, so each name can appear only once per request.
            Dictionary<string, object> para = new Dictionary<string, object>();
            para.Add("versionType", "1");
            CmdLight cmdLight = new CmdLight()
            {
                Parameters = para
            };
            // Serializes twice: the envelope goes in as JSON text, and whatever Excute returns is
            // turned back into JSON. Callers therefore get a string, not a typed result.
            return JsonConvert.SerializeObject(loginBeforeInit.Excute(JsonConvert.SerializeObject(cmdLight)));
        }

        /// <summary>
        /// Signs in with a fixed account id and an empty password carried in the Token, plus
        /// deviceType and an empty deviceId. Its serialized reply is the text Page_Load slices to
        /// find the user object and its Uhash.
        /// </summary>
        private string Login()
        {
            //--(2)进行登录
            UserLogin userLogin = new UserLogin();
            Dictionary<string, object> para = new Dictionary<string, object>();
            para.Add("deviceType", "1");
            // deviceId is sent as an empty string rather than left out, so the key is present in
            // the serialized Parameters.
            para.Add("deviceId", "");
            CmdLight cmdLight = new CmdLight()
            {
                Token = new Token
                {
                    Id = "admin",
                    Password = ""
                },
                Parameters = para
            };
            return JsonConvert.SerializeObject(userLogin.Excute(JsonConvert.SerializeObject(cmdLight)));
        }
        #endregion

        #region 吾事

        /// <summary>
        /// Requests the first page of ten day-news items, with the days, beginTime and endTime
        /// filters sent as strings. From here on, every Token carries only the hash read in
        /// Page_Load.
        /// </summary>
        private string GetDayNews()
        {
            GetDayNews dayNews = new GetDayNews();
            Dictionary<string, object> para = new Dictionary<string, object>();
            para.Add("days", "0");
            para.Add("beginTime", "2014-07-8");
            para.Add("endTime", "2014-07-8");
            CmdLight cmdLight = new CmdLight()
            {
                PageIndex = 1,
                PageSize = 10,
                Parameters = para,
                Token = new Token { Uhash = value }
            };
            return JsonConvert.SerializeObject(dayNews.Excute(JsonConvert.SerializeObject(cmdLight)));
        }

        /// <summary>
        /// Fetches one news record selected by typeId. It sends the same page-1, size-10 settings
        /// as the list calls.
        /// </summary>
        private string NewsDetail()
        {
            NewsDetail dayNews = new NewsDetail();
            Dictionary<string, object> para = new Dictionary<string, object>();
            para.Add("typeId", "0000004063");
            CmdLight cmdLight = new CmdLight()
            {
                PageIndex = 1,
                PageSize = 10,
                Parameters = para,
                Token = new Token { Uhash = value }
            };
            return JsonConvert.SerializeObject(dayNews.Excute(JsonConvert.SerializeObject(cmdLight)));
        }
         /// <summary>
         /// Runs the fee-list command. Paging is sent twice: as the strings PageIndex and PageSize
         /// inside Parameters, and as integers on the envelope. Both pairs say page 1 of 10, so a
         /// change to one pair should be made to the other too.
         /// </summary>
         private string GetMessageData()
         {
            GetFeeList getFee = new GetFeeList();
            Dictionary<string, object> para = new Dictionary<string, object>();
            para.Add("BeginDate", "2015-02-03 15:54:50");
            para.Add("EndDate", "2015-02-03 15:54:50");
            // Keywords and Status are empty strings, so they appear in the JSON with an empty
            // value rather than being absent.
            para.Add("Keywords", "");
            para.Add("Status", "");
            para.Add("PageIndex", "1");
            para.Add("PageSize", "10");
            CmdLight cmdLight = new CmdLight()
            {
                PageIndex = 1,
                PageSize = 10,
                Parameters = para,
                Token = new Token { Uhash = value }
            };
            return JsonConvert.SerializeObject(getFee.Excute(JsonConvert.SerializeObject(cmdLight)));
        }

        /// <summary>
        /// Reads the replies for one news item identified by typeId, first page of ten.
        /// </summary>
        private string NewsGetReply()
        {
            NewsGetReply dayNews = new NewsGetReply();
            Dictionary<string, object> para = new Dictionary<string, object>();
            para.Add("typeId", "0000003366");
            CmdLight cmdLight = new CmdLight()
            {
                PageIndex = 1,
                PageSize = 10,
                Parameters = para,
                Token = new Token { Uhash = value }
            };
            return JsonConvert.SerializeObject(dayNews.Excute(JsonConvert.SerializeObject(cmdLight)));
        }

        private string NewsFastSetReply()
        {
            return "";
        }

        private string SaveDayNews()
        {
            return "";
        }

        /// <summary>
        /// Sends an envelope holding only the Token, with no Parameters and no paging. Those
        /// members serialize with whatever values CmdLight itself initializes them to.
        /// </summary>
        private string GetBbsColumn()
        {
            GetBbsColumn columnnews = new GetBbsColumn();
            CmdLight cmdLight = new CmdLight()
            {
                Token = new Token { Uhash = value }
            };
            return JsonConvert.SerializeObject(columnnews.Excute(JsonConvert.SerializeObject(cmdLight)));
        }

        private string GetEmployeeInfo()
        {
            GetEmployeeInfo employinfo = new GetEmployeeInfo();
            Dictionary<string, object> para = new Dictionary<string, object>();
            para.Add("keyWords", "");
            // The flags are added as bool values. Because the dictionary is typed object, Json.NET
            // writes them as true, not as the string "true"; each value keeps its own JSON type.
            para.Add("includeAdmin", true);
            para.Add("includeself", true);
            para.Add("onlyActive", true);
            para.Add("onlyOperator", true);
            CmdLight cmdLight = new CmdLight()
            {
                PageIndex = 1,
                PageSize = 10,
                Parameters = para,
                Token = new Token { Uhash = value }
            };
            return JsonConvert.SerializeObject(employinfo.Excute(JsonConvert.SerializeObject(cmdLight)));
        }

        /// <summary>
        /// Queries the check-and-sign command for one columnTypeId, first page of ten.
        /// </summary>
        private string BbsCheckAndSign()
        {
            GetBbsCheckAndSign news = new GetBbsCheckAndSign();
            Dictionary<string, object> para = new Dictionary<string, object>();
            para.Add("columnTypeId", "001001044");
            CmdLight cmdLight = new CmdLight()
            {
                PageIndex = 1,
                PageSize = 10,
                Parameters = para,
                Token = new Token { Uhash = value }
            };
            return JsonConvert.SerializeObject(news.Excute(JsonConvert.SerializeObject(cmdLight)));
        }

        /// <summary>
        /// Asks for page 2 with a page size of 8, unlike the page-1, size-10 pattern of the
        /// neighbouring calls. typeId selects the column, and keyWords is sent as an empty string.
        /// </summary>
        private string GetColumnNews()
        {
            GetColumnNews columnnews = new GetColumnNews();
            Dictionary<string, object> para = new Dictionary<string, object>();
            para.Add("typeId", "001001038");
            para.Add("keyWords", "");
            CmdLight cmdLight = new CmdLight()
            {
                PageIndex = 2,
                PageSize = 8,
                Parameters = para,
                Token = new Token { Uhash = value }
            };
            return JsonConvert.SerializeObject(columnnews.Excute(JsonConvert.SerializeObject(cmdLight)));
        }

        /// <summary>
        /// Fetches the personal desk to-do list. Its only parameter is dbLx, sent as the string
        /// "1".
        /// </summary>
        private string GetPersonalDeskToDo()
        {
            GetPersonalDeskToDo news = new GetPersonalDeskToDo();
            Dictionary<string, object> para = new Dictionary<string, object>();
            para.Add("dbLx", "1");
            CmdLight cmdLight = new CmdLight()
            {
                PageIndex = 1,
                PageSize = 10,
                Parameters = para,
                Token = new Token { Uhash = value }
            };
            return JsonConvert.SerializeObject(news.Excute(JsonConvert.SerializeObject(cmdLight)));
        }
        #endregion
        #region 会签传阅
        /// <summary>
        /// Submits a single FlowInfo entity instead of a parameter dictionary. The generic
        /// CmdLight&lt;T&gt; carries it as a one-element list in Entities, and the hash goes in
        /// Token as elsewhere.
        /// </summary>
        private string SetCheckOrSign()
        {
            SetCheckOrSign news = new SetCheckOrSign();
            FlowInfo paraflow = new FlowInfo
            {
                Id = "",
                CheckOrSing = 1,
                CoObjectID = "117",
                TypeId = "0000000000",
                CheckOrSingActionType = 1,
                CrmBizObjectType = 49,
                Remark = "收到。",
                LastModifyDate = "2013-11-02 16:32:48"
            };
            // Entities is a list even for one record. Each object added to it is serialized as one
            // array element.
            CmdLight<FlowInfo> cmdLight = new CmdLight<FlowInfo>()
            {
                Entities = new List<FlowInfo>() { paraflow },
                Token = new Token { Uhash = value }
            };
            return JsonConvert.SerializeObject(news.Excute(JsonConvert.SerializeObject(cmdLight)));
        }

        #endregion

        #region 工作计划

        /// <summary>
        /// Lists schedule entries for the admin id taken from ConstDefined, so it follows that
        /// constant if it changes. Its page size of 100 matches GetInterunitList, the largest used
        /// here.
        /// </summary>
        private string GetScheduleList()
        {
            GetScheduleList news = new GetScheduleList();
            Dictionary<string, object> para = new Dictionary<string, object>();
            para.Add("userTypeId", ConstDefined.AdminTypeID);
            para.Add("userName", "管理员");
            para.Add("days", "0");
            para.Add("nowDate", "2014-7-7");
            para.Add("includeRoutineWork", "0");
            CmdLight cmdLight = new CmdLight()
            {
                PageIndex = 1,
                PageSize = 100,
                Parameters = para,
                Token = new Token { Uhash = value }
            };
            return JsonConvert.SerializeObject(news.Excute(JsonConvert.SerializeObject(cmdLight)));
        }

        /// <summary>
        /// Reads one schedule by typeId and sets no paging.
        /// </summary>
        private string GetScheduleDetail()
        {
            GetScheduleDetail news = new GetScheduleDetail();
            Dictionary<string, object> para = new Dictionary<string, object>();
            para.Add("typeId", "0016278178");
            CmdLight cmdLight = new CmdLight()
            {
                Parameters = para,
                Token = new Token { Uhash = value }
            };
            return JsonConvert.SerializeObject(news.Excute(JsonConvert.SerializeObject(cmdLight)));
        }

        /// <summary>
        /// Builds the fullest entity in this page: a schedule with nested lists of results, related
        /// units and known employees, plus map coordinates, an address text and a reminder block.
        /// All of it is sent as one entity in CmdLight&lt;LightScheduleBaseInfo&gt;.
        /// </summary>
        private string SaveSchedule()
        {
            SaveSchedule saveScheduleEdit = new SaveSchedule();
            // Each nested list holds one item that sets only the one field it needs, either a
            // Content text or a TypeId.
            List<ResultOrCommentInfo> resultList = new List<ResultOrCommentInfo>();
            resultList.Add(new ResultOrCommentInfo() { Content = "这个是完成结果" });
            List<LightInterunitInfo> interNalMans = new List<LightInterunitInfo>();
            interNalMans.Add(new LightInterunitInfo() { TypeId = "0000017739" });
            List<LightEmployeeInfo> joinPeoples = new List<LightEmployeeInfo>();
            joinPeoples.Add(new LightEmployeeInfo() { TypeId = "0000000524" });
            // RemindDate takes DateTime.Now at build time, so no two runs send identical payloads.
            // Json.NET writes that value in ISO 8601 form by default. The advance and interval
            // numbers are passed through as plain integers.
            LightScheduleBaseInfo paraschedule = new LightScheduleBaseInfo()
            {
                TypeId = "0016277716",
                ScheduleStyle = "1",
                Subject = "日程类型1",
                Content = "哎，真烦人",
                BeginDate = "2014-06-10 16:00",
                EndDate = "2014-06-10 20:00",
                ResultList = resultList,
                InterunitList = interNalMans,
                KnownList = joinPeoples,
                Longitude = 116.32299041748047,
                Latitude = 39.983421325683594,
                AdressName = "示例省示例市示例区示例路1号",
                IsRemind = true,
                RemindMessageInfo = new RemindMessageInfo()
                {
                    RemindDate = DateTime.Now,
                    AdvanceDay = 11,
                    AdvanceHours = 22,
                    AdvanceMinute = 33,
                    IsInterval = true,
                    IntervalMinute = 44,
                    IsRemindToMobile = false
                }
            };
            CmdLight<LightScheduleBaseInfo> cmdLight = new CmdLight<LightScheduleBaseInfo>()
            {
                Entities = new List<LightScheduleBaseInfo>() { paraschedule },
                Token = new Token { Uhash = value }
            };
            return JsonConvert.SerializeObject(saveScheduleEdit.Excute(JsonConvert.SerializeObject(cmdLight)));
        }

        /// <summary>
        /// Searches related units by a fixed keyWords text, first page of ten.
        /// </summary>
        private string GetInterunitInfo()
        {
            GetInterunitInfo news = new GetInterunitInfo();
            Dictionary<string, object> para = new Dictionary<string, object>();
            para.Add("keyWords", "转移恩我");
            CmdLight cmdLight = new CmdLight()
            {
                PageIndex = 1,
                PageSize = 10,
                Parameters = para,
                Token = new Token { Uhash = value }
            };
            return JsonConvert.SerializeObject(news.Excute(JsonConvert.SerializeObject(cmdLight)));
        }

        /// <summary>
        /// Saves one result record whose entity carries an existing TypeId plus the new Content. It
        /// sends no Parameters dictionary.
        /// </summary>
        private string SaveScheduleResult()
        {
            SaveScheduleResult news = new SaveScheduleResult();
            CmdLight<ResultOrCommentInfo> cmdLight = new CmdLight<ResultOrCommentInfo>()
            {
                Entities = new List<ResultOrCommentInfo>() { new ResultOrCommentInfo() { TypeId = "0000011194", Content = "单独整的结果" } },
                Token = new Token { Uhash = value }
            };
            return JsonConvert.SerializeObject(news.Excute(JsonConvert.SerializeObject(cmdLight)));
        }

        private string SaveScheduleComment()
        {
            return string.Empty;
        }

        /// <summary>
        /// Week view for the admin id, over a begin and end date given as strings. The dates are
        /// sent exactly as written, without zero padding.
        /// </summary>
        private string GetWeekSchedule()
        {
            GetWeekSchedule schedule = new GetWeekSchedule();
            Dictionary<string, object> para = new Dictionary<string, object>();
            para.Add("userTypeId", ConstDefined.AdminTypeID);
            para.Add("beginDate", "2014-6-29");
            para.Add("endDate", "2014-7-5");
            CmdLight cmdLight = new CmdLight()
            {
                Parameters = para,
                Token = new Token { Uhash = value }
            };
            return JsonConvert.SerializeObject(schedule.Excute(JsonConvert.SerializeObject(cmdLight)));
        }

        /// <summary>
        /// Month view with the same shape as the week call, plus userName and includeRoutineWork
        /// set to the string "1".
        /// </summary>
        private string GetMonthSchedule()
        {
            GetMonthSchedule schedule = new GetMonthSchedule();
            Dictionary<string, object> para = new Dictionary<string, object>();
            para.Add("userTypeId", ConstDefined.AdminTypeID);
            para.Add("userName", "管理员");
            para.Add("beginDate", "2013-10-1");
            para.Add("endDate", "2013-10-31");
            para.Add("includeRoutineWork", "1");
            CmdLight cmdLight = new CmdLight()
            {
                Parameters = para,
                Token = new Token { Uhash = value }
            };
            return JsonConvert.SerializeObject(schedule.Excute(JsonConvert.SerializeObject(cmdLight)));
        }

        #endregion

        #region 目标与考核

        /// <summary>
        /// Reads goal schedules for a fixed user id. typeId is an empty string, and viewRangeType
        /// and taskType are numeric codes sent as strings.
        /// </summary>
        private string GetGoalSchedule()
        {
            GetGoalSchedule schedule = new GetGoalSchedule();
            Dictionary<string, object> para = new Dictionary<string, object>();
            para.Add("userTypeId", "0000091902");
            para.Add("typeId", "");
            para.Add("beginDate", "2014-8-17");
            para.Add("endDate", "2014-8-23");
            para.Add("viewRangeType", "0");
            para.Add("taskType", "4");
            CmdLight cmdLight = new CmdLight()
            {
                Parameters = para,
                Token = new Token { Uhash = value }
            };
            return JsonConvert.SerializeObject(schedule.Excute(JsonConvert.SerializeObject(cmdLight)));
        }

        /// <summary>
        /// Reads KPI data for one user. Here taskTypeId and kpiTypeId carry the same id, and
        /// taskType is "5".
        /// </summary>
        private string GetGoalKpi()
        {
            GetGoalKpi schedule = new GetGoalKpi();
            Dictionary<string, object> para = new Dictionary<string, object>();
            para.Add("userTypeId", "0000000004");
            para.Add("taskTypeId", "0000000025");
            para.Add("kpiTypeId", "0000000025");
            para.Add("beginDate", "2014-7-22");
            para.Add("endDate", "2014-07-22");
            para.Add("taskType", "5");
            CmdLight cmdLight = new CmdLight()
            {
                Parameters = para,
                Token = new Token { Uhash = value }
            };
            return JsonConvert.SerializeObject(schedule.Excute(JsonConvert.SerializeObject(cmdLight)));
        }

        /// <summary>
        /// Saves KPI scores: two KpiItemInfo items go inside one KpiInfo, which is sent as the
        /// single entity of the envelope.
        /// </summary>
        private string SaveGoalKpi()
        {
            SaveGoalKpi schedule = new SaveGoalKpi();
            List<KpiItemInfo> item = new List<KpiItemInfo>();
            // score feeds both items' Score and the KpiInfo's SumScore, so changing it changes all
            // three at once. With two items scored 4 each, SumScore is still 4.
            int score = 4;
            // The two items differ only in TypeId and HaveScoreRight, which is 0 on the first and
            // 1 on the second. Both use SourceType 2.
            item.Add(new KpiItemInfo() { TypeId = "001001001", SourceType = 2, Score = score, HaveScoreRight = 0 });
            item.Add(new KpiItemInfo() { TypeId = "001001002", SourceType = 2, Score = score, HaveScoreRight = 1 });
            // TaskTypeId is set to null explicitly. Json.NET's default settings include null
            // members, so it is written as null rather than left out.
            KpiInfo kpi = new KpiInfo()
            {
                TaskTypeId = null,
                TypeId = "0000000018",
                KpiList = item,
                TargetDate = "2013-12-17 00:00:00",
                TaskCreatorTypeId = ConstDefined.AdminTypeID,
                TaskType = 5,
                Comment = "呵呵",
                SumScore = score,
                IsScorer = true,
            };
            CmdLight<KpiInfo> cmdLight = new CmdLight<KpiInfo>()
            {
                Entities = new List<KpiInfo>() { kpi },
                Token = new Token { Uhash = value }
            };
            return JsonConvert.SerializeObject(schedule.Excute(JsonConvert.SerializeObject(cmdLight)));
        }
        #endregion

        #region 往来单位
        /// <summary>
        /// Lists related units of type "2", up to 100 per page.
        /// </summary>
        private string GetInterunitList()
        {
            GetInterunitList getInterunitList = new GetInterunitList();
            Dictionary<string, object> para = new Dictionary<string, object>();
            para.Add("type", "2");
            CmdLight cmdLight = new CmdLight()
            {
                PageIndex = 1,
                PageSize = 100,
                Parameters = para,
                Token = new Token { Uhash = value }
            };
            return JsonConvert.SerializeObject(getInterunitList.Excute(JsonConvert.SerializeObject(cmdLight)));
        }

        /// <summary>
        /// Reads one related unit by typeId.
        /// </summary>
        private string GetInterunitDetail()
        {
            GetInterunitDetail getInterunitDetail = new GetInterunitDetail();
            Dictionary<string, object> para = new Dictionary<string, object>();
            para.Add("typeId", "0000539893");
            CmdLight cmdLight = new CmdLight()
            {
                Parameters = para,
                Token = new Token { Uhash = value }
            };
            return JsonConvert.SerializeObject(getInterunitDetail.Excute(JsonConvert.SerializeObject(cmdLight)));
        }

        /// <summary>
        /// Reads the contact people of one related unit, given by its typeId.
        /// </summary>
        private string GetInterunitLinkMan()
        {
            GetInterunitLinkMan getInterunitLinkMan = new GetInterunitLinkMan();
            Dictionary<string, object> para = new Dictionary<string, object>();
            para.Add("typeId", "0000017747");
            CmdLight cmdLight = new CmdLight()
            {
                Parameters = para,
                Token = new Token { Uhash = value }
            };
            return JsonConvert.SerializeObject(getInterunitLinkMan.Excute(JsonConvert.SerializeObject(cmdLight)));
        }

        /// <summary>
        /// Opens the add-unit view for one style id. styleName keeps its leading and trailing
        /// spaces in the JSON, because nothing here trims it.
        /// </summary>
        private string AddInterunitView()
        {
            AddInterunitView addInterunitView = new AddInterunitView();
            Dictionary<string, object> para = new Dictionary<string, object>();
            para.Add("styleTypeId", "000010001400002");
            para.Add("styleName", " 意向代理 ");
            CmdLight cmdLight = new CmdLight()
            {
                Parameters = para,
                Token = new Token { Uhash = value }
            };
            return JsonConvert.SerializeObject(addInterunitView.Excute(JsonConvert.SerializeObject(cmdLight)));
        }

        /// <summary>
        /// type is a string while coTempleateId is the integer 1. The object-typed dictionary lets
        /// the JSON carry "10" and 1 as different types.
        /// </summary>
        private string SelectTreeInfo()
        {
            SelectTreeInfo selectTreeInfo = new SelectTreeInfo();
            Dictionary<string, object> para = new Dictionary<string, object>();
            para.Add("type", "10");
            para.Add("coTempleateId", 1);
            CmdLight cmdLight = new CmdLight()
            {
                Parameters = para,
                Token = new Token { Uhash = value }
            };
            return JsonConvert.SerializeObject(selectTreeInfo.Excute(JsonConvert.SerializeObject(cmdLight)));
        }

        /// <summary>
        /// Saves a new related unit from one WeightInterunitListInfo entity. It sets a fixed serial
        /// number, style id, name, department and C2TypeID.
        /// </summary>
        private string SaveInterunit()
        {
            SaveInterunit saveInterunit = new SaveInterunit();
            WeightInterunitListInfo weightInterunit = new WeightInterunitListInfo()
            {
                SerialNumber = "W-21430wx",
                Style = "0000100127",
                Name = "fuckxyz",
                Department = "001",
                C2TypeID = "000001000003"
            };
            CmdLight<WeightInterunitListInfo> cmdLight = new CmdLight<WeightInterunitListInfo>()
            {
                Entities = new List<WeightInterunitListInfo>() { weightInterunit },
                Token = new Token { Uhash = value }
            };
            return JsonConvert.SerializeObject(saveInterunit.Excute(JsonConvert.SerializeObject(cmdLight)));
        }
        #endregion

        #region 附件上传下载

        /// <summary>
        /// Button handler. With no file chosen it writes a prompt to Label1 and stops. Otherwise it
        /// Base64-encodes the uploaded bytes and sends them, together with the file name and isTemp
        /// "0", to the string-upload command.
        /// </summary>
        protected void AnnexUpLoadFormString(object sender, EventArgs e)
        {
            String content = string.Empty;
            if (!FileUpload1.HasFile)
            {
                Label1.Text = "请选择文件。";
                return;
            }
            //读取文件内容
            try
            {
                // Base64 turns every 3 bytes into 4 characters, so a 300-byte file becomes a
                // 400-character fileContent. Any exception while reading the bytes is shown in the
                // label, and nothing is sent.
                content = Convert.ToBase64String(FileUpload1.FileBytes);
            }
            catch (Exception ex)
            {
                Label1.Text = ex.Message;
                return;
            }
            AnnexUpLoadFormString AnnexUpLoad = new AnnexUpLoadFormString();
            Dictionary<string, object> para = new Dictionary<string, object>();
            para.Add("fileContent", content);
            para.Add("fileName", FileUpload1.FileName);
            para.Add("isTemp", "0");
            // value was set by Page_Load on this same postback, which runs before the click event,
            // so the upload carries the hash from this request's login.
            CmdLight cmdLight = new CmdLight()
            {
                Parameters = para,
                Token = new Token { Uhash = value }
            };
            string showValue = JsonConvert.SerializeObject(AnnexUpLoad.Excute(JsonConvert.SerializeObject(cmdLight)));
            // The serialized reply, whether success or error, is shown raw in the label.
            Label1.Text = showValue;
        }

        /// <summary>
        /// Same flow as the Base64 upload, but the bytes become text through Encoding.Default
        /// instead of Base64, and reading FileBytes is not wrapped in try/catch.
        /// </summary>
        protected void AnnexUpLoadFormByte(object sender, EventArgs e)
        {
            if (!FileUpload1.HasFile)
            {
                Label1.Text = "请选择文件。";
                return;
            }
            // On .NET Framework, Encoding.Default is the server's ANSI code page, so the text
            // produced for a given file depends on that machine setting. The length of fileContent
            // follows that decoding, not 4/3 of the byte count.
            string content = Encoding.Default.GetString(FileUpload1.FileBytes);
            AnnexUpLoadFormByte AnnexUpLoad = new AnnexUpLoadFormByte();
            Dictionary<string, object> para = new Dictionary<string, object>();
            para.Add("fileContent", content);
            para.Add("fileName", FileUpload1.FileName);
            para.Add("isTemp", "0");
            CmdLight cmdLight = new CmdLight()
            {
                Parameters = para,
                Token = new Token { Uhash = value }
            };
            string showValue = JsonConvert.SerializeObject(AnnexUpLoad.Excute(JsonConvert.SerializeObject(cmdLight)));
            Label1.Text = showValue;
        }


        #endregion

        #region 完成工作计划

        /// <summary>
        /// Marks one schedule complete. The entity sets only its TypeId.
        /// </summary>
        private string SaveScheduleComplete()
        {
            SaveScheduleComplete save = new SaveScheduleComplete();
            LightScheduleBaseInfo para = new LightScheduleBaseInfo()
            {
                TypeId = "0000010037",
            };

            CmdLight<LightScheduleBaseInfo> cmdLight = new CmdLight<LightScheduleBaseInfo>()
            {
                Entities = new List<LightScheduleBaseInfo>() { para },
                Token = new Token { Uhash = value }
            };
            return JsonConvert.SerializeObject(save.Excute(JsonConvert.SerializeObject(cmdLight)));
        }
        #endregion

        #region 工作流审核
        /// <summary>
        /// Reads the workflow check info for one typeId.
        /// </summary>
        private string GetWorkFlowCheckInfo()
        {
            GetWorkFlowCheckInfo schedule = new GetWorkFlowCheckInfo();
            Dictionary<string, object> para = new Dictionary<string, object>();
            para.Add("typeId", "0000000871");
            CmdLight cmdLight = new CmdLight()
            {
                Parameters = para,
                Token = new Token { Uhash = value }
            };
            return JsonConvert.SerializeObject(schedule.Excute(JsonConvert.SerializeObject(cmdLight)));
        }

        /// <summary>
        /// Sends one workflow decision. SignId, FlowId and NodeId are integer ids, AuditAction and
        /// IsHand are numeric codes, Style is a text code and NextNodeId is -1; all are passed
        /// through unchanged.
        /// </summary>
        private string SaveWorkFlowCheck()
        {
            SaveWorkFlowCheck schedule = new SaveWorkFlowCheck();
            WorkFlowSaveInfo kpi = new WorkFlowSaveInfo()
            {
                TypeId = "0000000859",
                SignId = 1164,
                FlowId = 157,
                AuditAction = 8,
                IsHand = 0,
                NodeId = 697,
                Remark = "看一下嘛",
                Style = "Signatary",
                NextNodeId = -1
            };
            CmdLight<WorkFlowSaveInfo> cmdLight = new CmdLight<WorkFlowSaveInfo>()
            {
                Entities = new List<WorkFlowSaveInfo>() { kpi },
                Token = new Token { Uhash = value }
            };
            return JsonConvert.SerializeObject(schedule.Excute(JsonConvert.SerializeObject(cmdLight)));
        }
        #endregion

        #region 联系人
        /// <summary>
        /// Lists contacts with an empty keyWords string, first page of ten.
        /// </summary>
        private string GetLinkManList()
        {
            GetLinkManList getLinkManList = new GetLinkManList();
            Dictionary<string, object> para = new Dictionary<string, object>();
            para.Add("keyWords", "");
            CmdLight cmdLight = new CmdLight()
            {
                PageIndex = 1,
                PageSize = 10,
                Parameters = para,
                Token = new Token { Uhash = value }
            };
            return JsonConvert.SerializeObject(getLinkManList.Excute(JsonConvert.SerializeObject(cmdLight)));
        }

        /// <summary>
        /// Reads one contact by typeId.
        /// </summary>
        private string GetLinkManDetail()
        {
            GetLinkManDetail getLinkManDetail = new GetLinkManDetail();
            Dictionary<string, object> para = new Dictionary<string, object>();
            para.Add("typeId", "0006741455");
            CmdLight cmdLight = new CmdLight()
            {
                Parameters = para,
                Token = new Token { Uhash = value }
            };
            return JsonConvert.SerializeObject(getLinkManDetail.Excute(JsonConvert.SerializeObject(cmdLight)));
        }
        #endregion

        #region 外勤签到
        /// <summary>
        /// Saves a field sign-in. The coordinates and address ride on the Token, not on the
        /// WorkSignInfo entity, which sets only SignType to 0.
        /// </summary>
        private string SaveWorkSign()
        {
            SaveWorkSign work = new SaveWorkSign();
            WorkSignInfo data = new WorkSignInfo()
            {
                SignType = 0, 
            };

            CmdLight<WorkSignInfo> cmdLight = new CmdLight<WorkSignInfo>()
            {
                Entities = new List<WorkSignInfo>() { data },
                Token = new Token { Uhash = value, 
                                    Longitude=116.404,
                                    Latitude=39.915,
                                    AdressName="示例市示例路2号"  
                                   }
            };
            return JsonConvert.SerializeObject(work.Excute(JsonConvert.SerializeObject(cmdLight)));
        }
        #endregion

        #region 发送信息
        /// <summary>
        /// Lists messages with an empty keyWords string and no paging set.
        /// </summary>
        private string GetCrmMessageList()
        {
            GetCrmMessageList schedule = new GetCrmMessageList();
            Dictionary<string, object> para = new Dictionary<string, object>();
            para.Add("keyWords", "");
            CmdLight cmdLight = new CmdLight()
            {
                Parameters = para,
                Token = new Token { Uhash = value }
            };
            return JsonConvert.SerializeObject(schedule.Excute(JsonConvert.SerializeObject(cmdLight)));
        }
        #endregion

        #region 评论
        /// <summary>
        /// Saves one comment entity carrying TypeId, ObjectType 16, the Content text and Option
        /// "Summary".
        /// </summary>
        private string SaveComment()
        {
            SaveComment work = new SaveComment();

            ResultOrCommentInfo checkandsign = new ResultOrCommentInfo()
            {
                TypeId = "0000001634", 
                ObjectType = 16,
                Content = "咋回事嘛11，",
                Option = "Summary"
            };

            CmdLight<ResultOrCommentInfo> cmdLight = new CmdLight<ResultOrCommentInfo>()
            {
                Entities = new List<ResultOrCommentInfo>() { checkandsign },
                Token = new Token { Uhash = value }
            };
            return JsonConvert.SerializeObject(work.Excute(JsonConvert.SerializeObject(cmdLight)));
        }
        #endregion

        #region 新建计划

        /// <summary>
        /// Creates a goal with four person lists and one unit list. All four person lists hold the
        /// same employee id, so one employee fills every role.
        /// </summary>
        private string SaveGoal()
        {
            SaveGoal saveGoal = new SaveGoal();
            List<EmployeeBase> checkList = new List<EmployeeBase>();
            checkList.Add(new EmployeeBase() { TypeId = "0000000510" });
            List<EmployeeBase> signList = new List<EmployeeBase>();
            signList.Add(new EmployeeBase() { TypeId = "0000000510" });
            List<EmployeeBase> executorList = new List<EmployeeBase>();
            executorList.Add(new EmployeeBase() { TypeId = "0000000510" });
            List<EmployeeBase> receiverList = new List<EmployeeBase>();
            receiverList.Add(new EmployeeBase() { TypeId = "0000000510" });
            List<InterunitBase> interunitList = new List<InterunitBase>();
            interunitList.Add(new InterunitBase() { TypeId = "0000016784" });
            // Flag is the integer 4, the same value SaveGoalSummery sets and
            // GetWriteGoalBeforeInfo sends as the string "4".
            GoalContentInfo Goal = new GoalContentInfo()
            {
                Subject = "2013年11月第4周目标",
                Content = "这个内容可能会很多的哦，要小心了",
                TargetDate = "2013-11-24 00:00:00",
                Flag = 4,
                GoalCheckList = checkList,
                GoalSignList = signList,
                GoalExectorList = executorList,
                GoalReceiverList = receiverList,
                GoalInterunitList = interunitList
            };
            CmdLight<GoalContentInfo> cmdLight = new CmdLight<GoalContentInfo>()
            {
                Entities = new List<GoalContentInfo>() { Goal },
                Token = new Token { Uhash = value }
            };
            return JsonConvert.SerializeObject(saveGoal.Excute(JsonConvert.SerializeObject(cmdLight)));
        }
        #endregion

        #region 目标小结

        /// <summary>
        /// Fetches the data used before writing a goal, keyed by flag "4" sent as a string.
        /// </summary>
        private string GetWriteGoalBeforeInfo()
        {
            GetWriteGoalBeforeInfo schedule = new GetWriteGoalBeforeInfo();
            Dictionary<string, object> para = new Dictionary<string, object>();
            para.Add("flag", "4");
            CmdLight cmdLight = new CmdLight()
            {
                Parameters = para,
                Token = new Token { Uhash = value }
            };
            return JsonConvert.SerializeObject(schedule.Excute(JsonConvert.SerializeObject(cmdLight)));
        }

        /// <summary>
        /// Saves a goal summary. The entity that is sent sets only Summery, Flag and TypeId.
        /// </summary>
        private string SaveGoalSummery()
        {
            SaveGoalSummery news = new SaveGoalSummery();
            List<EmployeeBase> executorList = new List<EmployeeBase>();
            executorList.Add(new EmployeeBase() { TypeId = "0000000510" });
            List<EmployeeBase> receiverList = new List<EmployeeBase>();
            receiverList.Add(new EmployeeBase() { TypeId = "0000000510" });
            List<InterunitBase> interunitList = new List<InterunitBase>();
            interunitList.Add(new InterunitBase() { TypeId = "0000016784" });
            GoalContentInfo goalinfo = new GoalContentInfo()
            {
                Summery = "fffff，要小心了tttttttttttt",
                Flag = 4,
                TypeId = "0000001180"
            };
            CmdLight<GoalContentInfo> cmdLight = new CmdLight<GoalContentInfo>()
            {
                Entities = new List<GoalContentInfo>() { goalinfo },
                Token = new Token { Uhash = value }
            };
            return JsonConvert.SerializeObject(news.Excute(JsonConvert.SerializeObject(cmdLight)));
        }
        #endregion

        #region 权限
        /// <summary>
        /// Reads permission info for objectType "15" and one typeId. createTypeId and style go out
        /// as empty strings.
        /// </summary>
        private string GetPurviewInfo()
        {
            GetPurviewInfo schedule = new GetPurviewInfo();
            Dictionary<string, object> para = new Dictionary<string, object>();
            para.Add("objectType", "15");
            para.Add("createTypeId", "");
            para.Add("style", "");
            para.Add("typeId", "0000005799");
            CmdLight cmdLight = new CmdLight()
            {
                Parameters = para,
                Token = new Token { Uhash = value }
            };
            return JsonConvert.SerializeObject(schedule.Excute(JsonConvert.SerializeObject(cmdLight)));
        }
        #endregion

        #region 分值明细表
        /// <summary>
        /// Reads one page of the score log for a task id, a KPI id and a target date, first page of
        /// ten.
        /// </summary>
        private string GetScoreLog()
        {
            GetScoreLog schedule = new GetScoreLog();
            Dictionary<string, object> para = new Dictionary<string, object>();
            para.Add("taskTypeId", "0000001748");
            para.Add("kpiTypeId", "0000000010");
            para.Add("targetDate", "2013-12-05");
            CmdLight cmdLight = new CmdLight()
            {
                PageIndex = 1,
                PageSize = 10,
                Parameters = para,
                Token = new Token { Uhash = value }
            };
            return JsonConvert.SerializeObject(schedule.Excute(JsonConvert.SerializeObject(cmdLight)));
        }
        #endregion

        #region 一句话报价

        /// <summary>
        /// Searches commodities with an empty keyword and a price range from "0" to "10000000",
        /// both sent as strings, 30 per page.
        /// </summary>
        private string GetCommodityInfo()
        {
            GetCommodityInfo getCommodityInfo = new GetCommodityInfo();
            Dictionary<string, object> para = new Dictionary<string, object>();
            para.Add("keyWords", "");
            para.Add("MinPrice", "0");
            para.Add("MaxPrice", "10000000");
            CmdLight cmdLight = new CmdLight()
            {
                Parameters = para,
                PageIndex = 1,
                PageSize = 30,
                Token = new Token { Uhash = value }
            };
            return JsonConvert.SerializeObject(getCommodityInfo.Excute(JsonConvert.SerializeObject(cmdLight)));
        }

        #endregion


        #region 版块板块板块

        /// <summary>
        /// ？bbs版块板块板块
        /// </summary>
        /// <returns></returns>
        public string GetBbsOnlyColumnInfo()
        {
            // Unlike the other call methods, this one is public. It reads one columnTypeId with
            // page 1 of 30.
            GetBbsOnlyColumnInfo schedule = new GetBbsOnlyColumnInfo();
            Dictionary<string, object> para = new Dictionary<string, object>();
            para.Add("columnTypeId", "001001034");
            CmdLight cmdLight = new CmdLight()
            {
                Parameters = para,
                PageIndex = 1,
                PageSize = 30,
                Token = new Token { Uhash = value }
            };
            return JsonConvert.SerializeObject(schedule.Excute(JsonConvert.SerializeObject(cmdLight)));
        }

        #endregion

        #region 个人首页设置
        /// <summary>
        /// 获取个人首页设置（常用任务员工）
        /// </summary>
        /// <returns></returns>
        private string GetDefaultTaskCreator()
        {
            // Reads the saved frequent task creators. The envelope carries only the hash.
            GetDefaultTaskCreator schedule = new GetDefaultTaskCreator();
            CmdLight cmdLight = new CmdLight()
            {
                Token = new Token { Uhash = value }
            };
            return JsonConvert.SerializeObject(schedule.Excute(JsonConvert.SerializeObject(cmdLight)));
        }

        /// <summary>
        /// 保存个人首页设置（常用任务员工）
        /// </summary>
        /// <returns></returns>
        private string SaveAddDefaultTaskCreator()
        {
            // Adds one employee id to the frequent-creator list as a single-entity request.
            SaveAddDefaultTaskCreator schedule = new SaveAddDefaultTaskCreator();
            LightEmployeeInfo employee = new LightEmployeeInfo()
            {
                TypeId = "0000000068",
            };

            CmdLight<LightEmployeeInfo> cmdLight = new CmdLight<LightEmployeeInfo>()
            {
                Entities = new List<LightEmployeeInfo>() { employee},
                Token = new Token { Uhash = value }
            };
            return JsonConvert.SerializeObject(schedule.Excute(JsonConvert.SerializeObject(cmdLight)));
        }

        /// <summary>
        /// 保存个人首页设置（删除常用任务员工）
        /// </summary>
        /// <returns></returns>
        private string SaveDeleteDefaultTaskCreator()
        {
            // Removes one employee id from that list. It uses the same envelope shape as the add
            // call and differs only in the command object and the id.
            SaveDeleteDefaultTaskCreator schedule = new SaveDeleteDefaultTaskCreator();
            LightEmployeeInfo employee = new LightEmployeeInfo()
            {
                TypeId = "0000000062",
            };

            CmdLight<LightEmployeeInfo> cmdLight = new CmdLight<LightEmployeeInfo>()
            {
                Entities = new List<LightEmployeeInfo>() { employee },
                Token = new Token { Uhash = value }
            };
            return JsonConvert.SerializeObject(schedule.Excute(JsonConvert.SerializeObject(cmdLight)));
        }
        #endregion

        #region 发表联系人获取常用信息

        private string GetEnumInfo()
        {
            // Reads enum info for the admin employee id from ConstDefined.
            GetEnumInfo schedule = new GetEnumInfo();
            Dictionary<string, object> para = new Dictionary<string, object>();
            para.Add("employeeTypeId", ConstDefined.AdminTypeID);
            CmdLight cmdLight = new CmdLight()
            {
                Parameters = para,
                Token = new Token { Uhash = value }
            };
            return JsonConvert.SerializeObject(schedule.Excute(JsonConvert.SerializeObject(cmdLight)));
        }

        #endregion

        #region 发表联系人获取常用信息

        private string AddLinkManView()
        {
            // Opens the add-contact view. Only the Token is sent.
            AddLinkManView schedule = new AddLinkManView();
            CmdLight cmdLight = new CmdLight()
            {
                Token = new Token { Uhash = value }
            };
            return JsonConvert.SerializeObject(schedule.Excute(JsonConvert.SerializeObject(cmdLight)));
        }

        private string SaveLinkMan()
        {
            return string.Empty;
        }

        #endregion

        #region 我的任务-工作目标
        private string GetMyTaskWork()
        {
            // Reads the work goals of my tasks: taskType "4", the admin id as creator, and a
            // target date string.
            GetMyTaskWork schedule = new GetMyTaskWork();
            Dictionary<string, object> para = new Dictionary<string, object>();
            para.Add("taskType", "4");
            para.Add("creatorTypeId", ConstDefined.AdminTypeID);
            para.Add("targetDate", "2014-06-15");
            CmdLight cmdLight = new CmdLight()
            {
                Parameters = para,
                Token = new Token { Uhash = value }
            };
            return JsonConvert.SerializeObject(schedule.Excute(JsonConvert.SerializeObject(cmdLight)));
        }
        #endregion

        #region 获取渠道
        private string GetCategoryList()
        {
            // Reads categories with columType "1" and an empty parentId string. Dictionary keys
            // are matched exactly, so whatever reads Parameters must use the spelling columType.
            GetCategoryList schedule = new GetCategoryList();
            Dictionary<string, object> para = new Dictionary<string, object>();
            para.Add("columType", "1");
            para.Add("parentId", "");
            CmdLight cmdLight = new CmdLight()
            {
                Parameters = para,
                Token = new Token { Uhash = value }
            };
            return JsonConvert.SerializeObject(schedule.Excute(JsonConvert.SerializeObject(cmdLight)));
        }
        #endregion
    }
}
