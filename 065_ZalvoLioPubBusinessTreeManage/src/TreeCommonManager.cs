/*
 * Keeps category trees of many kinds (departments, customer types, sales-task, service, product,
 * contact classifications and others) for the logged-in user. It validates, inserts, updates and
 * deletes nodes, reads single nodes, child lists and whole tables, and maps each TreeType to a
 * TreeTypeInfo that names the table, parent column, root id, display text and row filter. An
 * instance is bound to one TreeType when it is built and holds one TreeCommonManagerDAL. Several
 * instance methods first call the static GetTreeTypeInfo and then pass its result to that DAL.
 * Writes for some types also store a leader or an examine list and add an operation log entry.
 * Most methods pass CrmCustomException through unchanged; they write any other exception to Logger
 * and throw a ProgramException that carries only its message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using ZalvoLio.Model;
using ZalvoLio.Common.Exception;
using ZalvoLio.PubBusiness.Template;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.PubBusiness.LogManage;
using ZalvoLio.Frame.Const;
using ZalvoLio.PubBusiness.ProductModules;
using UILang = ZalvoLio.Common.Resources.UILang;

namespace ZalvoLio.PubBusiness.TreeManage
{
    /// <summary>
    /// Business-layer manager for one tree type. CurrentUserInfo, which is read throughout, comes
    /// from the CrmBllBase base class, built from the login info given to the constructor.
    /// </summary>
    public class TreeCommonManager:Common.CrmBllBase
    {
        #region 字段
        /// <summary>
        /// 类型 (描述当前操作的具体类型)
        /// </summary>
        private TreeType _type = TreeType.部门分类;
        /// <summary>
        /// Data-access object created once in the constructor. GetTreeListTable builds its own
        /// local instance of the same type rather than using this field.
        /// </summary>
        TreeCommonManagerDAL DAL = null;
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="treeType">树类型</param>
        public TreeCommonManager(TreeType treeType, LoginUserInfo m_LoginUserInfo)
            : base(m_LoginUserInfo)
        {
            _type = treeType;
            DAL = new TreeCommonManagerDAL();
        }
        #endregion

        #region 树节点的维护
        /// <summary>
        /// Returns whatever the DAL reports about an existing external department. AppendNode reads
        /// a non-blank value from the same DAL call as "one already exists".
        /// </summary>
        public string GetOutDepartment()
        {
            return DAL.IsExitsOutDepartment();
        }

        /// <summary>
        /// 附加树节点
        /// </summary>
        /// <param name="node">节点</param>
        /// <returns>节点TypeID值</returns>
        public string AppendNode(TreeNodeInfo node)
        {
            try
            {
                // Blank or whitespace-only names are rejected before any depth check or database
                // access.
                if (string.IsNullOrWhiteSpace(node.Name))
                {
                    throw new BusinessException(CrmCommon.NAME_CONNOT_EMPTY);
                }

                // The depth limit for 客户类型 comes from integer division of the parent id's length
                // by 5. A ParentID of 100 characters gives 20 and is refused; 99 characters gives
                // 19 and passes. ParentID must be non-null here, otherwise Length throws and the
                // general catch wraps the error.
                if (node.Type == TreeType.客户类型 && node.ParentID.Length / 5 >= 20)
                {
                    throw new BusinessException(CrmCommon.NAME_LIMIT_20LEVEL);
                }

                // For these three types the same division must stay below 6. A ParentID of 30
                // characters gives 6 and is refused; 29 characters gives 5 and passes.
                if (node.Type == TreeType.跟单分类 || node.Type == TreeType.服务分类 || node.Type == TreeType.产品分类)
                {
                    if (node.ParentID.Length / 5 >= 6)
                    {
                        throw new BusinessException(CrmCommon.NAME_LIMIT_5LEVEL);
                    }
                }

                // These four types divide by 3 instead, with a limit of 10. A length of 30 gives
                // 10 and is refused; 27 gives 9 and passes.
                if (node.Type == TreeType.部门分类 || node.Type == TreeType.扩展信息1 || node.Type == TreeType.扩展信息2 || node.Type == TreeType.流程分类 )
                {
                    if (node.ParentID.Length / 3 >= 10)
                    {
                        throw new BusinessException(CrmCommon.NAME_LIMIT_9LEVEL);
                    }
                }
                else if (node.Type != TreeType.流程分类 && node.Type != TreeType.产品分类 && node.Type != TreeType.部门分类 && node.Type != TreeType.扩展信息1 && node.Type != TreeType.扩展信息2 && node.Type != TreeType.客户类型 && node.Type != TreeType.跟单分类 && node.Type != TreeType.服务分类)
                {
                    if (node.ParentID.Length / 5 >= 10)
                    {
                        throw new BusinessException(CrmCommon.NAME_LIMIT_9LEVEL);
                    }
                }

                // Only one external department may exist. When a new department is flagged
                // external and the DAL already returns a non-blank value, the method stops before
                // inserting anything.
                if (node.Type == TreeType.部门分类)
                {
                    if (node.IsExternal == true)
                    {
                        //后台判断，检测 外部机构是否只能存在1个
                        if (string.IsNullOrWhiteSpace(DAL.IsExitsOutDepartment()) == false)
                        {
                            throw new BusinessException(CrmCommon.OUT_DEPARTMENT_ISEXISTS);
                        }
                    }
                }
                
                string typeID;
                // The insert receives the current user's department type id and whether
                // ModuleValidateManager reports IsEssenceCRM. It returns a status code and hands
                // back the new node's TypeID through the out parameter.
                int result = DAL.InsertTreeNode(CurrentUserInfo.DepartmentTypeId, node, ModuleValidateManager.Instance.IsEssenceCRM, out typeID);
                // Status 1 maps to the name-already-exists message and 2 to the amount-over
                // message. Any other value counts as success, and typeID is returned.
                if (result == 1)
                {
                    throw new BusinessException(CrmCommon.NAME_ISEXIST);
                }
                if (result == 2)
                {
                    throw new BusinessException(CrmCommon.INTERUNITSTYLE_AMOUNTOVER);
                }

                // These follow-up writes need the TypeID assigned by the insert, so they must come
                // after it. A department's leader is stored only when one was supplied. A 客户类型
                // node always has its examine list written, whatever ExamineList holds.
                if (node.Type == TreeType.部门分类)
                {
                    if (!string.IsNullOrWhiteSpace(node.LeaderTypeID))
                    {
                        DAL.UpdateLeader(typeID, node.LeaderTypeID);
                    }
                }
                else if (node.Type == TreeType.客户类型)
                {
                    DAL.InsertOrUpdateExamine(typeID, node.ExamineList);
                }
                
                #region 日志记录

                // Only these four types get a log entry on insert. Every other type is added
                // without one.
                if (node.Type == TreeType.客户类型)
                    LogInfoManager.Singleton.AddLog(this.CurrentUserInfo, LogAction.客户主分类_添加, CrmBizObjectType.客户主分类, "客户主分类添加：名称【" + node.Name + "】");
                else if (node.Type == TreeType.跟单分类)
                    LogInfoManager.Singleton.AddLog(this.CurrentUserInfo, LogAction.跟单主分类_添加, CrmBizObjectType.跟单主分类, "跟单主分类添加：名称【" + node.Name + "】");
                else if (node.Type == TreeType.服务分类)
                    LogInfoManager.Singleton.AddLog(this.CurrentUserInfo, LogAction.服务主分类_添加, CrmBizObjectType.服务主分类, "服务主分类添加：名称【" + node.Name + "】");
                else if (node.Type == TreeType.部门分类)
                    LogInfoManager.Singleton.AddLog(this.CurrentUserInfo, LogAction.部门_添加, CrmBizObjectType.部门, "部门添加：名称【" + node.Name + "】");
                #endregion

                return typeID;
            }
            catch (CrmCustomException)
            {
                // Rethrowing here keeps business errors unwrapped for the caller. This clause has
                // to stay ahead of the general Exception clause.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure is written to the log with its full details. The caller
                // receives a ProgramException that carries only the original message.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 修改树节点
        /// </summary>
        /// <param name="node">节点</param>
        public void ModifyNode(TreeNodeInfo node)
        {
            // Unlike AppendNode, this method makes no depth or external-department check. It has
            // no try/catch either, so exceptions reach the caller exactly as thrown.
            if (string.IsNullOrWhiteSpace(node.Name))
            {
                throw new BusinessException(CrmCommon.NAME_CONNOT_EMPTY);
            }
            //执行
            int result = DAL.UpdateTreeNode(node);
            // UpdateTreeNode signals a duplicate name with -1, while AppendNode's insert uses 1
            // for that. No other return value is inspected.
            if (result == -1)
            {
                throw new BusinessException(CrmCommon.NAME_ISEXIST);
            }
            
            if (node.Type == TreeType.部门分类)
            {
                // The leader is always written for a department. A null LeaderTypeID is first
                // replaced with an empty string on the caller's own node object, so the DAL never
                // receives null.
                if (node.LeaderTypeID == null) node.LeaderTypeID = string.Empty;
                DAL.UpdateLeader(node.TypeID, node.LeaderTypeID);
            }
            else if (node.Type == TreeType.客户类型)
            {
                // The examine list is written on every update of a 客户类型 node, keyed by the node's
                // existing TypeID.
                DAL.InsertOrUpdateExamine(node.TypeID, node.ExamineList);
            }

            #region 日志记录

            // The log text includes the TypeID and the new name. Types other than these four are
            // updated without a log entry.
            if (node.Type == TreeType.客户类型)
                LogInfoManager.Singleton.AddLog(this.CurrentUserInfo, LogAction.客户主分类_修改, CrmBizObjectType.客户主分类, "客户主分类修改：TypeID值：【" + node.TypeID + "】 名称【" + node.Name + "】");
            else if (node.Type == TreeType.跟单分类)
                LogInfoManager.Singleton.AddLog(this.CurrentUserInfo, LogAction.跟单主分类_修改, CrmBizObjectType.跟单主分类, "跟单主分类修改：TypeID值：【" + node.TypeID + "】 名称【" + node.Name + "】");
            else if (node.Type == TreeType.服务分类)
                LogInfoManager.Singleton.AddLog(this.CurrentUserInfo, LogAction.服务主分类_修改, CrmBizObjectType.服务主分类, "服务主分类修改：TypeID值：【" + node.TypeID + "】 名称【" + node.Name + "】");
            else if (node.Type == TreeType.部门分类)
                LogInfoManager.Singleton.AddLog(this.CurrentUserInfo, LogAction.部门_修改, CrmBizObjectType.部门, "部门修改：TypeID值：【" + node.TypeID + "】 名称【" + node.Name + "】");
            #endregion
        }

        /// <summary>
        /// 删除节点
        /// </summary>
        /// <param name="ids"></param>
        /// <param name="templateId"></param>
        public void RemoveNodes(int[] ids, int templateId)
        {
            try
            {
                // Stays empty unless the tree is 客户类型.
                List<string> typeIds = new List<string>(); ;

                //如果是客户类型，则需要将审核人也删除
                if (this._type == TreeType.客户类型)
                {
                    // For 客户类型 the given ids are first resolved to TypeIDs. Examine records are
                    // deleted only when at least one TypeID was found, and always before the nodes
                    // themselves.
                    typeIds = DAL.SelectTreeTypeIDS(ids);
                    if (typeIds.Count > 0)
                    {
                        DAL.DeleteExamine(typeIds);
                    }
                }

                // The tree metadata is always built with company template 1 here. The templateId
                // argument goes only to DeleteNodes.
                TreeTypeInfo tTypeInfo = GetTreeTypeInfo(CurrentUserInfo, _type, 1);
                DAL.DeleteNodes(ids, tTypeInfo, templateId);

                #region 日志记录

                // Only these three types log a delete, and the text carries no ids. Department
                // deletions go unlogged here.
                if (this._type == TreeType.客户类型)
                    LogInfoManager.Singleton.AddLog(this.CurrentUserInfo, LogAction.客户主分类_删除, CrmBizObjectType.客户主分类, "客户主分类删除");
                else if (this._type == TreeType.跟单分类)
                    LogInfoManager.Singleton.AddLog(this.CurrentUserInfo, LogAction.跟单主分类_删除, CrmBizObjectType.跟单主分类, "跟单主分类删除");
                else if (this._type == TreeType.服务分类)
                    LogInfoManager.Singleton.AddLog(this.CurrentUserInfo, LogAction.服务主分类_删除, CrmBizObjectType.服务主分类, "服务主分类删除");
                #endregion
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 查询树节点
        /// <summary>
        /// 获取指定类型和Id的树节点信息
        /// </summary>
        /// <param name="typeInfo">类型信息</param>
        /// <param name="id">节点Id</param>
        /// <returns></returns>
        public TreeNodeInfo GetNode(TreeTypeInfo typeInfo, int id)
        {
            try
            {
                DataRow dr = DAL.SelectNode(typeInfo, id);
                // A missing row is reported as TREE_NODE_NOTFIND instead of returning null.
                if (dr == null)
                {
                    throw new BusinessException(CrmCommon.TREE_NODE_NOTFIND);
                }
                
                // The row is converted using this manager's _type, while the examine-list decision
                // below uses typeInfo.Type.
                TreeNodeInfo node = new TreeNodeInfo(dr, _type);
                if (typeInfo.Type == TreeType.客户类型)
                {
                    // For 客户类型 the examine list comes from a second query through GetExamineeList,
                    // which has its own catch handling.
                    node.ExamineList = GetExamineeList(node.TypeID);
                }
                return node;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取指定类型和Id的树节点信息
        /// </summary>
        /// <param name="typeInfo"></param>
        /// <param name="typeId">TypeID值</param>
        /// <returns></returns>
        public TreeNodeInfo GetNode(TreeTypeInfo typeInfo, string typeId)
        {
            try
            {
                // Looks the node up by its TypeID string. Unlike the int overload, this one never
                // loads the examine list, even for 客户类型.
                DataRow dr = DAL.SelectNode(typeInfo, typeId);
                if (dr == null)
                {
                    throw new BusinessException(CrmCommon.TREE_NODE_NOTFIND);
                }

                TreeNodeInfo node = new TreeNodeInfo(dr, _type);
                return node;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询所有1级节点结构的树,按照order1排序
        /// </summary>
        /// <param name="coTempId">公司模板号</param>        
        /// <returns>第一级树节点构成的集合</returns>
        public List<TreeNodeInfo> GetList(int coTempId = 1)
        {
            try
            {
                List<TreeNodeInfo> list = new List<TreeNodeInfo>();
                // The metadata uses this manager's type and the given template. SelectList
                // receives the user's TypeID with both flags false, the same call GetTreeListTable
                // makes when isManagePage and isShowOutDepartment are false.
                TreeTypeInfo typeInfo = GetTreeTypeInfo(CurrentUserInfo, _type, coTempId);
                DataTable dt = DAL.SelectList(typeInfo, CurrentUserInfo.TypeID,false,false);

                // Rows are converted in table order, and an empty table yields an empty list.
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
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 修改树节点排序规则
        /// </summary>
        /// <param name="orderSetting"></param>
        /// <param name="typeInfo"></param>       
        public void ModifyOrderSetting(string orderSetting, TreeTypeInfo typeInfo)
        {
            try
            {
                // orderSetting goes to the DAL exactly as given; nothing here checks it.
                DAL.UpdateOrderSetting(orderSetting, typeInfo);

                #region 日志记录

                // 用户组分类 is logged under the department sort action and object type, and only its
                // text tells it apart.
                if (_type == TreeType.客户类型)
                    LogInfoManager.Singleton.AddLog(this.CurrentUserInfo, LogAction.客户主分类_修改排序, CrmBizObjectType.客户主分类, "客户主分类排序");
                else if (_type == TreeType.跟单分类)
                    LogInfoManager.Singleton.AddLog(this.CurrentUserInfo, LogAction.跟单主分类_修改排序, CrmBizObjectType.跟单主分类, "跟单主分类排序");
                else if (_type == TreeType.服务分类)
                    LogInfoManager.Singleton.AddLog(this.CurrentUserInfo, LogAction.服务主分类_修改排序, CrmBizObjectType.服务主分类, "服务主分类排序");
                else if(_type == TreeType.部门分类)
                    LogInfoManager.Singleton.AddLog(this.CurrentUserInfo, LogAction.部门_修改排序, CrmBizObjectType.部门, "部门排序");
                else if(_type == TreeType.用户组分类)
                    LogInfoManager.Singleton.AddLog(this.CurrentUserInfo, LogAction.部门_修改排序, CrmBizObjectType.部门, "用户组排序");
                #endregion
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询所有1级节点结构的树,按照order1排序
        /// </summary>
        /// <param name="typeid">TypeID值</param>
        /// <param name="coTempId">公司模板号</param>  
        /// <param name="isManagePage">是否树管理界面</param>
        /// <param name="isOutDel">是否显示外部机构 bool型 父账户组管理新建单位时，主分类需传入true</param>
        /// <returns>第一级树节点构成的集合</returns>
        public List<TreeNodeInfo> GetChildren(string typeid, int coTempId, bool isManagePage = false, bool isOutDel = false)
        {
            try
            {
                List<TreeNodeInfo> list = new List<TreeNodeInfo>();
                // isManagePage goes only to GetTreeTypeInfo. For 部门分类 it switches the root between
                // the fixed management root and the user's own root. isOutDel goes only to the
                // children query.
                TreeTypeInfo typeInfo = GetTreeTypeInfo(CurrentUserInfo, _type, coTempId,isManagePage);
                DataTable dt = DAL.SelectChildren(typeInfo, typeid, isOutDel);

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
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据名字查询
        /// </summary>
        /// <param name="keyWords">关键字</param>
        /// <param name="isOutDel">是否显示外部机构</param>
        public ListAndTotalCount<TreeNodeInfo> GetListByName(string keyWords ,bool isOutDel = false)
        {
            try
            {
                List<TreeNodeInfo> list = new List<TreeNodeInfo>();
                // The search needs only the TreeType, not a TreeTypeInfo, so template and
                // management-page options have no effect here.
                DataTable dt = DAL.SelectListByName(_type, keyWords ,isOutDel);

                foreach (DataRow dr in dt.Rows)
                {
                    list.Add(new TreeNodeInfo(dr, _type));
                }

                // TotalCount is simply the number of rows returned, not a separate count query.
                return new ListAndTotalCount<TreeNodeInfo>() { List = list, TotalCount = list.Count };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 是否具有孩子节点
        /// </summary>
        /// <param name="typeid"></param>
        /// <param name="coTempId"></param>
        /// <returns></returns>
        public bool HasChildren(string typeid, int coTempId)
        {
            try
            {
                // Called with the manage-page flag left false, so for 部门分类 the root comes from the
                // user's own department scope.
                TreeTypeInfo typeInfo = TreeCommonManager.GetTreeTypeInfo(this.CurrentUserInfo, this._type, coTempId);
                int children = DAL.SelectChildrenAmount(typeInfo, typeid);
                // Any positive count means children exist; zero or less gives false.
                return children > 0;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询所有1级节点结构的树,按照order1排序
        /// </summary>
        /// <param name="typeid">TypeID值</param>     
        /// <returns>第一级树节点构成的集合</returns>
        public ListAndTotalCount<TreeNodeInfo> GetChildrenWithTotalCount(string typeid, int coTempId = 1, bool isManagePage = false, bool isOutDel = false)
        {
            // Same query as GetChildren, but coTempId is optional here and defaults to 1.
            // TotalCount is the size of the list just returned.
            List<TreeNodeInfo> list = GetChildren(typeid, coTempId, isManagePage, isOutDel);
            return new ListAndTotalCount<TreeNodeInfo>() { List = list, TotalCount = list.Count };
        }
        #endregion
        
        #region 创建TreeTypeInfo对象

        /// <summary>
        /// 创建TreeTypeInfo对象
        /// </summary>
        public static TreeTypeInfo GetTreeTypeInfo(LoginUserInfo currentUserInfo, TreeType tType, int coTempId = 1, bool isManagePage = false)
        {
            // Stays null when tType matches no case, which produces ENUMTYPE_UNKNOW below.
            TreeTypeInfo tTypeInfo = null;
            // Both DAL objects are created on every call. templateFieldDAL is used only by the
            // contact-classification and extended cases, and treeDAL only by 部门分类.
            TemplateFieldManagerDAL templateFieldDAL = new TemplateFieldManagerDAL();
            TreeCommonManagerDAL treeDAL = new TreeCommonManagerDAL();
            switch (tType)
            {
                // Each case fills in the table name, parent-id column, root id, display text and
                // filter. Several cases share identical settings and differ only in the enum value
                // stored in Type at the end; for example, all five 合作伙伴 cases use Btype with root
                // 00000.
                case TreeType.工作组分类:
                    tTypeInfo = new TreeTypeInfo()
                    {
                        TableName = "Employee",
                        ParentIDName = "ParId",
                        RootID = "00000",
                        DisplayName = "所有",
                        SqlWhere = string.Empty,
                    };
                    break;
                case TreeType.下级公司分类:
                    tTypeInfo = new TreeTypeInfo()
                    {
                        TableName = "Department",
                        ParentIDName = "ParId",
                        RootID = "00000",
                        DisplayName = "所有",
                        SqlWhere = string.Empty,
                    }; break;
                case TreeType.单位分类:
                    tTypeInfo = new TreeTypeInfo()
                    {
                        TableName = "Department",
                        ParentIDName = "ParId",
                        RootID = "00000",
                        DisplayName = "所有",
                        SqlWhere = string.Empty,
                    }; break;
                case TreeType.费用科目分类:
                    tTypeInfo = new TreeTypeInfo()
                    {
                        TableName = "Ptype",
                        ParentIDName = "ParId",
                        RootID = "00000",
                        DisplayName = "所有",
                        SqlWhere = string.Empty,
                    }; break;
                case TreeType.渠道分类:
                    tTypeInfo = new TreeTypeInfo()
                    {
                        TableName = "Ptype",
                        ParentIDName = "ParId",
                        RootID = "00000",
                        DisplayName = "所有",
                        SqlWhere = string.Empty,
                    }; break;
                case TreeType.合作伙伴地点:
                    tTypeInfo = new TreeTypeInfo()
                    {
                        TableName = "Btype",
                        ParentIDName = "ParId",
                        RootID = "00000",
                        DisplayName = "所有",
                        SqlWhere = string.Empty,
                    }; break;
                case TreeType.合作伙伴行业:
                    tTypeInfo = new TreeTypeInfo()
                    {
                        TableName = "Btype",
                        ParentIDName = "ParId",
                        RootID = "00000",
                        DisplayName = "所有",
                        SqlWhere = string.Empty,
                    }; break;
                case TreeType.合作伙伴规模:
                    tTypeInfo = new TreeTypeInfo()
                    {
                        TableName = "Btype",
                        ParentIDName = "ParId",
                        RootID = "00000",
                        DisplayName = "所有",
                        SqlWhere = string.Empty,
                    }; break;
                case TreeType.合作伙伴级别:
                    tTypeInfo = new TreeTypeInfo()
                    {
                        TableName = "Btype",
                        ParentIDName = "ParId",
                        RootID = "00000",
                        DisplayName = "所有",
                        SqlWhere = string.Empty,
                    }; break;
                case TreeType.合作伙伴性质:
                    tTypeInfo = new TreeTypeInfo()
                    {
                        TableName = "Btype",
                        ParentIDName = "ParId",
                        RootID = "00000",
                        DisplayName = "所有",
                        SqlWhere = string.Empty,
                    }; break;
                case TreeType.客户分类:
                    tTypeInfo = new TreeTypeInfo()
                    {
                        TableName = "Btype",
                        ParentIDName = "ParId",
                        RootID = "00000",
                        DisplayName = "所有客户",
                        SqlWhere = string.Empty,
                    }; break;
                case TreeType.产品分类:
                    // OperationAction is set only for 产品分类, 部门分类, 服务分类, 问题分类 and 跟单分类. The other
                    // cases leave it unassigned.
                    tTypeInfo = new TreeTypeInfo()
                    {
                        TableName = "CRM_CommodityStyle",
                        ParentIDName = "ParentTypeID",
                        RootID = "00001",
                        DisplayName = "产品分类",
                        SqlWhere = string.Empty,
                        OperationAction = "TreeDefaultOperation",
                    }; break;
                case TreeType.部门分类:
                    // The 部门分类 root depends on the caller. Management pages use the fixed root
                    // 001, and other callers ask the DAL for the root visible to the user in
                    // collection mode.
                    string rid = "";
                    if (isManagePage)
                    {
                        rid = "001";//管理页面，显示所有部门
                    }
                    else
                    {
                        rid = treeDAL.SelectRootId(currentUserInfo.TypeID, tType, RightModuleViewType.集合模式);
                    }
                    string sqlWhere = string.Empty;
                    // With a root, the filter keeps TypeIds that begin with it: root 001002 keeps
                    // 001002 and 001002001. With an empty root, the always-false condition 1=2
                    // returns no rows, so the user sees an empty tree.
                    if (!string.IsNullOrEmpty(rid))
                    {
                        sqlWhere = string.Format(" TypeId like '{0}%' ", rid);
                    }
                    else
                    {
                        sqlWhere = " 1=2 ";
                    }
                    tTypeInfo = new TreeTypeInfo()
                    {
                        TableName = "CRM_Department",
                        ParentIDName = "ParentID",
                        RootID = rid,
                        DisplayName = "部门",
                        SqlWhere = sqlWhere,
                        OperationAction = "TreeDepartmentOperation"
                    }; break;
                case TreeType.用户组分类:
                    // 用户组分类, 费用科目 and 活动类型 assign no ParentIDName or RootID, so those properties
                    // stay unset.
                    tTypeInfo = new TreeTypeInfo()
                    {
                        TableName = "CRM_LimitTemplet",
                        DisplayName = "用户组",
                        SqlWhere = string.Empty
                    }; break;
                case TreeType.费用科目:
                    tTypeInfo = new TreeTypeInfo()
                    {
                        TableName = "CRM_FeeStyle",
                        DisplayName = "费用科目",
                        SqlWhere = string.Empty
                    }; break;
                case TreeType.活动类型:
                    tTypeInfo = new TreeTypeInfo()
                    {
                        TableName = "CRM_ActivityStyle",
                        DisplayName = "活动类型",
                        SqlWhere = string.Empty
                    }; break;
                case TreeType.服务分类:
                    tTypeInfo = new TreeTypeInfo()
                    {
                        TableName = "CRM_ServiceManageStyle",
                        ParentIDName = "ParentID",
                        RootID = "00001",
                        DisplayName = "服务主分类",
                        SqlWhere = string.Empty,
                        OperationAction = "TreeDefaultOperation",
                        UsetempletColumnName = "UsetempletID",
                    }; break;
                case TreeType.问题分类:
                    tTypeInfo = new TreeTypeInfo()
                    {
                        TableName = "CRM_ServiceQuestionClassification",
                        ParentIDName = "ParentID",
                        RootID = "00001",
                        DisplayName = "问题分类",
                        SqlWhere = string.Empty,
                        OperationAction = "TreeDefaultOperation",
                    }; break;
                case TreeType.跟单分类:
                    tTypeInfo = new TreeTypeInfo()
                    {
                        TableName = "CRM_SalesTaskStyle",
                        ParentIDName = "ParentID",
                        RootID = "00001",
                        DisplayName = "跟单主分类",
                        SqlWhere = string.Empty,
                        OperationAction = "TreeDefaultOperation",
                    }; break;
                // The contact classifications and the three extended properties take their display
                // name from the template field settings for coTempId. Their filter restricts rows
                // to that CoTempletID, so each company template sees only its own rows of the
                // table.
                case TreeType.联系人分类1:
                    tTypeInfo = new TreeTypeInfo()
                    {
                        TableName = "CRM_InterunitClassification1",
                        ParentIDName = "ParentID",
                        RootID = "000001",
                        DisplayName = templateFieldDAL.SelectDisplayNameByField("TAG_INTERUNIT_CLASSIFICATION1", coTempId),
                        SqlWhere = " CoTempletID=" + coTempId + " "
                    }; break;
                case TreeType.联系人分类2:
                    tTypeInfo = new TreeTypeInfo()
                    {
                        TableName = "CRM_InterunitClassification2",
                        ParentIDName = "ParentID",
                        RootID = "000001",
                        DisplayName = templateFieldDAL.SelectDisplayNameByField("TAG_INTERUNIT_CLASSIFICATION2", coTempId),
                        SqlWhere = " CoTempletID=" + coTempId + " "
                    }; break;
                case TreeType.联系人分类3:
                    tTypeInfo = new TreeTypeInfo()
                    {
                        TableName = "CRM_InterunitClassification3",
                        ParentIDName = "ParentID",
                        RootID = "000001",
                        DisplayName = templateFieldDAL.SelectDisplayNameByField("TAG_INTERUNIT_CLASSIFICATION3", coTempId),
                        SqlWhere = " CoTempletID=" + coTempId + " "
                    }; break;
                case TreeType.联系人分类4:
                    tTypeInfo = new TreeTypeInfo()
                    {
                        TableName = "CRM_InterunitClassification4",
                        ParentIDName = "ParentID",
                        RootID = "000001",
                        DisplayName = templateFieldDAL.SelectDisplayNameByField("TAG_INTERUNIT_CLASSIFICATION4", coTempId),
                        SqlWhere = " CoTempletID=" + coTempId + " "
                    }; break;
                case TreeType.扩展属性1:
                    tTypeInfo = new TreeTypeInfo()
                    {
                        TableName = "CRM_InterunitClassification6",
                        ParentIDName = "ParentID",
                        RootID = "000001",
                        DisplayName = templateFieldDAL.SelectDisplayNameByField("TAG_INTERUNIT_EXPANFIELD1", coTempId),
                        SqlWhere = " CoTempletID=" + coTempId + " "
                    }; break;
                case TreeType.扩展属性2:
                    tTypeInfo = new TreeTypeInfo()
                    {
                        TableName = "CRM_InterunitClassification7",
                        ParentIDName = "ParentID",
                        RootID = "000001",
                        DisplayName = templateFieldDAL.SelectDisplayNameByField("TAG_INTERUNIT_EXPANFIELD2", coTempId),
                        SqlWhere = " CoTempletID=" + coTempId + " "
                    }; break;
                case TreeType.扩展属性3:
                    tTypeInfo = new TreeTypeInfo()
                    {
                        TableName = "CRM_InterunitClassification8",
                        ParentIDName = "ParentID",
                        RootID = "000001",
                        DisplayName = templateFieldDAL.SelectDisplayNameByField("TAG_INTERUNIT_EXPANFIELD3", coTempId),
                        SqlWhere = " CoTempletID=" + coTempId + " "
                    }; break;
                case TreeType.扩展信息1:
                    // 扩展信息1 and 扩展信息2 share one table and are told apart by CustomConfigID, which
                    // is looked up from the template for the named expand field. The display name
                    // is read from a different field of the same template.
                    tTypeInfo = new TreeTypeInfo()
                    {
                        TableName = "CRM_ExpanTableForTree",
                        ParentIDName = "ParentID",
                        RootID = "001",
                        DisplayName = templateFieldDAL.SelectDisplayNameByField("Interunit", "Field26", coTempId),
                        SqlWhere = " CustomConfigID=" + templateFieldDAL.SelectExpandFieldIDByField("Interunit", "扩展资料20", coTempId) + " "
                    }; break;
                case TreeType.扩展信息2:
                    tTypeInfo = new TreeTypeInfo()
                    {
                        TableName = "CRM_ExpanTableForTree",
                        ParentIDName = "ParentID",
                        RootID = "001",
                        DisplayName = templateFieldDAL.SelectDisplayNameByField("Interunit", "Field27", coTempId),
                        SqlWhere = " CustomConfigID=" + templateFieldDAL.SelectExpandFieldIDByField("Interunit", "扩展资料21", coTempId) + " "
                    }; break;
                case TreeType.客户类型:
                    // 客户类型 is filled in by property assignment. It adds the IsAudit extra column
                    // and the template column name and leaves SqlWhere unassigned.
                    TreeTypeInfo ti = new TreeTypeInfo();
                    ti.TableName = "CRM_InterunitStyle";
                    ti.UsetempletColumnName = "UsetempletID";
                    ti.OtherColumnNames = new string[] { "IsAudit" };
                    ti.ParentIDName = "ParentID";
                    ti.RootID = "00001";
                    ti.DisplayName = "客户主分类";
                    tTypeInfo = ti;
                    break;
                case TreeType.流程分类:
                    tTypeInfo = new TreeTypeInfo()
                    {
                        TableName = "WF_MainType",
                        ParentIDName = "ParentTypeID",
                        RootID = "001",
                        DisplayName = "流程分类",
                        SqlWhere = string.Empty,
                    }; break;
                case TreeType.消息中心订阅分类:
                    // The message-subscription tree uses root 000 and no filter. GetTreeListTable
                    // later prunes its rows by module rights.
                    tTypeInfo = new TreeTypeInfo()
                    {
                        TableName = "CRM_MessageSourceType",
                        ParentIDName = "ParentID",
                        RootID = "000",
                        DisplayName = "全部",
                        SqlWhere = string.Empty
                    }; break;
            }

            // A type with no case here fails with ENUMTYPE_UNKNOW instead of returning null.
            if (tTypeInfo == null)
            {
                throw new BusinessException(UILang.Base.ENUMTYPE_UNKNOW);
            }

            // Type is set after the switch, so every returned object records the requested enum
            // value, even where cases share settings.
            tTypeInfo.Type = tType;
            return tTypeInfo;
        }
        
        #endregion

        /// <summary>
        /// 获取审核人表记录
        /// </summary>
        /// <param name="typeId">TypeID值</param>
        /// <returns>审核人集合</returns>
        public List<TreeRangeInfo> GetExamineeList(string typeId)
        {
            try
            {
                List<TreeRangeInfo> list = new List<TreeRangeInfo>();
                // Each examine row for the given TypeID becomes one TreeRangeInfo; no rows gives
                // an empty list.
                DataTable dt = DAL.SelectExamineeList(typeId);

                foreach (DataRow dr in dt.Rows)
                {
                    list.Add(new TreeRangeInfo(dr));
                }

                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #region 根据类型获取树数据表
        /// <summary>
        /// 根据类型获取树数据表
        /// </summary>
        /// <param name="isManagePage">是否管理页面</param>
        /// <param name="defaultSelectList"></param>
        /// <param name="disabledNodeList"></param>
        /// <param name="tTypeInfo"></param>
        /// <param name="type">树类型</param>
        /// <param name="defaultSelectItems">默认选中的节点集合</param>
        /// <param name="disabledNodes">被禁用的节点集合</param>
        /// <param name="coTempletId">公司模板</param>
        /// <param name="isShowOutDepartment">是否显示外部机构</param>
        /// <returns></returns>
        public DataTable GetTreeListTable(TreeType type, ref List<string> defaultSelectList, ref List<string> disabledNodeList, ref TreeTypeInfo tTypeInfo, int coTempletId = 1, string defaultSelectItems = "", string disabledNodes = "", bool isManagePage = false, bool isShowOutDepartment = false)
        {
            try
            {
                // Module check first. Types that belong to a module IsValid rejects for the user's
                // TypeID throw before any query, and types not listed here pass straight through.
                switch (type)
                {
                    case TreeType.客户类型:
                    case TreeType.联系人分类1:
                    case TreeType.联系人分类2:
                    case TreeType.联系人分类3:
                    case TreeType.联系人分类4:
                    case TreeType.扩展属性1:
                    case TreeType.扩展属性2:
                    case TreeType.扩展属性3:
                    case TreeType.扩展信息1:
                    case TreeType.扩展信息2:
                        if (!ModuleValidateManager.Instance.IsValid(SoftWareMoudle.合作伙伴, CurrentUserInfo.TypeID))
                        {
                            throw new BusinessException(UILang.Base.CRMVersion_DisabledInterunitModule);
                        }
                        break;
                    case TreeType.跟单分类:
                        if (!ModuleValidateManager.Instance.IsValid(SoftWareMoudle.进销存, CurrentUserInfo.TypeID))
                        {
                            throw new BusinessException(UILang.Base.CRMVersion_DisabledSalesTaskModule);
                        }
                        break;
                    case TreeType.服务分类:
                        if (!ModuleValidateManager.Instance.IsValid(SoftWareMoudle.客户服务, CurrentUserInfo.TypeID))
                        {
                            throw new BusinessException(UILang.Base.CRMVersion_DisabledServiceModule);
                        }
                        break;
                    case TreeType.流程分类:
                        if (!ModuleValidateManager.Instance.IsValid(SoftWareMoudle.工作流, CurrentUserInfo.TypeID))
                        {
                            throw new BusinessException(UILang.Base.CRMVersion_DisabledWorkFlowModule);
                        }
                        break;
                    default: break;
                }

                // The three ref parameters act as outputs. All of them are overwritten, whatever
                // the caller passed in.
                tTypeInfo = GetTreeTypeInfo(CurrentUserInfo, type, coTempletId, isManagePage);
                // Split always returns at least one element. The default empty string therefore
                // gives a list holding one empty string rather than an empty list, and "a,b" gives
                // two entries.
                defaultSelectList = defaultSelectItems.Split(',').ToList();
                disabledNodeList = disabledNodes.Split(',').ToList();
                TreeCommonManagerDAL DAL = new TreeCommonManagerDAL();
                // This local DAL hides the field of the same name. SelectList receives both the
                // management-page flag and the external-department flag.
                DataTable result = DAL.SelectList(tTypeInfo, CurrentUserInfo.TypeID, isManagePage, isShowOutDepartment);
                // For the message-subscription tree, rows belonging to modules the user lacks
                // rights to are removed. Each row runs down the else-if chain and is collected at
                // its first match, so at most one branch applies per row. Matches use a
                // six-character TypeID prefix, an exact TypeID, or a Value prefix for task and
                // schedule rows.
                if (type == TreeType.消息中心订阅分类)
                {
                    //消息中心 "我要订阅" 界面 分类过滤
                    List<DataRow> drList = new List<DataRow>();
                    // The rights set is read once before the loop, so each row only runs string
                    // comparisons.
                    HashSet<SoftWareMoudle> hasRightModules = ModuleValidateManager.Instance.ModulesOfHasRight(CurrentUserInfo.TypeID);
                    bool hasOAAccess = hasRightModules.Contains(SoftWareMoudle.OA);
                    bool taskAccess = hasRightModules.Contains(SoftWareMoudle.任务管理);
                    bool calendarAccess = hasRightModules.Contains(SoftWareMoudle.日历任务);
                    bool crmAccess = hasRightModules.Contains(SoftWareMoudle.合作伙伴);
                    bool salesAccess = hasRightModules.Contains(SoftWareMoudle.进销存);
                    bool serviceAccess = hasRightModules.Contains(SoftWareMoudle.客户服务);
                    bool templateQueryAccess = hasRightModules.Contains(SoftWareMoudle.报表中心);
                    bool salesManageAccess = hasRightModules.Contains(SoftWareMoudle.销售管理);
                    bool featuresAccess = hasRightModules.Contains(SoftWareMoudle.数据分析);
                    bool mallAccess = hasRightModules.Contains(SoftWareMoudle.销售前端);
                    bool workFolwAccess = hasRightModules.Contains(SoftWareMoudle.工作流);
                    bool expandFuncAccess = hasRightModules.Contains(SoftWareMoudle.行业扩展应用);
                    bool essence = ModuleValidateManager.Instance.IsEssenceCRM;
                    foreach (DataRow dr in result.Rows)
                    {
                        // The length checks keep Substring from throwing on TypeIDs shorter than
                        // the prefix. For example, with no OA right, TypeID 001001003 starts with
                        // 001001 and is collected.
                        if (!hasOAAccess && dr["TypeID"].ToString().Length >= 6 && dr["TypeID"].ToString().Substring(0, 6) == "001001")
                        {
                            drList.Add(dr);
                        }
                        else if (!taskAccess && !calendarAccess && dr["TypeID"].ToString().Length >= 6 && dr["TypeID"].ToString().Substring(0, 6) == "001002")
                        {
                            // Rows under 001002 are dropped as a group only when both the task and
                            // calendar rights are missing. With just one of them missing, the
                            // Value tests below decide row by row.
                            drList.Add(dr);
                        }
                        else if (!taskAccess && dr["Value"].ToString().Length >= 6 && dr["Value"].ToString().Substring(0, 6).ToLower() == "mytask")
                        {
                            // ToLower makes the Value comparison case-insensitive, so a Value
                            // starting with MyTask or MYTASK matches too.
                            drList.Add(dr);
                        }
                        else if (!calendarAccess && dr["Value"].ToString().Length >= 8 && dr["Value"].ToString().Substring(0, 8).ToLower() == "schedule")
                        {
                            drList.Add(dr);
                        }
                        else if (!crmAccess && dr["TypeID"].ToString().Length >= 6 && dr["TypeID"].ToString().Substring(0, 6) == "001003")
                        {
                            drList.Add(dr);
                        }
                        else if (!essence && !salesAccess && dr["TypeID"].ToString().Length >= 6 && dr["TypeID"].ToString().Substring(0, 6) == "001004")
                        {
                            drList.Add(dr);
                        }
                        else if (essence && (dr["TypeID"].ToString() == "001004001" || dr["TypeID"].ToString() == "001004002" || dr["TypeID"].ToString() == "001004003"))
                        {
                            // In the essence edition these three exact TypeIDs are dropped
                            // whatever the user's rights. Outside that edition, the branch above
                            // drops the whole 001004 group only when the sales right is missing.
                            drList.Add(dr);
                        }
                        else if (!serviceAccess && dr["TypeID"].ToString().Length >= 6 && dr["TypeID"].ToString().Substring(0, 6) == "001005")
                        {
                            drList.Add(dr);
                        }
                        else if (!templateQueryAccess && dr["TypeID"].ToString().Length >= 6 && dr["TypeID"].ToString().Substring(0, 6) == "001006")
                        {
                            drList.Add(dr);
                        }
                        else if (!salesManageAccess && dr["TypeID"].ToString().Length >= 6 && (dr["TypeID"].ToString().Substring(0, 6) == "001007" || dr["TypeID"].ToString().Substring(0, 6) == "001024" || dr["TypeID"].ToString().Substring(0, 6) == "001025"))
                        {
                            // Three prefixes depend on the same sales-management right.
                            drList.Add(dr);
                        }
                        else if (!featuresAccess && dr["TypeID"].ToString().Length >= 6 && dr["TypeID"].ToString().Substring(0, 6) == "001008")
                        {
                            drList.Add(dr);
                        }
                        else if (!mallAccess && dr["TypeID"].ToString().Length >= 6 && dr["TypeID"].ToString().Substring(0, 6) == "001009")
                        {
                            drList.Add(dr);
                        }
                        else if (!workFolwAccess && dr["TypeID"].ToString().Length >= 6 && dr["TypeID"].ToString().Substring(0, 6) == "001010")
                        {
                            drList.Add(dr);
                        }
                        else if (!expandFuncAccess && dr["TypeID"].ToString().Length >= 6 && (dr["TypeID"].ToString().Substring(0, 6) == "001014" || dr["TypeID"].ToString().Substring(0, 6) == "001015" || dr["TypeID"].ToString().Substring(0, 6) == "001016"))
                        {
                            // The three extension prefixes all depend on the industry-extension
                            // right.
                            drList.Add(dr);
                        }
                        //销售基础为 “产品资料的用户才能显示产品分类
                        else if (!mallAccess && !salesAccess && dr["TypeID"].ToString().Length >= 6 && dr["TypeID"].ToString().Substring(0, 6) == "001022")
                        {
                            // The 001022 group stays as long as either the mall right or the sales
                            // right is present.
                            drList.Add(dr);
                        }
                    }
                    foreach (DataRow item in drList)
                    {
                        // Rows are removed in a second pass, because removing them from
                        // result.Rows inside the foreach above would invalidate that enumeration.
                        result.Rows.Remove(item);
                    }
                }
                // Outside management pages, rows of these three types whose HasRight column is not
                // "1" are added to disabledNodeList, after any entries the caller supplied. The
                // table returned for these types must therefore contain a HasRight column.
                if (!isManagePage && (type == TreeType.客户类型 || type == TreeType.跟单分类 || type == TreeType.服务分类))
                {
                    foreach (DataRow dr in result.Rows)
                    {
                        if (dr["HasRight"].ToString() != "1")
                        {
                            disabledNodeList.Add(dr["TypeID"].ToString());
                        }
                    }
                }

                return result;
            }
            catch (Exception exp)
            {
                // Every exception is rethrown here without the logging and ProgramException
                // wrapping that the other methods apply.
                throw exp;
            }
        }
        #endregion
    }
}
