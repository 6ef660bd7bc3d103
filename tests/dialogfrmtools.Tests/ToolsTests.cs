using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Dialog;
using DocPortal;
using Xunit;

namespace dialogfrmtools.Tests
{
    public class ToolsTests
    {
        [Fact]
        public void MumpsRegexMatch_GivesTheListedGroupsInOrder()
        {
            var mumps = new MumpsSupport();
            Assert.Equal("ab||12", mumps.RegexMatch(@"(\d+)-(?<b>\w+)", "x 12-ab", " b|c|1 "));
            Assert.Equal("|", mumps.RegexMatch(@"(?<a>\d+)", "none", "a|0"));
        }

        [Fact]
        public void InetConnMonitor_ReportsTheReplyOfLoopback()
        {
            var monitor = new InetConnMonitor();
            try
            {
                Assert.Equal(0, monitor.GetServerStatus("127.0.0.1"));
                monitor.TestServer("127.0.0.1");
                var watch = Stopwatch.StartNew();
                while (monitor.GetServerStatus("127.0.0.1") == 0 && watch.Elapsed < TimeSpan.FromSeconds(20))
                    Thread.Sleep(50);
                Assert.Equal(2, monitor.GetServerStatus("127.0.0.1"));
            }
            finally
            {
                monitor.Close();
            }
        }

        [Fact]
        public void SpashDialog_ClosesItselfAfterAMoment()
        {
            var dialog = new SpashDialog();
            var watch = Stopwatch.StartNew();
            Application.Run(dialog);
            Assert.True(dialog.IsDisposed);
            Assert.InRange(watch.ElapsedMilliseconds, 700, 15000);
        }

        [Fact]
        public void ComDekursConverter_GivesTheNoteWithWindowsLineBreaks()
        {
            var converter = new ComDekursConverter();
            Assert.Equal("zub 36: výplň\r\nkontrola za 6 měsíců", converter.FromDentist("zub 36: výplň\nkontrola za 6 měsíců"));
            Assert.Throws<ArgumentNullException>(() => converter.FromDentist(""));
        }

        [Fact]
        public void DpWrapper_SetDbPathReachesThePortal_AndTheHostApiLoads()
        {
            string dir = Path.Combine(Path.GetTempPath(), "dp-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                var wrapper = new DpWrapper();
                Assert.Equal(0, wrapper.dpinitSetDbPath(dir, dir, dir, dir));
                // Four function pointers, one pointer apart, on 32 and 64 bits.
                Assert.Equal(4 * IntPtr.Size, Marshal.SizeOf(typeof(structHostApi)));
                Assert.Equal(0, wrapper.dpinit_setHostAPI(new structHostApi()));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void ExceptionConvertor_TakesTheHresultOfTheFirstCodedInnerException()
        {
            var app = new ApplicationException("outer", new ApplicationErrNoException("inner", 4));
            var com = (COMException)ExceptionConvertor.ConvertToComException(app);
            Assert.Equal(unchecked((int)0x80040004), com.ErrorCode);
            Assert.StartsWith("outer\n\nApplicationErrNoException: inner\n", com.Message);

            var win32 = new ApplicationException("outer", new Win32Exception(5));
            Assert.Equal(unchecked((int)0x80070005), ((COMException)ExceptionConvertor.ConvertToComException(win32)).ErrorCode);
            Assert.Equal(unchecked((int)0x80004005), ((COMException)ExceptionConvertor.ConvertToComException(new ApplicationException("plain"))).ErrorCode);

            var system = new IOException("io", new ApplicationErrNoException("inner", 3));
            Assert.Same(system, ExceptionConvertor.ConvertToComException(system));
            var withStack = (COMException)ExceptionConvertor.ConvertToComExceptionCallStack(system);
            Assert.Equal(unchecked((int)0x80040003), withStack.ErrorCode);
        }
    }
}
