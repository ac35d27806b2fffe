/*
 * Supplies the small static predicates, selectors and projections behind a set of family-tree
 * discrepancy checks, one region per check. Each region covers a lifespan that is too long,
 * parents born after or dead before a child's birth, parent and marriage ages, repeated first-name
 * soundex codes among children, parent and spouse counts, and facts dated before birth or after
 * death. The methods come in a few shapes: Person to bool, Person to a sequence, two values to a
 * combined value, a combined value to bool, and a combined value back to Person. Every date test
 * needs both StartDate values and returns false when either is missing. Thresholds come from
 * Properties.Settings.Default on every call, and each method is marked NoInlining so it keeps its
 * own call frame.
 */
using System;
using System.Windows;
using System.Linq;
using Forms = System.Windows.Forms;

namespace Telvozo.MyFamilyTree
{
    public static partial class WebReport
    {
        #region Implementation

        #region LivesTooLong
        /// <summary>
        /// Builds one TimelineCount from item.lae. Person comes from its p member and Description
        /// from the LocalizedTag of its f member. The Citation side of the argument is never read,
        /// so it cannot change the result.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private TimelineCount flh(
            em<el<Person, Fact>, Citation> item)
        {
            return new TimelineCount()
            {
                Person = item.lae.p,
                Description = item.lae.f.LocalizedTag
            };
        }
        #endregion LivesTooLong

        #region ChildIsDeadLookup
        /// <summary>
        /// True for anyone not marked living. fli, flu, fnz and foj run the same test under their
        /// own regions.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private bool fli(Person p)
        {
            return !p.IsLiving;
        }

        /// <summary>
        /// Tests only the birth date's CanUseInStatistics flag. Whether StartDate has a value is
        /// checked separately, inside fll.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private bool flj(Person p)
        {
            return p.Birth.FactDate.CanUseInStatistics;
        }

        /// <summary>
        /// The death-side counterpart of flj. It looks at the statistics flag only.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private bool flk(Person p)
        {
            return p.Death.FactDate.CanUseInStatistics;
        }

        /// <summary>
        /// Returns false when either start date is null, so a person missing a birth or death start
        /// never flags here. Otherwise it returns whatever IsLater gives for birth then death. The
        /// argument order matters, because swapping them changes the comparison.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private bool fll(Person p)
        {
            DateTime? birthDate = p.Birth.FactDate.StartDate;
            DateTime? deathDate = p.Death.FactDate.StartDate;
            if (!(birthDate.HasValue && deathDate.HasValue))
                return false;
            return IsLater(birthDate.Value, deathDate.Value);
        }

        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private bool flm(Person p)
        {
            // Age is read into a nullable first, so a missing age gives false before any
            // comparison. The test is strict: with MaxLivingAge set to 110, an age of 111 flags
            // and 110 does not.
            int? age = p.Age;
            if (!age.HasValue)
                return false;
            return p.Age.Value > Properties.Settings.Default.MaxLivingAge;
        }
        #endregion ChildIsDeadLookup

        #region ChildBeforeParentLookup
        /// <summary>
        /// Filters the p side of the parent-before-child check on its birth date flag. flq does the
        /// same for the c side.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private bool fln(Person p)
        {
            return p.Birth.FactDate.CanUseInStatistics;
        }

        /// <summary>
        /// Returns NaturalChildren as it stands, so a person with several natural children yields
        /// one element per child, ready for flp.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private System.Collections.Generic.IEnumerable<Person> flo(Person p)
        {
            return p.NaturalChildren;
        }

        /// <summary>
        /// Puts the person first and the child second into a new en. flq, flr and fls then read its
        /// p and c members.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private en<Person, Person> flp(Person p, Person c)
        {
            return new en<Person, Person>(p, c);
        }

        /// <summary>
        /// Applies the birth-flag test to the c member, mirroring fln on the p side.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private bool flq(en<Person, Person> pair)
        {
            return pair.c.Birth.FactDate.CanUseInStatistics;
        }

        /// <summary>
        /// Flags when p's birth start is strictly after c's. For example, p born 1900-05-01 and c
        /// born 1899-12-31 gives true, while equal dates give false. A null on either side gives
        /// false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private bool flr(en<Person, Person> pair)
        {
            DateTime? p = pair.p.Birth.FactDate.StartDate;
            DateTime? c = pair.c.Birth.FactDate.StartDate;
            if (!(p.HasValue && c.HasValue))
                return false;
            return p.Value > c.Value;
        }

        /// <summary>
        /// Projects a flagged value back to its p member.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private Person fls(en<Person, Person> pair)
        {
            return pair.p;
        }

        /// <summary>
        /// Keeps only people whose Biology.Gender is Female.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private bool flt(Person p)
        {
            return p.Biology.Gender == Gender.Female;
        }

        /// <summary>
        /// Same not-living test as fli, kept for the death-based branch of this region.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private bool flu(Person p)
        {
            return !p.IsLiving;
        }

        /// <summary>
        /// Requires a usable death date flag before flz compares the death start.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private bool flv(Person p)
        {
            return p.Death.FactDate.CanUseInStatistics;
        }

        /// <summary>
        /// Fans out to NaturalChildren, as flo does, for the death-based chain.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private System.Collections.Generic.IEnumerable<Person> flw(Person p)
        {
            return p.NaturalChildren;
        }

        /// <summary>
        /// Person first, child second, the same layout flp uses.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private en<Person, Person> flx(Person p, Person c)
        {
            return new en<Person, Person>(p, c);
        }

        /// <summary>
        /// The c member's birth date flag must pass before flz reads its start date.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private bool fly(en<Person, Person> pair)
        {
            return pair.c.Birth.FactDate.CanUseInStatistics;
        }

        /// <summary>
        /// Flags when p's death start is strictly before c's birth start. For example, death on
        /// 1850-03-01 and birth on 1850-03-02 gives true, and the same day gives false. No margin
        /// is added, so a birth one day after that death still counts.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private bool flz(en<Person, Person> pair)
        {
            DateTime? p = pair.p.Death.FactDate.StartDate;
            DateTime? c = pair.c.Birth.FactDate.StartDate;
            if (!(p.HasValue && c.HasValue))
                return false;
            return p.Value < c.Value;
        }

        /// <summary>
        /// Projects back to the p member, as fls does.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private Person fma(en<Person, Person> pair)
        {
            return pair.p;
        }
        #endregion ChildBeforeParentLookup

        #region ChildAfterParentsLookup
        /// <summary>
        /// This region starts from the child: only children with a usable birth date flag go on to
        /// fmc.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private bool fmb(Person c)
        {
            return c.Birth.FactDate.CanUseInStatistics;
        }

        /// <summary>
        /// Fans the child out to each natural parent. An empty NaturalParents yields nothing to
        /// pair.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private System.Collections.Generic.IEnumerable<Person> fmc(Person c)
        {
            return c.NaturalParents;
        }

        /// <summary>
        /// The child goes first here and the parent second, the reverse of the en regions, so this
        /// eo carries the child as c and the parent as p.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private eo<Person, Person> fmd(Person c, Person p)
        {
            return new eo<Person, Person>(c, p);
        }

        /// <summary>
        /// Restricts the check to parents, read from p, whose gender is Female.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private bool fme(eo<Person, Person> pair)
        {
            return pair.p.Biology.Gender == Gender.Female;
        }

        /// <summary>
        /// The parent's birth flag must pass before fmg compares start dates.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private bool fmf(eo<Person, Person> pair)
        {
            return pair.p.Birth.FactDate.CanUseInStatistics;
        }

        /// <summary>
        /// Same strict comparison as flr, made on the eo layout: the parent's birth start is after
        /// the child's. Nulls give false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private bool fmg(eo<Person, Person> pair)
        {
            DateTime? p = pair.p.Birth.FactDate.StartDate;
            DateTime? c = pair.c.Birth.FactDate.StartDate;
            if (!(p.HasValue && c.HasValue))
                return false;
            return p.Value > c.Value;
        }

        /// <summary>
        /// Unlike fls and fma, this returns the c member, so a flagged pair projects to its child.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private Person fmh(eo<Person, Person> pair)
        {
            return pair.c;
        }

        /// <summary>
        /// Starts the death-based chain of this region from children with a usable birth flag.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private bool fmi(Person c)
        {
            return c.Birth.FactDate.CanUseInStatistics;
        }

        /// <summary>
        /// Fans out to NaturalParents, as fmc does.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private System.Collections.Generic.IEnumerable<Person> fmj(Person c)
        {
            return c.NaturalParents;
        }

        /// <summary>
        /// Child first, parent second, as in fmd.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private eo<Person, Person> fmk(Person c, Person p)
        {
            return new eo<Person, Person>(c, p);
        }

        /// <summary>
        /// Keeps female parents only.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private bool fml(eo<Person, Person> pair)
        {
            return pair.p.Biology.Gender == Gender.Female;
        }

        /// <summary>
        /// Keeps only parents, read from p, who are not marked living.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private bool fmm(eo<Person, Person> pair)
        {
            return !pair.p.IsLiving;
        }

        /// <summary>
        /// The parent's death flag must pass before fmo reads the death start.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private bool fmn(eo<Person, Person> pair)
        {
            return pair.p.Death.FactDate.CanUseInStatistics;
        }

        /// <summary>
        /// The parent's death start is strictly before the child's birth start. For example, death
        /// on 1900-01-10 and birth on 1900-01-11 flags. A missing date on either side gives false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private bool fmo(eo<Person, Person> pair)
        {
            DateTime? p = pair.p.Death.FactDate.StartDate;
            DateTime? c = pair.c.Birth.FactDate.StartDate;
            if (!(p.HasValue && c.HasValue))
                return false;
            return p.Value < c.Value;
        }

        /// <summary>
        /// Projects to the c member, as fmh does.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
            System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private Person fmp(eo<Person, Person> pair)
        {
            return pair.c;
        }
        #endregion ChildAfterParentsLookup

        #region YoungParentLookup
        /// <summary>
        /// Limits the young-parent check to females.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private bool fmq(Person p)
        {
            return p.Biology.Gender == Gender.Female;
        }

        /// <summary>
        /// Keeps people with a known AgeAtFirstChild, so fms compares real ages.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private bool fmr(Person p)
        {
            return p.AgeAtFirstChild.HasValue;
        }

        /// <summary>
        /// Lifted comparisons on int? give false for null, so a missing age never flags. An age of
        /// 0 is kept and a negative age is not. The upper bound is inclusive: with
        /// Reports_MinParentAge at 14, an age of 14 flags and 15 does not.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private bool fms(Person p)
        {
            int? age = p.AgeAtFirstChild;
            return age >= 0 && p.AgeAtFirstChild <= Properties.Settings.Default.Reports_MinParentAge;
        }
        #endregion YoungParentLookup

        #region OldParentLookup
        /// <summary>
        /// Limits the old-parent check to females.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private bool fmt(Person p)
        {
            return p.Biology.Gender == Gender.Female;
        }

        /// <summary>
        /// Keeps people with a known AgeAtFirstChild.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private bool fmu(Person p)
        {
            return p.AgeAtFirstChild.HasValue;
        }

        /// <summary>
        /// The bound is inclusive: with Reports_MaxParentAge at 50, an age of 50 flags. A null age
        /// compares false even without fmu.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private bool fmv(Person p)
        {
            return p.AgeAtFirstChild >= Properties.Settings.Default.Reports_MaxParentAge;
        }
        #endregion OldParentLookup

        #region TooManyChildrenLookup
        /// <summary>
        /// Fans a person out to NaturalChildren for the repeated-name check.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private System.Collections.Generic.IEnumerable<Person> fmw(Person p)
        {
            return p.NaturalChildren;
        }

        /// <summary>
        /// Person first, child second, read back through the c and p members by fmy and fmz.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private en<Person, Person> fmx(Person p, Person c)
        {
            return new en<Person, Person>(p, c);
        }

        /// <summary>
        /// Keys on the c member's FirstNameSoundexCode, so children whose first names share a code
        /// share a key.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private string fmy(en<Person, Person> pair)
        {
            return pair.c.PrimaryName.FirstNameSoundexCode;
        }

        /// <summary>
        /// Projects back to the p member.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private Person fmz(en<Person, Person> pair)
        {
            return pair.p;
        }

        /// <summary>
        /// A group passes only with two or more members. Enumerable.Count enumerates the group
        /// unless it exposes a count directly.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private bool fna(System.Linq.IGrouping<string, Person> g)
        {
            return System.Linq.Enumerable.Count<Person>(g) > 1;
        }

        /// <summary>
        /// Needs more than one natural child, counted by GetPersonCount. One child alone cannot
        /// repeat a name code.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private bool fnb(Person p)
        {
            return GetPersonCount(p.NaturalChildren) > 1;
        }

        /// <summary>
        /// The same soundex key as fmy, taken from a bare child rather than from an en.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private string fnc(Person c)
        {
            return c.PrimaryName.FirstNameSoundexCode;
        }

        /// <summary>
        /// Same two-or-more rule as fna.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private bool fnd(System.Linq.IGrouping<string, Person> g)
        {
            return System.Linq.Enumerable.Count<Person>(g) > 1;
        }
        #endregion TooManyChildrenLookup

        #region LackingParentsLookup
        /// <summary>
        /// True only when GetPersonCount reports zero natural parents.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private bool fne(Person p)
        {
            return GetPersonCount(p.NaturalParents) == 0;
        }

        /// <summary>
        /// True only when exactly one natural parent is counted. Two parents, or none, give false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private bool fnf(Person p)
        {
            return GetPersonCount(p.NaturalParents) == 1;
        }
        #endregion LackingParentsLookup

        #region TooManyParentsLookup
        /// <summary>
        /// Flags three or more natural parents. Exactly two passes as normal.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private bool fng(Person p)
        {
            return GetPersonCount(p.NaturalParents) > 2;
        }
        #endregion TooManyParentsLookup

        #region TooManySpousesLookup
        /// <summary>
        /// Fans a person out to each entry in Spouses.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private System.Collections.Generic.IEnumerable<Person> fnh(Person p)
        {
            return p.Spouses;
        }

        /// <summary>
        /// Person first, spouse second into a new ep, read back as p and s.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private ep<Person, Person> fni(Person p, Person s)
        {
            return new ep<Person, Person>(p, s);
        }

        /// <summary>
        /// Both birth flags must pass. The &amp;&amp; skips the spouse's flag when the person's
        /// fails.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private bool fnj(ep<Person, Person> pair)
        {
            return pair.p.Birth.FactDate.CanUseInStatistics && pair.s.Birth.FactDate.CanUseInStatistics;
        }

        /// <summary>
        /// Adds Reports_SpouseAgeDifference years to the spouse's birth start and flags a person
        /// born strictly after that point. For example, a spouse born 1900-01-01 with a difference
        /// of 20 gives 1920-01-01, so a birth on 1925-06-01 flags and one on 1920-01-01 does not.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private bool fnk(ep<Person, Person> pair)
        {
            DateTime? p = pair.p.Birth.FactDate.StartDate;
            DateTime? s = pair.s.Birth.FactDate.StartDate;
            DateTime s1 = s.Value;
            DateTime minBirthDate = s1.AddYears(Properties.Settings.Default.Reports_SpouseAgeDifference);
            if (!(p != null))
                return false;
            return p.Value > minBirthDate;
        }

        /// <summary>
        /// Projects back to the p member.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private Person fnl(ep<Person, Person> pair)
        {
            return pair.p;
        }
        #endregion TooManySpousesLookup

        #region YoungSpouseLookup
        /// <summary>
        /// Keeps people with a known AgeAtFirstMarriage.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private bool fnm(Person p)
        {
            return p.AgeAtFirstMarriage.HasValue;
        }

        /// <summary>
        /// Inclusive: with Reports_MinMarriageAge at 16, an age of 16 flags. A null age gives
        /// false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private bool fnn(Person p)
        {
            return p.AgeAtFirstMarriage <= Properties.Settings.Default.Reports_MinMarriageAge;
        }

        /// <summary>
        /// Keeps people with a known AgeAtLastMarriage.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private bool fno(Person p)
        {
            return p.AgeAtLastMarriage.HasValue;
        }

        /// <summary>
        /// Inclusive: the last marriage at or above Reports_MaxMarriageAge flags. A null age gives
        /// false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private bool fnp(Person p)
        {
            return p.AgeAtLastMarriage >= Properties.Settings.Default.Reports_MaxMarriageAge;
        }
        #endregion YoungSpouseLookup

        #region BeforeBirthDeathLookup

        /// <summary>
        /// Only people whose birth flag passes have their facts checked against birth.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private bool fnq(Person p)
        {
            return p.Birth.FactDate.CanUseInStatistics;
        }

        /// <summary>
        /// Fans out to every entry in AllFacts.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private System.Collections.Generic.IEnumerable<Fact> fnr(Person p)
        {
            return p.AllFacts;
        }

        /// <summary>
        /// Person first, fact second into a new eq, read back as p and fact.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private eq<Person, Fact> fns(Person p, Fact fact)
        {
            return new eq<Person, Fact>(p, fact);
        }

        /// <summary>
        /// Drops primary facts and keeps the rest.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private bool fnt(eq<Person, Fact> pair)
        {
            return !pair.fact.IsPrimary;
        }

        /// <summary>
        /// The fact's own date flag must pass before fnv reads its start.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private bool fnu(eq<Person, Fact> pair)
        {
            return pair.fact.FactDate.CanUseInStatistics;
        }

        /// <summary>
        /// Flags a fact whose start is strictly before the birth start. For example, a fact on
        /// 1899-12-01 with birth on 1900-01-01 flags, and the same day does not.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private bool fnv(eq<Person, Fact> pair)
        {
            DateTime? p = pair.fact.FactDate.StartDate;
            DateTime? b = pair.p.Birth.FactDate.StartDate;
            if (!(p.HasValue && b.HasValue))
                return false;
            return p.Value < b.Value;
        }

        /// <summary>
        /// Projects back to the p member.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private Person fnw(eq<Person, Fact> pair)
        {
            return pair.p;
        }

        /// <summary>
        /// Same primary filter as fnt, applied to a bare Fact.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private bool fnx(Fact fact)
        {
            return !fact.IsPrimary;
        }

        /// <summary>
        /// Same date-flag filter as fnu, applied to a bare Fact.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private bool fny(Fact fact)
        {
            return fact.FactDate.CanUseInStatistics;
        }
        #endregion BeforeBirthLookup

        #region AfterDeathLookup
        /// <summary>
        /// Only people not marked living can have facts after death.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private bool fnz(Person p)
        {
            return !p.IsLiving;
        }

        /// <summary>
        /// Requires a usable death date flag before fof reads the death start.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private bool foa(Person p)
        {
            return p.Death.FactDate.CanUseInStatistics;
        }

        /// <summary>
        /// Fans out to AllFacts, as fnr does.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private System.Collections.Generic.IEnumerable<Fact> fob(Person p)
        {
            return p.AllFacts;
        }

        /// <summary>
        /// Person first, fact second, as in fns.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private eq<Person, Fact> foc(Person p, Fact fact)
        {
            return new eq<Person, Fact>(p, fact);
        }

        /// <summary>
        /// A fact passes only when it is non-primary and IsLivingFact holds. Failing either
        /// excludes it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private bool fod(eq<Person, Fact> pair)
        {
            return !pair.fact.IsPrimary && pair.fact.IsLivingFact;
        }

        /// <summary>
        /// The fact's date flag must pass before fof compares starts.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private bool foe(eq<Person, Fact> pair)
        {
            return pair.fact.FactDate.CanUseInStatistics;
        }

        /// <summary>
        /// Flags a fact whose start is strictly after the death start. A fact on the death day
        /// itself does not flag, and a null on either side gives false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private bool fof(eq<Person, Fact> pair)
        {
            DateTime? f = pair.fact.FactDate.StartDate;
            DateTime? p = pair.p.Death.FactDate.StartDate;
            if (!(f.HasValue && p.HasValue))
                return false;
            return f.Value > p.Value;
        }

        /// <summary>
        /// Projects back to the p member.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private Person fog(eq<Person, Fact> pair)
        {
            return pair.p;
        }

        /// <summary>
        /// The bare-Fact form of fod's two conditions.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private bool foh(Fact fact)
        {
            return !fact.IsPrimary && fact.IsLivingFact;
        }

        /// <summary>
        /// The bare-Fact form of foe's date flag test.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private bool foi(Fact fact)
        {
            return fact.FactDate.CanUseInStatistics;
        }

        /// <summary>
        /// Same not-living test as fnz.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static private bool foj(Person p)
        {
            return !p.IsLiving;
        }
        #endregion AfterDeathLookup
        #endregion Implementation
    }
}
