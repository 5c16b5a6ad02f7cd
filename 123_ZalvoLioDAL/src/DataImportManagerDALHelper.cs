/*
 * Reads spreadsheet rows through a field mapping. ConvertDataMapInfoToDict builds a Hashtable
 * keyed by TagObjectName, and ReadStringFromDataRow looks a field up in that table to find which
 * ExcelCol to read from a DataRow. ObjectIsEmpty treats null or blank text as empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using DataExport;

namespace ZalvoLio.DAL
{
    public static class DataImportManagerDALHelper
    {
        public static Hashtable ConvertDataMapInfoToDict<T>(List<T> lst) where T : DataMapInfo
        {
            Hashtable ht = new Hashtable();

            // A null or empty list yields an empty table rather than null.
            if (lst != null && lst.Count > 0)
            {
                foreach (var item in lst)
                {
                    // When names repeat, the first entry is kept and later ones are skipped.
                    if (!ht.ContainsKey(item.TagObjectName))
                    {
                        ht.Add(item.TagObjectName, item);
                    }
                }
            }

            return ht;
        }

        public static string ReadStringFromDataRow(Hashtable map, string key, DataRow dr)
        {
            if (string.IsNullOrWhiteSpace(key) || map == null || dr == null)
            {
                return string.Empty;
            }

            // An unmapped key means the mapping is wrong, so it throws, while the other
            // missing-input cases return an empty string.
            if (!map.ContainsKey(key))
            {
                throw new BusinessException("没有找到字段“" + key + "”的映射设置，无法读取映射信息，请检查映射配置是否正确。", null, -1);
            }

            DataMapInfo info = (DataMapInfo)map[key];

            string colName = info.ExcelCol;

            if (string.IsNullOrWhiteSpace(colName))
            {
                return string.Empty;
            }

            // An absent column counts as no value and does not raise an error.
            if (!dr.Table.Columns.Contains(colName))
            {
                return string.Empty;
            }
            var obj = dr[colName];

            string value = obj.ToString();

            // A DBNull cell becomes empty here, and other text is trimmed, so "  abc " returns
            // "abc".
            if (string.IsNullOrWhiteSpace(value))
            {
                return string.Empty;
            }

            return value.Trim();
        }

        public static bool ObjectIsEmpty(object o)
        {
            if (o == null)
            {
                return true;
            }

            // 必须对o先ToString（），否则无法判断字符串是否是空的
            return string.IsNullOrWhiteSpace(o.ToString());
        }
    }
}
