/*
 * Marks a class with a service name string, fixed in the constructor and readable through a
 * get-only property.
 */
using System;

namespace ZalvoLio.Frame.PlugServiceNameAttribute
{
    /// <summary>
    /// Allowed once per class, and subclasses don't inherit it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public class PlugServiceNameAttribute : Attribute
    {
        private string m_ServiceName;
        public PlugServiceNameAttribute(string ServiceName)
        {
            // Stored as given, with no null or empty check.
            this.m_ServiceName = ServiceName;
        }

        public string ServiceName
        {
            get
            {
                return this.m_ServiceName;
            }
        }
    }
}
