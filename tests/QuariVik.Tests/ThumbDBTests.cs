/*
 * Tests ThumbDB, which keeps thumbnail images of one fixed size in indexed slots keyed by string
 * id, with two numbers per image that decide whether its thumbnail is current. A database is
 * written to a stream and reloaded. Updates and removals are then saved by a partial write into a
 * copy of the earlier bytes, and a freed slot is reused. RemoveAllExcept empties slots without
 * moving the others, and a shrink compacts them and forces a full write.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using QuariVik.Thumbs;
using Xunit;

namespace QuariVik.Tests
{
	public class ThumbDBTests
	{
		static byte[] Pixels(byte value)
		{
			// 2 by 2 pixels at 4 bytes each for 32bpp ARGB is 16 bytes, all set to one value so
			// each image can be told apart.
			return Enumerable.Repeat(value, 2 * 2 * 4).ToArray();
		}

		static ThumbDB Reload(MemoryStream stream)
		{
			// Copying into a new MemoryStream means the reload starts at position 0, whatever
			// position the writer left.
			return ThumbDB.FromStream(new MemoryStream(stream.ToArray()));
		}

		[Fact]
		public void ThumbnailDatabaseIsWrittenReloadedUpdatedRemovedFromAndShrunk()
		{
			var db = new ThumbDB(new Size(2, 2), PixelFormat.Format32bppArgb);
			foreach (var id in new[] { "1", "2", "3" })
			{
				db.UpdateAdd_ImageInfo(id, 10, 20, 2, 2);
				db.Update_Buffer(id, Pixels(byte.Parse(id)));
			}
			var stream = new MemoryStream();
			db.Write(stream);

			var loaded = Reload(stream);
			Assert.True(loaded.HasValidHeader());
			Assert.Equal(3, loaded.DBInfo.ImageCount);
			Assert.Equal(Pixels(2), loaded.GetImageBuffer("2"));
			Assert.Equal(ThumbDB.EEntityState.OK, loaded.GetImageState("3", 10, 20));
			// Same id but 21 instead of the stored 20 gives Dirty; an unknown id gives NotInDB.
			Assert.Equal(ThumbDB.EEntityState.Dirty, loaded.GetImageState("3", 10, 21));
			Assert.Equal(ThumbDB.EEntityState.NotInDB, loaded.GetImageState("4", 10, 20));

			// Update and removal, written partially into the same stream.
			Assert.Equal(ThumbDB.EUpdateAddResult.Update, loaded.UpdateAdd_ImageInfo("3", 10, 21, 2, 2));
			loaded.Update_Buffer("3", Pixels(9));
			Assert.Equal(ThumbDB.ERemoveResult.OK, loaded.Remove_Image("1"));
			Assert.Equal(ThumbDB.ERemoveResult.Failed_IDNotFound, loaded.Remove_Image("1"));
			// After these changes no full write is needed, so Write changes only parts of the
			// stream. That is why the stream is seeded with the earlier database.
			Assert.False(loaded.NeedFullWrite);
			var partial = new MemoryStream(stream.ToArray());
			loaded.Write(partial);

			var reloaded = Reload(partial);
			// A removed id gives index -1; the hash output is unused.
			Assert.Equal(-1, reloaded.GetIndexFromID("1", out byte[] hash));
			Assert.Equal(2, reloaded.DBInfo.ImageCount);
			Assert.Equal(Pixels(2), reloaded.GetImageBuffer("2"));
			Assert.Equal(Pixels(9), reloaded.GetImageBuffer("3"));
			Assert.Equal(ThumbDB.EEntityState.OK, reloaded.GetImageState("3", 10, 21));

			// A removed slot is reused by the next image.
			reloaded.UpdateAdd_ImageInfo("5", 1, 1, 2, 2);
			// Id "1" was added first and held slot 0, so the new id takes that freed slot.
			Assert.Equal(0, reloaded.GetIndexFromID("5", out hash));
		}

		[Fact]
		public void BufferOnlyUpdateIsStoredByAPartialWrite()
		{
			var db = new ThumbDB(new Size(2, 2), PixelFormat.Format32bppArgb);
			db.UpdateAdd_ImageInfo("1", 10, 20, 2, 2);
			db.Update_Buffer("1", Pixels(1));
			var stream = new MemoryStream();
			db.Write(stream);

			var loaded = Reload(stream);
			// A buffer-only change marks the database dirty without requiring a full write.
			Assert.Equal(ThumbDB.EUpdateBufferResult.OK, loaded.Update_Buffer("1", Pixels(8)));
			Assert.True(loaded.IsDirty());
			Assert.False(loaded.NeedFullWrite);
			loaded.Write(stream);
			Assert.Equal(Pixels(8), Reload(stream).GetImageBuffer("1"));
		}

		[Fact]
		public void RemoveAllExceptKeepsOnlyTheGivenIdsAndShrinkDropsTheRest()
		{
			var db = new ThumbDB(new Size(2, 2), PixelFormat.Format32bppArgb);
			foreach (var id in new[] { "a", "b", "c", "d", "e" })
			{
				db.UpdateAdd_ImageInfo(id, 1, 1, 2, 2);
				db.Update_Buffer(id, Pixels(1));
			}

			// a, b, d and e are removed, so the result is 4; "unknown" is not in the database and
			// is ignored.
			Assert.Equal(4, db.RemoveAllExcept(new[] { "c", "unknown" }));
			Assert.Equal(1, db.DBInfo.ImageCount);
			Assert.Equal(-1, db.GetIndexFromID("a", out byte[] hash));
			// c keeps slot 2, because removal empties slots without moving the others.
			Assert.Equal(2, db.GetIndexFromID("c", out hash));

			Assert.True(db.ShrinkIsPreferable());
			// The four empty slots are dropped, which changes the layout, so a full write is now
			// required.
			Assert.True(db.ShrinkDatabase(out int removed));
			Assert.Equal(4, removed);
			Assert.True(db.NeedFullWrite);
			var stream = new MemoryStream();
			db.Write(stream);

			var loaded = Reload(stream);
			Assert.Single(loaded.Infos);
			// After the shrink c sits at slot 0 and keeps its buffer.
			Assert.Equal(0, loaded.GetIndexFromID("c", out hash));
			Assert.Equal(Pixels(1), loaded.GetImageBuffer("c"));
			// A compact database has nothing to shrink, so the result is false.
			Assert.False(loaded.ShrinkDatabase(out removed));
		}
	}
}
