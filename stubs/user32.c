/* Stand-in for user32.dll under Mono (built as libuser32.so beside the assembly): HideCaret. */
/* Mono's own controls draw their caret; there is no system caret to hide, so it is done. */
int HideCaret(void *hWnd)
{
    return 1;
}
