namespace Telvozo.ErrorReporting
{
	/// <summary>
	/// Tells the program's background work whether an unhandled exception has already been
	/// reported, so work finishing after the report does not carry on.
	/// </summary>
	public static class Alert
	{
		/// <summary>
		/// Set once an unhandled exception has been reported to the user.
		/// </summary>
		public static bool UnhandledExceptionReported { get; set; }
	}
}
