/*
 * Lists activity styles for the mobile client as Id and Name pairs, leaving out any style whose
 * Activity type template is bound to a form. It reads the ActivityStyle enumeration for the
 * current user and looks up each item's template. The remaining styles are wrapped in a successful
 * FetchResult, whose Entities list is empty when there are no styles.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.PubBusiness.Dict;
using ZalvoLio.Mobile.Map;
using ZalvoLio.Common.GenericsEnumManager;
using ZalvoLio.Common.Util;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.Model;
using ZalvoLio.Mobile.Model;

namespace ZalvoLio.Mobile.Bll
{
    public class GetActivityStyleList : BllBase
    {
        public override FetchResult Excute(string cmdJson)
        {
            var enuBiz = new EnumManager(EnumType.ActivityStyle, CurrentUser);
            var myData = enuBiz.GetList().List;

            List<Object> rlist = new List<Object>();

            TypeTemplateManager typeTemplateBiz = new TypeTemplateManager(this.CurrentUser);

            if (myData != null && myData.Count > 0)
            {
                TypeTemplateInfo tmpinfo = null;

                foreach (EnumItemInfo<EnumType> item in myData)
                {
                    tmpinfo = typeTemplateBiz.GetTypeTemplateDetails(item.ID, TypeTemplate.Activity);

                    // A style is kept when FormID is null or not above zero. For example, FormID 0
                    // keeps the style and FormID 12 skips it.
                    if (tmpinfo.FormID.HasValue)
                    {
                        if (tmpinfo.FormID.Value > 0)
                        {
                            continue;
                        }
                    }

                    rlist.Add(new EnumInfo
                    {
                        Id=item.ID ,Name=item.Name
                    });

                }
            }
            return new FetchResult
            {
                IsSuccess=true,
                Entities = rlist
            };
        }
 
    }
}
