/*
 * Describes which main object is shown for a host object, keeping both object types as enum values
 * and as display names. The DataRow constructor parses each object type column with Enum.Parse and
 * looks up its display name in a static table built from CrmBizObjectType. Both columns must
 * therefore hold member names of that enum; Enum.Parse throws otherwise, and a name missing from
 * the table gives null before ToString.
 */
using System;
using System.Data;
using System.Collections;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Common.Util;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 配置客户对象显示的主字段
    /// </summary>
    public class CobjectConfigInfo
    {
        /// <summary>
        /// Keyed by CrmBizObjectType member names and shared by every instance; the static
        /// initializer fills it before the class is first used.
        /// </summary>
        private static Hashtable dict = EnumNameConvert.GetNamedEnumNameDict(typeof(CrmBizObjectType));
        /// <summary>
        /// Id
        /// </summary>
        public int? Id { get; set; }

        /// <summary>
        /// 主对象
        /// </summary>
        public CrmBizObjectType MainObject { get; set; }

        /// <summary>
        /// 宿主对象
        /// </summary>
        public CrmBizObjectType CobjectType { get; set; }

        /// <summary>
        /// 员工类型id
        /// </summary>
        public string EmployeeTypeId { get; set; }

        /// <summary>
        /// 主对象名称
        /// </summary>
        public string MainObjectName { get; set; }

        /// <summary>
        /// 宿主对象名称
        /// </summary>
        public string CobjectTypeName { get; set; }

        /// <summary>
        /// 是否在详细面板里显示宿主对象名
        /// </summary>
        public bool ShowInDetailsTab { get; set; }

        /// <summary>
        /// 是否启用
        /// </summary>
        public bool Enable { get; set; }

        /// <summary>
        /// 排序号
        /// </summary>
        public int SortOrder { get; set; }

        public CobjectConfigInfo()
        {
            
        }

        public CobjectConfigInfo(DataRow row)
        {
            if (row != null)
            {
                var reader = DbFieldReaderFactory.CreateReader(row);
                Id = reader.ReadInt("Id");
                string mainObject = reader.ReadString("MainObject");
                MainObjectName = dict[mainObject].ToString();
                MainObject = ((CrmBizObjectType)Enum.Parse(typeof(CrmBizObjectType), mainObject));
                string cobjectType = reader.ReadString("CobjectType");
                CobjectType = ((CrmBizObjectType)Enum.Parse(typeof(CrmBizObjectType), cobjectType));
                CobjectTypeName = dict[cobjectType].ToString();
                // Enable is cast straight from the nullable read, so a null Enable column throws,
                // while ShowInDetailsTab treats null as false.
                Enable = (bool) reader.ReadBool("Enable");
                ShowInDetailsTab = reader.ReadBool("ShowInDetailsTab") == true;
                // A null SortOrder falls back to 50.
                SortOrder = reader.ReadInt("SortOrder") ?? 50;
                // A DBNull or empty EmployeeTypeId leaves the property null; this direct indexer
                // also needs the column to exist in the row.
                if (!string.IsNullOrEmpty(row["EmployeeTypeId"].ToString()))
                {
                    EmployeeTypeId = reader.ReadString("EmployeeTypeId");
                }
            }
        }
    }
}
