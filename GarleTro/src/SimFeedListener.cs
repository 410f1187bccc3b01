/*
 * Turns critter arrival and departure events into messages on the feed registered as "Sim". Start
 * subscribes four handlers. The visiting-critter pair looks up the other user's info
 * asynchronously and builds the message inside the callback. The pair for the player's own
 * critters fills the message from UserManager.MyUser at once. Every message carries type,
 * nickname, avatar, userid, image, content and a UTC createdAt in the "u" sortable format.
 */
using UnityEngine;
using System.Collections;

public class SimFeedListener : SingletonBehaviour<SimFeedListener> {

	public void Start() {
		WaldoManager.VisitingCritterArrived += OnVisitingCritterArrived;
		WaldoManager.VisitingCritterLeft += OnVisitingCritterLeft;

		DatabaseManager.ClientCritterArrived += OnClientCritterArrived;
		DatabaseManager.ClientCritterLeft += OnClientCritterLeft;
	}

	private Feed GetSimFeed() {
		// Each handler skips the event when this yields null, so no message is built without a
		// feed.
		return (Feed) FeedsManager.Instance.feeds["Sim"];
	}

	private void OnVisitingCritterArrived(int variantId, int userId, int ownedId) {
		Feed feed = GetSimFeed();
		if (feed == null) return;

		// Name and image are read before the lookup and captured by the callback, so the message
		// uses their values from the time of the event.
		string variantName = DatabaseManager.GetVariantName(variantId);
		string image = DatabaseManager.GetVariantImageURL(variantId);
		UserManager.Singleton.GetUserInfo(userId, (Hashtable userInfo) => {
			// A failed lookup drops the message entirely.
			if (userInfo == null) return;

			Hashtable message = new Hashtable();
			message["type"] = "sim_arrived";
			message["nickname"] = userInfo["nickname"];
			message["avatar"] = userInfo["avatar"];
			message["userid"] = userId;
			message["image"] = image;
			// A null nickname falls back to Someone: user reef99 with a Seahorse gives "reef99's
			// Seahorse swam into this habitat."
			message["content"] = (userInfo["nickname"]??"Someone") + "'s " + variantName + " swam into this habitat.";
			message["createdAt"] = System.DateTime.Now.ToUniversalTime().ToString("u");
			// Hand-built JSON: variantId 7 and ownedId 120 give { "variantid": 7, "ownedid": 120
			// }.
			message["metadata"] = "{ \"variantid\": " + variantId + ", \"ownedid\": " + ownedId + " }";

			feed.AddMessage(message);
		}, false);
	}

	private void OnVisitingCritterLeft(int variantId, int userId, int ownedId) {
		Feed feed = GetSimFeed();
		if (feed == null) return;

		string variantName = DatabaseManager.GetVariantName(variantId);
		string image = DatabaseManager.GetVariantImageURL(variantId);
		UserManager.Singleton.GetUserInfo(userId, (Hashtable userInfo) => {
			// As with arrivals, a departure message needs the lookup to succeed and carries the
			// same metadata shape.
			if (userInfo == null) return;

			Hashtable message = new Hashtable();
			message["type"] = "sim_left";
			message["nickname"] = userInfo["nickname"];
			message["avatar"] = userInfo["avatar"];
			message["userid"] = userId;
			message["image"] = image;
			message["content"] = (userInfo["nickname"]??"Someone") + "'s " + variantName + " swam away from this habitat.";
			message["createdAt"] = System.DateTime.Now.ToUniversalTime().ToString("u");
			message["metadata"] = "{ \"variantid\": " + variantId + ", \"ownedid\": " + ownedId + " }";

			feed.AddMessage(message);
		}, false);
	}

	private void OnClientCritterArrived(int variantId, int ownedId) {
		Feed feed = GetSimFeed();
		if (feed == null) return;

		string ownedName = DatabaseManager.GetOwnedItemName(ownedId);
		string variantName = DatabaseManager.GetVariantName(variantId);
		string image = DatabaseManager.GetVariantImageURL(variantId);

		Hashtable message = new Hashtable();
		// Messages about the player's own critters use type sim and carry no metadata: ownedName
		// Bubbles with a Seahorse gives "Bubbles, your Seahorse, swam into this habitat."
		message["type"] = "sim";
		message["nickname"] = UserManager.MyUser.nickname;
		message["avatar"] = UserManager.MyUser.avatarSmallIconUrl;
		message["userid"] = UserManager.MyUser.userID;
		message["image"] = image;
		message["content"] = ownedName + ", your " + variantName + ", swam into this habitat.";
		message["createdAt"] = System.DateTime.Now.ToUniversalTime().ToString("u");

		feed.AddMessage(message);
	}

	private void OnClientCritterLeft(int variantId, int ownedId) {
		Feed feed = GetSimFeed();
		if (feed == null) return;

		string ownedName = DatabaseManager.GetOwnedItemName(ownedId);
		string variantName = DatabaseManager.GetVariantName(variantId);
		string image = DatabaseManager.GetVariantImageURL(variantId);

		Hashtable message = new Hashtable();
		message["type"] = "sim";
		message["nickname"] = UserManager.MyUser.nickname;
		message["avatar"] = UserManager.MyUser.avatarSmallIconUrl;
		message["userid"] = UserManager.MyUser.userID;
		message["image"] = image;
		message["content"] = ownedName + ", your " + variantName + ", swam away from this habitat.";
		message["createdAt"] = System.DateTime.Now.ToUniversalTime().ToString("u");

		feed.AddMessage(message);
	}
}
