/*
 * Holds one download's request, state flags, byte counts and the callbacks the download helper
 * invokes as it is queued, started, progresses and ends.
 */
using System;

namespace QuariVik.Utils.Download
{
	public class dl_ctx
	{
		public Uri URL;
		public string LocalPath;
		public string UniqueID;
		public int Progress;

		public bool Downloading;
		public bool Finished;
		public bool Cancelled;
		public string Error;
		public Action OnDone;

		public Action OnDownloadFinished;
		public Action<bool> OnQueuedChanged;
		public Action OnProgressChanged;
		public Action OnDownloadStarted;

		public bool Queued;

		public long TotalBytes;
		public long BytesDownloaded;

		/// <summary>
		/// True only after an end with no error message and no cancel.
		/// </summary>
		public bool Successed()
		{
			return Finished && String.IsNullOrEmpty(Error) && !Cancelled;
		}
	}
}
