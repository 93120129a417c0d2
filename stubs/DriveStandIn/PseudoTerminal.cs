// Part of the stand-in of the servo drive (a device, not served): a pseudo-terminal through libc.
// The stand-in holds the master; System.IO.Ports.SerialPort opens the slave (/dev/pts/N).
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace DriveStandIn
{
    /// <summary>
    /// The master side of a pseudo-terminal in raw mode, read and written without blocking.
    /// </summary>
    internal sealed class PseudoTerminal : IDisposable
    {
        private const int O_RDWR = 0x2, O_NOCTTY = 0x100, O_NONBLOCK = 0x800;
        private const short POLLIN = 0x1;
        private const int TCSANOW = 0;

        private readonly int _master;
        private readonly int _slave;

        [StructLayout(LayoutKind.Sequential)]
        private struct PollFd
        {
            public int Fd;
            public short Events;
            public short Revents;
        }

        [DllImport("libc", SetLastError = true)] private static extern int posix_openpt(int flags);
        [DllImport("libc", SetLastError = true)] private static extern int grantpt(int fd);
        [DllImport("libc", SetLastError = true)] private static extern int unlockpt(int fd);
        [DllImport("libc")] private static extern IntPtr ptsname(int fd);
        [DllImport("libc", SetLastError = true)] private static extern int open(string path, int flags);
        [DllImport("libc")] private static extern int close(int fd);
        [DllImport("libc")] private static extern int tcgetattr(int fd, byte[] termios);
        [DllImport("libc")] private static extern void cfmakeraw(byte[] termios);
        [DllImport("libc")] private static extern int tcsetattr(int fd, int action, byte[] termios);
        [DllImport("libc")] private static extern int poll(ref PollFd fds, nuint count, int timeout);
        [DllImport("libc")] private static extern nint read(int fd, byte[] buffer, nint count);
        [DllImport("libc")] private static extern nint write(int fd, byte[] buffer, nint count);

        public PseudoTerminal()
        {
            _master = posix_openpt(O_RDWR | O_NOCTTY | O_NONBLOCK);
            if (_master < 0 || grantpt(_master) != 0 || unlockpt(_master) != 0)
                throw new IOException("No pseudo-terminal: errno " + Marshal.GetLastPInvokeError());
            SlaveName = Marshal.PtrToStringAnsi(ptsname(_master));
            // The stand-in keeps the slave open as well, so the master stays usable while the
            // program opens and closes the port; raw mode passes every byte unchanged (termios is
            // a few dozen bytes, the buffer is ample).
            _slave = open(SlaveName, O_RDWR | O_NOCTTY);
            var termios = new byte[256];
            tcgetattr(_slave, termios);
            cfmakeraw(termios);
            tcsetattr(_slave, TCSANOW, termios);
        }

        /// <summary>
        /// The path a serial port opens, e.g. /dev/pts/3.
        /// </summary>
        public string SlaveName { get; }

        /// <summary>
        /// Waits up to timeout ms for bytes and reads what is there; 0 when none came.
        /// </summary>
        public int Read(byte[] buffer, int timeout)
        {
            var fd = new PollFd { Fd = _master, Events = POLLIN };
            if (poll(ref fd, 1, timeout) <= 0 || (fd.Revents & POLLIN) == 0) return 0;
            return (int)Math.Max(0, read(_master, buffer, buffer.Length));
        }

        /// <summary>
        /// Writes all bytes, waiting while the terminal's buffer is full, unless cancel turns true.
        /// </summary>
        public void Write(byte[] bytes, Func<bool> cancel)
        {
            var rest = bytes;
            while (rest.Length > 0 && !cancel())
            {
                var count = (int)write(_master, rest, rest.Length);
                if (count > 0) rest = rest[count..];
                else Thread.Sleep(1);
            }
        }

        public void Dispose()
        {
            close(_slave);
            close(_master);
        }
    }
}
