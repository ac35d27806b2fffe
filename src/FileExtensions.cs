/*
 * Holds the program's file extension constants, the semicolon-joined wildcard patterns built from
 * them for file dialogs, and helpers that classify a path by its extension. The static constructor
 * fills four lookup lists once. Each Is...Supported method takes the path's last extension,
 * upper-cases it invariantly and looks it up in one list, so matching ignores case. Image, audio
 * and audio-video checks use allow lists, while attachments use a deny list.
 */
using System.Collections.Generic;
using System.IO;

namespace Telvozo.MyFamilyTree
{
    public static class FileExtensions
    {
        #region File Extensions

        public const string FamilyxExtension = ".familyx";
        public const string FamilyxsExtension = ".familyxs";
        public const string FamilyExtension = ".family";
        public const string GedcomExtension = ".ged";
        public const string HtmlExtension = ".html";
        public const string KmlExtension = ".kml";
        public const string KmzExtension = ".kmz";
        public const string XpsExtension = ".xps";
        public const string XamlExtension = ".xaml";
        public const string JpegExtension = ".jpeg";
        public const string JpgExtension = ".jpg";
        public const string TifExtension = ".tif";
        public const string TiffExtension = ".tiff";
        public const string TxtExtension = ".txt";
        public const string CsvExtension = ".csv";
        /// <summary>
        /// Equal to JpgExtension, so only ".jpg" counts here and ".jpeg" does not.
        /// </summary>
        public const string FileExtensionsWithMetaData = JpgExtension;
        public const string FileExtensionsWithMetaDataNikon = ".nef";
        public const string FileExtensionsPhoshop = ".psd";

        /// <summary>
        /// Joins the video patterns, then the audio patterns, with the same "; " separator the
        /// other filters use, so the result stays one valid pattern list.
        /// </summary>
        public static string AudioVideoStarExtensions => VideoStarExtensions + "; " + AudioStarExtensions;

        #endregion File Extensions

        #region File Dialog Filters

        public const string FamilyxStarExtension = "*" + FamilyxExtension;
        public const string FamilyxsStarExtension = "*" + FamilyxsExtension;
        public const string FamilyStarExtension = "*" + FamilyExtension;
        /// <summary>
        /// Covers the same eight extensions as SupportedImageFiles, so adding an image type means
        /// changing both places.
        /// </summary>
        public const string ImageStarExtensions = "*.bmp; *.gif; *.ico; *.jpeg; *.jpg; *.png; *.tif; *.tiff";
        public const string VideoStarExtensions = "*.mpg; *.mpeg; *.wmv; *.wtv; *.dvr-ms; *.aifc; *.asf; *.asx; *.wm; *.wmp; *.wmx; *.wvx; *.avi; *.m1v; *.mpa; *.mpe; *.mp2v; *.mpv2; *.vob; *.swf; *.mkv; *.flv; *.mp4v";
        public const string AudioStarExtensions = "*.wav; *.wma; *.au; *.snd; *.mp3; *.midi; *.wax; *.rmi; *.mid; *.m3u; *.mp2; *.aiff; *.aif; *.mp4a";
        public const string GedcomStarExtension = "*" + GedcomExtension;
        /// <summary>
        /// The open pattern includes the older ".family" form, the save pattern leaves it out, and
        /// the all-files pattern adds GEDCOM.
        /// </summary>
        public const string AllMyFamilyTreeOpenFilesStarExtension = FamilyxStarExtension + "; " + FamilyxsStarExtension + "; " + FamilyStarExtension;
        public const string AllMyFamilyTreeSaveFilesStarExtension = FamilyxStarExtension + "; " + FamilyxsStarExtension;
        public const string AllMyFamilyTreeFilesStarExtension = FamilyxStarExtension + "; " + FamilyxsStarExtension + "; " + FamilyStarExtension + "; " + GedcomStarExtension;

        public const string HtmlStarExtension = "*" + HtmlExtension;
        /// <summary>
        /// Built from JpgExtension, so the value is "*.jpg" and "*.jpeg" files are not matched by
        /// it.
        /// </summary>
        public const string JpegStarExtension = "*" + JpgExtension;
        public const string KmlStarExtension = "*" + KmlExtension;
        public const string KmzStarExtension = "*" + KmzExtension;
        public const string XpsStarExtension = "*" + XpsExtension;
        public const string TxtStarExtension = "*" + TxtExtension;
        public const string CsvStarExtension = "*" + CsvExtension;

        #endregion File Dialog Filters

        /// <summary>
        /// The extension argument needs its leading dot:
        /// "Tree.FAMILYX".FileHasExtension(".familyx") is true, but passing "familyx" gives false.
        /// Only the last extension is compared, so "a.tar.gz" yields ".gz".
        /// </summary>
        public static bool FileHasExtension(this string fileName, string extension) => (string.Equals(Path.GetExtension(fileName), extension, System.StringComparison.OrdinalIgnoreCase));
        public static System.DateTime GetFileCreationTime(string fileName) => File.GetCreationTime(fileName);
        public static System.DateTime GetFileLastWriteTime(string fileName) => File.GetLastWriteTime(fileName);
        /// <summary>
        /// Path.ChangeExtension adds the dot if the argument lacks it, and a null extension strips
        /// the existing one.
        /// </summary>
        public static string ChangeFileExtension(string fileName, string extension) => (Path.ChangeExtension(fileName, extension));

        /// <summary>
        /// Entries are stored upper-case, so every lookup has to upper-case its probe first or
        /// nothing matches.
        /// </summary>
        private static readonly List<string> SupportedImageFiles;
        private static readonly List<string> SupportedAudioVideoFiles;
        private static readonly List<string> SupportedAudioFiles;
        private static readonly List<string> BannedAttachmentFiles;

        public static bool IsAudioVideoFileSupported(string fileName)
        {
            var extension = Path.GetExtension(fileName);
            // Path.GetExtension returns an empty string for "movie" and for "movie.", so names
            // without a real extension are rejected here.
            if (string.IsNullOrWhiteSpace(extension))
            {
                return false;
            }
            extension = extension.ToUpperInvariant();
            // For example, "clip.Mp4" becomes ".MP4", which is in the list, so the result is true.
            return SupportedAudioVideoFiles.Contains(extension);
        }

        public static bool IsAudioFileSupported(string fileName)
        {
            var extension = Path.GetExtension(fileName);
            if (string.IsNullOrWhiteSpace(extension))
            {
                return false;
            }
            extension = extension.ToUpperInvariant();
            // This list holds ".MID", ".AIF", ".M3U" and ".MP4A", which the audio-video list
            // lacks, so "x.mid" passes here but fails IsAudioVideoFileSupported.
            return SupportedAudioFiles.Contains(extension);
        }

        public static bool IsImageFileSupported(string fileName)
        {
            var extension = Path.GetExtension(fileName);
            if (string.IsNullOrWhiteSpace(extension))
            {
                return false;
            }
            extension = extension.ToUpperInvariant();
            return SupportedImageFiles.Contains(extension);
        }

        public static bool IsAttachmentFileSupported(string fileName)
        {
            var extension = Path.GetExtension(fileName);
            // Unlike the deny-list lookup below, a name with no extension is refused rather than
            // allowed.
            if (string.IsNullOrWhiteSpace(extension))
            {
                return false;
            }
            extension = extension.ToUpperInvariant();
            // Anything not listed passes: "notes.docx" gives true, while "script.py" becomes ".PY"
            // and gives false.
            return !BannedAttachmentFiles.Contains(extension);
        }

        #region Initialize Lists

        /// <summary>
        /// Runs once, before any static method or property is first used, so the readonly lists are
        /// never null when a check reads them. Reading a const field does not trigger it.
        /// </summary>
        static FileExtensions()
        {
            // The two JPEG entries come from the constants and are upper-cased. The other entries
            // are literals that must already be upper case, because lookups never lower them.
            SupportedImageFiles = new List<string>(new string[]
            {
                JpegExtension.ToUpperInvariant(),
                JpgExtension.ToUpperInvariant(),
                ".PNG",
                ".BMP",
                ".TIF",
                ".TIFF",
                ".ICO",
                ".GIF",
            });

            // Also lists audio formats such as ".MP3" and ".WAV", so plain audio files pass the
            // audio-video check as well.
            SupportedAudioVideoFiles = new List<string>(new string[]
            {
                ".3G2",
                ".3GP",
                ".3GP2",
                ".3GPP",
                ".ASF",
                ".AU",
                ".AVI",
                ".WAX",
                ".WM",
                ".WMA",
                ".WMP",
                ".WMV",
                ".WMX",
                ".WVX",
                ".AIFC",
                ".AIFF",
                ".ASX",
                ".DVR-MS",
                ".M1V",
                ".MIDI",
                ".MP2",
                ".MP2V",
                ".MP3",
                ".MP4",
                ".MP4V",
                ".MPA",
                ".MPE",
                ".MPEG",
                ".MPG",
                ".MPV2",
                ".RMI",
                ".SND",
                ".WAV",
                ".WTV",
            });

            SupportedAudioFiles = new List<string>(new string[]
            {
                ".AIF",
                ".AIFF",
                ".AU",
                ".WAX",
                ".WMA",
                ".WAV",
                ".MID",
                ".MIDI",
                ".M3U",
                ".MP2",
                ".MP3",
                ".SND",
                ".RMI",
                ".MP4A",
            });

            // These contain executable code and might otherwise be considered as a virus.
            BannedAttachmentFiles = new List<string>(new string[]
            {
                ".BAT",
                ".BAS",
                ".CMD",
                ".COM",
                ".EXE",
                ".PIF",
                ".PL",
                ".PS",
                ".PY",
                ".RB",
                ".VBS",
            });
        }

        #endregion Initialize Lists
    }
}
