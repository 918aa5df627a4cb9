/*
 * Runs the main editing window: it loads one boards file into two list boxes, active and inactive,
 * and writes the boards back in the order those lists show. Every command that changes boards
 * first calls applyListOrder so the boards collection matches the lists. After the change it calls
 * boardsChanged, which refills both lists through OnNewBoards and marks the file dirty; the title
 * then shows a star. Choosing an item looks up a pinout picture for it. A one-second timer polls
 * the update check that the constructor starts. New, Open and closing the window first offer to
 * save unsaved changes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Media;
using System.Windows.Forms;

namespace BoardstxtEditor
{
	/// <summary>
	/// The main window: the active and inactive items of one boards file, and the commands on them.
	/// </summary>
	public class bdEditorMainForm : BdEditorFormCommon
	{
		/// <summary>
		/// One lookup serves every selection; OnShowPinout sets its board and MCU before each
		/// search.
		/// </summary>
		private PinoutImageList pinouts_;
		private UpdateChecker updateChecker_;
		/// <summary>
		/// Counts timer ticks. OnUpdateTimer stops the timer once the count passes 20, so at the
		/// 1000 ms interval the notice is polled at most 21 times.
		/// </summary>
		private int updateTicks_;

		private System.Windows.Forms.ToolStrip toolStrip;
		private System.Windows.Forms.Label ActiveLabel;
		private System.Windows.Forms.ListBox ActiveListBox;
		private System.Windows.Forms.Label InactiveLabel;
		private System.Windows.Forms.ListBox InactiveListBox;
		private System.Windows.Forms.PictureBox PinoutPictureBox;
		private System.Windows.Forms.Label FileLabel;
		private System.Windows.Forms.TextBox FileNameTextBox;
		private System.Windows.Forms.Label DescriptionLabel;
		private System.Windows.Forms.TextBox DescriptionTextBox;
		private System.Windows.Forms.Timer updateTimer;
		private System.ComponentModel.IContainer components;

		#region Constructors and housekeeping
		/// <summary>
		/// An empty fileName gives a new, unnamed file; the tests start the form this way.
		/// </summary>
		public bdEditorMainForm(string fileName, string boardInUse)
		{
			InitializeComponent();
			toolStrip.Renderer = new myToolstripRenderer();
			defaultFileName_ = fileName;
			boardInUse_ = boardInUse;
			// pinouts_ is created before the file is opened because OnShowPinout uses it whenever
			// a list selection changes.
			pinouts_ = new PinoutImageList();
			openFile(fileName);

			// Creating the form is enough to start the update check; the timer then polls its
			// result, and the update-notice tests rely on this without showing the form.
			updateChecker_ = new UpdateChecker();
			updateChecker_.checkForUpdates();
			updateTimer.Start();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Both list boxes allow extended multiple selection and share the same handlers. On each
		/// selection change they run OnLBSelectionChange before OnShowPinout. The timer is created
		/// stopped and started by the constructor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.toolStrip = new System.Windows.Forms.ToolStrip();
			this.ActiveLabel = new System.Windows.Forms.Label();
			this.ActiveListBox = new System.Windows.Forms.ListBox();
			this.InactiveLabel = new System.Windows.Forms.Label();
			this.InactiveListBox = new System.Windows.Forms.ListBox();
			this.PinoutPictureBox = new System.Windows.Forms.PictureBox();
			this.FileLabel = new System.Windows.Forms.Label();
			this.FileNameTextBox = new System.Windows.Forms.TextBox();
			this.DescriptionLabel = new System.Windows.Forms.Label();
			this.DescriptionTextBox = new System.Windows.Forms.TextBox();
			this.updateTimer = new System.Windows.Forms.Timer(this.components);
			((System.ComponentModel.ISupportInitialize)(this.PinoutPictureBox)).BeginInit();
			this.SuspendLayout();
			//
			// toolStrip
			//
			this.toolStrip.Font = new System.Drawing.Font("Segoe UI", 8.25F);
			this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			new System.Windows.Forms.ToolStripButton("New", null, this.OnNew),
			new System.Windows.Forms.ToolStripButton("Open", null, this.OnOpen),
			new System.Windows.Forms.ToolStripButton("Save", null, this.OnSave),
			new System.Windows.Forms.ToolStripButton("Save As", null, this.OnSaveAs),
			new System.Windows.Forms.ToolStripSeparator(),
			new System.Windows.Forms.ToolStripButton("Edit", null, this.OnEdit),
			new System.Windows.Forms.ToolStripButton("New Item", null, this.OnNewItem),
			new System.Windows.Forms.ToolStripButton("Duplicate", null, this.OnDuplicate),
			new System.Windows.Forms.ToolStripButton("Delete", null, this.OnDelete),
			new System.Windows.Forms.ToolStripButton("Activate", null, this.OnActivate),
			new System.Windows.Forms.ToolStripButton("Deactivate", null, this.OnDeactivate),
			new System.Windows.Forms.ToolStripSeparator(),
			new System.Windows.Forms.ToolStripButton("Import", null, this.OnImport),
			new System.Windows.Forms.ToolStripButton("Import from Clipboard", null, this.OnImportClipboard),
			new System.Windows.Forms.ToolStripButton("Copy", null, this.OnCopy),
			new System.Windows.Forms.ToolStripSeparator(),
			new System.Windows.Forms.ToolStripButton("About", null, this.OnAbout)});
			this.toolStrip.Name = "toolStrip";
			this.toolStrip.TabIndex = 0;
			//
			// ActiveLabel
			//
			this.ActiveLabel.AutoSize = true;
			this.ActiveLabel.Location = new System.Drawing.Point(12, 34);
			this.ActiveLabel.Name = "ActiveLabel";
			this.ActiveLabel.TabIndex = 1;
			this.ActiveLabel.Text = "Active items:";
			//
			// ActiveListBox
			//
			this.ActiveListBox.IntegralHeight = false;
			this.ActiveListBox.Location = new System.Drawing.Point(12, 52);
			this.ActiveListBox.Name = "ActiveListBox";
			this.ActiveListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.ActiveListBox.Size = new System.Drawing.Size(220, 300);
			this.ActiveListBox.TabIndex = 2;
			this.ActiveListBox.DoubleClick += new System.EventHandler(this.OnEdit);
			this.ActiveListBox.Enter += new System.EventHandler(this.OnEnterListbox);
			this.ActiveListBox.Leave += new System.EventHandler(this.OnLeaveListbox);
			this.ActiveListBox.SelectedIndexChanged += new System.EventHandler(this.OnLBSelectionChange);
			this.ActiveListBox.SelectedIndexChanged += new System.EventHandler(this.OnShowPinout);
			//
			// InactiveLabel
			//
			this.InactiveLabel.AutoSize = true;
			this.InactiveLabel.Location = new System.Drawing.Point(244, 34);
			this.InactiveLabel.Name = "InactiveLabel";
			this.InactiveLabel.TabIndex = 3;
			this.InactiveLabel.Text = "Inactive items:";
			//
			// InactiveListBox
			//
			this.InactiveListBox.IntegralHeight = false;
			this.InactiveListBox.Location = new System.Drawing.Point(244, 52);
			this.InactiveListBox.Name = "InactiveListBox";
			this.InactiveListBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.InactiveListBox.Size = new System.Drawing.Size(220, 300);
			this.InactiveListBox.TabIndex = 4;
			this.InactiveListBox.DoubleClick += new System.EventHandler(this.OnEdit);
			this.InactiveListBox.Enter += new System.EventHandler(this.OnEnterListbox);
			this.InactiveListBox.Leave += new System.EventHandler(this.OnLeaveListbox);
			this.InactiveListBox.SelectedIndexChanged += new System.EventHandler(this.OnLBSelectionChange);
			this.InactiveListBox.SelectedIndexChanged += new System.EventHandler(this.OnShowPinout);
			//
			// PinoutPictureBox
			//
			this.PinoutPictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.PinoutPictureBox.Location = new System.Drawing.Point(476, 52);
			this.PinoutPictureBox.Name = "PinoutPictureBox";
			this.PinoutPictureBox.Size = new System.Drawing.Size(300, 300);
			this.PinoutPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.PinoutPictureBox.TabStop = false;
			//
			// FileLabel
			//
			this.FileLabel.AutoSize = true;
			this.FileLabel.Location = new System.Drawing.Point(12, 367);
			this.FileLabel.Name = "FileLabel";
			this.FileLabel.TabIndex = 5;
			this.FileLabel.Text = "File:";
			//
			// FileNameTextBox
			//
			this.FileNameTextBox.Location = new System.Drawing.Point(99, 364);
			this.FileNameTextBox.Name = "FileNameTextBox";
			this.FileNameTextBox.ReadOnly = true;
			this.FileNameTextBox.Size = new System.Drawing.Size(677, 22);
			this.FileNameTextBox.TabIndex = 6;
			//
			// DescriptionLabel
			//
			this.DescriptionLabel.AutoSize = true;
			this.DescriptionLabel.Location = new System.Drawing.Point(12, 395);
			this.DescriptionLabel.Name = "DescriptionLabel";
			this.DescriptionLabel.TabIndex = 7;
			this.DescriptionLabel.Text = "Description:";
			//
			// DescriptionTextBox
			//
			this.DescriptionTextBox.Location = new System.Drawing.Point(99, 392);
			this.DescriptionTextBox.Multiline = true;
			this.DescriptionTextBox.Name = "DescriptionTextBox";
			this.DescriptionTextBox.ReadOnly = true;
			this.DescriptionTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.DescriptionTextBox.Size = new System.Drawing.Size(677, 80);
			this.DescriptionTextBox.TabIndex = 8;
			//
			// updateTimer
			//
			this.updateTimer.Interval = 1000;
			this.updateTimer.Tick += new System.EventHandler(this.OnUpdateTimer);
			//
			// bdEditorMainForm
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(788, 484);
			this.Controls.Add(this.DescriptionTextBox);
			this.Controls.Add(this.DescriptionLabel);
			this.Controls.Add(this.FileNameTextBox);
			this.Controls.Add(this.FileLabel);
			this.Controls.Add(this.PinoutPictureBox);
			this.Controls.Add(this.InactiveListBox);
			this.Controls.Add(this.InactiveLabel);
			this.Controls.Add(this.ActiveListBox);
			this.Controls.Add(this.ActiveLabel);
			this.Controls.Add(this.toolStrip);
			this.Font = new System.Drawing.Font("Segoe UI", 8.25F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.Name = "bdEditorMainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnFormClosing);
			((System.ComponentModel.ISupportInitialize)(this.PinoutPictureBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		#region File commands
		/// <summary>
		/// Opens the file; one that can't be read leaves a new, unnamed file after its error.
		/// </summary>
		public void openFile(string fileName)
		{
			// Any exception from opening falls back to an empty, unnamed file; the syntax-error
			// test shows that state after the error message.
			try
			{
				openNewFile(fileName);
			}
			catch (Exception)
			{
				openNewFile("");
			}
		}

		/// <summary>
		/// Writes the boards in the order the lists show them, active list first. Returns false
		/// when the file could not be written; the error is shown.
		/// </summary>
		public bool saveFile(string fileName)
		{
			try
			{
				// applyListOrder renumbers and sorts the boards first, so the written file follows
				// the lists, active list first.
				myBoards_.saveFileAs(fileName, applyListOrder());
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, BERes.getAppName(), MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			// The working name is taken from myBoards_.path after the write, not from the fileName
			// argument.
			workFileName_ = myBoards_.path;
			isNewFile_ = false;
			showFilename();
			setDirty(false);
			return true;
		}

		private bool save()
		{
			// A new file has no name yet, so saving it goes through the dialog.
			return isNewFile_ ? saveAs() : saveFile(workFileName_);
		}

		private bool saveAs()
		{
			SaveFileDialog dlg = new SaveFileDialog();
			dlg.Filter = "Text files (*.txt)|*.txt|All files (*.*)|*.*";
			dlg.FileName = isNewFile_ ? BERes.getString("STR_DEFAULT_FILENAME") : workFileName_;
			// The && short-circuits, so cancelling the dialog returns false without writing
			// anything.
			return dlg.ShowDialog(this) == DialogResult.OK && saveFile(dlg.FileName);
		}

		/// <summary>
		/// Asks whether to save unsaved changes; false when the user cancels or saving fails.
		/// </summary>
		private bool askSave()
		{
			if (!getDirty())
				return true;

			DialogResult answer = MessageBox.Show(this,
				string.Format("Save the changes to {0}?", workFileName_),
				BERes.getAppName(), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
			// Yes passes on the save result, so a failed or cancelled save stops the caller from
			// discarding; No allows it, Cancel returns false.
			if (answer == DialogResult.Yes)
				return save();
			return answer == DialogResult.No;
		}

		private void OnNew(object sender, EventArgs e)
		{
			if (askSave())
				openNewFile("");
		}

		private void OnOpen(object sender, EventArgs e)
		{
			if (!askSave())
				return;

			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = "Text files (*.txt)|*.txt|All files (*.*)|*.*";
			if (dlg.ShowDialog(this) == DialogResult.OK)
				openFile(dlg.FileName);
		}

		private void OnSave(object sender, EventArgs e)
		{
			save();
		}

		private void OnSaveAs(object sender, EventArgs e)
		{
			saveAs();
		}

		private void OnFormClosing(object sender, FormClosingEventArgs e)
		{
			// The window stays open when the user cancels or the save fails.
			if (!askSave())
				e.Cancel = true;
		}
		#endregion

		#region Item commands
		private ListBox focusedListbox()
		{
			// Anything other than the inactive list, including no focused list, counts as the
			// active list.
			return (ActiveControl == InactiveListBox) ? InactiveListBox : ActiveListBox;
		}

		private Board selectedBoard()
		{
			boardListboxItem bli = (boardListboxItem)focusedListbox().SelectedItem;
			// Null when nothing is selected; with several items selected, SelectedItem gives only
			// the first.
			return (bli == null) ? null : bli.boardHandle;
		}

		/// <summary>
		/// Numbers each board by its place in the lists, active list first, and sorts the boards
		/// so; returns them in that order.
		/// </summary>
		private List<Board> applyListOrder()
		{
			List<Board> order = new List<Board>();
			foreach (boardListboxItem bli in ActiveListBox.Items)
				order.Add(bli.boardHandle);
			foreach (boardListboxItem bli in InactiveListBox.Items)
				order.Add(bli.boardHandle);
			// Example: active A, B and inactive C get sortOrder 0, 1 and 2, and sortBoards then
			// orders the collection by these numbers.
			for (int i = 0; i < order.Count; i++)
				order[i].sortOrder = i;
			myBoards_.sortBoards();
			return order;
		}

		private void boardsChanged()
		{
			// The lists are refilled before the file is marked dirty; refilling clears the
			// selection, the picture and the description.
			OnNewBoards();
			setDirty(true);
		}

		private bool editBoard(Board bd)
		{
			using (EditForm frm = new EditForm(myBoards_, bd))
			{
				if (frm.ShowDialog(this) != DialogResult.OK)
					return false;

				// The item type chosen in the dialog is stored on the boards collection, so it
				// applies to the whole file.
				myBoards_.itemType = frm.itemType;
				return true;
			}
		}

		private void OnEdit(object sender, EventArgs e)
		{
			Board bd = selectedBoard();
			if (bd == null)
			{
				SystemSounds.Beep.Play();
				return;
			}
			// Renumbering before the dialog hands EditForm a collection in the same order as the
			// lists.
			applyListOrder();
			if (editBoard(bd))
				boardsChanged();
		}

		private void OnNewItem(object sender, EventArgs e)
		{
			Board bd = new Board();
			applyListOrder();
			if (editBoard(bd))
			{
				// The new board is placed by the selected board of the focused list, which is null
				// when nothing is selected.
				myBoards_.insertBoard(bd, selectedBoard());
				boardsChanged();
			}
		}

		private void OnDuplicate(object sender, EventArgs e)
		{
			applyListOrder();
			foreach (boardListboxItem bli in focusedListbox().SelectedItems)
				myBoards_.insertBoard(bli.boardHandle, bli.boardHandle);
			boardsChanged();
		}

		private void OnDelete(object sender, EventArgs e)
		{
			ListBox lb = focusedListbox();
			// If no selection is left once the board in use is deselected, nothing is deleted and
			// the file stays clean.
			if (deselectBoardInUse(lb) == lbSelectionState.lbssZero)
				return;

			applyListOrder();
			foreach (boardListboxItem bli in lb.SelectedItems)
				myBoards_.deleteBoard(bli.boardHandle);
			boardsChanged();
		}

		private void moveBoards(ListBox lbFrom, ListBox lbTo, BoardState newState)
		{
			if (deselectBoardInUse(lbFrom) == lbSelectionState.lbssZero)
				return;

			// A move does not refill through boardsChanged; it only marks the file dirty, which
			// the Deactivate test sees as the star in the title.
			moveBoardsBetweenListboxes(lbFrom, lbTo, newState);
			setDirty(true);
		}

		private void OnActivate(object sender, EventArgs e)
		{
			moveBoards(InactiveListBox, ActiveListBox, BoardState.bdsActive);
		}

		private void OnDeactivate(object sender, EventArgs e)
		{
			moveBoards(ActiveListBox, InactiveListBox, BoardState.bdsInactive);
		}
		#endregion

		#region Import and clipboard
		private void importBoards(bool clipboardMode)
		{
			using (ImportForm frm = new ImportForm(clipboardMode))
			{
				// A null import result is treated like a cancel: nothing is added and the file
				// stays clean, as the empty-clipboard test shows.
				if (frm.ShowDialog(this) != DialogResult.OK || frm.getImportBoards() == null)
					return;

				applyListOrder();
				Boards bds = frm.getImportBoards();
				object pos = null;
				// getFirstBoard sets the cursor pos by ref and getNextBoard continues from it; the
				// loop ends on null.
				for (Board bd = bds.getFirstBoard(ref pos); bd != null; bd = bds.getNextBoard(pos))
					myBoards_.addBoard(bd);
				boardsChanged();
			}
		}

		private void OnImport(object sender, EventArgs e)
		{
			importBoards(false);
		}

		private void OnImportClipboard(object sender, EventArgs e)
		{
			importBoards(true);
		}

		private void OnCopy(object sender, EventArgs e)
		{
			ListBox lb = focusedListbox();
			if (lb.SelectedItems.Count == 0)
			{
				SystemSounds.Beep.Play();
				return;
			}

			StringWriter sw = new StringWriter();
			// Each selected board is written in file form, so the clipboard holds text that Import
			// from Clipboard can read back.
			foreach (boardListboxItem bli in lb.SelectedItems)
				myBoards_.writeBoardToFile(sw, bli.boardHandle);
			Clipboard.SetText(sw.ToString());
		}
		#endregion

		#region Pinout, about and update notice
		private void OnShowPinout(object sender, EventArgs e)
		{
			// sender is the list whose selection changed, which need not be the focused list.
			boardListboxItem bli = (boardListboxItem)((ListBox)sender).SelectedItem;
			PinoutImage pi = null;
			if (bli != null)
			{
				Board bd = bli.boardHandle;
				pinouts_.setBoardAndMCU(bd.getParamValue("build.mcu"), bd.boardID, bd.boardName);
				PinoutImageList.imageChoice found = pinouts_.findMatchingImage();
				// When both kinds of picture match, the board picture wins over the MCU picture.
				if (found == PinoutImageList.imageChoice.BoardsOnly || found == PinoutImageList.imageChoice.MCUsAndBoards)
					pi = pinouts_.boardImage;
				else if (found == PinoutImageList.imageChoice.MCUsOnly)
					pi = pinouts_.mcuImage;
			}
			// Read through a stream: Mono's Image.FromFile fails on the backslash paths.
			PinoutPictureBox.Image = (pi == null) ? null :
				Image.FromStream(new MemoryStream(File.ReadAllBytes(pi.filename)));
		}

		private void OnAbout(object sender, EventArgs e)
		{
			using (AboutDialog dlg = new AboutDialog())
				dlg.ShowDialog(this);
		}

		/// <summary>
		/// Gives the update notice its chance once the download is back; the download gives up
		/// after 15 seconds.
		/// </summary>
		private void OnUpdateTimer(object sender, EventArgs e)
		{
			// The last poll still runs on the tick that stops the timer.
			if (++updateTicks_ > 20)
				updateTimer.Stop();
			updateChecker_.showNotifierForm();
		}
		#endregion

		#region overrides
		protected override void OnNewBoards()
		{
			FillListBox(ActiveListBox, myBoards_, BoardState.bdsActive);
			FillListBox(InactiveListBox, myBoards_, BoardState.bdsInactive);
			// The lists are left with no selection, for which Mono raises no SelectedIndexChanged.
			PinoutPictureBox.Image = null;
			DescriptionTextBox.Text = "";
		}

		protected override TextBox getFileNameTextbox()
		{
			return FileNameTextBox;
		}

		protected override TextBox getDescriptionTextbox()
		{
			return DescriptionTextBox;
		}

		protected override void setDirty(bool dirty)
		{
			base.setDirty(dirty);
			// Example: a working file boards.txt with dirty true gives "boards.txt* - " followed
			// by the app name, the title the tests expect.
			Text = string.Format("{0}{1} - {2}", Path.GetFileName(workFileName_), dirty ? "*" : "", BERes.getAppName());
		}
		#endregion
	}
}
