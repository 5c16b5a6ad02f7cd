/*
 * Stores queued messages as files in a folder per receiver under the CRMMQ directory of the web
 * application, one binary-serialized file per message. SaveFile gets the folder from CreateFolder
 * and writes the file. ReadFileLists and MQFileCount look in the same folder, and Deserialize
 * reads one file back. Every path is resolved through GetPathInQueue, which rejects anything that
 * does not land strictly inside the queue root. Files are named {ID}.{OrderIndex}.mq, and
 * ReadFileLists sorts on the order index in that name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Web;
using System.Runtime.Serialization.Formatters.Binary;
using ZalvoLio.Common;
using ZalvoLio.Model;

namespace ZalvoLio.PubBusiness.Message
{
    /// <summary>
    /// 消息队列服务：队列管理类。
    /// </summary>
    public class CrmMessageQueueManagerDAL : CrmDalBase
    {
        /// <summary>
        /// Resolved once, when the class is first initialized, so that first use must happen while
        /// HttpContext.Current is set.
        /// </summary>
        private static string _mqDirectory = HttpContext.Current.Server.MapPath("~/CRMMQ");

        //准备好接收方的文件夹
        private string CreateFolder(string receiverId)
        {
            //创建消息队列目标方专用directory
            string receiverFolder = GetPathInQueue(Path.Combine(_mqDirectory, receiverId));
            // The receiver id has already gone through GetPathInQueue, so an id with .. or a
            // rooted path that escapes the queue root throws before any folder is created.
            if (!Directory.Exists(receiverFolder))
            {
                Directory.CreateDirectory(receiverFolder);
            }
            return receiverFolder;
        }

        //取得位于消息队列根目录之下的完整路径，不在其下则抛出异常
        private static string GetPathInQueue(string path)
        {
            string root = Path.GetFullPath(_mqDirectory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            // Root ends in exactly one separator, so a sibling folder such as CRMMQ2 fails the
            // prefix test, and the length test rejects the root itself; the comparison ignores
            // case.
            if (!fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase) || fullPath.Length <= root.Length)
            {
                throw new ArgumentException("path", path);
            }
            return fullPath;
        }

        //1、将队列对象保存到指定接收方id的文件夹中，每个用户账户对应一个文件夹，每个文件对应一条消息。
        //  消息队列文件的命名规则为： {消息id}.{安送或出队的序号}.mq
        public string SaveFile(CrmMQMesssageInfo o, string receiverId)
        {

            //获得接收方文件夹对象
            string mqName = Path.Combine(CreateFolder(receiverId), o.ID + "." + o.OrderIndex + ".mq");

            using (MemoryStream ms = new MemoryStream())
            {
                BinaryFormatter serializer = new BinaryFormatter();
                // Only o.Value is serialized; ID and OrderIndex survive only in the file name.
                serializer.Serialize(ms, o.Value);
                byte[] bytes = ms.ToArray();
                // An existing file with the same ID and OrderIndex is overwritten.
                System.IO.File.WriteAllBytes(mqName, bytes);
            }
            return mqName;
        }

        //查找接收方对应的所有队列消息文件的信息集合。
        public List<string> ReadFileLists(string receiverId)
        {
            //因为第2层及子层，IsolatedStorageFile不能正确处理，所以只能使用Directory + 后续目录名方式访问了。

            string[] filenames = Directory.GetFiles(CreateFolder(receiverId), "*.mq", SearchOption.AllDirectories);

            // The search above also covers subfolders of the receiver folder, which MQFileCount
            // does not.
            List<string> ret = new List<string>();

            foreach (var o in filenames)
            {
                ret.Add(o);
            }
            //按mq消息文件名称中的itemIndex，升序排序。
            if (ret.Count > 1)
            {
                // List.Sort is unstable, so files that share an order index come back in no fixed
                // order relative to each other.
                ret.Sort(new StringComparer());
            }

            return ret;
        }

        /// <summary>
        /// 获取出队文件个数
        /// </summary>
        /// <returns></returns>
        public int MQFileCount(string receiverId)
        {
            string[] outFileList = Directory.GetFiles(CreateFolder(receiverId), "*.mq");
            return outFileList.Length;
        }

        /// <summary>
        /// 制定队列文件，使用二进制反序列化方式，生成消息队列对象。
        /// </summary>
        /// <param name="filePath">注意，是带全路径的文件名，比如：account2222/0EB48c68-e4a8-47a5-9568-749c1b5a4b89.mq</param>
        /// <returns></returns>
        public object Deserialize(string filePath)
        {
            object ret = null;
            // The path must resolve inside the queue root, and FileShare.None makes a second open
            // of the same file fail while this read is in progress.
            using (FileStream objFileStream = new FileStream(
                     GetPathInQueue(filePath),
                     FileMode.Open,
                     FileAccess.Read,
                     FileShare.None))
            {
                BinaryFormatter objBinaryFormatter = new BinaryFormatter();
                ret = objBinaryFormatter.Deserialize(objFileStream);
            }

            return ret;
        }

        //比较两个.mq文件名
        private class StringComparer : IComparer<string>
        {
            public int Compare(string strA, string strB)
            {

                // The text from the last backslash is split on dots and element 1 is parsed, so
                // for ...\abc.7.mq the parts are \abc, 7 and mq, giving 7.
                int orderIndexA = Convert.ToInt32((strA.Substring(strA.LastIndexOf(@"\"))).Split('.')[1]);
                int orderIndexB = Convert.ToInt32((strB.Substring(strB.LastIndexOf(@"\"))).Split('.')[1]);

                if (orderIndexA > orderIndexB)
                {
                    return 1;
                }
                else if (orderIndexA == orderIndexB)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
        }
    }
}
