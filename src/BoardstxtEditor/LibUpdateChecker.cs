/*
 * Checks online for a newer version by downloading a notify file in the background, keeping its
 * settings in the current user's registry and showing a notifier dialog. checkForUpdates starts
 * the download when checks are enabled and ten days have passed since the last one.
 * showNotifierForm later polls isDownloadFinished, which parses the file with Boards, copies its
 * non-comment lines into the registry and rereads every setting through readParmsFromRegistry.
 * theWebClient_ marks a download in flight and is cleared on completion, timeout or failure. The
 * dialog appears at most once per instance.
 */
using System;
using Microsoft.Win32;
using System.Net;
using System.IO;
using System.Windows.Forms;

namespace BoardstxtEditor
{
	public class myWebClient : WebClient
	{
		public void myDownloadFileAsync(Uri address, string filename)
		{
			// When the system default proxy has no address, the client's proxy is set to null so
			// the request goes direct.
			if (WebProxy.GetDefaultProxy().Address == null)
				this.Proxy = null;

			base.DownloadFileAsync(address, filename);
		}
	}

	public class UpdateChecker
	{
		protected myWebClient theWebClient_;
		/// <summary>
		/// Start time used for the 15-second timeout in isDownloadFinished.
		/// </summary>
		protected DateTime downloadStarted_;
		protected string tempfilename_;
		/// <summary>
		/// Set on the first poll that finds the download finished, whether or not the dialog is
		/// then shown.
		/// </summary>
		protected bool notifierShown_;

		// User preference form parameters
		protected bool isCheckEnabled_;

		// Registry data
		protected Version newestVersionAvailable_;
		protected DateTime nextReminderDate_;
		protected string whatsNewText_;
		protected string headlineText_;
		protected Version advertiseVersionMax_;
		protected string notifyTxtDownloadPath_;
		protected string appDownloadPath_;
		protected DateTime lastDownloadDate_;

		public UpdateChecker()
		{
			theWebClient_ = null;
			notifierShown_ = false;
			readParmsFromRegistry();
		}

		/// <summary>
		/// Start a background check for updates online;
		/// </summary>
		/// <returns>Returns false either if we already
		/// have a download in flight or if something else
		/// has gone wrong.  Returns true if there's
		/// a new download just started.  In either case
		/// please don't bother calling the function again
		/// for at least a day!</returns>
		public bool checkForUpdates()
		{
			bool retval = false;
			if (isCheckEnabled_)
			{
				DateTime rightNow = DateTime.Now;

				// A download finishing on day 1 allows the next check from day 11; an unreadable
				// stored date falls back to a past date, so the check runs.
				if (lastDownloadDate_.AddDays(10.0) <= rightNow)
					retval = startNotifierDownload();
			}

			return retval;
		}

		public void showNotifierForm()
		{
			// do nothing if the download's not back yet
			// or if user preferences prohibit.
			if (isCheckEnabled_ && !notifierShown_)
			{
				if (isDownloadFinished())
				{
					notifierShown_ = true;

					// do parameters indicate we should notify user?
					if (DateTime.Now >= nextReminderDate_)
					{
						// advertised version must be
						// HIGHER than current version
						Version currentVersion = new Version(BERes.getString("STR_APP_VERSION"));

						// The current version must not exceed adVsnMax and must be strictly lower
						// than the newest version; with current 1.2 and newest 1.3, a maximum of
						// 1.2 shows the dialog and 1.1 does not.
						if ((advertiseVersionMax_ >= currentVersion) &&
							(newestVersionAvailable_ > currentVersion))
						{
							UpdateNotifierForm unf = new UpdateNotifierForm(this);
							unf.ShowDialog();
						}
					}
				}
			}
		}

		public Version newestVersionAvailable
		{
			get
			{
				return newestVersionAvailable_;
			}
		}

		public DateTime nextReminderDate
		{
			get
			{
				return nextReminderDate_;
			}

			set
			{
				nextReminderDate_ = value;
				// Stored as text so readParmsFromRegistry can read it back with DateTime.TryParse.
				RegistryKey locKey = Registry.CurrentUser.CreateSubKey(BERes.getString("STR_REG_PATH"));

				locKey.SetValue("nextReminderDate", value.ToString());
				locKey.Close();
			}
		}

		public string whatsNewText
		{
			get
			{
				return whatsNewText_;
			}
		}

		public string headlineText
		{
			get
			{
				return headlineText_;
			}
		}

		public string appDownloadPath
		{
			get
			{
				return appDownloadPath_;
			}
		}

		protected bool isDownloadFinished()
		{
			object locEnumerator = null;
			BoardFileLine locLine;
			Board locBoard;
			Boards tempBoards;
			RegistryKey regKey;
			myWebClient locWebClient = theWebClient_;

			// No client means nothing is pending, which counts as finished.
			if (locWebClient == null)
				return true;

			if (locWebClient.IsBusy)
			{
				DateTime rightNow = DateTime.Now;
				// Past 15 seconds the download is cancelled and treated as finished without
				// parsing; otherwise false tells the caller to poll again.
				if (downloadStarted_.AddSeconds(15.0) < rightNow)
				{
					// timed out while waiting for download
					theWebClient_.CancelAsync();
					theWebClient_ = null;
					return true;
				}

				return false;
			}

			// Now try to read the downloaded file
			try
			{

				tempBoards = new Boards();
				tempBoards.openFile(tempfilename_, true);

				// The file is accepted only with one to five boards, a first board whose ID is
				// "Notify" and at most 50 lines; anything else throws and is swallowed below, so
				// nothing is written.
				if ((tempBoards.getBoardCount() > 0) && (tempBoards.getBoardCount() <= 5))
				{
					locBoard = tempBoards.getFirstBoard(ref locEnumerator);
					if ((locBoard != null) && (locBoard.boardID == "Notify"))
					{

						// OK looks plausible so far!  Let's parse this puppy.
						if (locBoard.getLineCount() > 50)
							throw new InvalidOperationException(@"notify.txt is currupted");

						regKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(BERes.getString("STR_REG_PATH"));
						if (regKey != null)
						{
							// locEnumerator, already used for the board cursor, is reused here as
							// the line cursor.
							locLine = locBoard.getFirstLine(ref locEnumerator);
							while (locLine != null)
							{
								// Each line's parameter becomes a registry value name, so the file
								// can supply the values such as newestVersion and adVsnMax that
								// readParmsFromRegistry reads.
								if (!locLine.isComment())
									regKey.SetValue(locLine.parameter, locLine.value);
								locLine = locBoard.getNextLine(locEnumerator);
							}
						}

						DateTime rightNow = DateTime.Now;
						lastDownloadDate_ = rightNow;
						regKey.SetValue("lastNotifyDownloadDate", lastDownloadDate_.ToString());
						regKey.Close();
						// Rereading makes the fields reflect what the file just wrote.
						readParmsFromRegistry();
					}
					else
						throw new InvalidOperationException(@"notify.txt is currupted");
				}
				else
					throw new InvalidOperationException(@"notify.txt is currupted");
			}
			catch (Exception) { }
			finally
			{
				// Runs on success and failure alike, deleting the temp file and clearing the
				// client so a later check can start a new download.
				if (tempfilename_ != null)
					File.Delete(tempfilename_);
				theWebClient_ = null;
			}
			return true;
		}

		protected bool startNotifierDownload()
		{
			bool success;
			Uri locURI = new Uri(notifyTxtDownloadPath_);

			// make sure we're not already downloading
			if (theWebClient_ != null)
				return false;

			theWebClient_ = new myWebClient();
			// Creates an empty temp file that isDownloadFinished deletes after reading.
			tempfilename_ = Path.GetTempFileName();
			success = false;
			try
			{
				downloadStarted_ = DateTime.Now;
				// A WebException when starting is swallowed and reported as false.
				theWebClient_.myDownloadFileAsync(locURI, tempfilename_);
				success = true;
			}
			catch (WebException)
			{ }
			return success;
		}

		protected void readParmsFromRegistry()
		{
			RegistryKey locKey = Registry.CurrentUser.OpenSubKey(BERes.getString("STR_REG_PATH"));
			const string checkEnabledName = "checkEnabled";
			int isCheckEnabledRawVal;
			bool isCheckEnabledDefault = true;

			if (locKey != null)
			{
				// Stored as an integer where nonzero enables. When the value is missing, the bool
				// default becomes "True", which int.TryParse rejects, so checking falls back to
				// enabled.
				if (int.TryParse(locKey.GetValue(checkEnabledName, isCheckEnabledDefault).ToString(),
					out isCheckEnabledRawVal))
					isCheckEnabled_ = isCheckEnabledRawVal != 0;
				else isCheckEnabled_ = isCheckEnabledDefault;
			}
			else
				isCheckEnabled_ = isCheckEnabledDefault;

			newestVersionAvailable_ = regGetVersion(locKey, "newestVersion");

			// A fixed past date, so a missing or unparsable reminder date makes the reminder due
			// at once.
			DateTime nextReminderDateDefault = new DateTime(1962, 05, 02);
			const string nextReminderDateName = "nextReminderDate";
			if (locKey != null)
			{
				if (!DateTime.TryParse(locKey.GetValue(nextReminderDateName, nextReminderDateDefault).ToString(),
					out nextReminderDateDefault))
					nextReminderDateDefault = new DateTime(1962, 05, 02);
			}

			nextReminderDate_ = nextReminderDateDefault;

			const string whatsNewTextName = "whatsnewText";
			const string whatsNewTextDefault = "";
			object myTempObject;
			whatsNewText_ = whatsNewTextDefault;
			if (locKey != null)
			{
				myTempObject = locKey.GetValue(whatsNewTextName);
				if (myTempObject != null)
					whatsNewText_ = myTempObject.ToString();
			}

			const string headlineTextName = "headlineText";
			const string headlineTextDefault = "";
			headlineText_ = headlineTextDefault;
			if (locKey != null)
			{
				myTempObject = locKey.GetValue(headlineTextName);
				if (myTempObject != null)
					headlineText_ = myTempObject.ToString();
			}

			advertiseVersionMax_ = regGetVersion(locKey, "adVsnMax");

			const string notifyTxtDownloadPathName = "nextNotifyDownloadPath";
			// Registry values override the download paths from BERes when present.
			string notifyTxtDownloadPathDefault = BERes.getString("STR_NOTIF_DNLOAD_PATH");

			notifyTxtDownloadPath_ = notifyTxtDownloadPathDefault;
			if (locKey != null)
			{
				myTempObject = locKey.GetValue(notifyTxtDownloadPathName);
				if (myTempObject != null)
					notifyTxtDownloadPath_ = myTempObject.ToString();
			}

			const string appDownloadPathName = "appDownloadPath";
			string appDownloadPathDefault = BERes.getString("STR_APP_DNLOAD_PATH");

			appDownloadPath_ = appDownloadPathDefault;
			if (locKey != null)
			{
				myTempObject = locKey.GetValue(appDownloadPathName);
				if (myTempObject != null)
					appDownloadPath_ = myTempObject.ToString();
			}

			DateTime lastDownloadDateDefault = new DateTime(1962, 05, 02);
			const string lastDownloadDateName = "lastNotifyDownloadDate";
			if (locKey != null)
			{
				if (!DateTime.TryParse(locKey.GetValue(lastDownloadDateName, lastDownloadDateDefault).ToString(),
					out lastDownloadDateDefault))
					lastDownloadDateDefault = new DateTime(1962, 05, 02);
			}

			lastDownloadDate_ = lastDownloadDateDefault;
			if (locKey != null)
				locKey.Close();
		}

		/// <summary>
		/// Reads an integer flag as a bool, falling back to dft for a missing key or a non-integer
		/// value.
		/// </summary>
		protected bool regGetBool(RegistryKey key, string valname, bool dft)
		{
			bool retval = dft;
			int rawval;

			if (key != null)
			{
				if (int.TryParse(key.GetValue(valname, dft).ToString(),
					out rawval))
					retval = rawval != 0;
			}

			return retval;
		}

		protected Version regGetVersion(RegistryKey key, string valname)
		{
			// Missing or unparsable values give a 0.0 Version, which never exceeds the current
			// version, so no dialog follows.
			Version retval = new Version();

			if (key != null)
			{
				object temp = key.GetValue(valname, retval);
				try
				{
					retval = new Version(temp.ToString());
				}
				catch (Exception)
				{
					retval = new Version();
				}
			}
			return retval;
		}

		protected DateTime regGetDateTime(RegistryKey key, string valname, DateTime dft)
		{
			DateTime retval = dft;

			if (key != null)
			{
				// A failed TryParse overwrites retval, so dft is assigned again.
				if (!DateTime.TryParse(key.GetValue(valname, dft).ToString(), out retval))
					retval = dft;
			}
			return retval;
		}

		protected string regGetString(RegistryKey key, string valname, string dft)
		{
			string retval = dft;

			if (key != null)
			{
				object tempObj = key.GetValue(valname);
				if (tempObj != null)
					retval = tempObj.ToString();
			}
			return retval;
		}

		/// <summary>
		/// Same as the three-argument overload with an empty string default.
		/// </summary>
		protected string regGetString(RegistryKey key, string valname)
		{
			return regGetString(key, valname, string.Empty);
		}
	}
}
