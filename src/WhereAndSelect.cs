namespace Telvozo.MyFamilyTree
{
	/// <summary>
	/// A pair of tasks carried between the join and the filter of the merge queries.
	/// </summary>
	internal sealed class WhereAndSelectTask
	{
		public readonly Task task;
		public readonly Task oldTask;

		public WhereAndSelectTask(Task task, Task oldTask)
		{
			this.task = task;
			this.oldTask = oldTask;
		}
	}

	/// <summary>
	/// A pair of sources carried between the join and the filter of the merge queries.
	/// </summary>
	internal sealed class WhereAndSelectSource
	{
		public readonly Source source;
		public readonly Source oldSource;

		public WhereAndSelectSource(Source source, Source oldSource)
		{
			this.source = source;
			this.oldSource = oldSource;
		}
	}

	/// <summary>
	/// A pair of repositories carried between the join and the filter of the merge queries.
	/// </summary>
	internal sealed class WhereAndSelectRepository
	{
		public readonly Repository repository;
		public readonly Repository oldRepository;

		public WhereAndSelectRepository(Repository repository, Repository oldRepository)
		{
			this.repository = repository;
			this.oldRepository = oldRepository;
		}
	}
}
