/*
 * Keeps one lazily created manager that, when first built, finds a language-specific XML file of
 * historical events and deserializes it into an observable collection exposed through EventsList.
 * The file name comes from the language part of the current culture, so "de-DE" gives
 * "OnThisDay-de.xml", and FoldersManager resolves the final path. A missing or unreadable file
 * leaves the list empty, and read failures are logged rather than thrown.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Runtime.CompilerServices;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// A class to manage our historical events.
    /// </summary>
    internal sealed class OnThisDayManager
    {

        private static OnThisDayManager _instance;
        private readonly string _eventsListFilePath;
        private ObservableCollection<OnThisDayEvent> _eventsList;

        /// <summary>
        /// Gets the instance of this class.
        /// </summary>
        /// <value>The instance.</value>
        public static OnThisDayManager Instance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Built on first access and reused on every later one.
                return _instance ?? (_instance = new OnThisDayManager());
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private OnThisDayManager()
        {
            string path = Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
            string languageTag = CultureInfo.CurrentCulture.IetfLanguageTag;
            // Keeps only the part before the first hyphen, so "pt-BR" becomes "pt"; a tag without
            // a hyphen is used whole.
            if (languageTag.Contains("-"))
            {
                languageTag = languageTag.Substring(0, languageTag.IndexOf("-"));
            }
            // The file sits in the program folder; a rooted path comes back unchanged from
            // FoldersManager.
            string fullPath = Path.Combine(path, string.Concat("OnThisDay-", languageTag, ".xml"));
            _eventsListFilePath = FoldersManager.GetLocalApplicationDataPath(fullPath);
            // Assigned before loading so the list is empty rather than null when the file is
            // absent or deserialization fails.
            _eventsList = new ObservableCollection<OnThisDayEvent>();
            LoadEvents();
        }

        /// <summary>
        /// Gets the events list.
        /// </summary>
        /// <value>The events list.</value>
        public ObservableCollection<OnThisDayEvent> EventsList
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _eventsList;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadEvents()
        {
            try
            {
                if (!File.Exists(_eventsListFilePath))
                {
                    // A missing file is not an error here, and the empty list stays in place.
                    return;
                }

                XmlSerializer ser = new XmlSerializer(typeof(ObservableCollection<OnThisDayEvent>));
                using (TextReader reader = new StreamReader(_eventsListFilePath, Encoding.UTF8))
                {
                    // Document type declarations are skipped and no external resources are
                    // resolved while reading.
                    XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                    using (XmlReader xmlReader = XmlReader.Create(reader, settings))
                    {
                        // Replaces the empty list only once the whole file has deserialized.
                        _eventsList = (ObservableCollection<OnThisDayEvent>)ser.Deserialize(xmlReader);
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so construction still succeeds.
                Logger.LogException(ex);
            }
        }

    }
}
