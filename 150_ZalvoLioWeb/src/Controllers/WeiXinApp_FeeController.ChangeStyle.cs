/*
 * Applies the type template chosen by a fee detail's StyleID to that detail, copying the style
 * name, check and sign types, and description or form ID onto the model. When ViewBag.EnabledFlow
 * is false, it also puts default checker and signer lists into ViewBag.
 */
using ZalvoLio.Common;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Web;
using ZalvoLio.Frame.Const;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.Dict;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.WeiXinWeb;
using ZalvoLio.Web.Models;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 报销申请
    /// </summary>
    public partial class WeiXinApp_FeeController : CRMWeiXinAppBaseController
    {
        #region 重置模板关联的参数

        /// <summary>
        /// 重置模板关联的参数
        /// </summary>
        /// <param name="model"></param>
        /// <param name="readonlyFields"></param>
        private void ChangeStyle(FeeDetail model, ref List<string> readonlyFields)
        {
            // A null or empty StyleID leaves the model unchanged, and so does a style that GetItem
            // does not find.
            if (!String.IsNullOrEmpty(model.StyleID))
            {
                #region 设置模板相关属性
                //类型模板
                EnumManager styleEm = new EnumManager(EnumType.FeeStyle, CurrentUserInfo);
                ZalvoLio.Model.EnumItemInfo<EnumType> styleInfo = styleEm.GetItem(model.StyleID);
                //类型模板
                if (styleInfo != null)
                {
                    // The template is looked up by the style item's ID within the fee-apply
                    // template kind.
                    TypeTemplateInfo ttinfo = new TypeTemplateManager(CurrentUserInfo).GetTypeTemplateDetails(styleInfo.ID, TypeTemplate.FeeApply);
                    List<ControlDataInfo> CheckDefaultList = new List<ControlDataInfo>();
                    List<ControlDataInfo> SignDefaultList = new List<ControlDataInfo>();
                    model.StyleName = styleInfo.Name;
                    model.CheckType = ttinfo.OrderOfSign;
                    model.SignType = ttinfo.WayOfSendMessage;
                    // With UseDes, the template content becomes the description and FormID keeps
                    // its earlier value; otherwise the description is cleared and the template's
                    // form ID is used.
                    if (ttinfo.UseDes)
                    {
                        model.Description = ttinfo.Content;
                    }
                    else
                    {
                        model.Description = "";
                        model.FormID = ttinfo.FormID;
                    }
                    // GetCheckSinger fills the two new lists from the template before they are
                    // stored in ViewBag.
                    if (!ViewBag.EnabledFlow)
                    {
                        GetCheckSinger(CheckDefaultList, SignDefaultList, ttinfo);
                        ViewBag.CheckDefaultList = CheckDefaultList;
                        ViewBag.SignDefaultList = SignDefaultList;

                        GetInterunitObj(model.TypeID);
                    }

                }
                #endregion
            }
        }
        #endregion
    }
}
