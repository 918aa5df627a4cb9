using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

/// <summary>Result of createUniqueString.</summary>
public class makeUniqueretval
{
    /// <summary>
    /// The final string, unchanged when it was not already taken.
    /// </summary>
    public string uniqueString;
    /// <summary>
    /// True when the input was already in use and a counter was appended.
    /// </summary>
    public bool wasDuplicate;
}

/// <summary>The boards of a boards file.</summary>
public partial class Boards
{
    protected readonly List<Board> myBoards_ = new List<Board>();
    protected string myPath_ = null;

    private string itemType_ = null;

    public Boards()
    {
        myBoards_.Clear();
        myPath_ = string.Empty;
        itemType_ = string.Empty;
    }

    public void openFile(string filename, bool readAsProfile)
    {
        StreamReader sr = null;
        BoardFileLine bflLine = new BoardFileLine();

        // reset ALL state
        reset();

        // start processing
        myPath_ = filename;
        FileContext fileContext = new FileContext(filename, 0);

        // read from the clipboard?
        if (myPath_ == "[Clipboard]")
        {
            if (Clipboard.ContainsText())
            {
                string tmps = Clipboard.GetText(TextDataFormat.UnicodeText);

                // Unicode text without a line break is replaced by the RTF form, converted to
                // plain text through a RichTextBox.
                if (!tmps.Contains("\n"))
                {
                    tmps = Clipboard.GetText(TextDataFormat.Rtf);
                    if (tmps != null)
                    {
                        // fair amount of weirdness going on here...
                        RichTextBox rtbv = new RichTextBox();
                        rtbv.Rtf = tmps;
                        tmps = rtbv.Text;
                    }
                }

                // The text goes through the system ANSI code page so it is decoded the same way as
                // a file.
                sr = new StreamReader(
                    new MemoryStream(Encoding.Default.GetBytes(tmps)),
                    Encoding.Default
                    );
            }
        }
        else
        { 
            sr = new StreamReader(myPath_, Encoding.Default);
        }

        // This only happens when the clipboard holds no text.
        if (sr == null)
        {
            throw new InvalidDataException(String.Format(
                BERes.getString("STR_BDINVALID_ERROR"), fileContext.filename
                ));
        }

        Board bdActive = null;
        string lastBoardID = null;
        bool seenParameter = false;
        // loop through the whole list
        while (true)
        {
            string rawLine = sr.ReadLine();
            if (rawLine == null) { break; }
            ++fileContext.lineNo;

            // The item type header is only looked for before the first parameter line. A matching
            // line is consumed. Any other line sets the type to null, which later leads to a type
            // guessed from the file name.
            if (string.IsNullOrEmpty(itemType_) && !seenParameter)
            {
                itemType_ = parseItemType(rawLine);
                if (itemType_ != null) { continue; }
            }

            // parse the line; a syntax error closes the file before it is passed on
            try { parseLine(rawLine, bflLine, fileContext); }
            catch (InvalidDataException) { sr.Close(); throw; }
            if (bflLine.isComment() == false) { seenParameter = true; }

            // if we're not at the start of the file, and
            // (at the end of the board, or the new parameter is inconsistent
            //   with the previous one)...
            bool sameBoard = bdActive != null &&
                (bflLine.isComment() || (lastBoardID != null && (string.Compare(bflLine.boardID, lastBoardID) == 0)));

            // Comment lines stay with the current board. A parameter line stays only if its ID
            // equals the ID read from the board's first parameter line, compared case-sensitively.
            if (!sameBoard)
            {
                // gets this far - done with previous board?
                //  NB: includes if this is the last parameter in the file...
                Board bdPrevious = bdActive;

                bdActive = new Board();
                myBoards_.Add(bdActive);

                // copy its parameters...
                if (bdPrevious != null)
                {
                    // Trailing comment and blank lines after the previous board's last parameter
                    // move to the new board, since they lead into it. Comments before the first
                    // board sit in a board that loses all its lines here and is dropped, so they
                    // end up in the first real board.
                    object lastParameterLine = bdPrevious.getLastParameterLine();
                    object lpi = bdPrevious.getLinesfromHere(lastParameterLine);
                    if (lpi != null) // can be 'null' for single item files (e.g. boards editor clipboard file)
                    {
                        bdActive.addLines(lpi);
                        bdPrevious.deleteLinesfromHere(lastParameterLine);

                        // if there are no lines left in the previous board, drop it
                        object nullBfp = null;
                        if (bdPrevious.getFirstLine(ref nullBfp) == null)
                        {
                            myBoards_.Remove(bdPrevious);
                        }
                    }
                }
            }

            // if this is a parameter line, look for the name + description things...
            bool doAdd = true;
            if (bflLine.isComment() == false)
            {
                // The ID comes from the board's first parameter line and gets a counter if already
                // in use. That line also decides whether the whole board is disabled.
                if (bdActive.boardID == null)
                {
                    bdActive.boardID = createUniqueString(bflLine.boardID, BoardPropertyEnum.boardID).uniqueString;
                    lastBoardID = bflLine.boardID;
                    bdActive.isDisabled = bflLine.isDisabled;
                }

                if (bflLine.parameter == BERes.getBdNameParamID())
                {
                    if (bdActive.getRawBoardName() == null) // only catch the first 'name' parameter
                    {
                        // A name already in use gets a counter, e.g. "Uno" becomes "Uno (2)". Name
                        // lines are never stored as lines; writeBoardToFile writes the name
                        // itself.
                        bdActive.boardName = createUniqueString(bflLine.value, BoardPropertyEnum.name).uniqueString;
                    }
                    doAdd = false;
                }

                if (bflLine.parameter == BERes.getBdDescParamID())
                {
                    // Only the first description is kept, unescaped. Description lines are never
                    // stored as lines.
                    if (bdActive.description != null)
                    {
                        continue;
                    }

                    bdActive.description = unEscapeString(bflLine.value);
                    continue;
                }

                if (!doAdd)
                { continue; }
            }
            
            // just stick it on the end of my member list
            bdActive.addLine(bflLine, readAsProfile);
        }

        sr.Close();

        // try and guess the other things - from the filename!
        if (itemType_ == null)
        {
            // The "~" prefix marks a guessed type, so saveFileAs does not write it back as a
            // header.
            itemType_ = "~" + Path.GetFileNameWithoutExtension(myPath_);
        }

        // final check - were we able to find any boards at all?
        bool noValidBoard = myBoards_.Count == 0;

        // A single board must have a non-empty ID, so a file of only comments is rejected.
        if (myBoards_.Count == 1)
        {
            noValidBoard = !myBoards_[0].isValid();
        }

        if (noValidBoard)
        {
            throw new InvalidDataException(String.Format(
                BERes.getString("STR_BDINVALID_ERROR"), fileContext.filename
                ));
        }
    }

    /// <summary>
    /// An empty filename keeps the current path. Only the boards in boardList are written, in list
    /// order.
    /// </summary>
    public void saveFileAs(string filename, List<Board> boardList)
    {
        if (!string.IsNullOrEmpty(filename))
        {
            myPath_ = filename;
        }

        StreamWriter sw;
        string tmpFile = null;

        // try and create the file as normal
        bool useBfWriter = false;
        try
        {
            // Overwrites the target using the system ANSI code page.
            sw = new StreamWriter(myPath_, false, Encoding.Default);
        }
        catch (UnauthorizedAccessException)
        {
            // ok, write to temp file, see if we have a boardfileWriter program to sort it out...
            tmpFile = System.IO.Path.GetTempFileName();
            // Without write access, the output goes to a temp file that is handed below to
            // boardfileWriter.exe together with the real destination.
            sw = new StreamWriter(tmpFile, false, Encoding.Default);
            useBfWriter = true;
            // fall through...
        }

        // write the item type header (unless it was only guessed from the filename)
        if (itemType_ != null && !itemType_.StartsWith("~"))
        {
            sw.WriteLine(string.Format("# @itemType@={0}", itemType_));
        }

        foreach (Board bd in boardList)
        {
            writeBoardToFile(sw, bd);
        }

        // flush, close files
        sw.Close();

        if (useBfWriter)
        {
            // get the directory, fixup the path
            string tmpPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            tmpPath += @"\boardfileWriter.exe";

            // NB: args are the temp file and the real destination
            string cmdLine = string.Format("/d \"{0}\" \"{1}\"", tmpFile, myPath_);

            // Run the boardfileWriter process with the given command-line
            try
            {
                // Process.Start does not wait, so this returns before the helper has finished. Any
                // failure to start is reported as the writer not being found.
                System.Diagnostics.Process.Start(tmpPath, cmdLine);
            }
            catch (Exception)
            {
                throw new ApplicationException(BERes.getString("STR_BFWRITER_NOT_FOUND"));
            }
        }
    }

    /// <summary>
    /// Comment lines are written verbatim. The separator is written only when the board's first
    /// line is a parameter line. Name and description go right before the first parameter, or after
    /// all lines when there is none.
    /// </summary>
    public void writeBoardToFile(TextWriter writeStream, Board board)
    {
        BoardFileLine bfl;
        object bdPos = null;

        bool isFirst = true; // separator lines only appear first
        bool isName = true;  // name & desc only
        bool doneStuff = false;
        for (bfl = board.getFirstLine(ref bdPos); bfl != null; bfl = board.getNextLine(bdPos))
        {
            if (bfl.isComment())
            {
                writeStream.WriteLine(bfl.comment);
            }
            else
            {
                if (isFirst)
                {
                    writeStream.WriteLine(BERes.getString("STR_BD_SEP"));
                }

                if (isName)
                {
                    // name and description go before the first parameter
                    writeNameAndDescToFile(writeStream, board);
                    isName = false;
                    doneStuff = true;
                }

                // write out any item which doesn't have the special names...
                if (!string.IsNullOrEmpty(bfl.value) && 
                    bfl.parameter != BERes.getBdNameParamID() &&
                    bfl.parameter != BERes.getBdDescParamID())
                {
                    // Parameters with an empty value are dropped. A disabled board prefixes every
                    // line, e.g. "# @disabled@ uno.upload.speed=115200".
                    writeStream.WriteLine(
                        string.Format("{0}{1}.{2}={3}",
                            board.isDisabled ? "# @disabled@ " : "",
                            board.boardID,
                            bfl.parameter,
                            bfl.value
                            )
                        );
                }
            }

            // clear flags
            isFirst = false;
        }
        if (!doneStuff)
        {
            // no parameters except 'name' + 'description' - never gets written otherwise?
            writeNameAndDescToFile(writeStream, board);
        }
    }

    public Board getFirstBoard(ref object bdPos)
    {
        bdPos = new BdPosition();
        if (myBoards_.Count == 0) { return null; }
        return myBoards_[0];
    }

    /// <summary>
    /// Advances the position in place, so the position from getFirstBoard yields the second board
    /// next.
    /// </summary>
    public Board getNextBoard(object bdPos)
    {
        BdPosition pos = (BdPosition)bdPos;
        ++pos.index_;
        int idx = pos.index_;
        if (idx >= myBoards_.Count) { return null; }
        return myBoards_[idx];
    }

    public int getBoardCount()
    {
        return myBoards_.Count;
    }

    /// <summary>
    /// Returns true for parameter lines, disabled ones included, and false for comments. A
    /// non-blank line must start with '#' or have the form board.parameter=value, or
    /// InvalidDataException is thrown. A null line or bp gives ArgumentNullException.
    /// </summary>
    public static bool parseLine(string line, BoardFileLine bp, FileContext fc)
    {
        if (line != null && bp != null)
        {
            // remove any leading whitespace
            line = line.TrimStart(new char[0]);

            // init everything up front
            bp.boardID = null;
            bp.parameter = null;
            bp.value = null;
            bp.comment = null;
            bp.isDisabled = false;
            // -1 marks a line parsed without file context.
            bp.lineNo = -1;
            if (fc != null) {
                bp.lineNo = fc.lineNo;
            }

            // check for 'blank' 'comment' lines
            if (line.Length == 0)
            {
                // A blank line is kept as an empty comment and written back as an empty line.
                bp.comment = line;
                return false; // not a parameter line!
            }

            // The board part ends at the first dot and the parameter at the first '='. For
            // example, "uno.build.mcu=x" gives board "uno", parameter "build.mcu" and value "x".
            // The whole setting part is optional, so the match itself always succeeds.
            Regex reMain = new Regex(@"\s*(?<comment>#*)\s*(?:(?<disabled>@disabled@)?\s*(?<board>[^\.]+)\.(?<parm>[^\=]+)\=(?<value>.*))?");
            Match mr = reMain.Match(line);
            bool isValScreenedForComment = false;
            bool ret = false;
            if (mr.Success)
            {
                ret = true;
                if (mr.Groups["comment"].Value != string.Empty)
                {
                    isValScreenedForComment = true;
                    ret = false; // hash-starts => comment line
                    // A '#' line is a comment unless @disabled@ and a full setting follow it.
                    if (!mr.Groups["disabled"].Success)
                    {
                        bp.comment = line;
                        return ret;
                    }
                    ret = true; // valid (disabled) board item
                    bp.isDisabled = true;
                }

                // For a plain line without a setting these groups are empty, which leads to the
                // syntax error below.
                bp.boardID = mr.Groups["board"].Value.Trim();
                bp.parameter = mr.Groups["parm"].Value.Trim();
                bp.value = mr.Groups["value"].Value.Trim();

                // valid characters left in board+parameter fields?
                if ((bp.boardID.Length > 0 && bp.parameter.Length > 0) || isValScreenedForComment)
                {
                    return ret;
                }
            }

            //error - something truly dodgy here, don't bother processing the rest of the file...
            if (fc != null)
            {
                throw new InvalidDataException(String.Format(
                    BERes.getString("STR_SYNTAX_ERROR"), fc.filename, fc.lineNo
                    ));
            }
            // throw without file and line number...
            throw new InvalidDataException();
        }
        // error conditions...
        throw new ArgumentNullException();
    }

    public string parseItemType(string line)
    {
        line = line.TrimStart(new char[0]);
        Regex reMain = new Regex(@"#\s+@itemType@=\s*(?<itemtype>.*)$");
        Match mr = reMain.Match(line);
        if (mr.Success && mr.Groups["itemtype"].Success)
        {
            return mr.Groups["itemtype"].Value;
        }
        return null;
    }

    /// <summary>
    /// thisString must not be null. A taken string loses any existing counter and gets counters
    /// from 2 upward until it is free, e.g. names "Uno (2)", "Uno (3)" and IDs "uno___2". A taken
    /// "Uno (2)" gives "Uno (3)", not "Uno (2) (2)".
    /// </summary>
    public makeUniqueretval createUniqueString(string thisString, BoardPropertyEnum item)
    {
        string processString = thisString.Trim();
        int guessNo = 2;

        makeUniqueretval ret = new makeUniqueretval();
        
        // is the string already in use?
        bool found = false;
        if (findBoardByProperty(processString, item) != null)
        {
            found = true;

            // search and replace covering multiple digits...

            string pattern;
            if (item == BoardPropertyEnum.name)
            {
                // pattern matching a trailing '(n)' counter
                pattern = @"^(?<body>.*)\((?:(?<counter>\d+)\))+$";
            }
            else
            {
                // pattern matching a trailing '___n' counter
                pattern = @"^(?<body>.*)___(?<counter>\d+)+$";
            }
            Regex reMain = new Regex(pattern);

            do
            {
                // look for and replace any existing counter (if present) with the new one
                Match mr = reMain.Match(processString);
                // The group fails when there is no counter, which leaves the string whole.
                if (mr.Groups["body"].Success)
                {
                    processString = mr.Groups["body"].Value.Trim();
                }

                if (item == BoardPropertyEnum.name)
                {
                    processString = string.Format("{0} ({1})", processString, guessNo++);
                }
                else
                {
                    processString = string.Format("{0}___{1}", processString, guessNo++);
                }
            }
            while (findBoardByProperty(processString, item) != null);
        }

        ret.wasDuplicate = found;
        ret.uniqueString = processString;
        return ret;
    }

    /// <summary>
    /// Returns true when the board had to be renamed.
    /// </summary>
    public bool makeUnique(Board bd, BoardPropertyEnum item)
    {
        makeUniqueretval rv;
        if (item == BoardPropertyEnum.name)
        {
            rv = createUniqueString(bd.boardName, item);
            bd.boardName = rv.uniqueString;
        }
        else
        {
            rv = createUniqueString(bd.boardID, item);
            bd.boardID = rv.uniqueString;
        }
        return rv.wasDuplicate;
    }

    /// <summary>
    /// Copies every line into new objects, so edits to the copy leave the source alone. The ID and
    /// name get counters as needed, and an unnamed source yields a name taken from its ID.
    /// sortOrder is not copied and stays int.MaxValue.
    /// </summary>
    public Board insertBoard(Board thisBoard, Board insertAfter)
    {
        // clone the existing Board
        Board nb = new Board();
        object bdPos = null;
        for (BoardFileLine bfl = thisBoard.getFirstLine(ref bdPos); bfl != null; bfl = thisBoard.getNextLine(bdPos))
        {
            nb.addLine(new BoardFileLine(bfl),false);
        }

        // strings...
        nb.boardID = createUniqueString(thisBoard.boardID, BoardPropertyEnum.boardID).uniqueString;
        nb.boardName = createUniqueString(thisBoard.boardName, BoardPropertyEnum.name).uniqueString;
        nb.isDisabled = thisBoard.isDisabled;
        nb.description = thisBoard.description;

        // find the index of the board we're inserting after
        if (insertAfter == null)
        {
            // add to the end
            myBoards_.Add(nb);
        }
        else
        {
            // find insert position
            int idx = myBoards_.IndexOf(insertAfter);
            // An unknown insertAfter board appends the copy, after a debug-build assertion.
            if (idx < 0)
            {
                Debug.Fail("'insertAfter' board not in list: " + insertAfter.boardID);
                myBoards_.Add(nb);
            }
            else
            { 
                myBoards_.Insert(idx + 1, nb);
            }
        }

        return nb;
    }

    public Board addBoard(Board thisBoard)
    {
        return insertBoard(thisBoard, null);
    }

    public bool deleteBoard(string boardID)
    {
        Board bd = findBoardByProperty(boardID,BoardPropertyEnum.boardID);
        // Returns false when no board has that ID.
        if (bd == null)
        {
            return false; // not found
        }
        return myBoards_.Remove(bd);
    }

    public bool deleteBoard(Board thisBoard)
    {
        return myBoards_.Remove(thisBoard);
    }

    public void reset()
    {
        myBoards_.Clear();
        myPath_ = string.Empty;
        // Empty, not null, so the next openFile still looks for an item type header.
        itemType_ = string.Empty;
    }

    /// <summary>
    /// Keeps multi-line descriptions on one line; e.g. two lines "A" and "B" are written as A\nB.
    /// Null gives an empty string.
    /// </summary>
    public static string EscapeString(string s)
    {
        if (s == null) { return string.Empty; }
        s = s.Replace("\r", @"\r");
        s = s.Replace("\n", @"\n");
        s = s.Replace("\t", @"\t");
        return s;
    }

    public static string unEscapeString(string s)
    {
        if (s == null) { return string.Empty; }
        s = s.Replace(@"\r", "\r");
        s = s.Replace(@"\n", "\n");
        s = s.Replace(@"\t", "\t");
        return s;
    }
    
    public bool isValid()
    {
        return myBoards_.Count > 0;
    }
    
    /// <summary>
    /// List.Sort is not stable, so boards with equal sortOrder may change their relative order.
    /// </summary>
    public void sortBoards()
    {
        myBoards_.Sort(Module.compareBoards);
    }

    /// <summary>
    /// The name line is always written, falling back to the ID. The description is written only
    /// when non-empty.
    /// </summary>
    protected void writeNameAndDescToFile(TextWriter wr, Board bd)
    {
        // write the name out...
        wr.WriteLine(
            string.Format("{0}{1}.{2}={3}",
                    bd.isDisabled ? "# @disabled@ " : "",
                    bd.boardID,
                    BERes.getBdNameParamID(),
                    bd.boardName
                    )
                );
        if (!string.IsNullOrEmpty(bd.description))
        {
            wr.WriteLine(
                string.Format("{0}{1}.{2}={3}",
                        bd.isDisabled ? "# @disabled@ " : "",
                        bd.boardID,
                        BERes.getBdDescParamID(),
                        EscapeString(bd.description)
                        )
                    );
        }
    }

    public string path { set { myPath_ = value; } get { return myPath_; } }
    public string itemType { set { itemType_ = value; } get { return itemType_; } }
}

/// <summary>
/// Cursor for the getFirst/getNext pairs. Index -1 means before the first item.
/// </summary>
class BdPosition
{
    public int index_ = 0;
}
