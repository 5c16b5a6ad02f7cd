/*
 * Defines a route record (URL pattern, defaults, constraints, namespaces) and an interface whose
 * implementers return a list of these records.
 */
using System.Collections.Generic;
namespace ZalvoLio.Frame.Business
{
    /// <summary>
    ///页面指向结构
    /// </summary>
    public class ReImpRouteInfo
    {
        public string Url { get; set; }
        /// <summary>
        /// Typed as object, so this code accepts any value here and checks none of it.
        /// </summary>
        public object Default { get; set; }
        public object Constraints { get; set; }
        public string[] Namespaces { get; set; }
    }
    public interface IBusinessReImp
    {
        /// <summary>
        /// 获得页面重新指向信息
        /// </summary>
        List<ReImpRouteInfo> GetReWriteRouteInfo();
    }
}
