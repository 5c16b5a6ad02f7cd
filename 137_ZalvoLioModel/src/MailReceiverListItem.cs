using System;

namespace ZalvoLio.Model
{
    /// <summary>
    /// One receiver of a mail: the employee or contact TypeID, the name and the address.
    /// </summary>
    [Serializable]
    public class MailReceiverListItem
    {
        public string TypeID { get; set; }

        public string Name { get; set; }

        public string Email { get; set; }

        public MailReceiverListItem()
        {
        }
    }
}
