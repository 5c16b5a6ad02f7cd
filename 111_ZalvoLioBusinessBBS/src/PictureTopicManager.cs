/*
 * Business layer for picture topics, sitting between callers and PictureTopicManageDAL, which it
 * creates once per manager instance. Saving coordinates files and rows in order. First, newly
 * chosen pictures are moved out of temporary storage and their paths rewritten; then the batch is
 * written, and a -1 error code is turned into a BusinessException. Only after that are replaced
 * pictures cleared. The read methods turn each DataRow into a PictureTopicInfo, and every method
 * except Sort logs unexpected errors and rethrows them as ProgramException while letting
 * CrmCustomException through.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.FullSearch;
using ZalvoLio.PubBusiness.Integral;
using ZalvoLio.PubBusiness.ProductModules;

namespace ZalvoLio.Business.BBS
{
    public class PictureTopicManager : CrmBllBase
    {
        /// <summary>
        /// Created in the constructor and used by every method of the manager.
        /// </summary>
        private PictureTopicManageDAL DAL;

        public PictureTopicManager(LoginUserInfo user) : base(user)
        {
            DAL = new PictureTopicManageDAL();
        }

        /// <summary>
        /// topics:ID,SortOrder,TopicID,PicturePath,OldPicture,FromBBS,Summary
        /// </summary>
        /// <param name="userTypeID"></param>
        /// <param name="topics"></param>
        /// <param name="maxAmount"></param>
        /// <returns></returns>
        public string AddOrEdit(string userTypeID, List<PictureTopicInfo> topics, int maxAmount)
        {
            try
            {
                //移动新上传的文件
                AnnexManager annexMgr = new AnnexManager(CurrentUserInfo);
                string curPath;
                var oldPictures = new List<string>();
                // Only pictures that are set and differ from OldPicture are moved, so unchanged
                // pictures stay where they are; curPath receives the prefix used to rewrite the
                // moved paths below.
                annexMgr.MoveTempFile(topics.Where(o => !string.IsNullOrWhiteSpace(o.PicturePath) && o.OldPicture != o.PicturePath).Select(o => o.PicturePath).ToList(),
                    out curPath, true);


                // This loop needs curPath, so it must run after the move, and it must run before
                // the save because the XML stores the rewritten paths.
                topics.ForEach(item =>
                {
                    // Topics whose picture did not change are left untouched.
                    if (item.OldPicture != item.PicturePath)
                    {
                        //清除已删除的文件
                        if (!string.IsNullOrWhiteSpace(item.OldPicture))
                        {
                            // The file being replaced is cleared only after the save succeeds.
                            oldPictures.Add(item.OldPicture);
                        }
                        //更新文件
                        if (!string.IsNullOrWhiteSpace(item.PicturePath))
                        {
                            // Keeps only the text after the last '/' and puts curPath in front of
                            // it, so with curPath '/files/' a path 'tmp/abc.jpg' becomes
                            // '/files/abc.jpg'. A path with no '/' gives LastIndexOf -1, so the
                            // whole path is kept.
                            item.PicturePath = curPath + item.PicturePath.Substring(item.PicturePath.LastIndexOf('/') + 1);
                        }
                    }
                });

                int error;
                var dt = DAL.InsertOrUpdate(userTypeID, topics, maxAmount, out error);

                // -1 from the procedure means the batch would exceed maxAmount. Throwing here
                // skips the clearing below, so the replaced pictures are not removed.
                if (error == -1)
                {
                    throw new BusinessException(string.Format("图片文章数量最大不能超过{0}个。", maxAmount));
                }

                oldPictures.ForEach(p => annexMgr.ClearFile(p));

                // Returns the IDs of the saved rows as a comma list, for example '12,13'.
                return string.Join(",", from DataRow row in dt.Rows select row["ID"].ToString());
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        public void Remove(string idstr)
        {
            try
            {
                // Null, empty or whitespace-only input skips the database call entirely.
                if(!string.IsNullOrWhiteSpace(idstr))
                {
                    DAL.Delete(idstr);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 图片文章列表
        /// </summary>
        /// <param name="usertypeid"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        public ListAndTotalCount<PictureTopicInfo> GetList(string usertypeid, FilterBaseWithPager filter)
        {
            try
            {
                ListAndTotalCount<PictureTopicInfo> RetVal = new ListAndTotalCount<PictureTopicInfo>();

                DataTable dt = DAL.SelectList(usertypeid, filter);

                foreach (DataRow row in dt.Rows)
                {
                    // Column mapping is done by PictureTopicInfo's DataRow constructor.
                    RetVal.List.Add(new PictureTopicInfo(row));
                }

                // The total is copied from the filter, which DAL.SelectList set as a side effect.
                RetVal.TotalCount = filter.TotalCount;

                return RetVal;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 根据Ids获取图片文章列表
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        public List<PictureTopicInfo> GetList(string ids)
        {
            try
            {
                var RetVal = new List<PictureTopicInfo>();

                DataTable dt = DAL.SelectList(ids);

                foreach (DataRow row in dt.Rows)
                {
                    // Rows are added in the order the procedure returns them.
                    RetVal.Add(new PictureTopicInfo(row));
                }

                return RetVal;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取排序数据
        /// </summary>
        /// <returns></returns>
        public List<PictureTopicInfo> GetSortDataList(string usertypeId)
        {
            try
            {
                var RetVal = new List<PictureTopicInfo>();

                DataTable dt = DAL.SelectSortDataList(usertypeId);

                foreach (DataRow row in dt.Rows)
                {
                    // Keeps the ascending SortOrder of the query.
                    RetVal.Add(new PictureTopicInfo(row));
                }

                return RetVal;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 排序
        /// </summary>
        /// <param name="idstr"></param>
        public void Sort(string idstr)
        {
            // There is no try/catch here because DAL.Sort already logs non-custom errors and wraps
            // them as ProgramException.
            DAL.Sort(idstr);
        }
    }
}
