using System;
using System.Web;

namespace ZalvoLio.Frame.SMSService
{
     /// <summary>
     /// HTTP methods a caller can pick from.
     /// </summary>
     public enum HttpVerb
    {
        GET,
        POST,
        HEAD,
    }



    /// <summary>
    /// Action to take when a file already exists
    /// </summary>
    public enum FileExistsAction
    {
        /// <summary>
        /// Indicates the file should be overwritten by the new file.
        /// </summary>
        Overwrite,
        /// <summary>
        /// Indicates the file should be appended to the existing file.
        /// </summary>
        Append,
        /// <summary>
        /// Indicates the file should not be overwritten by the new file.
        /// </summary>
        Cancel
    }
}
