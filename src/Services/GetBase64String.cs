/*
 * Declares a contract that turns a Xamarin.Forms ImageSource into a Base64 string.
 */
using System;
using Xamarin.Forms;

namespace PelmeLin.Services
{
    public interface GetBase64String
    {
        String ConvertToBase64String(ImageSource image);
    }
}
