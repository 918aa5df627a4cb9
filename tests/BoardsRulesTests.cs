/*
 * Tests the Boards collection and the ItemProfile rules without the window: repeated parameters,
 * unique IDs and names, refusing a file with no items, and value checks.
 */
using System.IO;
using BoardstxtEditor;
using Xunit;

public class BoardsRulesTests
{
    /// <summary>
    /// The text is written to a file through Ui.WriteFile and read back, either as a profile or
    /// not.
    /// </summary>
    static Boards Read(string text, bool readAsProfile = false)
    {
        Boards bds = new Boards();
        bds.openFile(Ui.WriteFile("boards.txt", text), readAsProfile);
        return bds;
    }

    [Fact]
    public void ARepeatedParameterUpdatesItsLineUnlessReadAsProfile()
    {
        const string text = "uno.a=1\n# note\nuno.b=2\nuno.a=3\n\n# next\nmega.a=4\n";
        object pos = null;
        Board uno = Read(text).getFirstBoard(ref pos);
        // A count of 3 means the later a=3 updated the first line in place beside the comment and
        // b; read as a profile, the repeat stays a fourth line.
        Assert.Equal("3", uno.getParamValue("a"));
        Assert.Equal(3, uno.getLineCount());
        Assert.Equal(4, Read(text, true).getFirstBoard(ref pos).getLineCount());
    }

    [Fact]
    public void TakenIdsAndNamesGetCounters()
    {
        Boards bds = Read("uno.name=Uno\nuno.x=1\nuno___2.name=Uno (2)\nuno___2.x=1\n");
        // Counters continue past the highest one taken: with uno and uno___2 present, the next ID
        // is uno___3, and "Uno (2)" becomes "Uno (3)".
        Assert.Equal("uno___3", bds.createUniqueString("uno", BoardPropertyEnum.boardID).uniqueString);
        Assert.Equal("Uno (3)", bds.createUniqueString("Uno (2)", BoardPropertyEnum.name).uniqueString);
        // A name that is free is only trimmed and is not flagged as a duplicate.
        makeUniqueretval free = bds.createUniqueString(" Mega ", BoardPropertyEnum.name);
        Assert.Equal("Mega", free.uniqueString);
        Assert.False(free.wasDuplicate);
        Assert.Null(bds.findBoardByProperty("unos", BoardPropertyEnum.boardID));
        // The exact search misses "unos"; the inexact one finds uno because "unos" contains it.
        Assert.Equal("uno", bds.findBoardByProperty("unos", BoardPropertyEnum.boardID, false).boardID);
    }

    [Fact]
    public void AFileWithoutItemsIsRefused()
    {
        string path = Ui.WriteFile("empty.txt", "# only a comment\n");
        InvalidDataException ex = Assert.Throws<InvalidDataException>(() => new Boards().openFile(path, false));
        Assert.Equal(path + " holds no valid item.", ex.Message);
    }

    [Fact]
    public void ValuesAreCheckedByTheProfileRules()
    {
        Assert.Equal("\"fast\" is not a speed of 4 to 6 digits.", ItemProfile.validateValue("baud", "fast", false));
        Assert.Equal("\"0x1ff\" is not a hexadecimal byte (0x0 to 0xff).", ItemProfile.validateValue("opt,hexbyte", "0x1ff", false));
        Assert.Null(ItemProfile.validateValue("opt,hexbyte", "", false));
        // A value of only spaces counts as missing under an empty rule.
        Assert.Equal("A value is needed here.", ItemProfile.validateValue("", " ", false));
        Assert.Null(ItemProfile.validateValue("numL", "16000000L", false));
        Assert.Equal("\"a b\" is not a parameter name (letters, digits, _ and .).", ItemProfile.validateValue("param", "a b", false));
        Assert.Equal("\"a.b\" is not an identifier (letters, digits and _ only).", ItemProfile.isValidID("a.b", false));
    }
}
