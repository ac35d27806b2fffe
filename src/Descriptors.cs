/*
 * Supplies the fixed choice lists for a family tree (attributes, individual events, family events,
 * two LDS lists, source events and genders), each as pairs of a stored string and its localized
 * display text. The constructor fills seven string collections once, in a set order, and then
 * calls the LoadAdditionalDescriptors hook so another part of the class can act on the filled
 * collections. Every public property passes its collection through GetValues, which builds a new
 * list of EnumPair values on each read. Callers therefore never hold the stored collections
 * themselves.
 */
namespace Telvozo.MyFamilyTree
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Telvozo.MyFamilyTreeLocalization;

    [Serializable]
    public sealed partial class Descriptors
    {
        /// <summary>
        /// Readonly, so each of these seven collections is assigned only in the constructor. They
        /// hold the raw descriptor strings, not the localized text.
        /// </summary>
        private readonly Collection<string> _attributeDescriptors;
        private readonly Collection<string> _familyEventDescriptors;
        private readonly Collection<string> _eventDescriptors;
        private readonly Collection<string> _ldsEventDescriptors;
        private readonly Collection<string> _ldsFamilyEventDescriptors;
        private readonly Collection<string> _sourceEventDescriptors;
        private readonly Collection<string> _genderDescriptors;

        /// <summary>
        /// Each get builds a fresh list, so editing the returned list or its items leaves this
        /// instance unchanged.
        /// </summary>
        public IList<EnumPair> AttributeDescriptors
        {
            get
            {
                return GetValues(_attributeDescriptors);
            }
        }

        public IList<EnumPair> LDSEventDescriptors
        {
            get
            {
                return GetValues(_ldsEventDescriptors);
            }
        }

        /// <summary>
        /// Holds only Sealing, so this property yields a one-item list.
        /// </summary>
        public IList<EnumPair> LDSFamilyEventDescriptors
        {
            get
            {
                return GetValues(_ldsFamilyEventDescriptors);
            }
        }

        public IList<EnumPair> FamilyEventDescriptors
        {
            get
            {
                return GetValues(_familyEventDescriptors);
            }
        }

        public IList<EnumPair> EventDescriptors
        {
            get
            {
                return GetValues(_eventDescriptors);
            }
        }

        /// <summary>
        /// The broadest list. It holds every individual and family event descriptor, plus Endowment
        /// and Sealing from the LDS list, and adds entries found in no other list, such as
        /// BatMitzvah, CommonLawMarriage, DNAMarker, Ordinance and Unknown.
        /// </summary>
        public IList<EnumPair> SourceEventDescriptors
        {
            get
            {
                return GetValues(_sourceEventDescriptors);
            }
        }

        /// <summary>
        /// Yields two pairs, Male at index 0 and Female at index 1, in the order the constructor
        /// lists them.
        /// </summary>
        public IList<EnumPair> Gender
        {
            get
            {
                return GetValues(_genderDescriptors);
            }
        }

        /// <summary>
        /// Projects each string in input order into a new EnumPair, and the lookup runs again on
        /// every property read with nothing cached. For the gender collection it returns two pairs.
        /// Pair 0 has Description set to the FamilyTreeResources.Male value and
        /// LocalizedDescription set to whatever the lookup returns for that same string.
        /// </summary>
        private static IList<EnumPair> GetValues(IEnumerable<string> descriptors)
        {
            return descriptors.Select(descriptor =>
            {
                // Starting from default leaves both fields null until the next two lines assign
                // them. The struct value is then copied into the resulting list.
                var result = default(EnumPair);
                result.Description = descriptor;
                // The descriptor text itself serves as the resource name. A descriptor gets
                // localized text only if LocalizationManager's resources hold an entry named by
                // exactly that string.
                result.LocalizedDescription = LocalizationManager.ResourceManager.GetString(descriptor);
                return result;
            }).ToList();
        }

        /// <summary>
        /// The order of each array below is the order callers see in the matching property.
        /// </summary>
        public Descriptors()
        {
            _attributeDescriptors = new Collection<string>(new[]
            {
                FamilyTreeResources.AncestralFileNumber, 
                FamilyTreeResources.Caste,
                FamilyTreeResources.Description,
                FamilyTreeResources.Number,
                FamilyTreeResources.PermanentRecordFileNumber,
                FamilyTreeResources.PositionInSiblingOrder,
                FamilyTreeResources.PostNominalLetters,
                FamilyTreeResources.PreNominalLetters,
                FamilyTreeResources.Religion,
                FamilyTreeResources.Title,
                FamilyTreeResources.ValueInformation,
            });

            _eventDescriptors = new Collection<string>(new[]
            {
                FamilyTreeResources.Adoption,
                FamilyTreeResources.Baptism, 
                FamilyTreeResources.BarMitzvah,
                FamilyTreeResources.BasMitzvah, 
                FamilyTreeResources.Birth,
                FamilyTreeResources.Blessing, 
                FamilyTreeResources.Burial, 
                FamilyTreeResources.Census, 
                FamilyTreeResources.Christening,
                FamilyTreeResources.Circumcision, 
                FamilyTreeResources.Confirmation, 
                FamilyTreeResources.Cremation,
                FamilyTreeResources.Death, 
                FamilyTreeResources.Education, 
                FamilyTreeResources.Emigration, 
                FamilyTreeResources.FirstCommunion,
                FamilyTreeResources.Graduation, 
                FamilyTreeResources.Immigration,
                FamilyTreeResources.Naturalization, 
                FamilyTreeResources.Occupation,
                FamilyTreeResources.ReligiousProfession,
                FamilyTreeResources.Residence, 
                FamilyTreeResources.Retirement, 
                FamilyTreeResources.Will
            });

            _familyEventDescriptors = new Collection<string>(new[]
            {
                FamilyTreeResources.Annulment,
                FamilyTreeResources.Divorce,
                FamilyTreeResources.DivorceFiled,
                FamilyTreeResources.Engagement,
                FamilyTreeResources.Marriage,
                FamilyTreeResources.MarriageBann,
                FamilyTreeResources.MarriageContract,
                FamilyTreeResources.MarriageLicence,
                FamilyTreeResources.MarriageSettlement,
                FamilyTreeResources.Separation
            });

            // Blessing and Christening also appear in the individual event list, and Sealing also
            // appears in the LDS family and source lists. A descriptor string alone therefore does
            // not tell which list it came from.
            _ldsEventDescriptors = new Collection<string>(new[]
            {
                FamilyTreeResources.Blessing,
                FamilyTreeResources.Christening, 
                FamilyTreeResources.Endowment,
                FamilyTreeResources.InitiatoryProcess, 
                FamilyTreeResources.Sealing
            });

            _ldsFamilyEventDescriptors = new Collection<string>(new[]
            {
                FamilyTreeResources.Sealing
            });

            _sourceEventDescriptors = new Collection<string>(new[]
            {
                FamilyTreeResources.Adoption,
                FamilyTreeResources.Annulment,
                FamilyTreeResources.Baptism,
                FamilyTreeResources.BarMitzvah,
                FamilyTreeResources.BasMitzvah,
                FamilyTreeResources.BatMitzvah,
                FamilyTreeResources.Birth,
                FamilyTreeResources.Blessing,
                FamilyTreeResources.Burial,
                FamilyTreeResources.Census,
                FamilyTreeResources.Christening,
                FamilyTreeResources.Circumcision,
                FamilyTreeResources.Confirmation,
                FamilyTreeResources.Cremation,
                FamilyTreeResources.CommonLawMarriage,
                FamilyTreeResources.Death,
                FamilyTreeResources.Divorce,
                FamilyTreeResources.DivorceFiled,
                FamilyTreeResources.DNAMarker,
                FamilyTreeResources.Education,
                FamilyTreeResources.Emigration,
                FamilyTreeResources.Endowment,
                FamilyTreeResources.Engagement,
                FamilyTreeResources.FirstCommunion,
                FamilyTreeResources.Graduation,
                FamilyTreeResources.Immigration,
                FamilyTreeResources.Marriage,
                FamilyTreeResources.MarriageBann,
                FamilyTreeResources.MarriageContract,
                FamilyTreeResources.MarriageLicence,
                FamilyTreeResources.MarriageSettlement,
                FamilyTreeResources.Naturalization,
                FamilyTreeResources.Occupation,
                FamilyTreeResources.Ordinance,
                FamilyTreeResources.ReligiousProfession,
                FamilyTreeResources.Residence,
                FamilyTreeResources.Retirement,
                FamilyTreeResources.Sealing,
                FamilyTreeResources.Separation,
                FamilyTreeResources.Will,
                FamilyTreeResources.Unknown
            });

            _genderDescriptors = new Collection<string>(new[]
            {
                FamilyTreeResources.Male,
                FamilyTreeResources.Female
            });

            // Called last, after all seven fields are assigned, so an implementation of the hook
            // sees populated collections. Moving the call earlier would expose fields that are
            // still null.
            LoadAdditionalDescriptors(this);
        }
    }

    public sealed partial class Descriptors
    {
        /// <summary>
        /// Hook through which another part of the class may add descriptors; with no part
        /// implementing it, the call is left out.
        /// </summary>
        partial void LoadAdditionalDescriptors(Descriptors descriptors);
    }

    /// <summary>
    /// A value type pairing a stored descriptor string with its display text. Both fields stay null
    /// until set, as GetValues does for each item it builds.
    /// </summary>
    public struct EnumPair
    {
        private string _description;
        private string _localizedDescription;

        public string Description
        {
            get
            {
                return _description;
            }

            set
            {
                _description = value;
            }
        }

        public string LocalizedDescription
        {
            get
            {
                return _localizedDescription;
            }

            set
            {
                _localizedDescription = value;
            }
        }
    }
}
