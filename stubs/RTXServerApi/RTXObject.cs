// Stand-in for the RTX server SDK type library RTXServerApi (Tencent RTX, a COM server installed with
// the RTX server), which no registry serves; written from the project's callers: only the members
// they call. No RTX SDK service runs here: the settings and the command's properties are kept, and
// Call2, which would send the command to the service, throws COMException, as the real object does
// when it cannot reach its service.
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace RTXServerApi
{
    public enum enumCommand_
    {
        PRO_SYNC_TO_RTX,
        PRO_EXT_NOTIFY,
    }

    /// <summary>
    /// A command's named properties.
    /// </summary>
    public class RTXCollection
    {
        private readonly Dictionary<string, object> mItems = new Dictionary<string, object>();

        public void Add(string bstrName, object vValue)
        {
            mItems[bstrName] = vValue;
        }

        public void Remove(string bstrName)
        {
            mItems.Remove(bstrName);
        }
    }

    public class RTXObject
    {
        public string ServerIP { get; set; }

        public int ServerPort { get; set; }

        /// <summary>
        /// The name of the application the next command goes to.
        /// </summary>
        public string Name { get; set; }

        public object Call2(enumCommand_ lCmdID, RTXCollection pCollection)
        {
            throw new COMException("RTX SDK service is not available (RTXServerApi stand-in).");
        }
    }
}
