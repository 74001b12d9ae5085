// Stand-in for the Unity engine's audio sources and clips and its WWW loader (UnityEngine): audio plays nothing but tracks its playing state; WWW reads local file:// URLs and fails at once for any network address.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get; private set; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
		}
	}

	public sealed class AudioSource : Behaviour
	{
		bool m_Playing;

		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public float time;

		public bool isPlaying { get { return m_Playing && isActiveAndEnabled; } }
		public void Play() { time = 0f; m_Playing = true; }
		public void Stop() { m_Playing = false; time = 0f; }
		public void Pause() { m_Playing = false; }
		public void UnPause() { m_Playing = true; }
	}

	public class WWWForm
	{
		readonly Dictionary<string, byte[]> m_Fields = new Dictionary<string, byte[]>();

		public void AddField(string fieldName, string value) { m_Fields[fieldName] = Encoding.UTF8.GetBytes(value); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName) { m_Fields[fieldName] = contents; }
	}

	public class WWW : CustomYieldInstruction, IDisposable
	{
		public WWW(string url)
		{
			this.url = url;
			if (!url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) { error = "No network access"; return; }
			try { bytes = File.ReadAllBytes(new Uri(url).LocalPath); }
			catch (Exception e) { error = e.Message; }
		}

		public string url { get; private set; }
		public string error { get; private set; }
		public byte[] bytes { get; private set; } = new byte[0];
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		/// <summary>
		/// isDone is true at once in this stub, while Unity's WWW finishes its download over later
		/// frames.
		/// </summary>
		public bool isDone { get { return true; } }
		public override bool keepWaiting { get { return false; } }
		public void Dispose() { }
	}
}
