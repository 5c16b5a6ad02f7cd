/*
 * Full user record that defines its own identity: two UserInfo objects are equal when both
 * UserName and UserKey match. Because GetHashCode uses the same two fields, it works as a key in
 * hashed collections.
 */
namespace ZalvoLio.IMProtocol
{
    public class UserInfo : UserBaseInfo
    {
        public string UserName;

        public string UserIP;

        public int UserPort = 0;

        public string UserLoginStyle;

        public string GroupKey;

        public int OpenIm = 0;
        public string CurrentChatUserKey;
        public int HaveImMsgRight;

        public int HaveSmsRight;

        public string Description;

        public string HeadPhoto;
        /// <summary>
        /// Subclass instances pass the type check, and every other field, such as UserIP or
        /// OnlineFlag, is ignored, so one user seen at two addresses compares equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is UserInfo))
            {
                return false;
            }
            UserInfo u = (UserInfo)obj;
            return u.UserName == this.UserName && u.UserKey == UserKey;
        }
        public override int GetHashCode()
        {
            // Null parts concatenate as empty, so key "a" with a null name hashes like "a". Key
            // "ab" with name "c" collides with "a" and "bc" but stays unequal.
            return (UserKey + UserName).GetHashCode();
        }

        public override string ToString()
        {
            // Returns UserName, which may be null.
            return UserName;
        }
    }
}
