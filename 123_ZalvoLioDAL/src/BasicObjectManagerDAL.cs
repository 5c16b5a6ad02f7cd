/*
 * Reads and writes relations between business objects in CRM_CoObject, along with notes in
 * CRM_NotePaper, per-user concerns in CRM_MyConcern, favorites in CRM_Favorite and custom form
 * rows. Each public method builds its own DbCommand on DbInstance, either inline SQL or a stored
 * procedure, binds its values, runs it once and keeps no state between calls. The acting user
 * comes from CurrentUserInfo.TypeID on the base class unless a creator or employee id is passed
 * in. Every public method wraps failures the same way: CrmCustomException passes through, and
 * anything else is written to Logger and rethrown as ProgramException carrying only the message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
using UILang = ZalvoLio.Common.Resources.UILang;

namespace ZalvoLio.DAL
{
    /// <summary>
    /// 基础客体服务层
    /// </summary>
    public class BasicObjectManagerDAL : CrmDalBase
    {
        /// <summary>
        /// 添加客体关系
        /// </summary>
        /// <param name="nDirection">关系方向</param>
        /// <param name="objectA">客体A</param>
        /// <param name="objectATypeId">客体A类型ID</param>
        /// <param name="objectB">客体B</param>
        /// <param name="objectBTypeId">客体B类型ID</param>
        /// <param name="nRelation">关系代码::0表示不分类代表和1表示不分类代表或(可选)</param>
        /// <param name="description">附注(可选)</param>
        /// <param name="op">附属于关系的OP字段(可选)</param>
        public void InsertCoObjectRelation(CoObjectDirection nDirection, CrmBizObjectType objectA, string objectATypeId,
                                                   CrmBizObjectType objectB, string objectBTypeId, int nRelation = 0, string description = "", string op = "")
        {
            try
            {
                // Relation rows hold the object kind in the form returned by
                // CrmBizObjectTypeDBMap.ToDBString. The existence check and the insert both bind
                // these same two strings, so they compare against the same column values.
                string strObjectA = CrmBizObjectTypeDBMap.ToDBString(objectA);
                string strObjectB = CrmBizObjectTypeDBMap.ToDBString(objectB);
                //首先看否存在
                DbCommand existsCommand;
                // The check matches only the four key columns. Direction, relation code,
                // description and op play no part in it. When the pair already exists the call
                // does nothing, and the stored relation and description stay as they were.
                string sqlstr = "SELECT 1 FROM [CRM_CoObject] WHERE [ObjectA]=@objectA and [ObjectATypeID]=@objectATypeId and [ObjectB]=@objectB and [ObjectBTypeID]=@objectBTypeId";
                existsCommand = DbInstance.GetSqlStringCommand(sqlstr);
                DbInstance.AddInParameter(existsCommand, "objectA", DbType.String, strObjectA);
                DbInstance.AddInParameter(existsCommand, "objectATypeId", DbType.String, objectATypeId);
                DbInstance.AddInParameter(existsCommand, "objectB", DbType.String, strObjectB);
                DbInstance.AddInParameter(existsCommand, "objectBTypeId", DbType.String, objectBTypeId);
                // Tables[0] is the only result set of the SELECT. Zero rows means the pair is not
                // stored yet.
                DataTable relation = DbInstance.ExecuteDataSet(existsCommand).Tables[0];
                //如果不存在,则插入
                if (relation.Rows.Count == 0)
                {
                    // The check and the insert are two separate round trips, and the method opens
                    // no transaction around them. Parameter names here carry the @ prefix, and
                    // each one has to match a parameter declared by spCRM_CoObjectAddRelation.
                    using (DbCommand dc = DbInstance.GetStoredProcCommand("spCRM_CoObjectAddRelation"))
                    {
                        // Convert.ToInt32 sends the numeric value of the CoObjectDirection member,
                        // not its name. Renumbering that enum therefore changes what the procedure
                        // receives.
                        DbInstance.AddInParameter(dc, "@intDirection", DbType.Int32, Convert.ToInt32(nDirection));
                        // The creator is always the current user, and callers cannot choose
                        // another one.
                        DbInstance.AddInParameter(dc, "@chvCreatorTypeID", DbType.String, this.CurrentUserInfo.TypeID);
                        DbInstance.AddInParameter(dc, "@chvObjectA", DbType.String, strObjectA);
                        DbInstance.AddInParameter(dc, "@chvObjectATypeID", DbType.String, objectATypeId.ReplaceSqlInjectChar());
                        DbInstance.AddInParameter(dc, "@chvObjectB", DbType.String, strObjectB);
                        DbInstance.AddInParameter(dc, "@chvObjectBTypeID", DbType.String, objectBTypeId.ReplaceSqlInjectChar());
                        DbInstance.AddInParameter(dc, "@intRelation", DbType.Int32, nRelation);
                        DbInstance.AddInParameter(dc, "@chvDescription", DbType.String, description.ReplaceSqlInjectChar());
                        // op is bound as given, without the ReplaceSqlInjectChar call applied to
                        // the type ids and the description above. With the default argument it is
                        // an empty string.
                        DbInstance.AddInParameter(dc, "@szOP", DbType.String, op);
                        DbInstance.ExecuteNonQuery(dc);
                    }
                }
            }
            catch (CrmCustomException)
            {
                // CrmCustomException is rethrown unchanged, and its handler comes first. Otherwise
                // the general Exception handler below would catch it, log it and replace it with a
                // ProgramException. The same three handlers close every public method of this
                // class.
                throw;
            }
            catch (DbException ex)
            {
                // The log line holds the localized DATA_ACCESS_ERROR text, a line break and the
                // full exception text with its stack. The ProgramException thrown next receives
                // only ex.Message, so the original exception object and its stack trace survive
                // only in the log.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                // Any failure that is neither a custom nor a database exception ends here. It is
                // logged under UNKNOWN_ERROR and wrapped the same way as database errors.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 批量创建关系(支持SQLSERVER2005及以上)
        /// </summary>
        /// <param name="nDirection">关系方向</param>
        /// <param name="objectA">客体A</param>
        /// <param name="objectATypeId">客体A类型ID</param>
        /// <param name="objectB">客体B</param>
        /// <param name="objectBTypeIds">客体B类型IDs</param>
        /// <param name="nRelation">关系代码:0表示不分类代表和1表示不分类代表或(可选)</param>
        /// <param name="description">附注(可选)</param>
        public void InsertCoObjectRelations(CoObjectDirection nDirection, CrmBizObjectType objectA, string objectATypeId,
                                            CrmBizObjectType objectB, string[] objectBTypeIds, int nRelation = 0, string description = "")
        {
            try
            {
                string strObjectA = CrmBizObjectTypeDBMap.ToDBString(objectA);
                string strObjectB = CrmBizObjectTypeDBMap.ToDBString(objectB);
                // The creator is read once and bound once as @creatorTypeId, which every block of
                // the batch shares.
                string createTypeId = base.CurrentUserInfo.TypeID;//创建者
                StringBuilder sbSQL = new StringBuilder();
                // One T-SQL block is appended per B id, and each block refers to its own numbered
                // parameter. For ids 4 and 9, the text holds two blocks that test @objectBTypeId0
                // and @objectBTypeId1. The A side, direction, creator, relation and description
                // are shared parameters bound once below. An empty array produces empty command
                // text, and a null array throws at Length, which the general handler wraps.
                for (int i = 0; i < objectBTypeIds.Length; i++)
                {
                    // Each block checks for the pair and then calls the insert procedure inside
                    // the same server batch. The EXEC passes its arguments by position, so their
                    // order must stay aligned with the parameter list of
                    // spCRM_CoObjectAddRelation. The last argument is the literal '', so this
                    // method never stores an op value.
                    sbSQL.AppendFormat(@"IF NOT EXISTS (SELECT 1 FROM [CRM_CoObject] WHERE [ObjectA]=@objectA and [ObjectATypeID]=@objectATypeId and [ObjectB]=@objectB and [ObjectBTypeID]=@objectBTypeId{0})
                                      BEGIN
                                        EXEC spCRM_CoObjectAddRelation @direction,@creatorTypeId,@objectA,@objectATypeId,@objectB,@objectBTypeId{0},@relation,@description,'';
                                      END 
                                    ", i);
                    sbSQL.AppendLine("");
                }
                // The whole batch runs in one ExecuteNonQuery, so any number of ids costs one
                // round trip. No transaction is opened here, so blocks that ran before a failing
                // block are not undone.
                using (DbCommand insertCommand = DbInstance.GetSqlStringCommand(sbSQL.ToString()))
                {
                    DbInstance.AddInParameter(insertCommand, "objectA", DbType.String, strObjectA);
                    DbInstance.AddInParameter(insertCommand, "objectATypeId", DbType.String, objectATypeId.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(insertCommand, "objectB", DbType.String, strObjectB);
                    DbInstance.AddInParameter(insertCommand, "direction", DbType.Int32, Convert.ToInt32(nDirection));
                    DbInstance.AddInParameter(insertCommand, "creatorTypeId", DbType.String, createTypeId);
                    DbInstance.AddInParameter(insertCommand, "relation", DbType.Int32, nRelation);
                    DbInstance.AddInParameter(insertCommand, "description", DbType.String, description.ReplaceSqlInjectChar());
                    // This loop adds @objectBTypeId0 up to @objectBTypeIdN-1 in the same order as
                    // the loop that wrote the text, so every numbered name in the batch gets a
                    // value. SQL Server accepts at most 2100 parameters per request. With the
                    // seven shared parameters, one call can carry at most 2093 ids.
                    for (int i = 0; i < objectBTypeIds.Length; i++)
                    {
                        DbInstance.AddInParameter(insertCommand, "objectBTypeId" + i, DbType.String, objectBTypeIds[i].ReplaceSqlInjectChar());
                    }
                    DbInstance.ExecuteNonQuery(insertCommand);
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
        /// 复制客体关系
        /// </summary>
        /// <param name="mainObject">关系对象</param>
        /// <param name="targetObjectTypeId">目标关系对象</param>
        /// <param name="sourceObjectTypeId">原关系对象</param>
        public void CopyCoObjectRelations(CrmBizObjectType mainObject, string targetObjectTypeId, string sourceObjectTypeId)
        {
            try
            {
                // Two INSERT…SELECT statements clone every relation of the main object under a new
                // type id. The first copies rows where the main object sits on side B with
                // sourceObjectTypeId and writes them with targetObjectTypeId on side B; the second
                // does the same for side A. For example, with source 12 and target 34, a row
                // (X,5,main,12) gains a copy (X,5,main,34). Creator, relation, description,
                // ClickCount and OP are copied, and the source rows stay.
                string copySql = @"INSERT INTO CRM_CoObject (CreatorTypeID,ObjectA,ObjectATypeID,ObjectB,ObjectBTypeID,Relation,[Description],ClickCount,OP) 
                                select CreatorTypeID,ObjectA,ObjectATypeID,@mainObject,@targetObjectTypeId,Relation,[Description],ClickCount,OP from CRM_CoObject where ObjectB=@mainObject and ObjectBTypeID=@sourceObjectTypeId
                            
                               INSERT INTO CRM_CoObject (CreatorTypeID,ObjectA,ObjectATypeID,ObjectB,ObjectBTypeID,Relation,[Description],ClickCount,OP) 
                                select CreatorTypeID,@mainObject,@targetObjectTypeId,ObjectB,ObjectBTypeID,Relation,[Description],ClickCount,OP from CRM_CoObject where ObjectA=@mainObject and ObjectATypeID=@sourceObjectTypeId";
                // Nothing checks for existing copies, so running the copy twice for the same
                // target inserts the rows again. A row whose two sides are both the main object
                // with the source id matches both statements. It therefore yields two copies, each
                // changed on one side only.
                using (DbCommand dc = DbInstance.GetSqlStringCommand(copySql))
                {
                    // @mainObject serves both as the filter and as the value written into the
                    // copied side. The type ids are bound as given, without ReplaceSqlInjectChar.
                    DbInstance.AddInParameter(dc, "mainObject", DbType.String, CrmBizObjectTypeDBMap.ToDBString(mainObject));
                    DbInstance.AddInParameter(dc, "targetObjectTypeId", DbType.String, targetObjectTypeId);
                    DbInstance.AddInParameter(dc, "sourceObjectTypeId", DbType.String, sourceObjectTypeId);
                    DbInstance.ExecuteNonQuery(dc);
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
        /// 更新带附注的客体关系
        /// </summary>
        /// <param name="nDirection">关系方向</param>
        /// <param name="objectA">客体A</param>
        /// <param name="objectATypeId">客体AID</param>
        /// <param name="objectB">客体B</param>
        /// <param name="objectBTypeId">客体BId</param>
        /// <param name="nRelation">关系</param>
        /// <param name="description">附注</param>
        public void UpdateBatchCoObjectRelation(CoObjectDirection nDirection, CrmBizObjectType objectA, string objectATypeId,
                                                CrmBizObjectType objectB, string objectBTypeId, int nRelation = 0, string description = "")
        {
            try
            {
                // The same values as the insert path are bound, except op, and the names carry no
                // @ prefix. The code selects no row itself; spCRM_CoObjectEditRelation receives
                // the key columns and new values. The creator is again set to the current user.
                using (DbCommand dc = DbInstance.GetStoredProcCommand("spCRM_CoObjectEditRelation"))
                {
                    DbInstance.AddInParameter(dc, "intDirection", DbType.Int32, Convert.ToInt32(nDirection));
                    DbInstance.AddInParameter(dc, "chvCreatorTypeID", DbType.String, this.CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(dc, "chvObjectA", DbType.String, CrmBizObjectTypeDBMap.ToDBString(objectA));
                    DbInstance.AddInParameter(dc, "chvObjectATypeID", DbType.String, objectATypeId.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dc, "chvObjectB", DbType.String, CrmBizObjectTypeDBMap.ToDBString(objectB));
                    DbInstance.AddInParameter(dc, "chvObjectBTypeID", DbType.String, objectBTypeId.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dc, "intRelation", DbType.Int32, nRelation);
                    DbInstance.AddInParameter(dc, "chvDescription", DbType.String, description.ReplaceSqlInjectChar());
                    DbInstance.ExecuteNonQuery(dc);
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
        /// 批量删除关系附注
        /// </summary>
        /// <param name="id">附注表ID</param>
        /// <param name="nDirection">关系方向</param>
        public void DeleteBatchCoObjectRelationById(int id, CoObjectDirection nDirection)
        {
            try
            {
                // Only the row id and the direction reach spCRM_CoObjectDelRelation. Which rows
                // the direction affects is decided inside the procedure.
                using (DbCommand dc = DbInstance.GetStoredProcCommand("spCRM_CoObjectDelRelation"))
                {
                    DbInstance.AddInParameter(dc, "intID", DbType.Int32, id);
                    DbInstance.AddInParameter(dc, "intDirection", DbType.Int32, Convert.ToInt32(nDirection));
                    DbInstance.ExecuteNonQuery(dc);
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
        /// 删除单个客体关系
        /// </summary>
        /// <param name="objectA">客体A</param>
        /// <param name="objectATypeId">客体A类型ID</param>
        /// <param name="objectB">客体B</param>
        /// <param name="objectBTypeId">客体B类型ID</param>
        /// <param name="nDirection">删除方式</param>
        public void DeleteSingleCoObjectRelation(CrmBizObjectType objectA, string objectATypeId, CrmBizObjectType objectB, string objectBTypeId,
                                                 CoObjectDirection nDirection = CoObjectDirection.Both)
        {
            try
            {
                // delSql matches the pair as stored, with objectA in the ObjectA columns.
                // reversedDelSql swaps the columns, so it matches the same pair stored the other
                // way round. Both texts use the same four parameter names, which lets
                // ExecuteCoObjectDelete bind either one identically.
                string delSql = "delete from CRM_CoObject where (ObjectA=@objectA and ObjectB=@objectB and ObjectATypeID=@objectATypeId and ObjectBTypeID=@objectBTypeId)";
                string reversedDelSql = "delete from CRM_CoObject where (ObjectB=@objectA and ObjectA=@objectB and ObjectBTypeID=@objectATypeId and ObjectATypeID=@objectBTypeId)";
                // Ab runs only the forward delete, and Ba runs only the reversed one. For example,
                // take objectA of kind X with id 7 and objectB of kind Y with id 9. The forward
                // text removes rows (X,7,Y,9), and the reversed text removes rows (Y,9,X,7). A
                // direction value outside the three cases matches no branch and returns without
                // deleting anything.
                switch (nDirection)
                {
                    case CoObjectDirection.Ab:
                        ExecuteCoObjectDelete(delSql, objectA, objectATypeId, objectB, objectBTypeId);
                        break;
                    case CoObjectDirection.Ba:
                        ExecuteCoObjectDelete(reversedDelSql, objectA, objectATypeId, objectB, objectBTypeId);
                        break;
                    case CoObjectDirection.Both:
                        ExecuteCoObjectDelete(delSql, objectA, objectATypeId, objectB, objectBTypeId);
                        // Both runs the two deletes as separate commands. If the second one fails,
                        // the rows removed by the first stay removed.
                        ExecuteCoObjectDelete(reversedDelSql, objectA, objectATypeId, objectB, objectBTypeId);
                        break;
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
        /// 删除单个客体所有关系
        /// </summary>
        /// <param name="objectA">客体A</param>
        /// <param name="objectATypeId">客体A类型ID</param>
        /// <param name="objectB">客体B</param>
        /// <param name="nDirection">关系方向</param>
        public void DeleteBatchCoObjectRelation(CrmBizObjectType objectA, string objectATypeId, CrmBizObjectType objectB,
                                                 CoObjectDirection nDirection = CoObjectDirection.Both)
        {
            try
            {
                // This works like the single-pair delete but leaves out the B type id. Every
                // relation between this objectA instance and any instance of the objectB kind is
                // removed. For objectA X with id 7 and objectB kind Y, the forward text deletes
                // (X,7,Y,any), and the reversed text deletes (Y,any,X,7).
                string delSql = "delete  from CRM_CoObject where (ObjectA=@objectA and ObjectB=@objectB and ObjectATypeID=@objectATypeId)";
                string reversedDelSql = "delete  from CRM_CoObject where (ObjectB=@objectA and ObjectA=@objectB and ObjectBTypeID=@objectATypeId)";
                switch (nDirection)
                {
                    case CoObjectDirection.Ab:
                        // null fills the objectBTypeId slot. Neither text in this method refers to
                        // @objectBTypeId, so that value has no effect on which rows match.
                        ExecuteCoObjectDelete(delSql, objectA, objectATypeId, objectB, null);
                        break;
                    case CoObjectDirection.Ba:
                        ExecuteCoObjectDelete(reversedDelSql, objectA, objectATypeId, objectB, null);
                        break;
                    case CoObjectDirection.Both:
                        ExecuteCoObjectDelete(delSql, objectA, objectATypeId, objectB, null);
                        ExecuteCoObjectDelete(reversedDelSql, objectA, objectATypeId, objectB, null);
                        break;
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
        /// 执行带客体参数的删除语句
        /// </summary>
        /// <param name="sqlText">删除语句</param>
        /// <param name="objectA">客体A</param>
        /// <param name="objectATypeId">客体A类型ID</param>
        /// <param name="objectB">客体B</param>
        /// <param name="objectBTypeId">客体B类型ID</param>
        private void ExecuteCoObjectDelete(string sqlText, CrmBizObjectType objectA, string objectATypeId, CrmBizObjectType objectB, string objectBTypeId)
        {
            // All four named parameters are always bound, whichever ones the text uses, and both
            // object kinds are mapped with ToDBString. The type ids are bound as given. This
            // method has no handlers of its own, so failures propagate to the catch blocks of the
            // calling method.
            using (DbCommand dc = DbInstance.GetSqlStringCommand(sqlText))
            {
                DbInstance.AddInParameter(dc, "objectA", DbType.String, CrmBizObjectTypeDBMap.ToDBString(objectA));
                DbInstance.AddInParameter(dc, "objectATypeId", DbType.String, objectATypeId);
                DbInstance.AddInParameter(dc, "objectB", DbType.String, CrmBizObjectTypeDBMap.ToDBString(objectB));
                DbInstance.AddInParameter(dc, "objectBTypeId", DbType.String, objectBTypeId);
                DbInstance.ExecuteNonQuery(dc);
            }
        }

        /// <summary>
        /// 删除客体的批量关系(不支持OP方式)
        /// </summary>
        /// <param name="nDirection">关系方向</param>
        /// <param name="coObject">客体类型</param>
        /// <param name="coObjectTypeID">客体类型ID</param>
        public void DeleteBatchCoObjectRelation(CoObjectDirection nDirection, CrmBizObjectType coObject, String coObjectTypeID)
        {
            try
            {
                // This overload shares its name with the four-argument delete above and is told
                // apart by taking the direction first. It names a single object by kind and id and
                // leaves the choice of rows to spCRM_CoObjectBatchDelRelation.
                using (DbCommand dc = DbInstance.GetStoredProcCommand("spCRM_CoObjectBatchDelRelation"))
                {
                    DbInstance.AddInParameter(dc, "@chvObject", DbType.String
                                            , CrmBizObjectTypeDBMap.ToDBString(coObject));
                    DbInstance.AddInParameter(dc, "@chvObjectTypeID", DbType.String
                                            , coObjectTypeID.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dc, "@intDirection", DbType.Int32, Convert.ToInt32(nDirection));
                    DbInstance.ExecuteNonQuery(dc);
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
        /// 根据客体和类型查看附注列表
        /// </summary>
        /// <param name="coObjectA">查看附注的客体</param>
        /// <param name="coObjectATypeID">客体类型ID</param>
        /// <param name="coObjectB">附注数据类型</param>
        /// <param name="maxCount">显示数量(可选)</param>
        /// <returns>返回的附注数据表</returns>
        public DataTable SelectCoObjectListByObject(CrmBizObjectType coObjectA, string coObjectATypeID,
                            CrmBizObjectType coObjectB, int maxCount = 0)
        {
            try
            {
                // Side B is sent only as a kind, with no id. maxCount is passed through unchanged,
                // including the default 0, and spCRM_CoObjectListTop receives it as
                // intMaxRecorderCount. The current user goes in as chvEmployeeTypeID.
                using (DbCommand dc = DbInstance.GetStoredProcCommand("spCRM_CoObjectListTop"))
                {
                    DbInstance.AddInParameter(dc, "chvObjectA", DbType.String, CrmBizObjectTypeDBMap.ToDBString(coObjectA));
                    DbInstance.AddInParameter(dc, "chvObjectATypeID", DbType.String, coObjectATypeID.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dc, "chvObjectB", DbType.String, CrmBizObjectTypeDBMap.ToDBString(coObjectB));
                    DbInstance.AddInParameter(dc, "intMaxRecorderCount", DbType.Int32, maxCount);
                    DbInstance.AddInParameter(dc, "chvEmployeeTypeID", DbType.String, base.CurrentUserInfo.TypeID);
                    // Returning inside the using block disposes the command only after the table
                    // has been read. The DataTable is filled disconnected, so the caller can still
                    // use it afterwards.
                    return DbInstance.ExecuteDataSet(dc).Tables[0];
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
        /// 批量保存记录
        /// </summary>
        /// <param name="coObjectA">coObjectA类型</param>
        /// <param name="coObjectATypeID">coObjectA类型</param>
        /// <param name="coObjectB">关系对象B类型</param>
        /// <param name="coObjectBTypeIds">关系对象ids</param>
        public void BatchSaveCoObject(CrmBizObjectType coObjectA, string coObjectATypeID, CrmBizObjectType coObjectB, List<string> coObjectBTypeIds)
        {
            try
            {
                //构造数据xml
                StringBuilder sb = new StringBuilder();
                // All B ids are packed into one XML string instead of many parameters: a Root
                // element holding one Relation element per id, with the id in its ObjectBTypeID
                // attribute. For example, ids 3 and 8 give two Relation elements, and an empty
                // list gives an empty Root. Ids are written into the attribute as given, without
                // escaping, so they must not contain quotes, less-than signs or ampersands.
                sb.Append("<Root>");
                // A null list throws at the foreach, and the general handler wraps that exception
                // as a ProgramException.
                foreach (string coObjectBTypeID in coObjectBTypeIds)
                {
                    sb.AppendFormat("<Relation ObjectBTypeID=\"{0}\"/>", coObjectBTypeID);
                }
                sb.Append("</Root>");
                using (DbCommand dc = DbInstance.GetStoredProcCommand("spCRM_SetCoObject"))
                {
                    // Parameter names such as @CreateorTypeId must stay exactly as written,
                    // because they are matched against the declarations of spCRM_SetCoObject.
                    DbInstance.AddInParameter(dc, "@CreateorTypeId", DbType.String, base.CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(dc, "@ObjectA", DbType.String, CrmBizObjectTypeDBMap.ToDBString(coObjectA));
                    DbInstance.AddInParameter(dc, "@ObjectB", DbType.String, CrmBizObjectTypeDBMap.ToDBString(coObjectB));
                    DbInstance.AddInParameter(dc, "@ObjectATypeID", DbType.String, coObjectATypeID);
                    DbInstance.AddInParameter(dc, "@ObjectTypeIDXML", DbType.String, sb.ToString());
                    DbInstance.ExecuteNonQuery(dc);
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
        /// 查询关系附注列表
        /// </summary>
        /// <param name="objs">客体类型</param>
        /// <param name="flag">标志:0,关系附注下拉菜单;1:我的关注菜单</param>
        /// <param name="employee">employee</param>
        /// <returns>附注数据表</returns>
        public List<Dictionary<int, bool>> SelectCoObjectItems(CrmBizObjectType[] objs, int flag, String employee)
        {
            try
            {
                // One batch is built with an EXEC per object kind. The kind name from ToString,
                // not ToDBString, and the flag are written into the text; only the employee is
                // bound as a parameter. For two kinds X and Y with flag 1, the text holds two EXEC
                // calls passing 'X',1 and 'Y',1, each with @employee. An empty array yields empty
                // text.
                StringBuilder sbSql = new StringBuilder();
                foreach (CrmBizObjectType obj in objs)
                {
                    sbSql.AppendFormat("EXEC spCRM_GetObjectCoObject @employee,'{0}',{1};",
                        obj.ToString(), flag);
                }
                List<Dictionary<int, bool>> result = new List<Dictionary<int, bool>>();
                DataSet dsCoObject;
                using (DbCommand dc = DbInstance.GetSqlStringCommand(sbSql.ToString()))
                {
                    DbInstance.AddInParameter(dc, "employee", DbType.String, employee);
                    dsCoObject = DbInstance.ExecuteDataSet(dc);
                }
                // Each returned result set becomes one dictionary, in order, keyed by the integer
                // in the object column and holding the boolean in the checked column. The list
                // lines up with objs only while each EXEC returns exactly one result set. When a
                // key repeats within one table, the value from its first row is kept.
                foreach (DataTable dtCoObject in dsCoObject.Tables)
                {
                    Dictionary<int, bool> dic = new Dictionary<int, bool>();
                    foreach (DataRow item in dtCoObject.Rows)
                    {
                        int objectValue = Convert.ToInt32(item["object"]);
                        if (!dic.ContainsKey(objectValue))
                        {
                            dic.Add(objectValue, Convert.ToBoolean(item["checked"]));
                        }
                    }
                    result.Add(dic);
                }
                return result;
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
        /// 查询关联
        /// </summary>
        /// <param name="coid"></param>
        /// <returns></returns>
        public DataRow SelectCoObjectRelation(int coid)
        {
            try
            {
                // coid is an int, so the formatted text can contain only its digits and sign. The
                // method returns the first row, or null when no row has that ID. The returned row
                // still belongs to its DataTable.
                DataTable dt = DbInstance.ExecuteDataSet(CommandType.Text, string.Format("SELECT * FROM dbo.CRM_CoObject WHERE ID={0}", coid)).Tables[0];
                return dt.Rows.Count > 0 ? dt.Rows[0] : null;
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
        /// 更新关联的附注
        /// </summary>
        /// <param name="relation"></param>
        public void UpdateCoObjectRelationDescriptoin(CoObjectRelationInfo relation)
        {
            try
            {

                // Only Description changes, and the row is matched by ID. Other relation columns
                // and the creator stay as stored. An ID that matches nothing updates zero rows
                // without raising an error.
                string sqlText = @"UPDATE dbo.CRM_CoObject 
                                SET Description=@Description
                                WHERE ID=@ID";
                using (DbCommand dc = DbInstance.GetSqlStringCommand(sqlText))
                {
                    // The description is bound as given, without the ReplaceSqlInjectChar step
                    // used on the insert path. A null relation throws here and is wrapped by the
                    // general handler.
                    DbInstance.AddInParameter(dc, "@Description", DbType.String, relation.Description);
                    DbInstance.AddInParameter(dc, "@ID", DbType.Int32, relation.ID);
                    DbInstance.ExecuteNonQuery(dc);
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
        /// 删除客体表单
        /// </summary>
        /// <param name="coid"></param>
        public void DeleteCoForm(int coid)
        {
            try
            {
                // This deletes one form instance together with its data rows. When CRM_FormInfo
                // has a row with this id, its infoId becomes @FormID, its otblId becomes
                // @FormValueID, and the main table name is CRM_CustomTable followed by infoId.
                // These values are read before the info row is deleted, which is why the SELECT
                // comes first.
                string sqlText = @"IF EXISTS(SELECT 1 FROM dbo.CRM_FormInfo WHERE id=@CoID)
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
                // Table names cannot be bound as parameters, so the batch builds the DELETE text
                // itself and runs it through sp_executesql, binding only @FormValueID. Each table
                // is deleted from only when sysobjects lists it as a user table. For example,
                // infoId 15 and otblId 200 remove row ID 200 from CRM_CustomTable15 and the rows
                // with masterID 200 from CRM_CustomTableDetail15. If neither table exists, nothing
                // more runs. The batch opens no transaction, so a failing dynamic delete leaves
                // the info row already removed.
                using (DbCommand dc = DbInstance.GetSqlStringCommand(sqlText))
                {
                    DbInstance.AddInParameter(dc, "@CoID", DbType.Int32, coid);
                    DbInstance.ExecuteNonQuery(dc);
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
        /// 查询客体的关系菜单表
        /// </summary>
        /// <param name="obj">客体类型</param>
        /// <returns>返回的附注菜单表</returns>
        public DataTable SelectCoCreateMenus(CrmBizObjectType obj)
        {
            try
            {
                // The enum value itself is handed to AddInParameter as @Object, rather than its
                // ToString or ToDBString form used elsewhere, which leaves its conversion to the
                // ADO.NET parameter. @Flag is fixed at 0, and the first result set is returned.
                using (DbCommand dc = DbInstance.GetStoredProcCommand("spCRM_GetObjectCoObjectForOper"))
                {
                    DbInstance.AddInParameter(dc, "@EmployeeTypeID", DbType.String, base.CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(dc, "@Object", DbType.String, obj);
                    DbInstance.AddInParameter(dc, "@Flag", DbType.Int32, 0);
                    return DbInstance.ExecuteDataSet(dc).Tables[0];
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
        /// 增加记事
        /// </summary>
        /// <param name="coObject">客体</param>
        /// <param name="coObjectTypeID">客体类型ID</param>
        /// <param name="content">记事内容</param>
        /// <returns>返回新增记事的ID</returns>
        public int InsertNotePaper(CrmBizObjectType coObject, String coObjectTypeID, String content)
        {
            // id holds 0 only until the output parameter is read. Any failure leaves the method by
            // exception, so a failed insert never returns 0.
            int id = 0;
            try
            {
                using (DbCommand dc = DbInstance.GetStoredProcCommand("spCRM_PaperAddNote"))
                {
                    // Notes store the kind through ToString, not the ToDBString form used for
                    // relations. DeleteBatchNotePaperByObject matches on the same ToString form.
                    DbInstance.AddInParameter(dc, "szObject", DbType.String, coObject.ToString());
                    DbInstance.AddInParameter(dc, "szObjectTypeID", DbType.String, coObjectTypeID.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dc, "szCreatorTypeID", DbType.String, base.CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(dc, "szContent", DbType.String, content.ReplaceSqlInjectChar());
                    // ID is registered as an output parameter, and its value is available only
                    // after ExecuteNonQuery returns. If the procedure leaves it NULL,
                    // Convert.ToInt32 throws on DBNull and the caller receives a ProgramException.
                    DbInstance.AddOutParameter(dc, "ID", DbType.Int32, 0);
                    DbInstance.ExecuteNonQuery(dc);
                    id = Convert.ToInt32(DbInstance.GetParameterValue(dc, "ID"));
                }
                return id;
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
        /// 删除单个记事
        /// </summary>
        /// <param name="id">记事ID</param>
        public void DeleteSingleNotePaper(int id)
        {
            try
            {
                // The int id is concatenated into the text. An id with no matching row deletes
                // nothing and raises no error.
                string delSQL = "DELETE FROM CRM_Notepaper WHERE [ID] =" + id;
                DbInstance.ExecuteNonQuery(CommandType.Text, delSQL);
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
        /// 根据客体删除记事
        /// </summary>
        /// <param name="coObject">客体类型</param>
        /// <param name="coObjectTypeID">客体对象的ID</param>
        public void DeleteBatchNotePaperByObject(CrmBizObjectType coObject, String coObjectTypeID)
        {
            try
            {
                // Every note attached to this object is removed, whoever created it.
                string sqlText = @"DELETE FROM CRM_NotePaper WHERE [Object]=@coObject AND [ObjectTypeID]=@coObjectTypeID";
                using (DbCommand dc = DbInstance.GetSqlStringCommand(sqlText))
                {
                    DbInstance.AddInParameter(dc, "coObject", DbType.String, coObject.ToString());
                    DbInstance.AddInParameter(dc, "coObjectTypeID", DbType.String, coObjectTypeID);
                    DbInstance.ExecuteNonQuery(dc);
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
        /// 根据客体创建人删除数据
        /// </summary>
        /// <param name="creatorTypeId">创建人TypeID</param>
        public void DeleteBatchNotePaperByCreator(string creatorTypeId)
        {
            try
            {
                // Every note by this creator is removed, across all objects. The creator comes
                // from the argument, not from the current user.
                string sqlText = @"DELETE FROM CRM_NotePaper WHERE [CreatorTypeID]=@creatorTypeId";
                using (DbCommand dc = DbInstance.GetSqlStringCommand(sqlText))
                {
                    DbInstance.AddInParameter(dc, "creatorTypeId", DbType.String, creatorTypeId);
                    DbInstance.ExecuteNonQuery(dc);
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
        /// 是否已关注
        /// </summary>
        /// <param name="szCoObject">客体类型</param>
        /// <param name="coObjectTypeId">客体的TypeID</param>
        /// <returns>如果存在返回true,否则返回false</returns>
        public bool IsConcern(CrmBizObjectType szCoObject, string coObjectTypeId)
        {
            try
            {
                // The check is limited to the current user. Any matching row, even when there are
                // several, gives true.
                string sqlText = @"SELECT 1 FROM CRM_MyConcern WHERE CoObject=@szCoObject AND CoObjectTypeID=@coObjectTypeId AND CoEmployeeTypeID=@szEmployeeTypeID";
                using (DbCommand dc = DbInstance.GetSqlStringCommand(sqlText))
                {
                    DbInstance.AddInParameter(dc, "szCoObject", DbType.String, szCoObject.ToString());
                    DbInstance.AddInParameter(dc, "coObjectTypeId", DbType.String, coObjectTypeId.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dc, "szEmployeeTypeID", DbType.String, base.CurrentUserInfo.TypeID);
                    DataTable dtCoConcern = DbInstance.ExecuteDataSet(dc).Tables[0];
                    return dtCoConcern.Rows.Count > 0;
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
        /// 插入到我的关注中
        /// </summary>
        /// <param name="szCoObject">客体类型</param>
        /// <param name="coObjectTypeId">客体类型ID</param>
        public void InsertConcern(CrmBizObjectType szCoObject, string coObjectTypeId)
        {
            try
            {
                // No existence check is made here. Callers that want one row per user and object
                // call IsConcern first; otherwise a repeated call adds another row unless the
                // table itself refuses it.
                string sqlText = @"INSERT INTO CRM_MyConcern (CoObject,CoObjectTypeID,CoEmployeeTypeID) VALUES (@szCoObject,@coObjectTypeId,@szEmployeeTypeID)";
                using (DbCommand dc = DbInstance.GetSqlStringCommand(sqlText))
                {
                    DbInstance.AddInParameter(dc, "szCoObject", DbType.String, szCoObject.ToString());
                    DbInstance.AddInParameter(dc, "coObjectTypeId", DbType.String, coObjectTypeId.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dc, "szEmployeeTypeID", DbType.String, base.CurrentUserInfo.TypeID);
                    DbInstance.ExecuteNonQuery(dc);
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
        /// 从我的关注中删除
        /// </summary>
        /// <param name="szCoObject">客体类型</param>
        /// <param name="coObjectTypeId">客体类型ID</param>
        public void DeleteConcern(CrmBizObjectType szCoObject, string coObjectTypeId)
        {
            try
            {
                // Every matching row of the current user is removed, so repeated inserts of the
                // same concern disappear together. Other users' concerns on the same object stay.
                string sqlText = @"DELETE FROM  CRM_MyConcern WHERE CoObject=@szCoObject AND CoObjectTypeID=@coObjectTypeId AND CoEmployeeTypeID=@szEmployeeTypeID";
                using (DbCommand dc = DbInstance.GetSqlStringCommand(sqlText))
                {
                    DbInstance.AddInParameter(dc, "szCoObject", DbType.String, szCoObject.ToString());
                    DbInstance.AddInParameter(dc, "coObjectTypeId", DbType.String, coObjectTypeId.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dc, "szEmployeeTypeID", DbType.String, base.CurrentUserInfo.TypeID);
                    DbInstance.ExecuteNonQuery(dc);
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
        /// 根据条件查询我的关注列表
        /// </summary>
        /// <param name="creatorTypeID">员工类型ID</param>
        /// <param name="pageIndex">页索引，从第1页开始</param>
        /// <param name="totalCount">总记录数</param>
        /// <returns>返回客体关注表</returns>
        public DataTable SelectConcernList(string creatorTypeID, int pageIndex, out int totalCount)
        {
            try
            {
                using (DbCommand dc = DbInstance.GetStoredProcCommand("spCRM_MyConcern"))
                {
                    DbInstance.AddInParameter(dc, "chvEmployeeTypeID", DbType.String, creatorTypeID);
                    DbInstance.AddInParameter(dc, "pageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddOutParameter(dc, "totalCount", DbType.Int32, 0);
                    DataTable dt = DbInstance.ExecuteDataSet(dc).Tables[0];
                    // The output value is fetched only after ExecuteDataSet has read the result
                    // set. The direct (int) cast needs a boxed int, so a NULL from the procedure
                    // makes it throw and the call ends in a ProgramException.
                    totalCount = (int)DbInstance.GetParameterValue(dc, "totalCount");
                    return dt;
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
        /// 根据条件查询我的收藏列表
        /// </summary>
        /// <param name="favoriteType">对象类型</param>
        /// <param name="employeeTypeID">员工类型ID</param>
        /// <param name="pageIndex">页索引，从第1页开始</param>
        /// <param name="totalCount">总记录数</param>
        /// <param name="keyWords">查询关键字</param>
        /// <returns>返回客体收藏表</returns>
        public DataTable SelectFavoriteList(FavoriteType favoriteType, string employeeTypeID, int pageIndex, out int totalCount, string keyWords)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // A filter fragment is built from the keywords. Single quotes are doubled, and the
                // text is split on spaces with empty entries dropped. Each keyword adds one OR
                // group, and groups are joined with or from the second keyword on. For example,
                // Custom with 'ab cd' gives Name or SerialNumber like '%ab%', then or, then the
                // same test for cd. A percent sign or underscore inside a keyword still acts as a
                // LIKE wildcard.
                if (!string.IsNullOrWhiteSpace(keyWords))
                {
                    string[] strRuKeyWord = keyWords.Replace("'", "''").Split(new Char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string keyWord in strRuKeyWord)
                    {
                        if (!string.IsNullOrWhiteSpace(sb.ToString()))
                        {
                            sb.Append(" or ");
                        }
                        // Custom, Colead and Lead search b.Name and b.SerialNumber. Task searches
                        // b.Subject and b.Description, and Project searches b.Name and c.Name. The
                        // aliases b and c refer to the query in which spCRM_FavoriteList places
                        // this fragment. Any other type adds 1=1, so each of its keyword groups is
                        // always true.
                        switch (favoriteType)
                        {
                            case FavoriteType.Custom:
                                sb.AppendFormat(" b.[Name] like '%{0}%' or b.[SerialNumber] like '%{0}%' ", keyWord);
                                break;
                            case FavoriteType.Colead:
                                sb.AppendFormat(" b.[Name] like '%{0}%' or b.[SerialNumber] like '%{0}%' ", keyWord);
                                break;
                            case FavoriteType.Lead:
                                sb.AppendFormat(" b.[Name] like '%{0}%' or b.[SerialNumber] like '%{0}%' ", keyWord);
                                break;
                            case FavoriteType.Task:
                                sb.AppendFormat(" b.[Subject] like '%{0}%' or b.[Description] like '%{0}%' ", keyWord);
                                break;
                            case FavoriteType.Project:
                                sb.AppendFormat(" b.[Name] like '%{0}%' or c.[Name] like '%{0}%'", keyWord);
                                break;
                            default:
                                sb.Append(" 1=1 ");
                                break;
                        }
                    }
                }
                // With no usable keywords the fragment is 1=1, so the procedure always receives a
                // non-empty condition.
                if (string.IsNullOrWhiteSpace(sb.ToString()))
                {
                    sb.Append(" 1=1 ");
                }
                using (DbCommand dc = DbInstance.GetStoredProcCommand("spCRM_FavoriteList"))
                {
                    DbInstance.AddInParameter(dc, "keyWordsSearch", DbType.String, sb.ToString());
                    DbInstance.AddInParameter(dc, "pageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(dc, "objectType", DbType.String, favoriteType.ToString());
                    DbInstance.AddInParameter(dc, "employeeTypeID", DbType.String, employeeTypeID);
                    DataTable dt = DbInstance.ExecuteDataSet(dc).Tables[0];
                    // The total is taken from the TotalCount column of the first row rather than
                    // from an output parameter. An empty page, such as a pageIndex past the last
                    // page, reports 0.
                    totalCount = dt.Rows.Count == 0 ? 0 : int.Parse(dt.Rows[0]["TotalCount"].ToString());
                    return dt;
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
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据客体查询收藏ID
        /// </summary>
        /// <param name="favoriteType">客体类型</param>
        /// <param name="coObjectTypeID">客体ID</param>
        /// <returns>返回查询到的记录，如果没有查询到返回string.Empty</returns>
        public string SelectFavoriteIsExists(FavoriteType favoriteType, String coObjectTypeID)
        {
            try
            {
                // This looks up the current user's favorite by FavoriteType name and object id. It
                // returns the ID of the first row as a string, or string.Empty when there is none,
                // so callers test for an empty string rather than null.
                string sqlText = @"SELECT ID FROM CRM_Favorite WHERE Object = @CoObject AND ObjectTypeID=@ObjectTypeID AND CreatorTypeID = @CreatorTypeID";
                using (DbCommand dc = DbInstance.GetSqlStringCommand(sqlText))
                {
                    DbInstance.AddInParameter(dc, "@CoObject", DbType.String, favoriteType.ToString());
                    DbInstance.AddInParameter(dc, "@ObjectTypeID", DbType.String, coObjectTypeID);
                    DbInstance.AddInParameter(dc, "@CreatorTypeID", DbType.String, base.CurrentUserInfo.TypeID);
                    DataTable dt = DbInstance.ExecuteDataSet(dc).Tables[0];
                    return dt != null && dt.Rows.Count > 0 ? dt.Rows[0]["ID"].ToString() : string.Empty;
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
        /// 插入到我的收藏中
        /// </summary>
        /// <param name="favoriteType">客体类型</param>
        /// <param name="coObjectTypeID">客体类型ID</param>
        /// <returns>返回插入的新增id</returns>
        public int InsertFavorite(FavoriteType favoriteType, string coObjectTypeID)
        {
            try
            {
                // The insert and the identity read run in one batch on one command. ClickCount
                // starts at 0, and no duplicate check is made; SelectFavoriteIsExists is the
                // separate lookup for that.
                string sqlText = @"INSERT INTO CRM_Favorite (Object,ObjectTypeID,CreatorTypeID,ClickCount) VALUES (@coObject,@coObjectTypeID,@creatorTypeId,0)
                                SELECT @ID = @@IDENTITY ";
                using (DbCommand dc = DbInstance.GetSqlStringCommand(sqlText))
                {
                    DbInstance.AddInParameter(dc, "@coObject", DbType.String, favoriteType.ToString());
                    DbInstance.AddInParameter(dc, "@coObjectTypeID", DbType.String, coObjectTypeID);
                    DbInstance.AddInParameter(dc, "@creatorTypeId", DbType.String, base.CurrentUserInfo.TypeID);
                    DbInstance.AddOutParameter(dc, "@ID", DbType.Int32, 14);
                    DbInstance.ExecuteNonQuery(dc);
                    // The output value exists only after ExecuteNonQuery has run, and
                    // Convert.ToInt32 turns it into the returned id.
                    return Convert.ToInt32(DbInstance.GetParameterValue(dc, "@ID"));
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
        /// 从我的收藏中删除
        /// </summary>
        /// <param name="id">收藏表id</param>
        public void DeleteFavorite(string id)
        {
            try
            {
                // The method accepts a comma-separated id list. Empty pieces are dropped, and each
                // remaining piece is trimmed and parsed with int.Parse, so only integers reach the
                // SQL. For example, '3, 5,,8' becomes 3,5,8 and deletes those three rows. A
                // non-numeric piece throws FormatException before any SQL runs, and the general
                // handler wraps it.
                string idList = string.Join(",", id.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => int.Parse(s.Trim())));
                // Input with no pieces, such as an empty string, leaves idList empty. SQL Server
                // rejects the resulting in() as a syntax error, which reaches the caller as a
                // ProgramException.
                string sqlStr = @"delete from CRM_Favorite where id in(" + idList + ")";
                using (DbCommand dc = DbInstance.GetSqlStringCommand(sqlStr))
                {
                    DbInstance.ExecuteNonQuery(dc);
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
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除单个收藏
        /// </summary>
        /// <param name="id">收藏ID</param>
        public void DeleteSingleFavoriteById(int id)
        {
            try
            {
                // The int is concatenated into the text, as in DeleteSingleNotePaper. A missing id
                // deletes nothing and raises no error.
                string delSQL = "DELETE FROM CRM_Favorite WHERE [ID] = " + id;
                DbInstance.ExecuteNonQuery(CommandType.Text, delSQL);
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
        /// 根据创建人删除收藏
        /// </summary>
        /// <param name="creatorTypeId">创建人TypeID</param>
        public void DeleteBatchFavoriteByCreator(string creatorTypeId)
        {
            try
            {
                // All of this creator's favorites are removed, of every type. The creator is taken
                // from the argument.
                string sqlText = @"DELETE FROM CRM_Favorite WHERE [CreatorTypeID]=@creatorTypeId";
                using (DbCommand dc = DbInstance.GetSqlStringCommand(sqlText))
                {
                    DbInstance.AddInParameter(dc, "creatorTypeId", DbType.String, creatorTypeId);
                    DbInstance.ExecuteNonQuery(dc);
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
        /// 根据客体批量删除收藏
        /// </summary>
        /// <param name="coObject">客体类型</param>
        /// <param name="coObjectTypeID">客体ID</param>
        public void DeleteBatchFavoriteByObject(CrmBizObjectType coObject, string coObjectTypeID)
        {
            try
            {
                // Rows are matched on CrmBizObjectType's name, while InsertFavorite and
                // SelectFavoriteIsExists store and match FavoriteType's name. A favorite is
                // removed here only when the two enum members have the same name.
                string sqlText = @"DELETE FROM CRM_Favorite WHERE [Object]=@coObject AND [ObjectTypeID]=@coObjectTypeID";
                using (DbCommand dc = DbInstance.GetSqlStringCommand(sqlText))
                {
                    DbInstance.AddInParameter(dc, "coObject", DbType.String, coObject.ToString());
                    DbInstance.AddInParameter(dc, "coObjectTypeID", DbType.String, coObjectTypeID);
                    DbInstance.ExecuteNonQuery(dc);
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
