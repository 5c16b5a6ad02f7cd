/*
 * Describes which ERP product a plugin targets and its version strings.
 */
using System.Collections.Generic;
using ZalvoLio.Model;

namespace ZalvoLio.ERP.Plugin
{
    public interface IErpPlugin
    {
        GraspProductType ErpProduct { get; set; }

        List<string> ErpProductVer { get; set; }
    }
}
