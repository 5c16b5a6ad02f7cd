/*
 * Holds one knowledge-column setting of a service template, read from a DataRow, plus an ordered
 * list of linked fields that the row itself does not supply.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Common.Model;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 服务知识设置：某服务模板的知识栏目（CRM_ServiceKnowledgeColumn）及其关联字段（CRM_ServiceKnowledgeField）
    /// </summary>
    [Serializable]
    public class ServiceKownledgeSet
    {
        public ServiceKownledgeSet()
        {
            // Fields starts as an empty list so callers can add linked fields without a null
            // check; the row constructor chains here through this(), so row-built objects get the
            // list too.
            this.Fields = new List<ListItem>();
        }

        public ServiceKownledgeSet(DataRow dr)
            : this()
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

                // ID and TemplateID are plain ints, so a null from ReadInt becomes 0 here.
                this.ID = reader.ReadInt("ID") ?? 0;
                this.TemplateID = reader.ReadInt("TemplateID") ?? 0;
                this.TemplateName = reader.ReadString("templateName");
                this.ColumnTypeID = reader.ReadString("ColumnTypeID");
                this.ColumnName = reader.ReadString("columnName");
            }
        }

        public int ID { get; set; }

        /// <summary>服务模板</summary>
        public int TemplateID { get; set; }

        public string TemplateName { get; set; }

        /// <summary>知识栏目</summary>
        public string ColumnTypeID { get; set; }

        public string ColumnName { get; set; }

        /// <summary>关联字段（按顺序）</summary>
        public List<ListItem> Fields { get; set; }
    }
}
