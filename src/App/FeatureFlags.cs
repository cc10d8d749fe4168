/*
 * Reads the USB_Serial app setting as a boolean and reports whether the matching IntConstants
 * value is nonzero.
 */
using System.Configuration;
namespace App {
  internal sealed class FeatureFlags
  { 
    public FeatureFlags() {
    }

    public bool IsFeatureEnabled() {
      // bool.Parse throws if the setting is missing or is not a boolean word.
      bool enabled=bool.Parse(ConfigurationManager.AppSettings["USB_Serial"]);
      if (enabled) {
        return IntConstants.Get(1160) != 0;
      }
      return IntConstants.Get(1164) != 0;
    }
  } // class FeatureFlags
  
}
