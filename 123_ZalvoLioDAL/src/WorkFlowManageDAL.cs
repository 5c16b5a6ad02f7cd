using System;
using System.Linq;
using System.Data.Common;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using LangRes = ZalvoLio.Common.Resources.UILang;

namespace ZalvoLio.DAL
{
    /// <summary>
    /// 常规工作流管理DAL层
    /// </summary>
    public class WorkFlowManageDAL : CrmDalBase
    {
        static Func<string, string> ds;

        /// <summary>
        /// 查询类型列表
        /// </summary>
        public DataTable SelectTypeList()
        {
            // Returns all workflow category rows in TypeID order. The text has no parameters, so
            // the ExecuteDataSet overload that takes a command type and raw SQL is enough.
            try
            {
                string strSql = "select * from WF_MainType order by TypeID";
                // ExecuteDataSet wraps the results in a DataSet, and only its first table is
                // handed back; any further result set would be dropped.
                return DbInstance.ExecuteDataSet(CommandType.Text, strSql).Tables[0];
            }
            catch (CrmCustomException)
            {
                // A CrmCustomException is rethrown with its original stack trace. This catch must
                // stay ahead of the general Exception catch, or the project's own exceptions would
                // be logged and rewrapped like unknown errors. Nearly every method below repeats
                // the same three-step catch chain.
                throw;
            }
            catch (DbException dbex)
            {
                // A DbException is logged with the localized data-access prefix and the full
                // exception text. It is then replaced by a ProgramException that carries only the
                // message, so callers get the text but not the original exception object or its
                // stack.
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                // Any other failure is logged under the unknown-error prefix and rewrapped the
                // same way. This includes a FormatException or InvalidCastException raised while
                // converting an output parameter.
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询当前用户的协作流程
        /// </summary>
        /// <param name="mainObjectType">工作流归属对象</param>
        /// <param name="mainObjectId">归属对象ID</param>
        /// <param name="pageIndex">当前页码</param>
        /// <param name="pageSize">显示记录数,如果记录数小于1,显示所有数据</param>
        public DataTable SelectCoWorkFlowList(CrmBizObjectType mainObjectType, string mainObjectId, int pageIndex = -1, int pageSize = 30)
        {
            // Lists the collaboration flows linked to one owning business object. The owner's type
            // goes in as object A, the fixed CoFlow type as object B, and the current user's
            // TypeID is passed alongside.
            string strSpName = "spCRM_CoObjectListTop";
            try
            {
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand(strSpName))
                {
                    // CrmBizObjectTypeDBMap turns the enum into the string code, so the procedure
                    // receives that mapped string rather than the enum's numeric value.
                    DbInstance.AddInParameter(dbCmd, "@chvObjectA", DbType.String, CrmBizObjectTypeDBMap.ToDBString(mainObjectType));
                    DbInstance.AddInParameter(dbCmd, "@chvObjectATypeID", DbType.String, mainObjectId);
                    DbInstance.AddInParameter(dbCmd, "@chvObjectB", DbType.String, CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.CoFlow));
                    // The maximum record count is fixed at 0 rather than taken from the caller.
                    // Row limits reach the procedure only through pageIndex and pageSize.
                    DbInstance.AddInParameter(dbCmd, "@intMaxRecorderCount", DbType.Int32, 0);
                    DbInstance.AddInParameter(dbCmd, "@chvEmployeeTypeID", DbType.String, base.CurrentUserInfo.TypeID);       //当前用户TypeID

                    // pageIndex defaults to -1 and pageSize to 30 when the caller omits them. Both
                    // are passed through unchanged, so the meaning of -1 is decided inside the
                    // procedure.
                    DbInstance.AddInParameter(dbCmd, "@pageIndex", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(dbCmd, "@pageSize", DbType.Int32, pageSize);

                    // The DataSet is fully filled before the using block disposes the command, so
                    // the returned DataTable stays usable afterwards.
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询工作流会签与传阅的数据
        /// </summary>
        /// <param name="filter">查询条件</param>
        public DataTable SelectWorkFlowSignWrite(FlowFilter filter)
        {
            try
            {
                // Returns the current page of countersign or circulation items for the filter;
                // filter.flag picks which of the two. Every filter field is forwarded as-is, so
                // the procedure decides how null or empty fields are treated.
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand("spCRM_WFAPP_ListMySignORWrite"))
                {
                    // These parameter names are written without the @ prefix that some other
                    // methods use. They still have to match the procedure's declared names, so
                    // keep their exact spelling when editing.
                    DbInstance.AddInParameter(dbCmd, "chvEmployeeTypeID", DbType.String, filter.employeeTypeID);        //用户类型ID
                    DbInstance.AddInParameter(dbCmd, "chvKeywords", DbType.String, filter.Keywords);                    //快速查询输入的关键字
                    DbInstance.AddInParameter(dbCmd, "SerialNumber", DbType.String, filter.SerialNumber);               //编号
                    DbInstance.AddInParameter(dbCmd, "dtmDateLowerLimit", DbType.DateTime, filter.DateLowerLimit);      // 受理时间从
                    DbInstance.AddInParameter(dbCmd, "dtmDateUpperLimit", DbType.DateTime, filter.DateUpperLimit);      //受理时间至
                    DbInstance.AddInParameter(dbCmd, "chvDepartment", DbType.String, filter.department);     //部门类型Id
                    DbInstance.AddInParameter(dbCmd, "chvCreatorName", DbType.String, filter.Creator);       //创建人Id
                    DbInstance.AddInParameter(dbCmd, "chvInterunitName", DbType.String, filter.Interunit);   //接洽人Id
                    DbInstance.AddInParameter(dbCmd, "chvStatus", DbType.Int32, filter.FlowStatus);     //流程状态
                    DbInstance.AddInParameter(dbCmd, "FlowID", DbType.String, filter.FlowID);       //流程ID
                    DbInstance.AddInParameter(dbCmd, "Flag", DbType.String, filter.flag);       // 1为会签，不等于1为传阅
                    // The page number comes from filter.PageIndex; no page size is passed from
                    // here.
                    DbInstance.AddInParameter(dbCmd, "intPageNo", DbType.String, filter.PageIndex);     //当前页数

                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询当前用户有权查看的工作流
        /// </summary>
        public DataTable SelectCurUserWorkFlow()
        {
            string strSql = "";
            try
            {
                // Admins get every current flow (isNew = 1) with no rights check. Everyone else
                // gets only the flows that fn_getUserCanSeeWorkFlow returns for them with
                // ViewRange above 0. Both lists are ordered by FlowID and expose the columns as
                // ValueID and CoObjectName.
                if (base.CurrentUserInfo.IsAdmin)
                {
                    strSql = "select b.FlowID As ValueID,b.FlowName As CoObjectName from  WF_Main b where b.isNew=1 order by b.FlowID";
                }
                else
                {
                    strSql = "select b.FlowID As ValueID,b.FlowName As CoObjectName from fn_getUserCanSeeWorkFlow(@EmployeeTypeID) a inner join WF_Main b on a.FlowID=b.FlowID where b.isNew=1 and a.ViewRange>0 order by b.FlowID";
                }

                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    // EmployeeTypeID is bound in both branches, so one command setup serves both
                    // texts, though the admin text does not reference it.
                    DbInstance.AddInParameter(dbCmd, "EmployeeTypeID", DbType.String, base.CurrentUserInfo.TypeID);
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 查询工作流的数据
        /// </summary> 
        public DataTable SelectWorkFlow(FlowFilter filter)
        {
            try
            {
                // Takes the same filter fields as SelectWorkFlowSignWrite but sends them to
                // spCRM_WFAPP_ListMyAll. The status value goes in under the name Status instead of
                // chvStatus, so keep that difference when copying changes between the two methods.
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand("spCRM_WFAPP_ListMyAll"))
                {
                    DbInstance.AddInParameter(dbCmd, "chvEmployeeTypeID", DbType.String, filter.employeeTypeID);        //用户类型ID
                    DbInstance.AddInParameter(dbCmd, "chvKeywords", DbType.String, filter.Keywords);                    //快速查询输入的关键字
                    DbInstance.AddInParameter(dbCmd, "SerialNumber", DbType.String, filter.SerialNumber);               //编号
                    DbInstance.AddInParameter(dbCmd, "dtmDateLowerLimit", DbType.DateTime, filter.DateLowerLimit);      // 受理时间从
                    DbInstance.AddInParameter(dbCmd, "dtmDateUpperLimit", DbType.DateTime, filter.DateUpperLimit);      //受理时间至
                    DbInstance.AddInParameter(dbCmd, "chvDepartment", DbType.String, filter.department);     //部门类型Id
                    DbInstance.AddInParameter(dbCmd, "chvCreatorName", DbType.String, filter.Creator);       //创建人Id
                    DbInstance.AddInParameter(dbCmd, "chvInterunitName", DbType.String, filter.Interunit);   //接洽人Id
                    DbInstance.AddInParameter(dbCmd, "Status", DbType.Int32, filter.FlowStatus);     //流程状态
                    DbInstance.AddInParameter(dbCmd, "FlowID", DbType.String, filter.FlowID);       //流程ID
                    DbInstance.AddInParameter(dbCmd, "Flag", DbType.String, filter.flag);       // 1为会签，不等于1为传阅
                    DbInstance.AddInParameter(dbCmd, "intPageNo", DbType.String, filter.PageIndex);     //当前页数
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 判断当前用户在指定节点是否具有修改权限
        /// </summary> 
        public void CheckModify(int node, string typeID, out int canEdit, out int canDel, out int canWrite)
        {
            // Asks spCRM_WFAPP_CanModify about the instance identified by typeID at the given node
            // for the current user. The three answers canEdit, canDel and canWrite come back
            // through output parameters, not a result set.
            string strSpName = "spCRM_WFAPP_CanModify";
            try
            {
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand(strSpName))
                {
                    DbInstance.AddInParameter(dbCmd, "EmployeeTypeID", DbType.String, base.CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(dbCmd, "TypeID", DbType.String, typeID);
                    DbInstance.AddInParameter(dbCmd, "NodeID", DbType.String, node);
                    // The three outputs are declared as Int32 with size 4, the byte width of an
                    // int.
                    DbInstance.AddOutParameter(dbCmd, "@canEdit", DbType.Int32, 4);
                    DbInstance.AddOutParameter(dbCmd, "@canDel", DbType.Int32, 4);
                    DbInstance.AddOutParameter(dbCmd, "@canWrite", DbType.Int32, 4);
                    // ExecuteNonQuery must run before any GetParameterValue call, because the
                    // outputs are filled only once the procedure has finished.
                    DbInstance.ExecuteNonQuery(dbCmd);
                    // Each output is turned into a string before conversion, so "1" becomes 1. A
                    // DBNull becomes an empty string, Convert.ToInt32("") throws FormatException,
                    // and the general catch turns that into a ProgramException.
                    canEdit = Convert.ToInt32(DbInstance.GetParameterValue(dbCmd, "@canEdit").ToString());
                    canDel = Convert.ToInt32(DbInstance.GetParameterValue(dbCmd, "@canDel").ToString());
                    canWrite = Convert.ToInt32(DbInstance.GetParameterValue(dbCmd, "@canWrite").ToString());
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 判断当前用户在指定节点是否具有签署权
        /// </summary> 
        public void CheckSign(int node, string typeID, out int canSign)
        {
            // Delegates to SelectWorkFlowProcessInfo, which has its own catch chain. A failure
            // there arrives already logged and wrapped, then passes through this chain a second
            // time.
            try
            {
                // Only the signing flag matters here. canSign is filled directly by the call with
                // its canAudit output, and the other four outputs land in these locals and are
                // discarded.
                int canReceive, action, signId, receiveId;
                // Arguments go in the order SelectWorkFlowProcessInfo expects, instance id first
                // and node second, which is the reverse of this method's own parameter order.
                SelectWorkFlowProcessInfo(typeID, node, out canSign, out canReceive, out action, out signId, out receiveId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询工作流树状图的数据
        /// </summary>
        public DataTable SelectWorkFlowTree()
        {
            // Builds one flat list for a tree: category rows from WF_MainType with IsType = 1, and
            // current flow rows from WF_Main with IsType = 0. A flow row takes its category's
            // TypeID as parentID and that TypeID plus '000' as its own TypeID. For example, a flow
            // in category '002' appears with TypeID '002000' and parentID '002'. Flows in category
            // '001', and flows whose Type matches no category row, are left out by the filter and
            // the inner join.
            string strSql = @"
                          select * from(
                          select ID,Name,TypeID,ParentTypeID As parentID,IsType=1,SortOrder from WF_MainType m 
                          union all 
                          select FlowID as ID,FlowName as Name,TypeID=b.TypeID+'000',b.TypeID as parentID,IsType=0 ,SortOrder from WF_Main a inner join WF_MainType b on a.Type=b.ID where a.isNew=1 and b.TypeID<>'001' 
                          ) a order by sortorder";
            try
            {
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询工作流树状图的数据
        /// </summary>
        public DataTable SelectWorkFlowTreeForView(LoginUserInfo currentUser)
        {
            string strSql = "";

            // The SQL is chosen outside the try block, so a null currentUser throws a
            // NullReferenceException here that is neither logged nor wrapped.
            if (currentUser.IsAdmin)
            {
                // The admin variant lists all current, non-draft flows. Unlike SelectWorkFlowTree,
                // flows with no Type are attached to category '001'. Flow rows get SortOrder -1,
                // so the ascending sort places them before any category row whose SortOrder is
                // zero or more.
                strSql = @"
                          select * from(
                            select ID,Name,TypeID,ParentTypeID As parentID,IsType=1,SortOrder from WF_MainType m 
                            union all 
                            select FlowID as ID,FlowName as Name,TypeID=b.TypeID+'000',b.TypeID as parentID,IsType=0,SortOrder=-1 from 
                            WF_Main a 
                            inner join WF_MainType b on (a.Type is null and b.TypeID='001') or a.Type=b.ID where a.isNew=1 and a.IsDraft=0 
                        ) a order by a.SortOrder";
            }
            else
            {
                // Non-admins see a current, non-draft flow when fn_getUserWorkFlowRight grants
                // them OperLimit above 0 on any flow that shares its TopFlowID. A right recorded
                // against one version of a flow therefore makes the other versions with that
                // TopFlowID visible. Category rows are still returned in full, including
                // categories with no visible flow.
                strSql = @"
                          select * from(
                            select ID,Name,TypeID,ParentTypeID As parentID,IsType=1,SortOrder from WF_MainType m 
                            union all 
                            select FlowID as ID,FlowName as Name,TypeID=b.TypeID+'000',b.TypeID as parentID,IsType=0,SortOrder=-1 from 
                            (
	                        select a.* from WF_Main a
	                        where  a.IsNew=1 and a.IsDraft=0 
	                        and a.TopFlowID in(
		                        select b.TopFlowID from fn_getUserWorkFlowRight(@EmployeeTypeID) a
		                        inner join WF_Main b on a.FlowID=b.FlowID
		                         where a.OperLimit>0
		                        )
                            ) a 
                            inner join WF_MainType b on (a.Type is null and b.TypeID='001') or a.Type=b.ID 
                        ) a order by a.SortOrder";
            }

            try
            {
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCmd, "EmployeeTypeID", DbType.String, currentUser.TypeID);
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询工作流
        /// </summary> 
        public DataTable SelectWorkFlow(int mainId, string keyword)
        {
            // Runs the user report procedure for one flow category (mainType) and keyword, on
            // behalf of the current user.
            string strSpName = "spCRM_WFUserReport";

            try
            {
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand(strSpName))
                {
                    DbInstance.AddInParameter(dbCmd, "chvKeywords", DbType.String, keyword);
                    DbInstance.AddInParameter(dbCmd, "EmployeeTypeId", DbType.String, base.CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(dbCmd, "mainType", DbType.Int32, mainId);

                    // The flow status is fixed at -1 rather than taken from the caller, so this
                    // overload cannot narrow the report by status.
                    DbInstance.AddInParameter(dbCmd, "flowStatus", DbType.Int32, -1);

                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询指定工作流的信息
        /// </summary> 
        public DataTable SelectWorkFlowInfo(int id)
        {
            // The id is formatted into the SQL text; as an int it can only render digits and an
            // optional minus sign. FlowID is repeated as ID ahead of all WF_Main columns. The left
            // join keeps a flow whose category is missing, with typeName and typeID then null.
            string strSql = string.Format("select a.FlowID as ID,a.*,b.Name as typeName ,b.typeID from wf_main a left join wf_mainType b on a.type=b.Id where FlowID={0}", id);
            try
            {
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询工作流关联的表单信息
        /// </summary> 
        public DataTable SelectFromByFlowID(int id)
        {
            // Lists each form used by the flow's nodes once, ordered by the lowest node id that
            // uses it. For example, if nodes 5 and 9 use form A and node 7 uses form B, the
            // grouping gives A with 5 and B with 7, and the result is A then B. Nodes whose FormID
            // has no CRM_CustomHtml row are dropped by the inner join.
            string strSql = string.Format("select a.FormID,a.FormName from (select Min(a.NodeId) as NodeId,a.FormID,b.Name as FormName from WF_Nodes a inner join CRM_CustomHtml b on a.FormID=b.ID where a.FlowID={0} group by a.FormID,b.Name) a order by a.NodeID", id);
            try
            {
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 简单修改工作流信息
        /// </summary> 
        public void UpdateWorkFlowMain(ZalvoLio.Model.WorkFlowInfo item)
        {
            // The first statement changes the name and description of this FlowID only.
            string strSql = @"update WF_Main set FlowName=@flowName,Description=@desc where FlowID=@flowId ;";
            // The second statement moves every row that shares this flow's TopFlowID into the new
            // category, so all versions of a flow stay in one category. If flowId matches no row,
            // the subquery yields NULL and the comparison updates nothing.
            strSql += "update WF_Main set Type=@type where TopFlowID=(select TopFlowID from WF_Main where FlowID=@flowId)";

            try
            {
                // Both statements run as one batch through a single command and share the @flowId
                // parameter.
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCmd, "flowName", DbType.String, item.FlowName);
                    DbInstance.AddInParameter(dbCmd, "flowId", DbType.Int32, item.ID);
                    DbInstance.AddInParameter(dbCmd, "type", DbType.String, item.typeID);
                    DbInstance.AddInParameter(dbCmd, "desc", DbType.String, item.Description);
                    DbInstance.ExecuteNonQuery(dbCmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 根据类型编号查询工作流类型ID
        /// </summary> 
        public DataTable SelectWorkFlowTypeID(string typeId)
        {
            // Maps a category code (TypeID) to its numeric id. An unknown code gives an empty
            // table, and a code stored more than once gives several rows.
            string strSql = "select id from wf_maintype  where  typeId =@typeId";
            try
            {
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCmd, "typeId", DbType.String, typeId);
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询当前用户委托他人办公的规则列表
        /// </summary> 
        public DataTable SelectWorkFlowEntrust(int flowId)
        {
            string strSql = "";
            // Four query variants cover admin or not, crossed with one flow or all flows. With
            // flowId above 0, an inner join keeps only rules tied to that current flow. With 0 or
            // less, a left join keeps every rule and shows an empty FlowName when no current flow
            // shares the rule's TopFlowID. Non-admins see only rules where they are the delegating
            // user (OldUser), and all variants list the newest rule id first.
            if (base.CurrentUserInfo.IsAdmin)
            {
                if (flowId > 0)
                {
                    // flowId is an int, so formatting it into the text adds only digits; the user
                    // value stays a bound parameter.
                    strSql = string.Format(@"select a.ID,b.TypeID as OldTypeID,b.Name as OldName,c.TypeID as NewTypeID,c.Name as NewName,d.FlowName,d.FlowID,a.BeginDate,a.EndDate 
                                from WF_UserReplace a inner join CRM_Employee b on a.OldUser=b.TypeID  
                                inner join CRM_Employee c on a.NewUser=c.TypeID  
                                inner join WF_Main d on a.TopFlowID=d.TopFlowID and d.IsNew=1 and d.FlowID={0} order by a.ID desc", flowId);
                }
                else
                {
                    strSql = @"select a.ID,b.TypeID as OldTypeID,b.Name as OldName,c.TypeID as NewTypeID,c.Name as NewName,FlowName=isnull(d.FlowName,''),d.FlowID,a.BeginDate,a.EndDate 
                                from WF_UserReplace a inner join CRM_Employee b on a.OldUser=b.TypeID 
                                inner join CRM_Employee c on a.NewUser=c.TypeID 
                                left join WF_Main d on a.TopFlowID=d.TopFlowID and d.IsNew=1 order by a.ID desc";
                }
            }
            else
            {
                if (flowId > 0)
                {
                    strSql = string.Format(@"select a.ID,b.TypeID as OldTypeID,b.Name as OldName,c.TypeID as NewTypeID,c.Name as NewName,d.FlowName,d.FlowID,a.BeginDate,a.EndDate 
                                from WF_UserReplace a inner join CRM_Employee b on a.OldUser=b.TypeID 
                                inner join CRM_Employee c on a.NewUser=c.TypeID 
                                inner join WF_Main d on a.TopFlowID=d.TopFlowID and d.IsNew=1 and d.FlowID={0} 
                                 where a.OldUser=@oldUser order by a.ID desc", flowId);
                }
                else
                {
                    strSql = @"select a.ID,b.TypeID as OldTypeID,b.Name as OldName,c.TypeID as NewTypeID,c.Name as NewName,FlowName=isnull(d.FlowName,''),d.FlowID,a.BeginDate,a.EndDate 
                                from WF_UserReplace a inner join CRM_Employee b on a.OldUser=b.TypeID 
                                inner join CRM_Employee c on a.NewUser=c.TypeID 
                                left join WF_Main d on a.TopFlowID=d.TopFlowID and d.IsNew=1 
                                where a.OldUser=@oldUser order by a.ID desc";
                }
            }
            
            try
            {
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    // oldUser is bound for all four variants, although the admin texts do not
                    // reference it.
                    DbInstance.AddInParameter(dbCmd, "oldUser", DbType.String, base.CurrentUserInfo.TypeID);
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }




        /// <summary>
        /// Saves delegation rules for the current user by handing a serialized list to
        /// spCRM_WFUserReplaceAdd; the procedure defines the layout of data. Nothing is returned,
        /// so failures show up only as exceptions.
        /// </summary>
        public void Update(string data)
        {
            string spName = "spCRM_WFUserReplaceAdd";
            try
            {
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand(spName))
                {
                    DbInstance.AddInParameter(dbCmd, "employeeTypeId", DbType.String, base.CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(dbCmd, "datalist", DbType.String, data);
                    DbInstance.ExecuteNonQuery(dbCmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询当前用户有权查看的工作流
        /// </summary> 
        public DataTable selectRightWorkFlow()
        {
            string strSql = "";

            try
            {
                // Applies the same visibility rules as SelectCurUserWorkFlow, with the branches
                // written in the opposite order. The columns stay as FlowID and FlowName instead
                // of ValueID and CoObjectName.
                if (!base.CurrentUserInfo.IsAdmin)
                {
                    strSql = "select b.FlowID ,b.FlowName from fn_getUserCanSeeWorkFlow(@EmployeeTypeID) a inner join WF_Main b on a.FlowID=b.FlowID where b.isNew=1 and a.ViewRange>0 order by b.FlowID";
                }
                else
                {
                    strSql = "select b.FlowID,b.FlowName from  WF_Main b where b.isNew=1 order by b.FlowID";
                }

                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCmd, "EmployeeTypeID", DbType.String, base.CurrentUserInfo.TypeID);
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

        }

        /// <summary>
        /// 查询当前用户委托他人办公的单个规则
        /// </summary> 
        public DataTable SelectDeletegateItem(int id)
        {
            try
            {
                // Every join is a left join, so a rule still comes back when its employees or flow
                // are missing. Those columns are then null, and FlowName is an empty string. The
                // rows are built in a derived table and then filtered by the rule ID.
                string strSql = @"select * from (select a.ID,b.TypeID as OldTypeID,b.Name as OldName,c.TypeID as NewTypeID,c.Name as NewName,FlowName=isnull(d.FlowName,''),d.FlowID,a.BeginDate,a.EndDate 
                                from WF_UserReplace a left join CRM_Employee b on a.OldUser=b.TypeID 
                                left join CRM_Employee c on a.NewUser=c.TypeID 
                                left join WF_Main d on a.TopFlowID=d.TopFlowID and d.IsNew=1 ) as tb where ID=@id";
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCmd, "id", DbType.Int32, id);
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除委托记录
        /// </summary>
        /// <param name="id"></param>
        public  void DeleteGate(int id)
        {
            // Deletes one delegation rule by id. The current user's TypeID goes along, so any
            // ownership check happens inside spCRM_WFUserReplaceDel.
            string spName = "spCRM_WFUserReplaceDel";
            try
            {
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand(spName))
                {
                    DbInstance.AddInParameter(dbCmd, "employeeTypeId", DbType.String, base.CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(dbCmd, "id", DbType.Int32, id);
                    DbInstance.ExecuteNonQuery(dbCmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询指定条件的工作流日志列表
        /// </summary>
        /// <param name="oldId">旧用户typeId</param>
        /// <param name="newId">新用户typeId</param>
        /// <param name="LowerDate">受理时间从</param>
        /// <param name="UpperDate">受理时间到</param>
        /// <param name="createTypeId">创建人</param>
        /// <param name="pageNo">当前页码</param>
        /// <returns></returns>
        public DataTable SelectWorkFlowLog(string oldId, string newId,DateTime? LowerDate,DateTime? UpperDate,string createTypeId, int pageNo)
        {
            // Every filter value is passed as given, including null dates, so
            // spCRM_WFUserReplaceLog decides how empty filters are treated.
            string spName = "spCRM_WFUserReplaceLog";
            try
            {
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand(spName))
                {
                    DbInstance.AddInParameter(dbCmd, "creatorTypeId", DbType.String, createTypeId);
                    DbInstance.AddInParameter(dbCmd, "oldUserTypeId", DbType.String, oldId);
                    DbInstance.AddInParameter(dbCmd, "newUserTypeId", DbType.String, newId);
                    DbInstance.AddInParameter(dbCmd, "lowerDate", DbType.DateTime, LowerDate);
                    DbInstance.AddInParameter(dbCmd, "upperDate", DbType.DateTime, UpperDate);
                    // The page number goes in as a string under the name PaegNo; that name must
                    // match the procedure's parameter exactly as spelled.
                    DbInstance.AddInParameter(dbCmd, "PaegNo", DbType.String, pageNo);
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;

            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询工作流的详细信息
        /// </summary>
        /// <param name="flowId">工作流Id</param>
        /// <returns></returns>
        public DataTable SelectWorkFlowDetail(int flowId)
        {
            try
            {
                // Returns one row per node of the flow, with the flow's header columns and a label
                // for NodeIdForWrite. For nodes whose WritorMode is not 4, the label comes from
                // CRM_Department when the mode is 3 or 31, from CRM_DutyTable when it is 7, and is
                // empty otherwise. Mode-4 nodes take their label from CRM_LimitTempletNew through
                // an inner join, so a mode-4 node with no matching template is dropped. UNION
                // rather than UNION ALL also removes fully identical rows.
                string strSql = @"select a.*,b.FlowName,b.Description,b.FlowType,b.Type,b.IsNew,b.IsDraft,c.Name as TypeName,NodeIdForWriteLabel=case a.WritorMode when 3 then isnull(d.Name,'') when 31 then isnull(d.Name,'') when 7 then isnull(f.Name,'') else '' end 
	                    from WF_Nodes a inner join WF_Main b on a.FlowID=b.FlowID 
	                    left join WF_MainType c on c.ID=b.Type 
	                    left join CRM_Department d on a.NodeIdForWrite=d.TypeID 
	                    left join CRM_DutyTable f on a.NodeIdForWrite=f.TypeID 
	                    where a.FlowID=@flowId and a.WritorMode<>4 
	                    union 
	                    select a.*,b.FlowName,b.Description,b.FlowType,b.Type,b.IsNew,b.IsDraft,c.Name as TypeName,NodeIdForWriteLabel=isnull(e.Name,'') 
	                    from WF_Nodes a inner join WF_Main b on a.FlowID=b.FlowID 
	                    left join WF_MainType c on c.ID=b.Type 
	                    inner join CRM_LimitTempletNew e on a.NodeIdForWrite=e.ID and a.WritorMode=4 
	                    where a.FlowID=@flowId";
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCmd, "flowId", DbType.Int32, flowId);
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据节点查询表单
        /// </summary>
        /// <param name="nodeId"></param>
        /// <returns></returns>
        public DataTable SelectFormByNode(int nodeId)
        {
            try
            {
                // The inner query picks the node's FormID. If no node has that id, the outer
                // filter compares ID with NULL and the result is empty.
                string strSql = @"select id,name from CRM_CustomHtml where ID=(select Formid from WF_Nodes where nodeid=@nodeId)";
                
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCmd, "nodeId", DbType.Int32, nodeId);
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据TypeId列表获取表单列表
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        public DataTable SelectFormListByIds(string ids)
        {
            try
            {
                // Turns the comma list into trimmed, non-empty ids with one placeholder each. For
                // example, "3, 7,,9" becomes the ids 3, 7 and 9 with the text in(@id0,@id1,@id2).
                // An empty or null list becomes in(null), which matches no row and returns an
                // empty table.
                string[] idList = SplitValueList(ids);
                string strSql = "select ID,Name from CRM_CustomHtml where ID in(" + BuildParameterList("id", idList.Length) + ")";
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    for (int i = 0; i < idList.Length; i++)
                    {
                        // Names are built as "id" plus the index to line up with the placeholders
                        // from BuildParameterList; both indexes start at 0 and run to the same
                        // count.
                        DbInstance.AddInParameter(dbCmd, "id" + i, DbType.String, idList[i]);
                    }
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据节点查询表单字段
        /// </summary>
        public DataTable SelectFieldLimitByNode(int nodeId, int formId = 0)
        {
            try
            {
                string strSql = "";
                // With formId above 0, the query is narrowed to that form by appending the int
                // directly to the text; with 0 or less, the field rights of every form at the node
                // are returned. Both variants sort by form name and then field name. The inner
                // joins drop rights whose form or field has no matching row.
                if (formId > 0)
                {
                    strSql = @"select a.*,b.Name as FormName,c.Name as FieldName from WF_FieldLimit a inner join CRM_CustomHtml b on a.FormID=b.ID inner join CRM_CustomConfigNew c on a.FieldID=c.ID where a.NodeID=@nodeId and a.FormID=" + formId + @" order by b.Name,c.Name";
                }
                else
                {
                    strSql = @"select a.*,b.Name as FormName,c.Name as FieldName from WF_FieldLimit a inner join CRM_CustomHtml b on a.FormID=b.ID inner join CRM_CustomConfigNew c on a.FieldID=c.ID where a.NodeID=@nodeId order by b.Name,c.Name";
                }

                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCmd, "nodeId", DbType.Int32, nodeId);
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 根据实例和用户查询字段权限
        /// </summary>
        /// <param name="curUserInfo">当前用户</param>
        /// <param name="instanceTypeId">工作流实例typeId</param>
        /// <param name="nodeId">节点Id</param>
        /// <returns></returns>
        public DataTable SelectFieldLimitByNode(LoginUserInfo curUserInfo, string instanceTypeId,int nodeId)
        {
            // This overload works on a running instance rather than on the design. The procedure
            // receives the user, the instance's TypeID and the node, and returns the field rights
            // for that combination.
            string spName = "spCRM_WFGetFieldLimit";
            try
            {
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand(spName))
                {
                    DbInstance.AddInParameter(dbCmd, "UserTypeId", DbType.String, curUserInfo.TypeID);
                    DbInstance.AddInParameter(dbCmd, "WfTypeId", DbType.String, instanceTypeId);
                    DbInstance.AddInParameter(dbCmd, "NodeID", DbType.Int32, nodeId);
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据节点查询传阅配置
        /// </summary>
        public DataTable SelectWritorsByNode(int nodeId)
        {
            try
            {
                // Combines two kinds of circulation entries for the node. Flag 0 rows point to one
                // login user and take that employee's name; Flag 1 rows point to a permission
                // template and take its name. UNION ALL keeps the column names of the first
                // select, so the template name also arrives as OpName, not LoginName.
                string strSql = @"select * from (select b.ID,c.Name as OpName,a.Flag from WF_Writor a 
inner join CRM_LoginUser b ON a.UserID = b.ID 
inner join CRM_Employee c on b.InnerObjectTypeID=c.TypeID
WHERE a.NodeID=@nodeId and a.flag=0 
union all
select c.ID,c.Name as LoginName,a.Flag from WF_Writor a 
inner JOIN CRM_LimitTempletNew c ON a.UserID = c.ID  
WHERE a.NodeID=@nodeId and a.flag=1) a";

                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCmd, "nodeId", DbType.Int32, nodeId);
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据节点查询审批流程
        /// </summary>
        public DataTable SelectExamerDetailByNode(int nodeId)
        {
            try
            {
                // AuditorValueText turns the stored AuditorValue into a display name according to
                // AuditorRange: 1 looks it up as a permission template, 2 as a duty, 3 as a
                // department, and any other range shows the raw value. isnull turns a failed
                // lookup into an empty string. Rows come back in OrderNum order.
                string strSql = @"select a.*,AuditorValueText=case a.AuditorRange when 1 then isnull(c.Name,'') when 2 then isnull(d.Name,'') when 3 then isnull(b.Name,'') else isnull(a.AuditorValue,'') end from WF_ExaminerDetail a 
                          left join CRM_Department b on a.AuditorValue=b.TypeID 
                          left join CRM_LimitTempletNew c on a.AuditorValue=c.ID 
                          left join CRM_DutyTable d on a.AuditorValue=d.TypeID 
                          where a.NodeID=@nodeId order by a.OrderNum";

                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCmd, "nodeId", DbType.Int32, nodeId);
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据明细查询流程审批条件
        /// </summary>
        public DataTable SelectExamerConditionByDetailId(int detailId)
        {
            try
            {
                // Returns every condition row attached to one approval detail; an unknown id gives
                // an empty table.
                string strSql = @"select * from WF_ExaminerDetail_Condition where DetailId=@detailId";

                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCmd, "detailId", DbType.Int32, detailId);
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }




        /// <summary>
        /// 根据节点查询审批流程操作人
        /// </summary>
        public DataTable SelectExamerOperatorsByDetailId(int detailId)
        {
            try
            {
                // The inner joins through CRM_LoginUser to CRM_Employee drop approvers with no
                // matching login or employee row. The rest are listed in Sort order, with the
                // employee name as UserName.
                string strSql = @"select a.*,c.Name as UserName from WF_Examiner a inner join CRM_LoginUser b ON a.UserID = b.ID inner join CRM_Employee c on b.InnerObjectTypeID=c.TypeID where a.DetailId=@detailId order by a.Sort";

                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCmd, "detailId", DbType.Int32, detailId);
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据节点查询新字段定义
        /// </summary>
        public DataTable SelectNewfieldByNode(int nodeId)
        {
            try
            {
                // Returns every new-field definition attached to the node, in no set order.
                string strSql = @"SELECT * FROM WF_NewFields WHERE NodeID =@nodeId ";

                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCmd, "nodeId", DbType.Int32, nodeId);
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

        }

        /// <summary>
        /// 根据工作流Id查询节点流转
        /// </summary>
        /// <param name="wfId">工作流Id</param>
        /// <returns></returns>
        public DataTable SelectNodeFlowByWF(int wfId)
        {
            try
            {
                // Picks every transition whose source (sNodeID) or destination (dNodeID) is a node
                // of the flow. Because this is one select with OR, a transition with both ends in
                // the flow appears only once.
                string strSql = "select * from WF_NodeFlow where sNodeID in(select NodeID from WF_Nodes where FlowId=@wfId) or dNodeID in(select NodeID from WF_Nodes where FlowId=@wfId)";

                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCmd, "wfId", DbType.Int32, wfId);
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }


        }

        /// <summary>
        /// 根据指定的节点流转查询流转条件
        /// </summary>
        /// <param name="nodeflowId"></param>
        /// <returns></returns>
        public DataTable SelectNodeFlowConditionByNodeFlow(int nodeflowId)
        {
            try
            {
                // Only the five columns a transition condition needs are returned, not the row id
                // or NodeFlowId.
                string strSql = "select FormId,FieldName,Condition,DataValue,Type from WF_NodeFlow_Condition where NodeFlowId=@nodeflowId";

                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCmd, "nodeflowId", DbType.Int32, nodeflowId);
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

        }

        /// <summary>
        /// 根据节点流转Id查询Z型点
        /// </summary>
        /// <param name="nodeflowId">节点流转</param>
        /// <returns></returns>
        public DataTable SelectZPointByNodeFlow(int nodeflowId)
        {
            try
            {
                // The bend points of one transition come back in ascending id order, the only
                // ordering this query provides.
                string strSql = "select * from WF_ZNodes where NodeFlowId=@nodeflowId order by id";

                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCmd, "nodeflowId", DbType.Int32, nodeflowId);
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

        }


         /// <summary>
        /// 根据关键词获取表单名称列表
        /// </summary>
        /// <param name="keyWords"></param>
        /// <returns></returns>
        public DataTable SelectCustomFormlist(string keyWords)
        {
            try
            {
                // The keyword passes through ReplaceSqlInjectChar and is placed inside a LIKE
                // '%...%' pattern, so it matches anywhere in the name. Only rows with flag = 1 and
                // CoObject 'Form' are listed, newest id first.
                string strSql = "select id,name from CRM_CustomHtml where flag=1 and Name like'%" + keyWords.ReplaceSqlInjectChar() + "%' and CoObject='Form' order by id desc";
                return DbInstance.ExecuteDataSet(CommandType.Text, strSql).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询指定表单字段名称的字段列表
        /// </summary>
        /// <param name="formIds">表单Id集，英文逗号分隔</param>
        /// <param name="fieldName">字段名称</param>
        /// <returns></returns>
        public DataTable SelectFieldsByForms(string formIds, string fieldName)
        {
            try
            {
                // Form ids go through the same split-and-placeholder path as SelectFormListByIds.
                // The field name passes through ReplaceSqlInjectChar and is embedded in a LIKE
                // pattern. The left join keeps fields whose form has no CRM_CustomHtml row, with
                // FormName null, and fields with IsDel other than 0 are excluded.
                string[] formIdList = SplitValueList(formIds);
                string strSql = "select a.*,a.ConfigType as FormID,b.Name as FormName from CRM_CustomConfigNew a left join CRM_CustomHtml b on a.ConfigType=b.ID where a.ConfigType in(" + BuildParameterList("formId", formIdList.Length) + ") and a.Name like'%" + fieldName.ReplaceSqlInjectChar() + "%' and a.IsDel=0 order by b.Name,a.Name";
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    for (int i = 0; i < formIdList.Length; i++)
                    {
                        DbInstance.AddInParameter(dbCmd, "formId" + i, DbType.String, formIdList[i]);
                    }
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 查询部门列表
        /// </summary>
        public DataTable SelectDepartmentList()
        {
            try
            {
                // Departments come back in orderTypeID order, each with its ParentID.
                string strSql = "select ID,Name,TypeID,ParentID from CRM_Department order by orderTypeID";
                return DbInstance.ExecuteDataSet(CommandType.Text, strSql).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询职务列表
        /// </summary>
        public DataTable SelectDutyList()
        {
            try
            {
                // Duties come back ordered by TypeID, with only name and code.
                string strSql = "select Name,TypeID from CRM_DutyTable order by TypeID";
                return DbInstance.ExecuteDataSet(CommandType.Text, strSql).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据类型编号查询对象(人员、部门、职务)
        /// </summary>
        public DataTable SelectObjectsByIds(WorkFlowCoSysObject sysObj, string typeIds)
        {
            try
            {
                // Builds a quoted SQL list by hand: single quotes in the input are doubled, the
                // whole string is wrapped in quotes, and each comma becomes ','. For "E1,E2" this
                // gives 'E1','E2', and for O'K it gives 'O''K'. Spaces are kept, so "E1, E2" gives
                // 'E1',' E2', and a null input becomes ''.
                typeIds = "'" + (typeIds ?? "").Replace("'", "''") + "'";
                typeIds = typeIds.Replace(",", "','");
                string strSql = "";
                // For employees, the list is matched against CRM_LoginUser.ID, not the employee
                // TypeID, and the result is ordered by that login id. Departments and duties are
                // matched on their TypeID.
                if (sysObj == WorkFlowCoSysObject.Employee)
                {
                    strSql = "select b.Name,b.TypeID from CRM_LoginUser a inner join CRM_Employee b on a.InnerObjectTypeID=b.TypeID where a.ID in (" + typeIds + ") order by a.ID";
                }
                else if (sysObj == WorkFlowCoSysObject.Department)
                {
                    strSql = "select Name,TypeID from CRM_Department where TypeID in (" + typeIds + ") order by TypeID";
                }
                else if (sysObj == WorkFlowCoSysObject.Duty)
                {
                    strSql = "select Name,TypeID from CRM_DutyTable where TypeID in (" + typeIds + ") order by TypeID";
                }
                else
                {
                    // Any other object type runs a query whose WHERE 1=2 returns no rows but still
                    // yields a table with Name and TypeID columns, so callers get the same shape
                    // in every case.
                    strSql = "select Name='''',TypeID='''' where 1=2";
                }
                return DbInstance.ExecuteDataSet(CommandType.Text, strSql).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询权限模板
        /// </summary>
        /// <param name="tempName"></param>
        /// <returns></returns>
        public DataTable SelectLimitTemplet(string tempName)
        {
            try
            {
                // Only entries with IsTemplet = 1 count as templates. The name filter passes
                // through ReplaceSqlInjectChar and matches anywhere in the name, and the name is
                // returned as OpName, like the operator lists.
                string strSql = "select ID,Name as OpName from CRM_LimitTempletNew where Name like'%" + tempName.ReplaceSqlInjectChar() + "%' and IsTemplet=1";
                return DbInstance.ExecuteDataSet(CommandType.Text, strSql).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 判断工作流是否被使用
        /// </summary>
        /// <param name="flowId">流程Id</param>
        /// <returns>1：已使用，0未使用</returns>
        public int SelectWorkflowUsing(int flowId)
        {
            try
            {
                // An instance counts as using the flow only while its isEnd is 0 or 1; other isEnd
                // values, and NULL, leave the flow unused. The int flowId is appended directly.
                string strSql = "select 1 from WF_Instance where FlowID="+flowId+" and isEnd in(0,1)";
                // All matching rows are read into a DataSet and only their count is checked: any
                // row gives 1, and none gives 0.
                return DbInstance.ExecuteDataSet(CommandType.Text, strSql).Tables[0].Rows.Count > 0 ? 1 : 0;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询用户列表
        /// </summary>
        public DataTable SelectOperatorList(string keyWords,string departmentTypeId,string groupId, int styleId)
        {
            try
            {
                string strSql = "";
                string strWhereSql = "";
                string strJoinSql = "";
                // Each optional filter is appended only when given. A non-empty department adds an
                // exact match on b.Department, and a styleId above 0 adds a style match. A
                // non-empty groupId adds both a join to CRM_UserLimitTempletMap and a bound
                // @groupId. For example, keyWords "li", department "", groupId "" and styleId 2
                // produce where b.Name like '%li%' and b.Style=2.
                if (departmentTypeId != "")
                {
                    strWhereSql += " and b.Department='" + departmentTypeId.ReplaceSqlInjectChar() + "' ";
                }
                if (styleId > 0)
                {
                    strWhereSql += " and b.Style=" + styleId + " ";
                }
                if (groupId != "")
                {
                    strWhereSql += " and c.LimitTempletID=@groupId ";
                    strJoinSql += " inner join CRM_UserLimitTempletMap c on b.TypeID=c.UserTypeID ";
                }
                // strJoinSql has to sit before the WHERE clause and strWhereSql after the name
                // test, because every appended filter starts with "and".
                strSql = "select a.ID,b.Name as OpName from CRM_LoginUser a \r\n                        inner join CRM_Employee b on a.InnerObjectTypeID=b.TypeID " + strJoinSql + "where b.Name like'%" + keyWords.ReplaceSqlInjectChar() + "%'" + strWhereSql;
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    // This check must stay in step with the one that adds the join text. Binding
                    // @groupId without that text, or the reverse, leaves the SQL and its
                    // parameters out of line.
                    if (groupId != "")
                    {
                        DbInstance.AddInParameter(dbCmd, "groupId", DbType.String, groupId);
                    }
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询部门风格
        /// </summary>
        public DataTable SelectOperatorStyle()
        {
            try
            {
                // Returns every row of CRM_EmployeeStyle in SortOrder order.
                string strSql = "SELECT * FROM [CRM_EmployeeStyle] ORDER BY SortOrder";
                return DbInstance.ExecuteDataSet(CommandType.Text, strSql).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 保存工作流
        /// </summary> 
        public int InsertWFDesign(int flowID, string mainName, int mainType, int isDraft, string mainDescrip, int flowType, string nodeInfo, string lineInfo, string lineZPoint, string copers, string writers, string fieldsLimit, string examinerDetail, string examCondition, string examiners, string numFields, string picFields, string coSysObject, out string errMsg)
        {
            // errMsg starts empty and stays empty on success. mainID starts at 0 and is replaced
            // by the procedure's output.
            errMsg = "";
            int mainID = 0;
            string strSpName = "spCRM_WorkFlowAdd";
            try
            {
                // The whole flow design arrives as serialized strings: nodes, lines, bend points,
                // participants, field rights, approval details, conditions and examiners, number
                // and picture fields. spCRM_WorkFlowAdd saves it all in one call and defines the
                // format of each string.
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand(strSpName))
                {
                    DbInstance.AddInParameter(dbCmd, "@flowID", DbType.Int32, flowID);
                    DbInstance.AddInParameter(dbCmd, "@mainName", DbType.String, mainName);
                    DbInstance.AddInParameter(dbCmd, "@mainType", DbType.Int32, mainType);
                    DbInstance.AddInParameter(dbCmd, "@isDraft", DbType.Int32, isDraft);
                    DbInstance.AddInParameter(dbCmd, "@mainDescrip", DbType.String, mainDescrip);
                    DbInstance.AddInParameter(dbCmd, "@flowType", DbType.Int32, flowType);
                    DbInstance.AddInParameter(dbCmd, "@nodeInfo", DbType.String, nodeInfo);
                    DbInstance.AddInParameter(dbCmd, "@linesInfo", DbType.String, lineInfo);
                    DbInstance.AddInParameter(dbCmd, "@lineZPoint", DbType.String, lineZPoint);
                    DbInstance.AddInParameter(dbCmd, "@copers", DbType.String, copers);
                    DbInstance.AddInParameter(dbCmd, "@writers", DbType.String, writers);
                    DbInstance.AddInParameter(dbCmd, "@fieldsLimit", DbType.String, fieldsLimit);
                    DbInstance.AddInParameter(dbCmd, "@examinerDetail", DbType.String, examinerDetail);
                    DbInstance.AddInParameter(dbCmd, "@examCondition", DbType.String, examCondition);
                    DbInstance.AddInParameter(dbCmd, "@examiners", DbType.String, examiners);
                    DbInstance.AddInParameter(dbCmd, "@numFields", DbType.String, numFields);
                    DbInstance.AddInParameter(dbCmd, "@picFields", DbType.String, picFields);
                    DbInstance.AddInParameter(dbCmd, "@CoSysObject", DbType.String, coSysObject); //协作对象

                    // The new flow id comes back through @mainID. Size 0 is passed because an
                    // Int32 output needs no length.
                    DbInstance.AddOutParameter(dbCmd, "@mainID", DbType.Int32, 0);
                    DbInstance.ExecuteNonQuery(dbCmd);
                    // A DBNull in @mainID makes Convert.ToInt32 throw InvalidCastException, which
                    // lands in the general catch and turns into -1.
                    mainID = Convert.ToInt32(DbInstance.GetParameterValue(dbCmd, "@mainID"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                // Unlike most methods here, database and other failures are not rethrown: the
                // message goes to errMsg and -1 is returned, so callers must test for -1. A
                // CrmCustomException still propagates.
                errMsg = dbex.Message;
                mainID = -1;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                errMsg = ex.Message;
                mainID = -1;
            }
            return mainID;
        }

        /// <summary>
        /// 修改工作流
        /// </summary> 
        public int UpadateWFDesign(int flowID, string mainName, int mainType, int isDraft, string mainDescrip, string deleteNodeids, string nodeInfo, string lineInfo, string lineZPoint, string copers, string writers, string fieldsLimit, string examinerDetail, string examCondition, string examiners, string numFields, string picFields, out string errMsg)
        {
            errMsg = "";
            // There is no output parameter, so on success the method returns the flowID it was
            // given. As in InsertWFDesign, -1 with errMsg set means failure.
            int mainID = flowID;
            string strSpName = "spCRM_WorkFlowUpdate";
            try
            {
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand(strSpName))
                {
                    DbInstance.AddInParameter(dbCmd, "@mainID", DbType.Int32, flowID);
                    DbInstance.AddInParameter(dbCmd, "@mainName", DbType.String, mainName);
                    DbInstance.AddInParameter(dbCmd, "@mainType", DbType.Int32, mainType);
                    DbInstance.AddInParameter(dbCmd, "@isDraft", DbType.Int32, isDraft);
                    DbInstance.AddInParameter(dbCmd, "@mainDescrip", DbType.String, mainDescrip);                    
                    // deleteNodeids lists the nodes to remove. Unlike spCRM_WorkFlowAdd, this
                    // procedure takes no flow type and no collaboration-object input.
                    DbInstance.AddInParameter(dbCmd, "@deleteNodeids", DbType.String, deleteNodeids);
                    DbInstance.AddInParameter(dbCmd, "@nodeInfo", DbType.String, nodeInfo);                    
                    DbInstance.AddInParameter(dbCmd, "@linesInfo", DbType.String, lineInfo);
                    DbInstance.AddInParameter(dbCmd, "@lineZPoint", DbType.String, lineZPoint);
                    DbInstance.AddInParameter(dbCmd, "@copers", DbType.String, copers);
                    DbInstance.AddInParameter(dbCmd, "@writers", DbType.String, writers);
                    DbInstance.AddInParameter(dbCmd, "@fieldsLimit", DbType.String, fieldsLimit);
                    DbInstance.AddInParameter(dbCmd, "@examinerDetail", DbType.String, examinerDetail);
                    DbInstance.AddInParameter(dbCmd, "@examCondition", DbType.String, examCondition);
                    DbInstance.AddInParameter(dbCmd, "@examiners", DbType.String, examiners);
                    DbInstance.AddInParameter(dbCmd, "@numFields", DbType.String, numFields);
                    DbInstance.AddInParameter(dbCmd, "@picFields", DbType.String, picFields);
                    DbInstance.ExecuteNonQuery(dbCmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                errMsg = dbex.Message;
                mainID = -1;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                errMsg = ex.Message;
                mainID = -1;
            }
            return mainID;
        }

        /// <summary>
        /// 删除工作流
        /// </summary> 
        public void DeleteWorkFlow(int flowId)
        {
            // The current user's TypeID is sent with the flow id, so any permission check for the
            // delete happens inside spCRM_WF_Del.
            string strSpName = "spCRM_WF_Del";
            try
            {
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand(strSpName))
                {
                    DbInstance.AddInParameter(dbCmd, "@EmployeeTypeId", DbType.String, base.CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(dbCmd, "@FlowID", DbType.Int32, flowId);
                    DbInstance.ExecuteNonQuery(dbCmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 查询工作流权限
        /// </summary> 
        public DataTable SelectWorkFlowRight(string groupName, int IsTemplet, int topFlowID, string department)
        {
            string strSql = "";
            // IsTemplet other than 1 lists individual users, and 1 lists permission templates. In
            // both, the right join keeps every candidate even without a stored right, and isnull
            // turns missing rights into ViewRange -1, OperLimit 0 and ViewForm 0. The join also
            // requires IsType 0, this topFlowID and IsTemp equal to IsTemplet, so a template's
            // right never attaches to a user with the same id.
            if (IsTemplet != 1)
            {
               // Users mapped to any permission template are excluded, so their rights are edited
               // through the template list. The name is matched anywhere by concatenating the
               // bound @groupName into the pattern, and the department is matched as a prefix. An
               // empty department therefore matches every non-null department.
               strSql= @"select b.ID,c.Name,IsTemp=0,ViewRange=isnull(a.ViewRange,-1),OperLimit=isnull(a.OperLimit,0),ViewForm=isnull(a.ViewForm,0) 
                              from WF_FlowRangeRight a 
                              right join CRM_LoginUser b on a.UserID=b.ID and a.IsType=0 and a.WorkFlowID=@topFlowID and a.IsTemp=@istemp 
                              inner join CRM_Employee c on b.InnerObjectTypeID=c.TypeID 
                              where c.Name like'%'+@groupName+'%' and Department like ''+@department+'%' 
                              and c.TypeID not in(select UserTypeID from CRM_UserLimitTempletMap) 
                              order by b.ID desc";
            }
            else
            {
                strSql = @"select b.ID,b.Name,IsTemp=1,ViewRange=isnull(a.ViewRange,-1),OperLimit=isnull(a.OperLimit,0),ViewForm=isnull(a.ViewForm,0) 
                              from WF_FlowRangeRight a 
                              right join CRM_LimitTempletNew b on a.UserID=b.ID and a.IsType=0 and a.WorkFlowID=@topFlowID and a.IsTemp=@istemp
                              where b.IsTemplet=1 and b.Name like'%'+@groupName+'%' order by b.ID desc";
            }
            try
            {
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    // @department appears only in the user text, so it is bound only for that
                    // branch.
                    if (IsTemplet != 1)
                    {
                        DbInstance.AddInParameter(dbCmd, "@department", DbType.String, department);
                    }
                    DbInstance.AddInParameter(dbCmd, "@topFlowID", DbType.Int32, topFlowID);    
                    DbInstance.AddInParameter(dbCmd, "@groupName", DbType.String, groupName);
                    DbInstance.AddInParameter(dbCmd, "@istemp", DbType.Int32, IsTemplet);
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// Stores one right row: IsUserGroup becomes IsTemp, so 1 targets a template id and 0 a
        /// login user id, matching how SelectWorkFlowRight reads rows back. topFlowID is the key
        /// the right is saved under, and Flag is fixed at 0.
        /// </summary>
        public void UpdateWorkFlowRight(int topFlowID, int IsUserGroup, int ViewRange, int OperLimit, int ViewForm, int userId)
        {
            string strSpName = "spCRM_WFRangeRightSave";
            try
            {
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand(strSpName))
                {
                    DbInstance.AddInParameter(dbCmd, "@WorkFlowID", DbType.Int32, topFlowID);
                    DbInstance.AddInParameter(dbCmd, "@IsType", DbType.Int32, 0);   //固定为0，表示工作流权限
                    DbInstance.AddInParameter(dbCmd, "@IsTemp", DbType.Int32, IsUserGroup);
                    DbInstance.AddInParameter(dbCmd, "@UserID", DbType.Int32, userId);
                    DbInstance.AddInParameter(dbCmd, "@ViewRange", DbType.Int32, ViewRange);
                    DbInstance.AddInParameter(dbCmd, "@OperLimit", DbType.Int32, OperLimit);
                    DbInstance.AddInParameter(dbCmd, "@ViewForm", DbType.Int32, ViewForm);
                    DbInstance.AddInParameter(dbCmd, "@Flag", DbType.Int32, 0);
                    DbInstance.ExecuteNonQuery(dbCmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询我自己管护的工作流
        /// </summary> 
        public DataTable SelectMySelfWorkFlow(FlowFilter filter, string FiledName, string showType,int IsDetail, string Value1, string Value2)
        {
            string strSpName = "spCRM_WFAPP_ListMine";
            try
            {
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand(strSpName))
                {
                    // The user comes from the session, not from filter.employeeTypeID, so this
                    // list is always for whoever is signed in.
                    DbInstance.AddInParameter(dbCmd, "chvEmployeeTypeID", DbType.String, base.CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(dbCmd, "FlowID", DbType.Int32, filter.FlowID);
                    DbInstance.AddInParameter(dbCmd, "FormID", DbType.Int32, filter.FormID);
                    // FiledName, showType, IsDetail, Value1 and Value2 are forwarded untouched;
                    // spCRM_WFAPP_ListMine defines what they mean.
                    DbInstance.AddInParameter(dbCmd, "FieldName", DbType.String, FiledName);
                    DbInstance.AddInParameter(dbCmd, "showType", DbType.String, showType);
                    DbInstance.AddInParameter(dbCmd, "IsDetail", DbType.Int32, IsDetail);
                    DbInstance.AddInParameter(dbCmd, "Value1", DbType.String, Value1);
                    DbInstance.AddInParameter(dbCmd, "Value2", DbType.String, Value2);
                    DbInstance.AddInParameter(dbCmd, "dtmDateLowerLimit", DbType.DateTime, filter.DateLowerLimit);      // 受理时间从
                    DbInstance.AddInParameter(dbCmd, "dtmDateUpperLimit", DbType.DateTime, filter.DateUpperLimit);      //受理时间至
                    DbInstance.AddInParameter(dbCmd, "interunitTypeId", DbType.String, filter.Interunit);   //接洽人Id
                    DbInstance.AddInParameter(dbCmd, "serialNumber", DbType.String, filter.SerialNumber);               //编号
                    DbInstance.AddInParameter(dbCmd, "chvCreatorName", DbType.String, filter.Creator);       //创建人Id
                    DbInstance.AddInParameter(dbCmd, "chvDepartment", DbType.String, filter.department);     //部门类型Id
                    DbInstance.AddInParameter(dbCmd, "status", DbType.String, filter.FlowStatus);     //流程状态
                    // Flag is fixed at 0, and the sort field is an empty string, so no sort field
                    // is supplied from here.
                    DbInstance.AddInParameter(dbCmd, "Flag", DbType.Int32, 0);     
                    DbInstance.AddInParameter(dbCmd, "chvSortField", DbType.String, string.Empty);
                    DbInstance.AddInParameter(dbCmd, "PaegNo", DbType.Int32, filter.PageIndex);     //当前页数

                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 根据表单Id查询工作流实例
        /// </summary> 
        public DataTable SelectWorkFlowInstanceByTypeId(string typeId)
        {
            try
            {
                // Reads the instance's rows from the vwCRM_WFList view by TypeID.
                string strSql = "select * from dbo.vwCRM_WFList where TypeID=@typeId";

                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCmd, "@typeId", DbType.String, typeId);
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 根据工作流实例查询其涵盖的表单字段及其值
        /// </summary> 
        public DataTable SelectFiled(int flowId)
        {
            string strSpName = "spCRM_WFGetAllFields";
            try
            {
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand(strSpName))
                {
                    DbInstance.AddInParameter(dbCmd, "FlowID", DbType.Int32, flowId);
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询字段的值转换
        /// </summary> 
        public DataTable SelectFiledValue(int FormID, string FieldName)
        {
            try
            {
                // Returns the stored DefaultValueArray of one field, found by form id (ConfigType)
                // and exact field name.
                string strSql = "select DefaultValueArray from CRM_CustomConfigNew where ConfigType=@FormID and [name]=@FieldName";

                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCmd, "@FormID", DbType.Int32, FormID);
                    DbInstance.AddInParameter(dbCmd, "@FieldName", DbType.String, FieldName);
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询工作流涵盖的所有节点及当前状态
        /// </summary> 
        public DataTable SelectWorkFlowNode(string TypeID)
        {
            try
            {
                // Lists an instance's node path. Completed steps from WF_Instance_Steps get
                // passNode 1 and count as timed out when TimeoutType is above 0. The current
                // position from WF_Instance gets passNode 0 and ID NULL, and counts as timed out
                // when NodeOutTime is already past; a NULL NodeOutTime is treated as now, so it is
                // not timed out. Sorting by passNode descending, then ID, puts completed steps
                // first in step order and the current node last. The left join keeps steps whose
                // node has no WF_Nodes row.
                string strSql = @"select a.IsTimeOut,a.TimeoutType,a.NodeID,b.NodeName,b.NodeType from 
                    (select IsTimeOut=case when TimeoutType>0 then 1 else 0 end,ID,NodeID,passNode=1,TimeoutType
                    from WF_Instance_Steps where TypeID=@TypeID
                    union all  
                    select IsTimeOut=case when isnull(NodeOutTime,getdate())<getdate() then 1 else 0 end,ID=null,NodeID,passNode=0,isnull(NodeOutType,0) as TimeoutType
                    from WF_Instance
                    where TypeID=@TypeID) a
                    left join WF_Nodes b on a.NodeID=b.NodeID order by a.passNode desc,a.ID";

                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCmd, "TypeID", DbType.String, TypeID);
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询工作流节点的详细信息
        /// </summary> 
        public DataTable SelectWorkFlowNodeDetail(string TypeID, int NodeID, string Style)
        {
            try
            {
                // disOpinion maps Opinion 0, 1, 2, 4 and 8 to the labels not yet approved,
                // withdrawn, rejected, approved and all approved; any other code gives NULL. Rows
                // are limited to one instance, node and Style. The inner join drops entries with
                // no employee row.
                string strSql = @"select a.NodeID,a.Opinion,disOpinion= case a.Opinion   when 0 then '未审批'
                                                                               when 1 then '撤销' 
                                                                               when 2 then '否决' 
                                                                               when 4 then '通过' 
                                                                               when 8 then '全部通过' end,
                                a.Remark,a.Style,a.ModifyDate,b.Name as EmployeeName from WF_Instance_StepInfo a 
                                inner join CRM_Employee b on b.TYPEid=a.EmployeeTypeID 
                                where a.TypeID=@TypeID and a.NodeID=@NodeID and a.Style=@Style";

                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCmd, "TypeID", DbType.String, TypeID);
                    DbInstance.AddInParameter(dbCmd, "NodeID", DbType.Int32, NodeID);
                    DbInstance.AddInParameter(dbCmd, "Style", DbType.String, Style);       
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询工作流当前节点的表单信息
        /// </summary> 
        public void SelectFormIdByCurFlow(string typeId, int flowId, out int curFormId, out int curNodeId, out string curNodeName, out int curNodeType)
        {
            string strSpName = "spCRM_WFAPP_GetCurFormID";
            try
            {
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand(strSpName))
                {
                    // Asks spCRM_WFAPP_GetCurFormID for the instance's current node id, form id,
                    // node name and node type, with the current user's TypeID passed along.
                    DbInstance.AddInParameter(dbCmd, "@EmployeeTypeId", DbType.String, base.CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(dbCmd, "@FlowID", DbType.Int32, flowId);
                    DbInstance.AddInParameter(dbCmd, "@InstanceTypeID", DbType.String, typeId);
                    DbInstance.AddOutParameter(dbCmd, "@curNodeId", DbType.Int32, 0);
                    DbInstance.AddOutParameter(dbCmd, "@curFormId", DbType.Int32, 0);
                    // The node name output is declared with a size of 100.
                    DbInstance.AddOutParameter(dbCmd, "@curNodeName", DbType.String, 100);
                    DbInstance.AddOutParameter(dbCmd, "@curNodeType", DbType.Int32, 0);

                    DbInstance.ExecuteNonQuery(dbCmd);
                    curFormId = Convert.ToInt32(DbInstance.GetParameterValue(dbCmd, "@curFormId"));
                    curNodeId = Convert.ToInt32(DbInstance.GetParameterValue(dbCmd, "@curNodeId"));
                    // A DBNull name becomes an empty string through ToString. A DBNull in any int
                    // output makes Convert.ToInt32 throw, which ends in a ProgramException.
                    curNodeName = DbInstance.GetParameterValue(dbCmd, "@curNodeName").ToString();
                    curNodeType = Convert.ToInt32(DbInstance.GetParameterValue(dbCmd, "@curNodeType"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 判断流程状态
        /// </summary> 
        public void SelectStatusOfInstance(string typeId, int flowId, out int isNodeHandled, out int curNodeStatus, out int isEnd)
        {
            string strSpName = "spCRM_WFAPP_GetStatus";
            try
            {
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand(strSpName))
                {
                    DbInstance.AddInParameter(dbCmd, "@typeId", DbType.String, typeId);
                    DbInstance.AddInParameter(dbCmd, "@FlowID", DbType.Int32, flowId);
                    DbInstance.AddOutParameter(dbCmd, "@isNodeHandled", DbType.Int32, 0);
                    DbInstance.AddOutParameter(dbCmd, "@curNodeStatus", DbType.Int32, 0);
                    DbInstance.AddOutParameter(dbCmd, "@isEnd", DbType.Int32, 0);
                    DbInstance.ExecuteNonQuery(dbCmd);
                    // The three status values are read back as ints after the procedure has run; a
                    // DBNull in any of them fails the conversion.
                    isNodeHandled = Convert.ToInt32(DbInstance.GetParameterValue(dbCmd, "@isNodeHandled"));
                    curNodeStatus = Convert.ToInt32(DbInstance.GetParameterValue(dbCmd, "@curNodeStatus"));
                    isEnd = Convert.ToInt32(DbInstance.GetParameterValue(dbCmd, "@isEnd"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询当前用户对本节点是否有处理权限
        /// </summary> 
        public void SelectWorkFlowProcessInfo(string typeId, int nodeId, out int canAudit, out int canReceive,out int action,out int signId,out int receiveId)
        {
            string strSpName = "spCRM_WFAPP_CanProcess";
            try
            {
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand(strSpName))
                {
                    // Returns five values for the current user at this node of the instance:
                    // canAudit, canReceive, an action code, a SignID and a ReceiveID. CheckSign
                    // calls this method and keeps only canAudit.
                    DbInstance.AddInParameter(dbCmd, "@EmployeeTypeId", DbType.String, base.CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(dbCmd, "@TypeID", DbType.String, typeId);
                    DbInstance.AddInParameter(dbCmd, "@NodeID", DbType.Int32, nodeId);
                    DbInstance.AddOutParameter(dbCmd, "@canAudit", DbType.Int32, 0);
                    DbInstance.AddOutParameter(dbCmd, "@canReceive", DbType.Int32, 0);
                    DbInstance.AddOutParameter(dbCmd, "@Action", DbType.Int32, 0);
                    DbInstance.AddOutParameter(dbCmd, "@SignID", DbType.Int32, 0);
                    DbInstance.AddOutParameter(dbCmd, "@ReceiveID", DbType.Int32, 0);
                    DbInstance.ExecuteNonQuery(dbCmd);
                    canAudit = Convert.ToInt32(DbInstance.GetParameterValue(dbCmd, "@canAudit"));
                    canReceive = Convert.ToInt32(DbInstance.GetParameterValue(dbCmd, "@canReceive"));
                    action = Convert.ToInt32(DbInstance.GetParameterValue(dbCmd, "@Action"));
                    signId = Convert.ToInt32(DbInstance.GetParameterValue(dbCmd, "@SignID"));
                    receiveId = Convert.ToInt32(DbInstance.GetParameterValue(dbCmd, "@ReceiveID"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取指定类型的工作流实例中可达的节点
        /// </summary> 
        public DataTable SelectWorkFlowProcessNode(int flowId, string typeId, int nodeId,int includeCurNode)
        {
            string strSpName = "spCRM_WFAPP_GetProcessNode";
            try
            {
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand(strSpName))
                {
                    // The procedure works out which nodes to return; this method only forwards the
                    // user, flow, node, instance and the includeCurNode flag.
                    DbInstance.AddInParameter(dbCmd, "@EmployeeTypeId", DbType.String, base.CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(dbCmd, "@FlowID", DbType.Int32, flowId);
                    DbInstance.AddInParameter(dbCmd, "@NodeID", DbType.Int32, nodeId);
                    DbInstance.AddInParameter(dbCmd, "@InstanceTypeID", DbType.String, typeId);
                    DbInstance.AddInParameter(dbCmd, "@includecurNode",DbType.Int32,includeCurNode);

                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询已审批与建单的节点信息
        /// </summary> 
        public DataTable SelectWriteInfoByPassNode(string typeId, int? nodeId, WorkFlowNodeType nodeType)
        {
            try
            {
                string strSql = "";
                // A begin node reports the instance's creator and ModifyDate. A form-filling node
                // reports the latest circulation (Writor) entry at that node with a ModifyDate,
                // which is the value UpdateWriteFormTime sets. Any other node type throws a plain
                // Exception, which the general catch logs and rethrows as ProgramException with
                // the same message.
                if (nodeType == WorkFlowNodeType.BeginNode)
                {
                    strSql = "select b.Name as EmployeeName,a.ModifyDate from WF_Instance a left join CRM_Employee b on a.CreatorTypeID=b.TypeID where a.TypeID=@typeId";
                }
                else if (nodeType == WorkFlowNodeType.WriteFormNode)
                {
                    // nodeId is written into the text as a quoted string, and a null nodeId
                    // renders as an empty quoted string. TOP 1 with ModifyDate descending picks
                    // the most recent read.
                    strSql = "select top 1 b.Name as EmployeeName,a.ModifyDate from WF_Instance_StepInfo a left join CRM_Employee b on a.EmployeeTypeID=b.TypeID where a.TypeID=@typeId and a.NodeID='" + nodeId.ToString() + "' and a.Style='Writor' and a.ModifyDate is not null order by a.ModifyDate desc";
                }
                else
                {
                    throw new Exception("节点类型参数传递错误。");
                }
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCmd, "@typeId", DbType.String, typeId);
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询工作流审批节点信息
        /// </summary> 
        public DataTable SelectAuditInfoByTypeId(string typeId)
        {
            try
            {
                // Lists every approval (Signatary) entry of the instance with the employee name,
                // newest ModifyDate first. The left join keeps entries whose employee row is
                // missing.
                string strSql = "select b.Name as EmployeeName,a.* from WF_Instance_StepInfo a left join CRM_Employee b on a.EmployeeTypeID=b.TypeID where a.TypeID=@typeId and a.Style='Signatary' order by a.ModifyDate desc";
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCmd, "@typeId", DbType.String, typeId);
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 记录工作流实例的索引
        /// </summary> 
        public void InsertWorkFlowIndex(WorkFlowInstanceInfo wfInstance)
        {
            string strSpName = "spCRM_WFAPP_SaveIndex";
            try
            {
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand(strSpName))
                {
                    // Creates the index record for an instance. wfInstance.TypeID is sent as input
                    // and then replaced by the procedure's @TypeID output, and NodeID is
                    // overwritten too. The caller's WorkFlowInstanceInfo therefore changes in
                    // place and should be read after this call, for example before
                    // ExecuteGotoNextNode sends its TypeID and NodeID.
                    DbInstance.AddInParameter(dbCmd, "@EmployeeTypeId", DbType.String, base.CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(dbCmd, "@FlowID", DbType.Int32, wfInstance.FlowID);
                    DbInstance.AddInParameter(dbCmd, "@InstanceTypeID", DbType.String, wfInstance.TypeID);
                    DbInstance.AddInParameter(dbCmd, "@SerialNumber", DbType.String, wfInstance.SerialNumber);
                    DbInstance.AddInParameter(dbCmd, "@Subject", DbType.String, wfInstance.Subject);
                    DbInstance.AddInParameter(dbCmd, "@Department", DbType.String, wfInstance.Department);
                    // The TypeID output is sized for 30 characters.
                    DbInstance.AddOutParameter(dbCmd, "@TypeID", DbType.String, 30);
                    DbInstance.AddOutParameter(dbCmd, "@NodeID", DbType.Int32, 0);
                    DbInstance.ExecuteNonQuery(dbCmd);
                    // A DBNull TypeID output becomes an empty string, while a DBNull NodeID makes
                    // Convert.ToInt32 throw.
                    wfInstance.TypeID = DbInstance.GetParameterValue(dbCmd, "@TypeID").ToString();
                    wfInstance.NodeID = Convert.ToInt32(DbInstance.GetParameterValue(dbCmd, "@NodeID"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 判断是否进入下一个节点
        /// </summary> 
        public int ExecuteGotoNextNode(WorkFlowInstanceInfo instance, int isGotoNext, out int notifyEnd, out int notifyWritor,out int NodeId, out string errorMsg)
        {
            string strSpName = "spCRM_WFAPP_GotoNextNode";
            try
            {
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand(strSpName))
                {
                    // Moves the instance on from the node stored in instance.NodeID. Business
                    // outcomes come back through @ErrorCode and @ErrMsg, which this method returns
                    // and passes out instead of throwing. Only database and conversion failures
                    // become ProgramException.
                    DbInstance.AddInParameter(dbCmd, "@FlowID", DbType.Int32, instance.FlowID);
                    DbInstance.AddInParameter(dbCmd, "@InstanceTypeID", DbType.String, instance.TypeID);
                    DbInstance.AddInParameter(dbCmd, "@curNodeId", DbType.Int32, instance.NodeID);
                    // The WorkFlowType.WF enum value is bound as an Int32 for @FlowType.
                    DbInstance.AddInParameter(dbCmd, "@FlowType", DbType.Int32, WorkFlowType.WF);
                    DbInstance.AddInParameter(dbCmd, "@gotoNext", DbType.Int32, isGotoNext);
                    DbInstance.AddOutParameter(dbCmd, "@notifyEnd", DbType.Int32, 0);
                    DbInstance.AddOutParameter(dbCmd, "@notifyWritor", DbType.Int32, 0);
                    DbInstance.AddOutParameter(dbCmd, "@ErrorCode", DbType.Int32, 0);
                    DbInstance.AddOutParameter(dbCmd, "@ErrMsg", DbType.String, 100);
                    DbInstance.AddOutParameter(dbCmd, "@NodeId", DbType.Int32, 0);

                    DbInstance.ExecuteNonQuery(dbCmd);
                    // All outputs are read after ExecuteNonQuery, and the error code is returned
                    // last. Callers should check that code before relying on the node and notify
                    // outputs.
                    notifyEnd = Convert.ToInt32(DbInstance.GetParameterValue(dbCmd, "@notifyEnd"));
                    notifyWritor = Convert.ToInt32(DbInstance.GetParameterValue(dbCmd, "@notifyWritor"));
                    NodeId = Convert.ToInt32(DbInstance.GetParameterValue(dbCmd, "@NodeId"));
                    errorMsg = DbInstance.GetParameterValue(dbCmd, "@ErrMsg").ToString();
                    return Convert.ToInt32(DbInstance.GetParameterValue(dbCmd, "@ErrorCode"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 处理流程审批操作
        /// </summary> 
        public int ExecuteProcessNode(int flowId, string typeId, int signId, int auditAction, int curNodeId, string remark, int disMissNodeId,int isWap, out int notifySign, out int notifyEnd, out int notifyWritor, out int NodeId, out string errorMsg,string nextOutTime="",WorkFlowTimeoutType nextOutType=WorkFlowTimeoutType.NoTimeout)
        {
            string strSpName = "spCRM_WFAPP_ProcessNode";
            try
            {
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand(strSpName))
                {
                    // Records one approval action on the instance at curNodeId. signId is bound as
                    // @ID, and the action code goes in as @AutiAction.
                    DbInstance.AddInParameter(dbCmd, "@FlowID", DbType.Int32, flowId);
                    DbInstance.AddInParameter(dbCmd, "@FlowType", DbType.Int32, WorkFlowType.WF);
                    DbInstance.AddInParameter(dbCmd, "@TypeId", DbType.String, typeId);
                    DbInstance.AddInParameter(dbCmd, "@ID", DbType.Int32, signId);
                    DbInstance.AddInParameter(dbCmd, "@AutiAction", DbType.Int32, auditAction);
                    DbInstance.AddInParameter(dbCmd, "@curNode", DbType.Int32, curNodeId);
                    // Style is fixed to 'Signatary', the same value the approval queries in this
                    // class filter on.
                    DbInstance.AddInParameter(dbCmd, "@Style", DbType.String, "Signatary");
                    DbInstance.AddInParameter(dbCmd, "@Remark", DbType.String, remark);
                    DbInstance.AddInParameter(dbCmd, "@disMissNodeId", DbType.Int32, disMissNodeId);

                    // nextOutTime defaults to an empty string and nextOutType to
                    // WorkFlowTimeoutType.NoTimeout, which is sent as its int value, so callers
                    // that omit them send those defaults.
                    DbInstance.AddInParameter(dbCmd, "@nextOutTime", DbType.String, nextOutTime);
                    DbInstance.AddInParameter(dbCmd, "@nextOutType", DbType.Int32, (int)nextOutType);
                    DbInstance.AddInParameter(dbCmd, "@isWap", DbType.Int32, isWap);
                    DbInstance.AddOutParameter(dbCmd, "@notifySign", DbType.Int32, 0);
                    DbInstance.AddOutParameter(dbCmd, "@notifyEnd", DbType.Int32, 0);
                    DbInstance.AddOutParameter(dbCmd, "@notifyWritor", DbType.Int32, 0);
                    DbInstance.AddOutParameter(dbCmd, "@ErrorCode", DbType.Int32, 0);
                    DbInstance.AddOutParameter(dbCmd, "@ErrMsg", DbType.String, 100);
                    DbInstance.AddOutParameter(dbCmd, "@NodeId", DbType.Int32, 0);
                    
                    DbInstance.ExecuteNonQuery(dbCmd);

                    notifySign = Convert.ToInt32(DbInstance.GetParameterValue(dbCmd, "@notifySign"));
                    notifyEnd = Convert.ToInt32(DbInstance.GetParameterValue(dbCmd, "@notifyEnd"));
                    notifyWritor = Convert.ToInt32(DbInstance.GetParameterValue(dbCmd, "@notifyWritor"));
                    NodeId = Convert.ToInt32(DbInstance.GetParameterValue(dbCmd, "@NodeId"));
                    errorMsg = DbInstance.GetParameterValue(dbCmd, "@ErrMsg").ToString();
                    // As in ExecuteGotoNextNode, the procedure's own error code is the return
                    // value, and errorMsg holds its message.
                    return Convert.ToInt32(DbInstance.GetParameterValue(dbCmd, "@ErrorCode"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 生成新协作到流程中
        /// </summary> 
        public void InsertProcessUser(int flag, int flowId, string typeId, int nextNodeId, string employeeTypeId, string style)
        {
            string strSpName = "spCRM_WFAPP_AddProcessUser";
            try
            {
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand(strSpName))
                {
                    // Adds a user to the instance at nextNodeId, with flag and style forwarded
                    // untouched. employeeTypeId comes from the caller rather than from
                    // CurrentUserInfo.
                    DbInstance.AddInParameter(dbCmd, "@Flag", DbType.Int32, flag);
                    DbInstance.AddInParameter(dbCmd, "@TypeID", DbType.String, typeId);
                    DbInstance.AddInParameter(dbCmd, "@FlowID", DbType.Int32, flowId);
                    DbInstance.AddInParameter(dbCmd, "@NodeID", DbType.Int32, nextNodeId);
                    DbInstance.AddInParameter(dbCmd, "@EmployeeTypeId", DbType.String, employeeTypeId);
                    DbInstance.AddInParameter(dbCmd, "@Style", DbType.String, style);
                    DbInstance.ExecuteNonQuery(dbCmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 下一步节点审批人员名单
        /// </summary> 
        public DataTable SelectNextNodeForAudit(int nodeId, string typeId, int opinion)
        {
            string strSpName = "spCRM_WFAPP_GetNextNodeForAudit";
            try
            {
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand(strSpName))
                {
                    // Returns the approver list for the step after curNodeId, with the approval
                    // opinion forwarded as @opinion.
                    DbInstance.AddInParameter(dbCmd, "@InstanceTypeID", DbType.String, typeId);
                    DbInstance.AddInParameter(dbCmd, "@curNodeId", DbType.Int32, nodeId);
                    DbInstance.AddInParameter(dbCmd, "@opinion", DbType.Int32, opinion);
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 下一步节点传阅人员名单
        /// </summary> 
        public DataTable SelectNextNodeForWrite(int nodeId, string typeId)
        {
            string strSpName = "spCRM_WFAPP_GetNextNodeForWrite";
            try
            {
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand(strSpName))
                {
                    // Returns the circulation list for the step after curNodeId; unlike the
                    // approval variant, no opinion is passed.
                    DbInstance.AddInParameter(dbCmd, "@InstanceTypeID", DbType.String, typeId);
                    DbInstance.AddInParameter(dbCmd, "@curNodeId", DbType.Int32, nodeId);
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 判断当前审批人是否是当前节点唯一的审批人
        /// </summary>
        public bool IsLastExecutorOfNode(int nodeId, string typeId)
        {
            try
            {
                // The batch holds two SELECTs and so yields two tables. The first counts all
                // approval entries at the node; the second counts those whose Opinion is 4 or 8,
                // the approved and all-approved codes in SelectWorkFlowNodeDetail's labels.
                string strSql = @"SELECT count(id) as AllCount from WF_Instance_StepInfo where  Typeid=@typeId and NodeId=@nodeId and style='Signatary'
                               SELECT count(id) as SignCount from WF_Instance_StepInfo where  Typeid=@typeId and NodeId=@nodeId and style='Signatary' and Opinion in(4,8)";

                using (DbCommand dbcmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbcmd, "@typeId", DbType.String, typeId);
                    DbInstance.AddInParameter(dbcmd, "@nodeId", DbType.Int32, nodeId);
                    DataSet dsCount = DbInstance.ExecuteDataSet(dbcmd);
                    // COUNT returns one row even when nothing matches, so Rows[0] exists in both
                    // tables.
                    int allCount = Convert.ToInt32(dsCount.Tables[0].Rows[0]["AllCount"]);
                    int signCount = Convert.ToInt32(dsCount.Tables[1].Rows[0]["SignCount"]);
                    // Returns true only when exactly one entry has not approved yet. Three entries
                    // with two approved give 3 - 2 = 1 and true; three with one approved give 2
                    // and false; no entries give 0 and false.
                    if (allCount - signCount == 1)
                    {
                        return true;
                    }
                }

                return false;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除指定类型的工作流实例
        /// </summary> 
        public void DeleteInstanceByTypeId(int FlowID, string TypeID)
        {
            string strSpName = "spCRM_WFAPP_Del";

            try
            {
                // Removes an instance given its flow id and TypeID; spCRM_WFAPP_Del decides what
                // is deleted.
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand(strSpName))
                {
                    DbInstance.AddInParameter(dbCmd, "@FlowID", DbType.Int32, FlowID);
                    DbInstance.AddInParameter(dbCmd, "@InstanceTypeID", DbType.String, TypeID);
                    DbInstance.ExecuteNonQuery(dbCmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询工作流在当前节点的协作
        /// </summary> 
        public DataTable SelectWFProcessUser(string CoTypeID, string Style, int NodeId)
        {
            string strSpName = "spCRM_WFAPP_GetProcessUser";
            try
            {
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand(strSpName))
                {
                    // Style is a string code such as 'Signatary' or 'Writor', the values the other
                    // instance queries in this class filter on.
                    DbInstance.AddInParameter(dbCmd, "@TypeID", DbType.String, CoTypeID);
                    DbInstance.AddInParameter(dbCmd, "@NodeID", DbType.Int32, NodeId);
                    DbInstance.AddInParameter(dbCmd, "@Style", DbType.String, Style);
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 查询工作流中的所有新建字段
        /// </summary>
        /// <param name="FlowId">流程Id</param>
        /// <returns></returns>
        public DataTable SelectNewFiledsByWF(int FlowId)
        {
            try
            {
                // FlowId is appended as an int. The select returns all columns of both tables,
                // plus NodeName a second time.
                string strSql = "SELECT *,b.NodeName FROM WF_NewFields a inner join WF_Nodes b on a.NodeID=b.NodeID WHERE b.FlowID=" + FlowId;

                return DbInstance.ExecuteDataSet(CommandType.Text, strSql).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 查询工作流中的所有表单字段
        /// </summary>
        /// <param name="FlowId">流程Id</param>
        /// <returns></returns>
        public DataTable SelectFormFiledsByWF(int FlowId)
        {
            try
            {
                // Lists the fields of every form that any node of the flow uses, skipping deleted
                // fields, sorted by form name and then field name.
                string strSql = "select a.*,a.ConfigType as FormID,b.Name as FormName from CRM_CustomConfigNew a inner join CRM_CustomHtml b on a.ConfigType=b.ID where a.ConfigType in(select FormID from WF_Nodes where FlowID=@flowId) and a.IsDel=0 order by b.Name,a.Name";
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCmd, "flowId", DbType.Int32, FlowId);
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询工作流涉及到的表单Id
        /// </summary>
        /// <param name="instanceId">工作流实例Id</param>
        /// <returns></returns>
        public DataTable SelectUsedFormsByInstance(string instanceId)
        {
            try
            {
                // Returns each form id used by the instance's steps once; steps with a FormID of 0
                // or below are left out.
                string strSql = @"SELECT distinct FormID FROM WF_Instance_Steps WHERE TypeID=@typeId and FormID>0";
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCmd, "@TypeID", DbType.String, instanceId);
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 查询工作流实例在指定节点的审批模式
        /// </summary>
        /// <param name="typeId">工作流实例typeId</param>
        /// <param name="nodeId">节点Id</param>
        /// <returns></returns>
        public DataTable SelectUsedFormsByInstance(string typeId, int nodeId)
        {
            try
            {
                // Despite sharing its name with the form-list overload, this returns the AuditMode
                // of one entry for the instance and node, picked by TOP 1 with no ORDER BY. It
                // returns an empty table when there is no entry.
                string strSql = @"select top 1 AuditMode from WF_Instance_StepInfo where TypeID=@typeId and NodeID=@nodeId";
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCmd, "@typeId", DbType.String, typeId);
                    DbInstance.AddInParameter(dbCmd, "@nodeId", DbType.Int32, nodeId);
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }



        /// <summary>
        /// 查询审批节点审批人员
        /// </summary>
        public DataTable SelectFlowExecutor(string typeId, int nodeId)
        {
            try
            {
                // Lists every approval entry at the node in id order, with the employee name and
                // opinion. The inner join drops entries without an employee row.
                string strSql = @"select  a.EmployeeTypeID,b.Name,a.Opinion from WF_Instance_StepInfo a inner join CRM_Employee b on a.EmployeeTypeID=b.TypeID where a.TypeID=@typeId and a.NodeID=@nodeId and a.Style='Signatary' order by a.id";
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCmd, "@typeId", DbType.String, typeId);
                    DbInstance.AddInParameter(dbCmd, "@nodeId", DbType.Int32, nodeId);
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询节点审批人
        /// </summary>
        public DataTable SelectFlowEmployeeTypeID(string typeId, int nodeId)
        {
            try
            {
                // Picks the lowest-id approval entry at the node whose Opinion is still 0, the
                // not-yet-approved code. An empty table means no approver is pending there.
                string strSql = @"select top 1 EmployeeTypeID from WF_Instance_StepInfo where TypeID=@typeId and NodeID=@nodeId and Style='Signatary' and Opinion=0 order by id";
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCmd, "@typeId", DbType.String, typeId);
                    DbInstance.AddInParameter(dbCmd, "@nodeId", DbType.Int32, nodeId);
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 查询工作流信息
        /// </summary>
        public DataTable SelectWorkFlow(int pageIndex, string objectA,
            string objectATypeID, string Keywords,
            string DepartmentTypeId, string CoInterunitID, int? FlowId, DateTime? BeginDate,
            DateTime? EndDate,string excelueds)
        {
            try
            {

                // A non-blank list such as "a,b" becomes 'a','b', with each item wrapped in
                // quotes. Items are neither trimmed nor escaped, so "a, b" gives 'a',' b'. A null
                // or blank value is passed on unchanged.
                if (!string.IsNullOrWhiteSpace(excelueds))
                {
                    var s = ",";
                    var strs = excelueds.Split(',');
                    excelueds = string.Join(s, strs.Select(str =>
                    {
                        return "'" + str + "'";
                    }));
                }
                // Runs the paged collaboration report over the given filters. FlowId and the two
                // dates may be null and are passed as given, and the current user's TypeID is
                // added from the session.
                using (DbCommand dbCmd = DbInstance.GetStoredProcCommand("spCRM_CoReportAddList"))
                {
                    DbInstance.AddInParameter(dbCmd, "@chvObjectA", DbType.String, objectA);
                    DbInstance.AddInParameter(dbCmd, "@chvObjectATypeID", DbType.String, objectATypeID);
                    DbInstance.AddInParameter(dbCmd, "@chvKeywords", DbType.String, Keywords);
                    DbInstance.AddInParameter(dbCmd, "@dtmDateLowerLimit", DbType.DateTime, BeginDate);
                    DbInstance.AddInParameter(dbCmd, "@dtmDateUpperLimit", DbType.DateTime, EndDate);
                    DbInstance.AddInParameter(dbCmd, "@interunitTypeId", DbType.String, CoInterunitID);
                    DbInstance.AddInParameter(dbCmd, "@chvDepartment", DbType.String, DepartmentTypeId);
                    DbInstance.AddInParameter(dbCmd, "@FlowID", DbType.Int32, FlowId);
                    DbInstance.AddInParameter(dbCmd, "@chvEmployeeTypeID", DbType.String, base.CurrentUserInfo.TypeID);   //当前用户类型编号
                    DbInstance.AddInParameter(dbCmd, "@excelueds", DbType.String, excelueds);   //要排除的协作
                    DbInstance.AddInParameter(dbCmd, "@PaegNo", DbType.Int32, pageIndex);//页码
                    return DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 更改传阅表单最后查阅时间
        /// </summary>
        public void UpdateWriteFormTime(string instanceTypeId, int nodeId)
        {
            try
            {
                // Stamps the current server time on the current user's circulation (Writor) entry
                // at this node; SelectWriteInfoByPassNode later reports the latest such stamp. No
                // row changes when the user has no entry there.
                string strSql = "update WF_Instance_StepInfo set ModifyDate=getdate() where TypeID=@typeId and NodeID=@nodeId and EmployeeTypeID=@employee and Style='Writor'";
                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCmd, "@typeId", DbType.String, instanceTypeId);
                    DbInstance.AddInParameter(dbCmd, "@nodeId", DbType.Int32, nodeId);
                    DbInstance.AddInParameter(dbCmd, "@employee", DbType.String, base.CurrentUserInfo.TypeID);
                    DbInstance.ExecuteNonQuery(dbCmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Splits a comma list into trimmed, non-empty values. Null or "" gives an empty array, and
        /// " 4, ,5 " gives the two values "4" and "5".
        /// </summary>
        private static string[] SplitValueList(string values)
        {
            return (values ?? "").Split(',').Select(v => v.Trim()).Where(v => v.Length > 0).ToArray();
        }

        private static string BuildParameterList(string name, int count)
        {
            return count == 0 ? "null" : string.Join(",", Enumerable.Range(0, count).Select(i => "@" + name + i));
        }

        /// <summary>
        /// 查询工作流总数
        /// </summary> 
        public int SelectWFTotal()
        {
            try
            {
                // Counts instances whose isEnd is not 0. Rows with a NULL isEnd are not counted,
                // because a comparison with NULL is never true.
                string strSql = "select count(*) from WF_Instance where isEnd <>0";

                using (DbCommand dbCmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    // ExecuteScalar returns the single count value, and Convert.ToInt32 turns it
                    // into an int.
                    return Convert.ToInt32(DbInstance.ExecuteScalar(dbCmd));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", LangRes.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

    }
}
