/*
 * Holds a database server, user name, password and database name, all set once by the constructor
 * and exposed only through read-only properties.
 */
namespace PackTool
{
    class UpdateDB
    {
        string m_Server, m_User, m_Pwd, m_DB;

        public UpdateDB(string Server, string User, string Pwd, string DB)
        {
            m_Server = Server;
            m_DB = DB;
            m_Pwd = Pwd;
            m_User = User;
        }

        public string Server
        {
            get { return m_Server; }
        }

        public string User
        {
            get { return m_User; }
        }

        public string Password
        {
            get { return m_Pwd; }
        }

        public string DBName
        {
            get { return m_DB; }
        }

    }
}
