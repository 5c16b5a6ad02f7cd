/*
 * Holds drop-down items as name/value pairs; NameValueCollection is a plain List of them, so items
 * keep the order they were added in and duplicates are allowed.
 */
using System.Collections.Generic;

namespace DataExport
{
    /// <summary>
    /// 下拉框的一项：显示的名称和对应的值（DisplayMember = "Name"，ValueMember = "Value"）。
    /// </summary>
    public class NameValue
    {
        public NameValue(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }

        public string Value { get; set; }
    }

    /// <summary>
    /// 下拉框的数据源：按加入的顺序排列的名称/值。
    /// </summary>
    public class NameValueCollection : List<NameValue>
    {
    }
}
