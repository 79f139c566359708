/*
 * Declares asynchronous HTML-to-PDF conversion to a named file, plus an IsAvailable flag callers
 * can read beforehand.
 */
using System.Threading.Tasks;

namespace PelmeLin.Services
{
   public interface IToPdfService
    {
        bool IsAvailable { get; }
        Task<ToFileResult> ToPdfAsync(string html, string fileName);
    }
}
