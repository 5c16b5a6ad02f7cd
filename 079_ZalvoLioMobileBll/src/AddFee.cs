/*
 * Creates a fee record from a mobile command. The code deserializes the JSON and takes the first
 * entity, then builds the fee's item list and its linked interunit objects. It collects auditor
 * and approver ids from the employee map and saves everything through FeeManager.FeeSave2 along
 * with a WeChat news payload. After the save, any attachments are stamped and stored. The result
 * appends the save's error messages and, when the flow reports a manual next step, carries that
 * step's workflow data.
 */
using ZalvoLio.Business.Flow;
using ZalvoLio.Business.WeiXinManage;
using ZalvoLio.Common.Util;
using ZalvoLio.Mobile.Map;
using ZalvoLio.Mobile.Model;
using ZalvoLio.Model;
using ZalvoLio.Model.Mobile;
using ZalvoLio.PubBusiness.CommonBusiness;
using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace ZalvoLio.Mobile.Bll
{
    /// <summary>
    /// 新增费用
    /// </summary>
    public class AddFee : BllBase
    {
        public override FetchResult Excute(string cmdJson)
        {
            // Only the first posted entity is used and any others are ignored; an empty Entities
            // list yields null here, which the check below turns into a failure result.
            var qEntity = JsonConvert.DeserializeObject<CmdLight<CrmBizObjectPostData<FeeDetail, FeeItemInfo>>>(cmdJson).Entities.FirstOrDefault();
            
            if (qEntity == null || qEntity.MasterData == null)
            {              
                return new FetchResult() { IsSuccess = false, Msg = "参数错误。" };
            }

            //跳过订单评审
            qEntity.MasterData.GotoNext = 1;
            // Creating the list here lets the SingleItem branch add to it and keeps the FindAll
            // below from running on null.
            if (qEntity.MasterData.CoObject == null)
            {
                qEntity.MasterData.CoObject = new List<CoObjectSingleInfo>();
            }

            //编辑方法
            if (qEntity.MasterData.EditMethod == FeeInputFormat.SingleItem)
            {
                // In single-item mode the posted detail rows become the fee items. If no rows are
                // posted, Items keeps whatever the master already had.
                if (qEntity.Detail1Data != null && qEntity.Detail1Data.Count > 0)
                {
                    qEntity.MasterData.Items = qEntity.Detail1Data;
                    foreach (var qItem in qEntity.Detail1Data)
                    {
                        // Each row with a non-blank interunit id adds one Interunit co-object, so
                        // several rows may add the same id; duplicates are removed further down.
                        if (!string.IsNullOrWhiteSpace(qItem.InterunitTypeId))
                        {
                            qEntity.MasterData.CoObject.Add(new CoObjectSingleInfo { ObjectType = CrmBizObjectType.Interunit, ObjectTypeId = qItem.InterunitTypeId });
                        }
                    }
                }
            }
            else
            {
                // Any other edit method gets exactly one item built from master fields, and a
                // missing Amount becomes 0.
                qEntity.MasterData.Items = new List<FeeItemInfo> { new FeeItemInfo { FeeType = qEntity.MasterData.StyleID, Money = qEntity.MasterData.Amount ?? 0, RealDate = qEntity.MasterData.ActualOccurTime, Remark = "", FeeUseTypeID = qEntity.MasterData.FeeUseTypeID, Department = qEntity.MasterData.Department } };
            }              
            //流转
            //审核人
            List<string> qAuditorIds = new List<string>();
            //审批人
            List<string> qApproverIds = new List<string>();
            if (qEntity.MasterData.CrmBizEmployee != null)
            {
                // Only the first entry of each employee type is read, and its Value's keys become
                // the id list; if the type is absent, the list stays empty.
                var qRightPerson = qEntity.MasterData.CrmBizEmployee.Where(item => item.Key == CrmBizEmployeeType.NextAuditor);

                if (qRightPerson.IsNotNullOrEmpty())
                {
                    qAuditorIds = qRightPerson.First().Value.Select(item => item.Key).ToList();
                }

                qRightPerson = qEntity.MasterData.CrmBizEmployee.Where(item => item.Key == CrmBizEmployeeType.ApprovalPerson);

                if (qRightPerson.IsNotNullOrEmpty())
                {
                    qApproverIds = qRightPerson.First().Value.Select(item => item.Key).ToList();
                }
            }

            //得到流程关联的业务对象
            var qInterunitIds = new List<string>();
            foreach (var item in qEntity.MasterData.CoObject.FindAll(p => p.ObjectType == CrmBizObjectType.Interunit))
            {
                qInterunitIds.Add(item.ObjectTypeId);
            }
            // For example, rows carrying "A", "B", "A" give "A", "B", which is joined below as
            // "A,B".
            qInterunitIds = qInterunitIds.Distinct().ToList();

            int qIsHandNext = 0; string qStyle = ""; int qNextNodeId = 0; int qCurrentNodeId = 0;
            CrmMsgSendResult qMesg = null; int qFlowId = 0;
            qEntity.MasterData.MobilePostData = 1;
            CRMWeiXinNewsInfo qCRMWeiXinNewsInfo = new CRMWeiXinNewsInfo();
            qCRMWeiXinNewsInfo.AppKey = "WeiXinApp_Fee";
            qCRMWeiXinNewsInfo.JumpPageUrl = CRMWeixinAppManager.Instance.GetWeiXinUrl(AppType.WeiXin.ToString(), "FeeDetail", "WeiXinApp_Fee", null);

            // All three id lists are passed as comma-joined strings. The out values, such as the
            // next-step flag, node ids and message result, are filled by the save and used in the
            // return below.
            new FeeManager(CurrentUser).FeeSave2(qEntity.MasterData, null, null, new RelationInfo { Interunit = string.Join(",", qInterunitIds), Auditor = string.Join(",", qAuditorIds), Signed = string.Join(",", qApproverIds) }, null, null,out qIsHandNext,out qStyle,out qNextNodeId,out qMesg, out qFlowId, out qCurrentNodeId, null, null, qCRMWeiXinNewsInfo);
            //处理附件
            if (qEntity.MasterData.Annexs != null && qEntity.MasterData.Annexs.Count > 0)
            {
                AnnexManager qAnnexManager = new AnnexManager(CurrentUser);
                // Each annex is stamped with the current user's TypeID, the master's TypeID, an
                // Unknown object type and the local time before the batch add.
                foreach (AnnexInfo item in qEntity.MasterData.Annexs)
                {
                    item.CreatorTypeID = CurrentUser.TypeID;
                    item.CoObjectTypeID = qEntity.MasterData.TypeID;
                    item.CoObject = CrmBizObjectType.Unknown;
                    item.UploadTime = DateTime.Now;
                }
                qAnnexManager.Add(qEntity.MasterData.Annexs);
            }             
            // The next workflow step is returned only when qIsHandNext is 1. Otherwise no
            // entities are returned.
            if (qIsHandNext == 1)
            {
                List<object> items = new List<object>();
                items.Add(new WorkFlowNextUserInfo { CoTypeID = qEntity.MasterData.TypeID, WFInstanceID = qEntity.MasterData.WFInstanceTypeId, IsHandNext = true, Style = qStyle, NextNodeID = qNextNodeId, FlowID = qFlowId, CurrentNodeID = qCurrentNodeId, CoSysObject = 0 });
                // The save's errors are joined with CRLF after the success text; errors "x" and
                // "y" give "新增费用成功。x\r\ny".
                return new FetchResult() { IsSuccess = true, Msg = "新增费用成功。" + string.Join("\r\n", qMesg.Errors), Entities = items };
            }
            else
            {
                return new FetchResult() { IsSuccess = true, Msg = "新增费用成功。" + string.Join("\r\n", qMesg.Errors) };
            } 
        }
    }
}
