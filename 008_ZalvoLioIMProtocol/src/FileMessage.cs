/*
 * Client request describing a file sent to one user by name, type and URL.
 */
namespace ZalvoLio.IMProtocol
{    
    public class FileMessage : ClientMessageBase
    {
        
        public UserInfo ToUser;
        public string FileName;
        
        public string FileType;
        
        public string FileUrl;
    }
}
