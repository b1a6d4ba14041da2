/*
 * Shows the connection strings and preferred connection from Settings and writes the edited values
 * back into those static fields on save.
 */
using System.Windows;
using System.Windows.Controls;

namespace DAQ
{
    /// <summary>
    /// Interaction logic for SettingsDlg.xaml
    /// </summary>
    public partial class SettingsDlg : Window
    {
        public SettingsDlg()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            tbxUSBconnection.Text = Settings.USBconnection;
            tbxEthernetConnection.Text = Settings.EthernetConnection;
            // Any value other than "USB" or "Ethernet", including null, leaves both radio buttons
            // at their XAML defaults.
            switch (Settings.PreferredConnection)
            {
                case "USB":
                    rbUSB.IsChecked = true;
                    break;
                case "Ethernet":
                    rbEthernet.IsChecked = true;
                    break;
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            Settings.USBconnection = tbxUSBconnection.Text;
            Settings.EthernetConnection = tbxEthernetConnection.Text;

            // IsChecked is a nullable bool, so null counts as unchecked, and anything but a
            // checked USB button saves "Ethernet".
            if (rbUSB.IsChecked == true)
                Settings.PreferredConnection = "USB";
            else
                Settings.PreferredConnection = "Ethernet";

            // Only the static fields change here, not Config.xml.
            DialogResult = true;
        }
    }
}
