/*
 * Adds a nullable IsStyle flag to the workflow type, read from the same row after the base
 * constructor has run; a null row leaves it null.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
	public class RightSettingWorkFlowTypeInfo:WorkFlowType
	{
		public Boolean? IsStyle
		{ get; set; }

		/// <summary>
		/// 构造函数：使用数据行对象映射实体
		/// </summary>
		/// <param name="row"></param>
		public RightSettingWorkFlowTypeInfo(DataRow row) : base(row)
		{
			if(row!=null){
				ISqlDbFieldReader dr=DbFieldReaderFactory.CreateReader(row);
				IsStyle=dr.ReadBool("IsStyle");
			}
		}
	}
}
