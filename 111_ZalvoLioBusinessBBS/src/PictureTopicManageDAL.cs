/*
 * Stores and queries picture topics in CRM_PictureTopic, the picture-and-summary entries whose
 * FromBBS flag marks a link to a BBS post (1) or to an outer article (0). Batch save and
 * reordering send the whole set to stored procedures as a single XML string, while delete and the
 * sort-list query use inline SQL. Save reports a limit breach through an output code instead of an
 * exception. Delete returns the stored paths of the removed rows that had a picture. Errors follow
 * the shared pattern: CrmCustomException passes through, and anything else is logged and rethrown
 * as ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace ZalvoLio.Business.BBS
{
    /// <summary>
    /// 图片文章
    /// </summary>
    public class PictureTopicManageDAL : CrmDalBase
    {
        /// <summary>
        /// 图片文章插入/编辑
        /// </summary>
        /// <param name="userTypeID"></param>
        /// <param name="topics"></param>
        /// <param name="maxAmount"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        public DataTable InsertOrUpdate(string userTypeID, List<PictureTopicInfo> topics, int maxAmount, out int error)
        {
            try
            {
                // Each topic becomes one Topic element, and an empty list gives '<Root></Root>'.
                // The picture path and summary are wrapped in CDATA so characters such as < or &
                // in them do not break the XML. For ID 3, TopicID 40, FromBBS true, path 'a.jpg'
                // and summary 'hi', the element is <Topic ID="3" TopicID="40"
                // FromBBS="1"><img><![CDATA[a.jpg]]></img><Summary><![CDATA[hi]]></Summary></Topic>.
                var topicxmlStr = string.Format(@"<Root>{0}</Root>", string.Join("", topics.Select(item =>
                {
                    var topicstr =
                        @"<Topic ID=""{0}"" TopicID=""{1}"" FromBBS=""{2}""><img><![CDATA[{3}]]></img><Summary><![CDATA[{4}]]></Summary></Topic>";
                    // The comparison with true turns every FromBBS value except true into 0.
                    return string.Format(topicstr, item.ID, item.TopicID, item.FromBBS == true ? 1 : 0, item.PicturePath, item.Summary);
                })));

                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand(
                    @"spCRM_PictureTopicInsertOrUpdate"))
                {
                    DbInstance.AddInParameter(dbCommand, "@UserTypeID", DbType.String, userTypeID);
                    DbInstance.AddInParameter(dbCommand, "@TopicXMLDOC", DbType.String, topicxmlStr);
                    // The cap is passed to the procedure rather than checked here, and the outcome
                    // comes back through @Error.
                    DbInstance.AddInParameter(dbCommand, "@MaxAmount", DbType.Int32, maxAmount);

                    DbInstance.AddOutParameter(dbCommand, "@Error", DbType.Int32, 4);

                    DataTable dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];

                    // @Error can be read only after the result set has been consumed;
                    // PictureTopicManager treats -1 as the batch exceeding maxAmount.
                    error = Convert.ToInt32(this.DbInstance.GetParameterValue(dbCommand, "@Error"));

                    // The returned table holds the saved rows, and PictureTopicManager reads its
                    // ID column.
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 删除图片文章
        /// </summary>
        /// <param name="idstr"></param>
        /// <returns></returns>
        public DataTable Delete(string idstr)
        {
            try
            {
                // Both statements run in one batch, with the SELECT placed first so it captures
                // the paths of rows that have a picture before the DELETE removes them. The
                // filtered ID list is formatted into both IN clauses, so '4,x,9' becomes IN(4,9)
                // in each.
                string sql = string.Format(@"
                    SELECT PicturePath FROM CRM_PictureTopic WHERE HavePicture=1 AND ID IN({0});
                    DELETE dbo.CRM_PictureTopic WHERE ID IN({0})", ToSafeIdList(idstr));

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // Only the first result set, the picture paths, is returned; the DELETE
                    // produces no table.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 图片文章列表
        /// </summary>
        /// <param name="usertypeid"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable SelectList(string usertypeid,FilterBaseWithPager filter)
        {
            try
            {
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand(
                    @"spCRM_PictureTopicList"))
                {
                    // The user type ID is passed along with the paging values, so the procedure
                    // can scope the list to that user.
                    this.DbInstance.AddInParameter(dbCommand, "@UserTypeID", DbType.String, usertypeid);
                    this.DbInstance.AddInParameter(dbCommand, "@PageIndex", DbType.Int32, filter.PageIndex);
                    this.DbInstance.AddInParameter(dbCommand, "@PageSize", DbType.Int32, filter.PageSize);

                    this.DbInstance.AddOutParameter(dbCommand, "@RowCount", DbType.Int32, 4);

                    // The first table is the page of rows, and @RowCount becomes readable once it
                    // has been consumed.
                    DataTable dt = this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];

                    // The total is written into the passed filter, which
                    // PictureTopicManager.GetList copies into its result.
                    filter.TotalCount = Convert.ToInt32(this.DbInstance.GetParameterValue(dbCommand, "@RowCount"));

                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取排序数据
        /// </summary>
        /// <returns></returns>
        public DataTable SelectSortDataList(string usertypeid)
        {
            try
            {
                // Returns only topics with FromBBS=1 that are linked to posts marked Important and
                // visible to the user. The post must come from fun_getCompetenceBbsList for the
                // user, its column must pass the column-visible check, and one of four conditions
                // must hold: the user has the title-visible right, the user has the edit right,
                // the user is the creator, or the post has IsVisit=1. Rows come back in ascending
                // SortOrder.
                var sql = @"
        	    SELECT b.ID,a.Subject AS Title FROM dbo.fun_getCompetenceBbsList(@UserTypeID) AS a 
	         	INNER JOIN dbo.CRM_PictureTopic AS b ON a.ID=b.TopicID AND b.FromBBS=1 AND a.Important=1
                INNER JOIN dbo.FunCRM_GetEmployeeBBSRigth(@UserTypeID) AS d ON d.[ColumnTypeID]=a.[Style]
                AND dbo.fn_NewHaveBBSRight(d.[Right],5,@UserTypeID,d.ColumnMaster)=1--栏目可见
                AND (
				    dbo.fn_NewHaveBBSRight(d.[Right],10,@UserTypeID,d.ColumnMaster)=1 --标题可见
				    OR dbo.fn_NewHaveBBSRight(d.[Right],7,@UserTypeID,d.ColumnMaster)=1 --修改
				    OR a.CreatorTypeID=@UserTypeID
				    OR a.IsVisit=1
			    )
                ORDER BY b.SortOrder ASC;
";

                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(sql))
                {
                    // The same @UserTypeID feeds both table-valued functions and every rights
                    // check in the query.
                    this.DbInstance.AddInParameter(dbCommand, "@UserTypeID", DbType.String, usertypeid);

                    return this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        public DataTable SelectList(string ids)
        {
            try
            {
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand(
                    @"spCRM_PictureTopicListByIds"))
                {
                    // The comma list goes to the procedure as a single string, unchanged.
                    this.DbInstance.AddInParameter(dbCommand, "@IDS", DbType.String, ids);
                    return this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 文章排序
        /// </summary>
        /// <param name="idstr">传入的ID数组字符串</param>
        public void Sort(string idstr)
        {
            try
            {
                // Each ID's position in the list becomes its order, starting at 1. For example,
                // '7,3,9' yields <Topic ID="7" Order="1"/><Topic ID="3" Order="2"/><Topic ID="9"
                // Order="3"/>, so the first ID sorts first.
                StringBuilder xmlBuilder = new StringBuilder();
                xmlBuilder.Append("<Root>");
                var ids = idstr.Split(new[] { ',' });
                for (int i = 0, imax = ids.Length; i < imax; i++)
                {
                    xmlBuilder.AppendFormat(@"<Topic ID=""{0}"" Order=""{1}""/>", ids[i], i + 1);
                }
                xmlBuilder.Append("</Root>");
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand(
                    @"spCRM_PictureTopicSort"))
                {
                    // The whole ordering is sent in one call, so the procedure receives every
                    // position together.
                    DbInstance.AddInParameter(dbCommand, "@XMLDOC", DbType.String, xmlBuilder.ToString());

                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 只保留数字ID
        /// </summary>
        /// <param name="idstr"></param>
        /// <returns></returns>
        private static string ToSafeIdList(string idstr)
        {
            if (idstr == null)
            {
                return null;
            }
            int id;
            // Same filtering as the helper in OuterTopicManageDAL: null stays null, and only the
            // pieces int.TryParse accepts survive, trimmed and joined by commas.
            return string.Join(",", idstr.Split(',').Select(s => s.Trim()).Where(s => int.TryParse(s, out id)));
        }
    }
}
