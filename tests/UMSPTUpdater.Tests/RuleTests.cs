/*
 * Unit tests for the rules the jobs rest on. They cover model detection, the table of recorded
 * drive numbers, address scaling per lun, memcmp results, base64 update lists, the
 * current-firmware branch, verification, and the picker with nothing selected. Open returns a
 * connected DriveUpdater, and Target a ConfigTarget filled from the device and the server.
 */
using System;
using System.Text;
using System.Windows.Forms;
using App;
using UMSPTUpdater_Only_Web;
using Xunit;

namespace UMSPTUpdater.Tests
{
    /// <summary>
    /// The rules, branches and error paths the jobs rest on.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void ConnectionCheckTellsTheModelsApart()
        {
            // One updater is reused, and each WaitForDevice is expected to pick up the image that
            // UMS_DEVICE names at that moment.
            DriveUpdater updater = new DriveUpdater();
            Device.Image("UMSPT-A", "UMSPT-A 1.0");
            Assert.Equal(1, updater.WaitForDevice());
            Assert.Equal(1, updater.GetStatusCode());
            Device.Image("UMSPT-B", "UMSPT-B 2.0");
            Assert.Equal(1, updater.WaitForDevice());
            Assert.Equal(2, updater.GetStatusCode());
            Device.Image("OTHER-C", "OTHER-C 1.0");
            Assert.Equal(0, updater.WaitForDevice());
            Environment.SetEnvironmentVariable("UMS_DEVICE", "/nonexistent.img");
            // With no image file, nothing is found and no handle is left open.
            Assert.Equal(0, updater.WaitForDevice());
            Assert.Equal(new IntPtr(-1), UpdateState.BufferPointer);
        }

        [Fact]
        public void SetConnectionDeviceRecordsANumberOnceInTheFirstFreeSlot()
        {
            _scsi_io_ scsi = new _scsi_io_();
            // CrcTable is static and shared, so it is cleared to keep numbers recorded by earlier
            // tests out of the expected slots.
            Array.Clear(UpdateState.CrcTable, 0, UpdateState.CrcTable.Length);
            scsi.SetConnectionDevice(5);
            scsi.SetConnectionDevice(5);
            scsi.SetConnectionDevice(7);
            // The repeated 5 is expected to be stored only once, with 7 in the next free slot.
            // PreConnectionCheck then returns 1 for a recorded number and -1 for one never
            // recorded.
            Assert.Equal(new uint[] { 5, 7, 0, 0, 0, 0, 0, 0 }, UpdateState.CrcTable);
            Assert.Equal(1, scsi.PreConnectionCheck(7));
            Assert.Equal(-1, scsi.PreConnectionCheck(9));
        }

        [Fact]
        public void ScsiAddressesDivideByTheBlockSizeForLunsUpToTwoAndBy512Otherwise()
        {
            string image = Device.Image("UMSPT-A", "UMSPT-A 1.0");
            DriveUpdater updater = Open();
            byte[] data = Encoding.ASCII.GetBytes("written");
            // For lun 1, 4096 / 1024 gives block 4, at 4 × 512 = byte 2048 of the region. Lun 3
            // ignores the 1024 and uses 4096 / 512 = block 8, at byte 4096.
            Assert.Equal(1, updater.Scsi.WriteSCSI_Data(data, 1, 4096, 1024));
            Assert.Equal(1, updater.Scsi.WriteSCSI_Data(data, 3, 4096, 1024));
            byte[] back1 = new byte[data.Length];
            byte[] back3 = new byte[data.Length];
            Assert.Equal(1, updater.Scsi.ReadSCSI_Data(back1, 1, 4096, 1024));
            Assert.Equal(1, updater.Scsi.ReadSCSI_Data(back3, 3, 4096, 1024));
            // The device is closed before the image file is read through a separate stream.
            updater.ResetScsiDevice();
            Assert.Equal(data, Device.Read(image, Device.Region + 2048, data.Length));
            Assert.Equal(data, Device.Read(image, 3 * Device.Region + 4096, data.Length));
            Assert.Equal(data, back1);
            Assert.Equal(data, back3);
        }

        [Fact]
        public void MemcmpComparesNBytesFromTheOffsets()
        {
            _scsi_io_ scsi = new _scsi_io_();
            byte[] a = { 1, 2, 3, 4 };
            // Bytes 2 and 3 match at offset 1, so the result is 0. The next call expects 1
            // although 3 < 4, so the result tells equal from different, not which is larger. With
            // n of 0, different arrays still give 0.
            Assert.Equal(0, scsi.memcmp(a, 1, new byte[] { 9, 2, 3 }, 1, 2));
            Assert.Equal(1, scsi.memcmp(a, 0, new byte[] { 1, 2, 4 }, 0, 3));
            Assert.Equal(0, scsi.memcmp(a, 0, new byte[] { 7 }, 0, 0));
        }

        [Fact]
        public void UpdateListIsBase64AndAMissingListFails()
        {
            // DecodeText reads UTF-8 by default, and an encoding can be passed for text encoded
            // otherwise, as the Unicode case shows.
            Assert.Equal("Länder", RemoteConfigLoader.DecodeText(Convert.ToBase64String(Encoding.UTF8.GetBytes("Länder"))));
            Assert.Equal("Länder", RemoteConfigLoader.DecodeText(Convert.ToBase64String(Encoding.Unicode.GetBytes("Länder")), Encoding.Unicode));
            // A model with no update list on the server makes TryFetchConfig return false.
            Assert.False(new RemoteConfigLoader().TryFetchConfig(new ConfigTarget { ConfigName = "UMSPT-X", UpdateItem1 = true }));
        }

        [Fact]
        public void CurrentFirmwareIsOfferedAgainAndNotWrittenUnlessAsked()
        {
            string image = Device.Image("UMSPT-B", "UMSPT-B 2.1");
            DriveUpdater updater = Open();
            ConfigTarget target = Target(updater, 2);
            CheckBox box = new CheckBox();
            // CheckVersionUpdate reads checkBox.Parent.InvokeRequired, so a box without a parent
            // would throw.
            new Form().Controls.Add(box);
            Assert.True(new UpdateParam().CheckVersionUpdate(updater, target, box));
            // The device header equals the server's "UMSPT-B 2.1", so the box starts unchecked but
            // can be ticked. Status code 2 has no database, so FallBackDownloadFlag is 1.
            Assert.False(target.CheckBoxState);
            Assert.True(target.CheckBoxEnabled);
            Assert.Equal(1, target.FallBackDownloadFlag);
            UIActionHelper ui = new UIActionHelper();
            ui.UploadInProgress(new ProgressBar(), new Label());
            Assert.True(new DbFileWriter().CheckVersionFile(updater, ui, target));
            // "UMSPT-B 2.1\n" is 12 bytes, so bytes 12 to 75 of region 1 staying zero shows that
            // nothing was written.
            Assert.Equal(new byte[64], Device.Read(image, Device.Region + 12, 64));

            updater.ResetScsiDevice();
            // After the reset the header can't be read, so the check fails with the connection
            // text.
            Assert.False(new UpdateParam().CheckVersionUpdate(updater, target, box));
            Assert.Equal("USB connection device is invalid", target.StatusText);
        }

        [Fact]
        public void VerifyFailsWhenTheDeviceHoldsOtherFirmware()
        {
            Device.Image("UMSPT-B", "UMSPT-B 2.0");
            DriveUpdater updater = Open();
            // The device holds 2.0 while the server's image is 2.1, so the read-back differs.
            Assert.False(new Utility().VerifyFirFile(Target(updater, 2)));
            updater.ResetScsiDevice();
        }

        [Fact]
        public void SelectFormOkWithNothingSelectedDoesNothing()
        {
            Device.Image("UMSPT-B", "UMSPT-B 2.0");
            // The only entry has id 1, while new DB_Country() has id 0, so the picker opens with
            // nothing selected.
            DB_Country.Load("1,Germany,http://127.0.0.1:18080/db-1.bin\n");
            SelectForm form = new SelectForm(Device.Ready(), new DB_Country());
            form.Show();
            ((Button)form.Controls[1]).PerformClick();
            Assert.True(form.Visible);
            form.Dispose();
        }

        private static DriveUpdater Open()
        {
            DriveUpdater updater = new DriveUpdater();
            Assert.Equal(1, updater.WaitForDevice());
            updater.Scsi.Connect();
            return updater;
        }

        private static ConfigTarget Target(DriveUpdater updater, int statusCode)
        {
            ConfigTarget target = new ConfigTarget { Port = updater, StatusCode = statusCode };
            Assert.True(new Utility().CheckValidCommand(target));
            Assert.True(new RemoteConfigLoader().TryFetchConfig(target));
            return target;
        }
    }
}
