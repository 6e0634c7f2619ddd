using System;

namespace Dropbox
{
    public static class RequestManager
    {
        /// <summary>The message of the last failed request, shown in the upload settings dialog.</summary>
        public static string LastError { get; private set; }

        public static bool DoRequest(Action request)
        {
            try
            {
                request();
                return true;
            }
            catch (Exception e)
            {
                LastError = e.GetBaseException().Message;
                return false;
            }
        }

        public static void Reset()
        {
            LastError = null;
        }
    }
}
