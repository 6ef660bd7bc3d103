/* Stand-in for the document portal's native dpconnect.dll on Linux, built by gcc as libdpconnect.so.
 * The portal itself (its database and its window) is not here. Of its functions only dpinit_setDbPath is
 * reached (022 DocPortal.DpWrapper.dpinitSetDbPath): it takes the four folders of the portal's databases
 * (binaries, fixed global data, variable global data, local data), keeps them when each is an existing
 * folder and answers 0, else answers -1 and keeps the earlier ones.
 * Strings arrive as UTF-8 (Mono marshals "Ansi" strings so on Unix). */
#include <string.h>
#include <sys/stat.h>

static char dbPaths[4][4096];

static int isFolder(const char *path)
{
    struct stat st;
    return path != NULL && strlen(path) < sizeof dbPaths[0] && stat(path, &st) == 0 && S_ISDIR(st.st_mode);
}

int dpinit_setDbPath(const char *binaryPath, const char *globalFixPath, const char *globalVariablePath, const char *localPath)
{
    const char *paths[4] = { binaryPath, globalFixPath, globalVariablePath, localPath };
    int i;
    for (i = 0; i < 4; i++)
        if (!isFolder(paths[i]))
            return -1;
    for (i = 0; i < 4; i++)
        strcpy(dbPaths[i], paths[i]);
    return 0;
}
