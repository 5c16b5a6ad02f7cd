/*
 * Data access for the points rules table. Update writes a set of action/points pairs as one
 * batched command, and SelectIntegralRule returns every rule row for the cache to load. Database
 * errors and other errors are logged under different messages and rethrown as ProgramException,
 * while custom exceptions pass through.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Common.Util;

namespace ZalvoLio.PubBusiness.Integral
{
    public class IntegralConfigMangerDAL : CrmDalBase
    {
        public void Update(Dictionary<string, string> integralConfig)
        {
            try
            {
                // Null or empty input returns at once, and no command is sent.
                if (integralConfig == null || integralConfig.Count == 0) return;

                var sql = "";
                StringBuilder fullSql = new StringBuilder(512);
                var i = 0;
                foreach (string key in integralConfig.Keys)
                {
                    // Each key gets its own exists-then-update-or-insert block with the loop index
                    // in its parameter names. Two keys produce @IntegralAction0/@Integral0 and
                    // @IntegralAction1/@Integral1, so all the blocks fit in one command text
                    // without clashing.
                    sql = string.Format(@"
                        if exists(select 1 from CRM_IntegralRule where IntegralAction=@IntegralAction{0})
                            update CRM_IntegralRule set Integral=@Integral{0} where IntegralAction=@IntegralAction{0} ;
                        else
                            insert into CRM_IntegralRule(IntegralAction,Integral)values(@IntegralAction{0},@Integral{0});
                        ", i);

                    fullSql.Append(sql);
                    i++;
                }

                if (fullSql.Length == 0)
                {
                    return;
                }

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(fullSql.ToString()))
                {
                    i = 0;
                    // The second pass walks the same unchanged dictionary, so it visits keys in
                    // the same order as the first. Index i here therefore names the block built
                    // for the same key above.
                    foreach (string key in integralConfig.Keys)
                    {
                        DbInstance.AddInParameter(cmd, string.Format("IntegralAction{0}", i), DbType.String, key.ReplaceSqlInjectChar());
                        DbInstance.AddInParameter(cmd, string.Format("Integral{0}", i), DbType.String, integralConfig[key].ReplaceSqlInjectChar());
                        i++;
                    }
                    // All blocks run in one round trip as a single batch.
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 选取积分规则列表
        /// </summary>
        /// <returns></returns>
        public DataTable SelectIntegralRule()
        {
            try
            {
                // Returns every column of every rule; the cache reads only IntegralAction and
                // Integral.
                using (DbCommand cmd = DbInstance.GetSqlStringCommand("select * from CRM_IntegralRule"))
                {
                    DataTable result = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    return result;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
