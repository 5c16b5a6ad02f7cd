/*
 * Business layer for type templates, built on one TypeTemplateManagerDAL instance. Read methods
 * turn rows into TypeTemplateInfo objects, then call GetCoEmployee twice per template: once with
 * "Signatary" to fill Checker and once with "Receiver" to fill Signer. CreateTypeTemplate inserts
 * the template first and stores the checker and signer names against it only when the DAL hands
 * back a positive ID. Errors follow the same shape throughout: CrmCustomException is rethrown, and
 * anything else is logged and replaced by a ProgramException.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.Model;
using ZalvoLio.DAL;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using resx = ZalvoLio.Common.Resources.UILang;

namespace ZalvoLio.BLL
{
    /// <summary>
    /// 类型模板管理
    /// </summary>
    public class TypeTemplateManager : CrmBllBase
    {
        /// <summary>
        /// 模板类型数据访问层
        /// </summary>
        private TypeTemplateManagerDAL DAL;
        /// <summary>
        /// 初始化TypeTemplateManager类的新实例
        /// </summary>
        public TypeTemplateManager()
        {
            DAL = new TypeTemplateManagerDAL();
        }

        /// <summary>
        /// 获取类型模板列表
        /// </summary>
        /// <param name="filter">过滤条件</param>
        /// <returns>类型模板列表</returns>
        public ListAndTotalCount<TypeTemplateInfo> GetTypeTemplateList(TypeTemplateFilter filter)
        {
            try
            {
                // recordCount is filled by the DAL's out parameter and becomes TotalCount, so it
                // comes from the DAL rather than from the number of rows returned here.
                int recordCount = 0;
                List<TypeTemplateInfo> typeTemplateList = new List<TypeTemplateInfo>();
                DataTable table = DAL.SelectTypeTemplateList(filter, out recordCount);
                if (table != null && table.Rows.Count > 0)
                {
                    foreach (DataRow row in table.Rows)
                    {
                        TypeTemplateInfo d = new TypeTemplateInfo(row);
                        // Each row costs two more DAL queries, so a list of 10 templates means 1 +
                        // 2 × 10 = 21 calls.
                        d.Checker = GetCoEmployee(Convert.ToInt32(row["ID"]), "Signatary");
                        d.Signer = GetCoEmployee(Convert.ToInt32(row["ID"]), "Receiver");
                        // The names are joined with commas: employees A and B give "A,B". An empty
                        // co-employee list gives an empty string.
                        d.CheckerName = d.Checker != null && d.Checker.Count > 0 ? string.Join(",", d.Checker.Select(o => o.Name)) : "";
                        d.SignerName = d.Signer != null && d.Signer.Count > 0 ? string.Join(",", d.Signer.Select(o => o.Name)) : "";
                        typeTemplateList.Add(d);
                    }
                }
                // A null or empty table still produces a result, with an empty List and whatever
                // count the DAL reported.
                ListAndTotalCount<TypeTemplateInfo> res = new ListAndTotalCount<TypeTemplateInfo>()
                {
                    TotalCount = recordCount,
                    List = typeTemplateList
                };
                return res;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", resx.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取模板详情
        /// </summary>
        /// <param name="id">模板ID</param>
        /// <returns>模板详情</returns>
        public TypeTemplateInfo GetTypeTemplateDetails(int id)
        {
            try
            {
                DataTable table = DAL.GetTypeTemplateDetails(id);
                if (table != null && table.Rows.Count > 0)
                {
                    // Only the first row is used; any further rows the DAL returns for this ID are
                    // ignored.
                    TypeTemplateInfo d = new TypeTemplateInfo(table.Rows[0]);
                    d.Checker = GetCoEmployee(Convert.ToInt32(table.Rows[0]["ID"]),"Signatary");
                    d.Signer = GetCoEmployee(Convert.ToInt32(table.Rows[0]["ID"]), "Receiver");
                    return d;
                }
                else
                {
                    // This overload treats a missing template as a business error with a fixed
                    // message. The string-keyed overload below returns null instead.
                    throw new BusinessException("没有找到这个类型模板，他可能已被删除。", null, -1);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", resx.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取类型模板详情
        /// </summary>
        /// <param name="templateTypeID">类型ID</param>
        /// <param name="typeTemplate">类型模板</param>
        /// <returns>类型详情</returns>
        public TypeTemplateInfo GetTypeTemplateDetails(string templateTypeID,TypeTemplate typeTemplate)
        {
            try
            {
                // Looks up the template by type ID and TypeTemplate value, then applies the same
                // first-row and co-employee handling as the int overload.
                DataTable table = DAL.GetTypeTemplateDetails(templateTypeID,typeTemplate);
                if (table != null && table.Rows.Count > 0)
                {
                    TypeTemplateInfo d = new TypeTemplateInfo(table.Rows[0]);
                    d.Checker = GetCoEmployee(Convert.ToInt32(table.Rows[0]["ID"]), "Signatary");
                    d.Signer = GetCoEmployee(Convert.ToInt32(table.Rows[0]["ID"]), "Receiver");
                    return d;
                }
                else
                {
                    // Returning null lets callers test whether a template exists for the type, so
                    // they must check for null before using the result.
                    return null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", resx.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message, null, -1);
            }
        }

        /// <summary>
        /// 模板删除
        /// </summary>
        /// <param name="ids">类型ID</param>
        public void TypeTemplateRemove(string ids)
        {
            try
            {
                // ids is a single string passed as is; how it is split into individual IDs is left
                // to the DAL.
                DAL.DeleteTypeTemplate(ids);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", resx.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message, null, -1);
            }
        }
        /// <summary>
        /// 模板添加
        /// </summary>
        /// <param name="typeTemplate">模板类型</param>
        /// <param name="templateID">模板类型</param>
        public void CreateTypeTemplate(TypeTemplateInfo typeTemplate, out int templateID)
        {
            try
            {
                // The DAL assigns templateID. The co-employee step below runs only for a positive
                // value, so a zero or negative ID skips it without error.
                DAL.CreateTypeTemplate(typeTemplate, out templateID);
                if (templateID > 0)
                {
                    // CheckerName and SignerName are saved here as strings, whereas the read
                    // methods rebuild these names by joining the rows from GetCoEmployee.
                    DAL.TemplateCoEmployee(typeTemplate.CheckerName, typeTemplate.SignerName, templateID);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", resx.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取表单模板列表
        /// </summary>
        /// <returns>表单模板列表</returns>
        public DataTable GetFormList()
        {
            try
            {
                DataTable table = new DataTable();
                // The DAL's table is returned directly, without converting its rows into model
                // objects.
                table = DAL.SelectFromList();
                return table;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", resx.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message, null, -1);
            }
        }


        /// <summary>
        ///  根据类别模板获取审核人与会签人员
        /// </summary>
        /// <param name="templateID">模板ID</param>
        /// <param name="coType">请求类型</param>
        /// <returns>表单模板列表</returns>
        public List<EmployeeInfo> GetCoEmployee(int templateID, string coType)
        {
            try
            {
                List<EmployeeInfo> employeelist = new List<EmployeeInfo>();
                // coType selects which kind of co-employee is read; within this class it is
                // "Signatary" for checkers or "Receiver" for signers.
                DataTable table = DAL.SelectCoEmployee(templateID, coType);
                if (table != null && table.Rows.Count > 0)
                {
                    foreach (DataRow row in table.Rows)
                    {
                        employeelist.Add(new EmployeeInfo(row));
                    }
                }
                // The list is never null: a null or empty table gives an empty list.
                return employeelist;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", resx.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message, null, -1);
            }
        }
    }
}
