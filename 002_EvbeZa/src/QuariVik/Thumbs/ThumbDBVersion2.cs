/*
 * Keeps a thumbnail database in memory and serializes it to a stream in a fixed layout. The layout
 * is one DBInfo_T header, then one ImageInfo_T record per slot up to the capacity, then one
 * fixed-size pixel region per slot, sized from the header's width, height and bytes per pixel.
 * Images are keyed by the SHA1 of their UTF-8 ID string, stored in each record, and lookups scan
 * the records linearly. ThumbDB keeps records and pixel buffers in two parallel lists indexed by
 * slot, and removal only blanks a slot so later indexes and file offsets stay put. Added, changed
 * and removed slots are tracked in sets so Write can rewrite only those records and buffers,
 * unless the slot capacity changed or the lists were shrunk, which moves every offset and forces a
 * full rewrite.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace QuariVik.Thumbs
{
    //used versionfields:
    /*
     * Version 2: Introduced unset images in database for better performance in shrink method -> remove unset images and resort in shrink method
     * 
     * */

    public struct DBInfo_T
    {
        /// <summary>
        /// File header, read from and written to offset 0; its field order is the on-disk order,
        /// six 32-bit ints, so SIZE is 24 bytes.
        /// </summary>
        public int DB_Version;
        /// <summary>
        /// Number of live (set) images; Add_ImageInfo and Remove_Image adjust it step by step
        /// rather than recounting the records.
        /// </summary>
        public int ImageCount;
        /// <summary>
        /// Number of record slots and pixel slots in the file; ThumbDB sets it from its record
        /// list's Capacity before every write, and it determines where the pixel region begins.
        /// </summary>
        public int ImageCapacity;
        /// <summary>
        /// Slot dimensions: every pixel slot reserves ImageWidth * ImageHeigth * bytes-per-pixel
        /// bytes, whatever size the individual thumbnail has.
        /// </summary>
        public int ImageWidth;
        public int ImageHeigth;
        /// <summary>
        /// Raw System.Drawing.Imaging.PixelFormat value stored as an int; GetPixelFormat casts it
        /// back.
        /// </summary>
        public int PixelFormat_Int;
        /// <summary>
        /// Used as the header length in all offset arithmetic and as the read size in FromStream.
        /// </summary>
        public static long SIZE { get; } = Marshal.SizeOf(typeof(DBInfo_T));
        public PixelFormat GetPixelFormat()
        {
            return (PixelFormat)PixelFormat_Int;
        }

        /// <summary>
        /// Only Format32bppArgb is accepted; the ThumbDB(Size, PixelFormat) constructor throws for
        /// any other format.
        /// </summary>
        public bool IsPixelFormatSupported()
        {
            if (GetPixelFormat() == System.Drawing.Imaging.PixelFormat.Format32bppArgb)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns 0 for any format other than Format32bppArgb, which makes every computed slot
        /// size 0 and HasValidHeader false.
        /// </summary>
        public int GetBytesPerPixel()
        {
            if (GetPixelFormat() == System.Drawing.Imaging.PixelFormat.Format32bppArgb)
            {
                return 4;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// With a null offset the header is read from the current position; with an offset the
        /// stream seeks there first. A SIZE-byte buffer is read and converted through
        /// ThumbDBService.FromBytes.
        /// </summary>
        public static DBInfo_T FromStream(Stream stream, long? offset)
        {
            if (offset != null)
            {
                stream.Seek(offset ?? 0, SeekOrigin.Begin);
            }
            byte[] buffer = new byte[DBInfo_T.SIZE];

            stream.Read(buffer, 0, buffer.Length);

            return ThumbDBService.FromBytes<DBInfo_T>(buffer);
        }

        /// <summary>
        /// Same seek rule as FromStream; returns the number of bytes written so callers can total
        /// the output size.
        /// </summary>
        public long Write(Stream stream, long? offset)
        {
            if (offset != null)
            {
                stream.Seek(offset ?? 0, SeekOrigin.Begin);
            }

            byte[] buffer = ThumbDBService.GetBytes(this);
            stream.Write(buffer, 0, buffer.Length);

            return buffer.Length;
        }
    }

    /// <summary>
    /// Per-slot record holding the 20-byte SHA1 of the image ID plus timestamps and the thumbnail's
    /// own pixel size. A record with every field and every hash byte zero marks an unset (free)
    /// slot.
    /// </summary>
    public unsafe struct ImageInfo_T
    {
        public const int FILEHASH_LENGTH = 20;
        public fixed byte Hash_ID[FILEHASH_LENGTH];

        /// <summary>
        /// Timestamps stored as longs; GetImageState compares them for exact equality with caller
        /// values.
        /// </summary>
        public long CreationTimeUTC;
        public long LastWriteTimeUTC;
        /// <summary>
        /// Actual thumbnail size, used to size the buffer read from the slot; it may be smaller
        /// than the header's slot size.
        /// </summary>
        public int PixelWidth;
        public int PixelHeight;

        public static long SIZE { get; } = Marshal.SizeOf(typeof(ImageInfo_T));

        /// <summary>
        /// Checks the numeric fields first, then scans the hash and stops at the first nonzero
        /// byte; the result is true only when all of them are zero.
        /// </summary>
        public unsafe bool IsUnset()
        {
            bool isEmpty = false;
            isEmpty = CreationTimeUTC == 0 && LastWriteTimeUTC == 0 && PixelWidth == 0 && PixelHeight == 0;
            int hashfieldIndex = 0;
            fixed (byte* p = Hash_ID)
            {

                while (isEmpty && hashfieldIndex < FILEHASH_LENGTH)
                {
                    isEmpty = p[hashfieldIndex++] == 0;
                }
            }
            return isEmpty;
        }

        /// <summary>
        /// Zeroes every field so IsUnset returns true; Add_ImageInfo reuses such slots and
        /// shrinkDatabase_private deletes them.
        /// </summary>
        public unsafe void Unset()
        {
            PixelWidth = 0;
            PixelHeight = 0;
            LastWriteTimeUTC = 0;
            CreationTimeUTC = 0;
            fixed (byte* p = Hash_ID)
            {
                for (int i = 0; i < FILEHASH_LENGTH; i++)
                {
                    p[i] = 0;
                }
            }
        }

        /// <summary>
        /// Only a 20-byte hash (SHA1 output) is accepted, and any other length, shorter or longer,
        /// throws. The left element is evaluated before index++ advances, so byte i goes to
        /// position i.
        /// </summary>
        public unsafe void SetFileHash(byte[] hash)
        {
            if (hash.Length != FILEHASH_LENGTH)
            {
                throw new InvalidOperationException(string.Format("Hash size is too big, must be exactlyl {0} bytes long, check hash algorithm and use SHA1", FILEHASH_LENGTH));
            }

            fixed (byte* p = Hash_ID)
            {
                int index = 0;
                while (index < FILEHASH_LENGTH)
                {
                    p[index] = hash[index++];
                }
            }
        }

        /// <summary>
        /// Copies the fixed buffer out to a new array, so changing the returned array does not
        /// change the record.
        /// </summary>
        public unsafe byte[] GetFileHash()
        {
            byte[] res_array = new byte[FILEHASH_LENGTH]; 

            fixed (byte* p = Hash_ID)
            {
                int index = 0;
                while (index < FILEHASH_LENGTH)
                {
                    res_array[index] = p[index++];
                }
            }
            return res_array;
        }

        /// <summary>
        /// Lexicographic byte comparison: the loop stops at the first differing byte and returns 1
        /// if this record's byte is larger, -1 if smaller, and 0 if all 20 match. The argument
        /// needs at least 20 bytes. For example, this {0x10, ...} against the argument {0x0F, ...}
        /// returns 1 after the first byte.
        /// </summary>
        public unsafe int CompareHash(byte[] hash)
        {
            int result = 0;
            fixed (byte* p = Hash_ID)
            {
                for (int hashfieldIndex = 0; result == 0 && hashfieldIndex < FILEHASH_LENGTH; hashfieldIndex++)
                {
                    if (p[hashfieldIndex] == hash[hashfieldIndex])
                    {
                        result = 0; //hash is same - so far
                    }
                    else if (p[hashfieldIndex] > hash[hashfieldIndex])
                    {
                        result = 1; //hash this is bigger
                    }
                    else
                    {
                        result = -1; //hash this is smaller
                    }
                }
            }
            return result;
        }


        /// <summary>
        /// Same seek-then-read pattern as DBInfo_T.FromStream, reading SIZE bytes.
        /// </summary>
        public static ImageInfo_T FromStream(Stream stream, long? offset)
        {
            if (offset != null)
            {
                stream.Seek(offset ?? 0, SeekOrigin.Begin);
            }

            byte[] buffer = new byte[ImageInfo_T.SIZE];

            stream.Read(buffer, 0, buffer.Length);

            return ThumbDBService.FromBytes<ImageInfo_T>(buffer);
        }

        /// <summary>
        /// With a null offset the whole array goes to FromBytes as-is; otherwise SIZE bytes
        /// starting at offset are copied out first. initFromStream uses this to slice records from
        /// one bulk read; for example, slot 3 starts at 3 * SIZE.
        /// </summary>
        public static ImageInfo_T FromBytesArray(byte[] array, long? offset)
        {
            byte[] buffer;
            if (offset == null)
            {
                buffer = array;
            }
            else
            {
                buffer = new byte[ImageInfo_T.SIZE];
                for (int i = 0; i < buffer.Length; i++)
                {
                    buffer[i] = array[i + (offset ?? 0)];
                }
            }

            return ThumbDBService.FromBytes<ImageInfo_T>(buffer);
        }

        /// <summary>
        /// Writes the record at offset, or at the current position when offset is null, and returns
        /// its byte length.
        /// </summary>
        public long Write(Stream stream, long? offset)
        {
            if (offset != null)
            {
                stream.Seek(offset ?? 0, SeekOrigin.Begin);
            }

            byte[] buffer = ThumbDBService.GetBytes(this);
            stream.Write(buffer, 0, buffer.Length);

            return buffer.Length;
        }
    }


    /// <summary>
    /// In-memory thumbnail database; the slot index is the shared key between _infos, _data and the
    /// three tracking sets that Write consumes.
    /// </summary>
    public class ThumbDB
    {
        /// <summary>
        /// HasValidHeader accepts only versions listed here.
        /// </summary>
        public static int[] SupportedDBVersions = { 2 };
        /// <summary>
        /// Result codes put success at Int32.MinValue (sign bit set) and failures at or above
        /// 0x40000000, so the two groups never overlap.
        /// </summary>
        public enum EEntityState
        {
            OK = Int32.MinValue,
            Dirty = 0x40000000,
            NotUpToDate = Dirty + 1,
            NotInDB = NotUpToDate + 1,
        };
        public enum EUpdateResult
        {
            OK = Int32.MinValue,
            NotNeeded,
            Failed = 0x40000000,
        };

        /// <summary>
        /// Success variants OR small flags onto the sign bit (Update = MinValue|1, NotNeeded =
        /// MinValue|2, Add = MinValue|4), while failures start at 0x40000000.
        /// </summary>
        public enum EUpdateAddResult
        {
            OK = Int32.MinValue,
            NotNeeded = OK | 2,
            Update = OK | 1,
            Add = OK | 4,

            Failed = 0x40000000,
            Failed_Update,
        };


        /// <summary>
        /// Selects which region GetByteOffsetForImageIndex computes: the record block or the pixel
        /// block.
        /// </summary>
        public enum EOFFSET_T
        {
            INFO,
            DATA,
        };

        /// <summary>
        /// Each failure code combines the Failed bit with a distinct flag, so (result &amp; Failed)
        /// != 0 identifies any failure, and OK gives 0.
        /// </summary>
        public enum EUpdateBufferResult
        {
            OK = Int32.MinValue,
            Failed = 0x40000000,
            Failed_InfoAtIndexDoesNotExist = Failed | 1,
            Failed_IndexOutOfRange = Failed | 2,
            Failed_InfoIsUnset = Failed | 4,
            Failed_CannotAddBuffer_UpdateOnlyFlag = Failed | 8,
        };

        public enum EAddResult
        {
            OK = Int32.MinValue,
            Failed = 0x40000000,
            Failed_AlreadyInDB = Failed + 1,
        };

        public enum ERemoveResult
        {
            OK = Int32.MinValue,
            Failed = 0x40000000,
            Failed_IndexOutOfRange = Failed + 1,
            Failed_IDNotFound = Failed_IndexOutOfRange + 1,
        };
        

        /// <summary>
        /// Header mirrored to the stream; ImageCount is adjusted in place, and ImageCapacity is
        /// refreshed before each write.
        /// </summary>
        DBInfo_T _dbInfo;

        /// <summary>
        /// Records, one per slot, including unset ones; _data is indexed in parallel and can be
        /// shorter while buffers have not been set yet.
        /// </summary>
        List<ImageInfo_T> _infos;
        List<byte[]> _data;
        /// <summary>
        /// Slot count read from the file, or -1 when the database was not loaded from a stream; it
        /// is compared with Capacity to detect layout changes.
        /// </summary>
        private int _capacityFromStream;
        /// <summary>
        /// Indexes whose record or buffer must be rewritten on a partial write; the mutators keep
        /// each slot in at most one of the three sets.
        /// </summary>
        private HashSet<int> changedIndexes;
        private HashSet<int> addedIndexes;
        private HashSet<int> removedIndexes;
        /// <summary>
        /// Set after a shrink moved entries to new indexes; it forces the next write to be full.
        /// </summary>
        private bool _shrinked;

        /// <summary>
        /// Each access creates a new SHA1 instance; ComputeHash disposes it after use.
        /// </summary>
        static SHA1 HashAlg { get { return SHA1.Create(); } }

        /// <summary>
        /// Read-only wrapper over the live list; elements come back as struct copies, so they
        /// cannot alter stored records.
        /// </summary>
        public IReadOnlyList<ImageInfo_T> Infos
        {
            get
            {
                return _infos.AsReadOnly();
            }
        }
        public IReadOnlyList<byte[]> Data
        {
            get
            {
                return _data.AsReadOnly();
            }
        }

        public DBInfo_T DBInfo
        {
            get
            {
                return _dbInfo;
            }
        }
        /// <summary>
        /// This is the list's capacity, not its entry count, and it becomes ImageCapacity on write.
        /// List growth doubles it (4, 8, 16 ...), so appending past it moves the pixel region.
        /// </summary>
        public int Capacity
        {
            get
            {
                return _infos.Capacity;
            }
        }

        /// <summary>
        /// True after a shrink, when the capacity differs from the file's slot count, or for a
        /// database never loaded from a stream. For example, a file with 5 slots is loaded by 5
        /// Adds into a list whose capacity becomes 8, so the first write is full and stores 8
        /// slots.
        /// </summary>
        public bool NeedFullWrite
        {
            get
            {
                return _shrinked || _capacityFromStream != Capacity || _capacityFromStream == -1;
            }
        }
        public ThumbDB()
        {
            initalState();
        }

        /// <summary>
        /// Stores the header first, with ImageCapacity 0 because the list is empty, and then
        /// rejects any pixel format other than Format32bppArgb.
        /// </summary>
        public ThumbDB(Size imageSize, PixelFormat pixelFormat, int version = 2) : this()
        {
            UpdateDBInfo(pixelFormat, 0, imageSize, version);
            if (!DBInfo.IsPixelFormatSupported())
            {
                throw new NotSupportedException(string.Format("Pixel Format is not supported -> '{0}'", pixelFormat));
            }
        }
        public ThumbDB(Stream stream) : this()
        {
            initFromStream(stream);
        }
        
        /// <summary>
        /// Reads the header, then the whole record block in one Read, then seeks to each slot's
        /// pixel offset and reads PixelWidth * PixelHeight * bytes-per-pixel bytes; unset slots get
        /// an empty array. Afterwards both lists hold ImageCapacity entries.
        /// </summary>
        void initFromStream(Stream stream)
        {
            try
            {
                if (stream.Position != 0)
                {
                    stream.Seek(0, SeekOrigin.Begin);
                }
                _dbInfo = DBInfo_T.FromStream(stream, 0);//Read static Info containing all informations

                byte[] buffer = new byte[DBInfo.ImageCapacity * ImageInfo_T.SIZE];//create one big buffer with the infos of all images - more performance

                if (stream.Read(buffer, 0, buffer.Length) != buffer.Length)
                {
                    throw new InvalidDataException("Stream ended unexpectedly.");//stream must have at least image capacitie * size(ImageInfo_T) bytes available
                }

                for (int index = 0; index < DBInfo.ImageCapacity; index++)
                {
                    ImageInfo_T info = ImageInfo_T.FromBytesArray(buffer, index * ImageInfo_T.SIZE); //read all info structures to reduce seeking

                    _infos.Add(info);//append all infos - even unset prevents seeking and more bugs
                }


                for (int index = 0; index < DBInfo.ImageCapacity; index++)
                {
                    stream.Seek(GetByteOffsetForImageIndex(index, EOFFSET_T.DATA), SeekOrigin.Begin);//Seek to the offset at the specific index
                    long bufferSize = (_infos[index].PixelHeight * _infos[index].PixelWidth * DBInfo.GetBytesPerPixel());//calculate buffer size to read
                    byte[] dataBuffer = new byte[bufferSize];//create buffer
                    stream.Read(dataBuffer, 0, (int)bufferSize);//read the buffer - if the stream ended before, the last bytes are 0x00

                    _data.Add(dataBuffer);//append the buffer
                }
                // Remembered so NeedFullWrite can tell whether the list's capacity still matches
                // the file layout.
                _capacityFromStream = DBInfo.ImageCapacity;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Shared by all constructors; -1 means the database was not read from a stream, which
        /// forces a full first write.
        /// </summary>
        void initalState()
        {
            _infos = new List<ImageInfo_T>();
            _data = new List<byte[]>();
            _capacityFromStream = -1;
            changedIndexes = new HashSet<int>();
            addedIndexes = new HashSet<int>();
            removedIndexes = new HashSet<int>();
            _shrinked = false;
        }

        /// <summary>
        /// Valid when the slot size width * height * bytes-per-pixel is positive and the version is
        /// listed in SupportedDBVersions. For example, 64 * 64 * 4 = 16384 passes, while an
        /// unsupported pixel format gives 0 and fails.
        /// </summary>
        public bool HasValidHeader()
        {
            return DBInfo.ImageHeigth * DBInfo.ImageWidth * DBInfo.GetBytesPerPixel() > 0 && versionSupported(DBInfo.DB_Version);
        }

        static bool versionSupported(int version)
        {
            bool isSupported = false;
            foreach (var supportedVer in SupportedDBVersions)
            {
                if (supportedVer.Equals(version))
                {
                    isSupported = true;
                    break;
                }
            }
            return isSupported;
        }

        /// <summary>
        /// Rebuilds the whole header; ImageCapacity is taken from the current list capacity, and
        /// DB_Version is stored as 2.
        /// </summary>
        protected void UpdateDBInfo(PixelFormat pixelFormat, int fileCount, Size imageSize, int version = 2)
        {
            _dbInfo = new DBInfo_T()
            {
                PixelFormat_Int = (int)pixelFormat,
                DB_Version = 2,
                ImageCount = fileCount,
                ImageHeigth = imageSize.Height,
                ImageWidth = imageSize.Width,
                ImageCapacity = Capacity,
            };
        }

        /// <summary>
        /// Keeps every header field and refreshes only ImageCapacity from Capacity; write_private
        /// calls it before computing any offset.
        /// </summary>
        public void UpdateDBCapactiy()
        {
            UpdateDBInfo(DBInfo.GetPixelFormat(), DBInfo.ImageCount, new Size(DBInfo.ImageWidth, DBInfo.ImageHeigth), DBInfo.DB_Version);
        }

        /// <summary>
        /// Resolves the ID by hash; an unknown ID returns Failed_IDNotFound without touching state.
        /// </summary>
        public ERemoveResult Remove_Image(string unhashedID)
        {
            var index = GetIndexFromID(unhashedID, out byte[] hash);
            if (index == -1)
            {
                return ERemoveResult.Failed_IDNotFound;
            }
            return Remove_Image(index);
        }

        /// <summary>
        /// Indexes outside the record list fail, and ImageCount is decremented on every successful
        /// call.
        /// </summary>
        public ERemoveResult Remove_Image(int index)
        {
            if(index < 0 || index >= _infos.Count)
            {
                return ERemoveResult.Failed_IndexOutOfRange;
            }
            // The slot is unset in place, so the other indexes and file offsets stay valid; the
            // next write stores the unset record and ShrinkDatabase drops the slot.
            var info = _infos[index];
            info.Unset();
            _infos[index] = info;
            if(index < _data.Count)
            {
                // The pixel buffer is emptied only if one exists for this slot, since _data can be
                // shorter than _infos.
                _data[index] = new byte[] { };
            }
            if (!removedIndexes.Contains(index))
            {
                removedIndexes.Add(index);
            }
            // Removal supersedes any pending change or add, so a partial write stores only the
            // unset record and leaves the slot's pixel bytes in the stream as they are.
            changedIndexes.Remove(index);
            addedIndexes.Remove(index);
            _dbInfo.ImageCount--;
            return ERemoveResult.OK;
        }

        /// <summary>
        /// Returns amount of removed thumbs
        /// </summary>
        /// <param name="unhashedIDs"></param>
        /// <returns></returns>
        public int RemoveAllExcept(IEnumerable<string> unhashedIDs)
        {
            int removed = 0;
            // Each kept ID is hashed once up front, and every set record is then checked against
            // the whole list, so the cost grows with records times kept IDs. Unset slots are
            // skipped and not counted.
            var keptHashes = unhashedIDs.Select(id => ComputeHash(id)).ToList();
            for (int index = 0; index < _infos.Count; index++)
            {
                var info = _infos[index];
                if (!info.IsUnset() && !keptHashes.Any(hash => info.CompareHash(hash) == 0))
                {
                    // Remove_Image unsets the slot in place, so the loop index stays valid.
                    Remove_Image(index);
                    removed++;
                }
            }
            return removed;
        }

        /// <summary>
        /// Looks up by hash. Unknown IDs go to the private Add_ImageInfo, which reuses the hash
        /// already computed. Known IDs are updated, and the update result is mapped onto
        /// EUpdateAddResult.
        /// </summary>
        public EUpdateAddResult UpdateAdd_ImageInfo(string unhashedID, long creationDate, long modifiedDate, int pixelWidth, int pixelHeight)
        {
            var index = GetIndexFromID(unhashedID, out byte[] hash);
            if(index == -1)
            {
                index = Add_ImageInfo(hash, creationDate, modifiedDate, pixelWidth, pixelHeight);
                return EUpdateAddResult.Add;
            }
            else
            {
                var updateResult = Update_ImageInfo(index, creationDate, modifiedDate, pixelWidth, pixelHeight);
                if (updateResult == EUpdateResult.OK)
                {
                    return EUpdateAddResult.Update;
                }
                else if (updateResult == EUpdateResult.NotNeeded)
                {
                    return EUpdateAddResult.NotNeeded;
                }
                else
                {
                    return EUpdateAddResult.Failed;
                }
            }
        }

        /// <summary>
        /// Please, note that a change of the pixel sizes of the thumb, .data array must be set with extra call.
        /// Sizes are more critical than modifiedDates.
        /// </summary>
        /// <param name="index"></param>
        /// <param name="creationDate"></param>
        /// <param name="modifiedDate"></param>
        /// <param name="pixelWidth"></param>
        /// <param name="pixelHeight"></param>
        /// <returns></returns>
        public EUpdateResult Update_ImageInfo(int index, long creationDate, long modifiedDate, int pixelWidth, int pixelHeight)
        {
            if (index >= _infos.Count || _infos[index].IsUnset())//Index Out of band check and index info original is set
            {
                return EUpdateResult.Failed;
            }
            else
            {
                // A fresh record replaces all other fields; the original hash is copied in below
                // so the ID stays findable at the same slot.
                var newInfo = new ImageInfo_T()
                {
                    CreationTimeUTC = creationDate,
                    LastWriteTimeUTC = modifiedDate,
                    PixelWidth = pixelWidth,
                    PixelHeight = pixelHeight
                };// create new image info

                var originalInfo = _infos[index];// get original info

                newInfo.SetFileHash(originalInfo.GetFileHash()); //set original hash

                _infos[index] = newInfo; //replace original with new one

                // The slot is marked changed and dropped from the other sets, so the next partial
                // write rewrites both its record and its buffer.
                if (!changedIndexes.Contains(index))
                {
                    changedIndexes.Add(index);
                }
                removedIndexes.Remove(index);
                addedIndexes.Remove(index);
                return EUpdateResult.OK;
            }
        }

        /// <summary>
        /// Fails with Failed_AlreadyInDB when the hash is present, leaving index pointing at the
        /// existing slot; otherwise index is the slot that was filled.
        /// </summary>
        public EAddResult Add_ImageInfo(string unhashedID, long dataSize, long creationDate, long modifiedDate, int pixelWidth, int pixelHeight, out int index)
        {
            index = GetIndexFromID(unhashedID, out byte[] hash);
            if (index != -1)
            {
                return EAddResult.Failed_AlreadyInDB;
            }
            index = Add_ImageInfo(hash, creationDate, modifiedDate, pixelWidth, pixelHeight);
            return EAddResult.OK;
        }
        /// <summary>
        /// not set Infos can be reused - performance
        /// </summary>
        /// <param name="hash"></param>
        /// <param name="creationDate"></param>
        /// <param name="modifiedDate"></param>
        /// <param name="pixelWidth"></param>
        /// <param name="pixelHeight"></param>
        /// <returns></returns>
        private int Add_ImageInfo(byte[] hash, long creationDate, long modifiedDate, int pixelWidth, int pixelHeight)
        {
            // Reuses the first unset slot; only when none exists is the record appended, which can
            // grow Capacity and trigger a full write. For example, with slots [set, unset, set]
            // the new record goes to index 1. No pixel buffer is created here, so Update_Buffer
            // has to supply it.
            int index = -1;
            var info = new ImageInfo_T()
            {
                CreationTimeUTC = creationDate,
                LastWriteTimeUTC = modifiedDate,
                PixelWidth = pixelWidth,
                PixelHeight = pixelHeight
            };

            info.SetFileHash(hash);

            ImageInfo_T originalInfo;
            for (int i = 0; i < _infos.Count; i++)
            {
                originalInfo = _infos[i];
                if (originalInfo.IsUnset())
                {
                    index = i;
                    break;
                }
            }
            if(index == -1)
            {
                _infos.Add(info);
                index = _infos.Count - 1;
            }
            else
            {
                _infos[index] = info;
            }

            if (!addedIndexes.Contains(index))
            {
                addedIndexes.Add(index);
            }
            removedIndexes.Remove(index);
            changedIndexes.Remove(index);
            // Counted as a live image whether it reused a slot or was appended.
            _dbInfo.ImageCount++;
            return index;
        }
        
        /// <summary>
        /// An unknown ID yields index -1 and thus Failed_IndexOutOfRange.
        /// </summary>
        public EUpdateBufferResult Update_Buffer(string unhashedID, byte[] buffer, bool addBufferIfIndexNotInList = true)
        {
            var index = GetIndexFromID(unhashedID, out byte[] hash);
            return Update_Buffer(index, buffer, addBufferIfIndexNotInList);
        }

        /// <summary>
        /// Checks run in order: negative index, index beyond the record list, unset record, then a
        /// missing buffer entry.
        /// </summary>
        public EUpdateBufferResult Update_Buffer(int index, byte[] buffer, bool addBufferIfIndexNotInList = true)
        {
            if (index < 0)
            {
                return EUpdateBufferResult.Failed_IndexOutOfRange;
            }

            if (index >= _infos.Count)
            {
                return EUpdateBufferResult.Failed_InfoAtIndexDoesNotExist;
            }

            if (_infos[index].IsUnset())
            {
                return EUpdateBufferResult.Failed_InfoIsUnset;
            }

            // When _data is shorter than needed, it is padded with empty arrays up to and
            // including index, unless the caller asked for update-only. For example, with
            // _data.Count 2 and index 4, three empty arrays are added and then slot 4 is replaced.
            if (_data.Count - 1 < index)
            {
                if (addBufferIfIndexNotInList)
                {
                    while (_data.Count < index + 1)
                    {
                        _data.Add(new byte[] { });
                    }
                }
                else
                {
                    return EUpdateBufferResult.Failed_CannotAddBuffer_UpdateOnlyFlag;
                }
            }

            // Replacing a buffer marks the index changed unless it was added, so a partial write
            // stores the new data.
            _data[index] = buffer;
            if (!addedIndexes.Contains(index) && !changedIndexes.Contains(index))
            {
                changedIndexes.Add(index);
            }
            return EUpdateBufferResult.OK;
        }

        /// <summary>
        /// Shrinks only when fewer than half the capacity holds live records; otherwise it returns
        /// false with removed 0.
        /// </summary>
        public bool ShrinkDatabase(out int removed)
        {
            removed = 0;
            if (!ShrinkIsPreferable())
            {
                return false;
            }
            else
            {
                return shrinkDatabase_private(out removed);
            }
        }

        /// <summary>
        /// Deletes unset slots from both lists, stepping i back so the element shifted into
        /// position i is checked too.
        /// </summary>
        private bool shrinkDatabase_private(out int removed)
        {
            removed = 0;
            for (int i = 0; i < _infos.Count; i++)
            {
                if (_infos[i].IsUnset())
                {
                    _infos.RemoveAt(i);
                    if (_data.Count > i)
                    {
                        _data.RemoveAt(i);
                    }
                    i--;
                    removed++;
                }
            }
            if (removed > 0)
            {
                // Copying into new lists trims Capacity to the live count, which changes
                // ImageCapacity and every pixel offset. The tracking sets refer to old indexes, so
                // they are cleared, and _shrinked forces a full write instead.
                _infos = new List<ImageInfo_T>(_infos);
                _data = new List<byte[]>(_data);
                _shrinked = true;
                changedIndexes.Clear();
                removedIndexes.Clear();
                addedIndexes.Clear();
            }
            return removed > 0;
        }

        /// <summary>
        /// OK requires both stored timestamps to equal the arguments exactly; any difference gives
        /// Dirty, and an unknown ID gives NotInDB.
        /// </summary>
        public EEntityState GetImageState(string unhashedID, long creationTimeUTC, long lastWriteTimeUTC)
        {
            var index = GetIndexFromID(unhashedID, out byte[] hash);
            if(index != -1)
            {
                ImageInfo_T info = _infos[index];
                if (info.CreationTimeUTC == creationTimeUTC && info.LastWriteTimeUTC == lastWriteTimeUTC)
                {
                    return EEntityState.OK;
                }
                else
                {
                    return EEntityState.Dirty;
                }
            }
            else
            {
                return EEntityState.NotInDB;
            }
        }

        /// <summary>
        /// True when a full write is pending or any slot is tracked as added, changed or removed.
        /// </summary>
        public bool IsDirty()
        {
            return NeedFullWrite || changedIndexes.Count > 0 || removedIndexes.Count > 0 || addedIndexes.Count > 0;
        }

        /// <summary>
        /// unhashedID: use the _unhased_ Identification-ui64 as String from the database
        /// </summary>
        /// <param name="unhashedID"></param>
        /// <returns></returns>
        public int GetIndexFromID(string unhashedID, out byte[] hash)
        {
            // The hash is handed back so callers can store it without hashing again.
            hash = ComputeHash(unhashedID);

            int idx = -1;
            // Linear scan in which the first record with an equal hash wins.
            for (int i = 0; i < _infos.Count; i++)
            {
                if (_infos[i].CompareHash(hash) == 0)//Hash equal
                {
                    idx = i;
                    break;
                }
            }
            return idx;
        }

        /// <summary>
        /// unhashedID: use the _unhased_ Identification-ui64 as String from the database
        /// </summary>
        /// <param name="unhashedID"></param>
        /// <returns></returns>
        public byte[] GetImageBuffer(string unhashedID)
        {
            var index = GetIndexFromID(unhashedID, out byte[] hash);
            if(index == -1)
            {
                return null;
            }
            return GetImageBuffer(index);
        }

        /// <summary>
        /// Returns the stored array itself, not a copy; indexes outside _data return null.
        /// </summary>
        public byte[] GetImageBuffer(int index)
        {
            if(index < 0 || index >= _data.Count)
            {
                return null;
            }
            return _data[index];
        }

        /// <summary>
        /// The header always goes at offset 0, so the stream is positioned there before writing.
        /// </summary>
        private long writeDBInfoToStream(Stream stream)
        {
            if (stream.Position != 0)
            {
                stream.Seek(0, SeekOrigin.Begin);
            }
            return _dbInfo.Write(stream, null);
        }

        /// <summary>
        /// Iterates over Capacity, not the entry count, so selected slots beyond the list are
        /// written as zeroed (unset) records, and a full write fills the whole record block. For
        /// example, 5 entries with capacity 8 write 3 unset records at slots 5 to 7.
        /// </summary>
        private long writeImageInfosToStream(Stream stream, bool writeAll = false)
        {
            long addedBytes = 0;
            for (int i = 0; i < Capacity; i++)
            {
                ImageInfo_T info;
                if (i <= Infos.Count - 1)
                {
                    info = Infos[i];
                }
                else
                {
                    info = new ImageInfo_T();
                }
                if (writeAll || changedIndexes.Contains(i) || addedIndexes.Contains(i) || removedIndexes.Contains(i)) //Infos have no size change
                {
                    long? offset = GetByteOffsetForImageIndex(i, EOFFSET_T.INFO);
                    // When the stream already sits at the target, as with consecutive records in a
                    // full write, the seek is skipped.
                    if (stream.Position == offset)
                    {
                        offset = null;
                    }

                    addedBytes += info.Write(stream, offset);
                }
            }
            return addedBytes;
        }

        /// <summary>
        /// Only slots with an entry in _data are written, each at its fixed slot offset; removed
        /// slots are not rewritten. Each buffer writes its own length, which can be shorter than
        /// the slot.
        /// </summary>
        private long writeImageDataToStream(Stream stream, bool writeAll = false, bool appendZeroes = false)
        {
            long addedBytes = 0;
            for (int i = 0; i < _data.Count; i++)
            {
                var buffer = _data[i];

                if (writeAll || changedIndexes.Contains(i) || addedIndexes.Contains(i))
                {
                    long? offset = GetByteOffsetForImageIndex(i, EOFFSET_T.DATA);
                    if (stream.Position == offset)
                    {
                        offset = null;
                    }

                    long written = writeByteArrayToStream(buffer, stream, buffer.Length, offset);
                    // With appendZeroes the rest of the slot is padded with zeros. For example, a
                    // 32x32 thumbnail in a 64x64 four-byte slot writes 4096 bytes, then 12288
                    // zeros.
                    if (appendZeroes && DBInfo.ImageHeigth * DBInfo.ImageWidth * DBInfo.GetBytesPerPixel() - written > 0)
                    {
                        var missing = (int)(DBInfo.ImageHeigth * DBInfo.ImageWidth * DBInfo.GetBytesPerPixel() - written);
                        var nulls = new byte[missing];
                        written += writeByteArrayToStream(nulls, stream, missing, null);
                    }
                    addedBytes += written;
                }
            }
            return addedBytes;
        }

        public long Write(Stream stream, bool forceFullWrite = false)
        {
            return write_private(stream, forceFullWrite);
        }

        /// <summary>
        /// UpdateDBCapactiy runs before anything is written, so the header, record offsets and
        /// pixel offsets all use the current Capacity.
        /// </summary>
        private long write_private(Stream stream, bool forceFullWrite = false)
        {
            long writtenBytes = 0;
            bool needFullWrite = forceFullWrite || NeedFullWrite;
            UpdateDBCapactiy();
            writtenBytes += writeDBInfoToStream(stream);

            writtenBytes += writeImageInfosToStream(stream, needFullWrite);
            // Zero padding is off, so a slot is filled only as far as its buffer reaches.
            writtenBytes += writeImageDataToStream(stream, needFullWrite, false);
            // After writing, the stream layout matches memory, so tracking is cleared and the
            // current Capacity becomes the reference for NeedFullWrite.
            resetChangedDataFields();
            return writtenBytes;
        }

        private void resetChangedDataFields()
        {
            _capacityFromStream = Capacity;
            changedIndexes.Clear();
            removedIndexes.Clear();
            addedIndexes.Clear();
            _shrinked = false;
        }

        public static ThumbDB FromStream(Stream stream)
        {
            return new ThumbDB(stream);
        }

        /// <summary>
        /// Compares live records with half the capacity using integer division. For example,
        /// capacity 16 with 7 live records returns true, and with 8 live records returns false.
        /// </summary>
        public bool ShrinkIsPreferable()
        {
            int unsetCount = 0;
            for (int i = 0; i < _infos.Count; i++)
            {
                if (_infos[i].IsUnset())
                {
                    unsetCount++;
                }
            }
            return _infos.Count - unsetCount < _infos.Capacity / 2;
        }

        /// <summary>
        /// Seeks only when an offset is given and returns count, the number of bytes requested.
        /// </summary>
        private static long writeByteArrayToStream(byte[] array, Stream dest, int count, long? offset)
        {
            if (offset != null)
            {
                dest.Seek(offset ?? 0, SeekOrigin.Begin);
            }
            dest.Write(array, 0, count);
            return count;
        }

        /// <summary>
        /// IDs are hashed as UTF-8 bytes; a null ID is mapped to 20 zero bytes, which are then
        /// hashed like any other input.
        /// </summary>
        public static byte[] StringToByteArray(string str)
        {
            if (str == null) return new byte[20];
            return Encoding.UTF8.GetBytes(str);
        }

        /// <summary>
        /// Record i sits at header size + i * record size. Pixel slot i sits after the full record
        /// block, at header size + ImageCapacity * record size + i * slot size. For example, with
        /// 64x64 Format32bppArgb images the slot size is 16384, so slot 2 begins 32768 bytes after
        /// the record block.
        /// </summary>
        public long GetByteOffsetForImageIndex(int index, EOFFSET_T type)
        {
            if (index < 0)
            {
                throw new InvalidOperationException("Index must be equal/bigger than 0.");
            }
            long offset;
            if (type == EOFFSET_T.DATA)
            {
                long bytesPerImage = DBInfo.GetBytesPerPixel() * DBInfo.ImageHeigth * DBInfo.ImageWidth; //bytes per image
                offset = DBInfo_T.SIZE + (ImageInfo_T.SIZE * DBInfo.ImageCapacity) + (bytesPerImage * index);
            }
            else if (type == EOFFSET_T.INFO)
            {
                offset = DBInfo_T.SIZE + ImageInfo_T.SIZE * index;//dbInfo + index * imageInfo size
            }
            else
            {
                throw new NotSupportedException("Offset type not supported " + type.ToString());
            }

            return offset;
        }

        /// <summary>
        /// SHA1 yields 20 bytes, matching FILEHASH_LENGTH, so SetFileHash accepts the result.
        /// </summary>
        public byte[] ComputeHash(string from)
        {
            using (SHA1 sha1 = HashAlg)
            {
                return sha1.ComputeHash(StringToByteArray(from));
            }
        }
    }
}
