using System.Collections;
using System.IO;

using AppDebug;

namespace Zenlavan
{
	public partial class DownloadPackFileManager
	{
		/// <summary>
		/// Downloads one listed file to LibraryCaches (group/name) the way loadProcessOne gets the
		/// file list: at most PARALLEL_DOWNLOAD_COUNT at once, waiting while PauseDownload is set,
		/// reporting its received bytes and then its completion. A failed transfer sets
		/// ErrorDownload; checkDownloadFiles then checks size and MD5 of every file.
		/// </summary>
		private IEnumerator downloadFile(string group, string url, string urlFileExt, string versionInfo, DownloadFileData filedata, IDownloadNotification notification)
		{
			Semaphore.Entry entry;
			while (PauseDownload || null == (entry = semaphore.GetSemaphore(1)))
			{
				yield return null;
			}
			bool error;
			using (new Semaphore.AutoEntry(semaphore, ref entry))
			{
				string downloadURL = url + "/" + filedata.Name;
				if (!string.IsNullOrEmpty(urlFileExt))
				{
					downloadURL = downloadURL + "." + urlFileExt;
				}
				downloadURL = IOUtility.AddSimpleURLParam(downloadURL, versionInfo);

				string writeFilename = FileManager.GetPathFromDataPath(FileManager.DataPath.LibraryCaches, makeFilename(group, filedata.Name));
				FileManager.CreateDirectory(FileManager.DataPath.LibraryCaches, Path.GetDirectoryName(writeFilename));

				using (WebDownload webDownload = FileManager.CreateWebDownload(downloadURL, writeFilename))
				{
					long currentBytes = -1;
					while (true)
					{
						bool completed = webDownload.IsCompleted;
						if (notification != null && currentBytes != webDownload.Progress_ReceivedBytes)
						{
							currentBytes = webDownload.Progress_ReceivedBytes;
							var coroutine = notification.NotificationProgress(group, filedata, (int)currentBytes);
							while (coroutine.MoveNext()) yield return coroutine.Current;
						}
						if (completed)
						{
							break;
						}
						yield return null;
					}
					error = webDownload.IsError;
					if (error)
					{
						DebugLog.PrintWarningZenlavan("LoadError(Download): {0}\n{1}", webDownload.ErrorMessage, downloadURL);
						ErrorDownload = true;
					}
				}
			}
			if (!error && notification != null)
			{
				var coroutine = notification.NotificationFileProgress(group, filedata);
				while (coroutine.MoveNext()) yield return coroutine.Current;
			}
		}
	}
}
