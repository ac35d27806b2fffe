using System.IO;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// Values shared by the reports.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Appended to a report's folder to give the path its images are saved under; the icon
        /// names are appended to it directly (WebReport.CreateReport.cs), so it ends with a separator.
        /// </summary>
        public static readonly string ImagePath = Path.DirectorySeparatorChar.ToString();
    }
}
