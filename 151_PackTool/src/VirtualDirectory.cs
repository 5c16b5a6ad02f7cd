using System;
using System.DirectoryServices;
using System.Collections;
using System.Runtime.InteropServices;
using System.IO;

namespace PackTool
{
    /// <summary>
    /// 操作IIS的类
    /// 安装框架时使用
    /// </summary>
    public class VirtualDirectory
    {
        #region 启动停止站点
        /// <summary>
        /// 启动站点
        /// </summary>
        public void StartWebSite()
        {
            try
            {
                // The parent of the Root entry is the site object, so Start acts on the whole
                // site. Failures are swallowed, so the caller gets no sign of an error.
                rootEntry.Parent.Invoke("Start", new object[0]);
            }
            catch { }
        }

        /// <summary>
        /// 关闭站点
        /// </summary>
        public void StopWebSite()
        {
            try
            {
                // Stops the site the same way StartWebSite starts it, and likewise ignores any
                // failure.
                rootEntry.Parent.Invoke("Stop", new object[0]);
            }
            catch { }
        }
        #endregion

        /// <summary>
        /// Each ServerBindings entry is in the form "IP:port:host", so after splitting on ':' the
        /// port is at index 1. For example, ":8080:" splits into "", "8080" and "", which matches
        /// "8080". The first site found wins, and when no site matches, site "1" is returned.
        /// </summary>
        private string GetWebSiteIdentifier(string portNumber)
        {
            DirectoryEntry w3svc = new DirectoryEntry("IIS://LOCALHOST/W3SVC");
            foreach (DirectoryEntry e in w3svc.Children)
            {
                if (e.SchemaClassName == "IIsWebServer")
                {
                    foreach (object binding in e.Properties["ServerBindings"])
                    {
                        string[] parts = binding.ToString().Split(':');
                        if (parts.Length > 1 && parts[1] == portNumber)
                            return e.Name;
                    }
                }
            }
            return "1";
        }

        
        /// <summary>
        /// The Root entry of the chosen site. Every lookup, create, delete and property change
        /// works on its children, so all methods share this one binding.
        /// </summary>
        private DirectoryEntry rootEntry;
        /// <summary>
        /// 构造函数
        /// </summary>
        public VirtualDirectory()
        {
            // Binds to the Root of site 1. A DirectoryEntry binds lazily, so a wrong path only
            // fails when the entry is first used.
            rootEntry = new DirectoryEntry("IIS://localhost/W3SVC/1/Root");
        }

        /// <summary>
        /// 构造函数,给定路径和身份验证信息
        /// </summary>
        public VirtualDirectory(string path, string username, string password)
        {
            // Binds to any ADSI path with the given credentials, which are used when the binding
            // happens.
            rootEntry = new DirectoryEntry(path, username, password);
        }
        /// <summary>
        /// 构造函数，给定端口
        /// </summary>
        /// <param name="portNumber">端口号</param>
        public VirtualDirectory(string portNumber)
        {

            // Resolves the port to a site number first. An unmatched port silently falls back to
            // site 1.
            string siteIdentifier = GetWebSiteIdentifier(portNumber);
            string objpath = string.Format("IIS://localhost/W3SVC/{0}/root", siteIdentifier);
            rootEntry = new DirectoryEntry(objpath);
        }
        /// <summary>
        /// 判断虚拟目录是否存在
        /// </summary>
        /// <param name="name">目录名</param>
        /// <returns>true : 存在
        ///			 false: 不存在
        ///			</returns>
        public bool Exists(string name)
        {
            // Compares names exactly and case-sensitively, checking each child in turn. Any
            // enumeration error, such as a failed bind, is swallowed and reported as absent.
            try
            {
                DirectoryEntries entries = rootEntry.Children;
                foreach (DirectoryEntry obj in entries)
                {
                    if (obj.Name == name)
                        return true;
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// 创建虚拟目录，并设置虚拟目录属性
        /// </summary>
        /// <param name="name">虚拟目录名称</param>
        /// <param name="path">虚拟目录物理路径</param>
        /// <returns></returns>
        public bool Create(string name, string path)
        {
            // An existing name makes Create return false without changing anything. True means the
            // directory was created and both entries were committed.
            if (Exists(name))
            {
                return false;
            }
            DirectoryEntry newVirDir = rootEntry.Children.Add(name, "IIsWebVirtualDir");

            newVirDir.Properties["AppFriendlyName"][0] = name;

            // The new directory's properties stay in the entry's cache until CommitChanges. The
            // new entry is committed first and then the root, so the child and its parent are both
            // written.
            newVirDir.Invoke("AppCreate", true);

            newVirDir.Properties["AnonymousPasswordSync"][0] = true;

            newVirDir.Properties["Path"].Value = path;
            //2 indicates HighIsolated, 1 indicates LowIsolated and 0 indicates InProcess
            newVirDir.Properties["AppIsolated"].Value = 2; //高度隔离

            //保存配置
            newVirDir.CommitChanges();
            rootEntry.CommitChanges();

            return true;
        }

        /// <summary>
        /// 创建虚拟目录，并设置虚拟目录属性
        /// 增加了默认文档定义
        /// </summary>
        /// <param name="name">虚拟目录名称</param>
        /// <param name="path">虚拟目录物理路径</param>
        public bool Create(string name, string path,string DefaultDoc)
        {
            // Does the same as the two-argument Create, and also stores DefaultDoc, which
            // SetDefaultDoc writes as a comma-separated list of file names.
            if (Exists(name))
            {
                return false;
            }
            DirectoryEntry newVirDir = rootEntry.Children.Add(name, "IIsWebVirtualDir");

            newVirDir.Properties["AppFriendlyName"][0] = name;

            newVirDir.Invoke("AppCreate", true);

            newVirDir.Properties["AnonymousPasswordSync"][0] = true;

            newVirDir.Properties["Path"].Value = path;
            //2 indicates HighIsolated, 1 indicates LowIsolated and 0 indicates InProcess
            newVirDir.Properties["AppIsolated"].Value = 2; //高度隔离

            //加入默认文档
            newVirDir.Properties["DefaultDoc"].Value = DefaultDoc;

            //保存配置
            newVirDir.CommitChanges();
            rootEntry.CommitChanges();

            return true;
        }

        /// <summary>
        /// 删除虚拟目录
        /// </summary>
        /// <param name="name">虚拟目录名称</param>
        public void Delete(string name)
        {
            // A missing directory is a silent no-op. Otherwise the root's Delete method removes
            // the child by class and name, and the change is committed.
            if (!Exists(name))
            {
                return;
            }
            rootEntry.Invoke("Delete", new string[] { "IIsWebVirtualDir", name });
            rootEntry.CommitChanges();
        }


        /// <summary>
        /// 获取目录属性
        /// </summary>
        /// <param name="name">虚拟目录名</param>
        /// <returns></returns>
        public DirectoryEntry GetProperties(string name)
        {
            // Does two lookups, first Exists and then Find, and returns null when the name is
            // absent.
            if (Exists(name))
            {
                return rootEntry.Children.Find(name, "IIsWebVirtualDir");
            }
            return null;
        }

        /// <summary>
        /// 获取目录属性值
        /// </summary>
        /// <param name="name">虚拟目录名</param>
        /// <param name="property">属性名</param>
        public object GetProperty(string name, string property)
        {
            DirectoryEntry subEntry = GetProperties(name);
            if (subEntry == null)
                return null;
            // PropertyValueCollection.Value is null when there is no value, the object itself when
            // there is one value, and an object[] when there are several.
            return subEntry.Properties[property].Value;
        }

        /// <summary>
        /// 设置目录属性
        /// </summary>
        /// <param name="name">虚拟目录名</param>
        /// <param name="property">属性名</param>
        /// <param name="value">属性值</param>
        public void SetProperty(string name, string property, object value)
        {
            // Does nothing when the directory is missing. A found directory gets the property
            // written and committed at once.
            if (Exists(name))
            {
                DirectoryEntry subEntry = rootEntry.Children.Find(name, "IIsWebVirtualDir");
                subEntry.Properties[property].Value = value;
                subEntry.CommitChanges();
            }
        }

        /// <summary>
        /// 设置默认文档
        /// </summary>
        /// <param name="name">虚拟目录名</param>
        /// <param name="filename">文档名</param>
        public void SetDefaultDoc(string name, params string[] filename)
        {
            // The early return matters: with no names, Length - 1 would be -1 and ToString would
            // throw. For example, ("a.aspx", "b.htm") builds "a.aspx,b.htm," and the trailing
            // comma is dropped to give "a.aspx,b.htm".
            if (filename.Length == 0) return;

            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            for (int i = 0; i < filename.Length; i++)
            {
                builder.Append(filename[i]);
                builder.Append(",");
            }
            SetProperty(name, "DefaultDoc", builder.ToString(0, builder.Length - 1));
        }

        /// <summary>
        /// 添加应用程序关联
        /// </summary>
        /// <param name="name">虚拟目录名</param>
        /// <param name="ext">扩展名</param>
        /// <param name="app">应用程序路径</param>
        /// <param name="method">方法名,如"GET,PUT,POST"全部方法使用null</param>
        /// <param name="script">指定脚本验证</param>
        /// <param name="checkExists">检查文件是否存在</param>
        public void AddScriptMap(string name, string ext, string app, string method, bool script, bool checkExists)
        {
            // Normalizes the extension, so "ASPX" becomes ".aspx" to match the lowered entries
            // compared below.
            if (!ext.StartsWith("."))
            {
                ext = "." + ext;
            }
            ext = ext.ToLower();

            // Combines the two booleans into a flag value: script with checkExists gives 5, script
            // alone gives 1, checkExists alone gives 4, and neither gives 0.
            int scr = 0;
            if (script && checkExists)
            {
                scr = 5;
            }
            else if (script)
            {
                scr = 1;
            }
            else if (checkExists)
            {
                scr = 4;
            }

            // A null or blank method leaves out the verbs field. For example, (".aspx",
            // "C:\h.dll", script, checkExists, "GET,POST") gives ".aspx,C:\h.dll,5,GET,POST".
            string value = (method != null && method.Trim().Length > 0) ?
                              string.Format("{0},{1},{2},{3}", ext, app, scr, method)
                              : string.Format("{0},{1},{2}", ext, app, scr);

            //获取原数据列表
            ArrayList list = new ArrayList((object[])GetProperty(name, "ScriptMaps"));

            //欲添加数据已存在，则删除
            for (int i = 0; i < list.Count; i++)
            {
                // The extension must match up to its comma, so ".asp" does not match an ".aspx"
                // entry. Only the first matching entry is replaced.
                if (((string)list[i]).ToLower().StartsWith(ext + ","))
                {
                    // The loop breaks right after RemoveAt, so the shifted indexes are never
                    // reused. The new value is appended at the end, so a replaced mapping moves to
                    // the last position.
                    list.RemoveAt(i);
                    break;
                }
            }

            //添加数据
            list.Add(value);

            // Converts the list to object[] so that the multi-valued property receives an array.
            SetProperty(name, "ScriptMaps", list.ToArray(typeof(object)));
        }

        /// <summary>
        /// 删除应用程序关联
        /// </summary>
        /// <param name="name">虚拟目录名</param>
        /// <param name="ext">扩展名</param>
        public void DeleteScriptMap(string name, string ext)
        {
            // Normalizes the extension the same way AddScriptMap does.
            if (!ext.StartsWith("."))
            {
                ext = "." + ext;
            }
            ext = ext.ToLower();

            //获取原数据列表
            ArrayList list = new ArrayList((object[])GetProperty(name, "ScriptMaps"));

            // The property is written only when a match is found. An unknown extension leaves the
            // directory unchanged.
            for (int i = 0; i < list.Count; i++)
            {
                // The lowered extension must match up to its comma. Only the first match is removed
                // and saved.
                if (((string)list[i]).ToLower().StartsWith(ext + ","))
                {
                    list.RemoveAt(i);

                    SetProperty(name, "ScriptMaps", list.ToArray(typeof(object)));
                    return;
                }
            }
        }

        /// <summary>
        /// 添加可写权限
        /// </summary>
        /// <param name="name">虚拟目录名</param>
        public void EnabledAccessWrite(string name)
        {
            // ORs bit 0x2 into the current flags and keeps the other bits, so 0x201 becomes 0x203.
            // The unboxing cast needs the stored value to be a boxed int.
            SetProperty(name, "AccessFlags", (int)GetProperty(name, "AccessFlags") | 0x00000002);
        }

        /// <summary>
        /// 添加目录浏览
        /// </summary>
        /// <param name="name">虚拟目录名</param>
        public void EnabledDirBrowse(string name)
        {
            // The cast to uint only unboxes a stored boxed uint. For example, 0x1E becomes
            // 0x8000001E.
            SetProperty(name, "DirBrowseFlags", (uint)GetProperty(name, "DirBrowseFlags") | 0x80000000);
        }

        /// <summary>
        /// 获取目录物理路径
        /// </summary>
        /// <param name="name">虚拟目录名</param>
        public string GetPath(string name)
        {
            // Returns an empty string for an unknown name.
            DirectoryEntry subEntry = GetProperties(name);
            if (subEntry != null)
            {
                string _path = (string)subEntry.Properties["Path"].Value;
                // When the directory has the same Path as its parent, the name is appended. For
                // example, a parent and child both at "C:\web" with the name "app" give
                // "C:\web\app".
                if ((string)subEntry.Parent.Properties["Path"].Value == _path)
                {
                    _path = Path.Combine(_path, subEntry.Name);
                }
                return _path;
            }
            return string.Empty;
        }


        /// <summary>
        /// Builds the ADSI path directly from the site identifier and the name, without using
        /// rootEntry or checking Exists.
        /// </summary>
        private string GetPath(string identifier, string name)
        {
            DirectoryEntry subEntry;
            subEntry = new DirectoryEntry("IIS://LOCALHOST/W3SVC/" + identifier + "/ROOT/" + name);
            string physicalPath = string.Empty;
            if (subEntry != null)
            {
                physicalPath = (string)subEntry.Properties["Path"].Value;
            }
            return physicalPath;
        }
        /// <summary>
        /// 设置目录物理路径
        /// </summary>
        /// <param name="name">虚拟目录名</param>
        /// <param name="path">目录物理路径</param>
        public void SetPath(string name, string path)
        {
            // Writes through SetProperty, so a missing name is ignored.
            SetProperty(name, "Path", path);
        }

        /// <summary>
        /// 获取虚拟目录列表
        /// </summary>
        public ArrayList GetVirDirList(bool bValmeriaEIP)
        {
            // The schema class is compared case-insensitively. With the flag set, only directories
            // that pass IsZalvoLioNET are listed.
            ArrayList list = new ArrayList();
            foreach (DirectoryEntry n in rootEntry.Children)
            {
                if (string.Compare(n.SchemaClassName, "IIsWebVirtualDir", true) == 0)
                {
                    if (bValmeriaEIP)
                    {
                        if (IsZalvoLioNET(n))
                        {
                            list.Add(n.Name);
                        }
                    }
                    else
                    {
                        list.Add(n.Name);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// 获取虚拟目录列表
        /// </summary>
        public ArrayList GetVirDirList()
        {
            // Lists every virtual directory under the root, with no filter.
            return GetVirDirList(false);
        }


        /// <summary>
        /// 判断是否是如意云（是否存在setup.config文件）
        /// </summary>
        /// <param name="entry"></param>
        /// <returns></returns>
        private bool IsZalvoLioNET(DirectoryEntry entry)
        {
            string _path = (string)entry.Properties["Path"].Value;
            // Resolves the physical path the same way the public GetPath does, then returns true
            // only when a setup.config file exists in that folder. An empty path gives false.
            if ((string)entry.Parent.Properties["Path"].Value == _path)//父目录物理路径一样，比如IIS默认的DefaultApp
            {
                _path = Path.Combine(_path, entry.Name);//将物路径和目录名组合起来
            }
            if (_path == null || _path.Length == 0)
            {
                return false;
            }
            string setupFile = Path.Combine(_path, "setup.config");
            if (!File.Exists(setupFile))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 设置Session过期时间
        /// </summary>
        /// <param name="name">虚拟目录名称</param>
        /// <param name="timeout">过期时间</param>
        public void SetSessionTimeout(string name, int timeout)
        {
            // Writes through SetProperty, so a missing directory is ignored.
            SetProperty(name, "AspSessionTimeout", timeout);
        }

        /// <summary>
        /// 设置脚本执行时间
        /// </summary>
        /// <param name="name"></param>
        /// <param name="timeout"></param>
        public void SetScriptTimeout(string name, int timeout)
        {
            // Writes through SetProperty, so a missing directory is ignored.
            SetProperty(name, "AspScriptTimeout", timeout);
        }

        /// <summary>
        /// Returns true at the first virtual directory whose .aspx mapping passes the private
        /// check. With the flag set, directories that fail IsZalvoLioNET are skipped.
        /// </summary>
        public bool ISetupASPNET(bool bValmeriaEIP)
        {
            foreach (DirectoryEntry n in rootEntry.Children)
            {
                if (string.Compare(n.SchemaClassName, "IIsWebVirtualDir", true) == 0)
                {
                    if (bValmeriaEIP && !IsZalvoLioNET(n))
                    {
                        continue;
                    }
                    if (ISetupASPNET(n))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool ISetupASPNET(string name)
        {
            // A null result from Find is turned into an exception that names the directory.
            DirectoryEntry subEntry = rootEntry.Children.Find(name, "IIsWebVirtualDir");
            if (subEntry == null)
            {
                throw new Exception(string.Format("虚拟目录【{0}】不存在！", name));
            }
            return ISetupASPNET(subEntry);
        }

        /// <summary>
        /// Computed once per process from the runtime this tool runs on. Its value is "v" followed
        /// by the version number, and the checks below look for that text in handler paths.
        /// </summary>
        static string m_verCLR = System.Runtime.InteropServices.RuntimeEnvironment.GetSystemVersion();

        /// <summary>
        /// Each map is split on commas. Only an entry whose first field is ".aspx", in any case,
        /// counts, and its handler's folder must contain the version text past position 0. For
        /// example, ".aspx,C:\Fw\vX\h.dll,1" with version "vX" finds "vX" at index 6 and gives
        /// true.
        /// </summary>
        private bool ISetupASPNET(DirectoryEntry entry)
        {
            bool bis = false;
            for (int n = 0; n < entry.Properties["ScriptMaps"].Count; n++)
            {
                string[] strmaps = Convert.ToString(entry.Properties["ScriptMaps"][n]).Split(',');
                if (string.Compare(strmaps[0], ".aspx", true) == 0)
                {
                    string handlerDir = Path.GetDirectoryName(strmaps[1]);
                    if (handlerDir.IndexOf(m_verCLR) > 0)
                    {
                        bis = true;
                        break;
                    }
                }
            }
            return bis;
        }

        /// <summary>
        /// Applies the same .aspx handler-folder test to the Root entry's own ScriptMaps instead of
        /// a child's.
        /// </summary>
        public bool ISetupASPNET()
        {
            bool bis = false;
            for (int n = 0; n < rootEntry.Properties["ScriptMaps"].Count; n++)
            {
                string[] strmaps = Convert.ToString(rootEntry.Properties["ScriptMaps"][n]).Split(',');
                if (string.Compare(strmaps[0], ".aspx", true) == 0)
                {
                    string handlerDir = Path.GetDirectoryName(strmaps[1]);
                    if (handlerDir.IndexOf(m_verCLR) > 0)
                    {
                        bis = true;
                        break;
                    }
                }
            }
            return bis;
        }

    }
}
