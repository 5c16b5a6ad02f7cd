/*
 * Data-access layer for PK records: builds parameterized SQL text, runs it through DbInstance from
 * CrmDalBase, and returns either nothing or the first table of the result. A PK is a CRM_PK header
 * row tied to an owning object by CoObject and CoObjectTypeID. Its CRM_PKCoEmployee detail rows
 * are joined on typeId = pktypeId, and both reads and the update filter through that join. Each
 * method uses the same catch chain as the business layer, except that a DbException is logged
 * under DATA_ACCESS_ERROR before being wrapped in ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.Common;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.PKManage
{
    public class PKManagerDAL : ZalvoLio.Common.CrmDalBase
    {
        

        #region "add"
        /// <summary>
        /// Builds one T-SQL batch that creates the header and every detail row, so all of them
        /// reach the server in a single ExecuteNonQuery call.
        /// </summary>
        public void insert(List<PKDetailInfo> lst, CrmBizObjectType coType, string CoTypeID, DateTime pkEndDate)
        {
            StringBuilder sb = new StringBuilder();
            
            try
            {
                // typeId starts as an empty string because its real value depends on the identity
                // just generated; the update below fills it in.
                sb.Append(" insert into CRM_PK(typeId,endTime,coObject,coobjectTypeID)  values('',@endtime,@coObject,@CoobjectTypeID)\r\n");
                sb.Append(" declare @pkId int \r\n");
                sb.Append(" declare @chvTypeID varchar(30)  \r\n");
                sb.Append(" declare @chvTempTypeID varchar(30)  \r\n");
                // @@identity is read right after the header insert, so @pkId holds the id of that
                // new header row.
                sb.Append(" select @pkId= @@identity \r\n");
                // STR pads the number to ten characters with leading spaces, and REPLACE turns
                // those spaces into zeros: id 42 becomes '0000000042'.
                sb.Append(" SELECT @chvTempTypeID = REPLACE(str(@pkId),CHAR(32),'0') \r\n");
                sb.Append(" update CRM_PK set TypeID=@chvTempTypeID where id=@pkId \r\n");
                // The detail inserts use @chvTypeID, so every detail row gets the same padded key
                // as its header.
                sb.Append(" SELECT @chvTypeID = @chvTempTypeID	\r\n");
                int i = 0;
                foreach (PKDetailInfo item in lst)
                {
                    // Each placeholder takes the item's index as a suffix (@employeeTypeID0,
                    // @TargetNum0, ...) so every row has its own parameters; CompleteNum starts at
                    // 0 and lastrecordTime at the server clock.
                    sb.AppendFormat(" insert into CRM_PKCoEmployee(pktypeId,employeeTypeID,TargetNum,CompleteNum,EditUser,lastrecordTime) values(@chvTypeID,@employeeTypeID{0},@TargetNum{0},0,@EditUser{0},getdate()) \r\n", i.ToString());
                    i++;
                }

                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(sb.ToString()))
                {
                    DbInstance.AddInParameter(dbCmd, "@coObject", DbType.String, coType);
                    DbInstance.AddInParameter(dbCmd, "@CoobjectTypeID", DbType.String, CoTypeID);
                    DbInstance.AddInParameter(dbCmd, "@endtime", DbType.DateTime, pkEndDate);
                    // The counter is reset so this loop produces the same suffixes, in the same
                    // order, as the SQL text loop. Both loops must walk lst the same way, or
                    // placeholders would be left without values.
                    i = 0;
                    foreach (PKDetailInfo item in lst)
                    {
                        DbInstance.AddInParameter(dbCmd, "@employeeTypeID" + i.ToString(), DbType.String, item.EmployeeTypeID);
                        DbInstance.AddInParameter(dbCmd, "@TargetNum" + i.ToString(), DbType.Decimal, item.TargetNum);
                        DbInstance.AddInParameter(dbCmd, "@EditUser" + i.ToString(), DbType.String, item.EditUserTypeId);
                        i++;
                    }
                    // With an empty lst, only the header is inserted and given its padded typeId.
                    DbInstance.ExecuteNonQuery(dbCmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                // A DbException is logged as a data-access error; any other non-custom exception
                // falls through to the generic branch below.
                throw new ProgramException(dbEx.Message);
            }
            catch (System.Exception ee)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ee));
                throw new ProgramException(ee.Message);
            }
        }
        #endregion

        #region "select"
        public DataTable SelectPKDetail(string coTypeId, CrmBizObjectType coType)
        {
            try
            {
                // per is the completion ratio completeNum/targetNum, set to 0 when targetNum is 0
                // to avoid division by zero; for example, 30 of 40 gives 0.75. The derived table
                // lets the outer query sort by that alias, highest first. crm_employee is joined
                // twice: once for the employee's name and once for the name of the last editor.
                string sql = @"select * from ( select a.typeId,EndTime,CoObject,CoObjectTypeId,b.*,c.Name as EmployeeName ,d.name as EditUserName ,case when targetNum= 0 then 0 else completeNum/targetNum end as per from crm_pk a
                             left join crm_pkcoemployee b on  a.typeId = b.pktypeId 
                             left join crm_employee c on b.employeeTypeId = c.typeId
                             left join crm_employee d on b.editUser = d.typeId  where CoObjectTypeID =@CoobjectTypeID and CoObject=@coObject ) as tb order by per desc";

                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCmd, "@coObject", DbType.String, coType);
                    DbInstance.AddInParameter(dbCmd, "@CoobjectTypeID", DbType.String, coTypeId);
                    // Only the first table of the returned data set is passed back.
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (System.Exception ee)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ee));
                throw new ProgramException(ee.Message);
            }
        }

        public DataTable SelectPKDetailItem(string coTypeId, CrmBizObjectType coType, string pkTypeID, string employeeTypeID)
        {
            try
            {
                // Uses the same joins as SelectPKDetail but is narrowed to one PK and one
                // employee, with no ratio or ordering. Both a.* and b.* are returned, so header
                // and detail columns arrive in one row.
                string sql = @" select a.*,b.*,c.Name as EmployeeName ,d.name as EditUserName  from crm_pk a
                             left join crm_pkcoemployee b on  a.typeId = b.pktypeId 
                             left join crm_employee c on b.employeeTypeId = c.typeId
                             left join crm_employee d on b.editUser = d.typeId  where CoObjectTypeID =@CoobjectTypeID and CoObject=@coObject and b.pktypeId=@PKTypeID and b.employeeTypeId=@EmployeeTypeID
                               ";

                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCmd, "@coObject", DbType.String, coType);
                    DbInstance.AddInParameter(dbCmd, "@CoobjectTypeID", DbType.String, coTypeId);
                    DbInstance.AddInParameter(dbCmd, "@PKTypeID", DbType.String, pkTypeID);
                    DbInstance.AddInParameter(dbCmd, "@EmployeeTypeID", DbType.String, employeeTypeID);
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (System.Exception ee)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ee));
                throw new ProgramException(ee.Message);
            }
        }
        #endregion

        #region "update"
        public void UpdateCompleteNum(string coTypeId, CrmBizObjectType coType, string pkTypeID, string employeeTypeID,decimal completeNum)
        {
            try
            {
                // Sets completeNum to the given value rather than adding to it, and stamps
                // lastrecordTime. The conditions on b's columns limit the change to that
                // employee's detail row in that PK, and only when the header matches the owning
                // object.
                string sql = @"update b set completeNum =@Num,lastrecordTime=getdate()  from crm_pk a
                             left join crm_pkcoemployee b on  a.typeId = b.pktypeId 
                              where CoObjectTypeID =@CoobjectTypeID and CoObject=@coObject and b.pktypeId=@PKTypeID and b.employeeTypeId=@EmployeeTypeID";

                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCmd, "@coObject", DbType.String, coType);
                    DbInstance.AddInParameter(dbCmd, "@CoobjectTypeID", DbType.String, coTypeId);
                    DbInstance.AddInParameter(dbCmd, "@PKTypeID", DbType.String, pkTypeID);
                    DbInstance.AddInParameter(dbCmd, "@EmployeeTypeID", DbType.String, employeeTypeID);
                    DbInstance.AddInParameter(dbCmd, "@Num", DbType.Decimal, completeNum);
                    // If nothing matches, no row changes and no error is raised.
                    DbInstance.ExecuteNonQuery(dbCmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (System.Exception ee)
            {
                this.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ee));
                throw new ProgramException(ee.Message);
            }
        }
	    #endregion
    }
}
