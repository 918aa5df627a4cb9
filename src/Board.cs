/*
 * Holds one board's ordered lines plus its ID, name, description, disabled flag and sort order.
 * Lines are walked with an opaque BdPosition cursor: getFirstLine creates it at index 0 and each
 * getNextLine moves it on by one before reading. The file reader uses the index of the last
 * parameter line to split trailing comment lines off with getLinesfromHere and deleteLinesfromHere
 * and pass them to the next board.
 */
using System;
using System.Collections.Generic;

/// <summary>A single board definition with its lines.</summary>
public class Board
{
    private string boardID_ = null;
    private bool isDisabled_ = false;
    private string description_ = null;
    private int sortOrder_ = int.MaxValue;

    protected readonly List<BoardFileLine> myLines_ = new List<BoardFileLine>();
    /// <summary>
    /// Index of the most recently appended parameter line; stays -1 while the board holds only
    /// comments, which as a position means "before the first line".
    /// </summary>
    protected int lastParameterLine_ = -1;
    protected string boardName_ = null;

    public Board()
    {
        boardID_ = null;
        sortOrder_ = int.MaxValue;
    }

    /// <summary>
    /// Adds the line objects themselves, not copies; the argument must be a
    /// List&lt;BoardFileLine&gt;, such as the result of getLinesfromHere.
    /// </summary>
    public void addLines(object listToAdd)
    {
        List<BoardFileLine> tmpList = (List<BoardFileLine>) listToAdd;
        myLines_.AddRange(tmpList);
    }

    /// <summary>
    /// Appends a copy of the line. Read from a real file, a parameter that the board already
    /// holds updates that line's value instead; a profile keeps every line as it stands.
    /// </summary>
    public void addLine(BoardFileLine line, bool readAsProfile)
    {
        if (!readAsProfile)
        {
            LineCompare cmp = new LineCompare(line);
            BoardFileLine same = myLines_.Find(cmp.isSameLine);
            if (same != null)
            {
                // Only the value changes; the line keeps its place and lastParameterLine_ is not
                // moved.
                same.value = line.value;
                return;
            }
        }
        // Stores a copy, so the caller may reuse one BoardFileLine buffer for every line it
        // parses.
        myLines_.Add(new BoardFileLine(line));
        if (!line.isComment())
        {
            lastParameterLine_ = myLines_.Count - 1;
        }
    }

    public BoardFileLine getFirstLine(ref object bflPos)
    {
        List<BoardFileLine> useList = myLines_;
        bflPos = new BdPosition();
        if (useList.Count == 0) { return null; } // empty list
        return useList[0];
    }

    public static BoardFileLine getFirstLine(object lst, ref object bflPos)
    {
        List<BoardFileLine> useList = (List<BoardFileLine>) lst;
        bflPos = new BdPosition();
        if (useList.Count == 0) { return null; } // empty list
        return useList[0];
    }

    public BoardFileLine getNextLine(object bflPos)
    {
        return getNextLine(myLines_, bflPos);
    }

    public static BoardFileLine getNextLine(object lst, object bflPos)
    {
        List<BoardFileLine> useList = (List<BoardFileLine>)lst;
        BdPosition pos = ((BdPosition)bflPos);
        // Increments before reading, so after getFirstLine returns index 0 the first call returns
        // index 1; past the end it returns null.
        ++pos.index_;
        int idx = pos.index_;
        if (idx >= useList.Count) { return null; }
        return useList[idx];
    }

    public string getParamValue(string paramName)
    {
        List<BoardFileLine> useList = myLines_;
        object bflPos = new BdPosition();

        // find the first actual setting in the list
        BoardFileLine bfl;
        if (useList.Count == 0) { bfl = null; }
        else { bfl = useList[0]; }

        // loop!
        while (bfl != null)
        {
            // The first non-comment line with a matching parameter wins; later duplicates are
            // never reached.
            if (bfl.isComment() == false && paramName == bfl.parameter)
            {
                // found it!
                return bfl.value;
            }
            bfl = getNextLine(myLines_, bflPos);
        }

        return null; // not found
    }

    public void deleteLinesfromHere(object bflPos)
    {
        BdPosition pos = ((BdPosition)bflPos);
        if (isPositionValid(pos) == false) { throw new ArgumentOutOfRangeException(); }
        int posIdx = pos.index_;
        // Removes every line after the position and keeps the line at it. With 5 lines and
        // position 2, lenRemove = 5 - 2 - 1 = 2, so indices 3 and 4 go; position -1 clears the
        // whole list.
        int lenRemove = myLines_.Count - posIdx - 1;
        if (lenRemove > 0)
        {
            myLines_.RemoveRange(posIdx + 1, lenRemove);
        }
    }

    public object getLinesfromHere(object bflPos)
    {
        if (isPositionValid(bflPos) == false) { throw new ArgumentOutOfRangeException(); }
        int posIdx = ((BdPosition)bflPos).index_;
        int lenCopy = myLines_.Count - posIdx - 1;
        if (lenCopy > 0)
        {
            // A new list of the lines after the position; the line objects are shared with this
            // board.
            return myLines_.GetRange(posIdx + 1, lenCopy);
        }
        return null; // either empty list or requested stuff past end of list
    }

    public object getLastParameterLine()
    {
        BdPosition pos = new BdPosition();
        pos.index_ = lastParameterLine_;
        return pos;
    }

    public int getLineCount()
    {
        return myLines_.Count;
    }

    public bool isPositionValid(object bflPos)
    {
        BdPosition pos = (BdPosition)bflPos;
        if (pos == null) { return false; }
        // Accepts -1 so the position from getLastParameterLine on a board without parameters
        // counts as valid.
        return pos.index_ >= -1 && pos.index_ < myLines_.Count;
    }

    public bool isValid() // i.e. is it 'OK'?
    {
        if (string.IsNullOrEmpty(boardID_)) { return false; }
        // Because boardName falls back to the ID, any board with a non-empty ID also passes this
        // check.
        if (!string.IsNullOrEmpty(this.boardName)) { return true; }
        return false;
    }

    /// <summary>
    /// Unlike boardName, gives null when no name was set, which lets the reader keep only the first
    /// name parameter.
    /// </summary>
    public string getRawBoardName()
    {
        return boardName_;
    }

    public override string ToString()
    {
        if (!string.IsNullOrEmpty(this.boardName_))
        {
            return this.boardName_;
        }
        return boardID_;
    }

    public string boardID { get { return boardID_; } set { boardID_ = value; } }
    public string boardName {
        get
        {
            if (!string.IsNullOrEmpty(this.boardName_))
            {
                return this.boardName_;
            }
            return boardID_;
        }
        set { this.boardName_ = value; }
    }
    public bool isDisabled { get { return isDisabled_; } set { isDisabled_ = value; } }
    public string description { get { return description_; } set { description_ = value; } }
    public int sortOrder { get { return sortOrder_; } set { sortOrder_ = value; } }
}
