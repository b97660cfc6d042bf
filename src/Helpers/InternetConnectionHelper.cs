/*
 * Reports whether a fixed public web address can be opened. Any exception, including a timeout or
 * a name lookup failure, gives false.
 */
using System.Net;

namespace FontProject.Helpers
{
    public class InternetConnectionHelper
    {
        public static bool CheckForInternetConnection()
        {
            try
            {
                using (var client = new WebClient())
                    using (client.OpenRead("https://www.google.co.in/"))
                        return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
