/*
 * Serves comment and category-tree pages and their JSON endpoints for the current CRM user. Adding
 * a comment saves a CommentInfo through CommentManager and then, if the object type has a handler,
 * sends a message about it through an IComment interface. The tree actions resolve a TreeTypeInfo
 * from the user, tree type and template id, load the tree's flat rows through
 * TreeCommonManagerDAL, and turn them into nested JSON for the views. Node edits are sent to a
 * TreeCommonManager built for the node's tree type. POST actions return CrmJson with either a
 * result or the caught exception, while GET pages redirect to the error page with the exception
 * message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using ZalvoLio.Comment;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.BLL;
using ZalvoLio.DAL;
using ZalvoLio.Common.Resources;
using ZalvoLio.Frame.Const;
using ZalvoLio.ProductModules;

namespace ZalvoLio.Web.Controllers
{
    public partial class CommonController : CrmBaseController
    {
        //增加新评论
        [HttpGet]
        public ActionResult CommentOperation2(CrmBizObjectType CobjectType, string CobjectTypeId)
        {
            ViewBag.CobjectType = (int)CobjectType;
            ViewBag.CobjectTypeId = CobjectTypeId;
            return View();
        }
        [HttpPost, CrmHandleError, ValidateInput(false)]
        public ActionResult CommentOperation2(CrmBizObjectType CobjectType, string CobjectTypeId, string content)
        {

            try
            {
                // The current user's TypeID is recorded as the creator. ValidateInput(false) on
                // this action turns off ASP.NET request validation, so content that contains
                // markup-like text reaches this point without being rejected.
                CommentInfo commentInfo = new CommentInfo() { Content = content, CoObjectType = CobjectType, CoObjectTypeId = CobjectTypeId, CreatorTypeID = this.CurrentUserInfo.TypeID };
                CommentManager cbll = new CommentManager();
                cbll.Add(commentInfo);

                //对某些业务对象进行消息提示
                // 业务对象可以是：工作流微博消息；呼吸墙（登录首页）；分享微博（客户 联系人 机会等）
                // 对工作流进行消息提示
                ZalvoLio.Comment.IComment commentinterface = GetCommentInterface(CobjectType);
                // When GetCommentInterface gives null, no message is sent, but the comment has
                // already been saved.
                if (commentinterface != null)
                {
                    // This runs after Add, so if sending the message throws, the catch returns an
                    // error JSON even though the comment is already stored.
                    commentinterface.AfterAddComnentSendMsg(CobjectTypeId, content, CurrentUserInfo.TypeID, this.CurrentUserInfo.Name);
                }

                return this.CrmJson(true);
            }
            catch (Exception e)
            {
                // Exceptions are returned to the client as JSON through CrmJson instead of being
                // thrown.
                return this.CrmJson(e);
            }
        }

        [HttpPost, CrmHandleError]
        public ActionResult RemoveComment2(string ids)
        {

            try
            {
                // A null, empty or whitespace ids string skips removal entirely and still reports
                // success.
                if (!string.IsNullOrWhiteSpace(ids))
                {
                    long currentId;
                    List<long> idList = new List<long>();
                    foreach (string item in ids.Split(','))
                    {
                        // Entries that don't parse are dropped without an error. For example,
                        // "5,abc,7" removes 5 and 7, and " 7" still parses because leading spaces
                        // are allowed.
                        if (long.TryParse(item, out currentId))
                        {
                            idList.Add(currentId);
                        }
                    }
                    ZalvoLio.Comment.CommentManager bll = new ZalvoLio.Comment.CommentManager();
                    // If no entry parsed, idList is empty and Remove is still called with it.
                    bll.Remove(idList);
                }
                return this.CrmJson(true);
            }
            catch (Exception e)
            {
                return this.CrmJson(e);
            }
        }
        #region TreeList

        /// <summary>
        /// First checks that the module behind the requested tree type is enabled for the user,
        /// then builds the selectable tree. defaultSelectItems and disabledNodes are
        /// comma-separated TypeID values that match the TypeID column.
        /// </summary>
        public ActionResult TreeList(TreeType type, int coTempletId = 1, bool DisabledTemplateifferentNode = false, bool isMultiSelect = false, string defaultSelectItems = "", string disabledNodes = "")
        {
            try
            {
                // Tree types not listed below, such as Department, go straight on without a module
                // check.
                switch (type)
                {
                    case TreeType.Area:
                    case TreeType.Industry:
                    case TreeType.CustomerCategory:
                    case TreeType.CustomerPoolCategory:
                    case TreeType.ContactsCategory:
                    case TreeType.LeadsCategory:
                    case TreeType.OpportunityCategory:
                    case TreeType.ContractCategory:
                    case TreeType.InvoiceCategory:
                    case TreeType.ProductCategory:
                        // All ten of these category trees depend on the same
                        // InterunitCommunication module. If it is not valid for the user's TypeID,
                        // the BusinessException is caught below and becomes an error-page
                        // redirect.
                        bool valid = ModuleValidateManager.Instance.IsValid(SoftWareMoudle.InterunitCommunication, CurrentUserInfo.TypeID);
                        if (!valid)
                        {
                            throw new BusinessException(UILang.Base.CRMVersion_DisabledInterunitModule);
                        }
                        break;
                    case TreeType.TaskCategory:
                        bool valid2 = ModuleValidateManager.Instance.IsValid(SoftWareMoudle.SalesProject, CurrentUserInfo.TypeID);
                        if (!valid2)
                        {
                            throw new BusinessException(UILang.Base.CRMVersion_DisabledSalesTaskModule);
                        }
                        break;
                    case TreeType.ServiceCategory:
                        bool valid3 = ModuleValidateManager.Instance.IsValid(SoftWareMoudle.ServiceModule, CurrentUserInfo.TypeID);
                        if (!valid3)
                        {
                            throw new BusinessException(UILang.Base.CRMVersion_DisabledServiceModule);
                        }
                        break;
                    case TreeType.AgentCategory:
                        bool valid4 = ModuleValidateManager.Instance.IsValid(SoftWareMoudle.WorkFlow, CurrentUserInfo.TypeID);
                        if (!valid4)
                        {
                            throw new BusinessException(UILang.Base.CRMVersion_DisabledWorkFlowModule);
                        }
                        break;
                }

                TreeTypeInfo typeInfo = TreeCommonManager.GetTreeTypeInfo(this.CurrentUserInfo, type, coTempletId);
                // Splitting an empty string gives one empty element. With the default "",
                // selectvalues is therefore [""] rather than an empty list, and disabledvalues
                // starts the same way.
                string[] defaultValueArray = defaultSelectItems.Split(',');
                List<string> selectvalues = defaultValueArray.ToList();
                string[] disabledNodesValueArray = disabledNodes.Split(',');
                List<string> disabledvalues = disabledNodesValueArray.ToList();
                TreeCommonManagerDAL tcmd = new TreeCommonManagerDAL();
                System.Data.DataTable dt = tcmd.SelectList(typeInfo, this.CurrentUserInfo);
                // For these three types, every row whose HasRight isn't "1" has its TypeID added
                // to the caller's disabled list. For example, disabledNodes "3" plus unrighted
                // rows 8 and 9 gives ["3","8","9"].
                if (type == TreeType.ProductCategory || type == TreeType.TaskCategory || type == TreeType.ServiceCategory)
                {
                    foreach (System.Data.DataRow item in dt.Rows)
                    {
                        if (item["HasRight"].ToString() != "1")//没有权限 不能选中
                        {
                            disabledvalues.Add(item["TypeID"].ToString());
                        }
                    }
                }
                // The converter nests rows by ParentID under typeInfo.RootID, uses TypeID as the
                // value and Name as the text, and expands five levels. It also receives
                // coTempletId, the UsetempletID column name and the caller's template flag,
                // together with the initial selections and disabled nodes.
                ViewBag.value = ConvertDataTableToJsonTreeData(
                dt, new DataTableToJsonTreeOption
                {
                    RootNodeParentValue = typeInfo.RootID,
                    ParentFieldName = "ParentID",
                    ValueFieldName = "TypeID",
                    TextFieldName = "Name",
                    CurrentTemplateId = coTempletId,
                    DisabledTemplateIDifferentNode = DisabledTemplateifferentNode,
                    UsetempletFieldName = "UsetempletID",
                    IsExpendFirstLevel = true,
                    IsExpendSecondLevel = true,
                    IsExpendThirdLevel = true,
                    IsExpendFourthLevel = true,
                    IsExpendFifthLevel = true,
                    NeedInitSelectItem = selectvalues,
                    DisabledNodes = disabledvalues
                });

                ViewBag.IsMulti = isMultiSelect;

                return View();
            }
            catch (Exception e)
            {
                // Failed module checks and data errors both end up here and show e.Message on the
                // error page.
                return this.RedirectToErrorPage(e.Message);
            }
        }

        #endregion

        #region TreeManage

        [HttpGet]
        public ActionResult TreeManage(TreeType type, int coTempletId = 1)
        {
            try
            {
                // Only the Department tree sets this flag for the view.
                ViewBag.IsDepartment = type == TreeType.Department;
                ViewBag.treeType = (int)type;
                TreeTypeInfo typeInfo = TreeCommonManager.GetTreeTypeInfo(this.CurrentUserInfo, type, coTempletId);
                ViewBag.typeName = typeInfo.DisplayName;
                ViewBag.rootValue = typeInfo.RootID;
                ViewBag.opAction = typeInfo.OperationAction;
                ViewBag.TempletId = coTempletId;
                // rootValue is typeInfo.RootID as stored, while RootID is the ID of the node
                // loaded for that root value. The view receives both.
                ViewBag.RootID = new TreeCommonManager(type).GetNode(typeInfo, typeInfo.RootID).ID;
                System.Data.DataTable dt = new TreeCommonManagerDAL().SelectList(typeInfo, this.CurrentUserInfo);
                // Unlike TreeList, this management view has no module check and passes no
                // selections, disabled nodes or template filtering to the converter.
                ViewBag.treeList = ConvertDataTableToJsonTreeData(
                    dt, new DataTableToJsonTreeOption
                    {
                        RootNodeParentValue = ViewBag.rootValue,
                        ParentFieldName = "ParentID",
                        ValueFieldName = "TypeID",
                        TextFieldName = "Name",
                        IsExpendFirstLevel = true,
                        IsExpendSecondLevel = true,
                        IsExpendThirdLevel = true,
                        IsExpendFourthLevel = true,
                        IsExpendFifthLevel = true
                    });

                return View();
            }
            catch (Exception e)
            {
                return this.RedirectToErrorPage(e.Message);
            }
        }

        [HttpPost, CrmHandleError]
        public ActionResult GetChildren(TreeType type, string typeId, int coTempletId = 1)
        {
            try
            {
                TreeCommonManager tcmbll = new TreeCommonManager(type);
                // The result of GetChildrenWithTotalCount for typeId under the given template is
                // serialized as JSON.
                return CrmJson(tcmbll.GetChildrenWithTotalCount(typeId, coTempletId));
            }
            catch (Exception e)
            {
                return this.CrmJson(e);
            }
        }

        [HttpGet]
        public ActionResult TreeDefaultOperation(int? id, TreeType type)
        {
            try
            {
                ViewBag.treeType = (int)type;
                return View();
            }
            catch (Exception e)
            {
                return this.RedirectToErrorPage(e.Message);
            }
        }

        [HttpPost, CrmHandleError]
        public ActionResult TreeDefaultOperation(TreeNodeInfo node)
        {
            try
            {
                // The posted node carries its own Type, and that Type decides which tree the
                // manager works on.
                TreeCommonManager tcmbll = new TreeCommonManager(node.Type);
                // An ID above zero updates an existing node. Zero or a negative ID appends a new
                // node.
                if (node.ID > 0)
                {
                    tcmbll.ModifyNode(node);
                }
                else
                {
                    tcmbll.AppendNode(node);
                }
                return CrmJson("OK");
            }
            catch (Exception e)
            {
                return this.CrmJson(e);
            }
        }

        [HttpGet]
        public ActionResult TreeOperation(TreeType type, int? nodeId, string parentId, int templateId = 1)
        {
            try
            {
                TreeNodeInfo node;
                // With no nodeId, the view gets a blank node with ID 0 under parentId and the
                // page's template. Posting that node back with ID 0 makes the POST overload append
                // it.
                if (!nodeId.HasValue)
                {
                    node = new TreeNodeInfo() { ID = 0, Type = type, ParentID = parentId, UseTemplateID = templateId };
                }
                else
                {
                    TreeTypeInfo typeInfo = TreeCommonManager.GetTreeTypeInfo(this.CurrentUserInfo, type, templateId);
                    // The type info is resolved with templateId, so an existing node is always
                    // read within the template context the page asked for.
                    node = new TreeCommonManager(type).GetNode(typeInfo, nodeId.Value);

                    //节点的模板为null时，说明是基础档案数据；此时，模板为页面传进来的templateId
                    if (!node.UseTemplateID.HasValue)
                    {
                        node.UseTemplateID = templateId;
                    }

                    //通过leaderId获取姓名
                    if (!string.IsNullOrWhiteSpace(node.LeaderTypeID))
                    {
                        // The leader is stored only as a TypeID, so the name is looked up here so
                        // that it can be displayed.
                        EmployeeInfo leaderInfo = new EmployeeManager().GetEmployeeInfoByTypeId(node.LeaderTypeID);
                        node.LeaderName = leaderInfo.Name;
                    }
                }
                return View(node);
            }
            catch (Exception e)
            {
                return this.RedirectToErrorPage(e.Message);
            }
        }

        [HttpPost, CrmHandleError]
        public ActionResult TreeOperation(TreeNodeInfo node)
        {
            try
            {
                // This follows the same ID rule as TreeDefaultOperation: a positive ID modifies
                // the node, anything else appends it.
                TreeCommonManager tcmbll = new TreeCommonManager(node.Type);
                if (node.ID > 0)
                {
                    tcmbll.ModifyNode(node);
                }
                else
                {
                    tcmbll.AppendNode(node);
                }

                return CrmJson("OK");
            }
            catch (Exception e)
            {
                return this.CrmJson(e);
            }
        }

        [HttpPost, CrmHandleError]
        public ActionResult Remove(string idsString, TreeType type, int templateId = 1)
        {
            try
            {
                string[] idsArray = idsString.Split(',');
                // Convert.ToInt32 throws on any empty or non-numeric entry. For example, "3,,4" or
                // a trailing comma raises a FormatException, and a null idsString throws before
                // this point. In every such case the exception is returned as JSON and no node is
                // removed, unlike RemoveComment2, which skips bad entries.
                int[] idArray = idsArray.Select(id => Convert.ToInt32(id)).ToArray<int>();

                TreeCommonManager tcmbll = new TreeCommonManager(type);
                tcmbll.RemoveNodes(idArray, templateId);
                return CrmJson("OK");
            }
            catch (Exception e)
            {
                return this.CrmJson(e);
            }
        }

        [HttpPost, CrmHandleError]
        public ActionResult TreeNodeMove(string orderSetting, TreeType type, int templateId)
        {
            try
            {
                TreeTypeInfo typeInfo = TreeCommonManager.GetTreeTypeInfo(this.CurrentUserInfo, type, templateId);
                TreeCommonManager tcmbll = new TreeCommonManager(type);
                // orderSetting is passed through unchanged, and ModifyOrderSetting interprets it
                // against the resolved type info.
                tcmbll.ModifyOrderSetting(orderSetting, typeInfo);
                return CrmJson("OK");
            }
            catch (Exception e)
            {
                return this.CrmJson(e);
            }
        }

        [HttpPost, CrmHandleError]
        public ActionResult IsCategoryHasObj(TreeType type, string treeIds)
        {
            try
            {
                TreeCommonManagerDAL tcmd = new TreeCommonManagerDAL();
                // Trailing commas are trimmed before the query, so "4,9," is passed as "4,9". A
                // null treeIds throws and is returned as an error JSON.
                return CrmJson(tcmd.IsCategoryHasObj(type, treeIds.TrimEnd(',')));
            }
            catch (Exception e)
            {
                return this.CrmJson(e);
            }
        }
        #endregion
    }
}
