using System;
using System.Net;
using System.Text;
using UMSPTUpdater_Only_Web;
namespace App {
  internal sealed class SyncClient {
    /// <summary>
    /// Downloads a country's database and writes it to the database region.
    /// </summary>
    public bool FetchCountryData(ConfigTarget target, DB_Country country) {
      try {
        using (WebClient client = new WebClient()) {
          return target.Port.WriteRegion(2, client.DownloadData(country.Url), null);
        }
      }
      catch (Exception) {
        return false;
      }
    }

    /// <summary>
    /// The same for the device's own country, found in the country list.
    /// </summary>
    public bool FetchCountryData(ConfigTarget target) {
      DB_Country.Load(Encoding.UTF8.GetString(target.CountryList));
      DB_Country country = DB_Country.List.Find(c => c.Id == target.CountryId);
      return country != null && FetchCountryData(target, country);
    }
  }
}
