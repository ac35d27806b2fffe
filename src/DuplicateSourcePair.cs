/*
 * Holds a source pair and a repository pair that were matched as duplicates, each with an old side
 * and a new side. Both constructors take the new item first and the old item second.
 */
namespace Telvozo.MyFamilyTree
{
   public struct DuplicateSourcePair
   {
     /// <summary>
     /// Calling this() gives the struct's backing fields their defaults before the properties are
     /// assigned, which older C# requires for structs.
     /// </summary>
     public DuplicateSourcePair(Source newSource, Source oldSource) : this()
     {
       NewSource = newSource;
       OldSource = oldSource;
     }

     #region Properties
     public Source OldSource { get; set; }
     public Source NewSource { get; set; }
     #endregion
   }

   public struct DuplicateRepositoryPair
   {
     public DuplicateRepositoryPair(Repository newRepository, Repository oldRepository) : this()
     {
       NewRepository = newRepository;
       OldRepository = oldRepository;
     }

     #region Properties
     public Repository OldRepository { get; set; }
     public Repository NewRepository { get; set; }
     #endregion
   }
}
