// Stands in for the Unity engine: WWW downloads and WWWForm post bodies.
using System;
using System.Collections;

namespace UnityEngine
{
	public class WWW
	{
		public WWW(string url) { this.url = url; }
		public string url { get; private set; }
		public string text { get { return ""; } }
		public byte[] bytes { get { return new byte[0]; } }
		public string error { get { return null; } }
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
		public Texture2D texture { get { return new Texture2D(2, 2); } }
		public AssetBundle assetBundle { get { return new AssetBundle(); } }
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
	}

	public class WWWForm
	{
		public Hashtable headers { get { return new Hashtable(); } }
		public byte[] data { get { return new byte[0]; } }
		public void AddField(string fieldName, string value) { }
		public void AddField(string fieldName, int i) { }
		public void AddBinaryData(string fieldName, byte[] contents) { }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName) { }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) { }
	}
}
