/* Part of the 065 reader stand-in. Stands in for Mono's set_signal (MonoPosixHelper), which opening a
   SerialPort calls for DTR and RTS: on the stand-in's pseudo-terminal Linux answers ENOTTY where Mono
   takes only EINVAL as "a pty, no modem lines", so the port would not open. Pty.MapSignals maps it here. */
#include <errno.h>
#include <sys/ioctl.h>

/* signal: Mono's SerialSignal, 8 = DTR, 16 = RTS. Returns 1 on success, -1 on error, as Mono's does. */
int set_signal(int fd, int signal, int value)
{
    int bits, code = signal == 8 ? TIOCM_DTR : signal == 16 ? TIOCM_RTS : 0;
    if (ioctl(fd, TIOCMGET, &bits) == -1)
        return errno == ENOTTY || errno == EINVAL ? 1 : -1;
    bits = value ? bits | code : bits & ~code;
    return ioctl(fd, TIOCMSET, &bits) == -1 ? -1 : 1;
}
