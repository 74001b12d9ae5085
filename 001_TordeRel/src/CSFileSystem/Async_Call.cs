using System;

namespace CSFileSystem
{
	// Result container of one file system call: the implementation finishes it, which runs the callback.
	public class Async_Call
	{
		private readonly Action<Async_Call> onFinished;

		public CSFileSystemActionResult result { get; private set; }

		public Async_Call(Action<Async_Call> onFinished = null)
		{
			this.onFinished = onFinished;
		}

		public void Finish(CSFileSystemActionResult result)
		{
			this.result = result;
			if (onFinished != null)
			{
				onFinished(this);
			}
		}
	}

	// Result container of a read: the bytes come with the result.
	public class Async_Get : Async_Call
	{
		public byte[] bytes;

		public Async_Get(Action<Async_Call> onFinished = null) : base(onFinished)
		{
		}

		public void Finish(byte[] bytes, CSFileSystemActionResult result)
		{
			this.bytes = bytes;
			Finish(result);
		}
	}
}
