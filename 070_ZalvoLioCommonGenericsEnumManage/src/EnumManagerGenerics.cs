/*
 * Business layer for one configurable list of enum items: a subclass maps the current user's type
 * ID and admin flag to a DynamicEnumDatabaseInfo, and every operation passes that descriptor to
 * the shared data layer. Add and Edit first query for a duplicate name and throw a
 * BusinessException before writing if they find one. Read methods turn each DataRow into an
 * EnumItemInfo<T> stamped with the current enum type. The enum type is set in the constructor and
 * can be changed later through ChangeEnumType, and the descriptor is resolved again on each call
 * rather than cached.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ZalvoLio.Model;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Util;
using ZalvoLio.BaseClass;

namespace ZalvoLio.Common.GenericsEnumManager
{
    /// <summary>
    /// 枚举管理器
    /// </summary>
    public abstract class EnumManagerGenerics<T> : CrmBllBase
    {
        /// <summary>
        /// 类型
        /// </summary>
        protected T _enumType;

        /// <summary>
        /// 枚举数据层
        /// </summary>
        protected EnumManagerGenericsDAL<T> _dal;

        /// <summary>
        /// 当前模块枚举类型
        /// </summary>
        protected T CurrentEnumType
        {
            get
            {
                return _enumType;
            }
        }

        /// <summary>
        /// 初始化枚举管理器
        /// </summary>
        /// <param name="enumType">枚举类型</param>
        public EnumManagerGenerics(T enumType, LoginUserInfo m_LoginUserInfo)
            : base(m_LoginUserInfo)
        {
            // Runs before any subclass constructor body, so _dal is ready for the ChangeEnumType
            // call below and for every later operation.
            if (_dal == null)
            {
                _dal = new EnumManagerGenericsDAL<T>();
            }

            // This calls the virtual overload, so a subclass override runs here before the
            // subclass constructor body has executed.
            ChangeEnumType(enumType);
        }

        /// <summary>
        /// 修改枚举类型
        /// </summary>
        /// <param name="enumType"></param>
        public abstract void ChangeEnumType(string enumType);

        /// <summary>
        /// 修改枚举类型
        /// </summary>
        /// <param name="enumType"></param>
        public virtual void ChangeEnumType(T enumType)
        {
            // Only the stored type changes, and the descriptor is looked up on every call, so
            // later operations use the new type at once.
            _enumType = enumType;
        }

        /// <summary>
        /// 检查添加的枚举项是否会导致重复
        /// </summary>
        /// <param name="enumname"></param>
        /// <returns></returns>
        public bool CheckRepeat(string enumname)
        {
            // No name is excluded, so this returns true for any name already in the list,
            // including an item's own name.
            return CheckRepeat(enumname, SelectEnumDatabaseInfo(CurrentUserInfo.TypeID, CurrentUserInfo.IsAdmin), false, string.Empty);
        }

        /// <summary>
        /// 添加枚举项
        /// </summary>
        public virtual void Add(EnumItemInfo<T> o)
        {
            var dbinfo = SelectEnumDatabaseInfo(CurrentUserInfo.TypeID, CurrentUserInfo.IsAdmin);
            // A name match anywhere in the filtered list blocks the insert, and a query that
            // returns a null table also counts as a duplicate.
            if (CheckRepeat(o.Name, dbinfo, false, ""))
            {
                throw new BusinessException(UILang.Base.ENUMITEM_ISEXIST);
            }

            _dal.Insert(dbinfo, o);
        }

        /// <summary>
        /// 编辑枚举项
        /// </summary>
        /// <param name="o"></param>
        public virtual void Edit(EnumItemInfo<T> o)
        {
            var dbinfo = SelectEnumDatabaseInfo(CurrentUserInfo.TypeID, CurrentUserInfo.IsAdmin);
            // Loads the stored row to get its current name; an unknown ID throws ENUMITEM_NOTEXIST
            // here, before the duplicate check runs.
            EnumItemInfo<T> oldItem = GetItem(o.ID);
            // Excluding the old name lets an item keep its name: renaming "A" to "A" queries
            // name='A' and name<>'A', finds nothing and proceeds, while renaming "A" to an
            // existing "B" finds B's row and throws.
            if (CheckRepeat(o.Name, dbinfo, true, oldItem.Name))
            {
                throw new BusinessException(UILang.Base.ENUMITEM_ISEXIST);
            }
            
            _dal.Update(dbinfo, o);
        }

        /// <summary>
        /// 保存排序数据
        /// </summary>
        /// <param name="sortdata"></param>
        public virtual void SaveSortData(string sortdata)
        {
            var dbinfo = SelectEnumDatabaseInfo(CurrentUserInfo.TypeID, CurrentUserInfo.IsAdmin);
            // The sort string is passed through unparsed; the data layer expects
            // "ID,Value|ID,Value" pairs.
            _dal.UpdateSortData(dbinfo, sortdata);
        }

        /// <summary>
        /// 删除枚举项
        /// </summary>
        public virtual void Remove(List<string> enumIds, List<String> enumNames = null)
        {
            // An empty list returns without touching the database, because the data layer would
            // otherwise build an empty IN () clause.
            if (enumIds.Count > 0)
            {
                _dal.DeleteItemById(SelectEnumDatabaseInfo(CurrentUserInfo.TypeID, CurrentUserInfo.IsAdmin), enumIds);
            }
        }

        /// <summary>
        /// 获取枚举项
        /// </summary>
        /// <param name="enumId">枚举ID</param>
        /// <returns></returns>
        public EnumItemInfo<T> GetItem(string enumId)
        {
            var dbinfo = SelectEnumDatabaseInfo(CurrentUserInfo.TypeID, CurrentUserInfo.IsAdmin);
            DataTable dt = _dal.SelectItemById(dbinfo, enumId);
            // Only the first row is used; zero rows becomes a BusinessException rather than a null
            // return.
            if (dt.Rows.Count > 0)
            {
                return new EnumItemInfo<T>(dt.Rows[0], dbinfo);
            }

            throw new BusinessException(UILang.Base.ENUMITEM_NOTEXIST);
        }

        /// <summary>
        ///  获取枚举项名称
        /// </summary>
        /// <param name="enumId">枚举ID</param>
        /// <returns></returns>
        public string GetItemName(string enumId)
        {
            try
            {
                return GetItem(enumId).Name;
            }
            catch (BusinessException)
            {
                // Only the not-found BusinessException from GetItem becomes an empty string; a
                // ProgramException from the data layer still propagates.
                return "";
            }
        }

        /// <summary>
        /// 获取枚举项列表
        /// </summary>
        /// <returns></returns>
        public ListAndTotalCount<EnumItemInfo<T>> GetList()
        {
            List<EnumItemInfo<T>> ret = new List<EnumItemInfo<T>>();
            var dbinfo = SelectEnumDatabaseInfo(CurrentUserInfo.TypeID, CurrentUserInfo.IsAdmin);
            DataTable dt = _dal.SelectList(dbinfo);
            try
            {
                foreach (DataRow dr in dt.Rows)
                {
                    var item = new EnumItemInfo<T>(dr, dbinfo);
                    // Each item is given the current enum type after it is built from its row.
                    item.Type = CurrentEnumType;
                    ret.Add(item);
                }
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (System.Exception ex)
            {
                // A failure while building items is logged and rethrown as a ProgramException that
                // carries only the message; a CrmCustomException is rethrown above without
                // wrapping.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

            // TotalCount is simply the number of rows read, since no paging is applied.
            return new ListAndTotalCount<EnumItemInfo<T>>()
            {
                TotalCount = ret.Count,
                List = ret
            };
        }

        /// <summary>
        /// 管理员查询
        /// </summary>
        /// <returns></returns>
        public ListAndTotalCount<EnumItemInfo<T>> GetListByAdmin()
        {
            List<EnumItemInfo<T>> ret = new List<EnumItemInfo<T>>();
            // Differs from GetList only in passing true as the admin flag, so the descriptor is
            // resolved as for an administrator whatever the current user is.
            var dbinfo = SelectEnumDatabaseInfo(CurrentUserInfo.TypeID, true);
            DataTable dt = _dal.SelectList(dbinfo);
            try
            {
                foreach (DataRow dr in dt.Rows)
                {
                    var item = new EnumItemInfo<T>(dr, dbinfo);
                    item.Type = CurrentEnumType;
                    ret.Add(item);
                }
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

            return new ListAndTotalCount<EnumItemInfo<T>>()
            {
                TotalCount = ret.Count,
                List = ret
            };
        }

        /// <summary>
        /// 搜索枚举项列表（保留接口以向下兼容）
        /// </summary>
        /// <param name="keywords">关键字,多个以”|“分割</param>
        /// <returns></returns>
        public ListAndTotalCount<EnumItemInfo<T>> SearchList(string keywords)
        {
            // Delegates to GetList, so the result is the same full, unpaged list.
            return GetList();
        }

        /// <summary>
        /// 自定义类型的数据库信息的回调函数（当type为CustomType时动态获取该自定义类型的数据库信息）
        /// </summary>
        public delegate DynamicEnumDatabaseInfo CustomTypeDbInfoDelegate(string enumtype);

        /// <summary>
        /// 自定义类型的数据库信息的回调处理函数（当type为CustomType时动态获取该自定义类型的数据库信息）
        /// </summary>
        public event CustomTypeDbInfoDelegate CustomTypeDbInfoHandler;

        /// <summary>
        /// 自定义类型的数据库信息的回调函数（当CurrentEnumType为CustomType时动态获取该自定义类型的数据库信息）
        /// </summary>
        protected virtual DynamicEnumDatabaseInfo onCustomTypeDbInfoHandler(string enumtype)
        {
            // Returns null when no handler is subscribed; with several subscribers, the delegate
            // call returns the last one's result.
            if (CustomTypeDbInfoHandler != null)
                return CustomTypeDbInfoHandler(enumtype);
            else
                return null;
        }

        #region internal method
        /// <summary>
        /// 获取当前枚举的数据库信息
        /// </summary>
        /// <param name="CurrentTypeID">当前模块内码</param>
        /// <param name="IsAdmin">是否系统管理员</param>
        /// <returns></returns>
        protected abstract DynamicEnumDatabaseInfo SelectEnumDatabaseInfo(string CurrentTypeID, bool IsAdmin);

        /// <summary>
        /// Used by the public CheckRepeat, Add and Edit; a true result means the name is taken.
        /// </summary>
        private bool CheckRepeat(string enumname, DynamicEnumDatabaseInfo dbinfo, bool excludeSelf, string oldName)
        {
            DataTable dt = null;
            if (excludeSelf)
            {
                dt = _dal.SelectItemByNameAndExcludeSelf(dbinfo, enumname, oldName);
            }
            else
            {
                dt = _dal.SelectItemByName(dbinfo, enumname);
            }

            // A null table is treated as a duplicate, so the caller refuses the write.
            if (dt == null)
                return true;

            return dt.Rows.Count > 0;
        }
        #endregion

    }
}
