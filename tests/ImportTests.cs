/*
 * UI tests of importing items from a file and from the clipboard. The Ui helper hooks the file
 * dialog and the ImportForm as they appear; CheckAndImport ticks the chosen rows and confirms. The
 * saved text is then checked to see that items arrive whole and that clashing IDs and names get
 * counters.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BoardstxtEditor;
using Xunit;

public class ImportTests
{
    /// <summary>
    /// checks holds the zero-based rows to tick; every other row is unticked before OK is pressed.
    /// </summary>
    static void CheckAndImport(ImportForm import, params int[] checks)
    {
        CheckedListBox list = Ui.Get<CheckedListBox>(import, "BoardsListBox");
        for (int i = 0; i < list.Items.Count; i++)
            list.SetItemChecked(i, checks.Contains(i));
        Ui.Get<Button>(import, "OKButton").PerformClick();
    }

    [Fact]
    public void ImportFromFileAddsTheCheckedItemsWithCounters()
    {
        string path = Ui.WriteFile("others.txt", "uno.name=Arduino Uno\nuno.upload.speed=57600\n" +
            "nano.name=Arduino Nano\nnano.build.mcu=atmega328p\nmicro.name=Arduino Micro\nmicro.build.mcu=atmega32u4\n");
        bdEditorMainForm form = Ui.Open(Ui.BoardsFile);
        // The file dialog is filled in by typing the path into its editable combo box and pressing
        // Open; the ImportForm hook is set inside it so it waits for the form that follows.
        Ui.WhenShown("DialogForm", dialog =>
        {
            dialog.Controls.OfType<ComboBox>().Single(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
            dialog.Controls.OfType<Button>().Single(b => b.Text == "Open").PerformClick();
            // Rows 0 and 2 pick the first and third items. The first clashes with an existing
            // item, so it is added with counter 2 in its ID and name, and the existing item keeps
            // its own speed.
            Ui.WhenShown<ImportForm>(i => CheckAndImport(i, 0, 2));
        });
        Ui.Click(form, "Import");

        Assert.Equal(new[] { "Arduino Uno", "Arduino Diecimila", "Something else", "Arduino Uno (2)", "Arduino Micro" },
            Ui.Items(form, "ActiveListBox"));
        string saved = Ui.Save(form);
        Assert.Contains("uno___2.name=Arduino Uno (2)\nuno___2.upload.speed=57600\n", saved);
        Assert.Contains("uno.upload.speed=115200\n", saved);
    }

    [Fact]
    public void CopiedItemsImportFromTheClipboardIntoAnotherFile()
    {
        bdEditorMainForm from = Ui.Open(Ui.BoardsFile);
        Ui.Select(from, "ActiveListBox", "Arduino Uno", "Arduino Diecimila");
        Ui.Click(from, "Copy");

        // The second form opens a different file, so the copied items must arrive with their
        // descriptions and comments.
        bdEditorMainForm to = Ui.Open("# @itemType@=board\nnano.name=Arduino Nano\nnano.build.mcu=atmega328p\n", "nano.txt");
        Ui.WhenShown<ImportForm>(i => CheckAndImport(i, 0, 1));
        Ui.Click(to, "Import from Clipboard");

        Assert.Equal(new[] { "Arduino Nano", "Arduino Uno", "Arduino Diecimila" }, Ui.Items(to, "ActiveListBox"));
        Ui.Select(to, "ActiveListBox", "Arduino Uno");
        Assert.Equal("The usual board.\nSecond line.", Ui.Get<TextBox>(to, "DescriptionTextBox").Text);
        string saved = Ui.Save(to);
        Assert.Contains("uno.upload.speed=115200\n# fuses follow\nuno.bootloader.low_fuses=0xff\n", saved);
        Assert.Contains("diecimila.build.mcu=atmega168\n", saved);
    }

    [Fact]
    public void SelectAllTicksEveryItemThenNone()
    {
        bdEditorMainForm form = Ui.Open(Ui.BoardsFile);
        Ui.Select(form, "ActiveListBox", "Arduino Uno", "Arduino Diecimila");
        Ui.Click(form, "Copy");
        int[] ticked = new int[2];
        Ui.WhenShown<ImportForm>(import =>
        {
            CheckBox all = Ui.Get<CheckBox>(import, "AllCheckBox");
            // OnClick is protected, so reflection is used to raise a click without showing the
            // window; the first click ticks every row and the second ticks none.
            MethodInfo click = typeof(CheckBox).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance);
            for (int i = 0; i < 2; i++)
            {
                click.Invoke(all, new object[] { EventArgs.Empty });
                ticked[i] = Ui.Get<CheckedListBox>(import, "BoardsListBox").CheckedItems.Count;
            }
            import.DialogResult = DialogResult.Cancel;
        });
        Ui.Click(form, "Import from Clipboard");
        Assert.Equal(new[] { 2, 0 }, ticked);
    }

    [Fact]
    public void AClipboardWithoutItemsShowsTheErrorAndAddsNothing()
    {
        bdEditorMainForm form = Ui.Open(Ui.BoardsFile);
        string[] messages = new string[2];
        // An empty clipboard and plain text with no setting each produce their own message.
        Clipboard.Clear();
        Ui.AnswerMessage(DialogResult.OK, m => messages[0] = m);
        Ui.Click(form, "Import from Clipboard");
        Clipboard.SetText("just some\ntext");
        Ui.AnswerMessage(DialogResult.OK, m => messages[1] = m);
        Ui.Click(form, "Import from Clipboard");

        Assert.Equal(new[] { "[Clipboard] holds no valid item.", "Syntax error in [Clipboard], line 1." }, messages);
        // Still only the three active items of the test file, and no star in the title, so the
        // file stays clean.
        Assert.Equal(3, Ui.Items(form, "ActiveListBox").Length);
        Assert.DoesNotContain("*", form.Text);
    }
}
