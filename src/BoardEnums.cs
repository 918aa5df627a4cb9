/// <summary>The board property that a search or a unique string is about.</summary>
public enum BoardPropertyEnum
{
    boardID,
    name,
    boardDisplayName = name,
    BoardProperty_boardID = boardID,
    BoardProperty_Name = name
}

/// <summary>Which boards a list shows.</summary>
public enum BoardState
{
    bdsActive,
    bdsInactive,
    bdsAny,
    BS_MARKED
}

/// <summary>How many valid items a listbox has selected.</summary>
public enum lbSelectionState
{
    lbssZero,
    lbssOne,
    lbssMany
}
