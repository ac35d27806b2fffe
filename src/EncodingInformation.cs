using System.Runtime.CompilerServices;

namespace Telvozo.MyFamilyTree
{
    /// <summary>
    /// A class containing encoding informations.
    /// </summary>
    public class EncodingInformation
    {

        /// <summary>
        /// Gets or sets the comment.
        /// </summary>
        /// <value>The comment.</value>
        public string Comment { get; set; }
        
        /// <summary>
        /// Gets or sets the detected encoding.
        /// </summary>
        /// <value>The detected encoding.</value>
        public string DetectedEncoding { get; set; }

        /// <summary>
        /// Gets or sets the CHAR tag.
        /// </summary>
        /// <value>The CHAR tag.</value>
        public string CHARTag { get; set; }
    }
}
