/*
 * Keeps a static queue of small on-screen messages and shows them one at a time with an alpha
 * fade. InitOnAwake must run before anything else because it creates both lists. AddMessage queues
 * messages and drops duplicates while one is already shown. Each frame, UpdateMessages picks the
 * highest-priority queued message, fades it in, fades it out once messageIsFadingOut is set from
 * outside, and then calls OnRemoval. RemoveMessage moves the shown message to the completed list
 * and clears the state so the next message can be picked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SmallMessageDisplayManager 
{
	/// <summary>
	/// The shown message stays in this list while visible and is taken out only by RemoveMessage.
	/// </summary>
	public static List<MessageObjectBase>	activeUserMessageArray;
	public static List<MessageObjectBase>	completedUserMessageArray;
	
	public static MessageObjectBase currentUserMessageObject;
	public static bool				isCurrentUserMessageReady;
	
	public static bool				isSmallMessageDisplayManagerActive;
	
	public static bool				messageIsFadingOut;
	public static bool				messageIsFadingIn;
	public static bool				messageIsFadedOut;
	public static bool				messageIsFadedIn;
	public static float				messageNormalAlpha;
	public static float				messageFadeRate;
	public static float				messageFadeValue;
	public static float				messageCurrentAlpha;
	
	#region Initialization
	
	/// <summary>
	/// Calling this again would add MemoryUsageLogging to the delegate a second time.
	/// </summary>
	public static void InitOnAwake()
	{
		DebugDisplay.AddDebugText("SmallMessageDisplayManager AWAKE");
		
		activeUserMessageArray	= new List<MessageObjectBase>();
		completedUserMessageArray	= new List<MessageObjectBase>();
		
		currentUserMessageObject = null;
		isCurrentUserMessageReady = false;
		
		// At 0.9 per second, a fade-in from 0 to 1 takes about 1.11 seconds.
		messageFadeRate = .9f;
		messageFadeValue = 0.0f;
		messageCurrentAlpha = 0.0f;
		
		messageIsFadedOut = false;
		messageIsFadingOut = false;
		messageIsFadingIn = false;
		messageIsFadedIn = false;
		
		isSmallMessageDisplayManagerActive = false;
		
		MemoryUsageLogging();
		
		MemoryManager.MemoryTrackingDelegates += MemoryUsageLogging;
	}
	
	static void MemoryUsageLogging()
	{
		MemoryManager.TrackArray("SmallMessageDisplayManager.activeUserMessageArray", activeUserMessageArray.Capacity, activeUserMessageArray.Count);
		MemoryManager.TrackArray("SmallMessageDisplayManager.completedUserMessageArray", completedUserMessageArray.Capacity, completedUserMessageArray.Count);
	}
	
	#endregion

	#region Run-time Update
	
	/// <summary>
	/// Does nothing while the queue is empty. At most one fade or removal step runs per call, and
	/// fading out is checked first.
	/// </summary>
	public static void UpdateMessages()
	{			
		// CHECK FOR MESSAGE ARRAY
		if (activeUserMessageArray.Count > 0)
		{
			if (currentUserMessageObject == null)
			{
				AssignAndShowCurrentMessage();
			}
			
			if (messageIsFadingOut == true)
			{
				FadeCurrentMessageOut();
			}
			else
			if (messageIsFadingIn == true)
			{
				FadeCurrentMessageIn();
			}
			else
			if (messageIsFadedOut == true)
			{
				// This repeats every frame until RemoveMessage clears messageIsFadedOut and
				// currentUserMessageObject.
				currentUserMessageObject.OnRemoval();
			}
		}
	}
	
	#endregion
	
	#region Manager API
	
	public static void ActivateSmallMessageDisplayManager()
	{
		DebugDisplay.AddDebugText("ACTIVATE SmallMessageDisplayManager MANAGER");
		isSmallMessageDisplayManagerActive = true;
	}
	
	public static void DisplaySmallMessage(MessageObjectBase new_message)
	{
		DebugDisplay.AddDebugText("SmallMessageDisplayManager - NEW MESSAGE RECEIVED");
		AddMessage(new_message);
	}
	
	#endregion

	#region Main Update
	
	/// <summary>
	/// With nothing shown, the message is added without any duplicate check. Otherwise it is
	/// rejected if the same object or an IsEqual match is queued. It is also dropped if the queue
	/// is empty while a message is shown, because the add sits inside the Count check.
	/// </summary>
	public static void AddMessage(MessageObjectBase new_message)
	{
		if (currentUserMessageObject == null)
		{
			activeUserMessageArray.Add(new_message);
		}
		else
		{
			if (activeUserMessageArray.Contains(new_message))
			{
				DebugDisplay.AddDebugText("SmallMessageDisplayManager - adding same message - bail");
				return;
			}
			
			if (activeUserMessageArray.Count > 0)
			{
				foreach (MessageObjectBase messageObj in activeUserMessageArray)
				{
					if (new_message.IsEqual(messageObj))
					{
						DebugDisplay.AddDebugText("SmallMessageDisplayManager - adding same message - bail - ISEQUAL CHECK WORKS!");
						return;
					}

					if (messageCurrentAlpha > 0 && messageObj.IsEqual(currentUserMessageObject))
					{
						DebugDisplay.AddDebugText("CURRENT SmallMessageDisplayManager MESSAGE VISIBLE - DONT RE-PRIORITIZE");
						continue;
					}
				}
				
				DebugDisplay.AddDebugText("Added new message to end of array");
				activeUserMessageArray.Add(new_message);
			}
		}
	}
	
	#endregion

	#region Private Functions
	
	/// <summary>
	/// Ties keep the earliest entry because the test is strictly greater: priorities 2, 5, 5 select
	/// the first 5. Nothing is picked while a fade-in is running.
	/// </summary>
	public static void AssignAndShowCurrentMessage()
	{
		DebugDisplay.AddDebugText("SmallMessageDisplayManager - NEW MESSAGE FOUND IN ARRAY");
		
		MessageObjectBase highestPriorityMessageObj = null;
		foreach (MessageObjectBase messageObj in activeUserMessageArray)
		{
			if (highestPriorityMessageObj == null)
				highestPriorityMessageObj = messageObj;
			else
			if (messageObj.MessageInfo.Priority > highestPriorityMessageObj.MessageInfo.Priority)
				highestPriorityMessageObj = messageObj;
		}

		if (highestPriorityMessageObj != null && messageIsFadingIn == false)
		{
			currentUserMessageObject = highestPriorityMessageObj;
			isCurrentUserMessageReady = true;
			messageIsFadingIn = true;
				
			currentUserMessageObject.OnStart();
		}
	}
		
	#endregion

	#region Fading

	public static float GetEventStreamObjectAlpha()
	{
		return messageCurrentAlpha;
	}

	/// <summary>
	/// Alpha takes the value from before this step, so it lags by one frame. With deltaTime 0.02
	/// the value rises 0.018 per frame and is clamped at 1.
	/// </summary>
	public static void FadeCurrentMessageIn()
	{
		messageIsFadingIn = true;
		messageCurrentAlpha = messageFadeValue;
		messageFadeValue += messageFadeRate * Time.deltaTime;
		
		if (messageFadeValue >= 1.0)
		{
			messageFadeValue = 1.0f;
			messageCurrentAlpha = 1.0f;
			messageIsFadingIn = false;
			messageIsFadedIn = true;
		}
	}
	
	public static void FadeCurrentMessageOut()
	{
		messageIsFadingOut = true;
		messageCurrentAlpha = messageFadeValue;
		// Fade-out runs at 0.95 per second, so going from 1 to 0 takes about 1.05 seconds. It ends
		// only once the value drops below zero.
		messageFadeValue -= (messageFadeRate + .05f) * Time.deltaTime;
		
		if (messageFadeValue < 0.0f)
		{
			messageFadeValue = 0.0f;
			messageCurrentAlpha = 0.0f;
			messageIsFadingOut = false;
			messageIsFadedOut = true;
		}
	}
	
	#endregion

	#region Active Message Rendering
	
	/// <summary>
	/// Needs currentUserMessageObject to be non-null.
	/// </summary>
	public static void DrawSmallMessage()
	{
		currentUserMessageObject.DrawSmallMessage();
	}
	
	#endregion

	#region Cleanup
	
	public static void RemoveMessage()
	{
		PelranoLog.Ben("SmallMessageDisplayManager - REMOVE MESSAGE");
		
		// Remove returns true while it still finds an occurrence. The loop therefore clears every
		// duplicate that AddMessage let in while nothing was shown.
		while(activeUserMessageArray.Remove(currentUserMessageObject ))
		{
			PelranoLog.Ben("SmallMessageDisplayManager - REMOVE MESSAGE++");
		}
		
		// The reference is saved before the field is nulled below.
		MessageObjectBase messageRemoved = currentUserMessageObject;
		
		completedUserMessageArray.Add(messageRemoved);
		
		currentUserMessageObject = null;
		
		messageIsFadedOut = false;
		
		isCurrentUserMessageReady = false;
		
		GUIStateManager.SmallMessageRemoved();
	}
	
	#endregion
}
