using System;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;

namespace ZalvoLio.FullIndex
{
    /// <summary>
    /// 全文索引管理
    /// </summary>
    public class FullIndexManager
    {
        FullIndexManagerDAL Dal;
        public FullIndexManager(string con)
        {
            Dal = new FullIndexManagerDAL(con);
        }

        /// <summary>
        /// 添加全文索引
        /// </summary>
        /// <param name="index"></param>
        public void Add(FullIndexInfo index)
        {
            Dal.Insert(index);
        }
        /// <summary>
        /// 修改全文索引
        /// </summary>
        /// <param name="index"></param>
        public void Update(FullIndexInfo index)
        {
            Dal.Update(index);
        }

        /// <summary>
        /// 判断索引是否存在
        /// </summary>
        /// <param name="cobjectID"></param>
        /// <param name="coObject"></param>
        /// <returns></returns>
        public bool IsExist(String cobjectID, CrmBizObjectType coObject)
        {
            return Dal.SelectIsExist(cobjectID, coObject) > 0;
        }
    }

}
