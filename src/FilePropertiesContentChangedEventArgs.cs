/*
 * Event data that carries the FileProperties passed to its constructor; NewFamily is set only
 * there and cannot be changed afterwards.
 */
namespace Telvozo.MyFamilyTree
{
    public class FilePropertiesContentChangedEventArgs : System.EventArgs
    {

        #region Properties

        public FileProperties NewFamily { get; private set; }
        #endregion

        #region Methods


        public FilePropertiesContentChangedEventArgs(FileProperties newFamily)
        {
            this.NewFamily = newFamily;
        }

        #endregion
    }
}
