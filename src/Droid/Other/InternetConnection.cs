/*
 * Reports whether a network connection is present, with false whenever the connectivity check
 * throws.
 */
using System;
using Plugin.Connectivity;
namespace PelmeLin.Droid.Other
{
    public class InternetConnection
    {

        public bool IsConnected()
        {

            try

            {

                return CrossConnectivity.Current.IsConnected;

            }

            catch (Exception ex)

            {

                return false;

            }

        }

    }
}
