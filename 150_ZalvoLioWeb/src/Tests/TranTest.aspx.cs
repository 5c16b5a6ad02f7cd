/*
 * Test page for Enterprise Library data access against the "deptVersion" database. Each helper
 * runs one fixed UPDATE on CRM_SystemParameter, either on its own or inside a transaction passed
 * in. The click handler opens a connection and starts a transaction. It then runs the first helper
 * inside that transaction and commits, or on error shows the message and rolls back.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using System.Data.SqlClient;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Logging;



namespace ZalvoLio.Web.Tests {
    public class TranTest: System.Web.UI.Page {
        protected HtmlForm form1;
        protected HtmlGenericControl xxx;

        protected void Page_Load( object sender, EventArgs e ) {
          
        }

        private void TestWriteData( System.Data.Common.DbTransaction tran ) {
            Database db = DatabaseFactory.CreateDatabase("deptVersion"); // 本项目都是以这形式写第一个连接
            using ( var str=db.GetSqlStringCommand("update CRM_SystemParameter set value=50 where Parameter='MaxMessageCount'") ) {
                // Without a transaction, Enterprise Library runs the command on its own
                // connection; with one, it uses the transaction's connection.
                if ( tran == null ) {
                    db.ExecuteNonQuery(str);
                }
                else {
                    db.ExecuteNonQuery(str, tran);
                }
            }
        }
        private void TestWriteData2( System.Data.Common.DbTransaction tran ) {
            Database db = DatabaseFactory.CreateDatabase("deptVersion"); // 本项目都是以这形式写第一个连接
            using ( var str = db.GetSqlStringCommand("update CRM_SystemParameter set value=5 where Parameter='MaxVoteChooseSize'") ) {
                if ( tran == null ) {
                    db.ExecuteNonQuery(str);
                }
                else {
                    db.ExecuteNonQuery(str, tran);
                }
            }
        }

        protected void Unnamed1_Click( object sender, EventArgs e ) {
            Database db = DatabaseFactory.CreateDatabase("deptVersion"); // 本项目都是以这形式写第一个连接
            using ( var con = db.CreateConnection() ) {
                con.Open();
                
                var tran = con.BeginTransaction(); //  开启事务

                try {
                    this.TestWriteData(tran);
                    // Commit is reached only if the update did not throw.
                    tran.Commit();
                }
                catch ( Exception ex ) {
                    // Shows the error text in the xxx element before rolling back, so the page
                    // reports why nothing was changed.
                    xxx.InnerHtml = ex.Message;
                    tran.Rollback();

                }
                finally {
                    con.Close();
                }
            }
        }
    }
}
