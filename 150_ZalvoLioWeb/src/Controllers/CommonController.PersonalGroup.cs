/*
 * Serves the shared CRM screens for deleting a department, remembering which left-tree nodes are
 * expanded, and managing personal groups (listing the group categories, adding, editing, deleting,
 * reading members and toggling a default flag). GET actions that render pages copy their inputs
 * into ViewBag and send any exception to RedirectToErrorPage. The JSON actions create a fresh
 * DepartmentManager, PersonalManager or PersonalGroupManager on each call and return the result
 * through CrmJson. On failure they return CrmJson(ex) instead of rethrowing. Ownership and
 * permission checks here use CurrentUserInfo.TypeID from the logged-in user.
 */
#region
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using ZalvoLio.BLL;
using ZalvoLio.Frame.Const;
using ZalvoLio.Model;
using ZalvoLio.ProductModules;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Model;

#endregion

namespace ZalvoLio.Web.Controllers
{
    public partial class CommonController : CrmBaseController
    {
        #region 删除部门窗口

        /// <summary>
        /// 删除部门窗口
        /// </summary>
        [HttpGet]
        public ActionResult RemoveDepartment(string departmentTypeId, string departmentName)
        {
            // Nothing is looked up here: the department name and type id from the query string go
            // straight to the view, which uses them to build the removal dialog.
            try
            {
                ViewBag.Name = departmentName;
                ViewBag.TypeID = departmentTypeId;
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// Passes delDepartment and newDepartment to DepartmentManager.Remove in that order, and
        /// does nothing else itself. Any exception, such as one raised by Remove, comes back to the
        /// client as a CrmJson error payload and is not thrown.
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult DepartmentDelete(string delDepartment, string newDepartment)
        {
            try
            {
                new DepartmentManager().Remove(delDepartment, newDepartment);

                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        #endregion

        #region 记住记点状态

        /// <summary>
        /// 记录左侧tree，子节点的展开状态
        /// </summary>
        [CrmHandleError]
        [HttpPost]
        public ActionResult RememberNodeState(TreeType ttype, string nodetypeid, bool isexpand)
        {
            try
            {
                PersonalManager personalManager = new PersonalManager();
                // Each toggle from the tree sends one call. Expanding appends the node id to the
                // stored expand state for that tree type, and collapsing removes it, so the state
                // builds up across requests.
                if (isexpand)
                {
                    personalManager.AppendExpandStyle(ttype, nodetypeid);
                }
                else
                {
                    personalManager.RemoveExpandStyle(ttype, nodetypeid);
                }

                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        #endregion

        #region 个人分组

        /// <summary>
        /// Builds the list of group categories the current user may see. It starts from every
        /// CommonPersonalGroupType value and drops the categories whose software module the user
        /// has no right to. The result is sent to the view as JSON.
        /// </summary>
        [HttpGet]
        public ActionResult PersonalGroupIndex()
        {
            try
            {
                List<ListItem> groupClassList = EnumConvert.ToList(typeof(CommonPersonalGroupType));

                // The set of modules the current user holds rights to, looked up by the user's
                // TypeID. It is tested once per category below.
                HashSet<SoftWareMoudle> hasModules = ModuleValidateManager.Instance.ModulesOfHasRight(CurrentUserInfo.TypeID);
                // Items to drop are collected first and removed in a second loop, because removing
                // from groupClassList while enumerating it with foreach would throw
                // InvalidOperationException.
                List<ListItem> needDeleteModuleItem = new List<ListItem>();
                foreach (var item in groupClassList)
                {
                    // Private and public variants share one module check. For example, a user
                    // without SoftWareMoudle.Product loses both Product and ProductPublic. A
                    // category that matches no case here is always kept.
                    switch (((int)item.Value))
                    {
                        case ((int)CommonPersonalGroupType.Product):
                        case ((int)CommonPersonalGroupType.ProductPublic):
                            if (hasModules.Contains(SoftWareMoudle.Product) == false)
                            {
                                needDeleteModuleItem.Add(item);
                            }
                            break;
                        case ((int)CommonPersonalGroupType.Competitor):
                        case ((int)CommonPersonalGroupType.CompetitorPublic):
                            if (hasModules.Contains(SoftWareMoudle.Competitor) == false)
                            {
                                needDeleteModuleItem.Add(item);
                            }
                            break;
                        case ((int)CommonPersonalGroupType.Contact):
                        case ((int)CommonPersonalGroupType.ContactPublic):
                            if (hasModules.Contains(SoftWareMoudle.Contact) == false)
                            {
                                needDeleteModuleItem.Add(item);
                            }
                            break;
                        case ((int)CommonPersonalGroupType.Customer):
                        case ((int)CommonPersonalGroupType.CustomerPublic):
                            if (hasModules.Contains(SoftWareMoudle.Customer) == false)
                            {
                                needDeleteModuleItem.Add(item);
                            }
                            break;
                        case ((int)CommonPersonalGroupType.Record):
                            if (hasModules.Contains(SoftWareMoudle.Record) == false)
                            {
                                needDeleteModuleItem.Add(item);
                            }
                            break;
                        case ((int)CommonPersonalGroupType.Marketing):
                            if (hasModules.Contains(SoftWareMoudle.Marketing) == false)
                            {
                                needDeleteModuleItem.Add(item);
                            }
                            break;
                        // Case groups are tied to the Service module, and the two report
                        // categories are tied to StatReport, so those names do not line up
                        // one-to-one.
                        case ((int)CommonPersonalGroupType.CaseGroup):
                        case ((int)CommonPersonalGroupType.CasePublicGroup):
                            if (hasModules.Contains(SoftWareMoudle.Service) == false)
                            {
                                needDeleteModuleItem.Add(item);
                            }
                            break;
                        case ((int)CommonPersonalGroupType.Task):
                            if (hasModules.Contains(SoftWareMoudle.Task) == false)
                            {
                                needDeleteModuleItem.Add(item);
                            }
                            break;
                        case ((int)CommonPersonalGroupType.CrmReport):
                        case ((int)CommonPersonalGroupType.SaleReport):
                            if (hasModules.Contains(SoftWareMoudle.StatReport) == false)
                            {
                                needDeleteModuleItem.Add(item);
                            }
                            break;
                    }
                }


                foreach (var item in needDeleteModuleItem)
                {
                    groupClassList.Remove(item);
                }

                // The view reads the filtered categories from ViewBag.GroupClass as a JSON string,
                // not as a list object.
                ViewBag.GroupClass = groupClassList.ToJsonString();
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }

        }

        [HttpGet]
        public ActionResult PersonalGroupOperation(string pgaction, string gName, int groupId, int curClass)
        {
            try
            {
                // A missing or blank action falls back to "add", so opening the dialog without
                // pgaction shows the add form.
                pgaction = string.IsNullOrWhiteSpace(pgaction) ? "add" : pgaction;
                ViewBag.pgaction = pgaction;

                ViewBag.curClass = curClass;
                ViewBag.groupName = gName;
                ViewBag.groupId = groupId;

                // The view receives the current user's TypeID next to the group fields that were
                // passed in.
                ViewBag.currentUserTypeId = CurrentUserInfo.TypeID;
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        [CrmHandleError]
        [HttpGet]
        public ActionResult PersonalGroupList(CommonPersonalGroupType groupType)
        {
            try
            {
                // Only groups of the requested type that belong to the current user's TypeID are
                // fetched.
                var groupList = new PersonalGroupManager().GetPersonalGroupList(groupType, CurrentUserInfo.TypeID);
                return CrmJson(groupList);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }

        }

        [HttpPost]
        [CrmHandleError]
        public ActionResult PersonalGroupDelete(string ids)
        {
            try
            {
                // ids is a comma-separated list such as "3,5,8". A blank or non-numeric element,
                // for example the empty last element of "3,5,", makes Convert.ToInt32 throw before
                // Remove is called, so nothing is deleted and the error is returned as JSON. A
                // null ids fails the same way.
                string[] idArr = ids.Split(',');
                List<int> groupIdList = new List<int>();
                foreach (string idStr in idArr)
                {
                    groupIdList.Add(Convert.ToInt32(idStr));
                }

                new PersonalGroupManager().Remove(groupIdList);

                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }


        }

        [HttpPost]
        [CrmHandleError]
        public ActionResult PersonalGroupOperation(PersonalGroupInfo pgi, string pgaction)
        {
            try
            {
                // The owner is always overwritten with the logged-in user, so any OwnerTypeID in
                // the posted form is ignored.
                pgi.OwnerTypeID = CurrentUserInfo.TypeID;

                // Only "add" and "edit" reach the manager. Any other pgaction value still returns
                // "OK" without changing anything.
                if (pgaction == "add")
                {
                    new PersonalGroupManager().Add(pgi);
                }
                else if (pgaction == "edit")
                {
                    new PersonalGroupManager().Edit(pgi);
                }

                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// Does the same as the "add" branch of PersonalGroupOperation, including forcing the owner
        /// to the current user, but needs no action parameter.
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult PersonalGroupAdd(PersonalGroupInfo pgi)
        {
            try
            {
                pgi.OwnerTypeID = CurrentUserInfo.TypeID;

                new PersonalGroupManager().Add(pgi);

                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }


        }

        [HttpGet]
        [CrmHandleError]
        public ActionResult PersonalGroupMember(int? groupId)
        {
            try
            {
                // A request without groupId gets an empty list with TotalCount 0, and the manager
                // is not called.
                if (groupId.HasValue == false)
                {
                    return CrmJson(new ListAndTotalCount<EmployeeInfo>
                    {
                        List = new List<EmployeeInfo>(),
                        TotalCount = 0
                    });
                }

                List<EmployeeInfo> members = new PersonalGroupManager().GetGroupMembers(groupId.Value);
                // No paging happens here: TotalCount is just the number of members returned.
                return CrmJson(new ListAndTotalCount<EmployeeInfo>
                {
                    List = members,
                    TotalCount = members.Count
                });

            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }

        }

        /// <summary>
        /// Passes the group type and id to SetDefault. What happens to other groups of the same
        /// type depends on PersonalGroupManager.
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult UpdateGroupDefault(CommonPersonalGroupType groupType, int groupID)
        {
            try
            {
                new PersonalGroupManager().SetDefault(groupType, groupID);
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }


        }

        /// <summary>
        /// This is the opposite of UpdateGroupDefault: it clears the default flag through
        /// SetNoDefault for the same type and id pair.
        /// </summary>
        [CrmHandleError]
        [HttpPost]
        public ActionResult UpdateGroupNoDefault(CommonPersonalGroupType groupType, int groupID)
        {
            try
            {
                new PersonalGroupManager().SetNoDefault(groupType, groupID);
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }


        }

        #endregion
    }
}
