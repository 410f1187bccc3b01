using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Galnenix;
using UnityEngine;
using Xunit;

// Galnenix jobs run through its own code on the Unity stand-in's frame loop.
[Collection("Engine")]
public class GalnenixTests
{
	/// <summary>
	/// An empty component that serves only to start coroutines and to receive extension calls such
	/// as LerpPositionOverTime.
	/// </summary>
	public class Host : MonoBehaviour
	{
	}

	/// <summary>
	/// Appends one KeyDown result per Update, so list index n is frame n+1 after the probe exists.
	/// </summary>
	public class KeyProbe : MonoBehaviour
	{
		public List<bool> downs = new List<bool>();

		void Update()
		{
			downs.Add(Galnenix.Input.KeyDown(KeyCode.A, KeyCode.Space));
		}
	}

	static Host NewHost()
	{
		EngineHost.Reset();
		return new GameObject("host").AddComponent<Host>();
	}

	/// <summary>
	/// At the default of 0.1 s, ten frames make one second, the duration most tests give their
	/// motions.
	/// </summary>
	static void Frames(int count, float deltaTime = 0.1f)
	{
		for (int i = 0; i < count; i++)
		{
			EngineHost.Tick(deltaTime);
		}
	}

	/// <summary>
	/// Absolute tolerance of 0.001, so 10.0005 passes for 10.
	/// </summary>
	static void Near(float expected, float actual)
	{
		Assert.True(System.Math.Abs(expected - actual) < 0.001f, "expected " + expected + " got " + actual);
	}

	[Fact]
	public void TransformCurvesEaseOverFramesAndLandOnTheEnd()
	{
		Host host = NewHost();
		Vector3 end = new Vector3(10, 0, 0);
		// Order matters: the assertions below refer to these movers by index (0 lerp, 1 Hermite, 2
		// Sinerp, 3 Coserp, 4 Berp, 5 Clerp, 6 SmoothStep).
		var starts = new Action<Transform>[] {
			t => host.LerpPositionOverTime(t, Vector3.zero, end, 1),
			t => host.StartCoroutine(Move.HermiteTransform(t, Vector3.zero, end, 1)),
			t => host.StartCoroutine(Move.SinerpTransformy(t, Vector3.zero, end, 1)),
			t => host.StartCoroutine(Move.CoserpTransform(t, Vector3.zero, end, 1)),
			t => host.StartCoroutine(Move.BerpTransform(t, Vector3.zero, end, 1)),
			t => host.StartCoroutine(Move.ClerpTransform(t, Vector3.zero, end, 1)),
			t => host.StartCoroutine(Move.SmoothStepTransform(t, Vector3.zero, end, 1)),
		};
		var movers = new List<Transform>();
		foreach (var start in starts)
		{
			movers.Add(new GameObject("mover").transform);
			start(movers[movers.Count - 1]);
		}
		// After 3 frames, about 0.3 of the 1 s motion has passed, so plain lerp should be near x =
		// 3; the range allows for frame timing.
		Frames(3);
		float lerp = movers[0].position.x;
		Assert.InRange(lerp, 2.0f, 4.5f);
		// Hermite and Coserp lag the linear value, Sinerp and Berp lead it, Clerp matches it, and
		// SmoothStep matches Hermite.
		Assert.True(movers[1].position.x < lerp);
		Assert.True(movers[2].position.x > lerp);
		Assert.True(movers[3].position.x < lerp);
		Assert.True(movers[4].position.x > lerp);
		Near(lerp, movers[5].position.x);
		Near(movers[1].position.x, movers[6].position.x);
		// Ten more frames bring the total to 1.3 s, past the end, so every curve must rest exactly
		// on x = 10.
		Frames(10);
		foreach (Transform mover in movers)
		{
			Near(10, mover.position.x);
		}
	}

	[Fact]
	public void RigidbodyMovesAndTurnsOverFrames()
	{
		Host host = NewHost();
		Rigidbody body = new GameObject("body").AddComponent<Rigidbody>();
		host.StartCoroutine(Move.SinerpRigidbody(body, Vector3.zero, new Vector3(0, 0, 6), 1));
		host.StartCoroutine(Rotate.Rigidbody(body, Vector3.zero, new Vector3(0, 45, 0), 1));
		// 12 frames is 1.2 s, past the 1 s duration of both coroutines.
		Frames(12);
		Near(6, body.transform.position.z);
		Near(45, body.transform.eulerAngles.y);
	}

	[Fact]
	public void CharacterControllerMovesTowardTheEnd()
	{
		Host host = NewHost();
		CharacterController character = new GameObject("character").AddComponent<CharacterController>();
		host.StartCoroutine(Move.LerpCharacterController(character, Vector3.zero, new Vector3(100, 0, 0), 1));
		Frames(12);
		Assert.True(character.transform.position.x > 0);
	}

	[Fact]
	public void ColourTransitionsReachTheTargetAndChannelsClamp()
	{
		Host host = NewHost();
		RenderSettings.ambientLight = Color.black;
		host.StartCoroutine(ColorTransition.LerpAmbientLight(Color.black, Color.white, 0.5f));
		// 0.2 s into a 0.5 s fade, red is mid-way; at 0.7 s in total the light must be exactly
		// white.
		Frames(2);
		Assert.InRange(RenderSettings.ambientLight.r, 0.1f, 0.9f);
		Frames(5);
		Assert.Equal(Color.white, RenderSettings.ambientLight);

		// Each channel is clamped separately: r 1.5→1, g -0.5→0, b 0.5→0.25 (its own upper bound),
		// a 2→1.
		Color clamped = new Color(1.5f, -0.5f, 0.5f, 2).ClampR(0, 1).ClampG(0, 1).ClampB(0, 0.25f).ClampA(0, 1);
		Assert.Equal(new Color(1, 0, 0.25f, 1), clamped);
	}

	[Fact]
	public void RandomHelpersRepeatForASeedAndStayInRange()
	{
		// The same seed must replay the same sequence even when Range and NextInt calls are mixed.
		Galnenix.Random.SetSeed(42);
		int[] first = { Galnenix.Random.Range(0, 3), Galnenix.Random.NextInt(100), Galnenix.Random.Range(0, 3) };
		Galnenix.Random.SetSeed(42);
		Assert.Equal(first, new[] { Galnenix.Random.Range(0, 3), Galnenix.Random.NextInt(100), Galnenix.Random.Range(0, 3) });
		for (int i = 0; i < 50; i++)
		{
			// Integer Range excludes its upper end: 0, 1 or 2.
			Assert.InRange(Galnenix.Random.Range(0, 3), 0, 2);
			Vector3 v = Galnenix.Random.Range(new Vector3(-1, 2, 5), new Vector3(1, 3, 5));
			Assert.InRange(v.x, -1, 1);
			Assert.InRange(v.y, 2, 3);
			// Equal minimum and maximum on z give exactly 5.
			Assert.Equal(5, v.z);
		}
		byte[] a = new byte[8], b = new byte[8];
		Assert.True(Galnenix.Random.NextBytesFromSeed(a, 7) && Galnenix.Random.NextBytesFromSeed(b, 7));
		Assert.Equal(a, b);

		var range = new RandomVector3();
		// Unused until at least one axis has Use set.
		Assert.False(range.IsUse());
		range.Z.Use = true;
		Assert.True(range.IsUse());
		Assert.False(new RandomVector2().IsUse());
	}

	[Fact]
	public void InputWrapperSeesAKeyDownForOneFrame()
	{
		EngineHost.Reset();
		KeyProbe probe = new GameObject("probe").AddComponent<KeyProbe>();
		Frames(1);
		EngineHost.PressKey(KeyCode.Space);
		// The press lasts one BeginFrame, because Input clears EngineHost.pressedKeys on each
		// frame, so frames read false, true, false.
		Frames(2);
		Assert.Equal(new List<bool> { false, true, false }, probe.downs);
	}

	[Fact]
	public void LoggerStoresEachEventWithItsCategoriesAndEchoesIt()
	{
		// Events is private and static; reading it by reflection and counting beforehand isolates
		// the two events this test adds.
		var events = (ICollection)typeof(Galnenix.Logger).GetField("Events", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		int before = events.Count;
		TextWriter console = Console.Out;
		var echo = new StringWriter();
		Console.SetOut(echo);
		try
		{
			// The text before the last comma holds categories, so "ai" is the second category and
			// "Path lost" is the text.
			Galnenix.Logger.LogWarning("net,ai,Path lost");
			new GameObject("speaker").LogSuccess("arrived");
		}
		finally
		{
			Console.SetOut(console);
		}
		Assert.Equal(before + 2, events.Count);
		var stored = new List<Galnenix.Events.LogEvent>((IEnumerable<Galnenix.Events.LogEvent>)events).GetRange(before, 2);
		Assert.Equal(Galnenix.EventType.Warning, stored[0].Type);
		Assert.Equal("Path lost", stored[0].Content.Text);
		Assert.Equal("ai", stored[0].Content.Categories[1].Name);
		Assert.Equal(Galnenix.EventType.Success, stored[1].Type);
		Assert.Contains("Path lost", echo.ToString());
		Assert.Contains("Success!: arrived", echo.ToString());
	}

	[Fact]
	public void CloneCopiesDeeplyAndRefusesUnserializableTypes()
	{
		var original = new RandomVector3();
		original.X.Max = 3;
		// Changing the copy must leave the original untouched, and nested axes must be new
		// instances.
		RandomVector3 copy = original.Clone();
		copy.X.Max = 9;
		Assert.Equal(3, original.X.Max);
		Assert.NotSame(original.Y, copy.Y);
		// A Host obtained from null must make Clone throw ArgumentException.
		Assert.Throws<ArgumentException>(() => ((Host)null).Clone());
	}

	[Fact]
	public void CollectionAndStringExtensions()
	{
		var list = new List<int> { 1, 2 };
		Assert.Equal("Collection(Count: 2, 1, 2)", list.DebugLog());
		Assert.True(list.Equal(new List<int> { 1, 2 }));
		// Equal compares items in order, so reversing them makes it false.
		Assert.False(list.Equal(new List<int> { 2, 1 }));
		Assert.True(new[] { "a" }.Equal(new[] { "a" }));
		Assert.True(((List<int>)null).IsNullOrEmpty() && new List<int>().IsNullOrEmpty());

		Assert.True("".IsNullOrEmpty());
		Assert.True("abc123".IsMatch("^[a-z]+[0-9]+$"));
		// True if any of the given characters occurs, and false when none are given.
		Assert.True("abc".Contains('x', 'c'));
		Assert.False("abc".Contains(new char[0]));
	}
}
