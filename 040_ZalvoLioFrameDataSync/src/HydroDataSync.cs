using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;



using System.Data.OleDb;

using ZalvoLio.Frame.DataSync;

namespace ZalvoLio.Frame.DataSync
{
    /// <summary>
    /// Target products for syncing. Code that stores or compares these values as integers depends
    /// on their order.
    /// </summary>
    public enum DataSyncType
    {
        ECTV3,
        ECTA8,
        PUBHH,
        ECTHH,
        ECTCMSQ,
        ECTGM,
        ECTK3,
        ECTQP3S,
        U6

    }

    public interface IDataSync
    {
        /// <summary>
        /// Results are reported through ErrMsg and ErrCode. isSyncVip defaults to 0 when the caller
        /// omits it.
        /// </summary>
        void Synchronization(int Direction, string crmTypeid, string erpTypeid, string strObject, string Dep, out string ErrMsg, out int ErrCode, int isSyncVip = 0);
        /// <summary>
        /// ErrMsg carries the reason whenever this returns false.
        /// </summary>
        bool ProductVerIsOK(out string ErrMsg);
    }

}
