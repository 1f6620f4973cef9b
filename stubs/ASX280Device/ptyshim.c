/* Stand-in support for the ASX-280 device stand-in: Mono's SerialPort sets the modem lines
   (DTR/RTS) through ioctls that a pseudo-terminal refuses with ENOTTY. Preloaded with
   LD_PRELOAD, this passes every ioctl through and answers only those four modem-control
   requests when the real call refuses them, keeping a modem-status word of its own.
   Build: gcc -shared -fPIC -o ptyshim.so ptyshim.c -ldl */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

static int modem_status = TIOCM_DTR | TIOCM_RTS | TIOCM_CTS | TIOCM_DSR | TIOCM_CD;

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, void *);
    va_list ap;
    va_start(ap, request);
    void *arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    int result = real_ioctl(fd, request, arg);
    if (result == -1 && errno == ENOTTY && arg) {
        int *bits = (int *)arg;
        switch (request) {
        case TIOCMGET: *bits = modem_status; return 0;
        case TIOCMSET: modem_status = *bits; return 0;
        case TIOCMBIS: modem_status |= *bits; return 0;
        case TIOCMBIC: modem_status &= ~*bits; return 0;
        }
    }
    return result;
}
