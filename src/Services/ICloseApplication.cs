/*
 * Declares one parameterless method for closing the application, returning nothing.
 */
namespace PelmeLin.Services
{
    public interface ICloseApplication
    {
        void closeApplication();
    }
}
