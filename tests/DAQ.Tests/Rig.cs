/*
 * Test harness that runs the real application against a device program. Board starts
 * stubs/device.py, feeds it hex lines to send and collects the hex lines it prints for what the
 * app wrote. Window runs Program.Main on its own STA thread and reaches the forms only through
 * Invoke on that thread. Rig finds the folder holding stubs, wipes and recreates the temporary My
 * Documents once on first use, and offers a polling wait.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The tests share /dev/ttyUSB0, My Documents and the window thread.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DAQ.Tests
{
    /// <summary>The board stand-in stubs/device.py on /dev/ttyUSB0.</summary>
    sealed class Board : IDisposable
    {
        readonly Process process;
        readonly List<string> received = new List<string>();

        public Board()
        {
            string device = Path.Combine(Rig.Root, "stubs", "device.py");
            process = Process.Start(new ProcessStartInfo("python3", "\"" + device + "\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            });
            // Each printed line is one chunk the app wrote, and lines arrive on another thread,
            // hence the lock.
            process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (received) received.Add(e.Data); };
            process.BeginOutputReadLine();
            // The constructor returns only once the device file exists, so an app started next can
            // find the port.
            Rig.WaitUntil(() => File.Exists("/dev/ttyUSB0"));
        }

        /// <summary>Writes one chunk to the program.</summary>
        public void Send(byte[] chunk)
        {
            // One chunk per line as uppercase hex without dashes, so the bytes AA-E1 go out as
            // AAE1.
            process.StandardInput.WriteLine(BitConverter.ToString(chunk).Replace("-", ""));
            process.StandardInput.Flush();
        }

        public string Received
        {
            // All lines are joined with no separator, so successive frames read as one string such
            // as AACC017655AACA03017755.
            get { lock (received) return string.Concat(received); }
        }

        public void Dispose()
        {
            // After closing its input, this waits up to five seconds for the process to exit, and
            // the result of the wait is not checked.
            process.StandardInput.Close();
            process.WaitForExit(5000);
        }
    }

    /// <summary>The data logger as Program starts it, in a temporary My Documents.</summary>
    sealed class Window : IDisposable
    {
        readonly Thread thread;
        public readonly HomeDataLog Home;

        public Window()
        {
            Assert.True(Directory.Exists(Rig.Documents));
            // Main is private, so reflection calls it, and it blocks in Application.Run for the
            // life of the window, hence its own thread, which WinForms needs in STA.
            thread = new Thread(() => typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null));
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // An open CloudSync form is taken as the sign that startup has got that far, and the
            // main form is then the single HomeDataLog open.
            Rig.WaitUntil(() => Application.OpenForms.OfType<CloudSync>().Any());
            Home = Application.OpenForms.OfType<HomeDataLog>().Single();
        }

        public string Terminal => Text("terminal");

        /// <summary>
        /// Controls belong to the window thread, so their text is read through Invoke, and control
        /// is the Name of a direct child of the main form.
        /// </summary>
        public string Text(string control) => (string)Home.Invoke(new Func<string>(() => Home.Controls[control].Text));

        public void WaitForTerminal(string text) => Rig.WaitUntil(() => Terminal.Contains(text));

        /// <summary>Waits for the dialog with this title or prompt, types the text and presses OK.</summary>
        public void Answer(string title, string text)
        {
            Form dialog = null;
            // Matches a form by its caption or by a label showing the text, so a dialog can be
            // found by its prompt.
            Func<Form> find = () => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == title || f.Controls.OfType<Label>().Any(l => l.Text == title));
            Rig.WaitUntil(() => (dialog = (Form)Home.Invoke(find)) != null);
            Home.Invoke(new Action(() =>
            {
                // Every text box gets the text and then the button labelled OK is clicked, all on
                // the window thread.
                foreach (TextBox box in dialog.Controls.OfType<TextBox>()) box.Text = text;
                dialog.Controls.OfType<Button>().First(b => b.Text == "OK").PerformClick();
            }));
        }

        /// <summary>Raises the timer's Tick on the window thread, as the timer does.</summary>
        public void Tick(string timer)
        {
            object field = typeof(HomeDataLog).GetField(timer, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Home);
            // Calling the protected OnTick runs the Tick handlers once, straight away, without
            // waiting for the interval or enabling the timer.
            MethodInfo onTick = typeof(System.Windows.Forms.Timer).GetMethod("OnTick", BindingFlags.NonPublic | BindingFlags.Instance);
            Home.Invoke(new Action(() => onTick.Invoke(field, new object[] { EventArgs.Empty })));
        }

        public void Dispose()
        {
            Home.Invoke(new Action(() =>
            {
                // ToList copies first since closing forms changes OpenForms, and closing the main
                // form ends Application.Run, which lets Join return.
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList()) form.Close();
            }));
            thread.Join();
        }
    }

    static class Rig
    {
        public static readonly string Root;
        public static readonly string Documents = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        static Rig()
        {
            Root = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(Root, "stubs"))) Root = Path.GetDirectoryName(Root);
            // The path is checked before the recursive delete below, so only this temporary folder
            // is wiped, and the run must point My Documents at it.
            Assert.Equal("/tmp/daq-tests-home", Documents);
            if (Directory.Exists(Documents)) Directory.Delete(Documents, true);
            Directory.CreateDirectory(Documents);
        }

        public static string DaqData => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "DAQ Data");

        /// <summary>
        /// Checks done every 50 ms and fails the test with "timed out" once the given seconds pass,
        /// and a condition already true returns at once.
        /// </summary>
        public static void WaitUntil(Func<bool> done, int seconds = 20)
        {
            var watch = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(watch.Elapsed.TotalSeconds < seconds, "timed out");
                Thread.Sleep(50);
            }
        }
    }
}
