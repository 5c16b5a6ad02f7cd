/*
 * Builds assembly-qualified type names for the business-logic assembly by taking TempObj's
 * qualified name and putting the requested name in place of its type name.
 */
using System;
using ZalvoLio.Frame.Const;
using ZalvoLio.Mobile.Bll;

namespace ZalvoLio.Web.Service
{
    /// <summary>
    /// 服务辅助类
    /// </summary>
    public static class ServiceHelper
    {
        /// <summary>
        /// 获取服务程序集的名称，格式为：程序集限定名
        /// </summary>
        private static readonly string AssemblyQualifiedName;
        private static readonly string Name;
        
        static ServiceHelper()
        {
            // TempObj is read once, at type initialization, so its assembly and version
            // information can be reused.
            Type bllType = typeof(TempObj);
            AssemblyQualifiedName = bllType.AssemblyQualifiedName;
            // GetBllAqName replaces every occurrence of this text in the qualified name.
            Name = bllType.Name;
        }
        
        /// <summary>
        /// 获取业务逻辑程序集的名称，格式为：程序集限定名
        /// </summary>
        /// <returns>返回带版本信息的程序集限定名</returns>
        public static string GetBllAqName(string methodName)
        {
            //返回带版本的名称
            return AssemblyQualifiedName.Replace(Name, methodName);
        }
    }
}
