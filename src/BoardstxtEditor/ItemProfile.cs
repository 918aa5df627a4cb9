/*
 * Extends Boards with static checks for user-entered values and identifiers, and with loading of a
 * profile file. validateValue turns a comma-separated keyword list into a regular expression and a
 * message from BERes; isValidID checks a plain identifier. Both return a formatted message, or
 * null when the value passes. profileFolder caches its path in a static field and falls back to
 * the running assembly's folder; getProfilePath appends the profile file name from BERes to it.
 * LoadProfile opens that path and treats a missing file as normal.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.IO;
using System.Reflection;

namespace BoardstxtEditor
{
	public class ItemProfile : Boards
	{
		/// <summary>
		/// Null until profileFolder is first read or set; shared by all instances.
		/// </summary>
		protected static string profileFolder_ = null;
		/// <summary>
		/// This static function checks a value string against a validation string.
		/// The purpose of this function is to allow for more flexible value checking
		/// on value input controls, specifically the TextboxValidating events.
		/// </summary>
		/// <param name="validationString">Contains instructions on how to
		/// validate the value.  The syntax of this string is as follows...
		/// The string is composed of comma separated tokens.  Each token
		/// can be blank, or can contain one of the following keywords..
		///			opt, - means the field does not need to
		///				be entered.
		///			num, - indicates that the entry must be numeric.
		///			numL - indicates that the entry must be numeric,
		///				with the character 'L' as an optional term at the end
		///			hexbyte - indicates than only a hexadecimal value
		///				from 0x0 to 0xff is valid.
		///			baud - indicates that a speed or baud value
		///				from (4) to (6) digits should be entered
		///			param - indicates that only valid, alphanumeric parameter
		///				IDs are to be entered.
		/// 		Blank tokens are ignored.</param>
		/// <param name="valueString">Value string that will be validated.</param>
		/// <param name="ignoreBlank">If set, indicates that empty valueStrings
		/// will not be validated.  This is intended for the TextboxValidation but
		/// probably not useful anywhere else.
		/// True may cause unexpected results, so don't use it unless you know
		/// what you're doing.</param>
		/// <returns>Returns a string containing the localized validation error
		/// or null if valueString passes the check. If more than one validation
		/// test fails only the result of the first test is returned.</returns>
		public static string validateValue(string validationString, string valueString, bool ignoreBlank)
		{
			string validationPattern = null;
			string errorMsg = null;
			bool optItem = false;

			if (validationString == null)
				throw new ArgumentNullException();

			if (valueString == null)
				valueString = string.Empty;
			else
				valueString = valueString.Trim();

			if (ignoreBlank && valueString == string.Empty)
				return null;

			// parse validationString
			// Must have one of the keywords, anything else is an error.
			if (!string.IsNullOrEmpty(validationString) && validationString.Trim().Length > 0)
			{
				// Each keyword must be followed by a comma, and text between keywords that matches
				// nothing is skipped. At "numL," the "num," branch fails on the L, so the numL
				// group matches instead.
				Regex reg = new Regex(@"(?<1>opt,)|(?<2>num,)|(?<3>numL,)|(?<4>hexbyte,)|(?<5>baud,)|(?<6>param,)");
				// The added comma lets the last token match: "opt,num" becomes "opt,num," and
				// yields two matches.
				validationString += ",";

				MatchCollection mc = reg.Matches(validationString);

				errorMsg = null;

				// A non-blank string with no keyword at all throws; a whitespace-only string never
				// reaches here and leaves no pattern set.
				if (mc.Count < 1)
					throw new ArgumentException("Illegal validation string", validationString);
				// When several value keywords appear, each overwrites the pattern and message, so
				// "num,hexbyte" checks only the hex rule; opt just sets a flag.
				foreach (Match m in mc)
				{
					for (int i = 1; i <= 6; i++)
					{
						// Is one of our groups present?  They are mutual-exclusive...
						if (m.Groups[i].Success)
						{
							// Maps groups 1 to 6 onto cases 0 to 5.
							switch (i - 1)		// Because we skip "0"
							{
								case 0:			// OPT is not an actual validation
									optItem = true;
									break;

								case 1:			// NUM - generic number
									validationPattern = "^[0-9]+$";
									errorMsg = BERes.getString("STR_VAL_NUM");
									break;

								case 2:			// Long number
									validationPattern = "^[0-9]+L?$";
									errorMsg = BERes.getString("STR_VAL_NUML");
									break;

								case 3:			// 1byte HEX value
									validationPattern = "^0x[0-9a-fA-F]{1,2}$";
									errorMsg = BERes.getString("STR_VAL_HEXBYTE");
									break;

								case 4:			// 4-6 digits only
									validationPattern = "^[0-9]{4,6}$";
									errorMsg = BERes.getString("STR_VAL_BAUD");
									break;

								case 5:			// Parameter ID
									validationPattern = @"^[A-Za-z0-9_\.]+$";
									errorMsg = BERes.getString("STR_VAL_PARAMETER");
									break;
							}
						}
					}
				}
			}

			// An empty value is never matched against the pattern: it passes only when opt was
			// given.
			if (string.IsNullOrEmpty(valueString))
			{

				if (optItem == true)
				{
					errorMsg = null;
				}
				else
					errorMsg = BERes.getString("STR_VAL_STRINGEMPTY");
			}
			else

			{
				// OK, we've got a validation pattern...
				if (validationPattern != null)
				{
					Regex valRegEx = new Regex(validationPattern);
					if (valRegEx.Match(valueString).Success)
						errorMsg = null;
				}
			}

			// The message is a format string that receives the trimmed value.
			if (errorMsg != null)
				return string.Format(errorMsg, valueString);
			else
				return null;
		}

		public static string isValidID(string idToCheck, bool ignoreBlank)
		{
			// Check valid ID Only for A..Z, 0..9, _
			Regex reg = new Regex(@"^[A-Za-z0-9_]+$");

			// A blank ID passes only when ignoreBlank is set. For example, "my_id" passes and
			// "my-id" fails on the hyphen.
			if ((string.IsNullOrEmpty(idToCheck) && ignoreBlank) || reg.IsMatch(idToCheck))
				return null;
			else
				return string.Format(BERes.getString("STR_VAL_ID"), idToCheck);
		}

		public void LoadProfile()
		{
			string filename = getProfilePath();

			try
			{
				openFile(filename, true);
			}

			catch (FileNotFoundException)
			{
				// No worry; the file won't be there the first time we start out
			}

			catch (Exception ex)
			{
				// Re-throw any other exceptions....
				throw ex;
			}
		}

		public static string profileFolder
		{
			get
			{
				// folderPath starts null, so the first read always caches the folder of the
				// running assembly.
				if (string.IsNullOrEmpty(profileFolder_))
				{
					string folderPath = null;

					if (string.IsNullOrEmpty(folderPath))
						folderPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

					profileFolder_ = folderPath;
				}

				return profileFolder_;
			}

			set
			{
				// Setting null or empty restores the assembly folder default.
				if (string.IsNullOrEmpty(value))
					value = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

				profileFolder_ = value;
			}
		}

		public static string getProfilePath()
		{
			string s = profileFolder;

			// Adds a trailing backslash so the file name joins as a path.
			if (!s.EndsWith(@"\"))
				s += @"\";

			return s + BERes.getString("PROFILE_FILENAME");
		}
	}
}
