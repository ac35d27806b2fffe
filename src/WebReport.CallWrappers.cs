/*
 * Wraps single framework operations behind static members that take and return plain object
 * values: path and file handling, directory creation, image saving, XML tree building and writing,
 * string formatting and splitting, culture lookup, stream reading and collection counts. Each
 * wrapper casts its arguments on entry, so an argument of the wrong type throws
 * InvalidCastException at the cast, before the wrapped call runs. The XmlWriterSettings setters
 * must run before CreateXmlWriter, because XmlWriter.Create copies the settings and ignores later
 * changes. Then SaveDocument writes through that writer, and DisposeObject flushes and closes it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Drawing;

namespace Telvozo.MyFamilyTree
{
    public static partial class WebReport
    {
        /// <summary>
        /// Holds a name/value pair with no validation; either part may be null.
        /// </summary>
        private class HTMLAttribute
        {
            private string value;
            public string Value
            {
                get { return value; }
                set { this.value = value; }
            }
            private string name;
            public string Name
            {
                get { return name; }
                set { name = value; }
            }
            /// <summary>
            /// Assigns through the properties, so both fields are set once construction ends.
            /// </summary>
            public HTMLAttribute(string name, string value)
            {
                this.Name = name;
                Value = value;
            }
        }

        /// <summary>
        /// NoInlining keeps each wrapper a separate call that the JIT does not fold into its
        /// caller. Returns null for a root path such as "C:\" or for null input.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDirectoryName(object a) { return Path.GetDirectoryName((string)a); }
        /// <summary>
        /// If b is rooted, a is discarded: combining "out" with "img/a.png" gives "out" plus
        /// separator plus "img/a.png", but combining with "/img" gives just "/img".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CombinePath(object a, object b) { return Path.Combine((string)a, (string)b); }
        /// <summary>
        /// Creates any missing parent directories and succeeds if the directory already exists;
        /// returns a DirectoryInfo that GetFullName or GetName can read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CreateDirectory(object a) { return Directory.CreateDirectory((string)a); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetFullName(object a) { return ((FileSystemInfo)a).FullName; }
        /// <summary>
        /// Only the last extension is removed: "photos/a.b.jpg" gives "a.b".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetFileNameWithoutExtension(object a) { return Path.GetFileNameWithoutExtension((string)a); }
        /// <summary>
        /// The file format comes from the image itself, not from the extension of the path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SaveImage(object a, object b) { ((Image)a).Save((string)b); }
        /// <summary>
        /// b must be an object array; each element becomes a separate child, and a single non-array
        /// object fails the cast.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddContents(object a, object b) { ((XContainer)a).Add((object[])b); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetUtf8Encoding() { return Encoding.UTF8; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetEncoding(object a, object b) { ((XmlWriterSettings)a).Encoding = (Encoding)b; }
        /// <summary>
        /// With true, the "&lt;?xml ...?&gt;" line is left out of the output.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetOmitXmlDeclaration(object a, bool b) { ((XmlWriterSettings)a).OmitXmlDeclaration = b; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetIndent(object a, bool b) { ((XmlWriterSettings)a).Indent = b; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CreateXmlWriter(object a, object b) { return XmlWriter.Create((TextWriter)a, (XmlWriterSettings)b); }
        /// <summary>
        /// Output may stay buffered in the writer until it is flushed or disposed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SaveDocument(object a, object b) { ((XDocument)a).Save((XmlWriter)b); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void DisposeObject(object a) { ((IDisposable)a).Dispose(); }
        /// <summary>
        /// Constant result, kept behind a call that is not inlined, so callers cannot fold it into
        /// a literal.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AlwaysTrue() { return true; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AlwaysFalse() { return false; }
        /// <summary>
        /// Ordinal comparison; two nulls count as equal and differ from any non-null string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool StringsDiffer(object a, object b) { return ((string)a) != ((string)b); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCurrentCulture() { return CultureInfo.CurrentCulture; }
        /// <summary>
        /// c is the argument array for the numbered placeholders: "{0:N0}" with 1234 under an en-US
        /// culture gives "1,234".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object FormatWithProvider(object a, object b, object c) { return string.Format((IFormatProvider)a, (string)b, (object[])c); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsNullOrEmpty(object a) { return string.IsNullOrEmpty((string)a); }
        /// <summary>
        /// A null piece is treated as empty, so the result is never null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatStrings(object a, object b, object c) { return string.Concat((string)a, (string)b, (string)c); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddContent(object a, object b) { ((XContainer)a).Add(b); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatStrings(object a, object b) { return string.Concat((string)a, (string)b); }
        /// <summary>
        /// The field handle must point to a static data block whose size matches the array, or the
        /// call throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InitializeArray(object a, System.RuntimeFieldHandle b) { System.Runtime.CompilerServices.RuntimeHelpers.InitializeArray((System.Array)a, b); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool MoveNext(object a) { return ((System.Collections.IEnumerator)a).MoveNext(); }
        /// <summary>
        /// Local time, not UTC.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DateTime GetNow() { return DateTime.Now; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsNullOrWhiteSpace(object a) { return string.IsNullOrWhiteSpace((string)a); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetLength(object a) { return ((string)a).Length; }
        /// <summary>
        /// Keeps the first b characters: "Johnathan" with 4 gives "John". A b larger than GetLength
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object RemoveFrom(object a, int b) { return ((string)a).Remove(b); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCurrentUICulture() { return CultureInfo.CurrentUICulture; }
        /// <summary>
        /// Null arguments become empty strings; other values go through ToString.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatObjects(object a, object b) { return string.Concat(a, b); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ClearPeople(object a) { ((List<Person>)a).Clear(); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int Max(int a, int b) { return Math.Max(a, b); }
        /// <summary>
        /// Formats with the current culture, unlike FormatWithProvider.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object FormatText(object a, object b, object c) { return string.Format((string)a, b, c); }
        /// <summary>
        /// Compares ticks only; the DateTimeKind is ignored.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool DatesEqual(DateTime a, DateTime b) { return a == b; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetSourceCount(object a) { return ((Collection<Source>)a).Count; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatObjects(object a, object b, object c) { return string.Concat(a, b, c); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetRepositoryCount(object a) { return ((Collection<Repository>)a).Count; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object FormatText(object a, object b, object c, object d) { return string.Format((string)a, b, c, d); }
        /// <summary>
        /// A string in the "{namespace}local" form is split into namespace and local name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ToXName(object a) { return (XName)(string)a; }
        /// <summary>
        /// A null c removes the attribute; any other value adds the attribute or replaces its
        /// value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetAttributeValue(object a, object b, object c) { ((XElement)a).SetAttributeValue((XName)b, c); }
        /// <summary>
        /// Returns a new array, so later changes to the list do not show in it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ToPersonArray(object a) { return ((List<Person>)a).ToArray(); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetFileName(object a) { return Path.GetFileName((string)a); }
        /// <summary>
        /// Inserts b before any existing child content.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddFirst(object a, object b) { ((XContainer)a).AddFirst(b); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool FileExists(object a) { return File.Exists((string)a); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetName(object a) { return ((FileSystemInfo)a).Name; }
        /// <summary>
        /// A null or empty b throws; a null c removes every match.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ReplaceText(object a, object b, object c) { return ((string)a).Replace((string)b, (string)c); }
        /// <summary>
        /// Escapes characters such as spaces ("a b" becomes "a%20b") but leaves URI delimiters like
        /// '/' and '#' as they are.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object EscapeUri(object a) { return Uri.EscapeUriString((string)a); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static long GetStreamLength(object a) { return ((Stream)a).Length; }
        /// <summary>
        /// May read fewer than d bytes and returns 0 at end of stream, so filling a buffer sized
        /// from GetStreamLength takes a loop before ToBase64.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ReadStream(object a, object b, int c, int d) { return ((Stream)a).Read((byte[])b, c, d); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ToBase64(object a) { return Convert.ToBase64String((byte[])a); }
        /// <summary>
        /// Replaces every child node with one text node; markup characters are escaped when the
        /// tree is saved.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetElementValue(object a, object b) { ((XElement)a).Value = (string)b; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetNewLine() { return Environment.NewLine; }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ToCharArray(object a) { return ((string)a).ToCharArray(); }
        /// <summary>
        /// Empty entries are kept: "a,,b" split on ',' gives "a", "" and "b".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object SplitText(object a, object b) { return ((string)a).Split((char[])b); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object NormalizeText(object a, NormalizationForm b) { return ((string)a).Normalize(b); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetElementName(object a) { return ((XElement)a).Name; }
        /// <summary>
        /// Names are atomized, so equality means the same namespace and the same local name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool NamesEqual(object a, object b) { return ((XName)a) == ((XName)b); }
        /// <summary>
        /// Throws IOException if the destination already exists, since overwriting is not allowed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CopyFile(object a, object b) { File.Copy((string)a, (string)b); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool DirectoryExists(object a) { return Directory.Exists((string)a); }
        /// <summary>
        /// Returns full paths of files in this directory only, not in subdirectories.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetFiles(object a) { return Directory.GetFiles((string)a); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Guid NewGuid() { return Guid.NewGuid(); }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetPersonCount(object a) { return ((List<Person>)a).Count; }
        /// <summary>
        /// Compares ticks only, like DatesEqual.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsLater(DateTime a, DateTime b) { return a > b; }
    }
}
