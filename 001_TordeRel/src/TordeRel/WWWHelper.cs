/*
 * Creates a WWW from a Uri; for UNC paths, inserts "//" after "file:".
 */
using UnityEngine;

namespace TordeRel
{
	public static class WWWHelper
	{
		public static WWW FromUri(System.Uri uri)
		{
			if(uri.IsUnc)
			{
				return new WWW(uri.AbsoluteUri.Insert(5, "//"));
			}

			return new WWW(uri.AbsoluteUri);
		}
	}
}
