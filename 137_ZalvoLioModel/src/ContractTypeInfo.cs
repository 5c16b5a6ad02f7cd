/*
 * Holds a contract type's ID, name and sort order; a data row fills them, while the parameterless
 * constructor leaves them empty.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    [Serializable]
    public class ContractTypeInfo
    {
        public Int32? ID { get; set; }
        /// <summary>
        /// 合同类型名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 排序标识
        /// </summary>
        public Int32? SortOrder { get; set;}

        public ContractTypeInfo() { }

        public ContractTypeInfo(DataRow row)
        {
            // A null row leaves all three properties null, so callers must allow for a missing ID
            // and sort order.
            if (row != null)
            {
                var reader = DbFieldReaderFactory.CreateReader(row);
                this.ID = reader.ReadInt("ID");
                this.Name = reader.ReadString("Name");
                this.SortOrder = reader.ReadInt("SortOrder");
               
            }
        }

    }
}
