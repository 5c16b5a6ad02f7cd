#pragma warning disable 1591

namespace ZalvoLio.Plugin.BindHardwareDLL.Views.Plug_BindHardware
{
    #line 1 ""
    using System;
    
    #line default
    #line hidden
    using System.Web;
    using System.Web.Helpers;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.WebPages;
    
    #line 3 ""
    using System.Web.Mvc;
    
    #line default
    #line hidden
    using ZalvoLio.Common.UIControls;
    
    #line 1 "..\..\Views\Plug_BindHardware\TimeWidget.cshtml"
    using ZalvoLio.Plugin.BindHardware;
    
    #line default
    #line hidden
    
    #line 2 "..\..\Views\Plug_BindHardware\TimeWidget.cshtml"
    
    #line default
    #line hidden
    
    #line 4 "..\..\Views\Plug_BindHardware\TimeWidget.cshtml"
    using ZalvoLio.Common.Web;
    
    #line default
    #line hidden
    
    #line 5 "..\..\Views\Plug_BindHardware\TimeWidget.cshtml"
    using ZalvoLio.BaseClass;
    
    #line default
    #line hidden
    
    #line 6 "..\..\Views\Plug_BindHardware\TimeWidget.cshtml"
    using ZalvoLio.Common;
    
    #line default
    #line hidden
    
    #line 7 "..\..\Views\Plug_BindHardware\TimeWidget.cshtml"
    using ZalvoLio.Common.UIControls;
    
    #line default
    #line hidden
    
    #line 8 "..\..\Views\Plug_BindHardware\TimeWidget.cshtml"
    using ZalvoLio.OutSidePlugInterface;
    
    #line default
    #line hidden
    using System.Dynamic;
    using System.Web.Mvc.Ajax;
    using System.Web.Mvc.Html;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.WebPages;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/Plug_BindHardware/TimeWidget.cshtml")]
    public class TimeWidget : System.Web.Mvc.WebViewPage<ZalvoLio.Plugin.BindHardware.DateTimeInfo>
    {

        public TimeWidget()
        {
        }

        public override void Execute()
        {
            

#line 11 "..\..\Views\Plug_BindHardware\TimeWidget.cshtml"
  
    string widgetID = (string)ViewData["WidgetID"];

#line default
#line hidden

WriteLiteral("\r\n\r\n<select");

WriteAttribute("id", Tuple.Create(" id=\"", 129), Tuple.Create("\"", 150)

, Tuple.Create(Tuple.Create("", 134), Tuple.Create<System.Object, System.Int32>(widgetID

#line 13 "..\..\Views\Plug_BindHardware\TimeWidget.cshtml"
                    , 134), false)
, Tuple.Create(Tuple.Create("", 145), Tuple.Create("_Hour", 145), true)
);

WriteAttribute("name", Tuple.Create(" name=\"", 151), Tuple.Create("\"", 174)

, Tuple.Create(Tuple.Create("", 158), Tuple.Create<System.Object, System.Int32>(widgetID

#line 13 "..\..\Views\Plug_BindHardware\TimeWidget.cshtml"
                                                       , 158), false)
, Tuple.Create(Tuple.Create("", 169), Tuple.Create("_Hour", 169), true)
);

WriteLiteral(">\r\n    <option");

WriteLiteral(" value=\"0\"");

WriteLiteral(" ");

            
            #line 14 "..\..\Views\Plug_BindHardware\TimeWidget.cshtml"
                      Write(Html.Raw(Model.Hour != null && Model.Hour.Value == 0 ? "selected=\"selected\"" : null));

            
            #line default
            #line hidden
WriteLiteral(">0时</option>\r\n    <option");

WriteLiteral(" value=\"1\"");

WriteLiteral(" ");

            
            #line 15 "..\..\Views\Plug_BindHardware\TimeWidget.cshtml"
                      Write(Html.Raw(Model.Hour != null && Model.Hour.Value == 1 ? "selected=\"selected\"" : null));

            
            #line default
            #line hidden
WriteLiteral(">1时</option>\r\n    <option");

WriteLiteral(" value=\"2\"");

WriteLiteral(" ");

            
            #line 16 "..\..\Views\Plug_BindHardware\TimeWidget.cshtml"
                      Write(Html.Raw(Model.Hour != null && Model.Hour.Value == 2 ? "selected=\"selected\"" : null));

            
            #line default
            #line hidden
WriteLiteral(">2时</option>\r\n    <option");

WriteLiteral(" value=\"3\"");

WriteLiteral(" ");

            
            #line 17 "..\..\Views\Plug_BindHardware\TimeWidget.cshtml"
                      Write(Html.Raw(Model.Hour != null && Model.Hour.Value == 3 ? "selected=\"selected\"" : null));

            
            #line default
            #line hidden
WriteLiteral(">3时</option>\r\n    <option");

WriteLiteral(" value=\"4\"");

WriteLiteral(" ");

            
            #line 18 "..\..\Views\Plug_BindHardware\TimeWidget.cshtml"
                      Write(Html.Raw(Model.Hour != null && Model.Hour.Value == 4 ? "selected=\"selected\"" : null));

            
            #line default
            #line hidden
WriteLiteral(">4时</option>\r\n    <option");

WriteLiteral(" value=\"5\"");

WriteLiteral(" ");

            
            #line 19 "..\..\Views\Plug_BindHardware\TimeWidget.cshtml"
                      Write(Html.Raw(Model.Hour != null && Model.Hour.Value == 5 ? "selected=\"selected\"" : null));

            
            #line default
            #line hidden
WriteLiteral(">5时</option>\r\n    <option");

WriteLiteral(" value=\"6\"");

WriteLiteral(" ");

            
            #line 20 "..\..\Views\Plug_BindHardware\TimeWidget.cshtml"
                      Write(Html.Raw(Model.Hour != null && Model.Hour.Value == 6 ? "selected=\"selected\"" : null));

            
            #line default
            #line hidden
WriteLiteral(">6时</option>\r\n    <option");

WriteLiteral(" value=\"7\"");

WriteLiteral(" ");

            
            #line 21 "..\..\Views\Plug_BindHardware\TimeWidget.cshtml"
                      Write(Html.Raw(Model.Hour != null && Model.Hour.Value == 7 ? "selected=\"selected\"" : null));

            
            #line default
            #line hidden
WriteLiteral(">7时</option>\r\n    <option");

WriteLiteral(" value=\"8\"");

WriteLiteral(" ");

            
            #line 22 "..\..\Views\Plug_BindHardware\TimeWidget.cshtml"
                      Write(Html.Raw(Model.Hour != null && Model.Hour.Value == 8 ? "selected=\"selected\"" : null));

            
            #line default
            #line hidden
WriteLiteral(">8时</option>\r\n    <option");

WriteLiteral(" value=\"9\"");

WriteLiteral(" ");

            
            #line 23 "..\..\Views\Plug_BindHardware\TimeWidget.cshtml"
                      Write(Html.Raw(Model.Hour != null && Model.Hour.Value == 9 ? "selected=\"selected\"" : null));

            
            #line default
            #line hidden
WriteLiteral(">9时</option>\r\n    <option");

WriteLiteral(" value=\"10\"");

WriteLiteral(" ");

            
            #line 24 "..\..\Views\Plug_BindHardware\TimeWidget.cshtml"
                      Write(Html.Raw(Model.Hour != null && Model.Hour.Value == 10 ? "selected=\"selected\"" : null));

            
            #line default
            #line hidden
WriteLiteral(">10时</option>\r\n    <option");

WriteLiteral(" value=\"11\"");

WriteLiteral(" ");

            
            #line 25 "..\..\Views\Plug_BindHardware\TimeWidget.cshtml"
                      Write(Html.Raw(Model.Hour != null && Model.Hour.Value == 11 ? "selected=\"selected\"" : null));

            
            #line default
            #line hidden
WriteLiteral(">11时</option>\r\n    <option");

WriteLiteral(" value=\"12\"");

WriteLiteral(" ");

            
            #line 26 "..\..\Views\Plug_BindHardware\TimeWidget.cshtml"
                      Write(Html.Raw(Model.Hour != null && Model.Hour.Value == 12 ? "selected=\"selected\"" : null));

            
            #line default
            #line hidden
WriteLiteral(">12时</option>\r\n    <option");

WriteLiteral(" value=\"13\"");

WriteLiteral(" ");

            
            #line 27 "..\..\Views\Plug_BindHardware\TimeWidget.cshtml"
                      Write(Html.Raw(Model.Hour != null && Model.Hour.Value == 13 ? "selected=\"selected\"" : null));

            
            #line default
            #line hidden
WriteLiteral(">13时</option>\r\n    <option");

WriteLiteral(" value=\"14\"");

WriteLiteral(" ");

            
            #line 28 "..\..\Views\Plug_BindHardware\TimeWidget.cshtml"
                      Write(Html.Raw(Model.Hour != null && Model.Hour.Value == 14 ? "selected=\"selected\"" : null));

            
            #line default
            #line hidden
WriteLiteral(">14时</option>\r\n    <option");

WriteLiteral(" value=\"15\"");

WriteLiteral(" ");

            
            #line 29 "..\..\Views\Plug_BindHardware\TimeWidget.cshtml"
                      Write(Html.Raw(Model.Hour != null && Model.Hour.Value == 15 ? "selected=\"selected\"" : null));

            
            #line default
            #line hidden
WriteLiteral(">15时</option>\r\n    <option");

WriteLiteral(" value=\"16\"");

WriteLiteral(" ");

            
            #line 30 "..\..\Views\Plug_BindHardware\TimeWidget.cshtml"
                      Write(Html.Raw(Model.Hour != null && Model.Hour.Value == 16 ? "selected=\"selected\"" : null));

            
            #line default
            #line hidden
WriteLiteral(">16时</option>\r\n    <option");

WriteLiteral(" value=\"17\"");

WriteLiteral(" ");

            
            #line 31 "..\..\Views\Plug_BindHardware\TimeWidget.cshtml"
                      Write(Html.Raw(Model.Hour != null && Model.Hour.Value == 17 ? "selected=\"selected\"" : null));

            
            #line default
            #line hidden
WriteLiteral(">17时</option>\r\n    <option");

WriteLiteral(" value=\"18\"");

WriteLiteral(" ");

            
            #line 32 "..\..\Views\Plug_BindHardware\TimeWidget.cshtml"
                      Write(Html.Raw(Model.Hour != null && Model.Hour.Value == 18 ? "selected=\"selected\"" : null));

            
            #line default
            #line hidden
WriteLiteral(">18时</option>\r\n    <option");

WriteLiteral(" value=\"19\"");

WriteLiteral(" ");

            
            #line 33 "..\..\Views\Plug_BindHardware\TimeWidget.cshtml"
                      Write(Html.Raw(Model.Hour != null && Model.Hour.Value == 19 ? "selected=\"selected\"" : null));

            
            #line default
            #line hidden
WriteLiteral(">19时</option>\r\n    <option");

WriteLiteral(" value=\"20\"");

WriteLiteral(" ");

            
            #line 34 "..\..\Views\Plug_BindHardware\TimeWidget.cshtml"
                      Write(Html.Raw(Model.Hour != null && Model.Hour.Value == 20 ? "selected=\"selected\"" : null));

            
            #line default
            #line hidden
WriteLiteral(">20时</option>\r\n    <option");

WriteLiteral(" value=\"21\"");

WriteLiteral(" ");

            
            #line 35 "..\..\Views\Plug_BindHardware\TimeWidget.cshtml"
                      Write(Html.Raw(Model.Hour != null && Model.Hour.Value == 21 ? "selected=\"selected\"" : null));

            
            #line default
            #line hidden
WriteLiteral(">21时</option>\r\n    <option");

WriteLiteral(" value=\"22\"");

WriteLiteral(" ");

            
            #line 36 "..\..\Views\Plug_BindHardware\TimeWidget.cshtml"
                      Write(Html.Raw(Model.Hour != null && Model.Hour.Value == 22 ? "selected=\"selected\"" : null));

            
            #line default
            #line hidden
WriteLiteral(">22时</option>\r\n    <option");

WriteLiteral(" value=\"23\"");

WriteLiteral(" ");

            
            #line 37 "..\..\Views\Plug_BindHardware\TimeWidget.cshtml"
                      Write(Html.Raw(Model.Hour != null && Model.Hour.Value == 23 ? "selected=\"selected\"" : null));

            
            #line default
            #line hidden
WriteLiteral(">23时</option>\r\n</select>\r\n:\r\n<select");

WriteAttribute("id", Tuple.Create(" id=\"", 3217), Tuple.Create("\"", 3240)

, Tuple.Create(Tuple.Create("", 3222), Tuple.Create<System.Object, System.Int32>(widgetID

#line 42 "..\..\Views\Plug_BindHardware\TimeWidget.cshtml"
                    , 3222), false)
, Tuple.Create(Tuple.Create("", 3233), Tuple.Create("_Minute", 3233), true)
);

WriteAttribute("name", Tuple.Create(" name=\"", 3241), Tuple.Create("\"", 3266)

, Tuple.Create(Tuple.Create("", 3248), Tuple.Create<System.Object, System.Int32>(widgetID

#line 42 "..\..\Views\Plug_BindHardware\TimeWidget.cshtml"
                                                         , 3248), false)
, Tuple.Create(Tuple.Create("", 3259), Tuple.Create("_Minute", 3259), true)
);

WriteLiteral(">\r\n    <option");

WriteLiteral(" value=\"0\"");

WriteLiteral(" ");

            
            #line 43 "..\..\Views\Plug_BindHardware\TimeWidget.cshtml"
                      Write(Html.Raw(Model.Minute != null && Model.Minute.Value == 0 ? "selected=\"selected\"" : null));

            
            #line default
            #line hidden
WriteLiteral(">0分</option>\r\n    <option");

WriteLiteral(" value=\"5\"");

WriteLiteral(" ");

            
            #line 44 "..\..\Views\Plug_BindHardware\TimeWidget.cshtml"
                      Write(Html.Raw(Model.Minute != null && Model.Minute.Value == 5 ? "selected=\"selected\"" : null));

            
            #line default
            #line hidden
WriteLiteral(">5分</option>\r\n    <option");

WriteLiteral(" value=\"10\"");

WriteLiteral(" ");

            
            #line 45 "..\..\Views\Plug_BindHardware\TimeWidget.cshtml"
                      Write(Html.Raw(Model.Minute != null && Model.Minute.Value == 10 ? "selected=\"selected\"" : null));

            
            #line default
            #line hidden
WriteLiteral(">10分</option>\r\n    <option");

WriteLiteral(" value=\"15\"");

WriteLiteral(" ");

            
            #line 46 "..\..\Views\Plug_BindHardware\TimeWidget.cshtml"
                      Write(Html.Raw(Model.Minute != null && Model.Minute.Value == 15 ? "selected=\"selected\"" : null));

            
            #line default
            #line hidden
WriteLiteral(">15分</option>\r\n    <option");

WriteLiteral(" value=\"20\"");

WriteLiteral(" ");

            
            #line 47 "..\..\Views\Plug_BindHardware\TimeWidget.cshtml"
                      Write(Html.Raw(Model.Minute != null && Model.Minute.Value == 20 ? "selected=\"selected\"" : null));

            
            #line default
            #line hidden
WriteLiteral(">20分</option>\r\n    <option");

WriteLiteral(" value=\"25\"");

WriteLiteral(" ");

            
            #line 48 "..\..\Views\Plug_BindHardware\TimeWidget.cshtml"
                      Write(Html.Raw(Model.Minute != null && Model.Minute.Value == 25 ? "selected=\"selected\"" : null));

            
            #line default
            #line hidden
WriteLiteral(">25分</option>\r\n    <option");

WriteLiteral(" value=\"30\"");

WriteLiteral(" ");

            
            #line 49 "..\..\Views\Plug_BindHardware\TimeWidget.cshtml"
                      Write(Html.Raw(Model.Minute != null && Model.Minute.Value == 30 ? "selected=\"selected\"" : null));

            
            #line default
            #line hidden
WriteLiteral(">30分</option>\r\n    <option");

WriteLiteral(" value=\"35\"");

WriteLiteral(" ");

            
            #line 50 "..\..\Views\Plug_BindHardware\TimeWidget.cshtml"
                      Write(Html.Raw(Model.Minute != null && Model.Minute.Value == 35 ? "selected=\"selected\"" : null));

            
            #line default
            #line hidden
WriteLiteral(">35分</option>\r\n    <option");

WriteLiteral(" value=\"40\"");

WriteLiteral(" ");

            
            #line 51 "..\..\Views\Plug_BindHardware\TimeWidget.cshtml"
                      Write(Html.Raw(Model.Minute != null && Model.Minute.Value == 40 ? "selected=\"selected\"" : null));

            
            #line default
            #line hidden
WriteLiteral(">40分</option>\r\n    <option");

WriteLiteral(" value=\"45\"");

WriteLiteral(" ");

            
            #line 52 "..\..\Views\Plug_BindHardware\TimeWidget.cshtml"
                      Write(Html.Raw(Model.Minute != null && Model.Minute.Value == 45 ? "selected=\"selected\"" : null));

            
            #line default
            #line hidden
WriteLiteral(">45分</option>\r\n    <option");

WriteLiteral(" value=\"50\"");

WriteLiteral(" ");

            
            #line 53 "..\..\Views\Plug_BindHardware\TimeWidget.cshtml"
                      Write(Html.Raw(Model.Minute != null && Model.Minute.Value == 50 ? "selected=\"selected\"" : null));

            
            #line default
            #line hidden
WriteLiteral(">50分</option>\r\n    <option");

WriteLiteral(" value=\"55\"");

WriteLiteral(" ");

            
            #line 54 "..\..\Views\Plug_BindHardware\TimeWidget.cshtml"
                      Write(Html.Raw(Model.Minute != null && Model.Minute.Value == 55 ? "selected=\"selected\"" : null));

            
            #line default
            #line hidden
WriteLiteral(">55分</option>\r\n    <option");

WriteLiteral(" value=\"59\"");

WriteLiteral(" ");

            
            #line 55 "..\..\Views\Plug_BindHardware\TimeWidget.cshtml"
                      Write(Html.Raw(Model.Minute != null && Model.Minute.Value == 59 ? "selected=\"selected\"" : null));

            
            #line default
            #line hidden
WriteLiteral(">59分</option>\r\n</select>\r\n<input");

WriteLiteral(" type=\"hidden\"");

WriteAttribute("id", Tuple.Create(" id=\"", 4998), Tuple.Create("\"", 5012)

, Tuple.Create(Tuple.Create("", 5003), Tuple.Create<System.Object, System.Int32>(widgetID

#line 60 "..\..\Views\Plug_BindHardware\TimeWidget.cshtml"
             , 5003), false)
);

WriteAttribute("name", Tuple.Create(" name=\"", 5013), Tuple.Create("\"", 5029)

, Tuple.Create(Tuple.Create("", 5020), Tuple.Create<System.Object, System.Int32>(widgetID

#line 60 "..\..\Views\Plug_BindHardware\TimeWidget.cshtml"
                   , 5020), false)
);

WriteAttribute("value", Tuple.Create(" value=\"", 5030), Tuple.Create("\"", 5158)

, Tuple.Create(Tuple.Create("", 5038), Tuple.Create<System.Object, System.Int32>(Model.Hour != null && Model.Minute != null ? (Model.Hour + ":" + Model.Minute) : ""

#line 60 "..\..\Views\Plug_BindHardware\TimeWidget.cshtml"
                                                             , 5038), false)
);

WriteLiteral(" />\r\n\r\n");

            
            #line 62 "..\..\Views\Plug_BindHardware\TimeWidget.cshtml"
 CrmCommonWidgetsScriptCache.AppendScript(this, @"
        //事件
        var " + widgetID + @"_TimeWidget_OnChange=function(){
            
            var hour=$('#" + widgetID + @"_Hour'),minute=$('#" + widgetID + @"_Minute');

            if($.isEmpty(hour.val(),false)||$.isEmpty(minute.val(),false)){
                $('#" + widgetID + @"').val('');
                return;
            }
            $('#" + widgetID + @"').val(hour.val()+':'+minute.val());
        }
        //小时
        var " + widgetID + @"_Hour = new crm.widgets.DropDownListBox({
            id: '" + widgetID + @"_Hour',
            validater: null,
            allowClear: false,
            width: 60,
            isMultiSelect: false,
            onchange:" + widgetID + @"_TimeWidget_OnChange
        });
        //分钟
        var " + widgetID + @"_Minute = new crm.widgets.DropDownListBox({
            id: '" + widgetID + @"_Minute',
            validater: null,
            allowClear: false,
            width: 60,
            isMultiSelect: false,
            onchange:" + widgetID + @"_TimeWidget_OnChange
        });
    ", false);

            
            #line default
            #line hidden
WriteLiteral("\r\n");

        }
    }
}
#pragma warning restore 1591
