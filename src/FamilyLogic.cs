/*
 * Builds the rows of a family chart around one primary person and records the lines between their
 * nodes. CreatePrimaryRow places the primary person with siblings and spouses. GetParents and
 * GetChildren pick the people for the row above or below an existing row, and CreateParentRow and
 * CreateChildrenRow turn them into rows. Each new node is registered in PersonLookup, and the
 * checks against that lookup keep most people from getting a second node. CreatePrimaryRow must
 * run first, because it sets the static gender used by every gender filter and registers the node
 * that spouse connectors look up. Clear resets the lookup and both connector lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telvozo.MyFamilyTree.Properties;

namespace Telvozo.MyFamilyTree
{
	internal class FamilyLogic : Logic
	{
		/// <summary>
		/// Static, so its value is shared by every instance; it is set only in CreatePrimaryRow. It
		/// is compared against only when Chart_DisplayGenders is on.
		/// </summary>
		private static Gender _primaryGender;

		private readonly List<ChildFamilyConnector>    _childConnections = new List<ChildFamilyConnector>();
		private readonly List<MarriedFamilyConnector>  _marriageConnections = new List<MarriedFamilyConnector>();
		/// <summary>
		/// Returns the live list, so changes made by callers show up in later Contains checks and
		/// in Clear.
		/// </summary>
		public List<ChildFamilyConnector> ChildConnections
		{
		    get
		    {
		        return _childConnections;
		    }
		}
		public List<MarriedFamilyConnector> MarriageConnections
		{
		    get
		    {
		        return this._marriageConnections;
		    }
		}
		private FamilyNode CreateNode(Person person, NodeType type, bool clickEvent, double scale)
		{
			FamilyNode node = new FamilyNode();
			CreateNode(person, type, clickEvent, node, scale);
			return node;
		}

		/// <summary>
		/// Collects the parents of the Primary and Related people in the row, and of its spouses
		/// when Chart_DisplaySpouseAncestors is on. Simple tree lines use natural parents only. It
		/// then keeps only people with no natural child in the same list. Example: if a mother and
		/// her own father both qualify, the father is dropped, so only the nearest generation is
		/// returned.
		/// </summary>
		public static List<Person> GetParents(FamilyRow row)
		{
			var list = new List<Person>();
			foreach (var person in GetPrimaryAndRelatedPeople(row))
			{
				if (Settings.Default.Chart_DisplaySimpleTreeLines)
				{
					foreach (var parent in person.NaturalParents.Where(parent => !list.Contains(parent)))
					{
						if (Settings.Default.Chart_DisplayGenders == false ||
							parent.Biology.Gender == _primaryGender)
							list.Add(parent);
					}
				}
				else
				{
					foreach (var parent in person.Parents.Where(parent => !list.Contains(parent)))
					{
						if (Settings.Default.Chart_DisplayGenders == false ||
							parent.Biology.Gender == _primaryGender)
							list.Add(parent);
					}
				}
			}
			var withEmptyKids = list.Select(person => new { person, kids = person.NaturalChildren.Where(list.Contains).ToList() });
			return withEmptyKids.Where(a => a.kids.Count() == 0).Select(a => a.person).ToList();
		}

		/// <summary>
		/// Works like GetParents, but downward and without a gender filter. It keeps only children
		/// whose natural parents are absent from the list, so a grandchild gathered alongside its
		/// parent is dropped.
		/// </summary>
		public static List<Person> GetChildren(FamilyRow row)
		{
			var list = new List<Person>();
			foreach (var person in GetPrimaryAndRelatedPeople(row))
			{
				foreach (var child in person.Children.Where(child => !list.Contains(child)))
					list.Add(child);
			}
			var withEmptyParents = list.Select(person => new { person, parents = person.NaturalParents.Where(list.Contains).ToList() });
			return withEmptyParents.Where(a => a.parents.Count() == 0).Select(a => a.person).ToList();
		}

		private static IEnumerable<Person> GetPrimaryAndRelatedPeople(FamilyRow row)
		{
			var list = new List<Person>();
			foreach (var group in row.Groups)
			{
				list.AddRange(group.Nodes.Where(node => node.NodeType == NodeType.Related || node.NodeType == NodeType.Primary).Select(node => node.Person));
				if (Settings.Default.Chart_DisplaySpouseAncestors)
					list.AddRange(group.Nodes.Where(node => node.NodeType == NodeType.Spouse).Select(node => node.Person));
			}
			return list;
		}

		/// <summary>
		/// Removes from people every entry of other, leaving only those not already placed in the
		/// row.
		/// </summary>
		private static void RemoveDuplicates(ICollection<Person> people, IEnumerable<Person> other)
		{
			foreach (var person in other)
				people.Remove(person);
		}

		/// <summary>
		/// Assumes PersonLookup has no entry for person yet, since that Add is unguarded.
		/// </summary>
		public FamilyRow CreatePrimaryRow(Person person, double scale, double scaleRelated, bool displaySiblings, bool displayCurrentSpouse, bool displayPreviousSpouses)
		{
			FamilyGroup groupMiddle = new FamilyGroup();
			FamilyGroup groupSpouses = new FamilyGroup();
			FamilyGroup groupLeft = new FamilyGroup();
			FamilyRow row = new FamilyRow();
			FamilyNode node;

			_primaryGender = person.Biology.Gender;

			// The primary node must be in PersonLookup before AddSpouseNodes runs, because that
			// method reads PersonLookup[person] for the marriage connector.
			groupMiddle.Add(node = CreateNode(person, NodeType.Primary, false, scale));
			PersonLookup.Add(node.Person, new NodeContainer(node, groupMiddle, row));

			if (displaySiblings)
			{
				const int maximumSiblings = 10;
				// Without Chart_DisplayGenerations, at most ten siblings are passed on. The same
				// cap applies to half siblings and to each spouse kind below.
				IEnumerable<Person> siblings = Settings.Default.Chart_DisplayGenerations ? person.NaturalSiblings.ToList() : person.NaturalSiblings.ToList().Take(maximumSiblings);
				AddSiblingNodes(row, groupLeft, siblings, NodeType.Sibling, scaleRelated);

				// Half siblings are added only when simple tree lines are off.
				if (Settings.Default.Chart_DisplayHalfSiblings && !Settings.Default.Chart_DisplaySimpleTreeLines)
				{
					IEnumerable<Person> halfSiblings = Settings.Default.Chart_DisplayGenerations ? person.HalfSiblings : person.HalfSiblings.Take(maximumSiblings);
					AddSiblingNodes(row, groupLeft, halfSiblings, NodeType.SiblingLeft, scaleRelated);
				}
			}

			if (displayCurrentSpouse)
			{
				IEnumerable<Person> currentSpouses = Settings.Default.Chart_DisplayGenerations ? person.CurrentSpouses : person.CurrentSpouses.Take(10);
				AddSpouseNodes(person, row, groupSpouses, currentSpouses, NodeType.Spouse, scaleRelated, true);
			}
			if (displayPreviousSpouses)
			{
				IEnumerable<Person> previousSpouses = Settings.Default.Chart_DisplayGenerations ? person.PreviousSpouses : person.PreviousSpouses.Take(10);
				AddSpouseNodes(person, row, groupSpouses, previousSpouses, NodeType.Spouse, scaleRelated, false);
			}

			// Simple lines order the groups as spouses, primary, then siblings. Otherwise the
			// order is siblings, spouses, then primary. Empty sibling and spouse groups are left
			// out.
			if (Settings.Default.Chart_DisplaySimpleTreeLines)
			{
				if (groupSpouses.Nodes.Count() > 0)
				{
					groupSpouses.Reverse();
					row.Add(groupSpouses);
				}
				row.Add(groupMiddle);
				if (groupLeft.Nodes.Count() > 0)
					row.Add(groupLeft);
			}
			else
			{
				if (groupLeft.Nodes.Count() > 0)
					row.Add(groupLeft);
				if (groupSpouses.Nodes.Count() > 0)
				{
					groupSpouses.Reverse();
					row.Add(groupSpouses);
				}
				row.Add(groupMiddle);
			}

			return row;
		}

		/// <summary>
		/// Each displayed child gets its own group. The group is added to the row even when the
		/// child already has a node elsewhere, and in that case it may hold only in-law spouses.
		/// </summary>
		public FamilyRow CreateChildrenRow(List<Person> children, double scale, double scaleRelated, bool displayInLaws)
		{
			FamilyRow row = new FamilyRow();
			var uniques = new List<ParentSet>();
			// Gathers the distinct non-null ParentSets of all children, before any cap or gender
			// filter, in their first-seen order.
			foreach (var child in children.Where(child => !uniques.Contains(child.ParentSet) && child.ParentSet != null))
				uniques.Add(child.ParentSet);
			{
				// Without Chart_DisplayGenerations, only the first ten children are considered,
				// and the gender filter then applies to those.
				IEnumerable<Person> peopleToDisplay = Settings.Default.Chart_DisplayGenerations ? children : children.Take(10);
				foreach (var person in peopleToDisplay.Where(person => Settings.Default.Chart_DisplayGenders == false || person.Biology.Gender == _primaryGender))
				{
					var group = new FamilyGroup();
					row.Add(group);

					if (!PersonLookup.ContainsKey(person))
					{
						var node = CreateNode(person, NodeType.Related, true, scale);
						group.Add(node);
						PersonLookup.Add(node.Person, new NodeContainer(node, group, row));
					}

					if (displayInLaws)
					{
						// Current spouses
						var currentSpouses = person.CurrentSpouses;
						AddSpouseNodes(person, row, group, currentSpouses, NodeType.Spouse, scaleRelated, true);

						// Previous Spouses
						if (Settings.Default.Chart_DisplayPreviousSpouses)
						{
							var previousSpouses1 = person.PreviousSpouses;
							AddSpouseNodes(person, row, group, previousSpouses1, NodeType.Spouse, scaleRelated, false);
						}
					}
					// Finds the position of the child's ParentSet among uniques by matching on
					// Name. Example: a child from the second of three sets gets 1, and 1 / 3 is
					// passed on. If no set matches, index ends at uniques.Count.
					double index = 0;
					foreach (var unique in uniques)
					{
						if (person.ParentSet != null && unique != null && unique.Name == person.ParentSet.Name)
							break;
						index++;
					}

					AddParentConnections(person, index / uniques.Count);
					
					// Reversal runs after all nodes are added, so the order in which nodes were
					// added is flipped for display.
					group.Reverse();
				}
				return row;
			}
		}
		
		public FamilyRow CreateParentRow(List<Person> parents, double scale, double scaleRelated, bool displayInLaws)
		{
			var row = new FamilyRow();
			int index=0;
			foreach (var parent in parents)
			{
				var group = new FamilyGroup();
				row.Add(group);
				//head left or right only when no spouse and it is not the first or last parent,
				bool left = (index++ % 2 == 0);
				// At this point index already holds the next position. parents[index] is therefore
				// the following parent and parents[index - 2] the previous one. Example: for
				// married A and B, A (even position, spouse to the right) is left, and B (spouse
				// to the left) is right.
				if (parent.HasSpouse && parents.Count > index && parent.Spouses.Contains(parents[index]))
				{
					// if spouse is to the right
					left = true;
				}
				if (parent.HasSpouse && 0 <= index - 2 && parent.Spouses.Contains(parents[index - 2]))
				{
					// if spouse is to the left
					left = false;
				}

				group.IsLeft = left;

				// A parent who already has a node keeps the group from that first placement, and
				// this group receives only their relatives.
				if (!PersonLookup.ContainsKey(parent))
				{
					if(Settings.Default.Chart_DisplayGenders == false || parent.Biology.Gender == _primaryGender)
					{
						var node = CreateNode(parent, NodeType.Related, true, scale);
						group.Add(node);
						PersonLookup.Add(node.Person, new NodeContainer(node, group, row));
					}
				}
				
				// Current spouses
				var currentSpouses = Settings.Default.Chart_DisplayGenerations ? parent.CurrentSpouses : parent.CurrentSpouses.ToList().Take(10).ToList();
				// Spouses who are themselves in parents get their own group in this row, so they
				// are not placed again as a spouse here.
				RemoveDuplicates(currentSpouses, parents);
				
				AddSpouseNodes(parent, row, group, currentSpouses, NodeType.Spouse, scaleRelated, true);

				// Previous Spouses
				var previousSpouses = Settings.Default.Chart_DisplayGenerations ? parent.PreviousSpouses : parent.PreviousSpouses.ToList().Take(10).ToList();
				RemoveDuplicates(previousSpouses, parents);
				if (Settings.Default.Chart_DisplayPreviousSpouses)
					AddSpouseNodes(parent, row, group, previousSpouses, NodeType.Spouse, scaleRelated, false);

				// Siblings that are also in parents are skipped. For a left group the siblings are
				// reversed here, and the group is reversed again at the end.
				if (displayInLaws)
				{
					if (!Settings.Default.Chart_DisplaySimpleTreeLines)
					{
						List<Person> siblings = parent.Siblings.Where(sibling => parents.Contains(sibling) == false).ToList();
						if (left) 
							siblings.Reverse();
						AddSiblingNodes(row, group, siblings, NodeType.Sibling, scaleRelated);

						if (Settings.Default.Chart_DisplayHalfSiblings)
						{
							List<Person> halfSiblings = parent.HalfSiblings;
							if (left)
								halfSiblings.Reverse();
							// Half siblings of a left group get SiblingRight, and those of a right
							// group get SiblingLeft.
							AddSiblingNodes(row, group, halfSiblings, left ? NodeType.SiblingRight : NodeType.SiblingLeft, scaleRelated);
						}
					}
					else
					{
						//do natural siblings when display "Simple lines"
						List<Person> siblings = parent.NaturalSiblings.Where(sibling => parents.Contains(sibling) == false).ToList();
						if (left)
							siblings.Reverse();
						AddSiblingNodes(row, group, siblings, NodeType.Sibling, scaleRelated);
					}
				}
				
				// Counts groups added so far. Example: with two parents, the first pass gives 1 -
				// 1/2 = 0.5 and the second 1 - 2/2 = 0.
				double multiplier = 1 - row.Groups.Count() / (double)parents.Count();
				AddChildConnections(parent, multiplier);
				// Spouses placed as in-laws also get lines to any children already shown.
				AddChildConnections(currentSpouses.ToList());
				
				if (Settings.Default.Chart_DisplayPreviousSpouses)
					AddChildConnections(previousSpouses.ToList());
				
				if (left)
					group.Reverse();
			}

			// Marriage lines between the parents themselves are drawn only after every parent has
			// a node, so each pair can find both ends in PersonLookup.
			AddSpouseConnections(parents);
			return row;
		}
		/// <summary>
		/// Only people without a node are added. With the gender filter on, siblings of another
		/// gender are skipped.
		/// </summary>
		private void AddSiblingNodes(FamilyRow row, FamilyGroup group, IEnumerable<Person> siblings, NodeType nodeType, double scale)
		{
			foreach (var sibling in siblings.Where(sibling => !PersonLookup.ContainsKey(sibling)))
			{
				if (!Settings.Default.Chart_DisplayGenders || sibling.Biology.Gender == _primaryGender )
				{
					FamilyNode node = CreateNode(sibling, nodeType, true, scale);
					group.Add(node);
					PersonLookup.Add(node.Person, new NodeContainer(node, group, row));
				}
			}
		}

		/// <summary>
		/// Nothing is added when the gender filter excludes the person whose spouses these are.
		/// That person must already be in PersonLookup, since their entry is read for each
		/// connector.
		/// </summary>
		private void AddSpouseNodes(Person person, FamilyRow row, FamilyGroup group, IEnumerable<Person> spouses, NodeType nodeType, double scale, bool married)
		{
			if (Settings.Default.Chart_DisplayGenders && person.Biology.Gender != _primaryGender)
				return;

			var spouseList = spouses.ToList();
			// Sorts by birth start date, latest first. A missing date counts as DateTime.MaxValue,
			// so unknown dates lead. Example: 1950, unknown, 1960 becomes unknown, 1960, 1950, and
			// callers later reverse their groups.
			spouseList.Sort((p1, p2) =>
			{
				var dt1 = p1.Birth.FactDate.StartDate ?? DateTime.MaxValue;
				var dt2 = p2.Birth.FactDate.StartDate ?? DateTime.MaxValue;
				return dt2.CompareTo(dt1);
			});

			foreach (var spouse in spouseList.Where(spouse => !PersonLookup.ContainsKey(spouse)))
			{
				if (!Settings.Default.Chart_DisplayGenders || spouse.Biology.Gender == _primaryGender)
				{
					var node = CreateNode(spouse, nodeType, true, scale);
					group.Add(node);
					var container = new NodeContainer(node, group, row);
					PersonLookup.Add(node.Person, container);
					// The married flag is true for current spouses and false for previous ones.
					_marriageConnections.Add(new MarriedFamilyConnector(married, PersonLookup[person], container));
				}
			}
		}

		private void AddChildConnections(IEnumerable<Person> parents)
		{
			foreach (var parent in parents)
				AddChildConnections(parent, 0.5);
		}
		/// <summary>
		/// Adds a parent-to-child connector, flagged true, for each parent of the child that has a
		/// node. The new connector is compared with Contains first, so the same pair is not added
		/// twice through this path.
		/// </summary>
		private void AddParentConnections(Person child, double offset)
		{
			foreach (var parent in child.Parents.Where(parent => PersonLookup.ContainsKey(parent) && PersonLookup.ContainsKey(child)))
			{
				if (!_childConnections.Contains(
					new ChildFamilyConnector(PersonLookup[parent], PersonLookup[child], true, 0)))
					_childConnections.Add(new ChildFamilyConnector(PersonLookup[parent], PersonLookup[child], true, 0));
			}
		}

		/// <summary>
		/// Mirrors AddParentConnections from the parent's side, using the parent's Children and the
		/// flag false. Nothing is added when the parent has no node.
		/// </summary>
		private void AddChildConnections(Person parent, double offset)
		{
			foreach (var child in parent.Children.Where(child => PersonLookup.ContainsKey(parent) && PersonLookup.ContainsKey(child)))
			{
				if (!_childConnections.Contains(
					new ChildFamilyConnector(PersonLookup[parent], PersonLookup[child], false, 0)))
					_childConnections.Add(new ChildFamilyConnector(PersonLookup[parent], PersonLookup[child], false, 0));
			}
		}

		/// <summary>
		/// Checks every unordered pair once. Three parents give three pairs.
		/// </summary>
		private void AddSpouseConnections(List<Person> list)
		{
			for (int i = 0; i < list.Count; i++)
			{
				Person left = list[i];
				for (int j = i + 1; j < list.Count; j++)
				{
					Person right = list[j];
					SpouseRelationship rel = left.GetSpouseRelationship(right);
					// Only current and former relationships get a connector. Both people
					// must already have nodes.
					if (rel != null && rel.SpouseModifier == SpouseModifier.Current && PersonLookup.ContainsKey(left) && PersonLookup.ContainsKey(right))
						_marriageConnections.Add(new MarriedFamilyConnector(true, PersonLookup[left], PersonLookup[right]));
					if (rel != null && rel.SpouseModifier == SpouseModifier.Former && PersonLookup.ContainsKey(left) && PersonLookup.ContainsKey(right))
						_marriageConnections.Add(new MarriedFamilyConnector(false, PersonLookup[left], PersonLookup[right]));
				}
			}
		}

		/// <summary>
		/// The base state is cleared first, then the connectors, which hold nodes from that state.
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			_marriageConnections.Clear();
			_childConnections.Clear();
		}
		/// <summary>
		/// Starts from the current year and lowers it to the earliest birth, death or marriage
		/// start year among the shown nodes and connectors. BC years count as negative. Example: a
		/// birth in 1850 and a marriage in 300 BC give -300. With no dates at all, the current year
		/// is returned.
		/// </summary>
		public double MinimumYear
		{
		    get
		    {
		        int modifier;
		        double min = DateTime.Now.Year;
		        foreach (var container in PersonLookup.Values)
		        {
		            modifier = container.Node.Person.Birth.FactDate.IsStartBC ? -1 : 1;

		            //Calculate birth
		            DateTime? dt = container.Node.Person.Birth.FactDate.StartDate;
		            if (dt.HasValue) min = Math.Min(min, dt.Value.Year*modifier);

		            //Calculate death
		            modifier = container.Node.Person.Death.FactDate.IsStartBC ? -1 : 1;
		            dt = container.Node.Person.Death.FactDate.StartDate;
		            if (dt.HasValue) min = Math.Min(min, dt.Value.Year*modifier);
		        }

		        //Calculate marriages
		        foreach (var marriage in _marriageConnections)
		        {
		            DateTime? dt;
		            if (marriage.MarriedDate != null)
		            {
		                dt = marriage.MarriedDate.StartDate;
		                modifier = marriage.MarriedDate.IsStartBC ? -1 : 1;
		                if (dt.HasValue) min = Math.Min(min, dt.Value.Year*modifier);
		            }
		            if (marriage.PreviousMarriedDate != null)
		            {
		                dt = marriage.PreviousMarriedDate.StartDate;
		                modifier = marriage.PreviousMarriedDate.IsStartBC ? -1 : 1;
		                if (dt.HasValue) min = Math.Min(min, dt.Value.Year*modifier);
		            }
		        }
		        return min;
		    }
		}

		/// <summary>
		/// Returns null both for a null person and for a person without a node.
		/// </summary>
		public FamilyNode GetDiagramNode(Person person)
		{
		    if (person == null)
		        return null;

		    if (PersonLookup.ContainsKey(person))
		        return (FamilyNode)PersonLookup[person].Node;

		    return null;
		}
	}
}
