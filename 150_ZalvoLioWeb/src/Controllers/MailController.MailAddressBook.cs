/*
 * Serves the mail address book through two plain views and three JSON actions that list, save and
 * delete entries, each creating its own MailAddressBookManager. The JSON actions catch any
 * exception and pass it to CrmJson instead of letting it propagate. The GET edit form sends errors
 * to the error page instead. Saving stamps the current user's TypeID on the entry, then adds or
 * edits depending on whether the entry already carries an ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.BLL;
using ZalvoLio.DAL;
using ZalvoLio.Model;
using ZalvoLio.Frame.Const;

namespace ZalvoLio.Web.Controllers
{
    public partial class MailController : CrmBaseController
    {
        /// <summary>
        /// 邮件地址簿管理主页
        /// </summary>
        [System.Web.Mvc.HttpGet]
        public System.Web.Mvc.ActionResult MailAddressBookIndex()
        {
            return View();
        }

        /// <summary>
        /// 邮件地址簿选择
        /// </summary>
        [System.Web.Mvc.HttpGet]
        public System.Web.Mvc.ActionResult SelectMailAddressIndex()
        {
            return View();
        }

        /// <summary>
        /// 读取邮件地址簿列表
        /// </summary>
        [CrmHandleError]
        [System.Web.Mvc.HttpPost]
        public System.Web.Mvc.ActionResult MailAddressBookDataList(string keywords)
        {
            try
            {
                List<MailAddressBookItemInfo> items = new MailAddressBookManager().GetList(keywords);
                // TotalCount is set from items.Count, so it always equals the number of entries
                // returned for the keywords; nothing here pages the list.
                var result = new ListAndTotalCount<MailAddressBookItemInfo>()
                {
                    TotalCount = items.Count,
                    List = items
                };
                return CrmJson(result);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
        /// <summary>
        /// 新建、修改
        /// </summary>
        [System.Web.Mvc.HttpGet]
        public System.Web.Mvc.ActionResult MailAddressBookOperation(int? id)
        {
            try
            {
                // With no id the view gets a blank entry whose ID is unset, which the POST handler
                // later reads as a new entry to add.
                MailAddressBookItemInfo item = new MailAddressBookItemInfo();
                if (id.HasValue)
                {
                    item = new MailAddressBookManager().GetItemInfo(id.Value);
                }


                return View(item);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 新建、修改
        /// </summary>
        [System.Web.Mvc.HttpPost]
        [CrmHandleError]
        public System.Web.Mvc.ActionResult MailAddressBookOperation(MailAddressBookItemInfo item)
        {
            try
            {
                // The owner is overwritten from the session on every save, so any EmployeeTypeID
                // posted by the form is ignored.
                item.EmployeeTypeID = CurrentUserInfo.TypeID;
                if (!item.ID.HasValue)
                {
                    new MailAddressBookManager().Add(item);
                }
                else
                {
                    new MailAddressBookManager().Edit(item);
                }
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        [System.Web.Mvc.HttpPost]
        [CrmHandleError]
        public System.Web.Mvc.ActionResult MailAddressBook_Remove(string ids)
        {
            try
            {
                // ids is a comma-separated list, so "4,9" becomes [4, 9]. A null ids, an empty
                // piece or a non-numeric piece throws before Remove runs, and the catch returns
                // that error, so no entry is removed.
                string[] idList = ids.Split(',');
                List<int> selIDs = new List<int>();
                foreach (var str in idList)
                {
                    selIDs.Add(Convert.ToInt32(str));
                }

                new MailAddressBookManager().Remove(selIDs);
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
    }
}
