/*
 * Takes image files dropped on the avatar and adds them as photos of the current person. The drop
 * handler collects the file paths, and AddPhotos filters them with Photo.IsValidImageFile. Each
 * valid photo is tagged with the person's Id, saved and attached. Nothing changes when the person
 * is read-only.
 */
namespace Telvozo.MyFamilyTree
{
    public sealed partial class DetailsSummary
    {
        public DetailsSummary() : base()
        {
            InitializeComponent();
        }

        private void AvatarPhoto_Drop(object sender, System.Windows.DragEventArgs e)
        {
            System.Collections.Generic.List<string> fileNames = new System.Collections.Generic.List<string>();
            // Drops that carry no file list leave the list empty, so AddPhotos adds nothing. It
            // still raises its notifications if the person is editable.
            if (e.Data.GetData(System.Windows.DataFormats.FileDrop, true) is string[] filePaths)
            {
                fileNames.AddRange(filePaths);
            }

            AddPhotos(fileNames);
            e.Handled = true;
        }

        /// <summary>
        /// Adds the given image files as photos of the current person.
        /// </summary>
        private static void AddPhotos(System.Collections.Generic.List<string> fileNames)
        {
            Person person = Data.Instance.People.Current;

            if (!person.IsReadOnly)
            {
                foreach (string file in fileNames)
                {
                    if (Photo.IsValidImageFile(file))
                    {
                        Photo photoAdded = new Photo(file);
                        // A photo only becomes the avatar when the person had no photos and
                        // exactly one file was dropped. Dropping 3 files onto a person with none
                        // sets no avatar.
                        if (person.Photos.Count == 0 && fileNames.Count == 1)
                        {
                            photoAdded.IsAvatar = true;
                        }

                        // The tag is added before SaveProperties is called.
                        photoAdded.Tags.Add(person.Id);
                        photoAdded.SaveProperties();
                        person.Photos.Add(photoAdded);
                        // PrimaryImage is cleared for each added photo, but the change
                        // notification is raised once, after the loop, even when no file was
                        // valid.
                        person.PrimaryImage = string.Empty;
                    }
                }

                person.OnPropertyChanged("PrimaryImage");
                Data.Instance.People.OnContentChanged();
            }
        }
    }
}
