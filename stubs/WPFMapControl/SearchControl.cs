// Stands in for the WPF map control's place search. Places are looked up on a geocoding server
// that cannot be reached here, so every search ends without a result.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WPFMapControl
{
	/// <summary>
	/// A text box that searches for the place typed in when Enter is pressed.
	/// </summary>
	public class SearchControl : TextBox
	{
		/// <summary>
		/// Raised when a search ends; the result is null when nothing was found.
		/// </summary>
		public event EventHandler<NavigateEventArgs> Navigate;

		public void Search(string query)
		{
			Text = query;
			EventHandler<NavigateEventArgs> handler = Navigate;
			if (handler != null)
				handler(this, new NavigateEventArgs(null));
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.Key == Key.Enter && !string.IsNullOrWhiteSpace(Text))
			{
				Search(Text.Trim());
				e.Handled = true;
			}
		}
	}

	public class NavigateEventArgs : EventArgs
	{
		public NavigateEventArgs(SearchResult result)
		{
			Result = result;
		}

		public SearchResult Result { get; private set; }
	}

	/// <summary>
	/// A place found by a search: its position and, where known, its extent in degrees.
	/// </summary>
	public class SearchResult
	{
		public SearchResult(int index)
		{
			Index = index;
			Size = Size.Empty;
		}

		/// <summary>
		/// The place of the result in the list of results.
		/// </summary>
		public int Index { get; private set; }

		public double Latitude { get; set; }

		public double Longitude { get; set; }

		public Size Size { get; set; }
	}
}
