/*
 * Picks a photo template from a flag set on the selector rather than from the bound item: the
 * family template when IsFamily is true, otherwise the person template.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telvozo.MyFamilyTree
{
    public class PhotoTemplateSelector : DataTemplateSelector
    {
        private DataTemplate personPhotosDataTemplate;
        private DataTemplate familyPhotosDataTemplate;
        /// <summary>
        /// Defaults to false, so the person template is chosen until IsFamily is set.
        /// </summary>
        private bool isFamily;
        public DataTemplate PersonPhotosDataTemplate
        {
            get { return personPhotosDataTemplate; }
            set { personPhotosDataTemplate = value; }
        }

        public DataTemplate FamilyPhotosDataTemplate
        {
            get { return familyPhotosDataTemplate; }
            set { familyPhotosDataTemplate = value; }
        }

        public bool IsFamily
        {
            get { return isFamily; }
            set { isFamily = value; }
        }

        /// <summary>
        /// The item and container are ignored, so every item shown through one selector instance
        /// gets the same template, or null if that template property was never set.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (IsFamily == true)
            {
                return FamilyPhotosDataTemplate;
            }
            else
            {
                return PersonPhotosDataTemplate;
            }
        }
    }
}
