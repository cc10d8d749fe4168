using System;
namespace App {
  /// <summary>
  /// Loads remote settings into a ConfigTarget; every outcome is reported through the returned bool
  /// rather than an exception.
  /// </summary>
  internal sealed class RemoteConfigLoader : CounterBlock
  { 
    private SyncClient syncClient = new SyncClient();

    public RemoteConfigLoader() {
    }

    /// <summary>
    /// A null encoding falls back to the default holder before the bytes are turned back into text.
    /// </summary>
    public static string DecodeText(string text,System.Text.Encoding encoding=null) {
      if (encoding == null) {
        encoding=DefaultEncodingHolder.Invoke();
      }
      byte[] bytes=Holder061.Invoke(text);
      return SingletonHolder79.Execute(encoding, bytes);
    }
    
    public bool TryFetchConfig(ConfigTarget target) {
      try {
        string content;
        var url=Holder106.Invoke(NumberProvider.GetValue(143),target.ConfigName);
        var request=RequestCaster.Cast(SingletonHolder134.Invoke(url));
        var response=ResponseCaster.Cast(Holder080.Execute(request));
        // Only a response whose status matches this constant is read; any other status returns at
        // once without reading the body.
        if((int)Holder021.Execute(response) == IntConstants.Get(1112)) {
          var reader=SingletonHolder96.Invoke(ResponseStreamHolder.Execute(response));
          content=SingletonHolder33.Execute(reader);
          Holder060.Execute(reader);
        }
        else {
          Holder011.Execute(response);
          return IntConstants.Get(1116) != 0;
        }

        Holder011.Execute(response);
        // The body is decoded a second time with the configured text encoding before being split.
        content=DecodeText(content,EncodingHolder.TextEncoding);
        // The separator array is built empty and then one slot is filled, so splitting uses
        // exactly the characters placed here.
        var separators=CharArrayFactory.Create(IntConstants.Get(1120));
        separators[IntConstants.Get(1124)]=(char)IntConstants.Get(1128);
        var parts=Holder028.Execute(content,separators);
      
        // Each item is fetched only when its update flag is set, so unselected parts are never
        // downloaded.
        var client=SingletonHolder76.Invoke();
        try {
          if (target.UpdateItem1) { 
            target.Item1=Holder033.Execute(client,parts[IntConstants.Get(1132)]);
          }
          if (target.UpdateItem2) { 
            target.Item2=Holder033.Execute(client,parts[IntConstants.Get(1136)]);
          }
          if (target.UpdateItem3) { 
            target.Item3=Holder033.Execute(client,parts[IntConstants.Get(1140)]);
          }
          if (target.UpdateItem4) { 
            target.Item4=Holder033.Execute(client,parts[IntConstants.Get(1144)]);
          }
          // Country sync is skipped when CountryId is zero, even if SyncCountry is set.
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
