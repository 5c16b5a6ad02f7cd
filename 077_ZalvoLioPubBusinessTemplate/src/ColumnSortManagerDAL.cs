/*
 * Data access for the column order of one object type within one layout template. SelectColumns
 * picks one SQL text by object type and returns fixed fields from CRM_ConstDefineCusSetting joined
 * with custom fields from CRM_CustomFieldConfig. Each row is tagged by an IsDynamic flag and
 * sorted by SortOrder. UpdateOrderSetting turns a comma-separated order string into an XML list
 * and sends it, with the type name and template id, to the spCRM_SortColumn stored procedure. The
 * private FieldType property maps the object type to the form field type that SelectColumns uses
 * to find the custom form. Database errors and other errors are logged under separate texts before
 * being replaced by a ProgramException.
 */
using System;
using System.Linq;
using System.Text;
using ZalvoLio.Common;
using ZalvoLio.Model;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.PubBusiness.Template
{
    /// <summary>
    /// 列排序数据访问层
    /// </summary>
    public class ColumnSortManagerDAL : CrmDalBase
    {
        private CrmBizObjectType ResourceType;

        private int TemplateId;

        public ColumnSortManagerDAL(CrmBizObjectType resourceType, int templateId)
            : base()
        {
            this.ResourceType = resourceType;
            this.TemplateId = templateId;
        }

        /// <summary>
        /// 查询列信息
        /// </summary>
        /// <returns>列信息</returns>
        public DataTable SelectColumns()
        {
            try
            {
                // Every branch below assigns a text, and the final else covers all types not
                // named, so the command always gets a query.
                string sqlText = string.Empty;
                //客户模块
                if ( this.ResourceType == CrmBizObjectType.Client )
                {
                    // @FormID is the CRM_CustomHtml row for this template and field type. A null
                    // @FieldType sets it to -1. If no row matches, it stays NULL, so
                    // ConfigType=@FormID matches nothing and only fixed fields are returned. For
                    // Client, the CreateDate, ModifyDate and CreatorName columns are hidden.
                    sqlText = @"
                            DECLARE @FormID INT;
                            IF ISNULL(@FieldType,-1)<>-1
                                SELECT @FormID=ID FROM dbo.CRM_CustomHtml WHERE CoObject='System' AND CoTemplateID=@CoTempletID AND FieldType=@FieldType
                            ELSE
                                SET @FormID=-1;

                            SELECT ID,TagObjectValue,SortOrder,0 as IsDynamic
                            FROM [CRM_ConstDefineCusSetting]
                            WHERE [CoObject] = @CoObject 
                                    AND CoTempletID=@CoTempletID 
                                    AND IsShowInAdd=1 
                                    AND CoTableField NOT IN('CreateDate','ModifyDate','CreatorName')
                            UNION ALL
                            SELECT ID,DisplayName AS TagObjectValue,SortOrder,1 as IsDynamic FROM dbo.CRM_CustomFieldConfig WHERE ConfigType=@FormID AND isShowInAdd=1 AND isDetail=0 AND isDel=0
                            ORDER BY [SortOrder] ASC";
                }
                else if ( this.ResourceType == CrmBizObjectType.Competitors )
                {
                    // Same shape as Client, but ModifyDate stays visible and product-line tags are
                    // dropped. In LIKE the underscores match any single character, so any tag with
                    // a character on each side of "Commodity" is excluded, as is
                    // TAG_SalesTask_ProductAll.
                    sqlText = @"
                            DECLARE @FormID INT;
                            IF ISNULL(@FieldType,-1)<>-1
                                SELECT @FormID=ID FROM dbo.CRM_CustomHtml WHERE CoObject='System' AND CoTemplateID=@CoTempletID AND FieldType=@FieldType
                            ELSE
                                SET @FormID=-1;

                            SELECT ID,TagObjectValue,SortOrder,0 as IsDynamic
                            FROM [CRM_ConstDefineCusSetting]
                            WHERE [CoObject] = @CoObject 
                                    AND CoTempletID=@CoTempletID 
                                    AND IsShowInAdd=1 
                                    AND TagObjectName NOT LIKE '%_Commodity_%' 
                                    AND TagObjectName <> 'TAG_SalesTask_ProductAll'
                                    AND CoTableField NOT IN('CreateDate','CreatorName') 
                            UNION ALL
                            SELECT ID,DisplayName AS TagObjectValue,SortOrder,1 as IsDynamic FROM dbo.CRM_CustomFieldConfig WHERE ConfigType=@FormID AND isShowInAdd=1 AND isDetail=0 AND isDel=0
                            ORDER BY [SortOrder] ASC";
                }
                else if ( this.ResourceType == CrmBizObjectType.ReturnGoodsType )
                {
                    // Only fixed fields are read here: there is no form lookup and no custom-field
                    // union, so this text never references @FieldType.
                    sqlText = @"
                            SELECT ID,TagObjectValue,SortOrder,0 as IsDynamic
                            FROM [CRM_ConstDefineCusSetting]
                            WHERE [CoObject] = @CoObject 
                                    AND CoTempletID=@CoTempletID 
                                    AND IsShowInAdd=1 
                                    AND TagObjectName NOT LIKE '%_Commodity_%' 
                                    AND TagObjectName <> 'TAG_SalesRegister_ProductAll'
                            ORDER BY [SortOrder] ASC";
                }
                else if ( this.ResourceType == CrmBizObjectType.Products || this.ResourceType == CrmBizObjectType.ClueDeal )
                {
                    // Products and ClueDeal share this query. It drops product-line tags and a
                    // longer list of columns, including Excutor, Receiver and both description
                    // columns.
                    sqlText = @"
                            DECLARE @FormID INT;
                            IF ISNULL(@FieldType,-1)<>-1
                                SELECT @FormID=ID FROM dbo.CRM_CustomHtml WHERE CoObject='System' AND CoTemplateID=@CoTempletID AND FieldType=@FieldType
                            ELSE
                                SET @FormID=-1;

                            SELECT ID,TagObjectValue,SortOrder,0 as IsDynamic
                            FROM [CRM_ConstDefineCusSetting]
                            WHERE [CoObject] = @CoObject 
                                    AND CoTempletID=@CoTempletID 
                                    AND IsShowInAdd=1 
                                    AND tagobjectName not like '%_Commodity_%' 
                                    AND CoTableField NOT IN('CreateDate','ModifyDate','Excutor','Receiver','CreatorName','CommodityDescription','Description') 
                            UNION ALL
                            SELECT ID,DisplayName AS TagObjectValue,SortOrder,1 as IsDynamic FROM dbo.CRM_CustomFieldConfig WHERE ConfigType=@FormID AND isShowInAdd=1 AND isDetail=0 AND isDel=0
                            ORDER BY [SortOrder] ASC";
                }
                else if ( this.ResourceType == CrmBizObjectType.WorksLeave )
                {
                    // WorksLeave excludes fields by exact tag names rather than by column names,
                    // so a new tag not in this list will appear.
                    sqlText = @"
                            DECLARE @FormID INT;
                            IF ISNULL(@FieldType,-1)<>-1
                                SELECT @FormID=ID FROM dbo.CRM_CustomHtml WHERE CoObject='System' AND CoTemplateID=@CoTempletID AND FieldType=@FieldType
                            ELSE
                                SET @FormID=-1;

                            SELECT ID,TagObjectValue,SortOrder,0 as IsDynamic
                            FROM [CRM_ConstDefineCusSetting]
                            WHERE [CoObject] = @CoObject 
                                AND CoTempletID=@CoTempletID And IsShowInAdd=1 and tagobjectName not in ('TAG_WorkLeave_Transfer_WorkAll','TAG_WorkLeave_Transfer_Work','TAG_WorkLeave_Took_Employee','TAG_WorkLeave_Complete_Time','TAG_WorkLeave_Note','TAG_WorkLeave_Excutor','TAG_WorkLeave_Receiver')  
                            UNION ALL
                            SELECT ID,DisplayName AS TagObjectValue,SortOrder,1 as IsDynamic FROM dbo.CRM_CustomFieldConfig WHERE ConfigType=@FormID AND isShowInAdd=1 AND isDetail=0 AND isDel=0

                            ORDER BY [SortOrder] ASC";
                }
                else if ( this.ResourceType == CrmBizObjectType.Sales )
                {
                    // Sales excludes its product-line and audit fields by an explicit tag list.
                    // Its custom form is found through the Order field type.
                    sqlText = @"
                        DECLARE @FormID INT;
                            IF ISNULL(@FieldType,-1)<>-1
                                SELECT @FormID=ID FROM dbo.CRM_CustomHtml WHERE CoObject='System' AND CoTemplateID=@CoTempletID AND FieldType=@FieldType
                            ELSE
                                SET @FormID=-1;

                        SELECT ID,TagObjectValue,SortOrder,0 as IsDynamic
                               FROM [CRM_ConstDefineCusSetting]
                               WHERE [CoObject] = @CoObject 
                                    AND CoTempletID=@CoTempletID And IsShowInAdd=1 and tagobjectName not in ('TAG_Ordering_Excutor','TAG_Ordering_Receiver','TAG_Ordering_ProductAll','TAG_Ordering_Creator','TAG_Ordering_CreateDate','TAG_Ordering_Commodity_SerialNumber','TAG_Ordering_Commodity_Name','TAG_Ordering_Commodity_Unit','TAG_Ordering_Commodity_Qty','TAG_Ordering_Commodity_yPrice','TAG_Ordering_Commodity_ySum','TAG_Ordering_Commodity_Discount','TAG_Ordering_Commodity_Price','TAG_Ordering_Commodity_Sum','TAG_Ordering_Commodity_Note')  
                        UNION ALL
                        SELECT ID,DisplayName AS TagObjectValue,SortOrder,1 as IsDynamic FROM dbo.CRM_CustomFieldConfig WHERE ConfigType=@FormID AND isShowInAdd=1 AND isDetail=0 AND isDel=0

                        ORDER BY [SortOrder] ASC";
                }
                else if ( this.ResourceType == CrmBizObjectType.ReturnGoods )
                {
                    // Mirrors the Sales query, with the tag names carrying the ReturnGoods prefix.
                    sqlText = @"
                        DECLARE @FormID INT;
                        IF ISNULL(@FieldType,-1)<>-1
                            SELECT @FormID=ID FROM dbo.CRM_CustomHtml WHERE CoObject='System' AND CoTemplateID=@CoTempletID AND FieldType=@FieldType
                        ELSE
                            SET @FormID=-1;

                        SELECT ID,TagObjectValue,SortOrder,0 as IsDynamic
                                   FROM [CRM_ConstDefineCusSetting]
                                   WHERE [CoObject] = @CoObject 
                                        AND CoTempletID=@CoTempletID And IsShowInAdd=1 and tagobjectName not in ('TAG_ReturnGoods_Excutor','TAG_ReturnGoods_Receiver','TAG_ReturnGoods_ProductAll','TAG_ReturnGoods_Creator','TAG_ReturnGoods_CreateDate','TAG_ReturnGoods_Commodity_SerialNumber','TAG_ReturnGoods_Commodity_Name','TAG_ReturnGoods_Commodity_Unit','TAG_ReturnGoods_Commodity_Qty','TAG_ReturnGoods_Commodity_yPrice','TAG_ReturnGoods_Commodity_ySum','TAG_ReturnGoods_Commodity_Discount','TAG_ReturnGoods_Commodity_Price','TAG_ReturnGoods_Commodity_Sum','TAG_ReturnGoods_Commodity_Note')  
                        UNION ALL
                        SELECT ID,DisplayName AS TagObjectValue,SortOrder,1 as IsDynamic FROM dbo.CRM_CustomFieldConfig WHERE ConfigType=@FormID AND isShowInAdd=1 AND isDetail=0 AND isDel=0

                        ORDER BY [SortOrder] ASC";
                }
                else if ( this.ResourceType == CrmBizObjectType.Clue )
                {
                    // Clue uses the same filter as the Products and ClueDeal branch, written on
                    // one line.
                    sqlText = @"
                        DECLARE @FormID INT;
                        IF ISNULL(@FieldType,-1)<>-1
                            SELECT @FormID=ID FROM dbo.CRM_CustomHtml WHERE CoObject='System' AND CoTemplateID=@CoTempletID AND FieldType=@FieldType
                        ELSE
                            SET @FormID=-1;

                        SELECT ID,TagObjectValue,SortOrder,0 as IsDynamic
                                   FROM [CRM_ConstDefineCusSetting]
                                   WHERE [CoObject] = @CoObject 
                                        AND CoTempletID=@CoTempletID And IsShowInAdd=1 and tagobjectName not like '%_Commodity_%' AND CoTableField NOT IN('CreateDate','ModifyDate','Excutor','Receiver','CreatorName','CommodityDescription','Description')  
                        UNION ALL
                        SELECT ID,DisplayName AS TagObjectValue,SortOrder,1 as IsDynamic FROM dbo.CRM_CustomFieldConfig WHERE ConfigType=@FormID AND isShowInAdd=1 AND isDetail=0 AND isDel=0

                        ORDER BY [SortOrder] ASC";
                }
                else
                {
                    // Any type not named above ends up here, for example Service or Chance. This
                    // branch has the widest column exclusion list.
                    sqlText = @"
                        DECLARE @FormID INT;
                        IF ISNULL(@FieldType,-1)<>-1
                            SELECT @FormID=ID FROM dbo.CRM_CustomHtml WHERE CoObject='System' AND CoTemplateID=@CoTempletID AND FieldType=@FieldType
                        ELSE
                            SET @FormID=-1;

                        SELECT ID,TagObjectValue,SortOrder,0 as IsDynamic
                        FROM [CRM_ConstDefineCusSetting]
                        WHERE [CoObject] = @CoObject 
                        AND CoTempletID=@CoTempletID And IsShowInAdd=1  AND CoTableField NOT IN('CreateDate','ModifyDate','Description','CommodityDescription','Commodity','Excutor','Receiver','CreatorName','ProductAll','AssistorName')  
                        UNION ALL
                        SELECT ID,DisplayName AS TagObjectValue,SortOrder,1 as IsDynamic FROM dbo.CRM_CustomFieldConfig WHERE ConfigType=@FormID AND isShowInAdd=1 AND isDetail=0 AND isDel=0

                        ORDER BY [SortOrder] ASC";
                }
                // The command is disposed after the read. All three parameters are added in every
                // case, including ReturnGoodsType, whose text ignores @FieldType.
                using ( DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(sqlText) )
                {
                    this.DbInstance.AddInParameter(dbCommand, "CoObject", DbType.String, this.ResourceType.ToString());
                    this.DbInstance.AddInParameter(dbCommand, "CoTempletID", DbType.Int32, this.TemplateId);
                    // FieldType is null for types outside the mapping below, and the SQL then
                    // treats @FieldType as -1.
                    this.DbInstance.AddInParameter(dbCommand, "FieldType", DbType.Int32, FieldType);

                    // The @FormID lookup only assigns a variable, so the combined union is the
                    // first and only result table.
                    return this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch ( CrmCustomException )
            {
                throw;
            }
            catch ( DbException ex )
            {
                // Database errors are logged with the data-access text and other errors with the
                // unknown-error text. Both end as a ProgramException.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch ( Exception ex )
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 更新排序设置
        /// </summary>
        /// <param name="orderSetting">排序设置</param>
        public void UpdateOrderSetting(string orderSetting)
        {
            try
            {
                // 512 is only the starting capacity; the builder grows for longer lists.
                StringBuilder sbXml = new StringBuilder(512);
                sbXml.Append("<Fields>");
                // For example, "12:1,30:2:true" becomes <Fields><Field ID="12" SortOrder="1"
                // IsDynamic="0"/><Field ID="30" SortOrder="2" IsDynamic="1"/></Fields>.
                string[] settings = orderSetting.Split(',');
                foreach ( string set in settings )
                {
                    // Each entry needs at least an ID and a SortOrder. An entry with no colon
                    // makes item[1] throw, and so does the single empty entry from an empty
                    // string. That error is logged as unknown and rethrown as a ProgramException.
                    string[] item = set.Split(':');
                    // The third part is optional, and only "true" in any letter case gives 1. So
                    // "5:2" and "5:2:false" both give IsDynamic 0.
                    sbXml.AppendFormat(@"<Field ID=""{0}"" SortOrder=""{1}"" IsDynamic=""{2}""/>", item[0], item[1], ( item.Length > 2 && item[2].ToLower() == "true" ) ? 1 : 0);
                }
                sbXml.Append("</Fields>");
                // The XML is passed as one string parameter, so the procedure receives every new
                // position in a single call.
                using ( DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("spCRM_SortColumn") )
                {
                    this.DbInstance.AddInParameter(dbCommand, "@ResourceType", DbType.String, this.ResourceType.ToString());
                    this.DbInstance.AddInParameter(dbCommand, "@TemplateId", DbType.Int32, this.TemplateId);
                    this.DbInstance.AddInParameter(dbCommand, "@OrderSetting", DbType.String, sbXml.ToString());
                    this.DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch ( CrmCustomException )
            {
                throw;
            }
            catch ( DbException ex )
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch ( Exception ex )
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        private FormFieldType? FieldType
        {
            get
            {
                switch (this.ResourceType)
                {
                    case CrmBizObjectType.Client:
                        return FormFieldType.Client;
                    case CrmBizObjectType.Service:
                        return FormFieldType.Service;
                    case CrmBizObjectType.Clue:
                        return FormFieldType.Clue;
                    case CrmBizObjectType.ClueDeal:
                        return FormFieldType.ClueDeal;
                    case CrmBizObjectType.Chance:
                        return FormFieldType.Chance;
                    case CrmBizObjectType.Sales:
                        return FormFieldType.Order;
                    case CrmBizObjectType.ReturnGoods:
                        return FormFieldType.ReturnGoods;
                    case CrmBizObjectType.WorksLeave:
                        return FormFieldType.WorkLeave;
                    case CrmBizObjectType.Competitors:
                        return FormFieldType.Competitors;
                    case CrmBizObjectType.ReturnGoodsType:
                        return FormFieldType.ReturnGoodsType;
                    default:
                        return null;
                }
            }
        }
    }
}
