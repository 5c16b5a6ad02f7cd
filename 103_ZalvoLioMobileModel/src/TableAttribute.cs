/*
 * Records a class's table name; AttributeUsage allows at most one per class and none on
 * properties.
 */
using System;

namespace ZalvoLio.Mobile.Model
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class TableAttribute : Attribute
    {
        public string Name { get; set; }

        public TableAttribute(string name)
        {
            this.Name = name;
        }
    }
}
