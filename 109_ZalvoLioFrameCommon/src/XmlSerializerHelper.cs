/*
 * Converts objects of T to and from XML with XmlSerializer, using files, streams or strings. Reads
 * fall back to a fresh new T() on any failure, so callers get neither an exception nor null from a
 * parse. Writes are made under a lock held in a static field. Because that field belongs to a
 * generic class, each closed type T has its own lock, so only saves of the same T wait on each
 * other.
 */
using System.IO;
using System.Text;
using System.Xml.Serialization;
using System.Xml;


namespace ZalvoLio.Frame.Common
{
    public class XmlSerializerHelper<T> where T : new()
    {
        //静态全局唯一
        private static readonly object m_Lock = new object();
        /// <summary>
        /// 根据Xml文件获取配置对象
        /// </summary>
        /// <param name="fileName">需要读取的文件</param>
        /// <returns>返回的泛型对象</returns>
        public static T GetSettings(string fileName)
        {
            T obj;
            obj = default(T);
            XmlSerializer xml = new XmlSerializer(typeof(T));
            try
            {
                using (XmlTextReader xtr = new XmlTextReader(fileName))
                {
                    // A null resolver keeps the reader from fetching external DTDs or entities
                    // that the document references.
                    xtr.XmlResolver = null;
                    obj = (T)xml.Deserialize(xtr);
                }
            }
            catch
            {
                // Any failure here, such as a missing file, malformed XML or an unexpected root
                // element, yields a default-constructed T, which is why T needs a parameterless
                // constructor.
                obj = new T();
            }
            return obj;
        }


        /// <summary>
        /// 根据Xml内容获取对象
        /// </summary>
        /// <param name="content">Xml内容</param>
        public static T Get(string content)
        {
            T obj;
            obj = default(T);
            XmlSerializer xml = new XmlSerializer(typeof(T));
            try
            {
                XmlTextReader xtr = new XmlTextReader(new System.IO.StringReader(content));
                xtr.XmlResolver = null;
                obj = (T)xml.Deserialize(xtr);
                xtr.Close();
            }
            catch
            {
                obj = new T();
            }
            return obj;
        }

        /// <summary>
        /// 保存对象为XML文件
        /// </summary>
        /// <param name="data">保存的数据</param>
        /// <param name="fileName">保存的文件路径</param>
        public static void SaveSettings(T data, string fileName)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            //多线程保存文件，需要加锁
            lock (m_Lock)
            {
                // The second argument is false, so an existing file is overwritten rather than
                // appended to.
                TextWriter textWriter = new StreamWriter(fileName, false);
                serializer.Serialize(textWriter, data);
                textWriter.Close();
            }
        }

        /// <summary>
        /// 保存到流
        /// </summary>
        public static void Save(T data, Stream output)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            //多线程保存文件，需要加锁
            lock (m_Lock)
            {
                TextWriter textWriter = new StreamWriter(output, Encoding.UTF8);
                serializer.Serialize(textWriter, data);
                // Closing the writer also closes the caller's output stream, so that stream cannot
                // be used after this call.
                textWriter.Close();
            }
        }

        /// <summary>
        /// Serializes to an in-memory UTF-8 stream and then reads it back to return the XML as a
        /// string.
        /// </summary>
        public static string Save(T data)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            lock (m_Lock)
            {
                MemoryStream stream = new MemoryStream();
                TextWriter textWriter = new StreamWriter(stream, Encoding.UTF8);
                serializer.Serialize(textWriter, data);
                // Rewinds to the start so the reader sees everything the serializer wrote.
                stream.Position = 0;
                StreamReader sr = new StreamReader(stream, Encoding.UTF8);
                string result = sr.ReadToEnd();
                textWriter.Close();
                sr.Close();
                return result;
            }
        }
    }
}
