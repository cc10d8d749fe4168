using System;
namespace App {
  /// <summary>
  /// State shared by every _scsi_io_ instance and the program's threads.
  /// </summary>
  internal static class UpdateState {
    public static int StatusFlag;
    public static uint[] ErrorTable = new uint[4];
    public static uint RetryCount;
    public static uint Status;
    public static uint Flags;
    public static uint LastError;
    public static uint ResultLength;
    public static uint[] CrcTable = new uint[8];
    public static string[] DriveNames;
    // INVALID_HANDLE_VALUE, like every later reset of it.
    public static IntPtr BufferPointer = new IntPtr(-1);
    public static object SyncRoot = new object();
  }
}
