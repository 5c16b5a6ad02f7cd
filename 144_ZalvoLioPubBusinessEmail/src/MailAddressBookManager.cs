/*
 * Validates and manages address book entries for the logged-in user's type, passing each request
 * to MailAddressBookManagerDAL and turning its DataTable rows into MailAddressBookItemInfo
 * objects. Add and Edit reject a blank address or name, then ask NameIsExist whether the name is
 * already taken within CurrentUserInfo.TypeID before writing. Reads raise a BusinessException for
 * a missing item and pass CrmCustomException through. Any other conversion failure is logged and
 * wrapped as a ProgramException.
 */
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using System;
using System.Collections.Generic;
using System.Data;

namespace ZalvoLio.PubBusiness.Email
{
    public class MailAddressBookManager : CrmBllBase
    {
        /// <summary>
        /// The login user is handed to CrmBllBase; CurrentUserInfo, whose TypeID is read later by
        /// GetList and NameIsExist, is a base-class member.
        /// </summary>
        public MailAddressBookManager(LoginUserInfo m_LoginUserInfo)
            : base(m_LoginUserInfo)
        { }

        /// <summary>
        /// 添加地址簿项
        /// </summary>
        /// <param name="item"></param>
        public void Add(MailAddressBookItemInfo item)
        { 
            if (string.IsNullOrWhiteSpace(item.MailAddress))
            {
                throw new BusinessException(UILang.Mail.AddressBook_MailAddress_IsEmpty,null,-1);
            }
            if (string.IsNullOrWhiteSpace(item.Name))
            {
                throw new BusinessException(UILang.Mail.AddressBook_Name_IsEmpty, null, -1);
            }
            /* 其他重复性验证*/
            if (NameIsExist(item.Name,null))
            {
                throw new BusinessException(UILang.Mail.AddressBook_Name_IsUsed, null, -1);
            }
            new MailAddressBookManagerDAL().InsertMailAddressBookItem(item);
        }
        /// <summary>
        /// 编辑地址簿项
        /// </summary>
        /// <param name="item"></param>
        public void Edit(MailAddressBookItemInfo item)
        {  
            if (string.IsNullOrWhiteSpace(item.MailAddress))
            {
                throw new BusinessException(UILang.Mail.AddressBook_MailAddress_IsEmpty, null, -1);
            }
            if (string.IsNullOrWhiteSpace(item.Name))
            {
                throw new BusinessException(UILang.Mail.AddressBook_Name_IsEmpty, null, -1);
            }
            // Passing item.ID leaves out the row being edited, so saving an item under its own
            // unchanged name is not counted as a duplicate.
            if (NameIsExist(item.Name, item.ID))
            {
                throw new BusinessException(UILang.Mail.AddressBook_Name_IsUsed, null, -1);
            }
            new MailAddressBookManagerDAL().UpdateMailAddressBookItem(item);
        }
        /// <summary>
        /// 删除地址簿项
        /// </summary>
        /// <param name="idLst"></param>
        public void Remove(List<int> idLst)
        {
            // An empty list is skipped rather than sent down, because the DAL joins the IDs into
            // an in(...) list and would otherwise build in().
            if (idLst.Count > 0)
            {
                new MailAddressBookManagerDAL().DeleteMailAddressBookItem(idLst);
            }
        }
        /// <summary>
        /// 取得地址簿项详情
        /// </summary>
        /// <param name="itemid"></param>
        /// <returns></returns>
        public MailAddressBookItemInfo GetItemInfo(int itemid)
        {
            DataTable dt = new MailAddressBookManagerDAL().SelectMailAddressInfo(itemid);
            // A missing ID yields an empty table, which is reported as a not-found business error
            // instead of an index failure on Rows[0].
            if (dt.Rows.Count == 0)
            {
                throw new BusinessException(UILang.Mail.AddressBook_NotFound, null, -1);
            }
            try
            {
                return new MailAddressBookItemInfo(dt.Rows[0]);
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 取得地址簿详情列表
        /// </summary>
        /// <param name="keywords"></param>
        /// <returns></returns>
        public List<MailAddressBookItemInfo> GetList(string keywords)
        {
            var lst = new  List<MailAddressBookItemInfo>();
            // Only rows of the current user's type are fetched; a search with no matches returns
            // an empty list, not an error.
            DataTable dt = new MailAddressBookManagerDAL().SelectMailAddressInfoList(CurrentUserInfo.TypeID, keywords);
            try
            {
                foreach (DataRow dr in dt.Rows)
                {
                    lst.Add(new MailAddressBookItemInfo(dr));
                }
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            return lst; 
        }
        /// <summary>
        /// 验证名称是否已使用
        /// </summary>
        /// <param name="name"></param>
        /// <param name="oldID"></param>
        /// <returns></returns>
        private bool NameIsExist(string name, int? oldID)
        {
            // Any count above zero means the name is taken.
            return new MailAddressBookManagerDAL().SelectNameCount(name, oldID, CurrentUserInfo.TypeID) > 0;
        }
    }
}
