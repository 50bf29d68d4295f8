// Stand-in for the SCommXX7 COM server (its coclass COSCommXX7Class) and the XX7 controller it talks to. It
// runs in the client's process. Each connection gets a worker thread that reassembles the request frames sent
// with Send (header 0,12,127,127,last), answers each frame with an "OK" frame, runs the HTTP request against the
// files of the folder named by the environment variable SCOMMXX7_WEBROOT (the controller's web pages), and
// sends the HTTP answer back in frames of at most 225 data bytes, waiting for the client's "OK" after each,
// then raises FINISHED_XX7_SEND_CMD. Where that folder does not exist, no controller answers at all.
// Events are raised on the worker thread.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

namespace SCommXX7
{
    public class COSCommXX7Class : COSCommXX7
    {
        const int MAX_DATA = 225;
        const byte LAST_PACKET = 0;
        const byte NOT_LAST_PACKET = 1;

        public event ISCommXX7Events_AllEvtsEventHandler AllEvts;
        public event ISCommXX7Events_CloseEvtEventHandler CloseEvt;
        public event ISCommXX7Events_DataEvtEventHandler DataEvt;
        public event ISCommXX7Events_OpenEvtEventHandler OpenEvt;

        private readonly Dictionary<int, BlockingCollection<byte[]>> connections = new Dictionary<int, BlockingCollection<byte[]>>();

        public void Connect(int conn, int comPort)
        {
            var inbox = new BlockingCollection<byte[]>();
            lock (connections)
            {
                if (connections.ContainsKey(conn))
                    throw new InvalidOperationException("Connection " + conn + " is already open");
                connections[conn] = inbox;
            }
            var worker = new Thread(() => Serve(conn, inbox));
            worker.IsBackground = true;
            worker.Start();
        }

        public void Send(int conn, object data)
        {
            BlockingCollection<byte[]> inbox;
            lock (connections)
            {
                if (!connections.TryGetValue(conn, out inbox))
                    throw new InvalidOperationException("Connection " + conn + " is not open");
            }
            inbox.Add((byte[])((byte[])data).Clone());
        }

        public void Disconnect(int conn)
        {
            BlockingCollection<byte[]> inbox;
            lock (connections)
            {
                if (!connections.TryGetValue(conn, out inbox))
                    return;
                connections.Remove(conn);
            }
            inbox.CompleteAdding();
            Raise(TEvtType.CLOSE_EVT, TReason_Codes.USER_DISCONNECT_REQUEST_XX7_CMD, conn, "Disconnected");
        }

        private void Serve(int conn, BlockingCollection<byte[]> inbox)
        {
            var request = new MemoryStream();
            byte[] frame;
            while (inbox.TryTake(out frame, Timeout.Infinite))
            {
                string root = Environment.GetEnvironmentVariable("SCOMMXX7_WEBROOT");
                if (root == null || !Directory.Exists(root))
                    continue;
                if (frame.Length < 5 || frame[0] != 0 || frame[1] != 12 || frame[2] != 127 || frame[3] != 127)
                {
                    request.SetLength(0);
                    Raise(TEvtType.DATA_EVT, TReason_Codes.ERROR_IN_XX7_PARAM_LIST, conn, "Invalid frame header");
                    continue;
                }
                request.Write(frame, 5, frame.Length - 5);
                Raise(TEvtType.DATA_EVT, TReason_Codes.CONNECTION_ESTABLISHED_XX7_CMD, conn, Frame(LAST_PACKET, Encoding.ASCII.GetBytes("OK\0"), 0, 3));
                if (frame[4] != LAST_PACKET)
                    continue;

                byte[] answer = HandleHttpRequest(root, request.ToArray());
                request.SetLength(0);
                for (int offset = 0; offset < answer.Length; offset += MAX_DATA)
                {
                    int count = Math.Min(MAX_DATA, answer.Length - offset);
                    Raise(TEvtType.DATA_EVT, TReason_Codes.CONNECTION_ESTABLISHED_XX7_CMD, conn,
                        Frame(offset + count == answer.Length ? LAST_PACKET : NOT_LAST_PACKET, answer, offset, count));
                    if (!inbox.TryTake(out frame, Timeout.Infinite))
                        return;
                    if (frame.Length < 7 || frame[5] != 'O' || frame[6] != 'K')
                    {
                        Raise(TEvtType.DATA_EVT, TReason_Codes.SEND_FAILED_DUE_TO_WRONG_STATE_XX7_CMD, conn, "Expected OK");
                        break;
                    }
                }
                Raise(TEvtType.DATA_EVT, TReason_Codes.FINISHED_XX7_SEND_CMD, conn, null);
            }
        }

        private static byte[] Frame(byte last, byte[] data, int offset, int count)
        {
            byte[] frame = new byte[5 + count];
            frame[1] = 12;
            frame[2] = 127;
            frame[3] = 127;
            frame[4] = last;
            Array.Copy(data, offset, frame, 5, count);
            return frame;
        }

        /// <summary>
        /// The controller's web server: GET of a file below root.
        /// </summary>
        private static byte[] HandleHttpRequest(string root, byte[] request)
        {
            string text = Encoding.ASCII.GetString(request);
            string[] parts = text.Split(new[] { "\r\n" }, StringSplitOptions.None)[0].Split(' ');
            if (parts.Length != 3 || parts[0] != "GET" || !parts[1].StartsWith("/") || !parts[2].StartsWith("HTTP/"))
                return Answer("400 Bad Request", Encoding.ASCII.GetBytes("Bad request"), "text/plain");
            string path = Uri.UnescapeDataString(parts[1].Split('?')[0]);
            string fullRoot = Path.GetFullPath(root);
            string file = Path.GetFullPath(Path.Combine(fullRoot, path.TrimStart('/')));
            if (!file.StartsWith(fullRoot) || !File.Exists(file))
                return Answer("404 Not Found", Encoding.ASCII.GetBytes("Not found: " + path), "text/plain");
            string ext = Path.GetExtension(file).ToLowerInvariant();
            string type = ext == ".html" || ext == ".htm" ? "text/html" : ext == ".txt" ? "text/plain" : "application/octet-stream";
            return Answer("200 OK", File.ReadAllBytes(file), type);
        }

        private static byte[] Answer(string status, byte[] body, string contentType)
        {
            byte[] head = Encoding.ASCII.GetBytes("HTTP/1.0 " + status + "\r\nContent-Type: " + contentType
                + "\r\nContent-Length: " + body.Length + "\r\n\r\n");
            byte[] answer = new byte[head.Length + body.Length];
            head.CopyTo(answer, 0);
            body.CopyTo(answer, head.Length);
            return answer;
        }

        private void Raise(TEvtType type, TReason_Codes reason, int conn, object data)
        {
            var all = AllEvts;
            if (all != null)
                all((int)type, (int)reason, conn, data);
            if (type == TEvtType.CLOSE_EVT && CloseEvt != null)
                CloseEvt((int)reason, conn, data);
            if (type == TEvtType.DATA_EVT && DataEvt != null)
                DataEvt((int)reason, conn, data);
        }
    }
}
