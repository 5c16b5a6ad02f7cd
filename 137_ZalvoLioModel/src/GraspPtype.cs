/*
 * Holds one product row: id, short and full names, user code, specification and type, all as
 * strings. The DataRow constructor copies each property from the column of the same name through a
 * reader built by DbFieldReaderFactory. With a null row every property stays null, the same result
 * as the parameterless constructor.
 */
using System;
using ZalvoLio.Common.DataReader;
using System.Data;

namespace ZalvoLio.Model
{
    public class GraspPtype
    {
        /// <summary>
        /// 商品编码
        /// </summary>
        public string PTypeId { get; set; }

        /// <summary>
        /// 商品名称
        /// </summary>
        public string PName { get; set; }

        /// <summary>
        /// 商品全称
        /// </summary>
        public string PFullName { get; set; }

        /// <summary>
        /// 商品编码
        /// </summary>
        public string PUserCode { get; set; }


        /// <summary>
        /// 商品规格
        /// </summary>
        public string Standard { get; set; }

        /// <summary>
        /// 商品类型
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public GraspPtype()
        {

        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="row"></param>
        public GraspPtype(DataRow row)
        {
            if (row != null)
            {
                // The assignments run in a different order from the declarations; only the column
                // names decide which value lands where.
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.PTypeId = reader.ReadString("PTypeId");
                this.PFullName = reader.ReadString("PFullName");
                this.PName = reader.ReadString("PName");
                this.PUserCode = reader.ReadString("PUserCode");
                this.Standard = reader.ReadString("Standard");
                this.Type = reader.ReadString("Type");
            }
        }
    }
}
