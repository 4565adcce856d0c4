using System;

namespace QuariVik
{
	/// <summary>
	/// An element whose texts come from the translation engine. It registers itself with the
	/// TranslationChangedNotifier and refreshes its texts when a keyword's translation changes.
	/// </summary>
	public interface ITranslatable
	{
		/// <summary>
		/// The translations the element shows: property, description and keyword of each.
		/// </summary>
		TranslationInfo[] GetTranslationInfo();

		void SubscribeTranslationChangedNotifier();

		void UnsubscribeTranslationChangedNotifier();

		/// <summary>
		/// Called when the translation of keyword changed; null means all of them.
		/// </summary>
		void RefreshTranslations(string keyword);
	}
}
