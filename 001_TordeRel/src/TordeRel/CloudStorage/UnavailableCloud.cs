/*
 * Each asynchronous call returns a Failed result that is already completed. A caller polling
 * Completed, as CloudSynchronizer does, goes on in the same frame and sees Succeeded false with a
 * default Result. The two events are never raised.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace TordeRel.CloudStorage
{
	// The cloud when none is reachable: never available, and every call ends at once, failed.
	public class UnavailableCloud : ICloud
	{
		/// <summary>
		/// One private result type serves both the function calls and the action calls, and its
		/// Error text is fixed.
		/// </summary>
		private class Failed<T> : IAsyncFunction<T>
		{
			public bool Completed
			{
				get { return true; }
			}

			public bool Succeeded
			{
				get { return false; }
			}

			public string Error
			{
				get { return "Cloud unavailable"; }
			}

			public T Result
			{
				get { return default(T); }
			}
		}

		public event Action<List<CloudChange>> FileSystemChanged;
		public event Action<bool> FileSystemAvailabilityChanged;

		public bool FileSystemIsAvailable
		{
			get { return false; }
		}

		public bool canDetectChangesPerFile
		{
			get { return false; }
		}

		public bool requiresWriteTimes
		{
			get { return false; }
		}

		/// <summary>
		/// Yields nothing, so waiting on it ends at once.
		/// </summary>
		public IEnumerable Initialize()
		{
			yield break;
		}

		public IAsyncAction WriteAllBytes(string relativePath, byte[] bytes)
		{
			return new Failed<bool>();
		}

		public IAsyncFunction<byte[]> ReadAllBytes(string relativePath)
		{
			return new Failed<byte[]>();
		}

		public IAsyncAction Delete(string relativePath)
		{
			return new Failed<bool>();
		}

		public IAsyncFunction<bool> Exists(string relativePath)
		{
			return new Failed<bool>();
		}

		public IAsyncFunction<bool> HasConflict(string relativePath)
		{
			return new Failed<bool>();
		}

		public IAsyncAction ResolveConflictToNewestVersion(string relativePath)
		{
			return new Failed<bool>();
		}

		/// <summary>
		/// Result stays null, which CloudSynchronizer treats as no files.
		/// </summary>
		public IAsyncFunction<string[]> GetAllFiles()
		{
			return new Failed<string[]>();
		}

		/// <summary>
		/// Paths come back unchanged.
		/// </summary>
		public string GetUserSpecificPath(string relativeOrAbsolutePath)
		{
			return relativeOrAbsolutePath;
		}
	}
}
