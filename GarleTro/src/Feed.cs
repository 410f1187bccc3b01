/*
 * Holds one polled message feed: its URL, update interval and last update time, flags for an
 * in-flight request and for fetching only new events, query options, and the messages received.
 * AddMessage puts each message at the front, so the newest comes first, and fires GotNewMessages
 * once per message.
 */
using System.Collections;
using System.Collections.Generic;

public class Feed {
	
	public string name;
	public string url;
	public float updateInterval;
	
	public float lastUpdateTime = float.NegativeInfinity;
	public string createdSince;
	public bool onlyGetNewEvents = true;
	
	public bool requestInFlight;
	
	public List<Hashtable> messages = new List<Hashtable>();
	
	public GenericDelegate GotNewMessages;
	
	public Hashtable queryOptions = new Hashtable();
	
	public Feed(string feedName, string feedURL, float feedUpdateInterval){
		name = feedName;
		url = feedURL;
		updateInterval = feedUpdateInterval;
	}
	
    public void AddMessage(Hashtable message) {
        messages.Insert(0, message);
        if (GotNewMessages != null) {
            GotNewMessages.Invoke();
        }
    }
}
