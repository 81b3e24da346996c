namespace StPlayer
{
    public enum GraphiteGlyph
    {
        None,
        Radio,
        Play,
        Stop,
        Close,
        Minimize,
        Chevron,
        Stations,
        Plus,
        Trash,
        Information
    }

    internal enum PlaybackState
    {
        Stopped,
        Playing,
        Buffering
    }

    internal static class SupportClass
    {
        /// <summary>
        /// File name for the saved configuration.
        /// </summary>
        internal const string ConfigFileName = "Configuration.json";
    }
}
