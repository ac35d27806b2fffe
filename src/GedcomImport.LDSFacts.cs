using System;
using System.Runtime.CompilerServices;

namespace Telvozo.MyFamilyTree
{
  public partial class GedcomImport
  {
    /// <summary>
    /// Reads an LDS ordinance (BAPL, CONL, ENDL, WAC, SLGC, SLGS) with its status, date, temple,
    /// place, sources and note, as ExportLDSEvent writes them. The tag picks the kind of fact.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static LDSFact ImportLDSFact(DataCollection family, Person person)
    {
      LDSFact fact;
      int level = gedline.Level;

      switch (gedline.Tag)
      {
        case "ENDL":
        case "WAC":
          fact = new LDSEndowmentFact();
          break;
        case "SLGC":
          fact = new LDSChildSealingFact();
          break;
        case "SLGS":
          fact = new LDSSpouseSealingFact();
          break;
        default:
          fact = new LDSBaptismFact();
          break;
      }
      fact.Tag = gedline.Tag;

      while (CanSeek() && !nextRecord)
      {
        GetNextLine();
        if (MoveNextItem(level))
          break;

        // Only direct children of the ordinance line are read here; place, source and note
        // imports read their own children.
        if (level + 1 != gedline.Level)
        {
          LogUnsupportedLine();
          continue;
        }

        switch (gedline.Tag)
        {
          case Tg.STAT:
            // The status is written upper-cased, so it is parsed ignoring case; an unknown
            // status leaves the fact's status as it was.
            if (fact is LDSBaptismFact baptism && Enum.TryParse(gedline.Data, true, out LDSBaptismDateStatus baptismStatus))
              baptism.BaptismDateStatus = baptismStatus;
            else if (fact is LDSEndowmentFact endowment && Enum.TryParse(gedline.Data, true, out LDSEndowmentDateStatus endowmentStatus))
              endowment.EndowmentDateStatus = endowmentStatus;
            else if (fact is LDSChildSealingFact childSealing && Enum.TryParse(gedline.Data, true, out LDSChildSealingDateStatus childSealingStatus))
              childSealing.ChildSealingDateStatus = childSealingStatus;
            else if (fact is LDSSpouseSealingFact spouseSealing && Enum.TryParse(gedline.Data, true, out LDSSpouseSealingDateStatus spouseSealingStatus))
              spouseSealing.SpouseSealingDateStatus = spouseSealingStatus;
            break;
          case Tg.DATE:
            fact.FactDate = GedcomTypeHelper.GetDate(gedline.Data);
            break;
          case Tg.TIME:
            GedcomDateHelper.GetTime(fact.FactDate, gedline.Data);
            break;
          case Tg.TEMP:
            if (Enum.TryParse(gedline.Data, true, out LDSTempleCode templeCode))
              fact.TempleCode = templeCode;
            break;
          case Tg.PLAC:
            ImportPlace(fact.PlaceDetails);
            break;
          case Tg.SOUR:
            fact.Citations.Citations.Add(ImportCitation(family, person));
            break;
          case Tg.NOTE:
            fact.Note = ImportNote();
            break;
          default:
            LogUnsupportedLine();
            break;
        }
      }

      return fact;
    }

    // The string tests and joins that GedcomImport.NamesAndCitations.cs calls by these names.
    private static bool eau(string text) => string.IsNullOrEmpty(text);

    private static object eav(object first, object second, object third) => string.Concat(first, second, third);

    private static bool eax(string first, string second) => first == second;

    private static bool eay(string text, string prefix) => text != null && text.StartsWith(prefix, StringComparison.Ordinal);

    private static bool eaz(string text, string suffix) => text != null && text.EndsWith(suffix, StringComparison.Ordinal);
  }
}
