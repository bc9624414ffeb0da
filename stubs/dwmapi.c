/* Stand-in for Windows' dwmapi.dll, the desktop window manager's library, which Linux has not.
   There is no desktop window manager under X, so DwmGetWindowAttribute answers as it does when
   composition is off (DWM_E_COMPOSITIONDISABLED) and gives no frame bounds; the caller then uses
   the window's own Bounds. Built as libdwmapi.dll.so, the name Mono looks for. */
int DwmGetWindowAttribute(void *hwnd, int attribute, void *value, int size)
{
    return (int)0x80263001;
}
