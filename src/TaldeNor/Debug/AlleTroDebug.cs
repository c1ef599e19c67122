/*
 * Keeps a static list of log entries and a map from channel names to colors. Init resets both
 * collections and subscribes to Unity's logMessageReceived, so messages logged through Unity
 * arrive in OnNewUnityLog and are stored under the default channel. NewLogMessage builds an entry
 * from a chosen stack frame and sends it to the Unity console as rich text colored by its channel.
 * It then stores the entry and counts the resulting Unity callback as pending, so OnNewUnityLog
 * skips it instead of storing it twice. Each stored entry raises OnNewLogEntry, and readers page
 * through entries with GetLogEntries, filtering by log type and excluded channels. Both storing
 * paths refuse to run until at least one channel is registered.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using StackTrace = System.Diagnostics.StackTrace;

namespace TaldeNor.Debug
{
	#region Log Entry Class

	/// <summary>
	/// An immutable record of one message: the constructor sets every field and the members only
	/// expose getters.
	/// </summary>
	public class LogEntry
	{
		private int _index;
		private LogType _logType;
		private string _channel;
		private string _text;
		private string _file;
		private string _className;
		private int _line;
		private string _time;
		private string _stackTrace;

		/// <summary>
		/// Callers pass the list's current Count as index, so the index equals the entry's position
		/// in the list when it is created.
		/// </summary>
		public LogEntry(int index, LogType logType, string channel, string text, string className, string file,
			int line, string stackTrace)
		{
			this._index = index;
			this._logType = logType;
			this._channel = channel;
			this._text = text;
			this._className = className;
			this._file = file;
			this._line = line;
			this._stackTrace = stackTrace;

			// The time since startup is taken in whole milliseconds. For example, Time.time 75.5
			// at frame 123 gives 75500 ms, which formats as "00:01:15:500 #0000123". The Hours
			// component drops whole days, and the timestamp is fixed at construction.
			TimeSpan timeSpan = new TimeSpan(0, 0, 0, 0, Mathf.FloorToInt(UnityEngine.Time.time * 1000f));
			this._time = string.Format("{0:00}:{1:00}:{2:00}:{3:000} #{4:0000000}", timeSpan.Hours, timeSpan.Minutes,
				timeSpan.Seconds,
				timeSpan.Milliseconds, UnityEngine.Time.frameCount);
		}

		public int Index
		{
			get { return _index; }
		}

		public LogType LogType
		{
			get { return _logType; }
		}

		public string Channel
		{
			get { return _channel; }
		}

		public string Text
		{
			get { return _text; }
		}

		public string ClassName
		{
			get { return _className; }
		}

		public string File
		{
			get { return _file; }
		}

		public int Line
		{
			get { return _line; }
		}

		public string Time
		{
			get { return _time; }
		}

		public string StackTrace
		{
			get { return _stackTrace; }
		}
	}

	#endregion

	#region AlleTroDebug Class

	public static class AlleTroDebug
	{
		#region Delegates

		public delegate void NewLogEntryEventHandler(LogEntry logEntry);

		public delegate void AssertEventHandler(string message);
		
		#endregion

		#region Events

		/// <summary>
		/// Event dispatcher when a new log entry has been pushed.
		/// </summary>
		public static event NewLogEntryEventHandler OnNewLogEntry;

		/// <summary>
		/// Event dispatcher when an assert has been triggered.
		/// </summary>
		public static event AssertEventHandler OnAssert;
		
		#endregion //Events

		#region Private Static Attributes
		
		/// <summary>
		/// Besides mapping channels to colors, a non-empty map is what IsInitialized and the
		/// storing methods treat as initialized.
		/// </summary>
		private static Dictionary<string, Color> s_channels = new Dictionary<string, Color>();

		/// <summary>
		/// Entries are kept in arrival order, and each entry's Index points back into this list.
		/// </summary>
		private static List<LogEntry> s_logEntries = new List<LogEntry>();

		/// <summary>
		/// Counts messages that NewLogMessage has sent to the Unity console whose
		/// logMessageReceived callback has not been consumed yet.
		/// </summary>
		private static int s_pendingUnityLogs = 0;
		#endregion //Private Static Attributes

		#region Public Static Attributes

		public const string ChnDefault = "DEFAULT";
		public const string ChnAssert = "ASSERT";
		public const string ChnCore = "CORE";
		public const string ChnNetworkIn = "NETWORKOUT";
		public const string ChnNetworkOut = "NETWORKIN";
		public const string ChnScreen = "SCREEN";
		public const string ChnInput = "INPUT";
		
		#endregion //Private Static Attributes

		#region Lifecycle

		public static bool IsInitialized()
		{
			// Calling Init alone leaves this false, because Init empties the channel map; at least
			// one RegisterChannel call is also required.
			return s_channels != null && s_channels.Count > 0;
		}

		/// <summary>
		/// Init debug by configuring static properties and callbacks. Must call at the beginning of the applications.
		/// </summary>
		[Conditional("ALLETRO_CONSOLE")]
		[Conditional("ALLETRO_LOG")]
		public static void Init()
		{
			// Replacing both collections discards any channels registered earlier, so channels
			// must be registered after Init.
			s_channels = new Dictionary<string, Color>();
			s_logEntries = new List<LogEntry>();

			// Removing the handler before adding it keeps a repeated Init from subscribing twice;
			// removing a handler that is not attached does nothing.
			Application.logMessageReceived -= OnNewUnityLog;
			Application.logMessageReceived += OnNewUnityLog;
		}
		#endregion //Lifecycle

		#region Channel Configuration

		/// <summary>
		/// Calls to this method are compiled only where ALLETRO_CONSOLE or ALLETRO_LOG is defined;
		/// elsewhere the call and its argument evaluation are removed.
		/// </summary>
		[Conditional("ALLETRO_CONSOLE")]
		[Conditional("ALLETRO_LOG")]
		public static void RegisterChannel(string channel, Color color)
		{
			// Registering an existing channel again only replaces its color.
			if (s_channels.ContainsKey(channel))
			{
				s_channels[channel] = color;
			}
			else
			{
				s_channels.Add(channel, color);
			}
		}

		#endregion //Channel Configuration

		#region Assert
		
		/// <summary>
		/// Besides the two log symbols, ALLETRO_ASSERTS also keeps calls to this overload.
		/// </summary>
		[Conditional("ALLETRO_CONSOLE")]
		[Conditional("ALLETRO_LOG")]
		[Conditional("ALLETRO_ASSERTS")]
		public static void Assert(bool test, string message)
		{
			if (!test)
			{
			}
		}

		[Conditional("ALLETRO_CONSOLE")]
		[Conditional("ALLETRO_LOG")]
		[Conditional("ALLETRO_ASSERTS")]
		public static void Assert(bool test)
		{
		}
		
		#endregion //Assert

		#region Log Entry

		/// <summary>
		/// Log method for information messages, should say wat happen and when.
		/// </summary>
		/// <param name="msg">Print message</param>
		/// <param name="channel">Log string where the print should be saved. For example, Network, Flow, Screen, Marker, SystemInit, etc.</param>
		[Conditional("ALLETRO_CONSOLE")]
		[Conditional("ALLETRO_LOG")]
		public static void Log(string msg, string channel = ChnDefault)
		{
		}

		/// <summary>
		/// Log method for warning messages, shold say what happens and why, this were the program could fail or has the potential to fail.
		/// </summary>
		/// <param name="msg">Print message</param>
		/// <param name="channel">Log string where the print should be saved. For example, Network, Flow, Screen, Marker, SystemInit, etc.</param>
		[Conditional("ALLETRO_CONSOLE")]
		[Conditional("ALLETRO_LOG")]
		public static void LogWarning(string msg, string channel = ChnDefault)
		{
		}

		/// <summary>
		/// Log method for error messages, should say what happens and why, this is where the problem occured.
		/// </summary>
		/// <param name="msg">Print message</param>
		/// <param name="channel">Log string where the print should be saved. For example, Network, Flow, Screen, Marker, SystemInit, etc.</param>
		[Conditional("ALLETRO_CONSOLE")]
		[Conditional("ALLETRO_LOG")]
		public static void LogError(string msg, string channel = ChnDefault)
		{
		}

		#endregion //Log Entry

		#region Channel Getters

		public static int GetChannelCount()
		{
			return s_channels.Count;
		}

		/// <summary>
		/// Walks the dictionary in its enumeration order up to position i. For channels {DEFAULT,
		/// CORE} and i = 1, DEFAULT is skipped and CORE is returned. A negative or too large i
		/// returns null.
		/// </summary>
		public static string GetChannelName(int i)
		{
			int j = 0;
			foreach (var kvp in s_channels)
			{
				if (i == j)
				{
					return kvp.Key;
				}

				++j;
			}

			return null;
		}

		public static Color GetChannelColor(string channel)
		{
			Color color = Color.white;
			// On a miss, TryGetValue overwrites color with the default (transparent black), so
			// white is assigned again for unregistered channels.
			if (!s_channels.TryGetValue(channel, out color))
			{
				color = Color.white;
			}
			return color;
		}

		#endregion //Channel Getters

		#region Log Entry Methods

		public static IList<LogEntry> Entries
		{
			// Wraps the live list read-only, so later additions show through. After Init, an older
			// wrapper still refers to the replaced list.
			get { return s_logEntries.AsReadOnly(); }
		}
		
		public static int GetLogEntryCount()
		{
			if (s_logEntries == null)
				return 0;
			return s_logEntries.Count;
		}

		public static LogEntry GetLogEntry(int logEntry)
		{
			// An out-of-range index returns null instead of throwing.
			if (logEntry >= 0 && logEntry < s_logEntries.Count)
			{
				return s_logEntries[logEntry];
			}

			return null;
		}

		[Conditional("ALLETRO_CONSOLE")]
		[Conditional("ALLETRO_LOG")]
		public static void ClearLog()
		{
			// Later entries start again at Index 0, because each index is taken from the list's
			// Count.
			if (s_logEntries != null)
    				s_logEntries.Clear();
		}
		
		/// <summary>
		/// The loop starts at indexStart and returns every matching entry up to indexEnd. Only the
		/// channels of returned entries that are registered get added to the channels map.
		/// </summary>
		public static List<LogEntry> GetLogEntries(int indexStart, int indexEnd, bool includeNormal, bool includeWarnings,
			bool includeErrors, bool includeAsserts, bool includeExceptions, ref Dictionary<string, Color> channels,
			params string[] excludeChannels)
		{
			// A null dictionary from the caller is replaced, and a passed-in dictionary keeps
			// channels found by earlier calls.
			channels = channels ?? new Dictionary<string, Color>();
			List<LogEntry> result = new List<LogEntry>();
			if (s_channels.Count == 0)
			{
				UnityEngine.Debug.LogError("AlleTroDebug no inicializado. Llame a Init() al comienzo del programa.");
				return result;
			}

			// indexEnd is inclusive and clamped to the list, while indexStart must not be
			// negative. With 10 entries, start 3 and end 20, the loop visits 3 through 9.
			for (int i = indexStart; i < s_logEntries.Count && i <= indexEnd; ++i)
			{
				// An entry passes only if its own log type's flag is set.
				if ((s_logEntries[i].LogType == LogType.Log && includeNormal) ||
				    (s_logEntries[i].LogType == LogType.Warning && includeWarnings) ||
				    (s_logEntries[i].LogType == LogType.Error && includeErrors) ||
				    (s_logEntries[i].LogType == LogType.Assert && includeAsserts) ||
				    (s_logEntries[i].LogType == LogType.Exception && includeExceptions))
				{
					bool exclude = false;
					// A params array is empty, not null, when no channels are passed, so the loop
					// simply finds no match.
					for (int j = 0; j < excludeChannels.Length; ++j)
					{
						if (s_logEntries[i].Channel == excludeChannels[j])
						{
							exclude = true;
							break;
						}
					}

					if (exclude == false)
					{
						result.Add(s_logEntries[i]);
						// A channel is added only once, and only if it is registered, so the
						// caller gets colors only for known channels.
						if (channels.ContainsKey(s_logEntries[i].Channel) == false &&
						    s_channels.ContainsKey(s_logEntries[i].Channel))
						{
							channels.Add(s_logEntries[i].Channel, s_channels[s_logEntries[i].Channel]);
						}
					}
				}
			}

			return result;
		}

		#endregion //Log Entry Methods

		#region Private Methods
		
		private static void OnNewUnityLog(string logString, string stackTrace, LogType logType)
		{
			if (s_channels.Count == 0)
			{
				UnityEngine.Debug.LogError("AlleTroDebug no inicializado. Llame a Init() al comienzo del programa.");
				return;
			}

			// Each callback caused by NewLogMessage uses up one pending count and is not stored
			// again.
			if (s_pendingUnityLogs > 0)
				s_pendingUnityLogs--;
			else {
				StackTrace stackTrace1 = new StackTrace();
				// The last frame is the outermost one on the stack. With 5 frames this is index 4.
				int index = stackTrace1.FrameCount - 1;
				var className = "NoClass";
				var fileName = String.Empty;
				var lineNo = 0;
				if (index >= 0)
				{
					className = stackTrace1.GetFrame(index).GetMethod().ReflectedType.Name + "." + stackTrace1.GetFrame(index).GetMethod().Name;
					fileName = stackTrace1.GetFrame(index).GetFileName();
					lineNo = stackTrace1.GetFrame(index).GetFileLineNumber();
				}
				// Unity-originated messages all go to the default channel, and they keep the stack
				// trace string Unity supplied.
				LogEntry entry = new LogEntry(s_logEntries.Count, logType, ChnDefault, logString, className, fileName, lineNo, stackTrace);
				s_logEntries.Add(entry);

				if (OnNewLogEntry != null)
				{
					OnNewLogEntry(entry);
				}
			}
		}

		[Conditional("ALLETRO_CONSOLE")]
		[Conditional("ALLETRO_LOG")]
		private static void NewLogMessage(string channel, string currentClass, string msg, LogType logType)
		{
			if (s_channels.Count == 0)
			{
				UnityEngine.Debug.LogError("AlleTroDebug no inicializado. Llame a Init() al comienzo del programa.");
				return;
			}

			string file = string.Empty;
			int line = 0;

			// Passing true captures file names and line numbers for the frames.
			StackTrace stackTrace = new StackTrace(true);
			// Frame 0 is this method and frame 1 its caller, so frame 2 is the caller's caller.
			// Shallow stacks are clamped; for example, with 2 frames, i is 1.
			int i = Mathf.Min(stackTrace.FrameCount - 1, 2);
			if (i >= 0)
			{
				StackFrame secondStackFrame = stackTrace.GetFrame(i);
				file = secondStackFrame.GetFileName();
				line = secondStackFrame.GetFileLineNumber();
			}

			string fullStackTrace = string.Empty;
			// The stored trace runs from the chosen frame out to the outermost frame, one frame
			// per line.
			for (int j = i; j < stackTrace.FrameCount; ++j)
			{
				StackFrame fullStackFrame = stackTrace.GetFrame(j);
				fullStackTrace += fullStackFrame.ToString() + "\n";
			}

			LogEntry logEntry = new LogEntry(s_logEntries.Count, logType, channel, msg, currentClass, file, line,
				fullStackTrace);
			string m = FormatLog(logEntry);
			// The count rises before the Unity call, because that call raises logMessageReceived.
			// Otherwise the echo would be stored as a duplicate default-channel entry, and the
			// leftover count would swallow a later genuine Unity message.
			s_pendingUnityLogs++;
			switch (logType)
			{
				case LogType.Warning:
					UnityEngine.Debug.LogWarning(m);
					break;
				case LogType.Error:
					UnityEngine.Debug.LogError(m);
					break;
				// Asserts are sent to the Unity console as errors, while Exception and plain Log
				// types fall through to Debug.Log.
				case LogType.Assert:
					UnityEngine.Debug.LogError(m);
					break;
				default:
					UnityEngine.Debug.Log(m);
					break;
			}

			// The entry is stored after the Unity call, and the skipped echo adds nothing, so the
			// index taken from Count still matches its position.
			s_logEntries.Add(logEntry);

			if (OnNewLogEntry != null)
			{
				OnNewLogEntry(logEntry);
			}

			// Assert listeners are notified after the general new-entry listeners, and only for
			// the Assert type.
			if (logType == LogType.Assert && OnAssert != null)
			{
				OnAssert(msg);
			}
		}
		
		private static string FormatLog(LogEntry logEntry)
		{
			Color c = Color.black;
			// For an unregistered channel, TryGetValue yields the default color, which ColorToHex
			// prints as "#000000".
			s_channels.TryGetValue(logEntry.Channel, out c);
			return FormatLog(logEntry, c);
		}

		private static string FormatLog(LogEntry logEntry, Color color)
		{
			// Produces Unity rich text, for example "[00:01:15:500 #0000123]
			// <color=#FF0000>[CORE]</color> [Player.Update] hello".
			return string.Format("[{0}] <color={4}>[{1}]</color> [{2}] {3}", logEntry.Time,
				logEntry.Channel, logEntry.ClassName, logEntry.Text, ColorToHex(color));
		}

		private static string ColorToHex(Color color)
		{
			// Color32 turns each 0..1 float channel into a byte, so Color(1, 0, 0) gives
			// "#FF0000". Alpha is left out of the string.
			var usefulPrecission = (Color32) color;
			return "#" + usefulPrecission.r.ToString("X2") + usefulPrecission.g.ToString("X2") +
			       usefulPrecission.b.ToString("X2");
		}

		private static string GetCurrentClass()
		{
			var stackTrace = new StackTrace();
			// Frame 2 is the caller of this method's caller, returned as "Type.Method". "NoClass"
			// is returned only when the trace has no frames.
			var stackIndex = Mathf.Min(stackTrace.FrameCount - 1, 2);
			if (stackIndex < 0) return "NoClass";
			return stackTrace.GetFrame(stackIndex).GetMethod().ReflectedType.Name + "." +
			       stackTrace.GetFrame(stackIndex).GetMethod().Name;
		}
		
		#endregion //Private Methods
	}

	#endregion //AlleTroDebug Class
}
