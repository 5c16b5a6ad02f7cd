/*
 * Business logic for contracts: paged list queries over four views with matching column-total
 * queries, detail lookups, comments, execution records, saving, removal and DataTable export.
 * Public methods build new data-access and manager objects on every call and turn returned
 * DataTable rows into model objects. Most public methods share one error pattern: a
 * CrmCustomException is rethrown unchanged, and any other exception is logged with the generic
 * unknown-error text and rethrown as a ProgramException carrying only the original message and
 * code -1. The signed-in user's TypeID, from CurrentUserInfo, stamps creators, overwrites the list
 * filters' creator and picks or excludes message recipients. Save inserts or updates depending on
 * whether the model has a TypeID, then sends sign and approval messages. Log descriptions and both
 * exports take display labels from template 1 of the contract list view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

using ZalvoLio.DAL;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using UIException = ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Frame.Configuration;

namespace ZalvoLio.BLL
{
    /// <summary>
    /// Declares no fields of its own, so nothing is kept between calls; all state lives behind the
    /// data-access classes and in the inherited CurrentUserInfo, which supplies the signed-in
    /// user's TypeID and Name.
    /// </summary>
    public class ContractManager : CrmBllBase
    {
        /// <summary>
        /// Returns one page of the "my" contract view together with the total match count. The
        /// caller's searchFilter is changed in place: Keywords is trimmed and CreatorTypeID is
        /// overwritten with the current user's TypeID, so any creator the caller set is discarded.
        /// pageIndex, pageSize and returnAll go to the data layer unchanged, and the trailing false
        /// asks for rows rather than column totals; GetAllExportData calls this with returnAll set
        /// to 1.
        /// </summary>
        public  ListAndTotalCount<ContractInfo> GetMyContractList(ContractSearchFilter searchFilter, int pageIndex,
          int pageSize, int returnAll)
        {
            try
            {
                //去掉关键字前后空格
                if (!string.IsNullOrWhiteSpace(searchFilter.Keywords))
                {
                    // Trimming happens only when Keywords holds some non-space character, so a
                    // whitespace-only value is passed on as it was and a padded value such as "
                    // abc " becomes "abc".
                    searchFilter.Keywords = searchFilter.Keywords.Trim();
                }
                // Set unconditionally, so the data layer always receives the signed-in user's
                // TypeID here, whatever value the caller put on the filter.
                searchFilter.CreatorTypeID = CurrentUserInfo.TypeID;

                // The same select method serves the column-total variant, which passes true as the
                // last argument instead of false.
                DataTable dt = new ContractManagerDAL().SelectMyContractList(searchFilter, pageIndex, pageSize, returnAll, false);
                var list = new List<ContractInfo>();
                // Each DataRow becomes one ContractInfo in table order, so List keeps the order in
                // which the data layer returned the rows.
                foreach (DataRow row in dt.Rows)
                {
                    list.Add(new ContractInfo(row));
                }
                // TotalCount is read from the RecordCount column of the first row only and falls
                // back to 0 when there are no rows or no such column. For example, a page of 10
                // rows whose first row carries RecordCount 45 gives List.Count 10 and TotalCount
                // 45, while a page past the end that returns no rows gives TotalCount 0.
                var lt = new  ListAndTotalCount<ContractInfo>
                {
                    TotalCount = dt != null && dt.Rows.Count > 0 && dt.Columns.Contains("RecordCount")
                                        ? Convert.ToInt32(dt.Rows[0]["RecordCount"]) : 0,
                    List = list
                };

                return lt;
            }
            catch (CrmCustomException)
            {
                // Exceptions of the CrmCustomException family, such as a BusinessException raised
                // deliberately by this layer, pass through unchanged so their own messages reach
                // the caller without being logged again.
                throw;
            }
            catch (Exception ex)
            {
                // Formatting the exception itself calls Exception.ToString, so the log entry holds
                // the type, message and stack trace under the generic unknown-error text.
                Logger.Write(string.Format("{0}\r\n{1}", UIException.Base.UNKNOWN_ERROR, ex));
                // Only ex.Message is carried over into the new ProgramException together with a
                // null second argument and code -1; the entry logged above is the place where the
                // full stack trace can be found.
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// Column-total counterpart of GetMyContractList: the same trim and CreatorTypeID overwrite
        /// are applied to the caller's filter, then the same select runs with page index, page size
        /// and returnAll all 0 and the final flag true. The table is returned exactly as produced,
        /// so its columns are whatever the data layer builds for that flag, and a page and its
        /// totals for one filter are scoped to the same user.
        /// </summary>
        public  DataTable GetMyContractList_ColTotal(ContractSearchFilter searchFilter)
        {
            try
            {
                //去掉关键字前后空格
                if (!string.IsNullOrWhiteSpace(searchFilter.Keywords))
                {
                    searchFilter.Keywords = searchFilter.Keywords.Trim();
                }
                searchFilter.CreatorTypeID = CurrentUserInfo.TypeID;

                DataTable dt = new ContractManagerDAL().SelectMyContractList(searchFilter, 0, 0, 0, true);
                return dt;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UIException.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// Same flow as GetMyContractList but for the check view through SelectCheckContractList:
        /// the caller's filter has Keywords trimmed and CreatorTypeID overwritten, rows become
        /// ContractInfo objects in order, and TotalCount comes from the first row's RecordCount
        /// column or 0.
        /// </summary>
        public  ListAndTotalCount<ContractInfo> GetCheckContractList(ContractSearchFilter searchFilter, int pageIndex,
          int pageSize, int returnAll)
        {
            try
            {
                //去掉关键字前后空格
                if (!string.IsNullOrWhiteSpace(searchFilter.Keywords))
                {
                    searchFilter.Keywords = searchFilter.Keywords.Trim();
                }
                searchFilter.CreatorTypeID = CurrentUserInfo.TypeID;
                DataTable dt = new ContractManagerDAL().SelectCheckContractList(searchFilter, pageIndex, pageSize, returnAll, false);
                var list = new List<ContractInfo>();
                foreach (DataRow row in dt.Rows)
                {
                    list.Add(new ContractInfo(row));
                }
                var lt = new ListAndTotalCount<ContractInfo>
                {
                    TotalCount = dt != null && dt.Rows.Count > 0 && dt.Columns.Contains("RecordCount")
                                        ? Convert.ToInt32(dt.Rows[0]["RecordCount"]) : 0,
                    List = list
                };

                return lt;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UIException.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// Column-total counterpart of GetCheckContractList: identical filter preparation, zeros
        /// for paging and returnAll, the final flag true, and the table handed back unchanged.
        /// </summary>
        public  DataTable GetCheckContractList_ColTotal(ContractSearchFilter searchFilter)
        {
            try
            {
                //去掉关键字前后空格
                if (!string.IsNullOrWhiteSpace(searchFilter.Keywords))
                {
                    searchFilter.Keywords = searchFilter.Keywords.Trim();
                }
                searchFilter.CreatorTypeID = CurrentUserInfo.TypeID;

                DataTable dt = new ContractManagerDAL().SelectCheckContractList(searchFilter, 0, 0, 0, true);
                return dt;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UIException.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// Same flow as GetMyContractList but for the receive view through
        /// SelectReceiveContractList, with the same in-place changes to the caller's filter and the
        /// same RecordCount rule for TotalCount.
        /// </summary>
        public  ListAndTotalCount<ContractInfo> GetReceiveContractList(ContractSearchFilter searchFilter,
          int pageIndex, int pageSize, int returnAll)
        {
            try
            {
                //去掉关键字前后空格
                if (!string.IsNullOrWhiteSpace(searchFilter.Keywords))
                {
                    searchFilter.Keywords = searchFilter.Keywords.Trim();
                }
                searchFilter.CreatorTypeID = CurrentUserInfo.TypeID;
                DataTable dt = new ContractManagerDAL().SelectReceiveContractList(searchFilter, pageIndex, pageSize, returnAll, false);
                var list = new List<ContractInfo>();
                foreach (DataRow row in dt.Rows)
                {
                    list.Add(new ContractInfo(row));
                }
                var lt = new ListAndTotalCount<ContractInfo>
                {
                    TotalCount = dt != null && dt.Rows.Count > 0 && dt.Columns.Contains("RecordCount")
                                        ? Convert.ToInt32(dt.Rows[0]["RecordCount"]) : 0,
                    List = list
                };

                return lt;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UIException.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// Column-total counterpart of GetReceiveContractList, built the same way as the other
        /// _ColTotal methods and returning the data layer's table untouched.
        /// </summary>
        public  DataTable GetReceiveContractList_ColTotal(ContractSearchFilter searchFilter)
        {
            try
            {
                //去掉关键字前后空格
                if (!string.IsNullOrWhiteSpace(searchFilter.Keywords))
                {
                    searchFilter.Keywords = searchFilter.Keywords.Trim();
                }
                searchFilter.CreatorTypeID = CurrentUserInfo.TypeID;
                DataTable dt = new ContractManagerDAL().SelectReceiveContractList(searchFilter, 0, 0, 0, true);
                return dt;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UIException.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// Same flow as GetMyContractList but for the all-contracts view through
        /// SelectAllContractList; CreatorTypeID is still overwritten with the current user's TypeID
        /// before the query.
        /// </summary>
        public  ListAndTotalCount<ContractInfo> GetAllContractList(ContractSearchFilter searchFilter,
          int pageIndex, int pageSize, int returnAll)
        {
            try
            {
                //去掉关键字前后空格
                if (!string.IsNullOrWhiteSpace(searchFilter.Keywords))
                {
                    searchFilter.Keywords = searchFilter.Keywords.Trim();
                }
                searchFilter.CreatorTypeID = CurrentUserInfo.TypeID;
                DataTable dt = new ContractManagerDAL().SelectAllContractList(searchFilter, pageIndex, pageSize, returnAll, false);
                var list = new List<ContractInfo>();
                foreach (DataRow row in dt.Rows)
                {
                    list.Add(new ContractInfo(row));
                }
                var lt = new ListAndTotalCount<ContractInfo>
                {
                    TotalCount = dt != null && dt.Rows.Count > 0 && dt.Columns.Contains("RecordCount")
                                        ? Convert.ToInt32(dt.Rows[0]["RecordCount"]) : 0,
                    List = list
                };

                return lt;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UIException.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// Column-total counterpart of GetAllContractList, with the same filter preparation and the
        /// final flag true.
        /// </summary>
        public  DataTable GetAllContractList_ColTotal(ContractSearchFilter searchFilter)
        {
            try
            {
                //去掉关键字前后空格
                if (!string.IsNullOrWhiteSpace(searchFilter.Keywords))
                {
                    searchFilter.Keywords = searchFilter.Keywords.Trim();
                }
                searchFilter.CreatorTypeID = CurrentUserInfo.TypeID;

                DataTable dt = new ContractManagerDAL().SelectAllContractList(searchFilter, 0, 0, 0, true);
                return dt;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UIException.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 我相关合同
        /// </summary>
        /// <param name="searchFilter"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public  ListAndTotalCount<ContractInfo> GetCoContractList(ContractSearchFilter searchFilter,
          int pageIndex, int pageSize)
        {
            try
            {
                //去掉关键字前后空格
                if (!string.IsNullOrWhiteSpace(searchFilter.Keywords))
                {
                    searchFilter.Keywords = searchFilter.Keywords.Trim();
                }

                // Unlike the four view lists above, this method leaves CreatorTypeID on the filter
                // as the caller set it and takes the total from the data layer's out parameter
                // rather than from a RecordCount column, so an empty page can still report a
                // non-zero total.
                int totalCount = 0;
                DataTable dt = new ContractManagerDAL().SelectCoContractList(searchFilter, pageIndex,
                                                                                  pageSize, out totalCount);
                var list = new List<ContractInfo>();
                foreach (DataRow row in dt.Rows)
                {
                    list.Add(new ContractInfo(row));
                }
                var lt = new ListAndTotalCount<ContractInfo>
                {
                    TotalCount = totalCount,
                    List = list
                };

                return lt;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UIException.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 获取合同协作类型的产品
        /// </summary>
        /// <returns></returns>
        public  List<ContractProductInfo> GetCoCommodityList(string contractTypeId)
        {
            try
            {
                // The contract type id is passed to the data layer as received; each returned row
                // becomes a ContractProductInfo in table order, and an empty table yields an empty
                // list.
                DataTable dt = new ContractManagerDAL().SelectContractCoCommodityList(contractTypeId);
                var lst = new List<ContractProductInfo>();
                foreach (DataRow row in dt.Rows)
                {
                    lst.Add(new ContractProductInfo(row));
                }
                return lst;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UIException.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 合同详情
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public  ContractDetail GetConractDetails(string typeId)
        {
            try
            {
                // Goes through GetConractDataTableDetails, so the id is passed through
                // ReplaceSqlInjectChar before the query; only the first row is turned into a
                // ContractDetail and any further rows are ignored.
                DataTable dt = GetConractDataTableDetails(typeId);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return new ContractDetail(dt.Rows[0]);
                }
                else
                {
                    // A contract that cannot be found ends in a BusinessException with the
                    // CONTRACT_ISNOTEXIST text instead of a null, so callers such as AddComment,
                    // AddProgressRecord, GetExportData and GetLogDescriptionBy never get null back
                    // from this method.
                    throw new BusinessException(UIException.FlowManage.CONTRACT_ISNOTEXIST, null, -1);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UIException.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// Loads one contract for currentTypeId through SelectConractDetailOfMyLast and builds it
        /// from the first row. Unlike GetConractDetails it returns null when the table is null or
        /// empty, so callers must test the result before using it.
        /// </summary>
        public  ContractDetail GetConractDetailOfMyLast(string currentTypeId)
        {
            try
            {
                DataTable dt = new ContractManagerDAL().SelectConractDetailOfMyLast(currentTypeId);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return new ContractDetail(dt.Rows[0]);
                }
                else
                {
                    return null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UIException.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
         /// <summary>
         /// Returns the raw detail table for typeId after ReplaceSqlInjectChar has been applied to
         /// the id; GetConractDetails builds its model from the first row of this table.
         /// </summary>
         public  DataTable GetConractDataTableDetails(string typeId)
        {
            try
            {
                return new ContractManagerDAL().GetConractDetails(
                    typeId.ReplaceSqlInjectChar());
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UIException.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 新增批注
        /// </summary>
        public  void AddComment(CommentInfo commentInfo)
        {           
            try
            {
                // The comment is inserted first, so by the time the contract lookup or the message
                // step below could throw, the insert has already run and nothing in this method
                // undoes it. commentInfo.TypeID is used as the contract's TypeID both for the
                // lookup and in the message link.
                new ContractManagerDAL().InsertContractComment(commentInfo);
                // Throws when the contract does not exist, after the comment insert above, so the
                // test that follows only ever sees a loaded contract.
                var contractInfo = GetConractDetails(commentInfo.TypeID);
                if (contractInfo != null)
                {
                    // Recipients are collected from the contract's creator and its co-employees;
                    // the current user is never added, and duplicates are skipped so each person
                    // is sent at most one message.
                    var remindEmployees = new List<string>();
                    //将创建人、有审批权限的协同人添加进消息提醒数组中，如果都不是创建人和有审批权限的协同人，则提醒给创建人，创建人和协同人可查看批注
                    if (CurrentUserInfo.TypeID != contractInfo.CreatorTypeID
                        && !string.IsNullOrEmpty(contractInfo.CreatorTypeID))
                    {
                        // The creator is added only when the creator's id is non-empty and differs
                        // from the current user's TypeID.
                        remindEmployees.Add(contractInfo.CreatorTypeID);
                    }
                    // Co-employees come from the contract's flow co-employee list, requested with
                    // a null second argument. Example: creator A, co-employees A, B and C, comment
                    // written by C gives recipients A then B, since A is already present and C is
                    // the author.
                    List<FlowCoEmployeeInfo> coEmployees = new FlowCoEmployeeManager(CrmBizObjectType.Contract).GetList(contractInfo.TypeID, null);
                    if (coEmployees != null && coEmployees.Count > 0)
                    {
                        foreach (var coEmployee in coEmployees)
                        {
                            if (coEmployee.EmployeeTypeID != CurrentUserInfo.TypeID
                                && !remindEmployees.Contains(coEmployee.EmployeeTypeID))
                            {
                                remindEmployees.Add(coEmployee.EmployeeTypeID);
                            }
                        }
                    }

                    // When the list is empty, for example when the author is the creator and there
                    // are no other co-employees, no message is sent at all.
                    if (remindEmployees != null && remindEmployees.Count > 0)
                    {
                        // Sent as a system message under the admin sender. The body embeds the
                        // contract subject, the comment text and a RESLINK marker carrying the
                        // contract TypeID and the numeric Contract object type; SourceType
                        // ContractComment with SourceTypeID set to the contract id ties the
                        // message back to this contract. The two false flags go to MessageManager
                        // as they stand.
                        new MessageManager().SendWithoutException(
                         new CrmImMessageInfo()
                         {
                             MsgType = MessageType.System,
                             Content = "合同【 " + contractInfo.Subject
                             + " 】有了新的批注：" + commentInfo.Content 
                             + "『[RESLINK:查看详情|"
                             + commentInfo.TypeID + "|" + (int)CrmBizObjectType.Contract + "]』",
                             SenderName = "管理员",
                             SenderTypeID = ZalvoLio.Common.Resources.ConstDefined.AdminTypeID,
                             BeginSendTime = DateTime.Now,
                             IsRead = false,
                             SourceType = MessageSourceType.ContractComment,
                             SourceTypeID = commentInfo.TypeID
                         }, remindEmployees,
                         false, false);
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UIException.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 新增合同执行情况批注
        /// </summary>
        public  void AddRecordComment(CommentInfo commentInfo)
        {          
            try
            {
                // Stores an execution-record comment only; unlike AddComment there is no contract
                // lookup and no notification.
                new ContractManagerDAL().InsertContractRecordComment(commentInfo);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UIException.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 删除批注
        /// </summary>
        public  void RemoveComment(int id)
        {
            try
            {
                // Deletes by the comment's numeric id; no contract lookup or message happens here.
                new ContractManagerDAL().DeleteContractPostil(id);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UIException.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 获取批注列表
        /// </summary>
        /// <param name="contractTypeId"></param>
        /// <returns></returns>
        public  List<CommentInfo> GetCommentList(string contractTypeId)
        {
                  
            try
            {
                // Each row is turned into a CommentInfo by CommentEntityBuilder with the Contract
                // object type, so the builder's handling for contract comments applies; an empty
                // table gives an empty list.
                DataTable dt = new ContractManagerDAL().SelectContractPostilList(contractTypeId);
                var list = new List<CommentInfo>();
                foreach (DataRow row in dt.Rows)
                {
                    list.Add(CommentEntityBuilder.Create(CrmBizObjectType.Contract, row));
                }
                return list;
           
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UIException.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 获取合同执行情况批注列表
        /// </summary>
        /// <param name="recordId"></param>
        /// <returns></returns>
        public  List<CommentInfo> GetRecordCommentList(string recordId)
        {
            try
            {
                // Same as GetCommentList but the rows are built with the ContractExecuteRecord
                // object type and selected by record id.
                DataTable dt = new ContractManagerDAL().SelectRecordPostilsByRecordId(recordId);
                var list = new List<CommentInfo>();
                foreach (DataRow row in dt.Rows)
                {
                    list.Add(CommentEntityBuilder.Create(CrmBizObjectType.ContractExecuteRecord, row));
                }
                return list;

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UIException.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 添加合同执行情况
        /// </summary>
        /// <param name="record"></param>
        /// <param name="contractState"></param>
        public  void AddProgressRecord(ContractProgressRecordInfo record, int? contractState, string cc)
        {
            try
            {
                // One data-access instance serves both the record insert and the optional state
                // update at the end.
                ContractManagerDAL DAL = new ContractManagerDAL();
                // Contentlen is the character count of Content, 0 when it is null or empty; for
                // example "done" gives 4. Creator and creation time are then stamped from the
                // current user and clock, overwriting whatever the caller set.
                record.Contentlen = string.IsNullOrEmpty(record.Content) ? 0 : record.Content.Length;
                record.CreatorTypeID = CurrentUserInfo.TypeID;
                record.CreateDate = DateTime.Now;
                // The record is inserted before any cc handling, so a failure in the cc or message
                // steps below leaves the record already inserted.
                DAL.InsertContractRecord(record);
                if (!string.IsNullOrWhiteSpace(cc))
                {
                    // The cc ids are registered as Read co-employees under the
                    // ContractExecuteRecord type, keyed by the contract's TypeID rather than by
                    // the new record's id.
                    new FlowCoEmployeeManagerDAL().InsertOrUpdate(CrmBizObjectType.ContractExecuteRecord, record.ContractTypeID, FlowCoEmployeeType.Read, cc);
                    // Throws when the contract does not exist; by then the record and cc entries
                    // have already been written, and the state update at the end is skipped.
                    var contractInfo = GetConractDetails(record.ContractTypeID);
                    MessageManager messageManager = new MessageManager();
                    var msgInfo = new CrmImMessageInfo()
                    {
                        MsgType = MessageType.System,
                        Content = CurrentUserInfo.Name + "抄送了合同执行情况【" + record.Content + "】给你" +
                                                "『[RESLINK:查看详情|" + contractInfo.TypeID + "|" + (int)CrmBizObjectType.Contract + "]』",
                        SenderName = "管理员",
                        SenderTypeID = ZalvoLio.Common.Resources.ConstDefined.AdminTypeID,
                        BeginSendTime = DateTime.Now,
                        IsRead = false,
                        SourceType = MessageSourceType.ContractFlowContract,
                        SourceTypeID = contractInfo.TypeID
                    };
                    // Recipients are cc split on commas without trimming, so "e1,e2" gives two
                    // recipients; the link in the message points at the contract, not at the
                    // individual record.
                    messageManager.SendWithoutException(msgInfo, cc.Split(',').ToList(), false, false);
                }
                // The contract's execution state changes only when contractState has a value; a
                // null leaves it as it was. This step runs last, so any exception in the steps
                // above prevents it.
                if (contractState.HasValue)
                {
                    DAL.UpdateContractExecuteState(record.ContractTypeID, contractState.Value);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UIException.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        public  List<ContractProgressRecordInfo> GetProgressRecordList(string contractTypeId)
        {           
            try
            {
                // The contract id passes through ReplaceSqlInjectChar, and each returned row
                // becomes a ContractProgressRecordInfo in table order.
                DataTable dt = new ContractManagerDAL().SelectContractProgressRecord(
                    contractTypeId.ReplaceSqlInjectChar());
                var list = new List<ContractProgressRecordInfo>();
                foreach (DataRow row in dt.Rows)
                {
                    list.Add(new ContractProgressRecordInfo(row));
                }
                return list;

             
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UIException.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        public  List<FlowCoEmployeeInfo> GetProgressRecord_CCList(string typeId, int recordId)
        {
            try
            {
                // Lists the cc entries stored for one record of the contract given by typeId; both
                // arguments are passed to the data layer as received.
                DataTable dt = new ContractManagerDAL().SelectContractRecordCCList(
                    typeId, recordId);
                var list = new List<FlowCoEmployeeInfo>();
                foreach (DataRow row in dt.Rows)
                {
                    list.Add(new FlowCoEmployeeInfo(row));
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UIException.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 合同执行情况详情
        /// </summary>
        public  ContractProgressRecordInfo GetProgressRecordById(int recordId)
        {           
            try
            {
                // Only the first row is used; a record that is not found raises a
                // BusinessException instead of returning null.
                DataTable dt = new ContractManagerDAL().SelectProgressRecordById(recordId);
                if (dt.Rows.Count > 0)
                {
                    return new ContractProgressRecordInfo(dt.Rows[0]);
                }
                else
                {
                    throw new BusinessException("找不到指定合同执行数据。", null, -1);
                }            
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UIException.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 保存合同
        /// </summary>
        /// <param name="model"></param>
        /// <returns>实体id ，插入为新id，更新为原id</returns>
        public  string Save(ContractDetail model, CrmBizObjectType? crmObjectA, string coObjectOP, RelationInfo relationInfo, string strObjectATypeId, List<ProductSelectInfo> selProducts)
        {
        
            try
            {
                // Defaults are applied before either branch: a null ExecuteStatus becomes 0 and a
                // blank Department becomes the fixed code "001", so both insert and update write
                // these values.
                model.ExecuteStatus = model.ExecuteStatus.HasValue ? model.ExecuteStatus.Value : 0;

                model.Department = !string.IsNullOrWhiteSpace(model.Department) ? model.Department : "001";

                // The co-employee manager and data-access object are shared by both branches.
                // returnTypeId ends up as the new id on insert or the existing TypeID on update,
                // and the messages after the branch link to it.
                FlowCoEmployeeManager coEmployeeMgr = new FlowCoEmployeeManager(CrmBizObjectType.Contract);

                ContractManagerDAL DAL = new ContractManagerDAL();
                string returnTypeId = "";
                // A null, empty or whitespace TypeID means insert; any other value means update.
                if (string.IsNullOrWhiteSpace(model.TypeID)) //插入
                {
                    // In a trial build the insert is refused once the stored contract count
                    // reaches 100, before anything is written: 99 existing contracts still allow
                    // one more, while 100 blocks the next.
                    if (Configuration.Instance.isTrialVer && DAL.SelectContractTotal() >= 100)
                    {
                        throw new BusinessException(string.Format(
                                                        UIException.Base.TrialVer_MAXData_INFO, "合同",
                                                        100));
                    }

                    // The creator is stamped only on insert; the update branch does not set
                    // CreatorTypeID.
                    model.CreatorTypeID = CurrentUserInfo.TypeID;

                    BasicObjectManagerDAL boDal = new BasicObjectManagerDAL();

                    // Both reminder checks run before InsertContract, so a rejected reminder
                    // setting writes nothing. A negative PresetRemindDay is refused outright.
                    if (model.IsNullityRemind && model.PresetRemindDay < 0)
                    {
                        throw new BusinessException("结束日期不能够大于当前日期。");
                    }
                    // The reminder start is NullityDate minus PresetRemindDay whole days, compared
                    // by date only after a ToShortDateString round trip drops the time. With
                    // NullityDate ten days ahead, PresetRemindDay 3 gives a start seven days ahead
                    // and passes; 12 gives a start two days ago and is rejected; a start of
                    // exactly today passes. NullityDate must have a value whenever IsNullityRemind
                    // is set, or .Value throws and the error is wrapped as a ProgramException.
                    if (model.IsNullityRemind && Convert.ToDateTime(model.NullityDate.Value.Subtract(new TimeSpan(model.PresetRemindDay, 0, 0, 0, 0)).ToShortDateString()) < Convert.ToDateTime(DateTime.Now.ToShortDateString()))
                    {
                        throw new BusinessException("提前的天数，不能大于当前日期。");
                    }
                    // InsertContract returns the new contract's TypeID, and every later step in
                    // this branch keys on it.
                    returnTypeId = DAL.InsertContract(model);
                    //插入成功后，接着插入日志

                    try
                    {
                        // The description is built by rereading the saved contract through
                        // GetLogDescriptionBy; any failure in that lookup or in logging is
                        // swallowed by the empty catch, so logging cannot abort the insert.
                        LogInfoManager.Singleton.AddLog(LogAction.Add, CrmBizObjectType.Contract, GetLogDescriptionBy(returnTypeId));
                    }
                    catch { }

                    // Every new contract is linked in the B-to-A direction to the account given by
                    // CoInterunit_TypeID, with an empty operation text.
                    boDal.InsertCoObjectRelation(CoObjectDirection.BToA,
                       CrmBizObjectType.Account, model.CoInterunit_TypeID,
                       CrmBizObjectType.Contract, returnTypeId, 0, "", "");

                    //关联
                    if (crmObjectA != null &&
                            !string.IsNullOrEmpty(strObjectATypeId) && crmObjectA.Value != CrmBizObjectType.Account)
                    {
                        // A second link to the caller's object A is made only when its type is
                        // given and is not Account and its id is non-empty; excluding Account
                        // keeps it from repeating the account link made just above. coObjectOP is
                        // stored on this link only.
                        boDal.InsertCoObjectRelation(CoObjectDirection.BToA,
                          crmObjectA.Value, strObjectATypeId,
                          CrmBizObjectType.Contract, returnTypeId, 0, "", coObjectOP);

                    }
                    // relationInfo is handed to the co-employee manager for the new id; the same
                    // relationInfo also decides who receives the sign and approval messages at the
                    // end of Save.
                    coEmployeeMgr.RelationObject(relationInfo, returnTypeId);

                    ///插入产品
                    if (selProducts != null && selProducts.Count > 0)
                    {
                        ProductManagerDAL proMan = new ProductManagerDAL();
                        foreach (ProductSelectInfo item in selProducts)
                        {
                            // Null Amount, Price, TotalPrice and Discount are set to 0 on the
                            // caller's own items before each insert. No totals are recomputed, so
                            // TotalPrice is stored as given even when it differs from Amount times
                            // Price.
                            item.Amount = item.Amount.HasValue ? item.Amount.Value : 0;
                            item.Price = item.Price.HasValue ? item.Price.Value : 0;
                            item.TotalPrice = item.TotalPrice.HasValue ? item.TotalPrice.Value : 0;
                            item.Discount = item.Discount.HasValue ? item.Discount.Value : 0;
                            proMan.InsertProduct(returnTypeId, item, CrmBizObjectType.Contract);
                        }
                    }
                    //合同失效提醒
                    if (model.IsNullityRemind && model.PresetRemindDay < 0)
                    {
                        throw new BusinessException("结束日期不能够大于当前日期。");//大前提条件,必须要提前
                    }
                    if (model.IsNullityRemind && model.PresetRemindDay >= 0)//选中提前提醒。计算时间差
                    {
                        // Unlike the date-only value used for the check, startTime keeps the time
                        // of day carried by NullityDate; both the reminder and the schedule below
                        // start from it.
                        DateTime startTime = model.NullityDate.Value.Subtract(new TimeSpan(model.PresetRemindDay, 0, 0, 0, 0));
                        DateTime convertStartTime = Convert.ToDateTime(startTime.ToShortDateString());
                        // Repeats the date-only comparison from before the insert so only a start
                        // of today or later reaches the reminder and schedule writes.
                        if (convertStartTime < Convert.ToDateTime(DateTime.Now.ToShortDateString()))
                        {
                            throw new BusinessException("提前的天数，不能大于当前日期。");//不能够提前的超过今天
                        }


                        #region 插入消息提醒
                        // Reminder for the current user spanning startTime to NullityDate, with
                        // every cycle field set to 0; ObjectType ContractDate and ObjectTypeID set
                        // below tie it to the new contract.
                        RemindMessageInfo remindMessage = new RemindMessageInfo()
                        {
                            CreatDate = DateTime.Now
                           , CreatorTypeID = this.CurrentUserInfo.TypeID
                           , ReciveTypeID = this.CurrentUserInfo.TypeID
                           , RemindType = RemindType.Custom
                           , BeginRemindDate = startTime
                           , EndRemindDate = model.NullityDate.Value
                           , RemindYear = 0
                           , RemindMonth = 0
                           , RemindWeek = 0
                           , RemindWeekSpace = 0
                           , RemindDay = 0
                           , IsFinished = false
                           , IsOverRemind = false
                           , RemindMail = string.Empty
                           , IsRemindToMobile = false
                        };
                        DateTime now = DateTime.Now;
                        remindMessage.ObjectType = RemindMessageType.ContractDate;
                        remindMessage.ObjectTypeID = returnTypeId;
                        remindMessage.ReciveTypeID = CurrentUserInfo.TypeID;
                        // The date and remind-date slots are both filled from the current time,
                        // and a RESLINK marker carries the new id and the Contract type number.
                        remindMessage.MsgContent = string.Format("合同失效提醒：【日期】{0} 【主题】{1}  【提醒日期】{2}  " +
                                                          "『[RESLINK:查看详情|" + returnTypeId + "|" + (int)CrmBizObjectType.Contract + "]』",
                                                          now.ToString("yyyy-MM-dd"), model.Subject,now.ToString("yyyy-MM-dd HH:mm:ss"));
                        // The true flag is passed to WriteRemindMessage as it stands.
                        new RemindMessageManager().WriteRemindMessage(remindMessage, true);
                        #endregion

                        #region 插入日程提醒
                        ScheduleManager sche = new ScheduleManager();
                        // Schedule entry for the current user, non-cyclic with reminding switched
                        // on, running from startTime to NullityDate; both the planned and the
                        // actual end are set to NullityDate.
                        ScheduleDetailInfo scheInfo = new ScheduleDetailInfo()
                        {
                            Subject = string.Format("合同【{0}】失效提醒", model.Subject),
                            Type = ScheduleType.Customize,

                            IsCycleRemind = false,
                            IsRemind = true,
                            IsRemindToMobile = false,
                            HaveSendAlert = false,

                            BeginDate = startTime,
                            EndDate = model.NullityDate,
                            BeginRemindDate = startTime,
                            EndRemindDate = model.NullityDate,

                            Status = TaskCompleteStateType.NotCompleted,
                            CycleDay = 1,
                            CycleTime = DateTime.Now,

                            ActualEndTime = model.NullityDate,
                            PlanEndTime = model.NullityDate,
                            ExecutorTypeID = CurrentUserInfo.TypeID
                        };

                        //提前提醒选项
                        RemindMessageInfo remindInfo = new RemindMessageInfo()
                        {
                            CreatDate = DateTime.Now
                           , CreatorTypeID = CurrentUserInfo.TypeID
                           , ReciveTypeID = CurrentUserInfo.TypeID
                           , RemindType = RemindType.Custom
                           , BeginRemindDate = startTime
                           , EndRemindDate = model.NullityDate.Value
                           , RemindYear = 0
                           , RemindMonth = 0
                           , RemindWeek = 0
                           , RemindWeekSpace = 0
                           , RemindDay = 0
                           , IsFinished = false
                           , IsOverRemind = false
                           , RemindMail = string.Empty
                           , IsRemindToMobile = false
                        };//点击距离开始时间多久提醒

                        // Four empty lists are passed along with the separately built remindInfo,
                        // which covers the same window, and the new id with the Contract type
                        // attaches the schedule to this contract.
                        sche.CreateSchedule(scheInfo, new List<string>()
                            , new List<string>()
                            , new List<string>()
                            , new List<string>()
                            , remindInfo, returnTypeId
                            , CrmBizObjectType.Contract
                            , "");
                        #endregion
                    }
                }
                else //更新
                {
                    if (!string.IsNullOrWhiteSpace(model.TypeID))
                    {
                        // The old account id is read before UpdateContract so that a change of
                        // CoInterunit_TypeID can still be detected after the row has been
                        // overwritten.
                        string updateOldInterunitID = DAL.getContractInterunit(model.TypeID);
                        DAL.UpdateContract(model);
                        // Unlike the insert branch, this log call has no guard, so a failure here
                        // ends the save through the outer handlers after the update has already
                        // run.
                        LogInfoManager.Singleton.AddLog(LogAction.Edit, CrmBizObjectType.Contract, GetLogDescriptionBy(model.TypeID));

                        coEmployeeMgr.RelationObject(relationInfo, model.TypeID);

                        ProductManagerDAL proMan = new ProductManagerDAL();
                        // Products are replaced wholesale: every existing product row for the
                        // contract is deleted first, so passing null or an empty selProducts
                        // leaves the contract with no products.
                        proMan.DeleteProduct(model.TypeID, CrmBizObjectType.Contract);
                        ///插入产品
                        if (selProducts != null && selProducts.Count > 0)
                        {
                            foreach (ProductSelectInfo item in selProducts)
                            {
                                // Same zero defaults as on insert, applied to the caller's items
                                // before they are stored against the existing TypeID.
                                item.Amount = item.Amount.HasValue ? item.Amount.Value : 0;
                                item.Price = item.Price.HasValue ? item.Price.Value : 0;
                                item.TotalPrice = item.TotalPrice.HasValue ? item.TotalPrice.Value : 0;
                                item.Discount = item.Discount.HasValue ? item.Discount.Value : 0;
                                proMan.InsertProduct(model.TypeID, item, CrmBizObjectType.Contract);
                            }
                        }

                        // Setting returnTypeId here lets the messages after the branch link to the
                        // existing contract. Before the branch ends, pending ContractFlowContract
                        // messages for this contract are removed so that the notices sent below
                        // replace them.
                        returnTypeId = model.TypeID;
                        //当修改的时候，如果公司改变了，则协同关系也要更新
                        if (updateOldInterunitID != model.CoInterunit_TypeID)
                        {
                            BasicObjectManagerDAL boDal = new BasicObjectManagerDAL();
                            // Relinking happens only when the account id changed: the B-to-A link
                            // between this contract and the previous account is deleted, then one
                            // to the new CoInterunit_TypeID is inserted.
                            boDal.DeleteSingleCoObjectRelation(CrmBizObjectType.Contract, model.TypeID
                                                                  , CrmBizObjectType.Account, updateOldInterunitID, CoObjectDirection.BToA);
                            boDal.InsertCoObjectRelation(CoObjectDirection.BToA,
                                                        CrmBizObjectType.Account, model.CoInterunit_TypeID,
                                                        CrmBizObjectType.Contract, model.TypeID, 0, "", "");
                        }
                        //删除对应审核人消息
                        new MessageManager().Remove(MessageSourceType.ContractFlowContract, model.TypeID);
                    }
                }
                #region 待办消息提醒

                // One personal message from the current user is reused for both the sign and the
                // approval notice, with only Content changed between sends. Its SourceType
                // ContractFlowContract is the type the update branch clears on the next save.
                CrmImMessageInfo msgInfo = new CrmImMessageInfo()
                {
                    MsgType = MessageType.PERSONAL,
                    SenderName = CurrentUserInfo.Name,
                    SenderTypeID = CurrentUserInfo.TypeID,
                    BeginSendTime = DateTime.Now,
                    IsRead = false,
                    SourceType = MessageSourceType.ContractFlowContract,
                    SourceTypeID = returnTypeId
                };

                // The recipient list and text builder are shared by both notices and are reset
                // before the second one.
                List<string> remindEmployees = new List<string>();
                var strCC = new StringBuilder();
                if (relationInfo != null && !string.IsNullOrWhiteSpace(relationInfo.Signed))
                {
                    // Every comma-separated entry of Signed becomes a recipient, untrimmed; for
                    // example "e1,e2" sends the sign notice to two people.
                    string[] employees = relationInfo.Signed.Split(',');
                    foreach (string emp in employees)
                    {
                        remindEmployees.Add(emp);
                    }

                    if (remindEmployees != null && remindEmployees.Count > 0)
                    {
                        strCC.Append("请签收合同：" + "【合同主题】" + model.Subject);
                        strCC.Append("【提交人】" + CurrentUserInfo.Name);
                        // DateTime.Now is appended through its default ToString, so the creation
                        // time follows the current culture's format.
                        strCC.Append("【创建时间】" + System.DateTime.Now);
                        strCC.Append("『[RESLINK:查看详情|" + returnTypeId + "|" + (int)CrmBizObjectType.Contract + "]』");
                        msgInfo.Content = strCC.ToString();
                        new MessageManager().SendWithoutException(msgInfo, remindEmployees, false, false);

                    }
                }
                if (relationInfo != null && !string.IsNullOrWhiteSpace(relationInfo.Auditor))
                {
                    // Cleared so that signers from the first notice receive the approval notice
                    // only when they are also listed as auditors.
                    remindEmployees.Clear();
                    if (model.CheckType == CheckMethodType.Both) //会签需要添加多个审批人，或签添加一个审批人
                    {
                        // With CheckType Both every listed auditor is notified: "a1,a2,a3" gives
                        // three recipients.
                        string[] employees = relationInfo.Auditor.Split(',');
                        foreach (string emp in employees)
                        {
                            remindEmployees.Add(emp);
                        }
                    }
                    else
                    {
                        // Otherwise only the first entry is used, so "a1,a2,a3" notifies a1 alone;
                        // Split returns at least one element, so a non-blank Auditor always yields
                        // one recipient here.
                        remindEmployees.Add(relationInfo.Auditor.Split(',')[0]);
                    }
                    if (remindEmployees != null && remindEmployees.Count > 0)
                    {
                        // The builder still holds the sign-notice text, so it is emptied before
                        // the approval text is composed.
                        strCC.Clear();
                        strCC.Append("请审批合同：" + "【合同主题】" + model.Subject);
                        strCC.Append("【提交人】" + CurrentUserInfo.Name);
                        strCC.Append("【创建时间】" + System.DateTime.Now);
                        strCC.Append("『[RESLINK:查看详情|" + returnTypeId + "|" + (int)CrmBizObjectType.Contract + "]』");
                        msgInfo.Content = strCC.ToString();
                        new MessageManager().SendWithoutException(msgInfo, remindEmployees, false, false);

                    }
                }
                // Returns the inserted or updated TypeID after both notices have been sent.
                return returnTypeId;

                #endregion
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UIException.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        
        public  void Remove(List<string> listTypeId)
        {
            // An empty list returns at once; a null list throws here, before the try, so that
            // exception is neither logged nor wrapped.
            if (listTypeId.Count == 0)
            {
                return;
            }
            try
            {
                // The helper objects are created once and reused for every id in the list.
                ContractManagerDAL DAL = new ContractManagerDAL();
                BasicObjectManagerDAL boDal = new BasicObjectManagerDAL();
                ProductManagerDAL providerDAL = new ProductManagerDAL();
                AnnexManager annexManager = new AnnexManager();

                // Ids are handled one at a time; if a later id throws, the deletes already run for
                // earlier ids are not undone in this method.
                foreach (string typeId in listTypeId)
                {

                    // Null and empty ids are skipped; a whitespace-only id is not skipped and goes
                    // through the steps below.
                    if (!string.IsNullOrEmpty(typeId))
                    {
                        // The log entry is written first because GetLogDescriptionBy rereads the
                        // contract, which would no longer be found after DeleteContract; an id
                        // with no contract therefore throws here before anything is deleted for
                        // it.
                        LogInfoManager.Singleton.AddLog(LogAction.DelData, CrmBizObjectType.Contract, GetLogDescriptionBy(typeId));
                        DAL.DeleteContract(typeId);
                        // After the contract row, its concerns, its B-to-A co-object links, all
                        // its attachments and its product rows are removed, in that order.
                        boDal.DeleteConcern(CrmBizObjectType.Contract, typeId);
                        boDal.DeleteBatchCoObjectRelation(CoObjectDirection.BToA, CrmBizObjectType.Contract, typeId);
                        annexManager.DelAll(CrmBizObjectType.Contract, typeId);
                        providerDAL.DeleteProduct(typeId, CrmBizObjectType.Contract);
                    }
                }
                
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UIException.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// Builds an export table for one flow view: contracts are loaded through the matching list
        /// method with returnAll 1, columns are labelled from the contract list-view template, and
        /// each contract's values are copied by reflection. The filter passes through those list
        /// methods, so its Keywords are trimmed and its CreatorTypeID overwritten along the way.
        /// </summary>
        public  DataTable GetAllExportData(List<string> ColumnNames,
                                                    ContractSearchFilter filter, int pageIndex, int pageSize)
        {
            try
            {
                List<ContractInfo> contracts = new List<ContractInfo>();
                // A FlowType outside the four handled cases leaves contracts empty, which yields a
                // table with headers but no rows.
                switch (filter.FlowType)
                {
                    case FlowType.Myself:
                        contracts = GetMyContractList(filter, pageIndex, pageSize, 1).List;
                        break;
                    case FlowType.Check:
                        contracts = GetCheckContractList(filter, pageIndex, pageSize, 1).List;
                        break;
                    case FlowType.Receive:
                        contracts = GetReceiveContractList(filter, pageIndex, pageSize, 1).List;
                        break;
                    case FlowType.All:
                        contracts = GetAllContractList(filter, pageIndex, pageSize, 1).List;
                        break;
                }
                // Template 1 of the contract list view supplies, for each CoTableField, the
                // display label in TagObjectValue; these labels become the DataTable's column
                // names.
                var fields = new TemplateFieldManager().GetFieldList(new FieldTemplateListQueryFilter
                                                              {
                                                                  CobjectType = CrmBizObjectType.Contract,
                                                                  FieldType = FieldTemplateFieldType.View,
                                                                  TemplateId = 1,
                                                                  TemplateUsedType = FieldTemplateUsedType.ListUiUsed
                                                              }, null, null, null);
                var dt = new DataTable();
                // Columns follow the order of ColumnNames; two requested fields that share a label
                // produce a single column.
                foreach (var item in ColumnNames)
                {
                    // Every entry of ColumnNames is expected to match the CoTableField of a
                    // template field, whose TagObjectValue becomes the header.
                    var field = fields.Find(fieldItem => fieldItem.CoTableField == item);
                    string colName = field.TagObjectValue;
                    if (!dt.Columns.Contains(colName))
                    {
                        dt.Columns.Add(colName, typeof(object));
                    }
                }

                foreach (ContractInfo sel in contracts)
                {
                    // Values are read by property name through reflection, so renaming a
                    // ContractInfo property leaves the matching export column empty with no error.
                    Type type = sel.GetType();
                    DataRow row = dt.NewRow();
                    foreach (string htKey in ColumnNames)
                    {
                        string key = htKey;
                        // Some export names differ from property names, and this chain maps them:
                        // ContractMoney reads Amount, CustName reads CoInterunit_Name, TypeName
                        // reads ClassName, and both OrderOfSignName and OrderOfSign read
                        // CheckTypeName. Any other name is looked up as a property of the same
                        // name.
                        if (htKey == "ContractMoney")
                        {
                            key = "Amount";
                        }
                        else if (htKey == "OrderOfSignName")
                        {
                            key = "CheckTypeName";
                        }
                        else if (htKey == "WayOfSendMessageName")
                        {
                            key = "SignTypeName";
                        }
                        else if (htKey == "StatusName")
                        {
                            key = "CheckStatusName";
                        }
                        else if (htKey == "description")
                        {
                            key = "Description";
                        }
                        else if (htKey == "EmployeeName")
                        {
                            key = "SignEmployeeName";
                        }
                        else if (htKey == "CustName")
                        {
                            key = "CoInterunit_Name";
                        }
                        else if (htKey == "TypeName")
                        {
                            key = "ClassName";
                        }
                        else if (htKey == "OrderOfSign")
                        {
                            key = "CheckTypeName";
                        }
                        // The header is found again from the original requested name, not from the
                        // mapped property key.
                        var findItem = fields.Find(fieldItem => fieldItem.CoTableField == htKey);
                        string colName = findItem.TagObjectValue;
                        // When the property is absent the cell keeps DBNull.Value; otherwise the
                        // raw property value is stored without formatting.
                        if (type.GetProperty(key) != null && dt.Columns.Contains(colName))
                        {
                            object o = type.GetProperty(key).GetValue(sel, null);
                            row[colName] = o;
                        }
                    }
                    // One row is added per contract, in the order the list method returned them.
                    dt.Rows.Add(row);
                }
                // The export is logged once with a fixed description, after the table has been
                // filled.
                LogInfoManager.Singleton.AddLog(LogAction.DataExport, CrmBizObjectType.Contract, "批量导出数据");
                return dt;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UIException.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Single-contract export: the contract is loaded through GetConractDetails, which throws
        /// when it does not exist, and the same template labels and name mapping as in
        /// GetAllExportData fill one row. The log line includes the contract subject.
        /// </summary>
        public  DataTable GetExportData(string typeId, List<string> ColumnName)
        {
            try
            {
              
                ContractDetail contract = GetConractDetails(typeId);
                DataTable dt = new DataTable();
                var fields = new TemplateFieldManager().GetFieldList(new FieldTemplateListQueryFilter
                                                             {
                                                                 CobjectType = CrmBizObjectType.Contract,
                                                                 FieldType = FieldTemplateFieldType.View,
                                                                 TemplateId = 1,
                                                                 TemplateUsedType = FieldTemplateUsedType.ListUiUsed
                                                             }, null, null, null);

                foreach (var item in ColumnName)
                {
                    var columnNameField = fields.Find(field => field.CoTableField == item);
                    string colName = columnNameField.TagObjectValue;
                    if (!dt.Columns.Contains(colName))
                    {
                        dt.Columns.Add(colName, typeof(object));
                    }
                }

                // Values come from ContractDetail here rather than ContractInfo, so a mapped name
                // must exist as a property on this type for its column to be filled.
                Type type = contract.GetType();
                DataRow row = dt.NewRow();
                foreach (string htKey in ColumnName)
                {
                    string key = htKey;
                    // The same mapping chain as in GetAllExportData; keeping the two chains alike
                    // keeps the single and bulk exports consistent with each other.
                    if (htKey == "ContractMoney")
                    {
                        key = "Amount";
                    }
                    else if (htKey == "OrderOfSignName")
                    {
                        key = "CheckTypeName";
                    }
                    else if (htKey == "WayOfSendMessageName")
                    {
                        key = "SignTypeName";
                    }
                    else if (htKey == "StatusName")
                    {
                        key = "CheckStatusName";
                    }
                    else if (htKey == "description")
                    {
                        key = "Description";
                    }
                    else if (htKey == "EmployeeName")
                    {
                        key = "SignEmployeeName";
                    }
                    else if (htKey == "CustName")
                    {
                        key = "CoInterunit_Name";
                    }
                    else if (htKey == "TypeName")
                    {
                        key = "ClassName";
                    }
                    else if (htKey == "OrderOfSign")
                    {
                        key = "CheckTypeName";
                    }
                    var field = fields.Find(item2 => item2.CoTableField == htKey);
                    string colName = field.TagObjectValue;
                    // A requested name with no matching property leaves its cell as DBNull.Value
                    // in the single exported row.
                    if (type.GetProperty(key) != null && dt.Columns.Contains(colName))
                    {
                        object o = type.GetProperty(key).GetValue(contract, null);
                        row[colName] = o;
                    }
                }
                dt.Rows.Add(row);
                LogInfoManager.Singleton.AddLog(LogAction.DataExport, CrmBizObjectType.Contract, "导出一条数据:" + contract.Subject);
                return dt;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UIException.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        public  string GetColumnCHNName(string htKey, Hashtable dicts)
        {
            // Returns the trimmed label stored under htKey, or htKey itself when the table has no
            // such key, so an unknown field name is shown as it is.
            if (dicts.ContainsKey(htKey))
            {
                return dicts[htKey].ToString().Trim();
            }
            else
            {
                return htKey;
            }
        }
        /// <summary>
        /// 获取合同字段对应的中文名称
        /// </summary>
        /// <returns></returns>
        private  Hashtable GetColumnCHNNameDicts()
        {
            Hashtable dicts = new Hashtable();
            // Fills the map from the same list-view template used by the exports; when two fields
            // share a CoTableField, the first one read is kept and later ones are skipped.
            foreach (var field in new TemplateFieldManager().GetFieldList(new FieldTemplateListQueryFilter
                                                              {
                                                                  CobjectType = CrmBizObjectType.Contract,
                                                                  FieldType = FieldTemplateFieldType.View,
                                                                  TemplateId = 1,
                                                                  TemplateUsedType = FieldTemplateUsedType.ListUiUsed
                                                              }, null, null, null))
            {
                if (!dicts.ContainsKey(field.CoTableField))
                {

                    dicts.Add(field.CoTableField, field.TagObjectValue);

                }
            }
            return dicts;
        }
        /// <summary>
        /// 创建或修改Log记录的描述
        /// </summary>
        /// <returns></returns>
        private  string GetLogDescription(ContractDetail newInfo)
        {
            // Builds the log text as label:value pairs, each followed by
            // LogInfoManager.Singleton.Seg, taking labels from the contract list-view template so
            // the log shows the configured field names.
            var fields = new TemplateFieldManager().GetFieldList(new FieldTemplateListQueryFilter
                                                          {
                                                              CobjectType = CrmBizObjectType.Contract,
                                                              FieldType = FieldTemplateFieldType.View,
                                                              TemplateId = 1,
                                                              TemplateUsedType = FieldTemplateUsedType.ListUiUsed
                                                          }, null, null, null);

            StringBuilder sb = new StringBuilder();
            // TypeID uses a fixed label; SerialNumber and Subject are looked up without an Exists
            // check, so the template is expected to contain both fields.
            sb.Append("TypeID:" + newInfo.TypeID + LogInfoManager.Singleton.Seg);
            sb.Append(fields.Find(
             item => item.CoTableField == "SerialNumber").TagObjectValue + ":" + newInfo.SerialNumber + LogInfoManager.Singleton.Seg);
            sb.Append(fields.Find(
                item => item.CoTableField == "Subject").TagObjectValue + ":" + newInfo.Subject + LogInfoManager.Singleton.Seg);
            // The remaining fields are written only when the template contains them, in this fixed
            // order. Values are concatenated through their default text form, so a null value
            // leaves nothing after the colon.
            if (fields.Exists(item => item.CoTableField == "EmployeeName"))
            {
                sb.Append(fields.Find(
                 item => item.CoTableField == "EmployeeName").TagObjectValue + ":" + newInfo.SignEmployeeName + LogInfoManager.Singleton.Seg);
            }


            if (fields.Exists(item => item.CoTableField == "NullityDate"))
            {
                sb.Append(fields.Find(
                    item => item.CoTableField == "NullityDate").TagObjectValue + ":" + newInfo.NullityDate + LogInfoManager.Singleton.Seg);
            }
            if (fields.Exists(item => item.CoTableField == "SignDate"))
            {
                sb.Append(fields.Find(
                   item => item.CoTableField == "SignDate").TagObjectValue + ":" + newInfo.SignDate + LogInfoManager.Singleton.Seg);
            }
            if (fields.Exists(item => item.CoTableField == "StatusName"))
            {
                // The StatusName label is paired with ExecuteStatus, the stored numeric status,
                // not with a display name.
                sb.Append(fields.Find(
                  item => item.CoTableField == "StatusName").TagObjectValue + ":" + newInfo.ExecuteStatus + LogInfoManager.Singleton.Seg);
            }
            if (fields.Exists(item => item.CoTableField == "CustName"))
            {
                sb.Append(fields.Find(
                    item => item.CoTableField == "CustName").TagObjectValue + ":" + newInfo.CoInterunit_Name + LogInfoManager.Singleton.Seg);
            }
            if (fields.Exists(item => item.CoTableField == "TypeName"))
            {
                sb.Append(fields.Find(
                  item => item.CoTableField == "TypeName").TagObjectValue + ":" + newInfo.ClassName + LogInfoManager.Singleton.Seg);
            }
            if (fields.Exists(item => item.CoTableField == "DepartmentName"))
            {
                sb.Append(fields.Find(
                   item => item.CoTableField == "DepartmentName").TagObjectValue + ":" + newInfo.DepartmentName + LogInfoManager.Singleton.Seg);
            }
            // Prints newInfo.Amount; the Amount field further down prints the same value, so a
            // template holding both fields logs the amount twice.
            if (fields.Exists(item => item.CoTableField == "ContractMoney"))
            {
                sb.Append(fields.Find(
                   item => item.CoTableField == "ContractMoney").TagObjectValue + ":" + newInfo.Amount + LogInfoManager.Singleton.Seg);
            }
            if (fields.Exists(item => item.CoTableField == "Field1"))
            {
                sb.Append(fields.Find(
                    item => item.CoTableField == "Field1").TagObjectValue + ":" + newInfo.Field1 + LogInfoManager.Singleton.Seg);
            }
            if (fields.Exists(item => item.CoTableField == "Field2"))
            {
                sb.Append(fields.Find(
                    item => item.CoTableField == "Field2").TagObjectValue + ":" + newInfo.Field2 + LogInfoManager.Singleton.Seg);
            }
            if (fields.Exists(item => item.CoTableField == "Field3"))
            {
                sb.Append(
                    fields.Find(
                    item => item.CoTableField == "Field3").TagObjectValue + ":" + newInfo.Field3 + LogInfoManager.Singleton.Seg);
            }

            if (fields.Exists(item => item.CoTableField == "Num1"))
            {
                sb.Append(fields.Find(
                    item => item.CoTableField == "Num1").TagObjectValue + ":" + newInfo.Num1 + LogInfoManager.Singleton.Seg);
            }
            if (fields.Exists(item => item.CoTableField == "Num2"))
            {
                sb.Append(fields.Find(
                    item => item.CoTableField == "Num2").TagObjectValue + ":" + newInfo.Num2 + LogInfoManager.Singleton.Seg);
            }
            if (fields.Exists(item => item.CoTableField == "Num3"))
            {
                sb.Append(fields.Find(
                    item => item.CoTableField == "Num3").TagObjectValue + ":" + newInfo.Num3 + LogInfoManager.Singleton.Seg);
            }

            if (fields.Exists(item => item.CoTableField == "Date1"))
            {
                sb.Append(fields.Find(
                    item => item.CoTableField == "Date1").TagObjectValue + ":" + newInfo.Date1 + LogInfoManager.Singleton.Seg);
            }
            if (fields.Exists(item => item.CoTableField == "Date2"))
            {
                sb.Append(fields.Find(
                    item => item.CoTableField == "Date2").TagObjectValue + ":" + newInfo.Date2 + LogInfoManager.Singleton.Seg);
            }



            if (fields.Exists(item => item.CoTableField == "Combox1Name"))
            {
                sb.Append(fields.Find(
                    item => item.CoTableField == "Combox1Name").TagObjectValue + ":" + newInfo.Combox1Name + LogInfoManager.Singleton.Seg);
            }
            if (fields.Exists(item => item.CoTableField == "Combox2Name"))
            {
                sb.Append(fields.Find(
                    item => item.CoTableField == "Combox2Name").TagObjectValue + ":" + newInfo.Combox2Name + LogInfoManager.Singleton.Seg);
            }

            if (fields.Exists(item => item.CoTableField == "ContractItem"))
            {
                // The ContractItem label is paired with the Description value.
                sb.Append(fields.Find(
                    item => item.CoTableField == "ContractItem").TagObjectValue + ":" + newInfo.Description + LogInfoManager.Singleton.Seg);
            }

            if (fields.Exists(item => item.CoTableField == "Append1"))
            {
                sb.Append(fields.Find(
                    item => item.CoTableField == "Append1").TagObjectValue + ":" + newInfo.Append1 + LogInfoManager.Singleton.Seg);
            }
            if (fields.Exists(item => item.CoTableField == "Append2"))
            {
                sb.Append(fields.Find(
                    item => item.CoTableField == "Append2").TagObjectValue + ":" + newInfo.Append2 + LogInfoManager.Singleton.Seg);
            }
            if (fields.Exists(item => item.CoTableField == "Amount"))
            {
                sb.Append(fields.Find(
                  item => item.CoTableField == "Amount").TagObjectValue + ":" + newInfo.Amount + LogInfoManager.Singleton.Seg);
            }
            // The department is always appended last under a fixed label, even when DepartmentName
            // was already written above. For a template holding only SerialNumber and Subject, the
            // text is the TypeID, serial number, subject and this department part, each followed
            // by Seg.
            sb.Append("归属部门:" + newInfo.DepartmentName + LogInfoManager.Singleton.Seg);
            return sb.ToString();
        }
        private  string GetLogDescriptionBy (string typeId)
        {
            // Rereads the contract by id so the description reflects what is stored, which is why
            // Save calls it after its insert or update and Remove calls it before its delete; an
            // unknown id throws from GetConractDetails.
            return GetLogDescription(GetConractDetails(typeId));
        }
    }
}
