/*
 * Manages serial-number rules for a business object type and flag, and generates the next serial
 * number from them. SerialNumberRuleInfo maps one rule row, and SerialNumberRuleManager saves and
 * loads rule sets through SerialNumberRuleManageDAL. BuildRuleString converts the stored rows into
 * a list of code-rule tokens, along with the position and key of the seed segment.
 * BuildSerialNumber joins those tokens and runs them through CodeGenerate twice, once with the
 * seed replaced by a placeholder, then raises the seed past any matching number already in the
 * database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.Common;
using ZalvoLio.Model;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.CodeRule
{
    /// <summary>
    /// One segment of a serial-number rule. Format selects the segment kind: BuildRuleString
    /// handles "Date", "Employee" and "Seed", and other formats pass their String through. String
    /// holds the segment text, Length a width, Separtor the joiner for date parts, and SeedRule
    /// which date part the seed key carries.
    /// </summary>
    public class SerialNumberRuleInfo
    {
        public int ID { get; set; }
        public CrmBizObjectType CoObject { get; set; }
        public int Flag { get; set; }
        public string Format { get; set; }
        public string String { get; set; }
        public int Length { get; set; }
        public string Separtor { get; set; }
        public string SeedRule { get; set; }

        public SerialNumberRuleInfo()
        {
        }

        public SerialNumberRuleInfo(System.Data.DataRow row)
        {
            if (row != null)
            {
                object tObj = null;
                ZalvoLio.Common.DataReader.ISqlDbFieldReader r = ZalvoLio.Common.DataReader.DbFieldReaderFactory.CreateReader(row);
                tObj = r.ReadInt("ID");
                this.ID = tObj == null ? 0 : Convert.ToInt32(tObj);
                tObj = r.ReadInt("CoObject");
                // A missing CoObject falls back to CrmBizObjectType.SysAllGiftDmd, and missing
                // numbers fall back to 0.
                this.CoObject = tObj == null ? CrmBizObjectType.SysAllGiftDmd : (CrmBizObjectType)Convert.ToInt32(tObj);
                tObj = r.ReadInt("Flag");
                this.Flag = tObj == null ? 0 : Convert.ToInt32(tObj);
                this.Format = r.ReadString("Format");
                this.String = r.ReadString("String");
                tObj = r.ReadInt("Length");
                this.Length = tObj == null ? 0 : Convert.ToInt32(tObj);
                this.Separtor = r.ReadString("Separtor");
                this.SeedRule = r.ReadString("SeedRule");
            }
        }
    }
    public class SerialNumberRuleManager : CrmBllBase
    {
        SerialNumberRuleManageDAL DAL;
        public SerialNumberRuleManager(ZalvoLio.Model.LoginUserInfo user)
            : base(user)
        {
            DAL = new SerialNumberRuleManageDAL();
        }
        public void SaveRule(CrmBizObjectType coobject, int flag, List<SerialNumberRuleInfo> lst)
        {
            try
            {
                DAL.InsertRule(coobject, flag, lst);
            }
            #region 异常处理
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            #endregion
        }

        public List<SerialNumberRuleInfo> GetRules(CrmBizObjectType coobject, int flag)
        {
            try
            {
                return (from row in DAL.SelectRules(coobject, flag).Rows.Cast<System.Data.DataRow>()
                       select new SerialNumberRuleInfo(row)).ToList();
            }
            #region 异常处理
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            #endregion
        }

        /// <summary>
        /// 是否设置了流水号规则(有规则才能生成流水号)
        /// </summary>
        public bool HasSeriaNumberRules(CrmBizObjectType coobject, int flag)
        {
            try
            {
                // Any rule row counts, even one that BuildRuleString would later skip for blank
                // text.
                return DAL.SelectRules(coobject, flag).Rows.Count > 0;
            }
            #region 异常处理
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            #endregion
        }

        /// <summary>
        /// Builds three outputs: buff, the ordered list of non-blank tokens; seedindex, the
        /// position of the seed token in buff, or -1 when there are no rules; and seedkey, the
        /// counter key for that seed.
        /// </summary>
        public void BuildRuleString(CrmBizObjectType coobject, int flag, out List<string> buff, out int seedindex, out string seedkey)
        {
            try
            {
                buff = new List<string>();
                seedindex = -1;
                seedkey = string.Empty;
                int pos = 0;
                foreach (System.Data.DataRow row in DAL.SelectRules(coobject, flag).Rows)
                {
                    SerialNumberRuleInfo r = new SerialNumberRuleInfo(row);
                    // A blank separator becomes empty so the date parts are joined directly.
                    r.Separtor = string.IsNullOrWhiteSpace(r.Separtor) ? string.Empty : r.Separtor;
                    if (r.Format == "Date" && (!string.IsNullOrWhiteSpace(r.String)))
                    {
                        // Date parts listed with commas are rejoined with the separator: String
                        // "yyyy,MM,dd" with separator "/" gives "<Date:yyyy/MM/dd>", and with no
                        // separator "<Date:yyyyMMdd>". A Date row with a blank String falls
                        // through and is skipped.
                        r.String = string.Format("<{0}:{1}>", r.Format, string.Join(r.Separtor, r.String.Split(new char[] { ',' })));
                    }
                    else if (r.Format == "Employee")
                    {
                        // A width of 0 or less turns the employee segment off: its String becomes
                        // empty and it is not added.
                        r.String = r.Length > 0 ? string.Format("<{0}:CurUserLoginInfo.SerialNumber:{1}>", r.Format, r.Length) : string.Empty;
                    }
                    else if (r.Format == "Seed")
                    {
                        if (r.Length < 1)
                        {
                            r.Length = 3;
                        }
                        r.SeedRule = string.IsNullOrWhiteSpace(r.SeedRule) ? "Day" : r.SeedRule;
                        // The key is made of the CoObject name, the flag and the current year,
                        // year-month or date, so it changes each year, month or day. Unknown
                        // SeedRule values behave like Day.
                        switch (r.SeedRule.ToLower())
                        {
                            case "year":
                                seedkey = string.Format("{0}_{1}_{2}", r.CoObject.ToString(), r.Flag, DateTime.Now.Year);
                                r.String = string.Format("<{0}:{1}:{2}>", r.Format, seedkey, r.Length);
                                break;
                            case "month":
                                seedkey = string.Format("{0}_{1}_{2}", r.CoObject.ToString(), r.Flag, DateTime.Now.ToString("yyyyMM"));
                                r.String = string.Format("<{0}:{1}:{2}>", r.Format, seedkey, r.Length);
                                break;
                            default:
                                seedkey = string.Format("{0}_{1}_{2}", r.CoObject.ToString(), r.Flag, DateTime.Now.ToString("yyyyMMdd"));
                                r.String = string.Format("<{0}:{1}:{2}>", r.Format, seedkey, r.Length);
                                break;
                        }
                        // pos counts only tokens already added, so it is this token's index in
                        // buff; the Seed token is never blank, so it is added right after. With
                        // several Seed rows, the last one wins.
                        seedindex = pos;
                    }
                    if (!string.IsNullOrWhiteSpace(r.String))
                    {
                        buff.Add(r.String);
                        pos++;
                    }
                }
                // Any rule set without a Seed row still gets a daily three-digit seed appended as
                // its last token, built from the method's coobject and flag.
                if (buff.Count > 0 && seedindex == -1)
                {
                    //要求开设了序列号，系统默认序列规则，以当天日期为种子
                    seedkey = string.Format("{0}_{1}_{2}", coobject.ToString(), flag, DateTime.Now.ToString("yyyyMMdd"));
                    buff.Add(string.Format("<Seed:{0}:{1}>", seedkey, 3));
                    seedindex = buff.Count - 1;
                }
            }
            #region 异常处理
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            #endregion
        }

        public string BuildSerialNumber(CrmBizObjectType coobject, int flag)
        {
            try
            {
                List<string> buff;
                int seedindex;
                string seedkey;
                BuildRuleString(coobject, flag, out buff, out seedindex, out seedkey);
                // No rule rows means no token list and no serial number.
                if (seedindex == -1)
                {
                    return string.Empty;
                }
                string str = string.Join("-", buff);
                buff[seedindex] = "%seed%";
                string strseed = string.Join("-", buff);

                GenerateContextTarget generateContext = new GenerateContextTarget();
                generateContext.CurUserLoginInfo = this.CurrentUserInfo;
                generateContext.DepartmentTypeID = this.CurrentUserInfo.DepartmentTypeId;


                // sn is the candidate number, and snseed is the same rule rendered with %seed% in
                // place of the seed; the following steps rely on that placeholder coming back
                // unchanged.
                string sn = CodeGenerate.Intance.GetBillCode(str, generateContext);
                string snseed = CodeGenerate.Intance.GetBillCode(strseed, generateContext);
                // reg is snseed with the placeholder turned into a named seed group, used to pull
                // the seed text out of sn and out of the existing number. seedOffset is the
                // 0-based placeholder position and is passed to the procedure as seedOffset + 1.
                string reg = snseed.Replace("%seed%", @"(?<seed>.\d+)");
                int seedOffset = snseed.IndexOf("%seed%");
                //初始化第一次种子
                string seedText = System.Text.RegularExpressions.Regex.Match(sn, reg, System.Text.RegularExpressions.RegexOptions.IgnoreCase).Groups["seed"].Value;
                string existingSn = DAL.SelectEqualRuleSnMAX(coobject, sn, seedOffset + 1, seedText);
                // When a matching number exists, its seed is incremented while keeping at least
                // its width: "007" becomes "008", and "999" becomes "1000". The new value is then
                // written as the counter for seedkey. If the seed text does not parse, the
                // candidate sn is returned.
                if (!string.IsNullOrWhiteSpace(existingSn))
                {
                    seedText = System.Text.RegularExpressions.Regex.Match(existingSn, reg, System.Text.RegularExpressions.RegexOptions.IgnoreCase).Groups["seed"].Value;
                    int seedvalue;
                    if (int.TryParse(seedText, out seedvalue))
                    {
                        seedvalue++;
                        sn = snseed.Replace("%seed%", seedvalue.ToString().PadLeft(seedText.Length, '0'));
                        new DBSeedStore().UpdateSn(seedkey, seedvalue);
                    }
                }
                return sn;
            }
            #region 异常处理
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            #endregion
        }
    }
}
