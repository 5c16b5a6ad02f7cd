/*
 * Represents a message group with its creator and member list. It is built empty, or from a group
 * DataRow plus optional member rows, each of which becomes an OperatorInfo through that class's
 * row constructor.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 短消息的组实体（临时使用）
    /// </summary>
    [Serializable]
    public class CrmMessageGroupInfo
    {
        /// <summary>
        /// 组ID
        /// </summary>
        public int? ID { get; set; }
        /// <summary>
        /// 组名
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 创建人类型编码
        /// </summary>
        public string CreatorTypeID { get; set; }
        /// <summary>
        /// 创建人姓名
        /// </summary>
        public string CreatorName { get; set; }
        /// <summary>
        /// 组员列表
        /// </summary>
        public List<OperatorInfo> OperatorList { get; set; }
        /// <summary>
        /// 构造函数
        /// </summary>
        public CrmMessageGroupInfo()
        {
            // OperatorList starts as an empty list, so members can be added without a null check.
            OperatorList = new List<OperatorInfo>();
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dr">群组DataRow</param>
        /// <param name="employeeList">群组参与者列表DataRow</param>
        public CrmMessageGroupInfo(DataRow dr, DataRow[] employeeList = null)
        {
            ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);
            ID = reader.ReadInt("ID");
            Name = reader.ReadString("GroupName");
            CreatorTypeID = reader.ReadString("CreatorTyepID");
            CreatorName = reader.ReadString("CreatorName");
            // With no member rows (the default null) the list is empty rather than null; an empty
            // array also yields an empty list, and member order follows the array.
            if (employeeList != null)
            {
                List<OperatorInfo> list = new List<OperatorInfo>();
                foreach (DataRow operatorRow in employeeList)
                {
                    list.Add(new OperatorInfo(operatorRow));
                }
                OperatorList = list;
            }
            else
            {
                OperatorList = new List<OperatorInfo>();
            }
        }
    }
}
