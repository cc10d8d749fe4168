/*
 * Helpers that write a three-region image file, point the UMS_DEVICE environment variable at it,
 * read regions and headers back, and return a MainForm once its polling thread has finished. Tests
 * run one at a time because the environment variable, DB_Country.List and UpdateState are shared
 * by all of them.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using UMSPTUpdater_Only_Web;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UMSPTUpdater.Tests
{
    /// <summary>
    /// Images for the stand-in device (stubs/device), and a MainForm that has found one.
    /// </summary>
    internal static class Device
    {
        /// <summary>
        /// 1 &lt;&lt; 20 is 1048576 bytes, so lun n starts at n times that offset in the image.
        /// </summary>
        public const int Region = 1 << 20;

        /// <summary>
        /// Writes an image and makes it the device that CreateFile opens.
        /// </summary>
        public static string Image(string model, string firmware, string database = "")
        {
            string path = Path.GetTempFileName();
            using (FileStream file = File.OpenWrite(path))
            {
                // The file is 3145728 bytes. The model text goes at byte 16. The firmware header
                // goes at region 1 and the database header at region 2, each ended by a newline so
                // that it forms the first line. The default empty database leaves just "\n".
                file.SetLength(3 * Region);
                Put(file, 16, model);
                Put(file, Region, firmware + "\n");
                Put(file, 2 * Region, database + "\n");
            }
            Environment.SetEnvironmentVariable("UMS_DEVICE", path);
            return path;
        }

        public static byte[] Read(string image, long offset, int length)
        {
            byte[] data = new byte[length];
            using (FileStream file = File.OpenRead(image))
            {
                file.Position = offset;
                file.Read(data, 0, length);
            }
            return data;
        }

        public static string Header(string image, int lun)
        {
            // Only 64 bytes are read, so a longer header comes back cut short.
            return Encoding.ASCII.GetString(Read(image, lun * Region, 64)).Split('\n')[0];
        }

        /// <summary>
        /// A MainForm whose polling thread has checked the device and ended.
        /// </summary>
        public static MainForm Ready()
        {
            MainForm form = new MainForm();
            // The thread is private, so it is fetched by reflection. Marking it background keeps a
            // thread that never ends from holding the process open. Join waits at most 60000 ms.
            Thread polling = Field<Thread>(form, "USB_Connection_EventThread");
            polling.IsBackground = true;
            Assert.True(polling.Join(60000), "the polling thread found no device");
            return form;
        }

        public static T Field<T>(object owner, string name)
        {
            // GetField returns null for a name that doesn't exist, and GetValue then throws
            // NullReferenceException.
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        private static void Put(FileStream file, long offset, string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            file.Position = offset;
            file.Write(bytes, 0, bytes.Length);
        }
    }
}
