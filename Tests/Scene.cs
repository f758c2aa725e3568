using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts on an empty scene with its own persistentDataPath, and runs the stand-in's frames.
public abstract class Scene : IDisposable
{
	protected readonly string Temp = Directory.CreateTempSubdirectory("boot-test").FullName;

	protected Scene()
	{
		foreach (GameObject go in EngineLoop.Objects.ToList())
			UnityEngine.Object.Destroy(go);
		Application.persistentDataPath = Path.Combine(Temp, "persistent");
		Resources.folder = Path.Combine(AppContext.BaseDirectory, "Resources");
	}

	public void Dispose()
	{
		Directory.Delete(Temp, true);
	}

	// Frames of 0.1 s until done holds; the short sleep lets the WWW requests finish.
	protected static void RunUntil(Func<bool> done, int maxFrames = 600)
	{
		for (int i = 0; i < maxFrames && !done(); i++)
		{
			EngineLoop.Tick(0.1f);
			Thread.Sleep(2);
		}
		Assert.True(done(), "not reached within " + maxFrames + " frames");
	}

	// What the engine's log received while run ran, as "type:condition".
	protected static List<string> Logged(Action run)
	{
		List<string> logged = new List<string>();
		Application.LogCallback record = (condition, trace, type) => logged.Add(type + ":" + condition);
		Application.logMessageReceived += record;
		try { run(); } finally { Application.logMessageReceived -= record; }
		return logged;
	}

	protected static GameObject Find(string name)
	{
		return EngineLoop.Objects.FirstOrDefault(g => g.name == name);
	}

	// A click at the centre of the named object, in screen pixels.
	protected static void Click(string name)
	{
		Vector3 p = Find(name).transform.position;
		Input.QueueClick(p.x * Screen.width, p.y * Screen.height);
	}
}
