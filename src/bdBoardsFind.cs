using BoardstxtEditor;

/// <summary>Board lookup of the boards of a boards file.</summary>
public partial class Boards
{
    public Board findBoardByProperty(string s, BoardPropertyEnum item)
    {
        return findBoardByProperty(s, item, true);
    }

    /// <summary>
    /// Returns the first board whose ID or name matches s, or null when none does.
    /// </summary>
    public Board findBoardByProperty(string s, BoardPropertyEnum item, bool exactMatch)
    {
        boardCompare cmp = new boardCompare(s, item, exactMatch);
        return myBoards_.Find(cmp.isSame);
    }
}
