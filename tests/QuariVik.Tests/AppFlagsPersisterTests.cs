/*
 * Tests AppFlagsPersister, which keeps typed flags by id in one file. The tests write one flag of
 * every type and read them back through a second instance. They also cover how a missing file, a
 * missing id or a value of the wrong type is reported, and how a corrupt file is replaced. Each
 * test uses its own new path, so no file is shared between tests.
 */
using System;
using System.IO;
using QuariVik.Helper;
using Xunit;

namespace QuariVik.Tests
{
	public class AppFlagsPersisterTests
	{
		[Fact]
		public void FlagsOfEveryTypeAreSetAndReadBackThroughTheFile()
		{
			string root = TestEnvironment.AppData;
			// The random app name ensures the folder and file do not exist yet.
			string file = AppFlagsPersister.GetFilePathForApp("FlagsApp_" + Guid.NewGuid().ToString("N"));
			Assert.StartsWith(root, file);
			var writer = new AppFlagsPersister(file);
			var when = new DateTime(2026, 12, 14, 10, 30, 0, DateTimeKind.Utc);

			// The application's folder does not exist yet: the first set creates it.
			writer.SetFlag_bool("b", true);
			writer.SetFlag_int("i", -42);
			writer.SetFlag_double("d", 1.5);
			writer.SetFlag_float("f", 2.25f);
			writer.SetFlag_DateTime("t", when);
			writer.SetFlag_string("s", "text");
			// Setting an id again replaces its value: the reader sees 7, not -42.
			writer.SetFlag_int("i", 7);

			// A new instance on the same path, so the values are read back through the file.
			var reader = new AppFlagsPersister(file);
			Assert.True(reader.GetFlag_bool("b"));
			Assert.Equal(7, reader.GetFlag_int("i"));
			Assert.Equal(1.5, reader.GetFlag_double("d"));
			Assert.Equal(2.25f, reader.GetFlag_float("f"));
			Assert.Equal(when, reader.GetFlag_DateTime("t"));
			// DateTime equality compares ticks only, so the Kind is checked on its own.
			Assert.Equal(DateTimeKind.Utc, reader.GetFlag_DateTime("t").Kind);
			Assert.Equal("text", reader.GetFlag_string("s"));
			// The Try variants succeed on present flags and return the same values as the Get
			// variants.
			Assert.True(reader.TryGetFlag_double("d", out double d));
			Assert.Equal(1.5, d);
			Assert.True(reader.TryGetFlag_DateTime("t", out DateTime t));
			Assert.Equal(when, t);
		}

		[Fact]
		public void MissingFlagsAndFilesAreReported()
		{
			string file = Path.Combine(TestEnvironment.NewFolder(), "flags.xml");
			var flags = new AppFlagsPersister(file);
			// Without a file, Try returns false and leaves the string null.
			Assert.False(flags.TryGetFlag_string("none", out string s));
			Assert.Null(s);
			// Without a file, Get throws some IOException-derived exception, hence ThrowsAny.
			Assert.ThrowsAny<IOException>(() => flags.GetFlag_int("none"));

			flags.SetFlag_string("other", "x");
			// Once the file exists, a missing id throws AppFlagNotFoundException, which carries
			// the id that was asked for.
			var missing = Assert.Throws<AppFlagNotFoundException>(() => flags.GetFlag_bool("none"));
			Assert.Equal("none", missing.FlagID);
			Assert.False(flags.TryGetFlag_int("none", out int i));
			Assert.False(flags.TryGetFlag_DateTime("none", out DateTime t));
			// A failed Try leaves the out value at its default.
			Assert.Equal(default(DateTime), t);

			// A stored value of another type does not parse.
			Assert.False(flags.TryGetFlag_bool("other", out bool b));
			// "x" stored as a string makes Try return false and Get throw FormatException.
			Assert.Throws<FormatException>(() => flags.GetFlag_double("other"));
		}

		[Fact]
		public void CorruptFlagsFileIsReplacedOnTheNextSet()
		{
			string file = Path.Combine(TestEnvironment.NewFolder(), "flags.xml");
			// Truncated XML that cannot be parsed.
			File.WriteAllText(file, "<AppFlags><flags><flag id=");
			var flags = new AppFlagsPersister(file);
			Assert.False(flags.TryGetFlag_string("a", out string s));
			// Reading the corrupt file throws, while Try returns false.
			Assert.Throws<InvalidOperationException>(() => flags.GetFlag_string("a"));

			// Set does not fail on the corrupt file; it writes a new one that reads back.
			flags.SetFlag_string("a", "fresh");
			Assert.Equal("fresh", flags.GetFlag_string("a"));
		}
	}
}
