/*
 * Creates a T2 and fills it by reflection from the public instance properties of a T1, matched by
 * name.
 */
using System.Linq;
using System.Reflection;

namespace ZalvoLio.Common.Util
{
    /// <summary>
    /// 对象工具
    /// </summary>
    public static class ObjectUtil
    {
        /// <summary>
        /// 把源对象的同名属性值复制到一个新的目标类型对象（目标属性可写且类型可接收源值时才复制）
        /// </summary>
        public static T2 CopySameObjectProperty2Other<T1, T2>(T1 source) where T2 : new()
        {
            // A null source gives default(T2), which is null for a class target.
            if (source == null)
                return default(T2);
            T2 target = new T2();
            PropertyInfo[] targetProps = typeof(T2).GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (PropertyInfo sp in typeof(T1).GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // Write-only and indexed properties are skipped, since they have no single value
                // to read.
                if (!sp.CanRead || sp.GetIndexParameters().Length > 0)
                    continue;
                // Names match case-sensitively. A string property can fill an object property, but
                // int cannot fill long, because IsAssignableFrom allows no numeric widening.
                PropertyInfo tp = targetProps.FirstOrDefault(p => p.Name == sp.Name && p.CanWrite
                    && p.GetIndexParameters().Length == 0 && p.PropertyType.IsAssignableFrom(sp.PropertyType));
                if (tp != null)
                    tp.SetValue(target, sp.GetValue(source, null), null);
            }
            return target;
        }
    }
}
