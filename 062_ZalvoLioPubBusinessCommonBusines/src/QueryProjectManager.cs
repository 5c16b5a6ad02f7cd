/*
 * Business layer over QueryProjectManageDAL for saved query projects and customer import projects.
 * Methods call the DAL, turn the returned DataRows into model objects, and map particular DAL
 * return codes to BusinessException. Some methods use the inherited CurrentUserInfo;
 * GetImportProjects can also read the customer tree to collect the node IDs the current user has
 * rights to. Errors follow one pattern: CrmCustomException passes up unchanged, and anything else
 * is logged with UNKNOWN_ERROR and rethrown as ProgramException carrying only its message.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.Model;
using System.Data;
using ZalvoLio.PubBusiness.TreeManage;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common;
using static ZalvoLio.Common.Resources.UILang;
using UILang = ZalvoLio.Common.Resources.UILang;

namespace ZalvoLio.PubBusiness.CommonBusiness
{
    public class QueryProjectManager : CrmBllBase
    {
        /// <summary>
        /// One DAL instance is created per manager in the constructor and reused by every method.
        /// </summary>
        private QueryProjectManageDAL DAL;
        /// <summary>
        /// The login user info goes to CrmBllBase; this class reads the current user only through
        /// the inherited CurrentUserInfo.
        /// </summary>
        public QueryProjectManager(LoginUserInfo m_LoginUserInfo)
            : base(m_LoginUserInfo)
        {
            this.DAL = new QueryProjectManageDAL();
        }

        public void Save(QueryProjectInfo model)
        {
            try
            {
                // A return of 1 from Insert is reported with the QUERYPROJECT_ISEXISTS message;
                // every other value counts as success.
                if (this.DAL.Insert(model) == 1)
                {
                    // This exception is thrown inside the try, so it meets the catch clauses
                    // below: it passes up unchanged only if BusinessException is a
                    // CrmCustomException, and otherwise it is logged and rewrapped as
                    // ProgramException.
                    throw new BusinessException(UILang.CrmCommon.QUERYPROJECT_ISEXISTS);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public void UpdateImportProject(int projectId, List<CustomerMapInfo> mapInfo)
        {
            try
            {
                 // No return code is checked here, so only exceptions reach the caller, unlike the
                 // overload below.
                 DAL.UpdateImportProject(projectId, mapInfo);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public void UpdateImportProject(CRM_ImportProjectInfo model)
        {
            try
            {
                int result = this.DAL.UpdateImportProject(model);
                // This overload treats -1 as the duplicate-name signal, while Save and
                // InsertImportProject treat 1 that way; each check must match its own DAL method.
                if (-1 == result)
                {
                    throw new BusinessException("客户导入方案名称不能重复。");
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public void InsertImportProject(CRM_ImportProjectInfo model,List<CustomerMapInfo> mapInfo)
        {
            try
            {
                // A return of 1 is reported as an import project with the same name already
                // existing; the model and its field mappings go to the DAL in one call.
                if (this.DAL.InsertImportProject(model, mapInfo) == 1)
                {
                    throw new BusinessException("已存在相同名称的客户导入方案。");
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 得到一条查询方案
        /// </summary>
        /// <param name="projectid"></param>
        /// <returns></returns>
        public QueryProjectInfo GetProject(int projectid)
        {
            try
            {
                QueryProjectInfo model = null;
                DataRow dr = this.DAL.SelectProject(projectid);
                // A missing project returns null and skips the second query; a found project
                // always gets a non-null ConditionList, which is empty when the project has no
                // field rows.
                if (dr != null)
                {
                    model = new QueryProjectInfo(dr);
                    model.ConditionList = new List<AdvancedQueryConditionInfo>();
                    // Each field row becomes one condition, in the order the DAL returns them.
                    foreach (DataRow aqdr in this.DAL.SelectProjectFields(projectid).Rows)
                    {
                        model.ConditionList.Add(new AdvancedQueryConditionInfo(aqdr));
                    }
                }
                return model;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据项目ID得到导入方案
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public CRM_ImportProjectInfo GetImportProject(int id)
        {
            try
            {
                CRM_ImportProjectInfo importProject = null;
                DataRow dr = this.DAL.SelectImportProject(id);
                // Returns null when the DAL finds no row for the id.
                if (dr != null)
                {
                    importProject = new CRM_ImportProjectInfo(dr);
                }
                return importProject;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 得到当前的所有的查询方案
        /// </summary>
        /// <returns></returns>
        public List<QueryProjectInfo> GetProjects(CrmBizObjectType projecttype, string template = "")
        {
            try
            {
                List<QueryProjectInfo> lstQPs = new List<QueryProjectInfo>();
                // Projects are looked up by the current user's TypeID, not by a caller-supplied
                // user, and the template defaults to an empty string; no rows give an empty list,
                // never null.
                foreach (DataRow dr in this.DAL.SelectProjects(this.CurrentUserInfo.TypeID, projecttype, template).Rows)
                {
                    lstQPs.Add(new QueryProjectInfo(dr));
                }
                return lstQPs;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据类型得到导入方案
        /// </summary>
        /// <param name="userid"></param>
        /// <param name="CoObjectTypeID"></param>
        /// <returns></returns>
        public List<CRM_ImportProjectInfo> GetImportProjects(string userid, string CoObjectTypeID)
        {
            try
            {
                List<CRM_ImportProjectInfo> lstImportProject = new List<CRM_ImportProjectInfo>();
                List<string> listString = new List<string>();
                // Tree rights are gathered only when the object type ID is null, empty or
                // whitespace; otherwise listString reaches the DAL empty.
                if (string.IsNullOrWhiteSpace(CoObjectTypeID))
                {
                    //树权限控制
                    DataTable dtHasRight = new TreeCommonManagerDAL().SelectList(new TreeTypeInfo() { Type = TreeType.Customer }, CurrentUserInfo.TypeID, false, false);
                    // The rights come from the customer tree for the logged-in user's TypeID,
                    // while the userid parameter is what SelectImportProjects receives, so the two
                    // can differ.
                    foreach (DataRow item in dtHasRight.Rows)
                    {
                        if (item["HasRight"].ToString() == "1")
                        {
                            // Only nodes whose HasRight text is exactly "1" are kept, each wrapped
                            // in single quotes, so TypeID 00012 is added as '00012'.
                            listString.Add("'" + item["TypeID"].ToString() + "'");
                        }
                    }
                }
                
                foreach (DataRow dr in this.DAL.SelectImportProjects(userid, CoObjectTypeID, listString).Rows)
                {
                    lstImportProject.Add(new CRM_ImportProjectInfo(dr));
                }
                return lstImportProject;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 判读当前方案是否当前登录用户创建
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string IsCreateBycurrtUser(int id)
        {
            try
            {
                string createrId = this.DAL.IsCreateBycurrtUser(id);
                // Returns the strings "TRUE" or "FALSE", not a bool; a null or empty creator gives
                // "FALSE", and otherwise == compares the IDs ordinally and case-sensitively.
                if (!string.IsNullOrEmpty(createrId))
                {
                    if (createrId == this.CurrentUserInfo.TypeID)
                    {
                        return "TRUE";
                    }
                }
                return "FALSE";
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据项目Id得到方案详情
        /// </summary>
        /// <param name="CoObjectTypeID"></param>
        /// <returns></returns>
        public List<CRM_ImportProjectDetailInfo> SelectImportProjectDetailByImportProjectTypeId(int CoObjectTypeID)
        {
            try
            {
                List<CRM_ImportProjectDetailInfo> lstImportProjectDetail = new List<CRM_ImportProjectDetailInfo>();
                // The id goes straight to the DAL, and each returned row becomes one detail
                // object, in the DAL's row order.
                foreach (DataRow dr in this.DAL.SelectImportProjectDetailByImportProjectTypeId(CoObjectTypeID).Rows)
                {
                    lstImportProjectDetail.Add(new CRM_ImportProjectDetailInfo(dr));
                }
                return lstImportProjectDetail;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除一个或者多个查询方案
        /// </summary>
        /// <param name="projectid"></param>
        public void RemoveProject(params int[] projectid)
        {
            try
            {
                // Because of params, callers can pass one id, several ids or an array; a call with
                // no arguments hands the DAL an empty array.
                this.DAL.DeleteProject(projectid);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除一个或者多个导入方案
        /// </summary>
        /// <param name="projectid"></param>
        public void RemoveImportProject(params int[] projectid)
        {
            try
            {
                // Same params behaviour as RemoveProject, but the ids go to the import-project
                // delete.
                this.DAL.DeleteImportProject(projectid);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
