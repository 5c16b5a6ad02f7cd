/*
 * Business layer for notepad (memo) records: it queries lists and single records, adds, edits and
 * deletes them, and sets completion and importance flags. One NotepadManagerDAL, created in the
 * constructor, serves every call on an instance. Query results arrive as DataTables or rows and
 * are mapped to NotepadInfo. Adding a note can also store a relation from a linked business object
 * to the new note, which depends on the id the insert returns. Most methods pass
 * CrmCustomException through and log other exceptions before rethrowing them as ProgramException;
 * Remove, SetComplete and SetImportant do no such wrapping.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using System.Data;
using ZalvoLio.DAL;
using Resources = ZalvoLio.Common.Resources;

namespace ZalvoLio.BLL
{
    public class NotepadManager : CrmBllBase
    {
        /// <summary>
        /// Set once in the constructor and reused, so a NotepadManager instance keeps one DAL
        /// object for its lifetime.
        /// </summary>
        private NotepadManagerDAL DAL { get; set; }
        /// <summary>
        /// 构造方法
        /// </summary>
        public NotepadManager()
        {
            this.DAL = new NotepadManagerDAL();
        }
        #region 查询
        /// <summary>
        /// 根据创建人编号查询未完成的备忘记录
        /// </summary>
        public List<NotepadInfo> GetNotCompletedList(string creatorTypeId)
        {
            try
            {
                List<NotepadInfo> modelList = new List<NotepadInfo>();
                DataTable dt = DAL.SelectNotCompletedList(creatorTypeId);
                // No row-count guard is needed here; an empty table yields an empty list.
                foreach (DataRow dr in dt.Rows)
                {
                    modelList.Add(new NotepadInfo(dr));
                }
                return modelList;
            }
            catch (CrmCustomException)
            {
                // A bare throw rethrows the same exception with its original stack trace.
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 查询当前用户的所有notepad
        /// </summary>
        public ListAndTotalCount<NotepadInfo> GetNotepadList(string keywords)
        {
            try
            {
                // Only the List member of the result is filled in this method.
                ListAndTotalCount<NotepadInfo> modelList = new ListAndTotalCount<NotepadInfo>();
                DataTable dt = DAL.SelectNotepadList(keywords);
                foreach (DataRow row in dt.Rows)
                {
                    modelList.List.Add(new NotepadInfo(row));
                }
                return modelList;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 根据关联对象查询关联的备忘
        /// </summary>
        public List<NotepadInfo> GetCoNotepadList(CrmBizObjectType mainObject, string mainObjectTypeId)
        {
            try
            {
                List<NotepadInfo> modelList = new List<NotepadInfo>();
                DataTable dt = DAL.SelectCoList(mainObject, mainObjectTypeId);
                foreach (DataRow row in dt.Rows)
                {
                    modelList.Add(new NotepadInfo(row));
                }
                return modelList;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取指定对象
        /// </summary>
        public NotepadInfo GetNotepad(int id)
        {
            try
            {
                // One row is fetched by id and mapped directly; this method does not check the
                // result before mapping.
                DataRow drNotepad = DAL.SelectList(id);
                return new NotepadInfo(drNotepad);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 增删改查
        /// <summary>
        ///增加备忘
        /// </summary>
        public int Add(NotepadInfo o)
        {
            int id;
            try
            {
                // The insert must run first because the relation below needs the new note's id.
                id =   DAL.Insert(o);
                // The relation is written only when a linked object type is set and its id is not
                // blank, and never when the type is ContactMethod. It runs in direction
                // Object1ToObject2, from that object to this Notepad, using the new id as text.
                if (o.Object != null && !string.IsNullOrWhiteSpace(o.ObjectTypeID))
                {
                     //不是联系沟通，关联相应对象
                    if (o.Object.Value != CrmBizObjectType.ContactMethod)
                        new BasicObjectManagerDAL().InsertCoObjectRelation(CoObjectDirection.Object1ToObject2, o.Object.Value, o.ObjectTypeID, CrmBizObjectType.Notepad, id.ToString(), 0, "", "");
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }

            // This is reached only when no exception was thrown, so the id returned is always the
            // one from the insert.
            return id;
        }
        /// <summary>
        /// 修改
        /// </summary>
        public void Edit(NotepadInfo o)
        {
            try
            {
                DAL.Update(o);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 修改（首页添加关联）
        /// </summary>
        public void Edit(int id, string objectID)
        {
            try
            {
                // This overload changes only the associated object id of an existing note, found
                // by its id.
                DAL.Update(id, objectID);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 删除
        /// </summary>
        public void Remove(params int[] ids)
        {
            // There is no try/catch, so DAL errors reach the caller unlogged. Because of params,
            // Remove(1, 2) and Remove() are both valid calls, and how an empty array is handled is
            // up to the DAL.
            DAL.Delete(ids);
        }
        /// <summary>
        /// 设置完成
        /// </summary>
        public void SetComplete(int id)
        {
            DAL.SetComplate(id);
        }
        /// <summary>
        /// 设置重要
        /// </summary>
        public void SetImportant(bool important, params int[] ids)
        {
            // With no ids, no DAL call is made, so SetImportant(true) alone does nothing.
            if (ids.Length > 0)
            {
                DAL.UpdateImportant(important, ids);
            }
        }
        #endregion
    }

}
