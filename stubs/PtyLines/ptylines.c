/* Stand-in for the modem control lines (DTR, RTS, CTS, DSR, DCD, RI) of a serial port, for a program that opens one
   end of a pseudo-terminal pair (socat) as its serial port: Linux has no such lines on a pseudo-terminal and refuses
   to get or set them (ENOTTY), so Mono's SerialPort.Open, which sets DTR and RTS, fails there with "Inappropriate
   ioctl for device". Preloaded (LD_PRELOAD=libPtyLines.so), this library answers those requests on a terminal that
   refuses them from line states it keeps per descriptor; every other call goes to the C library unchanged. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <termios.h>
#include <unistd.h>

#define MAX_FD 1024

static int lines[MAX_FD];

int ioctl(int fd, unsigned long request, ...)
{
    static int (*next)(int, unsigned long, ...);
    va_list ap;
    va_start(ap, request);
    void *arg = va_arg(ap, void *);
    va_end(ap);
    if (!next) next = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    int rc = next(fd, request, arg);
    if (rc == -1 && errno == ENOTTY && fd >= 0 && fd < MAX_FD && isatty(fd)) {
        int *bits = arg;
        switch (request) {
        case TIOCMGET: *bits = lines[fd]; return 0;
        case TIOCMSET: lines[fd] = *bits; return 0;
        case TIOCMBIS: lines[fd] |= *bits; return 0;
        case TIOCMBIC: lines[fd] &= ~*bits; return 0;
        }
        errno = ENOTTY;
    }
    return rc;
}
