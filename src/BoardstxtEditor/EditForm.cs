/*
 * Edits one board entry in a modal dialog, with text boxes for the identifier, name and
 * description and a grid of parameter rows. On load, the template for the item type is read from a
 * profile, possibly after the user picks a type. Each template line becomes a fixed row carrying
 * its validation mask and help text, and the board's own lines then fill in values or become
 * custom rows. Grid events control which names can be edited, which rows can be deleted and what
 * help text appears in the rich text box. On OK every field is validated, the ID and name are made
 * unique among the boards, and the grid is written back into the board's lines. Under Mono the
 * list's last row stands in for the grid's new-row placeholder, and each handler that indexes the
 * list skips it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Diagnostics;

namespace BoardstxtEditor
{
public class EditForm : Form
{
    /// <summary>
    /// Holds the item-type templates; it is created and loaded in FormLoad and read by
    /// handleItemType, so it is null until the form loads.
    /// </summary>
    private ItemProfile profile_;
    /// <summary>
    /// This class only sets these backing fields to empty strings in the constructor.
    /// </summary>
    private string                 m_boardName;

    private string m_boardDescription;
    private string m_boardIdentifier;

    /// <summary>
    /// Starts as the collection's item type. handleItemType may replace it with the type the user
    /// picks, and OnIDChange shows it in the hint when the ID box is empty.
    /// </summary>
    protected string itemType_;
    /// <summary>
    /// The board being edited; FormLoad reads its lines and only OKButton_Click changes it, so
    /// Cancel leaves it as it was.
    /// </summary>
    protected Board myBoard_;
    /// <summary>
    /// Used on OK to make the edited ID and name unique.
    /// </summary>
    protected Boards myBoards_;

    private System.Windows.Forms.DataGridView ParameterGridView;
    private System.Windows.Forms.DataGridViewButtonColumn DeleteButton;
    private System.Windows.Forms.DataGridViewTextBoxColumn Parameter;
    private System.Windows.Forms.DataGridViewTextBoxColumn Value;
    private System.Windows.Forms.ErrorProvider errorProvider;
    private System.Windows.Forms.RichTextBox DescriptionLabel;
    private System.Windows.Forms.Panel DescriptionFrame;
    private System.Windows.Forms.Button OKButton;
    /// <summary>
    /// Because this field hides Form.CancelButton, InitializeComponent never sets the form's own
    /// CancelButton property; the button ends a modal dialog through its DialogResult of Cancel.
    /// </summary>
    private new System.Windows.Forms.Button CancelButton;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.TextBox NameTextbox;
    private System.Windows.Forms.TextBox DescTextBox;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.TextBox IDTextbox;
    private System.Windows.Forms.Label label4;
    /// <summary>
    /// Shows the hint built by OnIDChange and is also the control that errorProvider attaches ID
    /// errors to.
    /// </summary>
    private System.Windows.Forms.Label likeLabel;
    private System.ComponentModel.IContainer components;

    #region Constructors and housekeeping
    /// <summary>
    /// The list starts empty so the grid handlers can index it before FormLoad replaces it with the
    /// bound list.
    /// </summary>
    public EditForm(Boards boards, Board boardToEdit)
    {
        boardName = string.Empty;
        boardDescription = string.Empty;
        boardIdentifier = string.Empty;
        itemType_      = boards.itemType;
        myBoards_      = boards;
        myBoard_       = boardToEdit;
        gridParameterList_ = new BindingList<ParamGridRow>();
        InitializeComponent();

        // Fits the rich text box inside the frame's border: with the designer's frame at (12,382)
        // and 443x96, the box goes to (14,384) and 439x92, so the frame's single-line border stays
        // visible around it.
        Size sz;
        Point pdesc= DescriptionFrame.Location;
        pdesc.Offset(2,2);
        DescriptionLabel.Location = pdesc;
        sz = DescriptionFrame.Size;
        sz.Height -= 4;
        sz.Width  -= 4;
        DescriptionLabel.Size     = sz;
    }

    /// <summary>
    /// Read after the dialog closes, this reports the type chosen in handleItemType if the user was
    /// asked for one.
    /// </summary>
    public string itemType
    {
        get { return itemType_; }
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

    #region Properties

    protected string boardName {
        get { return m_boardName; }
        set { m_boardName = value; }
    }

    protected string boardDescription {
        get { return m_boardDescription; }
        set { m_boardDescription = value; }
    }

    protected string boardIdentifier {
        get { return m_boardIdentifier; }
        set { m_boardIdentifier = value; }
    }

    /// <summary>
    /// Returns the list the grid is bound to. Rows removed from it disappear from the grid through
    /// the BindingSource, and indexes into it match grid row indexes.
    /// </summary>
    protected BindingList<ParamGridRow> gridGetParamList()
    {
        return gridParameterList_;
    }

    private BindingList<ParamGridRow> gridParameterList_;

    #endregion

    #region Windows Form Designer generated code
    /// <summary>
    /// The Parameter and Value columns bind to ParamGridRow's name and value through
    /// DataPropertyName, and the delete column has none. The grid's cell and row events and each
    /// text box's Enter event are routed to the handlers below.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        this.ParameterGridView = new System.Windows.Forms.DataGridView();
        this.DeleteButton = new System.Windows.Forms.DataGridViewButtonColumn();
        this.Parameter = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.Value = new System.Windows.Forms.DataGridViewTextBoxColumn();
        this.OKButton = new System.Windows.Forms.Button();
        this.CancelButton = new System.Windows.Forms.Button();
        this.label1 = new System.Windows.Forms.Label();
        this.NameTextbox = new System.Windows.Forms.TextBox();
        this.DescTextBox = new System.Windows.Forms.TextBox();
        this.label2 = new System.Windows.Forms.Label();
        this.IDTextbox = new System.Windows.Forms.TextBox();
        this.label4 = new System.Windows.Forms.Label();
        this.likeLabel = new System.Windows.Forms.Label();
        this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
        this.DescriptionLabel = new System.Windows.Forms.RichTextBox();
        this.DescriptionFrame = new System.Windows.Forms.Panel();
        ((System.ComponentModel.ISupportInitialize)(this.ParameterGridView)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
        this.SuspendLayout();
        //
        // ParameterGridView
        //
        this.ParameterGridView.AllowUserToDeleteRows = false;
        this.ParameterGridView.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
        this.ParameterGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
        this.ParameterGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.DeleteButton,
            this.Parameter,
            this.Value});
        this.ParameterGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
        this.ParameterGridView.Location = new System.Drawing.Point(12, 141);
        this.ParameterGridView.MultiSelect = false;
        this.ParameterGridView.Name = "ParameterGridView";
        this.ParameterGridView.RowHeadersWidth = 25;
        this.ParameterGridView.RowTemplate.Height = 24;
        this.ParameterGridView.ShowCellToolTips = false;
        this.ParameterGridView.ShowEditingIcon = false;
        this.ParameterGridView.Size = new System.Drawing.Size(443, 240);
        this.ParameterGridView.TabIndex = 7;
        this.ParameterGridView.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.ParameterGridView_CellContentClick);
        this.ParameterGridView.CellEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.OnGridCellEnter);
        this.ParameterGridView.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.OnGridCellFormatting);
        this.ParameterGridView.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.OnGridCellPainting);
        this.ParameterGridView.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.OnGridCellValidating);
        this.ParameterGridView.RowEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.OnGridRowEnter);
        //
        // DeleteButton
        //
        this.DeleteButton.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
        this.DeleteButton.HeaderText = "";
        this.DeleteButton.Name = "DeleteButton";
        this.DeleteButton.Resizable = System.Windows.Forms.DataGridViewTriState.False;
        this.DeleteButton.Text = "DelButton";
        this.DeleteButton.Width = 30;
        //
        // Parameter
        //
        this.Parameter.DataPropertyName = "name";
        this.Parameter.HeaderText = "Parameter";
        this.Parameter.Name = "Parameter";
        this.Parameter.Width = 200;
        //
        // Value
        //
        this.Value.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
        this.Value.DataPropertyName = "value";
        this.Value.HeaderText = "Value";
        this.Value.Name = "Value";
        //
        // OKButton
        //
        this.OKButton.Location = new System.Drawing.Point(299, 480);
        this.OKButton.Name = "OKButton";
        this.OKButton.Size = new System.Drawing.Size(75, 27);
        this.OKButton.TabIndex = 10;
        this.OKButton.Text = "OK";
        this.OKButton.UseVisualStyleBackColor = true;
        this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
        //
        // CancelButton
        //
        this.CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.CancelButton.Location = new System.Drawing.Point(380, 480);
        this.CancelButton.Name = "CancelButton";
        this.CancelButton.Size = new System.Drawing.Size(75, 27);
        this.CancelButton.TabIndex = 11;
        this.CancelButton.Text = "Cancel";
        this.CancelButton.UseVisualStyleBackColor = true;
        //
        // label1
        //
        this.label1.AutoSize = true;
        this.label1.Location = new System.Drawing.Point(12, 13);
        this.label1.Name = "label1";
        this.label1.Size = new System.Drawing.Size(39, 13);
        this.label1.TabIndex = 0;
        this.label1.Text = "Name:";
        //
        // NameTextbox
        //
        this.NameTextbox.Location = new System.Drawing.Point(99, 10);
        this.NameTextbox.Name = "NameTextbox";
        this.NameTextbox.Size = new System.Drawing.Size(317, 22);
        this.NameTextbox.TabIndex = 1;
        this.NameTextbox.Enter += new System.EventHandler(this.OnTextboxEnter);
        //
        // DescTextBox
        //
        this.DescTextBox.Location = new System.Drawing.Point(99, 62);
        this.DescTextBox.Multiline = true;
        this.DescTextBox.Name = "DescTextBox";
        this.DescTextBox.Size = new System.Drawing.Size(356, 58);
        this.DescTextBox.TabIndex = 6;
        this.DescTextBox.Enter += new System.EventHandler(this.OnTextboxEnter);
        //
        // label2
        //
        this.label2.AutoSize = true;
        this.label2.Location = new System.Drawing.Point(12, 65);
        this.label2.Name = "label2";
        this.label2.Size = new System.Drawing.Size(69, 13);
        this.label2.TabIndex = 5;
        this.label2.Text = "Description:";
        //
        // IDTextbox
        //
        this.IDTextbox.Location = new System.Drawing.Point(99, 36);
        this.IDTextbox.Name = "IDTextbox";
        this.IDTextbox.Size = new System.Drawing.Size(136, 22);
        this.IDTextbox.TabIndex = 3;
        this.IDTextbox.TextChanged += new System.EventHandler(this.OnIDChange);
        this.IDTextbox.Enter += new System.EventHandler(this.OnTextboxEnter);
        this.IDTextbox.Validating += new System.ComponentModel.CancelEventHandler(this.OnValidateIDEdit);
        //
        // label4
        //
        this.label4.AutoSize = true;
        this.label4.Location = new System.Drawing.Point(12, 39);
        this.label4.Name = "label4";
        this.label4.Size = new System.Drawing.Size(57, 13);
        this.label4.TabIndex = 2;
        this.label4.Text = "Identifier:";
        //
        // likeLabel
        //
        this.likeLabel.AutoEllipsis = true;
        this.likeLabel.Location = new System.Drawing.Point(241, 39);
        this.likeLabel.Name = "likeLabel";
        this.likeLabel.Size = new System.Drawing.Size(175, 19);
        this.likeLabel.TabIndex = 4;
        this.likeLabel.Text = "like...";
        //
        // errorProvider
        //
        this.errorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
        this.errorProvider.ContainerControl = this;
        //
        // DescriptionLabel
        //
        this.DescriptionLabel.BackColor = System.Drawing.SystemColors.Control;
        this.DescriptionLabel.BorderStyle = System.Windows.Forms.BorderStyle.None;
        this.DescriptionLabel.Location = new System.Drawing.Point(12, 382);
        this.DescriptionLabel.Name = "DescriptionLabel";
        this.DescriptionLabel.ReadOnly = true;
        this.DescriptionLabel.Size = new System.Drawing.Size(443, 96);
        this.DescriptionLabel.TabIndex = 8;
        this.DescriptionLabel.Text = "";
        this.DescriptionLabel.LinkClicked += new System.Windows.Forms.LinkClickedEventHandler(this.OnDescriptionLinkClicked);
        //
        // DescriptionFrame
        //
        this.DescriptionFrame.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.DescriptionFrame.Location = new System.Drawing.Point(12, 382);
        this.DescriptionFrame.Name = "DescriptionFrame";
        this.DescriptionFrame.Size = new System.Drawing.Size(443, 96);
        this.DescriptionFrame.TabIndex = 9;
        //
        // EditForm
        //
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(467, 519);
        this.Controls.Add(this.DescriptionLabel);
        this.Controls.Add(this.likeLabel);
        this.Controls.Add(this.label4);
        this.Controls.Add(this.IDTextbox);
        this.Controls.Add(this.DescTextBox);
        this.Controls.Add(this.label2);
        this.Controls.Add(this.NameTextbox);
        this.Controls.Add(this.label1);
        this.Controls.Add(this.CancelButton);
        this.Controls.Add(this.OKButton);
        this.Controls.Add(this.ParameterGridView);
        this.Controls.Add(this.DescriptionFrame);
        this.Font = new System.Drawing.Font("Segoe UI", 8.25F);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.KeyPreview = true;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "EditForm";
        this.ShowIcon = false;
        this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
        this.Text = "Edit Item";
        this.Load += new System.EventHandler(this.FormLoad);
        ((System.ComponentModel.ISupportInitialize)(this.ParameterGridView)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();
    }
    #endregion

    #region Event handlers and validators
    /// <summary>
    /// Fills the controls and builds the parameter rows in two passes: template rows from the
    /// profile, then the board's own values. The list is bound to the grid only after both passes.
    /// </summary>
    private void FormLoad(object sender, EventArgs e)
    {
        BindingList<ParamGridRow> paramSource = new BindingList<ParamGridRow>();

        IDTextbox.Text          = myBoard_.boardID;
        NameTextbox.Text        = myBoard_.boardName;
        // The stored description is escaped; it is shown unescaped here and escaped again on OK.
        DescTextBox.Text        = Boards.unEscapeString(myBoard_.description);
        // Called directly because setting the ID text fires TextChanged only if the text changes,
        // and it does not change when the board's ID is empty.
        OnIDChange();

        profile_ = new ItemProfile();
        // Iteration cursor shared by getFirstLine and getNextLine; each loop below restarts it
        // through getFirstLine.
        Object bflPos=null;
        try
        {
            profile_.LoadProfile();
            // May show a selection dialog and change itemType_; a null result means no template
            // rows.
            Board profileBoard = handleItemType();

            if (profileBoard != null)
            {
                // Splits a template value into an optional bracketed mask and the rest as
                // description: "[abc]Some text" gives valid "abc" and desc "Some text", while
                // "Some text" leaves the valid group unmatched.
                Regex rxType = new Regex("(?:\\[(?<valid>[^\\]]*)\\])?(?<desc>.*)$");

                // Construct a paramlist from the profile item. 
                // The profile parameters will have the description set to the right value.
                BoardFileLine fromProfile;
                fromProfile=profileBoard.getFirstLine(ref bflPos);
                while (fromProfile != null)
                {
                    if (fromProfile.isComment())
                    {
                        // Comment. Do nothing.
                    }
                    else
                    {
                        ParamGridRow newparam= new ParamGridRow();
                        newparam.name     = fromProfile.parameter;
                        newparam.userDefined = false;
                        newparam. optional_   = false;

                        Match m = rxType.Match(fromProfile.value);
                        if (m.Success) {
                            if (m.Groups["valid"].Success) {
                                // Found something in the square brackets
                                newparam.validation = m.Groups["valid"].Value;
                            }
                            // Is this thing optional?
                            if (ItemProfile.validateValue(newparam.validation, string.Empty, false)==null)
                            {
                                // Found an empty value, since empty values are valid.
                                newparam.optional_ = true;
                            }
                            // Cleanup description.
                            newparam.description = Regex.Replace(m.Groups["desc"].Value, "\\\\n", "\\par ");
                        }

                        paramSource.Add(newparam);
                    }
                    fromProfile = profileBoard.getNextLine(bflPos);
                }
            }

            // Now loop through the menu. Fill in all values that are found in the profile. 
            // When it is not in the profile, add it as a custom value.
            BoardFileLine boardLine;
            // Second pass: each non-comment line of the board either fills a template row or
            // becomes a custom row.
            boardLine = myBoard_.getFirstLine(ref bflPos);

            while (boardLine != null)
            {
                if (boardLine.isComment())
                {
                    // Comment. Do nothing.
                }
                else
                {
                    bool found = false;
                    foreach (ParamGridRow g in paramSource)
                    {
                        // Names match without regard to case. The loop does not stop at the first
                        // match, so every template row with that name receives the value.
                        if (string.Compare(g.name, boardLine.parameter, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            found = true;
                            g.value = boardLine.value;
                            g.userDefined=false;
                        }
                    }
                    if (!found)
                    {
                        // Name and description are edited in the text boxes, so they are kept out
                        // of the custom rows here, and so are the empty lines that are not written.
                        if (boardLine.parameter != BERes.getBdNameParamID()
                        &&  boardLine.parameter != BERes.getBdDescParamID()
                        &&  !string.IsNullOrEmpty(boardLine.value))
                        {
                            // Add custom parameter to list.
                            ParamGridRow gnew = new ParamGridRow();
                            gnew.name     = boardLine.parameter;
                            gnew.value    = boardLine.value;
                            gnew.userDefined=true;
                            paramSource.Add(gnew);
                        }
                    }
                }
                boardLine = myBoard_.getNextLine(bflPos);
            }

            // Mono's DataGridView adds empty items to a bound list when its new-row placeholder is
            // entered, and throws when the row is left. Under Mono the grid adds no rows: the
            // list's last row stands in for the placeholder (see isNewRowStandIn).
            if (Type.GetType("Mono.Runtime") != null)
            {
                ParameterGridView.AllowUserToAddRows = false;
                paramSource.Add(new ParamGridRow());
            }
            // Without this, binding would add a column for every public property of ParamGridRow
            // next to the three designer columns.
            ParameterGridView.AutoGenerateColumns = false;
            BindingSource gridSource = new BindingSource();
            gridParameterList_ = paramSource;
            gridSource.DataSource   = paramSource;
            ParameterGridView.DataSource    = gridSource;

            // Only the names of custom rows and of the new-row placeholder can be edited. The
            // column is not read-only: under Mono that would lock every cell of it.
            foreach (DataGridViewRow row in ParameterGridView.Rows)
                row.Cells["Parameter"].ReadOnly = row.Index < paramSource.Count && !paramSource[row.Index].userDefined;
            ParameterGridView.EndEdit();
            ParameterGridView.Refresh();
        }
        catch (Exception ex)
        {
            // Any failure while loading the profile or building rows shows its message and closes
            // the form, so the caller does not get OK.
            MessageBox.Show(this, ex.Message, BERes.getAppName(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            this.Close();
            return;
        }
    }

    /// <summary>
    /// Writes nothing unless validateAllControls passes. Otherwise it makes the ID and name unique,
    /// rewrites existing lines, appends lines for new rows and closes with OK.
    /// </summary>
    private void OKButton_Click(object sender, EventArgs e)
    {
        if (!validateAllControls())
        {
            MessageBox.Show(this, BERes.getString("STR_ERRS_MSG"), BERes.getAppName(), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        } else
        {
            BindingList<ParamGridRow> pl = gridGetParamList();
            BoardFileLine boardLine;
            makeUniqueretval unique;
            int     randomKey;
            String                 warnings;

            // Rows matched to an existing line are stamped with this value, so only rows matched
            // during this call count as written.
            randomKey= new Random().Next();

            warnings = string.Empty;

            // The board's own ID and name are cleared before each uniqueness check, so if the
            // board is in myBoards_ its current values are not counted as duplicates.
            myBoard_.boardID   = ""; // NAUGHTY! 
            unique             = myBoards_.createUniqueString(IDTextbox.Text, BoardPropertyEnum.BoardProperty_boardID);
            myBoard_.boardID = unique.uniqueString;
            bool idWasDuplicate= unique.wasDuplicate;
            myBoard_.boardName = "";
            unique = myBoards_.createUniqueString(NameTextbox.Text, BoardPropertyEnum.BoardProperty_Name);
            myBoard_.boardName = unique.uniqueString;
            bool nameWasDuplicate= unique.wasDuplicate;

            if (nameWasDuplicate)
            {
                // The warning gives the entered value and the value actually stored; the ID
                // warning is appended after the name warning, so one message box reports both.
                warnings = string.Format(BERes.getString("STR_PARM_CHANGED"),BERes.getString("STR_BD_NAME"), NameTextbox.Text, myBoard_.boardName);
            }
            if (idWasDuplicate)
            {
                warnings += string.Format(BERes.getString("STR_PARM_CHANGED"),BERes.getString("STR_BD_ID"), IDTextbox.Text, myBoard_.boardID);
            }
            if (nameWasDuplicate || idWasDuplicate)
            {
                MessageBox.Show(this, warnings, BERes.getAppName(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }

            myBoard_.description = Boards.EscapeString(DescTextBox.Text);

            Object bflPos=null;
            boardLine = myBoard_.getFirstLine(ref bflPos);
            while (boardLine != null)
            {
                // The name and description lines take their values from the text boxes. Every
                // other non-comment line is first cleared and then refilled from a grid row of the
                // same name.
                if (boardLine.parameter == BERes.getBdNameParamID())
                {
                    boardLine.value = myBoard_.boardName;
                }
                else
                {
                    if (boardLine.parameter == BERes.getBdDescParamID())
                    {
                        boardLine.value = myBoard_.description;
                    }
                    else if (!boardLine.isComment())
                    {
                        // A line whose row was deleted or renamed is left empty, so it is no
                        // longer written.
                        boardLine.value = string.Empty;
                    }
                    // If several rows share a name, the last one's value wins, and all of them are
                    // stamped.
                    foreach (ParamGridRow pr in pl)
                    {
                        if (string.Compare(pr.name, boardLine.parameter, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            boardLine.value =  pr.value;
                            pr.used_ = randomKey;
                        }
                    }
                }
                boardLine = myBoard_.getNextLine(bflPos);
            }
            foreach (ParamGridRow pr in pl)
            {
                if (pr.used_ != randomKey && !isNewRowStandIn(pl.IndexOf(pr)))
                {
                    boardLine            = new BoardFileLine();
                    boardLine.boardID    = myBoard_.boardID;
                    boardLine.parameter  = pr.name;
                    boardLine.value      = pr.value;
                    myBoard_.addLine(boardLine, false);
                }
            }
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }

    /// <summary>
    /// Shows the row's help text as RTF: an optional row gets the bold optional notice and two
    /// paragraph breaks before its description. A null description adds nothing to the string.
    /// </summary>
    private void OnGridCellEnter(object sender, DataGridViewCellEventArgs e)
    {
        string desc;
        BindingList<ParamGridRow> pl=gridGetParamList();
        // The grid's new-row placeholder has no entry in the list, so indexes at or beyond Count
        // are skipped, and so is the row that stands in for it.
        if ((e.RowIndex>=0)
        &&  (e.RowIndex<pl.Count) && !isNewRowStandIn(e.RowIndex))
        {
            desc = "{\\rtf1 \\b0";
            if (pl[e.RowIndex].optional)
            {
                desc += string.Format("\\b {0}\\b0 \\par \\par ", BERes.getString("STR_IS_OPTIONAL"));
            }
            desc += pl[e.RowIndex].description;
            desc += " }";
            DescriptionLabel.Rtf    = desc;
        }
    }

    /// <summary>
    /// Picks the text for the hint label: the typed ID, else itemType_, else a default resource
    /// string. For example, an empty ID box with itemType_ "abc" formats the hint with "abc".
    /// </summary>
    private void OnIDChange()
    {
        string id;

        if (IDTextbox.Text.Length==0)
        {
            id = itemType_;
            if (id.Length==0)
            {
                id = BERes.getString("STR_LIKE_BOARDID_DFT");
            }
        } else
        {
            id = IDTextbox.Text;
        }
        likeLabel.Text = string.Format(BERes.getString("STR_LIKE_FORMAT"), id);
    }

    // Called when user edits identifiers.
    private void OnIDChange(object sender, EventArgs e)
    {
        OnIDChange();
    }

    /// <summary>
    /// Reapplies the name lock whenever a row is entered, which also covers rows added after
    /// FormLoad set it for the initial rows.
    /// </summary>
    private void OnGridRowEnter(object sender, DataGridViewCellEventArgs e)
    {
        // The new-row placeholder has no entry in the list.
        if (e.RowIndex >= gridGetParamList().Count) { return; }
        ParamGridRow pr = gridGetParamList()[e.RowIndex];

        ParameterGridView.Rows[e.RowIndex].Cells["Parameter"].ReadOnly = !pr.userDefined;
    }

    // We want to display Del in every delete button cell.
    private void OnGridCellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
    {
        DataGridViewColumn delCol = ParameterGridView.Columns["DeleteButton"];
        if (delCol != null && e.ColumnIndex == delCol.Index)
        {
            e.Value = "Del";
        }
    }

    // We want a special baseline for items that can be optional.
    private void OnGridCellPainting(object sender, DataGridViewCellPaintingEventArgs e)
    {
        DataGridViewColumn delCol = ParameterGridView.Columns["DeleteButton"];
        if (delCol!=null && e.ColumnIndex == delCol.Index && e.RowIndex >= 0)
        {
            BindingList<ParamGridRow> pl = gridGetParamList();
            bool optional = false;
            if (e.RowIndex>pl.Count) { return; }
            if (!ParameterGridView.Rows[e.RowIndex].IsNewRow && !isNewRowStandIn(e.RowIndex)) {
                ParamGridRow pr  = pl[e.RowIndex];
                optional = pr.optional;
                if (pr.userDefined) {
                    return;
                }
            }

            // Default painting.
            Rectangle r = e.ClipBounds;
            // Paints the background, including the selection colour when the cell is selected,
            // over the clip area.
            e.PaintBackground(r, true);

            if (optional)
            {
                StringFormat  format    = new StringFormat();
                format.Alignment        = StringAlignment.Center;
                format.LineAlignment    = StringAlignment.Center;
                RectangleF recf         = e.CellBounds;
                e.Graphics.DrawString(BERes.getString("STR_IS_OPTIONAL_SHORT"), DefaultFont,Brushes.Gray, recf, format);
                format.Dispose();
            }

            // Marks the cell as painted so the default button is not drawn over it.
            e.Handled = true;
        }
    }

    /// <summary>
    /// Deletes a row from the bound list only when it reports optional and is not a placeholder.
    /// The board's matching line is emptied only later on OK, because no row stamps it.
    /// </summary>
    private void ParameterGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
    {
        DataGridViewColumn delCol = ParameterGridView.Columns["DeleteButton"];
        if (delCol!=null && e.ColumnIndex == delCol.Index && e.RowIndex >= 0)
        {
            BindingList<ParamGridRow> pl = gridGetParamList();
            if (e.RowIndex>=pl.Count) { return; }
            ParamGridRow pr  = pl[e.RowIndex];
            if ((!ParameterGridView.Rows[e.RowIndex].IsNewRow)
            && ((pr.optional)) && !isNewRowStandIn(e.RowIndex))
            {
                // Can delete.
                pl.RemoveAt(e.RowIndex);
            }
        }
    }

    /// <summary>
    /// Checks every control without stopping at the first error, so all error marks appear at once;
    /// each message passes through error.err and hasError decides the result.
    /// </summary>
    private bool validateAllControls()
    {
        ErrorCollector  error       = new ErrorCollector();

        // Handle "main" controls

        errorProvider.SetError(NameTextbox, error.err(ItemProfile.validateValue(string.Empty, NameTextbox.Text, false)));
        // ID errors are shown beside the hint label rather than the ID box.
        errorProvider.SetError(likeLabel, error.err(ItemProfile.isValidID(IDTextbox.Text, false)));

        // Handle parameter rows

        int rowIdx = 0;
        // rowIdx follows list order, which is also the grid's row order because the grid is bound
        // to this list.
        foreach (ParamGridRow gr in gridParameterList_)
        {
            if (isNewRowStandIn(rowIdx))
            {
                // Typing into it adds the next one, so it is still empty.
            }
            else if (gr.userDefined)
            {
                // A custom row's name must pass the "param" mask, and its value must not be empty.
                ParameterGridView.Rows[rowIdx].Cells["Parameter"].ErrorText = error.err(ItemProfile.validateValue("param", gr.name, false));
                // Custom values don't have a mask, so test for empty either way.
                ParameterGridView.Rows[rowIdx].Cells["Value"].ErrorText     = error.err(ItemProfile.validateValue(string.Empty, gr.value, true));
            } else
            {
                // A template row is checked against its own mask, so an optional row passes when
                // empty.
                ParameterGridView.Rows[rowIdx].Cells["Value"].ErrorText     = error.err(ItemProfile.validateValue(gr.validation, gr.value, false));
            }
            ++rowIdx;
        }
        return (!error.hasError);
    }

    /// <summary>
    /// Gives immediate feedback when focus leaves the ID box; the whole form is checked again on
    /// OK.
    /// </summary>
    private void OnValidateIDEdit(object sender, CancelEventArgs e)
    {
        errorProvider.SetError(likeLabel, ItemProfile.isValidID(IDTextbox.Text, true));
    }

    /// <summary>
    /// Ignores rows beyond the list, read-only cells, the delete column and the grid's own
    /// placeholder. Otherwise it validates the typed text and writes it back trimmed.
    /// </summary>
    private void OnGridCellValidating(object sender, DataGridViewCellValidatingEventArgs e)
    {
        string validation;
        string newString;
        int    nFormat;

        BindingList<ParamGridRow> pl = gridGetParamList();
        if (e.RowIndex>=pl.Count)   { return; }

        ParamGridRow pr = pl[e.RowIndex];

        if (ParameterGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].ReadOnly)    { return; }
        if (ParameterGridView.Columns[e.ColumnIndex].Name == "Parameter")                   { nFormat = 1; }
        else if (ParameterGridView.Columns[e.ColumnIndex].Name == "Value")                  { nFormat = 2; }
        else                                                                                { return; }

        if (ParameterGridView.Rows[e.RowIndex].IsNewRow)                                    { return; }

        newString=(string)e.FormattedValue;

        // True when the cell had no error before this edit; it is passed to validateValue as its
        // third argument.
        bool doChangeGrid = string.IsNullOrEmpty(ParameterGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].ErrorText);
        if (nFormat == 1) { validation = "param";                   } /* A valid parameter. */
        else              { validation = pr.validation; }

        // e.Cancel is never set, so the user can leave an invalid cell; its error text stays until
        // the cell is validated again.
        ParameterGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].ErrorText = ItemProfile.validateValue(validation, newString, doChangeGrid);
        ParameterGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value     = newString.Trim();
        if (isNewRowStandIn(e.RowIndex) && newString.Trim().Length > 0) { pl.Add(new ParamGridRow()); }
    }

    #endregion

    #region Various private stuff
    // Under Mono the grid adds no rows itself: the list's last row is the new-row placeholder.
    private bool isNewRowStandIn(int rowIndex)
    {
        // Only the Mono branch of FormLoad turns off AllowUserToAddRows, so on other runtimes this
        // always returns false.
        return !ParameterGridView.AllowUserToAddRows && rowIndex == gridParameterList_.Count - 1;
    }

    // Check if the item type provided in itemType_ can be found in the profile. If not, let the user select a type from the profile.
    // Also remove a tilde at the beginning of the current item type.
    private Board handleItemType()
    {
        Board profileBoard;
        string candidate;

        // Remove leading tilde in item type.
        if (itemType_.StartsWith("~"))
        {
            candidate=itemType_.Substring(1);
        } else
        {
            candidate=itemType_;
        }
            
        profileBoard = null;
        if (candidate.Length>0)
        {
            profileBoard = profile_.findBoardByProperty(candidate, BoardPropertyEnum.BoardProperty_boardID, true);
        }
        if (profileBoard == null)
        {
            // Give the user the chance to select the board type.
            Board tempBoard= profile_.findBoardByProperty(candidate, BoardPropertyEnum.BoardProperty_boardID, false);
            BoardTypeSelectForm       frm= new BoardTypeSelectForm(profile_, tempBoard);

            // Blocks until the user closes the selection form; the choice is read before the form
            // is disposed.
            frm.ShowDialog();
            string newBoardType= frm.itemTypeSelected;
            frm.Dispose();
            itemType_= newBoardType;
            profileBoard = profile_.findBoardByProperty(newBoardType, BoardPropertyEnum.BoardProperty_boardID, false);
        }
        return profileBoard;
    }

    /// <summary>
    /// Opens the clicked link with the system's default handler for that link text.
    /// </summary>
    private void OnDescriptionLinkClicked(object sender, LinkClickedEventArgs e)
    {
        Process.Start(e.LinkText);
    }

    /// <summary>
    /// Shows plain help text for the focused text box, replacing any row description; a sender that
    /// is not one of the three text boxes leaves the text unchanged.
    /// </summary>
    private void OnTextboxEnter(object sender, EventArgs e)
    {
        string desc=null;
        if (sender == NameTextbox) {
            desc = "STR_NAME_TEXTBOX_DESCR";
        } else if (sender == IDTextbox) {
            desc = "STR_ID_TEXTBOX_DESCR";
        } else if (sender == DescTextBox) {
            desc = "STR_DESCR_TEXTBOX_DESCR";
        }

        if (desc != null) {
            DescriptionLabel.Text    = BERes.getString(desc);
        }
    }
    #endregion
}
}
