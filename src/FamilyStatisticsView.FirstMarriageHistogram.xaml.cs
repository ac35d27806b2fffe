/*
 * Rebuilds the age-at-first-marriage histogram by counting people into equal age bins from 14 to
 * 60 and adding one labelled, shaded bar per bin.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telvozo.MyFamilyTree
{
	public sealed partial class FamilyStatisticsView : UserControl
	{
		void displayAgeAtFirstMarriageHistogram()
		{
			double min = 14;
			double max = 60;
			// (60 - 14) / 10 gives 4.6-year bins starting at 14, 18.6, 23.2 and so on.
			double step = (max - min) / 10;

			AgeAtFirstMarriageHistogram.Bars.Clear();

			bool first = true;

			for (double c = min; c < max; c += step)
			{
				double n = c;
				double x = c + step;

				int count = 0;

				foreach (Person person in MyFamilyTreeApp.Story.People)
				{
					if (person.AgeAtFirstMarriage.HasValue &&
						person.AgeAtFirstMarriage >= n &&
						person.AgeAtFirstMarriage < x)
					{
						count++;
					}
				}

				string label = "" + c;

				// Only the first bar's label ends in an ellipsis rather than its upper bound.
				if (first)
					label += " - ⋯";
				else
					label += " - " + x;

				// Each channel darkens with the count using integer division, so 20 people give
				// (199, 243, 220).
				AgeAtFirstMarriageHistogram.Bars.Add((label, count,
					(byte)(255 - 56 * count / 20),
					(byte)(255 - 12 * count / 20),
					(byte)(255 - 35 * count / 20)));

				first = false;
			}
		}
	}
}
