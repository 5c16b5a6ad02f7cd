using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using ZalvoLio.Model;
using ZalvoLio.Frame.Db;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;

namespace ZalvoLio.DAL
{
    public class MessageManagerDAL : CrmDalBase
    {
        #region 实时通讯

        public DataTable SelectUserList(
            bool isOnlyIncludeOnline,
            string employeeID,
            string keywords,
            string employeeCategoryTypeID,
            int? groupID)
        {
            try
            {

                string sql;

                if (groupID.HasValue)
                {
                    sql = @"
                        select 
                            B.InnerObjectTypeID AS UserTypeID,
                            D.Name as LoginName,
                            B.IsAdmin,
                            IsNULL(D.Telephone,'')+' '+IsNULL(D.MobilePhone,'') AS Telephone,
                            D.Gender,
                            D.Duty,
                            D.Email,
                            D.Department AS DepartmentID,
                            E.Name AS DepartmentName,
                            D.Field2 AS Post,
                            ISNULL(C.ID,0) AS IsOnline,
                            NoReadCount1 = (SELECT COUNT(0) FROM [CRM_MessageNoRead] WHERE SenderTypeID = B.InnerObjectTypeID and ReceiverTypeID=@EmployeeID and [Type]='" + MessageType.Normal.ToString() + @"'),
                            NoReadCount2 = (SELECT COUNT(0) FROM [CRM_MessageNoRead] WHERE SenderTypeID = B.InnerObjectTypeID and ReceiverTypeID=@EmployeeID and [Type]='" + MessageType.System.ToString() + @"'),

                            --以下两个列用于判断用户头像
                            (select top 1 FilePath from CRM_UploadFile where CoObject='" + CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.CrmEmployee) + @"' and CoObjectTypeID=B.InnerObjectTypeID) AS HeadIcon1,
	                        (select top 1 ID from CRM_Gallery where [Owner]=B.InnerObjectTypeID and [Folder]=(select top 1 ID from CRM_Gallery where [FileName]='员工照片')) AS HeadIcon2

                        from 
                            CRM_MesgGroupCoEmployee AS A
                            Inner Join CRM_LoginUser AS B On(A.EmployeeTypeID=B.InnerObjectTypeID)
                            Left Join (select distinct  UserTypeID,ID='1' from CRM_OnlineUser)  AS C On(B.InnerObjectTypeID=C.UserTypeID)
                            Left Join CRM_Employee AS D On(B.InnerObjectTypeID=D.TypeID)
                            Left Join CRM_Department AS E ON(D.Department=E.TypeID)
                        where
                            A.GroupID=" + groupID + @"
                    ";

                }
                else
                {

                    sql = @"
                        Select 
                            A.InnerObjectTypeID AS UserTypeID,
                            C.Name as LoginName,
                            A.IsAdmin,
                            IsNULL(C.Telephone,'')+' '+IsNULL(C.MobilePhone,'') AS Telephone,
                            C.Gender,
                            C.Duty,
                            C.Email,
                            C.Department AS DepartmentID,
                            D.Name AS DepartmentName,
                            C.Field2 AS Post,
                            ISNULL(B.ID,0) AS IsOnline,
                            NoReadCount1 = (SELECT COUNT(0) FROM [CRM_MessageNoRead] WHERE SenderTypeID = A.InnerObjectTypeID and ReceiverTypeID=@EmployeeID and [Type]='" + MessageType.Normal.ToString() + @"'),
                            NoReadCount2 = (SELECT COUNT(0) FROM [CRM_MessageNoRead] WHERE SenderTypeID = A.InnerObjectTypeID and ReceiverTypeID=@EmployeeID and [Type]='" + MessageType.System.ToString() + @"'),
	                        
                            --以下两个列用于判断用户头像
                            (select top 1 FilePath from CRM_UploadFile where CoObject='" + CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.CrmEmployee) + @"' and CoObjectTypeID=A.InnerObjectTypeID) AS HeadIcon1,
	                        (select top 1 ID from CRM_Gallery where [Owner]=A.InnerObjectTypeID and [Folder]=(select top 1 ID from CRM_Gallery where [FileName]='员工照片')) AS HeadIcon2

                        From 
                            CRM_LoginUser AS A
                            Left Join (select distinct UserTypeID,ID='1' from CRM_OnlineUser) AS B  On(A.InnerObjectTypeID=B.UserTypeID)
                            Left Join CRM_Employee AS C On(A.InnerObjectTypeID=C.TypeID)
                            Left Join CRM_Department AS D ON(C.Department=D.TypeID)
                        Where
                            1=1
                            " + (string.IsNullOrWhiteSpace(employeeCategoryTypeID) ? "" : "And C.Style=@Style") + @"
                    ";

                }

                if (!string.IsNullOrWhiteSpace(keywords))
                {
                    sql += " And " + (groupID.HasValue == true ? "D" : "C") + ".Name like '%" + keywords.ReplaceSqlInjectChar() + "%'";
                }

                sql = "Select *,NoReadCount1+NoReadCount2 AS NotReadMsgCount From (" + sql + ") AS TmpView " + (isOnlyIncludeOnline ? "Where IsOnline<>0" : "") + " Order By NotReadMsgCount Desc, IsOnline Desc, LoginName ASC";


                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "EmployeeID", DbType.String, employeeID);

                    if (!groupID.HasValue && !string.IsNullOrWhiteSpace(employeeCategoryTypeID))
                    {
                        DbInstance.AddInParameter(cmd, "Style", DbType.String, employeeCategoryTypeID.ReplaceSqlInjectChar());
                    }

                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }

            }
            catch (CrmCustomException) { throw; }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, dbEx));

                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {

                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }

        }

        /// <summary>
        /// 通过SQL语句操作的方式查询操作员列表（功能：见此方法的业务层）
        /// </summary>
        /// <param name="employeeID"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="isFirstLoad"></param>
        /// <param name="totalCount"></param>
        /// <returns></returns>
        public DataTable SelectUserList(string employeeID, int pageIndex, int pageSize, bool isFirstLoad, out int totalCount)
        {
            try
            {

                #region 分页查询的Sql语句

                string sql;

                if (isFirstLoad)
                {
                    //第一次查询
                    //先查出所有在线用户和所有消息用户

                    sql = @"

                        Select 
                            A.InnerObjectTypeID AS UserTypeID,
                            C.Name as LoginName,
                            A.IsAdmin,
                            IsNULL(C.Telephone,'')+' '+IsNULL(C.MobilePhone,'') AS Telephone,
                            C.Gender,
                            C.Duty,
                            C.Email,
                            C.Department AS DepartmentID,
                            D.Name AS DepartmentName,
                            C.Field2 AS Post,
    
                            ISNULL(B.ID,0) AS IsOnline,
                            ISNULL(E.TotalCount,0) AS NoReadCount1,
    
                            --以下两个列用于判断用户头像
                            (select top 1 FilePath from CRM_UploadFile where CoObject='HeadPicture' and CoObjectTypeID=A.InnerObjectTypeID) AS HeadIcon1,
                            (select top 1 ID from CRM_Gallery where [Owner]=A.InnerObjectTypeID and [Folder]=(select top 1 ID from CRM_Gallery where [FileName]='员工照片')) AS HeadIcon2
    
                        From 
                            CRM_LoginUser AS A
                            Left Join (select distinct UserTypeID,ID='1' from CRM_OnlineUser) AS B  On(A.InnerObjectTypeID=B.UserTypeID)
                            Left Join CRM_Employee AS C On(A.InnerObjectTypeID=C.TypeID)
                            Left Join CRM_Department AS D ON(C.Department=D.TypeID)
                            Left Join (

                                SELECT 
                                    SenderTypeID,COUNT(0) AS TotalCount 
                                FROM 
                                    [CRM_MessageNoRead] 
                                WHERE 
                                    ReceiverTypeID=@EmployeeID 
                                    and CreatorTypeID=@EmployeeID 
                                    and [Type]='Normal' 
                                Group BY 
                                    SenderTypeID

                            ) AS E ON(A.InnerObjectTypeID=E.SenderTypeID)
                        Where
                            ISNULL(B.ID,0)=1 
                            or ISNULL(E.TotalCount,0)>0
                        Order By
	                        E.TotalCount DESC,
	                        ISNULL(B.ID,0) DESC,
	                        A.LoginName ASC

                        Select count(1) as TotalCount From CRM_LoginUser


                    ";

                }
                else
                {
                    //分页查询离线且无未读消息的用户
                    sql = @"

                        Select 

		                    top " + pageSize + @"
                            A.InnerObjectTypeID AS UserTypeID,
                            C.Name as LoginName,
                            A.IsAdmin,
                            IsNULL(C.Telephone,'')+' '+IsNULL(C.MobilePhone,'') AS Telephone,
                            C.Gender,
                            C.Duty,
                            C.Email,
                            C.Department AS DepartmentID,
                            D.Name AS DepartmentName,
                            C.Field2 AS Post,
    
                            ISNULL(B.ID,0) AS IsOnline,
                            ISNULL(E.TotalCount,0) AS NoReadCount1,
    
                            --以下两个列用于判断用户头像    
                            (select top 1 FilePath from CRM_UploadFile where CoObject='HeadPicture' and CoObjectTypeID=A.InnerObjectTypeID) AS HeadIcon1,
                            (select top 1 ID from CRM_Gallery where [Owner]=A.InnerObjectTypeID and [Folder]=(select top 1 ID from CRM_Gallery where [FileName]='员工照片')) AS HeadIcon2
	                    
                        From 
		                    CRM_LoginUser AS A
		                    Left Join (select distinct UserTypeID,ID='1' from CRM_OnlineUser) AS B  On(A.InnerObjectTypeID=B.UserTypeID)
		                    Left Join CRM_Employee AS C On(A.InnerObjectTypeID=C.TypeID)
		                    Left Join CRM_Department AS D ON(C.Department=D.TypeID)
                            Left Join (

                                SELECT 
                                    SenderTypeID,COUNT(0) AS TotalCount 
                                FROM 
                                    [CRM_MessageNoRead] 
                                WHERE 
                                    ReceiverTypeID=@EmployeeID 
                                    and CreatorTypeID=@EmployeeID 
                                    and [Type]='Normal' 
                                Group BY 
                                    SenderTypeID

                            ) AS E ON(A.InnerObjectTypeID=E.SenderTypeID)

	                    Where

			                    ISNULL(B.ID,0)=0
                                and ISNULL(E.TotalCount,0)=0
		                    and A.ID NOT IN(	  
  
			                    Select 
			                    top " + ((pageIndex - 1) * pageSize) + @"
			                    A.ID
			                    From 
				                    CRM_LoginUser AS A
				                    Left Join (select distinct UserTypeID,ID='1' from CRM_OnlineUser) AS B  On(A.InnerObjectTypeID=B.UserTypeID)
                                    Left Join (

                                        SELECT 
                                            SenderTypeID,COUNT(0) AS TotalCount 
                                        FROM 
                                            [CRM_MessageNoRead] 
                                        WHERE 
                                            ReceiverTypeID=@EmployeeID 
                                            and [Type]='Normal' 
                                        Group BY 
                                            SenderTypeID

                                    ) AS E ON(A.InnerObjectTypeID=E.SenderTypeID)
			                    Where
				                    ISNULL(B.ID,0)=0
                                    and ISNULL(E.TotalCount,0)=0
                                Order BY
				                    A.LoginName ASC
		                    )

	                    Order BY
		                    A.LoginName ASC

                    ";

                }

                #endregion

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "EmployeeID", DbType.String, employeeID);

                    DataSet ds = DbInstance.ExecuteDataSet(cmd);

                    if (isFirstLoad)
                    {
                        totalCount = (int)(ds.Tables[1].Rows[0]["TotalCount"]);
                    }
                    else
                    {
                        totalCount = 0;
                    }

                    return ds.Tables[0];

                }

            }
            catch (CrmCustomException) { throw; }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, dbEx));

                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {

                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }


        }

        /// <summary>
        /// 增加常用联系人
        /// </summary>
        public void InsertUsedReceiver(CommonUsedReceiverInfo curi)
        {
            try
            {
                string strSql = @"if(exists(select * from CRM_MessageUsedReceiver where creatorTypeID =@creatorTypeID and receiverTypeId=@receiverTypeId))
                            begin
                               update CRM_MessageUsedReceiver set Frequency=Frequency+1 where creatorTypeID =@creatorTypeID and receiverTypeId=@receiverTypeId
                            end 
                            else
                            begin
                               insert into CRM_MessageUsedReceiver (receiverTypeId,creatorTypeID,Frequency) values(@receiverTypeId,@creatorTypeID,1)
                            end";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "creatorTypeID", System.Data.DbType.String, curi.CreatorTypeID);
                    DbInstance.AddInParameter(dbCommand, "receiverTypeId", System.Data.DbType.String, curi.ReceiverTypeID);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, dbEx));

                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {

                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取常用联系人列表
        /// </summary>
        /// <param name="employeeTypeId"></param>
        /// <returns></returns>
        public DataTable SelectCommonUsedReceiverList(string employeeTypeId)
        {
            try
            {
                string strSql = @"
                    Select 
	                    A.*,	
	                    B.Name As ReceiverName,
	                    C.Name As CreatorName,	
	                    B.Duty,
	                    B.Gender,
	                    B.Email,
	                    E.Name AS DepartmentName,
	                    B.Field2 AS Post,
	                    B.Telephone,	
	                    IsOnline=(select count(0) from CRM_OnlineUser where UserTypeID=A.ReceiverTypeID),
	                    NoReadCount1 = (SELECT COUNT(0) FROM [CRM_MessageNoRead] WHERE SenderTypeID = a.ReceiverTypeID and ReceiverTypeID =@CurrentUserID and [Type]='Normal'),
	                    NoReadCount2 = (SELECT COUNT(0) FROM [CRM_MessageNoRead] WHERE SenderTypeID = a.ReceiverTypeID and ReceiverTypeID =@CurrentUserID and [Type]='System'),
	                    (select top 1 FilePath from CRM_UploadFile where CoObject='HeadPicture' and CoObjectTypeID=A.ReceiverTypeID) AS HeadIcon1,
	                    (select top 1 ID from CRM_Gallery where [Owner]=A.ReceiverTypeID and [Folder]=(select top 1 ID from CRM_Gallery where [FileName]='员工照片')) AS HeadIcon2
                    From 
	                    CRM_MessageUsedReceiver AS A
                        Inner Join CRM_LoginUser AS Z On(A.ReceiverTypeID=Z.InnerObjectTypeID)
	                    Left Join CRM_Employee AS B On(A.ReceiverTypeID=B.TypeID)
	                    Left Join CRM_Employee AS C On(A.CreatorTypeID=C.TypeID)
	                    Left Join CRM_Department AS E ON(E.TypeID=B.Department)
                    Where 
	                    A.CreatorTypeID=@CurrentUserID
	                    AND A.ReceiverTypeID<>@CurrentUserID
                    Order by 
	                    IsOnline DESC,
	                    Frequency DESC
                ";


                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "CurrentUserID", System.Data.DbType.String, employeeTypeId);

                    DataSet ds = DbInstance.ExecuteDataSet(dbCommand);

                    return ds.Tables[0];
                }


            }
            catch (CrmCustomException) { throw; }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, dbEx));

                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {

                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 更新消息已读标志
        /// </summary>
        /// <param name="msgIDs"></param>
        public void UpdateMessageReadState(List<int> msgIDs)
        {

            string sql = @"
                UPDATE CRM_Message SET IsRead = 1, ReallyRead = 1 WHERE ID IN (
					SELECT SendMsgID FROM CRM_MessageNoRead WHERE ID IN(" + string.Join<int>(",", msgIDs) + @")
                )
                DELETE  FROM CRM_MessageNoRead WHERE ID IN (" + string.Join<int>(",", msgIDs) + @");
            ";

            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, dbEx));

                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {

                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 通过Sql操作的方式，删除指定的消息
        /// </summary>
        /// <param name="msgIDs"></param>
        /// <param name="QueryNoRead">true:msgIDs为未读消息表的ID,false:msgIDs为消息表的ID</param>
        public void Delete(List<int> msgIDs, bool QueryNoRead)
        {
            try
            {
                string sql;

                if (QueryNoRead)
                {
                    //通过Sql操作的方式，删除指定的消息
                    sql = String.Format(@"
                    DELETE CRM_Message FROM CRM_Message a inner join CRM_MessageNoRead b on a.id=b.SendMsgID  WHERE b.ID IN ({0});
                    DELETE FROM CRM_MessageNoRead WHERE ID IN ({0});
                ", string.Format(string.Join<int>(",", msgIDs)));

                }
                else
                {
                    //通过Sql操作的方式，删除指定的消息
                    sql = String.Format(@"
                    DELETE FROM CRM_Message WHERE ID IN ({0});
                    DELETE FROM CRM_MessageNoRead WHERE SendMsgID IN ({0});
                ", string.Format(string.Join<int>(",", msgIDs)));
                }


                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.ExecuteNonQuery(cmd);
                }

            }
            catch (CrmCustomException) { throw; }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, dbEx));

                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {

                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }

        }

        /// <summary>
        /// 删除制定对象下的消息
        /// </summary>
        /// <param name="sourceType"></param>
        /// <param name="receiverID"></param>
        /// <param name="sourceId"></param>
        public void Delete(MessageSourceType sourceType, string receiverID, string sourceId)
        {
            try
            {
                string sql = @"                    
                    DELETE FROM CRM_Message WHERE SourceTypeID=@SourceTypeID and Source=@Source and ReceiverTypeID=@ReceiverTypeID;
                    DELETE FROM CRM_MessageNoRead WHERE SourceTypeID=@SourceTypeID and Source=@Source and ReceiverTypeID=@ReceiverTypeID;
                ";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "SourceTypeID", DbType.String, sourceId);
                    DbInstance.AddInParameter(dbCommand, "ReceiverTypeID", DbType.String, receiverID);
                    DbInstance.AddInParameter(dbCommand, "Source", DbType.String, sourceType.ToString());

                    DbInstance.ExecuteNonQuery(dbCommand);
                }

            }
            catch (CrmCustomException) { throw; }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, dbEx));

                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {

                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 清空所有聊天记录
        /// </summary>
        public void DeleteAllMessage(string employeeId)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(@"
                    delete CRM_Message where 
	                    (SenderTypeID=@employeeId and CreatorTypeID=@employeeId) 
	                    or (ReceiverTypeID=@employeeId and CreatorTypeID=@employeeId)
                    delete CRM_MessageNoRead where 
	                    (SenderTypeID=@employeeId and CreatorTypeID=@employeeId) 
	                    or (ReceiverTypeID=@employeeId and CreatorTypeID=@employeeId)
                "))
                {
                    DbInstance.AddInParameter(dbCommand, "employeeId", System.Data.DbType.String, employeeId);

                    DbInstance.ExecuteNonQuery(dbCommand);

                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, dbEx));

                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {

                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除常用联系人
        /// </summary>
        /// <param name="receiverTypeID"></param>
        public void DeleteCommonUsedReceiver(string receiverTypeID, string employeeTypeID)
        {
            try
            {
                string strSql = @"DELETE 
                                    FROM 
                                CRM_MessageUsedReceiver 
                                    WHERE CreatorTypeID = @CreatorTypeID AND ReceiverTypeID = @ReceiverTypeID";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "@CreatorTypeID", System.Data.DbType.String, employeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "@ReceiverTypeID", System.Data.DbType.String, receiverTypeID.ReplaceSqlInjectChar());
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, dbEx));

                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {

                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }

        }


        /// <summary>
        /// 2014-02-18
        /// 1.0.8204
        /// 消息发送到 队列，存储过程改成接收XML参数，这样可以也把接收群组也记录下来。
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="receiverTypeIDs">接收人列表</param>
        public string InsertMessage(CrmImMessageInfo msg, List<string> receiverTypeIDs)
        {
            try
            {
                StringBuilder sbXml = new StringBuilder(1024);

                #region 拼串Xml

                //根节点
                sbXml.Append("<Root>");

                //发送服务项的默认开始时间为当前系统时间，方便xml中进行是否为空判断
                if (!msg.BeginSendTime.HasValue)
                {
                    msg.BeginSendTime = DateTime.Now;
                }


                foreach (string receiverTypeID in receiverTypeIDs)
                {
                    sbXml.AppendFormat("<Msg SenderTypeID=\"{0}\" SenderName=\"{1}\" ReceiverTypeID=\"{2}\" SourceType=\"{3}\" SourceTypeID=\"{4}\" BeginDate=\"{5}\"></Msg>",
                        msg.SenderTypeID.XmlEncode(), msg.SenderName.XmlEncode(),
                        receiverTypeID.XmlEncode(),
                        msg.SourceType.ToString().XmlEncode(), msg.SourceTypeID.XmlEncode(),
                        msg.BeginSendTime.Value.ToString("s", System.Globalization.CultureInfo.InvariantCulture).XmlEncode()
                    );

                }

                sbXml.Append("</Root>");

                #endregion 拼串Xml

                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_MsgInsert_ForCRMNET"))
                {
                    //消息内容
                    DbInstance.AddInParameter(cmd, "Msg", DbType.String, msg.Content);

                    //消息类型
                    DbInstance.AddInParameter(cmd, "MsgType", DbType.String, msg.MsgType.HasValue ? msg.MsgType.Value.ToString() : MessageType.Normal.ToString());

                    //xml数据
                    DbInstance.AddInParameter(cmd, "XMLSTRING", DbType.String, sbXml.ToString());

                    return DbInstance.ExecuteScalar(cmd).ToString();

                }

            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, dbEx));

                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {

                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 通过查询对象类获取查询结果列表
        /// </summary>
        /// <param name="filter">查询条件</param>
        /// <returns>查询结果列表</returns>
        public DataTable SelectList(CrmImMessageFilter filter)
        {
            try
            {
                string tableName = filter.IsOnlyIncludeNotReadMessage ? "CRM_MessageNoRead" : "CRM_Message";

                #region 拼查询条件

                StringBuilder sqlFilter = new StringBuilder(1024);

                sqlFilter.Append("1=1");

                //关键字模糊查询
                if (!string.IsNullOrWhiteSpace(filter.Keywords))
                {
                    sqlFilter.Append(" and [Content] like '%" + filter.Keywords.ReplaceSqlInjectChar() + "%'");
                }

                //消息方向类型 (接收消息还是发出的消息)
                if (filter.MessageDirectionType.HasValue)
                {
                    if (filter.MessageDirectionType.Value == MessageDirectionType.Receive)
                    {
                        if (!string.IsNullOrWhiteSpace(filter.OtherTypeID))
                        {
                            sqlFilter.Append(" and [SenderTypeID]='{OtherTypeID}'");
                        }

                        sqlFilter.Append(" and [ReceiverTypeID]='{SelfTypeID}' and [CreatorTypeID]='{SelfTypeID}'");
                    }
                    else if (filter.MessageDirectionType.Value == MessageDirectionType.Send)
                    {
                        sqlFilter.Append(" and [SenderTypeID]='{SelfTypeID}' and [CreatorTypeID]='{SelfTypeID}'");

                        if (!string.IsNullOrWhiteSpace(filter.OtherTypeID))
                        {
                            sqlFilter.Append(" and [ReceiverTypeID]='{OtherTypeID}'");
                        }
                    }
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(filter.OtherTypeID))
                    {
                        string receiveRule = "([SenderTypeID]='{SelfTypeID}' and [ReceiverTypeID]='{OtherTypeID}' and [CreatorTypeID]='{SelfTypeID}')";
                        string sendRule = "([SenderTypeID]='{OtherTypeID}' and [ReceiverTypeID]='{SelfTypeID}' and [CreatorTypeID]='{SelfTypeID}')";

                        sqlFilter.Append(" and (" + receiveRule + " or " + sendRule + ")");
                    }
                    else
                    {
                        sqlFilter.Append(@" and (
                            ([SenderTypeID]='{SelfTypeID}' and [CreatorTypeID]='{SelfTypeID}')
                            or
                            ([ReceiverTypeID]='{SelfTypeID}' and [CreatorTypeID]='{SelfTypeID}')
                        )");
                    }
                }

                //消息类型
                if (filter.MessageType.HasValue)
                {
                    sqlFilter.Append(" and [Type]='" + filter.MessageType.Value + "'");
                }

                //消息来源类型限制条件（频道ID，消息来源类型 CRM模块，指定对象ID）
                if (filter.MessageSourceType.HasValue)
                {
                    sqlFilter.Append(" and [Source]='" + filter.MessageSourceType.Value.ToString() + "'");

                    if (!string.IsNullOrWhiteSpace(filter.SourceTypeID))
                    {
                        sqlFilter.Append(" and [SourceTypeID]='" + filter.SourceTypeID.ReplaceSqlInjectChar() + "'");
                    }
                }

                //是否为延时接收
                if (filter.DelayReceiveEnable)
                {
                    //小于当前系统时间则过滤掉
                    sqlFilter.Append(" and getdate()>[BeginDate]");
                }

                //发送方式
                if (filter.IsServiceSend.HasValue)
                {
                    sqlFilter.AppendFormat(" and IsServiceSend={0}", filter.IsServiceSend.Value);
                }

                #endregion

                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_MsgList_ForCRMNET"))
                {
                    DbInstance.AddInParameter(cmd, "tableName", DbType.String, tableName);//表名
                    DbInstance.AddInParameter(cmd, "sortOrder", DbType.String, filter.SortOrder.ToString());//排序方式
                    DbInstance.AddInParameter(cmd, "pageIndex", DbType.Int32, filter.PageIndex);//当前页码
                    DbInstance.AddInParameter(cmd, "pageSize", DbType.Int32, filter.PageSize);//页大小
                    DbInstance.AddOutParameter(cmd, "@totalCount", DbType.Int32, 0);//总条数
                    DbInstance.AddInParameter(cmd, "filter", DbType.String, sqlFilter.ToString().Replace("{SelfTypeID}", EscapeSqlQuote(filter.SelfTypeID)).Replace("{OtherTypeID}", EscapeSqlQuote(filter.OtherTypeID)));//SQL过滤条件
                    
                    DataSet ds = DbInstance.ExecuteDataSet(cmd);

                    //设置总条数属性
                    filter.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@totalCount"));

                    return ds.Tables[0];
                }

            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, dbEx));

                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {

                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 转义字符串中的单引号，用于拼入SQL字符串常量
        /// </summary>
        private static string EscapeSqlQuote(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }


        public void InsertNotepaper(string ids)
        {
            try
            {
                List<int> idValues = new List<int>();
                foreach (string part in ids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    idValues.Add(int.Parse(part.Trim()));
                }

                List<string> idParamNames = new List<string>();
                for (int i = 0; i < idValues.Count; i++)
                {
                    idParamNames.Add("@Id" + i);
                }

                string strSql = @"INSERT INTO dbo.CRM_Notepaper ( 
                        [Object] ,
                        ObjectTypeID ,
                        CreatorTypeID ,
                        CreateDate ,
                        Content ,
                        important ,
                        isDone
                        )
                        SELECT
                            'Common',
                            '0000000000',
                            @CreatorTypeID,
                            getDate(),
                            '【发送人】'+SenderName+'【接收人】'+ReceiverName+'【发送时间】'+CONVERT(varchar, CreateDate, 120 )+'【消息内容】'+Content,
                            0,
                            0
                        FROM CRM_Message
                        WHERE ID IN(" + string.Join(",", idParamNames) + ")";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "CreatorTypeID", DbType.String, Convert.ToString(base.CurrentUserInfo.TypeID));

                    for (int i = 0; i < idValues.Count; i++)
                    {
                        DbInstance.AddInParameter(dbCommand, "Id" + i, DbType.Int32, idValues[i]);
                    }

                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, dbEx));

                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {

                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除制定对象下的消息
        /// </summary>
        /// <param name="sourceType"></param>
        /// <param name="sourceId"></param>
        public void Delete(MessageSourceType sourceType, string sourceId)
        {
            try
            {
                string sql = @"                    
                    DELETE FROM CRM_Message WHERE SourceTypeID=@SourceTypeID and Source=@Source ;
                    DELETE FROM CRM_MessageNoRead WHERE SourceTypeID=@SourceTypeID and Source=@Source ;
                ";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "SourceTypeID", DbType.String, sourceId);
                    DbInstance.AddInParameter(dbCommand, "Source", DbType.String, sourceType.ToString());

                    DbInstance.ExecuteNonQuery(dbCommand);
                }

            }
            catch (CrmCustomException) { throw; }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, dbEx));

                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {

                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除制定对象下的消息
        /// </summary>
        /// <param name="sourceType"></param>
        /// <param name="sourceId"></param>
        /// <param name="IsRead">0为未读，1为已读</param>
        public void Delete(MessageSourceType sourceType, string sourceId , int IsRead)
        {
            try
            {
                string sql = @"                    
                    DELETE FROM CRM_Message WHERE SourceTypeID=@SourceTypeID and Source=@Source and IsRead=@isRead;
                    DELETE FROM CRM_MessageNoRead WHERE SourceTypeID=@SourceTypeID and Source=@Source;
                ";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "SourceTypeID", DbType.String, sourceId);
                    DbInstance.AddInParameter(dbCommand, "Source", DbType.String, sourceType.ToString());
                    DbInstance.AddInParameter(dbCommand, "isRead", DbType.Int32, IsRead);

                    DbInstance.ExecuteNonQuery(dbCommand);
                }

            }
            catch (CrmCustomException) { throw; }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, dbEx));

                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {

                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }
        }



        /// <summary>
        /// 查询所有未读消息统计
        /// </summary>
        /// <param name="userID"></param>
        public int SelectAllNotReadMessageCount(string userID)
        {
            try
            {
                string sql = @"
                    select count(0) from CRM_MessageNoRead where [Type]='" + MessageType.System.ToString() + @"' and ReceiverTypeID=@UserID and getdate()>[BeginDate]
                    union all
                    select count(0) from CRM_MessageNoRead where [Type]='" + MessageType.Normal.ToString() + @"' and SenderTypeID<>@UserID and ReceiverTypeID=@UserID and getdate()>[BeginDate]
                ";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "UserID", System.Data.DbType.String, userID);

                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];

                    return Convert.ToInt32(dt.Rows[0][0]) + Convert.ToInt32(dt.Rows[1][0]);

                }

            }
            catch (CrmCustomException) { throw; }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, dbEx));

                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {

                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message);
            }


        }


        #endregion

    }

}
