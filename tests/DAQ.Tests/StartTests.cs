/*
 * Start-up tests for the app with no device, with the device and stored thresholds, and with and
 * without the OneDrive variable, each checked through terminal text, the day log under DAQ
 * Data/Logs or bytes the board received.
 */
using System;
using System.IO;
using DAQ.Properties;
using Xunit;

namespace DAQ.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartWithNoPortLogsToTerminalAndDayFile()
        {
            using (var window = new Window())
            {
                window.WaitForTerminal("Application cannot work no serial port found !");
                Assert.Contains("No.of Total Serial Ports Found : 0", window.Terminal);
                // The day log is named after today's date in yyyy-MM-dd form.
                string log = File.ReadAllText(Path.Combine(Rig.DaqData, "Logs", DateTime.Now.ToString("yyyy-MM-dd") + ".txt"));
                Assert.Contains("Application cannot work no serial port found !", log);
            }
        }

        [Fact]
        public void StartOnBoardSendsStoredThreshold()
        {
            // Stored values are expected to be sent at start, as 05DC and 0064 for 1500 and 100.
            Settings.Default.thresholdVi = "1500";
            Settings.Default.thresholdiValue = "100";
            using (var board = new Board())
            using (var window = new Window())
            {
                Assert.Contains("Application Working Started on Port - /dev/ttyUSB0", window.Terminal);
                Rig.WaitUntil(() => board.Received.Contains("AAD30505DC0064BB"));
            }
        }

        [Fact]
        public void CloudSyncCopiesDaqDataToOneDrive()
        {
            // OneDrive points inside the temporary My Documents, so the copy stays within the test
            // folder.
            string oneDrive = Path.Combine(Rig.Documents, "OneDrive");
            try
            {
                Environment.SetEnvironmentVariable("OneDrive", oneDrive);
                using (var window = new Window())
                {
                    window.WaitForTerminal("Folder copied to Cloud: " + Path.Combine(oneDrive, "DAQ Data"));
                    Assert.True(File.Exists(Path.Combine(oneDrive, "DAQ Data", "Logs", DateTime.Now.ToString("yyyy-MM-dd") + ".txt")));
                }
                // Without the variable the second window is expected to log the failure instead of
                // copying.
                Environment.SetEnvironmentVariable("OneDrive", null);
                using (var window = new Window())
                {
                    window.WaitForTerminal("Cloud Sync cannot work no OneDrive folder found !");
                }
            }
            finally
            {
                // Cleared again in finally, so a failed assertion leaves no OneDrive variable for
                // later tests.
                Environment.SetEnvironmentVariable("OneDrive", null);
            }
        }
    }
}
