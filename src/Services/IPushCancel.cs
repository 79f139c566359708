/*
 * Declares cancelling a push by its integer id, returning nothing.
 */
namespace PelmeLin.Services
{
   public interface IPushCancel
    {
        void CancelPush(int id);
    }
}
