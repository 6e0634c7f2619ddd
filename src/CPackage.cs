/*
 * Package setup entry point the host reaches through IPackageSetup over COM. Install and Uninstall
 * do no work.
 */
using SNAGITLib;
using System;
using System.Runtime.InteropServices;

namespace Dropbox
{
    [
    ComVisible(true),
    Guid("22756E83-8EBC-4B16-A4A4-0AA73BE497B1"),
    ClassInterface(ClassInterfaceType.None)
    ]
    public class CPackage : MarshalByRefObject, IPackageSetup
    {
        [ComVisible(true)]
        public void Install()
        {
        }

        [ComVisible(true)]
        public void Uninstall()
        {
        }
    }
}
