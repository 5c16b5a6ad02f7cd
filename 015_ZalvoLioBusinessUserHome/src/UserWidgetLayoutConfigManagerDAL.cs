/*
 * Reads and writes CRM_UserConfigWidget rows keyed by EmployeeTypeID and Widget. Each write builds
 * a batch of UPDATE statements in a StringBuilder, inlines numeric values with AppendFormat, binds
 * the employee type and the text or nullable values as parameters, and runs the batch as one
 * command. The updates never insert, so a widget row that does not exist yet is silently not
 * written. The select first inserts default rows for a fixed set of widget ids that are missing
 * for the type. CrmCustomException passes through, DbException is logged as DATA_ACCESS_ERROR and
 * other exceptions as UNKNOWN_ERROR, and both are rethrown as ProgramException with code -1.
 */
using System;
using System.Collections.Concurrent;
using System.Data.Common;
using System.Text;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using System.Collections.Generic;
using System.Data;

namespace ZalvoLio.Business.UserHome
{
    /// <summary>
    /// 功能描述:UserWidgetLayoutConfig-用户主界面布局配置-DAL
    /// 创建标识:2012/8/27
    /// </summary>
    public class UserWidgetLayoutConfigManagerDAL : CrmDalBase
    {
        #region Widget设置

        /// <summary>
        /// Despite its name, this method only updates existing rows, one statement per item. It
        /// assumes all items share one employee type, because only the first item's EmployeeTypeID
        /// is bound.
        /// </summary>
        public void Insert(List<ZalvoLio.Model.UserWidgetLayoutConfig> lst)
        {
            try
            {
                // A null or empty list makes no database call.
                if (null != lst && lst.Count > 0)
                {
                    StringBuilder sqlBuilder = new StringBuilder();
                    foreach (ZalvoLio.Model.UserWidgetLayoutConfig widget in lst)
                    {
                        // Booleans become 0 or 1 through Convert.ToInt32, and argument 0 lands in
                        // the WHERE clause. For example, IsShow true and Widget 5 give "SET
                        // IsShow=1 ... WHERE Widget=5".
                        sqlBuilder.AppendFormat(@"
                                    UPDATE dbo.CRM_UserConfigWidget
                                    SET IsShow={1},
                                        IsExpand={2},
                                        IsAutoReload={3},
                                        Postion={4},
                                        SortOrder={5}
                                    WHERE Widget={0} AND EmployeeTypeID=@employeeTypeId;

                                    ", (int)widget.Widget, Convert.ToInt32(widget.IsShow), Convert.ToInt32(widget.IsExpand), Convert.ToInt32(widget.IsAutoReload), Convert.ToInt32(widget.Postion), widget.SortOrder);
                    }
                    // The whole batch runs as one command in a single round trip.
                    using (DbCommand dbCommand = base.DbInstance.GetSqlStringCommand(sqlBuilder.ToString()))
                    {
                        // Bound once and shared by every statement in the batch.
                        base.DbInstance.AddInParameter(dbCommand, "employeeTypeId", DbType.String, lst[0].EmployeeTypeID);
                        base.DbInstance.ExecuteNonQuery(dbCommand);
                    }
                }
            }

            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Updates the display flags and option columns of one widget row. Postion and SortOrder
        /// are not touched.
        /// </summary>
        public void Insert(ZalvoLio.Model.UserWidgetLayoutConfig widget)
        {
            try
            {
                StringBuilder sqlBuilder = new StringBuilder();
                if (null != widget)
                {
                    // TopicMode, PostileDate and PostileRange are inlined in their string form.
                    // Arguments 8 and 10 are in the list, but the text binds those two strings as
                    // parameters instead.
                    sqlBuilder.AppendFormat(@"
                        update CRM_UserConfigWidget 
                        set IsShow={0},
                            IsExpand ={1},
                            isAutoReload={2}, 
                            ShowTopTopic={4},
                            TopicMode={5},
                            ShowWaitAuditWork={6},
                            ShowWaitSignWork={7},
                            IncludeObjectType=@IncludeObjectType,
                            PostileDate={9},
                            PostileObjectType=@PostileObjectType,
                            PostileRange={11},
                            ShowCompletedWork={12},
                            ScheduleRange=@ScheduleRange
                            where employeeTypeID=@employeeTypeId and widget={3}
                    ", Convert.ToInt32(widget.IsShow), Convert.ToInt32(widget.IsExpand),
                       Convert.ToInt32(widget.IsAutoReload), (int)widget.Widget, Convert.ToInt32(widget.ShowTopTopic),
                       widget.TopicMode, Convert.ToInt32(widget.ShowWaitAuditWork), Convert.ToInt32(widget.ShowWaitSignWork),
                       widget.IncludeObjectType, widget.PostileDate,
                       widget.PostileObjectType, widget.PostileRange, widget.ShowCompletedWork ? 1 : 0);
                }
                using (DbCommand dbCommand = base.DbInstance.GetSqlStringCommand(sqlBuilder.ToString()))
                {
                    base.DbInstance.AddInParameter(dbCommand, "employeeTypeId", DbType.String, widget.EmployeeTypeID);
                    // ScheduleRange is bound as a nullable Int32.
                    base.DbInstance.AddInParameter(dbCommand, "ScheduleRange", DbType.Int32, (int?)widget.ScheduleRange);
                    // Null strings are bound as the empty string, and the same happens for
                    // PostileObjectType below.
                    base.DbInstance.AddInParameter(dbCommand, "IncludeObjectType", DbType.String, widget.IncludeObjectType ?? string.Empty);
                    base.DbInstance.AddInParameter(dbCommand, "PostileObjectType", DbType.String, widget.PostileObjectType ?? string.Empty);
                    base.DbInstance.ExecuteNonQuery(dbCommand);
                }
            }

            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// One input object is spread over four fixed widgets: UserInfo gets the object-type,
        /// completed-work and schedule-range fields, PhoneLog gets the Postile fields, BBS gets the
        /// two wait flags, and Contract gets ShowTopTopic. widget.Widget itself is ignored.
        /// </summary>
        public void UpdateUserWidgetConfig(ZalvoLio.Model.UserWidgetLayoutConfig widget)
        {
            try
            {
                StringBuilder sqlBuilder = new StringBuilder();
                if (null != widget)
                {
                    // Arguments 0 to 3 are the fixed widget ids that the four WHERE clauses use.
                    // Argument 5 (TopicMode) is not referenced by any statement.
                    sqlBuilder.AppendFormat(@"
                        update CRM_UserConfigWidget set IncludeObjectType=@IncludeObjectType,ShowCompletedWork={12},ScheduleRange=@ScheduleRange where employeeTypeID=@employeeTypeId and widget={0};
                        update CRM_UserConfigWidget set PostileDate={9},PostileObjectType=@PostileObjectType,PostileRange={11} where employeeTypeID=@employeeTypeId and widget={1};
                        update CRM_UserConfigWidget set ShowWaitAuditWork={6},ShowWaitSignWork={7} where employeeTypeID=@employeeTypeId and widget={2};
                        update CRM_UserConfigWidget set ShowTopTopic={4} where employeeTypeID=@employeeTypeId and widget={3};
                    ",
                        (int)Widget.UserInfo,
                        (int)Widget.PhoneLog,
                        (int)Widget.BBS,
                        (int)Widget.Contract,
                        Convert.ToInt32(widget.ShowTopTopic),
                        widget.TopicMode,
                        Convert.ToInt32(widget.ShowWaitAuditWork),
                        Convert.ToInt32(widget.ShowWaitSignWork),
                        widget.IncludeObjectType,
                        widget.PostileDate,
                        widget.PostileObjectType,
                        widget.PostileRange,
                        widget.ShowCompletedWork ? 1 : 0);
                }
                using (DbCommand dbCommand = base.DbInstance.GetSqlStringCommand(sqlBuilder.ToString()))
                {
                    // These four parameters are shared by all four statements in the batch.
                    base.DbInstance.AddInParameter(dbCommand, "employeeTypeId", DbType.String, widget.EmployeeTypeID);
                    base.DbInstance.AddInParameter(dbCommand, "ScheduleRange", DbType.Int32, (int?)widget.ScheduleRange);
                    base.DbInstance.AddInParameter(dbCommand, "IncludeObjectType", DbType.String, widget.IncludeObjectType ?? string.Empty);
                    base.DbInstance.AddInParameter(dbCommand, "PostileObjectType", DbType.String, widget.PostileObjectType ?? string.Empty);
                    base.DbInstance.ExecuteNonQuery(dbCommand);
                }
            }

            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        #endregion

        #region 用户配置

        /// <summary>
        /// 查询某员工或从类型的所有UserWidgetLayoutConfig（CRM_UserConfigWidget）
        /// </summary>
        /// <param name="employeeTypeID">类型ID</param>
        /// <param name="widget"></param>
        /// <returns>所有UserWidgetLayoutConfig集合</returns>
        public DataTable SelectUserWidgetConfig(string employeeTypeID, string widget)
        {
            try
            {
                // Always the empty string. It is bound as @Type into every seeded default row.
                string type = "";
                StringBuilder sqlBuilder = new StringBuilder();
                // Each IF NOT EXISTS inserts one default row by column position when that widget
                // id is missing, and existing rows, with their saved settings, are never changed.
                // A blank widget formats {0} as nothing, so every row is returned. The widget "5"
                // instead gives "where employeeTypeID=@employeeTypeId and widget =@widget order by
                // ...".
                sqlBuilder.AppendFormat(@"
                                IF NOT EXISTS(select 1 from CRM_UserConfigWidget where employeeTypeID=@employeeTypeId AND Widget=0)
                                    insert into CRM_UserConfigWidget values(0,1,1,1,0,@employeeTypeId,1,0,1,1,0,@Type,'',3,0,0,1)
                                 IF NOT EXISTS(select 1 from CRM_UserConfigWidget where employeeTypeID=@employeeTypeId AND Widget=2)
                                    insert into CRM_UserConfigWidget values(2,1,1,1,0,@employeeTypeId,3,0,1,1,0,@Type,'',3,0,0,NULL)                                
                                 IF NOT EXISTS(select 1 from CRM_UserConfigWidget where employeeTypeID=@employeeTypeId AND Widget=5)
                                    insert into CRM_UserConfigWidget values(5,1,1,1,0,@employeeTypeId,6,0,1,1,0,@Type,'',3,3,0,NULL)
                                 IF NOT EXISTS(select 1 from CRM_UserConfigWidget where employeeTypeID=@employeeTypeId AND Widget=6)
                                    insert into CRM_UserConfigWidget values(6,1,1,1,0,@employeeTypeId,7,0,1,1,0,@Type,'',3,0,0,NULL)
                                 IF NOT EXISTS(select 1 from CRM_UserConfigWidget where employeeTypeID=@employeeTypeId AND Widget=7)
                                    insert into CRM_UserConfigWidget values(7,1,1,1,0,@employeeTypeId,8,0,1,1,0,@Type,'',3,0,0,NULL)
                                 IF NOT EXISTS(select 1 from CRM_UserConfigWidget where employeeTypeID=@employeeTypeId AND Widget=8)
                                    insert into CRM_UserConfigWidget values(8,1,1,1,0,@employeeTypeId,9,0,1,1,0,@Type,'',3,0,0,NULL)
                                    --insert into CRM_UserConfigWidget values(8,1,1,1,1,@employeeTypeId,9,0,1,1,0,@Type,'',3,0,0,NULL)
                                 IF NOT EXISTS(select 1 from CRM_UserConfigWidget where employeeTypeID=@employeeTypeId AND Widget=11)
                                    insert into CRM_UserConfigWidget values(11,1,1,1,0,@employeeTypeId,12,0,1,1,0,@Type,'',3,0,0,NULL)
                                 IF NOT EXISTS(select 1 from CRM_UserConfigWidget where employeeTypeID=@employeeTypeId AND Widget=13)
                                    insert into CRM_UserConfigWidget values(13,1,1,1,1,@employeeTypeId,14,0,1,1,0,@Type,'',3,0,0,NULL)
                                 IF NOT EXISTS(select 1 from CRM_UserConfigWidget where employeeTypeID=@employeeTypeId AND Widget=14)
                                    insert into CRM_UserConfigWidget values(14,1,1,1,1,@employeeTypeId,15,0,1,1,0,@Type,'',3,0,0,NULL)
                                 --IF NOT EXISTS(select 1 from CRM_UserConfigWidget where employeeTypeID=@employeeTypeId AND Widget=15)
                                    --insert into CRM_UserConfigWidget values(15,1,1,1,1,@employeeTypeId,16,0,1,1,0,@Type,'',3,0,0,NULL)

                                 IF NOT EXISTS(select 1 from CRM_UserConfigWidget where employeeTypeID=@employeeTypeId AND Widget=16)
                                    insert into CRM_UserConfigWidget values(16,1,1,1,1,@employeeTypeId,17,0,1,1,0,@Type,'',3,0,0,NULL)
                                 IF NOT EXISTS(select 1 from CRM_UserConfigWidget where employeeTypeID=@employeeTypeId AND Widget=17)
                                    insert into CRM_UserConfigWidget values(17,1,1,1,1,@employeeTypeId,18,0,1,1,0,@Type,'',3,0,0,NULL)

                            select * from CRM_UserConfigWidget where employeeTypeID=@employeeTypeId {0} order by postion, sortorder Asc;",
                            string.IsNullOrWhiteSpace(widget) ? null : " and widget =@widget");
                using (DbCommand dbCommand = base.DbInstance.GetSqlStringCommand(sqlBuilder.ToString()))
                {
                    base.DbInstance.AddInParameter(dbCommand, "@employeeTypeId", DbType.String, employeeTypeID);
                    base.DbInstance.AddInParameter(dbCommand, "@Type", DbType.String, type);
                    // @widget is added only when the filter text was added, which keeps the
                    // command text and its parameters in step.
                    if (!string.IsNullOrWhiteSpace(widget))
                    {
                        base.DbInstance.AddInParameter(dbCommand, "@widget", DbType.String, widget);
                    }
                    // The closing SELECT is the batch's only result set, so Tables[0] holds its
                    // rows.
                    return base.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion

        #region 拖动Widget
        /// <summary>
        /// 拖动后更新Widget
        /// </summary>
        /// <param name="lst"></param>
        /// <param name="employeeTypeId"></param>
        public void updateUserWidgetConfig(List<UserWidgetLayoutConfig> lst, string employeeTypeId)
        {
            // Sets only sortorder, one UPDATE per item. Position and the display flags are
            // unchanged.
            try
            {
                StringBuilder sb = new StringBuilder();
                foreach (var widget in lst)
                {
                    // For example, SortOrder 3 and Widget 7 give "update CRM_UserConfigWidget set
                    // sortorder =3 where widget =7 and EmployeeTypeID=@employeeTypeID; ".
                    sb.AppendFormat("update CRM_UserConfigWidget set sortorder ={0} where widget ={1} and EmployeeTypeID=@employeeTypeID; ", widget.SortOrder, (int)widget.Widget);
                }
                using (DbCommand dbCommand = base.DbInstance.GetSqlStringCommand(sb.ToString()))
                {
                    // The employee type comes from the argument and applies to every statement.
                    // The items' own EmployeeTypeID is not used.
                    base.DbInstance.AddInParameter(dbCommand, "@employeeTypeID", DbType.String, employeeTypeId);
                    base.DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion

    }
}
