/*
 * Keeps per-employee-type usage counts and favourite-data lists in the tables CRM_UserExperience
 * and CRM_UserFavoriteData, using the DbInstance and Logger members inherited from CrmDalBase.
 * Each call builds one parameterised command, runs it and disposes it, so no state is kept between
 * calls and the methods can be called in any order. AddOnceExperience raises a row's UseCount, and
 * GetMoudleMenuTopExperience reads back the menu FunKeys with the highest counts.
 * UpdateUserFavoriteData replaces a stored list, RemoveUserFavoriteData clears it and
 * GetUserFavoriteData reads it through a stored procedure. Every method sorts failures into the
 * same three catch branches.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using ZalvoLio.Model;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Common;

namespace ZalvoLio.PubBusiness.UserFavorite
{
    /// <summary>
    /// Data access for usage counts and favourites; it holds no fields of its own and takes its
    /// database and logger from CrmDalBase.
    /// </summary>
    public class UserExperienceManagerDal : CrmDalBase
    {
        /// <summary>
        /// 新增一次使用记录
        /// </summary>
        public void AddOnceExperience(UserExperienceInfo info)
        {
            // The catch branches below are the same in every method: CrmCustomException passes
            // through unchanged, and any other exception is logged in full, then rethrown as a
            // ProgramException carrying only the original message.
            try
            {
                // The four columns EmployeeTypeID, FunType, MoudleName and FunKey identify a row.
                // The first call for a key inserts UseCount 1, and each later call adds 1, so a
                // third call leaves the row at 3.
                using (DbCommand comm = DbInstance.GetSqlStringCommand(@"
                    if exists(select 1 from CRM_UserExperience where EmployeeTypeID=@EmployeeTypeID and FunType=@FunType and MoudleName=@MoudleName and FunKey=@FunKey)
                        update CRM_UserExperience set UseCount=UseCount+1 where EmployeeTypeID=@EmployeeTypeID and FunType=@FunType and MoudleName=@MoudleName and FunKey=@FunKey
                    else
                        insert CRM_UserExperience(EmployeeTypeID,FunType,MoudleName,FunKey,UseCount) values(@EmployeeTypeID,@FunType,@MoudleName,@FunKey,1)"))
                {
                    DbInstance.AddInParameter(comm, "@EmployeeTypeID", DbType.String, info.EmployeeTypeID);
                    // FunType is stored by its enum name, so it matches the name that the read
                    // methods pass for UserExperienceFunType.菜单.
                    DbInstance.AddInParameter(comm, "@FunType", DbType.String, info.FunType.ToString());
                    DbInstance.AddInParameter(comm, "@MoudleName", DbType.String, info.MoudleName);
                    DbInstance.AddInParameter(comm, "@FunKey", DbType.String, info.FunKey);
                    DbInstance.ExecuteNonQuery(comm);
                }
            }
            catch (CrmCustomException)
            {
                // A bare throw keeps the original stack trace. This branch must stay ahead of the
                // general Exception branch, or custom errors would be logged and wrapped.
                throw;
            }
            catch (DbException ex)
            {
                // The full exception, stack trace included, is logged only here, because the
                // ProgramException thrown next keeps just the message.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                // Any failure that is not a database error, such as a null argument, ends up here
                // and is logged under the unknown-error text.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取功能菜单
        /// </summary>
        public DataTable GetMoudleMenuTopExperience(string EmployeeTypeID, string MoudleName, int top)
        {
            // Zero or negative counts fall back to 5. For example, top = 0 or top = -3 becomes 5,
            // while top = 10 is kept.
            if (top <= 0)
                top = 5;//默认显示top5
            try
            {
                // TOP cannot take the count here as a parameter, so the int is formatted into the
                // SQL text; top = 10 gives "select top 10 FunKey ...". Only menu-type rows for the
                // given employee type and module are read, and rows with equal UseCount come back
                // in an order the query leaves unspecified.
                using (DbCommand comm = DbInstance.GetSqlStringCommand(string.Format(@"
                    select top {0} FunKey from CRM_UserExperience where EmployeeTypeID=@EmployeeTypeID and FunType=@FunType and MoudleName=@MoudleName order by UseCount desc",top)))
                {
                    DbInstance.AddInParameter(comm, "@EmployeeTypeID", DbType.String, EmployeeTypeID);
                    DbInstance.AddInParameter(comm, "@FunType", DbType.String, UserExperienceFunType.菜单.ToString());
                    DbInstance.AddInParameter(comm, "@MoudleName", DbType.String, MoudleName);
                    DbInstance.ExecuteNonQuery(comm);
                    // The single FunKey column comes back in the first table of the DataSet, with
                    // the most-used key first.
                    return DbInstance.ExecuteDataSet(comm).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取功能菜单
        /// </summary>
        public DataTable GetMoudleMenuTopExperience(string EmployeeTypeID, int top)
        {
            // This overload applies the same default of 5 as the module overload.
            if (top <= 0)
                top = 5;//默认显示top5
            try
            {
                // Unlike the other overload, there is no module filter, so the ranking covers menu
                // rows from every module for the employee type.
                using (DbCommand comm = DbInstance.GetSqlStringCommand(string.Format(@"
                    select top {0} FunKey from CRM_UserExperience where EmployeeTypeID=@EmployeeTypeID and FunType=@FunType order by UseCount desc", top)))
                {
                    DbInstance.AddInParameter(comm, "@top", DbType.Int32, top);
                    DbInstance.AddInParameter(comm, "@EmployeeTypeID", DbType.String, EmployeeTypeID);
                    DbInstance.AddInParameter(comm, "@FunType", DbType.String, UserExperienceFunType.菜单.ToString());
                    DbInstance.ExecuteNonQuery(comm);
                    return DbInstance.ExecuteDataSet(comm).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 更新用户关注的数据
        /// </summary>
        public void UpdateUserFavoriteData(string EmployeeTypeID,CrmBizObjectType coobject, string subcoobject, FavoriteDataType datatype, List<string> data)
        {
            try
            {
                // Replaces the whole list for one key (EmployeeTypeID, CoObject, SubCoObject,
                // FavoriteDataType). Old rows for that key are deleted, then one row is inserted
                // for each value that dbo.f_split returns from @data, with that value stored in
                // FavoriteData.
                using (DbCommand comm = DbInstance.GetSqlStringCommand(@"
                    if exists(select 1 from CRM_UserFavoriteData where EmployeeTypeID=@EmployeeTypeID and CoObject=@CoObject and SubCoObject=@SubCoObject and FavoriteDataType=@FavoriteDataType)
                        delete CRM_UserFavoriteData where EmployeeTypeID=@EmployeeTypeID and CoObject=@CoObject and SubCoObject=@SubCoObject and FavoriteDataType=@FavoriteDataType
                    insert CRM_UserFavoriteData(EmployeeTypeID,CoObject,SubCoObject,FavoriteDataType,FavoriteData)
                    select @EmployeeTypeID,@CoObject,@SubCoObject,@FavoriteDataType,a from dbo.[f_split](@data,',')
                    "))
                {
                    DbInstance.AddInParameter(comm, "@EmployeeTypeID", DbType.String, EmployeeTypeID);
                    // The business object type goes in as the string from
                    // CrmBizObjectTypeDBMap.ToDBString. The remove and get methods pass the same
                    // mapping, so all three match the same rows.
                    DbInstance.AddInParameter(comm, "@CoObject", DbType.String, CrmBizObjectTypeDBMap.ToDBString(coobject));
                    DbInstance.AddInParameter(comm, "@SubCoObject", DbType.String, subcoobject);
                    DbInstance.AddInParameter(comm, "@FavoriteDataType", DbType.String, datatype);
                    // The list travels as one comma-joined string, for example ["A","B"] becomes
                    // "A,B". A null list makes string.Join throw, which the general catch branch
                    // logs and wraps.
                    DbInstance.AddInParameter(comm, "@data", DbType.String, string.Join(",",data));
                    DbInstance.ExecuteNonQuery(comm);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 删除用户关注数据
        /// </summary>
        public void RemoveUserFavoriteData(string EmployeeTypeID, CrmBizObjectType coobject, string subcoobject, FavoriteDataType datatype)
        {
            try
            {
                // Deletes every favourite row for the four-part key. When no row matches, nothing
                // changes and no error is raised.
                using (DbCommand comm = DbInstance.GetSqlStringCommand(@"
                    if exists(select 1 from CRM_UserFavoriteData where EmployeeTypeID=@EmployeeTypeID and CoObject=@CoObject and SubCoObject=@SubCoObject and FavoriteDataType=@FavoriteDataType)
                        delete CRM_UserFavoriteData where EmployeeTypeID=@EmployeeTypeID and CoObject=@CoObject and SubCoObject=@SubCoObject and FavoriteDataType=@FavoriteDataType
                    "))
                {
                    DbInstance.AddInParameter(comm, "@EmployeeTypeID", DbType.String, EmployeeTypeID);
                    DbInstance.AddInParameter(comm, "@CoObject", DbType.String, CrmBizObjectTypeDBMap.ToDBString(coobject));
                    DbInstance.AddInParameter(comm, "@SubCoObject", DbType.String, subcoobject);
                    DbInstance.AddInParameter(comm, "@FavoriteDataType", DbType.String, datatype);
                    DbInstance.ExecuteNonQuery(comm);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 获取用户关注的数据
        /// </summary>
        public DataTable GetUserFavoriteData(string EmployeeTypeID, CrmBizObjectType coobject, string subcoobject, FavoriteDataType datatype)
        {
            try
            {
                // Reads go through the stored procedure spCRM_GetUserFavoriteData, with the same
                // four parameters used by the update and remove methods.
                using (DbCommand comm = DbInstance.GetStoredProcCommand("spCRM_GetUserFavoriteData"))
                {
                    DbInstance.AddInParameter(comm, "@EmployeeTypeID", DbType.String, EmployeeTypeID);
                    DbInstance.AddInParameter(comm, "@CoObject", DbType.String, CrmBizObjectTypeDBMap.ToDBString(coobject));
                    DbInstance.AddInParameter(comm, "@SubCoObject", DbType.String, subcoobject);
                    DbInstance.AddInParameter(comm, "@FavoriteDataType", DbType.String, datatype);
                    // Only the first result table is returned; any later result sets from the
                    // procedure are dropped.
                    return DbInstance.ExecuteDataSet(comm).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
