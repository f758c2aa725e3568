/*
 * Drives the static Loading overlay with 0.1 s frames and reads what it shows from the GUIText
 * objects it places in the scene. The tests cover the progress bar and Hide's callback, the
 * cycling tips, where the background image comes from, the box buttons, and the spinner and box
 * when no bar was built. Text and Enabled use First, so they throw when no matching component is
 * in the scene.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Utility;
using Xunit;

public class LoadingTests : Scene
{
	static string Text(string name)
	{
		return EngineLoop.Objects.Select(g => g.GetComponent<GUIText>()).First(t => t != null && t.name == name).text;
	}

	static bool Enabled()
	{
		return EngineLoop.Objects.Select(g => g.GetComponent<Loading>()).First(l => l != null).enabled;
	}

	[Fact]
	public void TheBarClimbsToItsTargetAndHideFillsItThenCallsBackOnce()
	{
		Loading.LoadingProgressText = "LOADING...";
		Loading.Show(0.3f);
		Assert.Equal(0f, Loading.CurrentProgress);
		int frames = 0;
		RunUntil(() => { frames++; return Loading.CurrentProgress >= 0.3f; });
		// More than two frames shows that the bar climbs towards its target over time rather than
		// jumping there.
		Assert.True(frames > 2);
		Assert.Equal("LOADING...30%", Text("Loading"));

		List<object> calls = new List<object>();
		Loading.Hide(false, calls.Add, "done");
		// Hide doesn't call back at once; the callback comes one frame after loadRoot has been
		// deactivated.
		Assert.Empty(calls);
		RunUntil(() => !Find("loadRoot").activeSelf);
		EngineLoop.Tick(0.1f);
		Assert.Equal(new object[] { "done" }, calls);
		Assert.Equal(1f, Loading.CurrentProgress);
		Assert.False(Enabled());
	}

	[Fact]
	public void TipsCycleEachOnceAndTheProgressTextShowsWhenThereAreNone()
	{
		string[] tips = { "a", "b", "c" };
		Loading.Show(0f, tips);
		List<string> shown = new List<string>();
		RunUntil(() =>
		{
			// A tip is recorded each time the shown text changes to a new non-empty value, so four
			// records mean one full round and the start of the next.
			if (Text("Tips") != shown.LastOrDefault() && Text("Tips") != string.Empty)
				shown.Add(Text("Tips"));
			return shown.Count == 4;
		});
		// Sorted, the first three must be exactly the three tips, so each tip shows once per
		// round.
		Assert.Equal(tips, shown.Take(3).OrderBy(t => t));
		Assert.Equal(shown[0], shown[3]);

		Loading.Tips = null;
		Loading.ProText = "checking";
		Assert.Equal("checking", Text("Tips"));
	}

	[Fact]
	public void ABackgroundBundleInPersistentDataPathWinsOverResources()
	{
		Loading.Show(0f, "x", "Loading_back");
		GUITexture bg = Find("BG").GetComponent<GUITexture>();
		// With no bundle in persistentDataPath, the background is the texture from Resources under
		// loading/.
		Assert.Same(Resources.Load<Texture>("loading/Loading_back"), bg.texture);

		string bundle = Path.Combine(Application.persistentDataPath, "loading", "Loading_bg.unity3d");
		Directory.CreateDirectory(Path.GetDirectoryName(bundle));
		using (ZipArchive zip = ZipFile.Open(bundle, ZipArchiveMode.Create))
			zip.CreateEntry("Loading_bg.png");
		Loading.BackSp = "Loading_bg";
		RunUntil(() => bg.texture.name == "Loading_bg");
		// The zip written above holds an entry named Loading_bg, so the texture now comes from
		// that bundle and not from Resources.
		Assert.NotSame(Resources.Load<Texture>("loading/Loading_bg"), bg.texture);
	}

	[Fact]
	public void BoxButtonsCallTheirCallbacksAndAClickElsewhereCallsNone()
	{
		Loading.Hide(true);
		Loading.HideRot();
		List<string> calls = new List<string>();
		Loading.ShowBox("text", "sure", "back", arg => calls.Add("sure " + arg), arg => calls.Add("back " + arg), 7);
		Assert.Equal("text", Text("BoxText"));
		Assert.Equal("sure", Text("SureBtnText"));
		Assert.Equal("back", Text("BackBtnText"));
		Assert.True(Enabled());

		// Pixel 10,10 lies outside both buttons, so this click must call neither callback.
		Input.QueueClick(10, 10);
		EngineLoop.Tick(0.1f);
		Click("surBtnSp");
		EngineLoop.Tick(0.1f);
		Click("backBtnSp");
		EngineLoop.Tick(0.1f);
		// Inside the drawn button (110 x 60 pixels at 1280 x 720), near its corner.
		Vector3 sure = Find("surBtnSp").transform.position;
		Input.QueueClick(sure.x * Screen.width + 50, sure.y * Screen.height + 25);
		EngineLoop.Tick(0.1f);
		// Each button's callback is given the 7 passed to ShowBox, and the first click called
		// nothing.
		Assert.Equal(new[] { "sure 7", "back 7", "sure 7" }, calls);

		Loading.HideBox();
		Assert.False(Enabled());
	}

	[Fact]
	public void TheSpinnerAndTheBoxWorkWhenTheBarWasNeverBuilt()
	{
		// As in a new process, where no bar was ever built.
		typeof(Loading).GetField("mPro", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		Loading.ShowRot(100);
		Assert.True(Enabled());
		Loading.HideRot();

		List<object> calls = new List<object>();
		Loading.ShowBox("text", "sure", "back", null);
		Loading.Hide(false, calls.Add, "hidden");
		// Unlike the first test, the callback is expected at once, without a frame, when no bar
		// exists.
		Assert.Equal(new object[] { "hidden" }, calls);
		Loading.HideBox();
		Assert.False(Enabled());
	}
}
