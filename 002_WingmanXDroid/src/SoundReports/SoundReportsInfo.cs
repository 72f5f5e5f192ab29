namespace WingmanX.Droid.SoundReports
{
    /// <summary>
    /// A CLSoundReportDrive value of 2 or more indexes past this array and throws
    /// IndexOutOfRangeException.
    /// </summary>
    public static class SoundReportsInfo
    {
        /// <summary>
        /// Names of the target media, indexed by (int)CLSoundReportDrive.
        /// </summary>
        public static readonly string[] PickerValuesMedia = { "CF", "SD" };
    }
}
