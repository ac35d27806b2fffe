/*
 * Splits a large visual into a grid of printed tiles that are cut out and stuck together into a
 * poster. CreatePoster and PreviewPoster both work out one tile's size from the paper size, the
 * printer's imageable area, the padding and the border. PreviewPoster only counts the rows and
 * columns. GenerateVisualAsTiles sets the shared static counts, shifts the content for each tile,
 * and has CreatePage build a page with a border, cut marks and labels, which is sent as its own
 * print job. The same Border and PrintWrapper are reused for every tile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Printing;
using Telvozo.MyFamilyTreeLocalization.Properties;
using System.Threading;

namespace Telvozo.MyFamilyTree
{
	class TilePaginator
	{
		const int PagePadding = 20;
		const int BorderThickness = 1;

		/// <summary>
		/// Set only by GenerateVisualAsTiles and read by CreatePage to number pages and to find the
		/// last column and row; PreviewPoster uses locals and leaves these untouched.
		/// </summary>
		static int columns;
		static int rows;

		public static void CreatePoster(PrintWrapper pw, Size paperSize, bool showCutMarks, PageImageableArea area, PrintQueue printQueue)
		{
			// Size of margin on the right and bottom of each tile
			Size cropSize;
			cropSize = new Size();
			// The part of the paper outside the imageable extent, clamped at zero so an extent
			// larger than the paper never enlarges the tile.
			cropSize.Height = Math.Max(paperSize.Height - area.ExtentHeight, 0);
			cropSize.Width = Math.Max(paperSize.Width - area.ExtentWidth, 0);
			
			// Size of each tile
			Size tileSize;
			// Example: paper 816 wide with an extent of 768 gives a crop of 48 and a tile width of
			// 816 - 48 - 40 - 2 = 726.
			tileSize = new Size(paperSize.Width - cropSize.Width - 2 * PagePadding - 2 * BorderThickness, paperSize.Height - cropSize.Height - 2 * PagePadding - 2 * BorderThickness);

			// The tile size goes into the parameter named cropSize.
			GenerateVisualAsTiles(pw, paperSize, tileSize, area, printQueue);
		}


		public static Tuple<int, int> PreviewPoster(PrintWrapper pw, Size paperSize, PageImageableArea area)
		{
			// Size of each tile
			Size tileSize;

			// Size of margin on the right and bottom of each tile
			Size cropSize;
			cropSize = new Size();
			cropSize.Height = Math.Max(paperSize.Height - area.ExtentHeight, 0);
			cropSize.Width = Math.Max(paperSize.Width - area.ExtentWidth, 0);
			tileSize = new Size(paperSize.Width - cropSize.Width - 2 * PagePadding - 2 * BorderThickness, paperSize.Height - cropSize.Height - 2 * PagePadding - 2 * BorderThickness);
			
			// The count is truncated and then one is added, so a visual 2000 wide with tiles 726
			// wide gives 2.75, which becomes 3 columns.
			int columns = (int)(pw.Width / tileSize.Width) + 1;
			int rows = (int)(pw.Height / tileSize.Height) + 1;

			// Item1 is rows and Item2 is columns.
			return new Tuple<int, int>(rows, columns);	
		}


		static void GenerateVisualAsTiles(PrintWrapper pw, Size pageSize, Size cropSize, PageImageableArea area, PrintQueue printQueue)
		{
			Border border;
			Grid grid;
			int column;
			int row;
			int rowNumber;
			int columnNumber;
			FixedPage fixedPage;
			PrintDialog printDialog;

			// Calculate the number of rows and columns we can fit on a normal page
			columns = (int)(pw.Width / cropSize.Width) + 1;
			rows = (int)(pw.Height / cropSize.Height) + 1;

			// The clip limits what prints to a tile-sized window at the origin; the margin shift
			// inside the loop moves the wanted part of the content into that window.
			pw.PrintableArea.Clip = new RectangleGeometry(new Rect(0, 0, cropSize.Width, cropSize.Height));

			border = new Border();

			// Go through our rows and columns
			for (column = 0; column < columns; column++)
			{
				// Columns form the outer loop, so tiles print down each column before moving
				// right, which matches the page numbering in CreatePage.
				for (row = 0; row < rows; row++)
				{
					rowNumber = row + 1;
					columnNumber = column + 1;

					// Shift the content so that this tile's part is shown
					pw.ContentBorder.Margin = new Thickness(-cropSize.Width * column, -cropSize.Height * row, 0, 0);

					fixedPage = new FixedPage();

					// CreatePage makes the shared border a child of the new grid and pw the
					// border's child.
					grid = CreatePage(border, pw, pageSize, cropSize, area, rowNumber, columnNumber) as Grid;
					fixedPage.Children.Add(grid);

					fixedPage.Width = pageSize.Width;
					fixedPage.Height = pageSize.Height;

					fixedPage.UpdateLayout();

					printDialog = new PrintDialog();
					printDialog.PrintQueue = printQueue;
					// Each tile is a separate print job that uses the queue's user ticket.
					printDialog.PrintTicket = printQueue.UserPrintTicket;

					printDialog.PrintVisual(fixedPage, "MyFamilyTree Print #" + rowNumber + " for sticky note #" + columnNumber);


					// Waits half a second after each job, then refreshes the queue.
					Thread.Sleep(500);

					// Update print queue
					printDialog.PrintQueue.Refresh();

					// A WPF element can have only one parent, so border and pw are detached here;
					// re-adding them on the next tile while they are still attached would throw.
					grid.Children.Remove(border);
					border.Child = null;
					fixedPage.Children.Clear();
				}
			}
		}


		static FrameworkElement CreatePage(Border border, PrintWrapper pw, Size paper, Size cropSize, PageImageableArea area, int row, int column)
		{
			Grid grid;
			int pageNumber;
			int stickyNumber;
			int stickyNumberRight;
			TextBlock textBlockRow;
			TextBlock textBlockPage;
			TextBlock textBlockStickyNote;

			grid = new Grid();
			grid.Margin = new Thickness(area.OriginWidth, area.OriginHeight, 0, 0);
			grid.Height = area.ExtentHeight;
			grid.Width = area.ExtentWidth;

			// Draw border around everything
			border.BorderBrush = Brushes.LightGray;
			border.BorderThickness = new Thickness(BorderThickness);
			border.Margin = new Thickness(PagePadding);
			border.VerticalAlignment = VerticalAlignment.Top;
			border.HorizontalAlignment = HorizontalAlignment.Left;
			border.Width = grid.Width - 2 * PagePadding;
			border.Height = grid.Height - 2 * PagePadding;
			border.Child = pw;
			grid.Children.Add(border);

			// Pages are numbered down each column. Example: with 3 rows, column 2 row 1 is page 4,
			// the tile below it is 5 (stickyNumber) and the tile to its right is 4 + 3 = 7
			// (stickyNumberRight).
			pageNumber = (column - 1) * rows + row;
			stickyNumber = pageNumber + 1;
			stickyNumberRight = pageNumber + rows;

			textBlockPage = new TextBlock();
			textBlockPage.Text = string.Format(Resources.Printing_PageX, pageNumber);
			textBlockPage.Padding = new Thickness(0, 1, 0, 0);
			textBlockPage.HorizontalAlignment = HorizontalAlignment.Center;
			textBlockPage.VerticalAlignment = VerticalAlignment.Top;

			textBlockStickyNote = new TextBlock();
			textBlockRow = new TextBlock();

			// Add cut marks
			AddCutmark(grid, VerticalAlignment.Top, HorizontalAlignment.Left);
			AddCutmark(grid, VerticalAlignment.Top, HorizontalAlignment.Right);

			// Measuring against the tile size fills DesiredSize, which the last row and last
			// column use to size the frame.
			pw.PrintableArea.Measure(cropSize);

			// row is 1-based and rows is the static count, so equality means the bottom row, which
			// gets closing cut marks instead of a stick label.
			if (row != rows)
			{
				textBlockStickyNote.Text = string.Format(Resources.Printing_StickPageXHere, stickyNumber);
				textBlockStickyNote.Margin = new Thickness(0, 0, 0, 3);
				textBlockStickyNote.VerticalAlignment = VerticalAlignment.Bottom;
				textBlockStickyNote.HorizontalAlignment = HorizontalAlignment.Center;
				textBlockStickyNote.Foreground = Brushes.LightGray;
				grid.Children.Add(textBlockStickyNote);
			}
			else
			{
				// Last row: close the tile at the bottom
				AddCutmark(grid, VerticalAlignment.Bottom, HorizontalAlignment.Left);
				AddCutmark(grid, VerticalAlignment.Bottom, HorizontalAlignment.Right);
				border.Height = pw.PrintableArea.DesiredSize.Height;
				// Adding 40 restores PagePadding on both sides.
				grid.Height = pw.PrintableArea.DesiredSize.Height + 40;
			}

			// Left vertical marks at the top and bottom appear on every tile; right ones appear
			// only in the last column.
			AddCutmark(grid, VerticalAlignment.Top, HorizontalAlignment.Left, true);
			AddCutmark(grid, VerticalAlignment.Bottom, HorizontalAlignment.Left, true);

			if (column != columns)
			{
				textBlockRow.Text = string.Format(Resources.Printing_StickPageXHere, stickyNumberRight);
				textBlockRow.Margin = new Thickness(0, 0, 3, 0);
				textBlockRow.VerticalAlignment = VerticalAlignment.Center;
				textBlockRow.HorizontalAlignment = HorizontalAlignment.Right;
				textBlockRow.LayoutTransform = new RotateTransform(-90);
				textBlockRow.Foreground = Brushes.LightGray;
				grid.Children.Add(textBlockRow);
			}
			else
			{
				// Last column: close the tile on the right
				AddCutmark(grid, VerticalAlignment.Top, HorizontalAlignment.Right, true);
				AddCutmark(grid, VerticalAlignment.Bottom, HorizontalAlignment.Right, true);
				border.Width = pw.PrintableArea.DesiredSize.Width;
				grid.Width = pw.PrintableArea.DesiredSize.Width + 40;
			}

			// The page label is added last so it renders above the other children of the grid.
			grid.Children.Add(textBlockPage);
			return grid;
		}

		static void AddCutmark(Grid grid, VerticalAlignment verticalAlignment, HorizontalAlignment horizontalAlignment, bool isVertical = false)
		{
			int left;
			int right;
			int top;
			int bottom;
			
			Border border;

			left = 0;
			right = 0;
			top = 0;
			bottom = 0;

			// Cut marks sit in the padding around the tile
			if (isVertical)
			{
				// Vertical marks move in from the left or right edge by PagePadding, and
				// horizontal marks move down or up by it, so each 20-long line sits in the padding
				// in line with the border's edge; any other alignment gets no offset.
				if (horizontalAlignment == HorizontalAlignment.Left)
					left = PagePadding;
				if (horizontalAlignment == HorizontalAlignment.Right)
					right = PagePadding;
			}
			else
			{
				if (verticalAlignment == VerticalAlignment.Bottom)
					bottom = PagePadding;
				if (verticalAlignment == VerticalAlignment.Top)
					top = PagePadding;
			}


			border = new Border();
			border.Background = Brushes.Black;
			border.HorizontalAlignment = horizontalAlignment;
			border.VerticalAlignment = verticalAlignment;
			// Each mark is a 0.5 by 20 line, upright when vertical and lying flat otherwise.
			border.Height = isVertical ? 20 : 0.5;
			border.Width = isVertical ? 0.5 : 20;
			border.Margin = new Thickness(left, top, right, bottom);

			grid.Children.Add(border);
		}
	}
}
