/*
 * Serializable per-creature music settings: volume limits, plus play and silence durations, each
 * given as a minimum, maximum, bias and power. The hidden fields hold runtime state, such as the
 * transform, audio source, timer, distances and play flags, which is kept out of the inspector.
 */
using System;
using UnityEngine;

[System.Serializable]
public class CritterMusicData {

	public CritterMusicType musicType;
	public GameObject critterMusicObject;

	[HideInInspector]
	public Transform critterMusicTransform;
	[HideInInspector]
	public AudioSource critterMusicSource;

	public float maxVolume = 0.5f;
	public float targetAmbientVolume = 0.5f;

	public float playTimeMin = 15.0f;
	public float playTimeMax = 30.0f;
	public float playTimeBias = 25.0f;
	public float playTimePower = 1.5f;

	[HideInInspector]
	public float playTimer;
	[HideInInspector]
	public bool playing;

	public float dontPlayTimeMin = 45.0f;
	public float dontPlayTimeMax = 60.0f;
	public float dontPlayTimeBias = 55.0f;
	public float dontPlayTimePower = 1.5f;

	[HideInInspector]
	public float distance;
	[HideInInspector]
	public float targetDistance;
	[HideInInspector]
	public float targetSqrdDistance;
	[HideInInspector]
	public bool canPlay;
}
