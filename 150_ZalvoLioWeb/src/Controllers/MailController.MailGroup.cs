/*
 * Handles mail groups: a management page, a JSON list of all groups, a create/edit form and save,
 * bulk deletion, and a page plus action for adding members to a group of one member type. All data
 * work goes through a fresh MailGroupManager per request. A group ID of 0 means a new group to
 * create; any other ID means an existing group to edit or extend. JSON actions answer
 * CrmJson(true) on success and CrmJson(ex) on failure, while the GET views redirect to the error
 * page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.BLL;
using ZalvoLio.Model;
using ZalvoLio.Frame.Const;

namespace ZalvoLio.Web.Controllers
{
    public partial class MailController : CrmBaseController
    {

        /// <summary>
        /// 分组管理主页
        /// </summary>
        [System.Web.Mvc.HttpGet]
        public System.Web.Mvc.ActionResult GroupManagerIndex(bool? isdiag)
        {
            try
            {
                // DiagFlag is false unless isdiag=true is passed, so a missing query value behaves
                // like false.
                ViewBag.DiagFlag = isdiag.HasValue ? isdiag.Value : false;
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 获取分组列表
        /// </summary>
        [System.Web.Mvc.HttpGet]
        [CrmHandleError]
        public CrmJsonResult GroupDataList()
        {
            try
            {
                return CrmJson(new MailGroupManager().GetGroups());
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 分组新增编辑
        /// </summary>
        [System.Web.Mvc.HttpGet]
        public System.Web.Mvc.ActionResult GroupOperation(int? groupid, CrmBizObjectType? grouptype)
        {
            try
            {
                MailGroupInfo model = null;
                if (groupid.HasValue)
                {
                    model = new MailGroupManager().GetGroup(groupid.Value);
                }
                else
                {
                    // A blank form gets ID 0, the value the POST handler checks to choose
                    // CreateGroup. Its GroupType defaults to Employee when no grouptype is
                    // supplied.
                    model = new MailGroupInfo();
                    model.ID = 0;
                    model.GroupType = grouptype.HasValue ? grouptype.Value : CrmBizObjectType.Employee;
                }
                return View(model);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 分组新增编辑
        /// </summary>
        [CrmHandleError]
        [System.Web.Mvc.HttpPost]
        public System.Web.Mvc.ActionResult GroupOperation(MailGroupInfo model, string members)
        {
            try
            {
                MailGroupManager manager = new MailGroupManager();
                // A null, empty or whitespace members string becomes an empty array, so a group
                // can be saved with no members. Otherwise the string is split on commas as it
                // stands, with no trimming or filtering of pieces.
                string[] memberids = string.IsNullOrWhiteSpace(members) ? new string[] { } : members.Split(',');
                if (model.ID == 0)
                {
                    manager.CreateGroup(model, memberids);
                }
                else
                {
                    manager.EditGroup(model, memberids);
                }
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 分组删除
        /// </summary>
        [System.Web.Mvc.HttpPost]
        [CrmHandleError]
        public System.Web.Mvc.ActionResult GroupRemove(string groupids)
        {
            try
            {
                MailGroupManager manager = new MailGroupManager();
                string[] ids = groupids.Split(',');
                // Blank pieces are dropped before conversion, so "3,,7," yields [3, 7]. Any other
                // non-numeric piece throws while the array is built, so RemoveGroups is never
                // called.
                manager.RemoveGroups(ids.Where(str => !string.IsNullOrWhiteSpace(str)).Select(str => Convert.ToInt32(str)).ToArray());
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 分组添加成员页面（仅追加成员使用）
        /// </summary>
        [System.Web.Mvc.HttpGet]
        public System.Web.Mvc.ActionResult GroupMemberAppend(CrmBizObjectType memberType)
        {
            try
            {
                ViewBag.GroupType = memberType;
                // Only groups of the requested member type are offered; the view model is the List
                // part of the manager's result.
                return View(new MailGroupManager().GetGroups(memberType).List);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 分组添加成员（仅追加成员使用）
        /// </summary>
        [System.Web.Mvc.HttpPost]
        [CrmHandleError]
        public CrmJsonResult GroupMemberAppend(MailGroupInfo group, string MemberTypeIds)
        {
            try
            {
                MailGroupManager manager = new MailGroupManager();
                // MemberTypeIds is split as it stands, so a null value throws and is returned as
                // an error. For an existing group only its ID is used, passed to
                // AppendGroupMembers with false as the second argument; the other posted group
                // fields are not saved on that path.
                if (group.ID == 0)
                {
                    manager.CreateGroup(group, MemberTypeIds.Split(','));
                }
                else
                {
                    manager.AppendGroupMembers(group.ID, false, MemberTypeIds.Split(','));
                }
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
    }
}
