/*
 * Applies colour effects and rotation to image files on disk through GDI+, and saves images in a
 * format chosen from the file extension. A lazily created single instance holds 5x5 colour
 * matrices built by Matrix, which callers pass to ColorTransform. ColorTransform draws the source
 * bitmap through ImageAttributes carrying the matrix into a new bitmap and writes that bitmap to a
 * second path. Rotate decodes and flips the image, then hands it to SaveBitmapToFile, which picks
 * the encoder from the upper-cased extension.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Collections.Generic;

using CP = ef1Bjw6JxXAGX04dxe.eYgJk0MPml23SOq7Fh;

namespace Telvozo.MyFamilyTree
{
    public class ImageManipulations
    {               
        /// <summary>
        /// Created on first read and reused afterwards; the matrices are built once, in the private
        /// constructor.
        /// </summary>
        public static ImageManipulations Instance
        {
            get { return _instance ?? (_instance = new ImageManipulations()); }
        }
        
        #region Implementation Details

        readonly ColorMatrix _greyScaleMatrix;
        readonly ColorMatrix _sepiaToneMatrix;
        readonly ColorMatrix _blackWhiteMatrix;
        readonly ColorMatrix _inversionMatrix;
        readonly ColorMatrix _redMatrix;
        readonly ColorMatrix _blueMatrix;
        readonly ColorMatrix _greenMatrix;

        static ImageManipulations _instance;

        /// <summary>
        /// Luminance weights for grey, the usual sepia weights, an inversion offset by one and a
        /// high-contrast grey for black and white. Rows are the red, green, blue, alpha and offset
        /// inputs.
        /// </summary>
        ImageManipulations()
        {
            // Each input row spreads one channel equally over the red, green and blue outputs, so
            // the pixel (1, 0, 0) gives .3 on every output, a 30% grey.
            _greyScaleMatrix = Matrix(new[] { .3f, .3f, .3f }, new[] { .59f, .59f, .59f }, new[] { .11f, .11f, .11f }, new[] { 0f, 0f, 0f });
            _sepiaToneMatrix = Matrix(new[] { .393f, .349f, .272f }, new[] { .769f, .686f, .534f }, new[] { .189f, .168f, .131f }, new[] { 0f, 0f, 0f });
            // Each channel becomes 1 minus itself: red 0.2 is multiplied by -1 and offset by 1 to
            // give 0.8.
            _inversionMatrix = Matrix(new[] { -1f, 0f, 0f }, new[] { 0f, -1f, 0f }, new[] { 0f, 0f, -1f }, new[] { 1f, 1f, 1f });
            // Every output is 1.5 times the channel sum minus 1, clamped by GDI+ to 0..1. For
            // example, r=g=b=0.5 gives 1.25 and so white, and r=g=b=0.2 gives -0.1 and so black;
            // only channel sums between 2/3 and 4/3 stay grey.
            _blackWhiteMatrix = Matrix(new[] { 1.5f, 1.5f, 1.5f }, new[] { 1.5f, 1.5f, 1.5f }, new[] { 1.5f, 1.5f, 1.5f }, new[] { -1f, -1f, -1f });
        }

        /// <summary>
        /// Row i of a GDI+ colour matrix holds what input i (red, green, blue, alpha, then a
        /// constant 1) adds to each output, so each array fills one row. The alpha row copies alpha
        /// unchanged, and the last column is the identity column.
        /// </summary>
        static ColorMatrix Matrix(float[] red, float[] green, float[] blue, float[] offset)
        {
            return new ColorMatrix(new[]
            {
                new[] { red[0], red[1], red[2], 0f, 0f },
                new[] { green[0], green[1], green[2], 0f, 0f },
                new[] { blue[0], blue[1], blue[2], 0f, 0f },
                new[] { 0f, 0f, 0f, 1f, 0f },
                new[] { offset[0], offset[1], offset[2], 0f, 1f }
            });
        }

        #endregion

        #region Public Members

        public ColorMatrix GreyScaleMatrix
        {
            get { return _greyScaleMatrix; }
        }

        public ColorMatrix SepiaToneMatrix
        {
            get { return _sepiaToneMatrix; }
        }

        public ColorMatrix BlackWhiteMatrix
        {
            get { return _blackWhiteMatrix; }
        }

        public ColorMatrix InversionMatrix
        {
            get { return _inversionMatrix; }
        }

        public ColorMatrix RedMatrix
        {
            get { return _redMatrix; }
        }

        public ColorMatrix BlueMatrix
        {
            get { return _blueMatrix; }
        }

        public ColorMatrix GreenMatrix
        {
            get { return _greenMatrix; }
        }

        /// <summary>
        /// Renders filePath through the given matrix into a new bitmap of the same size and saves
        /// it to tempFilePath. A PNG copy of the source is written to a temporary file first and is
        /// removed by TryDeleteFile after the source bitmap is disposed.
        /// </summary>
        public static void ColorTransform(String filePath, String tempFilePath, ColorMatrix matrix)
        {
            string tempFile = null;
            Bitmap file = null;
            Bitmap outputImage = null;
            Graphics g = null;
            ImageAttributes attributes = null;

            //second Workaround
            tempFile = FoldersManager.GetTempFileName(string.Empty);
            file = new Bitmap(filePath);
            file.Save(tempFile, ImageFormat.Png);

            // Having the same pixel size as the source lets the full-frame draw below map pixels
            // one to one.
            outputImage = new Bitmap(file.Width, file.Height);

            //create a graphics object from our image
            g = Graphics.FromImage(outputImage);

            // Create image attributes.
            attributes = new ImageAttributes();

            // Set the color matrix.
            attributes.SetColorMatrix(matrix);

            // The matrix in attributes is applied to every pixel as it is drawn; the source and
            // destination rectangles match, so nothing is scaled.
            g.DrawImage(file, new Rectangle(0, 0, file.Width, file.Height), 0, 0, file.Width,
                        file.Height, GraphicsUnit.Pixel, attributes);

            //dispose graphics object
            g.Dispose();

            //save the image to the temp file path
            outputImage.Save(tempFilePath);

            //dispose new and old image
            outputImage.Dispose();
            file.Dispose();

            FoldersManager.TryDeleteFile(tempFile);
        }

        /// <summary>
        /// Rotates bitmap and saves it to temp file.
        /// </summary>
        public static void Rotate(String filePath, String tempFilePath, RotateFlipType rotationType)
        {
            // Opening the stream read-only with FileShare.Read lets the second Bitmap, opened on
            // the same path below, still read the file while the stream is held.
            using (System.IO.Stream bitStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // Decoding from the stream and disposing at once makes an unreadable file throw
                // here, before any output is written.
                new Bitmap(bitStream).Dispose();

                Image source = new Bitmap(filePath);

                source.RotateFlip(rotationType);

                // SaveBitmapToFile disposes the image on its save paths; the Dispose call after it
                // covers the case where the extension matches no key.
                SaveBitmapToFile(source, tempFilePath);

                source.Dispose();
            }
        }

        /// <summary>
        /// Saves bitmap to file using extension to resolve image format.
        /// </summary>
        public static void SaveBitmapToFile(Image image, string filePath)
        {
            var extension = Path.GetExtension(filePath);

            // An empty or missing extension disposes the image without saving anything.
            if (string.IsNullOrEmpty(extension))
            {
                image.Dispose();
                return;
            }

            // Upper-casing makes the lookup case-insensitive against the six keys; an extension
            // not among them returns without saving.
            var upperCase = extension.ToUpperInvariant();
            var extensionIndexes = new Dictionary<string, int>(6) 
            { { CP.eyj01t0av(46402), 0 },
              { CP.eyj01t0av(46414), 1 },
              { CP.eyj01t0av(46426), 2 },
              { CP.eyj01t0av(46440), 3 },
              { CP.eyj01t0av(46452), 4 },
              { CP.eyj01t0av(46464), 5 } };

            int index;
            if (!extensionIndexes.TryGetValue(upperCase, out index))
                return;

            // Indexes 1 and 2 both save as JPEG, and 4 and 5 both save as TIFF, so six extensions
            // map to four formats.
            switch (index)
            {
                case 0:
                    image.Save(filePath, ImageFormat.Png);
                    break;

                case 1:
                case 2:
                    image.Save(filePath, ImageFormat.Jpeg);
                    break;

                case 3:
                    image.Save(filePath, ImageFormat.Gif);
                    break;

                case 4:
                case 5:
                    image.Save(filePath, ImageFormat.Tiff);
                    break;
            }

            image.Dispose();
        }

        /// <summary>
        /// Return image codec info by mime type
        /// </summary>
        public static ImageCodecInfo GetEncoderInfo(String mimeType)
        {
            var encoders = ImageCodecInfo.GetImageEncoders();
            // The comparison is exact and case-sensitive, so a MIME type with different casing
            // finds nothing; null is returned when no installed encoder matches.
            return encoders.FirstOrDefault(encoder => encoder.MimeType == mimeType);
        }

        #endregion
    }
}
