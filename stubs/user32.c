/*
 * Stand-in for Windows, the host these machines lack: exactly the user32.dll and kernel32.dll calls
 * that MouseEventHook.cs makes, on Xlib and XInput2. Mono finds it as libuser32.so on
 * LD_LIBRARY_PATH (user32.dll) and, preloaded with LD_PRELOAD, through __Internal (kernel32.dll).
 */
#include <X11/Xlib.h>
#include <X11/extensions/XInput2.h>
#include <dlfcn.h>
#include <pthread.h>
#include <stdint.h>

typedef struct { int left, top, right, bottom; } RECT;
typedef struct { int x, y; } POINT;
typedef struct
{
    uint32_t cbSize;
    RECT rcWindow, rcClient;
    uint32_t dwStyle, dwExStyle, dwWindowStatus, cxWindowBorders, cyWindowBorders;
    uint16_t atomWindowType, wCreatorVersion;
} WINDOWINFO;
typedef struct { POINT pt; uint32_t mouseData, flags, time; uintptr_t dwExtraInfo; } MSLLHOOKSTRUCT;
typedef intptr_t (*HOOKPROC)(int nCode, uint32_t msg, MSLLHOOKSTRUCT *s);

#define WH_MOUSE_LL 14

static pthread_mutex_t query_lock = PTHREAD_MUTEX_INITIALIZER;
static Display *query_display;
static Display *hook_display;
static volatile HOOKPROC hook_proc;
static int xi_opcode;

/* Windows' rule: the right and bottom edges lie outside the rectangle. */
int PtInRect(const RECT *r, POINT pt)
{
    return pt.x >= r->left && pt.x < r->right && pt.y >= r->top && pt.y < r->bottom;
}

/* The child of the root window that holds w, or None. */
static Window top_level(Display *d, Window w)
{
    Window root, parent, *children;
    unsigned int n;
    while (w != None && XQueryTree(d, w, &root, &parent, &children, &n))
    {
        if (children)
            XFree(children);
        if (parent == root)
            return w;
        w = parent;
    }
    return None;
}

/* Sets dwWindowStatus 1 when hwnd's top-level window has the X input focus, else 0. */
int GetWindowInfo(uintptr_t hwnd, WINDOWINFO *pwi)
{
    Window focus, root;
    int revert, rx, ry, wx, wy;
    unsigned int mask;
    pthread_mutex_lock(&query_lock);
    if (!query_display)
        query_display = XOpenDisplay(NULL);
    if (!query_display)
    {
        pthread_mutex_unlock(&query_lock);
        return 0;
    }
    XGetInputFocus(query_display, &focus, &revert);
    if (focus == PointerRoot)
    {
        /* With no window manager the top-level window under the pointer has the focus. */
        XQueryPointer(query_display, DefaultRootWindow(query_display), &root, &focus, &rx, &ry, &wx, &wy, &mask);
    }
    pwi->dwWindowStatus = focus != None && top_level(query_display, focus) == top_level(query_display, hwnd);
    pthread_mutex_unlock(&query_lock);
    return 1;
}

/* Hands the server's raw pointer motion and left and right button events to the hook. */
static void *hook_loop(void *unused)
{
    XEvent e;
    MSLLHOOKSTRUCT s = { { 0, 0 }, 0, 0, 0, 0 };
    Window root, child;
    int wx, wy;
    unsigned int mask;
    for (;;)
    {
        XNextEvent(hook_display, &e);
        if (e.xcookie.type != GenericEvent || e.xcookie.extension != xi_opcode
            || !XGetEventData(hook_display, &e.xcookie))
            continue;
        XIRawEvent *raw = e.xcookie.data;
        uint32_t msg = 0;
        if (e.xcookie.evtype == XI_RawMotion)
            msg = 0x0200;
        else if (raw->detail == 1 || raw->detail == 3)
            msg = (raw->detail == 1 ? 0x0201 : 0x0204) + (e.xcookie.evtype == XI_RawButtonRelease);
        s.time = raw->time;
        XFreeEventData(hook_display, &e.xcookie);
        HOOKPROC proc = hook_proc;
        if (msg && proc)
        {
            XQueryPointer(hook_display, DefaultRootWindow(hook_display), &root, &child, &s.pt.x, &s.pt.y, &wx, &wy, &mask);
            proc(0, msg, &s);
        }
    }
    return NULL;
}

void *SetWindowsHookEx(int idHook, HOOKPROC lpfn, void *hMod, uint32_t dwThreadId)
{
    int event, error, major = 2, minor = 2;
    unsigned char bits[XIMaskLen(XI_LASTEVENT)] = { 0 };
    XIEventMask events = { XIAllMasterDevices, sizeof bits, bits };
    pthread_t thread;
    if (idHook != WH_MOUSE_LL || hook_proc)
        return NULL;
    if (!hook_display)
    {
        hook_display = XOpenDisplay(NULL);
        if (!hook_display || !XQueryExtension(hook_display, "XInputExtension", &xi_opcode, &event, &error)
            || XIQueryVersion(hook_display, &major, &minor) != Success)
            return NULL;
        XISetMask(bits, XI_RawMotion);
        XISetMask(bits, XI_RawButtonPress);
        XISetMask(bits, XI_RawButtonRelease);
        XISelectEvents(hook_display, DefaultRootWindow(hook_display), &events, 1);
        XFlush(hook_display);
        if (pthread_create(&thread, NULL, hook_loop, NULL))
            return NULL;
    }
    hook_proc = lpfn;
    return (void *)&hook_proc;
}

intptr_t CallNextHookEx(void *hhk, int nCode, uint32_t msg, MSLLHOOKSTRUCT *s)
{
    return 0;
}

int UnhookWindowsHookEx(void *hhk)
{
    if (hhk != &hook_proc || !hook_proc)
        return 0;
    hook_proc = NULL;
    return 1;
}

/* Any name gives the program's own handle: Windows needs it only to accept the hook. */
void *GetModuleHandle(const char *name)
{
    return dlopen(NULL, RTLD_LAZY);
}
