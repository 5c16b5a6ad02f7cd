/*
 * Business operations on the department tree. It lists departments with an added summary column,
 * adds and edits nodes after checking that the name is unique under the same parent, renumbers
 * sibling order, and removes a department after moving its data to another one. Every operation
 * shown goes through the single DepartmentManagerDAL created in the constructor. Unexpected
 * exceptions are logged and rethrown as ProgramException. Most methods let CrmCustomException
 * through unchanged, but Edit lets only BusinessException through.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
using ZalvoLio.DAL;
using UILang = ZalvoLio.Common.Resources.UILang;

namespace ZalvoLio.BLL
{
    /// <summary>
    /// 部门管理BLL
    /// </summary>
    public class DepartmentManager:CrmBllBase
    {
        /// <summary>
        /// Created once per manager in the constructor and shared by every method of this instance.
        /// </summary>
        private DepartmentManagerDAL dmDAL;
        private EmployeeManagerDAL emDAL;

        public DepartmentManager()
        {
            dmDAL = new DepartmentManagerDAL();
            emDAL = new EmployeeManagerDAL();
        }

        /// <summary>
        /// 得到部门列表
        /// </summary>
        /// <param name="isActive"></param>
        /// <returns></returns>
        public DataTable GetDepartments(Boolean isActive)
        {
            try
            {
                DataTable departments = dmDAL.SelectDepartments(isActive);
                // The string column "summary" is appended to the table the DAL returned and filled
                // row by row with the department name, so callers binding to "summary" get the
                // name text.
                departments.Columns.Add("summary", Type.GetType("System.String"));
                foreach (DataRow dr in departments.Rows)
                {
                    // ToString turns a DBNull name into an empty summary rather than throwing.
                    dr["summary"] = dr["Name"].ToString();
                }
                return departments;
            }
            catch (CrmCustomException) { throw; }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 增加部门
        /// </summary>
        /// <param name="treeNode"></param>
        public void Add(DepartmentTreeNode treeNode)
        {
            try
            {
                // A null node is ignored silently: nothing is added and no exception is raised.
                if (treeNode != null)
                {
                    // Uniqueness is checked only among nodes with the same ParentID, so two
                    // departments may share a name under different parents. A clash raises
                    // BusinessException with the localized EXISTS_NAME message.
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
            catch (CrmCustomException) { throw; }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 编辑部门
        /// </summary>
        /// <param name="treeNode"></param>
        public void Edit(DepartmentTreeNode treeNode)
        {
            // Unlike Add, there is no null check here. A null node throws a
            // NullReferenceException, which is logged and wrapped as a ProgramException.
            try
            {
                // The name check leaves out the node being edited, so saving a department under
                // its current name is not reported as a duplicate.
                if (!dmDAL.CheckIsExistsName(treeNode.ParentID, treeNode.Name, treeNode.TypeID))
                {
                    dmDAL.Edit(treeNode);
                }
                else
                {
                    throw new BusinessException(UILang.DepartmentManage.EXISTS_NAME);
                }
            }
            catch (BusinessException) { throw; }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 排序
        /// </summary>
        /// <param name="nodes"></param>
        public void Sort(List<DepartmentTreeNode> nodes)
        {
            try
            {
                // Positions are 1-based and follow list order. For example, nodes [A, B, C] are
                // stored with 1, 2 and 3. An empty list writes nothing, and a null list ends in a
                // ProgramException.
                for (int i = 0; i < nodes.Count; i++)
                {
                    dmDAL.Sort(nodes[i], i + 1);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 移除项
        /// </summary>
        /// <param name="typeId"></param>
        /// <param name="newDepartTypeId"></param>
        public void Remove(String typeId, string newDepartTypeId)
        {
            try
            {
                // Removal is refused while the department still has child departments. The caller
                // must delete the children first.
                if (dmDAL.HasChidren(typeId))
                {
                    throw new BusinessException("此部门存在下级，请先删除下级部门！");
                }
                else
                {
                    // Data attached to the department is moved to newDepartTypeId before the
                    // department itself is deleted, so nothing is left referring to a removed
                    // department.
                    dmDAL.MoveInfoToNewDepartment(typeId, newDepartTypeId);
                    dmDAL.Delete(typeId);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取部门的名称
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public string GetDepartmentName(string typeId)
        {
            try
            {
                // Returns whatever the DAL yields for this typeId, without further checks.
                return dmDAL.SelectDepartmentName(typeId);
            }
            catch (CrmCustomException) { throw; }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
    }
}
