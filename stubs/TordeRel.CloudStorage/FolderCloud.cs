// Stand-in for the cloud storage service: the cloud is a folder under the user's data path. It writes, reads, lists and
// deletes the files there, and at each initialization reports the files written, changed or deleted there since it last
// looked.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace TordeRel.CloudStorage
{
	public class FolderCloud : ICloud
	{
		// A call that has ended, with its result or its error.
		private class Done<T> : IAsyncFunction<T>
		{
			public bool Completed
			{
				get { return true; }
			}

			public bool Succeeded
			{
				get { return Error == null; }
			}

			public string Error { get; set; }

			public T Result { get; set; }
		}

		private readonly string folder;
		// The write time of each file as the cloud last saw or wrote it.
		private readonly Dictionary<string, DateTime> seen = new Dictionary<string, DateTime>();

		public FolderCloud(string folder)
		{
			this.folder = folder;
		}

		public event Action<List<CloudChange>> FileSystemChanged;
		public event Action<bool> FileSystemAvailabilityChanged;

		public bool FileSystemIsAvailable
		{
			get { return Directory.Exists(folder); }
		}

		public bool canDetectChangesPerFile
		{
			get { return true; }
		}

		public bool requiresWriteTimes
		{
			get { return false; }
		}

		public IEnumerable Initialize()
		{
			if (!FileSystemIsAvailable)
			{
				Directory.CreateDirectory(folder);
				if (FileSystemAvailabilityChanged != null)
				{
					FileSystemAvailabilityChanged(true);
				}
			}

			List<CloudChange> changes = new List<CloudChange>();
			HashSet<string> deleted = new HashSet<string>(seen.Keys);
			foreach (string path in Directory.GetFiles(folder))
			{
				string file = Path.GetFileName(path);
				DateTime time = File.GetLastWriteTimeUtc(path);
				DateTime known;
				deleted.Remove(file);
				if (!seen.TryGetValue(file, out known) || known != time)
				{
					changes.Add(new CloudChange { relativePath = file });
				}
				seen[file] = time;
			}
			foreach (string file in deleted)
			{
				seen.Remove(file);
				changes.Add(new CloudChange { relativePath = file });
			}
			if (changes.Count > 0 && FileSystemChanged != null)
			{
				FileSystemChanged(changes);
			}
			yield break;
		}

		public IAsyncAction WriteAllBytes(string relativePath, byte[] bytes)
		{
			return Run(() =>
			{
				File.WriteAllBytes(GetUserSpecificPath(relativePath), bytes);
				seen[relativePath] = File.GetLastWriteTimeUtc(GetUserSpecificPath(relativePath));
				return true;
			});
		}

		public IAsyncFunction<byte[]> ReadAllBytes(string relativePath)
		{
			return Run(() => File.ReadAllBytes(GetUserSpecificPath(relativePath)));
		}

		public IAsyncAction Delete(string relativePath)
		{
			return Run(() =>
			{
				File.Delete(GetUserSpecificPath(relativePath));
				seen.Remove(relativePath);
				return true;
			});
		}

		public IAsyncFunction<bool> Exists(string relativePath)
		{
			return Run(() => File.Exists(GetUserSpecificPath(relativePath)));
		}

		// A folder holds one version of each file, so there is never a conflict to resolve.
		public IAsyncFunction<bool> HasConflict(string relativePath)
		{
			return Run(() => false);
		}

		public IAsyncAction ResolveConflictToNewestVersion(string relativePath)
		{
			return Run(() => true);
		}

		public IAsyncFunction<string[]> GetAllFiles()
		{
			return Run(() => Array.ConvertAll(Directory.GetFiles(folder), path => Path.GetFileName(path)));
		}

		public string GetUserSpecificPath(string relativeOrAbsolutePath)
		{
			return Path.Combine(folder, relativeOrAbsolutePath);
		}

		private static Done<T> Run<T>(Func<T> call)
		{
			try
			{
				return new Done<T> { Result = call() };
			}
			catch (IOException e)
			{
				return new Done<T> { Error = e.Message };
			}
			catch (UnauthorizedAccessException e)
			{
				return new Done<T> { Error = e.Message };
			}
		}
	}
}
