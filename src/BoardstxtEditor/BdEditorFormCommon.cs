/*
 * Provides a Form base class that holds the board collection being edited and the list-box
 * handling shared by the editor windows. openNewFile clears the shared Boards collection and loads
 * a file into it unless the name is empty or the unnamed placeholder. It then calls the
 * OnNewBoards hook and clears the dirty flag. FillListBox fills a list box with boardListboxItem
 * wrappers filtered by BoardState, and moveBoardsBetweenListboxes moves selected wrappers between
 * two boxes while setting each board's isDisabled flag. Derived forms supply their text boxes by
 * overriding getFileNameTextbox and getDescriptionTextbox; both return null here, so the display
 * steps do nothing until overridden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;
using System.Media;

namespace BoardstxtEditor
{
	public class BdEditorFormCommon : Form
	{
		/// <summary>
		/// Compared together with workFileName_ and boardInUse_ in isBoardInUse.
		/// </summary>
		protected string defaultFileName_;
		protected string boardInUse_;
		protected Boards myBoards_;
		protected string workFileName_;
		protected bool dirtyFlag_;
		/// <summary>
		/// Stays true whenever no file was read from disk, including after a null, empty or
		/// placeholder name.
		/// </summary>
		protected bool isNewFile_;

		public BdEditorFormCommon()
		{
			// If creating the Boards collection throws, the finally block disposes the half-built
			// form before the exception propagates.
			bool success = false;

			try
			{
				myBoards_ = new Boards();
				dirtyFlag_ = false;
				isNewFile_ = true;
				success = true;
			}
			finally
			{
				if (!success)
				{
					Dispose(true);
				}
			}
		}

		#region common functions
		public static void FillListBox(ListBox lb, Boards bds, BoardState filter)
		{
			// Cursor for the board enumeration: getFirstBoard sets it by ref and getNextBoard
			// advances it.
			object bdPos = null;

			lb.BeginUpdate();
			lb.Items.Clear();
			Board info = bds.getFirstBoard(ref bdPos);
			if (info != null)
			{
				do
				{
					// A continue inside this do-while jumps to the while condition, so a
					// filtered-out board still advances the cursor instead of looping on the same
					// board.
					switch (filter)
					{
						case BoardState.bdsActive:
							if (info.isDisabled)
								continue;
							break;

						case BoardState.bdsInactive:
							if (!info.isDisabled)
								continue;
							break;
					}

					// Create a listbox item
					boardListboxItem bd = new boardListboxItem();
					bd.boardHandle = info;
					bd.boardName = info.boardName;
					// Only the unfiltered view marks disabled boards, since the active and
					// inactive views already separate them.
					bd.showDisabledText = filter == BoardState.bdsAny &&
						info.isDisabled;
					Debug.Assert(bd.isValid(), "Board is invalid!");
					lb.Items.Add(bd);

				} while ((info = bds.getNextBoard(bdPos)) != null);
			}
			lb.EndUpdate();
		}

		public void moveBoardsBetweenListboxes(ListBox lbFrom, ListBox lbTo, BoardState newState)
		{
			boardListboxItem selectedBoard;
			int currentIndex = 0;
			int destIndex = 0;

			// Moved items go just below the last selected destination item, one after another; if
			// the destination selection ends at index 2, three moved items land at 3, 4 and 5.
			int prevSelectedCount = lbTo.SelectedIndices.Count;
			if (prevSelectedCount > 0)
				destIndex = lbTo.SelectedIndices[prevSelectedCount - 1];

			// Returning before BeginUpdate means no update pair is left open when nothing is
			// selected.
			if (lbFrom.SelectedIndices.Count == 0)
			{
				SystemSounds.Beep.Play();
				return;
			}

			lbFrom.BeginUpdate();
			lbTo.BeginUpdate();
			lbTo.ClearSelected();

			// Loop through the selected items,
			// pulling boards from the source listbox to the destination box.
			if (lbFrom.SelectedIndices.Count > 0)
			{
				do
				{
					// Always takes the first selected index because RemoveAt shifts later indices
					// and drops the item from the selection; the loop ends once the selection is
					// empty.
					currentIndex = lbFrom.SelectedIndices[0];
					selectedBoard = (boardListboxItem)lbFrom.Items[currentIndex];
					lbFrom.Items.RemoveAt(currentIndex);
					switch (newState)
					{
						case BoardState.bdsActive:
							selectedBoard.boardHandle.isDisabled = false;
							break;

						case BoardState.bdsInactive:
							selectedBoard.boardHandle.isDisabled = true;
							break;
					}
					// Each item goes in at index 0, so a batch of several items ends up at the top
					// in reverse order.
					if (prevSelectedCount <= 0)     // Stick items at top of list if appropriate
					{
						lbTo.Items.Insert(0, selectedBoard);
						lbTo.SetSelected(0, true);
					}
					else     // Stick items under the prev item otherwise
					{
						destIndex++;
						lbTo.Items.Insert(destIndex, selectedBoard);
						lbTo.SetSelected(destIndex, true);
					}

				} while (lbFrom.SelectedIndices.Count > 0);
			}

			// currentIndex holds the position of the last removed item; the item that moved into
			// that slot is selected, or the last item if removal was at the end, so the source box
			// keeps a selection while it has items.
			if (currentIndex < lbFrom.Items.Count)
				lbFrom.SetSelected(currentIndex, true);
			else
			{
				if (lbFrom.Items.Count > 0)
					lbFrom.SetSelected(lbFrom.Items.Count - 1, true);
			}

			lbFrom.EndUpdate();
			lbTo.EndUpdate();
		}

		public void openNewFile(string newFilename)
		{
			// The placeholder name also fails isFilenameValid, so such a file is never opened and
			// isNewFile_ ends up true.
			isNewFile_ = false;
			if (string.IsNullOrEmpty(newFilename))
			{
				workFileName_ = BERes.getString("STR_FILENAME_UNNAMED");
				isNewFile_ = true;
			}
			else
				workFileName_ = newFilename;

			if (!isFilenameValid(workFileName_))
				isNewFile_ = true;

			// Clearing before the load means a skipped or failed load leaves an empty collection.
			myBoards_.reset();
			showFilename();

			try
			{
				if (!isNewFile_)
					myBoards_.openFile(workFileName_, false);
			}
			catch (System.IO.InvalidDataException ide)
			{
				// BAIL / NOTIFY USER
				MessageBox.Show(this, ide.Message,
					BERes.getAppName(), MessageBoxButtons.OK, MessageBoxIcon.Error);

				// make sure there are no commands loaded....
				myBoards_.reset();
				// Both handlers show the message, clear the boards and rethrow, so OnNewBoards and
				// setDirty(false) run only after a successful load.
				throw;
			}
			catch (Exception e)
			{
				MessageBox.Show(null, e.Message,
					BERes.getAppName(), MessageBoxButtons.OK, MessageBoxIcon.Error);

				// make sure there are no commands loaded....
				myBoards_.reset();
				throw;
			}

			OnNewBoards();
			setDirty(false);
		}

		public void OnEnterListbox(object sender, EventArgs e)
		{
			OnLBSelectionChange(sender, e);
		}

		public void OnLeaveListbox(object sender, EventArgs e)
		{
			TextBox tb = getDescriptionTextbox();
			if (tb != null)
				tb.Text = "";
		}

		public void OnLBSelectionChange(object sender, EventArgs e)
		{
			Board bd;
			string s;
			boardListboxItem bli;

			TextBox tb = getDescriptionTextbox();
			if (tb != null)
			{
				// The handler assumes a ListBox sender holding boardListboxItem entries; any other
				// item type makes the cast throw.
				ListBox lb = (ListBox)sender;

				bli = (boardListboxItem)(lb.SelectedItem);
				s = "";
				if (bli != null)
				{
					bd = bli.boardHandle;

					// The stored description is passed through Boards.unEscapeString before
					// display; a null description leaves the box empty.
					if (bd.description != null)
						s = Boards.unEscapeString(bd.description);
				}

				tb.Text = s;
			}
		}
		#endregion common functions

		#region protected
		protected bool isBoardInUse(string boardName)
		{
			// A board counts as in use only while the work file is the default file and the name
			// matches boardInUse_.
			return defaultFileName_ == workFileName_ &&
				boardName == boardInUse_;
		}

		protected bool isFilenameValid(string filename)
		{
			return (!string.IsNullOrEmpty(filename) &&
				(filename != BERes.getString("STR_FILENAME_UNNAMED")));
		}

		/// <summary>
		/// This method iterates through the selected items of the listbox
		/// searching for boards that are inuse.  Any boards that are
		/// found to be in use are removed from the selection, and the
		/// user is alerted about the removal.
		/// </summary>
		/// <returns>Returns lbssOne if the listbox contains only
		/// one selected (valid) item
		/// Returns lbssMany if the listbox contains more than one
		/// selected (valid) item.
		/// Returns lbssZero if the listbox contains no selected (valid) items.
		/// </returns>
		protected lbSelectionState deselectBoardInUse(ListBox listbox)
		{
			boardListboxItem thisBoard;

			foreach (int i in listbox.SelectedIndices)
			{
				thisBoard = (boardListboxItem)listbox.Items[i];
				if (isBoardInUse(thisBoard.boardName))
				{
					MessageBox.Show(this,
						string.Format(BERes.getString("STR_BOARD_IN_USE"), thisBoard.boardName),
						BERes.getAppName(), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					listbox.SelectedItems.Remove(thisBoard);
				}
			}

			// Counted after the in-use boards are removed, so the result reflects only the
			// remaining selection.
			int selectedItemCount = listbox.SelectedItems.Count;

			return (selectedItemCount == 0) ? lbSelectionState.lbssZero :
				((selectedItemCount == 1) ? lbSelectionState.lbssOne :
				lbSelectionState.lbssMany);
		}

		virtual protected TextBox getFileNameTextbox()
		{
			return null;
		}

		virtual protected TextBox getDescriptionTextbox()
		{
			return null;
		}

		protected void showFilename()
		{
			TextBox tb = getFileNameTextbox();
			if (tb != null)
			{
				// MeasureText with ModifyString rewrites the string it is given into the shortened
				// path that fits the box; string.Copy makes a separate string so workFileName_
				// keeps the full name.
				string s = string.Copy(workFileName_);
				Size sz = new System.Drawing.Size(tb.Width, tb.Height);

				TextRenderer.MeasureText(s, tb.Font, sz,
					TextFormatFlags.ModifyString | TextFormatFlags.PathEllipsis);
				tb.Text = s;
			}
		}

		/// <summary>
		/// Virtual so derived forms can react to or replace dirty-state handling.
		/// </summary>
		virtual protected bool getDirty()
		{
			return dirtyFlag_;
		}

		virtual protected void setDirty(bool dirty)
		{
			dirtyFlag_ = dirty;
		}
		/// <summary>
		/// Called by openNewFile only after a load succeeds.
		/// </summary>
		virtual protected void OnNewBoards()
		{
		}
		#endregion protected
	}

}
