/*
 * Fetches the current user's personal groups, optionally limited to one group type, and returns
 * them with their count; unexpected errors are logged and rethrown as ProgramException.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.Common;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.PubBusiness.Dict
{
    public class CommonPersonalGroupManager : CrmBllBase
    {
        public CommonPersonalGroupManager(LoginUserInfo m_LoginUserInfo) : base(m_LoginUserInfo) { }

        /// <summary>
        /// 指定获取哪一部分分组
        /// </summary>
        /// <param name="personalGroupType">分组类型    null表示获取当前用户所有的，不限类型</param>
        /// <returns></returns>
        public ListAndTotalCount<PersonalGroupInfo> GetList(CommonPersonalGroupType? personalGroupType)
        {
            try
            {
                var listItem = new List<PersonalGroupInfo>();
                // The optional type goes to the query unchanged, together with
                // CurrentUserInfo.TypeID, so a null type returns every group the query yields for
                // that user context.
                var rows = new ZalvoLio.Common.GenericsEnumManager.EnumManagerGenericsDAL<ZalvoLio.Common.Util.EnumType>().SelectPersonalGroupList(personalGroupType, CurrentUserInfo.TypeID);
                foreach (System.Data.DataRow dr in rows.Rows)
                {

                    listItem.Add(new PersonalGroupInfo(dr, ""));
                }

                var oListAndTotalCount = new ListAndTotalCount<PersonalGroupInfo>();
                // TotalCount is simply the number of rows read, because no paging is applied here.
                oListAndTotalCount.TotalCount = listItem.Count;
                oListAndTotalCount.List = listItem;
                return oListAndTotalCount;
            }
            catch (CrmCustomException)
            {
                // Custom exceptions pass up untouched; only other failures are logged and wrapped
                // with code -1.
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
    }
}
