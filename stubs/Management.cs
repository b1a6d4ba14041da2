// Stand-in for System.Management (WMI), compiled in only off Windows: Mono has no WMI. Only the
// members that HomeDataLog's USB watch calls. The USB disks are folders named in the environment
// variable DAQ_USB_DRIVES (paths separated by Path.PathSeparator): each existing folder is one
// disk drive, whose one partition leads to one logical disk with the folder's path as DeviceID.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        public ManagementObjectSearcher(string query)
        {
        }

        public ManagementObjectCollection Get()
        {
            string drives = Environment.GetEnvironmentVariable("DAQ_USB_DRIVES") ?? "";
            return new ManagementObjectCollection(drives.Split(Path.PathSeparator).Where(Directory.Exists).Select(DiskDrive));
        }

        private static ManagementObject DiskDrive(string folder)
        {
            var logicalDisk = new ManagementObject();
            logicalDisk.properties["DeviceID"] = folder;
            var partition = new ManagementObject();
            partition.related["Win32_LogicalDisk"] = new ManagementObjectCollection(new[] { logicalDisk });
            var drive = new ManagementObject();
            drive.properties["Name"] = folder;
            drive.properties["Description"] = "Disk drive " + Path.GetFileName(folder);
            drive.properties["Model"] = Path.GetFileName(folder);
            drive.related["Win32_DiskPartition"] = new ManagementObjectCollection(new[] { partition });
            return drive;
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(IEnumerable<ManagementObject> objects)
        {
            this.objects = objects.ToList();
        }

        public int Count => objects.Count;

        public IEnumerator GetEnumerator() => objects.GetEnumerator();
    }

    public class ManagementObject
    {
        internal readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        internal readonly Dictionary<string, ManagementObjectCollection> related = new Dictionary<string, ManagementObjectCollection>();

        public object this[string propertyName] => properties[propertyName];

        public ManagementObjectCollection GetRelated(string relatedClass) => related[relatedClass];
    }
}
