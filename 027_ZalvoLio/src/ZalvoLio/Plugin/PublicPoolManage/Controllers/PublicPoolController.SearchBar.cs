/*
 * A helper that puts the display names of a template's customer classification and expansion
 * fields into ViewBag for the list search bar. The caller passes the template id, and the names
 * come from TemplateFieldManager.GetFieldNameDicts.
 */
using System.Collections.Generic;
using ZalvoLio.BLL;
using ZalvoLio.Model;

namespace ZalvoLio.Plugin.PublicPoolManage.Controllers
{
    /// <summary>
    /// 公共池管理: the customer-list search bar labels, as the web application's customer lists
    /// set them (150's ExchangeManageController holds the same, privately).
    /// </summary>
    public partial class PublicPoolController
    {
        /// <summary>
        /// 设置客户列表搜索框查询字段的中文显示名称
        /// </summary>
        private void SetCustomerListSearchBarFieldShowName(int templateId)
        {
            TemplateFieldManager templateFieldManager = new TemplateFieldManager();
            var fieldfilter = new FieldTemplateFilterBase()
            {
                CobjectType = CrmBizObjectType.Interunit,
                TemplateId = templateId
            };
            // The seven tags requested here are the same seven read below; a tag added to one
            // place must be added to the other, or the lookup below has no entry for it.
            var tagFieldInfos = templateFieldManager.GetFieldNameDicts(fieldfilter, new List<string> { "TAG_INTERUNIT_CLASSIFICATION1", "TAG_INTERUNIT_CLASSIFICATION2", "TAG_INTERUNIT_CLASSIFICATION3", "TAG_INTERUNIT_CLASSIFICATION4",
                                                                       "TAG_INTERUNIT_EXPANFIELD1","TAG_INTERUNIT_EXPANFIELD2","TAG_INTERUNIT_EXPANFIELD3"});
            // The view reads these as Classification1Name to Classification4Name and
            // ExpandField1Name to ExpandField3Name.
            ViewBag.Classification1Name = tagFieldInfos["TAG_INTERUNIT_CLASSIFICATION1"];
            ViewBag.Classification2Name = tagFieldInfos["TAG_INTERUNIT_CLASSIFICATION2"];
            ViewBag.Classification3Name = tagFieldInfos["TAG_INTERUNIT_CLASSIFICATION3"];
            ViewBag.Classification4Name = tagFieldInfos["TAG_INTERUNIT_CLASSIFICATION4"];
            ViewBag.ExpandField1Name = tagFieldInfos["TAG_INTERUNIT_EXPANFIELD1"];
            ViewBag.ExpandField2Name = tagFieldInfos["TAG_INTERUNIT_EXPANFIELD2"];
            ViewBag.ExpandField3Name = tagFieldInfos["TAG_INTERUNIT_EXPANFIELD3"];
        }
    }
}
