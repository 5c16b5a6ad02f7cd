/*
 * Extension methods that read a value from a parameter dictionary as text, an integer or a date,
 * returning null when the key is absent.
 */
using System;
using System.Collections.Generic;


namespace ZalvoLio.Mobile.Map
{
    public static class MobileParametersHandle
    {
         public static string ReadString(this IDictionary<string,object> par,string key)
        {
            if (par.ContainsKey(key))
                return par[key].ToString();
            return null;
        }

        public static int? ReadInt(this IDictionary<string, object> par, string key)
        {
            if (par.ContainsKey(key))
            {
                int i;
                // A value that is present but does not parse also gives null. For example, "12"
                // gives 12 and "abc" gives null.
                if (int.TryParse(par[key].ToString(), out i))
                {
                    return i;
                }
            }
            return null;
        }

        public static DateTime? ReadDateTime(this IDictionary<string, object> par, string key)
        {
            if (par.ContainsKey(key))
            {
                DateTime i;
                // Parsing uses the current culture's date formats.
                if (DateTime.TryParse(par[key].ToString(), out i))
                {
                    return i;
                }
            }
            return null;
        }
    }
}
