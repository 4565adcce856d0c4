using System;
using System.Collections.Generic;

namespace QuariVik.Utils.Version
{
	public static class VersionNumberHelper
	{
		/// <summary>
		/// Returns false with result 0 if either string fails to parse. Otherwise the result is 1
		/// when the reference is higher. The beta flag is ignored, so "1.2.3" and "1.2.3b" compare
		/// equal.
		/// </summary>
		public static bool CompareVersionNumbers(string referenceVersion_str, string version2_str, out int comparsionResult)
		{
			comparsionResult = 0;
			bool ok1 = TryParseVersionString(referenceVersion_str, out var mainVersion, out var isMainBeta);
			bool ok2 = TryParseVersionString(version2_str, out var appVersion, out var isAppBeta);
			if (!ok1 || !ok2)
			{
				return false;
			}

			comparsionResult = CompareVersionNumbers(mainVersion, appVersion);
			return true;
		}

		public static int CompareVersionNumbers(UInt32 referenceNumber, UInt32 number2)
		{
			if (referenceNumber == number2)
			{
				return 0;
			}
			else if (referenceNumber > number2)
			{
				return 1;
			}
			else
			{
				return -1;
			}
		}

		/// <summary>
		/// Returns true when the string is invalid. It accepts 3 or 4 dot-separated digit groups
		/// with one optional trailing 'b' or 'B'. A null string throws on Length.
		/// </summary>
		private static bool VersionStringIsIncorrect(string vstr, out string reason)
		{
			reason = null;
			int lastDotPos = -1;
			int dotCount = 0;
			int minComponents = 3;

			if (vstr.Length == 0)
			{
				reason = String.Format("version string cannot be empty and must have at least {0} components (format: x.x.x)", minComponents);
				return true;
			}

			for (int i = 0; i < vstr.Length; i++)
			{
				if (vstr[i].Equals('.'))
				{
					dotCount++;

					if (i == 0)
					{
						reason = "version string cannot start with '.'";
						return true;
					}

					if (i == vstr.Length - 1)
					{
						reason = "version string cannot end with '.'";
						return true;
					}

					if (lastDotPos == i - 1)
					{
						reason = "version string has 2 or more adjacent '.'";
						return true;
					}

					lastDotPos = i;
					continue;
				}
				else if (vstr[i].Equals('B') || vstr[i].Equals('b'))
				{
					// 'b' is allowed only as the very last character. "1.2.b" passes this loop and
					// is rejected later by the integer parse of its empty last component.
					if (i == vstr.Length - 1)
					{
						continue;
					}
					else
					{
						reason = String.Format("Beta sign is on wrong position {0} - must be at last position", i + 1);
						return true;
					}
				}
				else if (!Char.IsDigit(vstr[i]))
				{
					reason = String.Format("version string contains illegal character('{0}') at position {1}", vstr[i], i + 1);
					return true;
				}
			}

			// Two dots means 3 components and three dots means 4. Any other count fails.
			if (dotCount < (minComponents - 1) || dotCount > 3)
			{
				reason = String.Format("illegal number of components detected({0}) must have between {1}-{2} components", dotCount + 1, minComponents, minComponents + 1);
				return true;
			}
			return false;
		}

		 /// <summary>
		 /// Tries to parse [version_str] in form of '1.2.4' or '1.3.4b'.
		 /// returns if success and setze rsult to display verion string
		 /// e.g. 1.3.4 -> 1.3.4 or 1.3.4b -> 1.3.4_beta
		 /// </summary>
		 /// <param name="vstr"></param>
		 /// <param name="result"></param>
		 /// <returns></returns>
		public static bool VersionStringToDisplayVersionString(string version_str, out string displayVersion_str)
		{
			displayVersion_str = null;
			if (!TryParseVersionString(version_str, out var result, out var isBeta))
			{
				return false;
			}

			if (isBeta)
			{
				// Strips the 'b', then a last component that is zero. For example, "1.3.4b" gives
				// "1.3.4_beta", "1.2.10b" gives "1.2.10_beta" and "1.0.0b" gives "1.0_beta". A
				// non-beta string is returned unchanged.
				var withoutBeta = version_str.Remove(version_str.Length - 1);
				var lastDotPos = withoutBeta.LastIndexOf('.');
				displayVersion_str = (withoutBeta.Substring(lastDotPos + 1).TrimStart('0').Length == 0 ? withoutBeta.Remove(lastDotPos) : withoutBeta) + "_beta";
			}
			else
			{
				displayVersion_str = version_str;
			}

			return true;
		}

		/// <summary>
		/// Tries to parse [version_str] in form of '1.2.4' or '1.3.4b'.
		/// returns if success, the parsed value in [result] and description if fail  
		/// </summary>
		/// <param name="vstr"></param>
		/// <param name="result"></param>
		/// <returns></returns>
		public static bool TryParseVersionString(string version_str, out UInt32 result, out bool isBeta, out string failureDescription)
		{
			result = 0;
			var success = false;
			isBeta = false;

			// The validator sets failureDescription. It stays null on success.
			if (VersionStringIsIncorrect(version_str, out failureDescription))
			{
				success = false;
			}
			else
			{
				var lastChar = version_str[version_str.Length - 1];
				isBeta = lastChar.Equals('b') || lastChar.Equals('B');
				//last digit is not always an integer, for example '3.5.5b' is a version
				//thats why we have '3' as input later....
				var withoutBeta = isBeta ? version_str.Remove(version_str.Length - 1) : version_str;
				var components = withoutBeta.Split('.');
				success = true;
				for (var i = 0; i < components.Length; i++)
				{
					UInt64 componentValue = 0;
					// This also catches empty components and digit runs too long for UInt64.
					if (!UInt64.TryParse(components[i], out componentValue))
					{
						failureDescription = "Could not parse integer of " + components[i];
						result = 0;
						success = false;
						break;
					}

					// Each component must fit in one byte, so "1.256.0" fails.
					if (componentValue > 0xFF)
					{
						failureDescription = String.Format("component value is to high, must be smaller or equal than 255 {0}", componentValue);
						result = 0;
						success = false;
						break;
					}

					// i=0 shifts by 24 and i=3 by 0. The validator limits components to four, so
					// the shift never goes negative.
					int shift = 32 - (i + 1) * 8;
					var shifted = componentValue << shift;
					result |= (UInt32)shifted;
				}
			}

			return success;
		}

		/// <summary>
		/// Same as 'TryParseVersionString' but without a failure description
		/// </summary>
		/// <param name="version_str"></param>
		/// <param name="result"></param>
		/// <param name="isBeta"></param>
		/// <returns></returns>
		public static bool TryParseVersionString(string version_str, out UInt32 result, out bool isBeta)
		{
			string failureDescription;
			return TryParseVersionString(version_str, out result, out isBeta, out failureDescription);
		}

		/// <summary>
		/// parses [version_str] or throws exceptions...
		/// </summary>
		/// <param name="version_str"></param>
		/// <param name="isBeta">container to put 'isBeta'</param>
		/// <returns></returns>
		public static UInt32 ParseVersionString(string version_str, out bool isBeta)
		{
			UInt32 result = 0;
			// Checked here so the caller gets ArgumentNullException rather than the validator's
			// null dereference.
			if(version_str == null)
			{
				throw new ArgumentNullException(nameof(version_str));
			}
			if (!TryParseVersionString(version_str, out result, out isBeta, out string failureDescription))
			{
				throw new FormatException(failureDescription);
			}

			return result;
		}
	}
}
