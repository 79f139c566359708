/*
 * Declares sharing an image found at a path along with accompanying text.
 */
namespace PelmeLin.Services
{
    public interface IShareImage
    {
        void ShareImage(string path,string text);
    }
}
