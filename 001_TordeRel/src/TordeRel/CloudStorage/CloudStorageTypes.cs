/*
 * Abstractions for cloud file storage. ICloud initializes through an enumerable, then returns
 * IAsyncAction or IAsyncFunction handles whose Completed, Succeeded and Error are read by the
 * caller. It raises events when files change and when availability changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace TordeRel.CloudStorage
{
	public class CloudChange
	{
		public string relativePath;
	}

	public interface IAsyncAction
	{
		bool Completed { get; }
		bool Succeeded { get; }
		string Error { get; }
	}

	public interface IAsyncFunction<T> : IAsyncAction
	{
		T Result { get; }
	}

	public interface ICloud
	{
		event Action<List<CloudChange>> FileSystemChanged;
		event Action<bool> FileSystemAvailabilityChanged;
		bool FileSystemIsAvailable { get; }
		bool canDetectChangesPerFile { get; }
		bool requiresWriteTimes { get; }
		/// <summary>
		/// Returns IEnumerable rather than a handle, so the caller steps through it, for example as
		/// a coroutine.
		/// </summary>
		IEnumerable Initialize();
		IAsyncAction WriteAllBytes(string relativePath, byte[] bytes);
		IAsyncFunction<byte[]> ReadAllBytes(string relativePath);
		IAsyncAction Delete(string relativePath);
		IAsyncFunction<bool> Exists(string relativePath);
		IAsyncFunction<bool> HasConflict(string relativePath);
		IAsyncAction ResolveConflictToNewestVersion(string relativePath);
		IAsyncFunction<string[]> GetAllFiles();
		string GetUserSpecificPath(string relativeOrAbsolutePath);
	}
}
