/*
 * Defines the sync types, with alias names mapped onto shared values, and the interface a sync
 * implementation exposes.
 */
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;



using System.Data.OleDb;

using ZalvoLio.Frame.DataSync;

namespace ZalvoLio.Frame.DataSync
{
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
        U6,
        // names the schedule service (135) and the data-sync job (087) parse from the task's SyncType
        ECT2V3 = ECTV3,
        ECT2A8 = ECTA8,
        ECT2HH = ECTHH,
        ECT2QP3S = ECTQP3S,
        ECTU6 = U6,
        V3 = ECTV3,
        A8 = ECTA8,
        HH = ECTHH,
        GM = ECTGM,
        K3 = ECTK3,
        QP = ECTQP3S,
        RENMETRA = 9

    }

    public interface IDataSync
    {
        /// <summary>
        /// Failure is reported through ErrMsg and ErrCode; isSyncVip defaults to 0.
        /// </summary>
        void Synchronization(int Direction, string crmTypeid, string erpTypeid, string strObject, string Dep, out string ErrMsg, out int ErrCode, int isSyncVip = 0);
        bool ProductVerIsOK(out string ErrMsg);
    }

}
