using System;
namespace App {
  /// <summary>
  /// What the checks, the update list and the writers hand to each other and to MainForm.
  /// </summary>
  internal sealed class ConfigTarget {
    public DriveUpdater Port;
    public int StatusCode;
    public string ConfigName;
    public int CountryId;
    public bool SyncCountry;
    public bool UpdateItem1;
    public bool UpdateItem2;
    public bool UpdateItem3;
    public bool UpdateItem4;
    // From the update server; UpdateItem1..4 ask for them in this order.
    public byte[] FirmwareImage;
    public byte[] FirmwareInfo;
    public byte[] DatabaseInfo;
    public byte[] CountryList;
    public bool isInvokeRequired;
    public bool CheckBoxState;
    public bool CheckBoxEnabled;
    public string CheckBoxText;
    public string FwVersionText;
    public string FwInfoText;
    public string StatusText;
    public string DbVersionText;
    public string DbInfoText;
    public bool DBDownloadFlag;
    public int FallBackDownloadFlag;

    /// <summary>
    /// Keeps the device and its status code and opens the device.
    /// </summary>
    public void Serial_connection_Open(DriveUpdater port, int statusCode) {
      Port = port;
      StatusCode = statusCode;
      try {
        port.Scsi.Connect();
      }
      catch (Exception) {
      }
    }
  }
}
