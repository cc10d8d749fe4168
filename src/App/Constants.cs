/*
 * Maps byte offsets to int constants in one static dictionary, and numeric ids to strings kept in
 * the application settings. IntConstants and NumberProvider only forward to ConstantPool and
 * StringPool, so every lookup ends in one of those two tables. Keys step by four, but not every
 * step is present: 492, 508, 524, 624, 628, 724 through 780, and 1108 are absent.
 */
using System.Collections.Generic;
using System.Configuration;
namespace App {
  /// <summary>
  /// The program's int constants, keyed by byte offset. An offset not in the table throws.
  /// </summary>
  internal static class ConstantPool {
    /// <summary>
    /// Built once, when the class is first used, and never changed afterwards. The unchecked cast
    /// at key 464 wraps 0xC0000000 to the negative int -1073741824. The char at key 1128 converts
    /// implicitly to 44.
    /// </summary>
    private static readonly Dictionary<int, int> Table = new Dictionary<int, int> {
      // SetConnectionDevice, PreConnectionCheck, ConnectionListInit
      { 372, 0 }, { 376, 0 }, { 380, 0 }, { 384, 1 }, { 388, 8 }, { 584, 0 }, { 588, 1 },
      { 592, 8 }, { 596, -1 }, { 600, 0 }, { 604, 0 }, { 608, 0 },
      // Connect()
      { 392, 1 },
      // Connect(uint): drive match, CreateFile, lock (0x90018) and dismount (0x90020)
      { 396, 0 }, { 400, 2 }, { 404, 0 }, { 408, 0 }, { 412, 0 }, { 416, 2 }, { 420, 1 },
      { 424, 0 }, { 428, 0 }, { 432, 2 }, { 436, 0 }, { 440, 2 }, { 444, 1 }, { 448, 0 },
      { 452, 0 }, { 456, 1 }, { 460, -1 }, { 464, unchecked((int)0xC0000000) }, { 468, 3 },
      { 472, 0 }, { 476, 3 }, { 480, 0 }, { 484, 0 }, { 488, -1 }, { 496, 0x90018 },
      { 500, 0 }, { 504, 0 }, { 512, 0 }, { 516, -1 }, { 520, 3 },
      { 528, 0x90020 }, { 532, 0 }, { 536, 0 }, { 540, 0 },
      // Disconnect: unlock (0x9001C) and media removal (0x2D4804)
      { 544, 3 }, { 548, 0x9001C }, { 552, 0 }, { 556, 0 }, { 560, 0x2D4804 }, { 564, 0 },
      { 568, 0 }, { 572, 0 }, { 576, -1 }, { 580, -1 },
      // ConnectionCheck
      { 612, 36 }, { 616, 0 }, { 620, 1 }, { 632, -1 }, { 636, 1 },
      { 640, 16 }, { 644, 0 }, { 648, 1 }, { 652, 1 }, { 656, 0 }, { 660, 1 }, { 664, 1 },
      { 668, 0 }, { 672, 16 }, { 676, 0 }, { 680, 2 }, { 684, 2 }, { 688, 0 }, { 692, 2 },
      { 696, 1 }, { 700, 0 }, { 704, 0 },
      // memcmp, SetBufferCDB
      { 708, 0 }, { 712, 1 }, { 716, 1 }, { 720, 0 }, { 784, 1 }, { 788, 0 }, { 792, 0 },
      { 796, 0 },
      // ReadSCSI_Data
      { 800, 10 }, { 804, 0 }, { 808, 0xF0 }, { 812, 9 }, { 816, 0 }, { 820, 1 }, { 824, 2 },
      { 828, 0 }, { 832, 512 }, { 836, 1 }, { 840, 2 }, { 844, 24 }, { 848, 255 }, { 852, 3 },
      { 856, 16 }, { 860, 255 }, { 864, 4 }, { 868, 8 }, { 872, 255 }, { 876, 5 }, { 880, 255 },
      { 884, 1 }, { 888, 0 }, { 892, 0 }, { 896, 0x4D014 }, { 900, 1 },
      // WriteSCSI_Data
      { 904, 10 }, { 908, 0 }, { 912, 0xF1 }, { 916, 9 }, { 920, 0 }, { 924, 1 }, { 928, 2 },
      { 932, 0 }, { 936, 512 }, { 940, 1 }, { 944, 2 }, { 948, 24 }, { 952, 255 }, { 956, 3 },
      { 960, 16 }, { 964, 255 }, { 968, 4 }, { 972, 8 }, { 976, 255 }, { 980, 5 }, { 984, 255 },
      { 988, 0 }, { 992, 0 }, { 996, 0 }, { 1000, 0x4D014 }, { 1004, 1 },
      // _scsi_io_ constructor, IoControlCodes.IsSupported
      { 1008, 0 }, { 1012, 0 }, { 1016, 1 }, { 1020, 0 }, { 1024, 2 }, { 1028, 0 }, { 1032, 3 },
      { 1036, 0 }, { 1040, 3 }, { 1044, 0 }, { 1048, 1 },
      // pass-through classes
      { 1052, 16 }, { 1056, 0 }, { 1060, 0 }, { 1064, 0 }, { 1068, 0 }, { 1072, 0 }, { 1076, 0 },
      { 1080, 0 }, { 1084, 0 }, { 1088, 0 }, { 1092, 0 }, { 1096, 0 }, { 1100, 0 }, { 1104, 128 },
      // RemoteConfigLoader
      { 1112, 200 }, { 1116, 0 }, { 1120, 1 }, { 1124, 0 }, { 1128, ',' }, { 1132, 0 },
      { 1136, 1 }, { 1140, 2 }, { 1144, 3 }, { 1148, 0 }, { 1152, 1 }, { 1156, 0 },
      // FeatureFlags
      { 1160, 1 }, { 1164, 0 },
    };

    public static int GetInt(int offset) {
      // A Dictionary indexer throws KeyNotFoundException for an absent key instead of returning a
      // default. For example, GetInt(1104) returns 128, while GetInt(492) throws.
      return Table[offset];
    }
  }

  internal static class IntConstants {
    /// <summary>
    /// Adds no checks or caching, so it gives the same result and the same exception as
    /// ConstantPool.GetInt.
    /// </summary>
    public static int Get(int offset) {
      return ConstantPool.GetInt(offset);
    }
  }

  /// <summary>
  /// The program's strings, read from the settings by id.
  /// </summary>
  internal static class StringPool {
    public static string GetString(int id) {
      // The id becomes its decimal text, so GetString(12) reads the key "12". AppSettings yields
      // null for a key that is not configured, so callers get null rather than an exception.
      return ConfigurationManager.AppSettings[id.ToString()];
    }
  }

  internal static class NumberProvider {
    public static string GetValue(int id) {
      return StringPool.GetString(id);
    }
  }
}
