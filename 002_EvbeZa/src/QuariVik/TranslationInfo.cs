using System;

namespace QuariVik
{
	/// <summary>
	/// Info object that identifies the translation
	/// </summary>
	public struct TranslationInfo
	{
		/// <summary>
		/// String that names the Controls property
		/// </summary>
		public string Property;

		/// <summary>
		/// Description shown in gui
		/// </summary>
		public string Description;

		/// <summary>
		/// Keyword passed to translation engine
		/// </summary>
		public string Keyword;

		/// <summary>
		/// Optional arguments thatg will be replaced in the subtitle (keyword)
		/// </summary>
		public string[] SubtitleArgs;



		public TranslationInfo(string property, string description, string keyword, string[] subtitleArgs = null)
		{
			Property = property;
			Description = description;
			Keyword = keyword;
			// Null becomes an empty array, so SubtitleArgs can be iterated without a null check. A
			// default(TranslationInfo) still has null.
			SubtitleArgs = subtitleArgs == null ? new string[0] : subtitleArgs;
		}

		/// <summary>
		/// Only the keyword decides validity. Property and Description may be empty.
		/// </summary>
		public bool IsValid { get { return !String.IsNullOrEmpty(Keyword); } }
	}
}
