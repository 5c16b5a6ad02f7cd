/*
 * Provides a single shared entry point for saving, deleting and listing comments attached to
 * business objects, delegating all database work to CommentManagerDAL. Callers reach it only
 * through Instance, which lazily builds one manager holding one logger and one data access object.
 * Add validates the model before inserting. The Remove overloads either delete comments by their
 * own IDs or delete every comment of given owner objects. Each public method lets
 * CrmCustomException pass through unchanged, while any other exception is logged and rethrown as
 * ProgramException carrying only the original message.
 */
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;
using ZalvoLio.Comment;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ZalvoLio.PubBusiness.Comment
{
    /// <summary>
    /// 业务管理类
    /// </summary>
    public sealed class CommentManager
    {
        /// <summary>
        /// Private, so the only way to build one is the Instance property, and every caller shares
        /// this logger and DAL object.
        /// </summary>
        private CommentManager()
        {
            _logger = new CrmLogger();
            _dal = new CommentManagerDAL();
        }

        private CrmLogger Logger { get { return this._logger; } }

        #region 强制保存与删除方法
        /// <summary>
        /// 强制保存批注内容
        /// </summary>
        /// <param name="o"></param>
        public long Add(CommentInfo o)
        {
            try
            {
                // A null model raises ArgumentNullException, which is a framework type rather than
                // a CrmCustomException, so it reaches the general catch below, gets logged and
                // surfaces as ProgramException.
                ValidateModel(o);

                // The returned long is the DAL's scalar result from the insert procedure, passed
                // straight back to the caller.
                return this._dal.Insert(o);
            }
            catch (CrmCustomException ce)
            {
                throw ce;
            }
            catch(Exception e)
            {
                // Only unexpected exceptions are logged; custom exceptions rethrown above skip the
                // log.
                Logger.Write(e);
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 强制删除业务批注内容
        /// </summary>
        /// <param name="coobject">关联业务类型 见：CrmBizObjectType</param>
        /// <param name="idList">批注ID列表</param>
        public void Remove(CrmBizObjectType coobject, IEnumerable<long> idList)
        {
            // An empty list returns before any database call, so the DAL never builds an IN list
            // with nothing in it.
            if (idList.Count() == 0)
            {
                return;
            }

            try
            {
                _dal.Delete(coobject, idList);
            }
            catch (CrmCustomException ce)
            {
                throw ce;
            }
            catch (Exception e)
            {
                Logger.Write(e);
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 强制删除对象相关批注
        /// </summary>
        /// <param name="type">要删除的对象类型</param>
        /// <param name="typeid">对象ID</param>
        public void Remove(CrmBizObjectType type, string typeid)
        {
            // Wraps the single ID in a one-element list so it takes the same batch path.
            Remove(type, new List<string>() { typeid });
        }

        /// <summary>
        /// 批量强制删除对象相关批注
        /// </summary>
        /// <param name="type">要删除的对象类型</param>
        /// <param name="typeids">对象ID列表</param>
        public void Remove(CrmBizObjectType type, IEnumerable<string> typeids)
        {
            if (typeids.Count() == 0)
            {
                return;
            }

            try
            {
                this._dal.Delete(type, typeids);
            }
            catch (CrmCustomException ce)
            {
                throw ce;
            }
            catch (Exception e)
            {
                Logger.Write(e);
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 批量强制删除对象相关批注
        /// </summary>
        /// <param name="type">要删除的对象类型</param>
        /// <param name="typeids">对象ID列表</param>
        public void Remove(CrmBizObjectType type, IEnumerable<int> typeids)
        {
            if (typeids.Count() == 0)
            {
                return;
            }

            // Converts each int to text, so [5, 12] becomes ["5", "12"], then reuses the string
            // overload for the delete.
            List<string> strids = new List<string>();
            foreach (var i in typeids)
            {
                strids.Add(i.ToString());
            }

            Remove(type, strids);
        }

        private void ValidateModel(CommentInfo o)
        {
            if (o == null)
            {
                throw new ArgumentNullException("o");
            }

            // This check must stay, because the DAL insert reads CoObjectType.Value directly.
            if (!o.CoObjectType.HasValue)
            {
                throw new BusinessException("关联对象类型不能为空。");
            }

            if (string.IsNullOrWhiteSpace(o.CoObjectTypeId))
            {
                throw new BusinessException("关联对象ID不能为空。");
            }

            // Only non-blank content is length-checked: null or whitespace passes, 500 characters
            // passes, 501 is rejected.
            if (!string.IsNullOrWhiteSpace(o.Content) && o.Content.Length > 500)
            {
                throw new BusinessException("批注内容不能超过500个字符。");
            }
        }
        
        #endregion

        #region 查询方法
        /// <summary>
        /// 获取批注内容集合
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public ListAndTotalCount<CommentInfo> GetList(CommentQueryFilter filter)
        {
            try
            {
                DataTable dtbl = _dal.SelectList(filter);

                ListAndTotalCount<CommentInfo> result = new ListAndTotalCount<CommentInfo>();
                // Read after SelectList, because the DAL writes the stored procedure's total count
                // back into the filter.
                result.TotalCount = filter.TotalCount;
                result.List = new List<CommentInfo>();

                foreach (DataRow drow in dtbl.Rows)
                {
                    result.List.Add(new CommentInfo(drow));
                }

                return result;
            }
            catch (CrmCustomException ce)
            {
                throw ce;
            }
            catch (Exception e)
            {
                Logger.Write(e);
                throw new ProgramException(e.Message);
            }
        }
        #endregion

        private static object s_lock = new object();
        private static CommentManager _instance;
        public static CommentManager Instance
        {
            get
            {
                // Fast path without locking; the second null check inside the lock keeps two
                // racing threads from each building an instance.
                if (_instance != null) return _instance;
                lock (s_lock)
                {
                    if (_instance == null)
                    {
                        CommentManager instance = new CommentManager();
                        System.Threading.Interlocked.Exchange<CommentManager>(ref _instance, instance);
                    }
                }
                return _instance;
            }
        }

        private CrmLogger _logger;
        private CommentManagerDAL _dal;
    }
}
