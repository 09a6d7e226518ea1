/* STAND-IN for Windows' urlmon.dll, built as liburlmon.so so that Mono finds it for
   DllImport("urlmon.dll"): only UrlMkSetSessionOption, the call that
   Browser.Boon.Net.Urlmon.InternetOptionProxy makes. It checks the option and the
   INTERNET_PROXY_INFO it is given and returns an HRESULT; no browser session is changed. */
#include <stddef.h>
#include <string.h>

#define S_OK 0
#define E_INVALIDARG ((int)0x80070057)
#define INTERNET_OPTION_PROXY 38
#define INTERNET_OPEN_TYPE_PROXY 3

typedef struct {
    int dwAccessType;
    const char *lpszProxy;
    const char *lpszProxyBypass;
} INTERNET_PROXY_INFO;

int UrlMkSetSessionOption(int dwOption, void *pBuffer, int dwBufferLength, int dwReserved)
{
    const INTERNET_PROXY_INFO *info = pBuffer;

    if (dwOption != INTERNET_OPTION_PROXY || info == NULL || dwReserved != 0
        || dwBufferLength != (int)sizeof(INTERNET_PROXY_INFO))
        return E_INVALIDARG;
    if (info->dwAccessType != 0 && info->dwAccessType != 1 && info->dwAccessType != 3 && info->dwAccessType != 4)
        return E_INVALIDARG;
    if (info->lpszProxy == NULL || info->lpszProxyBypass == NULL)
        return E_INVALIDARG;
    /* A named proxy needs a name; strlen reads both strings through to their ends. */
    if (info->dwAccessType == INTERNET_OPEN_TYPE_PROXY && strlen(info->lpszProxy) == 0)
        return E_INVALIDARG;
    (void)strlen(info->lpszProxyBypass);
    return S_OK;
}
