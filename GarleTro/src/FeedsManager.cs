using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
#if UNITY_5 || UNITY_2017_1_OR_NEWER
using UnityEngine;
#endif

public class FeedsManager : SingletonBehaviour<FeedsManager>
{
	public GenericDelegate FeedsChanged = null;

	public Hashtable feeds = new Hashtable(); // [String, Feed]

	// statuses from the simulation, don't maintain RESTful feeds
	public List<Hashtable> simEvents = new List<Hashtable>();

	static FeedsManager()
	{
		IsCreateInstance = true;
	}

	public void OnUserDataLoaded(UserData oldUser, UserData newUser)
	{
		SetDefaultFeeds(newUser);
	}

	public void SetDefaultFeeds(UserData user)
	{
		feeds.Clear();
		string personalURL = NetworkManager.GetAPIURL("user", "feed");
		if (personalURL != null)
		{
			feeds.Add("Personal", new Feed("Personal", personalURL, 60));
		}

		Feed systemFeed = new Feed("System", NetworkManager.GetAPIURL("systemEvents"), 600);
		systemFeed.onlyGetNewEvents = false;
		feeds.Add("System", systemFeed);

		string publicURL = NetworkManager.GetAPIURL("publicFeed");
		if (publicURL != null)
		{
			feeds.Add("Public", new Feed("Public", publicURL, 60));
		}

		feeds.Add("Sim", new Feed("Sim", null, -1));

		if (FeedsChanged != null)
			FeedsChanged();
	}

	public void Start ()
	{
		UserManager.Singleton.MyUserDataLoaded += OnUserDataLoaded;
#if !(UNITY_2019_1_OR_NEWER)
#pragma warning disable 0618
		MemoryUsageLogging();
#pragma warning restore 0618
		MemoryManager.MemoryTrackingDelegates += MemoryUsageLogging;
#endif
	}

#if !(UNITY_2019_1_OR_NEWER)
	void MemoryUsageLogging()
	{
		MemoryManager.TrackHashtable("FeedsManager.feeds", feeds.Count);
		MemoryManager.TrackArray("FeedsManager.simEvents", simEvents.Capacity, simEvents.Count);
	}

	void OnDestroy()
	{
		MemoryManager.MemoryTrackingDelegates -= MemoryUsageLogging;
	}
#endif

	public void Update()
	{
		foreach (Feed feed in feeds.Values)
		{
			// update when it's ready
			if (!feed.requestInFlight && feed.updateInterval > 0 && Time.time > feed.lastUpdateTime + feed.updateInterval)
			{
				feed.requestInFlight = true;

				// build the query URL (the whole thing are in options)
				string query = string.Empty;
				if (feed.queryOptions.Count > 0)
				{
					foreach (DictionaryEntry pair in feed.queryOptions)
					{
						query += pair.Key + "=" + pair.Value + "&";
					}
				}

				// add create since, if only new events
				if (feed.onlyGetNewEvents)
				{
					if (feed.createdSince == null)
					{
						feed.createdSince = NetworkManager.GetServerTimeString(NetworkManager.ServerTimeAsDateTime);
					}

					query += "createdSince=" + feed.createdSince;
				}

				// request feed update
				Feed currentFeed = feed;
				string url = feed.url + (query.Length > 0 ? "?" + query : string.Empty);
				HTTP.Request feedRequest = new HTTP.Request("get", url);
				feedRequest.Send((request) =>
				{
					currentFeed.requestInFlight = false;

					if (NetworkManager.Singleton.NetworkError(request))
					{
						return;
					}

					// add new messages
					ArrayList results = request.response.Array;
					if (results != null && results.Count > 0)
					{
						if (((Hashtable)results[0])["createdAt"] != null)
							currentFeed.createdSince = (string)((Hashtable)results[0])["createdAt"];

						currentFeed.messages.InsertRange(0, results.Cast<Hashtable>().ToList());

						if (currentFeed.GotNewMessages != null)
							currentFeed.GotNewMessages();
					}
				});

				// update attempted
				feed.lastUpdateTime = Time.time;
			}

			// max number of messages to keep
			if (feed.messages.Count > 100)
			{
				feed.messages.RemoveRange(100, feed.messages.Count - 100);
			}
		}
	}

}
