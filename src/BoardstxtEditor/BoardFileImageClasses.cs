/*
 * Builds a sorted list of pinout image entries from the .png files in a profile's pinouts folder,
 * adds alias entries and hide flags from an optional alias.txt read through the Boards parser,
 * then picks the board and MCU images that match a given MCU ID, board ID and board name.
 * PinoutImage holds one entry: a file path, a cached display name, an item type and an optional
 * alias description. PinoutImageList fills its array only while it is still null, so later calls
 * keep the first list. setBoardAndMCU stores the IDs, resets both chosen images and fills the
 * list; findMatchingImage must run afterwards to set mcuImage and boardImage.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace BoardstxtEditor
{
   // class for displaying pinout images
   public class PinoutImage
   {
      // Types of items
      public enum ImageItemType
      {
         empty = 0,
         mcu   = 2,
         board = 1,
         dummySep      = 3,  // separator, can't select line
         dummyMore     = 4,  // expand to add more, not a real file, can't select line
         dummyNoMatch  = 5,  // found no match, not a real file, can't select line
         /// <summary>
         /// Set from a "hide" line in alias.txt; findMatchingImage treats every non-board type,
         /// this one included, in its MCU branch.
         /// </summary>
         hidden        = 6
      }

      private ImageItemType itemType_;

      protected string filename_;
      protected string displayName_;
      /// <summary>
      /// Null means no alias; a lone "*" marks an alias whose alias.txt entry had no description.
      /// </summary>
      protected string aliasDescription_;


      public PinoutImage(PinoutImage other)
      {
         init();
         if (other == null) {
            throw new ArgumentNullException();
         }
         filename_ = other.filename_;
         displayName_ = other.displayName_;
         // Copies through the property, which strips a leading "*", so copying an alias stored as
         // "*" yields "" and the copy reports isAlias() false.
         aliasDescription_ = other.aliasDescription;
         itemType_ = other.itemType_;
      }

      public PinoutImage()
      {
         init();
      }

      public string filename // setting this also resets the display name
      {
         get {
              Debug.Assert( this != null );
              return filename_;
         }
         // Assigning a path clears the cached display name so ToString rebuilds it, and picks the
         // type by a case-sensitive "_board." test, e.g. "Uno_board.png" gives board and
         // "stm32f103.png" gives mcu.
         set {
              Debug.Assert( this != null );
              filename_ = value;
              displayName_ = null;
              itemType_ = @value.Contains("_board.") ? ImageItemType.board : ImageItemType.mcu;
            }
      }

      /// <summary>
      /// Builds the name once and caches it until filename or setDisplayName changes it. For
      /// "...\pinouts\Uno_board.png" it lowercases the name to "uno_board", drops "_board" to "uno"
      /// and capitalises a board to "Uno". A dummy entry shows its raw filename, and a null
      /// filename gives "#ERR".
      /// </summary>
      public override string ToString()  // returns description
      {
         if (displayName_ == null) {
            string displayName = "#ERR";
            Debug.Assert( this != null );
            if (filename_ != null) {
               if (this.isRealFile())     // file has a real filename
               {
                  Debug.Assert( this != null );
                  displayName = Path.GetFileNameWithoutExtension(filename_).ToLower();
                  displayName = displayName.Replace("_board", "");
                  if (itemType_ == ImageItemType.board)
                  {
                     displayName = displayName.Substring(0, 1).ToUpper()
                                       + displayName.Substring(1);
                  }
               }
               else {
                  Debug.Assert( this != null );
                  displayName = filename_; // must be dummy or separator
              }
            }
            displayName_ = displayName;
         }
         return (displayName_);
      }

      public void setDisplayName(string s)
      {
         displayName_ = s;
      }

      /// <summary>
      /// For an alias this is its alias.txt board name lowercased, since setDisplayName replaced
      /// the name derived from the file.
      /// </summary>
      public string fileID  // like the description but lowercase and not capitalized (pinout file name)
      {
         get {
              return (ToString().ToLower());
         }
      }

      // The idea of alias.txt is to provide descriptions and possibly pinout names for MCU names that
      // don't have pinouts in the pinout folder.  e.g. FT62F072, C92FH027-B for this case

      public bool isNoAliasOrExactMatch()
      {
         // True both for plain files and for aliases marked only with "*"; findMatchingImage uses
         // it to stop searching once such an MCU entry matches.
         return ( (string.IsNullOrEmpty(aliasDescription_)) || (aliasDescription_.StartsWith("*")) );
      }

      public bool isAlias()
      {
         return ( (! string.IsNullOrEmpty(aliasDescription_)) );
      }

      public string aliasDescription
      {
         get {   // get returns null if there is no alias, otherwise the alias description without a leading asterisk
            if (aliasDescription_ == null) {
               return null;
            }
            if (aliasDescription_.StartsWith("*")) { // default for actual alias case, NOT hidden case
               return aliasDescription_.Substring(1);
            }
            return aliasDescription_;
         }
         set {
               aliasDescription_ = value;
             }
      }

      public ImageItemType itemType
      {
         get {
            return itemType_;
         }
         set {
               itemType_ = value;
             }
      }
      public bool isRealFile()
      // all real pinout files must have the names set
      {
         bool retval = ((itemType_ == ImageItemType.mcu || itemType_ == ImageItemType.board) && (filename != null) );
         return retval;
      }

      protected void init()
      {
         aliasDescription_ = null;
         filename_ = null;
         displayName_ = null;
         itemType_ = PinoutImage.ImageItemType.empty;
      }
   } // END class PinoutImage

   // A class for PinoutImage lists

   public class PinoutImageList
   {
      public enum imageChoice
      {
        None = 0,
        MCUsOnly = 1,
        BoardsOnly = 2,
        MCUsAndBoards = 3
      }

      /// <summary>
      /// Null until fillFileList first runs; that check is the only thing stopping a rescan.
      /// </summary>
      protected PinoutImage[] pinoutImageList_;
      protected string mcuID_;
      protected string boardID_;
      protected string boardName_;
      protected PinoutImage mcuImage_;
      protected PinoutImage boardImage_;

      public PinoutImageList()
      {
          setBoardAndMCU(null, null, null);
      }

      public void fillFileList(string path)
      {
         object context = null;
         if (pinoutImageList_ == null) {
            // Paths are joined with backslashes, so the folder is expected to be
            // "<path>\pinouts\".
            if (!path.EndsWith("\\"))
            {
               path += "\\";
            }
            path += "pinouts\\";
            string[] flist = Directory.GetFiles(path,"*.png");
            pinoutImageList_ = new PinoutImage[flist.Length];
            PinoutImage cItem;
            // p counts filled slots and keeps counting through the alias entries appended below.
            int p = 0;
            for (int k = 0; k < flist.Length; k++ )
            {
               cItem = new PinoutImage();
               cItem.filename = flist[k];
               pinoutImageList_[p++] = cItem;
            }

            Boards b = new Boards();
            path += "alias.txt";
            if (File.Exists(path))
            {
               b.openFile(path, false);
               int count = pinoutImageList_.Length;
               // Grows the array by one slot per alias.txt entry, the most aliases that could be
               // added; unused slots stay null until the trim below.
               Array.Resize<PinoutImage>(ref pinoutImageList_, b.getBoardCount() + count);
               Board t = b.getFirstBoard(ref context);
               while (t != null)
               {
                  string s = t.getParamValue("alias");
                  if (s != null)
                  {
                      // Scans only the filled slots, stopping at the first null, so an alias can
                      // match a file or an earlier alias by fileID; only the first match is
                      // copied.
                      foreach (PinoutImage v in pinoutImageList_)
                      { // find flist from alias - must be there
                        if (v == null) {
                           break;
                        }
                        if (string.Equals(v.fileID, s, StringComparison.OrdinalIgnoreCase)) {
                           // The copy keeps the target's file path and type but shows the alias's
                           // board name.
                           PinoutImage cAl = new PinoutImage(v);
                           cAl.setDisplayName(t.boardName);
                           if (!string.IsNullOrEmpty(t.description))
                           {
                              cAl.aliasDescription = t.description;
                           }
                           else
                           {
                              cAl.aliasDescription = "*";
                           }
                           pinoutImageList_[p++] = cAl;
                           break;
                        }
                      }
                  }
                  t = b.getNextBoard(context);
               }
               // Drops the null slots left by alias entries that matched nothing.
               Array.Resize<PinoutImage>(ref pinoutImageList_, p);
               t = b.getFirstBoard(ref context);
               while (t != null)
               {
                 if (t.getParamValue("hide") != null)
                 {
                    // Find it in list and mark for hiding.
                     foreach(PinoutImage i in pinoutImageList_)
                     {
                        // Compares against fileID, so a hide entry for "Uno_board.png" must use
                        // the board ID "uno"; only the first matching entry is marked.
                        if (string.Equals(i.fileID, t.boardID, StringComparison.OrdinalIgnoreCase)) {
                           i.itemType = PinoutImage.ImageItemType.hidden;
                           break;
                        }
                     }
                 }
                 t = b.getNextBoard(context);
               }
            }
            Array.Sort(pinoutImageList_, new PinoutImageComparer());
         }
      }

      public void fillFileList()
      {
         fillFileList(ItemProfile.profileFolder);
      }

      /// <summary>
      /// Walks the list once, looking for a board image and an MCU image; it breaks early once both
      /// are found.
      /// </summary>
      public imageChoice findMatchingImage()
      // will not override hide
      // there is a minor issue that aliases can point to the pinout folder item AND Boards.txt item
      {
         bool found = false;
         bool foundMcu = false;
         bool foundExact = false;
         foreach (PinoutImage i in pinoutImageList_)
         {
            string id = i.fileID;
            if (i.itemType == PinoutImage.ImageItemType.board) {
               if ( !found ) {
                  if ( !string.IsNullOrEmpty(boardName_) &&
                           boardName_.IndexOf(" " + id, StringComparison.OrdinalIgnoreCase) >= 0) {
                     boardImage_ = i;
                     found = true;
                  }
                  // An exact board ID match in the same entry also sets the board image; after any
                  // board match, later board entries are ignored.
                  if ( !string.IsNullOrEmpty(boardID_) && boardID_.ToLower() == id) {
                     boardImage_ = i;
                     found = true;  // exact match
                  }
               }
            }
            else {
               string mid = mcuID_;
               // Case-sensitive, while fileID is lowercase, so mcuID_ matches only when lowercase.
               // An alias match carrying a real description leaves foundExact false, letting a
               // later plain file or "*" alias with the same ID replace it.
               if ( !foundExact && !string.IsNullOrEmpty(mid) && id == mid) {
                  mcuImage_ = i;
                  foundExact = i.isNoAliasOrExactMatch();
                  foundMcu = true;
               }
            }
            if ( found && foundMcu ) {
               break;
            }
         }
         imageChoice retval = imageChoice.None;
         // Mapping: MCU and board gives MCUsAndBoards, MCU alone MCUsOnly, board alone BoardsOnly,
         // neither None.
         if ( foundMcu ) { // MCU found, exact or alias
            retval = found ? imageChoice.MCUsAndBoards : imageChoice.MCUsOnly;
         } else if ( found ) {
            retval = imageChoice.BoardsOnly;
         }
         return retval;
      }

      /// <summary>
      /// Replaces both chosen images with empty entries, so the previous match is lost until
      /// findMatchingImage runs again; the list itself is read only on the first call.
      /// </summary>
      public void setBoardAndMCU(string mcuID, string boardID, string boardName)
      {
         mcuID_ = mcuID;
         boardID_ = boardID;
         boardName_ = boardName;
         mcuImage_ = new PinoutImage();
         boardImage_ = new PinoutImage();
         fillFileList(ItemProfile.profileFolder);
      }

      public bool boardAndMCUisSet()
      {
         // True when any one of the three values has been given, even if the others are null.
         return ( mcuID_ != null || boardID_ != null || boardName_ != null );
      }

      public string mcuID
      {
         get {
            return mcuID_;
         }
      }
      public string boardID
      {
         get {
            return boardID_;
         }
      }
      public string boardName
      {
         get {
            return boardName_;
         }
      }

      public PinoutImage[] images
      {
         get {
            return pinoutImageList_;
         }
      }

      public PinoutImage mcuImage
      {
         get {
            return mcuImage_;
         }
      }
      public PinoutImage boardImage
      {
         get {
            return boardImage_;
         }
      }
   }

}
