/*
 * Parses the text scanned from a check-in QR code into a business object type, an object id and an
 * optional creation time. The text is split on '|' into two or three parts. Any other count, or a
 * blank type or id, raises BusinessException, and so does a third part that is not in
 * yyyyMMddHHmmss form.
 */
using System;
using System.Globalization;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;

namespace ZalvoLio.QRCode
{
    /// <summary>
    /// 签到二维码：文本为 "业务对象|对象ID|生成时间(yyyyMMddHHmmss)"，业务对象为其存储名（CrmBizObjectTypeDBMap），生成时间可省略。
    /// </summary>
    public static class QRCodeManager
    {
        /// <summary>
        /// 二维码生成时间格式
        /// </summary>
        private const string MakeDateTimeFormat = "yyyyMMddHHmmss";

        /// <summary>
        /// 从扫描结果取出业务对象类型、对象ID和二维码生成时间
        /// </summary>
        public static void GetQrCodeValue(string qrCodeText, out CrmBizObjectType objectType, out string objectTypeId, out DateTime? makeDateTime)
        {
            string[] parts = (qrCodeText ?? string.Empty).Trim().Split('|');
            // "X|42" gives two parts and passes; "X|42|a|b" and "|42" are rejected.
            if (parts.Length < 2 || parts.Length > 3 || string.IsNullOrWhiteSpace(parts[0]) || string.IsNullOrWhiteSpace(parts[1]))
                throw new BusinessException(string.Format("不是签到二维码：{0}", qrCodeText));

            objectType = CrmBizObjectTypeDBMap.FromDBString(parts[0].Trim());
            objectTypeId = parts[1].Trim();
            makeDateTime = null;
            // A blank third part, as in "X|42|", leaves the time null instead of failing.
            if (parts.Length == 3 && parts[2].Trim().Length > 0)
            {
                DateTime made;
                if (!DateTime.TryParseExact(parts[2].Trim(), MakeDateTimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out made))
                    throw new BusinessException(string.Format("签到二维码的生成时间不正确：{0}", parts[2]));
                makeDateTime = made;
            }
        }
    }
}
