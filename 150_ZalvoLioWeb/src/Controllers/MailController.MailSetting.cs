/*
 * Manages external mailbox settings: a page, a keyword-filtered list, a create/edit form and save,
 * bulk deletion, and marking one setting as the default. Every action creates its own
 * MailSettingManager. Saves stamp the current user's TypeID and choose Add or Edit by whether the
 * setting carries an ID. List and write actions return CrmJson results, with caught exceptions
 * passed to CrmJson.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.CheckAndSign;
using ZalvoLio.BLL;
using ZalvoLio.DAL;
using ZalvoLio.Model;
using ZalvoLio.Frame.Const;
using Newtonsoft.Json;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 邮件处理控制器
    /// </summary>
    public partial class MailController : CrmBaseController
    {
        /// <summary>
        /// 外部邮箱配置页面
        /// </summary>
        [HttpGet]
        public ActionResult OutsideMailConfigIndex()
        {
            return View();
        }

        /// <summary>
        /// 读取外部邮箱列表
        /// </summary>
        [CrmHandleError]
        [HttpPost]
        public ActionResult OutsideMailConfigDataList(string keywords)
        {
            try
            {
                List<OutsideMailSettingInfo> items = new MailSettingManager().GetList(keywords);
                // TotalCount mirrors items.Count, so the client receives the whole filtered list
                // in one response.
                var result = new ListAndTotalCount<OutsideMailSettingInfo>()
                {
                    List = items,
                    TotalCount = items.Count
                };
                return CrmJson(result);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 新建、修改外部邮箱配置
        /// </summary>
        [HttpGet]
        public ActionResult OutsideMailConfigOperation(int? id)
        {
            try
            {
                // A blank setting backs the form when no id is given; its ID stays unset, so the
                // POST action adds rather than edits it.
                OutsideMailSettingInfo model = new OutsideMailSettingInfo();
                if (id.HasValue)
                {
                    model = new MailSettingManager().GetItemInfo(id.Value);
                }


                return View(model);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 新建、修改外部邮箱配置
        /// </summary>
        [CrmHandleError]
        [HttpPost]
        public ActionResult OutsideMailConfigOperation(OutsideMailSettingInfo config)
        {
            try
            {
                // The owning user comes from the session, replacing whatever EmployeeTypeID the
                // form posted.
                config.EmployeeTypeID = CurrentUserInfo.TypeID;
                if (!config.ID.HasValue)
                {
                    new MailSettingManager().Add(config);
                }
                else
                {
                    new MailSettingManager().Edit(config);
                }
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 删除外部邮箱配置
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult OutsideMailConfig_Remove(string ids)
        {
            try
            {
                // For "2,5" the manager receives [2, 5]. A null ids or a non-numeric piece throws
                // before Remove runs, and the error is returned as JSON.
                string[] idList = ids.Split(',');
                List<int> selIDs = new List<int>();
                foreach (var str in idList)
                {
                    selIDs.Add(Convert.ToInt32(str));
                }

                new MailSettingManager().Remove(selIDs);
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        #region 关联邮箱设置

        /// <summary>
        /// 设置关联邮箱
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult OutSideMailConfig_Set(int id)
        {
            try
            {
                // Only the chosen ID is passed. The mail Index page later shows the setting
                // flagged IsDefaultMail in bold with a "(默认)" label.
                new MailSettingManager().SetDefaultMail(id);
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        #endregion
    }
}
