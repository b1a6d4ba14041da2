/*
 * A data-logging window that talks to a device over the first serial port found, records what it
 * reports, and keeps a daily text log. Load opens that port, registers RecData as the receive
 * callback, sends the saved voltage and current thresholds, and then starts the connection watch.
 * RecData sorts incoming packets by their second byte: it saves some to timestamped .daa files,
 * shows the device's thresholds, or answers with a fixed reply. Every 30 seconds USBMonitor looks
 * for USB drives, loads a new threshold pair from THR.TXT on the drive, and copies the DAQ Data
 * folder onto it. All messages pass through AddtoTerminal, which appends them both to the log file
 * and to the terminal box.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Windows.Forms;
using DAQ.Modules;
using DAQ.Properties;
using System.Management;
using System.Linq;
using System.Threading;

namespace DAQ
{
    public partial class HomeDataLog : Form
    {

        Thread usbThread;
        /// <summary>
        /// The single serial connection. It is created in the constructor but opened only in Load,
        /// and RecData, the timers and the threshold senders all write through it.
        /// </summary>
        serialHandler port;
        /// <summary>
        /// Latch that limits the disconnect alert to once per outage. serialMonitor_Tick sets it
        /// when the first alert goes out and clears it when the port reports connected again.
        /// </summary>
        bool isAlerted = false;
        /// <summary>
        /// Serializes appends to the daily log file between the serial receive path and the UI
        /// thread.
        /// </summary>
        readonly object logLock = new object();
        public HomeDataLog()
        {
            InitializeComponent();
            // Only the object is built here. OpenPort and the callback registration happen in
            // Load, after the form's handle exists, so Invoke in AddtoTerminal has a window to
            // marshal to.
            port = new serialHandler();
        }

        //This function to call AddToTerminal from external class Without error
        public void AddtoTerminalPublic(string newText)
        {
            // A public wrapper so code outside this class, such as the CloudSync window that
            // receives this form, can log through the same file-and-terminal path.
            AddtoTerminal(newText);
        }

        //This Function will Write to terminal and to File CommonLogFile
        private void AddtoTerminal(string text)
        {

            // The time is read once, so the file line and the terminal line carry the same stamp.
            // The file name takes its own DateTime.Now below, so a call made just at midnight
            // could write yesterday's stamp into the new day's file.
            DateTime current = DateTime.Now;

            // Create the Logs file
            try
            {
                // Get the path to the "My Documents" folder
                string myDocumentsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

                // Combine the "My Documents" folder path with the folder name
                string folderPath = Path.Combine(myDocumentsPath, "DAQ Data", "Logs");

                // Create the folder in "My Documents"
                Directory.CreateDirectory(folderPath);

                // Get the current date in the specified format
                string currentDate = DateTime.Now.ToString("yyyy-MM-dd");

                // Combine the folder path and file name
                string filePath = Path.Combine(folderPath, $"{currentDate}.txt");



                // Write data to the text file; the serial thread and the UI thread take turns
                lock (logLock)
                using (StreamWriter writer = File.AppendText(filePath))
                {
                    // Each line has the form "<local time>   -  <text>". File.AppendText creates
                    // the day's file on first use, and the using block closes the file after every
                    // line.
                    writer.WriteLine(current.ToString() + "   -  " + text);
                }

                Console.WriteLine("Log file saved at: " + filePath);
            }
            catch (Exception ex)
            {
                // A failed file write is reported only on the console. The terminal update below
                // still runs, so the message appears on screen but not on disk.
                Console.WriteLine("Error writing log file: " + ex.Message);
            }


            // Invoke runs the update on the UI thread and waits for it. That makes this method
            // callable from the serial callback thread; on the UI thread it simply runs inline.
            terminal.Invoke(new Action(() =>
            {

                // Appending to Text replaces the whole text, which raises terminal_TextChanged and
                // scrolls to the end.
                terminal.Text += (current.ToString() + "   -  " + text + "\r\n");
            }));


        }


        //This function Provides notification on tray using notification class
        public void Notify(string text,string title,bool isCritical)
        {
            // Critical notices get the Error balloon icon and all others the Info icon. Each
            // balloon asks for a 2500 ms display.
            if (isCritical) loggingService.BalloonTipIcon = ToolTipIcon.Error;
            else loggingService.BalloonTipIcon = ToolTipIcon.Info;
            loggingService.BalloonTipText = text;
            loggingService.BalloonTipTitle = title;
            loggingService.ShowBalloonTip(2500);
        
        } 


        //Loading form
        private void HomeDataLog_Load(object sender, EventArgs e)
        {

            dummy.Visible = true;
            // The CloudSync window is built here but shown only at the end of Load, whatever
            // happened with the serial port.
            var cloudSync = new CloudSync(this);
            //Notify the user Service has been implemented
            loggingService.BalloonTipIcon = ToolTipIcon.Info;
            loggingService.BalloonTipText = "Logging Service Started!";
            loggingService.BalloonTipTitle = "Data Logger";
            loggingService.ShowBalloonTip(2500);
            loggingService.Visible = true;
            // This first log call already creates DAQ Data\Logs, so NewFolderCreate on the next
            // line normally finds DAQ Data already present.
            AddtoTerminal("Application Started");
            NewFolderCreate();

            //Showing total COM Ports found
            AddtoTerminal("No.of Total Serial Ports Found : " + serialHandler.GetAvailablePorts().Length);

            //Start USB Drive Watch on Timer
            usbTimer.Enabled = true;
            // usbTimer's interval is 30000 ms in the designer, and the text matches that. Change
            // both together.
            AddtoTerminal("USB Monitor Watch Started! with 30 Sec Interval");

            // With no ports, the method skips opening a port, sending thresholds and starting
            // serialMonitor, so the connection watch never runs in this session.
            if (serialHandler.GetAvailablePorts().Length==0) {
                AddtoTerminal("Application cannot work no serial port found !");
                loggingService.BalloonTipText = "No COM Ports Found";
                loggingService.BalloonTipTitle = "Service Stopped!";
                loggingService.ShowBalloonTip(2500);
            } else { 
            //Getting port name and giving to user on form "ComX"
            string[] PORTS = serialHandler.GetAvailablePorts();
            // Only the first name returned is used. The list is fetched again here, so its order
            // at this moment decides which port is opened.
            portName.Text = PORTS[0];
            AddtoTerminal("Application Working Started on Port - " + PORTS[0]);
                //Opening port for port read write operation
                port.OpenPort(PORTS[0], 1000000);
            //Register Delegate to recieve data if any serial
            port.RegisterDataReceivedCallback(RecData);

            // Blocks the UI thread for 1.2 s after opening the port and before the first threshold
            // packet is written.
            Thread.Sleep(1200);
                AddtoTerminal("Serial Monitor Started. Watch-" + PORTS[0]);


                    //After Intializing delay start serial port checker Monitoring
                string thresoldInSetting = Settings.Default.thresholdVi;
                // Both stored thresholds are strings. The startup send below happens only when
                // both parse as int. Unlike sendConfigfromFile, no range check is done here.
                string currentThresoldInSetting = Settings.Default.thresholdiValue;

                if (int.TryParse(thresoldInSetting, out int volt))
                {
                    if (int.TryParse(currentThresoldInSetting, out int amp))
                    {

                        //First Time Intializing
                        sendConfig(volt, amp);
                    }
                }

            // serialMonitor is started only after the port has been opened and the first
            // configuration sent.
            serialMonitor.Enabled = true;
            }
            cloudSync.Show();
        }

        //Will Get All Incoming DATA
        public void RecData(byte[] data)
        {

            // Called through the callback registered in Load. The byte at index 1 picks the
            // branch, and packets with any other value there are ignored.
            Console.WriteLine("No. of Bytes Incoming to MainWIndow:"+ data.Length);
            //First Check Packet is valid , check in handle function itself
            if(data[1]== 0xE1)
            {
                //Event occured
                AddtoTerminal("Event Occured - Event data total:" + data.Length);
                //Create new File and push the data
                CreateNewFile(data);
            }
            else if(data[1]== 0xD2)
            {
                //Threshold from device
                AddtoTerminal("Current Thresold by Device - Volt: " + BitConverter.ToInt16(new byte[] { data[4], data[3] }, 0) + " Amp: " + BitConverter.ToInt16(new byte[] { data[6], data[5] }, 0) / 10);
                // The device's values are read as two big-endian 16-bit fields. On a little-endian
                // host, data[3]=0x01 and data[4]=0xF4 give 500 V. The second field is divided by
                // 10 in integer arithmetic, so 0x04,0xB0 (1200) gives 120 and any fraction is
                // dropped.
                voltLbl.Invoke(new Action(() =>
                {
                    // The labels are set through Invoke because this callback may run off the UI
                    // thread.
                    voltLbl.Text = "Volt On Device :" + BitConverter.ToInt16(new byte[] { data[4], data[3] }, 0);
                    ampVal.Text = "Amp On Device:" + BitConverter.ToInt16(new byte[] { data[6], data[5] }, 0) / 10;

                }));

            }
            else if(data[1]== 0xD3)
            {
                // The acknowledgement is answered straight away with the fixed 9-byte packet
                // below.
                AddtoTerminal("Thresold Setting Received by Device");
                byte[] reply = new byte[] { 0xAA, 0xD2, 0x05, 0x00, 0x00, 0x00, 0x00, 0x00, 0xbb };
                port.WriteData(reply);
            }

        }


        //For Date Time Display on form
        private void timeTimer_Tick(object sender, EventArgs e)
        {
            DateTime dateTime = DateTime.Now;
            // Runs every 500 ms, set by the designer interval, so the shown time trails the clock
            // by at most half a second.
            timeCounter.Text = dateTime.ToString();
        }

        //On serial monitoring 0.5 sec monitor for fault
        private void serialMonitor_Tick(object sender, EventArgs e)
        {
            try
            {
                // Polled every 500 ms. Each "Connected" reading re-arms isAlerted, so every
                // separate disconnect raises exactly one balloon and one log line.
                if (port.isConnected())
                {
                    serialSts.Text = "Connected ";
                    isAlerted = false;
                }
                else
                {
                    serialSts.Text = "Disconnected ";
                    if (!isAlerted)
                    {
                        Notify("Port Disconnected", "Port Monitor", true);
                        AddtoTerminal("Port Disconnected:" + port.currentPort());
                        isAlerted = true;
                    }
                }
            }
            catch (Exception ex) {
                // An exception from the port check is logged on every tick on which it happens,
                // with no latch.
                AddtoTerminal("Execption :" + ex.Message);

            }
        }

        private void dummy_Click(object sender, EventArgs e)
        {
            // A fixed 8-byte packet. A write failure is logged and not rethrown.
            byte[] Heartbeat = new byte[] { 0xF0, 0x00, 0x00,0x00,0x00,0x00,0x00,0x00 };
  

            try
            {
                port.WriteData(Heartbeat); // Sending
            }
            catch (Exception ex)
            {
                AddtoTerminal("Execption :" + ex.Message);
            }
        }

        //Auto scroll whenever adding new data in textbox
        private void terminal_TextChanged(object sender, EventArgs e)
        {
            // Putting the caret at the end and scrolling keeps the newest log line in view after
            // each append.
            terminal.SelectionStart = terminal.Text.Length;
            terminal.ScrollToCaret();
        }




        public void CreateNewFile(byte[] data)
        {
            // Called for each saved event, so each event also writes a folder-status line to the
            // log.
            string path = NewFolderCreate();
            // Names carry the time to the second. A second event within the same second gets a
            // number after the time, so the earlier file is kept.
            string time = DateTime.Now.ToString("yyyy MM dd HH mm ss");
            // Spaces separate the time fields so the name stays valid on Windows.
            string fileName = "eventdata_" + time + ".daa";
            fileName = Path.Combine(path, fileName);
            // If the first name is taken, the loop tries "<name> 2.daa", then " 3", and so on
            // until it finds a free name. Because of this, FileMode.Create below opens a new file
            // and does not overwrite an existing one.
            for (int number = 2; File.Exists(fileName); number++)
            {
                fileName = Path.Combine(path, "eventdata_" + time + " " + number + ".daa");
            }


            // Exceptions from creating or writing the file are not caught here and go back to the
            // caller, RecData.
            using (FileStream fs = new FileStream(fileName, FileMode.Create))
            {
                using (BinaryWriter bw = new BinaryWriter(fs))
                {
                    // The whole packet is written as received, header bytes included.
                    bw.Write(data);
                    AddtoTerminal("File Created :" + fileName);
                }
            }

        }


        /// <summary>
        /// Returns DAQ Data under the Documents folder. It returns this path even when creation
        /// failed, after logging the error, so callers can still fail on it later.
        /// </summary>
        public string NewFolderCreate()
        {
            string folderName = "DAQ Data";

            // Get the path to the "My Documents" folder
            string myDocumentsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            // Combine the "My Documents" folder path with the folder name
            string folderPath = Path.Combine(myDocumentsPath, folderName);




            try
            {
                // Check if the folder doesn't exist
                if (!Directory.Exists(folderPath))
                {
                    // Create a new folder in "My Documents"
                    Directory.CreateDirectory(folderPath);
                    Console.WriteLine($"Folder '{folderName}' created in 'My Documents'.");
                    AddtoTerminal($"Folder '{folderName}' created in 'My Documents'.");
                }
                else
                {
                    AddtoTerminal($"Folder '{folderName}' already exists in 'My Documents'.");
                    Console.WriteLine($"Folder '{folderName}' already exists in 'My Documents'.");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("An error occurred: " + ex.Message);
                AddtoTerminal("Drive Execption :" + ex.Message);
            }

            return folderPath;
        }



        /// <summary>
        /// Packs both thresholds as big-endian 16-bit values. For volt 1500 and amp 100, GetBytes
        /// gives {DC,05} and {64,00} on a little-endian host, the reversal makes them {05,DC} and
        /// {00,64}, and the packet becomes AA D3 05 05 DC 00 64 BB, logged as "AAD30505DC0064BB".
        /// </summary>
        private void sendConfig(int volt, int amp)
        {
            byte[] shortBytesVolt = BitConverter.GetBytes((ushort)volt);

            // If the system is little-endian, reverse the byte order for correct packing
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(shortBytesVolt);
            }


            byte[] shortBytesAmp = BitConverter.GetBytes((ushort)amp);

            // If the system is little-endian, reverse the byte order for correct packing
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(shortBytesAmp);
            }

            byte[] configPacket = new byte[] { 0xAA, 0xD3, 0x05, shortBytesVolt[0], shortBytesVolt[1], shortBytesAmp[0], shortBytesAmp[1], 0xbb };
            port.WriteData(configPacket);
            AddtoTerminal("Thresold Sent to Device V:" + volt + " A:" + amp + " Raw:" + BitConverter.ToString(configPacket).Replace("-", ""));
        }


        /// <summary>
        /// Same packing as sendConfig, but it first checks 0–2000 V and 10–200 A. Only in-range
        /// values are saved to settings and sent; the rest are just logged.
        /// </summary>
        private void sendConfigfromFile(int volt, int amp)
        {

            if ((volt>=0 & volt<=2000) && (amp>=10 & amp<=200) )
            {

                Settings.Default.thresholdVi = volt.ToString();
                Settings.Default.thresholdiValue = amp.ToString();
                // The settings are saved before the write, so they stay updated even if WriteData
                // throws. Such an exception reaches USBMonitor's catch.
                Settings.Default.Save();

                byte[] shortBytesVolt = BitConverter.GetBytes((ushort)volt);

                // If the system is little-endian, reverse the byte order for correct packing
                if (BitConverter.IsLittleEndian)
                {
                    Array.Reverse(shortBytesVolt);
                }


                byte[] shortBytesAmp = BitConverter.GetBytes((ushort)amp);

                // If the system is little-endian, reverse the byte order for correct packing
                if (BitConverter.IsLittleEndian)
                {
                    Array.Reverse(shortBytesAmp);
                }

                byte[] configPacket = new byte[] { 0xAA, 0xD3, 0x05, shortBytesVolt[0], shortBytesVolt[1], shortBytesAmp[0], shortBytesAmp[1], 0xbb };
            port.WriteData(configPacket);
                AddtoTerminal("Thresold Sent to Device V:" + volt + " A:" + amp + " Raw:" + BitConverter.ToString(configPacket).Replace("-", ""));
            
            }
            else
            {
                AddtoTerminal("Volt / Amp THreshold value inside file is not in Valid Range ");
            }
        }
        /// <summary>
        /// Asks for voltage and then current. A non-numeric entry for either ends the method
        /// silently. An out-of-range voltage stops before the current prompt.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            string V_Thresold = Microsoft.VisualBasic.Interaction.InputBox("Enter Voltage Thresold 0-2000V", "Voltage Thresold");
            if (int.TryParse(V_Thresold, out int volt))
            {
                if ((volt >= 0 && volt <= 2000))
                {
                    string I_Thresold = Microsoft.VisualBasic.Interaction.InputBox("Enter Current Thresold 10-200A");
                    if (int.TryParse(I_Thresold, out int amp))
                    {
                        if ((amp >= 10 && amp <= 200))
                        {
                            Settings.Default.thresholdVi = volt.ToString();
                            Settings.Default.thresholdiValue = amp.ToString();
                            // The pair is saved before it is sent, so Load will send it again at
                            // the next start even if the device never acknowledges it.
                            Settings.Default.Save();
                            AddtoTerminal("Voltage and threshold config saved | V:" + volt + " I:" + amp);
                            sendConfig(volt, amp);
                        }
                        else
                        {
                            MessageBox.Show("Enter Valid Current Range 10-200A", "Incorrect Current Range");
                        }
                    }
                }
                else
                {
                    MessageBox.Show("Enter Valid Voltage Range 0-2000", "Incorrect Voltage Range");
                }
            }

        }




        /// <summary>
        /// Walks the WMI associations from disk drive to its partitions and then to their logical
        /// disks, and returns the first DeviceID found, for example "D:". It returns null when no
        /// partition has a logical disk.
        /// </summary>
        private static string GetDriveLetter(ManagementObject device)
        {
            ManagementObjectCollection partitions = device.GetRelated("Win32_DiskPartition");

            foreach (ManagementObject partition in partitions)
            {
                ManagementObjectCollection logicalDisks = partition.GetRelated("Win32_LogicalDisk");

                foreach (ManagementObject logicalDisk in logicalDisks)
                {
                    return logicalDisk["DeviceID"].ToString(); // Drive letter like "D:"
                }
            }

            return null; // Drive letter not found
        }
        /// <summary>
        /// Copies recursively: first the files at this level, each overwriting any file of the same
        /// name, then each subfolder under its own name. Destination files that are not in the
        /// source are left in place.
        /// </summary>
        internal static void CopyFolder(string sourceFolderPath, string destinationFolderPath)
        {
            // Create the destination folder if it doesn't exist
            if (!Directory.Exists(destinationFolderPath))
            {
                Directory.CreateDirectory(destinationFolderPath);
            }

            // Copy files from the source folder to the destination folder
            string[] files = Directory.GetFiles(sourceFolderPath);
            foreach (string file in files)
            {
                string fileName = Path.GetFileName(file);
                string destinationFilePath = Path.Combine(destinationFolderPath, fileName);
                File.Copy(file, destinationFilePath, true);
            }

            // Recursively copy subfolders and their contents
            string[] subfolders = Directory.GetDirectories(sourceFolderPath);
            foreach (string subfolder in subfolders)
            {
                string subfolderName = Path.GetFileName(subfolder);
                string destinationSubfolderPath = Path.Combine(destinationFolderPath, subfolderName);
                CopyFolder(subfolder, destinationSubfolderPath);
            }
        }

        /// <summary>
        /// Returns null for an empty file. The caller treats null and "" alike.
        /// </summary>
        private static string ReadFirstLine(string filePath)
        {
            using (StreamReader reader = new StreamReader(filePath))
            {
                return reader.ReadLine();
            }
        }
        /// <summary>
        /// Runs inside the usbTimer tick on the UI thread, so the WMI queries, file reads and
        /// copying all block the window while they run.
        /// </summary>
        private void USBMonitor()
        {
            string query = "SELECT * FROM Win32_DiskDrive WHERE InterfaceType='USB'";
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(query);
            ManagementObjectCollection usbDrives = searcher.Get();

            foreach (ManagementObject drive in usbDrives)
            {

                {
                    // A drive with no lettered volume gets only its identity logged. It skips the
                    // threshold read and the copy.
                    string driveLetter = GetDriveLetter(drive);
                    Console.WriteLine("Device Name: " + drive["Name"]?.ToString());
                    Console.WriteLine("Device Description: " + drive["Description"]?.ToString());
                    Console.WriteLine("Device Model: " + drive["Model"]?.ToString());
                    Console.WriteLine("-----------------------------------");
                    AddtoTerminal("Device Name: " + drive["Name"]?.ToString());
                    AddtoTerminal("Device Description: " + drive["Description"]?.ToString());
                    AddtoTerminal("Device Model: " + drive["Model"]?.ToString());


                    // Stopping here and starting again after the drive is handled restarts the
                    // 30-second countdown from the end of the work.
                    usbTimer.Stop();


                    if (!String.IsNullOrEmpty(driveLetter))
                    {

                        // Checking if Thersold config file exist 
                        AddtoTerminal("Checking for Threshold File at "+driveLetter+"/UPD");
                        // THR.TXT's first line must be "volt,amp", for example "1500,100". Any
                        // other number of comma-separated fields is rejected.
                        string filePath = Path.Combine(driveLetter, "UPD", "THR.TXT");

                        try
                        {
                            if (File.Exists(filePath))
                            {
                                string firstLine = ReadFirstLine(filePath);
                                if (!String.IsNullOrEmpty(firstLine))
                                {
                                    string[] values = firstLine.Split(',');

                                    if (values.Length == 2)
                                    {
                                        // A field that is not an integer makes int.Parse throw.
                                        // The catch below logs that as a read error.
                                        int volt = int.Parse(values[0]);
                                        int amp = int.Parse(values[1]);

                                        Console.WriteLine($"Value 1: {volt}, Value 2: {amp}");
                                        AddtoTerminal($"Value Volt: {volt}, Value Amp: {amp}");

                                        // The threshold file is read again on every 30-second tick
                                        // while the drive stays plugged in, so a valid file is
                                        // re-sent and re-saved each time.
                                        sendConfigfromFile(volt, amp);
                                    }
                                    else
                                    {
                                        AddtoTerminal("Invalid Thresold format in the file.");
                                        Console.WriteLine("Invalid format in the file.");
                                    }
                                }
                                else
                                {
                                    AddtoTerminal("Threshold The file is empty.");
                                    Console.WriteLine("The file is empty.");
                                }
                            }
                            else
                            {
                                AddtoTerminal("The Threshold file does not exist.");
                                Console.WriteLine("The file does not exist.");
                            }
                        }

                        catch (Exception ex) { AddtoTerminal("Error in reading config file : " + ex.Message); }
                        // Folder updations
                        string sourceFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "DAQ Data");

                        // The whole local DAQ Data tree, including logs and .daa files, is copied
                        // again on each tick, overwriting earlier copies.
                        string destinationFolderPath = Path.Combine(driveLetter, "DAQ Data");

                        AddtoTerminal("Started Copying to :" + drive["Model"]?.ToString());
                        try
                        {
                            Directory.CreateDirectory(destinationFolderPath);

                            CopyFolder(sourceFolderPath, destinationFolderPath);
                            Console.WriteLine("Folder copied to USB drive: " + driveLetter);
                            AddtoTerminal("Folder copied to USB drive: " + driveLetter);

                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("Error copying folder: " + ex.Message);
                            AddtoTerminal("Error copying folder: " + ex.Message);
                        }
                    }
                    usbTimer.Start();

                }
            }

            // Checked after the loop. With drives present, the timer was restarted inside the
            // loop; with none, it keeps running untouched.
            if (usbDrives.Count == 0)
            {
                Console.WriteLine("No USB mass storage devices found.");
            }
        }


        private async void usbTimer_Tick(object sender, EventArgs e)
        {
            // There is no await, so USBMonitor runs to completion synchronously within the tick.
            USBMonitor();
        }
    }
}
