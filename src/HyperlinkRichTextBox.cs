using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace Telvozo.MyFamilyTree
{
	/// <summary>
	/// A rich text box in which a typed web address (http…, www…, ftp…) becomes a hyperlink once
	/// a space or a new line follows it; clicking a hyperlink opens it.
	/// </summary>
	public class HyperlinkRichTextBox : RichTextBox
	{
		public HyperlinkRichTextBox()
		{
			IsDocumentEnabled = true;
			AddHandler(Hyperlink.ClickEvent, new RoutedEventHandler(Hyperlink_Click));
		}

		protected override void OnPreviewKeyDown(KeyEventArgs e)
		{
			if (e.Key == Key.Space || e.Key == Key.Enter)
				MakeHyperlinkBeforeCaret();
			base.OnPreviewKeyDown(e);
		}

		private void MakeHyperlinkBeforeCaret()
		{
			TextPointer caret = CaretPosition;
			var run = caret.Parent as Run;
			if (run == null || run.Parent is Hyperlink)
				return;

			string before = caret.GetTextInRun(LogicalDirection.Backward);
			string word = before.Substring(before.LastIndexOfAny(new[] { ' ', '\t' }) + 1);
			Uri uri = null;
			if (word.Length == 0 || !InternetHelper.IsValidLink(word) || !Uri.TryCreate(word, UriKind.RelativeOrAbsolute, out uri))
				return;

			var hyperlink = new Hyperlink(caret.GetPositionAtOffset(-word.Length), caret) { NavigateUri = uri };
			// The space or new line goes after the link, not into it.
			CaretPosition = hyperlink.ElementEnd;
		}

		private void Hyperlink_Click(object sender, RoutedEventArgs e)
		{
			var hyperlink = e.OriginalSource as Hyperlink;
			if (hyperlink != null && hyperlink.NavigateUri != null)
				InternetHelper.SearchWeb(hyperlink.NavigateUri.OriginalString);
		}
	}
}
