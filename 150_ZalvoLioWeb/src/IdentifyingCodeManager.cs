/*
 * Keeps issued identifying codes in one process-wide Hashtable reached through GetInstance, keyed
 * by the lowercased code so that lookups ignore case. GetNewCode creates and stores a code and,
 * under the same lock, purges codes that expired more than five minutes earlier. GetExistCode
 * looks a code up and Remove deletes it, and both return quietly on blank input.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Collections;

namespace ZalvoLio.Web
{
    public class IdentifyingCodeManager
    {
        private static IdentifyingCodeManager _instance;
        /// <summary>
        /// Maps lowercased code text to its IdentifyingCodeInfo; each access goes through a lock on
        /// this table.
        /// </summary>
        private Hashtable _codeCache = new Hashtable();

        private IdentifyingCodeManager() { }

        public static IdentifyingCodeManager GetInstance()
        {
            if (_instance == null)
            {
                _instance = new IdentifyingCodeManager();
            }
            return _instance;
        }

        public IdentifyingCodeInfo GetNewCode()
        {
            DateTime currentTime = DateTime.Now;

            // Expired keys are gathered first and removed in a second loop, because a Hashtable
            // cannot be changed while its Keys are being enumerated.
            List<string> toRemoveKeys = new List<string>();

            lock (_codeCache)
            {
                foreach (string key in _codeCache.Keys)
                {
                    // GetExistCode takes the same lock again; Monitor locks are re-entrant, so
                    // this nested call on the same thread does not block.
                    IdentifyingCodeInfo codeInfo = GetExistCode(key);
                    if (codeInfo != null && codeInfo.IsExpired)
                    {
                        // An expired code is kept five more minutes: one that expired at time T is
                        // purged by the first GetNewCode called after T plus five minutes.
                        if ((codeInfo.ExpiredTime.AddMinutes(5) < currentTime))
                        {
                            toRemoveKeys.Add(key);
                        }
                    }
                }

                foreach (string key in toRemoveKeys)
                {
                    _codeCache.Remove(key);
                }

                IdentifyingCodeInfo newInfo = new IdentifyingCodeInfo();
                // Hashtable.Add throws if the lowercased code is already present.
                _codeCache.Add(newInfo.Code.ToLower(), newInfo);

                return newInfo;
            }
        }

        public IdentifyingCodeInfo GetExistCode(string inputcode)
        {
            if (string.IsNullOrWhiteSpace(inputcode))
            {
                return null;
            }

            inputcode = inputcode.ToLower();
            lock (_codeCache)
            if (_codeCache.ContainsKey(inputcode))
            {
                return (IdentifyingCodeInfo)_codeCache[inputcode];
            }
            else
            {
                return null;
            }
        }

        public void Remove(string inputcode)
        {
            if (string.IsNullOrWhiteSpace(inputcode))
            {
                return;
            }

            inputcode = inputcode.ToLower();
            lock (_codeCache)
            if (_codeCache.ContainsKey(inputcode))
            {
                _codeCache.Remove(inputcode);
            }
        }

    }
}
