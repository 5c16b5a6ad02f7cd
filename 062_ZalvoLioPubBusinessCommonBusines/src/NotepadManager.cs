/*
 * Business logic for notepad entries, built over a NotepadManagerDAL that each instance creates
 * for itself. Reads turn DAL rows into NotepadInfo objects, and the current user's TypeID is
 * supplied wherever the DAL needs an owner. Add also records a two-way link between the new entry
 * and the business object it was written against, except for calendar objects. The read, add and
 * edit methods rethrow CrmCustomException and log and wrap other errors as ProgramException, while
 * Remove, SetComplete and SetImportant call the DAL with no such handling.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.CoObject;

namespace ZalvoLio.PubBusiness.CommonBusiness
{
 /// <summary>
 /// 留言板业务逻辑
 /// </summary>
    public class NotepadManager : CrmBllBase
    {
        /// <summary>
        /// Set once in the constructor and used by every method; it is not exposed outside the
        /// class.
        /// </summary>
        private NotepadManagerDAL DAL { get; set; }

        public NotepadManager(LoginUserInfo user)
            : base(user)
        {
            DAL = new NotepadManagerDAL();
        }

        /// <summary>
        /// 获取未完成留言信息列表
        /// </summary>
        /// <param name="creatorTypeId"></param>
        /// <returns></returns>
        public List<NotepadInfo> GetNotCompletedList(string creatorTypeId)
        {
            // Filters by the creatorTypeId argument rather than the current user, and returns an
            // empty list when the DAL finds no rows.
            try
            {
                List<NotepadInfo> list = new List<NotepadInfo>();

                DataTable dtbl = DAL.SelectNotCompletedList(creatorTypeId);
                foreach (DataRow row in dtbl.Rows)
                {
                    list.Add(new NotepadInfo(row));
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
           
            catch (Exception ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取留言信息列表
        /// </summary>
        /// <param name="keywords"></param>
        /// <param name="indexPage"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public ListAndTotalCount<NotepadInfo> GetNotepadList(string keywords, int indexPage, int size)
        {
            try
            {
                List<NotepadInfo> list = new List<NotepadInfo>();
                int totalCount = 0;
                // The DAL receives the page number and size, so dtbl holds one page only, while
                // totalCount, set through the out parameter, carries the full match count for the
                // caller's paging.
                DataTable dtbl = DAL.SelectNotepadList(CurrentUserInfo.TypeID, keywords, indexPage, size, out totalCount);
                foreach (DataRow row in dtbl.Rows)
                {
                    list.Add(new NotepadInfo(row));
                }
                return new ListAndTotalCount<NotepadInfo>() { List = list, TotalCount = totalCount };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            
            catch (Exception ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取某个关联记录的留言信息列表
        /// </summary>
        /// <param name="mainObject"></param>
        /// <param name="mainObjectTypeId"></param>
        /// <returns></returns>
        public List<NotepadInfo> GetCoNotepadList(CrmBizObjectType mainObject, string mainObjectTypeId)
        {
            try
            {
                List<NotepadInfo> list = new List<NotepadInfo>();
                // Returns the entries linked to the given main object, one NotepadInfo per row, or
                // an empty list when there are none.
                DataTable dtbl = DAL.SelectCoList(mainObject, mainObjectTypeId);
                foreach (DataRow row in dtbl.Rows)
                {
                    list.Add(new NotepadInfo(row));
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
           
            catch (Exception ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取留言信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public NotepadInfo GetNotepad(int id)
        {
            try
            {
                // The DAL result is passed straight to the NotepadInfo constructor, with no check
                // here for an ID that does not exist.
                return new NotepadInfo(DAL.SelectList(id));
            }
            catch (CrmCustomException)
            {
                throw;
            }
           
            catch (Exception ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 新增留言信息
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public int Add(NotepadInfo o)
        {
            try
            {
                // The entry is inserted first because its new ID is needed as the memo side of the
                // relation created below.
                int id = DAL.Insert(CurrentUserInfo.TypeID, o);
                
                // A relation is added only when an object type is set and its ID is not blank. If
                // the relation insert throws, the entry has already been saved and the error
                // reaches the caller wrapped in a ProgramException.
                if (o.Object != null && !string.IsNullOrWhiteSpace(o.ObjectTypeID))
                {
                    // Calendar objects are never linked; every other object type gets a two-way
                    // relation with the new memo ID.
                    if (o.Object.Value != CrmBizObjectType.CrmCalenda)
                    { 
                        //添加业务对象间的关联            
                        new BasicObjectManagerDAL().InsertCoObjectRelation(CurrentUserInfo.TypeID
                            , CoObjectDirection.Both, o.Object.Value, o.ObjectTypeID
                            , CrmBizObjectType.CrmMemo, id.ToString(),0,"","");
                    }
                }              

                return id;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            
            catch (Exception ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 编辑留言信息
        /// </summary>
        /// <param name="o"></param>
        public void Edit(NotepadInfo o)
        {
            try
            {
                // All changes are taken from the NotepadInfo as given; nothing is added from the
                // current user.
                DAL.Update(o);               
            }
            catch (CrmCustomException)
            {
                throw;
            }
            
            catch (Exception ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 编辑留言信息，读取指定记录的标题和内容更新留言信息
        /// </summary>
        /// <param name="id"></param>
        /// <param name="objectID"></param>
        public void Edit(int id, string objectID)
        {
            try
            {
                // The copying from the record named by objectID is done entirely in the DAL.
                DAL.Update(id, objectID);               
            }
            catch (CrmCustomException)
            {
                throw;
            }
           
            catch (Exception ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 删除留言信息
        /// </summary>
        /// <param name="ids"></param>
        public void Remove(params int[] ids)
        {
            // Has no try/catch, so DAL exceptions reach the caller as they are thrown.
            DAL.Delete(ids);
        }

        /// <summary>
        /// 留言信息设置为已完成
        /// </summary>
        /// <param name="id"></param>
        public void SetComplete(int id)
        {
            // Delegates to the DAL's SetComplate, with no exception wrapping.
            DAL.SetComplate(id);
        }

        /// <summary>
        /// 设置着重点
        /// </summary>
        /// <param name="important"></param>
        /// <param name="ids"></param>
        public void SetImportant(bool important, params int[] ids)
        {
            // An empty ID list skips the DAL call. An explicit null array throws a
            // NullReferenceException on ids.Length.
            if (ids.Length != 0) { 
                DAL.UpdateImportant(important, ids);
            }
        }
    }
}
