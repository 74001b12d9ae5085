/*
 * Contract for a pluggable file-system back end and a three-state result enum. Each file operation
 * reports through an Async_Call or Async_Get container instead of returning a value.
 */
namespace CSFileSystem
{
	public enum CSFileSystemActionResult
	{
		Working,
		Ok,
		Error
	}

	public interface ICSFileSystemImplementation
	{
		void Initialize(Async_Call container);
		void DeInitialize(Async_Call container);
		void WriteAllBytes(string fileName, byte[] bytes, Async_Call container);
		void ReadAllBytes(string fileName, Async_Get container);
		void DeleteFile(string fileName, Async_Call container);
		void Exists(string fileName, Async_Call container);
		/// <summary>
		/// This is the only synchronous member.
		/// </summary>
		string UserSpecificPath { get; }
	}
}
