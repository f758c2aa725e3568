/*
 * Routes game log messages through Unity's Debug output with per-channel filtering by bitmask,
 * on/off switches per severity, and a timestamp, thread id and optional stack trace appended by
 * MakeLog. Normal logs must pass both EnableLogNormal and CheckChan, warnings check only
 * EnableLogWarning, and errors are always emitted. A separate rolling cache keeps recent message
 * texts, filled only when OnLogCallback or PopCacheLog is called. LogStore gathers decorated lines
 * in memory under a name until WriteLogStore writes them to text files and drops them. All of this
 * state is static and shared by every caller.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;
using System.Text;
using System.Threading;

public class ExDebug {
	//off chan that will not be log
	static int m_EnableLogChan = int.MaxValue;
	static bool mEnableLogNormal = true;
	static bool mEnableLogWarning = true;
	static bool mEnableShowStrace = true;

	/// <summary>
	/// Upper bound on cached entries; once reached, each new entry evicts the oldest.
	/// </summary>
	static int mCacheLogMax = 6;
	static bool mEnableCacheLog = false;
	static List<string> mCacheLogs = new List<string>();

	static bool mEnableLogStore = true;
	static Dictionary<string, List<string>> mLogStoreDict = new Dictionary<string, List<string>>();

	public enum Chan{
		Default = 0,
		Resource=1,
		UIBase=2,
		Task=3,

		Login=4,
		Guide=5,
		Activity=6,
		Anim=7,
		Fight=8,
		Tool=9,

		Engineer0=10,
		Engineer1=11,
		Engineer2=12,
		Engineer3=13,
		Engineer4=14,
		Engineer5=15,
		Engineer6=16,
		Engineer7=17,
		Engineer8=18,
		Engineer9=19,

		Engineer10=20,
		Engineer11=21,
		Engineer12=22,
		Engineer13=23,
		Engineer14=24,
		Engineer15=25,
		Engineer16=26,
		Engineer17=27,
		Engineer18=28,
		Engineer19=29,
		Engineer20=30,
		Engineer31=31,
	}


	public static bool CheckChan(Chan chan)
	{
		// For example, Fight is 8, so this tests bit mask 256.
		if((m_EnableLogChan&(1 <<(int)chan) ) != 0)
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	public static void SetAllLogChan(bool enable)
	{
		if(enable)
		{
			m_EnableLogChan = int.MaxValue;
		}
		else
		{
			m_EnableLogChan = 0;
		}
	}

	public static void SetLogChan(Chan chan,bool enable)
	{
		// Bits change only when the requested state differs from the current one, so the XOR below
		// always clears a set bit and never sets a cleared one.
		if(enable != CheckChan(chan))
		{
			if(enable)
			{
				m_EnableLogChan |= (1 <<(int)chan);
			}
			else
			{
				m_EnableLogChan ^= (1 << (int)chan);
			}
		}
	}

	public static bool EnableLogNormal
	{
		set
		{
			mEnableLogNormal = value;
		}
		get
		{
			return mEnableLogNormal;
		}
	}

	public static bool EnableLogWarning
	{
		set
		{
			mEnableLogWarning = value;
		}
		get
		{
			return mEnableLogWarning;
		}
	}

	public static bool EnableShowStrace
	{
		set
		{
			mEnableShowStrace = value;
		}
		get
		{
			return mEnableShowStrace;
		}
	}



	//logcallback cache log
	public static void OnLogCallback(string condition, string stackTrace, LogType t)
	{
		PopCacheLog(condition);
	}
		
	public static string MakeLog(string log,bool showStrace)
	{
		string threadId = Thread.CurrentThread.ManagedThreadId.ToString();
		// Month-day and time to the millisecond; the year is left out.
		string time = DateTime.Now.ToString("MM-dd HH:mm:ss fff");
		log += "\n\t[" + time + "]{thread:" + threadId + "}";
		if(showStrace && EnableShowStrace)
		{
			// StackTrace(true) asks for file and line details, and the trace starts at this
			// method, so MakeLog itself is its first frame.
			log += "\n\t(** " + new System.Diagnostics.StackTrace(true) + " ** )\n";
		}
		else
		{
			log += "\n";
		}
		return log;
	}

	public static string Colorize(string log,string color)
	{
		//#color
		log = "<color=#" + color+">" + log + "</color>";
		return log;
	}

	public static int CacheLogMax
	{
		set
		{
			mCacheLogMax = value;
		}
		get
		{
			return mCacheLogMax;
		}
	}

	public static bool EnableCacheLog
	{
		set{
			mEnableCacheLog = value;
		}
		get
		{
			return mEnableCacheLog;
		}
	}

	public static List<string> CahceLogs
	{
		get
		{
			return mCacheLogs;
		}
	}
	
	public static void PopCacheLog(string text)
	{
		// With caching off the text is discarded, not queued for later.
		if(!EnableCacheLog) return ;

		// With the max at 6, the seventh call removes index 0 before adding, keeping six entries.
		if(mCacheLogs.Count >= CacheLogMax) mCacheLogs.RemoveAt(0);

		mCacheLogs.Add(text);
	}

	public static void Log(string log)
	{
		Log(log,Chan.Default,false);
	}
	
	public static void Log(string log,Chan chan)
	{
		Log(log,chan,false);
	}

	public static void Log(string log,Chan chan,bool showStrace)
	{
		if(!EnableLogNormal || !CheckChan(chan))
		{
			return ;
		}
		log = MakeLog(log,showStrace);
		Debug.Log(log);
	}
	
	public static void Log(string log,string color)
	{
		Log(log,color,Chan.Default,false);
	}
	
	public static void Log(string log,string color,Chan chan)
	{
		Log(log,color,chan,false);
	}
	
	public static void Log(string log,string color,Chan chan,bool showStrace)
	{
		if(!EnableLogNormal || !CheckChan(chan))
		{
			return ;
		}
		// The color wraps only the message, so the timestamp and trace appended next stay
		// uncolored.
		log = Colorize(log,color);
		log = MakeLog(log,showStrace);
		Debug.Log(log);
	}

	public static bool LogIf(bool condition,string log)
	{
		return LogIf(condition,log,Chan.Default,false);
	}

	public static bool LogIf(bool condition,string log,Chan chan)
	{
		return LogIf(condition,log,chan,false);
	}

	/// <summary>
	/// Returns the condition unchanged, so a call can sit inside an if test and log only when the
	/// branch is taken.
	/// </summary>
	public static bool LogIf(bool condition,string log,Chan chan,bool showStrace)
	{

		if(condition)
		{
			Log(log,chan,showStrace);
		}
		return condition;
	}


	public static void LogWarning(string log)
	{
		LogWarning(log,false);
	}

	public static void LogWarning(string log,bool showStrace)
	{
		if(!EnableLogWarning)
		{
			return ;
		}

		log = MakeLog(log,showStrace);
		Debug.LogWarning(log);
	}

	public static bool LogWarningIf(bool condition,string log)
	{
		return LogWarningIf(condition, log,false);
	}

	public static bool LogWarningIf(bool condition,string log,bool showStrace)
	{
		if(condition)
		{
			LogWarning(log,showStrace);
		}
		return condition;
	}

	public static void LogError(string log)
	{
		LogError(log, false);
	}

	/// <summary>
	/// No switch or channel is checked, so errors always reach Debug.LogError.
	/// </summary>
	public static void LogError(string log,bool showStrace)
	{
		log = MakeLog(log,showStrace);
		Debug.LogError(log);
	}

	public static bool LogErrorIf(bool condition,string log)
	{
		return LogErrorIf(condition, log, false);
	}
	
	public static bool LogErrorIf(bool condition,string log,bool showStrace)
	{
		if(condition)
		{
			LogError(log,showStrace);
		}
		return condition;
	}

	public static bool EnableLogStore
	{
		set
		{
			mEnableLogStore = value;
		}
		get
		{
			return mEnableLogStore;
		}
	}

	/// <summary>
	/// The frame number is added before MakeLog, so it sits on the message line ahead of the
	/// timestamp.
	/// </summary>
	public static void LogStore(string name,string str,Chan chan = Chan.Default,bool showFrame = true,bool showStrace = true)
	{

		if(!EnableLogStore || !CheckChan(chan))
		{
			return ;
		}
		if(!mLogStoreDict.ContainsKey(name))
		{
			// A list is created on first use of a name; later calls append to it.
			mLogStoreDict[name] = new List<string>();
		}
		
		if(showFrame)
		{
			str += " Frame:" + Time.frameCount;
		}

		str = MakeLog(str,showStrace);
		
		mLogStoreDict[name].Add(str);
	}

	public static void LogStore(uint id,string str,Chan chan = Chan.Default,bool showFrame = true,bool showStrace = true)
	{
		// An id is keyed by its decimal text, so id 42 and the name "42" share one list.
		LogStore(id.ToString(),str,chan,showFrame,showStrace);
	}

	public static void WriteLogStore(string name = null)
	{
		if(mLogStoreDict.Count == 0)
		{
			Debug.Log("WriteLogStore is Empty");
			return ;
		}

		// The given name must already be a key; only its list is written and removed.
		if(name != null)
		{
			WriteStringList(name,mLogStoreDict[name]);	
			mLogStoreDict.Remove(name);
			return ;
		}

		foreach(KeyValuePair<string,List<string>> each in mLogStoreDict)
		{
			WriteStringList(each.Key,each.Value);
		}
		
		// Cleared after the loop because the dictionary cannot change while it is enumerated.
		mLogStoreDict.Clear();
	}

	public static void WriteStringList(string name,List<string> strList,string path = null)
	{
		if(path == null)
		{
			// Defaults to a LogStore folder under Unity's persistent data path.
			path = Application.persistentDataPath + "/LogStore";
		}

		if(!Directory.Exists(path)) Directory.CreateDirectory(path);

		string fullPath  = path +"/" + name + ".txt";
		// FileMode.Create replaces any existing file, so writing a name again discards its earlier
		// output.
		FileStream fs = new FileStream(fullPath, FileMode.Create, FileAccess.Write);
		using(fs)
		{
			StreamWriter sw = new StreamWriter(fs,Encoding.UTF8);
			using(sw)
			{
				foreach(string each in strList)
				{
					sw.WriteLine(each);
				}
				// Footer line that marks where this list's output ends in the file.
				sw.WriteLine("\n\n---------------WriteOver-------------------\n\n");
			}
		}

		Debug.Log("WriteStringList Over:" + fullPath);
	}
}
