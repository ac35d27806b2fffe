/*
 * Builds the HTML pieces of a web report as XElement trees: the head, table rows and header rows,
 * images, separators and line breaks. Every element goes through GetElement, which turns
 * multi-line text into text nodes joined by br elements and attaches any non-null attributes.
 * Images are either embedded as base64 data URIs or copied beside the page and linked, depending
 * on the static _options. That choice, along with the _htmlFilePath folder, must be set before
 * these methods run. CleanUp deletes that folder afterwards when it holds no files or when images
 * were embedded.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Telvozo.MyFamilyTree
{
    public static partial class WebReport
    {
        private static XElement GetImageElement(string fileName, string className = "", string altText = "")
        {
            string data = string.Empty;

            if (_options.EmbedImages)
            {
                // The whole file is read into memory, and the URI is always labelled image/png,
                // whatever the file's real format.
                using (var filestream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    var buffer = new byte[filestream.Length];
                    filestream.Read(buffer, 0, (int)filestream.Length);
                    data = $"data:image/png;base64,{Convert.ToBase64String(buffer)}";
                }
            }
            else
            {
                // Linked mode copies the picture into the report folder first, so the src set
                // below points at a file that exists.
                ExportImage(fileName);
                if (!_options.IsPreview)
                {
                    var folderInfo = new DirectoryInfo(_htmlFilePath);
                    // Builds a path relative to the page from the folder's own name, with forward
                    // slashes and URI escaping. For example, _htmlFilePath C:\out\rep and fileName
                    // D:\pics\a b.png give rep/a%20b.png.
                    data = Uri.EscapeUriString(Path.Combine(folderInfo.Name, Path.GetFileName(fileName))
                        .Replace(Path.DirectorySeparatorChar.ToString(), Path.AltDirectorySeparatorChar.ToString()));
                }
                else
                {
                    // In preview the src is the copy's full local path rather than a relative one.
                    data = Path.Combine(_htmlFilePath, Path.GetFileName(fileName));
                }
            }

            var srcAttribute = new HTMLAttribute("src", data);
            var altAttribute = new HTMLAttribute("alt", string.IsNullOrWhiteSpace(altText) ? Path.GetFileName(fileName) : altText);
            var classAttribute = new HTMLAttribute("class", string.IsNullOrWhiteSpace(className) ? "image" : className);

            return GetElement("img", null, true, new WebReport.HTMLAttribute[]
            {
                altAttribute,
                classAttribute,
                srcAttribute
            });
        }

        private static XElement GetElement(string elementName, string stringContent = "", bool selfclosing = false, params HTMLAttribute[] attributes)
        {
            XElement element;
            string[] splits;
            // Only non-self-closing elements get empty text, and that empty text makes them
            // serialize with a separate close tag. Self-closing ones get null content, so they
            // stay empty.
            if (!selfclosing)
            {
                if (string.IsNullOrEmpty(stringContent))
                {
                    stringContent = string.Empty;
                }
            }
            else
            {
                stringContent = null;
            }

            element = new XElement(elementName, stringContent);
            if (stringContent != null)
            {
                // Clears the text the constructor added, so the content is added once, as the
                // split pieces below.
                element.SetValue(string.Empty);
                // Each character of Environment.NewLine is a separate separator. So every CR or LF
                // produces its own piece, and a br follows each piece except the last.
                splits = stringContent.Split(System.Environment.NewLine.ToCharArray());
                for (int i = 0; i < splits.Length; i++)
                {
                    var split = splits[i];
                    // FormC composes combining characters, so accented letters come out as single
                    // code points.
                    element.Add(split.Normalize(NormalizationForm.FormC));
                    if (i + 1 < splits.Length)
                    {
                        element.Add(new XElement("br"));
                    }
                }
            }

            foreach (var attribute in attributes)
            {
                // Callers pass null attributes when they have no class array, and those are
                // skipped here.
                if (attribute == null) { continue; }
                element.SetAttributeValue(attribute.Name, attribute.Value);
            }

            return element;
        }

        private static XElement GetHeadElement()
        {
            XElement result = GetElement("head", "", false, new HTMLAttribute[0]);

            var meta = GetElement("meta", null, true, new[]
            {
                new HTMLAttribute("content", "text/html; charset=utf-8"),
                new HTMLAttribute("http-equiv", "Content-Type"),
            });

            var title = GetElement("title", _options.ReportTitle);
            // The report's style sheet goes into the page; the empty content gives script a
            // separate close tag, which browsers need.
            var link = GetElement("style", Css, false, new HTMLAttribute[0]);

            var scriptJS = GetElement("script", "", false, new HTMLAttribute[0]);
            result.Add(meta, title, link, scriptJS);
            return result;
        }

        private static XElement GetRow(object[] data, bool[] display, string[] classes = null, bool hasVerticalHeaders = false)
        {
            XElement result = GetElement("tr", "", false, new HTMLAttribute[0]);
            // With vertical headers, the first displayed item becomes a th cell and the rest
            // become td cells.
            bool isHeaderDone = !hasVerticalHeaders;
            for (int i = 0; i < data.Length; i++)
            {
                var item = data[i];
                // display and classes are indexed by position in data, so both must be at least as
                // long as data.
                if (display != null && !display[i]) { continue; }

                if (!isHeaderDone)
                {
                    if (item is string)
                    {
                        var classAttribute = classes == null ? null : new HTMLAttribute("class", classes[i]);
                        result.Add(GetElement("th", (string)item, false, new[] { classAttribute }));
                    }
                    else
                    {
                        // A non-string header item is added as-is, without a th wrapper.
                        result.Add(item);
                    }
                    isHeaderDone = true;
                }
                else if (item is string)
                {
                    var classAttribute = classes == null ? null : new HTMLAttribute("class", classes[i]);
                    result.Add(GetElement("td", (string)item, false, new[] { classAttribute }));
                }
                else
                {
                    // Every non-string item must be an XElement; any other type throws
                    // InvalidCastException here.
                    var itemElem = (XElement)item;
                    if (itemElem.Name == "ISTOGGLE")
                    {
                        // An element named ISTOGGLE goes straight into the row without a td around
                        // it.
                        result.Add(item);
                        continue;
                    }
                    // For element cells the classes entry becomes an id, not a class.
                    var idAttribute = classes == null ? null : new HTMLAttribute("id", classes[i]);
                    XElement cell = GetElement("td", null, false, new[] { idAttribute });
                    cell.Add(item);
                    result.Add(cell);
                }
            }
            return result;
        }

        private static XElement GetHeaderRow(string[] data, bool[] display)
        {
            XElement ta = GetElement("thead", "", false, new HTMLAttribute[0]);
            XElement th = GetElement("tr", "", false, new HTMLAttribute[0]);
            int count = 0;
            for (int i = 0; i < data.Length; i++)
            {
                var item = data[i];

                if (display == null || display[count])
                {
                    th.Add(GetElement("th", item, false, new HTMLAttribute[0]));
                }
                count++;
            }
            ta.Add(th);
            return ta;
        }

        private static XElement GetSparator()
        {
            var hr = new HTMLAttribute("class", "separator");
            // selfclosing is left false here, so the hr gets empty content rather than null.
            return GetElement("hr", null, attributes: new[] { hr });
        }

        private static XElement GetBreak()
        {
            return GetElement("br", null, true);
        }

        private static void ExportImage(string filePath)
        {
            string imageCopy = Path.Combine(_htmlFilePath, Path.GetFileName(filePath));
            // Copies the image only if no file of that name is already in the folder. A second
            // image with the same file name from another folder reuses the first copy.
            if (File.Exists(imageCopy) == false && File.Exists(filePath) && _options.EmbedImages == false)
            {
                File.Copy(filePath, imageCopy);
            }
        }

        private static void CleanUp()
        {
            if (!Directory.Exists(_htmlFilePath))
            {
                return;
            }

            // Runs when the folder is empty or images were embedded, meaning nothing in the folder
            // needs to be linked.
            if (Directory.GetFiles(_htmlFilePath).Count() == 0 || _options.EmbedImages)
            {
                FoldersManager.TryDeleteFilesInDirectory(_htmlFilePath, "*.cs", SearchOption.AllDirectories);
                FoldersManager.TryDeleteDirectory(_htmlFilePath, true);
            }
        }
    }
}
