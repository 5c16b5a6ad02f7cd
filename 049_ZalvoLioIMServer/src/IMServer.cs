/*
 * Runs the IM network side with two TCP listeners, one big-endian and one little-endian, that
 * share the same handlers and ServerMessageHandler. Construction registers the JSON message types
 * and loads the user rows from the database into the handler's users map with no channel. It also
 * registers the handler with Controller; listening starts only in Open. Each accepted channel
 * decodes JSON packets and passes them to Controller.Invoke. When a channel errors or is disposed,
 * its user's entry is reset to null, and the web server channel is either cleared or sent a
 * CloseIMessage.
 */
using System;
using System.Data;
using System.Linq;
using ZalvoLio.Frame.Net;
using ZalvoLio.IMProtocol;
using ZalvoLio.Frame.Net.Controllers;
using ZalvoLio.IMServer.Logging;
namespace ZalvoLio.IMServer
{
    public class IMServer
    {
        private TcpServer mServer;
        private TcpServer mServer2;
        private ServerMessageHandler msghandler;
        private int m_port;
        private int m_port2;
        /// <summary>
        /// Port goes to the big-endian listener and port2 to the little-endian one. The handler
        /// must exist before FillUser, which writes into its users map.
        /// </summary>
        public IMServer(int Port, int port2)
        {
            JsonPackage.RegisterMsg();
            msghandler = new ServerMessageHandler();
            FillUser();
            m_port = Port;
            ServerMessageHandler.Ini();
            Controller.Register(msghandler);

            mServer = new TcpServer();
            mServer.ChannelConnected += new EventChannelConnected(mServer_ChannelConnected);
            mServer.ChannelDisposed += new EventChannelDisposed(mServer_ChannelDisposed);
            mServer.Error += mServer_Error;
            mServer.LittleEndian = false;

            mServer2 = new TcpServer();
            mServer2.ChannelConnected += new EventChannelConnected(mServer_ChannelConnected);
            mServer2.ChannelDisposed += new EventChannelDisposed(mServer_ChannelDisposed);
            mServer2.Error += mServer_Error;
            mServer2.LittleEndian = true;
            m_port2 = port2;
        }

        private void FillUser()
        {
            try
            {
                System.Data.IDataReader reader = new DbAccess().SelectAllUsers();
                try
                {
                    while (reader.Read())
                    {
                       
                        // A NULL LoginStyle falls back to index 0 of LoginStyles. An index outside
                        // that array, or a NULL in HaveImMsgRight or HaveSmsRight, throws and ends
                        // loading at that row.
                        int loginstyle = reader["LoginStyle"] != DBNull.Value && reader["LoginStyle"] != null ?
                                    Convert.ToInt32(reader["LoginStyle"]) : 0;
                        // Each user starts with a null channel, the same value the disconnect
                        // handlers write back, meaning not connected.
                        msghandler.users.TryAdd(new UserInfo(){
                            GroupKey = "",
                            MessageCount = 0, 
                            UserIP="",
                            UserKey = reader["TypeID"].ToString(), 
                            UserLoginStyle = ServerMessageHandler.LoginStyles[loginstyle], 
                            UserName = reader["Name"].ToString(),
                            UserPort = 0,
                            OnlineFlag = reader["State"]==DBNull.Value?0: Convert.ToInt32(reader["State"]),
                            HaveImMsgRight = Convert.ToInt32(reader["HaveImMsgRight"]),
                            HaveSmsRight = Convert.ToInt32(reader["HaveSmsRight"])
                        }, null);
                    }
                }
                catch(Exception)
                {
                    // Rethrowing lets the finally block close the reader before the outer catch
                    // logs the error; users added before the failing row stay in the map.
                    throw ;
                }
                finally
                {
                    reader.Close();
                }
            }
            catch (Exception e)
            {
                Log.Error("取用户发生错误：" + e.Message);
            }
        }

        void mServer_Error(object sender, TcpServerErrorArgs errorArgs)
        {
            Log.Error(errorArgs);
        }

        public void Open()
        {
            mServer.Open(m_port);
            mServer2.Open(m_port2);

        }

        public void Close()
        {
            mServer.Dispose();
            mServer2.Dispose();

        }
     

        void mServer_ChannelDisposed(object sender, ChannelDisposedEventArgs e)
        {
            Log.Error(string.Format("{0} Displosed，原因：{1}", e.Channel.EndPoint, ((TcpChannel)e.Channel).channelstatus));

            // TryUpdate sets the entry to null only if it still points at this channel, so a user
            // who has already reconnected on a new channel is left alone.
            UserInfo deluser = msghandler.users.Where(item => item.Value == e.Channel).Select(item => item.Key).FirstOrDefault();
            if (deluser == null) return;
            if (msghandler.users.TryUpdate(deluser, null, e.Channel))
            {
                // Losing the web server channel just clears it. Losing any other channel sends
                // that user to the web server channel in a CloseIMessage, if that channel is
                // connected.
                if (e.Channel == msghandler.WebServerChannel)
                {
                    msghandler.WebServerChannel = null;
                }
                else
                {
                    if (msghandler.WebServerChannel != null)
                    {
                        CloseIMessage close = new CloseIMessage();
                        close.SendUser = deluser;
                        msghandler.WebServerChannel.Send(close);
                    }
                }

            }
        }

        private static void OnReceive(PacketRecieveMessagerArgs e)
        {
           
            // Controller dispatches each decoded message to the handler registered in the
            // constructor.
            Controller.Invoke(e.Channel, e.Message);
        }

       

        void mServer_ChannelConnected(object sender, ChannelEventArgs e)
        {   
            // The error handler, the JSON package and the receive callback on the package that
            // SetPackage creates are all set up before BeginReceive, so routing is in place before
            // data is read.
            e.Channel.ChannelError += new EventChannelError(Channel_ChannelError);
            e.Channel.SetPackage<JsonPackage>();
            e.Channel.Package.ReceiveMessage = new EventPacketRecievMessage(OnReceive);
            e.Channel.BeginReceive();
        }

        void Channel_ChannelError(object sender, ChannelErrorEventArgs e)
        {
          
            Log.Error(string.Format("{0} Err: {1}", e.Channel.EndPoint, e.Exception.Message));
            
            // Same cleanup as the dispose handler: find the user mapped to this channel and reset
            // it only if that mapping is unchanged.
            UserInfo deluser = msghandler.users.Where(item => item.Value == e.Channel).Select(item => item.Key).FirstOrDefault();
            if (deluser == null) return;
            if (msghandler.users.TryUpdate(deluser, null, e.Channel))
            {
                if (e.Channel == msghandler.WebServerChannel)
                {
                    msghandler.WebServerChannel = null;
                }
                else
                {
                    if (msghandler.WebServerChannel != null)
                    {
                        CloseIMessage close = new CloseIMessage();
                        close.SendUser = deluser;
                        msghandler.WebServerChannel.Send(close);
                    }
                }

            }
        }
    }
}
