/*
 * Tests three utilities. LogService appends text and saves it into a folder it creates.
 * CustomCryptoStream leaves its inner stream open by default and closes it when asked.
 * TranslationChangedNotifier notifies each subscriber once, drops notifications while paused and
 * stops after unsubscribe.
 */
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using QuariVik.Helper;
using QuariVik.Utils;
using Xunit;

namespace QuariVik.Tests
{
	public class UtilsTests
	{
		[Fact]
		public void LogIsSaved()
		{
			string dir = TestEnvironment.NewFolder();
			LogService.Clear();
			LogService.Append("start");
			LogService.AppendLine("next");
			// The "logs" folder does not exist in the new folder yet, so Save creates it.
			LogService.SetLogSavePath(Path.Combine(dir, "logs"), "test.log");
			LogService.Save();
			// AppendLine puts a bare "\n" before its text, which gives "start\nnext".
			Assert.Equal("start\nnext", File.ReadAllText(Path.Combine(dir, "logs", "test.log")));
		}

		[Fact]
		public void CryptoStreamLeavesItsInnerStreamOpen()
		{
			using (var aes = Aes.Create())
			{
				var encrypted = new MemoryStream();
				using (var crypto = new CustomCryptoStream(encrypted, aes.CreateEncryptor(), CryptoStreamMode.Write))
				{
					byte[] plain = Encoding.UTF8.GetBytes("secret text");
					crypto.Write(plain, 0, plain.Length);
				}
				// A disposed MemoryStream reports CanRead false, so true here means it was left
				// open.
				Assert.True(encrypted.CanRead);
				// Disposing the crypto stream flushed the final block: 11 bytes of text padded to
				// one 16-byte AES block.
				Assert.Equal(16, encrypted.Length);

				encrypted.Position = 0;
				using (var reader = new StreamReader(new CryptoStream(encrypted, aes.CreateDecryptor(), CryptoStreamMode.Read)))
				{
					Assert.Equal("secret text", reader.ReadToEnd());
				}

				var closed = new MemoryStream();
				// The fourth argument true makes disposal close the inner stream.
				using (var crypto = new CustomCryptoStream(closed, aes.CreateEncryptor(), CryptoStreamMode.Write, true))
				{
					crypto.WriteByte(1);
				}
				Assert.False(closed.CanRead);
			}
		}

		class Subscriber : ITranslatable
		{
			public List<string> Refreshed = new List<string>();
			public TranslationInfo[] GetTranslationInfo() { return new TranslationInfo[0]; }
			public void SubscribeTranslationChangedNotifier() { TranslationChangedNotifier.SubscribeChangedNotifier(this); }
			public void UnsubscribeTranslationChangedNotifier() { TranslationChangedNotifier.UnsubscribeChangedNotifier(this); }
			public void RefreshTranslations(string keyword) { Refreshed.Add(keyword); }
		}

		[Fact]
		public void TranslationChangedNotifierNotifiesSubscribersUnlessPaused()
		{
			var subscriber = new Subscriber();
			subscriber.SubscribeTranslationChangedNotifier();
			// Subscribing twice still leads to one refresh per notification, as the expected list
			// shows.
			subscriber.SubscribeTranslationChangedNotifier();
			try
			{
				TranslationChangedNotifier.NotifySubscribers("Title");
				TranslationChangedNotifier.Pause();
				// A notification sent while paused is dropped, and Continue does not replay it.
				TranslationChangedNotifier.NotifySubscribers("Dropped");
				TranslationChangedNotifier.Continue();
				// A null keyword is passed through to subscribers as null.
				TranslationChangedNotifier.NotifySubscribers(null);
				subscriber.UnsubscribeTranslationChangedNotifier();
				TranslationChangedNotifier.NotifySubscribers("After");
				Assert.Equal(new[] { "Title", null }, subscriber.Refreshed);
			}
			finally
			{
				// The notifier is static, so it is resumed and the subscriber removed even if an
				// assertion fails.
				TranslationChangedNotifier.Continue();
				subscriber.UnsubscribeTranslationChangedNotifier();
			}
		}
	}
}
