/* Stand-in for the three Windows CE coredll.dll display calls that PlatformAPIs makes on each
 * tick (GetDC, ReleaseDC, BitBlt). It paints nothing: drawing onto the screen is the device's. */
#include <stdint.h>

static int screen;

void *GetDC(void *hWnd)
{
    return &screen;
}

intptr_t ReleaseDC(void *hWnd, void *hDC)
{
    return hDC != 0;
}

int BitBlt(void *hdcDest, int nXDest, int nYDest, int nWidth, int nHeight,
           void *hdcSrc, int nXSrc, int nYSrc, unsigned int dwRop)
{
    return hdcDest != 0 && hdcSrc != 0;
}
