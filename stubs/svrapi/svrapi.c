/* Stand-in for svrapi.dll (the Windows 9x LAN Manager share API) on Linux, built by gcc as libsvrapi.so.
 * 018's PCDDcomServer asks it, on every platform other than Windows NT, for the folder behind the
 * product's upgrade share. This machine publishes no such share: NetShareGetInfo answers
 * NERR_NetNameNotFound, as the real API does for an unknown share, so the caller finds no publish folder. */
#define NERR_NetNameNotFound 2310
#define ERROR_INVALID_PARAMETER 87

int NetShareGetInfo(const char *server, const char *netName, short level, char *buffer,
                    unsigned short bufferSize, unsigned short *totalAvailable)
{
    if (netName == 0 || totalAvailable == 0) return ERROR_INVALID_PARAMETER;
    *totalAvailable = 0;
    return NERR_NetNameNotFound;
}
