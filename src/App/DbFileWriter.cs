namespace App {
  internal sealed class DbFileWriter {
    /// <summary>
    /// Writes the server's firmware when its header differs from the device's, or when the user
    /// asked to write a current one again.
    /// </summary>
    public bool CheckVersionFile(DriveUpdater port, UIActionHelper ui, ConfigTarget target) {
      if (port.ReadHeader(1) == DriveUpdater.FirstLine(target.FirmwareImage) && !target.CheckBoxState) {
        return true;
      }
      return port.WriteRegion(1, target.FirmwareImage, ui.ShowProgress);
    }
  }
}
