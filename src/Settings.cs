/*
 * Static fields hold state shared across the program: the VISA resource manager and instrument
 * handle, connection strings, measurement choices, output file state, timing values, an abort flag
 * and a chunk size. ReadCommunicationSettings loads only the three connection strings, from
 * Config.xml, and leaves the other fields untouched.
 */
using Ivi.Visa.Interop;
using System.Xml;
using System.IO;
using System.Windows;

namespace DAQ
{
    class Settings
    {
        // measurement variables
        public static ResourceManager rm;
        public static FormattedIO488 Dmm;

        // Communication variables
        public static string USBconnection;
        public static string EthernetConnection;
        public static string PreferredConnection;
        public static string IDN;
        public static string MeasurementType;
        public static string MeasurementRange;

        // filewriting variables
        public static string FileName;
        public static StreamWriter FileHandle;
        public static bool newFile = false;

        // general
        public static int SampleRate;
        public static int RecTime;
        public static bool Abort = false;

        // other
        public static int ChunkSize = 50;

        public static void ReadCommunicationSettings()
        {
            // The relative path resolves against the process's current working directory, and a
            // missing file makes this call throw.
            XmlReader XmlDataStream = XmlReader.Create("Config.xml");

            // read the xml config file
            while (!XmlDataStream.EOF)
            {
                // ReadString stops on the end tag, so the next Read reaches a sibling that follows
                // with no whitespace between.
                XmlDataStream.Read();

                // Only element start nodes are matched; other elements are skipped. If one of the
                // three names repeats, the last value read wins.
                if (XmlDataStream.NodeType == XmlNodeType.Element)
                {
                    switch (XmlDataStream.Name)
                    {
                        case "USBconnection":
                            // ReadString returns the element's text content, or an empty string
                            // for an empty element.
                            USBconnection = XmlDataStream.ReadString();
                            break;
                        case "EthernetConnection":
                            EthernetConnection = XmlDataStream.ReadString();
                            break;
                        case "PreferredConnection":
                            PreferredConnection = XmlDataStream.ReadString();
                            break;
                    }
                }
                
            }
            XmlDataStream.Close();

        }

    }
}
