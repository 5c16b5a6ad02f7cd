/*
 * Reads and writes the rows behind the CRM's tree-shaped lists, such as departments, interunit,
 * sales-task and service-manage styles, roles and templates, through the DbInstance inherited from
 * CrmDalBase. Most queries are built by string.Format from a TreeTypeInfo, whose TableName,
 * ParentIDName, UsetempletColumnName, OtherColumnNames and SqlWhere are written into the SQL text,
 * while most caller values such as TypeIDs and keywords are bound as command parameters.
 * Inserting, updating and deleting nodes, and three list reads, go through stored procedures. Sort
 * orders, leaders and examine ranges are written with parameterized SQL text. The class holds no
 * fields, so its methods need no particular call order. Each method uses the same handler:
 * CrmCustomException passes through, and anything else is logged and rethrown as ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using ZalvoLio.Common;

namespace ZalvoLio.PubBusiness.TreeManage
{
    /// <summary>
    /// Inherits DbInstance from CrmDalBase. Each method opens its own command on it and returns a
    /// DataRow, a DataTable or a simple value rather than model objects.
    /// </summary>
    public class TreeCommonManagerDAL : CrmDalBase
    {
        public TreeCommonManagerDAL()
        { }

        /// <summary>
        /// 获取树节点
        /// </summary>
        /// <param name="typeInfo"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public DataRow SelectNode(TreeTypeInfo typeInfo, int id)
        {
            try
            {
                // Placeholders: {0} is the parent column, aliased to ParentID so callers read one
                // name for every tree. {1} is the template column and {2} the extra columns; each
                // carries its own trailing comma, so an absent piece still leaves a valid column
                // list. {6} is leaderTypeID for the department table and {7} a Description column
                // with a leading comma for InterunitMainColumn. {3} is the table, {4} the numeric
                // id and {5} an optional AND clause taken from SqlWhere.
                string selectString = "select [ID],[Name],[TypeID],{0} as [ParentID],{1}{2}{6}[SortOrder] {7} from dbo.{3} where ID={4} {5}";
                // IsExternal is chosen by tree type, while leaderTypeID in {6} is chosen by table
                // name. Both appear together only when the type is Department and the table is
                // CRM_Department.
                if (typeInfo.Type == TreeType.Department)
                {
                    selectString = "select [ID],[Name],[TypeID],{0} as [ParentID],{1}{2}{6}[SortOrder] {7},IsExternal from dbo.{3} where ID={4} {5}";
                }

                // Example: Department type, TableName CRM_Department, ParentIDName ParentID, no
                // template or extra columns, empty SqlWhere and id 5 give select
                // [ID],[Name],[TypeID],ParentID as [ParentID],leaderTypeID,[SortOrder] ,IsExternal
                // from dbo.CRM_Department where ID=5 .
                string sql = string.Format(selectString,
                    typeInfo.ParentIDName,
                    string.IsNullOrWhiteSpace(typeInfo.UsetempletColumnName) ? string.Empty : (typeInfo.UsetempletColumnName + ","),
                    (typeInfo.OtherColumnNames != null && typeInfo.OtherColumnNames.Length > 0) ? (string.Join(",", typeInfo.OtherColumnNames) + ",") : string.Empty,
                    typeInfo.TableName,
                    id,
                    string.IsNullOrWhiteSpace(typeInfo.SqlWhere) ? string.Empty : "AND " + typeInfo.SqlWhere,
                    typeInfo.TableName == "CRM_Department" ? "leaderTypeID," : "",
                    (typeInfo.Type == TreeType.InterunitMainColumn) ? ",Description " : ""
                    );
                // The id is an int, so it is written into the SQL text directly instead of being
                // bound as a parameter.
                DataSet result = this.DbInstance.ExecuteDataSet(CommandType.Text, sql);
                DataTable table = result.Tables[0];
                // Returns the first matching row, or null when no row matches both the id and the
                // SqlWhere filter. The returned row still belongs to its DataTable.
                return (table.Rows.Count > 0) ? table.Rows[0] : null;
            }
            catch (CrmCustomException)
            {
                // Custom exceptions raised inside the try go to the caller unchanged and unlogged.
                // The two handlers below see only other failures.
                throw;
            }
            catch (DbException ex)
            {
                // Database errors are logged as a localized prefix followed by the full exception,
                // then rethrown as ProgramException carrying only the message, so the stack trace
                // is kept only in the log. Every method in the class repeats this handler pattern.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                // Any other failure is logged under the unknown-error text and wrapped the same
                // way. This includes a null typeInfo and a bad format string.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        ///<summary>
        /// 获取树节点
        ///</summary>
        ///<param name="typeInfo"></param>
        ///<param name="typeid"></param>
        ///<returns></returns>
        public DataRow SelectNode(TreeTypeInfo typeInfo,string typeId)
        {
            try
            {
                // Uses the same column scheme as the id overload but without leaderTypeID, and the
                // placeholders are renumbered: {4} is the optional AND clause and {5} the
                // Description column. The row is found by TypeID, which is bound as a parameter
                // rather than written into the text.
                string selectString = "select [ID],[Name],[TypeID],{0} as [ParentID],{1}{2}[SortOrder] {5} from dbo.{3} where TypeID=@TypeID {4}";
                if (typeInfo.Type == TreeType.Department)
                {
                    selectString = "select [ID],[Name],[TypeID],{0} as [ParentID],{1}{2}[SortOrder] {5},IsExternal from dbo.{3} where TypeID=@TypeID {4}";
                }

                string sql = string.Format(selectString,
                    typeInfo.ParentIDName,
                    string.IsNullOrWhiteSpace(typeInfo.UsetempletColumnName) ? string.Empty : (typeInfo.UsetempletColumnName + ","),
                    (typeInfo.OtherColumnNames != null && typeInfo.OtherColumnNames.Length > 0) ? (string.Join(",", typeInfo.OtherColumnNames) + ",") : string.Empty,
                    typeInfo.TableName,
                    string.IsNullOrWhiteSpace(typeInfo.SqlWhere) ? string.Empty : "AND " + typeInfo.SqlWhere,
                    (typeInfo.Type == TreeType.InterunitMainColumn) ? ",Description " : ""
                    );

                // The command is disposed when the block ends, after the DataSet has been filled.
                using (DbCommand command = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(command, "TypeID", DbType.String, typeId);

                    DataTable table = this.DbInstance.ExecuteDataSet(command).Tables[0];
                    // Returns the first row, or null when no row has this TypeID. If several rows
                    // match, the rest are ignored.
                    return (table.Rows.Count > 0) ? table.Rows[0] : null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns all nodes of one tree as a flat table. Three tree types go to stored procedures
        /// keyed on CurrentTypeID and isManagePage, and two read their whole table with fixed SQL.
        /// All other types share a generic query built from typeInfo.
        /// </summary>
        public DataTable SelectList(TreeTypeInfo typeInfo, string CurrentTypeID, bool isManagePage = false, bool isShowOutDepartment = false)
        {
            try
            {
                if (typeInfo.Type == TreeType.InterunitMainColumn)
                {
                    // The arguments after the procedure name are passed to the procedure as its
                    // parameter values, in this order. These three branches return whatever the
                    // procedure yields, even an empty table.
                    return DbInstance.ExecuteDataSet("spCRM_GetUserInterunitStyleFormenu", CurrentTypeID, isManagePage).Tables[0];
                }
                if (typeInfo.Type == TreeType.SaleTaskTemplet)
                {
                    return DbInstance.ExecuteDataSet("spCRM_GetUserSalesTaskStyleFormenu", CurrentTypeID, isManagePage).Tables[0];
                }
                if (typeInfo.Type == TreeType.ServiceManagerStyle)
                {
                    return DbInstance.ExecuteDataSet("spCRM_GetUserServiceManageStyleFormenu", CurrentTypeID, isManagePage).Tables[0];
                }
                if (typeInfo.Type == TreeType.Role)
                {//经理工作台权限管理
                    // Role reads its own ParentID column directly and ignores ParentIDName and
                    // SqlWhere. {0} is the table and {1} the optional template column with its
                    // comma.
                    string sql = string.Format("select [ID],[Name],[TypeID],[ParentID],{1}[SortOrder] from dbo.{0} Order By SortOrder Asc", typeInfo.TableName, string.IsNullOrWhiteSpace(typeInfo.UsetempletColumnName) ? string.Empty : (typeInfo.UsetempletColumnName + ","));
                    return DbInstance.ExecuteDataSet(CommandType.Text, sql).Tables[0];
                }
                if (typeInfo.Type == TreeType.ChartRoleTemplet)
                {
                    // ChartRoleTemplet sets ParentID to 0 on every row, so all nodes come back at
                    // the same level. When SortOrder values tie, the highest ID comes first.
                    string sql = string.Format("select [ID],[Name],[TypeID],[ParentID]=0,{1}[SortOrder] from dbo.{0} Order By SortOrder Asc,ID Desc", typeInfo.TableName, string.IsNullOrWhiteSpace(typeInfo.UsetempletColumnName) ? string.Empty : (typeInfo.UsetempletColumnName + ","));
                    return DbInstance.ExecuteDataSet(CommandType.Text, sql).Tables[0];
                }



                // Generic path: {0} is the table, {1} the parent column aliased to ParentID and
                // {2} the optional template column with its comma. The WHERE and ORDER BY text is
                // appended before string.Format runs.
                string selectString = "select [ID],[Name],[TypeID],{1} as [ParentID],{2}[SortOrder] from dbo.{0}";
                string sqlWhere = typeInfo.SqlWhere;
                if (typeInfo.TableName == "CRM_Department")
                {
                    // Departments left-join the employee table on leaderTypeID to add LeaderName,
                    // which is null when no leader is set or no employee matches. The IsExternal
                    // filter below refers to alias a, which exists only in this joined form.
                    selectString = "select [ID],[Name],[TypeID],{1} as [ParentID],{2} [SortOrder],leaderTypeID,LeaderName,IsExternal from dbo.{0} a left join (select typeId as employeeTypeID,name as LeaderName From crm_Employee) as  b on a.leaderTypeID=b.employeeTypeID";
                    // With the default false, external departments are filtered out. Passing true
                    // lists them as well.
                    if (!isShowOutDepartment)
                    {
                        // Only an exactly empty SqlWhere gets the "1=1" prefix, so that the
                        // appended "and" has something in front of it. The filter goes into a
                        // local copy, so typeInfo keeps its own SqlWhere for later calls.
                        if (sqlWhere == string.Empty)
                        {
                            sqlWhere = "1=1 ";
                        }
                        sqlWhere = sqlWhere + " and a.IsExternal=0";
                    }
                }
                else if (typeInfo.TableName == "CRM_MessageSourceType")
                {
                    // Message source types also return their Value column.
                    selectString = "select [ID],[Name],[TypeID],{1} as [ParentID],{2}[SortOrder],Value from dbo.{0}";
                }

                // A null or empty SqlWhere (the customer-type tree sets none) adds no WHERE clause.
                if (!string.IsNullOrWhiteSpace(sqlWhere))
                {
                    // SqlWhere becomes part of the format string, so it may use {0} to {2}, and
                    // any literal brace in it must be doubled.
                    selectString += string.Format(" where {0}", sqlWhere);
                }
                selectString += " order by SortOrder";
                // Example: TableName T, ParentIDName PID, template column Tpl and SqlWhere IsDel=0
                // give select [ID],[Name],[TypeID],PID as [ParentID],Tpl,[SortOrder] from dbo.T
                // where IsDel=0 order by SortOrder.
                string sql_temp = string.Format(selectString,
                    typeInfo.TableName,
                    typeInfo.ParentIDName,
                    string.IsNullOrWhiteSpace(typeInfo.UsetempletColumnName) ? string.Empty : (typeInfo.UsetempletColumnName + ","));

                DataSet result = this.DbInstance.ExecuteDataSet(CommandType.Text, sql_temp);

                DataTable table = result.Tables[0];

                // Only this generic path treats an empty tree as an error. The stored-procedure,
                // Role and ChartRoleTemplet branches above return empty tables as they are.
                if (table.Rows.Count == 0)
                {
                    throw new BusinessException(UILang.TreeManage.NO_TreeNode);
                }
                return table;
            }
            catch (CrmCustomException ex)
            {

                // Custom exceptions go to the caller without being logged.
                throw ex;

            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取树子节点
        /// </summary>
        /// <param name="typeInfo"></param>
        /// <param name="parentId"></param>
        /// <returns></returns>
        public DataTable SelectChildren(TreeTypeInfo typeInfo, string parentId, bool isOutDel = false)
        {
            try
            {
                // Returns the direct children of parentId, or a root-level list when parentId is
                // empty; typeInfo picks the table, the parent column and the extra filter. The
                // table-specific queries below replace the base query outright, so the
                // empty-parentId form is kept only for tables other than the three named ones.
                string selectString = string.Empty;
                string sqlWhere = typeInfo.SqlWhere;

                // With no parent, the query lists template rows (IsTemplet = 1 and a non-empty
                // Name) and returns EmployeeTypeID as TypeID. It has no ParentID column and no
                // @parentid placeholder.
                if (string.IsNullOrEmpty(parentId))
                {
                    //邮件模板sql语句要额外过滤掉默认名称{0}AND IsTemplet = 1
                    selectString = "select [ID],[Name],[EmployeeTypeID] as [TypeID],[SortOrder] from dbo.{0} where  Name<>'' AND IsTemplet = 1 ";
                }
                else
                {
                    // {0} is the table and {1} the parent column, which is used both for the
                    // ParentID alias and in the filter.
                    selectString = "select [ID],[Name],[TypeID],{1} as [ParentID],[SortOrder] from dbo.{0} where {1}=@parentid";
                }


                // isOutDel has the opposite sense to SelectList's isShowOutDepartment: true hides
                // external departments, and the default false keeps them.
                if (typeInfo.TableName == "CRM_Department")
                {
                    // Department names carry the leader's name. A department Sales with leader L
                    // comes back as Sales[L], and one without a leader as plain Sales.
                    selectString = "select [ID],case  when  leaderName is null then [name] else [Name]+ '['+ISNULL(LeaderName,'')+']' end as [Name],[TypeID],{1} as [ParentID], [SortOrder],leaderTypeID,LeaderName from dbo.{0} a left join (select typeId as employeeTypeID,name as LeaderName From crm_Employee) as  b on a.leaderTypeID=b.employeeTypeID where {1}=@parentid";
                    // As in SelectList, the IsExternal filter goes into the local copy of
                    // SqlWhere and does not stay on typeInfo.
                    if (isOutDel)
                    {
                        if (sqlWhere == string.Empty)
                        {
                            sqlWhere = "1=1 ";
                        }
                        sqlWhere = sqlWhere + " and a.IsExternal=0";
                    }
                }
                else if (typeInfo.TableName == "CRM_InterunitStyle")
                {
                    // Interunit styles add the name of the template joined on UsetempletID (empty
                    // text when there is none), the audit flag and Description. The a. prefix
                    // keeps the parent column bound to the style table.
                    selectString = "select a.[ID],a.[Name],a.[TypeID],a.{1} as [ParentID],a.[SortOrder],UseTemplateName=isnull(b.TempletName,'') , isaudit,Description from dbo.{0} a left join (select TempletID,TempletName from CRM_SystemTemplet) b on a.UsetempletID=b.TempletID where a.{1}=@parentid";
                }
                else if (typeInfo.TableName == "CRM_ServiceManageStyle")
                {
                    // Service manage styles use the same join, but show a fixed default-template
                    // label when no template matches.
                    selectString = "select a.[ID],a.[Name],a.[TypeID],a.{1} as [ParentID],a.[SortOrder],UseTemplateName=isnull(b.TempletName,'默认模板') from dbo.{0} a left join (select TempletID,TempletName from CRM_SystemTemplet) b on a.UsetempletID=b.TempletID where a.{1}=@parentid";
                }
                if (!string.IsNullOrWhiteSpace(sqlWhere))
                {
                    // Every base query here already has a WHERE, so SqlWhere is joined with AND.
                    // As in SelectList, it becomes part of the format string that follows.
                    selectString += string.Format(" and {0}", sqlWhere);
                }
                selectString += " order by SortOrder";
                if (typeInfo.TableName == "CRM_LimitTemplet")
                {
                    // For CRM_LimitTemplet, ties in SortOrder are broken by the highest id first.
                    selectString += ",id desc";
                }
                // Example: table T, parent column PID, SqlWhere IsDel=0 and a non-empty parentId
                // give select [ID],[Name],[TypeID],PID as [ParentID],[SortOrder] from dbo.T where
                // PID=@parentid and IsDel=0 order by SortOrder.
                string sql = string.Format(selectString, typeInfo.TableName, typeInfo.ParentIDName);

                using (DbCommand command = this.DbInstance.GetSqlStringCommand(sql))
                {
                    //如果不是全查所有根目录节点的陪管则添加检索参数
                    if (!string.IsNullOrEmpty(parentId))
                    {
                        this.DbInstance.AddInParameter(command, "@parentid", DbType.String, parentId);
                    }

                    // The table may be empty. Unlike SelectList, having no children is not treated
                    // as an error here.
                    DataTable table = this.DbInstance.ExecuteDataSet(command).Tables[0];

                    return table;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 按名称检索树节点
        /// </summary>
        /// <param name="tType"></param>
        /// <param name="keyWords"></param>
        /// <returns></returns>
        public DataTable SelectListByName(TreeType tType, string keyWords, bool isOutDel = false)
        {
            try
            {
                // Searches nodes by part of their name. Only TreeType.Department has a query here.
                // Results are ordered by TypeID, and each name shows its leader in brackets, as in
                // SelectChildren.
                string selectString = "";


                if (tType == TreeType.Department)
                {
                    selectString = "select [ID],case  when  leaderName is null then [name] else [Name]+ '['+ISNULL(LeaderName,'')+']' end as [Name],[TypeID],[ParentID] from dbo.CRM_Department a left join (select typeId as employeeTypeID,name as LeaderName From crm_Employee) as  b on a.leaderTypeID=b.employeeTypeID where name like @name";
                    if (isOutDel)
                    {
                        // The base query already ends in a WHERE, so the external filter is
                        // appended directly. Passing true hides external departments.
                        selectString = selectString + " and a.IsExternal=0";
                    }
                }
                selectString += " order by TypeID";
                string sql = selectString;

                using (DbCommand command = this.DbInstance.GetSqlStringCommand(sql))
                {
                    // The keyword is wrapped in % for a contains match: dev becomes %dev%. A null
                    // keyword becomes %% and matches every non-null name. Any % or _ in the
                    // keyword acts as a LIKE wildcard.
                    this.DbInstance.AddInParameter(command, "@name", DbType.String, "%" + keyWords + "%");

                    DataTable table = this.DbInstance.ExecuteDataSet(command).Tables[0];

                    return table;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取某个节点的子节点总数
        /// </summary>
        /// <param name="typeInfo"></param>
        /// <param name="parentId"></param>
        /// <returns></returns>
        public Int32 SelectChildrenAmount(TreeTypeInfo typeInfo, string parentId)
        {
            try
            {
                // Counts the direct children of parentId. SqlWhere and the IsExternal flag are not
                // applied, so the count can be higher than the number of rows SelectChildren
                // returns for the same parent with those filters.
                string selectString = "select COUNT(ID) from dbo.{0} where {1}=@parentid";
                if (typeInfo.TableName == "CRM_Department")
                {
                    // The department variant only adds the alias a and counts the same rows.
                    selectString = "select COUNT(ID) from dbo.{0} a where {1}=@parentid";
                }
                string sql = string.Format(selectString, typeInfo.TableName, typeInfo.ParentIDName);



                using (DbCommand command = this.DbInstance.GetSqlStringCommand(sql))
                {
                    // COUNT always yields one row, so the scalar is an integer even when there are
                    // no children; in that case the result is 0.
                    this.DbInstance.AddInParameter(command, "@parentid", DbType.String, parentId);
                    //命令参数
                    int amount = Convert.ToInt32(this.DbInstance.ExecuteScalar(command));

                    return amount;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 是否存在外部组
        /// </summary>
        /// <returns></returns>
        public string IsExitsOutDepartment()
        {
            try
            {
                // Finds departments marked as external.
                string selectString = "select TypeID from dbo.crm_department where IsExternal=1";
                string sql = selectString;

                using (DbCommand command = this.DbInstance.GetSqlStringCommand(sql))
                {
                    DataTable dt = this.DbInstance.ExecuteDataSet(command).Tables[0];
                    if (dt.Rows.Count > 0)
                    {
                        // Returns the TypeID of the first external department read. The query has
                        // no ORDER BY, so when there are several, the database decides which one
                        // comes first.
                        return dt.Rows[0]["TypeID"].ToString();
                    }
                }
                // An empty string means no external department exists.
                return "";
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        ///<summary>
        /// 获取节点名称
        ///</summary>
        ///<param name="typeInfo"></param>
        ///<param name="typeid"></param>
        ///<returns></returns>
        public string SelectNodeName(TreeTypeInfo typeInfo, string typeid)
        {
            try
            {
                string selectString = "";
                // Looks up one node's Name by its TypeID.
                selectString = string.Format("select [Name] from dbo.{0}", typeInfo.TableName);
                selectString += " where TypeID=@typeid";
                // The table-name test ignores case, so the department table never gets SqlWhere
                // here, whatever its casing. Other tables append SqlWhere with AND.
                if (typeInfo.TableName.ToLower() != "crm_department" && !string.IsNullOrWhiteSpace(typeInfo.SqlWhere))
                {
                    selectString += string.Format(" and {0}", typeInfo.SqlWhere);
                }

                using (DbCommand command = this.DbInstance.GetSqlStringCommand(selectString))
                {
                    this.DbInstance.AddInParameter(command, "typeid", DbType.String, typeid);
                    DataSet result = this.DbInstance.ExecuteDataSet(command);
                    DataTable table = result.Tables[0];
                    //存在返回名称
                    if (table.Rows.Count > 0)
                    {
                        // When several rows share the TypeID, only the first name is returned.
                        return table.Rows[0]["Name"].ToString();
                    }

                }
                // An empty string stands for not found, so callers cannot tell it apart from a
                // node whose Name is empty.
                return "";
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 插入树节点
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public int InsertTreeNode(string DepartmentTypeID, TreeNodeInfo node, bool IsEssenceCRM, out string typeId)
        {

            try
            {

                // Creates a node through the stored procedure, which supplies the new TypeID
                // through an output parameter and a RETURN code. Both are passed back to the
                // caller.
                using (DbCommand command = this.DbInstance.GetStoredProcCommand("spCRM_ExpanTreeAddForMain"))
                {

                    this.DbInstance.AddInParameter(command, "@TreeType", DbType.Int16, node.Type);
                    this.DbInstance.AddInParameter(command, "@ParentID", DbType.String, node.ParentID);
                    // The name is trimmed before it is saved. A null Name throws here and reaches
                    // the caller as ProgramException.
                    this.DbInstance.AddInParameter(command, "@Name", DbType.String, node.Name.Trim());
                    this.DbInstance.AddInParameter(command, "@TemplateID", DbType.Int32, node.UseTemplateID);
                    // An unset IsAudit is sent as false.
                    this.DbInstance.AddInParameter(command, "@IsAudit", DbType.Boolean, node.IsAudit.HasValue ? node.IsAudit : false);
                    this.DbInstance.AddInParameter(command, "@DepartmentTypeID", DbType.String, DepartmentTypeID);
                    this.DbInstance.AddInParameter(command, "@IsEssenceCRM", DbType.Boolean, IsEssenceCRM);
                    this.DbInstance.AddInParameter(command, "@Description", DbType.String, node.Description);

                    // Only department nodes pass their IsExternal value, which is false when
                    // unset. Every other tree type is created as not external.
                    if (node.Type == TreeType.Department)
                    {
                        this.DbInstance.AddInParameter(command, "@IsExternal", DbType.Boolean, node.IsExternal.HasValue ? node.IsExternal : false);
                    }
                    else
                    {
                        this.DbInstance.AddInParameter(command, "@IsExternal", DbType.Boolean, false);
                    }
                    // The output TypeID is declared with room for 200 characters, and the
                    // return-value slot receives the procedure's RETURN code.
                    this.DbInstance.AddOutParameter(command, "@TypeID", DbType.String, 200);
                    this.DbInstance.AddParameter(command, "@ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Current, null);

                    this.DbInstance.ExecuteNonQuery(command);
                    // Output and return values are filled only after the command runs, so these
                    // reads must stay after ExecuteNonQuery.
                    typeId = this.DbInstance.GetParameterValue(command, "@TypeID").ToString();

                    //返回结果
                    return Convert.ToInt32(this.DbInstance.GetParameterValue(command, "@ReturnValue"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 更新树节点
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public int UpdateTreeNode(TreeNodeInfo node)
        {

            try
            {
                // Updates the name, template, audit flag and description of the node with this ID.
                // Unlike the insert, the name is not trimmed, and neither the parent nor
                // IsExternal is sent.
                using (DbCommand command = this.DbInstance.GetStoredProcCommand("spCRM_UpdateTreeNode"))
                {
                    //插入参数

                    this.DbInstance.AddInParameter(command, "@TreeType", DbType.Int16, node.Type);
                    this.DbInstance.AddInParameter(command, "@ID", DbType.Int32, node.ID);
                    this.DbInstance.AddInParameter(command, "@Name", DbType.String, node.Name);
                    this.DbInstance.AddInParameter(command, "@TemplateID", DbType.Int32, node.UseTemplateID);
                    this.DbInstance.AddInParameter(command, "@IsAudit", DbType.Boolean, node.IsAudit.HasValue ? node.IsAudit : false);
                    this.DbInstance.AddInParameter(command, "@Description", DbType.String, node.Description);
                    // The procedure's RETURN code is read back after execution and becomes the
                    // method's result.
                    this.DbInstance.AddParameter(command, "@ReturnValue", DbType.Int32, ParameterDirection.ReturnValue, string.Empty, DataRowVersion.Current, null);

                    //执行
                    this.DbInstance.ExecuteNonQuery(command);

                    //返回结果
                    return Convert.ToInt32(this.DbInstance.GetParameterValue(command, "@ReturnValue"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 更新树节点排序
        /// </summary>
        /// <param name="orderSetting"></param>
        /// <param name="typeInfo"></param>
        public void UpdateOrderSetting(string orderSetting, TreeTypeInfo typeInfo)
        {

            try
            {
                StringBuilder builder = new StringBuilder(512);
                // orderSetting is a comma list of id:sortOrder pairs. Example: 12:1,15:2 builds
                // two UPDATE statements in one batch, binding @ID0=12, @SortOrder0=1, @ID1=15 and
                // @SortOrder1=2.
                string[] sortStrings = orderSetting.Split(',');

                for (int i = 0; i < sortStrings.Length; i++)
                {
                    // Statement i refers to @SortOrder{i} and @ID{i}, so this numbering must match
                    // the parameter loop below. The table name is written into the text.
                    builder.AppendFormat("UPDATE {0} SET SortOrder=" + string.Format("@SortOrder{0}", i) + " Where ID=" + string.Format("@ID{0}", i) + ";", typeInfo.TableName);
                }

                using (DbCommand command = this.DbInstance.GetSqlStringCommand(builder.ToString()))
                {
                    for (int i = 0; i < sortStrings.Length; i++)
                    {
                        // A pair without a colon makes index 1 fail, and the call ends in
                        // ProgramException before anything runs. An empty orderSetting does the
                        // same, because it splits into one empty pair.
                        string[] intAndSortOrder = sortStrings[i].Split(':');

                        // Ids and sort orders are bound as strings and left for the database to
                        // convert.
                        this.DbInstance.AddInParameter(command, string.Format("ID{0}", i), DbType.String, intAndSortOrder[0]);
                        this.DbInstance.AddInParameter(command, string.Format("SortOrder{0}", i), DbType.String, intAndSortOrder[1]);
                    }

                    // All updates are sent to the database as one batched command.
                    this.DbInstance.ExecuteNonQuery(command);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除树节点
        /// </summary>
        /// <param name="ids"></param>
        /// <param name="typeInfo"></param>
        public void DeleteNodes(int[] ids, TreeTypeInfo typeInfo, int templateId)
        {

            try
            {
                StringBuilder builder = new StringBuilder(512);
                // The ids are sent as one XML document: {3, 7} gives <Nodes><Node ID="3"/><Node
                // ID="7"/></Nodes>, and an empty array gives <Nodes></Nodes>. Integers need no XML
                // escaping.
                builder.Append("<Nodes>");
                foreach (int id in ids)
                {
                    builder.AppendFormat("<Node ID=\"{0}\"/>", id);
                }
                builder.Append("</Nodes>");

                using (DbCommand command = this.DbInstance.GetStoredProcCommand("spCRM_DeleteTreeNodes"))
                {
                    // The procedure receives the table and parent-column names, the tree type and
                    // templateId. Which rows it removes is decided inside the procedure.
                    this.DbInstance.AddInParameter(command, "@TabName", DbType.String, typeInfo.TableName);
                    this.DbInstance.AddInParameter(command, "@ParentIDFieldName", DbType.String, typeInfo.ParentIDName);
                    this.DbInstance.AddInParameter(command, "@NodeIDXML", DbType.String, builder.ToString());
                    this.DbInstance.AddInParameter(command, "@TreeType", DbType.Int32, typeInfo.Type);
                    this.DbInstance.AddInParameter(command, "@templateId", DbType.Int32, templateId);

                    this.DbInstance.ExecuteNonQuery(command);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 功能模块检索最上层树节点
        /// </summary>
        /// <param name="CurrentTypeID"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public string SelectRootId(string CurrentTypeID, TreeType type, RightModuleViewType right)
        {
            try
            {

                // Asks the scalar database function for the top tree node for the given employee,
                // tree type and right.
                using (DbCommand command = this.DbInstance.GetSqlStringCommand("SELECT dbo.FunCRM_GetTreeRoot(@EmployeeId,@TreeType,@RightName)"))
                {
                    //命令参数
                    this.DbInstance.AddInParameter(command, "@EmployeeId", DbType.String, CurrentTypeID);

                    // Both enums are sent by member name rather than by number, for example
                    // Department. Renaming an enum member changes what the function receives.
                    this.DbInstance.AddInParameter(command, "@TreeType", DbType.String, type.ToString());

                    this.DbInstance.AddInParameter(command, "@RightName", DbType.String, right.ToString());

                    // A SELECT of a scalar function returns exactly one row. A NULL result becomes
                    // an empty string through DBNull's ToString.
                    return this.DbInstance.ExecuteScalar(command).ToString();

                }


            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Tells whether any of the comma-separated TypeIDs in treeID has dependent data. For
        /// departments, that means employees assigned to them. For the style trees, it means
        /// records that use the style, or other style rows whose TypeID starts with it.
        /// </summary>
        public bool IsCategoryHasObj(TreeType type, string treeID)
        {
            try
            {
                string selectSql = "";
                string selectStr = "";

                // A null, empty or blank treeID returns false without querying the database.
                if (!string.IsNullOrWhiteSpace(treeID))
                {
                    // Empty entries are kept, so a list such as 001,,002 binds three parameters.
                    // Entry i becomes @typeId{i}.
                    string[] treeIDArr = treeID.Split(new string[] { "," }, StringSplitOptions.None);
                    List<string> lParam = new List<string>();
                    for (int i = 0; i < treeIDArr.Length; i++)
                    {
                        lParam.Add(string.Format("@typeId{0}", i));
                    }
                    switch (type)
                    {
                        case TreeType.Department:
                            // A department counts as in use only when an employee's Department is
                            // one of the ids. Rows below it by TypeID are not checked.
                            selectSql = "SELECT 1 FROM CRM_Employee WHERE Department IN (" + string.Join(",", lParam) + ")";
                            break;
                        case TreeType.SaleTaskTemplet:
                            for (int i = 0; i < treeIDArr.Length; i++)
                            {
                                // For each id, a style row whose TypeID starts with that id but is
                                // not equal to it also counts. These checks are chained with UNION
                                // ALL ahead of the records query.
                                selectStr += "Select 1 From CRM_SalesTaskStyle where typeId <>" + string.Format("@typeId{0}", i) + " and typeId like ''+" + string.Format("@typeId{0}", i) + "+'%' union all ";
                            }
                            // Records of this type count when their Style column holds one of the
                            // ids. The same two-part pattern repeats for the other style trees
                            // below.
                            selectSql = "SELECT 1 FROM CRM_SalesTask WHERE Style IN (" + string.Join(",", lParam) + ")";
                            selectSql = selectStr + selectSql;
                            break;
                        case TreeType.ServiceManagerStyle:
                            for (int i = 0; i < treeIDArr.Length; i++)
                            {
                                selectStr += "Select 1 From CRM_ServiceManageStyle where typeId <>" + string.Format("@typeId{0}", i) + " and typeId like ''+" + string.Format("@typeId{0}", i) + "+'%' union all ";
                            }
                            selectSql = "SELECT 1 FROM CRM_ServiceManage WHERE Style IN (" + string.Join(",", lParam) + ")";
                            selectSql = selectStr + selectSql;
                            break;
                        case TreeType.ProductType:
                            for (int i = 0; i < treeIDArr.Length; i++)
                            {
                                // Example: 001,002 for ProductType gives Select 1 From
                                // CRM_CommodityStyle where typeId <>@typeId0 and typeId like
                                // ''+@typeId0+'%' union all, the same for @typeId1, then SELECT 1
                                // FROM CRM_Commodity WHERE Style IN (@typeId0,@typeId1).
                                selectStr += "Select 1 From CRM_CommodityStyle where typeId <>" + string.Format("@typeId{0}", i) + " and typeId like ''+" + string.Format("@typeId{0}", i) + "+'%' union all ";
                            }
                            selectSql = "SELECT 1 FROM CRM_Commodity WHERE Style IN (" + string.Join(",", lParam) + ")";
                            selectSql = selectStr + selectSql;
                            break;
                        case TreeType.InterunitMainColumn:
                            for (int i = 0; i < treeIDArr.Length; i++)
                            {
                                selectStr += "Select 1 From CRM_InterunitStyle where typeId <>" + string.Format("@typeId{0}", i) + " and typeId like ''+" + string.Format("@typeId{0}", i) + "+'%' union all ";
                            }
                            selectSql = "SELECT 1 FROM CRM_Interunit WHERE Style IN (" + string.Join(",", lParam) + ")";
                            selectSql = selectStr + selectSql;
                            break;
                        case TreeType.WfType:
                            for (int i = 0; i < treeIDArr.Length; i++)
                            {
                                selectStr += "Select 1 From WF_MainType where typeId <>" + string.Format("@typeId{0}", i) + " and typeId like ''+" + string.Format("@typeId{0}", i) + "+'%' union all ";
                            }
                            // Workflow entries refer to their type by its numeric ID, so the
                            // TypeIDs are first mapped to IDs through WF_mainType.
                            selectSql = "SELECT 1 FROM WF_Main WHERE type IN (select ID From WF_mainType where TypeID IN (" + string.Join(",", lParam) + "))";
                            selectSql = selectStr + selectSql;
                            break;
                    }
                    // Tree types not handled by the switch leave the SQL empty and fall through to
                    // false.
                    if (!string.IsNullOrWhiteSpace(selectSql))
                    {
                        using (DbCommand command = this.DbInstance.GetSqlStringCommand(selectSql))
                        {
                            for (int i = 0; i < treeIDArr.Length; i++)
                            {
                                this.DbInstance.AddInParameter(command, string.Format("typeId{0}", i), DbType.String, treeIDArr[i]);
                            }
                            // ExecuteScalar yields null only when the query returns no rows, so a
                            // single hit from any branch makes the result true.
                            return this.DbInstance.ExecuteScalar(command) != null;
                        }
                    }
                }
                // Reached for a blank treeID or an unhandled tree type.
                return false;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }




        /// <summary>
        /// Sets the leader of the department with this TypeID. The department queries above join on
        /// LeaderTypeID to show LeaderName.
        /// </summary>
        public void UpdateLeader(string TypeID, string leader)
        {
            string strSql = "Update CRM_Department set LeaderTypeID=@leader WHERE  TypeID=@TypeID";
            try
            {
                using (DbCommand command = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    //命令参数
                    this.DbInstance.AddInParameter(command, "@TypeID", DbType.String, TypeID);
                    this.DbInstance.AddInParameter(command, "@leader", DbType.String, leader);

                    this.DbInstance.ExecuteNonQuery(command);
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns Name, id and typeID for a comma-separated list of TypeIDs, with duplicate rows
        /// removed and sorted by typeID. A null typeId throws and reaches the caller as
        /// ProgramException.
        /// </summary>
        public DataTable SelectNodePath(TreeTypeInfo typeInfo, string typeId)
        {
            try
            {
                string selectString = "";
                // Binding works as in IsCategoryHasObj: empty entries are kept and entry i becomes
                // @typeId{i}.
                string[] treeIDArr = typeId.Split(new string[] { "," }, StringSplitOptions.None);
                List<string> lParam = new List<string>();
                for (int i = 0; i < treeIDArr.Length; i++)
                {
                    lParam.Add(string.Format("@typeId{0}", i));
                }
                selectString = string.Format("select distinct [Name],id,typeID from dbo.{0}", typeInfo.TableName);
                selectString = selectString + " where TypeID in(" + string.Join(",", lParam) + ") ";
                // As in SelectNodeName, the department table skips SqlWhere whatever its casing.
                if (typeInfo.TableName.ToLower() != "crm_department" && !string.IsNullOrWhiteSpace(typeInfo.SqlWhere))
                {
                    selectString += string.Format(" and {0}", typeInfo.SqlWhere);
                }
                selectString = selectString + " order by typeID ";
                using (DbCommand command = this.DbInstance.GetSqlStringCommand(selectString))
                {

                    for (int i = 0; i < treeIDArr.Length; i++)
                    {
                        this.DbInstance.AddInParameter(command, string.Format("typeId{0}", i), DbType.String, treeIDArr[i]);
                    }

                    DataSet result = this.DbInstance.ExecuteDataSet(command);
                    DataTable table = result.Tables[0];

                    return table;
                }
            }
            catch (CrmCustomException)
            {

                throw;


            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 插入考核范围时先删除后重新插入
        /// </summary>
        /// <param name="TypeID"></param>
        /// <param name="examineList"></param>
        public void InsertOrUpdateExamine(string TypeID, List<TreeRangeInfo> examineList)
        {
            try
            {
                StringBuilder builder_Sql = new StringBuilder(512);
                // Replaces one style's whole examine range in a single batch: the DELETE runs
                // first, then one INSERT per list entry, all sharing @TypeID. A null or empty list
                // leaves only the DELETE, which clears the range.
                builder_Sql.Append("DELETE FROM CRM_InterunitStyleExamineCoEmployee WHERE StyleTypeID = @TypeID;");
                if (examineList != null && examineList.Count > 0)
                {
                    for (int i = 0; i < examineList.Count; i++)
                    {
                        // Entry i uses @examineTypeID{i} and @examineRangeType{i}, so this
                        // numbering must match the parameter loop below.
                        builder_Sql.Append("insert into CRM_InterunitStyleExamineCoEmployee(StyleTypeID,ExamineeID,RangeType)values(@TypeID," + string.Format("@examineTypeID{0}", i) + "," + string.Format("@examineRangeType{0}", i) + ");");
                    }
                }
                using (DbCommand command = this.DbInstance.GetSqlStringCommand(builder_Sql.ToString()))
                {
                    this.DbInstance.AddInParameter(command, "TypeID", DbType.String, TypeID);
                    if (examineList != null && examineList.Count > 0)
                    {
                        for (int i = 0; i < examineList.Count; i++)
                        {
                            this.DbInstance.AddInParameter(command, string.Format("examineTypeID{0}", i), DbType.String, examineList[i].TypeID);
                            // RangeType is stored as its integer value. SelectExamineeList joins 0
                            // to employees and 1 to CRM_DutyTable.
                            this.DbInstance.AddInParameter(command, string.Format("examineRangeType{0}", i), DbType.Int32, (Int32)examineList[i].RangeType);
                        }
                    }
                    this.DbInstance.ExecuteNonQuery(command);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 获取相应风格类型下的考核范围
        /// </summary>
        /// <param name="styleTypeID"></param>
        /// <returns></returns>
        public DataTable SelectExamineeList(string styleTypeID)
        {
            try
            {
                // Lists one style's examine range. Rows with RangeType 0 are joined to employees
                // and rows with RangeType 1 to CRM_DutyTable; each half returns the matched TypeID
                // and Name with a constant RangeType. The inner joins drop entries whose target
                // row is missing, and other RangeType values are not returned.
                string sql = @"
		                SELECT 
			                a.ExamineeID AS TypeID,
			                b.Name,
                            RangeType=0
		                FROM CRM_InterunitStyleExamineCoEmployee a
		                INNER JOIN dbo.CRM_Employee b ON b.TypeID=a.ExamineeID
		                WHERE a.StyleTypeID=@StyleTypeID AND a.RangeType=0
		                UNION ALL
		                SELECT
			                b.TypeID,
			                b.Name,
                            RangeType=1
		                FROM CRM_InterunitStyleExamineCoEmployee a
		                INNER JOIN dbo.CRM_DutyTable b ON b.TypeID=a.ExamineeID
		                WHERE a.StyleTypeID=@StyleTypeID AND a.RangeType=1
                    ";
                using (DbCommand command = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(command, "@StyleTypeID", DbType.String, styleTypeID);
                    DataTable table = this.DbInstance.ExecuteDataSet(command).Tables[0];
                    return table;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 层级风格被删除时需要相应删除考核范围
        /// </summary>
        /// <param name="typeids"></param>
        public void DeleteExamine(List<string> typeids)
        {
            try
            {
                List<string> lParam = new List<string>();
                for (int i = 0; i < typeids.Count; i++)
                {
                    lParam.Add(string.Format("@typeId{0}", i));
                }
                // Removes the examine ranges of several styles at once, binding one @typeId{i} per
                // entry. It takes the same kind of TypeID list that SelectTreeTypeIDS returns.
                string strSql = "DELETE FROM CRM_InterunitStyleExamineCoEmployee WHERE StyleTypeID in (" + string.Join(",", lParam) + ")";

                using (DbCommand command = this.DbInstance.GetSqlStringCommand(strSql))
                {

                    for (int i = 0; i < typeids.Count; i++)
                    {
                        this.DbInstance.AddInParameter(command, string.Format("typeId{0}", i), DbType.String, typeids[i]);
                    }
                    this.DbInstance.ExecuteNonQuery(command);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 层级管理根据树节点ID查询TypeID
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        public List<string> SelectTreeTypeIDS(int[] ids)
        {
            try
            {
                List<string> typeIDs = new List<string>();
                // Maps CRM_InterunitStyle node IDs to their TypeIDs. The ints are joined into the
                // text, so {4, 9} gives WHERE [ID] IN(4,9). IDs with no matching row are simply
                // missing from the result, and without an ORDER BY the result order is not fixed.
                string strSql = string.Format(@"SELECT [TypeID] FROM [dbo].[CRM_InterunitStyle] WHERE [ID] IN({0})", string.Join(",", ids));

                using (DbCommand command = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    DataTable result = this.DbInstance.ExecuteDataSet(command).Tables[0];
                    // When no row matches, the method returns an empty list rather than null.
                    if (result != null && result.Rows.Count > 0)
                    {
                        foreach (DataRow row in result.Rows)
                        {
                            typeIDs.Add(row["TypeID"].ToString());
                        }
                    }
                }
                return typeIDs;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
