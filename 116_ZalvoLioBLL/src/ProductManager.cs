/*
 * Business layer for products: it lists, fetches, adds, edits and deletes products through
 * ProductManagerDAL, and builds export tables. List calls turn DataTable rows into ProductInfo
 * objects and take the total count from the query result. Adding a product enforces a 100-product
 * cap in trial mode. Both export methods take column headers from the display names in the product
 * list template, and read each cell by reflection from the ProductInfo property whose name equals
 * the requested field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.DAL;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Frame.Configuration;
using Resources = ZalvoLio.Common.Resources;

namespace ZalvoLio.BLL
{
    /// <summary>
    /// 产品管理相关的业务层
    /// </summary>
    public class ProductManager : CrmBllBase
    {
        //产品管理dal层
        private ProductManagerDAL DAL;

        public ProductManager()
        {
            DAL = new ProductManagerDAL();
        }

        /// <summary>
        /// 获取产品列表
        /// </summary>
        /// <param name="searchFilter"></param>
        /// <returns></returns>
        public ListAndTotalCount<ProductInfo> GetProductList(ProductSearchFilter searchFilter, int pageIndex, int pageSize, int returnAll)
        {
            // A blank style type falls back to "00001", and blank keywords become an empty string.
            // Both changes are made on the caller's filter.
            if (string.IsNullOrWhiteSpace(searchFilter.StyleTypeId))
            {
                searchFilter.StyleTypeId = "00001";
            }
            if (string.IsNullOrWhiteSpace(searchFilter.Keywords))
            {
                searchFilter.Keywords = string.Empty;
            }
            ListAndTotalCount<ProductInfo> ret = new ListAndTotalCount<ProductInfo>();
            DataTable dt = DAL.GetProductList(searchFilter, pageIndex, pageSize, returnAll).Tables[0];
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    ret.List.Add(new ProductInfo(row));
                }
                // The total comes from the RecordCount column of the first row. If no rows come
                // back, TotalCount keeps its default value.
                ret.TotalCount = dt.Rows[0]["RecordCount"] != null ? Convert.ToInt32(dt.Rows[0]["RecordCount"]) : 0;
            }
            return ret;
        }

        /// <summary>
        /// The DAL returns the page rows and gives the total row count separately through an out
        /// parameter. That count becomes TotalCount even when the page itself is empty.
        /// </summary>
        public ListAndTotalCount<ProductInfo> GetCoProductList(ProductSearchFilter filter, int pageIndex, int pageSize, string sortStr)
        {
            try
            {
                int totalRowNum;
                DataTable dt = this.DAL.SelectCoProductList(filter, pageIndex, pageSize, out totalRowNum);

                ListAndTotalCount<ProductInfo> ret = new ListAndTotalCount<ProductInfo>();
                ret.List = new List<ProductInfo>();
                foreach (DataRow row in dt.Rows)
                {
                    ret.List.Add(new ProductInfo(row));
                }
                ret.TotalCount = totalRowNum;
                return ret;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取一个产品
        /// </summary>
        /// <param name="TypeID"></param>
        /// <returns></returns>
        public ProductInfo GetProductInfo(string TypeID)
        {
            // Only the first row of the first table is used. A missing product is reported as a
            // BusinessException, which the export methods rely on to stop.
            DataSet ds = DAL.GetProductInfo(TypeID);
            if (ds != null && ds.Tables[0].Rows.Count > 0)
            {
                return new ProductInfo(ds.Tables[0].Rows[0]);
            }
            else
            {
                throw new BusinessException(Resources.UILang.Product.PRODUCT_ISNOTEXIST);
            }
        }

        /// <summary>
        /// 新增一个产品
        /// </summary>
        /// <param name="pd"></param>
        /// <returns></returns>
        public string ProductAdd(ProductInfo pd)
        {
            // Returns the DAL result code unchanged. Only the code "0" makes the method copy the
            // generated TypeID back into pd.TypeId, so callers must check the code.
            string TypeID = "";
            string Ret = "";
            try
            {
                //判断是否为试用版且产品数量超过100上限
                if (Configuration.Instance.isTrialVer)
                {
                    // In trial mode, adding a product is refused once the count reaches 100: at 99
                    // the add goes ahead, at 100 it throws.
                    if (this.DAL.SelectCommodityTotal() >= 100)
                    {
                        throw new BusinessException(string.Format(Resources.UILang.Base.TrialVer_MAXData_INFO, "产品", 100));
                    }
                }
                // The creator is always set to the signed-in user, overwriting any value the
                // caller put in pd.
                pd.CreatorTypeID = this.CurrentUserInfo.TypeID;
                Ret = DAL.ProductAdd(pd, out TypeID);
                if (Ret == "0")
                {
                    pd.TypeId = TypeID;
                }
                return Ret;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                // Unlike the other methods, unexpected errors here are wrapped in
                // ApplicationException rather than ProgramException.
                throw new ApplicationException(ex.Message);
            }
        }

        /// <summary>
        /// 修改一个产品
        /// </summary>
        /// <param name="pd"></param>
        /// <returns></returns>
        public void ProductEdit(ProductInfo pd)
        {
            try
            {
                // The DAL code "-101" is turned into a duplicate serial number error. Any other
                // returned code is ignored.
                if (DAL.ProductEdit(pd) == "-101")
                {
                    throw new BusinessException(Resources.UILang.Product.PRODUCT_SERIALNUMBERISEXIST);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除一个产品
        /// </summary>
        /// <param name="TypeID"></param>
        /// <returns></returns>
        public void ProductRemove(string TypeID)
        {
            try
            {
                // The id is passed through StringExt.ReplaceSqlInjectChar before it reaches the
                // DAL.
                DAL.ProductRemove(StringExt.ReplaceSqlInjectChar(TypeID));
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获得树状列表的值
        /// </summary>
        /// <returns></returns>
        public DataTable ProductTreeList()
        {
            DataTable dt = DAL.ProductTreeList().Tables[0];
            return dt;
        }

        /// <summary>
        /// 获取产品列表信息
        /// </summary>
        /// <returns>DataTable</returns>
        public List<ProductSelectInfo> GetProductList(string coObjectID, CrmBizObjectType objecttype)
        {
            try
            {
                List<ProductSelectInfo> retData = new List<ProductSelectInfo>();
                // Loads the products linked to one business object and maps each row to a
                // ProductSelectInfo.
                DataTable dt = new ProductManagerDAL().GetProductList(coObjectID, objecttype);
                foreach (DataRow prodrow in dt.Rows)
                {
                    retData.Add(new ProductSelectInfo(prodrow));
                }
                return retData;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取导出数据
        /// </summary>
        /// <param name="ColumnName"></param>
        /// <returns></returns>
        public DataTable GetExportData(string typeId, List<string> ColumnName)
        {
            try
            {
                // Field definitions come from template 1 of the product list UI, common fields
                // only. Each field's TagObjectValue is used as the column header, and each
                // CoTableField name is what callers pass in.
                List<ConstDefineCustomSettingInfo> listInfo = new TemplateFieldManager().GetFieldList(new FieldTemplateListQueryFilter 
                { CobjectType = CrmBizObjectType.Product, FieldType = FieldTemplateFieldType.Common, TemplateId = 1, TemplateUsedType = FieldTemplateUsedType.ListUiUsed });

                string strColumnName;
                DataTable dtData = new DataTable();
                foreach (string coTableField in ColumnName)
                {
                    // A field name with no template entry makes Find return null, so reading
                    // TagObjectValue fails. That failure ends as a ProgramException from the catch
                    // block below.
                    strColumnName = listInfo.Find(item => item.CoTableField == coTableField).TagObjectValue;
                    if (!dtData.Columns.Contains(strColumnName))
                    {
                        dtData.Columns.Add(strColumnName, typeof(object));
                    }
                }

                // typeId is a comma-separated list of product ids. Each id produces one row, in
                // the given order, and an unknown id aborts the whole export.
                string[] arrTypeId = typeId.Split(',');

                foreach (string id in arrTypeId)
                {
                    ProductInfo pdInfo = GetProductInfo(id);
                    Type t = pdInfo.GetType();
                    DataRow dr = dtData.NewRow();
                    foreach (string strKey in ColumnName)
                    {
                        // GetColumnCHNName loads the template field list again on every call, so
                        // this lookup repeats the template query once per column for each product.
                        strColumnName = GetColumnCHNName(strKey);

                        // A cell is filled only when ProductInfo has a public property with
                        // exactly the requested name. Otherwise the cell stays DBNull.
                        if (t.GetProperty(strKey) != null && dtData.Columns.Contains(strColumnName))
                        {
                            dr[strColumnName] = t.GetProperty(strKey).GetValue(pdInfo, null);
                        }
                    }
                    dtData.Rows.Add(dr);
                }

                LogInfoManager.Singleton.AddLog(LogAction.DataExport, CrmBizObjectType.Product, "导出一条数据");

                return dtData;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取全部导出数据
        /// </summary>
        /// <param name="ColumnNames"></param>
        /// <returns></returns>
        public DataTable GetAllExportData(List<string> ColumnNames, ProductSearchFilter filter, int pageIndex, int pageSize)
        {
            // Passing 1 as returnAll asks the DAL for all matching products instead of a single
            // page. This method has no try/catch, so errors reach the caller unwrapped.
            List<ProductInfo> listAllDatas = GetProductList(filter, pageIndex, pageSize, 1).List;

            List<ConstDefineCustomSettingInfo> listInfo = new TemplateFieldManager().GetFieldList(new FieldTemplateListQueryFilter { CobjectType = CrmBizObjectType.Product, FieldType = FieldTemplateFieldType.Common, TemplateId = 1, TemplateUsedType = FieldTemplateUsedType.ListUiUsed });

            string strColumnName;
            DataTable dtData = new DataTable();
            foreach (string coTableField in ColumnNames)
            {
                strColumnName = listInfo.Find(item => item.CoTableField == coTableField).TagObjectValue;
                if (!dtData.Columns.Contains(strColumnName))
                {
                    dtData.Columns.Add(strColumnName, typeof(object));
                }
            }

            foreach (ProductInfo pdInfo in listAllDatas)
            {
                Type t = pdInfo.GetType();
                DataRow dr = dtData.NewRow();
                foreach (string strKey in ColumnNames)
                {
                    // Here the header is looked up directly in the already loaded field list,
                    // instead of calling GetColumnCHNName.
                    strColumnName = listInfo.Find(item => item.CoTableField == strKey).TagObjectValue;
                    if (t.GetProperty(strKey) != null && dtData.Columns.Contains(strColumnName))
                    {
                        dr[strColumnName] = t.GetProperty(strKey).GetValue(pdInfo, null);
                    }
                }
                dtData.Rows.Add(dr);
            }

            LogInfoManager.Singleton.AddLog(LogAction.DataExport, CrmBizObjectType.Product, "批量导出数据");

            return dtData;
        }

        /// <summary>
        /// 根据数据库字段获取中文名
        /// </summary>
        /// <param name="htKey"></param>
        /// <returns></returns>
        public string GetColumnCHNName(string htKey)
        {
            // Builds a map from database field name to display name. An unknown key is returned
            // unchanged, so "Foo" maps to "Foo". Hashtable.Add throws if the template lists the
            // same field twice.
            Hashtable ht = new Hashtable();
            List<ConstDefineCustomSettingInfo> listInfo = new TemplateFieldManager().GetFieldList(new FieldTemplateListQueryFilter { CobjectType = CrmBizObjectType.Product, FieldType = FieldTemplateFieldType.Common, TemplateId = 1, TemplateUsedType = FieldTemplateUsedType.ListUiUsed });
            foreach (ConstDefineCustomSettingInfo info in listInfo)
            {
                ht.Add(info.CoTableField, info.TagObjectValue);
            }

            if (ht.ContainsKey(htKey))
            {
                return ht[htKey].ToString();
            }
            return htKey;
        }
    }//end class
}
