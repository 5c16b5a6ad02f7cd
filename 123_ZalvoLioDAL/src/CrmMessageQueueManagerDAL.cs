/*
 * Stores queued CRM messages as binary-serialized files, one folder per receiver under the
 * application's CRMMQ folder. SaveFile writes a message's Value to a file named after its ID and
 * OrderIndex. ReadFileLists returns a receiver's files in order-index order, and Deserialize turns
 * one file back into an object. Paths built from a receiver ID or message ID are checked by
 * EnsureWithin before use. The methods that take a receiver ID create its folder if it is missing.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using System.IO;
using System.Web;
using System.Security.Cryptography;
using System.Runtime.Serialization.Formatters.Binary;
using ZalvoLio.Model;



namespace ZalvoLio.DAL
{
    public class CrmMessageQueueManagerDAL : CrmDalBase
    {
        /// <summary>
        /// Resolved once, when the class is first used, so that first use must happen while an HTTP
        /// request is current.
        /// </summary>
        private static string _mqDirectory = HttpContext.Current.Server.MapPath("~/CRMMQ");

        /// <summary>
        /// Both paths are normalized and stripped of trailing separators before comparing.
        /// Requiring root plus a separator as the prefix rejects siblings: with root ...\CRMMQ, the
        /// path ...\CRMMQ2\a fails, while ...\CRMMQ\r1 passes.
        /// </summary>
        private static void EnsureWithin(string path, string baseDirectory)
        {
            string fullPath = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string root = Path.GetFullPath(baseDirectory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            if (!string.Equals(fullPath, root, StringComparison.OrdinalIgnoreCase)
                && !fullPath.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("Path is outside the message queue folder.");
            }
        }

        private string CreateFolder(string receiverId)
        {
            string directory = Path.Combine(_mqDirectory, receiverId);
            EnsureWithin(directory, _mqDirectory);

            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            return directory;
        }

        public string SaveFile(CrmMQMesssageInfo o, string receiverId)
        {
            string directory = CreateFolder(receiverId);
            // ID 42 with OrderIndex 3 gives 42.3.mq. A file of the same name is overwritten.
            string path = Path.Combine(directory, o.ID + "."+o.OrderIndex+".mq"); //ID．序列号．EXT
            EnsureWithin(path, directory);
            BinaryFormatter serializer = new BinaryFormatter();
            MemoryStream ms = new MemoryStream();

            try
            {
                
                // Only o.Value is written, so Deserialize returns that value, not the
                // CrmMQMesssageInfo wrapper.
                serializer.Serialize(ms, o.Value);
                File.WriteAllBytes(path, ms.ToArray());
            }
            finally
            {
                if (ms != null) ms.Dispose();
            }

            return path;
        }

        public List<string> ReadFileLists(string receiverId)
        {
            string directory = CreateFolder(receiverId);

            // Subfolders are searched too.
            string[] files = Directory.GetFiles(directory, "*.mq", SearchOption.AllDirectories);
            List<string> flist = new List<string>();
            foreach (string s in files)
                flist.Add(s);
            // Lists of zero or one file need no sorting.
            if (flist.Count > 1)
                flist.Sort(new StringComparer());

            return flist;
        }
        private class StringComparer : IComparer<string>
        {

            public int Compare(string a, string b)
            {
                // The text after the last backslash is split on dots and the second piece is
                // parsed. For "\42.3.mq" the pieces are "\42", "3" and "mq", so the index is 3.
                int aIndex = Convert.ToInt32(a.Substring(a.LastIndexOf("\\")).Split('.')[1]);
                int bIndex = Convert.ToInt32(b.Substring(b.LastIndexOf("\\")).Split('.')[1]);
                if (aIndex > bIndex)
                {
                    return 1;
                }
                else if (aIndex == bIndex)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
        }

        public int MQFileCount(string receiverId)
        {
            string directory = CreateFolder(receiverId);
            // Unlike ReadFileLists, this counts only files directly in the receiver folder.
            string[] files = Directory.GetFiles(directory, "*.mq");
            return files.Length;
        }

        public object Deserialize(string filePath)
        {
            object o = null;
            // FileShare.None makes the open fail while any other handle holds the file.
            using (FileStream fStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                BinaryFormatter deserializer = new BinaryFormatter();
                o = deserializer.Deserialize(fStream);
            }

            return o;
        }
    }
}
