/*
 * Loads boards from a chosen text file or, in clipboard mode, from the clipboard, and lets the
 * user check which ones to import. On load, file mode opens the file dialog at once. Clipboard
 * mode instead hides the file row, moves the list up and loads "[Clipboard]" through the inherited
 * openNewFile. The OnNewBoards override fills the list from myBoards_, passing BS_MARKED. The
 * three-state all box and the item checks keep each other in step, and OK gathers the checked
 * boards into importBoards_ for getImportBoards.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using BoardstxtEditor;


namespace BoardstxtEditor
{
	public class ImportForm : BdEditorFormCommon
	{
		/// <summary>
		/// Set while OnItemChecked writes AllCheckBox, so Checkbox_OnCheckStateChanged ignores that
		/// change instead of re-setting every item.
		/// </summary>
		protected bool eventFromListbox_;

		/// <summary>
		/// Index of the previous list selection, -1 when there is none; it anchors shift-click
		/// range checking.
		/// </summary>
		protected int lbPrevSelectItem_;

		protected bool clipboardMode_;

		/// <summary>
		/// Stays null unless OK finds at least one checked item, so callers must handle null.
		/// </summary>
		protected Boards importBoards_;

		private ToolTip toolTip1;

		private Button OpenButton;

		private Label FileLabel;

		private TextBox FileName;

		private Button OKButton;

		private Button Cancel;

		private CheckedListBox BoardsListBox;

		private CheckBox AllCheckBox;

		private Label LabelLBTitle;

		private Label label3;

		private OpenFileDialog openFileDialog;

		private IContainer components;

		public ImportForm(bool clipboardMode)
		{
			try
			{
				this.InitializeComponent();
				this.eventFromListbox_ = false;
				this.clipboardMode_ = clipboardMode;
				this.lbPrevSelectItem_ = -1;
				this.importBoards_ = null;
			}
			catch
			{
				// If building the controls throws, the partly built form is disposed before
				// rethrowing.
				base.Dispose(true);
				throw;
			}
		}

		private void Checkbox_OnCheckStateChanged(object sender, EventArgs e)
		{
			if (!this.eventFromListbox_)
			{
				CheckBox checkBox = (CheckBox)sender;
				// A user click cycles a three-state box into Indeterminate: from Checked on .NET,
				// which turns it into Unchecked, from Unchecked on Mono, which turns it into
				// Checked, so clicking only toggles between all and none.
				if (checkBox.CheckState == CheckState.Indeterminate)
				{
					checkBox.CheckState = (this.BoardsListBox.CheckedItems.Count == 0) ? CheckState.Checked : CheckState.Unchecked;
				}
				this.BoardsListBox.BeginUpdate();
				// The state is read once because each SetItemCheckState raises ItemCheck, and
				// OnItemChecked rewrites AllCheckBox, for example to Indeterminate partway through
				// the loop.
				CheckState checkState = checkBox.CheckState;
				for (int i = this.BoardsListBox.Items.Count - 1; i >= 0; i--)
				{
					this.BoardsListBox.SetItemCheckState(i, checkState);
				}
				this.BoardsListBox.EndUpdate();
			}
		}

		private void FormLoad(object sender, EventArgs e)
		{
			if (this.clipboardMode_)
			{
				this.FileLabel.Visible = false;
				this.FileName.Visible = false;
				this.OpenButton.Visible = false;
				int top = this.FileLabel.Location.Y;
				top = Math.Min(top, this.FileName.Location.Y);
				top = Math.Min(top, this.OpenButton.Location.Y);
				// y is the gap from the top of the hidden file row to the list title. With the
				// designer values, top is min(31, 28, 23) = 23 and y = 71 - 23 = 48, so the list
				// moves from 91 to 43 and grows from 172 to 220.
				int y = this.LabelLBTitle.Location.Y - top;
				Point location = this.LabelLBTitle.Location;
				location.Y = location.Y - y;
				this.LabelLBTitle.Location = location;
				location = this.BoardsListBox.Location;
				location.Y = location.Y - y;
				this.BoardsListBox.Location = location;
				// Turned off so the list keeps the exact enlarged height instead of snapping to
				// whole rows.
				this.BoardsListBox.IntegralHeight = false;
				Size size = this.BoardsListBox.Size;
				size.Height = size.Height + y;
				this.BoardsListBox.Size = size;
				this.Text = BERes.getString("STR_CAPTION_IMPORT_CLPBRD");
				try
				{
					this.openNewFile("[Clipboard]");
				}
				catch (Exception)
				{
					// A failed load closes the dialog, and importBoards_ stays null.
					base.Close();
				}
			}
			else
			{
				this.OpenButton_Click(sender, e);
			}
		}

		public Boards getImportBoards()
		{
			return this.importBoards_;
		}

		protected override TextBox getFileNameTextbox()
		{
			return this.FileName;
		}

		private void ReleaseComponents()
		{
			if (this.components != null)
			{
				this.components.Dispose();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					this.ReleaseComponents();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

		private void InitializeComponent()
		{
			this.components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ImportForm));
			this.OpenButton = new Button();
			this.FileLabel = new Label();
			this.FileName = new TextBox();
			this.OKButton = new Button();
			this.Cancel = new Button();
			this.BoardsListBox = new CheckedListBox();
			this.AllCheckBox = new CheckBox();
			this.LabelLBTitle = new Label();
			this.label3 = new Label();
			this.openFileDialog = new OpenFileDialog();
			this.toolTip1 = new ToolTip(this.components);
			this.SuspendLayout();
			this.OpenButton.Image = (Image)resources.GetObject("OpenButton.Image");
			this.OpenButton.Location = new Point(311, 23);
			this.OpenButton.Name = "OpenButton";
			this.OpenButton.Size = new Size(29, 29);
			this.OpenButton.TabIndex = 1;
			this.toolTip1.SetToolTip(this.OpenButton, "Open a file");
			this.OpenButton.UseVisualStyleBackColor = true;
			this.OpenButton.Click += new EventHandler(this.OpenButton_Click);
			this.FileLabel.AutoSize = true;
			this.FileLabel.Location = new Point(25, 31);
			this.FileLabel.Name = "FileLabel";
			this.FileLabel.Size = new Size(28, 13);
			this.FileLabel.TabIndex = 2;
			this.FileLabel.Text = "&File:";
			this.FileName.BorderStyle = BorderStyle.FixedSingle;
			this.FileName.Location = new Point(59, 28);
			this.FileName.Name = "FileName";
			this.FileName.ReadOnly = true;
			this.FileName.Size = new Size(237, 22);
			this.FileName.TabIndex = 0;
			this.toolTip1.SetToolTip(this.FileName, "Path of the import file");
			this.OKButton.DialogResult = DialogResult.OK;
			this.OKButton.Location = new Point(193, 325);
			this.OKButton.Name = "OKButton";
			this.OKButton.Size = new Size(75, 27);
			this.OKButton.TabIndex = 7;
			this.OKButton.Text = "OK";
			this.toolTip1.SetToolTip(this.OKButton, "Close form and import selected items");
			this.OKButton.UseVisualStyleBackColor = true;
			this.OKButton.Click += new EventHandler(this.OKButton_Click);
			this.Cancel.DialogResult = DialogResult.Cancel;
			this.Cancel.Location = new Point(274, 325);
			this.Cancel.Name = "Cancel";
			this.Cancel.Size = new Size(75, 27);
			this.Cancel.TabIndex = 8;
			this.Cancel.Text = "Cancel";
			this.toolTip1.SetToolTip(this.Cancel, "Cancel operation");
			this.Cancel.UseVisualStyleBackColor = true;
			this.BoardsListBox.CheckOnClick = true;
			this.BoardsListBox.FormattingEnabled = true;
			this.BoardsListBox.IntegralHeight = false;
			this.BoardsListBox.Location = new Point(59, 91);
			this.BoardsListBox.Name = "BoardsListBox";
			this.BoardsListBox.Size = new Size(237, 172);
			this.BoardsListBox.TabIndex = 4;
			this.BoardsListBox.ThreeDCheckBoxes = true;
			this.BoardsListBox.ItemCheck += new ItemCheckEventHandler(this.OnItemChecked);
			this.BoardsListBox.SelectedIndexChanged += new EventHandler(this.Checkbox_OnSelectedItemChange);
			this.AllCheckBox.AutoSize = true;
			this.AllCheckBox.Location = new Point(62, 272);
			this.AllCheckBox.Name = "AllCheckBox";
			this.AllCheckBox.Size = new Size(119, 17);
			this.AllCheckBox.TabIndex = 6;
			this.AllCheckBox.Text = "Select/Deselect All";
			this.AllCheckBox.ThreeState = true;
			this.toolTip1.SetToolTip(this.AllCheckBox, "Select/deselect all items");
			this.AllCheckBox.UseVisualStyleBackColor = true;
			this.AllCheckBox.CheckStateChanged += new EventHandler(this.Checkbox_OnCheckStateChanged);
			this.LabelLBTitle.AutoSize = true;
			this.LabelLBTitle.Location = new Point(56, 71);
			this.LabelLBTitle.Name = "LabelLBTitle";
			this.LabelLBTitle.Size = new Size(151, 13);
			this.LabelLBTitle.TabIndex = 3;
			this.LabelLBTitle.Text = "Check Items to be imported:";
			this.label3.BorderStyle = BorderStyle.FixedSingle;
			this.label3.Location = new Point(59, 264);
			this.label3.Name = "label3";
			this.label3.Size = new Size(237, 31);
			this.label3.TabIndex = 5;
			this.openFileDialog.FileName = "openFileDialog";
			this.AutoScaleDimensions = new SizeF(6f, 13f);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(361, 364);
			this.Controls.Add(this.LabelLBTitle);
			this.Controls.Add(this.AllCheckBox);
			this.Controls.Add(this.BoardsListBox);
			this.Controls.Add(this.Cancel);
			this.Controls.Add(this.OKButton);
			this.Controls.Add(this.OpenButton);
			this.Controls.Add(this.FileLabel);
			this.Controls.Add(this.FileName);
			this.Controls.Add(this.label3);
			this.Font = new Font("Segoe UI", 8.25f);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ImportForm";
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Import from File";
			this.Load += new EventHandler(this.FormLoad);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private void OKButton_Click(object sender, EventArgs e)
		{
			foreach (boardListboxItem item in this.BoardsListBox.CheckedItems)
			{
				if (this.importBoards_ == null)
				{
					this.importBoards_ = new Boards();
				}
				this.importBoards_.addBoard(item.boardHandle);
			}
		}

		protected override void OnNewBoards()
		{
			BdEditorFormCommon.FillListBox(this.BoardsListBox, this.myBoards_, BoardState.BS_MARKED);
		}

		private void OnItemChecked(object sender, ItemCheckEventArgs e)
		{
			// ItemCheck fires before the change is applied, so the count is the old one and is
			// adjusted by the pending change. Example: with 3 items and 2 checked, checking the
			// third gives 3, which equals Items.Count, so the all box becomes Checked.
			int checkedItems = this.BoardsListBox.CheckedItems.Count;
			if (e.CurrentValue != e.NewValue)
			{
				if (e.NewValue == CheckState.Checked)
				{
					checkedItems++;
				}
				else
				{
					checkedItems--;
				}
			}
			this.eventFromListbox_ = true;
			if (checkedItems <= 0)
			{
				this.AllCheckBox.CheckState = CheckState.Unchecked;
			}
			else if (checkedItems < this.BoardsListBox.Items.Count)
			{
				this.AllCheckBox.CheckState = CheckState.Indeterminate;
			}
			else
			{
				this.AllCheckBox.CheckState = CheckState.Checked;
			}
			this.eventFromListbox_ = false;
		}

		private void OpenButton_Click(object sender, EventArgs e)
		{
			this.openFileDialog.FileName = BERes.getString("STR_DEFAULT_FILENAME");
			this.openFileDialog.AddExtension = true;
			this.openFileDialog.DefaultExt = "txt";
			this.openFileDialog.Filter = "Text files (*.txt)|*.txt|All files (*.*)|*.*";
			this.openFileDialog.FilterIndex = 1;
			this.openFileDialog.Title = BERes.getString("STR_IMPORTFILE_CAPTION");
			if (this.openFileDialog.ShowDialog() == DialogResult.OK)
			{
				try
				{
					this.openNewFile(this.openFileDialog.FileName);
				}
				catch (Exception)
				{
					base.Close();
				}
			}
			// This runs even after a cancelled or failed load. A change to Checked checks every
			// loaded item through Checkbox_OnCheckStateChanged.
			this.AllCheckBox.CheckState = CheckState.Checked;
		}

		private void Checkbox_OnSelectedItemChange(object sender, EventArgs e)
		{
			// Only Shift on its own qualifies. The items from the previous selection to this one
			// are checked inclusively, in either direction.
			if (Control.ModifierKeys == Keys.Shift)
			{
				int first = this.lbPrevSelectItem_;
				if (first >= 0)
				{
					int last = this.BoardsListBox.SelectedIndex;
					if (first > last)
					{
						int swap = last;
						last = first;
						first = swap;
					}
					for (int i = first; i <= last; i++)
					{
						this.BoardsListBox.SetItemCheckState(i, CheckState.Checked);
					}
				}
			}
			// Updated on every selection change, so the next shift-click uses this index as its
			// anchor.
			this.lbPrevSelectItem_ = this.BoardsListBox.SelectedIndex;
		}
	}
}
