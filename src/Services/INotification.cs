/*
 * Declares creating a notification from a title and a message text.
 */
namespace PelmeLin.Services
{
   public interface INotification
    {
        void CreateNotification(string title, string message);
    }
}
