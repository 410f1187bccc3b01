// Stands in for UnityHTTP's Response: the status and body of one HTTP answer.
using System.Collections;
using System.Text;

namespace HTTP
{
	public class Response
	{
		public Request request;
		public int status;
		public string message;
		public byte[] bytes = new byte[0];

		// The body as UTF-8, empty when there is none.
		public string Text
		{
			get { return Encoding.UTF8.GetString(bytes); }
		}

		// Null when the body is not a JSON object.
		public Hashtable Object
		{
			get { return JSON.JsonDecode(Text) as Hashtable; }
		}

		// Null when the body is not a JSON array.
		public ArrayList Array
		{
			get { return JSON.JsonDecode(Text) as ArrayList; }
		}
	}
}
