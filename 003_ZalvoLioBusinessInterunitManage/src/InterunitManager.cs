/*
 * Business-layer entry point for interunit records and the products attached to them: it
 * normalises filters and fills defaults, calls the data-access object created in the constructor,
 * and turns the returned DataTables into model objects, ListAndTotalCount pages or an export
 * table. Most methods share one error pattern: CrmCustomException is rethrown unchanged, while any
 * other exception is logged with its full text and replaced by a ProgramException that carries
 * only the message. Product rows reach the store either one at a time through
 * InsertOrUpdateInterunitProduct or in batches built from bill detail lines by
 * AddInterunitProductBySalesAndService. Several queries are scoped by the current user's TypeID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using System.Reflection;

using ZalvoLio.Common;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.Business.InterunitManage
{
    /// <summary>
    /// 客户管理的业务处理类
    /// </summary>
    public partial class InterunitManager : CrmBllBase, IComment
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public InterunitManager(LoginUserInfo user)
            : base(user)
        {
            // Every method below goes through this DAL instance, so it must be assigned before any
            // call; it is created once per manager and shared by all calls on it.
            DAL = new InterunitManageDAL();
        }

        /// <summary>
        /// Builds an export table of interunit products, with one string column per distinct export
        /// tag and one row per product the query returns.
        /// </summary>
        public DataTable GetInterunitProductExportList(InterunitProductFilter filter, List<ExportColumnInfo> exportColumn)
        {
            try
            {
                List<InterunitProductInfo> list = new List<InterunitProductInfo>();
                // The filter object is changed in place, so the caller's instance keeps the
                // adjusted end dates after this returns. Only the three end dates go through
                // ToLateNight here; the start values reach the DAL as given.
                if (filter.BuyTimeEnd.HasValue)
                    filter.BuyTimeEnd = filter.BuyTimeEnd.Value.ToLateNight();

                if (filter.GuaranteeTimeEnd.HasValue)
                    filter.GuaranteeTimeEnd = filter.GuaranteeTimeEnd.Value.ToLateNight();

                if (filter.ConsumptionTimeEnd.HasValue)
                    filter.ConsumptionTimeEnd = filter.ConsumptionTimeEnd.Value.ToLateNight();

                DataTable dt = this.DAL.SelectInterunitProductList(this.CurrentUserInfo.TypeID, filter);
                // A null or empty result leaves the list empty, which still yields a table with
                // headers and no rows.
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        list.Add(new InterunitProductInfo(dr));
                    }
                }
                //根据导出列表构造DataTable
                return this.BulidExportTable(exportColumn, list);
            }
            catch (CrmCustomException ex)
            {
                // This clause must stay ahead of the general one, because catch clauses are tested
                // in order; a bare throw keeps the original stack trace.
                throw;
            }
            catch (Exception ex)
            {
                // Anything else is logged in full, but the ProgramException built from it keeps
                // only the message, so the stack trace survives only in the log.
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Maps each product to a row by reading, through reflection, the property whose name
        /// equals the column's CoTableField, then storing it under the column named by
        /// TagObjectValue.
        /// </summary>
        private DataTable BulidExportTable(List<ExportColumnInfo> exportColumn, List<InterunitProductInfo> list)
        {
            DataTable dt = new DataTable();
            //初始化表头
            foreach (ExportColumnInfo col in exportColumn)
            {
                // Export columns that share a TagObjectValue create only one table column; in each
                // row, the later of them writes over the earlier one's value.
                if (!dt.Columns.Contains(col.TagObjectValue))
                {
                    // Every column is typed string, so numbers, dates and flags land as text in
                    // the table.
                    dt.Columns.Add(col.TagObjectValue, typeof(string));
                }
            }
            foreach (InterunitProductInfo item in list)
            {
                Type type = item.GetType();
                //添加列数据
                DataRow dr = dt.NewRow();
                foreach (ExportColumnInfo col in exportColumn)
                {
                    // A CoTableField with no matching public property is skipped, and that cell
                    // stays DBNull instead of raising an error.
                    if (type.GetProperty(col.CoTableField) != null && dt.Columns.Contains(col.TagObjectValue))
                    {
                        object property = type.GetProperty(col.CoTableField).GetValue(item, null);
                        // A few fields are replaced with display values after the raw read:
                        // BuyMoney is run through FormatCurrency, and the coded fields are swapped
                        // for their companion name properties.
                        if (col.CoTableField == "BuyMoney")
                        {
                            property = CRMBusinessUtil.FormatCurrency(property, true, false);
                        }
                        else if (col.CoTableField == "SourceType")
                        {
                            property = item.SourceTypeName;
                        }
                        else if (col.CoTableField == "IsAfterSales")
                        {
                            // Null and false both give "否", and only true gives "是"; for example,
                            // a product whose IsAfterSales is null exports as "否".
                            property = item.IsAfterSales == null || (bool)item.IsAfterSales == false ? "否" : "是";
                        }
                        else if (col.CoTableField == "ComBox1")
                        {
                            property = item.ComBox1Name;
                        }
                        else if (col.CoTableField == "ComBox2")
                        {
                            property = item.ComBox2Name;
                        }


                        // When none of the special cases match, the reflected value is stored as
                        // it was read.
                        dr[col.TagObjectValue] = property;
                    }
                }
                // The row is added even if no column matched, which yields an all-DBNull line for
                // that product.
                dt.Rows.Add(dr);
            }
            return dt;
        }

        /// <summary>
        /// 查询所属产品列表信息
        /// </summary>
        /// <param name="filter">查询条件</param>
        /// <returns></returns>
        public DataTable GetInterunitProductList(InterunitProductFilter filter)
        {
            // Unlike the export path, both ends of all three date ranges are normalised here:
            // starts through ToMorning and ends through ToLateNight. The filter instance is
            // modified in place.
            try
            {
                if (filter.BuyTimeStart.HasValue)
                    filter.BuyTimeStart = filter.BuyTimeStart.Value.ToMorning();

                if (filter.BuyTimeEnd.HasValue)
                    filter.BuyTimeEnd = filter.BuyTimeEnd.Value.ToLateNight();

                if (filter.GuaranteeTimeStart.HasValue)
                    filter.GuaranteeTimeStart = filter.GuaranteeTimeStart.Value.ToMorning();

                if (filter.GuaranteeTimeEnd.HasValue)
                    filter.GuaranteeTimeEnd = filter.GuaranteeTimeEnd.Value.ToLateNight();

                if (filter.ConsumptionTimeStart.HasValue)
                    filter.ConsumptionTimeStart = filter.ConsumptionTimeStart.Value.ToMorning();

                if (filter.ConsumptionTimeEnd.HasValue)
                    filter.ConsumptionTimeEnd = filter.ConsumptionTimeEnd.Value.ToLateNight();

                // The raw DataTable is returned with no mapping, so callers read columns by name.
                return DAL.SelectInterunitProductList(this.CurrentUserInfo.TypeID, filter);
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        public ZalvoLio.Model.ListAndTotalCount<InterunitProductInfo> GetInterunitProductListAndTotal(InterunitProductFilter filter)
        {
            try
            {
                // Only the buy-time range is normalised here; the guarantee and consumption ranges
                // are passed on as given.
                if (filter.BuyTimeEnd != null)
                    filter.BuyTimeEnd = filter.BuyTimeEnd.Value.ToLateNight();

                if (filter.BuyTimeStart != null)
                    filter.BuyTimeStart = filter.BuyTimeStart.Value.ToMorning();
                DataTable dt = this.DAL.SelectInterunitProductList(this.CurrentUserInfo.TypeID, filter);
                ListAndTotalCount<InterunitProductInfo> ltc = new ListAndTotalCount<InterunitProductInfo>();
                
                if (dt.Rows.Count > 0)
                {
                    // TotalCount is read from the filter after the DAL call, not counted from the
                    // rows, so it reflects whatever the filter holds once the query has run. With
                    // zero rows, neither TotalCount nor List is set, and both keep the values the
                    // new ListAndTotalCount starts with.
                    ltc.TotalCount = filter.TotalCount;
                    ltc.List = new List<InterunitProductInfo>();
                    foreach (DataRow dr in dt.Rows)
                    {
                        ltc.List.Add(new InterunitProductInfo(dr));
                    }
                }
                return ltc;
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

      

        /// <summary>
        /// 查询所属产品详情数据
        /// </summary>
        /// <param name="id">id</param>
        /// <returns></returns>
        public DataRow GetInterunitProductDetail(int id)
        {
            try
            {
                DataTable dt = DAL.SelectInterunitProductDetail(id);
                // A row is returned only when exactly one matches; both zero and several matches
                // give null.
                return dt != null && dt.Rows.Count == 1 ? dt.Rows[0] : null;
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询所属产品详情数据
        /// </summary>
        /// <param name="id">id</param>
        /// <returns></returns>
        public InterunitProductInfo GetInterunitProductDetailById(int id)
        {
            try
            {
                var dt = this.DAL.SelectInterunitProductDetail(id);
                // Same lookup as GetInterunitProductDetail, but the single row is mapped to an
                // InterunitProductInfo, with null under the same conditions.
                return dt != null && dt.Rows.Count == 1 ? new InterunitProductInfo(dt.Rows[0]) : null;
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除所属产品
        /// </summary>
        /// <param name="id">自增长Id</param>
        /// <returns>是否删除成功</returns>
        public bool RemoveInterunitProduct(int id)
        {
            try
            {
                // The DAL's boolean result is passed back unchanged as the success flag.
                return DAL.DeleteInterunitProduct(id);
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 添加修改所属产品信息
        /// </summary>
        /// <param name="info">所属产品信息实体类</param>
        /// <returns>所属产品Id</returns>
        public int InsertOrUpdateInterunitProduct(InterunitProductInfo info)
        {
            try
            {
                // A null Id marks a new record; any value sends the call down the update path and
                // is returned as the result.
                if (info.Id == null)
                {
                    // The serial-number check runs only when a non-blank ProductSN is given. This
                    // path passes -1 as the last argument where the update path passes the
                    // record's own Id. The plain Exception thrown here is caught by the general
                    // clause below, logged, and re-thrown as a ProgramException with the same
                    // message.
                    if (!string.IsNullOrWhiteSpace(info.ProductSN) && DAL.ValidateInterunitProductSN(info.InterunitTypeId, info.ProductTypeId, info.ProductSN, -1))
                        throw new Exception("序列号已存在，请修改后再保存！");

                    // Defaults are filled only for values the caller left unset: the current time,
                    // the current user as creator, Manual as the source type, and the current user
                    // as the source id.
                    if (info.CreateTime == null)
                        info.CreateTime = DateTime.Now;
                    if (string.IsNullOrEmpty(info.CreatorTypeId))
                        info.CreatorTypeId = CurrentUserInfo.TypeID;
                    if(info.SourceType == null)
                        info.SourceType = InterunitProductSourceType.Manual;
                    if (string.IsNullOrWhiteSpace(info.SourceTypeId))
                        info.SourceTypeId = CurrentUserInfo.TypeID;

                    // For inserts, the Id returned by the DAL is passed straight back to the
                    // caller.
                    return DAL.InsertInterunitProduct(info);
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(info.ProductSN))
                    {
                        // The record's own Id is passed here, unlike the -1 used on insert.
                        if (DAL.ValidateInterunitProductSN(info.InterunitTypeId, info.ProductTypeId, info.ProductSN, (int)info.Id))
                            throw new Exception("序列号已存在，请修改后再保存！");
                    }

                    DAL.UpdateInterunitProduct(info);
                    // An update returns the caller's Id, because the DAL update gives no value
                    // back.
                    return (int)info.Id;
                }
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 升级所属产品
        /// </summary>
        /// <param name="id"></param>
        public void UpgradeInterunitProduct(int sourceId, int id, InterunitProductStatusType type)
        {
            try
            {
                // Arguments are handed to the DAL unchanged; no check is made that sourceId and id
                // differ or that either exists.
                DAL.UpgradeInterunitProduct(sourceId, id, type);
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 续签所属产品 续签时间
        /// </summary>
        /// <param name="id"></param>
        public void RenewInterunitProduct(int id, DateTime time)
        {
            try
            {
                // The renewal time is passed as given, with no day-boundary normalisation like the
                // list queries apply.
                DAL.RenewInterunitProduct(id, time);
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询售后收取数据
        /// </summary>
        /// <returns></returns>
        public ListAndTotalCount<ServiceFeeItem> GetInterunitServiceFeeWarning(ServiceFeeWarningFilter filter)
        {
            try
            {
                // Results are scoped by the current user's TypeID; filter.TotalCount is read after
                // the query runs.
                DataTable dt = DAL.SelectInterunitServiceFeeWarning(this.CurrentUserInfo.TypeID, filter);
                ListAndTotalCount<ServiceFeeItem> ltc = new ListAndTotalCount<ServiceFeeItem>
                {
                    TotalCount = filter.TotalCount,
                    List = new List<ServiceFeeItem>()
                };
                // Unlike the product-list methods, there is no null or empty check here: List is
                // always created, and an empty table yields an empty list.
                foreach (DataRow dr in dt.Rows)
                {
                    ltc.List.Add(new ServiceFeeItem(dr));
                }
                return ltc;
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据销售/服务数据自动增加所属产品
        /// </summary>
        /// <param name="InterunitTypeId"></param>
        /// <param name="BuyTime"></param>
        /// <param name="SourceType"></param>
        /// <param name="SourceTypeId"></param>
        /// <param name="productSelInfo"></param>
        public void AddInterunitProductBySalesAndService(string InterunitTypeId, DateTime? BuyTime, InterunitProductSourceType SourceType, string SourceTypeId,
            List<BillDetailProductInfo> productSelInfo, bool isDeleteByModify = false)
        {
            try
            {
                // A null product list returns at once, and nothing is deleted even when
                // isDeleteByModify is true.
                if (productSelInfo == null)
                    return;
                //销售
                if (SourceType == InterunitProductSourceType.Sales)
                {
                    //修改销售单时，要先根据单据删除非联动的数据
                    if (isDeleteByModify)
                    {
                        // Runs only for Sales with isDeleteByModify set: the rows for this source
                        // id are removed before the bill lines are inserted again, so re-saving a
                        // bill does not stack duplicates.
                        DAL.DeleteInterunitProductBySource((int)InterunitProductSourceType.Sales, SourceTypeId);
                    }
                    // One product row is inserted for each bill line, with no duplicate or
                    // serial-number check. For example, a bill with three lines yields three
                    // inserts, even if two of them name the same product.
                    foreach (BillDetailProductInfo item in productSelInfo)
                    {
                        InterunitProductInfo info = new InterunitProductInfo()
                        {
                            InterunitTypeId = InterunitTypeId,
                            ProductTypeId = item.TypeId,
                            SourceType = SourceType,
                            SourceTypeId = SourceTypeId,
                            ProductCount = item.Qty,
                            BuyTime = BuyTime,
                            BuyMoney = item.Price,
                            ProductStandard = item.Field1,
                            ProductSN = item.SerialNumber,
                            Remark = item.Summary,
                            CreateTime = DateTime.Now,
                            IsAfterSales = true,//销售单据里的产品默认乐意引导成售后服务
                        };
                        DAL.InsertInterunitProduct(info);
                    }
                }
                else if (SourceType == InterunitProductSourceType.New)
                {
                    foreach (BillDetailProductInfo item in productSelInfo)
                    {
                        // For New, a line is inserted only when SelectInterunitProductCount
                        // returns false for this interunit and product type. Quantity, price, buy
                        // time and serial number are left unset.
                        if (!DAL.SelectInterunitProductCount(InterunitTypeId, item.TypeId))
                        {
                            InterunitProductInfo info = new InterunitProductInfo()
                            {
                                InterunitTypeId = InterunitTypeId,
                                ProductTypeId = item.TypeId,
                                SourceType = SourceType,
                                SourceTypeId = SourceTypeId,
                                ProductStandard = item.Field1,
                                Remark = item.Summary,
                                CreateTime = DateTime.Now,
                                IsAfterSales = true,
                            };
                            DAL.InsertInterunitProduct(info);
                        }
                    }
                }
                //日常服务单添加
                else if (SourceType == InterunitProductSourceType.Service)
                {
                    // Service lines are mapped the same way as Sales lines, but no prior delete is
                    // done. A source type other than Sales, New or Service inserts nothing.
                    foreach (BillDetailProductInfo item in productSelInfo)
                    {
                        InterunitProductInfo info = new InterunitProductInfo()
                        {
                            InterunitTypeId = InterunitTypeId,
                            ProductTypeId = item.TypeId,
                            SourceType = SourceType,
                            SourceTypeId = SourceTypeId,
                            ProductCount = item.Qty,
                            BuyTime = BuyTime,
                            BuyMoney = item.Price,
                            ProductStandard = item.Field1,
                            ProductSN = item.SerialNumber,
                            Remark = item.Summary,
                            CreateTime = DateTime.Now,
                            IsAfterSales = true,
                        };
                        DAL.InsertInterunitProduct(info);
                    }
                }
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// This method has no try/catch, so DAL exceptions reach the caller unwrapped and unlogged.
        /// </summary>
        public DataTable GetInterunitVip(string typeId)
        {
            return DAL.SelectInterunitVip(typeId);
        }

        /// <summary>
        /// 删除特定客户的相关记录
        /// </summary>
        /// <param name="creatorTypeID"></param>
        /// <param name="interunitTypeID"></param>
        /// <param name="objectType"></param>
        public void RemoveAllocationInterunit(string creatorTypeID, string interunitTypeID, CrmBizObjectType objectType)
        {
            try
            {
                // The creator id, interunit id and object type are all passed straight to the DAL;
                // which records match depends on it.
                DAL.DeleteAllocationInterunit(creatorTypeID, interunitTypeID, objectType);
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 修改单位客户中的日常相关信息
        /// </summary>
        /// <param name="interunit"></param>
        public void SetSalesInterunit(InterunitInfo interunit)
        {
            try
            {
                // The whole InterunitInfo is passed through, and which of its fields get written
                // is decided by the DAL.
                DAL.UpdateSalesInterunit(interunit);
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据条件计算相应的客户数量
        /// </summary>
        /// <param name="column">检索列</param>
        /// <param name="typeId">检索值</param>
        /// <param name="CoStartCreateDate">客户创建日期起</param>
        /// <param name="CoEndCreateDate">客户创建日期止</param>
        /// <returns></returns>
        public CollectAnalyseInfo GetCollectAnalyseData(string column, string typeId, DateTime? CoStartCreateDate, DateTime? CoEndCreateDate)
        {
            try
            {
                // The current user's TypeID is added as a third key between typeId and the date
                // range, and the DAL result is wrapped in a single CollectAnalyseInfo.
                return new CollectAnalyseInfo(DAL.SelectCollectAnalyseData(column, typeId, CurrentUserInfo.TypeID, CoStartCreateDate, CoEndCreateDate));
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }



        /// <summary>
        /// 查询数据，获得映射关系
        /// </summary>
        /// <param name="type">映射类型</param>
        /// <param name="direction">映射方向</param>
        /// <returns>映射结果（SyncMapInfo）</returns>
        public ListAndTotalCount<SyncMapInfo> GetInterunitSyncMap(string type, int direction)
        {
            try
            {
                ListAndTotalCount<SyncMapInfo> ltc = new ListAndTotalCount<SyncMapInfo>();
                DataTable dt = DAL.GetInterunitSyncMap(type, direction);

                // Unlike the paged queries, TotalCount here is the number of mapped rows, because
                // the filter gives no count. An empty or null result leaves both fields at their
                // initial values.
                if (dt != null && dt.Rows.Count > 0)
                {
                    List<SyncMapInfo> syncMaps = new List<SyncMapInfo>();
                    foreach (DataRow dr in dt.Rows)
                    {
                        syncMaps.Add(new SyncMapInfo(dr));
                    }

                    ltc.List = syncMaps;
                    ltc.TotalCount = syncMaps.Count;
                }

                return ltc;
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 客户分析――汇总数据
        /// </summary>
        /// <param name="filter">创建日期起始日期、结束日期，分组检索列</param>
        /// <returns>统计结果</returns>
        public ZalvoLio.Model.ListAndTotalCount<ZalvoLio.Model.CollectAnalyseInfo> GetCollectAnalyse(InterunitSearchFilter filter)
        {
            try
            {
                ZalvoLio.Model.ListAndTotalCount<ZalvoLio.Model.CollectAnalyseInfo> result = new ZalvoLio.Model.ListAndTotalCount<ZalvoLio.Model.CollectAnalyseInfo>();
                // TotalCount is copied from the filter only when rows come back, after the DAL has
                // had the filter.
                DataTable dt = DAL.SelectCollectAnalyse(filter, CurrentUserInfo.TypeID);
                if (dt != null && dt.Rows.Count > 0)
                {
                    List<ZalvoLio.Model.CollectAnalyseInfo> list = new List<ZalvoLio.Model.CollectAnalyseInfo>();
                    foreach (DataRow row in dt.Rows)
                    {
                        list.Add(new ZalvoLio.Model.CollectAnalyseInfo(row));
                    }
                    result.List = list;
                    result.TotalCount = filter.TotalCount;
                }
                return result;
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取客户合并时的查重后的数据
        /// </summary>
        /// <param name="groupData">分组数据</param>
        /// <param name="filter">查询的条件</param>
        /// <returns></returns>
        public List<InterunitInfo> GetGroupData(Dictionary<string, string> groupData, InterunitMergeFilter filter)
        {
            // There is no try/catch here, so failures are neither logged nor wrapped. A null or
            // empty table gives an empty list, never null.
            List<InterunitInfo> interunits = new List<InterunitInfo>();
            DataTable dt = DAL.SelectGroupData(groupData, this.CurrentUserInfo.TypeID, filter);
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow item in dt.Rows)
                {
                    // The second constructor argument is passed as null, the same as in
                    // GetInterunitInfo.
                    interunits.Add(new InterunitInfo(item, null));
                }
            }
            return interunits;
        }

        /// <summary>
        /// 根据客户TypeId查询客户数据
        /// </summary>
        /// <param name="typeId">客户TypeId</param>
        /// <param name="incDPropertys">是否包含自定义字段</param>
        /// <returns>InterunitInfo对象</returns>
        public InterunitInfo GetInterunitInfo(string typeId, bool incDPropertys = true)
        {
            try
            {
                // Only a null table raises CUSTOMER_NOTFIND; a non-null table goes straight to the
                // InterunitInfo constructor.
                var dt = this.DAL.SelectInterunitInfo(typeId);
                if (dt == null)
                {
                    throw new BusinessException(CustomerManage.CUSTOMER_NOTFIND);
                }
                InterunitInfo info = new InterunitInfo(dt, null);
                //查询自定义表单数据
                if (incDPropertys)
                {
                    // UsetempletID.Value throws InvalidOperationException when the id is null;
                    // that lands in the general catch and comes out as a ProgramException. Passing
                    // incDPropertys false skips this lookup entirely.
                    info.DynamicPropertys = new PubBusiness.Template.FormValueManager(this.CurrentUserInfo)
                        .GetValue(FormFieldType.Interunit, info.UsetempletID.Value, typeId, FormDataType.Interunit);
                }
                return info;
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + e.ToString());
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 更新往来单位的位置信息（地址、经纬度）
        /// </summary>
        public void UpdateInterunitAddress(InterunitBaseInfo info)
        {
            // This is another direct DAL call with no try/catch, so exceptions pass to the caller
            // unchanged.
            DAL.UpdateInterunitAddress(info);
        }
    }
}
