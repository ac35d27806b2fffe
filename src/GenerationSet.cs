using System.Runtime.CompilerServices;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// The generation set class for the <see cref="Person"/> class.
    /// </summary>
    internal class GenerationSet
    {

        /// <summary>
        /// Gets or sets the generation level of the generation set.
        /// </summary>
        /// <value>The level.</value>
        public int Level { get; set; }

        /// <summary>
        /// Gets or sets the ID of the parent person of the generation set.
        /// </summary>
        /// <value>The ID of the parent person.</value>
        public string ParentId { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="GenerationSet"/> class.
        /// </summary>
        /// <param name="level">The level.</param>
        /// <param name="parentId">The ID of the parent person.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public GenerationSet(int level, string parentId)
        {
            // Level 0 is the starting person, 1 the parents, 2 the grandparents and so on.
            // ParentId holds the Id of the person at that level, which for level 0 is the starting
            // person.
            this.Level = level;
            this.ParentId = parentId;
        }
    }
}
