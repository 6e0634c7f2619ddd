/*
 * Runs a call, turning any exception into false and keeping the innermost exception's message in
 * LastError; a later success does not clear it, only Reset does.
 */
using System;

namespace Dropbox
{
    public static class RequestManager
    {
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

        public static void Reset() => LastError = null;
    }
}
