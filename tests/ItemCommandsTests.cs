/*
 * These xUnit tests drive the edit, new item, duplicate, delete, deactivate and activate commands
 * through the main window and its dialogs, then check the lists and the saved text. Each test sets
 * up its dialog handlers with Ui.WhenShown before clicking the command. The click only returns
 * once the dialogs it opens have closed, and the handlers' timers tick inside those dialogs'
 * message loops. Rows reaches the parameter list behind the edit dialog's grid, so a test can read
 * and change rows without going through the cells.
 */
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BoardstxtEditor;
using Xunit;

public class ItemCommandsTests
{
    /// <summary>
    /// Unwraps the grid's BindingSource to reach the underlying list. The cast throws if the grid
    /// is bound any other way.
    /// </summary>
    static BindingList<ParamGridRow> Rows(EditForm edit)
    {
        return (BindingList<ParamGridRow>)((BindingSource)Ui.Get<DataGridView>(edit, "ParameterGridView").DataSource).DataSource;
    }

    [Fact]
    public void EditPicksTheItemTypeFillsTheGridAndSavesTheChanges()
    {
        // The item-type header is removed, so the edit command must ask for a type first.
        bdEditorMainForm form = Ui.Open(Ui.BoardsFile.Replace("# @itemType@=board\n", ""));
        Ui.Select(form, "ActiveListBox", "Arduino Uno");
        string typeShown = null, message = null;
        ParamGridRow[] rows = null;
        Ui.WhenShown<BoardTypeSelectForm>(select =>
        {
            typeShown = Ui.Get<ComboBox>(select, "ComboBox1").Text;
            // Registered from inside the type dialog's handler, so it only starts polling after
            // that dialog is shown and answered.
            Ui.WhenShown<EditForm>(edit =>
            {
                rows = Rows(edit).ToArray();
                // Changed through the bound row rather than a cell, so the test needs no grid
                // editing.
                rows.Single(r => r.name == "upload.speed").value = "57600";
                Ui.Get<TextBox>(edit, "NameTextbox").Text = "Arduino Diecimila";
                // Answers the message that a duplicate name produces before the OK click, which
                // raises it.
                Ui.AnswerMessage(DialogResult.OK, m => message = m);
                Ui.Get<Button>(edit, "OKButton").PerformClick();
            });
            Ui.Get<Button>(select, "OKButton").PerformClick();
        });
        Ui.Click(form, "Edit");

        Assert.Equal("Board", typeShown);
        Assert.Equal("arduino", rows.Single(r => r.name == "upload.protocol").value);
        // A parameter that the uno item does not set still gets a row, with an empty value.
        Assert.Equal("", rows.Single(r => r.name == "build.variant").value);
        Assert.True(rows.Single(r => r.name == "custom.thing").userDefined);
        // "Arduino Diecimila" already names another item, so the rename gets a " (2)" counter.
        Assert.Equal("The name \"Arduino Diecimila\" is already in use: \"Arduino Diecimila (2)\" is used instead.\r\n", message);
        Assert.Equal("Arduino Diecimila (2)", Ui.Items(form, "ActiveListBox")[0]);
        // The asterisk after the file name marks unsaved changes in the title.
        Assert.StartsWith("boards.txt*", form.Text);
        string saved = Ui.Save(form);
        // The header removed at open is written back on save, which follows from the type picked
        // in the dialog.
        Assert.StartsWith("# @itemType@=board\n", saved);
        Assert.Contains("uno.name=Arduino Diecimila (2)\n", saved);
        Assert.Contains("uno.upload.speed=57600\n", saved);
    }

    /// <summary>Enters the cell as a click does and types the text into it.</summary>
    static void Type(DataGridView grid, string column, int row, string text)
    {
        grid.CurrentCell = grid[column, row];
        // If setting CurrentCell did not start editing, EditingControl is null and this throws.
        grid.EditingControl.Text = text;
    }

    [Fact]
    public void EditAddsAndRenamesCustomParametersButNoProfileOne()
    {
        bdEditorMainForm form = Ui.Open(Ui.BoardsFile);
        Ui.Select(form, "ActiveListBox", "Arduino Uno");
        bool profileNameEdited = true;
        Ui.WhenShown<EditForm>(edit =>
        {
            DataGridView grid = Ui.Get<DataGridView>(edit, "ParameterGridView");
            grid.CurrentCell = grid["Parameter", 0];
            // Row 0 is a profile parameter, so focusing its name cell must not start editing it.
            profileNameEdited = grid.IsCurrentCellInEditMode;
            Type(grid, "Parameter", Rows(edit).IndexOf(Rows(edit).Single(r => r.name == "custom.thing")), "custom.other");
            // The last grid row is the empty row for adding entries. Typing into it appends
            // my.param after the renamed custom row, as the saved text shows.
            int newRow = grid.Rows.Count - 1;
            Type(grid, "Parameter", newRow, "my.param");
            Type(grid, "Value", newRow, "42");
            // Commits the last typed value before OK reads the rows.
            grid.EndEdit();
            Ui.Get<Button>(edit, "OKButton").PerformClick();
        });
        Ui.Click(form, "Edit");

        Assert.False(profileNameEdited);
        string saved = Ui.Save(form);
        Assert.Contains("uno.custom.other=1\nuno.my.param=42\n", saved);
        Assert.DoesNotContain("custom.thing", saved);
    }

    [Fact]
    public void DeletingTheLastCustomRowAndEnteringTheNewRowSaveNoEmptyParameter()
    {
        bdEditorMainForm form = Ui.Open(Ui.BoardsFile);
        Ui.Select(form, "ActiveListBox", "Arduino Uno");
        string message = null;
        Ui.WhenShown<EditForm>(edit =>
        {
            DataGridView grid = Ui.Get<DataGridView>(edit, "ParameterGridView");
            int last = Rows(edit).IndexOf(Rows(edit).Single(r => r.name == "custom.thing"));
            grid.CurrentCell = grid["DeleteButton", last];
            // A cell button's click has no public trigger, so the protected handler is invoked by
            // reflection. Column index 0 must be the DeleteButton column.
            typeof(DataGridView).GetMethod("OnCellContentClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(grid, new object[] { new DataGridViewCellEventArgs(0, last) });
            // Leaving the row and coming back: custom.thing was the last row, so after the delete,
            // row index last is the empty new row.
            grid.CurrentCell = grid["Value", last - 1];
            grid.CurrentCell = grid["Value", last];
            Timer answer = Ui.AnswerMessage(DialogResult.OK, m => message = m);
            Ui.Get<Button>(edit, "OKButton").PerformClick();
            // Stops the pending answer if no message box appeared.
            answer.Dispose();
            // If OK left the dialog open, cancelling it lets Ui.Click return so the asserts report
            // the failure instead of the test hanging.
            if (edit.Visible)
                edit.DialogResult = DialogResult.Cancel;
        });
        Ui.Click(form, "Edit");

        Assert.Null(message);
        string saved = Ui.Save(form);
        Assert.DoesNotContain("custom.thing", saved);
        // An empty parameter name would be saved as "uno.=".
        Assert.DoesNotContain("uno.=", saved);
        Assert.Contains("uno.build.core=arduino\n", saved);
    }

    [Fact]
    public void NewItemIsEditedAndPutInAfterTheSelectedItem()
    {
        bdEditorMainForm form = Ui.Open("# @itemType@=programmer\nusbasp.name=USBasp\nusbasp.protocol=usbasp\n" +
            "avrisp2.name=AVR ISP mkII\navrisp2.protocol=stk500v2\n", "programmers.txt");
        Ui.Select(form, "ActiveListBox", "USBasp");
        Ui.WhenShown<EditForm>(edit =>
        {
            Ui.Get<TextBox>(edit, "IDTextbox").Text = "avrisp";
            Ui.Get<TextBox>(edit, "NameTextbox").Text = "AVR ISP";
            Rows(edit).Single(r => r.name == "protocol").value = "stk500v1";
            Ui.Get<Button>(edit, "OKButton").PerformClick();
        });
        Ui.Click(form, "New Item");

        Assert.Equal(new[] { "USBasp", "AVR ISP", "AVR ISP mkII" }, Ui.Items(form, "ActiveListBox"));
        // The new item is written straight after USBasp, with a separator comment line before it.
        Assert.Contains("usbasp.protocol=usbasp\n" + "################################################################################\n" +
            "avrisp.name=AVR ISP\navrisp.protocol=stk500v1\n", Ui.Save(form));
    }

    [Fact]
    public void DuplicateCopiesTheItemWithCounters()
    {
        bdEditorMainForm form = Ui.Open(Ui.BoardsFile);
        Ui.Select(form, "ActiveListBox", "Arduino Uno");
        Ui.Click(form, "Duplicate");
        Assert.Equal(new[] { "Arduino Uno", "Arduino Uno (2)", "Arduino Diecimila", "Something else" }, Ui.Items(form, "ActiveListBox"));
        string saved = Ui.Save(form);
        // The copy gets the ID suffix "___2" and the name counter " (2)", and it keeps every
        // parameter of the original.
        Assert.Contains("uno___2.name=Arduino Uno (2)\n", saved);
        Assert.Contains("uno___2.upload.speed=115200\n", saved);
        Assert.Contains("uno.upload.speed=115200\n", saved);
    }

    [Fact]
    public void DeleteRemovesTheSelectedItems()
    {
        bdEditorMainForm form = Ui.Open(Ui.BoardsFile);
        Ui.Select(form, "ActiveListBox", "Arduino Uno", "Something else");
        Ui.Click(form, "Delete");
        Assert.Equal(new[] { "Arduino Diecimila" }, Ui.Items(form, "ActiveListBox"));
        string saved = Ui.Save(form);
        Assert.DoesNotContain("uno.", saved);
        Assert.DoesNotContain("other.", saved);
        Assert.Contains("diecimila.name=Arduino Diecimila\n", saved);
    }

    [Fact]
    public void DeactivateAndActivateMoveItemsBetweenTheLists()
    {
        bdEditorMainForm form = Ui.Open(Ui.BoardsFile);
        Ui.Select(form, "ActiveListBox", "Arduino Uno");
        Ui.Click(form, "Deactivate");
        // Deactivated items join the inactive list ahead of the item that was already there.
        Assert.Equal(new[] { "Arduino Uno", "Arduino Mega" }, Ui.Items(form, "InactiveListBox"));

        Ui.Select(form, "InactiveListBox", "Arduino Mega");
        Ui.Click(form, "Activate");
        Assert.Equal(new[] { "Arduino Diecimila", "Arduino Mega", "Something else" }, Ui.Items(form, "ActiveListBox"));

        string saved = Ui.Save(form);
        Assert.Contains("# @disabled@ uno.name=Arduino Uno\n", saved);
        Assert.Contains("# @disabled@ uno.upload.speed=115200\n", saved);
        // Activating mega drops its "# @disabled@ " prefixes.
        Assert.Contains("\nmega.name=Arduino Mega\nmega.build.mcu=atmega2560\n", saved);
        Assert.True(saved.IndexOf("diecimila.name") < saved.IndexOf("mega.name"));
        // The deactivated uno is saved after other, so it ends up last in the file.
        Assert.True(saved.IndexOf("other.name") < saved.IndexOf("uno.name"));
    }
}
