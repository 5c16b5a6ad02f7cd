using System;

using ZalvoLio.Common.Exception;


namespace ZalvoLio.Common.Util
{
    /// <summary>
    /// 与Crm数字表示格式相关的方法类
    /// </summary>
    public partial class CRMBusinessUtil
    {
        #region CRM数字格式化方法
        /// <summary>
        /// Rounds to scale decimals through the "N" format and then strips commas. Under a culture
        /// with comma grouping and a dot decimal, 1234.567m with scale 2 becomes "1,234.57" and
        /// then "1234.57". Group separators other than a comma stay in the output.
        /// </summary>
        public static string ToCrmNumberic(decimal num, int scale = 2)
        {
            // A negative scale would build a format string such as "N-1", so it is rejected with a
            // BusinessException before any formatting.
            if (scale < 0)
                throw new BusinessException("无效的小数位数");

            // "N0" is the same string the else branch would build for scale 0, so both branches
            // give the same result.
            if (scale == 0)
                return num.ToString("N0").Replace(",", "");
            else
                return num.ToString("N" + scale.ToString()).Replace(",", "");
        }
        /// <summary>
        /// Null gives an empty string; a value is passed on with the same scale, so the
        /// negative-scale check still applies.
        /// </summary>
        public static string ToCrmNumberic(decimal? num, int scale = 2)
        {
            if (num.HasValue == false)
                return string.Empty;

            return ToCrmNumberic(num.Value, scale);
        }
        /// <summary>
        /// Same steps as the decimal overload, applied to the double's value.
        /// </summary>
        public static string ToCrmNumberic(double num, int scale = 2)
        {
            if (scale < 0)
                throw new BusinessException("无效的小数位数");

            if (scale == 0)
                return num.ToString("N0").Replace(",", "");
            else
                return num.ToString("N" + scale.ToString()).Replace(",", "");
        }
        public static string ToCrmNumberic(double? num, int scale = 2)
        {
            if (num.HasValue == false)
                return string.Empty;

            return ToCrmNumberic(num.Value, scale);
        }
        public static string ToCrmNumberic(object num, int scale = 2)
        {
            try
            {
                return ToCrmNumberic(Convert.ToDouble(num), scale);
            }
            catch
            {
                return string.Empty;
            }
        }
        #endregion

        #region CRM金额格式化方法
        /// <summary>
        /// Unlike ToCrmNumberic, the "C" format keeps the culture's currency symbol and group
        /// separators; scale 0 rounds to whole units.
        /// </summary>
        public static string ToCrmMoney(decimal num, int scale = 2)
        {
            if (scale < 0)
                throw new BusinessException("无效的小数位数");

            if (scale == 0)
                return string.Format("{0:C0}", num);
            else
                return string.Format("{0:C" + scale.ToString() + "}", num);
        }

        /// <summary>
        /// Null gives an empty string; otherwise it delegates with the same scale and the same
        /// negative-scale check.
        /// </summary>
        public static string ToCrmMoney(decimal? num, int scale = 2)
        {
            if (num.HasValue == false)
                return string.Empty;

            return ToCrmMoney(num.Value, scale);
        }
        public static string ToCrmMoney(double num, int scale = 2)
        {
            if (scale < 0)
                throw new BusinessException("无效的小数位数");

            if (scale == 0)
                return string.Format("{0:C0}", num);
            else
                return string.Format("{0:C" + scale.ToString() + "}", num);
        }

        public static string ToCrmMoney(double? num, int scale = 2)
        {
            if (num.HasValue == false)
                return string.Empty;

            return ToCrmMoney(num.Value, scale);
        }

        /// <summary>
        /// Same conversion as the object overload of ToCrmNumberic. Null becomes a currency zero,
        /// and a failed conversion or a negative scale both give "".
        /// </summary>
        public static string ToCrmMoney(object num, int scale = 2)
        {
            try
            {
                return ToCrmMoney(Convert.ToDouble(num), scale);
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 格式化货币
        /// </summary>
        /// <param name="o"></param>
        /// <param name="isShowCurrencySign"></param>
        /// <param name="showZeroWithEmpty"></param>
        /// <returns></returns>
        public static string FormatCurrency(object o, bool isShowCurrencySign = true, bool showZeroWithEmpty = false)
        {
            // Null is handled first, so the zero check below never sees it.
            if (o == null)
                return string.Empty;

            // Conversion uses Convert.ToDecimal. A value that fails to convert leaves num at zero,
            // so it is also shown as an empty string.
            if (showZeroWithEmpty)
            {
                decimal num = decimal.Zero;
                try { num = Convert.ToDecimal(o); }
                catch { }
                if (num == decimal.Zero)
                    return string.Empty;
            }


            // The original o is formatted, not the converted num. string.Format applies "C2" or
            // "N2" only to formattable values, so a numeric string is output unchanged.
            if (isShowCurrencySign)
                return string.Format("{0:C2}", o);

            // Without the sign, the output has two decimals with commas stripped, matching
            // ToCrmNumberic at its default scale.
            return string.Format("{0:N2}", o).Replace(",", "");
        }
        #endregion
    }
}
