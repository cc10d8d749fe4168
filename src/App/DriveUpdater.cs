using System;
using System.IO;
using System.Text;
using UMSPTUpdater_Only_Web;
namespace App {
  /// <summary>
  /// Owns the program's one _scsi_io_. Lun 1 is the firmware region and lun 2 the country
  /// database; the first line of a region is its header.
  /// </summary>
  internal sealed class DriveUpdater {
    private const int RequestSize = 4096;
    private const uint BlockSize = 512;

    public readonly _scsi_io_ Scsi = new _scsi_io_();
    private int statusCode;

    /// <summary>
    /// Checks every drive that is not fixed; the first that answers as a supported model is kept.
    /// </summary>
    public int WaitForDevice() {
      DriveInfo[] drives = DriveInfo.GetDrives();
      UpdateState.DriveNames = new string[drives.Length];
      for (int i = 0; i < drives.Length; i++) {
        UpdateState.DriveNames[i] = drives[i].Name;
      }
      UpdateState.ResultLength = (uint)drives.Length;
      for (uint n = 0; n < drives.Length; n++) {
        if (drives[n].DriveType == DriveType.Fixed) {
          continue;
        }
        Scsi.SetConnectionDevice(n);
        int result = 0;
        try {
          result = Scsi.ConnectionCheck(n);
        }
        catch (Exception) {
        }
        if (result != 0) {
          statusCode = result;
          return 1;
        }
      }
      return 0;
    }

    /// <summary>
    /// 1: UMSPT-A, which has a country database; 2: UMSPT-B, firmware only.
    /// </summary>
    public int GetStatusCode() {
      return statusCode;
    }

    public void ResetScsiDevice() {
      Scsi.Disconnect();
    }

    /// <summary>
    /// Reads length bytes from the start of a region; null when a request fails.
    /// </summary>
    public byte[] ReadRegion(int lun, int length) {
      byte[] data = new byte[length];
      for (int address = 0; address < length; address += RequestSize) {
        byte[] block = new byte[Math.Min(RequestSize, length - address)];
        if (Scsi.ReadSCSI_Data(block, (uint)lun, (uint)address, BlockSize) != 1) {
          return null;
        }
        Array.Copy(block, 0, data, address, block.Length);
      }
      return data;
    }

    /// <summary>
    /// Writes a whole image to the start of a region, reporting the percentage done after each
    /// request.
    /// </summary>
    public bool WriteRegion(int lun, byte[] data, Action<int> progress) {
      for (int address = 0; address < data.Length; address += RequestSize) {
        byte[] block = new byte[Math.Min(RequestSize, data.Length - address)];
        Array.Copy(data, address, block, 0, block.Length);
        if (Scsi.WriteSCSI_Data(block, (uint)lun, (uint)address, BlockSize) != 1) {
          return false;
        }
        if (progress != null) {
          progress((address + block.Length) * 100 / data.Length);
        }
      }
      return true;
    }

    /// <summary>
    /// The header of a region on the device; null when the device can't be read.
    /// </summary>
    public string ReadHeader(int lun) {
      byte[] block = ReadRegion(lun, (int)BlockSize);
      return block == null ? null : FirstLine(block);
    }

    public static string FirstLine(byte[] data) {
      return Encoding.UTF8.GetString(data, 0, Math.Min(data.Length, (int)BlockSize)).Split('\n', '\0')[0].Trim();
    }
  }
}
