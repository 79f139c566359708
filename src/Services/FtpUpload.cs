/*
 * Uploads one local file over FTP with the given credentials and reports success as a bool instead
 * of throwing. It is registered with DependencyService, so shared code can resolve it through
 * IFtpWebRequest.
 */
using System;
using System.IO;
using System.Net;
using Xamarin.Forms;

[assembly: Dependency(typeof(PelmeLin.Services.FtpUpload))]
namespace PelmeLin.Services
{
    /// <summary>
    /// Uploads a picture to the FTP server that GetDetails.aspx?type=F names.
    /// </summary>
    public class FtpUpload : IFtpWebRequest
    {
        public bool upload(string FtpUrl, string filePath, string fileName, string userName, string password, string UploadDirectory)
        {
            try
            {
                // UploadDirectory loses its leading and trailing slashes: base X, directory
                // "/img/" and file "a.jpg" give X/img/a.jpg.
                var request = (FtpWebRequest)WebRequest.Create(FtpUrl + "/" + UploadDirectory.Trim('/') + "/" + fileName);
                request.Method = WebRequestMethods.Ftp.UploadFile;
                request.Credentials = new NetworkCredential(userName, password);
                using (var file = File.OpenRead(filePath))
                using (var stream = request.GetRequestStream())
                    file.CopyTo(stream);
                // Returns true only once the server's response arrives. Any exception while
                // opening, copying or waiting for the response returns false.
                using (request.GetResponse())
                    return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
