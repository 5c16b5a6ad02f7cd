/*
 * Wraps the opening and closing parenthesis as two fixed instances whose ToString returns the
 * wrapped text.
 */
namespace ZalvoLio.Frame.Mail.Net
{
    class ImapSpecialString
    {
        public static readonly ImapSpecialString LeftBracket = new ImapSpecialString("(");
        public static readonly ImapSpecialString RightBracket = new ImapSpecialString(")");

        private readonly string _value;

        /// <summary>
        /// Private, so the two static fields are the only instances and can be compared by
        /// reference.
        /// </summary>
        private ImapSpecialString(string value)
        {
            _value = value;
        }

        public override string ToString()
        {
            return _value;
        }
    }
}
