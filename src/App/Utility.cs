using System;
namespace App {
  internal sealed class Utility {
    public bool IsPortOpen(ConfigTarget target) {
      return UpdateState.BufferPointer != new IntPtr(-1);
    }

    /// <summary>
    /// The firmware header must be "model version". The model names the update list; only
    /// status code 1 has a country database, whose header starts with the country id.
    /// </summary>
    public bool CheckValidCommand(ConfigTarget target) {
      string header = target.Port.ReadHeader(1);
      string[] words = header == null ? new string[0] : header.Split(' ');
      if (words.Length != 2) {
        return false;
      }
      target.ConfigName = words[0];
      target.UpdateItem1 = true;
      target.UpdateItem2 = true;
      bool hasDatabase = target.StatusCode == 1;
      target.UpdateItem3 = hasDatabase;
      target.UpdateItem4 = hasDatabase;
      target.SyncCountry = hasDatabase;
      if (hasDatabase) {
        string database = target.Port.ReadHeader(2);
        int countryId;
        int.TryParse(database == null ? "" : database.Split(' ')[0], out countryId);
        target.CountryId = countryId;
      }
      return true;
    }

    public bool VerifyFirFile(ConfigTarget target) {
      byte[] written = target.Port.ReadRegion(1, target.FirmwareImage.Length);
      return written != null && target.Port.Scsi.memcmp(written, 0, target.FirmwareImage, 0, target.FirmwareImage.Length) == 0;
    }
  }
}
