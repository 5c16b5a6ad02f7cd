/*
 * Turns a batch customer import into objects, using one DataRow of shared settings and one row per
 * customer. The outer constructor reads the shared settings from the base row, applying a default
 * for each missing or DBNull cell. It then builds one item per customer row. Each item constructor
 * reads the customer fields and up to two contacts from its own row. Both classes test cells
 * through a private HasCell, so an absent column and a DBNull cell are handled the same way.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 客户批量导入帮助类
    /// </summary>
    [Serializable]
    public class InterunitBacthInputInfo
    {
        /// <summary>
        /// 风格节点
        /// </summary>
        public string StyleTypeId { get; set; }
        /// <summary>
        /// 部门类型ID（这个是所属部门）
        /// </summary>
        public string DepartmentTypeId { get; set; }
        /// <summary>
        /// 建立人节点类型ID
        /// </summary>
        public string CreatorTypeID { get; set; }
        /// <summary>
        /// 客户分类1
        /// </summary>
        public string Classification1 { get; set; }
        /// <summary>
        /// 客户分类2
        /// </summary>
        public string Classification2 { get; set; }
        /// <summary>
        /// 客户分类3
        /// </summary>
        public string Classification3 { get; set; }
        /// <summary>
        /// 客户分类4
        /// </summary>
        public string Classification4 { get; set; }
        /// <summary>
        /// 默认是否自动建立客户编号
        /// </summary>
        public bool IsAutoBuildSerialNumber { get; set; }
        /// <summary>
        /// 关联信息标题
        /// </summary>
        public string CoObjectSubject { get; set; }
        /// <summary>
        /// 关联信息内容
        /// </summary>
        public string CoObjectContent { get; set; }
        /// <summary>
        /// 关联信息内容长度
        /// </summary>
        public int CoObjectContentLength { get; set; }
        /// <summary>
        /// 关联信息模板ID
        /// </summary>
        public int TemplateId { get; set; }
        /// <summary>
        /// 批量添加的客户
        /// </summary>
        public List<InterunitBacthInputItemInfo> Items { get; set; }

        /// <summary>
        /// Leaves Items null; only the DataRow constructor creates the list.
        /// </summary>
        public InterunitBacthInputInfo() {}

        /// <summary>
        /// baseRow must not be null, because every HasCell call reads baseRow.Table. interunitRows
        /// may be null.
        /// </summary>
        public InterunitBacthInputInfo(DataRow baseRow, DataRowCollection interunitRows)
        {
            // Missing or DBNull falls back to "00001". A present but empty cell is kept as empty
            // text, because HasCell tests only the column and DBNull.
            StyleTypeId = HasCell(baseRow, "StyleTypeID") ? baseRow["StyleTypeID"].ToString() : "00001";//默认风格节点00001即客户
            DepartmentTypeId = HasCell(baseRow, "DepartmentTypeId") ? baseRow["DepartmentTypeId"].ToString() : string.Empty;
            // DepartmentTypeId is tried first and DeptTypeID second. A blank DepartmentTypeId next
            // to a DeptTypeID of "0002" yields "0002", and when both are missing the result is an
            // empty string.
            if (string.IsNullOrWhiteSpace(DepartmentTypeId))
            {
                DepartmentTypeId = HasCell(baseRow, "DeptTypeID") ? baseRow["DeptTypeID"].ToString() : string.Empty;
            }
            Classification1 = HasCell(baseRow, "Classification1") ? baseRow["Classification1"].ToString() : string.Empty;
            Classification2 = HasCell(baseRow, "Classification2") ? baseRow["Classification2"].ToString() : string.Empty;
            Classification3 = HasCell(baseRow, "Classification3") ? baseRow["Classification3"].ToString() : string.Empty;
            Classification4 = HasCell(baseRow, "Classification4") ? baseRow["Classification4"].ToString() : string.Empty;
            // Convert.ToBoolean turns a numeric cell into true when it is non-zero, and accepts
            // the text "True" or "False" in any case. Any other text, such as "1", throws
            // FormatException.
            IsAutoBuildSerialNumber = HasCell(baseRow, "IsAutoNum") ? Convert.ToBoolean(baseRow["IsAutoNum"]) : false;//默认不自动编号
            CoObjectSubject = HasCell(baseRow, "CoObjSubject") ? baseRow["CoObjSubject"].ToString() : string.Empty;
            CoObjectContent = HasCell(baseRow, "CoObjTxt") ? baseRow["CoObjTxt"].ToString() : string.Empty;
            // A missing or DBNull cell gives 0. A non-numeric cell makes Convert.ToInt32 throw.
            CoObjectContentLength = HasCell(baseRow, "CoObjTxtLen") ? Convert.ToInt32(baseRow["CoObjTxtLen"]) : 0;
            // A present value must convert to Int32, otherwise Convert.ToInt32 throws.
            TemplateId = HasCell(baseRow, "TemplateId") ? Convert.ToInt32(baseRow["TemplateId"]) : 1;//默认模版1

            // This constructor always creates Items, so the result is an empty list rather than
            // null when interunitRows is null or has no rows.
            Items = new List<InterunitBacthInputItemInfo>();
            if (interunitRows != null)
            {
                foreach (DataRow row in interunitRows)
                {
                    // Each row becomes one item, in row order.
                    Items.Add(new InterunitBacthInputItemInfo(row));
                }
            }
        }

        /// <summary>
        /// True only when the table has the column and the cell is not DBNull. A cell holding empty
        /// text still counts as present.
        /// </summary>
        private bool HasCell(DataRow row, string name)
        {
            return row.Table.Columns.Contains(name) && row[name] != DBNull.Value;
        }
    }

    /// <summary>
    /// 客户批量导入帮助类
    /// </summary>
    [Serializable]
    public class InterunitBacthInputItemInfo
    {
        /// <summary>
        /// 客户编号
        /// </summary>
        public string SerialNumber { get; set; }
        /// <summary>
        /// 客户名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 公司电话
        /// </summary>
        public string Telephone { get; set; }
        /// <summary>
        /// 公司邮箱
        /// </summary>
        public string Email { get; set; }
        /// <summary>
        /// 网址
        /// </summary>
        public string Main { get; set; }
        /// <summary>
        /// 地址
        /// </summary>
        public string FullAddress { get; set; }
        /// <summary>
        /// 联系人1
        /// </summary>
        public InterunitBacthInputLinkManInfo LinkMan1 { get; set;}
        /// <summary>
        /// 联系人2
        /// </summary>
        public InterunitBacthInputLinkManInfo LinkMan2 { get;set; }

        /// <summary>
        /// Leaves every property null, including both contacts.
        /// </summary>
        public InterunitBacthInputItemInfo() {}

        /// <summary>
        /// A null row leaves every property null. Otherwise each column is copied only when
        /// present, so absent columns also leave their property null rather than empty.
        /// </summary>
        public InterunitBacthInputItemInfo(DataRow row)
        {
            if (row != null)
            {
                if (HasCell(row, "SerialNumber"))
                {
                    SerialNumber = row["SerialNumber"].ToString();
                }
                if (HasCell(row, "Name"))
                {
                    Name = row["Name"].ToString();
                }
                if (HasCell(row, "Tel"))
                {
                    Telephone = row["Tel"].ToString();
                }
                if (HasCell(row, "Email"))
                {
                    Email = row["Email"].ToString();
                }
                if (HasCell(row, "Main"))
                {
                    Main = row["Main"].ToString();
                }
                if (HasCell(row, "FullAddress"))
                {
                    FullAddress = row["FullAddress"].ToString();
                }
                
                //1联系人
                if (HasCell(row, "LinkName") && !string.IsNullOrWhiteSpace(row["LinkName"].ToString()))
                {
                    // A contact is created only when LinkName is present and not blank; otherwise
                    // LinkMan1 stays null even if other Link columns hold values. Sex is Male when
                    // LinkSex is missing or reads "male" in any case, and FeMale for any other
                    // text, including an empty cell. The other contact fields default to empty
                    // strings.
                    LinkMan1 = new InterunitBacthInputLinkManInfo
                                   {
                                       Sex = HasCell(row, "LinkSex") ? row["LinkSex"].ToString().ToLower() == "male" ? SexType.Male : SexType.FeMale : SexType.Male,
                                       PersonEMail = HasCell(row, "LinkMailAddress") ? row["LinkMailAddress"].ToString() : string.Empty,
                                       OfficePhone = HasCell(row, "LinkOfficePhone") ? row["LinkOfficePhone"].ToString() : string.Empty,
                                       Mobilephone = HasCell(row, "LinkMobilePhone") ? row["LinkMobilePhone"].ToString() : string.Empty,
                                       Job = HasCell(row, "LinkJob") ? row["LinkJob"].ToString() : string.Empty,
                                       Name = row["LinkName"].ToString(),
                                   };
                }
                //2联系人
                if (HasCell(row, "LinkName2") && !string.IsNullOrWhiteSpace(row["LinkName2"].ToString()))
                {
                    // Same rules as the first contact, applied to the columns ending in 2.
                    LinkMan2 = new InterunitBacthInputLinkManInfo
                    {
                        Sex = HasCell(row, "LinkSex2") ? row["LinkSex2"].ToString().ToLower() == "male" ? SexType.Male : SexType.FeMale : SexType.Male,
                        PersonEMail = HasCell(row, "LinkMailAddress2") ? row["LinkMailAddress2"].ToString() : string.Empty,
                        OfficePhone = HasCell(row, "LinkOfficePhone2") ? row["LinkOfficePhone2"].ToString() : string.Empty,
                        Mobilephone = HasCell(row, "LinkMobilePhone2") ? row["LinkMobilePhone2"].ToString() : string.Empty,
                        Job = HasCell(row, "LinkJob2") ? row["LinkJob2"].ToString() : string.Empty,
                        Name = row["LinkName2"].ToString(),
                    };
                }
            }
        }

        /// <summary>
        /// Same test as in the batch class: the column exists and the cell is not DBNull.
        /// </summary>
        private bool HasCell(DataRow row, string name)
        {
            return row.Table.Columns.Contains(name) && row[name] != DBNull.Value;
        }
    }

}
