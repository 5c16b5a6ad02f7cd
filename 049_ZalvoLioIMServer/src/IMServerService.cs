/*
 * Runs the IM server as a Windows service or in a console, and installs or removes that service.
 * Main takes one switch argument, or prints usage and reads a switch from the console, and run
 * dispatches on it case-insensitively. Starting reads the ports from the database through DbAccess
 * and builds a fresh IMServer. Stop and pause close that server, while continue and custom command
 * 188 rebuild it with freshly read settings.
 */
using System;
using System.Reflection;
using System.ComponentModel;
using System.ServiceProcess;
using ServiceConst;
using ZalvoLio.IMServer.Installation;
using ZalvoLio.IMServer.Logging;

namespace ZalvoLio.IMServer
{
    public class IMServerService : System.ServiceProcess.ServiceBase
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
        private int MobilePort;
        private int PcPort;
        private string strCon;
        private string crmInstallDir;
        private IMServer imserver;
        private DbAccess dba;
        /// <summary>
        /// Fills the PcPort, MobilePort and crmInstallDir fields from the database, creating the
        /// DbAccess on first use.
        /// </summary>
        private void GetServiceIni()
        {

            if (dba == null)
            {
                dba = new DbAccess();
            }
            string serverAddress ;
            // Ports and install path come only from the database; serverAddress is read and
            // discarded.
            dba.GetImServerConfig(out  PcPort,out MobilePort, out serverAddress, out crmInstallDir);
        }
		public IMServerService()
		{
		
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
            // Debug and error logging are switched on whenever a service object is constructed, in
            // both service and console modes.
            Log.DebugEnabled = true;
            Log.ErrorEnabled = true;
		
		}

       [STAThread]
        public static void Main(string[] args)
        {

            // Only exactly one argument is treated as a command; with none or several, help runs
            // and reads one line instead.
            if (args.Length == 1)
            {
                run(args[0]);
            }
            else
            {
                help();
            }

        }

        static void help()
        {
            Console.WriteLine("命令行参数:");
            Console.WriteLine("\t/i\t安装服务");
            Console.WriteLine("\t/u\t卸载服务");
            Console.WriteLine("\t/r\t运行程序");
            run(Console.ReadLine());
        }

        static void run(string cmd)
        {
            if(string.IsNullOrWhiteSpace(cmd))
            {
                return;
            }
            // ToUpper makes the switches case-insensitive, so /r and /R both run in the console.
            // /S is the switch the installer writes into the service path and is not listed in
            // help. /?, /H and unknown input do nothing.
            switch (cmd.ToUpper())
            {
                case "/I":
                    serviceInstall();
                    break;
                case "/U":
                    // The service is stopped before removal; serviceUninstall also sends the stop
                    // request itself.
                    StopServcice();
                    serviceUninstall();
                    break;
                case "/R":
                    runConsole();
                    break;
                case "/S":
                    runService();
                    break;
                case "/?":
                case "/H":
                    break;
                default:
                    break;
            }
        }

        private static void runService()
        {
            Log.Debug("启动即时通讯服务.");
            Run(new IMServerService());
        }

        private static void runConsole()
        {
            try
            {
                // OnStart ignores its args, so null is passed. The finally keeps the console open
                // even if startup throws, and pressing Enter lets Main return.
                new IMServerService().OnStart(null);
            }
            finally
            {
                Console.WriteLine("按回车键中止程序！");
                Console.ReadLine();
            }
        }

        private static void serviceUninstall()
        {
            DirectServiceInstaller dsi = new DirectServiceInstaller();
            try
            {
                StopServcice();
                if (dsi.UnInstallService(ServiceConst.ServiceInfo.ImServiceName))
                {
                    Console.WriteLine(ServiceConst.ServiceInfo.ImServiceDisplayName + "被卸载.");
                }
                else
                {
                    Console.WriteLine("卸载" + ServiceConst.ServiceInfo.ImServiceDisplayName + "发生错误.");
                }
            }
            catch (Exception e)
            {
                Log.Error("卸载" + ServiceConst.ServiceInfo.ImServiceDisplayName + "发生错误：" + e.Message);
            }
        }

        private static void serviceInstall()
        {
            DirectServiceInstaller dsi = new DirectServiceInstaller();
            try
            {
                // The executable path is quoted so spaces in it survive, and /s makes the service
                // control manager start the program through runService.
                string path = "\"" + Assembly.GetExecutingAssembly().Location + "\" /s";
                if (dsi.InstallService(path, ServiceConst.ServiceInfo.ImServiceName, ServiceConst.ServiceInfo.ImServiceDisplayName, ServiceConst.ServiceInfo.ImServiceDisplayName))
                {
                    Console.WriteLine(ServiceConst.ServiceInfo.ImServiceDisplayName + "安装完成.");
                   
                }
                else
                {
                    Console.WriteLine("安装" + ServiceConst.ServiceInfo.ImServiceDisplayName + "服务发生错误.");
                }
            }
            catch (Exception e)
            {
                Log.Error("安装" + ServiceConst.ServiceInfo.ImServiceDisplayName + "发生错误：" + e.Message);
            }
        }
        /// <summary>
        /// Enabling pause and continue is what lets OnPause and OnContinue be called.
        /// </summary>
        private void InitializeComponent()
		{
            this.CanPauseAndContinue = true;
		}
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

        private void startserver()
        {
            // Settings are reread on every call and any running server is closed first, so start,
            // continue and command 188 can all share this method.
            GetServiceIni();
            if (imserver!=null)
            {
                imserver.Close();
               
            }
             // MobilePort is the first argument, so it goes to the big-endian listener, and PcPort
             // goes to the little-endian one.
             imserver = new IMServer(MobilePort, PcPort);
            imserver.Open();
        }
		/// <summary>
		/// Set things in motion so your service can do its work.
		/// </summary>
		protected override void OnStart(string[ ] args)
		{
            startserver();
            
		}
 
		/// <summary>
		/// Stop this service.
		/// </summary>
		protected override void OnStop()
		{
            if (imserver != null)
            {
                imserver.Close();
            }
		}

        /// <summary>
        /// Pausing closes the listeners but keeps the reference; OnContinue then builds a new
        /// server through startserver.
        /// </summary>
        protected override void OnPause()
        {
            if (imserver != null)
            {
                imserver.Close();
            }
        }
        protected override void OnContinue()
        {
            startserver();
        }

        protected override void OnCustomCommand(int command)
        {
            base.OnCustomCommand(command);
            // Custom command 188 restarts the server with freshly read settings; any other command
            // reaches only the base handler.
            if (command == 188)
            {
                startserver();
            }
        }

        public static void StopServcice()
        {
            System.ServiceProcess.ServiceController c = null;
            // The service is found by a case-insensitive name match; if none matches, nothing is
            // stopped.
            System.ServiceProcess.ServiceController[] svcList = ServiceController.GetServices();
            for (int i = 0; i < svcList.Length; ++i)
            {
                if ((svcList[i].ServiceName).ToLower() == ServiceConst.ServiceInfo.ImServiceName.ToLower())
                {
                    c = svcList[i];
                    break;
                }
            }

            try
            {
                // Stop only sends the request and does not wait for it to finish. A failure, such
                // as a service that is not running, is logged rather than thrown.
                if (c != null) c.Stop();
            }
            catch (Exception e)
            {
                Log.Error("停止服务发生错误" + e.Message);
            }
        }

	}
}
