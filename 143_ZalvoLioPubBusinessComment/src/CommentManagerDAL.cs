/*
 * Runs the SQL behind comment storage: one stored procedure inserts a comment, another returns a
 * page of comments plus a total count, and two delete methods build SQL text. Deleting by comment
 * ID picks a table from the business object type, while deleting by owner object always targets
 * CRM_Comment filtered by type and owner ID. SelectList writes the total count into the filter it
 * receives, a side effect the manager depends on. Each method logs and wraps unexpected exceptions
 * as ProgramException and rethrows custom ones unchanged.
 */
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
using ZalvoLio.Comment;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace ZalvoLio.PubBusiness.Comment
{
    /// <summary>
    /// 数据访问类
    /// </summary>
    internal class CommentManagerDAL : CrmDalBase
    {
        /// <summary>
        /// 插入批注内容
        /// </summary>
        /// <param name="o"></param>
        internal long Insert(CommentInfo o)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_InsertComment"))
                {
                    DbInstance.AddInParameter(cmd, "Content", DbType.String, o.Content);
                    // Calling .Value throws when the type is null; the manager's validation
                    // rejects that case before reaching here.
                    DbInstance.AddInParameter(cmd, "CoObjectType", DbType.Int32, (int)(o.CoObjectType.Value));
                    DbInstance.AddInParameter(cmd, "CoObjectTypeId", DbType.String, o.CoObjectTypeId);
                    DbInstance.AddInParameter(cmd, "CreatorTypeID", DbType.String, o.CreatorTypeID);
                    DbInstance.AddInParameter(cmd, "WF_NodeID", DbType.Int32, o.NodeID);
                    DbInstance.AddInParameter(cmd, "AudioFilePath", DbType.String, o.AudioFilePath);
                    DbInstance.AddInParameter(cmd, "ReplyParentCreatorTypeID", DbType.String, o.ReplyParentCreatorTypeID);
                    DbInstance.AddInParameter(cmd, "ReplyParentTypeID", DbType.String, o.ReplyParentTypeID);
                    

                    // ExecuteScalar returns the first column of the first row the procedure
                    // yields, converted to long as the insert's result.
                    object oResult = DbInstance.ExecuteScalar(cmd);
                    return Convert.ToInt64(oResult);
                }
            }
            catch (CrmCustomException ce)
            {
                throw ce;
            }
            catch (Exception e)
            {
                Logger.Write(e);
                throw new ProgramException(e.Message);
            }
        }

        internal void Delete(CrmBizObjectType coobject, IEnumerable<long> idList)
        {
            try
            {
                // Joins the numeric IDs into the SQL text, so [3, 7] becomes "3,7" and the filter
                // reads IN(3,7).
                string strids = string.Join(",", idList);

                string sql = "";
                // Eleven object types have their own comment tables; any other type falls to the
                // default and deletes from CRM_Comment.
                switch (coobject)
                {
                    case CrmBizObjectType.ActivityProgress:
                        sql = string.Format(@"DELETE dbo.CRM_ActivityPostil WHERE ID IN({0})", strids);
                        break;
                    case CrmBizObjectType.ServiceRecord:
                        sql = string.Format(@"DELETE dbo.CRM_ServicePostile WHERE ID IN({0})", strids);
                        break;
                    case CrmBizObjectType.Contract:
                        sql = string.Format(@"DELETE dbo.CRM_ContractPostil WHERE ID IN({0})", strids);
                        break;
                    case CrmBizObjectType.ContractRecord:
                        sql = string.Format(@"DELETE dbo.CRM_ContractRecordPostil WHERE ID IN({0})", strids);
                        break;
                    case CrmBizObjectType.Fee:
                        sql = string.Format(@"DELETE dbo.CRM_FeePostil WHERE ID IN({0})", strids);
                        break;
                    case CrmBizObjectType.Price:
                        sql = string.Format(@"DELETE dbo.CRM_PricePostil WHERE ID IN({0})", strids);
                        break;
                    case CrmBizObjectType.SalesSchedule:
                        sql = string.Format(@"DELETE dbo.CRM_SchedulePostil WHERE ID IN({0})", strids);
                        break;
                    case CrmBizObjectType.SalesTaskTrack:
                        sql = string.Format(@"DELETE dbo.CRM_SalesTaskPostile WHERE ID IN({0})", strids);
                        break;
                    case CrmBizObjectType.MySales_MyTaskProgress:
                        sql = string.Format(@"DELETE dbo.CRM_MyTaskPostil WHERE ID IN({0})", strids);
                        break;
                    case CrmBizObjectType.MySales_MyTaskSummary:
                        sql = string.Format(@"DELETE dbo.CRM_MyTaskSummaryPostil WHERE ID IN({0})", strids);
                        break;
                    case CrmBizObjectType.WorkFlowNode:
                        sql = string.Format(@"DELETE dbo.WF_NodePostil WHERE ID IN({0})", strids);
                        break;
                    default:
                        // Here rows are matched by ID alone, with no filter on object type.
                        sql = "DELETE FROM [CRM_Comment] WHERE ID IN(" + strids + ")";
                        break;
                }

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException ce)
            {
                throw ce;
            }
            catch (Exception e)
            {
                Logger.Write(e);
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 删除批注内容
        /// </summary>
        /// <param name="type">批注类型</param>
        /// <param name="typeids">ID列表</param>
        internal void Delete(CrmBizObjectType type, IEnumerable<string> typeids)
        {
            try
            {
                // Materialized once so the placeholder loop and the value loop see the same count
                // and order.
                var idSources = typeids.ToList();
                var idParams = new List<string>();

                for (int i = 0; i < idSources.Count; i++)
                {
                    // One placeholder per ID, so three IDs give "@typeID0,@typeID1,@typeID2"
                    // inside IN(). The name added in the loop below must follow the same index scheme.
                    idParams.Add(string.Format("@typeID{0}", i));
                }

                // Deletes every comment of the given owner objects, matched on both the object
                // type and the owner ID list.
                string sql =string.Format(
                    @"DELETE FROM [CRM_Comment] WHERE CoObjectType=@CoObjectType AND CoObjectTypeId IN({0});", 
                    string.Join(",", idParams));

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    for (int i = 0; i < idSources.Count; i++)
                    {
                        // The name here carries no @, unlike the placeholders in the SQL text, but
                        // shares their index, so typeID0 pairs with @typeID0.
                        DbInstance.AddInParameter(cmd, string.Format("typeID{0}", i), DbType.String, idSources[i]);
                    }
                    // One shared type parameter applies to every ID in the IN list.
                    DbInstance.AddInParameter(cmd, "CoObjectType", DbType.Int32, (int)type);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException ce)
            {
                throw ce;
            }
            catch (Exception e)
            {
                Logger.Write(e);
                throw new ProgramException(e.Message);
            }
        }


        /// <summary>
        /// 查询批注内容集合
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        internal DataTable SelectList(CommentQueryFilter filter)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_SelectCommentList"))
                {
                    DbInstance.AddInParameter(cmd, "ObjectType", DbType.Int32, (int)filter.ObjectType);
                    DbInstance.AddInParameter(cmd, "ObjectTypeID", DbType.String, filter.ObjectTypeID);

                    DbInstance.AddInParameter(cmd, "PageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(cmd, "PageSize", DbType.Int32, filter.PageSize);

                    DbInstance.AddInParameter(cmd, "WF_NodeId", DbType.Int32, filter.WFNodeId);
                    // Output parameter through which the procedure reports the total number of
                    // matching rows, apart from the single page returned.
                    DbInstance.AddOutParameter(cmd, "TotalCount", DbType.Int32, 0);

                    // Only the first result table is used as the page of comment rows.
                    DataTable dtbl = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // Read after ExecuteDataSet has consumed the results, and stored in the filter
                    // so the caller can report the total alongside the page.
                    filter.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@TotalCount"));
                    return dtbl;
                }

            }
            catch (CrmCustomException ce)
            {
                throw ce;
            }
            catch (Exception e)
            {
                Logger.Write(e);
                throw new ProgramException(e.Message);
            }
        }
    }
}
