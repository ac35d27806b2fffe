/*
 * Fact subtype whose constructor sets its type to attribute and whose details count as read-only
 * only for the job title and nickname tags.
 */
using System;
using System.Xml.Serialization;

namespace Telvozo.MyFamilyTree
{
    [Serializable()]
    public sealed class AttributeFact : Fact
    {
        public AttributeFact()
        {
            FactType = FactType.Attribute;
        }

        public bool IsDetailsReadOnly
        {
            get
            {
                return Tag == FactData.TagCharacterJobTitle || Tag == FactData.TagCharacterNickname;
            }
        }
    }
}
