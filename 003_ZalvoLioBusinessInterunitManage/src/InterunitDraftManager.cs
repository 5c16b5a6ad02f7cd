/*
 * Manages saved drafts of a batch customer import: it creates, lists, loads and deletes them
 * through a data-access object built once per manager. Each draft is stored with the caller's
 * TypeID. Loading rejects any draft whose CreatorTypeID differs from that value, and deletion runs
 * the same check first. Every method lets CrmCustomException pass through unchanged; any other
 * exception is logged together with the unknown-error text and rethrown as a ProgramException
 * carrying its message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Model;

namespace ZalvoLio.Business.InterunitManage
{
    /// <summary>
    /// 客户批量导入草稿管理层
    /// </summary>
    public class InterunitDraftManager : CrmBllBase
    {
        private InterunitDraftManageDAL DAL;

        public InterunitDraftManager(LoginUserInfo user)
            : base(user)
        {
            this.DAL = new InterunitDraftManageDAL();
        }

        /// <summary>
        /// 创建接口草稿
        /// </summary>
        /// <param name="draftName"></param>
        /// <param name="bacthInfo"></param>
        public void CreateDraft(string draftName, InterunitBacthInputInfo bacthInfo)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(draftName))
                {
                    throw new BusinessException(CustomerManage.CUSTOMER_DRAFT_NAMECANNOTEMPTY);
                }
                // Name uniqueness is checked by name alone before the insert. Empty or whitespace
                // names have already been rejected above.
                if (DAL.IsExist(draftName))
                {
                    throw new BusinessException(CustomerManage.CUSTOMER_DRAFT_ISEXIST);
                }

                // The current user's TypeID is stored with the draft, and GetDraft later compares
                // it against CreatorTypeID.
                DAL.InsertDraft(CurrentUserInfo.TypeID, draftName, bacthInfo);
            }
            catch (CrmCustomException)
            {
                // Custom exceptions propagate as they are, so their messages reach the caller.
                // Anything else falls to the next catch, where it is logged and wrapped.
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取草稿列表
        /// </summary>
        /// <returns></returns>
        public ListAndTotalCount<InterunitDraftInfo> GetDraftList()
        {
            try
            {
                var result = new ListAndTotalCount<InterunitDraftInfo>();
                var select = DAL.SelectDraftList(CurrentUserInfo.TypeID);

                foreach (System.Data.DataRow r in select.Rows)
                {
                    result.List.Add(new InterunitDraftInfo(r));
                }

                // TotalCount equals the number of rows returned, since no paging is applied here.
                result.TotalCount = result.List.Count;

                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 获取批量导入草稿
        /// </summary>
        /// <param name="draftid"></param>
        /// <returns></returns>
        public InterunitBacthInputInfo GetDraft(int draftid)
        {
            try
            {
                var dataset = DAL.SelectDraft(draftid);
                // The result needs at least two tables and a first-table row whose CreatorTypeID
                // matches the caller. A missing draft and another user's draft both produce the
                // same not-found error.
                if (dataset.Tables.Count < 2 || dataset.Tables[0].Rows.Count == 0 || Convert.ToString(dataset.Tables[0].Rows[0]["CreatorTypeID"]) != CurrentUserInfo.TypeID)
                {
                    throw new BusinessException(CustomerManage.CUSTOMER_DRAFT_NOTFIND);
                }

                // The batch info is built from the first row of table 0 and all rows of table 1.
                return new InterunitBacthInputInfo(dataset.Tables[0].Rows[0], dataset.Tables[1].Rows);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 移除草稿
        /// </summary>
        /// <param name="draftid"></param>
        public void RemoveDraft(int draftid)
        {
            try
            {
                // Called only for its existence and ownership check; its return value is
                // discarded. If it throws, the delete is never reached.
                GetDraft(draftid);
                DAL.DeleteDraft(draftid);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
