/*
 * Manages stored quotations: a paged, keyword-filtered list, lookup by id, and add, edit and
 * delete, with each method creating its own FamousWordsManagerDAL. Add and Edit enforce the same
 * content rules before writing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using ZalvoLio.DAL;
using ZalvoLio.Model;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
namespace ZalvoLio.BLL
{
    public class FamousWordsManager:CrmBllBase
    {
        public ListAndTotalCount<FamousWordsInfo> GetFamousWordsList(string keywords, int pageIndex, int pageSize)
        {
            List<FamousWordsInfo> clist = new List<FamousWordsInfo>();
            // Called before the try, so a failure in the query itself propagates without logging.
            // The DataSet is read as rows in table 0 and the total count in the first cell of
            // table 1.
            DataSet ds = new FamousWordsManagerDAL().SelectFamousWordsList(keywords, pageIndex, pageSize);
            try
            {
                //组装LIST
                foreach (DataRow item in ds.Tables[0].Rows)
                {
                    clist.Add(new FamousWordsInfo(item));
                }
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (System.Exception ex)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            // Built outside the try, so a failure reading the count table is not wrapped either.
            return new ListAndTotalCount<FamousWordsInfo>() { TotalCount = Convert.ToInt32(ds.Tables[1].Rows[0][0]), List = clist };
        }

        public FamousWordsInfo GetFamousWordsInfo(int id)
        { 
            FamousWordsManagerDAL dal = new FamousWordsManagerDAL();
            DataTable dt = dal.SelectFamousWordsInfo(id);
            // An unknown id raises a BusinessException with the not-found message instead of
            // returning null.
            if (dt.Rows.Count == 0)
            {
                throw new BusinessException(UILang.SystemManage.FAMOUSWORDS_NOTFOUND);
            }
            return new FamousWordsInfo(dt.Rows[0]);
        }

        public void Add(FamousWordsInfo famous)
        {
            // Content must be non-empty and at most 500 characters: 500 passes, 501 is rejected.
            if (string.IsNullOrEmpty(famous.Content)) throw new BusinessException(UILang.SystemManage.FAMOUSWORDS_CONTENT_ISEMPTY);
            if (famous.Content.Length > 500) throw new BusinessException(UILang.SystemManage.FAMOUSWORDS_CONTENT_TOOLEN);
            new FamousWordsManagerDAL().InsertFamousWords(famous);
        }

        public void Edit(FamousWordsInfo famous)
        {
            if (string.IsNullOrEmpty(famous.Content)) throw new BusinessException(UILang.SystemManage.FAMOUSWORDS_CONTENT_ISEMPTY);
            if (famous.Content.Length > 500) throw new BusinessException(UILang.SystemManage.FAMOUSWORDS_CONTENT_TOOLEN);
            new FamousWordsManagerDAL().UpdateFamousWords(famous);
        }

        public void Remove(List<int> ids)
        {
            // An empty list is a no-op and never reaches the DAL.
            if (ids.Count > 0)
            {
                new FamousWordsManagerDAL().DeleteFamousWords(ids);
            }
        }
    }
}
