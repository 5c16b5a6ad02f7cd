/*
 * Business operations on security keys: a filtered, paged key list, binding a key to a login, and
 * batch operations on keys by id. Each method creates a new KeySecuryManagerDAL for its call and
 * turns the DAL's numeric result into data or a BusinessException. Listing has no exception
 * handler and lets DAL exceptions through as thrown. The other two methods log unexpected errors
 * and replace them with a ProgramException.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.Model;
using ZalvoLio.Common.Model;
using System.Data;
using ZalvoLio.Common;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.Business.SystemManage
{
    public class KeySecuryManager : CrmBllBase
    {
        private KeySecuryManagerDAL dal;

        /// <param name="user">操作用户的信息</param>
        public KeySecuryManager(LoginUserInfo user)
            : base(user)
        {
        }

        /// <summary>
        /// 获取KEY 信息
        /// </summary>
        /// <param name="pageIndex">Page 索引</param>
        /// <param name="pageSize">PageSize大小</param>
        /// <param name="keyWords">锁编号</param>
        /// <param name="nStyle">KEY Style</param>
        /// <param name="department">部门</param>
        public ListAndTotalCount<SecuryKeyInfo> GetSecuryKey(int pageIndex, int pageSize, string keyWords, int? nStyle, string department)
        {
            // Set by the DAL through the out parameter and copied to TotalCount unchanged.
            int totalCount;

            var list = new ListAndTotalCount<SecuryKeyInfo>();
            var table = new KeySecuryManagerDAL().GetSecuryKey(pageIndex, pageSize, keyWords, nStyle, department, out totalCount);
            foreach (DataRow row in table.Rows)
            {
                list.List.Add(new SecuryKeyInfo(row));
            }

            list.TotalCount = totalCount;
            return list;
        }


        /// <summary>
        /// 绑定Key
        /// </summary>
        /// <param name="loginId">用户编号</param>
        /// <param name="lockNum">Key编号</param>
        /// <param name="lockRank">Key等级</param>
        public void BindKey(int loginId, string lockNum, int lockRank)
        {
            try
            {
                // The DAL signals an already-used key by returning -1; any other value is treated
                // as success.
                int bIsUnUsed = new KeySecuryManagerDAL().BindKey(loginId, lockNum, lockRank);
                if (bIsUnUsed == -1)
                {
                    throw new BusinessException(UILang.KeySecuryManager.KEY_USED);
                }
            }
            catch (CrmCustomException)
            {
                // Exceptions of type CrmCustomException are rethrown unchanged; any other
                // exception reaches the handler below and is logged and wrapped.
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }

        }

        /// <summary>
        /// 对KEY进行操作
        /// </summary>
        /// <param name="ids">id字符串</param>
        /// <param name="opFlag"> 10：注销 20：重绑定 30：解除绑定</param>
        public void OPSecuryKey(List<int> ids, int opFlag)
        {
            try
            {
                // Success means a result above zero; a result of zero or less is reported as a
                // business failure with a fixed message.
                bool bIsUnUsed = new KeySecuryManagerDAL().SecuryKeyOperation(ids, opFlag) > 0;
                if (bIsUnUsed == false)
                {
                    throw new BusinessException("操作失败");
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }


    }


}
