using System.Text;
using System.Windows.Forms;
using UMSPTUpdater_Only_Web;
namespace App {
  internal sealed class UpdateParam {
    /// <summary>
    /// Compares the device's firmware header with the first line of the server's image and fills
    /// the version, info and status texts, the checkbox state and the download flags.
    /// </summary>
    public bool CheckVersionUpdate(DriveUpdater port, ConfigTarget target, CheckBox checkBox) {
      // Mono answers false for a control whose handle isn't made yet, where .NET asks its parent.
      target.isInvokeRequired = checkBox.InvokeRequired || checkBox.Parent.InvokeRequired;
      string device = port.ReadHeader(1);
      if (device == null) {
        target.StatusText = "USB connection device is invalid";
        return false;
      }
      string[] words = device.Split(' ');
      if (words.Length != 2) {
        target.StatusText = "The device is invalid";
        return false;
      }
      string server = DriveUpdater.FirstLine(target.FirmwareImage);
      string serverVersion = server.Substring(server.IndexOf(' ') + 1);
      target.FwVersionText = words[1] + " (server: " + serverVersion + ")";
      target.FwInfoText = Encoding.UTF8.GetString(target.FirmwareInfo).Trim();
      target.StatusText = words[0];
      bool current = device == server;
      // A current firmware is written again only when the user checks the box.
      target.CheckBoxText = current ? "Firmware " + words[1] + " is current: check to write it again" : "Firmware " + serverVersion + " will be written";
      target.CheckBoxState = !current;
      target.CheckBoxEnabled = current;
      target.FallBackDownloadFlag = 1;
      if (target.StatusCode == 1) {
        DB_Country.Load(Encoding.UTF8.GetString(target.CountryList));
        target.DBDownloadFlag = DB_Country.List.Count != 0;
        // With no country to choose, the firmware is written at once.
        target.FallBackDownloadFlag = target.DBDownloadFlag ? 0 : 1;
        target.DbVersionText = "DB " + port.ReadHeader(2);
        target.DbInfoText = Encoding.UTF8.GetString(target.DatabaseInfo).Trim();
      }
      return true;
    }
  }
}
