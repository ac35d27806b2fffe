/*
 * Decides visibility for an element tagged by the parameter string, using the application's
 * current view rather than the bound value.
 */
using System;
using System.Windows;

namespace Telvozo.MyFamilyTree
{
    /*********************************************************************************/

    public class ThumbButtonApplicationVisibilityViewConverter : ConverterMarkupExtension<ThumbButtonApplicationVisibilityViewConverter>
    {
        /*********************************************************/
        #region Convert

        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string material = parameter as string;

            // Only the "MaterialPlaceholder" parameter can become visible, and only while the
            // current view is FamilyAudioVideoView or PersonAudioAndVideoView. Any other
            // parameter, including null, is collapsed.
            if (material == "MaterialPlaceholder")
            {
                if (ApplicationViewManager.Instance.CurrentView == ApplicationViewManager.ApplicationView.FamilyAudioVideoView)
                {
                    return Visibility.Visible;
                }

                if (ApplicationViewManager.Instance.CurrentView == ApplicationViewManager.ApplicationView.PersonAudioAndVideoView)
                {
                    return Visibility.Visible;
                }
            }

            return Visibility.Collapsed;
        }

        #endregion
        /*********************************************************/
    }
}
