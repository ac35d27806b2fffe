/*
 * Builds the ancestors chart column by column. The first column holds the chosen person, and each
 * later parent row is built from the ParentSet list that GetParents derives from the column before
 * it. Every created node is registered in PersonLookup with its group and column. Each parent pair
 * with a non-empty node also gets a ParentAncestorsConnector in Connections. MinimumYear scans the
 * registered people and these connectors for the earliest year, GetDiagramNode maps a person back
 * to its node, and Clear resets both the lookup and the connectors.
 */
using System;
using System.Collections.Generic;

namespace Telvozo.MyFamilyTree
{
    internal class AncestorsLogic : Logic
    {
        #region Private Properties

        /// <summary>
        /// Connectors between the two parents of each pair. AddParentSetConnections fills this list
        /// and Clear empties it.
        /// </summary>
        private readonly List<ParentAncestorsConnector> _connections = new List<ParentAncestorsConnector>();

        #endregion Private Properties

        #region Public Properties

        /// <summary>
        /// Returned directly, so callers share and can change the same list.
        /// </summary>
        public List<ParentAncestorsConnector> Connections
        {
            get
            {
                return _connections;
            }
        }

        /// <summary>
        /// Earliest year among every registered person's birth and death start dates and every
        /// connector's current and previous marriage start dates, starting from the current year. A
        /// BC year is negated, so 50 BC counts as -50 and wins over 1850. Missing start dates are
        /// skipped.
        /// </summary>
        public double MinimumYear
        {
            get
            {
                var year = 0.0;

                year = DateTime.Now.Year;

                foreach (var container in PersonLookup.Values)
                {
                    DateTime? testDate = container.Node.Person.Birth.FactDate.StartDate;
                    var oldDateMultiplier = 0;
                    if (container.Node.Person.Birth.FactDate.IsStartBC)
                    {
                        oldDateMultiplier = -1;
                    }
                    else
                    {
                        oldDateMultiplier = 1;
                    }

                    if (testDate != null)
                    {
                        year = Math.Min(year, testDate.Value.Year * oldDateMultiplier);
                    }

                    testDate = container.Node.Person.Death.FactDate.StartDate;
                    var newDateMultiplier = 0;
                    if (container.Node.Person.Death.FactDate.IsStartBC)
                    {
                        newDateMultiplier = -1;
                    }
                    else
                    {
                        newDateMultiplier = 1;
                    }

                    if (testDate == null)
                    {
                        continue;
                    }

                    year = Math.Min(year, testDate.Value.Year * newDateMultiplier);
                }

                // Marriage dates may be absent as a whole, so the date objects are checked for
                // null before their start dates are read.
                foreach (var connection in _connections)
                {
                    if (connection.MarriedDate != null)
                    {
                        var newTestDate = connection.MarriedDate.StartDate;
                        var newMultiplier = 0;
                        if (connection.MarriedDate.IsStartBC)
                        {
                            newMultiplier = -1;
                        }
                        else
                        {
                            newMultiplier = 1;
                        }

                        if (newTestDate != null)
                        {
                            year = Math.Min(year, newTestDate.Value.Year * newMultiplier);
                        }
                    }

                    if (connection.PreviousMarriedDate == null)
                    {
                        continue;
                    }

                    DateTime? oldTestDate = connection.PreviousMarriedDate.StartDate;
                    var oldMultiplier = 0;
                    if (connection.PreviousMarriedDate.IsStartBC)
                    {
                        oldMultiplier = -1;
                    }
                    else
                    {
                        oldMultiplier = 1;
                    }

                    if (oldTestDate != null)
                    {
                        year = Math.Min(year, oldTestDate.Value.Year * oldMultiplier);
                    }
                }

                return year;
            }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Builds one parent pair for each node in the column, in column order, so the next column
        /// lines up with this one. A node with one parent gets a new person named "Unknown" as the
        /// second parent, drawn as an unknown node. A node with no parents gets two such persons.
        /// </summary>
        public static List<ParentSet> GetParents(AncestorsColumn column)
        {
            var pairs = new List<ParentSet>();
            if (column != null)
            {
                foreach (var group in column.Groups)
                {
                    foreach (var node in group.Nodes)
                    {
                        // A pair is added only when the person's id differs from the listed
                        // parents' ids; otherwise that node adds no pair. Only the first two
                        // natural parents are used.
                        if (node.Person.NaturalParents.Count >= 2 && node.Person.Id != node.Person.NaturalParents[0].Id && node.Person.Id != node.Person.NaturalParents[1].Id)
                        {
                            var subPair = new ParentSet(node.Person.NaturalParents[0], node.Person.NaturalParents[1]);

                            pairs.Add(subPair);
                        }

                        if (node.Person.NaturalParents.Count == 1 && node.Person.Id != node.Person.NaturalParents[0].Id)
                        {
                            var subPair = new ParentSet(node.Person.NaturalParents[0], new Person("Unknown", string.Empty));

                            pairs.Add(subPair);
                        }

                        if (node.Person.NaturalParents.Count < 1)
                        {
                            var subPair = new ParentSet(new Person("Unknown", string.Empty), new Person("Unknown", string.Empty));

                            pairs.Add(subPair);
                        }
                    }
                }
            }

            return pairs;
        }

        /// <summary>
        /// Wraps the base CreateNode so that the new node is an AncestorsNode.
        /// </summary>
        private AncestorsNode CreateNode(Person person, NodeType type, bool clickEvent, double scale)
        {
            var node = new AncestorsNode();

            CreateNode(person, type, clickEvent, node, scale);

            return node;
        }

        /// <summary>
        /// The primary node gets the given scale and no click event, and sits in its own group and
        /// column.
        /// </summary>
        public AncestorsColumn CreatePrimaryColumn(Person person, double scale)
        {
            var ancestorsGroup = default(AncestorsGroup);
            var returnColumn = default(AncestorsColumn);

            ancestorsGroup = new AncestorsGroup();
            returnColumn = new AncestorsColumn();

            var node = CreateNode(person, NodeType.Primary, false, scale);

            ancestorsGroup.Add(node);

            PersonLookup.Add(node.Person, new NodeContainer(node, ancestorsGroup, returnColumn));

            returnColumn.Add(ancestorsGroup);

            return returnColumn;
        }

        public AncestorsColumn CreateParentRow(List<ParentSet> parents, double columnNumber, double numberOfColumns)
        {
            var returnColumn = new AncestorsColumn();
            var height = 15;
            var top = columnNumber >= numberOfColumns - 2 ? 0 : 50;
            AncestorsGroup ancestorsGroup;

            foreach (var set in parents)
            {
                ancestorsGroup = new AncestorsGroup();

                // Spacing widens toward the primary person so that each parent pair centres on its
                // child. Example with 4 columns and columnNumber 1: total is 2^2 = 4, this is 2^1
                // = 2, topSpaces is (4-2)*50 = 100, bottomSpaces is 4*15 = 60, and NodeSpace is
                // 160/2 = 80.
                var totalColumnCount = Math.Pow(2, numberOfColumns - 2);
                var thisColumnCount = Math.Pow(2, columnNumber);
                var topSpaces = (totalColumnCount - thisColumnCount) * top;
                var bottomSpaces = totalColumnCount * height;
                var spaceAfterNodeInGroup = (topSpaces + bottomSpaces) / thisColumnCount;
                ancestorsGroup.NodeSpace = spaceAfterNodeInGroup;

                var nodeType = NodeType.Related;
                var emptyNodeType = NodeType.Empty;

                // The outermost column overrides this with a fixed spacing of 7.5 and small node
                // templates.
                if (columnNumber == numberOfColumns - 1)
                {
                    ancestorsGroup.NodeSpace = height * 0.5;
                    nodeType = NodeType.SmallRelated;
                    emptyNodeType = NodeType.SmallEmpty;
                }

                // Every group in a column gets the same spacing, so GroupSpace simply takes it
                // from the current group.
                returnColumn.GroupSpace = ancestorsGroup.NodeSpace;
                returnColumn.Add(ancestorsGroup);

                // A person whose first name is Unknown, such as the placeholders from GetParents,
                // is drawn with this column's empty node type.
                var node = CreateNode(set.FirstParent, set.FirstParent.PrimaryName.FirstName == "Unknown" ? emptyNodeType : nodeType, true, 1);

                ancestorsGroup.Add(node);

                // A person who is already registered keeps the first container. The new node is
                // still added to the group, and its connector later resolves through the earlier
                // entry.
                if (!PersonLookup.ContainsKey(node.Person))
                {
                    PersonLookup.Add(node.Person, new NodeContainer(node, ancestorsGroup, returnColumn));
                }

                var secondNode = CreateNode(set.SecondParent, set.SecondParent.PrimaryName.FirstName == "Unknown" ? emptyNodeType : nodeType, true, 1);

                ancestorsGroup.Add(secondNode);

                if (!PersonLookup.ContainsKey(secondNode.Person))
                {
                    PersonLookup.Add(secondNode.Person, new NodeContainer(secondNode, ancestorsGroup, returnColumn));
                }

                AddParentSetConnections(set);
            }

            // Returns the column if any node is a real person. When all nodes are Unknown
            // placeholders the caller gets null, though the groups, lookup entries and connectors
            // built above stay registered.
            foreach (AncestorsGroup group in returnColumn.Groups)
            {
                foreach (var containedNode in group.Nodes)
                {
                    if (containedNode.Person.PrimaryName.FirstName != "Unknown")
                    {
                        return returnColumn;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// A connector is added when either parent node is not of type Empty, and both branches
        /// build the same connector. Only NodeType.Empty is tested, so SmallEmpty pairs still get
        /// one.
        /// </summary>
        private void AddParentSetConnections(ParentSet set)
        {
            NodeContainer firstParentContainer = PersonLookup[set.FirstParent], secondParentContainer = PersonLookup[set.SecondParent];

            if (firstParentContainer.Node.NodeType != NodeType.Empty)
            {
                _connections.Add(new ParentAncestorsConnector(true, firstParentContainer, secondParentContainer));
            }
            else if (secondParentContainer.Node.NodeType != NodeType.Empty)
            {
                _connections.Add(new ParentAncestorsConnector(true, firstParentContainer, secondParentContainer));
            }
        }

        #endregion Public Methods

        #region Public Methods

        public override void Clear()
        {
            base.Clear();
            // Connectors are cleared along with the base state so that a rebuilt chart starts with
            // none.
            _connections.Clear();
        }

        #endregion Public Methods

        #region Public Methods

        /// <summary>
        /// Returns null for a null person or for one never registered; otherwise casts the stored
        /// node to AncestorsNode.
        /// </summary>
        public AncestorsNode GetDiagramNode(Person person)
        {
            if (person == null)
            {
                return null;
            }

            if (PersonLookup.ContainsKey(person))
            {
                return (AncestorsNode)PersonLookup[person].Node;
            }

            return null;
        }

        #endregion Public Methods
    }
}
