using System.Collections;
using System.IO;
using CSFileSystem;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TordeRel.CloudStorage
{
	// Brings the user's files and their copies in the cloud together as the mode says.
	public class CloudSynchronizer
	{
		public enum Mode
		{
			// The local files replace the cloud's copies.
			KeepLocal,
			// The cloud's copies replace the local files.
			KeepCloud,
			// As KeepCloud, then the game starts again from its first scene with the new files.
			ReloadAfterExternalChange
		}

		private readonly ICloud cloud;

		public CloudSynchronizer(ICloud cloud)
		{
			this.cloud = cloud;
		}

		public IEnumerable Synchronize(Mode mode)
		{
			yield return cloud.Initialize();
			if (!cloud.FileSystemIsAvailable)
			{
				Debug.LogWarning("CloudStorage: cloud unavailable, " + mode + " not done");
				yield break;
			}

			if (mode == Mode.KeepLocal)
			{
				foreach (string path in Directory.GetFiles(FileSystem.GetUserPath()))
				{
					IAsyncAction write = cloud.WriteAllBytes(Path.GetFileName(path), File.ReadAllBytes(path));
					while (!write.Completed)
					{
						yield return null;
					}
				}
				yield break;
			}

			IAsyncFunction<string[]> files = cloud.GetAllFiles();
			while (!files.Completed)
			{
				yield return null;
			}
			foreach (string file in files.Result ?? new string[0])
			{
				IAsyncFunction<byte[]> read = cloud.ReadAllBytes(file);
				while (!read.Completed)
				{
					yield return null;
				}
				if (read.Succeeded)
				{
					FileSystem.WriteAllBytes(file, read.Result, result => { });
				}
			}
			if (mode == Mode.ReloadAfterExternalChange)
			{
				// The kept services go too, so the game starts again reading the new files.
				foreach (GameObject gameObject in Object.FindObjectsOfType<GameObject>())
				{
					Object.Destroy(gameObject);
				}
				SceneManager.LoadScene(0);
			}
		}
	}
}
