/*
 * Data access for the CRM_SignIn table through the inherited DbInstance. Filtered lists come from
 * the stored procedure spCRM_SelectSignInList, while the single-record read, the insert and the
 * batch delete use parameterized SQL text. Every method rethrows CrmCustomException, logs a
 * DbException under DATA_ACCESS_ERROR and any other exception under UNKNOWN_ERROR, and turns both
 * into a ProgramException carrying only the message and code -1. InsertSignIn returns nothing but
 * sets the new ID on the passed info object, which SignInManager.AddSignIn needs before it links
 * customers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.Common;
using System.Data;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;

namespace ZalvoLio.Business.MyTask
{
    /// <summary>
    /// 签到签到信息数据访问类
    /// </summary>
    public class SignInManagerDAL : ZalvoLio.Common.CrmDalBase
    {
        /// <summary>
        /// 查询签到签到列表
        /// </summary>
        /// <returns>DataTable</returns>
        public System.Data.DataTable SelectSignInList(SignInFilter filter, string currentUser)
        {
            try
            {
                using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_SelectSignInList"))
                {
                    this.DbInstance.AddInParameter(cmd, "CurrentUser", DbType.String, currentUser);
                    this.DbInstance.AddInParameter(cmd, "Creator", DbType.String, filter.Creator);
                    // The keyword is wrapped in percent signs, e.g. "abc" is sent as "%abc%" and a
                    // null keyword as "%%".
                    this.DbInstance.AddInParameter(cmd, "Keywords", DbType.String, string.Format("%{0}%", filter.Keywords));
                    this.DbInstance.AddInParameter(cmd, "Department", DbType.String, filter.Department);
                    this.DbInstance.AddInParameter(cmd, "UserGroup", DbType.Int32, filter.UserGroup);
                    // BeginDate and EndDate must both have values: .Value on a null one throws,
                    // and the general catch below turns that into a ProgramException.
                    this.DbInstance.AddInParameter(cmd, "BeginDate", DbType.Date, filter.BeginDate.Value.ToMorning());
                    this.DbInstance.AddInParameter(cmd, "EndDate", DbType.Date, filter.EndDate.Value.ToLateNight());
                    // The range enum is sent as its integer value.
                    this.DbInstance.AddInParameter(cmd, "SignInRange", DbType.Int32, (int)filter.SignInRange);
                    this.DbInstance.AddInParameter(cmd, "Flag", DbType.Int32, filter.SortOrder);
                    // Only the first result table of the procedure is returned.
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex)
            {
                // Database errors are logged with the data-access message; this clause must stay
                // before the general Exception clause, since C# rejects a more general catch
                // placed ahead of a more specific one.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询签到签到
        /// </summary>
        /// <returns>DataTable</returns>
        public System.Data.DataTable SelectSignInList(int id, string currentUser)
        {
            try
            {
                // The inner join drops a sign-in whose creator has no CRM_Employee row, while the
                // left joins leave HeadPhoto and SupportID null when the creator has no head
                // picture or no evaluation of this sign-in; several matching upload or evaluation
                // rows would give several result rows. TypeID is the ID cast to text, and
                // ObjectType and Style are fixed at 77 and 1 for every row.
                string sqlString = @"
                    select
                    a.ID,
					a.Creator,
					a.CreateDate,
					a.Description,
					a.ReplyAmount,
					a.SupportAmount,
					a.Longitude,
					a.Latitude,
					a.Address,
					b.Name as CreatorName,
					c.ID as SupportID,
					d.FilePath AS HeadPhoto,
					cast(a.ID as varchar(30)) TypeID,
					ObjectType=77,
					b.Department,
					Style=1
				    from CRM_SignIn a 
				    inner join CRM_Employee b on b.TypeID=a.Creator 
				    LEFT JOIN CRM_UploadFile d ON d.CoObjectTypeID=a.Creator AND d.CoObject='HeadPicture'
				    LEFT JOIN dbo.CRM_CoEvaluate c ON c.CoObjectTypeID=a.ID and c.CreateTypeID=a.Creator and c.CoObject='SignIn'
                    where a.id=@id

                ";

                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sqlString))
                {
                    // The ID is bound as a parameter rather than written into the SQL text.
                    this.DbInstance.AddInParameter(cmd, "id", DbType.Int32, id);
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 插入签到签到
        /// </summary>
        /// <param name="info">签到签到信息</param>
        public void InsertSignIn(SignInInfo info)
        {
            try
            {
                // ReplyAmount and SupportAmount always start at 0, and the trailing SELECT returns
                // the identity value generated by the insert as the command's scalar result.
                string sqlString = @"
                    INSERT INTO dbo.CRM_SignIn( Creator ,CreateDate ,Description ,ReplyAmount ,SupportAmount,Longitude,Latitude,GpsLongitude,GpsLatitude,Address)VALUES  ( @Creator ,@CreateDate ,@Description ,0 ,0,@Longitude,@Latitude,@GpsLongitude,@GpsLatitude,@Address);
                    SELECT @@IDENTITY;
                ";

                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sqlString))
                {
                    this.DbInstance.AddInParameter(cmd, "Creator", DbType.String, info.Creator);
                    // CreateDate is the application server's current local time at insert, not a
                    // value taken from info.
                    this.DbInstance.AddInParameter(cmd, "CreateDate", DbType.DateTime, DateTime.Now);
                    this.DbInstance.AddInParameter(cmd, "Description", DbType.String, info.Description);
                    // Coordinates are sent as single-precision values.
                    this.DbInstance.AddInParameter(cmd, "Longitude", DbType.Single, info.Longitude);
                    this.DbInstance.AddInParameter(cmd, "Latitude", DbType.Single, info.Latitude);
                    this.DbInstance.AddInParameter(cmd, "GpsLongitude", DbType.Single, info.GpsLongitude);
                    this.DbInstance.AddInParameter(cmd, "GpsLatitude", DbType.Single, info.GpsLatitude);
                    this.DbInstance.AddInParameter(cmd, "Address", DbType.String, info.Address);
                    // ExecuteScalar reads the first column of the first row, the new identity,
                    // which is converted to int and stored in info.ID for the caller.
                    info.ID = Convert.ToInt32(this.DbInstance.ExecuteScalar(cmd));
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 删除签到签到
        /// </summary>
        /// <param name="idList">签到签到ID列表</param>
        public void DeleteSignIn(List<int> idList)
        {
            try
            {
                // A null or empty list does nothing and returns without touching the database.
                if (idList != null && idList.Count > 0)
                {
                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < idList.Count; i++)
                    {
                        // Builds one statement per ID with a numbered parameter, e.g. IDs [4, 9]
                        // give "delete from CRM_SignIn where ID=@ID0;delete from CRM_SignIn where
                        // ID=@ID1;".
                        sb.AppendFormat("delete from CRM_SignIn where ID=@ID{0};", i);
                    }
                    using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sb.ToString()))
                    {
                        for (int i = 0; i < idList.Count; i++)
                        {
                            // Binds @ID0, @ID1 and so on with the same index as the text above, so
                            // each name pairs with idList[i]; all statements then run in one
                            // command.
                            this.DbInstance.AddInParameter(cmd, string.Format("ID{0}", i), DbType.Int32, idList[i]);
                        }
                        this.DbInstance.ExecuteNonQuery(cmd);
                    }
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
    }
}
