/*
 * Wraps a native Rockey4 licence-key library through one P/Invoke entry point. That entry point
 * takes a function code, a handle, two 32-bit and four 16-bit values by reference, and a text
 * buffer. Every read or write searches for the first key that answers the built-in passwords,
 * opens it, transfers a fixed-length block at a fixed address, and closes it, so no handle is kept
 * between calls. ReadContent and WriteContent map named flags to address and length pairs. The
 * public checks then interpret the returned text as a product prefix, a registration flag, a use
 * flag with its date, and a numeric user count. Read failures are reported as false or as a fixed
 * label.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace ZalvoLio.Frame.Config
{
    /// <summary>
    /// Access to the Rockey4 licence key.
    /// </summary>
    public class Dog
    {
        //Functions of Rockey4
        private const ushort RY_FIND = 1;		//int Rockey(1,handle,&lp1,&lp2,p1,p2,p3,p4,buffer)
        /// <summary>
        /// Used after RY_FIND to move on to the next attached key, passing the same passwords
        /// again.
        /// </summary>
        private const ushort RY_FIND_NEXT = 2;
        private const ushort RY_OPEN = 3;		//Rockey(3,handle,&lp1,&lp2,p1,p2,p3,p4,buffer)
        private const ushort RY_CLOSE = 4;		//Rockey(4,handle,&lp1,&lp2,p1,p2,p3,p4,buffer)
        private const ushort RY_READ = 5;		//Rockey(5,handle,&lp1,&lp2,p1,p2,0,0,buffer)
        private const ushort RY_WRITE = 6;		//Rockey(6,handle,&lp1,&lp2,p1,p2,0,0,buffer)
        private const ushort RY_RANDOM = 7;		//Rockey(7,handle,&lp1,lp2,p1,p2,0,0,buffer)
        private const ushort RY_SEED = 8;		//Rockey(8,index,&lp1,lp2,p1,p2,0,0,buffer)
        private const ushort RY_WRITE_USERID = 9; //Rockey(9,handle,&lp1,&lp2,p1,p2,p3,p4,buffer)
        private const ushort RY_READ_USERID = 10;	//Rockey(10,handle,&lp1,&lp2,p1,p2,p3,p4,buffer)
        private const ushort RY_SET_MOUDLE = 11;	//Rockey(11,handle,buffer,0,p1,p2,p3,p4,buffer1)
        private const ushort RY_CHECK_MOUDLE = 12;//Rockey(12,handle,buffer,0,p1,p2,p3,p4,buffer1)
        private const ushort RY_WRITE_ARITHMETIC = 13; //Rockey(13,handle,&lp1,buffer,p1,1,0,0,0)
        private const ushort RY_CALCULATE1 = 14;	//Rockey(14,handle,*32,*buffer,p1,p2,p3,p4,&result)
        private const ushort RY_CALCULATE2 = 15;	//Rockey(15,handle,*8,*buffer,p1,p2,p3,p4,&result)
        private const ushort RY_CALCULATE3 = 16;	//Rockey(16,handle,*8,*buffer,p1,p2,1,0,&result)
        private const ushort RY_DECREASE = 17;//Rockey(17,handle,buffer,0,p1,p2,0,0,&result)

        /// <summary>
        /// Status codes returned by Rockey. The search loops only distinguish ERR_SUCCESS and
        /// ERR_NOMORE; any other code moves on to the next attempt. The open, read and write steps
        /// treat any code except success as failure.
        /// </summary>
        private const ushort ERR_SUCCESS = 0;
        private const ushort ERR_NO_PARALLEL_PORT = 1;
        private const ushort ERR_NO_DRIVER = 2;
        private const ushort ERR_NO_ROCKEY = 3;
        private const ushort ERR_INVALID_PASSWORD = 4;
        private const ushort ERR_INVALID_PASSWORD_OR_ID = 5;
        private const ushort ERR_SETID = 6;
        private const ushort ERR_INVALID_ADDR_OR_SIZE = 7;
        private const ushort ERR_UNKNOWN_COMMAND = 8;
        private const ushort ERR_NOTBELEVEL3 = 9;
        private const ushort ERR_READ = 10;
        private const ushort ERR_WRITE = 11;
        private const ushort ERR_RANDOM = 12;
        private const ushort ERR_SEED = 13;
        private const ushort ERR_CALCULATE = 14;
        private const ushort ERR_NO_OPEN = 15;
        private const ushort ERR_OPEN_OVERFLOW = 16;
        private const ushort ERR_NOMORE = 17;
        private const ushort ERR_NEED_FIND = 18;
        private const ushort ERR_DECREASE = 19;
        private const ushort ERR_AR_BADCOMMAND = 20;
        private const ushort ERR_AR_UNKNOWN_OPCODE = 21;
        private const ushort ERR_AR_WRONGBEGIN = 22;
        private const ushort ERR_AR_WRONG_END = 23;
        private const ushort ERR_AR_VALUEOVERFLOW = 24;
        private const ushort ERR_UNKNOWN = 0xFFFF;
        private const ushort ERR_RECEIVE_NULL = 0x100;
        private const ushort ERR_PRNPORT_BUSY = 0x101;
        /// <summary>
        /// Passwords passed in the first two short parameters of every find and open call. PW3 and
        /// PW4 are never referenced, because the calls pass literal zeros instead.
        /// </summary>
        private const ushort PW1 = 12350;
        private const ushort PW2 = 62012;
        private const ushort PW3 = 0;
        private const ushort PW4 = 0;

        //the Index Falg 
        private const int ReadDogInfo = 1;   //500,18
        private const int ReadUserCount = 2; //530,4
        /// <summary>
        /// Reads the first 10 of the 18 characters that ReadDogInfo reads at the same address.
        /// </summary>
        private const int ReadDogSN = 3;   //500,10
        private const int ReadRegFlag = 4; //40,2
        private const int ReadUseDate = 5; //130,10
        /// <summary>
        /// The use flag shares its region with the use date. WriteUseDate stores "UD" at 128–129
        /// and the short date from 130 on, which is where ReadUseDate reads 10 characters.
        /// </summary>
        private const int ReadIsUse = 6;//128,2

        private const int WriteDogRegDate = 1;
        private const int WriteDogUseDate = 2;

        /// <summary>
        /// Every argument after the function code is passed by ref, so the native call can write
        /// back the handle and results. With CharSet.Ansi the StringBuilder is marshalled as a
        /// single-byte string, so ASCII text maps one character to one byte of key memory.
        /// </summary>
        [DllImport("Ry4SForZalvoLio.dll", CharSet = CharSet.Ansi)]
        private static extern ushort Rockey(ushort fcode, ref ushort handle, ref uint lp1, ref uint lp2,
                         ref ushort p1, ref ushort p2, ref ushort p3, ref ushort p4,
                         System.Text.StringBuilder buffer);

        /// <summary>
        /// Checks whether a licence key is present.
        /// </summary>
        /// <returns>bool</returns>
        public static bool DogExists()
        {
            ushort handle = 0; uint lp1 = 0; uint lp2 = 0;
            ushort pw1, pw2, pw3, pw4, ret;
            StringBuilder buffer = new StringBuilder(1024);
            pw1 = PW1; pw2 = PW2; pw3 = 0; pw4 = 0;
            // The first attempt uses RY_FIND and the next 15 use RY_FIND_NEXT. The method returns
            // true on the first success and false on ERR_NOMORE or after 16 attempts with no
            // answer.
            for (int t = 0; t < 16; t++)
            {
                if (t == 0)
                {
                    ret = Rockey(Dog.RY_FIND, ref handle, ref lp1, ref lp2, ref pw1, ref pw2, ref pw3, ref pw4, buffer);
                    if (ret == Dog.ERR_NOMORE) return false;
                    if (ret == Dog.ERR_SUCCESS) return true;
                }
                else
                {
                    ret = Rockey(Dog.RY_FIND_NEXT, ref handle, ref lp1, ref lp2, ref pw1, ref pw2, ref pw3, ref pw4, buffer);
                    if (ret == Dog.ERR_NOMORE) return false;
                    if (ret == Dog.ERR_SUCCESS) return true;
                }
            }
            return false;
        }
        #region Read and write key content
        /// <summary>
        /// The handle filled in by the search is the one that open, read and close reuse. After the
        /// key is opened, pw1 and pw2 are reloaded with the address and length for RY_READ.
        /// </summary>
        private static bool ReadDogContent(ushort Address, ushort len, out string content)
        {
            content = string.Empty;
            ushort handle = 0; uint lp1 = 0; uint lp2 = 0;
            ushort pw1, pw2, pw3, pw4, ret;
            StringBuilder buffer = new StringBuilder(1024);
            pw1 = PW1; pw2 = PW2; pw3 = 0; pw4 = 0;

            for (int t = 0; t < 16; t++)
            {
                if (t == 0)
                {
                    ret = Rockey(Dog.RY_FIND, ref handle, ref lp1, ref lp2, ref pw1, ref pw2, ref pw3, ref pw4, buffer);
                    if (ret == Dog.ERR_NOMORE) return false;
                    if (ret == Dog.ERR_SUCCESS) break;
                }
                else
                {
                    ret = Rockey(Dog.RY_FIND_NEXT, ref handle, ref lp1, ref lp2, ref pw1, ref pw2, ref pw3, ref pw4, buffer);
                    if (ret == Dog.ERR_NOMORE) return false;
                    if (ret == Dog.ERR_SUCCESS) break;
                }
            }
            ret = Rockey(Dog.RY_OPEN, ref handle, ref lp1, ref lp2, ref pw1, ref pw2, ref pw3, ref pw4, buffer);
            if (ret != Dog.ERR_SUCCESS) return false;

            // The capacity is set to len so the marshalled buffer matches the requested block.
            // ToString(0, len) then needs at least len characters in the buffer, or it throws.
            buffer.Capacity = len;
            // Address and length travel in the first two short parameters, matching the RY_READ
            // call form noted above.
            pw1 = Address; pw2 = len; pw3 = 0; pw4 = 0;
            ret = Rockey(Dog.RY_READ, ref handle, ref lp1, ref lp2, ref pw1, ref pw2, ref pw3, ref pw4, buffer);
            if (ret != Dog.ERR_SUCCESS) return false;
            content = buffer.ToString(0, len);
            // The close status is not checked, because the data has already been read
            // successfully.
            Rockey(Dog.RY_CLOSE, ref handle, ref lp1, ref lp2, ref pw1, ref pw2, ref pw3, ref pw4, buffer);

            return true;
        }
        /// <summary>
        /// Uses the same search-and-open sequence as ReadDogContent. The content is then appended
        /// to the buffer, which has held nothing since construction, and RY_WRITE sends len bytes
        /// to Address.
        /// </summary>
        private static bool WriteDog(ushort Address, ushort len, string content)
        {
            ushort handle = 0; uint lp1 = 0; uint lp2 = 0;
            ushort pw1, pw2, pw3, pw4, ret;
            StringBuilder buffer = new StringBuilder(1024);
            pw1 = PW1; pw2 = PW2; pw3 = 0; pw4 = 0;

            for (int t = 0; t < 16; t++)
            {
                if (t == 0)
                {
                    ret = Rockey(Dog.RY_FIND, ref handle, ref lp1, ref lp2, ref pw1, ref pw2, ref pw3, ref pw4, buffer);
                    if (ret == Dog.ERR_NOMORE) return false;
                    if (ret == Dog.ERR_SUCCESS) break;
                }
                else
                {
                    ret = Rockey(Dog.RY_FIND_NEXT, ref handle, ref lp1, ref lp2, ref pw1, ref pw2, ref pw3, ref pw4, buffer);
                    if (ret == Dog.ERR_NOMORE) return false;
                    if (ret == Dog.ERR_SUCCESS) break;
                }
            }
            ret = Rockey(Dog.RY_OPEN, ref handle, ref lp1, ref lp2, ref pw1, ref pw2, ref pw3, ref pw4, buffer);
            if (ret != Dog.ERR_SUCCESS) return false;
            pw1 = Address; pw2 = len; pw3 = 0; pw4 = 0;
            buffer.Capacity = 0;
            buffer.Append(content);
            ret = Rockey(Dog.RY_WRITE, ref handle, ref lp1, ref lp2, ref pw1, ref pw2, ref pw3, ref pw4, buffer);
            if (ret != Dog.ERR_SUCCESS) return false;
            Rockey(Dog.RY_CLOSE, ref handle, ref lp1, ref lp2, ref pw1, ref pw2, ref pw3, ref pw4, buffer);
            return true;
        }
        /// <summary>
        /// Translates a read flag into an address and length. For example, ReadUserCount gives 530
        /// and 4. A flag that is not listed leaves both values at 0, so a zero-length read at
        /// address 0 is attempted.
        /// </summary>
        private static bool ReadContent(int Flag, out string Content)
        {
            ushort address = 0;
            ushort len = 0;
            switch (Flag)
            {
                case ReadDogInfo:
                    address = 500;
                    len = 18;
                    break;
                case ReadDogSN:
                    address = 500;
                    len = 10;
                    break;
                case ReadRegFlag:
                    address = 40;
                    len = 2;
                    break;
                case ReadUseDate:
                    address = 130;
                    len = 10;
                    break;
                case ReadUserCount:
                    address = 530;
                    len = 4;
                    break;
                case ReadIsUse:
                    address = 128;
                    len = 2;
                    break;
            }
            return ReadDogContent(address, len, out Content);
        }

        /// <summary>
        /// Only WriteDogUseDate maps to a region: 12 characters at 128, enough for "UD" plus a
        /// short date of up to 10 characters. Any other flag writes with address and length 0.
        /// </summary>
        private static bool WriteContent(int Flag, string content)
        {
            ushort address = 0;
            ushort len = 0;
            switch (Flag)
            {
                case WriteDogUseDate:
                    address = 128;
                    len = 12;
                    break;
            }
            return WriteDog(address, len, content);
        }
        /// <summary>
        ///  Writes "UD" + DateTime.Now.ToShortDateString() at HEX128.
        /// </summary>
        internal static bool WriteUseDate()
        {
            // The "UD" prefix is the flag CheckDogUse compares at 128. The date after it is what
            // GetDogUseDate returns from 130 and what CurConfigInfo parses with DateTime.TryParse.
            // The short date format follows the current culture, both when it is written and when
            // it is parsed.
            string content = string.Empty;
            content = "UD" +
                System.DateTime.Now.ToShortDateString();
            return WriteContent(WriteDogUseDate, content);
        }
        #endregion
        #region User count
        /// <summary>
        /// Reads the 18-character block at 500. The key is accepted when characters 0–2 match one
        /// product prefix or when characters 10–17 match another marker; a failed read means false.
        /// </summary>
        public static bool isRightDog()
        {
            string dogInfo = string.Empty;
            if (!ReadContent(ReadDogInfo, out dogInfo)) return false;
            return dogInfo.Substring(0, 3) == "731" || dogInfo.Substring(10, 8) == "WQS55931";
        }
        /// <summary>
        /// Reads the 4-character count at 530. For example, "0050" gives 50. The value 9999 is
        /// widened to 9999999. When the read fails, count stays at 5; when the text does not parse,
        /// TryParse sets count to 0 and the method returns false.
        /// </summary>
        public static bool GetUserCount(out int count)
        {
            count = 5;
            string tmp;
            if (!ReadContent(ReadUserCount, out tmp)) return false;
            if (int.TryParse(tmp, out count))
            {
                if (count == 9999) count = 9999999;
                return true;
            }
            else return false;
        }
        #endregion
        #region Serial number and registration
        /// <summary>
        /// Returns a fixed label when the 10 characters at 500 cannot be read or do not start with
        /// the product prefix. Otherwise it returns the number with an edition suffix appended.
        /// </summary>
        public static string GetSN()
        {
            string tmp;
            if (!ReadContent(ReadDogSN, out tmp)) return "无效版本";
            return (tmp.Substring(0, 3) != "731") ? "无效版本" : tmp + "（大众版）";
        }
        /// <summary>
        /// Performs the same check as GetSN but returns the bare 10-character number with no
        /// suffix.
        /// </summary>
        public static string GetSN2()
        {
            string tmp;
            if (!ReadContent(ReadDogSN, out tmp)) return "无效版本";
            return (tmp.Substring(0, 3) != "731") ? "无效版本" : tmp.Substring(0, 10);
        }
        /// <summary>
        /// The return value reports only whether the 2-character flag at 40 could be read. isReg is
        /// true when that flag equals "RD" in any letter case, because it is upper-cased first.
        /// </summary>
        public static bool isRegister(out bool isReg)
        {
            isReg = false;
            string currFlag;
            if (!ReadContent(ReadRegFlag, out currFlag)) return false;
            isReg = (currFlag.ToUpper() == "RD");
            return true;
        }
        /// <summary>
        /// Unlike isRegister, this compares without case folding, so only "UD" exactly as
        /// WriteUseDate writes it counts as used.
        /// </summary>
        public static bool CheckDogUse(out bool isUse)
        {
            isUse = false;
            string currFlag;
            if (!ReadContent(ReadIsUse, out currFlag)) return false;
            isUse = (currFlag == "UD");
            return true;
        }
        /// <summary>
        /// Returns the raw 10 characters at 130 without any checking; CurConfigInfo does the
        /// parsing.
        /// </summary>
        public static bool GetDogUseDate(out string Date)
        {
            if (!ReadContent(ReadUseDate, out Date)) return false;
            return true;
        }
        #endregion
    }
}
