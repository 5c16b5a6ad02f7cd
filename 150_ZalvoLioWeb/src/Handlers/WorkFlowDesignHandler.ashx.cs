/*
 * Answers the workflow designer's requests with XML. The lower-cased action parameter picks one
 * switch case, which builds a new WorkFlowManageDAL, reads its inputs from the request, runs one
 * query or save, and hands the result to a matching WFDesigner method that returns the XML string.
 * That string is written with content type text/xml after the switch. The add and update cases
 * send the designer's whole graph as request strings in a single DAL call. Any exception,
 * including one from a missing action or a non-numeric id, is logged through ViewHelper and
 * nothing is written.
 */
using System;
using System.Web;
using System.Data;

using ZalvoLio.DAL;
using ZalvoLio.Model;
using ZalvoLio.BLL;
using System.Collections;
using ZalvoLio.Common.Resources;
using System.Web.SessionState;

namespace ZalvoLio.Web.Handlers
{
    public class WorkFlowDesignHandler : IHttpHandler
    {

        #region Implement

        public void ProcessRequest(HttpContext context)
        {
            try
            {
                // Declared once because every case shares the switch block's scope. For the same
                // reason each case names its locals differently (flowId, flowId1, nodeId, nodeId2
                // and so on), and a case added later needs fresh names.
                WorkFlowManageDAL dal;

                string oper = context.Request["action"];
                // Stays empty when no case matches, so an unknown action gets an empty text/xml
                // body rather than an error.
                string strXmlRet = string.Empty;
                // Matching is case-insensitive because every label is lower case and the action is
                // lowered first. A request without action makes oper null, and ToLower then
                // throws, which the catch below logs.
                switch (oper.ToLower())
                { 
                    case "getflowtype":             //获取流程类型
                        dal = new WorkFlowManageDAL();
                        strXmlRet = WFDesigner.GetWorkFlowTypeToXML(dal.SelectTypeList());     //获取流程类型XML
                        break;

                    case "getworkflowinfo":         //获取流程信息
                        // Convert.ToInt32 turns a missing parameter (null) into 0 and throws
                        // FormatException on text such as "abc", so a bad id ends in the catch
                        // block with nothing written.
                        int flowId = Convert.ToInt32(context.Request["flowId"]);
                        dal = new WorkFlowManageDAL();
                        strXmlRet = WFDesigner.GetWorkFlowInfoToXML(dal.SelectWorkFlowDetail(flowId));     //获取流程信息XML
                        break;

                    case "getformbynode":           //获取节点的表单
                        dal = new WorkFlowManageDAL();
                        int nID = Convert.ToInt32(context.Request["nodeId"]);                
                        strXmlRet = WFDesigner.GetFormByNodeToXML(nID, dal.SelectFormByNode(nID));     //获取节点表单XML
                        break;

                    case "getformsbyids":           //获取表单列表
                        dal = new WorkFlowManageDAL();
                        string formIds = context.Request["formIds"];
                        // formIds is passed on as the raw request string, null when absent, with
                        // no parsing here.
                        DataTable dtForm = dal.SelectFormListByIds(formIds);        //执行查询
                        strXmlRet = WFDesigner.GetFormsByIdsToXML(dtForm);          //解析为XML
                        break;

                    case "getfieldslimit":          //获取节点表单控制
                        dal = new WorkFlowManageDAL();
                        int nodeId = Convert.ToInt32(context.Request["nodeId"]);        //参数：节点Id
                        DataTable dtFormFields = dal.SelectFieldLimitByNode(nodeId, 0);    //执行查询
                        strXmlRet = WFDesigner.GetFieldsLimitToXML(nodeId, dtFormFields);   //解析为XML
                        break;

                    case "getwritors":              //获取节点表单填写者
                        dal = new WorkFlowManageDAL();
                        int wnodeId = Convert.ToInt32(context.Request["nodeId"]);       //参数：节点Id
                        DataTable dt = dal.SelectWritorsByNode(wnodeId);                //执行查询
                        strXmlRet = WFDesigner.GetWritorsToXML(wnodeId, dt);            //解析为XML
                        break;

                    case "getexamerdetail":          //评审节点

                        dal = new WorkFlowManageDAL();
                        int nodeId2 = Convert.ToInt32(context.Request["nodeId"]);       //参数：节点Id
                        // Loads the node's detail rows first. The loop below then issues follow-up
                        // queries per row, so a node with N rows costs up to 2N + 1 queries.
                        DataTable dt2 = dal.SelectExamerDetailByNode(nodeId2);   //执行查询
                        //内定审批人；加载审批明细条件及审批对象
                        Hashtable htCondition = new Hashtable();
                        Hashtable htOperator = new Hashtable();
                        // Each row is tested separately for two independent flags, so one row can
                        // land in both tables, one or neither. Example: rows ID 5 (HasCondition
                        // "1", AuditorRange "0") and ID 6 (HasCondition "0", AuditorRange "1")
                        // give htCondition with key "5" and htOperator with key "5" only.
                        foreach( DataRow dr in dt2.Rows ){
                            // The value is compared as text after ToString, so only exactly "1"
                            // counts, and a DBNull cell matches neither test.
                            if( dr["HasCondition"].ToString() == "1" ){     //有明细条件
                                DataTable dtCondition = dal.SelectExamerConditionByDetailId(Convert.ToInt32(dr["ID"]));
                                // Hashtable.Add throws ArgumentException on a key already present,
                                // so two detail rows with the same ID would abort the action
                                // through the catch block.
                                htCondition.Add(dr["ID"].ToString(), dtCondition);
                            }
                            // Operator lists are fetched only for rows whose AuditorRange is "0";
                            // rows with other ranges get no entry in htOperator.
                            if (dr["AuditorRange"].ToString() == "0" ){          //内定审批人
                                DataTable dtOperator = dal.SelectExamerOperatorsByDetailId(Convert.ToInt32(dr["ID"]));
                                htOperator.Add(dr["ID"].ToString(), dtOperator);
                            }
                            
                        }
                       
                        // Both tables are keyed by the detail row's ID as a string, matching
                        // dr["ID"].ToString() above, and are given to the builder together with
                        // the rows.
                        strXmlRet = WFDesigner.GetExamerDetailToXML(nodeId2, dt2,htCondition,htOperator);           //解析为XML
                        break;

                    case "getnewfields":                                                //获取节点填写字段设置
                        dal = new WorkFlowManageDAL();
                        int nodeId3 = Convert.ToInt32(context.Request["nodeId"]);       //参数：节点Id
                        DataTable dt3 = dal.SelectNewfieldByNode(nodeId3);              //执行查询
                        strXmlRet = WFDesigner.GetNewFieldsToXML(nodeId3, dt3);         //解析为XML
                        break;

                    case "getnodeflowbywf":                                             //获取流向
                        dal = new WorkFlowManageDAL();
                        int flowId1 = Convert.ToInt32(context.Request["flowId"]);       //参数：流程Id
                        DataTable dt4 = dal.SelectNodeFlowByWF(flowId1);                //执行查询
                        strXmlRet = WFDesigner.GetNodeFlowByWFToXML(dt4);               //解析为XML
                        break;

                    case "getnodeflowcondition":                                        //获取结点流向条件
                        dal = new WorkFlowManageDAL();
                        int nodeflowId = Convert.ToInt32(context.Request["nodeflowId"]);       //参数：流向Id
                        DataTable dt5 = dal.SelectNodeFlowConditionByNodeFlow(nodeflowId);      //执行查询
                        strXmlRet = WFDesigner.GetNodeFlowConditionToXML(nodeflowId, dt5);      //解析为XML
                        break;

                    case "getzpoint":                                                   //获取连线的中转点
                        dal = new WorkFlowManageDAL();
                        int nodeflowId1 = Convert.ToInt32(context.Request["nodeflowId"]);       //参数：流向Id
                        DataTable dt6 = dal.SelectZPointByNodeFlow(nodeflowId1);                //执行查询
                        strXmlRet = WFDesigner.GetZPointToXML(nodeflowId1, dt6);                //解析为XML
                        break;

                    

                    //查询自定义表单列表
                    case "getformall":
                        dal = new WorkFlowManageDAL();
                        string strkeyword = context.Request["keyword"];
                        // The keyword is forwarded as received; when absent it is null.
                        DataTable dt7 = dal.SelectCustomFormlist(strkeyword);
                        strXmlRet = WFDesigner.GetFormAllToXML(dt7);
                        break;

                    case "getfieldsbyforms":
                        dal = new WorkFlowManageDAL();
                        string formids = context.Request["formIds"];
                        string fieldName = context.Request["fieldName"];
                        // Both formIds and fieldName are passed through as raw strings.
                        DataTable dt8 = dal.SelectFieldsByForms(formids, fieldName);        //执行查询
                        strXmlRet = WFDesigner.GetFieldsByFormsToXML(dt8);                  //解析为XML
                        break;

                    //组织结构使用 部门 职务 角色
                    //获取部门列表
                    case "wfgetdepartments":
                        dal = new WorkFlowManageDAL();
                        // Takes no request parameters and returns the whole department list.
                        DataTable dt9 = dal.SelectDepartmentList();
                        strXmlRet = WFDesigner.WFGetDepartmentsToXML(dt9);
                        break;

                    //获取角色列表
                    case "wfgetdutys":
                        dal = new WorkFlowManageDAL();
                        DataTable dt10 = dal.SelectDutyList();
                        strXmlRet = WFDesigner.WFGetDutysToXML(dt10);

                        break;


                    //根据元素id的列表查询出相应的特定数据（返回XML）
                    //用于重新补充执行人（含条件）
                    case "getemployeesbyids":
                        dal = new WorkFlowManageDAL();
                        string TypeIdList = context.Request["TypeIdList"];
                        // This case and the next two differ only in the WorkFlowCoSysObject value
                        // given to SelectObjectsByIds. All three read TypeIdList and use the same
                        // XML builder.
                        DataTable dtObject1 = dal.SelectObjectsByIds(WorkFlowCoSysObject.Employee, TypeIdList);
                        strXmlRet = WFDesigner.GetObjectsByIdsToXML(dtObject1);
                        break;
                    case "getdepartmentsbyids":
                        dal = new WorkFlowManageDAL();
                        string TypeIdList2 = context.Request["TypeIdList"];
                        DataTable dtObject2 = dal.SelectObjectsByIds(WorkFlowCoSysObject.Department, TypeIdList2);
                        strXmlRet = WFDesigner.GetObjectsByIdsToXML(dtObject2);
                        break;
                    case "getdutysbyids":
                        dal = new WorkFlowManageDAL();
                        string TypeIdList3 = context.Request["TypeIdList"];
                        DataTable dtObject3 = dal.SelectObjectsByIds(WorkFlowCoSysObject.Duty, TypeIdList3);
                        strXmlRet = WFDesigner.GetObjectsByIdsToXML(dtObject3);
                        break;

                    //添加
                    case "wfdesignadd":
                        dal = new WorkFlowManageDAL();
                        // Every numeric parameter goes through Convert.ToInt32, so a missing one
                        // becomes 0 rather than an error, while one that is not a number aborts
                        // the save.
                        int addFlowId = Convert.ToInt32(context.Request["flowID"]);
                        int mainType = Convert.ToInt32(context.Request["mainType"]);
                        int isdraft = Convert.ToInt32(context.Request["IsDraft"]);
                        int flowType = Convert.ToInt32(context.Request["flowType"]);
                        string mainName = context.Request["mainName"];
                        string mainDescrip = context.Request["mainDescrip"];
                        string nodeInfo = context.Request["nodeInfo"];
                        string lineInfo = context.Request["lineInfo"];
                        string lineZPoint = context.Request["lineZPoint"];                    
                        string copers = context.Request["copers"];
                        string writers = context.Request["writers"];
                        string FieldsLimit = context.Request["fieldsLimit"];        //增加对表单字段显示隐藏控制
                        string examinerDetail = context.Request["examinerDetail"];
                        string examCondition = context.Request["examCondition"];
                        string examiners = context.Request["examiners"];
                        string numFields = context.Request["numFields"];//增加数值字段参与合计
                        string picFields = context.Request["picFields"];//增加货币字段参与合计
                        // CoSysObject is read only on the add path; the update call takes no such
                        // argument.
                        string CoSysObject = context.Request["CoSysObject"];
                        // Declared in this case but also assigned and read by the update case
                        // below, since both share the switch scope. Removing this declaration, or
                        // moving it after that case, breaks it.
                        string returnInfo  ="";
                       
                         // The whole design is saved in one call from the raw request strings
                         // (nodeInfo, lineInfo, lineZPoint and the rest), with no parsing here.
                         // The int result and the out message both go into the reply XML.
                         int ret = dal.InsertWFDesign(addFlowId, mainName, mainType, isdraft, mainDescrip,
                                                  flowType, nodeInfo, lineInfo, lineZPoint, copers,
                                                  writers, FieldsLimit, examinerDetail, examCondition, examiners,  numFields, picFields, CoSysObject,out returnInfo);
                        
                        strXmlRet = WFDesigner.WFDesignSaveToXML(ret, returnInfo);	
 
		                break;
                    //更新
                    case "wfdesignupate":

                        // The client must send the action spelled wfdesignupate, as the case label
                        // reads, for an update to run.
                        dal = new WorkFlowManageDAL();
                        int updateFlowId = Convert.ToInt32(context.Request["flowID"]);
                        int mainType2 = Convert.ToInt32(context.Request["mainType"]);
                        int isdraft2 = Convert.ToInt32(context.Request["IsDraft"]);
                        // Unlike the add case, update takes deleteNodeids in place of flowType,
                        // and no CoSysObject value.
                        string deleteNodeids = context.Request["deleteNodeids"];    //需要删除的节点Id
                        string mainName2 = context.Request["mainName"];
                        string mainDescrip2 = context.Request["mainDescrip"];
                        string nodeInfo2 = context.Request["nodeInfo"];
                        string lineInfo2 = context.Request["lineInfo"];
                        string lineZPoint2 = context.Request["lineZPoint"];                    
                        string copers2 = context.Request["copers"];
                        string writers2 = context.Request["writers"];
                        string FieldsLimit2 = context.Request["fieldsLimit"];       //增加对表单字段显示隐藏控制
                        string examinerDetail2 = context.Request["examinerDetail"];
                        string examCondition2 = context.Request["examCondition"];
                        string examiners2 = context.Request["examiners"];
				       string numFields2 = context.Request["numFields"];//增加数值字段参与合计
                        string picFields2 = context.Request["picFields"];//增加货币字段参与合计
                        // Uses returnInfo from the add case's declaration as its out target. The
                        // int result and message are turned into XML the same way as for an add.
                        int ret2 = dal.UpadateWFDesign(updateFlowId, mainName2, mainType2, isdraft2, mainDescrip2,
                                                       deleteNodeids, nodeInfo2, lineInfo2, lineZPoint2, copers2,
                                                       writers2, FieldsLimit2, examinerDetail2, examCondition2, examiners2,
                                                       numFields2, picFields2, out returnInfo);

                        strXmlRet = WFDesigner.WFDesignSaveToXML(ret2, returnInfo);	

                        break;

                    //获取编辑限制模板
                    case "wfgetlimittemplet":
                        dal = new WorkFlowManageDAL();
                        string tempName = context.Request["tempName"];
                        // The template name is forwarded unchanged and may be null.
                        DataTable dtTemp = dal.SelectLimitTemplet(tempName);
                        strXmlRet = WFDesigner.WFGetLimitTempletToXML(dtTemp);
                        break;

                    //获取审批人
                    case "wfgetoperators":
                        dal = new WorkFlowManageDAL();
                        string keyWords = context.Request["keyWords"];
                        string departTypeId = context.Request["departTypeId"];
                        string groupId = context.Request["groupId"];
                        // Only styleId is converted to an int here. keyWords, departTypeId and
                        // groupId are passed to the query as raw strings, null when absent.
                        int styleId = Convert.ToInt32(context.Request["styleId"]);
                        DataTable dtOperators = dal.SelectOperatorList(keyWords, departTypeId, groupId, styleId);
                        strXmlRet = WFDesigner.WFGetOperatorsToXML(dtOperators);
                        break;

                    //获取人员分类
                    case "wfgetoperatorstyle":
                        dal = new WorkFlowManageDAL();
                        DataTable dtOperatorsStyle = dal.SelectOperatorStyle();
                        strXmlRet = WFDesigner.WFGetOperatorStyleToXML(dtOperatorsStyle);
                        break;

                    //获取流程被使用情况
                    case "getworkflowusing":
                        dal = new WorkFlowManageDAL();
                        int flowUsingId = Convert.ToInt32(context.Request["flowId"]);
                        // The DAL returns a single int for the flow, which is passed straight to
                        // the XML builder without a table.
                        int retUsing = dal.SelectWorkflowUsing(flowUsingId);
                        strXmlRet = WFDesigner.GetWorkflowUsingToXML(retUsing);
                        break;
                    
                }

                // Reached only when the chosen case finished without throwing. Content type and
                // body are set together, so a failed action never sends a partial XML string.
                context.Response.ContentType = "text/xml";
                context.Response.Write(strXmlRet);
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so the client gets a response with no XML
                // body instead of an error status.
                ViewHelper.WriteWebErrorToLogFile(context.Request, ex);
            }
        }

        public bool IsReusable
        {
            get
            {
                // False makes ASP.NET use a new handler instance for each request rather than
                // pooling one.
                return false;
            }
        }

        #endregion
    }
}
