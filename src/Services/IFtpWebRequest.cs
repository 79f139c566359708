/*
 * Declares an FTP upload from URL, local path, file name, credentials and target directory,
 * returning a bool.
 */
namespace PelmeLin.Services
{
    public interface IFtpWebRequest
    {
        bool upload(string FtpUrl, string filePath, string fileName, string userName, string password, string UploadDirectory);
    }
}
