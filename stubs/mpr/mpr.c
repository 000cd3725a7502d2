/*
 * Stand-in for Windows' mpr.dll (network connections), built into libmpr.so, which mono loads for
 * [DllImport("mpr.dll")]. There are no mapped network drives here: WNetGetUniversalNameA answers
 * that a path is not on one, and WNetAddConnection2A succeeds when the remote folder exists here.
 */
#include <sys/stat.h>

#define NO_ERROR 0
#define ERROR_BAD_NET_NAME 67
#define ERROR_NOT_CONNECTED 2250

typedef struct {
    int dwScope;
    int dwType;
    int dwDisplayType;
    int dwUsage;
    char *lpLocalName;
    char *lpRemoteName;
    char *lpComment;
    char *lpProvider;
} NETRESOURCEA;

int WNetGetUniversalNameA(const char *lpLocalPath, int dwInfoLevel, void *lpBuffer, int *lpBufferSize)
{
    return ERROR_NOT_CONNECTED;
}

int WNetAddConnection2A(NETRESOURCEA *lpNetResource, const char *lpPassword, const char *lpUserName, int dwFlags)
{
    struct stat st;
    if (lpNetResource && lpNetResource->lpRemoteName && stat(lpNetResource->lpRemoteName, &st) == 0 && S_ISDIR(st.st_mode)) {
        return NO_ERROR;
    }
    return ERROR_BAD_NET_NAME;
}
