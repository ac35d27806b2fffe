/*
 * Resolves a source id to the title of its repository through two lookups in the shared data. The
 * first finds the source by id, and the second finds the repository by the key stored on that
 * source. A missing id, a missing record or an empty title all yield an empty string, so the
 * result is never null.
 */
using System;
using System.Globalization;

namespace Telvozo.MyFamilyTree
{
    /*********************************************************************************/

    public class SourceIdToRepositoryIdConverter : ConverterMarkupExtension<SourceIdToRepositoryIdConverter>
    {
        /*********************************************************/
        #region Convert

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string SourceId = (string)value;

            Source source;

            if (!String.IsNullOrEmpty(SourceId))
            {
                source = Data.Instance.Sources.Find(SourceId);
            }
            else
            {
                source = null;
            }

            if (source != null)
            {
                Repository repository;

                // The source's Repository field is the key for the lookup. What is returned is the
                // repository's Title, not this key.
                if (!String.IsNullOrEmpty(source.Repository))
                {
                    repository = Data.Instance.Repositories.Find(source.Repository);
                }
                else
                {
                    repository = null;
                }

                if (repository != null)
                {
                    if (!String.IsNullOrEmpty(repository.Title))
                    {
                        return repository.Title;
                    }
                    else
                    {
                        return String.Empty;
                    }
                }
            }

            // Reached when either the source or its repository was not found.
            return String.Empty;
        }

        #endregion
        /*********************************************************/
    }
}
