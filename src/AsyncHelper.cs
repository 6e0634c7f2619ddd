using System.Globalization;
using System.Threading;

namespace Dropbox
{
    public static class AsyncHelper
    {
        /// <summary>Threads started later, such as the upload's worker, take the calling thread's culture.</summary>
        public static void SetThreadCultureInfo()
        {
            CultureInfo.DefaultThreadCurrentCulture = Thread.CurrentThread.CurrentCulture;
            CultureInfo.DefaultThreadCurrentUICulture = Thread.CurrentThread.CurrentUICulture;
        }
    }
}
