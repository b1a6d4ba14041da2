using System;
using System.IO;
using System.Windows.Forms;

namespace DAQ
{
    /// <summary>
    /// Keeps a copy of the "DAQ Data" folder in the OneDrive folder that the OneDrive client names
    /// in the environment variable OneDrive, once when the window opens and then every minute.
    /// </summary>
    public partial class CloudSync : Form
    {
        HomeDataLog home;
        public CloudSync(HomeDataLog home)
        {
            InitializeComponent();
            this.home = home;
        }

        private void CloudSync_Load(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(Environment.GetEnvironmentVariable("OneDrive")))
            {
                home.AddtoTerminalPublic("Cloud Sync cannot work no OneDrive folder found !");
                home.Notify("No OneDrive Folder Found", "Cloud Sync Stopped!", true);
                return;
            }
            SyncFolder();
            syncTimer.Enabled = true;
        }

        private void syncTimer_Tick(object sender, EventArgs e)
        {
            SyncFolder();
        }

        //Copies My Documents\DAQ Data to <OneDrive>\DAQ Data
        private void SyncFolder()
        {
            string sourceFolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "DAQ Data");
            string destinationFolderPath = Path.Combine(Environment.GetEnvironmentVariable("OneDrive"), "DAQ Data");
            try
            {
                HomeDataLog.CopyFolder(sourceFolderPath, destinationFolderPath);
                syncSts.Text = "Last Sync : " + DateTime.Now.ToString();
                home.AddtoTerminalPublic("Folder copied to Cloud: " + destinationFolderPath);
            }
            catch (Exception ex)
            {
                home.AddtoTerminalPublic("Error copying folder to Cloud: " + ex.Message);
            }
        }
    }
}
