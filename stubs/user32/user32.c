/* Stand-in for user32.dll (Windows USER) on Linux under Mono's X11 WinForms, built by gcc as libuser32.so.
 * It holds only the functions the parts call:
 *  - GetWindowDC / ReleaseDC (006 NcPaintFrm paints its own window frame): the device context of a
 *    window is a libgdiplus Graphics over the X11 window that contains the form's client window (the
 *    whole window, frame included), which is what Mono's Graphics.FromHdc takes as an HDC;
 *    ReleaseDC deletes it and flushes the drawing to the X server.
 *  - TrackMouseEvent (006 NcPaintFrm): accepted; no hover or leave message follows.
 *  - SetForegroundWindow, SetWindowLong (021 wait form, list form): accepted, nothing changes.
 * libX11 and libgdiplus are loaded at run time (dlopen), so no development headers are needed to build. */
#include <dlfcn.h>
#include <stddef.h>
#include <stdint.h>

typedef unsigned long Window;
typedef void Display;
typedef void GpGraphics;

static void *x11, *gdiplus;
static Display *display;
static Display *(*pXOpenDisplay)(const char *);
static int (*pXQueryTree)(Display *, Window, Window *, Window *, Window **, unsigned int *);
static int (*pXFree)(void *);
static int (*pXFlush)(Display *);
static int (*pGdipCreateFromXDrawable_linux)(Window, Display *, GpGraphics **);
static int (*pGdipDeleteGraphics)(GpGraphics *);

static int load(void)
{
    if (display)
        return 1;
    if (!x11) x11 = dlopen("libX11.so.6", RTLD_NOW | RTLD_GLOBAL);
    if (!gdiplus) gdiplus = dlopen("libgdiplus.so.0", RTLD_NOW | RTLD_GLOBAL);
    if (!gdiplus) gdiplus = dlopen("libgdiplus.so", RTLD_NOW | RTLD_GLOBAL);
    if (!x11 || !gdiplus)
        return 0;
    pXOpenDisplay = dlsym(x11, "XOpenDisplay");
    pXQueryTree = dlsym(x11, "XQueryTree");
    pXFree = dlsym(x11, "XFree");
    pXFlush = dlsym(x11, "XFlush");
    pGdipCreateFromXDrawable_linux = dlsym(gdiplus, "GdipCreateFromXDrawable_linux");
    pGdipDeleteGraphics = dlsym(gdiplus, "GdipDeleteGraphics");
    if (!pXOpenDisplay || !pXQueryTree || !pXFree || !pXFlush || !pGdipCreateFromXDrawable_linux || !pGdipDeleteGraphics)
        return 0;
    display = pXOpenDisplay(NULL);
    return display != NULL;
}

/* Mono's window handle is the X11 client window; the frame is drawn on its parent, the whole window. */
void *GetWindowDC(void *hwnd)
{
    Window root = 0, parent = 0, *children = NULL;
    unsigned int count = 0;
    GpGraphics *graphics = NULL;
    if (hwnd == NULL || !load())
        return NULL;
    if (!pXQueryTree(display, (Window)(uintptr_t)hwnd, &root, &parent, &children, &count))
        return NULL;
    if (children)
        pXFree(children);
    if (parent == 0 || parent == root)
        parent = (Window)(uintptr_t)hwnd;
    if (pGdipCreateFromXDrawable_linux(parent, display, &graphics) != 0)
        return NULL;
    return graphics;
}

int ReleaseDC(void *hwnd, void *hdc)
{
    if (hdc == NULL || !display)
        return 0;
    pGdipDeleteGraphics(hdc);
    pXFlush(display);
    return 1;
}

typedef struct { unsigned int cbSize; unsigned int dwFlags; void *hwndTrack; unsigned int dwHoverTime; } TRACKMOUSEEVENT;

int TrackMouseEvent(TRACKMOUSEEVENT *track)
{
    return track != NULL;
}

int SetForegroundWindow(void *hwnd)
{
    return hwnd != NULL;
}

int SetWindowLong(void *hwnd, int index, int value)
{
    return 0;
}
