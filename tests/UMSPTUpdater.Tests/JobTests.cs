/*
 * End-to-end tests that write a device image, let MainForm or the program's classes find it, run
 * an update against the update server, and check the headers left in the image. The handle test
 * counts entries under /proc/self/fd that resolve to the image path, so it needs Linux procfs and
 * libc.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using App;
using UMSPTUpdater_Only_Web;
using Xunit;

namespace UMSPTUpdater.Tests
{
    /// <summary>
    /// One test a job, through the program's own classes, the stand-in device and the stand-in
    /// update server.
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void MainWindowReachesReadyStateByItsPollingThread()
        {
            Device.Image("UMSPT-A", "UMSPT-A 1.0", "1 2026.1");
            MainForm form = Device.Ready();
            // Once polling has finished, the status label, the enabled upload button and the model
            // in the title show that the device was accepted.
            Assert.Equal(Messages.Device_Status, form.Controls["label461"].Text);
            Assert.True(form.Controls["uploadBtn"].Enabled);
            Assert.Equal(Messages.Title_prefix + "UMSPT-A", form.Text);
        }

        [Fact]
        public void UpdateWithCountryDatabaseWritesTheChosenDatabaseAndTheFirmware()
        {
            string image = Device.Image("UMSPT-A", "UMSPT-A 1.0", "1 2026.1");
            MainForm form = Device.Ready();
            // Choosing country 2 starts the download thread, which the test joins before checking
            // that region 1 now holds firmware 1.1 and region 2 the database header "2 2026.2".
            form.return_selDbForm(DB_Country.List.Single(c => c.Id == 2));
            Device.Field<Thread>(form, "USB_Download_EventThread").Join();
            Assert.Equal(Messages.Update_Done, form.Controls["label461"].Text);
            Assert.Equal("UMSPT-A 1.1", Device.Header(image, 1));
            Assert.Equal("2 2026.2", Device.Header(image, 2));
        }

        [Fact]
        public void FirmwareOnlyUpdateWritesAndVerifiesTheFirmware()
        {
            string image = Device.Image("UMSPT-B", "UMSPT-B 2.0");
            MainForm form = Device.Ready();
            // Called directly on the test thread, so the update has finished when it returns.
            form.USB_Download_Thread();
            Assert.Equal(Messages.Update_Done, form.Controls["label461"].Text);
            Assert.Equal("UMSPT-B 2.1", Device.Header(image, 1));

            // A current header over a body that differs from the server's image fails to verify.
            Device.Image("UMSPT-B", "UMSPT-B 2.1");
            form = Device.Ready();
            form.USB_Download_Thread();
            // The form shows its failure text when the read-back image differs from the server's.
            Assert.Equal("MS809 FW update fail!", form.Controls["label461"].Text);
        }

        [Fact]
        public void UpdateListFillsTheSelectedItemsFromTheServer()
        {
            // No device is involved. Only items 1 and 2 are requested, so DatabaseInfo is expected
            // to stay null.
            ConfigTarget target = new ConfigTarget { ConfigName = "UMSPT-B", UpdateItem1 = true, UpdateItem2 = true };
            Assert.True(new RemoteConfigLoader().TryFetchConfig(target));
            Assert.Equal("UMSPT-B 2.1", DriveUpdater.FirstLine(target.FirmwareImage));
            Assert.StartsWith("UMSPT-B firmware 2.1", Encoding.UTF8.GetString(target.FirmwareInfo));
            Assert.Null(target.DatabaseInfo);
        }

        [Fact]
        public void ResetOnCloseReleasesTheDeviceHandle()
        {
            string image = Device.Image("UMSPT-A", "UMSPT-A 1.0", "1 2026.1");
            DriveUpdater updater = new DriveUpdater();
            Assert.Equal(1, updater.WaitForDevice());
            // Opening connects once, which leaves exactly one descriptor on the image. The reset
            // is expected to close it and set BufferPointer back to -1.
            new ConfigTarget().Serial_connection_Open(updater, updater.GetStatusCode());
            Assert.Equal(1, OpenHandles(image));
            updater.ResetScsiDevice();
            Assert.Equal(new IntPtr(-1), UpdateState.BufferPointer);
            Assert.Equal(0, OpenHandles(image));
        }

        private static int OpenHandles(string image)
        {
            // Counts descriptors whose link target equals the image path exactly.
            return new DirectoryInfo("/proc/self/fd").GetFileSystemInfos().Count(fd => ReadLink(fd.FullName) == image);
        }

        private static string ReadLink(string path)
        {
            byte[] target = new byte[4096];
            // readlink returns the byte count with no terminating NUL, or -1 on error, which
            // becomes null and matches nothing. A target longer than 4096 bytes is cut short.
            int length = readlink(path, target, target.Length);
            return length < 0 ? null : Encoding.UTF8.GetString(target, 0, length);
        }

        [DllImport("libc")]
        private static extern int readlink(string path, byte[] target, int size);
    }
}
