/*
 * A single shared instance sits in front of IMGroupManagerDAL and turns its ProgramException
 * failures into results a caller can use. Create, update, quit and dismiss report success as true
 * when the DAL returns a non-empty id string, and false on failure. The lookups instead rethrow
 * failures as a BusinessException that carries a localized message. The DAL logs each error before
 * wrapping it, so nothing more is logged here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;


namespace ZalvoLio.PubBusiness.Message
{
    /// <summary>
    /// 即时通通群聊管理类
    /// </summary>
    public class IMGroupManager
    {
        #region 单例模式

        /// <summary>
        /// 唯一实例
        /// </summary>
        private static readonly IMGroupManager _instance = null;

        /// <summary>
        /// Every caller of Instance shares this one DAL object.
        /// </summary>
        private IMGroupManagerDAL dal;

        /// <summary>
        /// 构造函数
        /// </summary>
        private IMGroupManager()
            : base()
        {
            this.dal = new IMGroupManagerDAL();
        }

        /// <summary>
        /// 静态构造函数
        /// </summary>
        static IMGroupManager()
        {
            // The static constructor runs once, before Instance is first used, so the single
            // instance is built exactly once.
            _instance = new IMGroupManager();
        }

        /// <summary>
        /// 返回对象实例
        /// </summary>
        public static IMGroupManager Instance
        {
            get
            {
                return _instance;
            }
        }
        #endregion

        /// <summary>
        /// 创建群
        /// </summary>
        /// <param name="crmGroupInfo"></param>
        /// <returns></returns>
        public bool CreateGroup(CrmImGroupInfo crmGroupInfo)
        {
            try
            {
                // The DAL returns the procedure's output id as text, so a new id of 17 gives "17"
                // and true. A null database value becomes an empty string and gives false.
                return !string.IsNullOrEmpty(this.dal.CreateIMGroup(crmGroupInfo));
            }
            catch (ProgramException)
            {

                // The DAL wraps every database or other error in ProgramException, so any failure
                // here comes back as false.
                return false;
            }
        }

        /// <summary>
        /// 修改群
        /// </summary>
        /// <param name="crmGroupInfo"></param>
        /// <returns></returns>
        public bool UpdateGroup(CrmImGroupInfo crmGroupInfo)
        {
            try
            {
                return !string.IsNullOrEmpty(this.dal.UpdateIMGroup(crmGroupInfo));
            }
            catch (ProgramException)
            {

                return false;
            }
        }

        /// <summary>
        /// 退群
        /// </summary>
        /// <param name="chatId"></param>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public bool QuitGroup(string chatId, string typeId)
        {
            try
            {
                return !string.IsNullOrEmpty(this.dal.QuitIMGroup(chatId, typeId));
            }
            catch (ProgramException)
            {

                return false;
            }
        }

        /// <summary>
        /// 解散群
        /// </summary>
        /// <param name="chatId"></param>
        /// <returns></returns>
        public bool DismissIMGroup(string chatId)
        {
            try
            {
                return !string.IsNullOrEmpty(this.dal.DismissIMGroup(chatId));
            }
            catch (ProgramException)
            {

                return false;
            }
        }

        /// <summary>
        /// 检查当前用户是否管理员
        /// </summary>
        /// <param name="chatId"></param>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public bool IsGroupAdmin(string chatId, string typeId)
        {
            try
            {
                // A failed check counts as not admin rather than as an error.
                return this.dal.IsGroupAdmin(chatId, typeId);
            }
            catch (ProgramException)
            {
                return false;
            }
        }

        /// <summary>
        /// 查找群Admin
        /// </summary>
        /// <returns></returns>
        public string GetGroupAdmin(string chatId)
        {
            try
            {
                return this.dal.GetGroupAdmin(chatId);
            }
            catch (ProgramException)
            {
                // The ProgramException detail is dropped; only the localized message reaches the
                // caller.
                throw new BusinessException(UILang.CrmIm.MessageGroupChat_AdminNotFound);
            }
        }

        /// <summary>
        /// 获取群成员
        /// </summary>
        /// <param name="chatId">群ID</param>
        /// <returns></returns>
        public List<string> GetGroupMemberTypeIdList(string chatId)
        {
            try
            {
                // The DAL's null result, returned when the procedure gives no table, is passed
                // through unchanged.
                return this.dal.GetGroupMemberTypeIdList(chatId);
            }
            catch (ProgramException)
            {
                throw new BusinessException(UILang.CrmIm.MessageGroupChat_GetMemberFailed);
            }
        }


        /// <summary>
        /// 取得当前群组详情
        /// </summary>
        /// <returns></returns>
        public CrmImGroupInfo GetCurrentGroupInfo(string chatId)
        {
            try
            {
                DataSet dsGroupInfoResult = this.dal.GetCurrentGroupInfoDR(chatId);
                // Table 0 holds the group row and table 1 its members. With no group row, the
                // BusinessException thrown here is not a ProgramException, so it propagates
                // directly.
                if (dsGroupInfoResult.Tables[0].Rows.Count <= 0)
                {
                    throw new BusinessException(UILang.CrmIm.MessageGroupChat_NotFound);
                }
                // Select() with no filter passes every row of the second table as the group's
                // members.
                return new CrmImGroupInfo(dsGroupInfoResult.Tables[0].Rows[0], dsGroupInfoResult.Tables[1].Select());
            }
            catch (ProgramException)
            {
                throw new BusinessException(UILang.CrmIm.MessageGroupChat_NotFound);
            }
        }

        /// <summary>
        /// 取得当前用户群聊组
        /// </summary>
        /// <returns></returns>
        public List<CrmImGroupInfo> GetGroupListInfo(string TypeId)
        {
            try
            {
                List<CrmImGroupInfo> crmGroupInfoList = new List<CrmImGroupInfo>();
                DataTable dtGroupInfoResult = this.dal.GetGroupListInfoDAL(TypeId);
                if (dtGroupInfoResult.Rows.Count > 0)
                {
                    foreach (DataRow drGroupInfoRows in dtGroupInfoResult.Rows)
                    {
                        // Each group is built from its row alone, with no member rows.
                        crmGroupInfoList.Add(new CrmImGroupInfo(drGroupInfoRows));
                    }
                }
                // If no rows were found, the result is an empty list, not null.
                return crmGroupInfoList;
            }
            catch (ProgramException)
            {
                throw new BusinessException(UILang.CrmIm.MessageGroupChat_GetListFailed);
            }
        }
    }
}
