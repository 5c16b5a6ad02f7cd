/*
 * Resolves how each kind of tree is stored and adds, edits, deletes and reads its nodes for one
 * tree kind chosen at construction. The static GetTreeTypeInfo maps a TreeType to a TreeTypeInfo
 * holding the table, parent column, root id, display name and row filter. The instance methods
 * pass that configuration, or a caller-supplied one, to TreeCommonManagerDAL and turn the returned
 * DataRows into TreeNodeInfo objects. Most methods share one error pattern: CrmCustomException
 * passes through unchanged, and any other exception is logged and rethrown as ProgramException.
 * AppendNode also checks the name and the nesting depth before inserting, and keeps department
 * leaders in step after inserts and updates.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Model;
using ZalvoLio.DAL;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using UILang = ZalvoLio.Common.Resources.UILang;
namespace ZalvoLio.BLL
{
    /// <summary>
    /// 目录管理类
    /// </summary>
    public class TreeCommonManager : CrmBllBase
    {
        /// <summary>
        /// Data-access object created in the constructor and used by every instance method; the
        /// static GetTreeTypeInfo creates its own DAL objects instead.
        /// </summary>
        private TreeCommonManagerDAL DAL;

        /// <summary>
        /// Tree kind fixed by the constructor. It chooses the configuration that GetTreeTypeInfo
        /// resolves in RemoveNodes, GetList, GetChildren and HasChildren, and it is the type given
        /// to every TreeNodeInfo built from a row, even when the caller passes its own
        /// TreeTypeInfo.
        /// </summary>
        private TreeType _type = TreeType.Department;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="treeType">目录类型</param>
        public TreeCommonManager(TreeType treeType)
        {
            _type = treeType;
            DAL = new TreeCommonManagerDAL();
        }
        /// <summary>
        /// 追加节点
        /// </summary>
        /// <param name="node">节点实体</param>
        /// <returns>节点的ID</returns>
        public string AppendNode(TreeNodeInfo node)
        {
            try
            {
                // A null, empty or whitespace-only name is rejected before any depth check or
                // database access.
                if (string.IsNullOrWhiteSpace(node.Name))
                {
                    throw new BusinessException(CrmCommon.NAME_CONNOT_EMPTY);
                }
                // The depth limit depends on node.Type, not on the manager's _type. For these four
                // kinds, a parent id whose length divided by five is six or more is rejected: a
                // 30-character parent id gives 30/5 = 6 and fails, while a 25-character one gives
                // 5 and passes. A null ParentID would throw here and come back as
                // ProgramException.
                if (node.Type == TreeType.InterunitStyle
                    || node.Type == TreeType.SaleTaskCategory
                    || node.Type == TreeType.ServiceCategory
                    ||node.Type==TreeType.CommodityStyle)
                {
                    if (node.ParentID.Length / 5 >= 6)
                    {
                        throw new BusinessException(CrmCommon.NAME_LIMIT_5LEVEL);
                    }
                }
                // These kinds count depth in three-character steps, matching the three-character
                // "001" roots set below: a 30-character parent id gives 30/3 = 10 and is rejected,
                // and a 27-character one gives 9 and is allowed.
                if (node.Type == TreeType.Department
                    || node.Type == TreeType.联系人扩展资料1
                    || node.Type == TreeType.联系人扩展资料2
                    || node.Type == TreeType.WorkFlowType)
                {
                    if (node.ParentID.Length / 3 >= 10)
                    {
                        throw new BusinessException(CrmCommon.NAME_LIMIT_9LEVEL);
                    }
                }
                // Every kind not named in the two checks above uses five-character steps with a
                // limit of ten: a 50-character parent id gives 50/5 = 10 and is rejected, while 45
                // characters gives 9 and is accepted.
                if (node.Type != TreeType.CommodityStyle && node.Type != TreeType.WorkFlowType
                    && node.Type != TreeType.联系人扩展资料1 && node.Type != TreeType.联系人扩展资料2 && node.Type != TreeType.Department
                    && node.Type != TreeType.InterunitStyle && node.Type != TreeType.SaleTaskCategory && node.Type != TreeType.ServiceCategory)
                {
                    if (node.ParentID.Length / 5 >= 10)
                    {
                        throw new BusinessException(CrmCommon.NAME_LIMIT_9LEVEL);
                    }
                }

                string nodeId = string.Empty;
                // The DAL writes the new node's id into nodeId. A return value of 1 means the name
                // already exists, which is reported as a business error.
                int result = DAL.InsertTreeNode(node, out nodeId);
                if (result == 1)
                {
                    throw new BusinessException(CrmCommon.NAME_ISEXIST);
                }
                //新增加部门时，如果有指定负责人，更新对应员工上下级关系
                if (node.Type == TreeType.Department && !string.IsNullOrWhiteSpace(node.LeaderTypeID))
                {
                    // A leader is linked only when one is given, so adding a department without a
                    // leader leaves employee reporting lines untouched.
                    DAL.UpdateLeader(nodeId, node.LeaderTypeID);
                }
                return nodeId;
            }
            catch (CrmCustomException)
            {
                // Business and other custom exceptions are rethrown as they are, with their
                // original message and stack, so callers can show them directly.
                throw;
            }
            catch (Exception exp)
            {
                // The full exception text is logged with the generic unknown-error prefix. Only
                // its Message reaches the caller, wrapped in ProgramException.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }

        /// <summary>
        /// 更新节点
        /// </summary>
        /// <param name="node">节点实体</param>
        public void ModifyNode(TreeNodeInfo node)
        {
            // Unlike the other methods, ModifyNode has no try/catch, so any DAL exception reaches
            // the caller without being logged or wrapped.
            if (string.IsNullOrWhiteSpace(node.Name))
            {
                throw new BusinessException(CrmCommon.NAME_CONNOT_EMPTY);
            }
            int result = DAL.UpdateTreeNode(node);
            // The update reports a duplicate name with -1, unlike InsertTreeNode, which uses 1.
            if (result == -1)
            {
                throw new BusinessException(CrmCommon.NAME_ISEXIST);
            }
            //更新部门时，如果有指定负责人，更新对应员工上下级关系
            if (node.Type == TreeType.Department)
            {
                // For departments the leader update always runs. A null leader becomes an empty
                // string, so an update without a leader still reaches UpdateLeader with an empty
                // value, unlike AppendNode, which skips the call.
                if (node.LeaderTypeID == null)
                {
                    node.LeaderTypeID = string.Empty;
                }
                // The department is identified by node.TypeID here, whereas AppendNode uses the id
                // returned by the insert.
                DAL.UpdateLeader(node.TypeID, node.LeaderTypeID);
            }
        }

        /// <summary>
        /// 根据节点id移除相应节点，如果存在子节点则报异常
        /// </summary>
        /// <param name="ids">节点id数组</param>
        public void RemoveNodes(int[] ids, int templateId)
        {
            // The tree configuration is always resolved with template 1, while templateId is
            // passed to DeleteNodes separately. Whether child nodes block the delete is decided
            // inside the DAL.
            try
            {
                //获取节点配置
                TreeTypeInfo typeInfo = GetTreeTypeInfo(this.CurrentUserInfo, this._type, 1);
                //删除节点
                DAL.DeleteNodes(ids, typeInfo, templateId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }

        /// <summary>
        /// 获取节点
        /// </summary>
        /// <param name="typeInfo">目录类型</param>
        /// <param name="id">标识</param>
        /// <returns></returns>
        public TreeNodeInfo GetNode(TreeTypeInfo typeInfo, int id)
        {
            try
            {
                // A missing row, meaning the DAL returned null, becomes TREE_NODE_NOTFIND rather
                // than a null result.
                DataRow row = DAL.SelectNode(typeInfo, id);
                if (row == null)
                {
                    throw new BusinessException(CrmCommon.TREE_NODE_NOTFIND);
                }
                // The node is typed with the manager's _type, not with typeInfo.Type.
                return new TreeNodeInfo(row, _type);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }

        }

        /// <summary>
        /// 获取节点
        /// </summary>
        /// <param name="typeInfo">目录类型</param>
        /// <param name="typeId">10位字段，指对象本身的TypeId</param>
        /// <returns></returns>
        public TreeNodeInfo GetNode(TreeTypeInfo typeInfo, string typeId)
        {
            try
            {
                // Same as the integer overload, but the lookup uses the node's string TypeId
                // instead of its numeric id.
                DataRow row = DAL.SelectNode(typeInfo, typeId);
                if (row == null)
                {
                    throw new BusinessException(CrmCommon.TREE_NODE_NOTFIND);
                }
                return new TreeNodeInfo(row, _type);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }

        }

        /// <summary>
        /// 获取列表
        /// </summary>
        /// <param name="curUser"></param>
        /// <param name="coTempId">当 type为：客户资料主分类，产品分类，流程分类 扩展，联系人扩展，单据标签扩展资料1【1、2、3、12、13及13至20】时，该字段才有意义。</param>
        /// <returns></returns>
        public List<TreeNodeInfo> GetList(LoginUserInfo curUser, int coTempId = 1)
        {
            try
            {
                List<TreeNodeInfo> list = new List<TreeNodeInfo>();
                // The configuration is resolved for CurrentUserInfo, while the curUser argument is
                // what SelectList receives. coTempId only changes the result for kinds whose
                // filter or display name depends on the template.
                TreeTypeInfo typeInfo = GetTreeTypeInfo(CurrentUserInfo, _type, coTempId);
                DataTable dt = DAL.SelectList(typeInfo, curUser);
                // An empty table yields an empty list, not an error.
                foreach (DataRow dr in dt.Rows)
                {
                    list.Add(new TreeNodeInfo(dr, _type));
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }

        /// <summary>
        /// 修改序列设置
        /// </summary>
        /// <param name="orderSetting">序列字符串【,表分隔】</param>
        /// <param name="typeInfo">节点配置实体</param>
        public void ModifyOrderSetting(string orderSetting, TreeTypeInfo typeInfo)
        {
            try
            {
                // The comma-separated order string is handed to the DAL unchanged; no parsing or
                // validation happens here.
                DAL.UpdateOrderSetting(orderSetting, typeInfo);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }
        /// <summary>
        /// 获取子节点
        /// </summary>
        /// <param name="typeid">父id</param>
        /// <returns>节点集合</returns>
        public List<TreeNodeInfo> GetChildren(string typeid, int coTempId)
        {
            try
            {
                List<TreeNodeInfo> list = new List<TreeNodeInfo>();
                // Only the direct children that SelectChildren returns for typeid are converted,
                // in the row order the DAL gives.
                TreeTypeInfo typeInfo = GetTreeTypeInfo(CurrentUserInfo, _type, coTempId);
                DataTable dt = DAL.SelectChildren(typeInfo, typeid);
                foreach (DataRow row in dt.Rows)
                {
                    list.Add(new TreeNodeInfo(row, _type));
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }
        /// <summary>
        /// 指定节点是否有子节点
        /// </summary>
        /// <param name="typeid">父id</param>
        /// <returns></returns>
        public bool HasChildren(string typeid, int coTempId)
        {
            try
            {
                TreeTypeInfo typeInfo = GetTreeTypeInfo(CurrentUserInfo, _type, coTempId);
                // The DAL returns a count, so any positive number means the node has children and
                // zero means none.
                return DAL.SelectChildrenAmount(typeInfo, typeid) > 0;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }


        /// <summary>
        /// 获取指定条件下的列表记录数
        /// </summary>
        /// <param name="typeid">父id</param>
        public ListAndTotalCount<TreeNodeInfo> GetChildrenWithTotalCount(string typeid, int coTempId = 1)
        {
            // TotalCount is simply the number of children returned. No paging is done, so List and
            // TotalCount always agree.
            List<TreeNodeInfo> data = GetChildren(typeid, coTempId);

            return new ListAndTotalCount<TreeNodeInfo> { List = data, TotalCount = data.Count };
        }



        /// <summary>
        /// The tree of a list page's quick filter (ListViewFast): the tree of template 1.
        /// </summary>
        public static TreeTypeInfo GetTreeTypeInfo(LoginUserInfo currentUserInfo, TreeType tType, TreeManageType manageType)
        {
            // manageType is not used. The call binds to the int overload with template 1, so this
            // gives the same result as GetTreeTypeInfo(user, tType).
            return GetTreeTypeInfo(currentUserInfo, tType, 1);
        }

        /// <summary>
        /// 根据TreeType得到相应的实体
        /// </summary>
        /// <param name="currentUserInfo">用户信息</param>
        /// <param name="tType">目录类型</param>
        /// <param name="coTempId">当 type为：客户资料主分类，产品分类，流程分类 扩展，联系人扩展，单据标签扩展资料1【1、2、3、12、13及13至20】时，该字段才有意义。</param>
        /// <returns>实体对象</returns>
        public static TreeTypeInfo GetTreeTypeInfo(LoginUserInfo currentUserInfo, TreeType tType, int coTempId = 1)
        {
            // Both DAL objects are created on every call, whatever the case. Only the
            // template-field lookups and the department root query use them.
            TreeTypeInfo treeTypeInfo = null;
            //模板字段管理类
            TemplateFieldManagerDAL fieldDAL = new TemplateFieldManagerDAL();
            //目录公用管理类
            TreeCommonManagerDAL dalTreeCommon = new TreeCommonManagerDAL();

            // Each case builds a new TreeTypeInfo, so callers can change the result without
            // affecting later calls.
            switch (tType)
            {
                // These view kinds read the Employee, Department, Ptype or Btype tables with root
                // "00000", an empty filter and a fixed display name. None of them depends on
                // coTempId or the user.
                case TreeType.视图客户负责人归类:
                    treeTypeInfo = new TreeTypeInfo
                    {
                        TableName = "Employee",
                        ParentIDName = "ParId",
                        RootID = "00000",
                        DisplayName = "所有",
                        SqlWhere = string.Empty
                    };
                    break;
                case TreeType.视图客户部门归类:
                    treeTypeInfo = new TreeTypeInfo
                    {
                        TableName = "Department",
                        ParentIDName = "ParId",
                        RootID = "00000",
                        DisplayName = "所有",
                        SqlWhere = string.Empty
                    };
                    break;
                case TreeType.视图客户部门类型归类:
                    treeTypeInfo = new TreeTypeInfo
                    {
                        TableName = "Department",
                        ParentIDName = "ParId",
                        RootID = "00000",
                        DisplayName = "所有",
                        SqlWhere = string.Empty
                    };
                    break;
                case TreeType.视图产品归类:
                    treeTypeInfo = new TreeTypeInfo
                    {
                        TableName = "Ptype",
                        ParentIDName = "ParId",
                        RootID = "00000",
                        DisplayName = "所有",
                        SqlWhere = string.Empty
                    };
                    break;
                case TreeType.视图产品归类报价:
                    treeTypeInfo = new TreeTypeInfo
                    {
                        TableName = "Ptype",
                        ParentIDName = "ParId",
                        RootID = "00000",
                        DisplayName = "所有",
                        SqlWhere = string.Empty
                    };
                    break;
                case TreeType.视图下属客户归类:
                    treeTypeInfo = new TreeTypeInfo
                    {
                        TableName = "Btype",
                        ParentIDName = "ParId",
                        RootID = "00000",
                        DisplayName = "所有",
                        SqlWhere = string.Empty
                    };
                    break;
                case TreeType.视图下属客户部门归类:
                    treeTypeInfo = new TreeTypeInfo
                    {
                        TableName = "Btype",
                        ParentIDName = "ParId",
                        RootID = "00000",
                        DisplayName = "所有",
                        SqlWhere = string.Empty
                    };
                    break;
                case TreeType.视图下属客户部门类型归类:
                    treeTypeInfo = new TreeTypeInfo
                    {
                        TableName = "Btype",
                        ParentIDName = "ParId",
                        RootID = "00000",
                        DisplayName = "所有",
                        SqlWhere = string.Empty
                    };
                    break;
                case TreeType.视图下属客户分类归类:
                    treeTypeInfo = new TreeTypeInfo
                    {
                        TableName = "Btype",
                        ParentIDName = "ParId",
                        RootID = "00000",
                        DisplayName = "所有",
                        SqlWhere = string.Empty
                    };
                    break;
                case TreeType.视图下属客户负责人归类:
                    treeTypeInfo = new TreeTypeInfo
                    {
                        TableName = "Btype",
                        ParentIDName = "ParId",
                        RootID = "00000",
                        DisplayName = "所有",
                        SqlWhere = string.Empty
                    };
                    break;
                case TreeType.视图客户:
                    treeTypeInfo = new TreeTypeInfo
                    {
                        TableName = "Btype",
                        ParentIDName = "ParId",
                        RootID = "00000",
                        DisplayName = "所有客户",
                        SqlWhere = string.Empty
                    };
                    break;
                // Product, service and sales-task categories use five-character roots of "00001"
                // with no filter and share TreeDefaultOperation. Their parent column is
                // ParentTypeID for products and ParentID for the other two.
                case TreeType.CommodityStyle:
                    treeTypeInfo = new TreeTypeInfo
                    {
                        TableName = "CRM_CommodityStyle",
                        ParentIDName = "ParentTypeID",
                        RootID = "00001",
                        DisplayName = "产品分类",
                        SqlWhere = string.Empty,
                        OperationAction = "TreeDefaultOperation"
                    };
                    break;
                case TreeType.Department:
                    // The department root is read from the database rather than fixed. Rows are
                    // limited to TypeIds that start with it, so a root of "00001" becomes the
                    // filter " TypeId like '00001%' ".
                    string rootId = dalTreeCommon.SelectRootId(tType, RightModuleViewType.公共部门);
                    string worksql = string.Empty;
                    if (!string.IsNullOrEmpty(rootId))
                    {
                        worksql = string.Format(" TypeId like '{0}%' ", rootId);
                    }
                    else
                    {
                        // When no root is found, a filter that is always false makes department
                        // queries return no rows instead of the whole table.
                        worksql = " 1=2 ";
                    }
                    treeTypeInfo = new TreeTypeInfo
                    {
                        TableName = "CRM_Department",
                        ParentIDName = "ParentID",
                        RootID = rootId,
                        DisplayName = "部门",
                        SqlWhere = worksql,
                        OperationAction = "TreeDepartmentOperation"
                    };
                    break;
                case TreeType.ServiceCategory:
                    treeTypeInfo = new TreeTypeInfo
                    {
                        TableName = "CRM_ServiceManageStyle",
                        ParentIDName = "ParentID",
                        RootID = "00001",
                        DisplayName = "服务主分类",
                        SqlWhere = string.Empty,
                        OperationAction = "TreeDefaultOperation"
                    };
                    break;
                case TreeType.SaleTaskCategory:
                    treeTypeInfo = new TreeTypeInfo
                    {
                        TableName = "CRM_SalesTaskStyle",
                        ParentIDName = "ParentID",
                        RootID = "00001",
                        DisplayName = "跟单主分类",
                        SqlWhere = string.Empty,
                        OperationAction = "TreeDefaultOperation"
                    };
                    break;
                // Customer extension classifications are scoped to a template: their six-character
                // root is "000001", the filter selects rows of coTempId, and the display name is
                // that template's label for the matching tag field.
                case TreeType.客户扩展资料1:
                    //配置对象
                    treeTypeInfo = new TreeTypeInfo
                    {
                        TableName = "CRM_InterunitClassification1",
                        ParentIDName = "ParentID",
                        RootID = "000001",
                        DisplayName = fieldDAL.SelectDisplayNameByField("TAG_INTERUNIT_CLASSIFICATION1", coTempId),
                        SqlWhere = " CoTempletID=" + coTempId + " "
                    };
                    break;
                case TreeType.客户扩展资料2:

                    //配置对象
                    treeTypeInfo = new TreeTypeInfo
                    {
                        TableName = "CRM_InterunitClassification2",
                        ParentIDName = "ParentID",
                        RootID = "000001",
                        DisplayName = fieldDAL.SelectDisplayNameByField("TAG_INTERUNIT_CLASSIFICATION2", coTempId),
                        SqlWhere = " CoTempletID=" + coTempId + " "
                    };
                    break;
                case TreeType.客户扩展资料3:
                    //配置对象
                    treeTypeInfo = new TreeTypeInfo
                    {
                        TableName = "CRM_InterunitClassification3",
                        ParentIDName = "ParentID",
                        RootID = "000001",
                        DisplayName = fieldDAL.SelectDisplayNameByField("TAG_INTERUNIT_CLASSIFICATION3", coTempId),
                        SqlWhere = " CoTempletID=" + coTempId + " "
                    };
                    break;
                case TreeType.客户扩展资料4:
                    //配置对象
                    treeTypeInfo = new TreeTypeInfo
                    {
                        TableName = "CRM_InterunitClassification4",
                        ParentIDName = "ParentID",
                        RootID = "000001",
                        DisplayName = fieldDAL.SelectDisplayNameByField("TAG_INTERUNIT_CLASSIFICATION4", coTempId),
                        SqlWhere = " CoTempletID=" + coTempId + " "
                    };
                    break;
                case TreeType.客户扩展资料5:
                    //配置对象
                    treeTypeInfo = new TreeTypeInfo
                    {
                        TableName = "CRM_InterunitClassification6",
                        ParentIDName = "ParentID",
                        RootID = "000001",
                        DisplayName = fieldDAL.SelectDisplayNameByField("TAG_INTERUNIT_EXPANFIELD1", coTempId),
                        SqlWhere = " CoTempletID=" + coTempId + " "
                    };
                    break;
                case TreeType.客户扩展资料6:

                    //配置对象
                    treeTypeInfo = new TreeTypeInfo
                    {
                        TableName = "CRM_InterunitClassification7",
                        ParentIDName = "ParentID",
                        RootID = "000001",
                        DisplayName = fieldDAL.SelectDisplayNameByField("TAG_INTERUNIT_EXPANFIELD2", coTempId),
                        SqlWhere = " CoTempletID=" + coTempId + " "
                    };
                    break;
                case TreeType.客户扩展资料7:

                    //配置对象
                    treeTypeInfo = new TreeTypeInfo
                    {
                        TableName = "CRM_InterunitClassification8",
                        ParentIDName = "ParentID",
                        RootID = "000001",
                        DisplayName = fieldDAL.SelectDisplayNameByField("TAG_INTERUNIT_EXPANFIELD3", coTempId),
                        SqlWhere = " CoTempletID=" + coTempId + " "
                    };
                    break;
                // Contact extension trees share CRM_ExpanTableForTree. Rows are separated by the
                // CustomConfigID of the extension field for coTempId, and the label comes from
                // Field26 or Field27.
                case TreeType.联系人扩展资料1:

                    //配置对象
                    treeTypeInfo = new TreeTypeInfo
                    {
                        TableName = "CRM_ExpanTableForTree",
                        ParentIDName = "ParentID",
                        RootID = "001",
                        DisplayName = fieldDAL.SelectDisplayNameByField("Interunit", "Field26", coTempId),
                        SqlWhere = " CustomConfigID=" + fieldDAL.SelectExpandFieldIDByField("Interunit", "扩展资料20", coTempId) + " "
                    };
                    break;
                case TreeType.联系人扩展资料2:

                    //配置对象
                    treeTypeInfo = new TreeTypeInfo
                    {
                        TableName = "CRM_ExpanTableForTree",
                        ParentIDName = "ParentID",
                        RootID = "001",
                        DisplayName = fieldDAL.SelectDisplayNameByField("Interunit", "Field27", coTempId),
                        SqlWhere = " CustomConfigID=" + fieldDAL.SelectExpandFieldIDByField("Interunit", "扩展资料21", coTempId) + " "
                    };
                    break;
                // Customer main categories set no SqlWhere and instead name a template column and
                // an extra IsAudit column for the DAL to use.
                case TreeType.InterunitStyle:
                    treeTypeInfo = new TreeTypeInfo
                    {
                        TableName = "CRM_InterunitStyle",
                        UsetempletColumnName = "UsetempletID",
                        OtherColumnNames = new string[] { "IsAudit" },
                        ParentIDName = "ParentID",
                        RootID = "00001",
                        DisplayName = "客户主分类"
                    };
                    break;
                // Workflow types have a fixed three-character root and no filter.
                case TreeType.WorkFlowType:

                    //配置对象
                    treeTypeInfo = new TreeTypeInfo
                    {
                        TableName = "WF_MainType",
                        ParentIDName = "ParentTypeID",
                        RootID = "001",
                        DisplayName = "流程分类",
                        SqlWhere = string.Empty
                    };
                    break;
            }

            // Any TreeType without a case is reported as an unknown enum value instead of
            // returning null.
            if (treeTypeInfo == null)
            {
                throw new BusinessException(UILang.Base.ENUMTYPE_UNKNOW);
            }
            // The requested type is stamped on the result so that later DAL calls know which kind
            // of tree they are handling.
            treeTypeInfo.Type = tType;
            return treeTypeInfo;
        }
    }
}
