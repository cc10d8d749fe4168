/*
 * Constant texts for the status label, the version and info prefixes, and the window title.
 */
namespace UMSPTUpdater_Only_Web
{
    /// <summary>
    /// The status, label and title texts that MainForm shows.
    /// </summary>
    internal static class Messages
    {
        public const string Device_Connection = "Device connected";
        public const string Device_Not_Supported = "Device not supported";
        public const string Device_Status = "Device ready: do not unplug it";
        public const string Update_Done = "Update done";
        public const string Update_Failed = "Update failed";
        public const string Prefix_space = "Version : ";
        public const string Prefix_info = "Info : ";
        /// <summary>
        /// The title is expected to be this prefix followed by the model, for example "UMSPT
        /// Updater - UMSPT-A".
        /// </summary>
        public const string Title_prefix = "UMSPT Updater - ";
    }
}
