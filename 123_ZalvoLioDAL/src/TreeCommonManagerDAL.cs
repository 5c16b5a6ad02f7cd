/*
 * Reads and writes the nodes of several hierarchical tables, where a TreeTypeInfo supplies the
 * table name, the parent column, optional template and extra columns, and an extra filter. The
 * readers format those names into SQL templates and bind the caller's type IDs and parent IDs as
 * parameters. Inserts, updates and deletes go through stored procedures, and sort order is saved
 * as a batch of UPDATE statements. Every public method uses the same handler: CrmCustomException
 * passes through, while database and other exceptions are logged with a localized prefix and
 * rethrown as ProgramException carrying only the message. Comma-separated ID lists are split, each
 * piece is passed through UnquoteId, and each is bound as a numbered parameter.
 */
using ZalvoLio.Model;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using System;
using System.Data;
using System.Data.Common;
using System.Text;

namespace ZalvoLio.DAL
{
    /// <summary>
    /// Declares no fields, so each method builds and runs its own command and keeps nothing between
    /// calls.
    /// </summary>
    public class TreeCommonManagerDAL : CrmDalBase
    {
        public TreeCommonManagerDAL() { }

        #region 获取树结构

        /// <summary>
        /// Returns the first row whose numeric ID equals id, or null when nothing matches.
        /// </summary>
        public DataRow SelectNode(TreeTypeInfo typeInfo, int id)
        {
            try
            {
                // The placeholders are {0} for the parent column aliased as ParentID, {1} for the
                // template column plus a comma when one is set, {2} for the joined extra columns
                // plus a comma, {6} for leaderTypeID on CRM_Department only, and {5} for SqlWhere
                // prefixed with AND. Each optional part carries its own trailing comma, so the
                // list ends cleanly at SortOrder. For example, with parent column PID, extras A
                // and B, table T and id 5, the text is "select [ID],[Name],[TypeID],PID as
                // [ParentID],A,B,[SortOrder] from dbo.T where ID=5 ".
                string strSql = string.Format("select [ID],[Name],[TypeID],{0} as [ParentID],{1}{2}{6}[SortOrder] from dbo.{3} where ID={4} {5}", typeInfo.ParentIDName, string.IsNullOrWhiteSpace(typeInfo.UsetempletColumnName) ? string.Empty : typeInfo.UsetempletColumnName + ",", (typeInfo.OtherColumnNames != null) && (typeInfo.OtherColumnNames.Length > 0) ? string.Join(",", typeInfo.OtherColumnNames) + "," : string.Empty, typeInfo.TableName, id, string.IsNullOrWhiteSpace(typeInfo.SqlWhere) ? string.Empty : "AND " + typeInfo.SqlWhere, (typeInfo.TableName=="CRM_Department")?"leaderTypeID,":"");
                // Only the first result set is read.
                DataTable dt = DbInstance.ExecuteDataSet(CommandType.Text, strSql).Tables[0];
                if (dt.Rows.Count > 0)
                {
                    return dt.Rows[0];
                }
                else
                {
                    return null;
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex) { Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex)); throw new ProgramException(ex.Message); }
            catch (Exception ex) { Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex)); throw new ProgramException(ex.Message); }
        }
        public DataRow SelectNode(TreeTypeInfo typeInfo, string typeId)
        {
            try
            {
                string strSql = string.Format("select [ID],[Name],[TypeID],{0} as [ParentID],{1}{2}[SortOrder] from dbo.{3} where TypeID=@typeid {4}", typeInfo.ParentIDName, string.IsNullOrWhiteSpace(typeInfo.UsetempletColumnName) ? string.Empty : typeInfo.UsetempletColumnName + ",", (typeInfo.OtherColumnNames != null) && (typeInfo.OtherColumnNames.Length > 0) ? string.Join(",", typeInfo.OtherColumnNames) + "," : string.Empty, typeInfo.TableName, string.IsNullOrWhiteSpace(typeInfo.SqlWhere) ? string.Empty : "AND " + typeInfo.SqlWhere);
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(cmd, "@typeid", DbType.String, typeId);
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    if (dt.Rows.Count > 0)
                    {
                        return dt.Rows[0];
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex) { Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex)); throw new ProgramException(ex.Message); }
            catch (Exception ex) { Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex)); throw new ProgramException(ex.Message); }
        }
        /// <summary>
        /// Three tree types return a per-user result from a stored procedure, called with the
        /// current user's TypeID, and skip the empty check. Every other type reads the whole table
        /// ordered by SortOrder and throws BusinessException with NO_TreeNode when the table holds
        /// no matching rows.
        /// </summary>
        public DataTable SelectList(TreeTypeInfo typeInfo, LoginUserInfo curUserInfo)
        {
            try
            {
                if (typeInfo.Type == TreeType.InterunitStyle)
                {
                    return DbInstance.ExecuteDataSet("spCRM_GetUserInterunitStyleFormenu", curUserInfo.TypeID).Tables[0];
                }

                if (typeInfo.Type == TreeType.SaleTaskCategory)
                {
                    return DbInstance.ExecuteDataSet("spCRM_GetUserSalesTaskStyleFormenu", curUserInfo.TypeID).Tables[0];
                }
                if (typeInfo.Type == TreeType.ServiceCategory)
                {
                    return DbInstance.ExecuteDataSet("spCRM_GetUserServiceManageStyleFormenu", curUserInfo.TypeID).Tables[0];
                }

                // The template is only formatted at the end, after the WHERE and ORDER BY text is
                // appended. SqlWhere therefore passes through string.Format too, and any brace in
                // it is read as a format item.
                string strSql = "select [ID],[Name],[TypeID],{1} as [ParentID],{2}[SortOrder] from dbo.{0}";
                if (typeInfo.TableName == "CRM_Department")
                {
                    // For departments, a left join to employees adds LeaderName, which is null
                    // when leaderTypeID matches no employee. Extra columns are not added on this
                    // path.
                    strSql = "select [ID],[Name],[TypeID],{1} as [ParentID],{2} [SortOrder],leaderTypeID,LeaderName from dbo.{0} a left join (select typeId as employeeTypeID,name as LeaderName From crm_Employee) as  b on a.leaderTypeID=b.employeeTypeID";
                }
                // A null or empty SqlWhere skips the WHERE clause, as the other readers skip it.
                if (!string.IsNullOrWhiteSpace(typeInfo.SqlWhere))
                {
                    strSql += string.Format(" where {0}", typeInfo.SqlWhere);
                }
                strSql += " order by SortOrder";
                // Example: table CRM_X, parent column ParentTypeID, no template and SqlWhere
                // "Flag=1" give "select [ID],[Name],[TypeID],ParentTypeID as
                // [ParentID],[SortOrder] from dbo.CRM_X where Flag=1 order by SortOrder".
                strSql = string.Format(strSql, typeInfo.TableName, typeInfo.ParentIDName, string.IsNullOrWhiteSpace(typeInfo.UsetempletColumnName) ? string.Empty : typeInfo.UsetempletColumnName + ",");

                DataTable dt = DbInstance.ExecuteDataSet(CommandType.Text, strSql).Tables[0];
                // An empty table result is treated as an error here, whereas SelectChildren
                // returns the empty table.
                if (dt.Rows.Count == 0)
                {
                    throw new BusinessException(TreeManage.NO_TreeNode);
                }
                return dt;
            }
            catch (CrmCustomException ex) { throw ex; }
            catch (DbException ex) { Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex)); throw new ProgramException(ex.Message); }
            catch (Exception ex) { Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex)); throw new ProgramException(ex.Message); }
        }

        /// <summary>
        /// 获取指定节点的子节点
        /// </summary>
        /// <param name="typeInfo"></param>
        /// <param name="parentId"></param>
        public DataTable SelectChildren(TreeTypeInfo typeInfo, string parentId)
        {
            // Returns the rows whose parent column equals parentId, bound as @parentid, ordered by
            // SortOrder, or an empty table when there are none. Template and extra columns are
            // added only by the per-table variants below.
            try
            {
                string strSql = "select [ID],[Name],[TypeID],{1} as [ParentID],[SortOrder] from dbo.{0} where {1}=@parentid";
                if (typeInfo.TableName == "CRM_Department")
                {
                    // A department name is shown with its leader in brackets when a leader row is
                    // found. For example, "Sales" led by "Lead" becomes "Sales[Lead]"; without a
                    // leader it stays "Sales".
                    strSql = "select [ID],case  when  leaderName is null then [name] else [Name]+ '['+ISNULL(LeaderName,'')+']' end as [Name],[TypeID],{1} as [ParentID], [SortOrder],leaderTypeID,LeaderName from dbo.{0} a left join (select typeId as employeeTypeID,name as LeaderName From crm_Employee) as  b on a.leaderTypeID=b.employeeTypeID where {1}=@parentid";
                }
                else if(typeInfo.TableName== "CRM_InterunitStyle")
                {
                    // Both sides of the join are aliased, so the parent column is qualified with
                    // a. UseTemplateName is '' when UsetempletID matches no template.
                    strSql= "select a.[ID],a.[Name],a.[TypeID],a.{1} as [ParentID],a.[SortOrder],UseTemplateName=isnull(b.TempletName,'') from dbo.{0} a left join (select TempletID,TempletName from CRM_InterunitTemplet) b on a.UsetempletID=b.TempletID where a.{1}=@parentid";
                }
                //树结构的扩展验证
                if (!string.IsNullOrWhiteSpace(typeInfo.SqlWhere))
                {
                    // SqlWhere is appended after the parent filter without a table alias, and it
                    // also passes through the string.Format call below.
                    strSql += string.Format(" and {0}", typeInfo.SqlWhere);
                }
                strSql += " order by SortOrder";
                // {1} appears twice, once as the ParentID alias source and once in the filter, and
                // both are filled from ParentIDName.
                strSql = string.Format(strSql, typeInfo.TableName, typeInfo.ParentIDName);
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(cmd, "@parentid", DbType.String, parentId);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex) { Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex)); throw new ProgramException(ex.Message); }
            catch (Exception ex) { Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex)); throw new ProgramException(ex.Message); }
        }
        /// <summary>
        /// 获取指定节点的子节点个数
        /// </summary>
        /// <param name="typeInfo"></param>
        /// <param name="parentId"></param>
        public int SelectChildrenAmount(TreeTypeInfo typeInfo, string parentId)
        {
            // Counts the direct children by parent column but never applies SqlWhere, so the count
            // can exceed the rows SelectChildren returns when a filter is set. COUNT always yields
            // one row, so no children gives 0. The department variant only adds an alias and
            // counts the same rows.
            try
            {
                string strSql = "select COUNT(ID) from dbo.{0} where {1}=@parentid";
                if (typeInfo.TableName == "CRM_Department")
                {
                    strSql = "select COUNT(ID) from dbo.{0} a where {1}=@parentid";
                }
                strSql = string.Format(strSql, typeInfo.TableName, typeInfo.ParentIDName);
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(cmd, "@parentid", DbType.String, parentId);
                    return Convert.ToInt32(DbInstance.ExecuteScalar(cmd));
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex) { Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex)); throw new ProgramException(ex.Message); }
            catch (Exception ex) { Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex)); throw new ProgramException(ex.Message); }
        }
        #endregion 获取树结构

        #region 获取节点名称
        /// <summary>
        /// 获取节点名称
        /// </summary>
        /// <param name="typeInfo"></param>
        /// <param name="typeid"></param>
        public string SelectNodeName(TreeTypeInfo typeInfo, string typeid)
        {
            // Looks up a Name by TypeID and returns the first match, or "" when there is no row.
            // SqlWhere is applied except for crm_department, and that comparison ignores case
            // through ToLower.
            try
            {
                string strSql = "";
                strSql = string.Format("select [Name] from dbo.{0}", typeInfo.TableName);
                strSql += " where TypeID=@typeid";
                if (typeInfo.TableName.ToLower() != "crm_department" && !string.IsNullOrWhiteSpace(typeInfo.SqlWhere))
                {
                    strSql += string.Format(" and {0}", typeInfo.SqlWhere);
                }
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(cmd, "typeid", DbType.String, typeid);
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    if (dt.Rows.Count > 0)
                    {
                        // A NULL name comes back as "", because DBNull converts to an empty
                        // string.
                        return dt.Rows[0]["Name"].ToString();
                    }
                }
                return "";
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex) { Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex)); throw new ProgramException(ex.Message); }
            catch (Exception ex) { Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex)); throw new ProgramException(ex.Message); }
        }
        #endregion

        #region 节点操作: 添加、编辑、删除
        /// <summary>
        /// Adds a node through spCRM_ExpanTreeAddForMain under ParentID, passing the current user's
        /// department TypeID. The new node's TypeID comes back through typeId, and the method
        /// returns the procedure's RETURN value.
        /// </summary>
        public int InsertTreeNode(TreeNodeInfo node, out string typeId)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ExpanTreeAddForMain"))
                {
                    DbInstance.AddInParameter(cmd, "@TreeType", DbType.Int16, node.Type);
                    DbInstance.AddInParameter(cmd, "@ParentID", DbType.String, node.ParentID);
                    DbInstance.AddInParameter(cmd, "@Name", DbType.String, node.Name);
                    DbInstance.AddInParameter(cmd, "@TemplateID", DbType.Int32, node.UseTemplateID);
                    // A null IsAudit is sent as false.
                    DbInstance.AddInParameter(cmd, "@IsAudit", DbType.Boolean, node.IsAudit.HasValue ? node.IsAudit : false); //植入审核参数
                    DbInstance.AddInParameter(cmd, "@DepartmentTypeID", DbType.String, CurrentUserInfo.DepartmentTypeId); //植入TypeID

                    // Output parameters are only filled after execution, so they are read after
                    // ExecuteNonQuery.
                    DbInstance.AddOutParameter(cmd, "@TypeID", DbType.String, 60);
                    DbInstance.AddParameter(cmd, "@ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Current, null);

                    DbInstance.ExecuteNonQuery(cmd);
                    typeId = DbInstance.GetParameterValue(cmd, "@TypeID").ToString();
                    return Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@ReturnValue"));
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex) { Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex)); throw new ProgramException(ex.Message); }
            catch (Exception ex) { Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex)); throw new ProgramException(ex.Message); }
        }

        /// <summary>
        /// Identifies the node by its integer ID, not its TypeID. It sends the name, template and
        /// audit flag but no parent, so a node cannot be moved here, and it returns the procedure's
        /// RETURN value.
        /// </summary>
        public int UpdateTreeNode(TreeNodeInfo node)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_UpdateTreeNode"))
                {
                    DbInstance.AddInParameter(cmd, "@TreeType", DbType.Int16, node.Type);
                    DbInstance.AddInParameter(cmd, "@ID", DbType.Int32, node.ID);
                    DbInstance.AddInParameter(cmd, "@Name", DbType.String, node.Name);
                    DbInstance.AddInParameter(cmd, "@TemplateID", DbType.Int32, node.UseTemplateID);
                    DbInstance.AddInParameter(cmd, "@IsAudit", DbType.Boolean, node.IsAudit.HasValue ? node.IsAudit : false); //植入审核参数
                    DbInstance.AddParameter(cmd, "@ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Current, null);
                    DbInstance.ExecuteNonQuery(cmd);
                    return Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@ReturnValue"));
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex) { Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex)); throw new ProgramException(ex.Message); }
            catch (Exception ex) { Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex)); throw new ProgramException(ex.Message); }
        }

        /// <summary>
        /// orderSetting holds comma-separated "id:order" pairs. For example, "12:1,15:2" on table T
        /// becomes "UPDATE T SET SortOrder=1 Where ID=12;UPDATE T SET SortOrder=2 Where ID=15;",
        /// which is sent as one batch.
        /// </summary>
        public void UpdateOrderSetting(string orderSetting, TreeTypeInfo typeInfo)
        {
            try
            {
                StringBuilder sqlOrder = new StringBuilder(512);
                foreach (string order in orderSetting.Split(','))
                {
                    string[] temp = order.Split(':');
                    // A missing or non-numeric part throws while the batch is still being built,
                    // so nothing runs. An empty orderSetting splits into one "" piece, which has
                    // no second part and ends in ProgramException.
                    sqlOrder.AppendFormat("UPDATE {0} SET SortOrder={1} Where ID={2};", typeInfo.TableName, Convert.ToInt32(temp[1]), Convert.ToInt32(temp[0]));
                }
                DbInstance.ExecuteNonQuery(CommandType.Text, sqlOrder.ToString());
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex) { Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex)); throw new ProgramException(ex.Message); }
            catch (Exception ex) { Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex)); throw new ProgramException(ex.Message); }
        }

        /// <summary>
        /// 删除树节点
        /// </summary>
        public void DeleteNodes(int[] ids, TreeTypeInfo typeInfo,int templateId)
        {
            // Packs the IDs into XML and hands the table, parent column, tree type and template id
            // to spCRM_DeleteTreeNodes. For example, ids 3 and 7 give "<Nodes><Node ID="3"/><Node
            // ID="7"/></Nodes>", and an empty array gives "<Nodes></Nodes>".
            try
            {
                //将多个节点ID转换成一个XML字符串
                StringBuilder strNodes = new StringBuilder(512);
                strNodes.Append("<Nodes>");
                foreach (int id in ids)
                {
                    // The IDs are ints, so the attribute text needs no escaping.
                    strNodes.AppendFormat("<Node ID=\"{0}\"/>", id);
                }
                strNodes.Append("</Nodes>");

                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_DeleteTreeNodes"))
                {
                    DbInstance.AddInParameter(cmd, "@TabName", DbType.String, typeInfo.TableName);
                    DbInstance.AddInParameter(cmd, "@ParentIDFieldName", DbType.String, typeInfo.ParentIDName);
                    DbInstance.AddInParameter(cmd, "@NodeIDXML", DbType.String, strNodes.ToString());
                    DbInstance.AddInParameter(cmd, "@TreeType", DbType.Int32, typeInfo.Type);
                    DbInstance.AddInParameter(cmd, "@templateId", DbType.Int32, templateId);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex) { Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex)); throw new ProgramException(ex.Message); }
            catch (Exception ex) { Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex)); throw new ProgramException(ex.Message); }
        }
        /// <summary>
        /// Asks the scalar function FunCRM_GetTreeRoot for the root, passing the current user's
        /// TypeID and the enum names of the tree type and the right. A NULL result comes back as
        /// DBNull and turns into "".
        /// </summary>
        public string SelectRootId(TreeType type, RightModuleViewType right)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand("SELECT dbo.FunCRM_GetTreeRoot(@EmployeeId,@TreeType,@RightName)"))
                {
                    DbInstance.AddInParameter(cmd, "@EmployeeId", DbType.String, CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(cmd, "@TreeType", DbType.String, type.ToString());
                    DbInstance.AddInParameter(cmd, "@RightName", DbType.String, right.ToString());
                    return DbInstance.ExecuteScalar(cmd).ToString();
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex) { Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex)); throw new ProgramException(ex.Message); }
            catch (Exception ex) { Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex)); throw new ProgramException(ex.Message); }
        }
        /// <summary>
        /// Returns true when any listed category is referenced by objects or, for the
        /// non-department types, has descendants. A descendant is another row whose typeId starts
        /// with the listed id. A blank treeID, or a type outside the switch, returns false without
        /// querying.
        /// </summary>
        public bool IsCategoryHasObj(TreeType type, string treeID)
        {
            try
            {
                string sql = "";
                string sqlPath = "";
                string whereVal = "";
                string[] ids = new string[0];
                if (!string.IsNullOrWhiteSpace(treeID))
                {
                    ids = treeID.Split(',');
                    string[] paramNames = new string[ids.Length];
                    for (int i = 0; i < ids.Length; i++)
                    {
                        // Only these names, @id0, @id1 and so on, are written into the SQL text;
                        // the values are bound later.
                        paramNames[i] = "@id" + i;
                    }
                    switch (type)
                    {
                        case TreeType.Department:
                            // Departments count as used only when an employee belongs to one of
                            // them, and no descendant test is made.
                            sql = string.Format("SELECT 1 FROM CRM_Employee WHERE Department IN ({0})", string.Join(",", paramNames));
                            break;
                        case TreeType.SaleTaskCategory:
                            foreach (string id in paramNames)
                            {
                                // For two ids this builds "Select 1 From CRM_SalesTaskStyle where
                                // typeId <>@id0 and typeId like @id0+'%' union all ...@id1...
                                // union all SELECT 1 FROM CRM_SalesTask WHERE Style IN
                                // (@id0,@id1)". The final SELECT closes the union chain.
                                sqlPath = sqlPath + "Select 1 From CRM_SalesTaskStyle where typeId <>" + id + " and typeId like " + id + "+'%' union all ";
                                whereVal = whereVal + id + ",";
                            }
                            sql = string.Format("SELECT 1 FROM CRM_SalesTask WHERE Style IN ({0})", whereVal.TrimEnd(','));
                            sql = sqlPath + sql;
                            break;
                        case TreeType.ServiceCategory:
                            foreach (string id in paramNames)
                            {
                                sqlPath = sqlPath + "Select 1 From CRM_ServiceManageStyle where typeId <>" + id + " and typeId like " + id + "+'%' union all ";
                                whereVal = whereVal + id + ",";
                            }
                            sql = string.Format("SELECT 1 FROM CRM_ServiceManage WHERE Style IN ({0})", whereVal.TrimEnd(','));
                            sql = sqlPath + sql;
                            break;
                        case TreeType.CommodityStyle:
                            foreach (string id in paramNames)
                            {
                                sqlPath = sqlPath + "Select 1 From CRM_CommodityStyle where typeId <>" + id + " and typeId like " + id + "+'%' union all ";
                                whereVal = whereVal + id + ",";
                            }
                            sql = string.Format("SELECT 1 FROM CRM_Commodity WHERE Style IN ({0})", whereVal.TrimEnd(','));
                            sql = sqlPath + sql;
                            break;
                        case TreeType.InterunitStyle:
                            foreach (string id in paramNames)
                            {
                                sqlPath = sqlPath + "Select 1 From CRM_InterunitStyle where typeId <>" + id + " and typeId like " + id + "+'%' union all ";
                                whereVal = whereVal + id + ",";
                            }
                            sql = string.Format("SELECT 1 FROM CRM_Interunit WHERE Style IN ({0})", whereVal.TrimEnd(','));
                            sql = sqlPath + sql;
                            break;
                        case TreeType.StandardProcessSort:
                            foreach (string id in paramNames)
                            {
                                sqlPath = sqlPath + "Select 1 From WF_MainType where typeId <>" + id + " and typeId like " + id + "+'%' union all ";
                                whereVal = whereVal + id + ",";
                            }
                            // WF_Main refers to its type by ID, so the subquery maps the listed
                            // TypeIDs to IDs first.
                            sql = string.Format("SELECT 1 FROM WF_Main WHERE type IN (select ID From WF_mainType where TypeID IN ({0}))", whereVal.TrimEnd(','));
                            sql = sqlPath + sql;
                            break;
                    }
                }
                if (!string.IsNullOrWhiteSpace(sql))
                {
                    using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                    {
                        for (int i = 0; i < ids.Length; i++)
                        {
                            // Each split piece is unquoted, for every tree type, and is used
                            // both as a prefix for the LIKE test and as an IN value.
                            DbInstance.AddInParameter(cmd, "@id" + i, DbType.String, UnquoteId(ids[i]));
                        }
                        // ExecuteScalar gives null when the union returns no rows, and any row of
                        // 1 counts as in use.
                        return DbInstance.ExecuteScalar(cmd) != null;
                    }
                }
                return false;
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex) { Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex)); throw new ProgramException(ex.Message); }
            catch (Exception ex) { Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex)); throw new ProgramException(ex.Message); }
        }
        /// <summary>
        /// Sets LeaderTypeID on the department with the given TypeID. An unknown TypeID updates
        /// nothing and raises no error.
        /// </summary>
        public void UpdateLeader(string TypeID, string leader)
        {

            string strSql = "Update CRM_Department set LeaderTypeID=@leader WHERE  TypeID=@TypeID";
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, TypeID);
                    DbInstance.AddInParameter(cmd, "@leader", DbType.String, leader);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex) { Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex)); throw new ProgramException(ex.Message); }
            catch (Exception ex) { Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex)); throw new ProgramException(ex.Message); }

        }
        #endregion

        #region 查找结点路径
        /// <summary>
        /// typeId is a comma-separated list of TypeIDs. The method returns the distinct Name and id
        /// pairs that match, ordered by numeric id rather than by their position in the list.
        /// SqlWhere is skipped for crm_department.
        /// </summary>
        public DataTable SelectNodePath(TreeTypeInfo typeInfo, string typeId)
        {
            try
            {
                string strSql = "";
                strSql = string.Format("select distinct [Name],id from dbo.{0}", typeInfo.TableName);
                // A null typeId becomes "", which yields one parameter with an empty value.
                string[] pathIds = (typeId ?? string.Empty).Split(',');
                string[] pathParams = new string[pathIds.Length];
                for (int i = 0; i < pathIds.Length; i++)
                {
                    pathParams[i] = "@typeid" + i;
                }
                strSql += " where TypeID in(" + string.Join(",", pathParams) + ") ";
                if (typeInfo.TableName.ToLower() != "crm_department" && !string.IsNullOrWhiteSpace(typeInfo.SqlWhere))
                {
                    strSql += string.Format(" and {0}", typeInfo.SqlWhere);
                }
                strSql += " order by id ";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    for (int i = 0; i < pathIds.Length; i++)
                    {
                        DbInstance.AddInParameter(cmd, pathParams[i], DbType.String, UnquoteId(pathIds[i]));
                    }
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    return dt;
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex) { Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex)); throw new ProgramException(ex.Message); }
            catch (Exception ex) { Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex)); throw new ProgramException(ex.Message); }
        }

        /// <summary>
        /// Trims the value and, when it is wrapped in single quotes, strips them and turns each
        /// doubled quote into one. For example, " 'a''b' " becomes "a'b". "'x" is only trimmed,
        /// since both ends must be quotes, and "''" becomes "".
        /// </summary>
        private static string UnquoteId(string value)
        {
            string v = value.Trim();
            if (v.Length >= 2 && v[0] == '\'' && v[v.Length - 1] == '\'')
            {
                v = v.Substring(1, v.Length - 2).Replace("''", "'");
            }
            return v;
        }
        #endregion
    }
}
