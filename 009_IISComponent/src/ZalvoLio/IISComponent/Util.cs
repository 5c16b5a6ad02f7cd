/*
 * Static helpers for host addresses and server certificates. GetHostIPList resolves the local host
 * name through DNS, and GetDefaultHostIP takes the first result. ImportServerCert installs a
 * certificate file into the local machine's personal store, replacing any copy with the same
 * thumbprint. It then runs winhttpcertcfg.exe from the certificate's folder to grant the ASPNET
 * and NetworkService accounts access. ConvertThumbprintToStringArray splits a hex thumbprint into
 * two-character pieces.
 */
using System;
using System.Net;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace ZalvoLio.IISComponent
{
    public static class Util
    {
        //网卡的IP有多个,可以把第一个当着默认IP 
        public static string GetDefaultHostIP()
        {
            // The order is whatever the resolver returns, so the default may be an IPv6 address or
            // a secondary adapter's address. An empty list yields an empty string.
            string[] strIPArray = GetHostIPList();
            if (strIPArray.Length > 0)
                return strIPArray[0];
            else
                return string.Empty;
        }

        public static string[] GetHostIPList()
        {
            // Resolves this machine's own name through DNS; a resolver failure throws to the
            // caller.
            IPHostEntry ipHostEntry = System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName());
            IPAddress[] ArrIP = ipHostEntry.AddressList;
            string[] IPArray = new string[ArrIP.Length];
            for (int i = 0; i < ArrIP.Length; i++)
                IPArray[i] = ArrIP[i].ToString();
            return IPArray;

        }

        static object _objLock = new object();

        /// <summary>
        /// 导入服务器证书 
        /// </summary>
        /// <param name="certPath">服务器证书文件路径</param>
        /// <param name="pwd">服务器证书私钥</param>
        /// <returns></returns>
        public static X509Certificate2 ImportServerCert(string certPath, string pwd)
        {
            X509Store store = new X509Store(StoreName.My, StoreLocation.LocalMachine);
            try
            {
                //设置服务器证书的私钥 支持更改此选项的权限来允许ASP.NET与客户端应用程序交互
                X509Certificate2 srvCert = new X509Certificate2(certPath, pwd, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.PersistKeySet);
                // The store is opened only after the file has loaded. A wrong password or a
                // missing file throws before the store changes, and finally still calls Close.
                store.Open(OpenFlags.ReadWrite);

                //移除服务器证书
                foreach (X509Certificate2 cert in store.Certificates)
                {
                    // A certificate already present with the same thumbprint is removed, so the
                    // Add below installs the newly loaded key pair.
                    if (cert.Thumbprint == srvCert.Thumbprint)
                    {
                        store.Remove(srvCert);
                    }
                }

                //添加服务器证书
                store.Add(srvCert);

                //多线程处理时会出现winhttpcertflg.exe文件占用的情况 添加锁
                string exeFilePath = Path.Combine(certPath.Substring(0, certPath.LastIndexOf('\\')), "winhttpcertcfg.exe");//winhttpcertcfg.exe可执行文件路径设置
                string certName = srvCert.Subject.Split(new char[] { ',' })[0].Split(new char[] { '=' })[1].Replace("\"", string.Empty);
                lock (_objLock)
                {
                    //允许ASPNET用户访问该服务器证书
                    Process process1 = new Process();
                    process1.StartInfo.FileName = exeFilePath;
                    // Here -g grants access, -c names the local machine personal store, -s passes
                    // the subject name found above and -a names the account.
                    process1.StartInfo.Arguments = String.Format(" -g -c LOCAL_MACHINE\\MY -s \"{0}\" -a \"ASPNET\" ", certName);
                    process1.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    process1.Start();
                    // Waiting keeps the two runs sequential inside the lock. The exit code is not
                    // read, so a failed grant does not stop the import.
                    process1.WaitForExit();

                    //允许NetworkService用户访问该证书
                    Process process2 = new Process();
                    process2.StartInfo.FileName = exeFilePath;
                    process2.StartInfo.Arguments = String.Format(" -g -c LOCAL_MACHINE\\MY -s \"{0}\" -a \"NetworkService\" ", certName);
                    process2.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    process2.Start();
                    process2.WaitForExit();
                }

                return srvCert;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                //关闭存储区
                store.Close();
            }
        }

        /// <summary>
        /// 将服务器证书Hash值转换为字符串格式
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static object[] ConvertThumbprintToStringArray(string s)
        {
            // Returns an empty string[], which is also usable as an object[].
            if (string.IsNullOrEmpty(s))
                return new string[0];
            var list = new System.Collections.ArrayList();
            // Steps two characters at a time: "A1B2C3" gives "A1", "B2", "C3". With an odd length,
            // the last Substring runs past the end and throws ArgumentOutOfRangeException.
            for (int i = 0, len = s.Length; i < len; i += 2)
            {
                list.Add(s.Substring(i, 2));
            }
            return list.ToArray();
        }
    }
}
