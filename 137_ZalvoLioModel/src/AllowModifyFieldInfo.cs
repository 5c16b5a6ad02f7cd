/*
 * Maps one data row into a record that ties a field (ID, name and display name) to a scheme, a
 * task type, a form, a template and a business object type. Every integer column is read through
 * .Value, so a NULL in ID, SchemeID, TaskType, FormID or FieldID makes the constructor throw
 * InvalidOperationException.
 */
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    public class AllowModifyFieldInfo
    {
        public int ID { get; set; }

        public int SchemeID { get; set; }

        public TaskType TaskType { get; set; }

        public int FieldID { get; set; }

        public string FieldName { get; set; }

        public string DisplayName { get; set; }

        public int FormID { get; set; }

        public string TemplateID { get; set; }

        public CrmBizObjectType ObjectType { get; set; }

        public AllowModifyFieldInfo() { }

        public AllowModifyFieldInfo(DataRow row)
        {
            ISqlDbFieldReader db = DbFieldReaderFactory.CreateReader(row);
            ID = db.ReadInt("ID").Value;
            SchemeID = db.ReadInt("SchemeID").Value;
            TaskType = (TaskType)db.ReadInt("TaskType").Value;
            FormID = db.ReadInt("FormID").Value;
            FieldID = db.ReadInt("FieldID").Value;
            FieldName = db.ReadString("FieldName");
            DisplayName = db.ReadString("DisplayName");
            TemplateID = db.ReadString("TemplateID");
            // The object type is converted from the CoObject column's string by
            // CrmBizObjectTypeDBMap.FromDBString.
            ObjectType = CrmBizObjectTypeDBMap.FromDBString(db.ReadString("CoObject"));
        }
    }
}
