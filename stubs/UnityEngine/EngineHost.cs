// Stands in for the Unity engine: the player's frame loop, driven by the host program once a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class GuiItem
	{
		public string kind;
		public Rect rect;
		public string text;
		public string style;
		public string texture;
		public string tooltip;
		public override string ToString() { return kind + " " + rect + " \"" + text + "\" [" + style + "]" + (texture != null ? " <" + texture + ">" : ""); }
	}

	public static class EngineHost
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Object> pendingDestroys = new List<Object>();
		static List<Coroutine> coroutines = new List<Coroutine>();
		static Queue<Action> mainThread = new Queue<Action>();
		static Dictionary<Type, Dictionary<string, MethodInfo>> messageCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		static float fixedAccumulator;
		static int fixedSteps;

		public static bool QuitRequested;
		public static List<GuiItem> LastGui = new List<GuiItem>();
		// Mouse position in screen pixels, origin bottom left (as Input.mousePosition).
		public static Vector3 MousePosition;

		internal static Queue<string> clicks = new Queue<string>();
		internal static List<KeyValuePair<string, string>> typing = new List<KeyValuePair<string, string>>();
		internal static List<KeyCode> pressedKeys = new List<KeyCode>();

		public static void RunOnMainThread(Action action) { lock (mainThread) mainThread.Enqueue(action); }
		public static void QueueClick(string textOrStyle) { clicks.Enqueue(textOrStyle); }
		public static void QueueType(string fieldNameOrNull, string text) { typing.Add(new KeyValuePair<string, string>(fieldNameOrNull, text)); }
		public static void PressKey(KeyCode key) { pressedKeys.Add(key); }

		public static void Reset()
		{
			objects.Clear();
			pendingDestroys.Clear();
			coroutines.Clear();
			lock (mainThread) mainThread.Clear();
			clicks.Clear();
			typing.Clear();
			pressedKeys.Clear();
			LastGui = new List<GuiItem>();
			QuitRequested = false;
			fixedAccumulator = 0;
			fixedSteps = 0;
			MousePosition = Vector3.zero;
			Time.Reset();
			Input.Reset();
			GUI.ResetState();
			Application.quitting = false;
			PlayerPrefs.values = null;
			Screen.width = 1024;
			Screen.height = 768;
		}

		// Runs one frame: main-thread actions, Start, FixedUpdate, Update, coroutines, LateUpdate, OnGUI, end of frame, destroys.
		public static void Tick(float deltaTime)
		{
			Time.Advance(deltaTime);
			Input.BeginFrame(clicks.Count > 0);
			while (true)
			{
				Action a;
				lock (mainThread) { if (mainThread.Count == 0) break; a = mainThread.Dequeue(); }
				try { a(); } catch (Exception e) { Debug.LogException(e); }
			}

			foreach (MonoBehaviour mb in Behaviours())
				if (!mb.started && !mb.destroyed) { mb.started = true; CallMessage(mb, "Start"); }

			fixedAccumulator += Time.deltaTime;
			int steps = 0;
			float frameDelta = Time.deltaTime;
			Time.deltaTime = Time.fixedDeltaTime;
			while (fixedAccumulator >= Time.fixedDeltaTime && steps < 50)
			{
				fixedAccumulator -= Time.fixedDeltaTime;
				steps++;
				fixedSteps++;
				foreach (MonoBehaviour mb in Behaviours()) if (mb.started) CallMessage(mb, "FixedUpdate");
				RunCoroutines(c => c.wait is WaitForFixedUpdate && c.fixedStep < fixedSteps);
			}
			if (steps == 50) fixedAccumulator = 0;
			Time.deltaTime = frameDelta;

			foreach (MonoBehaviour mb in Behaviours()) if (mb.started) CallMessage(mb, "Update");
			RunCoroutines(Ready);
			foreach (MonoBehaviour mb in Behaviours()) if (mb.started) CallMessage(mb, "LateUpdate");

			GuiPasses();
			RunCoroutines(c => c.wait is WaitForEndOfFrame);

			foreach (Object o in pendingDestroys.ToArray()) DestroyWithMessages(o);
			pendingDestroys.Clear();
		}

		static void DestroyWithMessages(Object o)
		{
			// Destroying a lone MonoBehaviour sends it no OnDestroy in this stub, unlike Unity,
			// which calls OnDestroy on a destroyed MonoBehaviour whose object has been active;
			// here only the behaviours of a destroyed GameObject get the message.
			GameObject go = o as GameObject;
			if (go != null && !go.destroyed)
				foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true))
				{
					CallMessage(mb, "OnDestroy");
					mb.destroyed = true;
				}
			Object.DestroyImmediate(o);
		}

		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && mb.enabled && !mb.destroyed) list.Add(mb);
				}
			}
			return list;
		}

		static void GuiPasses()
		{
			List<MonoBehaviour> drawers = Behaviours().FindAll(mb => mb.started && FindMessage(mb.GetType(), "OnGUI") != null);
			if (Input.keyEvent != null)
			{
				GUI.BeginPass(false, Input.keyEvent);
				foreach (MonoBehaviour mb in drawers) { GUI.BeginBehaviour(); CallMessage(mb, "OnGUI"); }
			}
			// Each frame gets at most one key-event pass and one Repaint pass, unlike Unity, which
			// also sends a Layout event before each event and so calls OnGUI more often.
			GUI.BeginPass(true, new Event(EventType.Repaint));
			foreach (MonoBehaviour mb in drawers) { GUI.BeginBehaviour(); CallMessage(mb, "OnGUI"); }
			LastGui = GUI.EndPass();
		}

		internal static MethodInfo FindMessage(Type type, string name)
		{
			Dictionary<string, MethodInfo> byName;
			lock (messageCache)
			{
				if (!messageCache.TryGetValue(type, out byName)) messageCache[type] = byName = new Dictionary<string, MethodInfo>();
				MethodInfo m;
				if (!byName.TryGetValue(name, out m)) byName[name] = m = FindMethod(type, name, false);
				return m;
			}
		}

		internal static MethodInfo FindMethod(Type type, string name, bool oneArgument)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length == (oneArgument ? 1 : 0)) return m;
			return null;
		}

		internal static void CallMessage(MonoBehaviour mb, string name)
		{
			MethodInfo m = FindMessage(mb.GetType(), name);
			if (m != null) Invoke(mb, m, null);
		}

		internal static void Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
		{
			try
			{
				// Any message that returns an IEnumerator starts a coroutine here, Update and
				// OnGUI included, unlike Unity, where Update, LateUpdate, FixedUpdate and OnGUI
				// cannot be coroutines.
				IEnumerator routine = m.Invoke(mb, args) as IEnumerator;
				if (routine != null) StartCoroutine(mb, routine);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			catch (Exception e) { Debug.LogException(e); }
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in coroutines.ToArray())
				if (c.owner == owner) { c.done = true; coroutines.Remove(c); }
		}

		static void Step(Coroutine c)
		{
			object y;
			try
			{
				if (!c.routine.MoveNext()) { Finish(c); return; }
				y = c.routine.Current;
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				Finish(c);
				return;
			}
			c.wait = y;
			c.frame = Time.frameCount;
			c.fixedStep = fixedSteps;
			WaitForSeconds w = y as WaitForSeconds;
			if (w != null) c.resumeAt = Time.time + w.seconds;
			Coroutine child = y as Coroutine;
			if (child != null && !child.done) child.waiting.Add(c);
		}

		static void Finish(Coroutine c)
		{
			c.done = true;
			coroutines.Remove(c);
			foreach (Coroutine parent in c.waiting)
				if (!parent.done && coroutines.Contains(parent)) Step(parent);
		}

		static bool Ready(Coroutine c)
		{
			object y = c.wait;
			if (y is WaitForSeconds) return Time.time >= c.resumeAt;
			if (y is WaitForFixedUpdate || y is WaitForEndOfFrame) return false;
			if (y is Coroutine) return ((Coroutine)y).done && c.frame < Time.frameCount;
			if (y is WWW) return ((WWW)y).isDone;
			return c.frame < Time.frameCount;
		}

		static void RunCoroutines(Predicate<Coroutine> ready)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done) continue;
				if (c.owner == null || !c.owner.gameObject.activeInHierarchy)
				{
					c.done = true;
					coroutines.Remove(c);
					continue;
				}
				if (ready(c)) Step(c);
			}
		}

		internal static void ApplicationQuit()
		{
			foreach (GameObject go in objects.ToArray())
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour && !c.destroyed) CallMessage((MonoBehaviour)c, "OnApplicationQuit");
			QuitRequested = true;
		}
	}
}
