// Stands in for UnityHTTP's Request: sends one HTTP request on a worker thread and calls back on the main thread in a later frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

namespace HTTP
{
	public class Request
	{
		public static bool LogAllRequests = false;
		public static bool VerboseLogging = false;

		const int MaxRedirects = 8;
		static readonly HttpClient client = new HttpClient(new HttpClientHandler {
			UseCookies = false,
			AllowAutoRedirect = false,
			AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate
		}) { Timeout = TimeSpan.FromSeconds(30) };

		public string method;
		public Uri uri;
		public byte[] bytes;
		public Response response;
		public Exception exception;
		public RequestState state = RequestState.Waiting;
		// Milliseconds from sending to the end of the answer.
		public long responseTime;
		// Set only after response or exception.
		public volatile bool isDone;

		List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();

		public Request(string method, string uri)
		{
			this.method = method.ToUpperInvariant();
			// A text that is no absolute URI fails at Send, through the callback.
			if (uri != null) this.uri = new Uri(uri, UriKind.RelativeOrAbsolute);
		}

		public Request(string method, string uri, byte[] bytes) : this(method, uri)
		{
			this.bytes = bytes;
		}

		// The table is sent as JSON.
		public Request(string method, string uri, Hashtable data) : this(method, uri, Encoding.UTF8.GetBytes(JSON.JsonEncode(data)))
		{
			AddHeader("Content-Type", "application/json");
		}

		public Request(string method, string uri, WWWForm form) : this(method, uri, form.data)
		{
			foreach (DictionaryEntry header in form.headers) AddHeader((string)header.Key, (string)header.Value);
		}

		public void AddHeader(string name, string value)
		{
			headers.Add(new KeyValuePair<string, string>(name, value));
		}

		// The callback always runs, also when no answer came, with this request.
		public void Send(Action<Request> callback = null)
		{
			isDone = false;
			response = null;
			exception = null;
			state = RequestState.Waiting;
			if (LogAllRequests) UnityEngine.Debug.Log("HTTP " + method + " " + uri);
			Task.Run(async () => {
				Stopwatch watch = Stopwatch.StartNew();
				try
				{
					response = await Fetch();
				}
				catch (Exception e)
				{
					exception = e;
				}
				responseTime = watch.ElapsedMilliseconds;
				state = RequestState.Done;
				if (LogAllRequests) UnityEngine.Debug.Log("HTTP " + method + " " + uri + " -> " + (exception != null ? exception.Message : response.status.ToString()) + " in " + responseTime + " ms");
				if (VerboseLogging && response != null) UnityEngine.Debug.Log(response.Text);
				isDone = true;
				EngineHost.RunOnMainThread(() => { if (callback != null) callback(this); });
			});
		}

		async Task<Response> Fetch()
		{
			if (uri == null || !uri.IsAbsoluteUri) throw new UriFormatException("Not an absolute URI: " + uri);
			Uri target = uri;
			string verb = method;
			byte[] body = bytes;
			for (int hop = 0; ; hop++)
			{
				HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(verb), target);
				if (body != null) message.Content = new ByteArrayContent(body);
				foreach (KeyValuePair<string, string> header in headers)
				{
					if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
					{
						message.Content.Headers.Remove(header.Key);
						message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
					}
				}
				string cookie = CookieJar.Instance.GetCookieHeader(target);
				if (cookie.Length > 0) message.Headers.TryAddWithoutValidation("Cookie", cookie);

				using (HttpResponseMessage answer = await client.SendAsync(message))
				{
					IEnumerable<string> setCookies;
					if (answer.Headers.TryGetValues("Set-Cookie", out setCookies))
					{
						foreach (string setCookie in setCookies) CookieJar.Instance.SetCookies(target, setCookie);
					}
					int status = (int)answer.StatusCode;
					if (status >= 300 && status < 400 && answer.Headers.Location != null && hop < MaxRedirects)
					{
						target = new Uri(target, answer.Headers.Location);
						if (status != 307 && status != 308) { verb = "GET"; body = null; }
						continue;
					}
					Response result = new Response();
					result.request = this;
					result.status = status;
					result.message = answer.ReasonPhrase;
					result.bytes = await answer.Content.ReadAsByteArrayAsync();
					return result;
				}
			}
		}
	}
}
