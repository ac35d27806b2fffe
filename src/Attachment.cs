using System;
using System.IO;
using System.Drawing;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Drawing.Imaging;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// Class that represents an attachment.
    /// </summary>
    [Serializable]
    public sealed class Attachment : PackagedFile, IEquatable<Attachment>
    {
        #region fields

        public const string AttachmentsFolderName = "Attachments";

        #endregion fields

        #region constructors

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Attachment()
        {
            // default constructor required for Serialization
        }

        /// <summary>
        /// Copies the file into the family's Attachments folder.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Attachment(string fileName)
        {
            Copy(fileName, AttachmentsFolderName);
        }

        /// <summary>
        /// True when the attachment's file is present in the data folder.
        /// </summary>
        [XmlIgnore]
        public bool IsAvailable
        {
            get { return File.Exists(FullyQualifiedPath); }
        }

        #endregion constructors

        #region methods

        /// <summary>
        /// Links attachment with a person.
        /// </summary>
        /// <param name="person">Person to whom the attachment will be linked.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Link(Person person)
        {
            if (string.IsNullOrEmpty(RelativePath))
            {
                return;
            }

            // A duplicate link, a missing person or a read-only person leaves both the tags and
            // the person's list unchanged.
            if (person == null || person.Attachments.Contains(this) || person.IsReadOnly)
            {
                return;
            }

            // Tags are loaded before the new id is added, so earlier tags are kept and the save
            // below does not drop them.
            LoadProperties(); // load previously saved tag if any

            Tags.Add(person.Id);

            person.Attachments.Add(this);

            SaveProperties(); // save the tags, if any

            person.OnPropertyChanged("Attachments");
            person.OnPropertyChanged("HasAttachments");

            OnPropertyChanged("IsTagged");
        }

        /// <summary>
        /// Removes the link between the attachment and a person.
        /// </summary>
        /// <param name="person">Person from whom the attachment will be unlinked.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UnLinkAttachment(Person person)
        {
            if (string.IsNullOrEmpty(RelativePath))
            {
                return;
            }

            if (person == null || !person.Attachments.Contains(this) || person.IsReadOnly)
            {
                return;
            }

            // The tag is removed and saved before the person's list changes, so the stored tags no
            // longer name this person.
            LoadProperties(); // load previously saved tag if any

            Tags.Remove(person.Id);

            SaveProperties(); // save the tags, if any

            person.Attachments.Remove(this);

            person.OnPropertyChanged("Attachments");
            person.OnPropertyChanged("HasAttachments");

            OnPropertyChanged("IsTagged");
        }

        #endregion methods

        #region methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SaveCompressedImage(Image image)
        {
            // Compression runs only when the file on disk is larger than the threshold in
            // kilobytes; for example, a threshold of 500 means files over 512000 bytes, and
            // smaller files are left untouched.
            if (new FileInfo(this.FullyQualifiedPath).Length > MyFamilyTree.Properties.Settings.Default.PhotoCompressionThreshold * 1024)
            {
                EncoderParameters parameters = new EncoderParameters(1);

                // The quality value comes straight from settings and is cast to long because the
                // JPEG encoder expects a long quality parameter.
                parameters.Param[0] = new EncoderParameter(Encoder.Quality, (long)MyFamilyTree.Properties.Settings.Default.PhotoCompressionLevel);

                ImageCodecInfo encoderInfo = ImageManipulations.GetEncoderInfo("image/jpeg");

                string onlyname = "image" + FileName;

                // RelativePath is changed before the save, so FullyQualifiedPath below points at
                // the new "image"-prefixed name under Photos, and the source file is not
                // overwritten.
                this.RelativePath = Path.Combine("Photos", onlyname);

                // The image is disposed only when it was saved; on the path below the threshold
                // the caller still owns it.
                image.Save(FullyQualifiedPath, encoderInfo, parameters);
                image.Dispose();
            }
        }

        #endregion methods

        #region IEquatable<Attachment> Members

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Equals(Attachment other)
        {
            // Two attachments are equal when their full paths match. The same path drives
            // GetHashCode, so both must stay in step for Contains and Remove.
            return (this.FullyQualifiedPath == other.FullyQualifiedPath);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHashCode()
        {
            int hashCode = FullyQualifiedPath.GetHashCode();
            return hashCode;
        }

        #endregion
    }


    /// <summary>
    /// Represents a collection of <see cref="Attachment">Attachments</see>.
    /// </summary>
    [Serializable]
    public sealed partial class AttachmentCollection : ObservableCollection<Attachment>
    {
        #region constructors

        [MethodImpl(MethodImplOptions.NoInlining)]
        public AttachmentCollection()
        {
            IsCollectionChanged = true;
            CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(AttachmentCollection_CollectionChanged);
        }

        #endregion constructors
    }
}
