/*
 * Read-only counterpart of the enum manager: a subclass maps a user and an enum type to a
 * DynamicEnumDatabaseInfo, and GetList reads every row through the shared data layer into
 * EnumItemInfo<T> items.
 */
using ZalvoLio.Common.Util;
using ZalvoLio.Model;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Exception;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ZalvoLio.Common.GenericsEnumManager
{
    public abstract class GetEnumGenerics<T>:IGetEnumGenerics<T>
    {
        protected CrmLogger _logger = null;
        private EnumManagerGenericsDAL<T> _dal = null;
        protected abstract DynamicEnumDatabaseInfo SelectEnumDatabaseInfo(LoginUserInfo CurrentUserInfo, T CurrentEnumType);
        /// <summary>
        /// Each instance creates its own logger and data layer.
        /// </summary>
        public GetEnumGenerics()
        {
            _logger = new CrmLogger();
            _dal = new EnumManagerGenericsDAL<T>();
        }
        /// <summary>
        /// The user and enum type are passed on each call, so one instance can serve any user or
        /// type.
        /// </summary>
        public virtual ListAndTotalCount<EnumItemInfo<T>> GetList(LoginUserInfo CurrentUserInfo, T CurrentEnumType)
        {
            List<EnumItemInfo<T>> ret = new List<EnumItemInfo<T>>();
            var dbinfo = SelectEnumDatabaseInfo(CurrentUserInfo, CurrentEnumType);
            DataTable dt = _dal.SelectList(dbinfo);
            try
            {
                foreach (DataRow dr in dt.Rows)
                {
                    var item = new EnumItemInfo<T>(dr, dbinfo);
                    // Each item gets the requested enum type, and TotalCount below is just the row
                    // count because nothing is paged.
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
                _logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }


            return new ListAndTotalCount<EnumItemInfo<T>>()
            {
                TotalCount = ret.Count,
                List = ret
            };
            
        }
    }

    public interface IGetEnumGenerics<T>
    {
        ListAndTotalCount<EnumItemInfo<T>> GetList(LoginUserInfo CurrentUserInfo, T CurrentEnumType);
    }
}
