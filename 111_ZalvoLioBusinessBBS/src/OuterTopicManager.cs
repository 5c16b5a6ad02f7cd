/*
 * Adds checks and error handling on top of OuterTopicManageDAL for outer topics. AddOrEdit rejects
 * blank titles and URLs before saving. The list methods turn each DataRow from the DAL into an
 * OuterTopicInfo and pair the list with the count left in the filter. GetTopicInfo turns a missing
 * row into a BusinessException. The DAL instance is created in the constructor and shared by the
 * other methods.
 */
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
using System;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.Business.BBS
{
    public class OuterTopicManager : CrmBllBase
    {
        private OuterTopicManageDAL DAL;

        public OuterTopicManager(LoginUserInfo user)
            : base(user)
        {
            this.DAL = new OuterTopicManageDAL();
        }

        public void AddOrEdit(OuterTopicInfo topic)
        {
            try
            {
                // Title is checked before Url, so a topic missing both reports only the title
                // error. A null topic throws NullReferenceException here, which is logged and
                // rethrown as ProgramException.
                if (string.IsNullOrWhiteSpace(topic.Title))
                {
                    throw new BusinessException(UILang.CompanyPlatform.OUTERTOPIC_TITLEISEMPTY);
                }

                if (string.IsNullOrWhiteSpace(topic.Url))
                {
                    throw new BusinessException(UILang.CompanyPlatform.OUTERTOPIC_URLISEMPTY);
                }

                this.DAL.InsertOrUpdate(topic);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Remove has no try/catch, so DAL exceptions reach the caller without being logged or
        /// wrapped by this method. A null or whitespace idstr is ignored without any error.
        /// </summary>
        public void Remove(string idstr)
        {
            if (!string.IsNullOrWhiteSpace(idstr))
            {
                this.DAL.Delete(idstr);
            }
        }

        public ListAndTotalCount<OuterTopicInfo> GetList(FilterBaseWithPager filter)
        {
            try
            {
                ListAndTotalCount<OuterTopicInfo> result = new ListAndTotalCount<OuterTopicInfo>();
                foreach (System.Data.DataRow r in this.DAL.SelectList(filter).Rows)
                {
                    result.List.Add(new OuterTopicInfo(r));
                }
                // TotalCount is read from the filter after SelectList has run, so the count
                // returned is whatever value the filter holds at that point. A null filter fails
                // here if not earlier, and comes back as ProgramException.
                result.TotalCount = filter.TotalCount;
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public ListAndTotalCount<OuterTopicInfo> GetNoPictureTopicList(TopicFilter filter)
        {
            try
            {
                ListAndTotalCount<OuterTopicInfo> result = new ListAndTotalCount<OuterTopicInfo>();
                foreach (System.Data.DataRow r in this.DAL.SelectNoPictureTopicList(filter).Rows)
                {
                    result.List.Add(new OuterTopicInfo(r));
                }
                result.TotalCount = filter.TotalCount;
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        public OuterTopicInfo GetTopicInfo(int typeid)
        {
            try
            {
                System.Data.DataRow r = this.DAL.SelectSingle(typeid);

                // When SelectSingle returns no row, the caller gets a BusinessException with the
                // not-found text instead of a null result.
                if (r == null)
                {
                    throw new BusinessException(UILang.CompanyPlatform.ARTICLE_NOTFIND);
                }

                return new OuterTopicInfo(r);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
