/*
 * Lists security-key records one page at a time and binds, enables or disables keys, creating a
 * fresh KeySecuryManagerDAL in each call. Integer results from the DAL become a BusinessException
 * where they signal failure. BindKey and OPSecuryKey log unexpected exceptions and rethrow them as
 * ProgramException, while GetSecuryKey catches nothing.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.Model;
using ZalvoLio.DAL;
using System.Data;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;


namespace ZalvoLio.BLL
{
    /// <summary>
    /// 加密锁管理
    /// </summary>
    public class KeySecuryManager : CrmBllBase
    {
        private KeySecuryManagerDAL dal;
        /// <summary>
        /// 描述：得到secury密钥信息
        /// </summary>
        /// <returns></returns>
        public ListAndTotalCount<SecuryKeyInfo> GetSecuryKey(int pageIndex, int pageSize, string keyWords, int? nStyle, string department)
        {
            int recordCount;
            ListAndTotalCount<SecuryKeyInfo> keyList = new ListAndTotalCount<SecuryKeyInfo>();
            // TotalCount comes from the count the DAL reports through the out parameter, not from
            // the number of rows in this page's table.
            DataTable dt = new KeySecuryManagerDAL().GetSecuryKey(pageIndex,pageSize,keyWords,nStyle,department,out recordCount);
            foreach (DataRow dr in dt.Rows)
            {
                keyList.List.Add(new SecuryKeyInfo(dr));
            }
            keyList.TotalCount = recordCount;
            return keyList;

        }

        /// <summary>
        /// 绑定操作
        /// </summary>
        /// <param name="loginId"></param>
        /// <param name="lockNum"></param>
        /// <param name="lockRank"></param>
        public void BindKey(int loginId, string lockNum, int lockRank)
        {
            try
            {
                int result = new KeySecuryManagerDAL().BindKey(loginId, lockNum, lockRank);
                // Only -1 is treated as the key already being in use; any other return value
                // counts as success.
                if (result == -1)  
                {
                    throw new BusinessException(UILang.KeySecuryManager.KEY_USED);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception excep)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, excep));
                throw new ProgramException(excep.Message);
            }
        }

        /// <summary>
        /// 操作所有勾选的密钥
        /// </summary>
        /// <param name="ids"></param>
        /// <param name="opFlag">操作标志 0禁用  1启用</param>
        public void OPSecuryKey(List<int> ids,int opFlag)
        {
            try
            {
                int result = new KeySecuryManagerDAL().SecuryKeyOperation(ids, opFlag);
                // Zero or a negative count means no key was changed, and it is reported with a
                // literal message instead of a UILang resource. Any positive count is accepted,
                // even one smaller than ids.Count.
                if (result <= 0)
                {
                    throw new BusinessException("操作失败");
                }
            }
                
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception excep)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, excep));
                throw new ProgramException(excep.Message);
            }
        }
    }
}
