/*
 * Holds one public string-to-string dictionary, item, which the constructor creates empty.
 */
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    public class SalaryBillRow
    {
       public Dictionary<string ,string > item;
        
       public SalaryBillRow()
        {
            item = new Dictionary<string, string>();
        }
    }
}
