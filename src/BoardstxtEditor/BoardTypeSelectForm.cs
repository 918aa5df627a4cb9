using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BoardstxtEditor
{
	/// <summary>
	/// Lists the profile's boards plus a trailing "Other" entry and preselects the guessed board;
	/// itemTypeSelected holds the chosen board's ID, or stays empty when "Other" is chosen.
	/// </summary>
	public class BoardTypeSelectForm : Form
	{
		// *** event handlers
		private void OnFormLoad(object sender, System.EventArgs e)
		{
			Board boardEntry;
			int selectEntry = -1;

			// Iteration state kept by the profile between calls
			object enumerator = null;

			// The enumerator object is filled by getFirstBoard and must be passed unchanged to
			// every getNextBoard call.
			boardEntry = myProfile_.getFirstBoard(ref enumerator);

			// if we found any entries add them to the list
			if (boardEntry != null)
			{
				do
				{
					// Add a single board to the combo box
					//
					int index = ComboBox1.Items.Add(boardEntry);
					// Compared by reference, so the guessed board must be the same instance the
					// profile returns.
					if (guessedBoard_ == boardEntry)
					{
						// found the guessed board, select it
						selectEntry = index;
					}

					boardEntry = myProfile_.getNextBoard(enumerator);
				} while (boardEntry != null);
			}

			// add the "Other" item type
			ComboBox1.Items.Add(BERes.getString("STR_ITEMTYPE_OTHER"));

			// prepare the selection index
			int idx = (selectEntry<0 ? 0 : selectEntry);
			// With no guessed match, index 0 is chosen: the first board, or "Other" when the
			// profile has no boards.
			ComboBox1.SelectedIndex = idx;
		}

		private void OnFormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			// Collect the values from the combobox 
			//
			object sel = ComboBox1.SelectedItem;
			// The exact type check means "Other" (a string) leaves itemTypeSelected at its empty
			// default.
			if (sel != null && sel.GetType() == typeof(Board))
			{
				Board selBoard = (Board)sel;
				// record the selection
				itemTypeSelected = selBoard.boardID;
			}
		}

		// *** UI storage
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox ComboBox1;
		private System.Windows.Forms.Button OKButton;
		private System.Windows.Forms.Label label2;
        private string itemTypeSelected_;

		// stores the profile we retrieved matching boards from
		protected ItemProfile myProfile_;

		// stores the board we auto-detected for the file we're currently opening
		protected Board guessedBoard_;

		private System.ComponentModel.Container components = null;

		public BoardTypeSelectForm(ItemProfile profile, Board guessedBoard)
		{
			// Required for Windows Form Designer support
			InitializeComponent();

			// Empty string is the result when the dialog closes without a board selected.
			this.itemTypeSelected = string.Empty;
			this.myProfile_ = profile;
			this.guessedBoard_ = guessedBoard;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		public string itemTypeSelected
		{
			get { return this.itemTypeSelected_ ; }
			set { this.itemTypeSelected_ = value; }
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.label1 = new System.Windows.Forms.Label();
            this.ComboBox1 = new System.Windows.Forms.ComboBox();
            this.OKButton = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Segoe UI", 12F);
            this.label1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(51)))), ((int)(((byte)(153)))));
            this.label1.Location = new System.Drawing.Point(10, 18);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(217, 42);
            this.label1.TabIndex = 0;
            this.label1.Text = "Please select the type of items\r\nthis file contains:";
            // 
            // ComboBox1
            // 
            this.ComboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ComboBox1.FormattingEnabled = true;
            this.ComboBox1.Location = new System.Drawing.Point(83, 93);
            this.ComboBox1.Name = "ComboBox1";
            this.ComboBox1.Size = new System.Drawing.Size(190, 21);
            this.ComboBox1.TabIndex = 2;
            // 
            // OKButton
            // 
            this.OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OKButton.Location = new System.Drawing.Point(198, 152);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(75, 27);
            this.OKButton.TabIndex = 3;
            this.OKButton.Text = "OK";
            this.OKButton.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 96);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(57, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Item type:";
            // 
            // BoardTypeSelectForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(285, 196);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.ComboBox1);
            this.Controls.Add(this.label1);
            this.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BoardTypeSelectForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Select Item Type";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnFormClosing);
            this.Load += new System.EventHandler(this.OnFormLoad);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}
}
