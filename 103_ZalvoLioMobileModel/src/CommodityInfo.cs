using ZalvoLio.Mobile.Model.Domain;
using System;
using System.Runtime.Serialization;
using ZalvoLio.Mobile.Model;

namespace ZalvoLio.Mobile.Model
{
    /// <summary>
    /// 商品信息类
    /// <para>用于显示所有商品的信息。</para>
    /// </summary>
    public class CommodityInfo : AnnexBase
    {
        // 商品标识
        [DataMember()]
        [Field("Id", DataType.String, true, true, true)]
        public string Id { get; set; }
        // 所属栏目编号
        [DataMember()]
        [Field("TypeId", DataType.String, false, false)]
        public string TypeId { get; set; }
        // 编码
        [DataMember()]
        [Field("SerialNumber", DataType.String, false, false)]
        public string SerialNumber { get; set; }
        // 名称
        [DataMember()]
        [Field("Name", DataType.String, false, false)]
        public string Name { get; set; }
        // 型号
        [DataMember()]
        [Field("Style", DataType.String, false, false)]
        public string Style { get; set; }
        // 型号
        [DataMember()]
        [Field("StyleName", DataType.String, false, false)]
        public string StyleName { get; set; }
        // 产地
        [DataMember()]
        [Field("Department", DataType.String, false, false)]
        public string Department { get; set; }
        // 产地
        [DataMember()]
        [Field("DepartmentName", DataType.String, false, false)]
        public string DepartmentName { get; set; }
        // 创建人类型
        [DataMember()]
        [Field("CreatorTypeID", DataType.String, false, false)]
        public string CreatorTypeID { get; set; }
        // 创建人姓名
        [DataMember()]
        [Field("CreatorName", DataType.String, false, false)]
        public string CreatorName { get; set; }
        // 创建日期
        [DataMember()]
        [Field("CreateDate", DataType.DateTime, false, false)]
        public string CreateDate { get; set; }
        // 修改人类型
        [DataMember()]
        [Field("EditorTypeID", DataType.String, false, false)]
        public string EditorTypeID { get; set; }
        // 修改人姓名
        [DataMember()]
        [Field("EditorName", DataType.String, false, false)]
        public string EditorName { get; set; }
        // 修改日期
        [DataMember()]
        [Field("ModifyDate", DataType.DateTime, false, false)]
        public string ModifyDate { get; set; }
        // 包装单位
        [DataMember()]
        [Field("Unit", DataType.String, false, false)]
        public string Unit { get; set; }
        // 零售价格
        [DataMember()]
        [Field("Price", DataType.Decimal, false, false)]
        public decimal? Price { get; set; }
        // 描述
        [DataMember()]
        [Field("Description", DataType.String, false, false)]
        public string Description { get; set; }
        // 一级分类编号
        [DataMember()]
        [Field("Classification1", DataType.Int32, false, false)]
        public int? Classification1 { get; set; }
        // 二级分类编号
        [DataMember()]
        [Field("Classification2", DataType.Int32, false, false)]
        public int? Classification2 { get; set; }
        // 三级分类编号
        [DataMember()]
        [Field("Classification3", DataType.Int32, false, false)]
        public int? Classification3 { get; set; }
        // 一级分类名称
        [DataMember()]
        [Field("Classification1Name", DataType.String, false, false)]
        public string Classification1Name { get; set; }
        // 二级分类名称
        [DataMember()]
        [Field("Classification2Name", DataType.String, false, false)]
        public string Classification2Name { get; set; }
        // 三级分类名称
        [DataMember()]
        [Field("Classification3Name", DataType.String, false, false)]
        public string Classification3Name { get; set; }
        // 自定义字段1 
        [DataMember()]
        [Field("Field1", DataType.String, false, false)]
        public String Field1 { get; set; }
        // 自定义字段2 
        [DataMember()]
        [Field("Field2", DataType.String, false, false)]
        public String Field2 { get; set; }
        // 自定义字段3 
        [DataMember()]
        [Field("Field3", DataType.String, false, false)]
        public String Field3 { get; set; }
        // 自定义字段4 
        [DataMember()]
        [Field("Field4", DataType.String, false, false)]
        public String Field4 { get; set; }
        // 自定义字段5 
        [DataMember()]
        [Field("Field5", DataType.String, false, false)]
        public String Field5 { get; set; }
        // 自定义字段6 
        [DataMember()]
        [Field("Field6", DataType.String, false, false)]
        public String Field6 { get; set; }
        // 自定义字段7 
        [DataMember()]
        [Field("Field7", DataType.String, false, false)]
        public String Field7 { get; set; }
        // 自定义字段8 
        [DataMember()]
        [Field("Field8", DataType.String, false, false)]
        public String Field8 { get; set; }
        // 自定义字段9 
        [DataMember()]
        [Field("Field9", DataType.String, false, false)]
        public String Field9 { get; set; }
        // 自定义字段10 
        [DataMember()]
        [Field("Field10", DataType.String, false, false)]
        public String Field10 { get; set; }
        // 自定义字段11
        [DataMember()]
        [Field("Field11", DataType.String, false, false)]
        public String Field11 { get; set; }
        // 自定义字段12
        [DataMember()]
        [Field("Field12", DataType.String, false, false)]
        public String Field12 { get; set; }
        // 自定义字段13
        [DataMember()]
        [Field("Field13", DataType.String, false, false)]
        public String Field13 { get; set; }
        // 自定义字段14
        [DataMember()]
        [Field("Field14", DataType.String, false, false)]
        public String Field14 { get; set; }
        // 自定义字段15
        [DataMember()]
        [Field("Field15", DataType.String, false, false)]
        public String Field15 { get; set; }

        // 成本价格
        [DataMember()]
        [Field("CostsPrice", DataType.Decimal, false, false)]
        public decimal? CostsPrice { get; set; }

        // 更新时间,为同步增加的字段
        [DataMember()]
        [Field("UpdateTime", DataType.DateTime, false, false)]
        public string UpdateTime { get; set; }
        
    }
}
