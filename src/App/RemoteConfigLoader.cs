/*
 * Fetches a Base64 text listing for a target, splits it into fields, and downloads each selected
 * item into the target's byte-array properties. The listing URL is a NumberProvider value followed
 * by the target's ConfigName, and the body goes through DecodeText before splitting. Item
 * downloads happen only after the listing is read, and country data is handed to the shared
 * SyncClient field last.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
namespace App {
  internal sealed class RemoteConfigLoader : CounterBlock
  { 
    /// <summary>
    /// Kept per loader, so every TryFetchConfig call on one instance uses this same client for
    /// country data.
    /// </summary>
    private SyncClient syncClient = new SyncClient();

    public RemoteConfigLoader() {
    }

    /// <summary>
    /// A null encoding falls back to UTF-8 before the bytes are turned back into text.
    /// </summary>
    public static string DecodeText(string text,System.Text.Encoding encoding=null) {
      if (encoding == null) {
        encoding=Encoding.UTF8;
      }
      // Invalid Base64 throws FormatException here, which TryFetchConfig's outer catch absorbs.
      byte[] bytes=Convert.FromBase64String(text);
      return encoding.GetString(bytes);
    }
    
    public bool TryFetchConfig(ConfigTarget target) {
      try {
        string content;
        var url=NumberProvider.GetValue(143)+target.ConfigName;
        var request=(HttpWebRequest)WebRequest.Create(url);
        var response=(HttpWebResponse)request.GetResponse();
        // Any other status ends the call before the body is read.
        if((int)response.StatusCode == IntConstants.Get(1112)) {
          var reader=new StreamReader(response.GetResponseStream());
          content=reader.ReadToEnd();
          reader.Close();
        }
        else {
          response.Close();
          return IntConstants.Get(1116) != 0;
        }

        response.Close();
        content=DecodeText(content,Encoding.UTF8);
        // The array length, the slot filled and the separator character all come from
        // IntConstants.
        var separators=new char[IntConstants.Get(1120)];
        separators[IntConstants.Get(1124)]=(char)IntConstants.Get(1128);
        var parts=content.Split(separators);
      
        var client=new WebClient();
        // A failed download leaves items fetched before it already assigned on the target.
        try {
          if (target.UpdateItem1) { 
            target.FirmwareImage=client.DownloadData(parts[IntConstants.Get(1132)]);
          }
          if (target.UpdateItem2) { 
            target.FirmwareInfo=client.DownloadData(parts[IntConstants.Get(1136)]);
          }
          if (target.UpdateItem3) { 
            target.DatabaseInfo=client.DownloadData(parts[IntConstants.Get(1140)]);
          }
          if (target.UpdateItem4) { 
            target.CountryList=client.DownloadData(parts[IntConstants.Get(1144)]);
          }
          // A CountryId of zero skips the sync even when SyncCountry is set.
          if (target.SyncCountry && target.CountryId != 0) {
            syncClient.FetchCountryData(target);
          }
        }
        catch {
          return IntConstants.Get(1148) != 0;
        }
        return IntConstants.Get(1152) != 0;
      }
      catch(Exception) {
        return IntConstants.Get(1156) != 0;
      }
    }
  } // class RemoteConfigLoader
 
}
