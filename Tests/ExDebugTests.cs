/*
 * Checks ExDebug's channel and level filtering, its log cache and its log store by what the
 * engine's log receives. The switches are shared statics, so each test puts back, in finally, the
 * values the other tests expect to find.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class ExDebugTests : Scene
{
	[Fact]
	public void ChannelsAndSwitchesDecideWhatIsSentButErrorsAlwaysGo()
	{
		try
		{
			// Engineer31 is expected off at the start, while Fight is switched off by hand below.
			Assert.False(ExDebug.CheckChan(ExDebug.Chan.Engineer31));
			ExDebug.SetLogChan(ExDebug.Chan.Engineer31, true);
			Assert.True(ExDebug.CheckChan(ExDebug.Chan.Engineer31));
			ExDebug.SetLogChan(ExDebug.Chan.Fight, false);
			Assert.Empty(Logged(() => ExDebug.Log("fight", ExDebug.Chan.Fight)));
			Assert.Single(Logged(() => ExDebug.Log("engineer", ExDebug.Chan.Engineer31)));

			ExDebug.EnableLogNormal = false;
			ExDebug.EnableLogWarning = false;
			ExDebug.SetAllLogChan(false);
			// With normal and warning output and every channel off, only the error should reach
			// the log, sent with type Error.
			List<string> sent = Logged(() => { ExDebug.Log("n"); ExDebug.LogWarning("w"); ExDebug.LogError("e"); });
			Assert.Single(sent);
			Assert.StartsWith("Error:e", sent[0]);
		}
		finally
		{
			ExDebug.SetAllLogChan(true);
			ExDebug.EnableLogNormal = true;
			ExDebug.EnableLogWarning = true;
		}
	}

	[Fact]
	public void TheLogCallbackCachesTheLatestMessagesUpToCacheLogMax()
	{
		// The cache fills only through this callback, so it is hooked onto logMessageReceived for
		// this test alone.
		Application.logMessageReceived += ExDebug.OnLogCallback;
		ExDebug.EnableCacheLog = true;
		ExDebug.CacheLogMax = 3;
		ExDebug.CahceLogs.Clear();
		try
		{
			for (int i = 1; i <= 5; i++)
				ExDebug.Log("message " + i);
			Assert.Equal(3, ExDebug.CahceLogs.Count);
			// With a maximum of 3 after 5 messages, the oldest two are dropped, leaving messages
			// 3, 4 and 5 in order.
			Assert.StartsWith("message 5", ExDebug.CahceLogs[2]);
			Assert.DoesNotContain(ExDebug.CahceLogs, l => l.StartsWith("message 1"));
		}
		finally
		{
			Application.logMessageReceived -= ExDebug.OnLogCallback;
			ExDebug.EnableCacheLog = false;
			ExDebug.CacheLogMax = 6;
		}
	}

	[Fact]
	public void WriteLogStoreWritesTheStoreUnderPersistentDataPath()
	{
		ExDebug.LogStore("boot", "step one", ExDebug.Chan.Default, true, false);
		ExDebug.WriteLogStore("boot");
		string text = File.ReadAllText(Path.Combine(Application.persistentDataPath, "LogStore", "boot.txt"));
		// No frame runs between LogStore and the assertion, so the stored line carries the current
		// frame count.
		Assert.Contains("step one Frame:" + Time.frameCount, text);
		Assert.Contains("WriteOver", text);
	}
}
