/*
 * Keeps a process-wide set of ITranslatable subscribers and calls RefreshTranslations on each with
 * a keyword, unless notifications are paused. Pause and Continue toggle one shared flag, so
 * keywords sent while paused are dropped, not queued. The set holds each instance at most once;
 * unsubscribing an unknown instance does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuariVik
{
	public static class TranslationChangedNotifier
	{
		private static HashSet<ITranslatable> translationChangedSubscribers = new HashSet<ITranslatable>();

		private static bool _IsPaused = false;

		public static void UnsubscribeAll()
		{
			translationChangedSubscribers.Clear();
		}

		public static bool IsPaused()
		{
			return _IsPaused;
		}


		public static void Continue()
		{
			_IsPaused = false;
		}

		public static void Pause()
		{
			_IsPaused = true;
		}


		public static void SubscribeChangedNotifier(ITranslatable instance)
		{
			if(!translationChangedSubscribers.Contains(instance))
			{
				translationChangedSubscribers.Add(instance);
			}
		}


		public static void UnsubscribeChangedNotifier(ITranslatable instance)
		{
			if(translationChangedSubscribers.Contains(instance))
			{
				translationChangedSubscribers.Remove(instance);
			}
		}

		public static void NotifySubscribers(string keyword)
		{
			if(IsPaused())
			{
				return;
			}

			foreach(var sub in translationChangedSubscribers)
			{
				sub.RefreshTranslations(keyword);
			}
		}
	}
}
