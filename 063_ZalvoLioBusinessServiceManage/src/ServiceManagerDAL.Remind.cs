/*
 * Reads and writes service reminders, the people copied on them, service lists, form field order
 * and login settings for external contacts. Each method builds one SQL batch or stored procedure
 * call on DbInstance, runs it once, and returns a DataTable, a single DataRow, a scalar or
 * nothing. No method keeps state between calls. A reminder and its receivers are saved together
 * through an XML parameter in UpdateRemindMessage, InsertServiceRecivers rewrites the copy rows
 * directly, and DeleteRemindMessage removes both. Every method handles errors the same way: custom
 * CRM exceptions pass through unchanged, and every other failure is logged and rethrown as
 * ProgramException with code -1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Data;
using System.Data.Common;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using Microsoft.Practices.EnterpriseLibrary.Data;
namespace ZalvoLio.Business.ServiceManage
{
    public partial class ServiceManagerDAL : CrmDalBase
    {

        /// <summary>
        /// 插入服务提醒消息
        /// </summary>
        /// <param name="userTypeId">发件人</param>
        /// <param name="msg">提醒消息</param>
        /// <param name="receiverLst">接收人TypeID列表</param>
        public void UpdateRemindMessage(string userTypeId, ServiceRemindMessageInfo msg, string[] receiverLst)
        {
            // Custom CRM exceptions are rethrown untouched. A DbException is logged under the
            // data-access message and anything else under the unknown-error message. Both are then
            // rethrown as ProgramException carrying the original message and -1, so callers only
            // ever see those two exception types. A null receiverLst also ends up here as a
            // wrapped ProgramException.
            try
            {
                // Blank or whitespace ids are dropped, and each remaining id becomes one Receiver
                // element. For example, ["A", "", "B"] gives <Root><Receiver TypeID="A"/><Receiver
                // TypeID="B"/></Root>, while an empty array gives <Root></Root>. Ids are joined
                // into the text as they are.
                string receiversXml = string.Format("<Root>{0}</Root>", string.Join("", receiverLst.Where(str => !String.IsNullOrWhiteSpace(str))
                                                                                             .Select(str => "<Receiver TypeID=\"" + str + "\"/>")));

                // The stored procedure receives the whole reminder plus the receiver XML in a
                // single call, so the notice and its receivers are written by one round trip.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand(@"spCRM_ServiceNoticeUpdate"))
                {
                    DbInstance.AddInParameter(dbCommand, "@chvTypeID", DbType.String, msg.RemindTypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvSubject", DbType.String, msg.RemindSubject);
                    DbInstance.AddInParameter(dbCommand, "@chvServiceTypeID", DbType.String, msg.ServiceTypeID);
                    // The numeric value of RemindType is sent here, not its name, even though the
                    // parameter is declared as a string.
                    DbInstance.AddInParameter(dbCommand, "@chvClassification1", DbType.String, Convert.ToInt32(msg.RemindType));   //周期提醒类型
                    DbInstance.AddInParameter(dbCommand, "@nNoticeYear", DbType.Int32, msg.RemindYear);
                    DbInstance.AddInParameter(dbCommand, "@nNoticeMonth", DbType.Int32, msg.RemindMonth);
                    DbInstance.AddInParameter(dbCommand, "@nNoticeDay", DbType.Int32, msg.RemindDay);
                    DbInstance.AddInParameter(dbCommand, "@nNoticeWeek", DbType.Int32, msg.RemindWeek);
                    // The hour is always sent as 0, so this method never sets an hour for a
                    // reminder.
                    DbInstance.AddInParameter(dbCommand, "@nNoticeHour", DbType.Int32, 0);
                    DbInstance.AddInParameter(dbCommand, "@nClassification2", DbType.Int32, msg.State);
                    DbInstance.AddInParameter(dbCommand, "@chvInterunitTypeID", DbType.String, msg.CoInterunitTypeID);
                    DbInstance.AddInParameter(dbCommand, "@chvDescription", DbType.String, msg.MsgContent);
                    DbInstance.AddInParameter(dbCommand, "@chvCreatorTypeID", DbType.String, userTypeId);
                    // The procedure parses this XML to get the receivers, so it has to keep the
                    // Root/Receiver/TypeID shape built above.
                    DbInstance.AddInParameter(dbCommand, "@ReceiverXML", DbType.String, receiversXml);
                    DbInstance.ExecuteNonQuery(dbCommand);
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
        /// 删除服务提醒信息
        /// </summary>
        public void DeleteRemindMessage(string msgtypeid)
        {
            try
            {
                // One batch runs two DELETE statements that share @typeId. It removes the notice
                // row and every copy-recipient row that points to it. An id with no match deletes
                // nothing and raises no error.
                string sql = @"DELETE dbo.CRM_ServiceNotice WHERE TypeID=@typeId;DELETE CRM_ServiceNoticeCopyMan WHERE NoticeTypeId=@typeId";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@typeId", DbType.String, msgtypeid);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex)
            {
                // Same error mapping as in UpdateRemindMessage: log with the data-access message,
                // then wrap.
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
        /// 查询签呈对应的服务单位
        /// </summary>
        public DataRow SelectServiceInterunit(string servicetypeId)
        {
            try
            {

                // The join goes through CRM_ServiceManage to find the unit linked to the service.
                // It returns the unit's TypeID and Name.
                string sql = @"SELECT a.TypeID,a.Name FROM dbo.CRM_Interunit AS a
                                            INNER JOIN dbo.CRM_ServiceManage AS b ON a.TypeID=b.InterunitTypeID
                                            WHERE b.TypeID=@typeId";

                using (DbCommand dbCommond = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommond, "@typeId", System.Data.DbType.String, servicetypeId);

                    DataTable dt = DbInstance.ExecuteDataSet(dbCommond).Tables[0];
                    // Returns null when the service has no matching unit, and otherwise only the
                    // first row.
                    return dt.Rows.Count > 0 ? dt.Rows[0] : null;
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
        /// 插入服务抄送人
        /// </summary>
        public void InsertServiceRecivers(string TypeID, string[] receiverLst)
        {
            try
            {
                // The batch starts by deleting the notice's existing copy rows, so the call
                // replaces the whole list instead of adding to it. An empty receiverLst leaves
                // only this DELETE, which clears the list.
                string sql = "Delete From  CRM_ServiceNoticeCopyMan Where NoticeTypeId=@TypeID";

                int i = 0;
                foreach (var r in receiverLst)
                {
                    // Each receiver gets its own numbered parameter. With two receivers, the batch
                    // holds INSERTs using @receiverTypeID0 and @receiverTypeID1. Blank ids are not
                    // filtered here, unlike in UpdateRemindMessage.
                    sql += @" INSERT INTO [CRM_ServiceNoticeCopyMan] ([NoticeTypeId],[CoEmployeeTypeID]) VALUES(@TypeID,@receiverTypeID" + i + ")";
                    ++i;
                }

                using (DbCommand dbCommond = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommond, "@TypeID", System.Data.DbType.String, TypeID);

                    // The counter is reset so this second loop walks the array in the same order
                    // and produces the same suffixes as the SQL text. If the two loops got out of
                    // step, a parameter would go unbound.
                    i = 0;
                    foreach (var r in receiverLst)
                    {
                        DbInstance.AddInParameter(dbCommond, "@receiverTypeID" + i, System.Data.DbType.String, r);
                        ++i;
                    }

                    // The DELETE and all INSERTs run as one batch in a single ExecuteNonQuery
                    // call.
                    DbInstance.ExecuteNonQuery(dbCommond);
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
        /// 查询服务模块中服务提醒适合该模块的数据
        /// </summary>
        public DataTable SelectServiceRemindList(string servicetypeId)
        {
            try
            {
                // LEFT JOINs keep notices whose creator or second classification has no match. In
                // those rows, CreatorName or Classification2Name is null. Rows are ordered newest
                // CreateDate first.
                string sql = @"SELECT  B.[Name] AS CreatorName ,
                                    D.[Name] AS Classification2Name ,
                                    A.ID,
                                    A.TypeID,
                                    A.Classification1 AS NoticeType,
                                    A.Classification2,
                                    A.Subject,
                                    A.CreatorTypeID
                            FROM    CRM_ServiceNotice AS A
                                    LEFT JOIN CRM_Employee AS B ON A.CreatorTypeID = B.TypeID
                                    LEFT JOIN CRM_ServiceNoticeClass2 AS D ON A.Classification2 = D.[ID]
                            WHERE   A.ServiceTypeID = @ServiceTypeID
                                    ORDER BY A.CreateDate DESC;";

                using (DbCommand dbCommond = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommond, "@ServiceTypeID", System.Data.DbType.String, servicetypeId);

                    // Returns every notice for the service. No match gives an empty table, not
                    // null.
                    return DbInstance.ExecuteDataSet(dbCommond).Tables[0];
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
        /// 查找对应类型服务提醒信息
        /// </summary>
        public DataRow SelectServiceRemindMsg(string remindTypeId)
        {
            try
            {
                // The join to CRM_NewCoMessage only matches rows whose ObjectType is
                // 'ServiceNotice' and whose ObjectTypeID is the notice's TypeID. Schedule columns
                // such as NoticeDay or BeginNoticeDate are therefore null when no such message row
                // exists.
                string sql = @"SELECT  a.id ,
                                    a.TypeID ,
                                    a.ServiceTypeID ,
                                    a.Subject ,
                                    a.InterunitTypeID ,
                                    a.Classification1 AS NoticeType ,
                                    a.Classification2 ,
                                    a.CreatorTypeID ,
                                    a.Description AS MsgContent ,
                                    b.NoticeMobile ,
                                    b.NoticeWeekSpace ,
                                    b.isFinished ,
                                    b.isOverAlert ,
                                    b.NoticeMail ,
                                    b.NoticeDay ,
                                    b.NoticeMonth ,
                                    b.NoticeWeek ,
                                    b.NoticeYear ,
                                    b.ObjectType ,
                                    b.ObjectTypeID ,
                                    b.ReciveTypeID ,
                                    b.CreatDate ,
                                    b.BeginNoticeDate ,
                                    b.EndNoticeDate ,
                                    b.LastNoticeDate,
                                    c.Name as CreatorName,
                                    d.Name as InterunitName,
                                    e.[Name] AS Classification2Name 
                            FROM    dbo.CRM_ServiceNotice AS a
                                    LEFT JOIN dbo.CRM_NewCoMessage AS b ON a.TypeID = b.ObjectTypeID
                                                                        AND b.ObjectType = 'ServiceNotice'
                                    Left join CRM_Employee AS c on a.CreatorTypeID = c.TypeID
                                    Left join CRM_Interunit AS d on a.InterunitTypeID = d.TypeID
                                    LEFT JOIN CRM_ServiceNoticeClass2 AS e ON a.Classification2 = e.[ID]
                            WHERE   a.TypeID = @typeID";


                using (DbCommand dbCommond = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommond, "@typeID", System.Data.DbType.String, remindTypeId);
                    DataTable dt = DbInstance.ExecuteDataSet(dbCommond).Tables[0];
                    // If several message rows match, the query returns several rows and only the
                    // first is used. If none match, the result is null.
                    return dt.Rows.Count > 0 ? dt.Rows[0] : null;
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
        /// 查询服务模块中服务单的列表
        /// </summary>
        public DataTable SelectCoService(string userTypeId, ServiceFilter filter, int pageIndex, int pageSize, out int totalCount)
        {
            try
            {
                // The filter object passed in is changed in place. After the call, the caller's
                // StartCreateTime and EndCreateTime hold the values returned by ToMorning and
                // ToLateNight.
                if (filter.StartCreateTime.HasValue)
                {
                    filter.StartCreateTime = filter.StartCreateTime.Value.ToMorning();
                }

                if (filter.EndCreateTime.HasValue)
                {
                    filter.EndCreateTime = filter.EndCreateTime.Value.ToLateNight();
                }


                using (DbCommand dbCommond = DbInstance.GetStoredProcCommand(@"spCRM_CoServiceAddList"))
                {
                    // The object type is mapped to its database string through
                    // CrmBizObjectTypeDBMap before it is sent.
                    DbInstance.AddInParameter(dbCommond, "@chvObjectA", System.Data.DbType.String, CrmBizObjectTypeDBMap.ToDBString(filter.CoObjectType));
                    // The free-text filter values pass through ReplaceSqlInjectChar before being
                    // bound. userTypeId is bound as it is.
                    DbInstance.AddInParameter(dbCommond, "@chvObjectATypeID", System.Data.DbType.String, filter.CoObjectTypeId.ReplaceSqlInjectChar());
                    // ObjectB is nullable. When it has no value, an empty string is sent instead
                    // of null.
                    DbInstance.AddInParameter(dbCommond, "@chvObjectB", System.Data.DbType.String, filter.ObjectB.HasValue ? filter.ObjectB.Value.ToString() : string.Empty);
                    DbInstance.AddInParameter(dbCommond, "@chvObjectBTypeID", System.Data.DbType.String, filter.ObjectBTypeID.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommond, "@chvEmployeeTypeID", System.Data.DbType.String, userTypeId);

                    DbInstance.AddInParameter(dbCommond, "@chvStyle", System.Data.DbType.String, filter.Style.ReplaceSqlInjectChar());

                    DbInstance.AddInParameter(dbCommond, "@chvKeywords", System.Data.DbType.String, filter.Key.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommond, "@chvCreatorTypeID", System.Data.DbType.String, filter.CreatorName.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommond, "@chvServiceInterunit", System.Data.DbType.String, filter.ServiceInterunit.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommond, "@chvOperateEmployee", System.Data.DbType.String, filter.OperateEmployee.ReplaceSqlInjectChar());
                    
                    // The dates are bound as nullable DateTime values, so a filter without a start
                    // or end date sends no value for that bound.
                    DbInstance.AddInParameter(dbCommond, "@StartCreateDate", System.Data.DbType.DateTime, filter.StartCreateTime);
                    DbInstance.AddInParameter(dbCommond, "@EndCreateDate", System.Data.DbType.DateTime, filter.EndCreateTime);
                    DbInstance.AddInParameter(dbCommond, "@PageIndex", System.Data.DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(dbCommond, "@PageSize", System.Data.DbType.Int32, pageSize);
                    // @RowCount is an output parameter. Its value can only be read after the
                    // procedure has run, which is why the read comes after ExecuteDataSet.
                    DbInstance.AddOutParameter(dbCommond, "@RowCount", System.Data.DbType.Int32, 14);

                    DataTable dt = DbInstance.ExecuteDataSet(dbCommond).Tables[0];
                    // The direct (int) cast expects the procedure to set @RowCount. Any cast
                    // failure is wrapped by the generic catch below.
                    totalCount = (int)DbInstance.GetParameterValue(dbCommond, "@RowCount");
                    return dt;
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
        /// 获取服务类型对应的服务单位
        /// </summary>
        public string getServiceInterunit(string TypeId)
        {
            // The query is built outside the try block. It is only a constant, so no work that
            // could throw is left unguarded.
            string sql = "SELECT InterunitTypeID FROM [CRM_ServiceManage] WHERE [TypeID]=@TypeId";
            try
            {
                using (DbCommand DbCmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(DbCmd, "TypeId", System.Data.DbType.String, TypeId);
                    // When no row matches, ExecuteScalar yields null and ToString throws. That
                    // exception surfaces as a ProgramException through the generic catch. A
                    // database NULL becomes an empty string.
                    return DbInstance.ExecuteScalar(DbCmd).ToString();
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

        public int SelectServiceManageTotal()
        {

            try
            {
                // Counts every row in CRM_ServiceManage with no filter.
                string sql = "select count(*) from CRM_ServiceManage";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // Convert.ToInt32 turns the scalar returned by COUNT(*) into an int.
                    return Convert.ToInt32(DbInstance.ExecuteScalar(dbCommand));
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
        /// 设置服务模块表单元素顺序
        /// </summary>
        public void UpdateServiceSort(List<int> lst, string styleTypeId)
        {
            try
            {
                // updateSb collects one UPDATE per listed field. strNotIn collects the same ids
                // for the final catch-all UPDATE.
                StringBuilder updateSb = new StringBuilder();
                StringBuilder strNotIn = new StringBuilder();
                for (int i = 0; i < lst.Count; i++)
                {
                    strNotIn.Append("," + lst[i]);
                    // A field's position in the list becomes its SortOrder, starting at 1. For lst
                    // = [7, 3], field 7 gets SortOrder 1 and field 3 gets SortOrder 2. Each update
                    // is limited to the service object type and the style given by @styleTypeID.
                    updateSb.AppendFormat("Update dbo.CRM_ConstDefineCusSetting Set SortOrder ={0} where ID={1} AND CoObject='{2}' AND CoTempletID=@styleTypeID;", i + 1, lst[i],CrmBizObjectTypeDBMap.ToDBString( CrmBizObjectType.Service));
                }

                // strNotIn holds ",7,3" for the example above, and Remove(0, 1) strips the leading
                // comma to give "7,3". Every other field of the style, except the listed commodity
                // tags, is then pushed to SortOrder 10000. An empty lst makes Remove throw before
                // any SQL runs, and that exception comes back as a ProgramException.
                updateSb.AppendFormat("Update dbo.CRM_ConstDefineCusSetting Set SortOrder =10000 where ID not in ({0}) AND CoObject='{1}' AND CoTempletID=@styleTypeID AND TagObjectName NOT IN('TAG_Service_Commodity_SerialNumber','TAG_Service_Commodity_Name','TAG_Service_Commodity_Qty','TAG_Service_Commodity_Price','TAG_Service_Commodity_Sum','TAG_Service_Commodity_Field1','TAG_Service_Commodity_Classification1','TAG_Service_Commodity_Unit','TAG_Service_Commodity_Note');", strNotIn.Remove(0, 1).ToString(), CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.Service));

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(updateSb.ToString()))
                {
                    // All statements in the batch share this single styleTypeID parameter.
                    DbInstance.AddInParameter(dbCommand, "styleTypeID", System.Data.DbType.String, styleTypeId);
                    DbInstance.ExecuteNonQuery(dbCommand);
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
        /// 增加外部联系人登入配置信息
        /// </summary>
        /// <param name="info"></param>
        public void InsertLinkerLoginConfig(LinkLoginConfigInfo info)
        {
            try
            {
                // The INSERT has no column list. It relies on the table's columns taking these
                // eight values in exactly this order.
                string sql = @"Insert Into Crm_LinkerLoginConfig  Values(@LinkerTypeID,@LoginName,@LoginPwd,@ServiceManager,@IsResponse,@IsMark,@CreateDate,@CreatorTypeID)";
                using (DbCommand dbCommond = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommond, "LinkerTypeID", System.Data.DbType.String, info.LinkerTypeID);
                    DbInstance.AddInParameter(dbCommond, "LoginName", System.Data.DbType.String, info.LoginName);
                    // The password is passed through CRMBusinessUtil.Encrypt before it is stored.
                    // The plain value is never bound.
                    DbInstance.AddInParameter(dbCommond, "LoginPwd", System.Data.DbType.String, CRMBusinessUtil.Encrypt(info.LoginPwd));
                    DbInstance.AddInParameter(dbCommond, "ServiceManager", System.Data.DbType.String, info.ServiceManagerTypeID);
                    DbInstance.AddInParameter(dbCommond, "IsResponse", System.Data.DbType.Boolean, info.IsResponse);
                    DbInstance.AddInParameter(dbCommond, "IsMark", System.Data.DbType.Boolean, info.IsMark);
                    DbInstance.AddInParameter(dbCommond, "CreateDate", System.Data.DbType.DateTime, info.CreateDate);
                    DbInstance.AddInParameter(dbCommond, "CreatorTypeID", System.Data.DbType.String, info.CreatorTypeID);
                    DbInstance.ExecuteNonQuery(dbCommond);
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
        /// 获取外部联系人账号配置集合
        /// </summary>
        public DataTable SelectLinkLoginConfig(string serviceManager, string interunitTypeID, string linkerTypeID, int PageIndex, int PageSize, out int TotalCount)
        {
            try
            {
                using (DbCommand dbCommond = DbInstance.GetStoredProcCommand(@"spCRM_LinkerLoginConfigList"))
                {
                    DbInstance.AddInParameter(dbCommond, "@ServiceManager", System.Data.DbType.String, serviceManager);
                    DbInstance.AddInParameter(dbCommond, "@InterunitTypeID", DbType.String, interunitTypeID);
                    DbInstance.AddInParameter(dbCommond, "@LinkerTypeID", System.Data.DbType.String, linkerTypeID);
                    DbInstance.AddInParameter(dbCommond, "@pageIndex", System.Data.DbType.Int32, PageIndex);
                    DbInstance.AddInParameter(dbCommond, "@pageSize", System.Data.DbType.Int32, PageSize);
                    // @RecordCount is an output parameter read after execution. It gives the total
                    // number of matching rows across all pages, not just the rows on this page.
                    DbInstance.AddOutParameter(dbCommond, "@RecordCount", DbType.Int32, 4);
                    DataTable dt = DbInstance.ExecuteDataSet(dbCommond).Tables[0];
                    // Convert.ToInt32 turns the output value into the caller's total count.
                    TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(dbCommond, "@RecordCount"));
                    return dt;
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
        /// 查找对应外部联系人登入账号信息
        /// </summary>
        /// <param name="typeId"></param>
        public DataTable SelectLinkmanByTypeId(string typeId, string loginName)
        {
            try
            {
                string sql = "";
                // A non-empty typeId takes priority, and loginName is only used when typeId is
                // null or empty. For example, ("L1", "bob") searches by linker id alone.
                if (!string.IsNullOrEmpty(typeId))
                {
                    sql = @"select * from crm_linkerLoginConfig where linkertypeId=@typeId";
                }
                else
                {
                    sql = @"select * from crm_linkerLoginConfig where loginName=@loginName";
                }
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // This checks the same condition as above, so the parameter added always
                    // matches the one the chosen SQL text expects.
                    if (!string.IsNullOrEmpty(typeId))
                    {
                        DbInstance.AddInParameter(dbCommand, "typeId", System.Data.DbType.String, typeId);
                    }
                    else
                    {
                        DbInstance.AddInParameter(dbCommand, "loginName", System.Data.DbType.String, loginName);
                    }
                    // Returns all matching configuration rows. No match gives an empty table.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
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
        /// 查询有效配置账户的数量
        /// </summary>
        public int SelectMaxCount()
        {
            try
            {
                // The INNER JOINs count only configurations whose contact, that contact's unit,
                // service manager and creator all exist. A configuration with any of these missing
                // is left out of the count.
                string sql = @"SELECT COUNT(0) as userCount
                                FROM    crm_linkerLoginConfig a
                                INNER JOIN crm_linkman b ON b.TypeID = a.LinkerTypeID
                                INNER JOIN CRM_Interunit c ON b.interunitTypeID = c.TypeID
                                INNER JOIN CRM_Employee d ON a.ServiceManager = d.TypeID
                                INNER JOIN CRM_Employee e ON a.CreatorTypeID = e.TypeID ";
                using (DbCommand dbCommond = DbInstance.GetSqlStringCommand(sql))
                {
                    // COUNT always returns one row. Its userCount value is turned into a string
                    // and then into an int.
                    return Convert.ToInt32(DbInstance.ExecuteDataSet(dbCommond).Tables[0].Rows[0]["userCount"].ToString());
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
        /// 查询配置信息
        /// </summary>
        /// <param name="id"></param>
        public DataTable SelectLinkLoginConfig(int id)
        {
            try
            {

                // The integer id is joined straight into the SQL text. The same INNER JOINs as in
                // SelectMaxCount apply, so a configuration with a missing contact, unit or
                // employee returns an empty table even if its own row exists.
                string sql = @"select a.* ,e.Name as 'CreatorName',d.Name as 'ServiceManagerName',b.Name as 'LinkerName',b.TypeID as 'LinkerTypeID',c.name as 'InterunitName',c.TypeID as 'InterunitTypeID' from
                                       crm_linkerLoginConfig  a
                                       inner join crm_linkman b on b.TypeID = a.LinkerTypeID
                                       inner join CRM_Interunit c on b.interunitTypeID= c.TypeID 
                                       inner join CRM_Employee d on a.ServiceManager = d.TypeID
                                       inner join CRM_Employee e on a.CreatorTypeID= e.TypeID
                                       where a.ID= " + id;
                using (DbCommand dbCommond = DbInstance.GetSqlStringCommand(sql))
                {
                    // Returns the configuration together with the creator, manager, contact and
                    // unit names. An unknown id gives an empty table.
                    return DbInstance.ExecuteDataSet(dbCommond).Tables[0];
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
