// Stand-in for System.IO.Ports.SerialPort, compiled in only off Windows: Mono's SerialPort
// cannot open a pseudo terminal and never raises DataReceived. Only the members that
// serialHandler and serialModule call. The port is opened as a file; the line settings are
// kept and change nothing.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace System.IO.Ports
{
    public class SerialPort
    {
        private FileStream reader;
        private FileStream writer;
        private readonly List<byte> buffer = new List<byte>();

        public event SerialDataReceivedEventHandler DataReceived;

        public string PortName { get; set; }
        public int BaudRate { get; set; }
        public Parity Parity { get; set; }
        public int DataBits { get; set; }
        public StopBits StopBits { get; set; }
        public int ReceivedBytesThreshold { get; set; }
        public int ReadBufferSize { get; set; }
        public int ReadTimeout { get; set; }
        public bool IsOpen { get; private set; }

        public static string[] GetPortNames()
        {
            return Directory.GetFiles("/dev", "ttyUSB*").Concat(Directory.GetFiles("/dev", "ttyACM*")).OrderBy(name => name).ToArray();
        }

        public void Open()
        {
            reader = new FileStream(PortName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
            writer = new FileStream(PortName, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1);
            IsOpen = true;
            FileStream stream = reader;
            new Thread(() => ReadLoop(stream)) { IsBackground = true }.Start();
        }

        // Reads what arrives and raises DataReceived for it; the port closes when the device goes.
        private void ReadLoop(FileStream stream)
        {
            byte[] chunk = new byte[65536];
            while (true)
            {
                int count;
                try
                {
                    count = stream.Read(chunk, 0, chunk.Length);
                }
                catch (Exception)
                {
                    count = 0;
                }
                if (stream != reader || !IsOpen) return;
                if (count == 0)
                {
                    Close();
                    return;
                }
                lock (buffer)
                {
                    buffer.AddRange(new ArraySegment<byte>(chunk, 0, count));
                }
                // The event arguments are null here and ReceivedBytesThreshold is ignored, unlike
                // the real class, which passes SerialDataReceivedEventArgs and raises the event
                // once that many bytes wait.
                DataReceived?.Invoke(this, null);
            }
        }

        public int BytesToRead
        {
            get { lock (buffer) return buffer.Count; }
        }

        /// <summary>
        /// An empty buffer gives 0 at once in this stub, where the real Read waits up to
        /// ReadTimeout and then throws TimeoutException.
        /// </summary>
        public int Read(byte[] data, int offset, int count)
        {
            lock (buffer)
            {
                count = Math.Min(count, buffer.Count);
                buffer.CopyTo(0, data, offset, count);
                buffer.RemoveRange(0, count);
                return count;
            }
        }

        public void Write(byte[] data, int offset, int count)
        {
            if (!IsOpen) throw new InvalidOperationException("The port is closed.");
            writer.Write(data, offset, count);
            writer.Flush();
        }

        public void Write(string text)
        {
            byte[] data = Encoding.ASCII.GetBytes(text);
            Write(data, 0, data.Length);
        }

        public void DiscardInBuffer()
        {
            lock (buffer) buffer.Clear();
        }

        public void Close()
        {
            IsOpen = false;
            reader?.Dispose();
            writer?.Dispose();
        }
    }
}
