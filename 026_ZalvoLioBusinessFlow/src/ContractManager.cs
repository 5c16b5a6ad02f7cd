/*
 * Implements the contract business layer. It turns rows from a contract data-access object into
 * model objects, and it applies per-user scoping and defaults to list and collection searches. It
 * also coordinates the template, form-value, product, relation, reminder, message and log managers
 * whenever a contract is saved, removed, commented on or exported. Reading a contract can derive a
 * plain-text abstract and a mobile description from the stored contract text and write them back
 * once, marked by DataCleaningOk. Save runs a chain of follow-up writes after the insert or
 * update, and Remove undoes most of them per id. The export methods build string DataTables whose
 * headers come from the default contract template.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using ZalvoLio.Business.SystemManage;
using ZalvoLio.Business.WeiXinManage;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Frame.BehindTask;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.Message;
using ZalvoLio.PubBusiness.LogManage;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.PubBusiness.Template;

namespace ZalvoLio.Business.Flow
{
    /// <summary>
    /// Most public methods share one error pattern. CrmCustomException instances pass through
    /// unchanged. Any other exception is logged with its full text under a fixed label and replaced
    /// by a ProgramException that carries only the original message. New methods should keep this
    /// pattern so callers see one family of exceptions.
    /// </summary>
    public class ContractManager : CrmBllBase , IComment
    {

        /// <summary>
        /// The data-access object is created once per manager and shared by every method. All
        /// queries and updates on the contract tables go through it.
        /// </summary>
        private ContractManagerDAL Dal;
        

        /// <summary>
        /// The login user is handed to the base class. The methods read it back as CurrentUserInfo
        /// to scope searches, stamp creators and choose message recipients.
        /// </summary>
        public ContractManager(LoginUserInfo user)
            : base(user)
        {
            // Each manager instance owns its own data-access object, so nothing is shared between
            // managers built for different users.
            Dal = new ContractManagerDAL();
        }

        #region 产生“摘要”、“手机描述”

        /// <summary>
        ///   产生“摘要”、“手机描述”
        /// </summary>
        public void GetAbstractAndMobileDescption(ContractInfo topic)
        {
            // Fills in derived text for a contract loaded as a list item, and ignores a null item.
            // The cleaned values are written through a separate ContractDetail that carries only
            // the id, the flag and the three texts. On the item itself only the flag and the
            // abstract change, so its MobileDescription stays as loaded. C# picks this overload
            // when the argument's static type is ContractInfo, as in the list methods.
            if (topic == null)
            {
                return;
            }

            // The block runs only when the flag is missing or 0, so each contract is processed
            // once. After the update below the stored flag is 1, and later reads skip this block.
            if (!topic.DataCleaningOk.HasValue || !topic.DataCleaningOk.HasValue || (topic.DataCleaningOk.HasValue && topic.DataCleaningOk.Value == 0))
            {
                string description;
                // A list row does not carry the full contract text here, so the text is read from
                // the first detail row by TypeID.
                DataTable detailTable = Dal.GetConractDetails(topic.TypeID);
                if (detailTable != null && detailTable.Rows.Count > 0)
                {
                    description = Convert.ToString(detailTable.Rows[0]["ContractItem"]);
                }
                else
                {
                    // Without a detail row there is nothing to derive, so nothing is written and
                    // the flag on the item stays unset.
                    return;
                }

                // A fresh object is written instead of the list item, so only the fields set here
                // are handed to the update.
                ContractDetail obj = new ContractDetail();
                obj.TypeID = topic.TypeID;
                obj.DataCleaningOk = 1;

                // With an empty text the update is still issued with flag 1 and no derived fields,
                // so the contract counts as processed either way.
                if (!string.IsNullOrEmpty(description))
                {
                    obj.ClearHtmlAbstract = description.ClearHtml();
                    obj.MobileDescription = description.HtmlDataClearingForMobile();
                    obj.Description = description;
                }

                // The write happens before the item is touched. If the update throws, the item
                // keeps its old flag and abstract.
                Dal.UpdateAbstractAndMobileDescption(obj);

                // Mirrors the stored state on the caller's object, so the returned list shows the
                // abstract without another read.
                topic.DataCleaningOk = 1;
                topic.ClearHtmlAbstract = obj.ClearHtmlAbstract;
            }
        }


        /// <summary>
        ///   产生“摘要”、“手机描述”
        /// </summary>
        public void GetAbstractAndMobileDescption(ContractDetail topic)
        {
            // This overload handles a ContractDetail and updates the passed object itself, then
            // hands that same object to UpdateAbstractAndMobileDescption. It uses the text already
            // on the object and reads the database only when Description is empty. When the flag
            // is already set it writes nothing, and only back-fills a missing abstract from the
            // stored row. A null object is ignored.
            if (topic == null)
            {
                return;
            }

            if (!topic.DataCleaningOk.HasValue || !topic.DataCleaningOk.HasValue || (topic.DataCleaningOk.HasValue && topic.DataCleaningOk.Value == 0))
            {
                // Using the text already on the object avoids a query when the caller loaded or
                // edited the full contract.
                string description = topic.Description;

                if (string.IsNullOrEmpty(description))
                {
                    // The detail row is read only when the object has no text. No row means the
                    // method returns without setting the flag.
                    DataTable detailTable = Dal.GetConractDetails(topic.TypeID);
                    if (detailTable != null && detailTable.Rows.Count > 0)
                    {
                        description = Convert.ToString(detailTable.Rows[0]["ContractItem"]);
                    }
                    else
                    {
                        return;
                    }
                }

                // The derived fields and Description are set together, so the object and the
                // database agree after the update below.
                if (!string.IsNullOrEmpty(description))
                {
                    topic.ClearHtmlAbstract = description.ClearHtml();
                    topic.MobileDescription = description.HtmlDataClearingForMobile();
                    topic.Description = description;
                }

                // The flag is set before the update so the stored row is marked in the same write.
                topic.DataCleaningOk = 1;
                Dal.UpdateAbstractAndMobileDescption(topic);
            }
            else
            {
                // On an already cleaned object, a null abstract is filled from the detail row and
                // its ContractItem column is copied into Description. An empty but non-null
                // abstract is left alone, and nothing is written back.
                if (topic.ClearHtmlAbstract == null)
                {
                    DataTable detailTable = Dal.GetConractDetails(topic.TypeID);
                    if (detailTable != null && detailTable.Rows.Count > 0)
                    {
                        topic.ClearHtmlAbstract = Convert.ToString(detailTable.Rows[0]["ClearHtmlAbstract"]);
                        topic.MobileDescription = Convert.ToString(detailTable.Rows[0]["MobileDescription"]);
                        topic.Description = Convert.ToString(detailTable.Rows[0]["ContractItem"]);
                    }
                }
            }
        }
        /// <summary>
        ///   产生“摘要”、“手机描述”
        /// </summary>
        public bool GetAbstractAndMobileDescption(DataRow dr)
        {
            // Works on raw DataTable rows. It returns true only when it wrote an update, which
            // tells the caller that its table is stale. It returns false for a row without a
            // DataCleaningOk column, for a row already flagged, and for a contract with no detail
            // row. A DBNull flag counts as false, meaning not yet cleaned.
            if (dr.Table.Columns.IndexOf("DataCleaningOk") > -1)
            {
                if (Convert.ToBoolean(dr["DataCleaningOk"] == DBNull.Value ? false : dr["DataCleaningOk"]))
                {
                    return false;
                }

                string description = null;
                // If the row already holds ContractItem its text is used directly. Otherwise the
                // text is read by the row's typeid, so the method accepts tables with or without
                // that column.
                if (dr.Table.Columns.IndexOf("ContractItem") > -1)
                {
                    description = dr["ContractItem"].ToString();
                }
                else
                {
                    DataTable detailTable = Dal.GetConractDetails( dr["typeid"].ToString());
                    if (detailTable != null && detailTable.Rows.Count > 0)
                    {
                        description = Convert.ToString(detailTable.Rows[0]["ContractItem"]);
                    }
                    else
                    {
                        // No detail row means there is nothing to clean. False tells the caller
                        // its table needs no reload.
                        return false;
                    }
                }

                ContractDetail obj = new ContractDetail();
                obj.DataCleaningOk = 1;
                // Unlike DataCleaningOk and ContractItem, the TypeID column is read without an
                // existence check, so the row must carry it.
                obj.TypeID = dr["TypeID"].ToString();
                if (!string.IsNullOrEmpty(description))
                {
                    obj.ClearHtmlAbstract = description.ClearHtml();
                    obj.MobileDescription = description.HtmlDataClearingForMobile();
                    obj.Description = description;
                }


                // As in the list overload, only a new object with the id, the flag and the texts
                // is written, and the row itself is not changed.
                Dal.UpdateAbstractAndMobileDescption(obj);

                // The method reports true even when the text was empty, because the flag was still
                // written and the stored row changed.
                return true;
            }

            return false;
        }
        #endregion

        #region 合同类型

        /// <summary>
        /// 设置合同是否启用
        /// </summary>
        /// <param name="typeID"></param>
        public void SetContraceState(string typeID)
        {
            // Passes the id straight to the data layer, which decides the state change. Failures
            // follow the class error pattern.
            try
            {
                Dal.UpdateContraceState(typeID);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                // Unexpected errors are logged with the full exception text, while the rethrown
                // ProgramException keeps only the message.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// Returns one ContractTypeInfo per row. The id is passed through as given, with null
        /// handled by the data layer, and an empty result gives an empty list.
        /// </summary>
        public List<ContractTypeInfo> GetContractType(int? id)
        {
            var result = new List<ContractTypeInfo>();
            var dataTable = Dal.GetContractType(id);
            foreach (DataRow row in dataTable.Rows)
            {
                result.Add(new ContractTypeInfo(row));
            }
            return result;
        }

        /// <summary>
        /// Acts as a guard before a contract type is deleted. It returns normally when the type is
        /// unused and throws a BusinessException when the data layer reports that it is in use.
        /// </summary>
        public void GetContractTypeIsUse(int typeId)
        {
            try
            {
                var flg = Dal.GetContractTypeIsUse(typeId);
                if (flg)
                {
                    // This exception is thrown inside the try. It reaches the caller unchanged
                    // only if BusinessException is a CrmCustomException; otherwise the catch below
                    // logs it and rewraps its message as a ProgramException.
                    throw new BusinessException("合同类型正在使用，不能删除。");
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        #endregion

        #region 合同列表

        #region 我的合同列表
        /// <summary>
        /// Returns a paged list of the current user's own contracts. The final false asks the data
        /// layer for rows rather than column totals. Each returned item then goes through the list
        /// overload of GetAbstractAndMobileDescption, which may issue one update per contract not
        /// yet cleaned, so a first load of a page can write to the database.
        /// </summary>
        public ListAndTotalCount<ContractInfo> GetMyContractList(ContractSearchFilter searchFilter, int pageIndex, int pageSize, int returnAll)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(searchFilter.Keywords))
                {
                    // Keywords are trimmed in place on the caller's filter object, so the caller
                    // sees the trimmed value afterwards.
                    searchFilter.Keywords = searchFilter.Keywords.Trim();
                }
                // CreatorTypeID is always overwritten with the current user, so a value supplied
                // by the caller has no effect on this search.
                searchFilter.CreatorTypeID = CurrentUserInfo.TypeID;
                DataTable dataTable = Dal.SelectMyContractList(searchFilter, pageIndex, pageSize, returnAll, false);
                var list = new List<ContractInfo>();
                foreach (DataRow row in dataTable.Rows)
                {
                    list.Add(new ContractInfo(row));
                }
                // Cleaning runs after all rows are converted, so a failing update leaves no list
                // returned and falls into the error pattern below.
                list.ForEach((item) =>
                {
                    GetAbstractAndMobileDescption(item);
                });
                // The total comes from a RecordCount column on the first row. For example, a page
                // of 20 rows whose first row has RecordCount 137 reports 137, while an empty page
                // or a table without that column reports 0.
                return new ListAndTotalCount<ContractInfo>
                {
                    TotalCount = (dataTable != null && dataTable.Rows.Count > 0 && dataTable.Columns.Contains("RecordCount")) ? Convert.ToInt32(dataTable.Rows[0]["RecordCount"]) : 0,
                    List = list
                };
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
        /// Returns summary figures for the same search as GetMyContractList. Filter preparation is
        /// the same, but the paging arguments are 0, 0, 0 and the totals flag is true, and the data
        /// layer's table is returned unchanged.
        /// </summary>
        public DataTable GetMyContractList_ColTotal(ContractSearchFilter searchFilter)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(searchFilter.Keywords))
                {
                    searchFilter.Keywords = searchFilter.Keywords.Trim();
                }
                searchFilter.CreatorTypeID = CurrentUserInfo.TypeID;
                DataTable dataTable = Dal.SelectMyContractList(searchFilter, 0, 0, 0, true);
                return dataTable;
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

        #region 我审批的合同
        /// <summary>
        /// Follows the same flow as GetMyContractList against the contracts the current user
        /// checks. The filter is scoped to the current user through CreatorTypeID in the same way.
        /// </summary>
        public ListAndTotalCount<ContractInfo> GetCheckContractList(ContractSearchFilter searchFilter, int pageIndex, int pageSize, int returnAll)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(searchFilter.Keywords))
                {
                    searchFilter.Keywords = searchFilter.Keywords.Trim();
                }
                searchFilter.CreatorTypeID = CurrentUserInfo.TypeID;

                DataTable dataTable = Dal.SelectCheckContractList(searchFilter, pageIndex, pageSize, returnAll, false);
                var list = new List<ContractInfo>();
                foreach (DataRow row in dataTable.Rows)
                {
                    list.Add(new ContractInfo(row));
                }
                list.ForEach((item) =>
                {
                    GetAbstractAndMobileDescption(item);
                });
                return new ListAndTotalCount<ContractInfo>
                {
                    TotalCount = (dataTable != null && dataTable.Rows.Count > 0 && dataTable.Columns.Contains("RecordCount")) ? Convert.ToInt32(dataTable.Rows[0]["RecordCount"]) : 0,
                    List = list
                };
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
        /// Totals variant of GetCheckContractList, with identical filter handling, zero paging and
        /// the totals flag set.
        /// </summary>
        public DataTable GetCheckContractList_ColTotal(ContractSearchFilter searchFilter)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(searchFilter.Keywords))
                {
                    searchFilter.Keywords = searchFilter.Keywords.Trim();
                }
                searchFilter.CreatorTypeID = CurrentUserInfo.TypeID;
                DataTable dataTable = Dal.SelectCheckContractList(searchFilter, 0, 0, 0, true);
                return dataTable;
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

        #region 我收到的合同
        
        /// <summary>
        /// Follows the same flow as GetMyContractList against the contracts the current user has
        /// received, including the cleaning pass and the RecordCount total.
        /// </summary>
        public ListAndTotalCount<ContractInfo> GetReceiveContractList(ContractSearchFilter searchFilter, int pageIndex, int pageSize, int returnAll)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(searchFilter.Keywords))
                {
                    searchFilter.Keywords = searchFilter.Keywords.Trim();
                }
                searchFilter.CreatorTypeID = CurrentUserInfo.TypeID;

                DataTable dataTable = Dal.SelectReceiveContractList(searchFilter, pageIndex, pageSize, returnAll, false);
                var list = new List<ContractInfo>();
                foreach (DataRow row in dataTable.Rows)
                {
                    list.Add(new ContractInfo(row));
                }
                list.ForEach((item) =>
                {
                    GetAbstractAndMobileDescption(item);
                });
                return new ListAndTotalCount<ContractInfo>
                {
                    TotalCount = (dataTable != null && dataTable.Rows.Count > 0 && dataTable.Columns.Contains("RecordCount")) ? Convert.ToInt32(dataTable.Rows[0]["RecordCount"]) : 0,
                    List = list
                };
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

        /// <summary>
        /// Totals variant of GetReceiveContractList. It returns the data layer's table unchanged,
        /// with no conversion to model objects.
        /// </summary>
        public DataTable GetReceiveContractList_ColTotal(ContractSearchFilter searchFilter)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(searchFilter.Keywords))
                {
                    searchFilter.Keywords = searchFilter.Keywords.Trim();
                }
                searchFilter.CreatorTypeID = CurrentUserInfo.TypeID;
                DataTable dataTable = Dal.SelectReceiveContractList(searchFilter, 0, 0, 0, true);
                return dataTable;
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

        #region 全部合同
        /// <summary>
        /// Works like the other list methods, but first resolves the id of the default contract
        /// template and passes it to the query together with the filter. Unlike its siblings, the
        /// row loop is guarded, so a null or empty table yields an empty list.
        /// </summary>
        public ListAndTotalCount<ContractInfo> GetAllContractList(ContractSearchFilter searchFilter, int pageIndex, int pageSize, int returnAll)
        {
            try
            {
                // The template is resolved before anything else. If no default template can be
                // found, the call fails before the filter is touched.
                int templeteID = new ContractTemplateManager(this.CurrentUserInfo).GetDefaultTemplate(CrmBizObjectType.Contract).TempletID;
                if (!string.IsNullOrWhiteSpace(searchFilter.Keywords))
                {
                    searchFilter.Keywords = searchFilter.Keywords.Trim();
                }
                searchFilter.CreatorTypeID = CurrentUserInfo.TypeID;
                DataTable dataTable = Dal.SelectAllContractList(searchFilter, pageIndex, pageSize, returnAll, false, templeteID);
                var list = new List<ContractInfo>();
                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    foreach (DataRow row in dataTable.Rows)
                    {
                        list.Add(new ContractInfo(row));
                    }
                }
                list.ForEach((item) =>
                {
                    GetAbstractAndMobileDescption(item);
                });
                return new ListAndTotalCount<ContractInfo>
                {
                    TotalCount = (dataTable != null && dataTable.Rows.Count > 0 && dataTable.Columns.Contains("RecordCount")) ? Convert.ToInt32(dataTable.Rows[0]["RecordCount"]) : 0,
                    List = list
                };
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
        /// Totals variant of GetAllContractList. It resolves the same default template id, so both
        /// calls query with matching arguments.
        /// </summary>
        public DataTable GetAllContractList_ColTotal(ContractSearchFilter searchFilter)
        {
            try
            {
                int templeteID = new ContractTemplateManager(this.CurrentUserInfo).GetDefaultTemplate(CrmBizObjectType.Contract).TempletID;
                if (!string.IsNullOrWhiteSpace(searchFilter.Keywords))
                {
                    searchFilter.Keywords = searchFilter.Keywords.Trim();
                }
                searchFilter.CreatorTypeID = CurrentUserInfo.TypeID;
                DataTable dataTable = Dal.SelectAllContractList(searchFilter, 0, 0, 0, true, templeteID);
                return dataTable;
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

        #endregion

        #region 合作伙伴的合同

        /// <summary>
        /// 查询合作伙伴的合同列表
        /// </summary>
        /// <param name="searchFilter"></param>
        /// <param name="pageIndex">页索引</param>
        /// <param name="pageSize">每页大小</param>
        /// <returns></returns>
        public ListAndTotalCount<ContractInfo> GetCoContractList(ContractSearchFilter searchFilter, int pageIndex, int pageSize)
        {
            // Returns partner contracts for the current user's TypeID. The total comes back
            // through an out parameter rather than a RecordCount column. The items skip the
            // abstract derivation that the other list methods apply.
            try
            {
                if (!string.IsNullOrWhiteSpace(searchFilter.Keywords))
                {
                    searchFilter.Keywords = searchFilter.Keywords.Trim();
                }
                int totalCount = 0;
                // totalCount starts at 0, so that value is reported if the data layer never
                // assigns a different one.
                DataTable dataTable = Dal.SelectCoContractList(CurrentUserInfo.TypeID, searchFilter, pageIndex, pageSize, out totalCount);
                var list = new List<ContractInfo>();
                foreach (DataRow row in dataTable.Rows)
                {
                    list.Add(new ContractInfo(row));
                }
                return new ListAndTotalCount<ContractInfo>
                {
                    TotalCount = totalCount,
                    List = list
                };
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

        #region 加载协同商品列表

        /// <summary>
        /// 加载协同商品列表
        /// </summary>
        /// <param name="contractTypeId"></param>
        /// <returns></returns>
        public List<ContractProductInfo> GetCoCommodityList(string contractTypeId)
        {
            // Maps each row from the data layer to a ContractProductInfo. The id is passed as
            // given, and an empty table yields an empty list.
            try
            {
                DataTable dataTable = Dal.SelectContractCoCommodityList(contractTypeId);
                var list = new List<ContractProductInfo>();
                foreach (DataRow row in dataTable.Rows)
                {
                    list.Add(new ContractProductInfo(row));
                }
                return list;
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

        #region 加载合同明细

        //查询合同明细
        public ContractDetail GetConractDetails(string typeId)
        {
            // Loads one full contract. A missing contract raises a BusinessException, so callers
            // never receive null. Before returning, the detail overload of
            // GetAbstractAndMobileDescption may write derived text back to the database. Several
            // other methods here rely on this loader, including logging, comment messages and
            // single export.
            try
            {
                // The cleaned id is used only for the detail query. The dynamic form values and
                // the collection dates below are looked up with typeId as passed.
                string safeTypeId = StringExt.ReplaceSqlInjectChar(typeId);
                DataTable dataTable = Dal.GetConractDetails(safeTypeId);

                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    ContractDetail contractInfo = new ContractDetail(dataTable.Rows[0]);
                    int templeteID = new ContractTemplateManager(this.CurrentUserInfo).GetDefaultTemplate(CrmBizObjectType.Contract).TempletID;
                    // Dynamic field values are read from the default contract template, the same
                    // template Save writes them to.
                    contractInfo.DynamicPropertys = new FormValueManager(CurrentUserInfo).GetValue(FormFieldType.ContractField, templeteID, typeId, FormDataType.Contract);

                    List<ContractGatherDateInfo> list = new List<ContractGatherDateInfo>();
                    // Each collection-date row becomes a ContractGatherDateInfo. These are the
                    // dates that Save turns into collection reminders.
                    foreach (DataRow row in Dal.GetCoGatherDate(typeId).Rows)
                    {
                        list.Add(new ContractGatherDateInfo(row));
                    }
                    contractInfo.GatherDateList = list;

                    // This runs last, so a lazily derived abstract is stored and returned together
                    // with the dynamic fields and dates.
                    GetAbstractAndMobileDescption(contractInfo);
                    return contractInfo;
                }
                throw new BusinessException(UILang.FlowManage.CONTRACT_ISNOTEXIST);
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
        //查询合同明细(最近一次)
        public ContractDetail GetConractDetailOfMyLast(string currentTypeId)
        {
            // Returns the latest contract the data layer finds for currentTypeId, with derived
            // text filled in. It returns null when there is none. Unlike GetConractDetails, it
            // loads no dynamic fields or collection dates.
            try
            {
                DataTable dataTable = Dal.SelectConractDetailOfMyLast(currentTypeId);
                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    ContractDetail contractInfo = new ContractDetail(dataTable.Rows[0]);
                    GetAbstractAndMobileDescption(contractInfo);
                    return contractInfo;
                }
                return null;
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
        /// Returns the raw detail table. Row 0 goes to the row overload of
        /// GetAbstractAndMobileDescption, so the table must contain a row.
        /// </summary>
        public DataTable GetConractDataTableDetails(string typeId)
        {
            try
            {
                string safeTypeId = StringExt.ReplaceSqlInjectChar(typeId);
                DataTable dataTable = Dal.GetConractDetails(safeTypeId);

                if (GetAbstractAndMobileDescption(dataTable.Rows[0]))
                {
                    // When the row overload reports a write, the table is read a second time, so
                    // the returned columns include the newly stored abstract and mobile
                    // description.
                    dataTable = Dal.GetConractDetails(safeTypeId);
                }

                return dataTable;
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

        #region 批注相关功能

        /// <summary>
        /// 批注后发相关人员消息提醒
        /// </summary>
        /// <param name="CoObjectTypeId"></param>
        /// <param name="Content"></param>
        private void AfterAddContractComnentSendMsg(string CoObjectTypeId, string Content,CRMWeiXinNewsInfo wxmessageinfo=null)
        {
            // Collects recipients for a comment on a contract and notifies them. The creator is
            // included unless they are the commenter or the id is empty. Every co-employee of the
            // contract is added except the commenter, and each id appears once. For example,
            // creator A, co-employees A, B and C, and commenter C give the list A, B.
            ContractDetail info = GetConractDetails(CoObjectTypeId);
            if (info != null)
            {
                List<string> toContactLst = new List<string>();
                if (CurrentUserInfo.TypeID != info.CreatorTypeID && !string.IsNullOrEmpty(info.CreatorTypeID)) toContactLst.Add(info.CreatorTypeID);
                List<FlowCoEmployeeInfo> coEmployeelist = new FlowCoEmployeeManager(CrmBizObjectType.Contract, CurrentUserInfo).GetList(info.TypeID);
                if (coEmployeelist != null && coEmployeelist.Count > 0)
                {
                    foreach (var item in coEmployeelist)
                    {
                        // Contains keeps the creator from being added twice when they are also a
                        // co-employee.
                        if (item.EmployeeTypeID != CurrentUserInfo.TypeID && !toContactLst.Contains(item.EmployeeTypeID)) toContactLst.Add(item.EmployeeTypeID);
                    }
                }
                // Nothing is sent when the commenter is the only person involved, because the list
                // is then empty.
                if (toContactLst != null && toContactLst.Count > 0)
                {
                    // The system message is sent in the administrator's name. It holds the comment
                    // text followed by a RESLINK token made of a label, the contract id and the
                    // numeric contract object type.
                    MessageManager.Instance.SendWithoutException(CurrentUserInfo, new CrmImMessageInfo()
                    {
                        MsgType = MessageType.System,
                        Content = CurrentUserInfo.Name + " 对合同【 " + info.Subject + " 】写了新的批注："+Content+"『[RESLINK:查看详情|"+CoObjectTypeId+"|"+(int)CrmBizObjectType.Contract+"]』",
                        SenderName = "管理员",
                        SenderTypeID = ConstDefined.AdminTypeID,
                        BeginSendTime = DateTime.Now,
                         IsRead = false,
                        SourceType = MessageSourceType.ContractComment,
                        SourceTypeID = CoObjectTypeId,
                        Subject = info.Subject
                    }, null, toContactLst);
                    // The WeChat news object is passed by reference to AppMessageInit, so it may
                    // be replaced or set there. A non-null result is then filled with the same
                    // text, without the RESLINK token, and sent to the same recipients.
                    AppMessageInit(CoObjectTypeId, ref  wxmessageinfo);
                    if (wxmessageinfo!=null)
                    {
                        wxmessageinfo.AppKey = "WeiXinApp_Message";
                        wxmessageinfo.messagecontent = CurrentUserInfo.Name + " 对合同【 " + info.Subject + " 】写了新的批注：" + Content;
                        wxmessageinfo.Title = "合同批注";
                        wxmessageinfo.toUser = toContactLst;
                        CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo);
                    }
                }
            }
        }

        /// <summary>
        /// 批注后发消息提醒
        /// </summary>
        /// <param name="model"></param>
        public void AfterAddComnentSendMsg(CommentInfo model, CRMWeiXinNewsInfo wxmessageinfo=null)
        {
            // Entry point after a comment is saved. The optional news object is forwarded to the
            // specific sender, and exceptions from either path follow the class error pattern.
            try
            {
                // Only Contract and ContractExec comments send messages; other object types
                // are ignored.
                if (model.CoObjectType == CrmBizObjectType.Contract)
                {
                    AfterAddContractComnentSendMsg(model.CoObjectTypeId, model.Content,wxmessageinfo);
                }
                else if (model.CoObjectType == CrmBizObjectType.ContractExec)
                {
                    AfterAddContractExeComnentSendMsg(model.CoObjectTypeId, model.Content, wxmessageinfo);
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

        /// <summary>
        /// 合同执行批注后发消息
        /// </summary>
        private void AfterAddContractExeComnentSendMsg(string CoObjectTypeId, string Content,CRMWeiXinNewsInfo wxmessageinfo=null)
        {
            // For a comment on an execution record, CoObjectTypeId holds the numeric record id. A
            // non-numeric value makes Convert.ToInt32 throw, which the caller logs and rewraps.
            // The record supplies the contract id and its creator. Only that creator is notified,
            // and only when someone else wrote the comment.
            ContractProgressRecordInfo record = GetProgressRecordById(Convert.ToInt32(CoObjectTypeId));
            // The contract is loaded only for its subject and id. The message and its link point
            // at the contract rather than at the record.
            ContractInfo info = GetConractDetails(record.ContractTypeID);
            List<string> toContactLst = new List<string>();
            if (CurrentUserInfo.TypeID != record.CreatorTypeID)
            {
                toContactLst.Add(record.CreatorTypeID);
                MessageManager.Instance.SendWithoutException(CurrentUserInfo, new CrmImMessageInfo()
                {
                    MsgType = MessageType.System,
                    Content = "合同【 " + info.Subject + " 】的执行，有了新的批注：" + Content + "『[RESLINK:查看详情|" + info.TypeID + "|" + (int)CrmBizObjectType.Contract + "]』",
                    SenderName = "管理员",
                    SenderTypeID = ConstDefined.AdminTypeID,
                    BeginSendTime = DateTime.Now,
                    IsRead = false,
                    SourceType = MessageSourceType.ContractRecordPostil,
                    SourceTypeID = info.TypeID,
                    Subject = info.Subject
                }, null, toContactLst);
                // The news object is prepared for the contract id, not the record id, matching the
                // link in the system message above.
                AppMessageInit(info.TypeID, ref wxmessageinfo);
                if (wxmessageinfo!=null)
                {
                    wxmessageinfo.AppKey = "WeiXinApp_Message";
                    wxmessageinfo.messagecontent = "合同【 " + info.Subject + " 】的执行，有了新的批注：" + Content;
                    wxmessageinfo.Title = "合同执行批注";
                    wxmessageinfo.toUser = toContactLst;
                    CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo);
                }
            }
        }

        #endregion

        #region 合同执行进度

        /// <summary>
        /// 加载合同执行记录
        /// </summary>
        /// <returns></returns>
        public List<ContractProgressRecordInfo> GetProgressRecordList(string contractTypeId)
        {
            // Returns the execution records of one contract, in the order the data layer gives
            // them. The id is cleaned with ReplaceSqlInjectChar before the query.
            try
            {
                DataTable dataTable = Dal.SelectContractProgressRecord(StringExt.ReplaceSqlInjectChar(contractTypeId));
                var list = new List<ContractProgressRecordInfo>();
                foreach (DataRow row in dataTable.Rows)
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
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns the copied-to employees of one execution record, looked up by contract id and
        /// record id together. An empty table gives an empty list.
        /// </summary>
        public List<FlowCoEmployeeInfo> GetProgressRecord_CCList(string typeId, int recordId)
        {
            try
            {
                DataTable dataTable = Dal.SelectContractRecordCCList(typeId, recordId);
                var list = new List<FlowCoEmployeeInfo>();
                foreach (DataRow row in dataTable.Rows)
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
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns the record built from the first row. No row raises a BusinessException, so the
        /// comment sender above never receives a null record.
        /// </summary>
        public ContractProgressRecordInfo GetProgressRecordById(int recordId)
        {
            try
            {
                DataTable dataTable = Dal.SelectProgressRecordById(recordId);
                if (dataTable.Rows.Count > 0)
                {
                    return new ContractProgressRecordInfo(dataTable.Rows[0]);
                }
                else
                {
                    throw new BusinessException("找不到指定合同执行数据。");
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

        #region 添加新合同

        //初始化数据
        private void InitData(ContractDetail data)
        {
            // Prepares the text fields before saving. When MobilePostData is 1, line breaks are
            // first turned into HTML breaks, so the derived fields below are computed from the
            // converted text. Setting DataCleaningOk to 1 marks the row as processed, so the lazy
            // derivation in GetAbstractAndMobileDescption skips it on later reads.
            if (data.MobilePostData.HasValue)
            {
                if (data.MobilePostData.Value == 1)
                {
                    data.Description = StringExt.LineToBR(data.Description);
                }
            }

            // The abstract and the mobile text are always recomputed from Description, so edits
            // replace any values derived earlier.
            data.ClearHtmlAbstract = StringExt.ClearHtml(data.Description);
            data.MobileDescription = StringExt.HtmlDataClearingForMobile(data.Description);
            data.DataCleaningOk = 1;
        }

        /// <summary>
        /// Creates a contract when model.TypeID is blank and updates it otherwise. Both cases then
        /// refresh collection dates, reminders and a background task, and the method returns the
        /// contract's TypeID. A non-blank orignalTypeID on create marks a resubmission from an
        /// existing contract whose relations and attachments are carried over.
        /// </summary>
        public string Save(ContractDetail model, CrmBizObjectType? crmObjectA, string coObjectOP, RelationInfo relationInfo, string strObjectATypeId, List<BillDetailProductInfo> selProducts, string orignalTypeID = "", string gatherDate = "")
        {
            try
            {
          
                // This rejects a negative lead time only when the reminder is switched on. With
                // the reminder off, PresetRemindDay is still used below but is not checked.
                if(model.IsNullityRemind && model.PresetRemindDay < 0)
                {
                    throw new BusinessException("失效提醒结束日期不能够小于当前日期。"); 
                }
                // The reminder start is NullityDate minus PresetRemindDay whole days, computed on
                // every save. For example, NullityDate on the 20th with PresetRemindDay 5 gives
                // the 15th at the same time of day. NullityDate must have a value, because reading
                // Value on null throws InvalidOperationException, which ends as a
                // ProgramException.
                DateTime remindDate = model.NullityDate.Value.Subtract(new  TimeSpan(model.PresetRemindDay,0,0,0));
                if (model.IsNullityRemind&&model.PresetRemindDay>=0)
                {
                    // Both sides are cut to their date part by formatting and reparsing, so only
                    // the calendar day is compared. A reminder start of today is accepted, and one
                    // of yesterday is rejected.
                    if (Convert.ToDateTime(remindDate.ToShortDateString()) < Convert.ToDateTime(DateTime.Now.ToShortDateString()))
                    {
                        throw new BusinessException("失效提醒提前的天数不能小于当前日期。"); 
                    }
                }
                // Defaults are applied before any write: a missing execution status becomes 0 and
                // a blank department becomes 001.
                model.ExecuteStatus = model.ExecuteStatus.HasValue ? model.ExecuteStatus.Value : 0;
                model.Department = !string.IsNullOrWhiteSpace(model.Department) ? model.Department : "001";

                // This must run before InsertContract or UpdateContract, so the stored row already
                // holds the abstract, the mobile text and the cleaning flag.
                InitData(model);

                FlowCoEmployeeManager flowCOEMPManager = new FlowCoEmployeeManager(CrmBizObjectType.Contract, CurrentUserInfo);

                // A blank id means create. Any other id goes to the update branch, so the caller
                // must pass an existing id to edit.
                if (string.IsNullOrWhiteSpace(model.TypeID))
                {

                    // In a trial or expired installation, new contracts are refused once
                    // SelectContractTotal reaches 100. Edits are not limited.
                    if (Configuration.Instance.isTrialVer || Configuration.Instance.Expired)
                    {
                        if (Dal.SelectContractTotal() >= 100)
                        {
                            throw new BusinessException(string.Format(UILang.Base.TrialVer_MAXData_INFO,"合同", 100));
                        }
                    }

                    // The creator is always the current user, whatever the model carried.
                    model.CreatorTypeID = CurrentUserInfo.TypeID;
                    BasicObjectManagerDAL contractRelationBLL = new BasicObjectManagerDAL();
                    // InsertContract takes the model by reference, and the later steps use
                    // model.TypeID, so the insert is expected to fill it in. A return of 0 is
                    // success, -101 maps to the duplicate serial number message, and any other
                    // value maps to the generic creation failure.
                    int result = Dal.InsertContract(ref model);
                    if (result != 0)
                    {
                        if (result == -101)
                        {
                            throw new BusinessException(UILang.FlowManage.CONTRACT_SERIALNUMBER_EXIST);
                        }
                        else
                        {
                            throw new BusinessException(UILang.FlowManage.CONTRACT_CREATEFAIL);
                        }
                    }

                    int templeteID = new ContractTemplateManager(this.CurrentUserInfo).GetDefaultTemplate(CrmBizObjectType.Contract).TempletID;
                    // Dynamic field values are stored against the default contract template, the
                    // same template GetConractDetails reads from, after the insert has produced
                    // the id.
                    new FormValueManager(CurrentUserInfo).SetValue(FormFieldType.ContractField, templeteID, model.TypeID, FormDataType.Contract, model.DynamicPropertys);

                    //新建成功日志记录
                    try
                    {
                        // The description is built by GetLogDescriptionBy, which reloads the saved
                        // contract. On create, a failure while logging is swallowed so it cannot
                        // fail a contract that is already stored. The edit branch has no such
                        // guard.
                        LogInfoManager.Singleton.AddLog(
                            CurrentUserInfo,
                            LogAction.Add,
                            CrmBizObjectType.Contract,
                            GetLogDescriptionBy(model.TypeID)
                            );
                    }
                    catch { }

                    #region 建立协同关系
                    //建立合同和客户的合作伙伴关系
                    if (!String.IsNullOrEmpty(model.CoInterunit_TypeID))
                    {
                        // The customer link is stored as a BToA relation between the customer and
                        // the contract, with the current user as its creator.
                        contractRelationBLL.InsertCoObjectRelation(
                            CurrentUserInfo.TypeID,
                            CoObjectDirection.BToA,
                            CrmBizObjectType.Customer,
                            model.CoInterunit_TypeID,
                            CrmBizObjectType.Contract,
                            model.TypeID,
                            0,
                            "",
                            "");
                    }

                    // A second source object, when given, is linked in the same direction with
                    // coObjectOP as its operation text. Customers are excluded here because the
                    // customer link is handled by CoInterunit_TypeID above.
                    if (crmObjectA.HasValue && !string.IsNullOrEmpty(strObjectATypeId) && crmObjectA.Value != CrmBizObjectType.Customer)
                    {
                        contractRelationBLL.InsertCoObjectRelation(CurrentUserInfo.TypeID, CoObjectDirection.BToA,
                        crmObjectA.Value, strObjectATypeId,
                        CrmBizObjectType.Contract, model.TypeID, 0, "", coObjectOP);
                    }
                    #endregion

                    //建议伙伴关系1对N
                    flowCOEMPManager.RelationObject(relationInfo, model.TypeID);

                    //循环插入产品
                    if (selProducts != null && selProducts.Count > 0)
                    {
                        // Product lines are inserted only after the contract exists, because each
                        // line is stored against model.TypeID.
                        InsertContractProduct(model.TypeID, selProducts);
                    }

                    // The expiry reminder is created only on insert, and only when the reminder is
                    // on with a non-negative lead time. It runs from remindDate to the expiry
                    // date, goes to the current user and is marked as a system reminder. It
                    // carries no Flag, so the flag-1 cleanup further down leaves it in place.
                    if (model.IsNullityRemind && model.PresetRemindDay >= 0)
                    {
                        ObjectRemindMessageInfo obInfo = new ObjectRemindMessageInfo()
                        {
                            RemindDate = DateTime.Now,
                            UseRemindType = 2,
                            CreatDate = DateTime.Now,
                            CreatorTypeID = CurrentUserInfo.TypeID,
                            RemindType = RemindType.Month,
                            BeginRemindDate = remindDate,
                            EndRemindDate = Convert.ToDateTime(model.NullityDate),
                            RemindYear =0,
                            RemindMonth =0, 
                            RemindWeek = 0, 
                            RemindWeekSpace = 0, 
                            RemindDay = 0, 
                            IsFinished = false,
                            IsOverRemind = false,
                            RemindMail = string.Empty,
                            IsRemindToMobile =false,
                            MainCoObject = CrmBizObjectType.Contract,                              
                            MainCoObjectTypeID = model.TypeID,                           
                            ObjectType = RemindMessageType.OtherSysAutoRemind,
                             RemindReceiverLst = CurrentUserInfo.TypeID, 
                            RemindSubject = "合同失效提醒",
                            RemindDescription = "合同失效提醒。",  
                            RemindCreatorTypeID = CurrentUserInfo.TypeID,
                            RemindCreateDate = DateTime.Now,
                            IsSystem = 1,
                            RemindContractLst = model.TypeID  
                        };
                        RemindManager.Instance.AppendRemindMessage(CurrentUserInfo, obInfo);
                    }

                    // A resubmission copies the original contract's relations and attachments onto
                    // the new id. The data layer then links the old and new contracts.
                    if (!string.IsNullOrWhiteSpace(orignalTypeID))//保留默认联系人
                    {
                        contractRelationBLL.CopyCoObjectRelations(CrmBizObjectType.Contract, model.TypeID, orignalTypeID);
                        new AnnexManager(CurrentUserInfo).Copy(CrmBizObjectType.Contract, orignalTypeID, CrmBizObjectType.Contract, model.TypeID);
                        Dal.ContractResubmit(CurrentUserInfo.TypeID, orignalTypeID, model.TypeID);
                    }
                }
                else if (!string.IsNullOrWhiteSpace(model.TypeID))
                {
                    // The current customer link is read before UpdateContract overwrites it, so a
                    // change of customer can be detected below.
                    string originalInterunitID = Dal.getContractInterunit(model.TypeID);
                    // 0 is success, -102 raises the not-editable-in-this-status message and -101
                    // the duplicate serial number message. Any other non-zero value is not turned
                    // into an error here, and the save continues.
                    int result = Dal.UpdateContract(CurrentUserInfo.TypeID, model);
                    if (result != 0)
                    {
                        if (result == -102)
                        {
                            throw new BusinessException(UILang.FlowManage.CONTRACT_STATUSMODIFY_NOT_EDIT);
                        }
                        else if (result == -101)
                        {
                            throw new BusinessException(UILang.FlowManage.CONTRACT_SERIALNUMBER_EXIST);
                        }
                    }

                    int templeteID = new ContractTemplateManager(this.CurrentUserInfo).GetDefaultTemplate(CrmBizObjectType.Contract).TempletID;
                    // Dynamic field values are rewritten on every edit using the default template,
                    // matching the create branch.
                    new FormValueManager(CurrentUserInfo).SetValue(FormFieldType.ContractField, templeteID, model.TypeID, FormDataType.Contract, model.DynamicPropertys);

                    //编辑成功日志记录
                    LogInfoManager.Singleton.AddLog(
                            CurrentUserInfo,
                            LogAction.Modify,
                            CrmBizObjectType.Contract,
                             GetLogDescriptionBy(model.TypeID)
                            );

                    //更新伙伴关系
                    flowCOEMPManager.RelationObject(relationInfo, model.TypeID);

                    //先删除产品
                    new ProductManagerDAL().DeleteProduct(model.TypeID, CrmBizObjectType.Contract);

                    //循环插入产品
                    if (selProducts != null && selProducts.Count > 0)
                    {
                        // Product lines are replaced rather than merged. All existing lines were
                        // deleted just above, so the submitted list becomes the full set, and an
                        // empty or null list leaves the contract with none.
                        InsertContractProduct(model.TypeID, selProducts);
                    }

                     

                    // This compares against originalInterunitID, read before the update. On a
                    // change the old customer relation is deleted, and a new one is added when a
                    // customer is still set. Clearing the customer only deletes.
                    if (originalInterunitID != model.CoInterunit_TypeID)
                    {
                        BasicObjectManagerDAL bomBLL = new BasicObjectManagerDAL();


                        bomBLL.DeleteSingleCoObjectRelation(
                            CrmBizObjectType.Contract,
                            model.TypeID,
                            CrmBizObjectType.Customer,
                            originalInterunitID,
                            CoObjectDirection.BToA);

                        if (!string.IsNullOrEmpty(model.CoInterunit_TypeID))
                        {
                            bomBLL.InsertCoObjectRelation(
                                CurrentUserInfo.TypeID,
                                CoObjectDirection.BToA,
                                CrmBizObjectType.Customer,
                                model.CoInterunit_TypeID,
                                CrmBizObjectType.Contract,
                                model.TypeID,
                                0,
                                "",
                                "");
                        }
                    }

                    // After an edit, pending messages whose source is this contract are removed.
                    MessageManager.Instance.Remove(MessageSourceType.Contract, model.TypeID);
                }
                //插入收款计划日期
                Dal.InsertDate(model.TypeID, model.GatherDateList);
                // Reminders for this contract created with flag 1 are cleared before being created
                // again. The collection reminders below are given Flag = 1, so saving repeatedly
                // does not pile up duplicates. The expiry reminder above sets no Flag.
                RemindManager.Instance.RemoveRemindMessageByObject(CrmBizObjectType.Contract, model.TypeID, 1);
                 // One reminder is created per collection date, starting and ending on that date.
                 // index numbers them from 1 in list order for the subject. Receivers are the
                 // current user plus the signing employee when different, comma-joined: current
                 // user A and signer B give A,B, while signer A gives A. Every DateValue must be
                 // set, because its Value is formatted into the subject.
                 if (!string.IsNullOrEmpty(model.TypeID) && model.GatherDateList != null && model.GatherDateList.Count > 0)
                {
                     int index = 1;
                    foreach (ContractGatherDateInfo info in model.GatherDateList)
                    {
                        ObjectRemindMessageInfo obInfo = new ObjectRemindMessageInfo()
                        {
                            RemindDate = DateTime.Now,
                            UseRemindType = 2,
                            CreatDate = DateTime.Now,
                            CreatorTypeID = CurrentUserInfo.TypeID,
                            RemindType = RemindType.Month,
                            BeginRemindDate = Convert.ToDateTime(info.DateValue),
                            EndRemindDate = Convert.ToDateTime(info.DateValue),
                            RemindYear = 0,
                            RemindMonth = 0,
                            RemindWeek = 0,
                            RemindWeekSpace = 0,
                            RemindDay = 0,
                            IsFinished = false,
                            IsOverRemind = false,
                            RemindMail = string.Empty,
                            IsRemindToMobile = false,
                            MainCoObject = CrmBizObjectType.Contract,
                            MainCoObjectTypeID = model.TypeID,
                            ObjectType = RemindMessageType.OtherSysAutoRemind,
                            RemindReceiverLst = CurrentUserInfo.TypeID + (CurrentUserInfo.TypeID != model.SignEmployeeID ? "," + model.SignEmployeeID : string.Empty),
                            RemindSubject = "收款提醒：【合同 " + model.Subject + "】设定于" + info.DateValue.Value.ToShortDateString() + "交付第" + index + "次收款。",
                            RemindDescription = "收款提醒。",
                            RemindCreatorTypeID = CurrentUserInfo.TypeID,
                            RemindCreateDate = DateTime.Now,
                            IsSystem = 1,
                            Flag = 1,
                            RemindContractLst = model.TypeID
                        };
                        // Each reminder carries Flag 1, so the removal call above clears them on
                        // the next save and Remove clears them on delete.
                        RemindManager.Instance.AppendRemindMessage(CurrentUserInfo, obInfo);
                        index = index+1;
                    }
                }
                 // Every save, new or edited, queues a ReCreateRemindForContractInvalid background
                 // task for this contract. The task starts in Wait with zero errors.
                 new BehindTaskManager(CurrentUserInfo).Add(new BehindTaskInfo()
                 {
                     CreatorTypeID = CurrentUserInfo.TypeID,
                     TaskType =  BehindTaskType.ReCreateRemindForContractInvalid,
                     TaskState = BehindTaskStateType.Wait,
                     CobjectTypeId = model.TypeID,
                     ErrorCount = 0
                 });
                // The id returned is the new id from InsertContract on create and the caller's id
                // on edit.
                return model.TypeID;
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
        /// 保存合同下明细信息
        /// </summary>
        /// <param name="typeId"></param>
        /// <param name="selProducts"></param>
        private void InsertContractProduct(string typeId, List<BillDetailProductInfo> selProducts)
        {
            // Fills missing numeric fields on each line in place, then inserts the line for the
            // contract. The order matters: DiscountPrice falls back to Price and DiscountTotal to
            // Total only after those were defaulted, and TaxTotal falls back to DiscountTotal. For
            // example, a line with only Price 10 and Total 30 is stored with Qty 0, Discount 1,
            // DiscountPrice 10, DiscountTotal 30, TaxRate 0, TaxPrice 1, TaxTotal 30 and Tax 0.
            ProductManagerDAL productManagerBLL = new ProductManagerDAL();

            foreach (BillDetailProductInfo entity in selProducts)//循环插入产品
            {
                entity.Qty = entity.Qty.HasValue ? entity.Qty.Value : 0.00M;
                entity.Price = entity.Price.HasValue ? entity.Price.Value : 0.00M;
                entity.Total = entity.Total.HasValue ? entity.Total.Value : 0.00M;
                entity.Discount = entity.Discount.HasValue ? entity.Discount.Value : 1.00M;
                // Price already has a value here because of the line above, so reading Price.Value
                // cannot fail.
                entity.DiscountPrice = entity.DiscountPrice.HasValue ? entity.DiscountPrice.Value : entity.Price.Value;
                entity.DiscountTotal = entity.DiscountTotal.HasValue ? entity.DiscountTotal.Value : entity.Total.Value;
                entity.TaxRate = entity.TaxRate.HasValue ? entity.TaxRate.Value : 0.00M;
                entity.TaxPrice = entity.TaxPrice.HasValue ? entity.TaxPrice.Value : 1.00M;
                // This relies on DiscountTotal having been defaulted two lines up.
                entity.TaxTotal = entity.TaxTotal.HasValue ? entity.TaxTotal.Value : entity.DiscountTotal.Value;
                entity.Tax = entity.Tax.HasValue ? entity.Tax.Value : 0.00M;
                productManagerBLL.InsertProduct(typeId, entity, CrmBizObjectType.Contract);
            }
        }

        #endregion

        #region 删除合同

        /// <summary>
        /// Deletes each listed contract and its dependent data. An empty list returns at once. A
        /// null list throws NullReferenceException from Count before the try, so it is not
        /// rewrapped.
        /// </summary>
        public void Remove(List<string> listTypeId)
        {
            if (listTypeId.Count == 0)
            {
                return;
            }

            try
            {
                // The helper objects are created once and reused for every id in the list.
                BasicObjectManagerDAL objectBasicDataBll = new BasicObjectManagerDAL();
                ProductManagerDAL productManagerBLL = new ProductManagerDAL();
                var annexBLL = new ZalvoLio.PubBusiness.CommonBusiness.AnnexManager(CurrentUserInfo);
                foreach (string typeId in listTypeId)
                {
                    // Blank ids are skipped silently. Ids are processed one at a time, so an
                    // exception stops the loop with the earlier contracts already deleted.
                    if (!string.IsNullOrEmpty(typeId))
                    {
                        //删除日志记录
                        LogInfoManager.Singleton.AddLog(
                            CurrentUserInfo,
                            LogAction.Remove,
                            CrmBizObjectType.Contract,
                            GetLogDescriptionBy(typeId)
                            );

                        // The log entry is written before this delete. GetLogDescriptionBy reads
                        // the contract through GetConractDetails, which throws a BusinessException
                        // once the contract no longer exists.
                        Dal.DeleteContract(typeId);

                        //删除关注人
                        objectBasicDataBll.DeleteConcern(CurrentUserInfo.TypeID, CrmBizObjectType.Contract, typeId);
                        // Relations stored in the BToA direction for the contract are deleted in
                        // one batch. Attachments, product lines and the flag-1 collection
                        // reminders created by Save are deleted next.
                        objectBasicDataBll.DeleteBatchCoObjectRelation(CoObjectDirection.BToA, CrmBizObjectType.Contract, typeId);

                        annexBLL.DelAll( CrmBizObjectType.Contract, typeId);
                        //批量删除商品
                        productManagerBLL.DeleteProduct(typeId, CrmBizObjectType.Contract);
                        RemindManager.Instance.RemoveRemindMessageByObject(CrmBizObjectType.Contract, typeId, 1);
                    }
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

        #region 列自定义设置

        /// <summary>
        /// 将产品的列名用全局的替换
        /// </summary>
        public List<ConstDefineCustomSettingInfo> SetProductFiledNames(List<ConstDefineCustomSettingInfo> detailFileds)
        {
            // Renames contract product-line fields with the labels configured on product template
            // 1 and fixes their display order. Six contract tags take a label, and every
            // recognised tag gets a fixed SortOrder from 1 to 26. Items with other names keep
            // their values. The list is changed in place and also returned. A null or empty list
            // is returned untouched without any template lookup.
            if (detailFileds != null && detailFileds.Count > 0)
            {
                Dictionary<string, string> productFieldNames = new TemplateFieldManager(CurrentUserInfo).GetFieldNameDicts(
                   new FieldTemplateFilterBase()
                   {
                       CobjectType = CrmBizObjectType.Product,
                       TemplateId = 1,
                       FieldTemplateKeyType = FieldTemplateKeyType.CoTableField
                   },
                   new List<string>() { 
                       "TAG_COMMODITY_SERIALNUMBER",
                       "TAG_COMMODITY_NAME",
                       "TAG_COMMODITY_PRICE",
                       "TAG_COMMODITY_FIELD1",
                       "TAG_COMMODITY_CLASSIFICATION1",
                       "TAG_COMMODITY_UNIT"
                   }
                   );

                // If the dictionary is non-empty, it must hold all six requested keys, because its
                // indexer throws KeyNotFoundException for a missing one.
                if (productFieldNames != null && productFieldNames.Count > 0)
                {
                    foreach (var item in detailFileds)
                    {
                        if (item.TagObjectName == "TAG_Contract_Commodity_SerialNumber")
                        {
                            // The product label replaces the contract label, so exported headers
                            // match the product module's wording.
                            item.TagObjectValue = productFieldNames["TAG_COMMODITY_SERIALNUMBER"];
                            item.SortOrder = 1;
                        }
                        else if (item.TagObjectName == "TAG_Contract_Commodity_Name")
                        {
                            item.TagObjectValue = productFieldNames["TAG_COMMODITY_NAME"];
                            item.SortOrder = 2;
                        }
                        else if (item.TagObjectName == "TAG_Contract_Commodity_Qty")
                        {
                            item.SortOrder = 3;
                        }
                        else if (item.TagObjectName == "TAG_Contract_Commodity_Price")
                        {
                            item.TagObjectValue = productFieldNames["TAG_COMMODITY_PRICE"];
                            item.SortOrder = 4;
                        }
                        else if (item.TagObjectName == "TAG_Contract_Commodity_Sum")
                        {
                            item.SortOrder = 5;
                        }
                        else if (item.TagObjectName == "TAG_Contract_Commodity_Discount")
                        {
                            item.SortOrder = 6;
                        }
                        else if (item.TagObjectName == "TAG_Contract_Commodity_DiscountPrice")
                        {
                            item.SortOrder = 7;
                        }
                        else if (item.TagObjectName == "TAG_Contract_Commodity_DiscountSum")
                        {
                            item.SortOrder = 8;
                        }
                        else if (item.TagObjectName == "TAG_Contract_Commodity_TaxRate")
                        {
                            item.SortOrder = 9;
                        }
                        else if (item.TagObjectName == "TAG_Contract_Commodity_TaxPrice")
                        {
                            item.SortOrder = 10;
                        }
                        else if (item.TagObjectName == "TAG_Contract_Commodity_TaxSum")
                        {
                            item.SortOrder = 11;
                        }
                        else if (item.TagObjectName == "TAG_Contract_Commodity_Tax")
                        {
                            item.SortOrder = 12;
                        }
                        else if (item.TagObjectName == "TAG_Contract_Commodity_Field1")
                        {
                            item.TagObjectValue = productFieldNames["TAG_COMMODITY_FIELD1"];
                            item.SortOrder = 13;
                        }
                        else if (item.TagObjectName == "TAG_Contract_Commodity_Classification1")
                        {
                            item.TagObjectValue = productFieldNames["TAG_COMMODITY_CLASSIFICATION1"];
                            item.SortOrder = 14;
                        }
                        else if (item.TagObjectName == "TAG_Contract_Commodity_Unit")
                        {
                            item.TagObjectValue = productFieldNames["TAG_COMMODITY_UNIT"];
                            item.SortOrder = 15;
                        }
                        else if (item.TagObjectName == "TAG_Contract_Commodity_Note")
                        {
                            item.SortOrder = 16;
                        }
                        else if (item.TagObjectName == "TAG_Contract_Commodity_Num1")
                        {
                            item.SortOrder = 17;
                        }
                        else if (item.TagObjectName == "TAG_Contract_Commodity_Num2")
                        {
                            item.SortOrder = 18;
                        }
                        else if (item.TagObjectName == "TAG_Contract_Commodity_Num3")
                        {
                            item.SortOrder = 19;
                        }
                        else if (item.TagObjectName == "TAG_Contract_Commodity_Date1")
                        {
                            item.SortOrder = 20;
                        }
                        else if (item.TagObjectName == "TAG_Contract_Commodity_Date2")
                        {
                            item.SortOrder = 21;
                        }
                        else if (item.TagObjectName == "TAG_Contract_Commodity_Text1")
                        {
                            item.SortOrder = 22;
                        }
                        else if (item.TagObjectName == "TAG_Contract_Commodity_Text2")
                        {
                            item.SortOrder = 23;
                        }
                        else if (item.TagObjectName == "TAG_Contract_Commodity_Text3")
                        {
                            item.SortOrder = 24;
                        }
                        else if (item.TagObjectName == "TAG_Contract_Commodity_Text4")
                        {
                            item.SortOrder = 25;
                        }
                        else if (item.TagObjectName == "TAG_Contract_Commodity_Text5")
                        {
                            item.SortOrder = 26;
                        }
                    }
                }
            }
            return detailFileds;
        }

        /// <summary>
        /// 重新定义动态字段的排序规则
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        public int SortCoTempleate(ConstDefineCustomSettingInfo a, ConstDefineCustomSettingInfo b)
        {
            // Comparison used by List.Sort to order fields by SortOrder, ascending. A missing
            // SortOrder counts as 0 and is written back onto the item, so sorting also changes the
            // items. Fields without an order therefore come before fields ordered 1 to 26.
            if (!a.SortOrder.HasValue)
            {
                a.SortOrder = 0;
            }

            if (!b.SortOrder.HasValue)
            {
                b.SortOrder = 0;
            }

            return a.SortOrder.Value.CompareTo(b.SortOrder.Value);
        }

        /// <summary>
        /// 根据列名获取到到列值
        /// </summary>
        /// <param name="coTableField"></param>
        /// <param name="index"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        private string GetDetailTableValue(string coTableField, int index, List<DataRow> list)
        {
            // Reads one product-line value for a template field key from row index of the rows
            // list. Each key maps to its own column, for example Commodity_Qty to Amount and
            // Commodity_Note to Summary. An unknown key yields an empty string. index must be
            // inside the list, and a DBNull value becomes an empty string through ToString.
            string value = "";
            switch (coTableField)
            {
                case "Commodity_SerialNumber":
                    value = list[index]["SerialNumber"].ToString();
                    break;
                case "Commodity_Name":
                    value = list[index]["Name"].ToString();
                    break;
                case "Commodity_Qty":
                    value = list[index]["Amount"].ToString();
                    break;
                case "Commodity_Price":
                    value = list[index]["Price"].ToString();
                    break;
                case "Commodity_Sum":
                    value = list[index]["TotalPrice"].ToString();
                    break;
                case "Commodity_Discount":
                    value = list[index]["discount"].ToString();
                    break;
                case "Commodity_DiscountPrice":
                    value = list[index]["discountPrice"].ToString();
                    break;
                case "Commodity_DiscountSum":
                    value = list[index]["discountSum"].ToString();
                    break;
                case "Commodity_TaxRate":
                    value = list[index]["TaxRate"].ToString();
                    break;
                case "Commodity_TaxPrice":
                    value = list[index]["TaxPrice"].ToString();
                    break;
                case "Commodity_TaxSum":
                    value = list[index]["TaxSum"].ToString();
                    break;
                case "Commodity_Tax":
                    value = list[index]["Tax"].ToString();
                    break;
                case "Commodity_Num1":
                    value = list[index]["Num1"].ToString();
                    break;
                case "Commodity_Num2":
                    value = list[index]["Num2"].ToString();
                    break;
                case "Commodity_Num3":
                    value = list[index]["Num3"].ToString();
                    break;
                case "Commodity_Date1":
                    value = list[index]["Date1"].ToString();
                    break;
                case "Commodity_Date2":
                    value = list[index]["Date2"].ToString();
                    break;
                case "Commodity_Text1":
                    value = list[index]["Text1"].ToString();
                    break;
                case "Commodity_Text2":
                    value = list[index]["Text2"].ToString();
                    break;
                case "Commodity_Text3":
                    value = list[index]["Text3"].ToString();
                    break;
                case "Commodity_Text4":
                    value = list[index]["Text4"].ToString();
                    break;
                case "Commodity_Text5":
                    value = list[index]["Text5"].ToString();
                    break;
                case "Commodity_Field1":
                    value = list[index]["Field1"].ToString();
                    break;
                case "Commodity_Classification1":
                    // The classification shows its name column, not its id.
                    value = list[index]["Classification1Name"].ToString();
                    break;
                case "Commodity_Unit":
                    value = list[index]["Unit"].ToString();
                    break;
                case "Commodity_Note":
                    value = list[index]["Summary"].ToString();
                    break;
                default:
                    value = "";
                    break;
            }

            return value;
        }
        /// <summary>
        /// Builds a string table for exporting a contract list. FlowType picks the same query as
        /// the matching list screen, with returnAll set to 1 for the given page. Column headers are
        /// the labels of the default template's form fields plus dynamic fields, leaving out
        /// BigText and WorkFlowSign fields. The export is logged once per call.
        /// </summary>
        public DataTable GetAllExportData(List<string> ColumnNames, ContractSearchFilter filter, int pageIndex, int pageSize)
        {
            try
            {
                List<ContractInfo> list = new List<ContractInfo>();
                TemplateFieldManager templateManager = new TemplateFieldManager(CurrentUserInfo);

                //查询列表数据
                switch (filter.FlowType)
                {

                    case FlowType.Myself:
                        list = this.GetMyContractList(filter, pageIndex, pageSize, 1).List;
                        break;
                    case FlowType.Check:
                        list = this.GetCheckContractList(filter, pageIndex, pageSize, 1).List;
                        break;
                    case FlowType.Receive:

                        list = this.GetReceiveContractList(filter, pageIndex, pageSize, 1).List;
                        break;
                    case FlowType.All:
                        list = this.GetAllContractList(filter, pageIndex, pageSize, 1).List;
                        break;
                    // Any other FlowType leaves the list empty, and the result then has headers
                    // but no rows.
                    default:
                        break;
                }

                int templeteID = new ContractTemplateManager(this.CurrentUserInfo).GetDefaultTemplate(CrmBizObjectType.Contract).TempletID;
                //获取动态列创建列
                List<ConstDefineCustomSettingInfo> formCustomDictonaryList = templateManager.GetFieldList(new FieldTemplateListQueryFilter()
                {
                    CobjectType = CrmBizObjectType.Contract,
                    TemplateUsedType = FieldTemplateUsedType.Master,
                    FieldType = FieldTemplateFieldType.FormMgrField,
                    TemplateId = templeteID
                });

                //加载动态的字段
                List<ConstDefineCustomSettingInfo> Fields = GetExtFiledsList(templeteID, true);
                if (Fields != null)
                {
                    // Every dynamic field must carry a ShowType, because Value is read on each
                    // one.
                    Fields.RemoveAll(item => item.ShowType.Value == FormFieldShowType.BigText || item.ShowType.Value == FormFieldShowType.WorkFlowSign);
                    if (Fields.Count > 0)
                    {
                        formCustomDictonaryList.AddRange(Fields);
                    }
                }


                DataTable dataTable = new DataTable();

                List<ConstDefineCustomSettingInfo> detailFileds = null;
                DataTable DetailAllData = new DataTable();

                FormValueManager formValueManager = new FormValueManager(CurrentUserInfo);
                foreach (string coColumns in ColumnNames)
                {
                    // Every name in ColumnNames must match a CoTableField in the combined field
                    // list, because the result of Find is used without a null check.
                    string strColumns = formCustomDictonaryList.Find(item => item.CoTableField == coColumns).TagObjectValue;

                    // Ordinary columns get one header each, skipped if the label already exists.
                    // The Commodity pseudo-column adds no header of its own and expands into one
                    // header per product-line field.
                    if (!dataTable.Columns.Contains(strColumns) && !coColumns.Equals("Commodity"))
                    {
                        dataTable.Columns.Add(strColumns, typeof(string));
                    }

                    if (coColumns.Equals("Commodity"))
                    {
                        // Product-line fields are renamed and ordered by SetProductFiledNames and
                        // SortCoTempleate before their headers are added, so their columns follow
                        // SortOrder.
                        detailFileds = templateManager.GetDetailFiled(CrmBizObjectType.Contract, templeteID, (int)ApplyOwner.PackageEdition);
                        detailFileds = SetProductFiledNames(detailFileds);
                        detailFileds.Sort(SortCoTempleate);

                        if (detailFileds != null && detailFileds.Count > 0)
                        {
                            foreach (var item in detailFileds)
                            {
                                if (!dataTable.Columns.Contains(item.TagObjectValue))
                                {
                                    dataTable.Columns.Add(item.TagObjectValue, typeof(string));
                                }
                            }
                        }

                        List<string> TypeIDs = new List<string>();
                        foreach (ContractInfo info in list)
                        {
                            TypeIDs.Add(info.TypeID);
                        }

                        // All product lines for the listed contracts are fetched in one call, with
                        // the ids joined by commas. They are split per contract below by
                        // CoSalesTypeID.
                        DetailAllData = new ProductManager(CurrentUserInfo).GetProductMoreList(String.Join(",", TypeIDs), CrmBizObjectType.Contract);
                    }
                }


                foreach (ContractInfo info in list)
                {

                    var subjectInfo = info.GetType();
                    DataRow row = dataTable.NewRow();

                    // Dynamic values are read per contract inside the loop, so an export of n
                    // contracts makes n form-value lookups.
                    var customFieldValues = formValueManager.GetValue(FormFieldType.ContractField, templeteID, info.TypeID, FormDataType.Contract);


                    foreach (string coColumns in ColumnNames)
                    {
                        // Some list keys differ from ContractInfo property names, so they are
                        // mapped before reflection. For example, ContractMoney reads Amount and
                        // CustName reads CoInterunit_Name, and both OrderOfSign and
                        // OrderOfSignName read CheckTypeName.
                        string columns = coColumns;
                        if (coColumns == "ContractMoney")
                        {
                            columns = "Amount";
                        }
                        else if (coColumns == "OrderOfSignName")
                        {
                            columns = "CheckTypeName";
                        }
                        else if (coColumns == "WayOfSendMessageName")
                        {
                            columns = "SignTypeName";
                        }
                        else if (coColumns == "StatusName")
                        {
                            columns = "ExecuteStatusName";
                        }
                        else if (coColumns == "description")
                        {
                            columns = "Description";
                        }
                        else if (coColumns == "EmployeeName")
                        {
                            columns = "SignEmployeeName";
                        }
                        else if (coColumns == "CustName")
                        {
                            columns = "CoInterunit_Name";
                        }
                        else if (coColumns == "TypeName")
                        {
                            columns = "ClassName";
                        }
                        else if (coColumns == "OrderOfSign")
                        {
                            columns = "CheckTypeName";
                        }

                        string strColumns = formCustomDictonaryList.Find(item => item.CoTableField == coColumns).TagObjectValue;
                        // Properties found by reflection take precedence. Next come the executor
                        // and receiver names, used only when a column with the matching fixed
                        // header exists and the key is Excutor or Receiver. Dynamic form values
                        // keyed by the raw column name come last. A key matched by none of these
                        // leaves its cell empty.
                        if (subjectInfo.GetProperty(columns) != null && dataTable.Columns.Contains(strColumns))
                        {
                            row[strColumns] = subjectInfo.GetProperty(columns).GetValue(info, null);
                        }
                        else if (subjectInfo.GetProperty("ExcutorName") != null && dataTable.Columns.Contains("审核人") && columns.Equals("Excutor"))
                        {
                            row[strColumns] = subjectInfo.GetProperty("ExcutorName").GetValue(info, null);
                        }
                        else if (subjectInfo.GetProperty("ReceiverName") != null && dataTable.Columns.Contains("签收人") && columns.Equals("Receiver"))
                        {
                            row[strColumns] = subjectInfo.GetProperty("ReceiverName").GetValue(info, null);
                        }
                        else if (dataTable.Columns.Contains(strColumns) && customFieldValues.Count > 0 && customFieldValues.ContainsKey(coColumns))
                        {
                            object value;
                            customFieldValues.TryGetValue(coColumns, out value);

                            row[strColumns] = value;
                        }
                    }

                    // With Commodity selected, a contract with products puts its first line into
                    // the contract row and adds one extra row per further line, holding only
                    // product columns. For example, three products give three rows, and only the
                    // first has contract fields. A contract without products still gets its single
                    // row.
                    if (ColumnNames.IndexOf("Commodity") >= 0)
                    {
                        var productRowsQuery = from temp in DetailAllData.AsEnumerable()
                                                              where temp["CoSalesTypeID"].ToString().Equals(info.TypeID)
                                                              select temp;

                        if (productRowsQuery.Any())
                        {
                            List<DataRow> productRows = productRowsQuery.ToList();

                            if (detailFileds != null && detailFileds.Count > 0)
                            {
                                foreach (var item in detailFileds)
                                {
                                    row[item.TagObjectValue] = GetDetailTableValue(item.CoTableField, 0, productRows);
                                }
                            }

                            dataTable.Rows.Add(row);

                            for (int index = 1; index < productRowsQuery.Count(); index++)
                            {
                                if (detailFileds != null && detailFileds.Count > 0)
                                {
                                    DataRow rowNext = dataTable.NewRow();

                                    foreach (var item in detailFileds)
                                    {
                                        rowNext[item.TagObjectValue] = GetDetailTableValue(item.CoTableField, index, productRows);
                                    }

                                    dataTable.Rows.Add(rowNext);
                                }
                            }
                        }
                        else
                        {
                            dataTable.Rows.Add(row);
                        }
                    }
                    else
                    {
                        dataTable.Rows.Add(row);
                    }
                }

                // The export is logged only after the whole table is built, so a failed export
                // leaves no log entry.
                LogInfoManager.Singleton.AddLog(CurrentUserInfo, LogAction.Export, CrmBizObjectType.Contract, "批量导出数据");

                return dataTable;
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
        /// 导出的时候用实际列名，公用接口
        /// </summary>
        /// <param name="typeId"></param>
        /// <param name="ColumnName"></param>
        /// <returns></returns>
        public DataTable GetExportData(string typeId, List<string> ColumnName)
        {
            // Single-contract version of GetAllExportData. It loads the contract with
            // GetConractDetails, so a missing id raises a BusinessException, and it builds headers
            // the same way. Values are written in one pass over ColumnName, and product lines are
            // handled when the Commodity key is reached rather than after the loop.
            try
            {
                TemplateFieldManager templateManager = new TemplateFieldManager(CurrentUserInfo);

                ContractDetail info = GetConractDetails(typeId);

                DataTable dataTable = new DataTable();


                int templeteID = new ContractTemplateManager(this.CurrentUserInfo).GetDefaultTemplate(CrmBizObjectType.Contract).TempletID;

                //获取动态列创建列
                List<ConstDefineCustomSettingInfo> formCustomDictonaryList = templateManager.GetFieldList(new FieldTemplateListQueryFilter()
                {
                    CobjectType = CrmBizObjectType.Contract,
                    TemplateUsedType = FieldTemplateUsedType.Master,
                    FieldType = FieldTemplateFieldType.FormMgrField,
                    TemplateId = templeteID
                });

                //加载动态的字段
                List<ConstDefineCustomSettingInfo> Fields = GetExtFiledsList(templeteID, true);
                if (Fields != null)
                {
                    Fields.RemoveAll(item => item.ShowType.Value == FormFieldShowType.BigText || item.ShowType.Value == FormFieldShowType.WorkFlowSign);
                    if (Fields.Count > 0)
                    {
                        formCustomDictonaryList.AddRange(Fields);
                    }
                }

                List<ConstDefineCustomSettingInfo> detailFileds = null;
                DataTable DetailAllData = new DataTable();

                foreach (string coColumns in ColumnName)
                {
                    // As in the list export, each requested name must exist as a CoTableField in
                    // the combined field list.
                    string strColumns = formCustomDictonaryList.Find(item => item.CoTableField == coColumns).TagObjectValue;

                    if (!dataTable.Columns.Contains(strColumns) && !coColumns.Equals("Commodity"))
                    {
                        dataTable.Columns.Add(strColumns, typeof(string));
                    }

                    if (coColumns.Equals("Commodity"))
                    {
                        detailFileds = templateManager.GetDetailFiled(CrmBizObjectType.Contract, templeteID, (int)ApplyOwner.PackageEdition);
                        detailFileds = SetProductFiledNames(detailFileds);
                        detailFileds.Sort(SortCoTempleate);

                        if (detailFileds != null && detailFileds.Count > 0)
                        {
                            foreach (var item in detailFileds)
                            {
                                if (!dataTable.Columns.Contains(item.TagObjectValue))
                                {
                                    dataTable.Columns.Add(item.TagObjectValue, typeof(string));
                                }
                            }
                        }

                        // Product lines are fetched for this contract only.
                        DetailAllData = new ProductManager(CurrentUserInfo).GetProductMoreList(info.TypeID, CrmBizObjectType.Contract);
                    }
                }



                DataRow row = dataTable.NewRow();
                // Records whether the Commodity branch already added the row to the table, which
                // the check after the loop depends on.
                bool isEnterDeatilReplace = false;

                var subjectInfo = info.GetType();
                FormValueManager formValueManager = new FormValueManager(CurrentUserInfo);
                var customFieldValues = formValueManager.GetValue(FormFieldType.ContractField, templeteID, info.TypeID, FormDataType.Contract);

                foreach (string coColumns in ColumnName)
                {
                    string columns = coColumns;
                    if (coColumns == "ContractMoney")
                    {
                        columns = "Amount";
                    }
                    else if (coColumns == "OrderOfSignName")
                    {
                        columns = "CheckTypeName";
                    }
                    else if (coColumns == "WayOfSendMessageName")
                    {
                        columns = "SignTypeName";
                    }
                    else if (coColumns == "StatusName")
                    {
                        columns = "ExecuteStatusName";
                    }
                    else if (coColumns == "description")
                    {
                        columns = "Description";
                    }
                    else if (coColumns == "EmployeeName")
                    {
                        columns = "SignEmployeeName";
                    }
                    else if (coColumns == "CustName")
                    {
                        columns = "CoInterunit_Name";
                    }
                    else if (coColumns == "TypeName")
                    {
                        columns = "ClassName";
                    }
                    else if (coColumns == "OrderOfSign")
                    {
                        columns = "CheckTypeName";
                    }

                    string strColumns = formCustomDictonaryList.Find(item => item.CoTableField == coColumns).TagObjectValue;

                    if (subjectInfo.GetProperty(columns) != null && dataTable.Columns.Contains(strColumns))
                    {
                        row[strColumns] = subjectInfo.GetProperty(columns).GetValue(info, null);
                    }
                    else if (subjectInfo.GetProperty("ExcutorName") != null && dataTable.Columns.Contains("审核人") && columns.Equals("Excutor"))
                    {
                        row[strColumns] = subjectInfo.GetProperty("ExcutorName").GetValue(info, null);
                    }
                    else if (subjectInfo.GetProperty("ReceiverName") != null && dataTable.Columns.Contains("签收人") && columns.Equals("Receiver"))
                    {
                        row[strColumns] = subjectInfo.GetProperty("ReceiverName").GetValue(info, null);
                    }
                    else if (coColumns.Equals("Commodity"))
                    {
                        // The row is added to the table inside this branch, and the flag stops it
                        // from being added a second time after the loop. Columns listed after
                        // "Commodity" are still written afterwards into the same attached row.
                        isEnterDeatilReplace = true;
                        // This condition always holds here because the branch is entered only for
                        // the Commodity key. Its else path therefore adds the row only in that
                        // case.
                        if (ColumnName.IndexOf("Commodity") >= 0)
                        {
                            var productRowsQuery = from temp in DetailAllData.AsEnumerable()
                                                                  where temp["CoSalesTypeID"].ToString().Equals(info.TypeID)
                                                                  select temp;

                            if (productRowsQuery.Any())
                            {
                                List<DataRow> productRows = productRowsQuery.ToList();

                                if (detailFileds != null && detailFileds.Count > 0)
                                {
                                    foreach (var item in detailFileds)
                                    {
                                        row[item.TagObjectValue] = GetDetailTableValue(item.CoTableField, 0, productRows);
                                    }
                                }

                                dataTable.Rows.Add(row);

                                for (int index = 1; index < productRowsQuery.Count(); index++)
                                {
                                    if (detailFileds != null && detailFileds.Count > 0)
                                    {
                                        DataRow rowNext = dataTable.NewRow();

                                        foreach (var item in detailFileds)
                                        {
                                            rowNext[item.TagObjectValue] = GetDetailTableValue(item.CoTableField, index, productRows);
                                        }

                                        dataTable.Rows.Add(rowNext);
                                    }
                                }
                            }
                            else
                            {
                                dataTable.Rows.Add(row);
                            }
                        }
                        else
                        {
                            dataTable.Rows.Add(row);
                        }
                    }
                    else if (dataTable.Columns.Contains(strColumns) && customFieldValues.Count > 0 && customFieldValues.ContainsKey(coColumns))
                    {
                        object value;
                        customFieldValues.TryGetValue(coColumns, out value);

                        row[strColumns] = value;
                    }
                }

                // Without a Commodity column, the row is added once after all values are written.
                if (!isEnterDeatilReplace)
                {
                    dataTable.Rows.Add(row);
                }

                // The log entry names the contract by its subject.
                LogInfoManager.Singleton.AddLog(CurrentUserInfo, LogAction.Export, CrmBizObjectType.Contract, "导出一条数据:" + info.Subject);

                return dataTable;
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
        /// Returns the trimmed label stored for htKey, or htKey itself when the table has no entry,
        /// so unknown keys still give a usable header.
        /// </summary>
        public string GetColumnCHNName(string htKey, Hashtable dicts)
        {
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
        /// 获取属性对应的中文名
        /// </summary>
        /// <returns></returns>
        private Hashtable GetColumnCHNNameDicts()
        {
            // Maps each CoTableField of the default contract template to its label. For a
            // duplicate field name the first label found is kept, because later ones are skipped
            // instead of overwriting it.
            var customerSettingList = new TemplateFieldManager(CurrentUserInfo).GetFieldList(new FieldTemplateListQueryFilter()
            {
                CobjectType = CrmBizObjectType.Contract,
                TemplateUsedType = FieldTemplateUsedType.Master,
                FieldType = FieldTemplateFieldType.FormMgrField,
                TemplateId = new ContractTemplateManager(this.CurrentUserInfo).GetDefaultTemplate(CrmBizObjectType.Contract).TempletID
            });

            Hashtable result = new Hashtable();
            foreach (var item in customerSettingList)
            {
                if (!result.ContainsKey(item.CoTableField))
                {
                    result.Add(item.CoTableField, item.TagObjectValue);
                }
            }

            return result;
        }

        #endregion

        #region 日志格式化
        /// <summary>
        /// Builds the log text as label:value pairs separated by the log manager's Seg string,
        /// starting with the TypeID. Labels come from the default template, so renaming a field
        /// changes the log wording. Both ContractMoney and Amount write the Amount value, and the
        /// department is always appended under a fixed label.
        /// </summary>
        private string GetLogDescription(ContractDetail newInfo)
        {
            var titleInfo = new TemplateFieldManager(CurrentUserInfo).GetFieldList(new FieldTemplateListQueryFilter()
            {
                CobjectType = CrmBizObjectType.Contract,
                TemplateUsedType = FieldTemplateUsedType.Master,
                FieldType = FieldTemplateFieldType.FormMgrField,
                TemplateId = new ContractTemplateManager(this.CurrentUserInfo).GetDefaultTemplate(CrmBizObjectType.Contract).TempletID
            });
            StringBuilder descriptionBuilder = new StringBuilder();
            #region 基本信息

            descriptionBuilder.Append("TypeID:" + newInfo.TypeID + LogInfoManager.Singleton.Seg);
            // SerialNumber and Subject are looked up without an Exists check, so the template must
            // contain both. Every later field is written only when the template has it.
            descriptionBuilder.Append(titleInfo.Find(item => item.CoTableField == "SerialNumber").TagObjectValue + ":" + newInfo.SerialNumber + LogInfoManager.Singleton.Seg);
            descriptionBuilder.Append(titleInfo.Find(item => item.CoTableField == "Subject").TagObjectValue + ":" + newInfo.Subject + LogInfoManager.Singleton.Seg);
            if (titleInfo.Exists(item => item.CoTableField == "EmployeeName"))
            {
                descriptionBuilder.Append(titleInfo.Find(item => item.CoTableField == "EmployeeName").TagObjectValue + ":" + newInfo.SignEmployeeName + LogInfoManager.Singleton.Seg);
            }
            if (titleInfo.Exists(item => item.CoTableField == "NullityDate"))
            {
                descriptionBuilder.Append(titleInfo.Find(item => item.CoTableField == "NullityDate").TagObjectValue + ":" + newInfo.NullityDate + LogInfoManager.Singleton.Seg);
            }
            if (titleInfo.Exists(item => item.CoTableField == "SignDate"))
            {
                descriptionBuilder.Append(titleInfo.Find(item => item.CoTableField == "SignDate").TagObjectValue + ":" + newInfo.SignDate + LogInfoManager.Singleton.Seg);
            }
            if (titleInfo.Exists(item => item.CoTableField == "StatusName"))
            {
                // The status is logged as the raw ExecuteStatus number, not a display name.
                descriptionBuilder.Append(titleInfo.Find(item => item.CoTableField == "StatusName").TagObjectValue + ":" + newInfo.ExecuteStatus + LogInfoManager.Singleton.Seg);
            }
            if (titleInfo.Exists(item => item.CoTableField == "CustName"))
            {
                descriptionBuilder.Append(titleInfo.Find(item => item.CoTableField == "CustName").TagObjectValue + ":" + newInfo.CoInterunit_Name + LogInfoManager.Singleton.Seg);
            }
            if (titleInfo.Exists(item => item.CoTableField == "TypeName"))
            {
                descriptionBuilder.Append(titleInfo.Find(item => item.CoTableField == "TypeName").TagObjectValue + ":" + newInfo.ClassName + LogInfoManager.Singleton.Seg);
            }
            if (titleInfo.Exists(item => item.CoTableField == "DepartmentName"))
            {
                descriptionBuilder.Append(titleInfo.Find(item => item.CoTableField == "DepartmentName").TagObjectValue + ":" + newInfo.DepartmentName + LogInfoManager.Singleton.Seg);
            }
            if (titleInfo.Exists(item => item.CoTableField == "ContractMoney"))
            {
                descriptionBuilder.Append(titleInfo.Find(item => item.CoTableField == "ContractMoney").TagObjectValue + ":" + newInfo.Amount + LogInfoManager.Singleton.Seg);
            }
            #endregion

            #region 文本/多行文本字段

            if (titleInfo.Exists(item => item.CoTableField == "Field1"))
            {
                descriptionBuilder.Append(titleInfo.Find(item => item.CoTableField == "Field1").TagObjectValue + ":" + newInfo.Field1 + LogInfoManager.Singleton.Seg);
            }
            if (titleInfo.Exists(item => item.CoTableField == "Field2"))
            {
                descriptionBuilder.Append(titleInfo.Find(item => item.CoTableField == "Field2").TagObjectValue + ":" + newInfo.Field2 + LogInfoManager.Singleton.Seg);
            }
            if (titleInfo.Exists(item => item.CoTableField == "Field3"))
            {
                descriptionBuilder.Append(titleInfo.Find(item => item.CoTableField == "Field3").TagObjectValue + ":" + newInfo.Field3 + LogInfoManager.Singleton.Seg);
            }
            if (titleInfo.Exists(item => item.CoTableField == "Field4"))
            {
                descriptionBuilder.Append(titleInfo.Find(item => item.CoTableField == "Field4").TagObjectValue + ":" + newInfo.Field4 + LogInfoManager.Singleton.Seg);
            }
            if (titleInfo.Exists(item => item.CoTableField == "Field5"))
            {
                descriptionBuilder.Append(titleInfo.Find(item => item.CoTableField == "Field5").TagObjectValue + ":" + newInfo.Field5 + LogInfoManager.Singleton.Seg);
            }

            #endregion

            #region 数值型
            if (titleInfo.Exists(item => item.CoTableField == "Num1"))
            {
                descriptionBuilder.Append(titleInfo.Find(item => item.CoTableField == "Num1").TagObjectValue + ":" + newInfo.Num1 + LogInfoManager.Singleton.Seg);
            }
            if (titleInfo.Exists(item => item.CoTableField == "Num2"))
            {
                descriptionBuilder.Append(titleInfo.Find(item => item.CoTableField == "Num2").TagObjectValue + ":" + newInfo.Num2 + LogInfoManager.Singleton.Seg);
            }
            if (titleInfo.Exists(item => item.CoTableField == "Num3"))
            {
                descriptionBuilder.Append(titleInfo.Find(item => item.CoTableField == "Num3").TagObjectValue + ":" + newInfo.Num3 + LogInfoManager.Singleton.Seg);
            }
            if (titleInfo.Exists(item => item.CoTableField == "Num4"))
            {
                descriptionBuilder.Append(titleInfo.Find(item => item.CoTableField == "Num4").TagObjectValue + ":" + newInfo.Num4 + LogInfoManager.Singleton.Seg);
            }
            if (titleInfo.Exists(item => item.CoTableField == "Num5"))
            {
                descriptionBuilder.Append(titleInfo.Find(item => item.CoTableField == "Num5").TagObjectValue + ":" + newInfo.Num5 + LogInfoManager.Singleton.Seg);
            }
            if (titleInfo.Exists(item => item.CoTableField == "Num6"))
            {
                descriptionBuilder.Append(titleInfo.Find(item => item.CoTableField == "Num6").TagObjectValue + ":" + newInfo.Num6 + LogInfoManager.Singleton.Seg);
            }
            if (titleInfo.Exists(item => item.CoTableField == "Num7"))
            {
                descriptionBuilder.Append(titleInfo.Find(item => item.CoTableField == "Num7").TagObjectValue + ":" + newInfo.Num7 + LogInfoManager.Singleton.Seg);
            }
            if (titleInfo.Exists(item => item.CoTableField == "Num8"))
            {
                descriptionBuilder.Append(titleInfo.Find(item => item.CoTableField == "Num8").TagObjectValue + ":" + newInfo.Num8 + LogInfoManager.Singleton.Seg);
            }
            if (titleInfo.Exists(item => item.CoTableField == "Num9"))
            {
                descriptionBuilder.Append(titleInfo.Find(item => item.CoTableField == "Num9").TagObjectValue + ":" + newInfo.Num9 + LogInfoManager.Singleton.Seg);
            }
            if (titleInfo.Exists(item => item.CoTableField == "Num10"))
            {
                descriptionBuilder.Append(titleInfo.Find(item => item.CoTableField == "Num10").TagObjectValue + ":" + newInfo.Num10 + LogInfoManager.Singleton.Seg);
            }
            if (titleInfo.Exists(item => item.CoTableField == "Num11"))
            {
                descriptionBuilder.Append(titleInfo.Find(item => item.CoTableField == "Num11").TagObjectValue + ":" + newInfo.Num11 + LogInfoManager.Singleton.Seg);
            }
            if (titleInfo.Exists(item => item.CoTableField == "Num12"))
            {
                descriptionBuilder.Append(titleInfo.Find(item => item.CoTableField == "Num12").TagObjectValue + ":" + newInfo.Num12 + LogInfoManager.Singleton.Seg);
            }
            if (titleInfo.Exists(item => item.CoTableField == "Num13"))
            {
                descriptionBuilder.Append(titleInfo.Find(item => item.CoTableField == "Num13").TagObjectValue + ":" + newInfo.Num13 + LogInfoManager.Singleton.Seg);
            }

            #endregion

            #region 日期/时间型
            if (titleInfo.Exists(item => item.CoTableField == "Date1"))
            {
                descriptionBuilder.Append(titleInfo.Find(item => item.CoTableField == "Date1").TagObjectValue + ":" + newInfo.Date1 + LogInfoManager.Singleton.Seg);
            }
            if (titleInfo.Exists(item => item.CoTableField == "Date2"))
            {
                descriptionBuilder.Append(titleInfo.Find(item => item.CoTableField == "Date2").TagObjectValue + ":" + newInfo.Date2 + LogInfoManager.Singleton.Seg);
            }
            #endregion

            #region 下拉框/关联对象
            if (titleInfo.Exists(item => item.CoTableField == "Combox1Name"))
            {
                descriptionBuilder.Append(titleInfo.Find(item => item.CoTableField == "Combox1Name").TagObjectValue + ":" + newInfo.Combox1Name + LogInfoManager.Singleton.Seg);
            }
            if (titleInfo.Exists(item => item.CoTableField == "Combox2Name"))
            {
                descriptionBuilder.Append(titleInfo.Find(item => item.CoTableField == "Combox2Name").TagObjectValue + ":" + newInfo.Combox2Name + LogInfoManager.Singleton.Seg);
            }
            #endregion

            #region 多行文本字段
            if (titleInfo.Exists(item => item.CoTableField == "ContractItem"))
            {
                descriptionBuilder.Append(titleInfo.Find(item => item.CoTableField == "ContractItem").TagObjectValue + ":" + newInfo.Description + LogInfoManager.Singleton.Seg);
            }
            #endregion
            #region 预置字段
            if (titleInfo.Exists(item => item.CoTableField == "Append1"))
            {
                descriptionBuilder.Append(titleInfo.Find(item => item.CoTableField == "Append1").TagObjectValue + ":" + newInfo.Append1 + LogInfoManager.Singleton.Seg);
            }
            if (titleInfo.Exists(item => item.CoTableField == "Append2"))
            {
                descriptionBuilder.Append(titleInfo.Find(item => item.CoTableField == "Append2").TagObjectValue + ":" + newInfo.Append2 + LogInfoManager.Singleton.Seg);
            }
            if (titleInfo.Exists(item => item.CoTableField == "Amount"))
            {
                descriptionBuilder.Append(titleInfo.Find(item => item.CoTableField == "Amount").TagObjectValue + ":" + newInfo.Amount + LogInfoManager.Singleton.Seg);
            }
            descriptionBuilder.Append("归属部门:" + newInfo.DepartmentName + LogInfoManager.Singleton.Seg);

            #endregion

            return descriptionBuilder.ToString();
        }
        /// <summary>
        /// 写日志
        /// </summary>
        /// <param name="typeId">合同ID</param>
        /// <returns>日志描述</returns>
        private string GetLogDescriptionBy(string typeId)
        {
            //根据合同ID获取合同信息
            ContractDetail info = this.GetConractDetails(typeId);
            // Logs describe the contract as stored, not as passed to Save, because the description
            // comes from a fresh GetConractDetails read. A missing contract therefore throws.
            return GetLogDescription(info);
        }
        /// <summary>
        ///   根据OBJECTID判断该记录是否有历史记录
        /// </summary>
        public bool HasHistory(string szTypeID)
        {
            // Asks the data layer whether any history exists for this id, scoped to the contract
            // object type.
            try
            {
                return (Dal.HasHistory(szTypeID, CrmBizObjectType.Contract));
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

        #region 高级筛选

        /// <summary>
        /// 取得高级筛选中Form的ID
        /// </summary>
        /// <returns></returns>
        public int getFormID()
        {
            // Returns the ID from the first row, or 0 when there is no row or the value is empty.
            // A non-numeric ID throws from Convert.ToInt32, and that exception is not wrapped
            // here.
            DataTable dt = Dal.getFormID();
            if (dt.Rows.Count <= 0 || "".Equals(dt.Rows[0]["ID"].ToString()))
            {
                return 0;
            }
            return Convert.ToInt32(dt.Rows[0]["ID"].ToString());
        }

        #endregion

        #region 扩展显示字段设置
        /// <summary>
        /// 设置类型扩展列表字段  获取交付方案、签订方式、执行进度
        /// </summary>
        /// <returns></returns>
        public List<TemplateCustormFiledsSettingInfo> GetContractExtendFiledsInfo(int? templateID)
        {
            try
            {
                // Maps each row to a TemplateCustormFiledsSettingInfo for the given template.
                // Failures are logged under the data-access label instead of the unknown-error
                // one.
                DataTable dt = Dal.SelectExtendFileds(templateID);
                List<TemplateCustormFiledsSettingInfo> list = new List<TemplateCustormFiledsSettingInfo>();
                foreach (DataRow row in dt.Rows)
                {
                    list.Add(new TemplateCustormFiledsSettingInfo(row));
                }
                return list;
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
        /// 得到动态扩展字段到列表
        /// </summary>
        /// <returns></returns>
        public List<ConstDefineCustomSettingInfo> GetExtFiledsList(int? templateID, bool returnAll)
        {
            try
            {
                // Loads the dynamic fields for a template. The flag returnAll is passed to the
                // data layer as given.
                DataTable dt = Dal.SelectExtFiledsList(templateID, returnAll);
                List<ConstDefineCustomSettingInfo> list = new List<ConstDefineCustomSettingInfo>();
                foreach (DataRow row in dt.Rows)
                {
                    list.Add(new ConstDefineCustomSettingInfo(row));
                }
                // Fields with IsSecrecy 1 are dropped unless the user's contract operation rights
                // include the SeeSecrecy bit. For example, a rights mask whose AND with SeeSecrecy
                // is 0 removes them, including from the export methods above.
                if (((int)new RightManager(CurrentUserInfo).GetOperationRight(RightModuleOpType.ContractOper, "") & (int)OperationRightType.SeeSecrecy) == 0)
                {
                    list.RemoveAll(item => item.IsSecrecy == 1);
                }
                return list;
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
        #endregion

        #region 列设置
        /// <summary>
        /// 得到列设置表字段
        /// </summary>
        /// <returns></returns>
        public List<ZalvoLio.Model.AdvancedFieldQueryInfo> GetAdvancedFieldList(int template)
        {
            try
            {
                // Builds the field list for advanced filtering from the first three tables of the
                // data set, in order. Only rows from the third table are marked IsDynamic. The
                // data set must contain all three tables.
                List<ZalvoLio.Model.AdvancedFieldQueryInfo> fieldList = new List<ZalvoLio.Model.AdvancedFieldQueryInfo>();

                DataSet ds = Dal.SelectAdvancedFieldList(template);
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    ZalvoLio.Model.AdvancedFieldQueryInfo item = new ZalvoLio.Model.AdvancedFieldQueryInfo();
                    // A row whose TagObjectName equals the fixed label in this check is always
                    // String. Other rows in table 0 take their data type from their showType code.
                    if (row["TagObjectName"].ToString() == "合同主题")
                    {
                        item.DataType = ZalvoLio.Model.FieldAbstractDataType.String;
                    }
                    else
                    {
                        // One fixed set of codes maps to String and codes 3 to 5 map to Number.
                        // Every other code, including the listed 6, 7, 8 and 12, goes to the
                        // general mapping in TemplateFieldManager.
                        switch (int.Parse(row["showType"].ToString()))
                        {
                            case 2:
                            case 9:
                            case 10:
                            case 11:
                            case 13:
                            case 20:
                            case 21:
                            case 52:
                                item.DataType = ZalvoLio.Model.FieldAbstractDataType.String;
                                break;
                            case 3:
                            case 4:
                            case 5:
                                item.DataType = ZalvoLio.Model.FieldAbstractDataType.Number;
                                break;
                            case 6:
                            case 7:
                            case 8:
                            case 12:
                            default:
                                item.DataType = ZalvoLio.PubBusiness.Template.TemplateFieldManager.GetDataTypeByFormFieldType((ZalvoLio.Model.FormFieldShowType)Convert.ToInt32(row["ShowType"]));
                                break;
                        }
                    }
                    // The note tag gets a fixed display name, and every other row shows its
                    // template label.
                    if (row["TagObjectName"].ToString() == "TAG_Contract_Commodity_Note")
                    {
                        item.DisplayName = "产品备注";
                    }
                    else
                    {
                        item.DisplayName = row["TagObjectValue"].ToString();
                    }
                    item.TagObjectName = "" + row["TagObjectName"].ToString();
                    item.FieldName = "" + row["CoTableField"].ToString();
                    item.IsSyaData = Convert.ToBoolean(row["isSysData"]);
                    item.IsDynamic = false;
                    // A blank FormID, RowID or TemplateID becomes 0 rather than failing
                    // conversion.
                    item.FormID = string.IsNullOrWhiteSpace(row["FormID"].ToString()) ? 0 : Convert.ToInt32(row["FormID"]);//表单ID
                    item.RowID = string.IsNullOrWhiteSpace(row["RowID"].ToString()) ? 0 : Convert.ToInt32(row["RowID"]);//行ID
                    item.TemplateID = string.IsNullOrWhiteSpace(row["TemplateID"].ToString()) ? 0 : Convert.ToInt32(row["TemplateID"]);
                    fieldList.Add(item);
                }

                #region 不是所有的字段都要加进来

                foreach (DataRow row in ds.Tables[1].Rows)
                {
                    // Tables 1 and 2 leave out TextArea fields entirely. Table 0 keeps them.
                    if (Convert.ToInt32(row["ShowType"]) == (int)FormFieldShowType.TextArea)
                    {
                        continue;
                    }

                    ZalvoLio.Model.AdvancedFieldQueryInfo item = new ZalvoLio.Model.AdvancedFieldQueryInfo()
                    {
                        DataType = ZalvoLio.PubBusiness.Template.TemplateFieldManager.GetDataTypeByFormFieldType((ZalvoLio.Model.FormFieldShowType)Convert.ToInt32(row["ShowType"])),
                        DisplayName = row["TagObjectValue"].ToString(),
                        TagObjectName = row["TagObjectName"].ToString(),
                        FieldName = row["CoTableField"].ToString(),
                        IsSyaData = Convert.ToBoolean(row["isSysData"]),
                        IsDynamic = false,
                        FormID = string.IsNullOrWhiteSpace(row["FormID"].ToString()) ? 0 : Convert.ToInt32(row["FormID"]),//表单ID
                        RowID = string.IsNullOrWhiteSpace(row["RowID"].ToString()) ? 0 : Convert.ToInt32(row["RowID"]),//行ID
                        TemplateID = string.IsNullOrWhiteSpace(row["TemplateID"].ToString()) ? 0 : Convert.ToInt32(row["TemplateID"]),
                    };
                    fieldList.Add(item);
                }

                foreach (DataRow row in ds.Tables[2].Rows)
                {
                    if (Convert.ToInt32(row["ShowType"]) == (int)FormFieldShowType.TextArea)
                    {
                        continue;
                    }

                    fieldList.Add(new ZalvoLio.Model.AdvancedFieldQueryInfo()
                    {
                        DataType = ZalvoLio.PubBusiness.Template.TemplateFieldManager.GetDataTypeByFormFieldType((ZalvoLio.Model.FormFieldShowType)Convert.ToInt32(row["ShowType"])),
                        DisplayName = row["TagObjectValue"].ToString(),
                        TagObjectName = row["TagObjectName"].ToString(),
                        FieldName = row["CoTableField"].ToString(),
                        IsSyaData = Convert.ToBoolean(row["isSysData"]),
                        IsDynamic = true,
                        FormID = string.IsNullOrWhiteSpace(row["FormID"].ToString()) ? 0 : Convert.ToInt32(row["FormID"]),//表单ID
                        RowID = string.IsNullOrWhiteSpace(row["RowID"].ToString()) ? 0 : Convert.ToInt32(row["RowID"]),//行ID
                        TemplateID = string.IsNullOrWhiteSpace(row["TemplateID"].ToString()) ? 0 : Convert.ToInt32(row["TemplateID"]),
                    });
                }

                #endregion

                return fieldList;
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

        #region 合同审批相关

        /// <summary>
        /// 获取下一节点的审批人
        /// </summary>
        /// <returns></returns>
        public string GetNextCheck(string typeId)
        {
            try
            {
                // Returns the EmployeeTypeID of the first row, or null when the data layer returns
                // no row.
                DataTable dt = Dal.SelectNextCheck(typeId);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return dt.Rows[0]["EmployeeTypeID"].ToString();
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
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 合同生效状态更新
        /// </summary>
        /// <param name="id">合同id</param>
        /// <param name="isOK">是否生效</param>
        public void SetContractState(string id, bool isOK = true)
        {
            try
            {
                // Forwards the id and the isOK flag, which defaults to true, to
                // UpdateSalesRegisterState.
                Dal.UpdateSalesRegisterState(id, isOK);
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

        #region 回款统计
        /// <summary>
        ///  【我应收】到款统计
        /// </summary>
        /// <param name="typeId">合同ID</param>
        /// <param name="money">到款金额</param>
        public void EditArMoney(string typeId, decimal money)
        {
            try
            {
                // Passes the contract id and the amount to the data layer unchanged, with no range
                // check on money here.
                Dal.UpdateContractArMoney(typeId, money);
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
        /// Totals version of GetContractGather. It applies the same defaults and calls
        /// SelectContractGather with the totals flag true, returning the table unchanged.
        /// </summary>
        public DataTable GetContractGather_Total(ZalvoLio.Model.ExchangeLogListFilter search, int pageIndex, int pageSize)
        {
            // Default upper bound for the amount range when the caller gives none.
            long defaultUpperSum = 100000000000;
            try
            {

                // Init is called before the defaults below. Any value it sets is kept, and any it
                // leaves empty is filled here.
                search.Init();

                if (string.IsNullOrEmpty(search.IsComplete))
                {
                    search.IsComplete = "0";
                }

                if (!search.LowerSum.HasValue)
                {
                    search.LowerSum = new decimal();
                }
                if (!search.UpperSum.HasValue)
                {
                    search.UpperSum = defaultUpperSum;
                }
                // The casts and reassignments keep both bounds at the same values, and from here
                // on each bound is known to have a value.
                decimal lower = (decimal)search.LowerSum;
                decimal upper = (decimal)search.UpperSum;
                search.LowerSum = lower;
                search.UpperSum = upper;
                if (string.IsNullOrEmpty(search.EmployeeTypeID))
                {
                    search.EmployeeTypeID = this.CurrentUserInfo.TypeID;
                }
                if (string.IsNullOrEmpty(search.SortField))
                {
                    search.SortField = "a.CreateDate DESC";
                }
                if (string.IsNullOrEmpty(search.Department))
                {
                    search.Department = "001";
                }

                return Dal.SelectContractGather(search, pageIndex, pageSize, true);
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
        /// Returns a paged collection list. Missing filter values are filled in place on the
        /// caller's object: IsComplete 0, LowerSum 0, UpperSum 100000000000, the current user as
        /// employee, newest first by a.CreateDate, and department 001. Values the caller already
        /// set are kept.
        /// </summary>
        public ListAndTotalCount<ZalvoLio.Model.ExchageNotAudit> GetContractGather(ZalvoLio.Model.ExchangeLogListFilter search, int pageIndex, int pageSize)
        {
            long defaultUpperSum = 100000000000;
            try
            {
                search.Init();

                if (string.IsNullOrEmpty(search.IsComplete))
                {
                    search.IsComplete = "0";// 默认未回款
                }

                if (!search.LowerSum.HasValue)
                {
                    search.LowerSum = new decimal();
                }
                if (!search.UpperSum.HasValue)
                {
                    search.UpperSum = defaultUpperSum;
                }
                decimal lower = (decimal)search.LowerSum;
                decimal upper = (decimal)search.UpperSum;
                search.LowerSum = lower;
                search.UpperSum = upper;
                if (string.IsNullOrEmpty(search.EmployeeTypeID))
                {
                    search.EmployeeTypeID = this.CurrentUserInfo.TypeID;
                }
                if (string.IsNullOrEmpty(search.SortField))
                {
                    search.SortField = "a.CreateDate DESC";
                }
                if (string.IsNullOrEmpty(search.Department))
                {
                    search.Department = "001";
                }


                int recordCount = 0;
                // The false flag asks for rows, and the total is read from RecordCount on the
                // first row. For example, a page of 15 rows with RecordCount 240 reports 240,
                // while an empty page reports 0.
                DataTable list = Dal.SelectContractGather(search, pageIndex, pageSize, false);
                if (list != null && list.Rows.Count >= 1)
                {
                    recordCount = Convert.ToInt32(list.Rows[0]["RecordCount"]);
                }

                List<ZalvoLio.Model.ExchageNotAudit> listResult = new List<ZalvoLio.Model.ExchageNotAudit>();
                foreach (DataRow row in list.Rows)
                {
                    listResult.Add(new ZalvoLio.Model.ExchageNotAudit(row));
                }
                      


                ListAndTotalCount<ZalvoLio.Model.ExchageNotAudit> result = new ListAndTotalCount<ZalvoLio.Model.ExchageNotAudit>();
              if (list!=null&&list.Rows.Count>0)
              {
                  result.TotalCount = recordCount;
              }
              else
              {
                      result.TotalCount =0;
              }
                result.List= listResult;

                return result;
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

        #region 到期合同
        /// <summary>
        /// 获取到期合同列表
        /// </summary>
        /// <returns></returns>
        public ListAndTotalCount<ContractInfo> GetContractExpiredList(ContractSearchFilter searchFilter, int pageIndex, int pageSize)
        {
            try
            {
                // Returns expired contracts for the current user. The total comes back through the
                // out parameter, and items are returned without the abstract derivation used by
                // the main lists.
                int totalCount = 0;
                DataTable dataTable = Dal.SelectContractExpiredList(searchFilter, CurrentUserInfo.TypeID, pageIndex, pageSize, out totalCount);
                var list = new List<ContractInfo>();
                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    foreach (DataRow row in dataTable.Rows)
                    {
                        list.Add(new ContractInfo(row));
                    }
                }
                return new ListAndTotalCount<ContractInfo>
                {
                    TotalCount = totalCount,
                    List = list
                };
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
