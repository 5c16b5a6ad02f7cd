/*
 * Reads imported spreadsheet rows through field mappings: a mapping list becomes a Hashtable keyed
 * by target object name, which is then used to find the Excel column for a field and read its
 * trimmed text from a DataRow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using ZalvoLio.Model;
using ZalvoLio.Common;
using System.Data;
using ZalvoLio.Common.Exception;
using DataExport;

namespace ZalvoLio.PubBusiness.CommonBusiness
{
    public static class DataImportManagerDALHelper
    {

        #region 公共函数

        /// <summary>
        /// 用来把映射信息的数组转换为方便查找的Hashtable
        /// </summary>
        public static Hashtable ConvertDataMapInfoToDict<T>(List<T> lst) where T : DataMapInfo
        {
            Hashtable mapDict = new Hashtable();
            if (lst != null && lst.Count > 0)
            {
                foreach (DataMapInfo tmpItem in lst)
                {
                    // When names repeat, only the first mapping is kept and later ones are
                    // skipped; a null or empty list yields an empty table.
                    if (!mapDict.ContainsKey(tmpItem.TagObjectName))
                    {
                        mapDict.Add(tmpItem.TagObjectName, tmpItem);
                    }
                }
            }
            return mapDict;
        }

        /// <summary>
        /// 从字典类型中读取指定的数据值
        /// </summary>
        public static string ReadStringFromDataRow(Hashtable map, string key, DataRow dr)
        {
            if (string.IsNullOrWhiteSpace(key) || map == null || dr == null)
            {
                return string.Empty;
            }

            // An unmapped key is treated as a configuration error and throws, while a blank column
            // name or a column missing from the row only yields an empty string.
            if (map.ContainsKey(key) == false)
            {
                throw new BusinessException("没有找到字段“" + key + "”的映射设置，无法读取映射信息，请检查映射配置是否正确。", null, -1);
            }
            //获取对应的excel的列名
            string excelCol = ((DataMapInfo)map[key]).ExcelCol;
            if (string.IsNullOrWhiteSpace(excelCol))
            {
                return string.Empty;
            }

            if (dr.Table.Columns.Contains(excelCol) == false)
            {
                return string.Empty;
            }
            // A DBNull cell converts to an empty string, so it also ends up returning empty.
            string retStr = dr[excelCol].ToString();
            if (string.IsNullOrWhiteSpace(retStr))
            {
                return string.Empty;
            }
            else
            {
                return retStr.Trim();
            }
        }

        public static bool ObjectIsEmpty(object o)
        {
            if (o == null)
            {
                return true;
            }
            else
            {
                // Whitespace-only text such as "  ", or DBNull, counts as empty.
                return string.IsNullOrWhiteSpace(o.ToString());
            }
        }
        #endregion
    }
}
