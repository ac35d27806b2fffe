namespace Telvozo.MyFamilyTree.Xml
{
    /// <summary>
    /// Fixed strings of the media player.
    /// </summary>
    internal static class AppResources
    {
        /// <summary>
        /// Pads a minute or second below ten to two digits.
        /// </summary>
        public const string ZeroNumberTimeCharacter = "0";

        /// <summary>
        /// Separates minutes from seconds.
        /// </summary>
        public const string TimeSeparator = ":";

        /// <summary>
        /// The time shown while nothing plays.
        /// </summary>
        public const string TemporaryStringPlay = "00:00";

        /// <summary>
        /// Opened when a file cannot be played, to look for the codec it needs.
        /// </summary>
        public const string SearchWeb = "https://www.bing.com/search?q=windows+media+player+codec";
    }
}
