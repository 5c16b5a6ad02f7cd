/*
 * Lists, loads, deletes and saves content templates through TemplateManagerDAL. Each public method
 * assigns a new DAL to the shared dal field before using it, and the private HasOwnName reads that
 * field, so it relies on Save having set it first. Save picks update or insert by whether ID is
 * above zero, after a name check that lets an existing template keep its own name. Errors follow
 * the pass-through-or-wrap pattern, and the two list methods also log database errors under
 * DATA_ACCESS_ERROR.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.DAL;
using static ZalvoLio.Common.Resources.UILang;

namespace ZalvoLio.BLL
{
    public class TemplateManager : CrmBllBase
    {
        /// <summary>
        /// This field is shared between calls on one instance and is replaced at the start of each
        /// public method, not in a constructor.
        /// </summary>
        private TemplateManagerDAL dal;

        /// <summary>
        /// 根据类型查询模板列表
        /// </summary>
        /// <param name="TemplateType"></param>
        public List<ContentTemplateInfo> GetListByType(ContentTemplateType TemplateType)
        {
            try
            {
                dal = new TemplateManagerDAL();
                DataTable dt = dal.GetListByType(TemplateType);
                List<ContentTemplateInfo> list = new List<ContentTemplateInfo>();
                // Each row maps to one ContentTemplateInfo in table order, and an empty table
                // yields an empty list.
                foreach (DataRow row in dt.Rows)
                {
                    list.Add(new ContentTemplateInfo(row));
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException E)
            {
                // Database errors are caught before the general handler, so they are logged with
                // DATA_ACCESS_ERROR instead of UNKNOWN_ERROR.
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, E));
                throw new ProgramException(E.Message);
            }
            catch (Exception E)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, E));
                throw new ProgramException(E.Message);
            }
        }

        /// <summary>
        /// 根据类型查询模板列表返回htmleditor对象
        /// </summary>
        /// <param name="TemplateType"></param>
        public List<ContentTemplateInfo> GetTemplateListForHtmlEditor(ContentTemplateType TemplateType)
        {
            try
            {
                dal = new TemplateManagerDAL();
                DataTable dt = dal.SelectTemplateListForHtmlEditor(TemplateType);
                List<ContentTemplateInfo> list = new List<ContentTemplateInfo>();
                foreach (DataRow row in dt.Rows)
                {
                    list.Add(new ContentTemplateInfo(row));
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException E)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, E));
                throw new ProgramException(E.Message);
            }
            catch (Exception E)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, E));
                throw new ProgramException(E.Message);
            }
        }

        /// <summary>
        /// 根据模板ID查询模板内容
        /// </summary>
        /// <param name="id"></param>
        public ContentTemplateDetail GetById(int id)
        {
            try
            {
                dal = new TemplateManagerDAL();
                DataTable dt = dal.GetById(id);
                // Only the first row is read. An id with no row fails at Rows[0] and reaches the
                // caller as a ProgramException.
                ContentTemplateDetail detail =
                    new ContentTemplateDetail(dt.Rows[0]);
                return detail;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception E)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, E));
                throw new ProgramException(E.Message);
            }
        }

        /// <summary>
        /// 删除模板
        /// </summary>
        /// <param name="ids"></param>
        public void RemoveById(List<int> ids)
        {
            try
            {
                // A null list does nothing, and an empty list makes no DAL call.
                if (ids != null)
                {
                    dal = new TemplateManagerDAL();
                    foreach (int id in ids)
                    {
                        // Ids are deleted one call at a time, so a failure partway through leaves
                        // the earlier ids already removed.
                        dal.RemoveById(id);
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception E)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, E));
                throw new ProgramException(E.Message);
            }
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="model"></param>
        public void Save(ContentTemplateDetail model)
        {
            try
            {
                dal = new TemplateManagerDAL();
                // The name check runs before both update and insert, but an existing template
                // that keeps its own name passes it; nothing is reported when the name is taken.
                if (HasOwnName(model) || !dal.IsExists(model.Name))
                {
                    // ID is nullable here: a null or non-positive ID compares false and goes to
                    // Add.
                    if (model.ID > 0)
                    {
                        dal.Update(model);
                    }
                    else
                    {
                        dal.Add(model);
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception E)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, E));
                throw new ProgramException(E.Message);
            }
        }

        private bool HasOwnName(ContentTemplateDetail model)
        {
            // A null ID makes the lifted comparison false, so a new template never counts as
            // keeping its own name.
            if (!(model.ID > 0)) return false;
            DataTable dt = dal.GetById(model.ID.Value);
            // Example: template 7 stored as "A" and saved again as "A" returns true, so Save
            // updates it without calling IsExists. If it is saved as "B", IsExists("B") decides
            // instead, and a missing row also returns false.
            return dt.Rows.Count > 0 && new ContentTemplateDetail(dt.Rows[0]).Name == model.Name;
        }
    }
}
