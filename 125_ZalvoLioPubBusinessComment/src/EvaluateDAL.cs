/*
 * Reads and writes employee evaluations (praise or poor) of CRM objects in the CRM_CoEvaluate
 * table, using inline SQL run through the inherited DbInstance. InsertEvaluate toggles one
 * employee's evaluation, keeps the SignIn or Bbs counters in step, and returns fresh praise totals
 * through output parameters. The three Select methods only read. Each method turns the object type
 * and evaluation type into DB strings through the map classes and passes IDs as parameters. Any
 * failure other than CrmCustomException is logged and rethrown as a ProgramException.
 */
using ZalvoLio.BaseClass;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;
using System;
using System.Data;
using System.Data.Common;

namespace ZalvoLio.PubBusiness.Comment
{
    /// <summary>
    /// CRM评价DAL
    /// </summary>
    public class EvaluateDAL: CrmDalBase
    {
        /// <summary>
        /// 执行评价
        /// </summary>
        public void InsertEvaluate(EvaluateInfo o)
        {
            // The try also covers the enum conversions, so a null CoObject or EvaluateType, whose
            // .Value throws InvalidOperationException, comes out as a ProgramException.
            try
            {
                // The batch toggles: if this creator already left this evaluation type on this
                // object, the row is deleted and the counter drops by one; otherwise a row is
                // inserted and the counter rises. The counter branch checks only @CoObject, so for
                // SignIn and Bbs it moves for whichever evaluation type is passed, and other
                // object types touch no counter. The name list uses an inner join, so praise rows
                // with no employee row are counted but not named. Ordered newest first, ',B,A'
                // becomes 'B,A' once STUFF drops the leading comma.
                string sql = @"
                    IF EXISTS(SELECT 1 FROM dbo.CRM_CoEvaluate WHERE CoObject=@CoObject AND CoObjectTypeID=@CoObjectTypeID AND CreateTypeID=@CreateTypeID AND Evaluate=@EvaluateType)
                    BEGIN
                        DELETE dbo.CRM_CoEvaluate WHERE CoObject=@CoObject AND CoObjectTypeID=@CoObjectTypeID AND CreateTypeID=@CreateTypeID AND Evaluate=@EvaluateType
                        
                        IF @CoObject='SignIn'
                            UPDATE dbo.CRM_SignIn SET SupportAmount=SupportAmount-1 WHERE ID=@CoObjectTypeID
                        ELSE IF @CoObject='Bbs'
                            UPDATE dbo.CRM_BBS SET PraiseNumber=PraiseNumber-1 WHERE TypeID=@CoObjectTypeID
                    END
                    ELSE
                    BEGIN
	                    INSERT INTO dbo.CRM_CoEvaluate
	                            ( CoObject ,
	                                CoObjectTypeID ,
	                                Evaluate ,
	                                CreateTypeID ,
	                                CreateDate
	                            )
	                    VALUES  ( @CoObject , 
	                                @CoObjectTypeID , 
	                                @EvaluateType , 
	                                @CreateTypeID ,
	                                GETDATE() 
	                            )
                        
                        IF @CoObject='SignIn'
                            UPDATE dbo.CRM_SignIn SET SupportAmount=SupportAmount+1 WHERE ID=@CoObjectTypeID
                         ELSE IF @CoObject='Bbs'
                            UPDATE dbo.CRM_BBS SET PraiseNumber= ISNULL(PraiseNumber,0)+1 WHERE TypeID=@CoObjectTypeID
                    END

                    SELECT  @PraiseEvaluateCount = COUNT(ID) FROM dbo.CRM_CoEvaluate WHERE Evaluate='Praise' AND CoObject=@CoObject AND CoObjectTypeID=@CoObjectTypeID
                    
                    SET @praiseEmName = ''
                    SELECT @praiseEmName = @praiseEmName +',' + b.Name FROM dbo.CRM_CoEvaluate AS a INNER JOIN dbo.CRM_Employee AS b ON a.CreateTypeID = b.TypeID WHERE Evaluate='Praise' AND a.CoObject=@CoObject AND a.CoObjectTypeID=@CoObjectTypeID ORDER BY a.CreateDate desc
                    SET @praiseEmName =   STUFF(@praiseEmName, 1, 1, '')

                    --先不要查询，这个功能没有使用
                    --SELECT  @PoorEvaluateCount = COUNT(ID) FROM dbo.CRM_CoEvaluate WHERE Evaluate='Poor' AND CoObject=@CoObject AND CoObjectTypeID=@CoObjectTypeID 
                    SET @PoorEvaluateCount = 0
                ";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@CoObjectTypeID", System.Data.DbType.String, o.CoObjectTypeID);
                    DbInstance.AddInParameter(cmd, "@CreateTypeID", System.Data.DbType.String, o.CreateTypeID);
                    // The batch compares @CoObject with the literals 'SignIn' and 'Bbs', so the
                    // counters move only when the map yields exactly those strings.
                    DbInstance.AddInParameter(cmd, "CoObject", DbType.String, CrmBizObjectTypeDBMap.ToDBString(o.CoObject.Value));
                    DbInstance.AddInParameter(cmd, "EvaluateType", DbType.String, EvaluateTypeDBMap.ToDBString(o.EvaluateType.Value));
                    // The results come back through three output parameters, not a result set,
                    // which is why the command runs with ExecuteNonQuery.
                    DbInstance.AddOutParameter(cmd, "@PraiseEvaluateCount", DbType.Int32, 4);
                    DbInstance.AddOutParameter(cmd, "@praiseEmName", DbType.String, 8000);
                    DbInstance.AddOutParameter(cmd, "@PoorEvaluateCount", DbType.Int32, 4);
                    DbInstance.ExecuteNonQuery(cmd);
                    // The count covers every creator's Praise rows for the object and is read
                    // after the toggle, so it already reflects this call.
                    o.PraiseEvaluateCount = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@PraiseEvaluateCount"));
                    // With no praise rows, STUFF on the empty string yields NULL, and DBNull's
                    // ToString gives an empty string, so PraiseEvaluateName is '' rather than
                    // null.
                    o.PraiseEvaluateName = DbInstance.GetParameterValue(cmd, "@praiseEmName").ToString();
                    // The batch fixes this output at 0, so PoorEvaluateCount is 0 after every
                    // call, whatever Poor rows exist.
                    o.PoorEvaluateCount = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@PoorEvaluateCount"));
                }
            }
            catch (CrmCustomException e)
            {
                // Custom CRM exceptions pass through unchanged and unlogged; anything else is
                // logged and rewrapped below with code -1 and no inner exception.
                throw e;
            }
            catch (Exception error)
            {
                Logger.Write(error);
                throw new ProgramException(error.Message, null, -1);
            }
        }
        /// <summary>
        /// 根据登录编号、对象类型、对象编号查询出员工对对象的评价情况
        /// </summary>
        public void SelectEmployeeEvaluate(CrmBizObjectType bizType, string objTypeId, string emTypeId, out bool praise, out bool poor)
        {
            try
            {
                // The object-type string is formatted into both EXISTS checks, while the object
                // and employee IDs stay parameters. Each check sets its output independently, so
                // one employee can show both praise and poor at once.
                string sql = string.Format(
                                                @"   IF EXISTS(SELECT 1 FROM dbo.CRM_CoEvaluate WHERE CoObject='{0}' AND CoObjectTypeID=@objTypeId AND CreateTypeID=@emTypeId AND Evaluate='Praise')
                                                BEGIN
	                                                SET @ResultPraise = 1--已评价(好评)
                                                END
                                                ELSE
                                                BEGIN	
	                                                 SET @ResultPraise = 0 --未评价(好评)
                                                END
                                                
                                                IF EXISTS(SELECT 1 FROM dbo.CRM_CoEvaluate WHERE CoObject='{0}' AND CoObjectTypeID=@objTypeId AND CreateTypeID=@emTypeId AND Evaluate='Poor')
                                                BEGIN
	                                                SET @ResultPoor = 1--已评价(差评)
                                                END
                                                ELSE
                                                BEGIN	
	                                                 SET @ResultPoor = 0 --未评价(差评)
                                                END
                                                ", CrmBizObjectTypeDBMap.ToDBString(bizType));
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@objTypeId", System.Data.DbType.String, objTypeId);
                    DbInstance.AddInParameter(cmd, "@emTypeId", System.Data.DbType.String, emTypeId);
                    DbInstance.AddOutParameter(cmd, "@ResultPraise", DbType.Int32, 4);
                    DbInstance.AddOutParameter(cmd, "@ResultPoor", DbType.Int32, 4);
                    DbInstance.ExecuteNonQuery(cmd);
                    // One of the IF branches always assigns each output, so Convert sees 1 or 0,
                    // and any value other than 1 maps to false below.
                    int tmpPraise = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@ResultPraise"));
                    int tmpPoor = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@ResultPoor"));
                    if (tmpPraise == 1)
                    {
                        praise = true;
                    }
                    else
                    {
                        praise = false;
                    }
                    if (tmpPoor == 1)
                    {
                        poor = true;
                    }
                    else
                    {
                        poor = false;
                    }
                }
            }
            catch (CrmCustomException e)
            {
                // The exception mapping is the same as in InsertEvaluate.
                throw e;
            }
            catch (Exception error)
            {
                Logger.Write(error);
                throw new ProgramException(error.Message, null, -1);
            }
        }
        /// <summary>
        /// 根据对象类型，对象编号得出对象的好评差评一共有多少
        /// </summary>
        public void SelectEvaluateCount(CrmBizObjectType bizType, string objTypeId, out int praise, out int poor)
        {
            try
            {
                // Two statements return two result sets of one row each, since COUNT without GROUP
                // BY yields a row, with value 0, even when nothing matches.
                string sql = string.Format(
                                            @"SELECT  COUNT(ID) as ResultPraiseCount FROM dbo.CRM_CoEvaluate WHERE CoObject='{0}' AND CoObjectTypeID=@objTypeId AND Evaluate='Praise';
                                             SELECT  COUNT(ID) as ResultPoorCount FROM dbo.CRM_CoEvaluate WHERE CoObject='{0}' AND CoObjectTypeID=@objTypeId AND Evaluate='Poor';", CrmBizObjectTypeDBMap.ToDBString(bizType));
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@objTypeId", System.Data.DbType.String, objTypeId);
                    DataSet ds = DbInstance.ExecuteDataSet(cmd);
                    // Exactly two tables are expected; any other shape, or a null DataSet, reports
                    // 0 for both counts instead of throwing.
                    if (ds != null && ds.Tables.Count == 2)
                    {
                        // Each count goes through ToString before Convert.ToInt32; for example, 3
                        // praise rows for the object give praise = 3.
                        praise = Convert.ToInt32(ds.Tables[0].Rows[0]["ResultPraiseCount"].ToString());
                        poor = Convert.ToInt32(ds.Tables[1].Rows[0]["ResultPoorCount"].ToString());
                    }
                    else
                    {
                        praise = 0;
                        poor = 0;
                    }
                }
            }
            catch (CrmCustomException e)
            {
                throw e;
            }
            catch (Exception error)
            {
                Logger.Write(error);
                throw new ProgramException(error.Message, null, -1);
            }
        }
        /// <summary>
        /// 获取评论内容
        /// </summary>
        public DataTable SelectEvaluateView(CrmBizObjectType bizType, EvaluateType evType, string objTypeId)
        {
            try
            {
                // Both enum strings are formatted into the text, and only the object ID is a
                // parameter. The LEFT JOIN keeps evaluations whose creator has no CRM_Employee
                // row, leaving CreateName null. There is no ORDER BY, so rows come back in
                // whatever order the database returns.
                string sql = string.Format("SELECT a.*,b.Name AS CreateName FROM CRM_CoEvaluate AS a LEFT JOIN dbo.CRM_Employee AS b ON a.CreateTypeID = b.TypeID WHERE a.CoObject='{0}' AND a.CoObjectTypeID=@objTypeId AND a.Evaluate='{1}';", CrmBizObjectTypeDBMap.ToDBString(bizType), EvaluateTypeDBMap.ToDBString(evType));
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@objTypeId", System.Data.DbType.String, objTypeId);
                    // Only the first table of the DataSet is returned, and its rows include every
                    // CRM_CoEvaluate column plus CreateName.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException e)
            {
                throw e;
            }
            catch (Exception error)
            {
                Logger.Write(error);
                throw new ProgramException(error.Message, null, -1);
            }
        }
    }
}
