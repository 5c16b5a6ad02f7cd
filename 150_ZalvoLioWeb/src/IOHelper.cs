/*
 * Path helpers for the site's temporary files. GetTempFileName builds a name from the current time
 * plus a random number. GetTempFileFullName joins that name onto the application's physical path
 * and the TempFileFolder setting. CreateFolderFormFilePath creates the directory part of a path
 * before a file is written there.
 */
using System.IO;
using System.Web;
using System.Configuration;

namespace ZalvoLio.Web {

	public static class IOHelper {

		/// <summary>
		/// 根据文件名创建文件夹目录
		/// </summary>
		public static void CreateFolderFormFilePath(string path) {
			if (!string.IsNullOrEmpty(path)) {
			    // Removing the file name leaves the folder part; for example
			    // "D:\site\TempFile\a.tmp" becomes "D:\site\TempFile\". Null or empty input does
			    // nothing.
			    string folderPath = path.Replace(Path.GetFileName(path), "");
			    if (!Directory.Exists(folderPath)) {
			        Directory.CreateDirectory(folderPath);
			    }
			}
		}

        /// <summary>
        /// 获取服务器上某个临时文件的绝对路径
        /// </summary>
        /// <param name="tempFileName">临时文件名,只有文件名部分,要带扩展名</param>
        /// <returns></returns>
        public static string GetTempFileFullName(string tempFileName)
        {
            
            string tempFileFolder = ConfigurationManager.AppSettings["TempFileFolder"];
            if (string.IsNullOrEmpty(tempFileFolder))
            {
                tempFileFolder = "\\TempFile\\";
            }
            tempFileFolder=tempFileFolder.Replace("/", "\\");//全用windows格式的路径风格
            string basePath = HttpContext.Current.Request.PhysicalApplicationPath;
            if (!basePath.EndsWith("\\")) basePath += "\\";
            // Worked example: a setting of "/TempFile" becomes "\TempFile", then "TempFile", then
            // "TempFile\". With a base path of "D:\site" the result is "D:\site\TempFile\"
            // followed by the name.
            if (tempFileFolder.StartsWith("\\")) tempFileFolder = tempFileFolder.Substring(1);//第一个字符是\,去掉,避免拼接后出现重复的分隔符
            if (!tempFileFolder.EndsWith("\\")) tempFileFolder += "\\";
            string tempFileFullName = basePath + tempFileFolder + tempFileName;
            return tempFileFullName;
        }
        /// <summary>
        /// 获取服务器上某个临时文件的绝对路径
        /// </summary>
        /// <returns></returns>
        public static string GetTempFileFullName() {
            return GetTempFileFullName(GetTempFileName());            
        }


        /// <summary>
        /// 获取服务器可用的一个临时文件名，保证唯一性
        /// </summary>
        /// <returns></returns>
        public static string GetTempFileName(string extName=null) {
            var dt=System.DateTime.Now;
            // The time parts are concatenated without zero padding, then a random number from 100
            // to 998 (Next excludes its upper bound), then extName as given. extName must
            // therefore include its dot; a blank extName gives ".tmp".
            return string.Format("{0}{1}{2}{3}{4}{5}{6}{7}{8}",
                dt.Year,dt.Month,dt.Day,
                dt.Hour,dt.Minute,dt.Second,dt.Millisecond,
                new System.Random().Next(100, 999) ,
                string.IsNullOrWhiteSpace(extName)?".tmp":extName);
        }
	}

}
