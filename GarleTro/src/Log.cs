using System;
using System.Collections.Generic;

/// <summary>
/// Named, leveled logger writing to standard output. GetLog gives one logger per name; Main is the
/// root logger. Messages below Threshold are dropped. Nothing is echoed to Unity's log, since
/// StartupObject routes that log back into Log.Main.
/// </summary>
public class Log
{
	public enum Level { Trivial, Trace, Debug, Info, Warning, Error, Fatal }

	/// <summary>
	/// A logger level, as set in the inspector.
	/// </summary>
	[Serializable]
	public class LogThreshold
	{
		public Level threshold;

		public LogThreshold(Level threshold)
		{
			this.threshold = threshold;
		}
	}

	public static Level DefaultLogThreshold = Level.Trace;
	public static Level Threshold = DefaultLogThreshold;

	private static Dictionary<string, Log> logs = new Dictionary<string, Log>();
	private static readonly object writeLock = new object();

	public static Log Main = GetLog("Main");

	private string name;

	private Log(string name)
	{
		this.name = name;
	}

	public static Log GetLog(string name)
	{
		lock (logs) {
			Log log;
			if (!logs.TryGetValue(name, out log)) {
				log = new Log(name);
				logs[name] = log;
			}
			return log;
		}
	}

	public void Trivial(string message) { Write(Level.Trivial, message); }
	public void Trace(string message) { Write(Level.Trace, message); }
	public void Debug(string message) { Write(Level.Debug, message); }
	public void Info(string message) { Write(Level.Info, message); }
	public void Warning(string message) { Write(Level.Warning, message); }
	public void Error(string message) { Write(Level.Error, message); }
	public void Fatal(string message) { Write(Level.Fatal, message); }

	private void Write(Level level, string message)
	{
		if (level < Threshold) return;
		string line = DateTime.Now.ToString("HH:mm:ss.fff") + " " + level.ToString().ToUpper() + " [" + name + "] " + message;
		lock (writeLock) {
			Console.Out.WriteLine(line);
		}
	}
}
