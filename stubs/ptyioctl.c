/*
 * Stand-in for the modem lines of a serial port, for a pseudo-terminal that stands in for the
 * probe (stubs/probe.sh). Mono sets and reads DTR and RTS when it opens a port, and a pty, which
 * has no modem lines, refuses those ioctls with ENOTTY, so SerialPort.Open fails. Preloaded
 * (LD_PRELOAD) into the Tester, this library answers them as a line with no signals: TIOCMGET
 * reads 0 and TIOCMSET, TIOCMBIS and TIOCMBIC succeed. Every other call, and these on a real
 * port, go to the C library's ioctl unchanged. Built into libptyioctl.so beside Tester.exe.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*next_ioctl)(int, unsigned long, ...);
    va_list args;
    void *arg;
    int result;

    va_start(args, request);
    arg = va_arg(args, void *);
    va_end(args);
    if (next_ioctl == 0)
        next_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    result = next_ioctl(fd, request, arg);
    if (result == -1 && errno == ENOTTY
        && (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC))
    {
        if (request == TIOCMGET)
            *(int *)arg = 0;
        return 0;
    }
    return result;
}
