/*
 * Holds one content template record loaded from a data row: its identifier, title, content length,
 * template type, an integer permission value and who created and last edited it, with when. The
 * DataRow constructor copies each column through a field reader made by DbFieldReaderFactory. The
 * parameterless constructor leaves every property null for other code to fill.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;


namespace ZalvoLio.Model
{
    [Serializable]
    public class ContentTemplateInfo
    {
        #region Constructor

        public ContentTemplateInfo()
        {
        }

        /// <summary>
        /// Builds the object from a query row; a null row leaves every property null, the same
        /// result as the parameterless constructor.
        /// </summary>
        public ContentTemplateInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);

                this.ID = reader.ReadInt("ID");
                // The title comes from the subject column and the length from contentLen, so these
                // column names differ from the property names; renaming either side breaks the
                // mapping.
                this.Name = reader.ReadString("subject");
                this.ContentLength = reader.ReadInt("contentLen");
                this.TemplateType = reader.ReadInt("templateType");
                // IsValidateRight is kept as a nullable integer, not turned into a bool, so the
                // stored number is kept exactly as read.
                this.IsValidateRight = reader.ReadInt("IsValidateRight");

                #region Audit

                this.CreatorTypeID = reader.ReadString("CreatorTypeID");
                this.CreatorName = reader.ReadString("CreatorName");
                this.CreateDate = reader.ReadDateTime("CreateDate");

                this.EditorTypeID = reader.ReadString("EditorTypeID");
                this.EditorName = reader.ReadString("EditorName");
                this.ModifyDate = reader.ReadDateTime("ModifyDate");

                #endregion
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// 合同编号
        /// </summary>
        public int? ID { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 合同长度
        /// </summary>
        public int? ContentLength { get; set; }

        /// <summary>
        /// 模板类型 0：标准模板  1：高级模板  
        /// </summary>
        public int? TemplateType { get; set; }

        /// <summary>
        /// 是否具备权限
        /// </summary>
        public int? IsValidateRight { get; set; }

        /// <summary>
        /// 创建日期
        /// </summary>
        public DateTime? CreateDate { get; set; }

        /// <summary>
        /// 创建人类型
        /// </summary>
        public string CreatorTypeID { get; set; }

        /// <summary>
        /// 创建人姓名
        /// </summary>
        public string CreatorName { get; set; }

        /// <summary>
        /// 最后修改日期
        /// </summary>
        public DateTime? ModifyDate { get; set; }

        /// <summary>
        /// 修改人类型
        /// </summary>
        public string EditorTypeID { get; set; }

        /// <summary>
        /// 修改人姓名
        /// </summary>
        public string EditorName { get; set; }

        #endregion
    }
}
