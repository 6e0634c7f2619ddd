/* Stand-in for wininet.dll: connected when an interface other than loopback is up. */
#include <ifaddrs.h>
#include <net/if.h>

int InternetGetConnectedState(int *description, int reserved)
{
    struct ifaddrs *list, *i;
    int connected = 0;
    *description = 0;
    if (getifaddrs(&list))
        return 0;
    for (i = list; i; i = i->ifa_next)
        connected |= i->ifa_addr && (i->ifa_flags & IFF_UP) && !(i->ifa_flags & IFF_LOOPBACK);
    freeifaddrs(list);
    return connected;
}
