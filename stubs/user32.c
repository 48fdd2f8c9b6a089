/* Stand-in for the three calls of the Windows desktop's user32.dll that frmPrincipal makes, on the
   X server (Xlib): the top-level windows are the root window's children, a window's text is its
   name, and WM_CLOSE closes the window's client. Built as libuser32.so on Linux. */
#include <X11/Xlib.h>
#include <string.h>

static Display *display;

static int ignorar(Display *d, XErrorEvent *e) { return 0; } /* a window may be gone meanwhile */

static Display *abrir(void)
{
    if (!display && (display = XOpenDisplay(NULL)))
        XSetErrorHandler(ignorar);
    return display;
}

int EnumWindows(int (*proc)(Window, long), long lParam)
{
    Window root, parent, *children = NULL;
    unsigned int n, i;
    if (!abrir() || !XQueryTree(display, DefaultRootWindow(display), &root, &parent, &children, &n))
        return 0;
    for (i = 0; i < n && proc(children[i], lParam); i++)
        ;
    if (children)
        XFree(children);
    return 1;
}

int GetWindowText(Window w, char *text, int max)
{
    char *name = NULL;
    text[0] = 0;
    if (abrir() && XFetchName(display, w, &name) && name) {
        strncpy(text, name, max - 1);
        text[max - 1] = 0;
        XFree(name);
    }
    return strlen(text);
}

int PostMessage(Window w, unsigned int msg, long wParam, long lParam)
{
    if (msg != 0x10 || !abrir())
        return 0;
    XKillClient(display, w);
    XFlush(display);
    return 1;
}
