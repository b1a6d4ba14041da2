using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DAQ.Modules;
using DAQ.Properties;
using Xunit;

namespace DAQ.Tests
{
    public class BoardTests
    {
        /// <summary>
        /// Gives null while there is no event file or more than one, so a WaitUntil comparing with
        /// it keeps polling until exactly one complete file is present.
        /// </summary>
        static byte[] EventFile()
        {
            string[] files = Directory.GetFiles(Rig.DaqData, "eventdata_*.daa");
            return files.Length == 1 ? File.ReadAllBytes(files[0]) : null;
        }

        [Fact]
        public void EventDataIsSavedFromOneChunkAndFromManyChunks()
        {
            using (var board = new Board())
            using (var window = new Window())
            {
                // Two events within one second keep two files.
                byte[] small = { 0xAA, 0xE1, 0x03, 0x01, 0x02, 0x03, 0xBB };
                // Starting in the first tenth of a second keeps both sends, 200 ms apart, inside
                // one clock second, so two files show that names made within the same second do
                // not collide.
                Rig.WaitUntil(() => DateTime.Now.Millisecond < 100);
                board.Send(small);
                System.Threading.Thread.Sleep(200);
                board.Send(small);
                Rig.WaitUntil(() => Directory.GetFiles(Rig.DaqData, "eventdata_*.daa").Length == 2);
                window.WaitForTerminal("File Created :" + Path.Combine(Rig.DaqData, "eventdata_"));
                foreach (string file in Directory.GetFiles(Rig.DaqData, "eventdata_*.daa"))
                {
                    Rig.WaitUntil(() => small.SequenceEqual(File.ReadAllBytes(file)));
                    File.Delete(file);
                }

                // The header byte alone in the first chunk.
                byte[] record = new byte[2400005];
                record[0] = 0xAA;
                record[1] = 0xE1;
                record[record.Length - 1] = 0xBB;
                // 0xAA goes alone and the 300 ms pause lets it arrive as its own read, so the app
                // must keep a header split from the rest of its frame.
                board.Send(record.Take(1).ToArray());
                System.Threading.Thread.Sleep(300);
                // Chunks start at 1, 1000001 and 2000001 and hold 1000000, 1000000 and 400004
                // bytes, which with the lone header make all 2400005.
                for (int start = 1; start < record.Length; start += 1000000)
                {
                    board.Send(record.Skip(start).Take(1000000).ToArray());
                }
                Rig.WaitUntil(() => record.SequenceEqual(EventFile() ?? new byte[0]), 60);
                File.Delete(Directory.GetFiles(Rig.DaqData, "eventdata_*.daa")[0]);
            }
        }

        [Fact]
        public void ThresholdFramesFromBoard()
        {
            using (var board = new Board())
            using (var window = new Window())
            {
                // 0x05DC is 1500 and 0x0064 is 100, and the terminal and labels are expected to
                // show volt 1500 and amp 10.
                board.Send(new byte[] { 0xAA, 0xD2, 0x05, 0x05, 0xDC, 0x00, 0x64, 0xBB });
                window.WaitForTerminal("Current Thresold by Device - Volt: 1500 Amp: 10");
                Assert.Equal("Volt On Device :1500", window.Text("voltLbl"));
                Assert.Equal("Amp On Device:10", window.Text("ampVal"));

                board.Send(new byte[] { 0xAA, 0xD3, 0x05, 0x05, 0xDC, 0x00, 0x64, 0xBB });
                window.WaitForTerminal("Thresold Setting Received by Device");
                // After the 0xD3 acknowledgement the app is expected to send a 0xD2 frame with
                // four zero bytes.
                Rig.WaitUntil(() => board.Received.Contains("AAD2050000000000BB"));
            }
        }

        [Fact]
        public void ThresholdButtonSavesAndSendsOrRejects()
        {
            Settings.Default.thresholdVi = "";
            Settings.Default.thresholdiValue = "";
            using (var board = new Board())
            using (var window = new Window())
            {
                var button = (Button)window.Home.Controls["button1"];
                // BeginInvoke, not Invoke, because the click opens modal input dialogs that would
                // block the call until answered, and Answer fills them from this thread.
                window.Home.BeginInvoke(new Action(button.PerformClick));
                window.Answer("Voltage Thresold", "1500");
                window.Answer("Enter Current Thresold 10-200A", "100");
                Rig.WaitUntil(() => board.Received.Contains("AAD30505DC0064BB"));
                Settings.Default.Reload();
                Assert.Equal("1500", Settings.Default.thresholdVi);
                Assert.Equal("100", Settings.Default.thresholdiValue);

                window.Home.BeginInvoke(new Action(button.PerformClick));
                window.Answer("Voltage Thresold", "2500");
                window.Answer("Incorrect Voltage Range", "");
                System.Threading.Thread.Sleep(500);
                // Received still holds only the first frame, so the rejected value sent nothing.
                Assert.Equal("AAD30505DC0064BB", board.Received);
            }
        }

        [Fact]
        public void SerialMonitorShowsConnectedThenOneDisconnect()
        {
            using (var board = new Board())
            using (var window = new Window())
            {
                Rig.WaitUntil(() => window.Text("serialSts") == "Connected ");
                board.Dispose();
                Rig.WaitUntil(() => window.Text("serialSts") == "Disconnected ");
                // The pause lets any repeated disconnect handling run before counting, and exactly
                // one Port Disconnected line must be logged.
                System.Threading.Thread.Sleep(1500);
                Assert.Single(window.Terminal.Split('\n'), line => line.Contains("Port Disconnected:"));
            }
        }

        [Fact]
        public void SerialModuleRequestsAndFixedFrames()
        {
            var texts = new List<string>();
            using (var board = new Board())
            {
                var module = new serialModule();
                module.RegisterDataReceivedCallback(text => { lock (texts) texts.Add(text); });
                module.OpenPort("/dev/ttyUSB0", 1000000);
                // Each request appears in Received after the earlier ones, since Received joins
                // all lines with no separator.
                module.RequestEventCount();
                Rig.WaitUntil(() => board.Received == "AACC017655");
                module.RequestEventData(3);
                Rig.WaitUntil(() => board.Received == "AACC017655AACA03017755");

                byte[] block = new byte[20002];
                block[0] = 0xAA;
                board.Send(block.Take(7000).ToArray());
                board.Send(block.Skip(7000).ToArray());
                // Bytes before a header are skipped; a discard drops the part of a frame.
                board.Send(new byte[3]);
                board.Send(block);
                // Only 7000 bytes of a further frame go out, and the pause lets them arrive before
                // DiscardInBuffer drops them, so the next full block is read from its own header.
                board.Send(block.Take(7000).ToArray());
                System.Threading.Thread.Sleep(500);
                module.DiscardInBuffer();
                board.Send(block);
                Rig.WaitUntil(() => { lock (texts) return texts.Count == 3; });
                System.Threading.Thread.Sleep(500);
                Assert.All(texts, text => Assert.Equal(BitConverter.ToString(block).Replace("-", ""), text));
                Assert.Equal(3, texts.Count);
                module.ClosePort();
            }
        }

        [Fact]
        public void DecodeBcdTimeReadsDateAndTime()
        {
            // Bytes 3, 4 and 5 give seconds 45, minutes 30 and hours 12, and bytes 7, 8 and 9 give
            // 25/12/26 in that order.
            Assert.Equal("25/12/26 12:30:45", serialHandler.DecodeBcdTime(new byte[] { 0, 0, 0, 0x45, 0x30, 0x12, 0, 0x25, 0x12, 0x26 }));
            Assert.Equal("Invalid BCD time array length", serialHandler.DecodeBcdTime(new byte[9]));
        }
    }
}
