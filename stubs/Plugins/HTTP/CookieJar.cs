// Stands in for UnityHTTP's CookieJar: keeps the cookies servers set and gives the Cookie header for a request.
using System;
using System.Globalization;
using System.Net;
using System.Text;

namespace HTTP
{
	public delegate void ContentsChangedDelegate();

	public class CookieJar
	{
		static CookieJar instance;
		CookieContainer cookies = new CookieContainer();
		readonly object locker = new object();

		// Raised on the request's worker thread whenever a response set a cookie.
		public ContentsChangedDelegate ContentsChanged;

		public static CookieJar Instance
		{
			get
			{
				if (instance == null) instance = new CookieJar();
				return instance;
			}
		}

		internal string GetCookieHeader(Uri uri)
		{
			lock (locker) { return cookies.GetCookieHeader(uri); }
		}

		internal void SetCookies(Uri uri, string setCookieHeader)
		{
			lock (locker)
			{
				try { cookies.SetCookies(uri, setCookieHeader); }
				catch (CookieException) { return; }
			}
			if (ContentsChanged != null) ContentsChanged();
		}

		// One cookie a line: name, value, domain, path, expiry ticks (0 for a session cookie), secure.
		public string Serialize()
		{
			StringBuilder builder = new StringBuilder();
			lock (locker)
			{
				foreach (Cookie c in cookies.GetAllCookies())
				{
					if (c.Expired) continue;
					builder.Append(c.Name).Append('\t').Append(c.Value).Append('\t').Append(c.Domain).Append('\t').Append(c.Path).Append('\t')
						.Append(c.Expires == DateTime.MinValue ? 0 : c.Expires.ToUniversalTime().Ticks).Append('\t').Append(c.Secure ? 1 : 0).Append('\n');
				}
			}
			return builder.ToString();
		}

		public void Deserialize(string data, bool clear)
		{
			lock (locker)
			{
				if (clear) cookies = new CookieContainer();
				if (data == null) return;
				foreach (string line in data.Split('\n'))
				{
					string[] f = line.Split('\t');
					if (f.Length < 6) continue;
					try
					{
						Cookie c = new Cookie(f[0], f[1], f[3], f[2]);
						long ticks = long.Parse(f[4], CultureInfo.InvariantCulture);
						if (ticks != 0) c.Expires = new DateTime(ticks, DateTimeKind.Utc);
						c.Secure = f[5] == "1";
						cookies.Add(c);
					}
					catch (Exception) { }
				}
			}
		}
	}
}
