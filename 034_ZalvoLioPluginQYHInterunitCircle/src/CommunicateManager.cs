/*
 * Business layer for communication records, their progress and message entries, and the employees
 * linked to each communication. Every read and write goes through one data-access object that each
 * manager instance creates for itself. Each method except the constructor uses the same error
 * pattern: a CrmCustomException is rethrown unchanged, and any other exception is logged and
 * replaced by a ProgramException. Two methods chain calls: GetCommunicateInfo loads a record and
 * then its employee list, and AddCommunicate inserts a record and then registers its communicator
 * under the new id.
 */
using ZalvoLio.Plugin.LorleVik;
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.Common;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;

namespace ZalvoLio.Plugin.QYHInterunitCircleCommunicate
{
    public class CommunicateManager : CrmBllBase
    {
        /// <summary>
        /// Each manager has its own data-access instance. It is assigned only in the constructor,
        /// and every method reads it without a null check.
        /// </summary>
        CommunicateManageDAL DAL;
        /// <summary>
        /// The user is passed to the base class, which exposes it as CurrentUserInfo;
        /// AddCommunicateEmployee later reads TypeID from it.
        /// </summary>
        public CommunicateManager(LoginUserInfo user)
            :base(user)
        {
            DAL = new CommunicateManageDAL();
        }

        public CommunicateProgressInfo GetCommunicateProgressInfo(int progressId)
        {
            try
            {
              return DAL.SelectCommunicateProgressInfo(progressId);
            }
            catch (Common.Exception.CrmCustomException ex)
            {
                // A bare throw keeps the original exception object and stack trace, so callers can
                // still catch the specific custom type.
                throw;
            }
            catch (Exception ex)
            {
                // The format argument is the whole exception, so the log line gets the type,
                // message and stack trace after the localized unknown-error text.
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                // The new exception carries only the message text and no inner exception, so the
                // stack trace survives only in the log line written just above.
                throw new Common.Exception.ProgramException(ex.Message);
            }

        }

        public int GetCommunicateMessageCount(CommunicateMessageFilter filter)
        {
            try
            {
                return DAL.SelectCommunicateMessageCount(filter);
            }
            catch (Common.Exception.CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }
        public CommunicateInfo GetCommunicateInfo(int communicateId)
        {
            try
            {
                // If the data layer returns null here, the next line throws a
                // NullReferenceException, which the general catch turns into a ProgramException.
                CommunicateInfo communicate = DAL.SelectCommunicateInfo(communicateId);
                // Passing string.Empty as the keyword means the employee list is requested with no
                // keyword filter text. The nested call has its own try/catch, so a non-custom
                // failure there is logged inside that method before it reaches this one.
                communicate.CommunicateEmployeeList = GetCommunicateEmployeeList(communicateId, string.Empty);
                return communicate;
            }
            catch (Common.Exception.CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        public ListAndTotalCount<CommunicateInfo> GetCommunicateList(CommunicateFilter filter)
        {
            try
            {
                IEnumerable<CommunicateInfo> communicates = DAL.SelectCommunicateList(filter);
                ListAndTotalCount<CommunicateInfo> result = new ListAndTotalCount<CommunicateInfo>();
                // The total is read from the filter after the query has run. Any value
                // SelectCommunicateList writes into filter.TotalCount is therefore what callers
                // receive; reading it before the call would only return the caller's input.
                result.TotalCount = filter.TotalCount;
                // Count() can enumerate the sequence once and the foreach enumerates it again.
                // When there are no rows or the result is null, result.List is never assigned and
                // keeps whatever default ListAndTotalCount gives it. For example, zero rows and a
                // filter total of 0 return TotalCount 0 and an unassigned List.
                if (communicates != null && communicates.Count() > 0)
                {
                    result.List = new List<CommunicateInfo>();
                    foreach (CommunicateInfo i in communicates)
                    {
                        result.List.Add(i);
                    }
                }
                return result;
            }
            catch (Common.Exception.CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        public List<CommunicateProgressInfo> GetCommunicateProgressList(CommunicateProgressFilter filter)
        {
            try
            {
                IEnumerable<CommunicateProgressInfo> communicates = DAL.SelectCommunicateProgressList(filter);
                // Unlike GetCommunicateList, this method always returns a list instance: an empty
                // one when the query yields null or no rows.
                List< CommunicateProgressInfo> result=new List< CommunicateProgressInfo>() ;
                if (communicates != null && communicates.Count() > 0)
                {   
                    foreach (CommunicateProgressInfo i in communicates)
                    {
                        result.Add(i);
                    }
                }
                return result;
            }
            catch (Common.Exception.CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        public List<CommunicateProgressInfo> GetCommunicateMessageList(CommunicateMessageFilter filter)
        {
            try
            {
                // Message rows come back as CommunicateProgressInfo objects, the same type the
                // progress list uses. Null or empty results likewise give an empty list.
                IEnumerable<CommunicateProgressInfo> communicates = DAL.SelectCommunicateMessageList(filter);
                List<CommunicateProgressInfo> result = new List<CommunicateProgressInfo>();
                if (communicates != null && communicates.Count() > 0)
                {
                    foreach (CommunicateProgressInfo i in communicates)
                    {
                        result.Add(i);
                    }
                }
                return result;
            }
            catch (Common.Exception.CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }

        public List< CommunicateEmployeeInfo> GetCommunicateEmployeeList(int communicateId, string keyword)
        {
            try
            {
                // The keyword goes to the data layer unchanged, and the result is copied into a
                // new list that is never null.
                IEnumerable<CommunicateEmployeeInfo> communicateEmployees = DAL.SelectCommunicateEmployeeList(communicateId, keyword);
                List<CommunicateEmployeeInfo> result = new List<CommunicateEmployeeInfo>();
                if (communicateEmployees != null && communicateEmployees.Count() > 0)
                {
                    foreach (CommunicateEmployeeInfo i in communicateEmployees)
                    {
                        result.Add(i);
                    }
                }
                return result;
            }
            catch (Common.Exception.CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }
        public int AddCommunicate(CommunicateInfo communicate)
        {
            try
            {
                // The insert must run first because its returned id is the key for the employee
                // row added next.
                int communicateId = DAL.InsertCommunicate(communicate);
                // The two writes are separate calls. If this one throws, the communicate inserted
                // above is not removed here, and the caller gets an exception instead of the new
                // id.
                AddCommunicateEmployee(communicateId, communicate.Communicator);
                return communicateId;
            }
            catch (Common.Exception.CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }
        public int AddCommunicateProgress(CommunicateProgressInfo progress)
        {
            try
            {
                // The id produced by the data layer is returned unchanged; no employee or status
                // work follows a progress insert.
                int progressId = DAL.InsertCommunicateProgress(progress);
                return progressId;
            }
            catch (Common.Exception.CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }
        public void RemoveCommunicateProgress(int progressId)
        {
            try
            {
                // Only the progress entry with this id is passed to the data layer; the parent
                // communicate is not touched here.
                DAL.DeleteCommunicateProgress(progressId);
            }
            catch (Common.Exception.CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }
        public void AddCommunicateEmployee(int communicateId, string communicator)
        {
            try
            {
                // The third argument comes from the logged-in user, not from the communicate.
                // Every employee row added through this manager is stored with the current user's
                // TypeID, including the communicator added by AddCommunicate.
                DAL.InsertCommunicateEmployee(communicateId, communicator,CurrentUserInfo.TypeID);
            }
            catch (Common.Exception.CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }
        public void RemoveCommunicateEmployee(int communicateId, string communicator)
        {
            try
            {
                // Removal is keyed by the same pair used on insert, the communicate id and the
                // communicator string. Callers must pass the communicator value exactly as it was
                // added.
                DAL.DeleteCommunicateEmployee(communicateId, communicator);
            }
            catch (Common.Exception.CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }
        public void RemoveCommunicate(int communicateId)
        {
            try
            {
                // Only the communicate id is sent to the data layer; this method makes no separate
                // call to remove its employees or progress entries.
                DAL.DeleteCommunicate(communicateId);
            }
            catch (Common.Exception.CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }


        public void  ModifyCommunicateStaus(CommunicateStatusType status,int communicateId)
        {
            try
            {
                // The status comes before the id, the same order the data-access method uses, so
                // the two arguments stay matched.
                DAL.UpdateCommunicateStaus(status, communicateId);
            }
            catch (Common.Exception.CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }
        public void ModifyCommunicateGroupId(string groupId, int communicateId)
        {
            try
            {
                // The group id is a string and is passed through without checks; null or empty
                // values reach the data layer as given.
                DAL.UpdateCommunicateGroupId(groupId, communicateId);
            }
            catch (Common.Exception.CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }
    }

}
