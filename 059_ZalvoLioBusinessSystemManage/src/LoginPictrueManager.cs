/*
 * Wraps LoginPictrueManagerDAL for login pictures. Reads come back as DataTables and are turned
 * row by row into LoginPictrueInfo objects. Writes build LoginPictrueInfo values from parallel
 * lists, or pass ids and times straight to the DAL. Each method creates its own DAL instance, so
 * no state is shared between calls.
 */
namespace ZalvoLio.Business.SystemManage
{
    using ZalvoLio.Common;
    using ZalvoLio.Common.Exception;
    using ZalvoLio.Common.Resources;
    using ZalvoLio.Model;
    using System;
    using System.Collections.Generic;
    using System.Data;

    public class LoginPictrueManager : CrmBllBase
    {
        public LoginPictrueManager(ZalvoLio.Model.LoginUserInfo m_loginuserinfo) : base(m_loginuserinfo)
        {
        }

        /// <summary>
        /// Converts every row into a LoginPictrueInfo and pairs the list with filter.TotalCount,
        /// which is read only after the select call returns.
        /// </summary>
        public ListAndTotalCount<LoginPictrueInfo> GetLoginPictrueList(FilterBaseWithPager filter)
        {
            List<LoginPictrueInfo> listValue = new List<LoginPictrueInfo>();
            // The DAL call sits outside the try, so its exceptions are not logged or wrapped here.
            DataTable tbSrc = new LoginPictrueManagerDAL().SelectLoginPictrueList(filter);
            try
            {
                foreach (DataRow row in tbSrc.Rows)
                {
                    listValue.Add(new LoginPictrueInfo(row));
                }
                return new ListAndTotalCount<LoginPictrueInfo> { TotalCount = filter.TotalCount, List = listValue };
            }
            catch (CrmCustomException exp)
            {
                throw exp;
            }
            catch (Exception ex)
            {
                // Errors in row conversion are logged with the localized unknown-error prefix and
                // surface to callers as ProgramException carrying the original message.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        public List<LoginPictrueInfo> GetLoginPictrueDetial(string ids)
        {
            List<LoginPictrueInfo> listValue = new List<LoginPictrueInfo>();
            DataTable tbSrc = new LoginPictrueManagerDAL().SelectLoginPictrueDetial(ids);

            try
            {
                foreach (DataRow row in tbSrc.Rows)
                {
                    listValue.Add(new LoginPictrueInfo(row));
                }
                return listValue;
            }
            catch (CrmCustomException exp)
            {
                throw exp;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// listName and listPath are parallel, and item i of each forms one insert. If listPath is
        /// shorter, indexing throws ArgumentOutOfRangeException after the earlier rows are already
        /// inserted.
        /// </summary>
        public void Add(List<string> listName, List<string> listPath, string userTypeId)
        {
            for (int i = 0; i < listName.Count; i++)
            {
                new LoginPictrueManagerDAL().InsertLoginPictrue(new LoginPictrueInfo
                {
                    FileName = listName[i],
                    FilePath = listPath[i],
                    CreatorTypeID = userTypeId,
                });
            }
        }

        /// <summary>
        /// Uses the same parallel-list rule, keyed by listID. Each id string must parse as Int32,
        /// or Convert throws FormatException partway through the updates.
        /// </summary>
        public void Edit(List<string> listID, List<string> listName, List<string> listPath)
        {
            for (int i = 0; i < listID.Count; i++)
            {
                new LoginPictrueManagerDAL().UpdateLoginPictrue(new LoginPictrueInfo
                {
                    ID = Convert.ToInt32(listID[i]),
                    FileName = listName[i],
                    FilePath = listPath[i]
                });
            }
        }

        public void Remove(List<int> ids)
        {
            // An empty list skips the DAL call entirely.
            if (ids.Count > 0)
                new LoginPictrueManagerDAL().DeleteLoginPictrue(ids);
        }

        public void ReplaceTime(int id, DateTime? dt)
        {
            new LoginPictrueManagerDAL().ReplaceTime(id, dt);
        }

        public void ClearTime(int id)
        {
            new LoginPictrueManagerDAL().ClearTime(id);
        }

        /// <summary>
        /// Returns FilePath from the first row the DAL returns, or an empty string when there is
        /// none.
        /// </summary>
        public string GetCurShowDateUrl()
        {
            DataTable dt = new LoginPictrueManagerDAL().SelectCurShowDateUrl();
            if (dt.Rows.Count <= 0)
                return string.Empty;
            return dt.Rows[0]["FilePath"].ToString();
        }
    }
}
