namespace ZalvoLio.Plugin.QYHInterunitCircleDLL.Views.WeiXinApp_InterunitCircleOutSide
{
    using System;
    using System.Collections.Generic;
    using System.Web.Mvc;
    using System.Web.Mvc.Ajax;
    using System.Web.Mvc.Html;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("RazorGenerator", "2.0.0.0")]
    [System.Web.WebPages.PageVirtualPathAttribute("~/Views/WeiXinApp_InterunitCircleOutSide/UserInfoModify.cshtml")]
    public class UserInfoModify : System.Web.Mvc.WebViewPage<ZalvoLio.Plugin.LorleVik.CommunityInterunitRegisterInfo>
    {
        public UserInfoModify()
        {
        }
        public override void Execute()
        {
WriteLiteral("\r\n");

   
    ViewBag.Title = "我的帐户";
    Layout = ViewBag.Layout;

WriteLiteral("\r\n\r\n");

DefineSection("Style", () => {

WriteLiteral("\r\n    <link");

WriteLiteral(" type=\"text/css\"");

WriteAttribute("href", Tuple.Create(" href=\"", 254), Tuple.Create("\"", 342)
, Tuple.Create(Tuple.Create("", 261), Tuple.Create<System.Object, System.Int32>(ZalvoLio.Common.Web.ResourceRef.BuildStaticPath("~/Resources/bootstrap/css/bootstrap.Community.css", true)
, 261), false)
);

WriteLiteral("rel=\"Stylesheet\"");

WriteLiteral(" />\r\n\r\n    <style");

WriteLiteral(" type=\"text/css\"");

WriteLiteral(">\r\n        body {\r\n            letter-spacing: 1px;\r\n        }\r\n    </style>\r\n");

});

WriteLiteral("\r\n");

DefineSection("Body", () => {

WriteLiteral("\r\n    <div");

WriteLiteral(" class=\"input-view-container\"");

WriteLiteral(">       \r\n");

    if (ViewBag.AnnnexList != null && ViewBag.AnnnexList.Count > 0) {
WriteLiteral("            <div");

WriteLiteral(" class=\"input-view\"");

WriteLiteral(">\r\n                <div");

WriteLiteral(" style=\"float: right; width: 60px;\"");

WriteLiteral(">\r\n                    <a");

WriteLiteral(" style=\"color:#4e8cf4; line-height:75px;\"");

WriteLiteral(" href=\"javascript:void(0);\"");

WriteLiteral(" onclick=\"changeHeadPic();\"");

WriteLiteral(">修改</a>\r\n                </div>\r\n                <div");

WriteLiteral(" style=\"margin-right: 60px;\"");

WriteLiteral(">\r\n");

                      Html.RenderPartial("AnnexViewForWeiXin", new ViewDataDictionary{
                        { "ObjectType", ZalvoLio.Model.CrmBizObjectType.LinkMan },
                        {"TypeID", ViewBag.EmployeeTypeID },
                        { "HideTitle", true }
                    }); 
WriteLiteral("\r\n                </div>\r\n                <div");

WriteLiteral(" style=\"clear: both\"");

WriteLiteral("></div>\r\n            </div>               \r\n");

    } else {
        
   Html.RenderPartial("AnnexOperationForWeiXin", new ViewDataDictionary{
                            {"HeadPic" , true },
                            { "DisabledAudio", true },
                            {"AnnexList" , ViewBag.AnnnexList},
                            { "Count", 1 },
                            { "Callback", "SaveHeadPic" },
                            { "ImageSource", (new List<ZalvoLio.Web.Models.ImageSourceType>{ZalvoLio.Web.Models.ImageSourceType.Album, ZalvoLio.Web.Models.ImageSourceType.Camera })}//微信的附近选择器中 使用枚举的时候  JS不识别枚举 是 传INT值
                        }); 
    }
    

WriteLiteral("        <div");

WriteLiteral(" class=\"input-view\"");

WriteLiteral(">\r\n            <div");

WriteLiteral(" class=\"input-view-left\"");

WriteLiteral(">姓名</div>\r\n            <div");

WriteLiteral(" class=\"input-view-right\"");

WriteLiteral(">\r\n                <span");

WriteLiteral(" id=\"sp_name\"");

WriteLiteral(">");

   Write(Model.LinkManName);

WriteLiteral("&nbsp;</span>\r\n            </div>\r\n        </div>\r\n        <div");

WriteLiteral(" class=\"input-view\"");

WriteLiteral(">\r\n            <div");

WriteLiteral(" class=\"input-view-left\"");

WriteLiteral(">性别</div>\r\n            <div");

WriteLiteral(" class=\"input-view-right\"");

WriteLiteral(">\r\n                <span");

WriteLiteral(" id=\"sp_sex\"");

WriteLiteral(">");

   Write(Model.SexName == "先生" ? "男" : "女");

WriteLiteral("&nbsp;</span>\r\n            </div>\r\n        </div>\r\n        <div");

WriteLiteral(" class=\"input-view\"");

WriteLiteral(">\r\n            <div");

WriteLiteral(" class=\"input-view-left\"");

WriteLiteral(">职位</div>\r\n            <div");

WriteLiteral(" class=\"input-view-right\"");

WriteLiteral(">\r\n                <span");

WriteLiteral(" id=\"sp_job\"");

WriteLiteral(">");

   Write(Model.LinkManJob);

WriteLiteral("&nbsp;</span>\r\n            </div>\r\n        </div>\r\n        <div");

WriteLiteral(" class=\"input-view\"");

WriteLiteral(">\r\n            <div");

WriteLiteral(" class=\"input-view-left\"");

WriteLiteral(">生日</div>\r\n            <div");

WriteLiteral(" class=\"input-view-right\"");

WriteLiteral(">\r\n                <span");

WriteLiteral(" id=\"sp_birth\"");

WriteLiteral(">");

   Write(!Model.LinkManBirthDay.HasValue ? "" : Model.LinkManBirthDay.Value.ToString("yyyy-MM-dd"));

WriteLiteral("&nbsp;</span>\r\n            </div>\r\n        </div>\r\n        <div");

WriteLiteral(" class=\"input-view\"");

WriteLiteral(">\r\n            <div");

WriteLiteral(" class=\"input-view-left\"");

WriteLiteral(">微信号</div>\r\n            <div");

WriteLiteral(" class=\"input-view-right\"");

WriteLiteral(">\r\n                <div");

WriteLiteral(" style=\"float: right; width: 60px;\"");

WriteLiteral(">\r\n                    <a");

WriteLiteral(" href=\"javascript:void(0)\"");

WriteLiteral(" style=\"color: #4e8cf4;\"");

WriteLiteral(" onclick=\"ModifyWxh()\"");

WriteLiteral(">修改</a>\r\n                </div>\r\n                <div");

WriteLiteral(" style=\"margin-right: 60px;\"");

WriteLiteral(" id=\"d_wxh\"");

WriteLiteral(">");

   Write(Model.WXH);

WriteLiteral("&nbsp;</div>\r\n                <div");

WriteLiteral(" style=\"clear: both\"");

WriteLiteral(">\r\n                </div>\r\n            </div>\r\n        </div>\r\n        <div");

WriteLiteral(" class=\"input-last-view\"");

WriteLiteral(">\r\n            <div");

WriteLiteral(" class=\"input-view-left\"");

WriteLiteral(">手机</div>\r\n            <div");

WriteLiteral(" class=\"input-view-right\"");

WriteLiteral(">\r\n                <div");

WriteLiteral(" style=\"float: right; width: 60px;\"");

WriteLiteral(">\r\n                    <a");

WriteLiteral(" style=\"color:#4e8cf4;\"");

WriteLiteral(" id=\"mobile\"");

WriteAttribute("href", Tuple.Create(" href=\"", 3445), Tuple.Create("\"", 3598)
, Tuple.Create(Tuple.Create("", 3452), Tuple.Create<System.Object, System.Int32>(ZalvoLio.Common.Web.ResourceRef.Url("~/WeiXinApp_InterunitCirclePhoneValidate/PhoneValidate/" + ZalvoLio.Model.AppType.InterunitCircleOutSide.ToString() + "/?oldPhone=" + Model.LinkManMobilePhone)
, 3452), false)
);

WriteLiteral(">修改</a>\r\n                </div>\r\n                <div");

WriteLiteral(" style=\"margin-right: 60px;\"");

WriteLiteral(">");

   Write(Model.LinkManMobilePhone);

WriteLiteral("&nbsp;</div>\r\n                <div");

WriteLiteral(" style=\"clear: both\"");

WriteLiteral(">\r\n                </div>\r\n            </div>\r\n        </div>\r\n    </div>\r\n    <div");

WriteLiteral(" class=\"input-view-container\"");

WriteLiteral(">\r\n        <div");

WriteLiteral(" class=\"input-view\"");

WriteLiteral(">\r\n            <div");

WriteLiteral(" class=\"input-view-left\"");

WriteLiteral(">公司名称</div>\r\n            <div");

WriteLiteral(" class=\"input-view-right\"");

WriteLiteral(">\r\n                <span");

WriteLiteral(" id=\"sp_company\"");

WriteLiteral(">");

   Write(Model.InterunitName);

WriteLiteral("&nbsp;</span>\r\n            </div>\r\n        </div>\r\n        <div");

WriteLiteral(" class=\"input-last-view\"");

WriteLiteral(">\r\n            <div");

WriteLiteral(" class=\"input-view-left\"");

WriteLiteral(">公司电话</div>\r\n            <div");

WriteLiteral(" class=\"input-view-right\"");

WriteLiteral(">\r\n                <span");

WriteLiteral(" id=\"sp_tel\"");

WriteLiteral(">");

   Write(Model.InterunitPhone);

WriteLiteral("&nbsp;</span>\r\n            </div>\r\n        </div>\r\n    </div>\r\n    <div");

WriteLiteral(" class=\"input-view-container\"");

WriteLiteral(">\r\n        <div");

WriteLiteral(" class=\"input-last-view\"");

WriteLiteral(">\r\n            <div");

WriteLiteral(" class=\"input-view-left\"");

WriteLiteral(">审批状态</div>\r\n            <div");

WriteLiteral(" class=\"input-view-right\"");

WriteLiteral(">\r\n                <span");

WriteLiteral(" id=\"sp_check\"");

WriteLiteral(">");

   Write(Model.CheckedName);

WriteLiteral("&nbsp;</span>\r\n            </div>\r\n        </div>\r\n    </div>\r\n");

});

WriteLiteral("\r\n");

DefineSection("Script", () => {

WriteLiteral("\r\n    <script");

WriteAttribute("src", Tuple.Create(" src=\"", 4706), Tuple.Create("\"", 4788)
, Tuple.Create(Tuple.Create("", 4712), Tuple.Create<System.Object, System.Int32>(ZalvoLio.Common.Web.ResourceRef.BuildStaticPath("~/Resources/bootstrap/js/bootstrap.dialog.js", true)
, 4712), false)
);

WriteLiteral(" type=\"text/javascript\"");

WriteLiteral("></script>\r\n    <script");

WriteAttribute("src", Tuple.Create(" src=\"", 4835), Tuple.Create("\"", 4916)
, Tuple.Create(Tuple.Create("", 4841), Tuple.Create<System.Object, System.Int32>(ZalvoLio.Common.Web.ResourceRef.BuildStaticPath("~/Resources/bootstrap/js/bootstrap.image.js", true)
, 4841), false)
);

WriteLiteral(" type=\"text/javascript\"");

WriteLiteral("></script>\r\n\r\n    <script");

WriteLiteral(" type=\"text/javascript\"");

WriteLiteral(">\r\n        var chooseImageSourceType = ['album', 'camera'];\r\n\r\n        function changeHeadPic() {\r\n            var images = { localIds: [], serverId: [] };\r\n            $.weiXin.chooseImage({\r\n                sourceType: chooseImageSourceType,\r\n                count: 1,\r\n                success: function (localIds) {\r\n                    if (localIds instanceof Array && localIds.length > 0) {\r\n                        var i = 0; var length = localIds.length;\r\n                        var upload = function () {\r\n                            wx.uploadImage({\r\n                                localId: localIds[i],\r\n                                success: function (re) {\r\n                                    $.post(convertUrl('~/WeiXinApp_Common/DownTemporaryMaterial/'), { 'accesstoken': globalConfig.accessToken, 'mediaid': re.serverId, '_temptime': (new Date()).getTime(), 'WatermarkContent': '' }, function (res) {\r\n                                        if (res.error) {\r\n                                            $.bootstrap.dialog.open({ html: res.error });\r\n                                        }\r\n                                        else {\r\n                                            var annex = { 'FileName': res.value.FileName, 'TempPath': res.value.TempPath, 'ExtName': res.value.ExtName, 'FileSize': res.value.FileSize, 'UploadTime': res.value.UploadTime };\r\n\r\n                                            SaveHeadPic(annex);\r\n                                        }\r\n                                    }, 'json');\r\n\r\n                                    //如果还有照片，继续上传\r\n                                    i++;\r\n                                    if (i < length) {\r\n                                        upload();\r\n                                    }\r\n                                }\r\n                            });\r\n                        };\r\n\r\n                        upload();\r\n                    }\r\n                }\r\n            });\r\n        };\r\n\r\n        function SaveHeadPic(v) {\r\n            var hadeannex = [];\r\n            hadeannex.push(v);\r\n            $.bootstrap.dialog.loading();\r\n            $.post('");

   Write(ZalvoLio.Common.Web.ResourceRef.Url("~/WeiXinApp_InterunitCircleOutSide/SavaHeadPic/"));

WriteLiteral("', { addAnnexLst: $.JSON.encode(hadeannex), employeeTypeId: \'");

Write(ViewBag.EmployeeTypeID);

WriteLiteral("\' }, function (re) {\r\n                $.bootstrap.dialog.closeloading();\r\n                if (re.error) {\r\n                    $.bootstrap.dialog.open({ title: \'错误\', html: re.error.message });\r\n                }\r\n                else {\r\n                    window.location.reload();\r\n                }\r\n            });\r\n        }\r\n\r\n        function ModifyWxh() {\r\n            var container = \'wxh_container\';\r\n            $.bootstrap.dialog.open({\r\n                title: \'修改微信号\',\r\n                html: \'<div id=\"\' + container + \'\" style=\"overflow-y: auto;\"></div>\',\r\n                buttons: [\r\n                     {\r\n                         text: \'确定\',\r\n                         event: function () {\r\n                             var wx = $(\"#txt_wxh\").val();\r\n                             if ($.isEmpty(wx, false)) {\r\n                                 $.bootstrap.dialog.open({ title: \'错误\', html: \'请输入微信号。\' });\r\n                                 return;\r\n                             }\r\n\r\n                             $.bootstrap.dialog.loading();\r\n                             $.post(\'");

   Write(ZalvoLio.Common.Web.ResourceRef.Url("~/WeiXinApp_InterunitCircleOutSide/SavaWxh/"));

WriteLiteral("\', { regesterId: \'");

   Write(Model.ID);

WriteLiteral("\', wxh: wx }, function (re) {\r\n                                 $.bootstrap.dialog.closeloading();\r\n                                 if (re.error) {\r\n                                     $.bootstrap.dialog.open({ title: \'错误\', html: re.error.message });\r\n                                 }\r\n                                 else {\r\n                                     $.bootstrap.dialog.close();\r\n                                     window.location.reload();\r\n                                 }\r\n                             });\r\n                         }\r\n                     },\r\n                    {\r\n                        text: \'关闭\',\r\n                        event: function () {\r\n                            $.bootstrap.dialog.close();\r\n                        }\r\n                    }\r\n                ],\r\n                onShownModal: function () {\r\n                    $.bootstrap.dialog.loading();\r\n                    $.get(\'");

   Write(ZalvoLio.Common.Web.ResourceRef.Url("~/WeiXinApp_InterunitCircleOutSide/WxhModify/"));

WriteLiteral("\', { wxh: encodeURI(\'");

   Write(Model.WXH);

WriteLiteral("\') }, function (re) {\r\n                        $.bootstrap.dialog.closeloading();\r\n\r\n                        $(\"#\" + container).html(re);\r\n                    });\r\n                }\r\n            });\r\n        }\r\n    </script>\r\n");

});

        }
    }
}
#pragma warning restore 1591
