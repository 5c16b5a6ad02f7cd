/*
 * Wraps ProductManagerDAL for product queries, product maintenance and the product lines of bills,
 * turning the DataSet and DataTable rows it returns into ProductInfo and BillDetailProductInfo
 * objects. Queries and edits are scoped by the logged-in user's TypeID, taken from the base class.
 * Most methods share one error pattern: CrmCustomException is rethrown unchanged, and any other
 * exception is logged with the unknown-error text, then rethrown as a new exception that carries
 * only the original message. Adding a product in trial or expired mode is capped, and removing one
 * also deletes its annexes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Resources;
using ZalvoLio.PubBusiness.CommonBusiness;

namespace ZalvoLio.Business.SystemManage
{
    /// <summary>
    /// 产品
    /// </summary>
    public class ProductManager : CrmBllBase
    {
        /// <summary>
        /// Created once in the constructor and used by most methods; the two bill-detail methods
        /// create their own ProductManagerDAL instead.
        /// </summary>
        ProductManagerDAL DAL;
        public ProductManager(LoginUserInfo m_LoginUserInfo)
            : base(m_LoginUserInfo)
        {
            DAL = new ProductManagerDAL();
        }

        /// <summary>
        /// 返回数据对象列表
        /// </summary>
        /// <param name="searchFilter"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="returnAll"></param>
        /// <returns></returns>
        public ListAndTotalCount<ProductInfo> GetProductList(ProductSearchFilter searchFilter, int pageIndex, int pageSize, int returnAll)
        {
            // Blank style type defaults to "00001". This changes the caller's filter object, so
            // the default is still there after the call.
            if (string.IsNullOrWhiteSpace(searchFilter.StyleTypeId))
                searchFilter.StyleTypeId = "00001";

            // Null or whitespace keywords become an empty string, so the data layer never receives
            // null.
            if (string.IsNullOrWhiteSpace(searchFilter.Keywords))
                searchFilter.Keywords = string.Empty;

            ListAndTotalCount<ProductInfo> ls = new ListAndTotalCount<ProductInfo>();
            // Only the first result table is read, filtered by the current user's TypeID.
            DataTable dt = DAL.GetProductList(CurrentUserInfo.TypeID, searchFilter, pageIndex, pageSize, returnAll).Tables[0];
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    ls.List.Add(new ProductInfo(dr));
                }
                // The total count is read from the RecordCount column of the first row only. With
                // no rows the block is skipped and TotalCount keeps its default.
                ls.TotalCount = dt.Rows[0]["RecordCount"] != null ? Convert.ToInt32(dt.Rows[0]["RecordCount"]) : 0;
            }
            return ls;
        }

        public ListAndTotalCount<ProductInfo> GetCoProductList(ProductSearchFilter filter, int pageIndex, int pageSize, string sortStr)
        {
            try
            {
                int recordCount;
                // Unlike GetProductList, the total arrives through the out parameter rather than a
                // column, so an empty page still reports the full count.
                DataTable dt = DAL.SelectCoProductList(CurrentUserInfo.TypeID, filter, pageIndex, pageSize, out recordCount);
                ListAndTotalCount<ProductInfo> data = new ListAndTotalCount<ProductInfo>();
                data.List = new List<ProductInfo>();
                foreach (DataRow dr in dt.Rows)
                {
                    data.List.Add(new ProductInfo(dr));
                }
                data.TotalCount = recordCount;
                return data;
            }
            catch (Common.Exception.CrmCustomException)
            {
                // Custom exceptions pass through untouched, so their messages reach the caller as
                // written.
                throw;
            }
            catch (Exception ex)
            {
                // The full exception, stack trace included, goes only to the log; the rethrown
                // exception keeps just the message.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 返回产品对象实例
        /// </summary>
        /// <param name="TypeID"></param>
        /// <returns></returns>
        public ProductInfo GetProductInfo(string TypeID)
        {
            DataSet ds = DAL.GetProductInfo(TypeID);
            // Only the first row of the first table is used. An empty result becomes a
            // BusinessException saying the product does not exist.
            if (!ds.Equals(null) && ds.Tables[0].Rows.Count > 0)
            {
                return new ProductInfo(ds.Tables[0].Rows[0]);
            }
            else
            {
                throw new Common.Exception.BusinessException(UILang.Product.PRODUCT_ISNOTEXIST);
            }
        }

        ///<summary>
        ///产品新增
        ///</summary>
        ///<param name="pd"></param>
        ///<returns></returns>
        public string ProductAdd(ProductInfo pd)
        {
            string TypeID = "";
            try
            {
                // In trial or expired mode the count check uses >= 100. With 99 products the add
                // goes through, making 100; with 100 it is refused.
                if (Frame.Configuration.Configuration.Instance.isTrialVer||Frame.Configuration.Configuration.Instance.Expired)
                { 
                    if (DAL.SelectCommodityTotal() >= 100)
                    {
                        throw new Common.Exception.BusinessException(string.Format(UILang.Base.TrialVer_MAXData_INFO,"产品",100));
                    }
                }

                // Overwrites any creator already set on pd with the current user.
                pd.CreatorTypeID = CurrentUserInfo.TypeID;
                string msg = DAL.ProductAdd(pd, out TypeID);
                // The data layer returns "0" on success, and only then is the new id copied into
                // pd.TypeId. Any other code is returned unchanged for the caller to interpret.
                if (msg == "0")
                {
                    pd.TypeId = TypeID;
                }
                return msg;
            }
            catch (Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                // Unlike the other methods, this path rethrows as ApplicationException rather than
                // ProgramException.
                throw new ApplicationException(ex.Message);
            }

        }

        ///<summary>
        ///产品修改
        ///</summary>
        ///<param name="pd"></param>
        public void ProductEdit(ProductInfo pd)
        {
            try
            {
                string msg = DAL.ProductEdit(CurrentUserInfo.TypeID, pd);
                // Only "-101" (duplicate serial number) raises an error. Any other return value is
                // treated as success.
                if (msg == "-101")
                {
                    throw new Common.Exception.BusinessException(UILang.Product.PRODUCT_SERIALNUMBERISEXIST);
                }
            }
            catch (Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        ///<summary>
        ///产品删除
        ///</summary>
        ///<param name="TypeID"></param>
        public void ProductRemove(string TypeID)
        {
            try
            {
                // The product row is deleted before its annexes. If annex deletion fails, the row
                // is already gone and the failure surfaces as ProgramException.
                DAL.ProductRemove(StringExt.ReplaceSqlInjectChar(TypeID));
                AnnexManager am = new AnnexManager(CurrentUserInfo);
                am.DelAll(CrmBizObjectType.Product, TypeID);
            }
            catch (Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 产品类型树
        /// </summary>
        /// <returns></returns>
        public DataTable ProductTreeList()
        {
            // Returns only the first table of the tree query, unconverted.
            return DAL.ProductTreeList().Tables[0];
        }


        /// <summary>
        /// 创建或更新成功后产品列表返回
        /// </summary>
        /// <param name="coObjectID">订单 报价 合同的Id</param>
        /// <param name="objecttype">订单 报价 合同 对应的对象类型</param>
        /// <returns></returns>
        public List<BillDetailProductInfo> GetProductList(string coObjectID, CrmBizObjectType objecttype)
        {
            try
            {
                List<BillDetailProductInfo> ls = new List<BillDetailProductInfo>();
                ProductManagerDAL productManagerDAL = new ProductManagerDAL();
                // One BillDetailProductInfo per row of the bill's product lines. No rows gives an
                // empty list.
                foreach (DataRow dr in productManagerDAL.GetProductList(coObjectID, objecttype).Rows)
                {
                    ls.Add(new BillDetailProductInfo(dr));
                }

                return ls;
            }
            catch (Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 订单 报价 合同的产品明细列表
        /// </summary>
        /// <param name="coObjectID">订单 报价 合同的Id</param>
        /// <param name="objecttype">订单 报价 合同 对应的对象类型</param>
        /// <returns></returns>
        public DataTable GetProductMoreList(string coObjectID, CrmBizObjectType objecttype)
        {
            try
            {
                // A null or empty bill id is rejected with a business message meaning there is no
                // data to export, before the data layer is called.
                if (string.IsNullOrEmpty(coObjectID))
                {
                    throw new Common.Exception.BusinessException("没有数据可以导出。");
                }
                // Returns the raw DataTable, so callers read columns directly instead of model
                // objects.
                return new ProductManagerDAL().GetProductMoreList(coObjectID, objecttype);
            }
            catch (Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

    }

}
