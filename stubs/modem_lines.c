/*
 * Stand-in for a serial port's modem lines (LD_PRELOAD library).
 *
 * A pseudo-terminal has no DTR/RTS lines, so the modem-line ioctls (TIOCMGET, TIOCMSET, TIOCMBIS,
 * TIOCMBIC) fail on it with ENOTTY or EINVAL, and Mono's SerialPort.Open gives up. This library
 * answers those ioctls itself, only where the real call fails that way, so real serial ports are
 * left alone. The faked lines start with DTR and RTS on. When FAKE_MODEM_LOG names a file, every
 * change is appended to it as a line "DTR=<0|1> RTS=<0|1>", so a device simulator sees resets.
 *
 * Build: gcc -shared -fPIC -o modem_lines.so modem_lines.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <sys/ioctl.h>

static int lines = TIOCM_DTR | TIOCM_RTS;

static void log_lines(void)
{
    const char *path = getenv("FAKE_MODEM_LOG");
    FILE *file;
    if (path == NULL || *path == '\0' || (file = fopen(path, "a")) == NULL)
        return;
    fprintf(file, "DTR=%d RTS=%d\n", (lines & TIOCM_DTR) != 0, (lines & TIOCM_RTS) != 0);
    fclose(file);
}

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list args;
    void *arg;
    int result, old;

    va_start(args, request);
    arg = va_arg(args, void *);
    va_end(args);
    if (real_ioctl == NULL)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    result = real_ioctl(fd, request, arg);
    if (result == 0 || (errno != ENOTTY && errno != EINVAL) || arg == NULL)
        return result;

    old = lines;
    switch (request) {
    case TIOCMGET: *(int *)arg = lines; return 0;
    case TIOCMSET: lines = *(int *)arg; break;
    case TIOCMBIS: lines |= *(int *)arg; break;
    case TIOCMBIC: lines &= ~*(int *)arg; break;
    default: return result;
    }
    if ((old ^ lines) & (TIOCM_DTR | TIOCM_RTS))
        log_lines();
    return 0;
}
