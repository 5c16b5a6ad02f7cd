/*
 * Provides the business operations for the department tree: listing, adding, renaming, reordering,
 * removing and moving departments, and looking up a name, all through DepartmentManagerDAL. Add
 * and Edit check that the name is not already used under the same parent before writing. Remove
 * refuses a department that has sub-departments, moves its data to a replacement department, calls
 * the department-change plugins, then deletes the row and writes a log entry. DepartmentMove calls
 * the plugins with the department's TypeID before and after the move. Application exceptions pass
 * up unchanged, while other exceptions are logged and replaced by a ProgramException that carries
 * only the original message.
 */
using System;
using System.Collections.Generic;
using System.Data;

using ZalvoLio.Model;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.OutSidePlugInterface;
using ZalvoLio.OutSidePlugInterfaceManager;

namespace ZalvoLio.Business.SystemManage
{
    public class DepartmentManager : CrmBllBase
    {
        /// <summary>
        /// Data access object created in the constructor and used by every method here; all queries
        /// and stored procedure calls go through it.
        /// </summary>
        private DepartmentManagerDAL dmDAL;
        private EmployeeManagerDAL emDAL;

        public DepartmentManager(LoginUserInfo m_loginuserinfgo)
            : base(m_loginuserinfgo)
        {
            dmDAL = new DepartmentManagerDAL();
            emDAL = new EmployeeManagerDAL();
        }

        /// <summary>
        /// 获取部门
        /// </summary>
        /// <param name="isActive">获取有效部门</param>
        public DataTable GetDepartments(bool isActive, bool isManagePage = false,bool isShowOutDepartment=false)
        {
            try
            {
                // The list is scoped by the logged-in user's TypeID, which is sent to the data
                // layer as the viewer; the three flags pass through unchanged.
                return dmDAL.SelectDepartments(CurrentUserInfo.TypeID, isActive, isManagePage, isShowOutDepartment);
            }
            catch (CrmCustomException)
            {
                // Application exceptions are rethrown as they are; only other exceptions reach the
                // logging branch below.
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                ProgramException crmEx = new ProgramException(ex.Message);
                throw crmEx;
            }
        }

        /// <summary>
        /// 添加
        /// </summary>
        public void Add(DepartmentTreeNode treeNode)
        {
            try
            {
                if (!treeNode.Equals(null))
                {
                    // No TypeID is given to exclude, so any sibling under the same parent with the
                    // same name blocks the add; for example, adding "Sales" under a parent that
                    // already has "Sales" throws EXISTS_NAME and writes nothing.
                    if (!dmDAL.CheckIsExistsName(treeNode.ParentID, treeNode.Name))
                    {
                        dmDAL.Add(treeNode);
                    }
                    else
                    {
                        throw new BusinessException(UILang.DepartmentManage.EXISTS_NAME);
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                ProgramException crmEx = new ProgramException(ex.Message);
                throw crmEx;
            }
        }

        public void Edit(DepartmentTreeNode treeNode)
        {
            try
            {
                // Checks the new name against the siblings under ParentID, leaving out the node
                // itself, so saving it with its current name is allowed.
                if (!dmDAL.CheckIsExistsName(treeNode.ParentID, treeNode.Name, treeNode.TypeID))
                {
                    dmDAL.Edit(treeNode);
                }
                else
                {
                    throw new BusinessException(UILang.DepartmentManage.EXISTS_NAME);
                }
            }
            catch (BusinessException)
            {
                // Only BusinessException is rethrown unchanged here; every other exception type is
                // logged and wrapped by the branch below.
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                ProgramException crmEx = new ProgramException(ex.Message);
                throw crmEx;
            }
        }

        public void Sort(List<DepartmentTreeNode> nodes)
        {
            try
            {
                // The order comes from list position and starts at 1: for nodes [A, B, C], A gets
                // SortOrder 1, B gets 2 and C gets 3. Each node is written by its own call, and
                // the loop stops at the first exception. An empty list writes nothing.
                for (int i = 0; i < nodes.Count; i++)
                {
                    dmDAL.Sort(nodes[i], (i + 1));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                ProgramException crmEx = new ProgramException(ex.Message);
                throw crmEx;
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        public void Remove(string typeId, string newDepartTypeId)
        {
            try
            {
                // A department that still has sub-departments cannot be removed; the caller must
                // delete the children first.
                if (dmDAL.HasChidren(typeId))
                {
                    throw new BusinessException("此部门存在下级，请先删除下级部门！");
                }
                // The data is moved to the replacement department before the row is deleted, so
                // the plugins below run while the old department still exists.
                dmDAL.MoveInfoToNewDepartment(typeId, newDepartTypeId);
                //移动完数据后进行插件处理
                IEnumerable<IPlugin_DepartmentChange> enumPluginResult = Manager.Instance.GetPlugService<IPlugin_DepartmentChange>();
                if (enumPluginResult != null)
                {
                    foreach (IPlugin_DepartmentChange item in enumPluginResult)
                    {
                        // If a plugin throws, Delete is not reached, although the data move has
                        // already run.
                        item.DepartmentMoveData(CurrentUserInfo, typeId, newDepartTypeId);
                    }
                }

                // The log entry is written only after the delete has returned without error.
                dmDAL.Delete(typeId);
                //添加日志
                ZalvoLio.PubBusiness.LogManage.LogInfoManager.Singleton.AddLog(CurrentUserInfo,
                               LogAction.DelData, CrmBizObjectType.部门, "部门删除");
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                ProgramException crmEx = new ProgramException(ex.Message);
                throw crmEx;
            }
        }

        /// <summary>
        /// Null or unknown typeId: the data access call turns a null scalar into an empty name;
        /// other errors are logged and wrapped here.
        /// </summary>
        public string GetDepartmentName(string typeId)
        {
            try
            {
                return dmDAL.SelectDepartmentName(typeId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                ProgramException crmEx = new ProgramException(ex.Message);
                throw crmEx;
            }
        }

        /// <summary>
        /// 部门移动
        /// </summary>
        public void DepartmentMove(string ParTypeID, string DepTypeId)
        {
            try
            {
                string newDepTypeID;
                // The stored procedure reports the moved department's new TypeID through this out
                // value.
                dmDAL.DepartmentMove(ParTypeID, DepTypeId, out newDepTypeID);
                //移动部门成功后，进行插件接口调用
                IEnumerable<IPlugin_DepartmentChange> enumPluginResult = Manager.Instance.GetPlugService<IPlugin_DepartmentChange>();
                if (enumPluginResult != null)
                {
                    foreach (IPlugin_DepartmentChange item in enumPluginResult)
                    {
                        // Each plugin receives the department's TypeID from before the move and
                        // the new one from after it.
                        item.DepartmentMove(CurrentUserInfo, DepTypeId, newDepTypeID);
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                ProgramException crmEx = new ProgramException(ex.Message);
                throw crmEx;
            }
        }
    }
}
