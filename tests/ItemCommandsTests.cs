using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using BoardstxtEditor;
using Xunit;

public class ItemCommandsTests
{
    static BindingList<ParamGridRow> Rows(EditForm edit)
    {
        return (BindingList<ParamGridRow>)((BindingSource)Ui.Get<DataGridView>(edit, "ParameterGridView").DataSource).DataSource;
    }

    [Fact]
    public void EditPicksTheItemTypeFillsTheGridAndSavesTheChanges()
    {
        bdEditorMainForm form = Ui.Open(Ui.BoardsFile.Replace("# @itemType@=board\n", ""));
        Ui.Select(form, "ActiveListBox", "Arduino Uno");
        string typeShown = null, message = null;
        ParamGridRow[] rows = null;
        Ui.WhenShown<BoardTypeSelectForm>(select =>
        {
            typeShown = Ui.Get<ComboBox>(select, "ComboBox1").Text;
            Ui.WhenShown<EditForm>(edit =>
            {
                rows = Rows(edit).ToArray();
                rows.Single(r => r.name == "upload.speed").value = "57600";
                Ui.Get<TextBox>(edit, "NameTextbox").Text = "Arduino Diecimila";
                Ui.AnswerMessage(DialogResult.OK, m => message = m);
                Ui.Get<Button>(edit, "OKButton").PerformClick();
            });
            Ui.Get<Button>(select, "OKButton").PerformClick();
        });
        Ui.Click(form, "Edit");

        Assert.Equal("Board", typeShown);
        Assert.Equal("arduino", rows.Single(r => r.name == "upload.protocol").value);
        Assert.Equal("", rows.Single(r => r.name == "build.variant").value);
        Assert.Equal("custom.thing", rows.Last().name);
        Assert.True(rows.Last().userDefined);
        Assert.Equal("The name \"Arduino Diecimila\" is already in use: \"Arduino Diecimila (2)\" is used instead.\r\n", message);
        Assert.Equal("Arduino Diecimila (2)", Ui.Items(form, "ActiveListBox")[0]);
        Assert.StartsWith("boards.txt*", form.Text);
        string saved = Ui.Save(form);
        Assert.StartsWith("# @itemType@=board\n", saved);
        Assert.Contains("uno.name=Arduino Diecimila (2)\n", saved);
        Assert.Contains("uno.upload.speed=57600\n", saved);
    }
}
