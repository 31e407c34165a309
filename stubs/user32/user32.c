/* Stand-in for Windows' user32: the two calls GameController makes to title the player window.
   Built by the build with gcc into libuser32.dll.so, where .NET looks for "user32.dll". */
#include <stdint.h>
#include <stdio.h>

intptr_t FindWindow(const char *className, const char *windowName)
{
    (void)className;
    (void)windowName;
    return 1;
}

int SetWindowText(intptr_t hwnd, const char *text)
{
    (void)hwnd;
    printf("window title: %s\n", text);
    fflush(stdout);
    return 1;
}
