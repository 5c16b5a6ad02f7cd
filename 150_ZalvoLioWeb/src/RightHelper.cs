/*
 * Builds HTML fragments for detail-page buttons and a workflow permission tree, and provides
 * boolean checks for delete, edit, add and SMS rights. The tree builder loads the workflow data
 * set once and selects the top-level rows whose parent id is "000". A recursive row method renders
 * each row into one shared StringBuilder against the user's permission model, and category rows
 * recurse into their children at the next level. The permission checks test OperationRightType
 * flags with bitwise AND, so a combined value grants every right whose bit it contains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using ZalvoLio.DAL;
using System.Data;
using ZalvoLio.Model;
namespace ZalvoLio.Web
{
    /// <summary>
    /// 权限相关的帮助方法
    /// </summary>
    public static class RightHelper
    {
        /// <summary>
        /// 输出详细页按钮，带图标
        /// </summary>
        /// <param name="id">按钮id，当 <paramref name="enabled"/>为false时，id无效</param>
        /// <param name="text">按钮文字</param>
        /// <param name="iconCls">按钮图标class</param>
        /// <param name="enabled">按钮是否可用</param>
        /// <param name="onclick">当 <paramref name="enabled"/>为false时，onclick无效</param>
        /// <returns></returns>
        public static string OutputDetailsButtonWithIcon(string id, string text, string iconCls,bool enabled=false,string onclick="")
        {
            // A non-blank class gets a leading space so it can follow the base class name; for
            // example " icon-save " becomes " icon-save", giving class="details-topfunc-a
            // icon-save".
            if (String.IsNullOrWhiteSpace(iconCls))
            {
                iconCls = "";
            }
            else
            {
                iconCls = " " + iconCls.Trim();
            }
            // When enabled is false, id and onclick are ignored and the link does nothing; enabled
            // defaults to false, so callers must pass true to get a working button.
            if (!enabled)
            {
                return "<a class=\"details-topfunc-a-disabled" + iconCls + "\" href=\"javascript:void(0)\">" + text + "</a>";
                
            }
            // A blank id produces no id attribute at all rather than an empty one.
            if (String.IsNullOrWhiteSpace(id))
                id = "";
            else
                id = "id=\"" + id + "\"";
            // onclick is treated as a function name and called with no arguments, so "save" yields
            // href="javascript:save()"; a blank onclick yields void(0).
            return "<a class=\"details-topfunc-a"+iconCls+"\" "+id+ " href=\"javascript:"+(String.IsNullOrWhiteSpace(onclick) ? "void(0)":(onclick+"()"))+"\">" + text + "</a>";
        }
        /// <summary>
        /// 输出详细页按钮，不带图标
        /// </summary>
        /// <param name="id">按钮id，当 <paramref name="disable"/>为false时，id无效</param>
        /// <param name="text">按钮文字</param>
        /// <param name="disable">为false时按钮不可用</param>
        /// <param name="onclick">当 <paramref name="disable"/>为false时，onclick无效</param>
        /// <returns></returns>
        public static string OutputDetailsButtonWithoutIcon(string id, string text, bool disable = false, string onclick = "")
        {
            // The test is on disable being false: with the default value the method returns the
            // inert link with class disabled, and only disable=true yields a link carrying id and
            // onclick.
            if (!disable)
            {
                return "<a class=\"disabled\" href=\"javascript:void(0)\">" + text + "</a>";

            }
            if (String.IsNullOrWhiteSpace(id))
                id = "";
            else
                id = "id=\"" + id + "\"";

            return "<a " + id + " href=\"javascript:" + (String.IsNullOrWhiteSpace(onclick) ? "void(0)" : (onclick + "()")) + "\">" + text + "</a>";
        }
        /// <summary>
        /// 构建工作流权限配置树
        /// </summary>
        /// <param name="contrlId">生成的html table元素的id值</param>
        /// <param name="model">用户权限模型</param>
        /// <returns></returns>
        public static string BuildWorkFlowRightConfigTree(string contrlId,UserGroupRightConfigInfo model)
        {
            // An empty or null result yields the empty-list div instead of a table; otherwise rows
            // come from table 0 and, below the top level, also from table 1 of this data set.
            DataSet wfDs=new RightManageDAL().SelectWorkFllowStyles();//查询所有工作流
            if(wfDs!=null && wfDs.Tables[0].Rows.Count>0)
            {
                StringBuilder buf=new StringBuilder(1024);
                buf.AppendLine("<table cellpadding=\"0\" cellspacing=\"0\" class=\"tableTree\" id=\""+contrlId+"\">");
                // Rendering starts at level 0 with the rows whose ParentTypeID is "000", and
                // deeper levels are appended by recursion into the same buffer.
                BuildWorkFlowRightConfigTree_Row( BuildWorkFlowRightConfigTree_SelectDs("000",wfDs), wfDs,ref buf,0 ,model);//构建第一层
                buf.AppendLine("</table>");
                return buf.ToString();
            }
            return "<div class=\"emptyList\">还没有工作流</div>";
        }
        /// <summary>
        /// 选取 父类型id为 <paramref name="parentTypeId"/> 的行集合
        /// </summary>
        /// <param name="parentTypeId">父类型id，若为000，则为取顶级类型</param>
        /// <param name="ds">数据集</param>
        /// <returns></returns>
        private static DataRow[] BuildWorkFlowRightConfigTree_SelectDs(string parentTypeId, DataSet ds)
        {
            // Top-level rows come only from table 0, while child rows combine the matches from
            // table 0 followed by those from table 1, so table 0 children render first.
            if (parentTypeId == "000")
            {
                return ds.Tables[0].Select("ParentTypeID='000'");
            }
            else
            {
                List<DataRow> rowlist = ds.Tables[0].Select("ParentTypeID='" + parentTypeId + "'").ToList();
                rowlist.AddRange(ds.Tables[1].Select("ParentTypeID='" + parentTypeId + "'"));
                return rowlist.ToArray();   
            }
        }

        /// <summary>
        /// Renders one table row per DataRow. Each row has a name cell indented through the
        /// tableTreeNode{level} class, a view-range radio group, and Add and ViewForm checkboxes;
        /// the method then recurses for category rows.
        /// </summary>
        private static void BuildWorkFlowRightConfigTree_Row(DataRow[] rows, DataSet ds, ref StringBuilder buf, int level, UserGroupRightConfigInfo model)
        {
            foreach (DataRow row in rows)
            {
                bool isStyle = Convert.ToBoolean(row["IsCategory"]);
                // The IsCategory text is prefixed so that a category and a flow sharing a
                // TopFlowID get distinct ids; for example, IsCategory True with TopFlowID 12 gives
                // key True12.
                string keyID=row["IsCategory"].ToString()+row["TopFlowID"].ToString();//key防止topflowid和styleid一样
                buf.AppendLine("<tr IsCategory=\"" + row["IsCategory"] + "\" TypeID=\"" + row["TypeID"] + "\">");
                buf.AppendFormat("<td><span class=\"tableTreeNode tableTreeNode{0} {1}\" value=\"{2}\" IsCategory=\"{3}\" >{4}</span></td>",
                    level, isStyle ? "icon_category" : "icon_node", row["TopFlowID"],row["IsCategory"], HttpUtility.HtmlEncode(Convert.ToString(row["Name"])));
                buf.Append("<td class=\"tableTreeSplitTd\">&nbsp;</td>");
                buf.Append("<td>");

                // viewRange holds the checked marker for five radios: index 0 is the hidden
                // default, and 1 to 4 are DisplayNone, ViewOwner, ViewDepartment and ViewAll.
                // viewRangeValue stays -1 when no setting matches.
                bool isChecked = false;
                string[] viewRange ={ "", "", "", "", "" };
                int viewRangeValue = -1;
                bool add =false;
				bool viewform=false;

                // The first setting matching both the category flag and the id wins; later
                // duplicates are ignored because of the break.
                foreach (WorkFlowRightInfo rightSetting in model.WorkFlowRightSetting)
                {
                    if (rightSetting.IsStyle == isStyle && rightSetting.WorkFlowID == Convert.ToInt32(row["TopFlowID"]))
                    {
                        // This numeric value later gates the Add and ViewForm checkboxes, which
                        // are enabled only when it is above 0.
                        viewRangeValue = (int)rightSetting.ViewRange.Value;
						// Add is checked when OperLimit has the Add flag, alone or among
						// several.
						add =(rightSetting.OperLimit.Value & OperationRightType.Add)==OperationRightType.Add;
						// A null ViewForm counts as false.
						viewform=rightSetting.ViewForm.GetValueOrDefault()==true;
                        // A value outside these four cases leaves all visible radios unchecked,
                        // while isChecked still becomes true.
                        switch (rightSetting.ViewRange.Value)
                        {
                            case ViewRightType.DisplayNone:
                                viewRange[1] = " checked ";
                                break;
                            case ViewRightType.ViewOwner:
                                viewRange[2] = " checked ";
                                break;
                            case ViewRightType.ViewDepartment:
                                viewRange[3] = " checked ";
                                break;
                            case ViewRightType.ViewAll:
                                viewRange[4] = " checked ";
                                break;
                        }
                        isChecked = true;
                        break;
                    }
                }
                // With no matching setting only the hidden -1 radio is checked, so the group still
                // holds a checked value while no visible option appears selected.
                if (!isChecked)
                {
                    viewRange[0] = " checked ";
                }

                buf.AppendLine("<input type=\"radio\" class=\"input wfitem\"  id=\"wfview_-1_" + keyID + "\" name=\"wfview_" + keyID + "\" lang=\"wfview_-1_" +
                    row["ParentTypeID"] + "\" value=\"-1\" style=\"display:none\" " + viewRange[0] + "/>");//为了取默认权限

                // All five radios share the name wfview_{key} and so form one group; lang carries
                // the parent type id instead of the key, so siblings under one parent share the
                // same lang values.
                buf.AppendLine("<input type=\"radio\" class=\"input wfitem\"  id=\"wfview_0_" + keyID + "\" name=\"wfview_" + keyID + "\" lang=\"wfview_0_" +
                    row["ParentTypeID"] + "\" value=\"0\" " + viewRange[1] + "/><label class=\"input\" for=\"wfview_0_" + keyID + "\">不允许</label>&nbsp;");
                buf.AppendLine("<input type=\"radio\" class=\"input wfitem\"  id=\"wfview_1_" + keyID + "\" name=\"wfview_" + keyID + "\" lang=\"wfview_1_" +
                    row["ParentTypeID"] + "\" value=\"1\" " + viewRange[2] + "/><label class=\"input\" for=\"wfview_1_" + keyID + "\">查看自建</label>&nbsp;");
                buf.AppendLine("<input type=\"radio\" class=\"input wfitem\"  id=\"wfview_2_" + keyID + "\" name=\"wfview_" + keyID + "\" lang=\"wfview_2_" +
                    row["ParentTypeID"] + "\" value=\"2\" " + viewRange[3] + "/><label class=\"input\" for=\"wfview_2_" + keyID + "\">查看部门</label>&nbsp;");
                // The radios post the literal values -1, 0, 1, 2 and 4, and each id and lang
                // embeds the same value.
                buf.AppendLine("<input type=\"radio\" class=\"input wfitem\"  id=\"wfview_4_" + keyID + "\" name=\"wfview_" + keyID + "\" lang=\"wfview_4_" +
                    row["ParentTypeID"] + "\" value=\"4\" " + viewRange[4] + "/><label class=\"input\" for=\"wfview_4_" + keyID + "\">查看所有</label>&nbsp;");
                buf.Append("</td>");
                buf.Append("<td class=\"tableTreeSplitTd\">&nbsp;</td>");
                // Add is disabled unless viewRangeValue is positive, and is checked only when it
                // is positive and the Add flag is set; for example, an unmatched row (-1) gets a
                // disabled, unchecked box.
                buf.Append("<td><input type=\"checkbox\" class=\"input\" id=\"wf_add_"+keyID+"\" lang=\"wf_add_"+row["ParentTypeID"]+"\" " + (viewRangeValue>0?"":"disabled")+" "+(viewRangeValue > 0 && add!= false?"checked":"")+" /><label for=\"wf_add_" + keyID + "\">新增</label></td>");
                buf.Append("<td class=\"tableTreeSplitTd\">&nbsp;</td>");
                // The ViewForm checkbox follows the same rule as Add, using the ViewForm setting
                // instead of the Add flag.
                buf.Append("<td><input type=\"checkbox\" class=\"input\" id=\"wf_viewform_" + keyID + "\" lang=\"wf_viewform_" + row["ParentTypeID"] + "\" " + (viewRangeValue > 0 ?"": "disabled") + " " + (viewRangeValue > 0 && viewform != false ? "checked" : "") + " /><label for=\"wf_viewform_" + keyID + "\">查看表单</label></td>");   
                buf.AppendLine("</tr>");
                // Only category rows recurse, looking up their children by this row's TypeID one
                // level deeper; flow rows are leaves.
                if (isStyle)
                {//类型了，递归构建
                    BuildWorkFlowRightConfigTree_Row(BuildWorkFlowRightConfigTree_SelectDs(row["TypeID"].ToString(),ds), ds, ref buf, level + 1, model);
                }
            }
        }
        /// <summary>
        /// The SMS config must be enabled first; after that, admins always pass and other users
        /// need the SMS_Send special right to equal AllRight.
        /// </summary>
        public static bool SmsEnable()
        {
            if (!BLL.ConfigBuilder.Create<SmsConfigInfo>(true).SmsEnabled)
                return false;
            if (UserHelper.CurrentUser.IsAdmin)
                return true;
            return new BLL.RightManager().GetSpecialRight(RightModuleSpecialType.SMS_Send) == SpecialRightType.AllRight;
        }
        /// <summary>
        /// 是否有删除权限
        /// </summary>
        public static bool hasDelRight(OperationRightType re, string curEmployeeTypeid, string creatorTypeID)
        {
            // Admins bypass the flag check only in this overload; the RightModuleOpType overload
            // below has no admin shortcut.
            if (UserHelper.CurrentUser.IsAdmin)
                return true;
            // DeleteAll grants deletion of any record, while DeleteOwn grants it only when the
            // current employee's type id equals the creator's by exact string comparison, so "E01"
            // against "e01" fails.
            if ((re & OperationRightType.DeleteAll) == OperationRightType.DeleteAll
                || ((re & OperationRightType.DeleteOwn) == OperationRightType.DeleteOwn && curEmployeeTypeid == creatorTypeID))
                return true;
            return false;
        }
        /// <summary>
        /// 是否有删除权限
        /// </summary>
        public static bool hasDelRight(RightModuleOpType rm, string style, string curEmployeeTypeid, string creatorTypeID)
        {
            // The rights are fetched for the module and style, then checked with the same flag
            // rules as the overload above.
            OperationRightType re = new BLL.RightManager().GetOperationRight(rm, style);
            if ((re & OperationRightType.DeleteAll) == OperationRightType.DeleteAll
                || ((re & OperationRightType.DeleteOwn) == OperationRightType.DeleteOwn && curEmployeeTypeid == creatorTypeID))
                return true;
            return false;
        }
        /// <summary>
        /// 是否有编辑权限
        /// </summary>
        public static bool hasEditRight(OperationRightType re, string curEmployeeTypeid, string creatorTypeID)
        {
            // This applies the same own/all rule as deletion, using EditOwn and EditAll, and has
            // no admin shortcut.
            if ((re & OperationRightType.EditAll) == OperationRightType.EditAll
                || ((re & OperationRightType.EditOwn) == OperationRightType.EditOwn && curEmployeeTypeid == creatorTypeID))
                return true;
            return false;
        }
        /// <summary>
        /// 是否有新增权限
        /// </summary>
        public static bool hasAddRight(OperationRightType re)
        {
            // Returns true when the Add bit is among the flags, whatever other bits are set.
            if ((re & OperationRightType.Add) == OperationRightType.Add)
                return true;
            return false;
        }
    }
}
