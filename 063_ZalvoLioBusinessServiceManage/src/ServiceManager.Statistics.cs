/*
 * Handles the service-fee and service-report side of the business layer: it notifies a fee's
 * creator of sign results, checks a fee sheet for overlapping charges before approval, builds the
 * fee statistics that can be exported, and reads service style data. Most methods call the data
 * layer, often passing the current user's TypeID. They then turn each DataRow into a model object,
 * mostly collected in a ListAndTotalCount. The export method builds on two others: it calls the
 * detail statistics and the fee type list, then pivots one fee type per column and adds a totals
 * row. Unexpected exceptions are logged with the full exception text and rethrown as
 * ProgramException carrying only the message; where a CrmCustomException catch is present, those
 * pass through untouched.
 */
using System;
using System.Data;
using System.Collections.Generic;
using ZalvoLio.Common;
using ZalvoLio.Common.Model;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.PubBusiness.Configuration;

using ZalvoLio.PubBusiness.LogManage;
using ZalvoLio.PubBusiness.Message;

using ZalvoLio.Business.SystemManage;
using ZalvoLio.PubBusiness.CommonBusiness;

using ZalvoLio.Model;
using ZalvoLio.Business.WeiXinManage;
using UILang = ZalvoLio.Common.Resources.UILang;

namespace ZalvoLio.Business.ServiceManage
{
    /// <summary>
    /// 业务逻辑类 ServiceManager 的摘要说明
    /// </summary>
    public partial class ServiceManager : CrmBllBase, IComment
    {
        #region 服务收费处理

        /// <summary> 
        /// 处理服务收费的签收结果 包括：签收、批注、取消
        /// </summary> 
        public void ServiceFeeSignSend(FlowCoEmployeeInfo fe, ref CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            // The fee is loaded by converting CoObjectID to an int. A non-numeric id makes
            // Convert.ToInt32 throw before any message is built, and no catch in this method stops
            // that.
            ServiceFeeInfo serviceFeeInfo = this.GetServiceFeeDetails(Convert.ToInt32(fe.CoObjectID));
            // When no fee is found, nothing is sent and msgResult is left as it was.
            if (fe != null && serviceFeeInfo != null)
            {
                // One message template is shared by whichever branch runs below. It records the
                // current user as sender and links the message back to this fee through
                // SourceTypeID.
                CrmImMessageInfo crmImMessageInfo = new CrmImMessageInfo
                {
                    MsgType = MessageType.System,
                    SenderName = this.CurrentUserInfo.Name,
                    SenderTypeID = this.CurrentUserInfo.TypeID,
                    BeginSendTime = new DateTime?(DateTime.Now),
                    IsRead = false,
                    SourceType = MessageSourceType.ServiceFeeManage,
                    SourceTypeID = fe.CoObjectID
                };
                // Only the fee's creator is added as a recipient. The same list is later set as
                // the WeChat toUser, so both channels reach the same person.
                List<string> lstEmployees = new List<string>();
                // Opinion is matched against exact, case-sensitive strings. Any value other than
                // "Yes", "Cancel" or a "Null" with a remark sends nothing.
                if (fe.Opinion == "Yes")
                {
                    lstEmployees.Add(serviceFeeInfo.CreatorTypeId);
                    // Errors from the in-app message are appended to the caller's msgResult rather
                    // than thrown, so a failed send does not stop the WeChat send that follows.
                    msgResult.Errors.AddRange(MessageManager.Instance.SendSignResultMsg(CurrentUserInfo, crmImMessageInfo, lstEmployees, CrmBizObjectType.ServiceFee, serviceFeeInfo.Subject, fe.Opinion, false, fe.Remark, null).Errors);
                    // The WeChat message is optional: with no wxmessageinfo argument, only the
                    // in-app message goes out.
                    if (wxmessageinfo != null)
                    {
                        // The caller's wxmessageinfo object is overwritten in place (content,
                        // title, recipients), so the caller sees these values after the call.
                        wxmessageinfo.messagecontent = string.Format("{0}已签收服务收费【{1}】", this.CurrentUserInfo.Name, serviceFeeInfo.Subject);
                        wxmessageinfo.Title = "服务收费签收结果";
                        wxmessageinfo.toUser = lstEmployees;
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                    }
                }
                else if (fe.Opinion == "Null" && !string.IsNullOrWhiteSpace(fe.Remark))
                {
                    lstEmployees.Add(serviceFeeInfo.CreatorTypeId);
                    msgResult.Errors.AddRange(MessageManager.Instance.SendSignResultMsg(this.CurrentUserInfo, crmImMessageInfo, lstEmployees, CrmBizObjectType.ServiceFee, serviceFeeInfo.Subject, fe.Opinion, false, fe.Remark, null).Errors);
                    if (wxmessageinfo != null)
                    {
                        // The text ends with a colon and does not include fe.Remark itself; the
                        // remark travels only through the SendSignResultMsg call above.
                        wxmessageinfo.messagecontent = string.Format("{0}为服务收费【{1}】写了以下签收批注：", this.CurrentUserInfo.Name, serviceFeeInfo.Subject);
                        wxmessageinfo.Title = "服务收费签收结果";
                        wxmessageinfo.toUser = lstEmployees;
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                    }
                }
                else if (fe.Opinion == "Cancel")
                {
                    lstEmployees.Add(serviceFeeInfo.CreatorTypeId);
                    msgResult.Errors.AddRange(MessageManager.Instance.SendSignResultMsg(CurrentUserInfo, crmImMessageInfo, lstEmployees, CrmBizObjectType.ServiceFee, serviceFeeInfo.Subject, fe.Opinion, false, fe.Remark, null).Errors);
                    if (wxmessageinfo != null)
                    {
                        // For example, with a remark present the text reads
                        // "<user>对服务收费【<subject>】的签收意见是【忽略】批注如下："; with a blank remark the
                        // trailing phrase is left out.
                        wxmessageinfo.messagecontent = string.Format("{0}对服务收费【{1}】的签收意见是【忽略】{2}", this.CurrentUserInfo.Name, serviceFeeInfo.Subject, (string.IsNullOrWhiteSpace(fe.Remark) ? "" : "批注如下："));
                        wxmessageinfo.Title = "服务收费签收结果";
                        wxmessageinfo.toUser = lstEmployees;
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// 获取各个合作组织公开的预警的收费类型为年度更新的收费项集合
        /// </summary>
        public List<ServiceFeeItem> GetServiceFeeItemsForWarning(string InterunitTypeId, string ProductTypeId)
        {
            try
            {
                List<ServiceFeeItem> list = new List<ServiceFeeItem>();
                // The two ids go straight to the data layer unchanged, and the result is whatever
                // rows it selects.
                DataTable dataTable = DAL.SelectServiceFeeItemsForWarning(InterunitTypeId, ProductTypeId);
                // A null table or a table with no rows yields an empty list, never null.
                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    foreach (DataRow row in dataTable.Rows)
                    {
                        // Each row is handed whole to the ServiceFeeItem constructor, which
                        // decides which columns it reads.
                        list.Add(new ServiceFeeItem(row));
                    }
                }
                return list;
            }
            catch (CrmCustomException)
            {
                // Custom CRM exceptions are rethrown as is, so their type and message reach the
                // caller unchanged.
                throw;
            }
            catch (Exception ex)
            {
                // Other exceptions are logged with their full text, then replaced by a
                // ProgramException that keeps only the message. The original stack trace is not
                // passed to the caller.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 审批通过前检查收费单是否有重复收费的情况
        /// </summary>
        public string ServiceFeeCheckValidation(string serviceFeeId)
        {
            try
            {
                string message = string.Empty;
                int resultTag;
                // The data layer returns both the conflicting rows and a result code through
                // resultTag.
                DataTable dataTable = DAL.ServiceFeeCheckValidation(serviceFeeId, out resultTag);
                // Code 1 means the conflicting items are within the sheet being approved itself:
                // same product, same fee type, and overlapping date ranges.
                if (resultTag == 1)
                {
                    message = "待审核的收费单中，存在相同产品相同收费类型费用时间交叉的收费项：";
                    if (dataTable != null && dataTable.Rows.Count > 0)
                    {
                        // Each conflicting row adds a new line in the form
                        // [product-feeType-start至due], with both dates formatted as yyyy.MM.dd.
                        for (int i = 0; i < dataTable.Rows.Count; i++)
                        {
                            message += "\r\n";
                            DataRow row = dataTable.Rows[i];
                            // Convert.ToDateTime throws on a DBNull or unparsable StartDate or
                            // DueDate; that exception is logged and wrapped as ProgramException
                            // below.
                            message += string.Format("[{0}-{1}-{2}至{3}]", row["ProductName"].ToString(), row["ServiceFeeTypeStr"].ToString(), Convert.ToDateTime(row["StartDate"]).ToString("yyyy.MM.dd"), Convert.ToDateTime(row["DueDate"]).ToString("yyyy.MM.dd"));
                        }
                    }
                    // The message ends with a question asking whether to continue approving, so a
                    // non-empty result is meant as a confirmation prompt, not a hard block.
                    message += "\r\n是否继续审批通过？";
                }
                else if (resultTag == 2)
                {
                    message = "待审核的收费单中，与系统中已审批通过的以下收费项费用时间冲突：";
                    if (dataTable != null && dataTable.Rows.Count > 0)
                    {
                        for (int i = 0; i < dataTable.Rows.Count; i++)
                        {
                            message += "\r\n";
                            DataRow row = dataTable.Rows[i];
                            message += string.Format("[{0}-{1}-{2}至{3}]", row["ProductName"].ToString(), row["ServiceFeeTypeStr"].ToString(), Convert.ToDateTime(row["StartDate"]).ToString("yyyy.MM.dd"), Convert.ToDateTime(row["DueDate"]).ToString("yyyy.MM.dd"));
                        }
                    }
                    message += "\r\n是否继续审批通过？";
                }
                // Any other resultTag, including 0, returns an empty string. An empty result
                // therefore means no conflict was reported.
                return message;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 服务收费统计报表--明细统计
        /// </summary>
        public DataTable ServiceFeeDetailsStatistics(ServiceFeeFilter filter, string interunitStyle, bool isService)
        {
            try
            {
                // The caller's filter object is changed in place: the current user's TypeID and
                // the widened dates below stay on it after the call.
                filter.CurrentUserTypeId = CurrentUserInfo.TypeID;

                //设置统计起始时间为上午 00:00:00
                if (filter.ChargeDateStart.HasValue) filter.ChargeDateStart = filter.ChargeDateStart.Value.ToMorning();

                //设置统计结束时间为晚上 23:59:59
                if (filter.ChargeDateEnd.HasValue) filter.ChargeDateEnd = filter.ChargeDateEnd.Value.ToLateNight();

                // All exceptions here, CrmCustomException included, are logged and rewrapped as
                // ProgramException, because this method has no separate rethrow clause.
                return DAL.ServiceFeeDetailsStatistics(filter, interunitStyle, isService);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// Get Service Fee Type Data
        /// </summary>
        public List<ListItem> GetServiceFeeTypeData()
        {
            try
            {
                // The fee types fetched here set both the columns of the export and the column
                // names read from the statistics rows.
                DataTable dt = DAL.GetServiceFeeTypeData();
                List<ListItem> list = new List<ListItem>();
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        // Each ListItem is built from the row's Id and Name. The export below uses
                        // the item's Value as an output column name and its Text as a source
                        // column name.
                        list.Add(new ListItem(row["Id"].ToString(), row["Name"].ToString()));
                    }
                }
                // An empty or null table gives an empty list, never null.
                return list;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 导出服务收费统计报表
        /// </summary>
        public DataTable ServiceFeeDetailsStatisticsExport(ServiceFeeFilter filter, string interunitStyle, bool isService)
        {
            try
            {
                // Calling the detail statistics method also stamps the current user and the
                // widened date range onto the caller's filter.
                DataTable dt = ServiceFeeDetailsStatistics(filter, interunitStyle, isService);
                //iList text value
                List<ListItem> list = GetServiceFeeTypeData();

                //total
                Dictionary<string, decimal> dictTotal = new Dictionary<string, decimal>();

                //dtResult
                DataTable dtResult = new DataTable();
                // The five fixed text columns come first, then one column per fee type, then the
                // 合计 total column; the output keeps this order.
                dtResult.Columns.Add("收费主题", typeof(string));
                dtResult.Columns.Add("客户名称", typeof(string));
                dtResult.Columns.Add("服务人员", typeof(string));
                dtResult.Columns.Add("处理部门", typeof(string));
                dtResult.Columns.Add("处理日期", typeof(string));
                // GetServiceFeeTypeData always returns a list, so this check always passes and the
                // grand-total key is always created.
                if (list != null)
                {
                    foreach (ListItem item in list)
                    {
                        // A repeated fee-type Value would make Columns.Add throw, and a repeated
                        // Text would make dictTotal.Add throw. Either error ends up as a
                        // ProgramException.
                        dtResult.Columns.Add(item.Value.ToString(), typeof(string));
                        // Running sums are keyed "total_" plus the item's Text, which is also the
                        // source column name read for each row.
                        dictTotal.Add("total_" + item.Text, 0);
                    }
                    // "total_t" holds the grand total built from each row's Totals column, kept
                    // apart from the per-type sums.
                    dictTotal.Add("total_t", 0);
                }
                dtResult.Columns.Add("合计", typeof(string));

                //dt
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        DataRow resultRow = dtResult.NewRow();
                        resultRow["收费主题"] = row["Subject"].ToString();
                        resultRow["客户名称"] = row["InterunitName"].ToString();
                        resultRow["服务人员"] = row["ChargeEmployeeName"].ToString();
                        resultRow["处理部门"] = row["DepartmentName"].ToString();

                        // An empty ChargeDate is left as an empty string; only non-blank values
                        // are reformatted through ToCRMDateTime.
                        string ChargeDate = row["ChargeDate"].ToString();
                        if(!string.IsNullOrWhiteSpace(ChargeDate))
                        {
                            ChargeDate = CRMBusinessUtil.ToCRMDateTime(ChargeDate, false);
                        }
                        resultRow["处理日期"] = ChargeDate;
                        if (list != null)
                        {
                            foreach (ListItem item in list)
                            {
                                // The source table must have a column named after each fee type's
                                // Text; a missing column makes the indexer throw.
                                string money = row[item.Text].ToString();
                                // The cell shows ToCrmMoney of the raw text to two decimals, while
                                // only non-blank values are added to the running sum. For example,
                                // values "100.5", blank and "20" in one fee-type column add up to
                                // 120.5.
                                resultRow[item.Value.ToString()] = CRMBusinessUtil.ToCrmMoney(money, 2);
                                if (!string.IsNullOrWhiteSpace(money))
                                {
                                    dictTotal["total_" + item.Text] += Convert.ToDecimal(money);
                                }
                            }
                        }
                        string totals = row["Totals"].ToString();
                        if(!string.IsNullOrWhiteSpace(totals))
                        {
                            // The grand total adds up each row's Totals as given by the data
                            // layer; it is not recomputed from the per-type cells.
                            dictTotal["total_t"] += Convert.ToDecimal(totals);
                        }
                        resultRow["合计"] = CRMBusinessUtil.ToCrmMoney(totals, 2);
                        dtResult.Rows.Add(resultRow);
                    }

                    //total row
                    DataRow totalRow = dtResult.NewRow();
                    // The totals row puts its label in the 处理日期 column and leaves the other four
                    // text columns empty.
                    totalRow["处理日期"] = "合计：";
                    if (list != null)
                    {
                        foreach (ListItem item in list)
                        {
                            decimal money = dictTotal["total_" + item.Text];
                            // Each fee-type total is formatted with ToCrmMoney to two decimals, in
                            // the same way as the detail cells.
                            totalRow[item.Value.ToString()] = CRMBusinessUtil.ToCrmMoney(money, 2);
                        }
                        totalRow["合计"] = CRMBusinessUtil.ToCrmMoney(dictTotal["total_t"], 2);
                    }
                    // The totals row is added only when there was at least one data row. An empty
                    // result returns just the column layout with no rows.
                    dtResult.Rows.Add(totalRow);
                }

                return dtResult;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #region Report

        /// <summary>
        /// 服务产品统计
        /// </summary>
        public ListAndTotalCount<ServiceProductInfo> GetServiceProductStatisticsList(ServiceFilter filter)
        {
            try
            {
                // The data layer query is scoped by the current user's TypeID together with the
                // caller's filter.
                DataTable dt = DAL.SelectServiceProductStatistics(CurrentUserInfo.TypeID, filter);

                ListAndTotalCount<ServiceProductInfo> result = new ListAndTotalCount<ServiceProductInfo>()
                {
                    List = new List<ServiceProductInfo>(),
                    TotalCount = 0
                };
                if (dt != null && dt.Rows.Count > 0)
                {
                    // TotalCount here is the number of rows returned, so it matches List.Count;
                    // this is not a paged total.
                    result.TotalCount = dt.Rows.Count;
                    foreach (DataRow row in dt.Rows)
                    {
                        result.List.Add(new ServiceProductInfo(row));
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 服务产品统计-明细统计
        /// </summary>
        public ListAndTotalCount<ServiceInfo> GetServiceProductStatisticsDetailsList(ServiceFilter filter, string typeId)
        {
            try
            {
                // The detail query also receives typeId, which selects the entry whose details are
                // requested.
                DataTable dt = DAL.SelectServiceProductStatisticsDetails(CurrentUserInfo.TypeID, filter, typeId);
                ListAndTotalCount<ServiceInfo> result = new ListAndTotalCount<ServiceInfo>
                {
                    List = new List<ServiceInfo>(),
                    TotalCount = filter.TotalCount
                };
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        result.List.Add(new ServiceInfo(row));
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #region
        /// <summary>
        /// 服务收费类型统计
        /// </summary>
        public ListAndTotalCount<ServiceFeeTypeInfo> GetServiceFeeStatisticsList(ServiceFeeFilter filter, int groupType)
        {
            try
            {
                // The current user's TypeID is written onto the caller's filter, which stays
                // changed after the call.
                filter.CurrentUserTypeId = CurrentUserInfo.TypeID;
                // groupType is passed to the data layer unchanged; this method does not check its
                // range.
                DataTable dt = DAL.SelectServiceFeeStatistics(filter, groupType);

                ListAndTotalCount<ServiceFeeTypeInfo> result = new ListAndTotalCount<ServiceFeeTypeInfo>()
                {
                    List = new List<ServiceFeeTypeInfo>(),
                    TotalCount = 0
                };
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        result.List.Add(new ServiceFeeTypeInfo(row));
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 服务收费类型统计--明细
        /// </summary>
        public ListAndTotalCount<ServiceFeeInfo> GetServiceFeeStatisticsDetailsList(ServiceFeeFilter filter, string employeeTypeId, string feeTypeId, int groupType)
        {
            try
            {
                // As in the summary method, the caller's filter gets the current user's TypeID
                // before the query.
                filter.CurrentUserTypeId = CurrentUserInfo.TypeID;
                DataTable dt = DAL.SelectServiceFeeStatisticsDetails(filter, employeeTypeId, feeTypeId, groupType);

                ListAndTotalCount<ServiceFeeInfo> result = new ListAndTotalCount<ServiceFeeInfo>
                {
                    List = new List<ServiceFeeInfo>(),
                    TotalCount = filter.TotalCount
                };
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        result.List.Add(new ServiceFeeInfo(row));
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// 服务类型统计
        /// </summary>
        public DataSet GetServiceTypeStatisticsList(ServiceFilter filter)
        {
            try
            {
                // The DataSet is returned exactly as the data layer builds it, with no mapping to
                // model objects.
                return DAL.SelectServiceTypeStatistics(CurrentUserInfo.TypeID, filter);
            }
            catch (CrmCustomException)
            {
                // This method passes custom CRM exceptions through unchanged, unlike the report
                // methods around it.
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 服务人员统计
        /// </summary>
        public ListAndTotalCount<ServiceExcutorInfo> GetServiceEmployeeStatisticsList(ServiceFilter filter)
        {
            try
            {
                ListAndTotalCount<ServiceExcutorInfo> result = new ListAndTotalCount<ServiceExcutorInfo>()
                {
                    List = new List<ServiceExcutorInfo>(),
                    TotalCount = 0
                };
                DataTable dt = DAL.SelectServiceEmployeeStatistics(CurrentUserInfo.TypeID, filter);
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        result.List.Add(new ServiceExcutorInfo(row));
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 服务人员统计-次数统计/项目统计明细/合作组织统计明细
        /// </summary>
        public ListAndTotalCount<ServiceInfo> GetServiceEmployeeStatisticsDetailsList(ServiceFilter filter, string typeId, int sType)
        {
            try
            {
                // sType is passed unchanged to the data layer, which uses it to choose between the
                // count, project and organisation detail views named in the summary.
                DataTable dt = DAL.SelectServiceEmployeeStatisticsDetails(CurrentUserInfo.TypeID, filter, typeId, sType);
                ListAndTotalCount<ServiceInfo> result = new ListAndTotalCount<ServiceInfo>
                {
                    List = new List<ServiceInfo>(),
                    TotalCount = filter.TotalCount
                };
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        result.List.Add(new ServiceInfo(row));
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 服务人员统计-收费统计明细
        /// </summary>
        public ListAndTotalCount<ServiceFeeInfo> GetServiceEmployeeSumPriceStatisticsDetailsList(ServiceFilter filter, string typeId)
        {
            try
            {
                // The fee-amount details for one employee are returned as ServiceFeeInfo objects,
                // not ServiceInfo objects.
                DataTable dt = DAL.SelectServiceEmployeeSumPriceStatisticsDetails(CurrentUserInfo.TypeID, filter, typeId);
                ListAndTotalCount<ServiceFeeInfo> result = new ListAndTotalCount<ServiceFeeInfo>
                {
                    List = new List<ServiceFeeInfo>(),
                    TotalCount = filter.TotalCount
                };
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        result.List.Add(new ServiceFeeInfo(row));
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 合作组织服务统计
        /// </summary>
        public ListAndTotalCount<ServiceInterunitInfo> GetServiceInterunitStatisticsList(ServiceFilter filter)
        {
            try
            {
                // The list and count are set after the query rather than in an initializer;
                // TotalCount again stays 0.
                ListAndTotalCount<ServiceInterunitInfo> result = new ListAndTotalCount<ServiceInterunitInfo>();
                DataTable dt = DAL.SelectServiceInterunitStatistics(CurrentUserInfo.TypeID, filter);
                result.List = new List<ServiceInterunitInfo>();
                result.TotalCount = 0;

                // Unlike the other report methods there is no null or row-count check here, so
                // every row of the returned table is mapped directly.
                foreach (DataRow row in dt.Rows)
                {
                    result.List.Add(new ServiceInterunitInfo(row));
                }

                return result;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 合作组织服务统计-次数统计明细
        /// </summary>
        public ListAndTotalCount<ServiceInfo> GetServiceInterunitServiceNumStatisticsDetailsList(ServiceFilter filter, string typeId)
        {
            try
            {
                // typeId selects the organisation whose service-count details are returned; paging
                // totals again come from filter.TotalCount.
                DataTable dt = DAL.SelectServiceInterunitServiceNumStatisticsDetails(CurrentUserInfo.TypeID, filter, typeId);

                ListAndTotalCount<ServiceInfo> result = new ListAndTotalCount<ServiceInfo>
                {
                    List = new List<ServiceInfo>(),
                    TotalCount = filter.TotalCount
                };
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        result.List.Add(new ServiceInfo(row));
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 合作组织服务统计统计-收费统计明细
        /// </summary>
        public ListAndTotalCount<ServiceFeeInfo> GetServiceInterunitSumPriceStatisticsDetailsList(ServiceFilter filter, string typeId)
        {
            try
            {
                // This calls the organisation fee-detail query and maps the rows to ServiceFeeInfo
                // objects.
                DataTable dt = DAL.SelectServiceInterunitServiceFeeStatisticsDetails(CurrentUserInfo.TypeID, filter, typeId);

                ListAndTotalCount<ServiceFeeInfo> result = new ListAndTotalCount<ServiceFeeInfo>
                {
                    List = new List<ServiceFeeInfo>(),
                    TotalCount = filter.TotalCount
                };
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        result.List.Add(new ServiceFeeInfo(row));
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 与服务有关
        /// <summary>
        /// 获取服务类型列表
        /// </summary>
        public List<ServiceStyleInfo> GetServiceStyleList()
        {
            try
            {
                // The style list depends on both the current user's TypeID and whether that user
                // is an admin, so different users can get different lists.
                DataTable dt = DAL.SelectServiceStyle(CurrentUserInfo.TypeID, CurrentUserInfo.IsAdmin);
                List<ServiceStyleInfo> infos = new List<ServiceStyleInfo>();
                // The table is iterated without a null check, so each returned row becomes one
                // ServiceStyleInfo in order.
                foreach (DataRow row in dt.Rows)
                {
                    infos.Add(new ServiceStyleInfo(row));
                }

                return infos;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取类型名称
        /// </summary>
        public string GetServiceStyleName(string typeId)
        {
            try
            {
                string rtnValue = string.Empty;
                // A null or empty typeId returns an empty string without a data layer call.
                if (!string.IsNullOrEmpty(typeId))
                {
                    // The id "00001" is answered with the SERVICE_ALLSTYLENAME resource text
                    // instead of being looked up in the style list.
                    if (typeId == "00001")
                    {
                        rtnValue = UILang.ServiceManage.SERVICE_ALLSTYLENAME;
                    }
                    else
                    {
                        // Every other id loads the current user's full style list and searches it
                        // in memory, so each call makes one data layer query.
                        List<ServiceStyleInfo> lstServiceStyleInfo = GetServiceStyleList();
                        if (lstServiceStyleInfo.Count > 0)
                        {
                            // The result is the SERVICE_STYLENAME prefix plus the matching style's
                            // Name. If no style has that TypeID, Find returns null and reading
                            // Name throws; that is logged under DATA_ACCESS_ERROR and rethrown as
                            // ProgramException.
                            rtnValue = UILang.ServiceManage.SERVICE_STYLENAME + lstServiceStyleInfo.Find(item => item.TypeID == typeId).Name;
                        }
                    }
                }
                return rtnValue;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 根据类型Id获得类型对象
        /// </summary>
        public ServiceStyleInfo GetServiceStyleById(string typeId)
        {
            try
            {
                // Unlike GetServiceStyleList, this lookup is not scoped to the current user; it
                // queries by typeId only.
                DataTable dt = DAL.SelectServiceStyleById(typeId);
                if (dt.Rows.Count > 0)
                {
                    // When several rows come back, only the first is used.
                    return new ServiceStyleInfo(dt.Rows[0]);
                }
                else
                {
                    // A missing style is reported with a BusinessException carrying the not-exist
                    // message, so this method never returns null.
                    throw new BusinessException(UILang.ServiceManage.SERVICEStyle_ISNOTEXIST);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion
    }
}
