/*
 * Disposing ends one Initializer lock; later Dispose calls on the same value do nothing.
 */
using System;

namespace TordeRel
{
	public struct UnlockOnDispose : IDisposable
	{
		private bool _isDiposed;

		public void Dispose()
		{
			if(!_isDiposed)
			{
				_isDiposed = true;
				Initializer.Unlock();
			}
		}
	}
}
