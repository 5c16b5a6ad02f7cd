/*
 * Saves, lists, loads and deletes named drafts of batch input data through one
 * InterunitDraftManageDAL created in the constructor. Creating a draft checks that the name is
 * non-blank and not already used before inserting. Loading accepts a draft only when its header
 * row's creator matches the current user, and deleting runs that same load first, so the same
 * checks guard removal. Unexpected exceptions are logged and rethrown as ProgramException, while
 * CrmCustomException passes through.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.DAL;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.BLL
{
    /// <summary>
    /// 往来单位批量引入草稿管理
    /// </summary>
    public class InterunitDraftManager : CrmBllBase
    {
        private InterunitDraftManageDAL DAL;

        /// <summary>
        /// 构造函数
        /// </summary>
        public InterunitDraftManager()
        {
            // Created once per manager and shared by all of its methods.
            DAL = new InterunitDraftManageDAL();
        }

        /// <summary>
        /// 创建草稿
        /// </summary>
        /// <param name="draftName"></param>
        /// <param name="bacthInfo"></param>
        public void CreateDraft(string draftName, InterunitBacthInputInfo bacthInfo)
        {
            try
            {
                //检查输入的名称是否为空
                if (string.IsNullOrWhiteSpace(draftName))
                {
                    // Null, empty and whitespace-only names are all rejected here, before any
                    // database access.
                    throw new BusinessException(CustomerManage.CUSTOMER_DRAFT_NAMECANNOTEMPTY);
                }
                //检查是否存在该名称的草稿
                if (DAL.IsExist(draftName))
                {
                    // The name is tested exactly as given, without trimming, because draftName
                    // reaches the DAL unchanged.
                    throw new BusinessException(CustomerManage.CUSTOMER_DRAFT_ISEXIST);
                }
                //保存草稿
                DAL.InsertDraft(draftName, bacthInfo);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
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
                ListAndTotalCount<InterunitDraftInfo> listAndTotal = new ListAndTotalCount<InterunitDraftInfo>();
                var dt = DAL.SelectDraftList();
                foreach (System.Data.DataRow dr in dt.Rows)
                {
                    listAndTotal.List.Add(new InterunitDraftInfo(dr));
                }
                // TotalCount is the number of rows just read, so it always equals List.Count; no
                // paging is applied here.
                listAndTotal.TotalCount = listAndTotal.List.Count;
                return listAndTotal;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }

        /// <summary>
        /// 获取草稿
        /// </summary>
        /// <param name="draftid"></param>
        /// <returns></returns>
        public InterunitBacthInputInfo GetDraft(int draftid)
        {
            try
            {
                //读取草稿信息
                var ds = DAL.SelectDraft(draftid);
                // The data set must hold a header table with at least one row and a second table
                // for the detail rows. Anything less, or another user's draft, is reported as a
                // missing draft.
                if (ds.Tables.Count < 2 || ds.Tables[0].Rows.Count == 0 || Convert.ToString(ds.Tables[0].Rows[0]["CreatorTypeID"]) != CurrentUserInfo.TypeID)
                {
                    throw new BusinessException(CustomerManage.CUSTOMER_DRAFT_NOTFIND);
                }
                //创建返回信息
                return new InterunitBacthInputInfo(ds.Tables[0].Rows[0], ds.Tables[1].Rows);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }

        /// <summary>
        /// 删除草稿
        /// </summary>
        /// <param name="draftid"></param>
        public void RemoveDraft(int draftid)
        {
            try
            {
                // The loaded draft is discarded; the call is made only for its checks. A missing
                // draft, or one created by another user, throws here, so DeleteDraft is never
                // reached.
                GetDraft(draftid);
                DAL.DeleteDraft(draftid);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }
    }
}
