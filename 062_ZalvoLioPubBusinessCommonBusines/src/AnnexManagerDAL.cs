/*
 * Reads and writes attachment rows in CRM_UploadFile for business objects, each identified by a
 * CrmBizObjectType plus an object ID string. When user, employee or commodity pictures are looked
 * up or deleted, it also works on the picture tables CRM_Gallery and CRM_CommodityGallery. Each
 * method builds one SQL text or stored-procedure command through the inherited DbInstance, binds
 * values as parameters and runs it inside a using block. Most methods turn the enum into its
 * stored text with CrmBizObjectTypeDBMap.ToDBString, so lookups, copies and deletes match only
 * rows written with that same mapping. Every method handles errors the same way:
 * CrmCustomException passes through, and anything else is logged through Logger and rethrown as
 * ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;
using System.Data.Common;
using System.Data;

namespace ZalvoLio.PubBusiness.CommonBusiness
{
    /// <summary>
    /// 附件管理类
    /// </summary>
    public class AnnexManagerDAL : CrmDalBase
    {
        /// <summary>
        /// 获取附件列表
        /// </summary>
        /// <param name="filter">附件过滤器</param>
        /// <returns></returns>
        public DataTable SelectList(ZalvoLio.Model.AnnexFilter filter)
        {
            try
            {
                // There are two query shapes. A sale-task record also pulls in attachments filed
                // under SALETASK whose CoObjectTypeID is an id in CRM_SaleTaskRecord with
                // cosaleTaskTypeId equal to the filter's object ID. Every other type reads only
                // the rows attached directly to the object.
                string SqlText = string.Empty;
                if (filter.CobjectType == CrmBizObjectType.SALETASKRECORD)
                {
                    // UNION ALL keeps both branches and any duplicates. The annexType column tags
                    // direct rows with the enum's numeric value (a type whose int value is 5
                    // yields '5') and the borrowed SALETASK rows with '-1', so callers can tell
                    // them apart. Both branches select a.* from the same table, so their columns
                    // line up. The outer order by createdate desc sorts the combined set.
                    SqlText = @"
								select * from (
                                 SELECT 
									a.*,
									b.Name AS CreatorName,'" + ((int)filter.CobjectType).ToString() + @"' as annexType
                                      
								FROM 
									CRM_UploadFile a
									LEFT JOIN CRM_Employee b ON a.CreatorTypeID = b.TypeID
								WHERE
									a.FileName LIKE @KeyWords
									AND a.CoObject = @CoObjectType
									AND a.CoObjectTypeID = @CoObjectTypeID

                                union all
                              	SELECT 
									a.*,
									b.Name AS CreatorName ,'-1' as annexType
								FROM 
									CRM_UploadFile a
									LEFT JOIN CRM_Employee b ON a.CreatorTypeID = b.TypeID
								WHERE
									a.FileName LIKE @KeyWords
									AND a.CoObject = '" + CrmBizObjectTypeDBMap.ToDBString(ZalvoLio.Model.CrmBizObjectType.SALETASK) + @"'
									AND a.CoObjectTypeID in(select id from dbo.CRM_SaleTaskRecord where cosaleTaskTypeId=@CoObjectTypeID )
                            ) as t   order by createdate desc
                                   
                                ";
                }
                else
                {
                    // annexType is still emitted here, so callers see the same columns as in the
                    // sale-task case; the newest uploads come first.
                    SqlText = @"
								SELECT 
									a.*,
									b.Name AS CreatorName,'" + ((int)filter.CobjectType).ToString() + @"' as annexType
                                      
								FROM 
									CRM_UploadFile a
									LEFT JOIN CRM_Employee b ON a.CreatorTypeID = b.TypeID
								WHERE
									a.FileName LIKE @KeyWords
									AND a.CoObject = @CoObjectType
									AND a.CoObjectTypeID = @CoObjectTypeID

                                    order by a.createdate desc
                                ";
                }

                using (DbCommand Command = this.DbInstance.GetSqlStringCommand(SqlText))
                {
                    // Keywords goes straight into LIKE and no wildcards are added here, so a value
                    // without % or _ matches only file names equal to it.
                    this.DbInstance.AddInParameter(Command, "@KeyWords", DbType.String, filter.Keywords.ReplaceSqlInjectChar());
                    // CoObjectType is bound as the mapped text, the same form Insert writes to
                    // CoObject. In the sale-task branch the same CoObjectTypeID value is reused
                    // inside the subquery.
                    this.DbInstance.AddInParameter(Command, "@CoObjectType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(filter.CobjectType));
                    this.DbInstance.AddInParameter(Command, "@CoObjectTypeID", DbType.String, filter.CobjectTypeID.ReplaceSqlInjectChar());

                    // Only the first result set is returned; an object with no attachments gives
                    // an empty table, not null.
                    return this.DbInstance.ExecuteDataSet(Command).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // CrmCustomException is rethrown as it is, stack intact. The two handlers below
                // log and then wrap, and every method in this class repeats this pattern.
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                // Only ex.Message travels in the ProgramException; the full exception text, stack
                // included, is kept only in the log entry written just above.
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                // This also catches non-database failures, such as a NullReferenceException from a
                // null filter, so callers see a ProgramException in that case too.
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// <para>查询企信图片</para>
        /// </summary>
        /// <param name="bizType"></param>
        /// <param name="typeid"></param>
        /// <returns></returns>
        public DataRow SelectCRM84Picture(CrmBizObjectType bizType, string typeid)
        {
            try
            {
                // Picks the source table by business type. Each query aliases its owner column to
                // TypeID, so the returned row has the columns ID, TypeID, Content, ContentType and
                // FileName whichever table it came from.
                string sqlText = null;
                if (bizType == CrmBizObjectType.USER)
                {
                    // User pictures are the CRM_Gallery rows whose Folder is -1, keyed by Owner.
                    sqlText = "SELECT ID,Owner AS TypeID,Content,ContentType,FileName FROM CRM_Gallery WHERE Folder=-1 AND Owner=@TypeID";
                }
                else if (bizType == CrmBizObjectType.COMMODITY)
                {
                    sqlText = "SELECT ID,TypeID,Content,ContentType,FileName FROM CRM_CommodityGallery WHERE TypeID=@TypeID";
                }
                else if (bizType == CrmBizObjectType.EMPLOYEE)
                {
                    // The first statement finds the ID of the named folder among rows with
                    // IsFolder=1, and the second reads the employee's picture from that folder. If
                    // no folder row matches, @Folder_ID stays NULL, Folder=NULL matches no row,
                    // and the method returns null.
                    sqlText = @"
                        DECLARE @Folder_ID INT;
                        SELECT @Folder_ID=ID FROM CRM_Gallery WHERE IsFolder=1 AND FileName='员工照片'
                        SELECT ID,Owner AS TypeID,Content,ContentType,FileName FROM CRM_Gallery WHERE Folder=@Folder_ID AND Owner=@TypeID
                    ";
                }
                // Any other type has no picture table here, so null is returned without touching
                // the database.
                if (string.IsNullOrWhiteSpace(sqlText))
                {
                    return null;
                }
                // TypeID is bound as given, without ReplaceSqlInjectChar; for employees the one
                // parameter serves both statements.
                using (DbCommand Command = this.DbInstance.GetSqlStringCommand(sqlText))
                {
                    this.DbInstance.AddInParameter(Command, "@TypeID", DbType.String, typeid);
                    DataTable dt = this.DbInstance.ExecuteDataSet(Command).Tables[0];
                    // Only the first row is returned even if several pictures match; the query has
                    // no ORDER BY, so which row comes first is not fixed by it.
                    return dt.Rows.Count > 0 ? dt.Rows[0] : null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 附件新增操作
        /// </summary>
        /// <param name="list">附件列表</param>
        /// <returns></returns>
        public DataTable Insert(List<AnnexInfo> list)
        {
            try
            {
                // A null or empty list skips the database entirely, and the method returns null
                // rather than an empty table.
                if (list != null && list.Count > 0)
                {
                    StringBuilder cmdText = new StringBuilder(512);
                    // All inserts run as one batch. The table variable collects each new identity
                    // so that a single result set of IDs comes back.
                    cmdText.Append("declare @tmp table(ID int);");

                    for (int i = 0; i < list.Count; i++)
                    {
                        cmdText.Append("INSERT INTO CRM_UploadFile(CreateDate,CreatorTypeID,CoObject,FileName,ContentType,Size,FilePath,Flag,CoObjectTypeID,PreviewStatus)VALUES(");
                        // Parameter names carry the item index as a suffix, so a two-item list
                        // yields @FileName0 and @FileName1 and each row's values stay apart in one
                        // command. @@IDENTITY is read straight after each INSERT, before the next
                        // one runs, so it holds the identity that INSERT just generated in this
                        // session.
                        cmdText.AppendFormat("@CreateDate{0},@CreatorTypeID{0},@CoObject{0},@FileName{0},@ContentType{0},@Size{0},@FilePath{0},@Flag{0},@CoObjectTypeID{0},@PreviewStatus{0});insert into @tmp (ID) select @@IDENTITY;", i);
                    }

                    // The result has one ID column with one row per inserted item; the query gives
                    // no ORDER BY.
                    cmdText.Append("select ID from @tmp;");

                    using (DbCommand Command = this.DbInstance.GetSqlStringCommand(cmdText.ToString()))
                    {
                        for (int i = 0; i < list.Count; i++)
                        {
                            // This binding loop must use the same index i as the text loop above,
                            // or the names would not line up with the placeholders.
                            this.DbInstance.AddInParameter(Command, string.Format("CreateDate{0}", i), DbType.DateTime, list[i].UploadTime);
                            this.DbInstance.AddInParameter(Command, string.Format("CreatorTypeID{0}", i), DbType.String, list[i].CreatorTypeID.ReplaceSqlInjectChar());
                            this.DbInstance.AddInParameter(Command, string.Format("CoObject{0}", i), DbType.String, CrmBizObjectTypeDBMap.ToDBString(list[i].CoObject));
                            this.DbInstance.AddInParameter(Command, string.Format("FileName{0}", i), DbType.String, list[i].FileName.ReplaceSqlInjectChar());
                            // The item's ExtName is stored in the ContentType column.
                            this.DbInstance.AddInParameter(Command, string.Format("ContentType{0}", i), DbType.String, list[i].ExtName.ReplaceSqlInjectChar());
                            this.DbInstance.AddInParameter(Command, string.Format("Size{0}", i), DbType.Int32, list[i].FileSize);
                            this.DbInstance.AddInParameter(Command, string.Format("FilePath{0}", i), DbType.String, list[i].FilePath.ReplaceSqlInjectChar());
                            //原来用于区分是否已经上传成功的标识，已经抛弃原来的用法  默认为1
                            this.DbInstance.AddInParameter(Command, string.Format("Flag{0}", i), DbType.Int32, 1);
                            this.DbInstance.AddInParameter(Command, string.Format("CoObjectTypeID{0}", i), DbType.String, list[i].CoObjectTypeID.ReplaceSqlInjectChar());
                            // PreviewStatus is stored as its integer value.
                            this.DbInstance.AddInParameter(Command, string.Format("PreviewStatus{0}", i), DbType.Int32, (int)list[i].PreviewStatus);
                        }
                        return DbInstance.ExecuteDataSet(Command).Tables[0];
                    }
                }
                return null;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 附件删除操作
        /// </summary>
        /// <param name="ids">附件Id</param>
        /// <param name="biztype">业务类型为火企图片时，一起删除</param>
        public void Delete(List<int> ids, CrmBizObjectType? biztype)
        {
            try
            {
                // The IDs are ints, so joining them gives plain digits: [3, 7] becomes IN (3,7). A
                // null list throws inside string.Join and surfaces as ProgramException, and an
                // empty list produces IN ().
                string SqlText = "DELETE FROM CRM_UploadFile WHERE ID IN (" + string.Join(",", ids) + ");";
                // Without a type, only CRM_UploadFile rows are removed. USER or EMPLOYEE also
                // removes the same ID numbers from CRM_Gallery, COMMODITY removes them from
                // CRM_CommodityGallery, and any other type adds nothing. The gallery deletes match
                // on each gallery table's own ID column.
                if (biztype != null)
                {
                    if (biztype == CrmBizObjectType.USER || biztype == CrmBizObjectType.EMPLOYEE)
                    {
                        SqlText += "DELETE dbo.CRM_Gallery WHERE ID IN(" + string.Join(",", ids) + ")";
                    }
                    else if (biztype == CrmBizObjectType.COMMODITY)
                    {
                        SqlText += "DELETE dbo.CRM_CommodityGallery WHERE ID IN(" + string.Join(",", ids) + ")";
                    }
                }
                // The statements run in one command, and finding no rows is not an error.
                using (DbCommand Command = this.DbInstance.GetSqlStringCommand(SqlText))
                {
                    this.DbInstance.ExecuteNonQuery(Command);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 附件删除操作
        /// </summary>
        /// <param name="crmBizObject">业务类型</param>
        /// <param name="coObjectTypeID">业务对象Id</param>
        public void Delete(ZalvoLio.Model.CrmBizObjectType crmBizObject, string coObjectTypeID)
        {
            try
            {
                // Removes every attachment of the object, not single files; the tab in the text is
                // only whitespace between the two conditions.
                string SqlText = "DELETE FROM CRM_UploadFile WHERE CoObject = @CoObjectType\tAND CoObjectTypeID = @CoObjectTypeID;";

                // 火企图片，如果删除需要删除CRM_Gallery表数据；员工图片也需要删除CRM_Gallery表数据
                if (crmBizObject == CrmBizObjectType.USER)
                {
                    // For users this removes the CRM_Gallery rows owned by the object ID with
                    // Folder -1, the same rows SelectCRM84Picture reads for USER.
                    SqlText += @"DELETE dbo.CRM_Gallery WHERE Owner=@CoObjectTypeID AND Folder=-1;";
                }
                else if (crmBizObject == CrmBizObjectType.EMPLOYEE)
                {
                    // For employees the folder ID is looked up by its FileName. If nothing
                    // matches, @Folder stays NULL, Folder =NULL matches nothing, and no gallery
                    // row is removed.
                    SqlText += @"
                        DECLARE @Folder INT;
                        SELECT @Folder=ID FROM dbo.CRM_Gallery WHERE FileName='员工照片';
                        DELETE dbo.CRM_Gallery WHERE Owner=@CoObjectTypeID AND Folder =@Folder;
                    ";
                }
                else if (crmBizObject == CrmBizObjectType.COMMODITY)
                {
                    // Commodity pictures are keyed by TypeID in CRM_CommodityGallery; any other
                    // type clears only CRM_UploadFile.
                    SqlText += "DELETE dbo.CRM_CommodityGallery WHERE TypeID=@CoObjectTypeID";
                }

                using (DbCommand Command = this.DbInstance.GetSqlStringCommand(SqlText))
                {
                    // The type is bound through CrmBizObjectTypeDBMap.ToDBString, as in the other
                    // methods. Rows are only removed where
                    // CRM_UploadFile.CoObject holds that exact text.
                    this.DbInstance.AddInParameter(Command, "@CoObjectType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(crmBizObject));
                    // One @CoObjectTypeID parameter feeds every statement in the batch, so the
                    // gallery deletes use the same ReplaceSqlInjectChar-processed ID.
                    this.DbInstance.AddInParameter(Command, "@CoObjectTypeID", DbType.String, coObjectTypeID.ReplaceSqlInjectChar());
                    this.DbInstance.ExecuteNonQuery(Command);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取文件详细信息
        /// </summary>
        public DataTable SelectFileDetails(int id)
        {
            try
            {
                // Returns the rows with that ID joined with the creator's name; an ID that is not
                // found gives an empty table.
                string SqlText = @"SELECT a.*,
									b.Name AS CreatorName 
								FROM 
									CRM_UploadFile a
									LEFT JOIN CRM_Employee b ON a.CreatorTypeID = b.TypeID
								WHERE
									a.ID = @ID";
                using (DbCommand Command = this.DbInstance.GetSqlStringCommand(SqlText))
                {
                    this.DbInstance.AddInParameter(Command, "@ID", DbType.Int32, id);
                    return this.DbInstance.ExecuteDataSet(Command).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取文件详细信息
        /// </summary>
        public DataTable SelectFileDetails(List<int> ids)
        {
            try
            {
                // The IDs are ints, so the joined list holds only digits and commas: [4, 9] gives
                // IN (4,9), and no parameters are bound. A null list fails in string.Join, and an
                // empty one produces IN ().
                string SqlText = string.Format(@"SELECT a.*,
									            b.Name AS CreatorName 
								            FROM 
									            CRM_UploadFile a
									            LEFT JOIN CRM_Employee b ON a.CreatorTypeID = b.TypeID
								            WHERE
									            a.ID IN ({0})", string.Join(",", ids));
                using (DbCommand Command = this.DbInstance.GetSqlStringCommand(SqlText))
                {
                    return this.DbInstance.ExecuteDataSet(Command).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取论坛附件
        /// </summary>
        public DataSet SelectBbsAnnexList(string id)
        {
            try
            {
                // This returns two result sets. Tables[0] holds the attachments of the topic and
                // of every CRM_BBS row whose ParentTypeID is the topic, newest first. Tables[1]
                // lists the TypeIDs of those posts, including the topic itself when it exists.
                // Attachments are matched under the BBSTopic mapping, whose text is embedded as a
                // literal, not bound.
                string SqlText = @"
				    SELECT 
	                    a.*, b.Name AS CreatorName 
                    FROM 
	                    CRM_UploadFile a LEFT JOIN CRM_Employee b ON a.CreatorTypeID = b.TypeID
                    WHERE
	                    a.CoObject = '" + CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.BBSTopic) + @"'
	                    AND a.CoObjectTypeID IN (Select TypeID From CRM_BBS Where TypeID=@TopicTypeId Or ParentTypeID=@TopicTypeId) order by a.CreateDate desc;
                    Select TypeID From CRM_BBS Where TypeID=@TopicTypeId Or ParentTypeID=@TopicTypeId";
                using (DbCommand Command = this.DbInstance.GetSqlStringCommand(SqlText))
                {
                    this.DbInstance.AddInParameter(Command, "@TopicTypeId", DbType.String, id.ReplaceSqlInjectChar());
                    // The whole DataSet is returned so callers can read both tables.
                    return this.DbInstance.ExecuteDataSet(Command);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Copies all attachment rows of object A onto object B in one INSERT ... SELECT.
        /// CreateDate, creator, file data and path are copied as stored, while CoObject and
        /// CoObjectTypeID take B's values. PreviewStatus is not in the column list, so it is not
        /// carried over. A's rows stay in place, the gallery tables are not touched, and running
        /// the method twice creates two sets of copies.
        /// </summary>
        public void Copy(CrmBizObjectType objectA, string objectAtypeID, CrmBizObjectType objectB, string objectBTypeID)
        {
            try
            {
                string SqlText = @"insert CRM_UploadFile(CreateDate,CreatorTypeID,CoObject,FileName,ContentType,Size,
                                                    BinaryData,FilePath,Flag,CoObjectTypeID,CoObjectStep) 
                                                select CreateDate,CreatorTypeID,@CoObjectB,FileName,ContentType,Size,
                                                    BinaryData,FilePath,Flag,@CoObjectBTypeID,CoObjectStep from CRM_UploadFile where CoObject=@CoObjectA and  CoObjectTypeID=@CoObjectATypeID";
                using (DbCommand Command = this.DbInstance.GetSqlStringCommand(SqlText))
                {
                    // Both types go through ToDBString so they match the stored CoObject text, and
                    // the object IDs are bound as given.
                    DbInstance.AddInParameter(Command, "CoObjectB", DbType.String, CrmBizObjectTypeDBMap.ToDBString(objectB));
                    DbInstance.AddInParameter(Command, "CoObjectBTypeID", DbType.String, objectBTypeID);
                    DbInstance.AddInParameter(Command, "CoObjectA", DbType.String, CrmBizObjectTypeDBMap.ToDBString(objectA));
                    DbInstance.AddInParameter(Command, "CoObjectATypeID", DbType.String, objectAtypeID);
                    DbInstance.ExecuteNonQuery(Command);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Removes every CRM_UploadFile row of one object, but unlike Delete(type, id) it leaves
        /// CRM_Gallery and CRM_CommodityGallery alone; no matching rows means nothing happens.
        /// </summary>
        public void delAll(CrmBizObjectType objectA, string objectAtypeID)
        {
            try
            {
                string SqlText = "Delete from CRM_UploadFile where CoObject=@CoObjectA and  CoObjectTypeID=@CoObjectATypeID";
                using (DbCommand Command = this.DbInstance.GetSqlStringCommand(SqlText))
                {
                    DbInstance.AddInParameter(Command, "CoObjectA", DbType.String, CrmBizObjectTypeDBMap.ToDBString(objectA));
                    DbInstance.AddInParameter(Command, "CoObjectATypeID", DbType.String, objectAtypeID);
                    DbInstance.ExecuteNonQuery(Command);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 更新业务类型
        /// </summary>
        /// <param name="annexId"></param>
        /// <param name="cobjectID"></param>
        public void UpdateCoObjectTypeID(int annexId, string cobjectID)
        {
            try
            {
                // Moves one attachment to another object ID while CoObject keeps its type. The new
                // ID must belong to an object of the same type for type-filtered queries such as
                // SelectList to find the row. An unknown annexId updates no rows and raises
                // nothing.
                string SqlText = "Update CRM_UploadFile set CoObjectTypeID=@CoObjectTypeID where ID=@ID";
                using (DbCommand Command = this.DbInstance.GetSqlStringCommand(SqlText))
                {
                    DbInstance.AddInParameter(Command, "CoObjectTypeID", DbType.String, cobjectID);
                    DbInstance.AddInParameter(Command, "ID", DbType.Int32, annexId);
                    DbInstance.ExecuteNonQuery(Command);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 更新附件
        /// </summary>
        /// <param name="list">附件列表</param>
        public void UpdateAnnex(List<AnnexInfo> list)
        {
            try
            {
                // A null or empty list does nothing.
                if (list != null && list.Count > 0)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        // Each item gets its own stored-procedure call and no transaction is
                        // opened here. If one item fails, the items before it stay updated and the
                        // later ones are not attempted.
                        using (DbCommand Command = DbInstance.GetStoredProcCommand("spCRM_UploadFileUpdate"))
                        {
                            DbInstance.AddInParameter(Command, "ID", DbType.Int32, list[i].Id);
                            DbInstance.AddInParameter(Command, "CreatorTypeID", DbType.String, list[i].CreatorTypeID);
                            DbInstance.AddInParameter(Command, "CoObject", DbType.String, list[i].CoObject);
                            DbInstance.AddInParameter(Command, "FileName", DbType.String, list[i].FileName);
                            DbInstance.AddInParameter(Command, "ContentType", DbType.String, list[i].ExtName);
                            DbInstance.AddInParameter(Command, "Size", DbType.Int32, list[i].FileSize);
                            DbInstance.AddInParameter(Command, "FilePath", DbType.String, list[i].FilePath);
                            //原来用于区分是否已经上传成功的标识，已经抛弃原来的用法  默认为1
                            DbInstance.AddInParameter(Command, "Flag", DbType.Int32, 1);
                            DbInstance.AddInParameter(Command, "CoObjectTypeID", DbType.String, list[i].CoObjectTypeID);
                            // Unlike Insert, this call also sends CoObjectStep, and it sends the
                            // row ID that selects the record to change.
                            DbInstance.AddInParameter(Command, "CoObjectStep", DbType.String, list[i].CoObjectStep);
                            DbInstance.AddInParameter(Command, "PreviewStatus", DbType.Int32, list[i].PreviewStatus);

                            DbInstance.ExecuteNonQuery(Command);
                        }
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取附件预览信息
        /// </summary>
        /// <param name="annexId">附件Id</param>
        /// <returns></returns>
        public DataTable GetAnnexPreviewInfo(int annexId)
        {
            try
            {
                // Returns the preview rows for one upload, ordered by their own id; an upload
                // without previews gives an empty table.
                using (DbCommand Command = DbInstance.GetSqlStringCommand("select * from CRM_UploadFilePreview where UploadFileID=@ID order by id"))
                {
                    DbInstance.AddInParameter(Command, "ID", DbType.Int32, annexId);

                    return DbInstance.ExecuteDataSet(Command).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
