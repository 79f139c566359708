/*
 * Declares sending an email built from an OrderDet together with a file path.
 */
namespace PelmeLin.Services
{
    public interface IEmailPDF
    {
        void SendEmail(OrderDet maildet, string path);
    }
}
