namespace ASP
{
using System;

[System.CodeDom.Compiler.GeneratedCode("RazorGenerator", "2.0.0.0")]
[System.Web.WebPages.PageVirtualPathAttribute("~/Views/Plug_QYHInterunitCircle/ServiceRequestMap.cshtml")]
public class _Views_Plug_QYHInterunitCircle_ServiceRequestMap_cshtml : System.Web.Mvc.WebViewPage<object>
{
public _Views_Plug_QYHInterunitCircle_ServiceRequestMap_cshtml()
{
}
public override void Execute()
{


WriteLiteral("\r\n");


                
  
    ViewBag.Title = ZalvoLio.Common.Web.Detection.DialogTitle("附近的服务请求");
    Layout = "~/Views/Shared/LayoutBase.cshtml";

    ZalvoLio.Common.Web.ResourceRef.IncludeUIModule(this, default(ZalvoLio.Common.Web.UIModuleType), ZalvoLio.Common.Web.UIModuleType.Map);



 
    ZalvoLio.Plugin.LorleVik.ServiceRequestInfo info
     = null;
    if (ViewBag.ServiceRequest != null)
    {
        info = (ZalvoLio.Plugin.LorleVik.ServiceRequestInfo)ViewBag.ServiceRequest;
    }
               
    System.Collections.Generic.List<ZalvoLio.Plugin.LorleVik.ServiceRequestInfo> nearList
     = null;
    if (ViewBag.NearList != null)
    {
        nearList = (System.Collections.Generic.List<ZalvoLio.Plugin.LorleVik.ServiceRequestInfo>)ViewBag.NearList;
    }
                    
                         

                         
WriteLiteral("\r\n\r\n");


      DefineSection("Style", () => {

WriteLiteral("\r\n    <style");

WriteLiteral(" type=\"text/css\"");

WriteLiteral(">\r\n        body, html, #allmap {\r\n            width: 100%;\r\n            height: 100%;\r\n            overflow: hidden;\r\n            margin: 0;\r\n        }\r\n\r\n        #title, #map {\r\n            width: 100%;\r\n            height: 22px;\r\n            font-size: 15px;\r\n            background: #F2F1EC;\r\n            font-family: tahoma 宋体;\r\n            text-align: right;\r\n        }\r\n\r\n        .info {\r\n            width: 95%;\r\n            font-size: 15px;\r\n            font-family: tahoma 宋体;\r\n            text-align: left;\r\n        }\r\n\r\n        .mapinfo {\r\n            line-height: 20px;\r\n        }\r\n\r\n        .sp {\r\n            margin-left: 10px;\r\n        }\r\n    </style>\r\n");

});

WriteLiteral("\r\n");


 DefineSection("Body", () => { 

WriteLiteral("\r\n    <input");

WriteLiteral(" type=\"hidden\"");

WriteLiteral(" id=\"lng\"");

WriteLiteral(" name=\"lng\"");

WriteAttribute("value", Tuple.Create(" value=\"", 1359), Tuple.Create("\"", 1382)
            
            #line 56 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestMap.cshtml"
, Tuple.Create(Tuple.Create("", 1367), Tuple.Create<System.Object, System.Int32>(info == null ? (object)"" : info.Longitude
            
            #line default
            #line hidden
, 1367), false)
);

WriteLiteral(" />\r\n    <input");

WriteLiteral(" type=\"hidden\"");

WriteLiteral(" id=\"lat\"");

WriteLiteral(" name=\"lat\"");

WriteAttribute("value", Tuple.Create(" value=\"", 1432), Tuple.Create("\"", 1454)
            
            #line 57 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestMap.cshtml"
, Tuple.Create(Tuple.Create("", 1440), Tuple.Create<System.Object, System.Int32>(info == null ? (object)"" : info.Latitude
            
            #line default
            #line hidden
, 1440), false)
);

WriteLiteral(" />\r\n    <input");

WriteLiteral(" type=\"hidden\"");

WriteLiteral(" id=\"Address\"");

WriteLiteral(" name=\"Address\"");

WriteAttribute("value", Tuple.Create(" value=\"", 1512), Tuple.Create("\"", 1533)
            
            #line 58 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestMap.cshtml"
, Tuple.Create(Tuple.Create("", 1520), Tuple.Create<System.Object, System.Int32>(info == null ? (object)"" : info.Address
            
            #line default
            #line hidden
, 1520), false)
);

WriteLiteral(" />\r\n    <input");

WriteLiteral(" type=\"hidden\"");

WriteLiteral(" id=\"InterunitName\"");

WriteLiteral(" name=\"InterunitName\"");

WriteAttribute("value", Tuple.Create(" value=\"", 1603), Tuple.Create("\"", 1630)
            
            #line 59 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestMap.cshtml"
, Tuple.Create(Tuple.Create("", 1611), Tuple.Create<System.Object, System.Int32>(info == null ? (object)"" : info.InterunitName
            
            #line default
            #line hidden
, 1611), false)
);

WriteLiteral(" />\r\n    <input");

WriteLiteral(" type=\"hidden\"");

WriteLiteral(" id=\"LinkManName\"");

WriteLiteral(" name=\"LinkManName\"");

WriteAttribute("value", Tuple.Create(" value=\"", 1696), Tuple.Create("\"", 1721)
            
            #line 60 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestMap.cshtml"
, Tuple.Create(Tuple.Create("", 1704), Tuple.Create<System.Object, System.Int32>(info == null ? (object)"" : info.LinkManName
            
            #line default
            #line hidden
, 1704), false)
);

WriteLiteral(" />\r\n    <input");

WriteLiteral(" type=\"hidden\"");

WriteLiteral(" id=\"LinkManMobie\"");

WriteLiteral(" name=\"LinkManMobie\"");

WriteAttribute("value", Tuple.Create(" value=\"", 1789), Tuple.Create("\"", 1815)
            
            #line 61 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestMap.cshtml"
, Tuple.Create(Tuple.Create("", 1797), Tuple.Create<System.Object, System.Int32>(info == null ? (object)"" : info.LinkManMobie
            
            #line default
            #line hidden
, 1797), false)
);

WriteLiteral(" />\r\n    <input");

WriteLiteral(" type=\"hidden\"");

WriteLiteral(" id=\"ServiceRequestId\"");

WriteLiteral(" name=\"ServiceRequestId\"");

WriteAttribute("value", Tuple.Create(" value=\"", 1891), Tuple.Create("\"", 1907)
            
            #line 62 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestMap.cshtml"
, Tuple.Create(Tuple.Create("", 1899), Tuple.Create<System.Object, System.Int32>(info == null ? (object)"" : info.Id
            
            #line default
            #line hidden
, 1899), false)
);

WriteLiteral(" />\r\n    <input");

WriteLiteral(" type=\"hidden\"");

WriteLiteral(" id=\"QuestionStyleName\"");

WriteLiteral(" name=\"QuestionStyleName\"");

WriteAttribute("value", Tuple.Create(" value=\"", 1985), Tuple.Create("\"", 2016)
            
            #line 63 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestMap.cshtml"
, Tuple.Create(Tuple.Create("", 1993), Tuple.Create<System.Object, System.Int32>(info == null ? (object)"" : info.QuestionStyleName
            
            #line default
            #line hidden
, 1993), false)
);

WriteLiteral(" />\r\n    <div");

WriteLiteral(" id=\"allmap\"");

WriteLiteral("></div>\r\n\r\n");



         if(nearList != null && nearList.Count>0)
         {
             
    foreach (ZalvoLio.Plugin.LorleVik.ServiceRequestInfo item in nearList)
    {

WriteLiteral("            <input");

WriteLiteral(" type=\"hidden\"");

WriteLiteral(" class=\"nearinfo\"");

WriteAttribute("interunit-name", Tuple.Create(" interunit-name=\"", 2225), Tuple.Create("\"", 2261)
            
            #line 76 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestMap.cshtml"
, Tuple.Create(Tuple.Create("", 2242), Tuple.Create<System.Object, System.Int32>(item.InterunitName
            
            #line default
            #line hidden
, 2242), false)
);

WriteAttribute("linkman-name", Tuple.Create(" linkman-name=\"", 2262), Tuple.Create("\"", 2294)
            
            #line 76 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestMap.cshtml"
, Tuple.Create(Tuple.Create("", 2277), Tuple.Create<System.Object, System.Int32>(item.LinkManName
            
            #line default
            #line hidden
, 2277), false)
);

WriteAttribute("linkman-mobie", Tuple.Create(" linkman-mobie=\"", 2295), Tuple.Create("\"", 2329)
            
            #line 76 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestMap.cshtml"
, Tuple.Create(Tuple.Create("", 2311), Tuple.Create<System.Object, System.Int32>(item.LinkManMobie
            
            #line default
            #line hidden
, 2311), false)
);

WriteAttribute("question-type", Tuple.Create(" question-type=\"", 2330), Tuple.Create("\"", 2369)
            
            #line 76 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestMap.cshtml"
, Tuple.Create(Tuple.Create("", 2346), Tuple.Create<System.Object, System.Int32>(item.QuestionStyleName
            
            #line default
            #line hidden
, 2346), false)
);

WriteAttribute("service-request-id", Tuple.Create(" service-request-id=\"", 2370), Tuple.Create("\"", 2399)
            
            #line 76 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestMap.cshtml"
, Tuple.Create(Tuple.Create("", 2391), Tuple.Create<System.Object, System.Int32>(item.Id
            
            #line default
            #line hidden
, 2391), false)
);

WriteAttribute("address", Tuple.Create(" address=\"", 2400), Tuple.Create("\"", 2423)
            
            #line 76 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestMap.cshtml"
, Tuple.Create(Tuple.Create("", 2410), Tuple.Create<System.Object, System.Int32>(item.Address
            
            #line default
            #line hidden
, 2410), false)
);

WriteAttribute("longitude", Tuple.Create(" longitude=\"", 2424), Tuple.Create("\"", 2451)
            
            #line 76 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestMap.cshtml"
, Tuple.Create(Tuple.Create("", 2436), Tuple.Create<System.Object, System.Int32>(item.Longitude
            
            #line default
            #line hidden
, 2436), false)
);

WriteAttribute("latitude", Tuple.Create(" latitude=\"", 2452), Tuple.Create("\"", 2477)
            
            #line 76 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestMap.cshtml"
, Tuple.Create(Tuple.Create("", 2463), Tuple.Create<System.Object, System.Int32>(item.Latitude
            
            #line default
            #line hidden
, 2463), false)
);

WriteLiteral(" />\r\n");


    }
         }

}
);

WriteLiteral("\r\n");


 DefineSection("Script", () => {

WriteLiteral("\r\n    <script");

WriteLiteral(" type=\"text/javascript\"");

WriteLiteral(">\r\n        //构建地图\r\n        var map,\r\n        lng = document.getElementById(\'lng\').value,\r\n        lat = document.getElementById(\'lat\').value,\r\n        m_address = document.getElementById(\'Address\').value,\r\n        m_interunitName = document.getElementById(\'InterunitName\').value,\r\n        m_linkManName = document.getElementById(\'LinkManName\').value,\r\n        m_linkManMobie = document.getElementById(\'LinkManMobie\').value,\r\n        m_serviceRequestId = document.getElementById(\'ServiceRequestId\').value,\r\n        m_questionStyleName = document.getElementById(\'QuestionStyleName\').value;\r\n        var m_old_icon = null;\r\n        var serviceRequestArry = [];\r\n        var opts = {\r\n            width: 200,     // 信息窗口宽度\r\n            height: 100    // 信息窗口高度\r\n        }\r\n\r\n        if (lat == \'\' || lat == \'0\' || lng == \'\' || lng == \'0\') {\r\n            lng = 116.404;\r\n            lat = 39.915;\r\n\r\n        }\r\n\r\n        loadMap();\r\n\r\n        function loadMap() {\r\n            var script = document.createElement(\"script\");\r\n            script.type = \"text/javascript\";\r\n            script.src = \"http://api.map.baidu.com/api?v=2.0&ak=");

            
            #line 177 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestMap.cshtml"
                                                       Write(ViewBag.MapKey);

            
            #line default
            #line hidden
WriteLiteral("&callback=loadComplete\";\r\n            document.body.appendChild(script);\r\n        }" +
"\r\n\r\n        function htmlEncode(s) {\r\n            return String(s).replace(/&/g, \"&amp;\").replace(/</g, \"&lt;\").replace(/>/g, \"&gt;\").replace(/\"/g, \"&quot;\").replace(/'/g, \"&#39;\");\r\n        }\r\n" +
"\r\n\r\n        //获取地图展示数据\r\n        function GetMapDataInfo(address, interunitName" +
", linkManName, linkManMobie, serviceRequestId, questionStyleName) {\r\n\r\n            i" +
"f (questionStyleName.length > 10) {\r\n                questionStyleName = questi" +
"onStyleName.substring(0, 10) + \"...\";\r\n            }\r\n\r\n" +
"            address = htmlEncode(address);\r\n            interunitName = htmlEncode(interunitName);\r\n            linkManName = htmlEncode(linkManName);\r\n            linkManMobie = htmlEncode(linkManMobie);\r\n            questionStyleName = htmlEncode(questionStyleName);\r\n" +
"            serviceRequestId = htmlEncode(\"'\" + String(serviceRequestId).replace(/\\\\/g, \"\\\\\\\\\").replace(/'/g, \"\\\\'\") + \"'\");\r\n\r\n            var btnHtml =" +
" \"\";\r\n            if (\'");

            
            #line 185 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestMap.cshtml"
                Write(ViewBag.IsMapOP);

            
            #line default
            #line hidden
WriteLiteral("\' == \'True\') {\r\n                btnHtml = \"<div style=\\\"color:white;backgroun" +
"d-color:#3a8cfd;width:55px;height:18px;line-height: 18px;float: right;margin-to" +
"p: 20px ;margin-right:20px;text-align:center;font-weight:bold;\\\" onclick=\\\"sub(" +
")\\\">提交</div>\";\r\n            }\r\n\r\n            var mapDiv = \"<div class=\\\"mapinfo" +
"\\\"><span>\" +\r\n                interunitName + \"</span></div><div class=\\\"mapi" +
"nfo\\\"><span>\" +\r\n                linkManName + \"</span><span class=\\\"sp\\\">\" +" +
" linkManMobie +\r\n                \"</span></div><div class=\\\"mapinfo\\\">\" + addre" +
"ss +\r\n                \"</div><div class=\\\"mapinfo\\\"><a href=\\\"javascript:void(" +
"0)\\\" style=\\\"color:#3a8cfd;font-size:13px;\\\" onclick=\\\"Detail(\" + serviceRequ" +
"estId + \")\\\">\" + questionStyleName + \"</a>\" + btnHtml + \"</div>\";\r\n\r\n\r\n\r\n    " +
"        return mapDiv;\r\n        }\r\n\r\n        //详情\r\n        function Detail(id) " +
"{\r\n            top.crm.widgets.Dialog.show({\r\n                title: \'服务请求详情" +
"\', url: \'");

            
            #line 208 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestMap.cshtml"
                                           Write(ZalvoLio.Common.Web.ResourceRef.Url("~/Plug_QYHInterunitCircle/coServiceRequestDetail/?serviceRequestId="));

            
            #line default
            #line hidden
WriteLiteral("\' + id,\r\n                width: 900, height: 600, isCenter: true, maximized: " +
"false, parent: window\r\n            });\r\n        }\r\n\r\n        //提交勾选项\r\n        fun" +
"ction sub() {\r\n\r\n            if (serviceRequestArry.length == 0) {\r\n             " +
"   top.crm.widgets.MessageBox.error(\"请至少选中一项\", \"操作错误\");\r\n            }\r\n  " +
"          else {\r\n\r\n                top.opener.loadDistribution(serviceRequestArr" +
"y);\r\n            }\r\n        }\r\n\r\n        function closeDialog() {\r\n\r\n        }" +
"\r\n\r\n        function loadComplete() {\r\n            map = new BMap.Map(\"allmap\"" +
");\r\n            map.enableScrollWheelZoom();\r\n\r\n            var point = new BMap." +
"Point(lng, lat);\r\n            map.centerAndZoom(point, 15);\r\n            //附近客户" +
"\r\n            var nears = $(\'.nearinfo\');\r\n            if (nears.length > 0) {\r\n     " +
"           //显示了附近客户，不能修正位置\r\n                $.each(nears, function (index, item" +
") {\r\n                    var o = $(this);\r\n                    var nearmapInfo = G" +
"etMapDataInfo(o.attr(\'address\'),\r\n                        o.attr(\'interunit-name" +
"\'),\r\n                        o.attr(\'linkman-name\'),\r\n                        o.attr" +
"(\'linkman-mobie\'),\r\n                        o.attr(\'service-request-id\'),\r\n            " +
"            o.attr(\'question-type\'));\r\n                    var p = new BMap.Poin" +
"t(o.attr(\'longitude\'), o.attr(\'latitude\'));\r\n                    var marker = new B" +
"Map.Marker(p);\r\n                    var infoWindow = new BMap.InfoWindow($.isEmpty" +
"(o.attr(\'address\')) ? \'\' : nearmapInfo, { width: 200, height: 100 });\r\n              " +
"      marker.infoWindow = infoWindow;\r\n                    marker.addEventListene" +
"r(\"click\", function (e) {\r\n\r\n                        this.openInfoWindow(e.target" +
".infoWindow);\r\n                        markerWindow(o.attr(\'service-request-id\')," +
" marker);\r\n                    });\r\n                    map.addOverlay(marker);\r\n    " +
"            });\r\n            }\r\n        }\r\n\r\n        //标注\r\n        function addMark" +
"er(point, infowWind) {\r\n            var marker = new BMap.Marker(point);\r\n        " +
"    map.addOverlay(marker);\r\n            if (infowWind) {\r\n                marke" +
"r.infoWindow = infowWind;\r\n                marker.addEventListener(\"click\", funct" +
"ion (e) {\r\n                    this.openInfoWindow(e.target.infoWindow);\r\n        " +
"            return false;\r\n                });\r\n            }\r\n            retur" +
"n marker;\r\n        }\r\n\r\n        //信息窗口\r\n        function addInfoWindow(opts" +
", content) {\r\n            var infoWindow = null;\r\n            if ($.isEmpty(m_ad" +
"dress, false))\r\n                infoWindow = new BMap.InfoWindow(\"<div class=\'" +
"info\'>\" + content + \"</div>\");\r\n            else\r\n                infoWindow = n" +
"ew BMap.InfoWindow(content, opts);\r\n\r\n            return infoWindow;\r\n        }" +
"\r\n\r\n        //地图描点窗口\r\n        function markerWindow(m_id, marker) {\r\n            if" +
" (m_old_icon == null) {\r\n                m_old_icon = marker.getIcon();\r\n      " +
"      }\r\n            var mf = marker.getOffset();\r\n            if ($.inArray(m" +
"_id, serviceRequestArry) == -1) {\r\n                var old_img = m_old_icon.im" +
"ageUrl;\r\n                m_old_icon.imageUrl = \"");

            
            #line 296 "..\..\Views\Plug_QYHInterunitCircle\ServiceRequestMap.cshtml"
                                  Write(ZalvoLio.Common.Web.ResourceRef.ImageUrl("/imgs/checkMap.png", true));

            
            #line default
            #line hidden
WriteLiteral("\";\r\n                marker.setIcon(m_old_icon);\r\n                m_old_i" +
"con.imageUrl = old_img;\r\n                serviceRequestArry.push(m_id);\r\n\r\n    " +
"        } else {\r\n                marker.closeInfoWindow();\r\n                mar" +
"ker.setIcon(m_old_icon);\r\n                $.each(serviceRequestArry, function (" +
"i, v) {\r\n                    if (v == m_id) {\r\n                        serviceReque" +
"stArry.splice(i, 1);\r\n                        return;\r\n                    }\r\n     " +
"           })\r\n            }\r\n        }\r\n\r\n\r\n    </script>\r\n");

});

}
}
}
