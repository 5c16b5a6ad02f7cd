/*
 * Stores, copies, updates and deletes rows of CRM_CoObject, each of which links one business
 * object (a type string plus a type ID) to another, and also handles the CRM_MyConcern flags,
 * summary-view configuration and linked form and payment records. Every method takes its command
 * from DbInstance, inherited from CrmDalBase, binds parameters, runs one statement, batch or
 * stored procedure, and keeps no state of its own between calls. CrmBizObjectType values are
 * turned into their stored strings with CrmBizObjectTypeDBMap.ToDBString for CoObject columns,
 * while some methods pass the enum name from ToString instead. Several operations touch both the
 * A-to-B row and its mirrored B-to-A row. All methods share one error rule: CrmCustomException
 * passes through unchanged, and any other failure is logged and rethrown as a ProgramException
 * that carries only the message.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Data.Configuration;
using ZalvoLio.Common;

using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.PubBusiness.CoObject
{
    /// <summary>
    /// 基本实体管理操作类(公裙记录)
    /// </summary>
    public  class BasicObjectManagerDAL : CrmDalBase
    {
        #region 公共记录

        /// <summary>
        /// 添加公共记录
        /// </summary>
        /// <param name="usertypeid">当前操作的操作人</param>
        /// <param name="objectA">公共记录的顶级实体</param>
        /// <param name="objectB">公共记录的对象</param>
        public void InsertCoObjectRelation(string usertypeid,  CoObjectDirection nDirection, CrmBizObjectType objectA, string objectATypeId, CrmBizObjectType objectB, string objectBTypeId ,int nRelation=0,string description="", string op = "")
        {
            // The try block covers both database round trips, so a failure in either the existence
            // check or the insert goes through the same three-way catch below.
            try
            {
                // Both enum values are converted to the strings stored in the ObjectA and ObjectB
                // columns, so the check and the insert compare the same stored form.
                string strobjA = CrmBizObjectTypeDBMap.ToDBString(objectA);
                string strobjB = CrmBizObjectTypeDBMap.ToDBString(objectB);
                // The check looks only for an exact A-to-B row with both type IDs matching; a
                // mirrored B-to-A row does not count as a match here.
                string sql = "SELECT 1 FROM [CRM_CoObject] WHERE [ObjectA]=@objectA and [ObjectATypeID]=@objectATypeId and [ObjectB]=@objectB and [ObjectBTypeID]=@objectBTypeId";
                DbCommand command = DbInstance.GetSqlStringCommand(sql);
                DbInstance.AddInParameter(command, "objectA", DbType.String, strobjA);
                DbInstance.AddInParameter(command, "objectATypeId", DbType.String, objectATypeId);
                DbInstance.AddInParameter(command, "objectB", DbType.String, strobjB);
                DbInstance.AddInParameter(command, "objectBTypeId", DbType.String, objectBTypeId);
                
                DataSet ds = DbInstance.ExecuteDataSet(command);
                // The procedure runs only when the check returned no row, so calling this twice
                // with the same four keys inserts at most once from this method.
                if (ds.Tables[0].Rows.Count == 0)
                {
                    // The command variable from the check is reused for the stored procedure, and
                    // this using block disposes the procedure command when it ends.
                    using (command = DbInstance.GetStoredProcCommand("spCRM_CoObjectAddRelation"))
                    {
                        // The direction enum is sent as its integer value; what each direction
                        // writes is decided inside spCRM_CoObjectAddRelation.
                        DbInstance.AddInParameter(command, "@intDirection", DbType.Int32, (int)nDirection);
                        DbInstance.AddInParameter(command, "@chvCreatorTypeID", DbType.String, usertypeid);
                        DbInstance.AddInParameter(command, "@chvObjectA", DbType.String, strobjA);
                        DbInstance.AddInParameter(command, "@chvObjectATypeID", DbType.String, StringExt.ReplaceSqlInjectChar(objectATypeId));
                        DbInstance.AddInParameter(command, "@chvObjectB", DbType.String, strobjB);
                        DbInstance.AddInParameter(command, "@chvObjectBTypeID", DbType.String, StringExt.ReplaceSqlInjectChar(objectBTypeId));
                        DbInstance.AddInParameter(command, "@intRelation", DbType.Int32, nRelation);
                        DbInstance.AddInParameter(command, "@chvDescription", DbType.String, StringExt.ReplaceSqlInjectChar(description));
						                        // The op value is passed through without
						                        // ReplaceSqlInjectChar, unlike the type IDs and
						                        // description above it.
						                        DbInstance.AddInParameter(command, "@szOP", DbType.String, op);
                        DbInstance.ExecuteNonQuery(command);
                    }
                }
            }
            catch (CrmCustomException)
            {
                // A bare throw keeps the original exception and its stack trace, so custom CRM
                // errors reach callers unwrapped.
                throw;
            }
            catch (DbException dbex)
            {
                // Database errors are logged with the DATA_ACCESS_ERROR text and the full
                // exception, then replaced by a ProgramException that carries only the message, so
                // callers do not see the DbException type.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex.ToString()));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                // Any other exception is logged under UNKNOWN_ERROR and wrapped the same way; this
                // catch comes last because it would otherwise take the two more specific cases.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 批量添加公共记录
        /// </summary>
        /// <param name="CurrentTypeID">当前操作的操作人</param>
        /// <param name="objectA">公共记录的顶级实体</param>
        /// <param name="objectBTypeIds">公共记录的对象</param>
        public void InsertCoObjectRelations(string CurrentTypeID, CoObjectDirection nDirection, CrmBizObjectType objectA, string objectATypeId, CrmBizObjectType objectB, string[] objectBTypeIds, int nRelation = 0, string description = "")
        {
            // The existence check and the insert for every ID run on the server in one batch, so
            // this method needs one round trip however many IDs are given.
            try
            {
                string strobjA = CrmBizObjectTypeDBMap.ToDBString(objectA);
                string strobjB = CrmBizObjectTypeDBMap.ToDBString(objectB);
                
                // The batch text holds one block per B type ID. For two IDs it contains two IF NOT
                // EXISTS blocks that refer to @objectBTypeId0 and @objectBTypeId1, while the
                // A-side values, direction, creator, relation and description are shared by name.
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < objectBTypeIds.Length; i++)
                {
                    
                    // Each block inserts through spCRM_CoObjectAddRelation only when no exact
                    // A-to-B row exists for that ID, and the parameters are passed by position, so
                    // their order must match the procedure's signature. The last argument is
                    // always an empty string.
                    sb.AppendFormat(
                                    @"IF NOT EXISTS (SELECT 1 FROM [CRM_CoObject] WHERE [ObjectA]=@strobjA and [ObjectATypeID]=@objectATypeId and [ObjectB]=@strobjB and [ObjectBTypeID]=@objectBTypeId{0})
                                      BEGIN
                                        EXEC spCRM_CoObjectAddRelation @nDirection,@CurrentTypeID,@strobjA,@objectATypeId,@strobjB,@objectBTypeId{0},@nRelation,@description,'';
                                      END 
                                    ", i);
                    // The extra line break keeps consecutive IF blocks apart in the batch text.
                    sb.AppendLine("");
                }

                // The whole batch runs as one command with no explicit transaction, so blocks that
                // ran before a failure keep their effect.
                using (DbCommand command = DbInstance.GetSqlStringCommand(sb.ToString()))
                {
                    // Shared parameters are added once, because every block refers to them by the
                    // same name.
                    DbInstance.AddInParameter(command, "strobjA", DbType.String, strobjA);
                    DbInstance.AddInParameter(command, "objectATypeId", DbType.String, objectATypeId);
                    DbInstance.AddInParameter(command, "strobjB", DbType.String, strobjB);
                    for (int i = 0; i < objectBTypeIds.Length; i++)
                    {
                        // The parameter suffix must use the same index i as the text loop above;
                        // for example objectBTypeIds[1] is bound to @objectBTypeId1, which only
                        // the second block refers to.
                        DbInstance.AddInParameter(command, string.Format("objectBTypeId{0}", i), DbType.String, StringExt.ReplaceSqlInjectChar(objectBTypeIds[i]));
                    }
                    DbInstance.AddInParameter(command, "nDirection", DbType.Int32, (int)nDirection);
                    DbInstance.AddInParameter(command, "CurrentTypeID", DbType.String, CurrentTypeID);
                    DbInstance.AddInParameter(command, "nRelation", DbType.Int32, nRelation);
                    DbInstance.AddInParameter(command, "description", DbType.String, StringExt.ReplaceSqlInjectChar(description));
                    DbInstance.ExecuteNonQuery(command);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex.ToString()));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 复制主支联系记录，只复制主支联系记录中的记录，并替换对应实体
        /// </summary>
        /// <param name="mainObject">记录主体</param>
        /// <param name="targetObjectTypeId">记录主体ID</param>
        public void CopyCoObjectRelations(CrmBizObjectType mainObject, string targetObjectTypeId, string sourceObjectTypeId)
        {
            // The copy is a single INSERT ... SELECT, so all matching rows are copied in one
            // statement or none are.
            try
            {
                // Every row whose ObjectA is the given main object and whose ObjectATypeID is the
                // source ID is inserted again with ObjectATypeID replaced by the target ID, while
                // the B side, creator, relation, description, click count and OP stay the same.
                // Rows where the source appears only as ObjectB are not copied.
                string sql = @"
                            
                    INSERT INTO CRM_CoObject (CreatorTypeID,ObjectA,ObjectATypeID,ObjectB,ObjectBTypeID,Relation,[Description],ClickCount,OP) 
                    select CreatorTypeID,@mainObject,@targetObjectTypeId,ObjectB,ObjectBTypeID,Relation,[Description],ClickCount,OP from CRM_CoObject where ObjectA=@mainObject and ObjectATypeID=@sourceObjectTypeId";
                    using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                    {
                        // The same mapped main-object string is used as the filter and as the
                        // inserted ObjectA, so copies always keep the source's object type.
                        DbInstance.AddInParameter(command, "mainObject", DbType.String, CrmBizObjectTypeDBMap.ToDBString(mainObject));
                        DbInstance.AddInParameter(command, "targetObjectTypeId", DbType.String, targetObjectTypeId);
                        DbInstance.AddInParameter(command, "sourceObjectTypeId", DbType.String, sourceObjectTypeId);

                        // Nothing checks for rows the target already has, so each call inserts the
                        // selected rows again.
                        DbInstance.ExecuteNonQuery(command);
                    }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex.ToString()));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 批量编辑公共记录关系
        /// </summary>
        public void UpdateBatchCoObjectRelation(string CurrentTypeID, CoObjectDirection nDirection, CrmBizObjectType objectA, string objectATypeId, CrmBizObjectType objectB, string objectBTypeId, int nRelation = 0, string description = "")
        {
            try
            {
                // The edit is done entirely inside spCRM_CoObjectEditRelation; this method only
                // maps the enums and passes the values on.
                using (DbCommand command = DbInstance.GetStoredProcCommand("spCRM_CoObjectEditRelation"))
                {
                    DbInstance.AddInParameter(command, "intDirection", DbType.Int32, (int)nDirection);
                    DbInstance.AddInParameter(command, "chvCreatorTypeID", DbType.String, CurrentTypeID);
                    DbInstance.AddInParameter(command, "chvObjectA", DbType.String, CrmBizObjectTypeDBMap.ToDBString(objectA));
                    // Type IDs and the description go through ReplaceSqlInjectChar before binding,
                    // while the creator ID is passed as given.
                    DbInstance.AddInParameter(command, "chvObjectATypeID", DbType.String, StringExt.ReplaceSqlInjectChar(objectATypeId));
                    DbInstance.AddInParameter(command, "chvObjectB", DbType.String, CrmBizObjectTypeDBMap.ToDBString(objectB));
                    DbInstance.AddInParameter(command, "chvObjectBTypeID", DbType.String, StringExt.ReplaceSqlInjectChar(objectBTypeId));
                    DbInstance.AddInParameter(command, "intRelation", DbType.Int32, nRelation);
                    DbInstance.AddInParameter(command, "chvDescription", DbType.String, StringExt.ReplaceSqlInjectChar(description));

                    DbInstance.ExecuteNonQuery(command);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex.ToString()));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 批量删除公共记录关系
        /// </summary>
        public void DeleteBatchCoObjectRelationById(int id, CoObjectDirection nDirection)
        {
            // The row is chosen by its numeric ID, and the direction tells the procedure which
            // related rows to remove with it.
            try
            {
                using (DbCommand command = DbInstance.GetStoredProcCommand("spCRM_CoObjectDelRelation"))
                {
                    DbInstance.AddInParameter(command, "intID", DbType.Int32, id);
                    DbInstance.AddInParameter(command, "intDirection", DbType.Int32, (int)nDirection);

                    DbInstance.ExecuteNonQuery(command);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex.ToString()));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除单条相关记录
        /// </summary>
        public void DeleteSingleCoObjectRelation(CrmBizObjectType objectA, string objectATypeId, CrmBizObjectType objectB, string objectBTypeId, CoObjectDirection nDirection = CoObjectDirection.Both)
        {
            // The direction selects which stored rows are removed: the A-to-B row, the B-to-A row,
            // or both.
            try
            {
                // sqlA and sqlB hold the same four conditions in a different order, so the
                // direction is set only by how the parameters are bound in each case below.
                string sqlA = @"delete from CRM_CoObject where (ObjectA=@ObjectA and ObjectB=@ObjectB and ObjectATypeID=@ObjectATypeID and ObjectBTypeID=@ObjectBTypeID)";
                string sqlB = @"delete from CRM_CoObject where (ObjectB=@ObjectB and ObjectA=@ObjectA and ObjectBTypeID=@ObjectBTypeID and ObjectATypeID=@ObjectATypeID)";
                // Any direction value other than the three listed falls through the switch, and
                // nothing is deleted.
                switch (nDirection)
                {
                    // AToB binds the arguments as given, removing the single row that points from
                    // A to B.
                    case CoObjectDirection.AToB:
                        using (DbCommand command = DbInstance.GetSqlStringCommand(sqlA))
                        {
                            DbInstance.AddInParameter(command, "ObjectA", DbType.String, CrmBizObjectTypeDBMap.ToDBString(objectA));
                            DbInstance.AddInParameter(command, "ObjectB", DbType.String, CrmBizObjectTypeDBMap.ToDBString(objectB));
                            DbInstance.AddInParameter(command, "ObjectATypeID", DbType.String, objectATypeId);
                            DbInstance.AddInParameter(command, "ObjectBTypeID", DbType.String, objectBTypeId);

                            DbInstance.ExecuteNonQuery(command);
                        }
                        break;
                    // BToA binds object B into the ObjectA parameter and the other values
                    // crosswise, so the statement removes the mirrored row that points from B back
                    // to A.
                    case CoObjectDirection.BToA:
                        using (DbCommand command = DbInstance.GetSqlStringCommand(sqlB))
                        {
                            // Swapped binding: objectB fills ObjectA, and the next lines swap the
                            // type IDs as well.
                            DbInstance.AddInParameter(command, "ObjectA", DbType.String, CrmBizObjectTypeDBMap.ToDBString(objectB));
                            DbInstance.AddInParameter(command, "ObjectB", DbType.String, CrmBizObjectTypeDBMap.ToDBString(objectA));
                            DbInstance.AddInParameter(command, "ObjectATypeID", DbType.String, objectBTypeId);
                            DbInstance.AddInParameter(command, "ObjectBTypeID", DbType.String, objectATypeId);

                            DbInstance.ExecuteNonQuery(command);
                        }
                        break;
                    // Both runs the forward and mirrored deletes one after the other with no
                    // transaction, so if the second fails, the first stays deleted.
                    case CoObjectDirection.Both:
                        using (DbCommand command = DbInstance.GetSqlStringCommand(sqlA))
                        {
                            DbInstance.AddInParameter(command, "ObjectA", DbType.String, CrmBizObjectTypeDBMap.ToDBString(objectA));
                            DbInstance.AddInParameter(command, "ObjectB", DbType.String, CrmBizObjectTypeDBMap.ToDBString(objectB));
                            DbInstance.AddInParameter(command, "ObjectATypeID", DbType.String, objectATypeId);
                            DbInstance.AddInParameter(command, "ObjectBTypeID", DbType.String, objectBTypeId);

                            DbInstance.ExecuteNonQuery(command);
                        }
                        using (DbCommand command = DbInstance.GetSqlStringCommand(sqlB))
                        {
                            DbInstance.AddInParameter(command, "ObjectA", DbType.String, CrmBizObjectTypeDBMap.ToDBString(objectB));
                            DbInstance.AddInParameter(command, "ObjectB", DbType.String, CrmBizObjectTypeDBMap.ToDBString(objectA));
                            DbInstance.AddInParameter(command, "ObjectATypeID", DbType.String, objectBTypeId);
                            DbInstance.AddInParameter(command, "ObjectBTypeID", DbType.String, objectATypeId);

                            DbInstance.ExecuteNonQuery(command);
                        }
                        break;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex.ToString()));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 批量删除公共记录
        /// </summary>
        /// <param name="objectA">记录主体</param>
        /// <param name="objectB">记录实体</param>
        public void DeleteBatchCoObjectRelation(CrmBizObjectType objectA, string objectATypeId, CrmBizObjectType objectB, CoObjectDirection nDirection = CoObjectDirection.Both)
        {
            // Unlike the single delete, no B type ID is given, so every row between A and objects
            // of type B is matched, whatever B's ID is.
            try
            {
                // sqlA matches on A's type ID in the ObjectATypeID column, removing every forward
                // row from this A to any object of type B.
                string sqlA = @"delete  from CRM_CoObject where (ObjectA=@ObjectA and ObjectB=@ObjectB and ObjectATypeID=@ObjectATypeID)";
                // sqlB matches on the ObjectBTypeID column instead, so it is used to remove rows
                // where A's ID sits on the B side.
                string sqlB = @"delete  from CRM_CoObject where (ObjectB=@ObjectB and ObjectA=@ObjectA and ObjectBTypeID=@ObjectBTypeID)";
                switch (nDirection)
                {
                    case CoObjectDirection.AToB:
                        using (DbCommand command = DbInstance.GetSqlStringCommand(sqlA))
                        {
                            DbInstance.AddInParameter(command, "ObjectA", DbType.String, CrmBizObjectTypeDBMap.ToDBString(objectA));
                            DbInstance.AddInParameter(command, "ObjectB", DbType.String, CrmBizObjectTypeDBMap.ToDBString(objectB));
                            DbInstance.AddInParameter(command, "ObjectATypeID", DbType.String, objectATypeId);
                            DbInstance.ExecuteNonQuery(command);
                        }
                        break;
                    // For BToA the object types are swapped, and A's type ID is bound to
                    // ObjectBTypeID, so rows from any object of type B pointing back to this A are
                    // removed.
                    case CoObjectDirection.BToA:
                        using (DbCommand command = DbInstance.GetSqlStringCommand(sqlB))
                        {
                            DbInstance.AddInParameter(command, "ObjectA", DbType.String, CrmBizObjectTypeDBMap.ToDBString(objectB));
                            DbInstance.AddInParameter(command, "ObjectB", DbType.String, CrmBizObjectTypeDBMap.ToDBString(objectA));
                            // objectATypeId is bound here on purpose, because in the mirrored rows
                            // A's ID is stored in the ObjectBTypeID column.
                            DbInstance.AddInParameter(command, "ObjectBTypeID", DbType.String, objectATypeId);
                            DbInstance.ExecuteNonQuery(command);
                        }
                        break;
                    // Both runs the forward delete and then the mirrored delete as separate
                    // commands without a transaction.
                    case CoObjectDirection.Both:
                        using (DbCommand command = DbInstance.GetSqlStringCommand(sqlA))
                        {
                            DbInstance.AddInParameter(command, "ObjectA", DbType.String, CrmBizObjectTypeDBMap.ToDBString(objectA));
                            DbInstance.AddInParameter(command, "ObjectB", DbType.String, CrmBizObjectTypeDBMap.ToDBString(objectB));
                            DbInstance.AddInParameter(command, "ObjectATypeID", DbType.String, objectATypeId);
                            DbInstance.ExecuteNonQuery(command);
                        }
                        using (DbCommand command = DbInstance.GetSqlStringCommand(sqlB))
                        {
                            DbInstance.AddInParameter(command, "ObjectA", DbType.String, CrmBizObjectTypeDBMap.ToDBString(objectB));
                            DbInstance.AddInParameter(command, "ObjectB", DbType.String, CrmBizObjectTypeDBMap.ToDBString(objectA));
                            DbInstance.AddInParameter(command, "ObjectBTypeID", DbType.String, objectATypeId);
                            DbInstance.ExecuteNonQuery(command);
                        }
                        break;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex.ToString()));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 批量删除公共记录
        /// </summary>
        /// <param name="coObject">记录实体</param>
        /// <param name="coObjectTypeID">记录实体ID</param>
        public void DeleteBatchCoObjectRelation(CoObjectDirection nDirection, CrmBizObjectType coObject, string coObjectTypeID)
        {
            try
            {
                // Which rows are removed for this object, and in which direction, is decided
                // inside spCRM_CoObjectBatchDelRelation; only the ID passes through
                // ReplaceSqlInjectChar here.
                using (DbCommand command = DbInstance.GetStoredProcCommand("spCRM_CoObjectBatchDelRelation"))
                {
                    DbInstance.AddInParameter(command, "@chvObject", DbType.String, CrmBizObjectTypeDBMap.ToDBString(coObject));
                    DbInstance.AddInParameter(command, "@chvObjectTypeID", DbType.String, StringExt.ReplaceSqlInjectChar(coObjectTypeID));
                    DbInstance.AddInParameter(command, "@intDirection", DbType.Int32, (int)nDirection);
                    DbInstance.ExecuteNonQuery(command);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex.ToString()));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据一个实体和对应的ID取出数据(CrmCoObject)
        /// </summary>
        /// <param name="CurrentTypeID">用户ID</param>
        /// <param name="coObjectA">记录主体</param> 
        /// <param name="coObjectATypeID">主体ID</param>
        /// <param name="coObjectB">实体对象</param>
        public DataTable SelectCoObjectListByObject(string CurrentTypeID, CrmBizObjectType coObjectA, string coObjectATypeID, CrmBizObjectType coObjectB, int maxCount = 0, bool isCheckRight = true)
        {
            // This overload passes page index -1, page size 10 and null for every filter to the
            // full overload, with maxCount defaulting to 0; what -1 and 0 mean is decided by the
            // stored procedure.
            return SelectCoObjectListByObject(CurrentTypeID, coObjectA, coObjectATypeID, coObjectB, maxCount, -1, 10, null, null, null, null, isCheckRight);
        }
        /// <summary>
        /// 根据一个实体和对应的ID取出数据(CrmCoObject)
        /// </summary>
        /// <param name="CurrentTypeID">用户ID</param>
        /// <param name="coObjectA">记录主体</param> 
        /// <param name="coObjectATypeID">主体ID</param>
        /// <param name="coObjectB">实体对象</param>
        public DataTable SelectCoObjectListByObject(string CurrentTypeID, CrmBizObjectType coObjectA, string coObjectATypeID, CrmBizObjectType coObjectB, int maxCount, int pageIndex, int pageSize, bool isCheckRight = true)
        {
            // Paging is supplied by the caller, while subject, dates and status are left null so
            // the full overload sends no filter values.
            return SelectCoObjectListByObject(CurrentTypeID, coObjectA, coObjectATypeID, coObjectB, maxCount, pageIndex, pageSize, null, null, null, null, isCheckRight);
        }
        /// <summary>
        ///  根据一个实体和对应的ID取出数据(CrmCoObject)
        /// </summary>
        /// <param name="CurrentTypeID">用户ID</param>
        /// <param name="coObjectA">记录主体</param> 
        /// <param name="coObjectATypeID">主体ID</param>
        /// <param name="coObjectB">实体对象</param>
        public DataTable SelectCoObjectListByObject(string CurrentTypeID, CrmBizObjectType coObjectA, string coObjectATypeID, CrmBizObjectType coObjectB, int maxCount, int pageIndex, int pageSize, string subject, DateTime? startDate, DateTime? endDate, int? serviceRequestStatus, bool isCheckRight = true)
        {
            try
            {
                // All filtering, paging and permission checks happen in spCRM_CoObjectListTop_2;
                // this method maps the enums and returns its first result set.
                using (DbCommand command = DbInstance.GetStoredProcCommand("spCRM_CoObjectListTop_2"))
                {
                    DbInstance.AddInParameter(command, "chvObjectA", DbType.String, CrmBizObjectTypeDBMap.ToDBString(coObjectA));
                    DbInstance.AddInParameter(command, "chvObjectATypeID", DbType.String, StringExt.ReplaceSqlInjectChar(coObjectATypeID));
                    DbInstance.AddInParameter(command, "chvObjectB", DbType.String, CrmBizObjectTypeDBMap.ToDBString(coObjectB));
                    // maxCount goes to intMaxRecorderCount unchanged, and with the shorter
                    // overloads it is 0 unless the caller sets it.
                    DbInstance.AddInParameter(command, "intMaxRecorderCount", DbType.Int32, maxCount);
                    DbInstance.AddInParameter(command, "chvEmployeeTypeID", DbType.String, CurrentTypeID);
                    DbInstance.AddInParameter(command, "pageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(command, "pageSize", DbType.Int32, pageSize);
                    // The nullable status and the two nullable dates are passed as they are, so a
                    // null here leaves that filter without a value in the procedure call.
                    DbInstance.AddInParameter(command, "serviceRequestStatus", DbType.Int32, serviceRequestStatus);
                    DbInstance.AddInParameter(command, "subject", DbType.String, StringExt.ReplaceSqlInjectChar(subject));
                    DbInstance.AddInParameter(command, "startDate", DbType.DateTime, startDate);
                    DbInstance.AddInParameter(command, "endDate", DbType.DateTime, endDate);
                    DbInstance.AddInParameter(command, "isCheckRight", DbType.Boolean, isCheckRight);
                    // Only Tables[0] is returned, and any further result sets from the procedure
                    // are dropped.
                    DataTable dt = DbInstance.ExecuteDataSet(command).Tables[0];
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex.ToString()));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 批量保存平行记录
        /// </summary>
        public void BatchSaveCoObject(string CurrentTypeID, CrmBizObjectType coObjectA, string coObjectATypeID, CrmBizObjectType coObjectB, List<string> coObjectBTypeIds)
        {
            // The B IDs are sent to the procedure in one XML string, so the whole set is saved in
            // one call.
            try
            {
                // A null list skips the call entirely, while an empty list still calls the
                // procedure with an empty <Root></Root>.
                if (coObjectBTypeIds != null)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append("<Root>");

                    foreach (string s in coObjectBTypeIds)
                    {
                        // Each ID becomes one Relation element; for IDs "7" and "9" the string is
                        // <Root><Relation ObjectBTypeID="7"/><Relation ObjectBTypeID="9"/></Root>.
                        // The IDs are inserted as text without escaping, so they must not contain
                        // quotes or angle brackets.
                        sb.AppendFormat("<Relation ObjectBTypeID=\"{0}\"/>", s);
                    }

                    sb.Append("</Root>");

                    using (DbCommand command = DbInstance.GetStoredProcCommand("spCRM_SetCoObject"))
                    {
                        DbInstance.AddInParameter(command, "@CreateorTypeId", DbType.String, CurrentTypeID);
                        DbInstance.AddInParameter(command, "@ObjectA", DbType.String, CrmBizObjectTypeDBMap.ToDBString(coObjectA));
                        DbInstance.AddInParameter(command, "@ObjectB", DbType.String, CrmBizObjectTypeDBMap.ToDBString(coObjectB));
                        DbInstance.AddInParameter(command, "@ObjectATypeID", DbType.String, coObjectATypeID);
                        // The XML is sent as an ordinary string parameter, and spCRM_SetCoObject
                        // reads the IDs out of it.
                        DbInstance.AddInParameter(command, "@ObjectTypeIDXML", DbType.String, sb.ToString());
                        DbInstance.ExecuteNonQuery(command);
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex.ToString()));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据coid查找公共记录
        /// </summary>
        public DataRow SelectCoObjectRelation(int coid)
        {
            try
            {
                // coid is an int, so the formatted SQL can only contain a number; for coid 42 the
                // text is SELECT * FROM dbo.CRM_CoObject WHERE ID=42.
                DataTable dt = DbInstance.ExecuteDataSet(CommandType.Text, string.Format("SELECT * FROM dbo.CRM_CoObject WHERE ID={0}", coid)).Tables[0];

                // Callers get null when no row has that ID, and otherwise the first row of the
                // result.
                return (dt.Rows.Count > 0) ? dt.Rows[0] : null;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex.ToString()));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
        //根据情况实现更新概要
        public void UpdateCoObjectRelationDescriptoin(CoObjectRelationInfo relation)
        {
            try
            {
                // The description is written to both the A-to-B row and the mirrored B-to-A row,
                // so both sides show the same text; the second statement swaps the parameters
                // between the columns.
                string sql = @"UPDATE dbo.CRM_CoObject SET Description=@Description WHERE ObjectA=@ObjectA AND ObjectATypeID=@ObjectATypeID AND ObjectB=@ObjectB AND ObjectBTypeID=@ObjectBTypeID;
                               UPDATE dbo.CRM_CoObject SET Description=@Description WHERE ObjectA=@ObjectB AND ObjectATypeID=@ObjectBTypeID AND ObjectB=@ObjectA AND ObjectBTypeID=@ObjectATypeID;";
                using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(command, "@Description", DbType.String, relation.Description);
                    // ObjectA and ObjectB are bound as they come in the relation object, with no
                    // CrmBizObjectTypeDBMap mapping here, so the caller must give values in the
                    // stored form.
                    DbInstance.AddInParameter(command, "@ObjectA", DbType.String, relation.ObjectA);
                    DbInstance.AddInParameter(command, "@ObjectATypeID", DbType.String, relation.ObjectATypeID);
                    DbInstance.AddInParameter(command, "@ObjectB", DbType.String, relation.ObjectB);
                    DbInstance.AddInParameter(command, "@ObjectBTypeID", DbType.String, relation.ObjectBTypeID);

                    DbInstance.ExecuteNonQuery(command);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex.ToString()));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 删除公共表格记录
        /// </summary>
        public void DeleteCoForm(int coid)
        {
            // The deletion runs as one server batch, and nothing is deleted unless a CRM_FormInfo
            // row with the given ID exists.
            try
            {
                // The batch reads the form's infoId and otblId, deletes the CRM_FormInfo row, and
                // then, for each of CRM_CustomTable{infoId} and CRM_CustomTableDetail{infoId} that
                // exists as a user table, adds a delete of the value row by ID or the detail rows
                // by masterID. For infoId 12 these are CRM_CustomTable12 and
                // CRM_CustomTableDetail12. Dynamic SQL is needed because the table names depend on
                // the form, and @FormValueID is passed to sp_executesql as a parameter.
                string sql = @"IF EXISTS(SELECT 1 FROM dbo.CRM_FormInfo WHERE id=@CoID)
	                        BEGIN
		                        DECLARE @FormID INT,@FormValueID INT,@TBName sysname;
		                        SELECT @FormID=infoId,@FormValueID=otblId,@TBName='CRM_CustomTable'+CONVERT(VARCHAR(30),infoId) 
		                        FROM dbo.CRM_FormInfo WHERE id=@CoID;
		
		                        DELETE dbo.CRM_FormInfo WHERE id=@CoID;
		
		                        DECLARE @SQL NVARCHAR(4000);
		                        SET @SQL='';
		
		                        if exists (select * from dbo.sysobjects where id = object_id(@TBName) and OBJECTPROPERTY(id, N'IsUserTable') = 1)
			                        SET @SQL= 'DELETE '+@TBName+' WHERE ID=@FormValueID;';
		
		                        SET @TBName='CRM_CustomTableDetail'+CONVERT(VARCHAR(30),@FormID);
		
		                        if exists (select * from dbo.sysobjects where id = object_id(@TBName) and OBJECTPROPERTY(id, N'IsUserTable') = 1)
			                        SET @SQL=@SQL+'DELETE '+@TBName+' WHERE masterID=@FormValueID;';
		                        IF ISNULL(@SQL,'')<>''
			                        EXEC SP_EXECUTESQL @SQL,N'@FormValueID INT',@FormValueID;
			
	                        END";
                using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                {
                    // coid is bound as @CoID, the only parameter the batch needs; all other values
                    // are read inside it.
                    DbInstance.AddInParameter(command, "@CoID", DbType.Int32, coid);
                    DbInstance.ExecuteNonQuery(command);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex.ToString()));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
   
        /// <summary>
        /// 获得创建操作菜单
        /// </summary>
        public DataTable SelectCoCreateMenus(string CurrentTypeID, CrmBizObjectType obj)
        {
            try
            {
                // Flag is always 0 in this call; the menu rows come from
                // spCRM_GetObjectCoObjectForOper's first result set.
                using (DbCommand command = DbInstance.GetStoredProcCommand("spCRM_GetObjectCoObjectForOper"))
                {
                    DbInstance.AddInParameter(command, "@EmployeeTypeID", DbType.String, CurrentTypeID);
                    // The enum value itself is passed with DbType.String, not a
                    // CrmBizObjectTypeDBMap string, so the value sent is whatever conversion the
                    // provider applies to the enum.
                    DbInstance.AddInParameter(command, "@Object", DbType.String, obj);
                    DbInstance.AddInParameter(command, "@Flag", DbType.Int32, 0);
                    return DbInstance.ExecuteDataSet(command).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex.ToString()));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 系统默认保存概要图配置信息
        /// </summary>
        /// <param name="mainobject">主实体</param>
        /// <param name="colist">概要图配置列表</param>
        public void UpdateSysConfigCobject(string mainobject, List<CobjectConfigInfo> colist)
        {
            try
            {
                // Parameters are added once with placeholder values and then overwritten for each
                // item, so one command runs once per list entry.
                using (DbCommand command = DbInstance.GetStoredProcCommand("spCRM_SetCobjectConfig"))
                {
                    DbInstance.AddInParameter(command, "MainObject", DbType.String, mainobject);
                    DbInstance.AddInParameter(command, "CobjectType", DbType.String, string.Empty);
                    DbInstance.AddInParameter(command, "Enable", DbType.Boolean, false);
                    DbInstance.AddInParameter(command, "ShowInDetailsTab", DbType.Boolean, false);
                    DbInstance.AddInParameter(command, "SortOrder", DbType.Int32, 0);

                    // Items are saved one call at a time with no transaction, so a failure partway
                    // through leaves the earlier items saved; an empty list makes no call.
                    for (int i = 0; i < colist.Count; i++)
                    {
                        DbInstance.SetParameterValue(command, "CobjectType", colist[i].CobjectType);
                        DbInstance.SetParameterValue(command, "Enable", colist[i].Enable);
                        DbInstance.SetParameterValue(command, "ShowInDetailsTab", colist[i].ShowInDetailsTab);
                        // The sort order stored is the item's position in the list, not its own
                        // SortOrder property; the third entry, for example, is saved with 2.
                        DbInstance.SetParameterValue(command, "SortOrder", i);
                        DbInstance.ExecuteNonQuery(command);
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex.ToString()));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 个性化保存概要图配置信息
        /// </summary>
        /// <param name="mainobject">主实体</param>
        /// <param name="lst">概要图配置列表</param>
        /// <param name="employeeTypeId">职员ID</param>
        public void UpdateUserConfigCobject(string mainobject, List<CobjectConfigInfo> lst,string employeeTypeId)
        {
            // The user's configuration is replaced as a whole inside one transaction, so it is
            // either fully rewritten or left as it was.
            try
            {
                // The connection is opened here so both commands can run in the same transaction
                // on it.
                using (DbConnection cn = DbInstance.CreateConnection())
                {
                    cn.Open();
                    DbTransaction trans = cn.BeginTransaction();
                    try
                    {
                        // All existing rows for this main object and employee are deleted first,
                        // so the inserts below rebuild the full list instead of merging with old
                        // rows.
                        DbCommand command = DbInstance.GetSqlStringCommand(@"Delete CRM_CobjectConfigUser where MainObject=@MainObject and employeeTypeId=@employeeTypeId;");
                        DbInstance.AddInParameter(command, "MainObject", DbType.String, mainobject);
                        DbInstance.AddInParameter(command, "employeeTypeId", DbType.String, employeeTypeId);

                        // One INSERT command acts as a template, and its parameter values are
                        // changed for each entry before it runs.
                        DbCommand command1 = DbInstance.GetSqlStringCommand(@"INSERT INTO dbo.CRM_CobjectConfigUser
                                                                                        ( MainObject ,
                                                                                          CObjectType ,
                                                                                          EmployeeTypeId ,
                                                                                          ShowInDetailsTab ,
                                                                                          SortOrder
                                                                                        )
                                                                                VALUES  ( @MainObject , -- MainObject - varchar(50)
                                                                                          @CObjectType , -- CObjectType - varchar(50)
                                                                                          @EmployeeTypeId , -- EmployeeTypeId - varchar(30)
                                                                                          @ShowInDetailsTab , -- ShowInDetailsTab - bit
                                                                                          @SortOrder  -- SortOrder - int
                                                                                        )");
                        DbInstance.AddInParameter(command1, "MainObject", DbType.String, mainobject);
                        // CObjectType, ShowInDetailsTab and SortOrder start as placeholders, and
                        // the loop sets the real values before every run.
                        DbInstance.AddInParameter(command1, "CObjectType", DbType.String, string.Empty);
                        DbInstance.AddInParameter(command1, "EmployeeTypeId", DbType.String, employeeTypeId);
                        DbInstance.AddInParameter(command1, "ShowInDetailsTab", DbType.Boolean, false);
                        DbInstance.AddInParameter(command1, "SortOrder", DbType.Int32, 0);

                        // The delete must run before the inserts, and both get the same
                        // transaction, so on rollback both are undone.
                        DbInstance.ExecuteNonQuery(command,trans);
                        for (int i = 0; i < lst.Count; i++)
                        {
                            DbInstance.SetParameterValue(command1, "CObjectType", lst[i].CobjectType);
                            DbInstance.SetParameterValue(command1, "ShowInDetailsTab", lst[i].ShowInDetailsTab);
                            // As with the system configuration, the sort order is the list index,
                            // so the first entry gets 0.
                            DbInstance.SetParameterValue(command1, "SortOrder", i);
                            DbInstance.ExecuteNonQuery(command1, trans);
                        }
                        // The commit happens only after every insert succeeds, and an empty list
                        // commits just the delete.
                        trans.Commit();
                    }
                    catch
                    {
                        // Any failure rolls back the delete and the inserts, then rethrows to the
                        // outer catch, which logs and wraps it.
                        trans.Rollback();
                        throw;
                    }
                    finally
                    {
                        // The connection is closed whether the transaction committed or rolled
                        // back.
                        cn.Close();
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex.ToString()));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 查询概要图可配置的列
        /// 个性化和系统配置的优先级为：如果存在个性化配置，个性化配置的列，如果没有
        /// 个性化配置，使用系统默认配置
        /// </summary>
        public DataTable SelectConfigCobject(string mainobject, string employeeTypeId, bool sys, bool IsDetailsTab, string exceptionObject = "")
        {
            try
            {
                // Whether the user's or the system configuration is used, and which object is left
                // out, is decided by spCRM_GetCoObjectConfig from the flags passed here.
                using (DbCommand command = DbInstance.GetStoredProcCommand("spCRM_GetCoObjectConfig"))
                {
                    DbInstance.AddInParameter(command, "mainObject", DbType.String, mainobject);
                    DbInstance.AddInParameter(command, "employeeTypeId", DbType.String, employeeTypeId);
                    DbInstance.AddInParameter(command, "IsSys", DbType.Boolean, sys);
                    DbInstance.AddInParameter(command, "isDetailsTab", DbType.Boolean, IsDetailsTab);
                    // exceptionObject defaults to an empty string when the caller omits it.
                    DbInstance.AddInParameter(command, "exceptionObject", DbType.String, exceptionObject);
                    return DbInstance.ExecuteDataSet(command).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex.ToString()));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

 /// <summary>
        /// 保存概要图配置的排序
        /// </summary>
        /// <param name="lst">概要图配置列表</param>
        public void UpdateCobjectSort(List<CobjectConfigInfo> lst)
        {
            // Unlike the two save methods, this one stores each item's own SortOrder value rather
            // than its position in the list.
            try
            {
                // One UPDATE per item goes into a single batch with indexed parameters; for two
                // items the text holds updates using @SortOrder0, @mainObject0, @CobjectType0 and
                // then @SortOrder1, @mainObject1, @CobjectType1.
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < lst.Count; i++)
                {
                    sb.AppendFormat("Update CRM_CobjectConfig Set SortOrder =@SortOrder{0} where mainObject=@mainObject{0} and CobjectType=@CobjectType{0} ;",i);
                }


                using (DbCommand command = DbInstance.GetSqlStringCommand(sb.ToString()))
                {
                    for (int i = 0; i < lst.Count; i++)
                    {
                        // The index in each parameter name must match the index used in the batch
                        // text, so each update gets its own item's values.
                        DbInstance.AddInParameter(command, string.Format("SortOrder{0}",i), DbType.Int32, lst[i].SortOrder);
                        // MainObject and CobjectType are turned into strings with ToString,
                        // because the columns are compared as strings.
                        DbInstance.AddInParameter(command, string.Format("mainObject{0}",i), DbType.String, lst[i].MainObject.ToString());
                        DbInstance.AddInParameter(command, string.Format("CobjectType{0}",i), DbType.String, lst[i].CobjectType.ToString());
                    }
                    // The updates for all items run in one round trip without an explicit
                    // transaction.
                    DbInstance.ExecuteNonQuery(command);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex.ToString()));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 查询公共表格的列表
        /// </summary>
        public DataTable SelectObjectCoForm(CrmBizObjectType bizObject, string EmployeeTypeID)
        {
            try
            {
                using (DbCommand command = DbInstance.GetStoredProcCommand("spCRM_CoFormList"))
                {
                    DbInstance.AddInParameter(command, "EmployeeTypeID", DbType.String, EmployeeTypeID);
                    // The object is passed by its enum name from ToString, not by the
                    // CrmBizObjectTypeDBMap string used for CRM_CoObject rows.
                    DbInstance.AddInParameter(command, "CoObject", DbType.String, bizObject.ToString());
                    return DbInstance.ExecuteDataSet(command).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex.ToString()));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 删除收款和合同之间的关联的联系记录
        /// </summary>
        public void DeleteCoGather(CrmBizObjectType bizobject,string objectTypeId,string gatherId)
        {
            // The batch first reverses the effect of a signed payment on its sale or contract
            // totals, then deletes the payment, its employee links and both directions of its
            // CoObject link.
            try
            {
                // For a signed payment tied to this record, nGetMoney is taken off PayMoney and
                // added to ArMoney, in CRM_SalesRegister when GatherType is 1 and in
                // CRM_ContractManage when it is 0; for example 500 turns PayMoney 2000 and ArMoney
                // 1000 into 1500 and 1500. The deletes after END run whether or not the payment
                // was signed.
                string sql = @"  --注：收款的删除关联，还需要删除实际记录
                                IF EXISTS(SELECT 1 FROM dbo.CRM_Gather WHERE CheckState='Signed' AND CoSaleRegisterTypeID=@atypeId AND ID=@btypeId)
                                BEGIN
	                                DECLARE @subMoney NUMERIC(18,4)
	                                SELECT @subMoney = ISNULL(nGetMoney,0) FROM dbo.CRM_Gather WHERE CheckState='Signed' AND CoSaleRegisterTypeID=@atypeId AND ID=@btypeId

                                    if exists(SELECT 1 FROM dbo.CRM_Gather WHERE CheckState='Signed' AND CoSaleRegisterTypeID=@atypeId AND ID=@btypeId and GatherType=1)
	                                    UPDATE CRM_SalesRegister SET PayMoney= isnull(payMoney,0)-@subMoney,ArMoney=ArMoney+@subMoney WHERE TypeID=@atypeId
                                    else if exists(SELECT 1 FROM dbo.CRM_Gather WHERE CheckState='Signed' AND CoSaleRegisterTypeID=@atypeId AND ID=@btypeId and GatherType=0)
	                                    Update CRM_ContractManage  set payMoney=isnull(payMoney,0)-@subMoney,armoney=armoney+@subMoney where TypeID=@atypeId
                                END
                                
                                DELETE FROM CRM_Gather WHERE ID =@btypeId
                                DELETE FROM CRM_GatherCoEmployee WHERE GatherTypeID=@btypeId    

                                DELETE FROM CRM_CoObject WHERE ObjectA=@objectA AND ObjectATypeID=@atypeId AND ObjectB=@objectB AND ObjectBTypeID=@btypeId;
                                DELETE FROM CRM_CoObject WHERE ObjectB=@objectA AND ObjectBTypeID=@atypeId AND ObjectA=@objectB AND ObjectATypeID=@btypeId;
                             ";
                using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(command, "@objectA", DbType.String, CrmBizObjectTypeDBMap.ToDBString(bizobject));
                    DbInstance.AddInParameter(command, "@atypeId", DbType.String, objectTypeId);
                    // The B object type depends on the main object: a sale register is linked to
                    // Gather records, and anything else is linked to CoGather records.
                    DbInstance.AddInParameter(command, "@objectb", DbType.String, bizobject == CrmBizObjectType.SaleRegister? CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.Gather):CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.CoGather));
                    // gatherId is used both as the CRM_Gather row ID and as the B type ID in the
                    // CoObject links, so the two must be the same value.
                    DbInstance.AddInParameter(command, "@btypeId", DbType.String, gatherId);
                    DbInstance.ExecuteNonQuery(command);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex.ToString()));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 联系记录中眼睛的状态逻辑
        /// </summary>
        public bool IsConcern(String CurrentTypeID,CrmBizObjectType szCoObject,string coObjectTypeId)
        {
            try
            {
                // A record counts as followed when any CRM_MyConcern row matches the object, its
                // ID and the employee, so the result is true or false rather than a count.
                string sql = @"SELECT 1 FROM CRM_MyConcern WHERE CoObject=@szCoObject AND CoObjectTypeID=@coObjectTypeId AND CoEmployeeTypeID=@szEmployeeTypeID";
                using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                {
                    // The object is stored by its enum name from ToString; InsertConcern and
                    // DeleteConcern use the same form, so the three methods must stay consistent.
                    DbInstance.AddInParameter(command, "szCoObject", DbType.String, szCoObject.ToString());
                    DbInstance.AddInParameter(command, "coObjectTypeId", DbType.String, coObjectTypeId.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(command, "szEmployeeTypeID", DbType.String, CurrentTypeID);
                    return DbInstance.ExecuteDataSet(command).Tables[0].Rows.Count > 0;
                } 
            
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex.ToString()));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 标记为关注操作
        /// </summary>
        public void InsertConcern(String CurrentTypeID, CrmBizObjectType szCoObject, string coObjectTypeId) 
        {
            try
            {
                // Nothing checks for an existing row first, so calling this twice for the same
                // record and employee adds a second row, unless the database prevents it.
                string sql = @"INSERT INTO CRM_MyConcern (CoObject,CoObjectTypeID,CoEmployeeTypeID) VALUES (@szCoObject,@coObjectTypeId,@szEmployeeTypeID)";
                using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(command, "szCoObject", DbType.String, szCoObject.ToString());
                    DbInstance.AddInParameter(command, "coObjectTypeId", DbType.String, coObjectTypeId.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(command, "szEmployeeTypeID", DbType.String, CurrentTypeID);
                    DbInstance.ExecuteNonQuery(command);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex.ToString()));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 删除关注操作
        /// </summary>
        public void DeleteConcern(String CurrentTypeID, CrmBizObjectType szCoObject, string coObjectTypeId)
        {
            try
            {
                // Every matching row for this object, ID and employee is removed, including any
                // duplicates.
                string sql = @"DELETE FROM  CRM_MyConcern WHERE CoObject=@szCoObject AND CoObjectTypeID=@coObjectTypeId AND CoEmployeeTypeID=@szEmployeeTypeID";
                using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(command, "szCoObject", DbType.String, szCoObject.ToString());
                    DbInstance.AddInParameter(command, "coObjectTypeId", DbType.String, coObjectTypeId.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(command, "szEmployeeTypeID", DbType.String, CurrentTypeID);
                    DbInstance.ExecuteNonQuery(command);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex.ToString()));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 格局TypeId取出用户可以看到的关注记录列表，并且统计关注的个数
        /// </summary>
        /// <param name="creatorTypeID">TypeId</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="totalCount">总个数</param>
        public DataTable SelectConcernList(string creatorTypeID, int pageIndex, bool IsEssenceCRM,out int totalCount)
        {
            try
            {
                // Filtering and paging are done by spCRM_MyConcern, and the page size is not
                // passed from here.
                using (DbCommand command = DbInstance.GetStoredProcCommand("spCRM_MyConcern"))
                {
                    DbInstance.AddInParameter(command, "chvEmployeeTypeID", DbType.String, creatorTypeID);
                    DbInstance.AddInParameter(command, "pageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(command, "@IsEssenceCRM", DbType.Boolean, IsEssenceCRM);
                    // totalCount is registered as an output parameter before the call so its value
                    // can be read once the procedure has finished.
                    DbInstance.AddOutParameter(command, "totalCount", DbType.Int32, 0);
                    DataTable dt = DbInstance.ExecuteDataSet(command).Tables[0];
                    // The value is read only after ExecuteDataSet returns, and the (int) cast
                    // throws if the procedure leaves it NULL, which then reaches the caller as a
                    // ProgramException.
                    totalCount = (int)DbInstance.GetParameterValue(command, "totalCount");
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex.ToString()));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

    }
}
