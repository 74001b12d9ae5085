/*
 * Routes file requests from static methods to one ICSFileSystemImplementation, here a local one
 * rooted at the persistent data folder. The behaviour's sync step initializes it and fails with an
 * IOException if that does not succeed. Each request wraps the caller's callback in an Async_Call
 * or Async_Get. The local implementation does its work at once and finishes the container, so the
 * callback runs before the static method returns.
 */
using System;
using System.Collections;
using System.IO;
using TordeRel;
using TordeRel.Coroutines.CustomCoroutines;
using UnityEngine;

namespace CSFileSystem
{
	// Static front end of the user's files; the service is synced once the implementation is initialized.
	// Files live under the user path, the application's persistent data folder.
	public class FileSystem : SyncInitializationBehaviour
	{
		/// <summary>
		/// Static, so every FileSystem component and the static methods share the one
		/// implementation.
		/// </summary>
		private static ICSFileSystemImplementation implementation = new LocalFileSystem();

		protected override IEnumerable AwakeEx()
		{
			yield return base.AwakeEx();
			StartSyncronization();
		}

		protected override IEnumerable Sync(SyncMode mode)
		{
			Async_Call call = new Async_Call();
			implementation.Initialize(call);
			// Waits a frame at a time while the call reports Working, so an implementation that
			// finishes later also works here; the local one is already done by this point.
			while (call.result == CSFileSystemActionResult.Working)
			{
				yield return null;
			}
			if (call.result != CSFileSystemActionResult.Ok)
			{
				// Any result but Ok, including Error from the local implementation, fails the
				// sync.
				throw new IOException("The file system could not be initialized at " + GetUserPath());
			}
		}

		// Ends with a separator, so a file name can be appended.
		public static string GetUserPath()
		{
			return implementation.UserSpecificPath;
		}

		public static void Exists(string file, Action<CSFileSystemActionResult> callback)
		{
			implementation.Exists(file, new Async_Call(call => callback(call.result)));
		}

		public static void ReadAllBytes(string file, Action<byte[], CSFileSystemActionResult> callback)
		{
			// The finished call is cast back to Async_Get to pass its bytes along; the bytes are
			// null on a failed local read.
			implementation.ReadAllBytes(file, new Async_Get(call => callback(((Async_Get)call).bytes, call.result)));
		}

		public static void WriteAllBytes(string file, byte[] bytes, Action<CSFileSystemActionResult> callback)
		{
			implementation.WriteAllBytes(file, bytes, new Async_Call(call => callback(call.result)));
		}

		private class LocalFileSystem : ICSFileSystemImplementation
		{
			public string UserSpecificPath
			{
				get { return Application.persistentDataPath + "/"; }
			}

			/// <summary>
			/// Any exception is logged and becomes Error. Finish runs outside the try, so an
			/// exception thrown by the callback propagates instead of turning into an Error result.
			/// </summary>
			private static void Run(Async_Call container, Func<CSFileSystemActionResult> action)
			{
				CSFileSystemActionResult result;
				try
				{
					result = action();
				}
				catch (Exception e)
				{
					Debug.LogWarning("File system: " + e.Message);
					result = CSFileSystemActionResult.Error;
				}
				container.Finish(result);
			}

			public void Initialize(Async_Call container)
			{
				Run(container, () =>
				{
					// CreateDirectory does nothing when the folder exists, so initializing again
					// still succeeds.
					Directory.CreateDirectory(UserSpecificPath);
					return CSFileSystemActionResult.Ok;
				});
			}

			public void DeInitialize(Async_Call container)
			{
				// Nothing is held open, so deinitializing only reports Ok.
				container.Finish(CSFileSystemActionResult.Ok);
			}

			public void WriteAllBytes(string fileName, byte[] bytes, Async_Call container)
			{
				Run(container, () =>
				{
					string path = UserSpecificPath + fileName;
					// Creates missing subfolders named in the path: for saves/slot1.dat, the saves
					// folder under the user path is made first.
					Directory.CreateDirectory(Path.GetDirectoryName(path));
					File.WriteAllBytes(path, bytes);
					return CSFileSystemActionResult.Ok;
				});
			}

			public void ReadAllBytes(string fileName, Async_Get container)
			{
				// Reads without Run, since the bytes must go with the result. A missing or
				// unreadable file gives null bytes and Error, while an empty file gives an empty
				// array and Ok.
				byte[] bytes = null;
				try
				{
					bytes = File.ReadAllBytes(UserSpecificPath + fileName);
				}
				catch (Exception e)
				{
					Debug.LogWarning("File system: " + e.Message);
				}
				container.Finish(bytes, bytes != null ? CSFileSystemActionResult.Ok : CSFileSystemActionResult.Error);
			}

			public void DeleteFile(string fileName, Async_Call container)
			{
				Run(container, () =>
				{
					// File.Delete does not throw for a missing file, so deleting a file that is
					// absent still reports Ok.
					File.Delete(UserSpecificPath + fileName);
					return CSFileSystemActionResult.Ok;
				});
			}

			public void Exists(string fileName, Async_Call container)
			{
				// Error here means the file is absent or could not be checked.
				Run(container, () => File.Exists(UserSpecificPath + fileName) ? CSFileSystemActionResult.Ok : CSFileSystemActionResult.Error);
			}
		}
	}
}
