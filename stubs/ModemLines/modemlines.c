/*
 * Stand-in for a serial device's modem lines (DTR, RTS, CTS, ...) on a pseudo-terminal.
 * Mono's SerialPort sets the modem lines when it opens a port, and a pseudo-terminal refuses
 * that ("Inappropriate ioctl for device"). Loaded with LD_PRELOAD, this lets the modem-line
 * ioctls succeed on a terminal that has no such lines, keeping the lines' state here.
 * Build: gcc -shared -fPIC -o libmodemlines.so modemlines.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <unistd.h>

static int modem_lines;

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list args;
    void *arg;
    int result;

    va_start(args, request);
    arg = va_arg(args, void *);
    va_end(args);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    result = real_ioctl(fd, request, arg);
    if (result != -1 || errno != ENOTTY || !isatty(fd))
        return result;

    switch (request)
    {
    case TIOCMGET:
        *(int *)arg = modem_lines;
        return 0;
    case TIOCMSET:
        modem_lines = *(int *)arg;
        return 0;
    case TIOCMBIS:
        modem_lines |= *(int *)arg;
        return 0;
    case TIOCMBIC:
        modem_lines &= ~*(int *)arg;
        return 0;
    }
    return result;
}
