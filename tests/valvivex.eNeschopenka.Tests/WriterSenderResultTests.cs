using System;
using System.IO;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;
using valvivex.eNeschopenka.xmlSender;
using Xunit;

namespace valvivex.eNeschopenka.Tests
{
    public class WriterSenderResultTests
    {
        /// <summary>An output stream that fails on every write, as a closed one does.</summary>
        class BrokenStream : IStream
        {
            public int Writes;
            public void Write(byte[] pv, int cb, IntPtr pcbWritten) { Writes++; throw new IOException("closed"); }
            public void Read(byte[] pv, int cb, IntPtr pcbRead) => throw new NotSupportedException();
            public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition) => throw new NotSupportedException();
            public void SetSize(long libNewSize) => throw new NotSupportedException();
            public void CopyTo(IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten) => throw new NotSupportedException();
            public void Commit(int grfCommitFlags) => throw new NotSupportedException();
            public void Revert() => throw new NotSupportedException();
            public void LockRegion(long libOffset, long cb, int dwLockType) => throw new NotSupportedException();
            public void UnlockRegion(long libOffset, long cb, int dwLockType) => throw new NotSupportedException();
            public void Stat(out STATSTG pstatstg, int grfStatFlag) => throw new NotSupportedException();
            public void Clone(out IStream ppstm) => throw new NotSupportedException();
        }

        [Fact]
        public void ErrorWriterGivesUpOnAStreamThatFailsEveryWrite()
        {
            var output = new BrokenStream();
            using (var writer = new ExceptionWriter(new Exception("Server neodpověděl.")))
                writer.ToIStream(output);

            Assert.Equal(2, output.Writes);
        }

        [Fact]
        public void CancelledSendingIsReportedAsTheUsersCancel()
        {
            SenderParams input = null;
            var result = (GeneralFailureSender)WebRequestSender.Send(new CancellationToken(true), ref input, out CsszException exception);

            Assert.Equal(State.RequestCanceled, result.State);
            Assert.Equal((int)CsszErrors.AppCanceledUser, exception.ErrorCode);
        }

        [Fact]
        public void ResultReadsAnAnswerWithADeclarationAndSurvivesAnEmptyRawData()
        {
            using (var result = new epnResult("<?xml version=\"1.0\" encoding=\"utf-8\"?><Odpoved><OdpovedHlavicka><OdpovedInfo>" +
                "<Status><VysledekKod>OK</VysledekKod></Status><OdpovedId>O-1</OdpovedId></OdpovedInfo></OdpovedHlavicka></Odpoved>"))
            {
                Assert.Equal(CsszResponseStatus.OK, result.Status);
                Assert.Equal("O-1", result.OdpovedId);
            }
            using (var result = new epnResult("<Result><Output><RawData/></Output></Result>"))
                Assert.Equal(CsszResponseStatus.NONE, result.Status);
        }
    }
}
