/*
 * Reads and writes per-key serial counters. NextSeed gets the next counter value from a stored
 * procedure, and UpdateSn overwrites the stored counter for a key.
 */
using System;
using ZalvoLio.Frame.CodeRule;
using ZalvoLio.Common;

namespace ZalvoLio.CodeRule
{
    /// <summary>
    /// 数据库种子存储类
    /// 注：种子保存在“CRM_BillSN”表中，由存储过程spCRM_GetBillSN取得下一个种子值
    /// </summary>
    public class DBSeedStore : CrmDalBase, ISeedStore
    {
        /// <summary>
        /// 获取下一个种子值
        /// </summary>
        /// <returns></returns>
        public int NextSeed(string seedKey)
        {
            using (System.Data.Common.DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_GetBillSN"))
            {
                DbInstance.AddInParameter(cmd, "SNKey", System.Data.DbType.String, seedKey);
                // SN is an output parameter; its value is read back only after the procedure has
                // run.
                DbInstance.AddOutParameter(cmd, "SN", System.Data.DbType.Int32, 0);
                //执行存储过程
                DbInstance.ExecuteNonQuery(cmd);
                return Convert.ToInt32(DbInstance.GetParameterValue(cmd, "SN"));
            }
        }
        /// <summary>
        /// BuildSerialNumber calls this after raising a seed past an existing number, so the
        /// counter stored for seedKey is set to that value.
        /// </summary>
        public void UpdateSn(string seedKey, int newsn)
        {
            // If no row has this key, the update changes nothing and no row is created.
            string sql = @"UPDATE dbo.CRM_BillSN SET SN=@SN WHERE SNKey=@SNKey";
            using (System.Data.Common.DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
            {
                DbInstance.AddInParameter(cmd, "SNKey", System.Data.DbType.String, seedKey);
                DbInstance.AddInParameter(cmd, "SN", System.Data.DbType.Int32, newsn);
                DbInstance.ExecuteNonQuery(cmd);
            }
        }
    }
}
