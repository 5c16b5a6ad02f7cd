/*
 * Loads the personal groups of one group type from the data layer, wraps each row in a
 * PersonalGroupInfo and returns them with a count. Custom CRM exceptions pass through unchanged,
 * and any other failure is logged and rethrown as a ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
using ZalvoLio.DAL;
using UILang = ZalvoLio.Common.Resources.UILang;

namespace ZalvoLio.BLL
{
    public class CommonPersonalGroupManager : CrmBllBase
    {
        /// <summary>
        /// 个人分组列表
        /// </summary>
        public ListAndTotalCount<PersonalGroupInfo> GetList(CommonPersonalGroupType personalGroupType)
        {
            try
            {
                List<PersonalGroupInfo> infolist = new List<PersonalGroupInfo>();
                EnumManagerDAL dal = new EnumManagerDAL();
                DataTable table = dal.SelectPersonalGroupList(personalGroupType);
                foreach (DataRow dr in table.Rows)
                {
                    PersonalGroupInfo info = new PersonalGroupInfo(dr);
                    infolist.Add(info);
                }
                // TotalCount is the size of the list just built, so it always equals the number of
                // rows the DAL returned; an empty table gives an empty list and 0.
                return new ListAndTotalCount<PersonalGroupInfo>() { TotalCount = infolist.Count, List = infolist };
            }
            catch (CrmCustomException) { throw; }
            catch (Exception e)
            {
                // Formatting the exception writes its full ToString text, stack trace included, to
                // the log, while the rethrown ProgramException carries only the message.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
    }
}
