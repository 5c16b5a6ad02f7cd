/*
 * Turns HTTP compression on or off through the IIS metabase. Enable first makes sure the
 * compression DLL is registered and enabled as a web service extension. It then writes the shared
 * compression parameters, and writes identical scheme settings into both the gzip and the deflate
 * entries, committing each entry separately. Disable disables the extension if one is registered
 * for the DLL, then clears the static, on-demand and dynamic flags in the same three entries.
 * Entry lookup, the three metabase paths, the file system check and the guest account name are
 * inherited from WebObjectBase.
 */
using System;
using System.DirectoryServices;
using System.Security.AccessControl;
using System.IO;

namespace ZalvoLio.IISComponent
{
    /// <summary>
    /// GZip压缩管理器
    /// </summary>
    public sealed class GZipManager : WebObjectBase
    {
        /// <summary>
        /// Full path of the compression DLL. It is the key used to find an existing extension
        /// registration, and the image path registered when none exists.
        /// </summary>
        public string GzipDLLPath { get; set; }

        public GZipManager() {
            // Defaults to inetsrv\gzip.dll under the system directory, for example
            // C:\Windows\system32\inetsrv\gzip.dll. Set it before calling Enable or Disable to use
            // another DLL.
            GzipDLLPath = Path.Combine(Environment.SystemDirectory, @"inetsrv\gzip.dll");
        }

        #region 开启GZIP服务
        /// <summary>
        /// 开启GZIP服务
        /// </summary>
        /// <param name="cfg">GZip配置参数设置</param>
        public void Enable(GZipConfigInfo cfg)
        {
            DirectoryEntry deTemp;

            WebServiceExtManager webExtManager = new WebServiceExtManager();

            //判断GZip的DLL是否已添加
            if (webExtManager.IsExist(GzipDLLPath))
            {
                // An existing registration is found by DLL path to get its name, and only its
                // enabled state changes. cfg.WebServiceExtName, IsAllowDeleteByUI and IsEnable
                // play no part in this branch.
                webExtManager.Enable(webExtManager.GetName(GzipDLLPath));
            }
            else
            {
                // For a new registration, "GZIP" is passed as the second argument, alongside the
                // configured name, the DLL path and the two flags.
                webExtManager.Add(cfg.WebServiceExtName,
                        "GZIP",
                        GzipDLLPath,
                        cfg.IsAllowDeleteByUI, cfg.IsEnable);
            }

            #region //压缩设置
            // Each of the three entries is written only if it can be opened. A null entry silently
            // skips its block, and the later blocks still run.
            deTemp = GetDirectoryEntry(GetCompressionParametersPathString());
            if (deTemp != null)
            {
                //压缩临时文件存储目录
                if (!string.IsNullOrEmpty(cfg.CachePath))
                {
                    //压缩临时文件存储目录创建
                    CreateGzipCacheFolder(cfg.CachePath);

                    // The folder is created and its permissions set before the metabase points to
                    // it. A failure there throws before HcCompressionDirectory changes.
                    deTemp.Properties["HcCompressionDirectory"].Value = cfg.CachePath;
                }

                //启用动态压缩
                deTemp.Properties["HcDoDynamicCompression"].Value = cfg.DynamicCompressionEnable ? 1 : 0;

                //启用静态压缩
                deTemp.Properties["HcDoStaticCompression"].Value = cfg.StaticCompressionEnable ? 1 : 0;

                // When limiting is off, only the flag is cleared and the previous
                // HcMaxDiskSpaceUsage stays in the metabase. The byte value is computed in int, so
                // it fits only for caps up to 2047 MB.
                if (cfg.DiskSpaceLimitingEnable)
                {
                    //启用磁盘空间限制
                    deTemp.Properties["HcDoDiskSpaceLimiting"].Value = 1;

                    //设置压缩文件临时目录最大空间
                    deTemp.Properties["HcMaxDiskSpaceUsage"].Value = cfg.MaxDiskSpaceUsage * 1024 * 1024;
                }
                else
                {
                    deTemp.Properties["HcDoDiskSpaceLimiting"].Value = 0;
                }

                // Values assigned through Properties stay on the entry until CommitChanges writes
                // them to the metabase.
                deTemp.CommitChanges();
            }
            #endregion

            #region//Gzip设置
            // The static-compression switch also drives on-demand compression, so the two are
            // always on or off together.
            deTemp = GetDirectoryEntry(GetGzipCompressionPathString());
            if (deTemp != null)
            {
                //启用静态压缩
                deTemp.Properties["HcDoStaticCompression"].Value = cfg.StaticCompressionEnable ? 1 : 0;

                //启用重新压缩
                deTemp.Properties["HcDoOnDemandCompression"].Value = cfg.StaticCompressionEnable ? 1 : 0;

                //压缩等级
                deTemp.Properties["HcOnDemandCompLevel"].Value = cfg.StaticCompressionLevel;

                //设置静态文件压缩后缀名
                deTemp.Properties["HcFileExtensions"].Value = cfg.StaticFileExtensions;

                //启用动态压缩
                deTemp.Properties["HcDoDynamicCompression"].Value = cfg.DynamicCompressionEnable ? 1 : 0;

                //设置动态文件压缩后缀名
                deTemp.Properties["HcScriptFileExtensions"].Value = cfg.DynamicFileExtensions;

                //动态压缩等级
                deTemp.Properties["HcDynamicCompressionLevel"].Value = cfg.DynamicCompressionLevel;

                deTemp.CommitChanges();
            }
            #endregion

            #region//Deflate设置
            // Deflate receives exactly the same values as the gzip block; edit both blocks
            // together to keep the two schemes matching.
            deTemp = GetDirectoryEntry(GetDeflateCompressionPathString());
            if (deTemp != null)
            {
                //启用静态压缩
                deTemp.Properties["HcDoStaticCompression"].Value = cfg.StaticCompressionEnable ? 1 : 0;

                //启用重新压缩
                deTemp.Properties["HcDoOnDemandCompression"].Value = cfg.StaticCompressionEnable ? 1 : 0;

                //压缩等级
                deTemp.Properties["HcOnDemandCompLevel"].Value = cfg.StaticCompressionLevel;

                //设置静态文件压缩后缀名
                deTemp.Properties["HcFileExtensions"].Value = cfg.StaticFileExtensions;

                //启用动态压缩
                deTemp.Properties["HcDoDynamicCompression"].Value = cfg.DynamicCompressionEnable ? 1 : 0;

                //设置动态文件压缩后缀名
                deTemp.Properties["HcScriptFileExtensions"].Value = cfg.DynamicFileExtensions;

                //动态压缩等级
                deTemp.Properties["HcDynamicCompressionLevel"].Value = cfg.DynamicCompressionLevel;

                deTemp.CommitChanges();
            }
            #endregion
        }
        #endregion

        #region 关闭GZIP服务
        /// <summary>
        /// 关闭GZIP服务
        /// </summary>
        public void Disable()
        {
            // The extension is looked up by DLL path; an empty name means none is registered, and
            // the disable step is skipped.
            WebServiceExtManager webExtManager = new WebServiceExtManager();
            //关闭GZip的DLL
            string ExtName = webExtManager.GetName(GzipDLLPath);
            if (!string.IsNullOrEmpty(ExtName))
            {
                webExtManager.Disable(ExtName);
            }

            DirectoryEntry deTemp;

            #region//压缩设置
            // Only the on/off flags are cleared. The cache folder, disk limit, levels and
            // extension lists stay as Enable left them.
            deTemp = GetDirectoryEntry(GetCompressionParametersPathString());

            //不启用动态压缩
            deTemp.Properties["HcDoDynamicCompression"].Value = 0;

            //不启用静态压缩
            deTemp.Properties["HcDoStaticCompression"].Value = 0;

            deTemp.CommitChanges();
            #endregion

            #region//Gzip设置
            // Gzip and deflate each get the same three flags cleared.
            deTemp = GetDirectoryEntry(GetGzipCompressionPathString());

            //不启用静态压缩
            deTemp.Properties["HcDoStaticCompression"].Value = 0;

            //不启用重新压缩
            deTemp.Properties["HcDoOnDemandCompression"].Value = 0;

            //不启用动态压缩
            deTemp.Properties["HcDoDynamicCompression"].Value = 0;

            deTemp.CommitChanges();
            #endregion

            #region//Deflate设置
            deTemp = GetDirectoryEntry(GetDeflateCompressionPathString());

            //不启用静态压缩
            deTemp.Properties["HcDoStaticCompression"].Value = 0;

            //不启用重新压缩
            deTemp.Properties["HcDoOnDemandCompression"].Value = 0;

            //不启用动态压缩
            deTemp.Properties["HcDoDynamicCompression"].Value = 0;

            deTemp.CommitChanges();
            #endregion
        }
        #endregion

        #region 私有函数
        /// <summary>
        /// 压缩临时文件夹创建
        /// </summary>
        /// <param name="path"></param>
        private void CreateGzipCacheFolder(string path)
        {
            // Guard for direct callers; Enable already checks the path before calling this.
            if (string.IsNullOrEmpty(path)) return;

            if (!Directory.Exists(path))
            {
                // CreateDirectory also creates any missing parent folders.
                Directory.CreateDirectory(path);
            }

            // Passes the first character of the path, which is the drive letter for a path such as
            // D:\GzipCache. ACLs are set only on NTFS volumes; on other file systems the folder is
            // just created.
            if (GetFileSystem(path.Substring(0, 1)) == "NTFS")
            {
                DirectoryInfo df = new DirectoryInfo(path);
                DirectorySecurity dSecurity = df.GetAccessControl();
                // Grants the internet guest account full control with InheritOnly, so the rule
                // applies to files and subfolders created inside the cache folder, not to the
                // folder itself.
                FileSystemAccessRule fsar = new FileSystemAccessRule(
                    GetInternetGuestAccountName(),
                    FileSystemRights.FullControl,
                    InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit,
                    PropagationFlags.InheritOnly,
                    AccessControlType.Allow);

                // The rule is added to the in-memory descriptor; nothing changes on disk until
                // SetAccessControl writes the descriptor back.
                dSecurity.AddAccessRule(fsar);
                bool isModified;
                dSecurity.ModifyAccessRule(AccessControlModification.Add,
                    fsar, out isModified);
                df.SetAccessControl(dSecurity);
            }
        }
        #endregion
    }
}
