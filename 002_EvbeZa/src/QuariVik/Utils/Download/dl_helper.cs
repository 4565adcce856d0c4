/*
 * Runs file downloads one at a time through one shared WebClient, taking IDs from a FIFO queue
 * whose contexts sit in a dictionary, and also offers blocking one-off string and file downloads.
 * DownloadNext dequeues an ID and StartDownload makes its context Current; client progress and
 * completion events update Current, and while AutoProcessQueue is set each end starts the next
 * item until an empty queue raises QueueFinished. A proxy read from an XML file at type
 * initialization is applied to every client.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Threading.Tasks;
using System.Windows;

namespace QuariVik.Utils.Download
{
	public static class dl_helper
	{
		/// <summary>
		/// When this file is missing or unreadable no proxy is used.
		/// </summary>
		const string UPDATER_PROXY_FILE = "C:\\Ralteto\\Updater\\proxy.xml";

		static WebClient _client;

		static proxy_settings _proxySettings;

		/// <summary>
		/// Holds the latest context per UniqueID, also after it ends, until cleared.
		/// </summary>
		static Dictionary<string, dl_ctx> DownloadsDic = new Dictionary<string, dl_ctx>();
		static Queue<string> DownloadQueue = new Queue<string>();

		/// <summary>
		/// CurrentLock guards Current; DownloadQueueLock guards the queue and the dictionary. The
		/// lock order is the queue lock first, then the current lock, as in DownloadNext calling
		/// StartDownload.
		/// </summary>
		static object CurrentLock = new object();
		static object DownloadQueueLock = new object();

		/// <summary>
		/// The callback is set on ServicePointManager and so applies process-wide, to other HTTPS
		/// requests of the process as well.
		/// </summary>
		public static void InitiateSSLTrust()
		{
			try
			{
				// Accept only certificates that pass the standard checks
				System.Net.ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None;
			}
			catch (Exception)
			{
				
			}
		}

		/// <summary>
		/// This is a quick and simple string download
		/// 
		/// </summary>
		/// <param name="remoteURLHTTP"></param>
		/// <param name="LocalFilePath"></param>
		/// <returns></returns>
		public static bool DownloadString(string remoteURLHTTP, out string str)
		{
			// Blocks until done on a client of its own; any failure yields false with str left
			// null.
			var retStatus = false;
			str = null;
			var webClnt = new WebClient();
			setupProxyIfNeccessary(webClnt);
			try
			{
				str = webClnt.DownloadString(remoteURLHTTP);
				retStatus = true;
			}
			catch (Exception)
			{
				retStatus = false;
			}
			return retStatus;
		}

		/// <summary>
		/// This is a quick and simple download of a single file with a valid remote URL
		/// </summary>
		/// <param name="remoteURLHTTP"></param>
		/// <param name="LocalFilePath"></param>
		/// <returns></returns>
		public static bool DownloadSingleFile(string remoteURLHTTP, string LocalFilePath)
		{
			// Uses its own client and blocks until done, so it can run beside a queued download;
			// any failure yields false.
			var retStatus = false;
			var webClnt = new WebClient();
			setupProxyIfNeccessary(webClnt);
			try
			{
				webClnt.DownloadFile(remoteURLHTTP, LocalFilePath);
				retStatus = true;
			}
			catch (Exception)
			{
				retStatus = false;
			}
			return retStatus;
		}


		public static int DownloadQueueCount
		{
			get { return DownloadQueue.Count; }
		}
		public static bool Downloading
		{
			get { return Current != null; }
		}

		public static dl_ctx Current
		{
			get;
			private set;
		}

		public static int RunningAndQueuedDownloadCount
		{
			get { return DownloadQueueCount + (Downloading ? 1 : 0); }
		}

		public static object ActivityLog { get; private set; }



		public static void EnqueueForDownload(dl_ctx context)
		{
			lock (DownloadQueueLock)
			{
				bool addToQueue = true;
				// A known ID gets its context replaced and is queued again only if it is not still
				// waiting, so a waiting item runs once, with the newest context. The queued flag
				// and events are set in both cases.
				if (DownloadsDic.ContainsKey(context.UniqueID))
				{
					DownloadsDic[context.UniqueID] = context;
					addToQueue = !DownloadQueue.Contains(context.UniqueID);
				}
				else
				{
					DownloadsDic.Add(context.UniqueID, context);
				}

				if (addToQueue)
				{
					DownloadQueue.Enqueue(context.UniqueID);
				}

				context.Queued = true;
				context.OnQueuedChanged?.Invoke(true);
				OnAddedToQueue?.Invoke(_client, new EventArgs());
			}
		}

		public static void ClearFinishedDownloads()
		{
			// Only finished contexts that are not queued again are removed, since DownloadNext
			// indexes the dictionary with each dequeued ID.
			lock (DownloadQueueLock)
			{
				foreach (var id in DownloadsDic.Where(kv => kv.Value.Finished && !DownloadQueue.Contains(kv.Key)).Select(kv => kv.Key).ToList())
				{
					DownloadsDic.Remove(id);
				}
			}
		}


		/// <summary>
		/// Removes only the queued IDs; their contexts stay in the dictionary with Queued still
		/// true.
		/// </summary>
		public static void ClearQueue()
		{
			lock (DownloadQueueLock)
			{
				DownloadQueue.Clear();
			}
		}

		public static void ClearDownloads()
		{
			lock (DownloadQueueLock)
			{
				ClearQueue();
				DownloadsDic.Clear();
			}
		}

		private static void _client_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
		{
			// End handling runs on a thread-pool thread, so handlers and the next download start
			// there rather than on the thread raising the client event.
			Task.Run(() => {
				onDownloadEnded(e.Error?.Message, e.Cancelled, true);
			});
		}
		/// <summary>
		/// OnDownloadCompleted sees Error and Cancelled set but Finished still false;
		/// OnDownloadFinished runs after Finished is set. CurrentLock is released before
		/// DownloadNext, which keeps the lock order.
		/// </summary>
		private static void onDownloadEnded(string error, bool cancelled, bool continueQueue)
		{
			lock (CurrentLock)
			{
				if (Current == null)
				{ return; }

				Current.Downloading = false;
				Current.Error = error;
				Current.Cancelled = cancelled;
				// Only a clean end forces 100, so a cancelled or failed download keeps its last
				// percentage.
				if (String.IsNullOrEmpty(error) && !cancelled)
				{
					Current.Progress = 100;
				}
				OnDownloadCompleted?.Invoke(_client, Current);
				Current.Finished = true;
				Current.OnDownloadFinished?.Invoke();
				Current = null;
			}
			if (AutoProcessQueue)
			{
				DownloadNext();
			}
		}

		public static bool DownloadNext()
		{
			lock (DownloadQueueLock)
			{
				// An empty queue raises QueueFinished, which with AutoProcessQueue happens right
				// after the last download ends.
				if (DownloadQueue.Count > 0)
				{
					var id = DownloadQueue.Dequeue();
					dl_ctx context = DownloadsDic[id];
					context.Queued = false;
					context.OnQueuedChanged?.Invoke(false);
					StartDownload(context);
					return true;
				}
				else
				{
					QueueFinished?.Invoke(_client, new EventArgs());
					return false;
				}

			}
		}

		/// <summary>
		/// Current is set before the transfer starts so the client's handlers find it. A
		/// synchronous failure, such as a null local path, ends the item at once and, with
		/// AutoProcessQueue, moves on to the next queued ID in the same call chain.
		/// </summary>
		public static void StartDownload(dl_ctx context)
		{
			lock (CurrentLock)
			{
				Current = context;
			}

			if (Current != null)
			{
				try
				{
					System.IO.Directory.CreateDirectory(Path.GetDirectoryName(context.LocalPath));
					_client.DownloadFileAsync(context.URL, context.LocalPath);
					context.Downloading = true;
					context.OnDownloadStarted?.Invoke();
					DownloadStarted?.Invoke(_client, context);
				}
				catch (ArgumentNullException ae)
				{
					onDownloadEnded(ae.Message, false, true);
				}
				catch (WebException we)
				{
					onDownloadEnded(we.Message, false, true);
				}
				catch (Exception e)
				{
					onDownloadEnded(e.Message, false, true);
				}
			}
		}

		public static dl_ctx GetDownloadContext(string uniqueLibID)
		{
			dl_ctx ctx = null;
			DownloadsDic.TryGetValue(uniqueLibID, out ctx);
			return ctx;
		}

		public static event EventHandler<dl_ctx> OnProgressChanged;
		public static event EventHandler<dl_ctx> OnDownloadCompleted;

		public static event EventHandler <dl_ctx> DownloadStarted;
		public static event EventHandler QueueFinished;
		public static event EventHandler OnAddedToQueue;

		private static void _client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
		{
			lock (CurrentLock)
			{
				if (Current == null)
				{ return; }

				// The total is -1 when the size is unknown, and Progress then keeps its last
				// value. Example: 1 of 3 bytes gives 33.3 + 0.5, truncated to 33; 2 of 3 gives 67.
				if (e.TotalBytesToReceive != -1)
				{
					Current.Progress = (int)(0.5 + ((double)e.BytesReceived / (double)e.TotalBytesToReceive) * 100.0);
				}
				Current.BytesDownloaded = e.BytesReceived;
				Current.TotalBytes = e.TotalBytesToReceive;
				Current.OnProgressChanged?.Invoke();
				OnProgressChanged?.Invoke(_client, Current);
			}
		}

		/// <summary>
		/// loadProxy has to run before the proxy setup, or the shared client finds no settings and
		/// goes without a proxy.
		/// </summary>
		static dl_helper()
		{
			InitiateSSLTrust();
			loadProxy();
			_client = new WebClient();
			_client.DownloadProgressChanged += _client_DownloadProgressChanged;
			_client.DownloadFileCompleted += _client_DownloadFileCompleted;
			setupProxyIfNeccessary(_client);
		}

		private static void setupProxyIfNeccessary(WebClient client)
		{
			// Without settings, with UseProxy off or with an empty address, the client keeps its
			// default proxy.
			if (_proxySettings == null || !_proxySettings.UseProxy || String.IsNullOrEmpty(_proxySettings.Adress))
			{
				return;
			}

			try
			{
				WebProxy proxyObject = new WebProxy(_proxySettings.Adress);
				proxyObject.Credentials = new NetworkCredential(_proxySettings.Username ?? "", _proxySettings.Password ?? "");
				client.Proxy = proxyObject;
			}
			catch(Exception ex)
			{
				MessageBox.Show("Please check your Ralteto.Updater settings.\nError:\n" + ex.Message, "Proxy setup failed!");
			}
		}

		private static void loadProxy()
		{
			try
			{
				if (File.Exists(UPDATER_PROXY_FILE))
				{
					_proxySettings = QuariVik.Helper.XmlSerialization.FromXML<proxy_settings>(File.ReadAllText(UPDATER_PROXY_FILE));
				}
			}
			catch
			{ }
		}

		/// <summary>
		/// When false, nothing starts after a download ends; the caller has to call DownloadNext.
		/// </summary>
		public static bool AutoProcessQueue = true;
	}
}
