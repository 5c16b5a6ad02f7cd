/*
 * Checks a comment, then passes inserts, deletes and paged queries on to CommentManagerDAL,
 * turning each result into the form callers use. Deletes can be made by comment ID or by related
 * object type plus object IDs, and the integer-ID overload feeds the string-ID path. GetList
 * relies on the DAL writing the total count back into the filter it was given. Every public method
 * passes CrmCustomException on unchanged; other exceptions are logged and replaced by a
 * ProgramException that keeps only the message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using ZalvoLio.BLL;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;

namespace ZalvoLio.Comment
{
    /// <summary>
    /// 批注管理。
    /// </summary>
    public class CommentManager : CrmBllBase
    {
        /// <summary>
        /// Enforces the rules Insert depends on, and Insert reads CoObjectType.Value without
        /// checking it.
        /// </summary>
        private void ValidateModel(CommentInfo o)
        {
            if (o == null)
            {
                throw new ArgumentNullException("o");
            }

            if (o.CoObjectType.HasValue == false)
            {
                throw new BusinessException("关联对象类型不能为空。", null, -1);
            }

            if (string.IsNullOrWhiteSpace(o.CoObjectTypeId))
            {
                throw new BusinessException("关联对象ID不能为空。", null, -1);
            }

            // Content that is null or only whitespace passes at any length, so 600 spaces pass but
            // 501 letters throw.
            if (string.IsNullOrWhiteSpace(o.Content) == false && o.Content.Length > 500)
            {
                throw new BusinessException("批注内容不能超过500个字符。", null, -1);
            }
        }

        /// <summary>
        /// 新增。
        /// </summary>
        public long Add(CommentInfo o)
        {
            // ValidateModel runs inside the try, so the ArgumentNullException for a null o is
            // logged and rethrown as a ProgramException.
            try
            {
                //验证入参数据。
                ValidateModel(o);
                return new CommentManagerDAL().Insert(o);
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(ex);
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 删除。
        /// </summary>
        public void Remove(IEnumerable<long> idList)
        {
            // Returning early on an empty list stops the DAL from building "IN()". A null list
            // makes Count throw outside the try, so that exception is not wrapped.
            if (idList.Count() == 0)
            {
                return;
            }

            try
            {
                new CommentManagerDAL().Delete(idList);
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(ex);
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 删除批注。
        /// </summary>
        /// <param name="type">对象类型</param>
        /// <param name="typeid">对象ID</param>
        public void Remove(CrmBizObjectType type, string typeid)
        {
            // A single ID becomes a one-element list, which takes the DAL's single-parameter
            // equality branch.
            this.Remove(type, new List<string>() { typeid });
        }

        /// <summary>
        /// 删除批注。
        /// </summary>
        /// <param name="type">对象类型</param>
        /// <param name="typeids">对象ID列表</param>
        public void Remove(CrmBizObjectType type, IEnumerable<string> typeids)
        {
            if (typeids.Count() == 0)
            {
                return;
            }

            try
            {
                new CommentManagerDAL().Delete(type, typeids);
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(ex);
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Turns each int into a string so the rows match the string CoObjectTypeId column. For
        /// example, [5, 12] becomes ["5", "12"].
        /// </summary>
        public void Remove(CrmBizObjectType type, IEnumerable<int> typeids)
        {
            if (typeids.Count() == 0)
            {
                return;
            }

            List<string> stringids = new List<string>();
            foreach (var item in typeids)
            {
                stringids.Add(item.ToString());
            }
            this.Remove(type, stringids);
        }

        /// <summary>
        /// 根据参数进行查询：CommentInfo。
        /// </summary>
        public ListAndTotalCount<CommentInfo> GetList(CommentQueryFilter filter)
        {
            try
            {
                DataTable dt = new CommentManagerDAL().SelectList(filter);
                ListAndTotalCount<CommentInfo> ret = new ListAndTotalCount<CommentInfo>();
                ret.TotalCount = filter.TotalCount;
                ret.List = new List<CommentInfo>();
                foreach (DataRow row in dt.Rows)
                {
                    // Each row is mapped by the CommentInfo(DataRow) constructor, so the stored
                    // procedure must return the columns that constructor reads.
                    ret.List.Add(new CommentInfo(row));
                }

                return ret;
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(ex);
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message, null, -1);
            }
        }        
    }
}
