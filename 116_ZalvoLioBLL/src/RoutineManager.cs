/*
 * Reads, validates and writes routine office records through RoutineManagerDAL, creating a new DAL
 * in each call. Add and Edit check the subject in a fixed order before writing: not blank, at most
 * 50 characters, then not already used. No method catches exceptions, so DAL failures reach the
 * caller unwrapped.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.DAL;
using ZalvoLio.Model;
using System.Data;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.BLL
{
    /// <summary>
    /// 日常办公管理类
    /// </summary>
    public class RoutineManager:CrmBllBase
    {

        /// <summary>
        /// 得到指定ID的信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public RoutineInfo GetRouineInfo(int id)
        {
            DataSet ds = new RoutineManagerDAL().SelectRoutineDetailInfo(id);
            // The DAL signals not found with a null DataSet, which becomes a business error here.
            if (ds == null)
            {
                throw new BusinessException(UILang.RoutineManage.NOT_FOUND);
            }
            return new RoutineInfo(ds);
        }

        /// <summary>
        /// 根据查询条件得到日常办公列表
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public List<RoutineInfo> GetRoutineSampleList(RoutineFilter filter)
        {
            DataSet ds = new RoutineManagerDAL().SelectRoutineSampleList(filter);
            List<RoutineInfo> list = new List<RoutineInfo>();
            // The filter is both input and output. The second result table's first cell carries
            // the total row count, which is written back into filter.TotalRowCount, while the
            // first table holds the rows to list. The DataSet must contain both tables, and the
            // second must have at least one row.
            filter.TotalRowCount = Convert.ToInt32(ds.Tables[1].Rows[0][0]);
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                list.Add(new RoutineInfo(dr));
            }
            return list;
        }

        /// <summary>
        /// 增加一个日常办公类
        /// </summary>
        /// <param name="o"></param>
        public void Add(RoutineInfo o)
        {
            if (string.IsNullOrWhiteSpace(o.Subject))
            {
                throw new BusinessException(UILang.RoutineManage.SUBJECT_ISEMPTY);
            }
            // The limit is inclusive: a 50-character subject passes, a 51-character one is
            // rejected, and 50 is formatted into the message.
            if (o.Subject.Length > 50)
            {
                throw new BusinessException(
                    string.Format(UILang.RoutineManage.SUBJECT_TOOLEN, 50));
            }
            if (SubjectIsExist(o.Subject))
            {
                throw new BusinessException(UILang.RoutineManage.SUBJECT_ISEXIST);
            }

            new RoutineManagerDAL().Insert(o);
        }

        /// <summary>
        /// 修改一个日常办公类
        /// </summary>
        /// <param name="o"></param>
        public void Edit(RoutineInfo o)
        {
            if (string.IsNullOrWhiteSpace(o.Subject))
            {
                throw new BusinessException(UILang.RoutineManage.SUBJECT_ISEMPTY);
            }
            if (o.Subject.Length > 50)
            {
                throw new BusinessException(
                    string.Format(UILang.RoutineManage.SUBJECT_TOOLEN, 50));
            }
            // o.ID must have a value, or .Value throws before this check can run. Edit passes the
            // ID along with the subject, while Add checks the subject alone.
            if (SubjectIsExist(o.ID.Value, o.Subject) ) 
            {
                throw new BusinessException(UILang.RoutineManage.SUBJECT_ISEXIST);
            }

            new RoutineManagerDAL().Update(o);
        }

        /// <summary>
        /// 删除一个日常办公类
        /// </summary>
        /// <param name="ids"></param>
        public void Remove(List<int> ids)
        {
            // An empty list returns without any DAL call.
            if (ids.Count > 0)
            {
                new RoutineManagerDAL().Delete(ids); 
            }
        }

        
        /// <summary>
        /// 判断Name值是否存在，true为存在，false为不存在
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private bool SubjectIsExist(string name)
        {
            // Any nonzero result from the DAL counts as the subject already existing.
            return new RoutineManagerDAL().SelectRoutineSubject1(name) != 0;
            
        }


        /// <summary>
        /// 判断Name值是否存在，true为存在，false为不存在
        /// </summary>
        /// <param name="ID"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        private bool SubjectIsExist(int ID, string name)
        {
            // Same nonzero rule as the overload above, with the record's ID also passed to the
            // DAL.
            return new RoutineManagerDAL().SelectRoutineSubject2(ID,name) != 0;
        }
    }
}
