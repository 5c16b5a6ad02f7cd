/*
 * Keeps per-article passwords in the ASP.NET session as one Hashtable stored under a key built
 * from the user type ID. Containers for different user types in the same session therefore keep
 * separate entries. The session is captured in the constructor, so the object must be created
 * during a request that has session state.
 */
using System.Collections.Generic;
using System.Web;
using System.Collections;
using System.Web.SessionState;

namespace ZalvoLio.Web
{
    /// <summary>
    /// 讨论区文章密码容器，保存客户的专属客户密码
    /// </summary>
    public class TopicPwdContainer
    {
        private  string _key = "";
        private HttpSessionState _session;

        public TopicPwdContainer(string userTypeID)
        {
            _key = string.Format("TopicPwdContainer_{0}",userTypeID);
            _session = HttpContext.Current.Session;
        }
       
        public   void Add(string articleID, string pwd)
        {
            Hashtable ht = null;
            if (_session[_key] == null)
            {
                ht = new Hashtable();
                _session[_key] = ht;
            }
            else
            {
                ht = (Hashtable)_session[_key];
            }
           
            // An existing entry is kept, so adding a new password for the same article does not
            // overwrite the old one.
            if (!ht.ContainsKey(articleID))
            {
                ht.Add(articleID, pwd);
            } 
        }
       
        public   string Get(string articleID)
        {
            if (_session[_key] != null)
            {
                Hashtable ht =  (Hashtable)_session[_key];
                if (ht.ContainsKey(articleID))
                {
                    return ht[articleID].ToString();
                }
            }

            // A missing table or article yields an empty string, the same result as a stored empty
            // password.
            return "";
        }
       
        public   void Destroy()
        {
            // Removes the whole table for this user type, dropping every saved article password at
            // once.
            _session.Remove(_key);
        }
    }
}
