// Stands in for UnityHTTP's RequestState: where a request is in its round trip.
namespace HTTP
{
	public enum RequestState { Waiting, Done }
}
