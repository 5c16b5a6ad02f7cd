/*
 * Orders objects by their ToString text, comparing one character at a time by ASCII byte value,
 * behind the non-generic IComparer interface.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Tencent
{
    public class WxComparer : IComparer
    {
        #region IComparer 成员

        public int Compare(object x, object y)
        {
            char[] ax = x.ToString().ToArray();
            char[] ay = y.ToString().ToArray();
            // Only positions both strings share are compared: the loop runs over the shorter
            // array, or over ay when the lengths match, so indexing never passes either end.
            if (ax.Length < ay.Length)
            {
                for (int i = 0; i < ax.Length; i++)
                {
                    //ascill码越小，先排序
                    //使用获取字符的ASCILL码对应的整型值方法：
                    short tempx = System.Text.ASCIIEncoding.ASCII.GetBytes(ax[i].ToString())[0];
                    short tempy = System.Text.ASCIIEncoding.ASCII.GetBytes(ay[i].ToString())[0];
                    // For example, "ab" against "ac": 97 equals 97, then 98 is below 99, so the
                    // result is -1.
                    if (tempx < tempy)
                        return -1;
                    else if (tempx > tempy)
                        return 1;
                }
            }
            else
            {
                for (int i = 0; i < ay.Length; i++)
                {
                    short tempy = System.Text.ASCIIEncoding.ASCII.GetBytes(ay[i].ToString())[0];
                    short tempx = System.Text.ASCIIEncoding.ASCII.GetBytes(ax[i].ToString())[0];
                    if (tempx < tempy)
                        return -1;
                    else if (tempx > tempy)
                        return 1;
                }
            }
            return 0;
        }

        #endregion
    }
}
