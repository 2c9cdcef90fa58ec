/* Stand-in for the Windows user32.dll calls PTS.exe makes, over Xlib, for Mono on Linux (mapped
 * by the dllmap in PTS.exe.config). Window handles are X window ids, as Mono's WinForms gives
 * them. Hot keys: RegisterHotKey grabs the key on the root window of this library's own X
 * connection; X delivers no WM_HOTKEY, so the caller polls PeekHotKey (an extra export).
 * Build: gcc -shared -fPIC -o libuser32.so user32.c -lX11 */
#include <X11/Xlib.h>
#include <X11/keysym.h>
#include <unistd.h>

typedef struct { int left, top, right, bottom; } RECT;
typedef struct { Window hwnd; int id, pending; KeyCode code; unsigned mods; } HOTKEY;

static Display *dpy;
static int xerror;
static HOTKEY keys[32];
static int nkeys;

static int on_error(Display *d, XErrorEvent *e) { xerror = e->error_code; return 0; }

static Display *display(void)
{
    if (!dpy && (dpy = XOpenDisplay(NULL)))
        XSetErrorHandler(on_error);
    return dpy;
}

/* The window the window manager manages (it has WM_STATE), else the child of the root. */
static Window toplevel(Display *d, Window w)
{
    Atom state = XInternAtom(d, "WM_STATE", False), type;
    for (;;) {
        Window root, parent, *kids;
        unsigned n;
        int fmt;
        unsigned long cnt, after;
        unsigned char *data = NULL;
        type = None;
        XGetWindowProperty(d, w, state, 0, 0, False, AnyPropertyType, &type, &fmt, &cnt, &after, &data);
        if (data) XFree(data);
        if (type != None || !XQueryTree(d, w, &root, &parent, &kids, &n)) return w;
        if (kids) XFree(kids);
        if (parent == root || parent == None) return w;
        w = parent;
    }
}

void *GetDesktopWindow(void)
{
    Display *d = display();
    return d ? (void *)DefaultRootWindow(d) : 0;
}

void *GetForegroundWindow(void)
{
    Display *d = display();
    Window w;
    int revert;
    if (!d) return 0;
    XGetInputFocus(d, &w, &revert);
    return (void *)(w == None || w == PointerRoot ? DefaultRootWindow(d) : toplevel(d, w));
}

int GetWindowRect(void *hwnd, RECT *r)
{
    Display *d = display();
    XWindowAttributes a;
    Window child;
    int x, y;
    if (!d || !XGetWindowAttributes(d, (Window)hwnd, &a)) return 0;
    XTranslateCoordinates(d, (Window)hwnd, a.root, 0, 0, &x, &y, &child);
    r->left = x - a.border_width;
    r->top = y - a.border_width;
    r->right = x + a.width + a.border_width;
    r->bottom = y + a.height + a.border_width;
    return 1;
}

/* X gives window geometry in device pixels, never scaled for a program as Windows does for one
 * not DPI-aware, so the coordinates of every window are at 96 dpi (scale 1) for the caller. */
int GetDpiForWindow(void *hwnd)
{
    return 96;
}

/* Only WM_NCLBUTTONDOWN with HTCAPTION: moves the window with the pointer until the left button
 * is released, like the modal move loop on Windows. */
int SendMessage(void *hwnd, int msg, int wparam, int lparam)
{
    Display *d = display();
    Window root, child, top;
    int px, py, x, y, nx, ny, wx, wy;
    unsigned mask;
    XWindowAttributes a;
    if (!d || msg != 0xA1 || wparam != 2) return 0;
    top = toplevel(d, (Window)hwnd);
    if (!XGetWindowAttributes(d, top, &a)) return 0;
    XTranslateCoordinates(d, top, a.root, -a.border_width, -a.border_width, &x, &y, &child);
    XQueryPointer(d, a.root, &root, &child, &px, &py, &wx, &wy, &mask);
    while (mask & Button1Mask) {
        usleep(10000);
        XQueryPointer(d, a.root, &root, &child, &nx, &ny, &wx, &wy, &mask);
        XMoveWindow(d, top, x + nx - px, y + ny - py);
        XFlush(d);
    }
    return 0;
}

/* Releases a pointer grab of this connection; Mono's own press grab is its connection's, which
 * does not hinder the move loop above (XQueryPointer reads the pointer whatever grabs it). */
int ReleaseCapture(void)
{
    Display *d = display();
    if (!d) return 0;
    XUngrabPointer(d, CurrentTime);
    XFlush(d);
    return 1;
}

static KeySym keysym(unsigned vk)
{
    static const struct { unsigned vk; KeySym sym; } map[] = {
        {0x08, XK_BackSpace}, {0x09, XK_Tab}, {0x0D, XK_Return}, {0x13, XK_Pause},
        {0x1B, XK_Escape}, {0x20, XK_space}, {0x21, XK_Prior}, {0x22, XK_Next}, {0x23, XK_End},
        {0x24, XK_Home}, {0x25, XK_Left}, {0x26, XK_Up}, {0x27, XK_Right}, {0x28, XK_Down},
        {0x2C, XK_Print}, {0x2D, XK_Insert}, {0x2E, XK_Delete}};
    unsigned i;
    if ((vk >= '0' && vk <= '9') || (vk >= 'A' && vk <= 'Z')) return vk | 0x20; /* XK_0.., XK_a.. */
    if (vk >= 0x60 && vk <= 0x69) return XK_KP_0 + vk - 0x60;
    if (vk >= 0x70 && vk <= 0x87) return XK_F1 + vk - 0x70;
    for (i = 0; i < sizeof map / sizeof map[0]; i++)
        if (map[i].vk == vk) return map[i].sym;
    return NoSymbol;
}

/* Grabs also with Caps Lock and Num Lock on, which X counts as modifiers. */
static void grab(Display *d, HOTKEY *k, int on)
{
    static const unsigned locks[] = {0, LockMask, Mod2Mask, LockMask | Mod2Mask};
    int i;
    for (i = 0; i < 4; i++)
        if (on)
            XGrabKey(d, k->code, k->mods | locks[i], DefaultRootWindow(d), False, GrabModeAsync, GrabModeAsync);
        else
            XUngrabKey(d, k->code, k->mods | locks[i], DefaultRootWindow(d));
}

/* fsModifiers: MOD_ALT 1, MOD_CONTROL 2, MOD_SHIFT 4, MOD_WIN 8; vk: a Windows virtual-key code.
 * Fails (0) when the key is unknown or another program holds it. */
int RegisterHotKey(void *hwnd, int id, unsigned mods, unsigned vk)
{
    Display *d = display();
    KeySym sym = keysym(vk);
    HOTKEY *k = &keys[nkeys];
    if (!d || sym == NoSymbol || nkeys == 32 || !(k->code = XKeysymToKeycode(d, sym))) return 0;
    k->hwnd = (Window)hwnd;
    k->id = id;
    k->pending = 0;
    k->mods = (mods & 1 ? Mod1Mask : 0) | (mods & 2 ? ControlMask : 0) | (mods & 4 ? ShiftMask : 0) | (mods & 8 ? Mod4Mask : 0);
    xerror = 0;
    grab(d, k, 1);
    XSync(d, False);
    if (xerror) {
        grab(d, k, 0);
        XSync(d, False);
        return 0;
    }
    nkeys++;
    return 1;
}

int UnregisterHotKey(void *hwnd, int id)
{
    Display *d = display();
    int i;
    for (i = 0; d && i < nkeys; i++)
        if (keys[i].hwnd == (Window)hwnd && keys[i].id == id) {
            grab(d, &keys[i], 0);
            XFlush(d);
            keys[i] = keys[--nkeys];
            return 1;
        }
    return 0;
}

/* Reads the pending key presses and returns the id of one hot key of hwnd that was pressed
 * since the last call, or -1. Presses of other windows' hot keys wait for their own calls. */
int PeekHotKey(void *hwnd)
{
    Display *d = display();
    XEvent e;
    int i;
    if (!d) return -1;
    while (XPending(d)) {
        XNextEvent(d, &e);
        for (i = 0; e.type == KeyPress && i < nkeys; i++)
            if (keys[i].code == e.xkey.keycode &&
                keys[i].mods == (e.xkey.state & (ShiftMask | ControlMask | Mod1Mask | Mod4Mask)))
                keys[i].pending++;
    }
    for (i = 0; i < nkeys; i++)
        if (keys[i].hwnd == (Window)hwnd && keys[i].pending) {
            keys[i].pending--;
            return keys[i].id;
        }
    return -1;
}
