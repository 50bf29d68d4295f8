using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using ElveRo.LibDK3964;
using Xunit;

namespace ElveRo.Tests.DK3964
{
    /// <summary>A socat pseudo-terminal pair (the serial cable) with its two ends A and B in a scratch folder.</summary>
    sealed class PtyPair : IDisposable
    {
        readonly Process socat;
        readonly string folder = Path.Combine(Path.GetTempPath(), "dk3964-" + Guid.NewGuid().ToString("N"));
        public string A { get { return Path.Combine(folder, "a"); } }
        public string B { get { return Path.Combine(folder, "b"); } }

        public PtyPair()
        {
            Directory.CreateDirectory(folder);
            socat = Process.Start(new ProcessStartInfo("socat",
                "pty,raw,echo=0,link=" + A + " pty,raw,echo=0,link=" + B) { UseShellExecute = false });
            for (int i = 0; i < 100 && !(File.Exists(A) && File.Exists(B)); i++)
                Thread.Sleep(50);
            Assert.True(File.Exists(A) && File.Exists(B), "socat made no pty pair");
        }

        public void Dispose()
        {
            try { socat.Kill(); socat.WaitForExit(5000); } catch (InvalidOperationException) { }
            Directory.Delete(folder, true);
        }
    }

    /// <summary>One end of the pair written and read byte by byte, as a peer that speaks the procedure by hand (a stream
    /// for each way: one stream's buffer, shared by reads and writes under Mono, would send a byte just read back out).</summary>
    sealed class RawEnd : IDisposable
    {
        readonly FileStream stream, output;
        readonly BlockingCollection<byte> received = new BlockingCollection<byte>();

        public RawEnd(string path)
        {
            stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
            output = new FileStream(path, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1);
            var reader = new Thread(() =>
            {
                try
                {
                    int b;
                    while ((b = stream.ReadByte()) >= 0)
                        received.Add((byte)b);
                }
                catch (Exception) { }
            });
            reader.IsBackground = true;
            reader.Start();
        }

        public void Write(params byte[] data) { output.Write(data, 0, data.Length); output.Flush(); }

        public byte[] Read(int count, int timeoutMs = 5000)
        {
            var data = new List<byte>();
            byte b;
            while (data.Count < count && received.TryTake(out b, timeoutMs))
                data.Add(b);
            return data.ToArray();
        }

        public void Dispose() { stream.Close(); output.Close(); }
    }

    /// <summary>A DKConnection on one end with what its DataEvent reports.</summary>
    sealed class Side : IDisposable
    {
        public readonly DKConnection Conn;
        public readonly BlockingCollection<Tuple<EventType, object>> Events = new BlockingCollection<Tuple<EventType, object>>();

        public Side(string path, int sac = 6, int tac = 6, int adt = 4000)
        {
            Conn = new DKStreamConnection(path);
            Conn.SetupAttemptCount = sac;
            Conn.TransmissionAttemptCount = tac;
            Conn.AttemptDelayTime = adt;
            Conn.DataEvent += (type, obj) => Events.Add(Tuple.Create(type, obj));
            Conn.Open();
        }

        /// <summary>The next event other than the receiver's "Ready" progress.</summary>
        public Tuple<EventType, object> Next(int timeoutMs = 10000)
        {
            Tuple<EventType, object> e;
            do
                Assert.True(Events.TryTake(out e, timeoutMs), "no event");
            while (e.Item1 == EventType.Progress && (string)e.Item2 == "Ready");
            return e;
        }

        public void Dispose() { if (Conn.IsOpen) Conn.Close(); }
    }

    public class DK3964Tests
    {
        static void AssertSent(Side sender)
        {
            var e = sender.Next();
            Assert.Equal(EventType.Progress, e.Item1);
            Assert.Equal("Data sent successfully.", e.Item2);
        }

        [Fact]
        public void TelegramWithDleBytesArrivesIntact()
        {
            using (var pty = new PtyPair())
            using (var a = new Side(pty.A))
            using (var b = new Side(pty.B))
            {
                byte[] telegram = { 0x01, 0x10, 0x02, 0x41, 0x10, 0x10, 0x03 };
                a.Conn.Send(telegram);
                AssertSent(a);
                var e = b.Next();
                Assert.Equal(EventType.Data, e.Item1);
                Assert.Equal(telegram, (byte[])e.Item2);
            }
        }

        [Fact]
        public void SeveralTelegramsArriveOneAfterAnother()
        {
            using (var pty = new PtyPair())
            using (var a = new Side(pty.A))
            using (var b = new Side(pty.B))
            {
                for (byte n = 1; n <= 4; n++)
                {
                    a.Conn.Send(new byte[] { n, (byte)(n * 8), 0x10 });
                    AssertSent(a);
                    var e = b.Next();
                    Assert.Equal(EventType.Data, e.Item1);
                    Assert.Equal(new byte[] { n, (byte)(n * 8), 0x10 }, (byte[])e.Item2);
                }
                Thread.Sleep(300);
                Assert.Empty(a.Events);
                Assert.Empty(b.Events);
            }
        }

        [Fact]
        public void PeerThatNeverAnswersGivesTheRetriesThenAnError()
        {
            using (var pty = new PtyPair())
            using (var a = new Side(pty.A, sac: 3, tac: 2, adt: 200))
            using (var peer = new RawEnd(pty.B))
            {
                // nobody answers STX: three setup attempts, then NAK
                a.Conn.Send(new byte[] { 0x41 });
                var e = a.Next();
                Assert.Equal(EventType.Error, e.Item1);
                Assert.Equal("Setup attempt count exeeded.", e.Item2);
                Assert.Equal(new byte[] { 0x02, 0x02, 0x02, 0x15 }, peer.Read(4));
                Assert.True(a.Conn.IsSendPossible);

                // STX answered, the data never acknowledged: two transmission attempts, then NAK
                a.Conn.Send(new byte[] { 0x41 });
                for (int attempt = 0; attempt < 2; attempt++)
                {
                    Assert.Equal(new byte[] { 0x02 }, peer.Read(1));
                    peer.Write(0x10);
                    Assert.Equal(new byte[] { 0x41, 0x10, 0x03, 0x41 ^ 0x10 ^ 0x03 }, peer.Read(4));
                }
                e = a.Next();
                Assert.Equal(EventType.Error, e.Item1);
                Assert.Equal("Transmission attempt count exeeded", e.Item2);
                Assert.Equal(new byte[] { 0x15 }, peer.Read(1));
            }
        }

        [Fact]
        public void WrongBccIsRefusedWithNakByAReopenedConnection()
        {
            using (var pty = new PtyPair())
            using (var b = new Side(pty.B))
            using (var peer = new RawEnd(pty.A))
            {
                // after a reopen only the new state machine may answer
                b.Conn.Close();
                b.Conn.Open();
                peer.Write(0x02);
                Assert.Equal(new byte[] { 0x10 }, peer.Read(1));
                peer.Write(0x41, 0x42, 0x10, 0x03, 0x11);   // the right BCC is 0x10
                Assert.Equal(new byte[] { 0x15 }, peer.Read(1));
                var e = b.Next();
                Assert.Equal(EventType.Error, e.Item1);
                Assert.Equal("BCC failure", e.Item2);

                // the same telegram with the right BCC is taken
                peer.Write(0x02);
                Assert.Equal(new byte[] { 0x10 }, peer.Read(1));
                peer.Write(0x41, 0x42, 0x10, 0x03, 0x10);
                Assert.Equal(new byte[] { 0x10 }, peer.Read(1));
                e = b.Next();
                Assert.Equal(EventType.Data, e.Item1);
                Assert.Equal(new byte[] { 0x41, 0x42 }, (byte[])e.Item2);
                Assert.Empty(peer.Read(1, 300));
            }
        }

        [Fact]
        public void SerialPortThatCannotBeOpenedIsReportedNotOpened()
        {
            var conn = new DKSerialConnection(Path.Combine(Path.GetTempPath(), "no-such-tty-" + Guid.NewGuid().ToString("N")), 9600);
            var opened = new List<string>();
            conn.OpenEvent += (type, msg) => { opened.Add(msg); return true; };
            Assert.ThrowsAny<IOException>(() => conn.Open());
            Assert.Empty(opened);
            Assert.False(conn.IsOpen);

            // closing the port that never opened reports the failed close instead of throwing
            var closed = new List<Tuple<EventType, string>>();
            conn.CloseEvent += (type, msg) => { closed.Add(Tuple.Create(type, msg)); return true; };
            conn.Close();
            Assert.Equal(new[] { Tuple.Create(EventType.Error, "Error closing port") }, closed);
        }
    }
}
