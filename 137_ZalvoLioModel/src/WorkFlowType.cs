/*
 * Builds a workflow type record from a DataRow by reading six named columns through a field
 * reader. This is the class's only constructor, so an instance cannot be created without a row.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 工作流类型实体
    /// </summary>
    [Serializable]
    public class WorkFlowType
    {
        public WorkFlowType(DataRow row)
        {
            // A reader is created for each row, and every column is read by its exact name.
            // Renaming a database column therefore means changing the matching string here.
            ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
            ID = reader.ReadInt("ID");
            Name = reader.ReadString("Name");
            TypeID = reader.ReadString("TypeID");
            ParentTypeID = reader.ReadString("ParentTypeID");
            SonNumber = reader.ReadInt("SonNumber");
            SonCounter = reader.ReadInt("SonCounter");
        }


        public int? ID { get; set; }

        public string Name { get; set; }

        public string TypeID { get; set; }

        public string ParentTypeID { get; set; }

        public int? SonNumber { get; set; }

        public int? SonCounter { get; set; }

        /// <summary>
        /// 流程类别参数 @FlowType 中表示工作流的值
        /// </summary>
        public const int WF = 1;
    }
}
