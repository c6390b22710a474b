/* Stand-in helper: an LD_PRELOAD shim that lets Mono's System.IO.Ports.SerialPort open a pty, such as
 * the one the device stand-in (stubs/DeviceSim --mkpty) makes. Mono 6.8 refuses a pty in Open():
 * the modem-line ioctls (TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC) give ENOTTY there, and tcsetattr gives
 * EINVAL when a parity is set (a pty drops PARENB). On /dev/pts/ descriptors only, both are taken as
 * success. Build: gcc -shared -fPIC -O2 -o libptyshim.so ptyshim.c -ldl; run: LD_PRELOAD=... mono ... */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <stdio.h>
#include <string.h>
#include <sys/ioctl.h>
#include <termios.h>
#include <unistd.h>

static int is_pty(int fd)
{
    char link[64], path[256];
    snprintf(link, sizeof link, "/proc/self/fd/%d", fd);
    ssize_t n = readlink(link, path, sizeof path - 1);
    if (n < 0)
        return 0;
    path[n] = 0;
    return strncmp(path, "/dev/pts/", 9) == 0;
}

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real)(int, unsigned long, ...);
    va_list ap;
    va_start(ap, request);
    void *arg = va_arg(ap, void *);
    va_end(ap);
    if (!real)
        real = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    int r = real(fd, request, arg);
    if (r < 0 && (errno == ENOTTY || errno == EINVAL) && is_pty(fd) &&
        (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC))
    {
        if (request == TIOCMGET && arg)
            *(int *)arg = TIOCM_DTR | TIOCM_RTS | TIOCM_CTS | TIOCM_DSR;
        return 0;
    }
    return r;
}

int tcsetattr(int fd, int actions, const struct termios *t)
{
    static int (*real)(int, int, const struct termios *);
    if (!real)
        real = (int (*)(int, int, const struct termios *))dlsym(RTLD_NEXT, "tcsetattr");
    int r = real(fd, actions, t);
    if (r < 0 && errno == EINVAL && is_pty(fd))
        return 0;
    return r;
}
