/*
 * Maintains the mail address book. Add and Edit reject a blank address or name, then reject a name
 * that another item already uses, before writing through the DAL. Remove, GetItemInfo and GetList
 * read or delete through a MailAddressBookManagerDAL created fresh in each call. Only the
 * conversion of rows into MailAddressBookItemInfo sits inside a try. Exceptions from the DAL calls
 * therefore reach the caller unlogged and unwrapped.
 */
using System;
using System.Collections.Generic;
using System.Data;

using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
using ZalvoLio.DAL;
using UILang = ZalvoLio.Common.Resources.UILang;

namespace ZalvoLio.BLL
{
    /// <summary>
    /// 邮箱地址簿管理BLL
    /// </summary>
    public class MailAddressBookManager : CrmBllBase
    {

        /// <summary>
        /// 添加邮箱地址簿项
        /// </summary>
        /// <param name="item"></param>
        public void Add(MailAddressBookItemInfo item)
        {
            // Whitespace-only counts as blank. The address is checked first, so when both fields
            // are blank only the address message is reported.
            if (string.IsNullOrWhiteSpace(item.MailAddress))
            {
                throw new BusinessException(UILang.Mail.AddressBook_MailAddress_IsEmpty);
            }
            if (string.IsNullOrWhiteSpace(item.Name))
            {
                throw new BusinessException(UILang.Mail.AddressBook_Name_IsEmpty);
            }

            // Passing null as oldID counts every existing item with this name, which suits a new
            // item that has no ID yet.
            if (NameIsExist(item.Name, null))
            {
                throw new BusinessException(UILang.Mail.AddressBook_Name_IsUsed);
            }

            MailAddressBookManagerDAL dal = new MailAddressBookManagerDAL();
            dal.InsertMailAddressBookItem(item);
        }

        /// <summary>
        /// 编辑邮箱地址簿项
        /// </summary>
        /// <param name="item"></param>
        public void Edit(MailAddressBookItemInfo item)
        {
            if (string.IsNullOrWhiteSpace(item.MailAddress))
            {
                throw new BusinessException(UILang.Mail.AddressBook_MailAddress_IsEmpty);
            }
            if (string.IsNullOrWhiteSpace(item.Name))
            {
                throw new BusinessException(UILang.Mail.AddressBook_Name_IsEmpty);
            }

            // Passing the item's own ID leaves it out of the count, so saving an item under its
            // current name is allowed.
            if (NameIsExist(item.Name, item.ID))
            {
                throw new BusinessException(UILang.Mail.AddressBook_Name_IsUsed);
            }

            MailAddressBookManagerDAL dal = new MailAddressBookManagerDAL();
            dal.UpdateMailAddressBookItem(item);
        }

        /// <summary>
        /// 删除邮箱地址簿项
        /// </summary>
        /// <param name="idLst"></param>
        public void Remove(List<int> idLst)
        {
            // An empty list returns without touching the database. A null list throws
            // NullReferenceException straight to the caller.
            if (idLst.Count == 0)
            {
                return;
            }

            MailAddressBookManagerDAL dal = new MailAddressBookManagerDAL();
            dal.DeleteMailAddressBookItem(idLst);
        }

        /// <summary>
        /// 得到单个邮箱地址簿项
        /// </summary>
        /// <param name="itemid"></param>
        /// <returns></returns>
        public MailAddressBookItemInfo GetItemInfo(int itemid)
        {
            MailAddressBookManagerDAL dal = new MailAddressBookManagerDAL();
            // The query runs outside the try. If it finds no row, a BusinessException with the
            // localized AddressBook_NotFound message is raised before any conversion.
            DataTable table = dal.SelectMailAddressInfo(itemid);
            if (table.Rows.Count == 0)
            {
                throw new BusinessException(UILang.Mail.AddressBook_NotFound);
            }

            try
            {
                // Only the first row is converted, even if the query returned more.
                return new MailAddressBookItemInfo(table.Rows[0]);
            }
            catch (CrmCustomException e){ throw e; }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 得到邮箱地址簿项的集合
        /// </summary>
        /// <param name="keywords"></param>
        /// <returns></returns>
        public List<MailAddressBookItemInfo> GetList(string keywords)
        {
            List<MailAddressBookItemInfo> tempList = new List<MailAddressBookItemInfo>();

            MailAddressBookManagerDAL dal = new MailAddressBookManagerDAL();
            // Like in GetItemInfo, the query runs outside the try. An empty table yields an empty
            // list.
            DataTable table = dal.SelectMailAddressInfoList(keywords);
            try
            {
                foreach (DataRow dr in table.Rows)
                {
                    tempList.Add(new MailAddressBookItemInfo(dr));
                }
            }
            catch (CrmCustomException e) { throw e; }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
            return tempList;
        }

        /// <summary>
        /// 判断名称是否已经存在 若 oldID存在 则不计算id相同的项
        /// </summary>
        /// <param name="name"></param>
        /// <param name="oldID"></param>
        /// <returns></returns>
        private bool NameIsExist(string name, int? oldID)
        {
            MailAddressBookManagerDAL dal = new MailAddressBookManagerDAL();
            // Any count above zero means the name is taken.
            int count = dal.SelectNameCount(name, oldID);
            return count >0;
        }

    }

}
