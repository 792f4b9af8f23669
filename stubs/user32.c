/* Stand-in for the Windows window manager (USER32.dll) on Linux: a table of windows with no
 * screen behind them, one monitor of 1920 by 1080, and messages delivered by calling the window
 * procedure at once. Handles are small numbers, since the caller keeps them in 32 bits. */
#include <stdint.h>
#include <string.h>

typedef intptr_t (*WindowProc)(void *, unsigned, uintptr_t, intptr_t);

typedef struct {
    unsigned cbSize, style;
    WindowProc lpfnWndProc;
    int cbClsExtra, cbWndExtra;
    void *hInstance, *hIcon, *hCursor, *hbrBackground;
    const char *lpszMenuName, *lpszClassName;
    void *hIconSm;
} WindowClassEx;

typedef struct { int left, top, right, bottom; } Rect;
typedef struct { unsigned cbSize; Rect monitor, work; unsigned flags; } MonitorInfo;

enum { MaxClasses = 16, MaxWindows = 64 };
static struct { char name[256]; WindowProc proc; } classes[MaxClasses];
static int classCount;
static struct { int used, shown, x, y, width, height; WindowProc proc; intptr_t userData; } windows[MaxWindows + 1];

/* MAKELPARAM: low word and high word, packed without signed overflow. */
static int pack(int low, int high) { return (int)((unsigned)(high & 0xFFFF) << 16 | (unsigned)(low & 0xFFFF)); }

static int slot(void *window) {
    uintptr_t handle = (uintptr_t)window;
    return handle >= 1 && handle <= MaxWindows && windows[handle].used ? (int)handle : 0;
}

unsigned short RegisterClassExA(const WindowClassEx *windowClass) {
    for (int i = 0; i < classCount; i++)
        if (strcmp(classes[i].name, windowClass->lpszClassName) == 0)
            return 0;
    if (classCount == MaxClasses || strlen(windowClass->lpszClassName) >= sizeof classes[0].name)
        return 0;
    strcpy(classes[classCount].name, windowClass->lpszClassName);
    classes[classCount].proc = windowClass->lpfnWndProc;
    return (unsigned short)(0xC000 + classCount++);
}

void *CreateWindowExA(unsigned exStyle, const char *className, const char *windowName, unsigned style,
                      int x, int y, int width, int height, void *parent, void *menu, void *instance, void *param) {
    for (int i = 0; i < classCount; i++)
        if (strcmp(classes[i].name, className) == 0)
            for (int handle = 1; handle <= MaxWindows; handle++)
                if (!windows[handle].used) {
                    windows[handle].used = 1;
                    windows[handle].shown = 0;
                    windows[handle].x = x;
                    windows[handle].y = y;
                    windows[handle].width = width;
                    windows[handle].height = height;
                    windows[handle].proc = classes[i].proc;
                    windows[handle].userData = 0;
                    return (void *)(uintptr_t)handle;
                }
    return 0;
}

/* Only GWLP_USERDATA is kept. */
intptr_t SetWindowLongPtrA(void *window, int index, intptr_t value) {
    int handle = slot(window);
    if (!handle)
        return 0;
    intptr_t previous = windows[handle].userData;
    windows[handle].userData = value;
    return previous;
}

intptr_t GetWindowLongPtrA(void *window, int index) {
    int handle = slot(window);
    return handle ? windows[handle].userData : 0;
}

int SendMessageA(void *window, unsigned message, unsigned wParam, int lParam) {
    int handle = slot(window);
    return handle ? (int)windows[handle].proc(window, message, wParam, lParam) : 0;
}

/* The first show sends WM_SIZE with the client size, then WM_MOVE with its origin. */
int ShowWindow(void *window, int command) {
    int handle = slot(window);
    if (!handle)
        return 0;
    int wasShown = windows[handle].shown;
    windows[handle].shown = command != 0;
    if (!wasShown && command != 0) {
        SendMessageA(window, 5, 0, pack(windows[handle].width, windows[handle].height));
        SendMessageA(window, 3, 0, pack(windows[handle].x, windows[handle].y));
    }
    return wasShown;
}

/* WM_DESTROY reaches the window procedure before the handle is freed. */
int DestroyWindow(void *window) {
    int handle = slot(window);
    if (!handle)
        return 0;
    SendMessageA(window, 2, 0, 0);
    windows[handle].used = 0;
    return 1;
}

int DefWindowProcA(void *window, unsigned message, unsigned wParam, int lParam) {
    if (message == 16)
        DestroyWindow(window);
    return 0;
}

/* The client area is the whole window. */
int GetClientRect(void *window, Rect *rect) {
    int handle = slot(window);
    if (!handle)
        return 0;
    rect->left = rect->top = 0;
    rect->right = windows[handle].width;
    rect->bottom = windows[handle].height;
    return 1;
}

/* A null window is the screen: slot 0, never used, stays at 0, 0. */
int MapWindowPoints(void *fromWindow, void *toWindow, int *points, unsigned count) {
    int from = slot(fromWindow), to = slot(toWindow);
    int dx = windows[from].x - windows[to].x, dy = windows[from].y - windows[to].y;
    for (unsigned i = 0; i < count; i++) {
        points[2 * i] += dx;
        points[2 * i + 1] += dy;
    }
    return pack(dx, dy);
}

int OffsetRect(Rect *rect, int dx, int dy) {
    rect->left += dx;
    rect->right += dx;
    rect->top += dy;
    rect->bottom += dy;
    return 1;
}

/* SM_CXFRAME (32) alone is known. */
int GetSystemMetrics(int index) { return index == 32 ? 4 : 0; }

void *MonitorFromRect(const Rect *rect, unsigned flags) { return (void *)1; }

int GetMonitorInfoA(void *monitor, MonitorInfo *info) {
    info->monitor = info->work = (Rect){0, 0, 1920, 1080};
    info->flags = 1;
    return 1;
}
