/*
 * Works out, from AppSettings and the site root, the web-relative and physical paths of a
 * temporary folder and an upload folder, and keeps them in static fields. InitWebRootDir fills
 * these fields. RootPhysicalDir and createUploadFileDir only read them, so they depend on
 * InitWebRootDir having run first.
 */
using System;
using System.Linq;
using System.Web;

namespace ZalvoLio.Common
{
	/// <summary>
	/// Web相关的实用对象
	/// </summary>
	public static class WebUtility
	{		

		/// <summary>
		/// 站点的物理路径
		/// </summary>
		private static string _webrootdir; 

		/// <summary>
		/// 临时文件夹的物理路径
		/// </summary>
		private static string _tempuploaddir;

		/// <summary>
		/// 上传文件夹的物理路径
		/// </summary>
		private static string _uploaddir;

		/// <summary>
		/// 临时文件夹的相对路径
		/// </summary>
		private static string _reftempuploaddir;

		/// <summary>
		/// 上传文件夹的相对路径
		/// </summary>
		private static string _refuploaddir; 

		/// <summary>
		/// 当前站点的物理路径
		/// </summary>
		private static void InitWebRootDir()
		{
			// MapPath("~") gives the application root; a trailing backslash is added so
			// RootPhysicalDir always ends with a separator.
			_webrootdir = HttpContext.Current.Server.MapPath("~");
			if (!_webrootdir.EndsWith("\\")) //路径补齐
			{
				_webrootdir = string.Concat(_webrootdir, "\\");
			}

			// Falls back to "/TempFile/" when the setting is missing or blank, then forces a
			// leading and trailing '/', so "tmp" becomes "/tmp/".
			_reftempuploaddir = System.Configuration.ConfigurationManager.AppSettings["TempFileFolder"];
			if (string.IsNullOrWhiteSpace(_reftempuploaddir))
			{
				_reftempuploaddir = "/TempFile/";
			}
			if (!_reftempuploaddir.EndsWith("/"))
			{
				_reftempuploaddir = string.Concat(_reftempuploaddir, "/");
			}
			if (!_reftempuploaddir.StartsWith("/"))
			{
				_reftempuploaddir = string.Concat("/",_reftempuploaddir);
			}

			// The leading backslash is dropped because Path.Combine returns a rooted second
			// argument unchanged, which would discard the site root.
			_tempuploaddir = _reftempuploaddir.Replace('/', '\\');
			if (_tempuploaddir.StartsWith("\\"))
			{
				_tempuploaddir = _tempuploaddir.Substring(1);
			}
			_tempuploaddir = System.IO.Path.Combine(_webrootdir, _tempuploaddir); //临时文件夹物理路径

            // Same defaulting and normalization as the temporary folder, for the "FileFolder"
            // setting.
            _refuploaddir =System.Configuration.ConfigurationManager.AppSettings["FileFolder"];
            if (string.IsNullOrWhiteSpace(_refuploaddir))
            {
                _refuploaddir = "/UploadFolder/";
            }
			if (!_refuploaddir.EndsWith("/"))
			{
				_refuploaddir = string.Concat(_refuploaddir, "/");
			}
			if (!_refuploaddir.StartsWith("/"))
			{
				_refuploaddir = string.Concat("/", _refuploaddir);
			}

			_uploaddir = _refuploaddir.Replace('/', '\\');
			if (_uploaddir.StartsWith("\\"))
			{
				_uploaddir = _uploaddir.Substring(1);
			}
			_uploaddir = System.IO.Path.Combine(_webrootdir, _uploaddir); //上传文件夹物理路径 
		}

		/// <summary>
		/// 当前站点的物理路径
		/// </summary>
		public static string RootPhysicalDir
		{
			get {
				return _webrootdir;
			}
		}

		/// <summary>
		/// 创建当前日期的文件上传文件夹
		/// </summary>
		/// <param name="isTemp">要创建的是否临时文件夹</param>
		/// <param name="refPath">返回该文件夹的相对路径</param>
		/// <returns>返回该文件夹的物理路径</returns>
		public static string createUploadFileDir(bool isTemp,out string refPath)
		{
			string rootphydir = isTemp ? _tempuploaddir : _uploaddir;
			string rootrefdir = isTemp ? _reftempuploaddir : _refuploaddir;

			DateTime now = DateTime.Now;
			// Month and day are not zero-padded, so month 1 day 12 and month 11 day 2 both end in
			// "112" and share one folder.
			string folder = string.Format("{0}{1}{2}", now.Year, now.Month, now.Day);

			string dir = System.IO.Path.Combine(rootphydir, folder);
			if (!System.IO.Directory.Exists(dir))
			{
				System.IO.Directory.CreateDirectory(dir);
			}

			// The relative folder already ends with '/', so plain concatenation yields a web path
			// ending in '/'.
			refPath = rootrefdir + folder + "/";

			return dir;
		}

		static WebUtility()
		{

		}
	}
}
