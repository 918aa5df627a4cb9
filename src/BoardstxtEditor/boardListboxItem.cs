/*
 * Wraps a Board for display in the list boxes, with the row text coming from ToString; the form
 * reads boardHandle back from the selected rows to reach the board behind each one. Also defines a
 * struct that matches a board's raw display name or ID against a given string, exactly or by
 * containment.
 */
using System;
using System.Linq;

namespace BoardstxtEditor
{
    /// <summary>
    /// This class defines the data structure that will be added to the
    /// board listbox controls.
    /// </summary>
    public class boardListboxItem
    {
        private string boardName_;
        private Board boardHandle_;
        private bool showDisabledText_;

        public boardListboxItem()
        {
            boardName_ = null;
            boardHandle_ = null;
            showDisabledText_ = false;
        }

        #region properties
        public string boardName
        {
            get
            {
                return boardName_;
            }

            set
            {
                boardName_ = value;
            }
        }

        public Board boardHandle
        {
            get
            {
                return boardHandle_;
            }

            set
            {
                boardHandle_ = value;
            }
        }

        public bool showDisabledText
        {
            get
            {
                return showDisabledText_;
            }

            set
            {
                showDisabledText_ = value;
            }
        }
        #endregion properties

        #region xface function overrides
        /// <summary>
        /// With showDisabledText set, the resource text for inactive boards comes first, then a
        /// space and the name; otherwise the name alone is shown, which may be null.
        /// </summary>
        public override string ToString()
        {
            if (showDisabledText_)
            {
                return string.Format("{0} {1}",
                    BERes.getString("STR_INACTIVE_BOARD"), boardName_);
            }
            else return boardName_;
        }
        #endregion xface function overrides

        #region access functions
        /// <summary>
        /// A row without a name or without a board is invalid; otherwise the board's own isValid
        /// decides.
        /// </summary>
        public bool isValid()
        {
            if (string.IsNullOrEmpty(boardName_))
                return false;

            Board b = boardHandle_;

            // pull the bd error code for validation status
            if (b == null)
                return false;

            return b.isValid();
        }
        #endregion access functions
    }

    #region comparison functions

    internal struct boardCompare
    {
        private string bdStringThis_;
        private BoardPropertyEnum item_;
        private bool exactMatch_;

        public boardCompare(string bdStringThis,
            BoardPropertyEnum item, bool exactMatch)
        {
            bdStringThis_ = bdStringThis;
            item_ = item;
            exactMatch_ = exactMatch;
        }

        /// <summary>
        /// Only boardDisplayName compares the raw name from getRawBoardName; every other property
        /// compares the ID.
        /// </summary>
        public bool isSame(Board bd)
        {
            string s;

            if (item_ == BoardPropertyEnum.boardDisplayName)
                s = bd.getRawBoardName();
            else s = bd.boardID;

            if (exactMatch_)
            {
                return (s == bdStringThis_);
            }
            else
                return bdStringThis_.Contains(s);
        }
    }
    #endregion comparison functions

}
