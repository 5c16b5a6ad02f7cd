/*
 * Renders a list of CommunicateProgressInfo entries as HTML grouped by day, with the newest day
 * first, followed by a "more" element that carries the date range for the next batch. Execute
 * takes a date window from ViewBag.Filter, filling any unset bound from the first or last entry's
 * creation date. It then walks that window backwards one day at a time and writes a date header
 * plus one block per entry created that day. Each block shows either the linked business object or
 * the entry's own text, attachments and address, then praise and comment counts fetched per entry
 * from EvaluateManager. ViewBag supplies Filter, IsInSide, AppName and CurrentUser; a null or
 * empty list renders only an empty-state partial, and only on a first load.
 */
namespace ASP
{
    using System;
    using System.Web.Mvc;
    using System.Web.Mvc.Html;
    using ZalvoLio.Common.Util;
    
    #line 1 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
    using System.Collections.Generic;
    
    #line default
    #line hidden
    #line 2 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
    
    #line default
    #line hidden
    #line 3 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
    
    #line default
    #line hidden
    #line 4 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
    using ZalvoLio.PubBusiness.Comment;
    
    #line default
    #line hidden
    #line 5 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
    
    #line default
    #line hidden
    #line 6 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
    using ZalvoLio.Plugin.LorleVik;
    
    #line default
    #line hidden
    #line 7 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
    using ZalvoLio.Business.InterunitManage;
    
    #line default
    #line hidden
    #line 8 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
    using ZalvoLio.Model;
    
    #line default
    #line hidden
    #line 9 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
    using ZalvoLio.Common.Web;
    
    #line default
    #line hidden
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [global::System.Web.WebPages.PageVirtualPathAttribute("~/Views/WeiXinApp_InterunitCircleInSide/GetCommunicateProgressList.cshtml")]
    public class _Views_WeiXinApp_InterunitCircleInSide_GetCommunicateProgressList_cshtml : System.Web.Mvc.WebViewPage<List<CommunicateProgressInfo>>
    {
        public _Views_WeiXinApp_InterunitCircleInSide_GetCommunicateProgressList_cshtml()
        {
        }
        /// <summary>
        /// Writes the whole page in one pass, interleaving literal markup with values from Model
        /// and ViewBag. The markup order follows the order of the Write calls, so moving a call
        /// moves its output.
        /// </summary>
        public override void Execute()
        {
WriteLiteral("\r\n");

            
            #line 12 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
  
    // Filter is read on every path: its bounds when Model has entries, IsFirstLoad when it does
    // not. The caller must therefore always set ViewBag.Filter before the view runs.
    CommunicateProgressFilter filter = ViewBag.Filter;

            
            #line default
            #line hidden
WriteLiteral("\r\n\r\n");

            
            #line 16 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
 // A null or empty Model skips all grouping and falls through to the IsFirstLoad check at the
 // bottom.
 if (Model != null && Model.Count > 0)
{
    // With no StartDate in the filter, the oldest bound comes from the last list element. The code
    // thus treats Model as ordered newest-first, with Model[Count-1] the oldest entry.
    DateTime startDate = filter.StartDate.HasValue ? filter.StartDate.Value : Model[Model.Count -1].CreateDate.ToMorning();
    // With no EndDate, the newest bound comes from Model[0]. Both bounds pass through ToMorning
    // when derived from entries; filter values are used as given.
    DateTime endDate = filter.EndDate.HasValue ? filter.EndDate.Value : Model[0].CreateDate.ToMorning();

    // Counts endDate down to startDate inclusive. For example, if endDate is three days after
    // startDate, the loop makes four passes: end, end-1, end-2 and start. If startDate is later
    // than endDate, no day is rendered, but the "more" element is still written.
    while(endDate >= startDate)
    {
        // Each pass scans the whole Model for entries that fall on the current day. Entries
        // outside the window are never shown, even if Model holds them.
        List<CommunicateProgressInfo> dayProgress = Model.FindAll(delegate (CommunicateProgressInfo p)
        {
            // Both sides go through ToMorning, so an endDate from the filter that carries a time
            // of day still matches entries on the same calendar day.
            return endDate.ToMorning() == p.CreateDate.ToMorning();
        });
        // Days without entries produce no header, so gaps in activity leave no empty date rows.
        if (dayProgress != null && dayProgress.Count > 0)
        {

            
            #line default
            #line hidden
WriteLiteral("            <div class=\"progress-date\">\r\n                <span class=\"start\">\r\n        " +
"            <span></span>\r\n                </span>\r\n                <span class=\"da" +
"te\">");

            
            #line 34 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
                               // The day header shows the loop's current day, not an entry's
                               // timestamp, in year-month-day form.
                               Write(endDate.ToString("yyyy-MM-dd"));

            
            #line default
            #line hidden
WriteLiteral("</span>\r\n                <span>&nbsp;</span>\r\n            </div>\r\n");

            
            #line 37 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
            // Entries within a day keep their relative order from Model.
            foreach (CommunicateProgressInfo info in dayProgress)
            {

            
            #line default
            #line hidden
WriteLiteral("                <div class=\"progress-detail\">\r\n                    <div class=\"left" +
"\">\r\n                        <span class=\"start\"></span>\r\n                  " +
"      <a class=\"creator nowarp\">");

            
            #line 41 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
                                            // Write HTML-encodes the creator name before it enters
                                            // the markup.
                                            Write(info.CreaterName);

            
            #line default
            #line hidden
WriteLiteral("</a>\r\n                    </div>\r\n                    <div class=\"right\">\r\n");

            
            #line 43 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
                        
                        
            
            #line default
            #line hidden
            
            #line 44 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
                         // A non-null ObjectType marks an entry tied to another business object.
                         // Such entries show a type label and a subject, and they skip the
                         // content, attachment and address sections of the else branch.
                         if (info.ObjectType != null)
                        {

            
            #line default
            #line hidden
WriteLiteral("                            <div class=\"progress-object\">\r\n");

            
            #line 47 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
                                
                                
            
            #line default
            #line hidden
            
            #line 48 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
                                 // Only three object types get a label span. Any other non-null
                                 // ObjectType leaves the progress-object div empty but still shows
                                 // the subject below.
                                 if (info.ObjectType == CrmBizObjectType.MyTask)
                                {

            
            #line default
            #line hidden
WriteLiteral("                                    <span");

// The class attribute is set to the enum value itself, so the label's styling depends on how
// CrmBizObjectType renders as text.
WriteAttribute("class", Tuple.Create(" class=\"", 1883), Tuple.Create("\"", 1917)
            
            #line 49 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
, Tuple.Create(Tuple.Create("", 1891), Tuple.Create<System.Object, System.Int32>(CrmBizObjectType.MyTask
            
            #line default
            #line hidden
, 1891), false)
);

WriteLiteral(">日程</span>\r\n");

            
            #line 50 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
                                }
                                else if (info.ObjectType == CrmBizObjectType.ActivityRecord)
                                {

            
            #line default
            #line hidden
WriteLiteral("                                    <span");

// Same pattern as the MyTask label: the class attribute is the ActivityRecord enum value.
WriteAttribute("class", Tuple.Create(" class=\"", 2134), Tuple.Create("\"", 2169)
            
            #line 52 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
, Tuple.Create(Tuple.Create("", 2142), Tuple.Create<System.Object, System.Int32>(CrmBizObjectType.ActivityRecord
            
            #line default
            #line hidden
, 2142), false)
);

WriteLiteral(">跟单</span>\r\n");

            
            #line 53 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
                                }
                                else if (info.ObjectType == CrmBizObjectType.Service)
                                {

            
            #line default
            #line hidden
WriteLiteral("                                    <span");

// Same pattern again, with the Service enum value as the class.
WriteAttribute("class", Tuple.Create(" class=\"", 2386), Tuple.Create("\"", 2419)
            
            #line 55 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
, Tuple.Create(Tuple.Create("", 2394), Tuple.Create<System.Object, System.Int32>(CrmBizObjectType.Service
            
            #line default
            #line hidden
, 2394), false)
);

WriteLiteral(">服务</span>\r\n");

            
            #line 56 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
                                }

            
            #line default
            #line hidden
WriteLiteral("                            </div>\r\n");

            
            #line 58 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
                            // ViewBag.IsInSide decides whether the subject is a clickable link to
                            // the object's detail page or plain text.
                            if (ViewBag.IsInSide)
                            {

            
            #line default
            #line hidden
WriteLiteral("                                <a");

// The detail URL combines ViewBag.AppName, the object's type id and its ObjectType.
// ResourceRef.Url resolves the leading "~" path.
WriteAttribute("href", Tuple.Create(" href=\"", 2619), Tuple.Create("\"", 2825)
            
            #line 59 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
                          , Tuple.Create(Tuple.Create("", 2626), Tuple.Create<System.Object, System.Int32>(ResourceRef.Url("~/mp/WeiXinApp_Common/GoDetail/"+ViewBag.AppName+"/?typeId="+info.ObjectTypeId+"&objectType="+info.ObjectType)
            
            #line default
            #line hidden
, 2626), false)
);

WriteLiteral(" class=\"subject\"");
WriteLiteral(">");

            
            #line 59 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
                                                                                                                      // The subject is written through Write, so it is
                                                                                                                      // HTML-encoded in both the link and the plain
                                                                                                                      // branch.
                                                                                                                      Write(info.ObjectSubject);

            
            #line default
            #line hidden
WriteLiteral("</a>\r\n");

            
            #line 60 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
                            }
                            else
                            {

            
            #line default
            #line hidden
WriteLiteral("                                <div class=\"subject\">");

            
            #line 62 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
                                                 // Plain-text subject for views where IsInSide is
                                                 // false; no link is produced.
                                                 Write(info.ObjectSubject);

            
            #line default
            #line hidden
WriteLiteral("</div>\r\n");

            
            #line 63 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
                            }
                        }
                        else
                        {

            
            #line default
            #line hidden
// This branch handles entries with no linked object, which show free text, attachments and a
// location.
WriteLiteral("                            <div style=\" color:#333333;\" class=\"content autowrap\">");

            
            #line 66 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
                                                                              // Order matters here. The content is HTML-encoded
                                                                              // first, then Txt2EmotionImg converts emotion tokens
                                                                              // to image markup, and LineToBR turns line breaks
                                                                              // into tags. Html.Raw stops Write from encoding that
                                                                              // generated markup a second time; encoding after the
                                                                              // conversion would show the image and break tags as
                                                                              // text.
                                                                              Write(Html.Raw(EmotionResource.Txt2EmotionImg(Html.Encode(info.Content)).LineToBR()));

            
            #line default
            #line hidden
WriteLiteral("</div>\r\n");

WriteLiteral("                            <div class=\"annex\">\r\n");

            
            #line 68 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
                                // Attachments come from a shared partial. It is keyed by this
                                // entry's Id under the CommunicateProgress object type, with
                                // HideTitle telling it to omit its heading.
                                Html.RenderPartial("AnnexViewForWeiXin", new ViewDataDictionary {
                                    { "ObjectType", CrmBizObjectType.CommunicateProgress },
                                    { "TypeID", info.Id.ToString() },
                                    { "HideTitle", true }
                                });

            
            #line default
            #line hidden
WriteLiteral("\r\n                            </div>\r\n");

WriteLiteral("                            <div class=\"address\">\r\n                                <span" +
" style=\" color:#2F559E; font-size:14px;\" class=\"iconfont icon-daohang\"></span>\r" +
"\n                                <span style=\"color:#868686;\">");

            
            #line 73 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
                                                        // Address is printed encoded next to a navigation
                                                        // icon. The div is written even when Address is
                                                        // empty.
                                                        Write(info.Address);

            
            #line default
            #line hidden
WriteLiteral("</span>\r\n                            </div>\r\n");

            
            #line 75 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"


                        }

            
            #line default
            #line hidden
WriteLiteral("\r\n                        <div style=\"color:#868686;\">\r\n                            <" +
"div style=\" float:left; width:120px;\">");

            
            #line 78 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
                                                        // The timestamp column uses ToCRMDateTime on the
                                                        // entry's full CreateDate, unlike the day header,
                                                        // which uses the loop date.
                                                        Write(info.CreateDate.ToCRMDateTime());

            
            #line default
            #line hidden
WriteLiteral("</div>\r\n                            <div style=\" margin-left:120px; text-align:right" +
";\">\r\n");

            
            #line 80 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
                                
                                // objId and objType key every praise and comment element below and
                                // the two EvaluateManager lookups. They always describe the
                                // progress entry itself, even when ObjectType points at another
                                // object.
                                string objId = info.Id.ToString();
                                CrmBizObjectType objType = CrmBizObjectType.CommunicateProgress;
                                bool isPraise = false, isComment = false;
                                // Fills isPraise for ViewBag.CurrentUser on this entry. This is
                                // one call per rendered entry.
                                EvaluateManager.Instance.GetEmployeeEvaluate(objType, objId, ViewBag.CurrentUser, out isPraise, out isComment);
                                int praiseCount = 0, commentCount = 0;
                                // Fetches the totals shown beside the praise and comment icons.
                                // This is a second call per entry, so a day with n entries makes
                                // 2n EvaluateManager calls.
                                EvaluateManager.Instance.GetEvaluateCount(objType, objId, out praiseCount, out commentCount);
                            
            
            #line default
            #line hidden
WriteLiteral("\r\n                                <a evaluate-button=\"true\"");

// The progress-object and type-id attribute pair repeats on every interactive element, so each one
// carries the key of the entry it belongs to.
WriteAttribute("progress-object", Tuple.Create(" progress-object=\"", 5030), Tuple.Create("\"", 5061)
            
            #line 85 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
                                                                                                                                                  , Tuple.Create(Tuple.Create("", 5048), Tuple.Create<System.Object, System.Int32>(objType
            
            #line default
            #line hidden
, 5048), false)
);

WriteAttribute("type-id", Tuple.Create(" type-id=\"", 5062), Tuple.Create("\"", 5081)
            
            #line 85 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
                                                             , Tuple.Create(Tuple.Create("", 5072), Tuple.Create<System.Object, System.Int32>(objId
            
            #line default
            #line hidden
, 5072), false)
);

WriteLiteral(" style=\" font-size: 18px;color: #9AA8C6;\"");

// The icon class is "iconfont" plus one state class: isPraise true gives "icon-praiseoff", false
// gives "icon-praise".
WriteAttribute("class", Tuple.Create(" class=\"", 5123), Tuple.Create("\"", 5199)
, Tuple.Create(Tuple.Create("", 5131), Tuple.Create("iconfont", 5131), true)
            
            #line 85 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
                                                                         , Tuple.Create(Tuple.Create(" ", 5139), Tuple.Create<System.Object, System.Int32>(Html.Raw(isPraise ? "icon-praiseoff" : "icon-praise")
            
            #line default
            #line hidden
, 5140), false)
);

WriteLiteral("></a>\r\n                                <span");

// The id joins the prefix, objType, an underscore and objId, for example evaluate_count_ followed
// by the type text, "_" and the numeric id. Entries with distinct Ids therefore get distinct
// element ids.
WriteAttribute("id", Tuple.Create(" id=\"", 5244), Tuple.Create("\"", 5287)
, Tuple.Create(Tuple.Create("", 5249), Tuple.Create("evaluate_count_", 5249), true)
            
            #line 86 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
    , Tuple.Create(Tuple.Create("", 5264), Tuple.Create<System.Object, System.Int32>(objType
            
            #line default
            #line hidden
, 5264), false)
            
            #line 86 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
                                       , Tuple.Create(Tuple.Create("", 5277), Tuple.Create("_", 5277), true)
            
            #line 86 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
      , Tuple.Create(Tuple.Create("", 5278), Tuple.Create<System.Object, System.Int32>(objId
            
            #line default
            #line hidden
, 5278), false)
);

WriteAttribute("progress-object", Tuple.Create(" progress-object=\"", 5288), Tuple.Create("\"", 5319)
            
            #line 86 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
                                                                                 , Tuple.Create(Tuple.Create("", 5306), Tuple.Create<System.Object, System.Int32>(objType
            
            #line default
            #line hidden
, 5306), false)
);

WriteAttribute("type-id", Tuple.Create(" type-id=\"", 5320), Tuple.Create("\"", 5339)
            
            #line 86 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
                                                            , Tuple.Create(Tuple.Create("", 5330), Tuple.Create<System.Object, System.Int32>(objId
            
            #line default
            #line hidden
, 5330), false)
);

WriteLiteral(">");

            
            #line 86 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
                                                                                                              // The praise total from GetEvaluateCount, written as
                                                                                                              // plain text inside the count span.
                                                                                                              Write(praiseCount);

            
            #line default
            #line hidden
WriteLiteral("</span>\r\n                                <a comment-button=\"true\"");

// The comment button carries the same entry key as the praise button but a different marker
// attribute.
WriteAttribute("progress-object", Tuple.Create(" progress-object=\"", 5419), Tuple.Create("\"", 5450)
            
            #line 87 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
                                                                            , Tuple.Create(Tuple.Create("", 5437), Tuple.Create<System.Object, System.Int32>(objType
            
            #line default
            #line hidden
, 5437), false)
);

WriteAttribute("type-id", Tuple.Create(" type-id=\"", 5451), Tuple.Create("\"", 5470)
            
            #line 87 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
                                                             , Tuple.Create(Tuple.Create("", 5461), Tuple.Create<System.Object, System.Int32>(objId
            
            #line default
            #line hidden
, 5461), false)
);

WriteLiteral(" style=\" font-size: 18px;color: #9AA8C6;\" class=\"iconfont icon-comments\"></a>\r\n   " +
"                             <span");

// Comment count span; its id follows the same prefix_type_id scheme as the praise count, with the
// "comment_count_" prefix.
WriteAttribute("id", Tuple.Create(" id=\"", 5587), Tuple.Create("\"", 5629)
, Tuple.Create(Tuple.Create("", 5592), Tuple.Create("comment_count_", 5592), true)
            
            #line 88 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
    , Tuple.Create(Tuple.Create("", 5606), Tuple.Create<System.Object, System.Int32>(objType
            
            #line default
            #line hidden
, 5606), false)
            
            #line 88 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
                                     , Tuple.Create(Tuple.Create("", 5619), Tuple.Create("_", 5619), true)
            
            #line 88 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
        , Tuple.Create(Tuple.Create("", 5620), Tuple.Create<System.Object, System.Int32>(objId
            
            #line default
            #line hidden
, 5620), false)
);

WriteAttribute("progress-object", Tuple.Create(" progress-object=\"", 5630), Tuple.Create("\"", 5661)
            
            #line 88 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
                                                                                   , Tuple.Create(Tuple.Create("", 5648), Tuple.Create<System.Object, System.Int32>(objType
            
            #line default
            #line hidden
, 5648), false)
);

WriteAttribute("type-id", Tuple.Create(" type-id=\"", 5662), Tuple.Create("\"", 5681)
            
            #line 88 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
                                                              , Tuple.Create(Tuple.Create("", 5672), Tuple.Create<System.Object, System.Int32>(objId
            
            #line default
            #line hidden
, 5672), false)
);

WriteLiteral(">");
// The comment total from GetEvaluateCount.
Write(commentCount);
WriteLiteral("</span>\r\n                            </div>\r\n                            <div styl" +
"e=\" clear:both;\"></div>\r\n                        </div>\r\n                        <d" +
"iv");

// Hidden container for evaluation details, keyed by the same type and id scheme with an
// "evaluate_container_" prefix. It starts with display:none.
WriteAttribute("id", Tuple.Create(" id=\"", 5851), Tuple.Create("\"", 5898)
, Tuple.Create(Tuple.Create("", 5856), Tuple.Create("evaluate_container_", 5856), true)
            
            #line 91 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
        , Tuple.Create(Tuple.Create("", 5875), Tuple.Create<System.Object, System.Int32>(objType
            
            #line default
            #line hidden
, 5875), false)
            
            #line 91 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
                                            , Tuple.Create(Tuple.Create("", 5888), Tuple.Create("_", 5888), true)
            
            #line 91 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
       , Tuple.Create(Tuple.Create("", 5889), Tuple.Create<System.Object, System.Int32>(objId
            
            #line default
            #line hidden
, 5889), false)
);

// Records the entry creator's CreaterTypeId on the container alongside the entry key.
WriteAttribute("evaluate-creator", Tuple.Create(" evaluate-creator=\"", 5899), Tuple.Create("\"", 5941)
            
            #line 91 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
                                                                 , Tuple.Create(Tuple.Create("", 5918), Tuple.Create<System.Object, System.Int32>(info.CreaterTypeId
            
            #line default
            #line hidden
, 5918), false)
);

WriteLiteral(" evaluate-container=\"true\"");

WriteAttribute("progress-object", Tuple.Create(" progress-object=\"", 5968), Tuple.Create("\"", 5999)
            
            #line 91 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
                                                                                                       , Tuple.Create(Tuple.Create("", 5986), Tuple.Create<System.Object, System.Int32>(objType
            
            #line default
            #line hidden
, 5986), false)
);

WriteAttribute("type-id", Tuple.Create(" type-id=\"", 6000), Tuple.Create("\"", 6019)
            
            #line 91 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
                                                                        , Tuple.Create(Tuple.Create("", 6010), Tuple.Create<System.Object, System.Int32>(objId
            
            #line default
            #line hidden
, 6010), false)
);

WriteLiteral(" style=\" display:none; background-color:#f7f7f7; padding:10px; font-size:12px; m" +
"argin-right:10px;\"");

WriteLiteral("></div>\r\n                        <div");

// Hidden comment container that mirrors the evaluation container, with its own prefix and a
// comment-creator attribute.
WriteAttribute("id", Tuple.Create(" id=\"", 6155), Tuple.Create("\"", 6201)
, Tuple.Create(Tuple.Create("", 6160), Tuple.Create("comment_container_", 6160), true)
            
            #line 92 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
        , Tuple.Create(Tuple.Create("", 6178), Tuple.Create<System.Object, System.Int32>(objType
            
            #line default
            #line hidden
, 6178), false)
            
            #line 92 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
                                               , Tuple.Create(Tuple.Create("", 6191), Tuple.Create("_", 6191), true)
            
            #line 92 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
       , Tuple.Create(Tuple.Create("", 6192), Tuple.Create<System.Object, System.Int32>(objId
            
            #line default
            #line hidden
, 6192), false)
);

WriteAttribute("comment-creator", Tuple.Create(" comment-creator=\"", 6202), Tuple.Create("\"", 6243)
            
            #line 92 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
                                                                  , Tuple.Create(Tuple.Create("", 6220), Tuple.Create<System.Object, System.Int32>(info.CreaterTypeId
            
            #line default
            #line hidden
, 6220), false)
);

WriteLiteral(" comment-container=\"true\"");

WriteAttribute("progress-object", Tuple.Create(" progress-object=\"", 6269), Tuple.Create("\"", 6300)
            
            #line 92 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
                                                                                            , Tuple.Create(Tuple.Create("", 6287), Tuple.Create<System.Object, System.Int32>(objType
            
            #line default
            #line hidden
, 6287), false)
);

WriteAttribute("type-id", Tuple.Create(" type-id=\"", 6301), Tuple.Create("\"", 6320)
            
            #line 92 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
                                                                         , Tuple.Create(Tuple.Create("", 6311), Tuple.Create<System.Object, System.Int32>(objId
            
            #line default
            #line hidden
, 6311), false)
);

WriteLiteral(" style=\" display:none; background-color:#f7f7f7; padding:10px; font-size:12px; m" +
"argin-right:10px;\"");

WriteLiteral("></div>\r\n                    </div>\r\n                    <div style=\" clear:" +
"both;\"></div>\r\n                    <div style=\" width:100%; margin-left:15px; bord" +
"er-bottom:1px solid #EEEEEE; padding-top:5px; \"></div>\r\n                </div>\r" +
"\n");

            
            #line 99 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
            }
        }

        // Steps back one day. endDate keeps its time of day, which is why the day match normalizes
        // it with ToMorning.
        endDate = endDate.AddDays(-1);
    }

            
            #line default
            #line hidden
// The "more" element is written after the day loop even when no day produced output, so the reader
// can always ask for the next range.
WriteLiteral("    <div class=\"datalist-more load-more-progress\"");

// The next batch starts eight days before the current startDate. For example, if startDate is day
// S, this is S-8 at ToMorning.
WriteAttribute("start-date", Tuple.Create(" start-date=\"", 6781), Tuple.Create("\"", 6841)
, Tuple.Create(Tuple.Create("", 6794), Tuple.Create<System.Object, System.Int32>(startDate.AddDays(-8).ToMorning()
            
            #line 103 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
                                           , 6794), false)
);

// The next batch ends the day before the current startDate at ToLateNight. With startDate S this
// gives S-1, so the window S-8 to S-1 covers eight whole days and does not overlap the days
// already rendered.
WriteAttribute("end-date", Tuple.Create(" end-date=\"", 6842), Tuple.Create("\"", 6902)
, Tuple.Create(Tuple.Create("", 6853), Tuple.Create<System.Object, System.Int32>(startDate.AddDays(-1).ToLateNight()
            
            #line 103 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
                                                                                    , 6853), false)
);

WriteLiteral(">更多</div>\r\n");

            
            #line 104 "..\..\Views\WeiXinApp_InterunitCircleInSide\GetCommunicateProgressList.cshtml"
    // Ends Execute once the list and the "more" element are written.
    return;
}
else if (filter.IsFirstLoad)
{
    // The empty-state partial appears only on a first load. A later "more" request that returns
    // nothing writes no markup at all.
    Html.RenderPartial("EmptyDataForWeiXin");
}

            
            #line default
            #line hidden

        }
    }
}
