/*
 * Runs the whole boot, from a StartGame scene object to the DownLoad module's DownLoadStart,
 * against GameServer instances on free loopback ports. Each test gets a copy of the built
 * Resources whose Config.txt points the center at a chosen port. The tests cover a first run that
 * downloads the module and a second run that loads it from persistentDataPath, an unreachable
 * center and a reply that is not JSON, the TestFlag, TestNet and iPhone switches, BootText's
 * lookups and GamePluginManager's return codes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using LitJson;
using UnityEngine;
using Utility;
using Xunit;

public class StartGameTests : Scene
{
	static readonly string Www = Path.Combine(AppContext.BaseDirectory, "www");

	static int FreePort()
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		// Port 0 lets the system choose a free port, which is read back and released so that a
		// server can take it later.
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	static string ConfigFor(int port)
	{
		return "{\"CenterUrl\":\"http://127.0.0.1:" + port + "/center\",\"Channel\":\"test\"}";
	}

	// The built Resources, with a Config.txt whose center is at port.
	string ResourcesFor(int port)
	{
		// The copy goes into the test's own temporary folder, so the built Resources stay
		// unchanged.
		string folder = Path.Combine(Temp, "Resources");
		foreach (string file in Directory.GetFiles(Resources.folder, "*", SearchOption.AllDirectories))
		{
			string copy = Path.Combine(folder, Path.GetRelativePath(Resources.folder, file));
			Directory.CreateDirectory(Path.GetDirectoryName(copy));
			File.Copy(file, copy);
		}
		// Written after the copy, this Config.txt replaces the built one.
		File.WriteAllText(Path.Combine(folder, "Config.txt"), ConfigFor(port));
		return folder;
	}

	static GameServer Serve(int port)
	{
		return new GameServer("http://127.0.0.1:" + port, Www);
	}

	static GameObject StartScene()
	{
		GameObject go = new GameObject("StartGame");
		go.AddComponent<StartGame>();
		return go;
	}

	// The boot has ended when DownLoadStart has taken a new hand-off and the overlay is hidden.
	static void RunToDownLoadStart(JsonData previous)
	{
		RunUntil(() => !ReferenceEquals(GamePluginManager.GetShareData("CVersion"), previous)
			&& Find("loadRoot")?.activeSelf == false);
	}

	[Fact]
	public void FirstRunDownloadsTheModuleAndSecondRunLoadsItFromPersistentDataPath()
	{
		int port = FreePort();
		Resources.folder = ResourcesFor(port);
		// With the cache on, the test can later find the "module started" line that
		// DownLoadStart.PStart logs.
		ExDebug.EnableCacheLog = true;
		using (GameServer server = Serve(port))
		{
			try
			{
				StartScene();
				RunToDownLoadStart(GamePluginManager.GetShareData("CVersion"));
			}
			finally
			{
				ExDebug.EnableCacheLog = false;
			}
			string dll = Path.Combine(Application.persistentDataPath, "Dll/DownLoad.bytes");
			// The module is fetched once and saved byte for byte, and the saved Version.txt
			// records DownLoad at version 2.
			Assert.Contains("/Dll/DownLoad.bytes", server.Requests);
			Assert.Equal(File.ReadAllBytes(Path.Combine(Www, "Dll/DownLoad.bytes")), File.ReadAllBytes(dll));
			JsonData saved = JsonMapper.ToObject(File.ReadAllText(Path.Combine(Application.persistentDataPath, "Version.txt")));
			Assert.Equal(2, saved["DownLoad"].ToInt32());
			Assert.Equal(2, GamePluginManager.GetShareData("CVersion")["DownLoad"].ToInt32());
			// urlResource in the hand-off is GameServer's own address, which it sends in its
			// initParam reply.
			Assert.Equal(Application.persistentDataPath, GamePluginManager.GetShareData("DataPath").ToString());
			Assert.Equal("http://127.0.0.1:" + port, GamePluginManager.GetShareData("UrlForm")["urlResource"].ToString());
			Assert.Contains(ExDebug.CahceLogs, l => l.Contains("module started"));

			// Clearing the request log keeps the second boot's requests apart from the first's.
			server.Requests.Clear();
			List<string> logged = Logged(() =>
			{
				StartScene();
				RunToDownLoadStart(GamePluginManager.GetShareData("CVersion"));
			});
			// On the second run the version file is still fetched but the module is not, and no
			// "no find" error is logged, so the module came from persistentDataPath.
			Assert.Contains("/Version.txt", server.Requests);
			Assert.DoesNotContain("/Dll/DownLoad.bytes", server.Requests);
			Assert.DoesNotContain(logged, e => e.StartsWith("Error:") && e.Contains("no find"));
			Assert.Equal(2, GamePluginManager.GetShareData("CVersion")["DownLoad"].ToInt32());
		}
	}

	[Fact]
	public void AnUnreachableCenterShowsTheBoxAndRetryGoesOnOnceTheServerAnswers()
	{
		int port = FreePort();
		Resources.folder = ResourcesFor(port);
		// Read before the boot, since the hand-off comes only after the retry.
		JsonData previous = GamePluginManager.GetShareData("CVersion");
		StartScene();
		// No server listens on the port yet, so the center request fails and the box opens.
		RunUntil(() => Find("boxRoot")?.activeSelf == true);
		Assert.Equal("网络异常", Find("BoxText").GetComponent<GUIText>().text);
		Assert.Equal("重试", Find("SureBtnText").GetComponent<GUIText>().text);
		// The server starts only now, so the retry reaches it.
		using (GameServer server = Serve(port))
		{
			Click("surBtnSp");
			RunToDownLoadStart(previous);
			Assert.False(Find("boxRoot").activeSelf);
			Assert.Contains(server.Requests, r => r.StartsWith("/center?act=initParam"));
		}
	}

	[Fact]
	public void ACenterReplyThatIsNotJsonShowsTheBox()
	{
		string center = Path.Combine(Temp, "center");
		File.WriteAllText(center, "<html>maintenance</html>");
		Resources.folder = ResourcesFor(FreePort());
		File.WriteAllText(Path.Combine(Resources.folder, "Config.txt"), "{\"CenterUrl\":\"file://" + center + "\",\"Channel\":\"test\"}");
		StartScene();
		RunUntil(() => Find("boxRoot")?.activeSelf == true);
	}

	[Fact]
	public void TestFlagTestNetAndTheIPhoneConfigChangeTheBoot()
	{
		int center = FreePort();
		int resource = FreePort();
		// The Resources copy names a port nobody serves, so the initParam request reaching
		// centerServer shows that the StreamingAssets Config.txt was read.
		Resources.folder = ResourcesFor(FreePort());
		Application.streamingAssetsPath = Path.Combine(Temp, "StreamingAssets");
		Directory.CreateDirectory(Application.streamingAssetsPath);
		File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "Config.txt"), ConfigFor(center));
		Directory.CreateDirectory(Application.persistentDataPath);
		// An empty TestFlag.txt is expected to add flag=1 to the initParam request.
		File.WriteAllText(Path.Combine(Application.persistentDataPath, "TestFlag.txt"), "");
		File.WriteAllText(Path.Combine(Application.persistentDataPath, "TestNet.txt"),
			"{\"Url\":\"http://127.0.0.1:" + resource + "\",\"Num\":7}");
		Application.platform = RuntimePlatform.IPhonePlayer;
		try
		{
			using (GameServer centerServer = Serve(center))
			using (GameServer resourceServer = Serve(resource))
			{
				StartScene();
				RunToDownLoadStart(GamePluginManager.GetShareData("CVersion"));
				Assert.Contains(centerServer.Requests, r => r.Contains("act=initParam") && r.Contains("flag=1"));
				Assert.DoesNotContain("/Version.txt", centerServer.Requests);
				Assert.Contains("/Version.txt", resourceServer.Requests);
				Assert.Equal(7, GamePluginManager.GetShareData("TestNet").ToInt32());
			}
		}
		finally
		{
			// The platform is static, so it is put back for the other tests.
			Application.platform = RuntimePlatform.LinuxPlayer;
		}
	}

	[Fact]
	public void BootTextPrefersPersistentDataPathFallsBackToTheDefaultLanguageAndGivesEmptyForAnUnknownKey()
	{
		// "xx" has no texts of its own, so lookups fall back to the default language, and an
		// unknown key gives an empty string.
		BootText fallback = new BootText("xx");
		Assert.Equal("正在检查版本...", fallback.Get("VersionChecking"));
		Assert.Equal(string.Empty, fallback.Get("NoSuchKey"));

		Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "Csv"));
		// A Csv/BootText file in persistentDataPath overrides the built text for its keys.
		File.WriteAllText(Path.Combine(Application.persistentDataPath, "Csv/BootText"), "{\"VersionChecking\":\"updated\"}");
		Assert.Equal("updated", new BootText(string.Empty).Get("VersionChecking"));
	}

	[Fact]
	public void GamePluginManagerRunsTheLoadedModuleAndReportsWhatIsMissing()
	{
		// The module's bytes are loaded under the name DownLoadCopy, which LoadAndRunPlugin then
		// looks up.
		Assert.NotNull(GamePluginManager.AssemblyLoad("DownLoadCopy", File.ReadAllBytes(Path.Combine(Www, "Dll/DownLoad.bytes"))));
		JsonData arg = new JsonData();
		arg["PluginTest"] = 5;
		// 0 means the type was found and run; DownLoadStart.PStart copies each key of arg into the
		// share data, so PluginTest becomes 5.
		Assert.Equal(0, GamePluginManager.LoadAndRunPlugin("DownLoadCopy", "DownLoadStart", arg));
		Assert.Equal(5, GamePluginManager.GetShareData("PluginTest").ToInt32());
		// -1 for an assembly name never loaded, -2 for a type missing from a loaded assembly.
		Assert.Equal(-1, GamePluginManager.LoadAndRunPlugin("NeverLoaded", "DownLoadStart"));
		Assert.Equal(-2, GamePluginManager.LoadAndRunPlugin("DownLoadCopy", "NoSuchType"));
	}
}
