/*
 * UI tests of the file commands: starting, opening, saving, reopening a saved file, errors on
 * reading and writing, and the prompt to save before New. Files are written and opened through the
 * Ui helper, and message boxes are answered in advance with Ui.AnswerMessage, which can also
 * capture their text.
 */
using System.IO;
using System.Windows.Forms;
using BoardstxtEditor;
using Xunit;

public class FileJobsTests
{
    [Fact]
    public void StartsOnAnUnnamedFile()
    {
        bdEditorMainForm form = new bdEditorMainForm("", "");
        Assert.Equal("Unnamed - Boards File Editor", form.Text);
        Assert.Equal("Unnamed", Ui.Get<TextBox>(form, "FileNameTextBox").Text);
        Assert.Empty(Ui.Items(form, "ActiveListBox"));
    }

    [Fact]
    public void OpenListsActiveAndInactiveItemsAndShowsTheDescription()
    {
        bdEditorMainForm form = Ui.Open(Ui.BoardsFile);
        Assert.Equal(new[] { "Arduino Uno", "Arduino Diecimila", "Something else" }, Ui.Items(form, "ActiveListBox"));
        Assert.Equal(new[] { "Arduino Mega" }, Ui.Items(form, "InactiveListBox"));
        Ui.Select(form, "ActiveListBox", "Arduino Uno");
        Assert.Equal("The usual board.\nSecond line.", Ui.Get<TextBox>(form, "DescriptionTextBox").Text);
    }

    [Fact]
    public void AnIdUsedAgainByALaterItemGivesOneItemWithACounter()
    {
        // The second uno block comes after mega, so it becomes its own item; it keeps its place
        // after Mega and is saved with the ID uno___2.
        bdEditorMainForm form = Ui.Open("uno.name=Uno\nuno.x=1\nmega.name=Mega\nuno.name=Uno copy\nuno.x=2\nuno.y=3\n");
        Assert.Equal(new[] { "Uno", "Mega", "Uno copy" }, Ui.Items(form, "ActiveListBox"));
        Assert.EndsWith("uno___2.name=Uno copy\nuno___2.x=2\nuno___2.y=3\n", Ui.Save(form));
    }

    [Fact]
    public void SaveAsWritesAFileThatOpensToTheSameItems()
    {
        string saved = Ui.Save(Ui.Open(Ui.BoardsFile));
        // Saving keeps the item-type line and the comments in place, and writes inactive items as
        // lines marked as disabled.
        Assert.StartsWith("# @itemType@=board\n# Boards of the test\n", saved);
        Assert.Contains("uno.upload.speed=115200\n# fuses follow\nuno.bootloader.low_fuses=0xff\n", saved);
        Assert.Contains("# @disabled@ mega.name=Arduino Mega\n# @disabled@ mega.build.mcu=atmega2560\n", saved);
        // Opening the saved text and saving again must give identical text, so nothing is lost on
        // a round trip.
        Assert.Equal(saved, Ui.Save(Ui.Open(saved)));
    }

    [Fact]
    public void SaveOfAnUnwritableFileShowsTheError()
    {
        bdEditorMainForm form = Ui.Open(Ui.BoardsFile);
        string message = null;
        Ui.AnswerMessage(DialogResult.OK, m => message = m);
        // The folder does not exist, so the write throws; saveFile shows the message and returns
        // false.
        Assert.False(form.saveFile(Path.Combine(Path.GetTempPath(), "no such folder", "boards.txt")));
        Assert.Contains("no such folder", message);
    }

    [Fact]
    public void ASyntaxErrorShowsFileAndLineAndLeavesAnEmptyUnnamedFile()
    {
        string path = Ui.WriteFile("bad.txt", "# fine\nuno.name=Uno\nno setting here\n");
        bdEditorMainForm form = Ui.Open(Ui.BoardsFile);
        string message = null;
        Ui.AnswerMessage(DialogResult.OK, m => message = m);
        form.openFile(path);
        // The third line of the file has no setting; after the error the form is empty and
        // unnamed.
        Assert.Equal("Syntax error in " + path + ", line 3.", message);
        Assert.Empty(Ui.Items(form, "ActiveListBox"));
        Assert.Equal("Unnamed", Ui.Get<TextBox>(form, "FileNameTextBox").Text);
    }

    [Fact]
    public void NewAsksToSaveUnsavedChangesFirst()
    {
        bdEditorMainForm form = Ui.Open(Ui.BoardsFile);
        Ui.Select(form, "ActiveListBox", "Arduino Uno");
        // Deactivate marks the file dirty, which shows as the star in the title.
        Ui.Click(form, "Deactivate");
        Assert.Equal("boards.txt* - Boards File Editor", form.Text);

        // Cancel keeps the changed file open; No drops the changes and starts an unnamed file.
        Ui.AnswerMessage(DialogResult.Cancel);
        Ui.Click(form, "New");
        Assert.Contains("Arduino Uno", Ui.Items(form, "InactiveListBox"));

        Ui.AnswerMessage(DialogResult.No);
        Ui.Click(form, "New");
        Assert.Empty(Ui.Items(form, "InactiveListBox"));
        Assert.Equal("Unnamed - Boards File Editor", form.Text);
    }
}
