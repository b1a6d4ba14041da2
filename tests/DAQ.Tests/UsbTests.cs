/*
 * Tests the USB watch with a folder standing in for a drive. The constructor makes a fresh folder
 * holding UPD/THR.TXT, names it in DAQ_USB_DRIVES, where the Management stub turns it into one
 * disk whose model is the folder's name, and clears the stored thresholds. Each test fires
 * usbTimer through Window.Tick and checks the terminal, the settings, the frame sent to the board
 * and the copy of DAQ Data on the drive.
 */
using System;
using System.IO;
using System.Linq;
using DAQ.Properties;
using Xunit;

namespace DAQ.Tests
{
    public class UsbTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own random folder.
        /// </summary>
        readonly string drive = Path.Combine(Rig.Documents, "USB" + Guid.NewGuid().ToString("N"));
        readonly string thresholdFile;

        public UsbTests()
        {
            thresholdFile = Path.Combine(drive, "UPD", "THR.TXT");
            Directory.CreateDirectory(Path.GetDirectoryName(thresholdFile));
            Environment.SetEnvironmentVariable("DAQ_USB_DRIVES", drive);
            Settings.Default.thresholdVi = "";
            Settings.Default.thresholdiValue = "";
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("DAQ_USB_DRIVES", null);
            foreach (string file in Directory.GetFiles(Rig.DaqData, "eventdata_*.daa")) File.Delete(file);
        }

        [Fact]
        public void ThresholdFileIsSentAndDaqDataCopiedToDrive()
        {
            File.WriteAllText(thresholdFile, "1500,100\r\n");
            using (var board = new Board())
            using (var window = new Window())
            {
                // A one-byte event frame goes first, so DAQ Data holds exactly one event file to
                // be copied.
                board.Send(new byte[] { 0xAA, 0xE1, 0x01, 0x07, 0xBB });
                window.WaitForTerminal("File Created :");
                // Fires the watch at once rather than after the timer's interval.
                window.Tick("usbTimer");
                Assert.Contains("Device Model: " + Path.GetFileName(drive), window.Terminal);
                Assert.Contains("Value Volt: 1500, Value Amp: 100", window.Terminal);
                Assert.Contains("Folder copied to USB drive: " + drive, window.Terminal);
                Rig.WaitUntil(() => board.Received.Contains("AAD30505DC0064BB"));
                Settings.Default.Reload();
                Assert.Equal("1500", Settings.Default.thresholdVi);
                Assert.Equal("100", Settings.Default.thresholdiValue);
                Assert.True(File.Exists(Path.Combine(drive, "DAQ Data", "Logs", DateTime.Now.ToString("yyyy-MM-dd") + ".txt")));
                Assert.Single(Directory.GetFiles(Path.Combine(drive, "DAQ Data"), "eventdata_*.daa"));
            }
        }

        [Fact]
        public void ThresholdFileErrorsAreReportedAndCopyStillHappens()
        {
            using (var board = new Board())
            using (var window = new Window())
            {
                // The cases are out of range, one value, empty, no file and non-numbers, and each
                // expects its own terminal message.
                foreach (var c in new[] {
                    new { Text = "3000,100", Line = "Volt / Amp THreshold value inside file is not in Valid Range " },
                    new { Text = "1500", Line = "Invalid Thresold format in the file." },
                    new { Text = "", Line = "Threshold The file is empty." },
                    new { Text = (string)null, Line = "The Threshold file does not exist." },
                    new { Text = "a,b", Line = "Error in reading config file : " } })
                {
                    File.Delete(thresholdFile);
                    if (c.Text != null) File.WriteAllText(thresholdFile, c.Text);
                    int copies = window.Terminal.Split('\n').Count(line => line.Contains("Folder copied to USB drive: "));
                    window.Tick("usbTimer");
                    Assert.Contains(c.Line, window.Terminal);
                    // Every tick still copies DAQ Data: the copy lines grow by exactly one
                    // whatever the file held.
                    Assert.Equal(copies + 1, window.Terminal.Split('\n').Count(line => line.Contains("Folder copied to USB drive: ")));
                }
                System.Threading.Thread.Sleep(500);
                // No case sends a threshold frame to the board.
                Assert.Equal("", board.Received);
            }
        }
    }
}
