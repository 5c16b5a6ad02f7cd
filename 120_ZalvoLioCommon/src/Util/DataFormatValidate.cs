using System.Text.RegularExpressions;
using ZalvoLio.Common.Exception;
using System.Text;

namespace ZalvoLio.Common.Util
{
    /// <summary>
    /// 数据格式验证工具
    /// </summary>
    public static class DataFormatValidate
    {
        /// <summary>
        /// 数字的正则表达式
        /// </summary>
        public const string regNumber = "^-?[0-9]+$";
        /// <summary>
        /// 小数的正则表达式
        /// </summary>
        public const string regDecimal = "^-?[0-9]+([.][0-9]+)?$"; 
        /// <summary>
        /// 验证中文的正则表达式
        /// </summary>
        public const string regCHZN = @"[\u0391-\uFFE5]";
        /// <summary>
        /// 验证URL的正则表达式
        /// </summary>
        public const string regUrl = @"^((http|https|ftp):\/\/){0,1}(\w+\.){1,3}(com|cn|net|gov|org|info|biz|hk){1,1}(\.cn)?(\/)?\w*"; 
        /// <summary>
        /// 验证Email的正则表达式
        /// </summary>
        public const string regEmail = @"^\S+@\S+$"; 
        /// <summary>
        /// 验证手机号的正则表达式
        /// </summary>
        public const string regMobileNo = @"^(\d{2,6}-?)?\d{4,11}$"; 
        /// <summary>
        /// 验证电话号码的正则表达式
        /// </summary>
        public const string regPhoneNo = @"^((0*\d{2,3}-?)|\(0*\d{2,3}\)-?)*\d{4,9}(-*\d{1,6})*$"; 
        /// <summary>
        /// 验证ip地址的正则表达式
        /// </summary>
        public const string regIpAddress = @"^([1-9]\d?|1\d{1,2}|2[0-4]?\d|25[0-5])\.((\d{1,2}|1\d{1,2}|2[0-4]?\d|25[0-5])\.){2}([1-9]\d?|1\d{1,2}|2[0-4]?\d|25[0-5])$"; 
        /// <summary>
        /// 验证非法的文件名(文件系统不兼容)
        /// </summary>
        public const string regInvalidFileName = "[\\*\\\\/:?<>|\"]";

        /// <summary>
        /// A comma-separated list of numbers. Each has an optional 2–6 digit prefix with an
        /// optional hyphen, then 3–11 digits, then an optional 1–6 digit extension, for example
        /// "010-1234567,12345-12".
        /// </summary>
        public const string regMultiPhone = @"^(\d{2,6}-?)?\d{3,11}(-?\d{1,6})?(,(\d{2,6}-?)?\d{3,11}(-?\d{1,6})?)*$";

        /// <summary>
        /// 是否为数字
        /// </summary>
        /// <param name="inputData"></param>
        /// <returns></returns>
        public static bool IsNumber(string inputData)
        {
            // Accepts an optional minus and digits only, with no plus sign, spaces or separators.
            // An empty string fails, and a null string makes Regex.IsMatch throw.
            return Regex.IsMatch(inputData, regNumber);
        }

        /// <summary>
        /// 是否为小数
        /// </summary>
        /// <param name="inputData"></param>
        /// <returns></returns>
        public static bool IsDecimal(string inputData)
        {
            // Needs digits on both sides of the point, so "1.5" passes and ".5" and "1." fail.
            return Regex.IsMatch(inputData, regDecimal);
        }


        /// <summary>
        /// 是否含有中文
        /// </summary>
        /// <param name="inputData"></param>
        /// <returns></returns>
        public static bool IsHasChineseChar(string inputData)
        {
            return Regex.IsMatch(inputData, regCHZN);
        }

        /// <summary>
        /// 是否为URL地址
        /// </summary>
        /// <param name="inputData">输入的URL</param>
        /// <returns></returns>
        public static bool IsUrl(string inputData)
        {
            // Only the start is anchored, so text after the matched host and path does not prevent
            // a match.
            return Regex.IsMatch(inputData, regUrl);
        }

        /// <summary>
        /// 是否为Email
        /// </summary>
        /// <param name="inputData">输入的Email</param>
        /// <returns></returns>
        public static bool IsEmail(string inputData)
        {
            // Needs only non-whitespace on both sides of an "@". Further "@" characters are also
            // accepted.
            return Regex.IsMatch(inputData, regEmail);
        }

        /// <summary>
        /// 计算字符串的长度（按照字节数计算，1个中文为两个字节）
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static int GetStringSize(string str)
        {
            // The byte count depends on the runtime's default encoding. Two bytes per Chinese
            // character holds only under a double-byte code page.
            return Encoding.Default.GetBytes(str).Length;
        }

        /// <summary>
        /// 验证是否为手机号格式
        /// </summary>
        /// <param name="inputData"></param>
        /// <returns></returns>
        public static bool IsMobileNo(string inputData)
        {
            return Regex.IsMatch(inputData, regMobileNo);
        }

        /// <summary>
        /// 验证是否为电话号码格式
        /// </summary>
        /// <param name="inputData">电话号码</param>
        /// <returns></returns>
        public static bool IsPhoneNo(string inputData)
        {
            return Regex.IsMatch(inputData, regPhoneNo);
        }

        public static bool IsMultiPhone(string inputData)
        {
            // With Multiline, ^ and $ match at line breaks, so the input passes if any single line
            // matches. IgnoreCase has no effect on digits.
            return Regex.IsMatch(inputData, regMultiPhone, RegexOptions.Multiline | RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// 是否为IP地址格式
        /// </summary>
        /// <param name="inputData">IP地址</param>
        /// <returns></returns>
        public static bool IsIpAddress(string inputData)
        {
            // The first and last parts cannot be 0 or start with 0. The middle parts may be 0.
            return Regex.IsMatch(inputData, regIpAddress);
        }

        /// <summary>
        /// 验证是否为合法的文件名
        /// </summary>
        /// <param name="inputData">输入的文件名</param>
        /// <returns></returns>
        public static bool IsFileName(string inputData)
        {
            // True when none of * \ / : ? < > | " occurs, so an empty string also counts as valid.
            return !Regex.IsMatch(inputData, regInvalidFileName);
        }
    }
}
