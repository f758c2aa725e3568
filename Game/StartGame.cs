/*
 StartGame.cs
 放到遊戲入口的 StartGame場景
*/

using System;
using System.IO;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Utility;
using System.Diagnostics;
using LitJson;

public class StartGame : MonoBehaviour
{
	//版本號
	const string m_VersionName = "Version.txt";
	//下載的程式碼
	const string m_DownLoadDllName = "DownLoad.bytes";
	//配置
	const string m_ConfigName = "Config.txt";
	
	//伺服器版本號
	string m_SVersionURL;
	//本地版本號
	string m_CVersionPath;
	
	//讀Code DLL的路徑
	string m_DownLoadDllURL;
	string m_CDownLoadDllPath;

	string m_TestFlagPath;
	string m_TestNetPath;
	
	byte[] m_DownLoadDll;
	
	/// <summary>
	/// Static JSON state shared by the boot steps; StartMoudle packs it into one object for the
	/// DownLoadStart plugin, then Clear drops it.
	/// </summary>
	static JsonData m_SVersionJd = null;
	static JsonData m_CVersionJd = null;
	static JsonData m_ConfigJd = null;
	static JsonData m_UrlFormJd = null;
	static JsonData m_BootTextJd = null;
	static JsonData m_TestNetJd = null;
	
	//禁止快取版本的請求 Header
	static Dictionary<string, string> m_noCacheHeader = new Dictionary<string, string>(){ { "Cache-Control", "no-cache" }};
	
	/// <summary>
	/// Chooses between loading DownLoadStart from assembly bytes and finding the type among loaded
	/// code; nothing in this class changes it.
	/// </summary>
	static bool m_IsLoadDll = true;

	static string DataPath = string.Empty;

	// Use this for initialization
	void Start ()
	{
		DataPath = Application.persistentDataPath;
		Application.logMessageReceived += ExDebug.OnLogCallback;

		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		string language = string.Empty;
		BootText bootText = new BootText(language);
		m_BootTextJd = bootText.Json;

		Loading.LoadingProgressText = bootText.Get("LoadingProgress");
		Loading.Show(0, bootText.Get("VersionChecking"));
		Loading.Progress = 0.2f;
		GamePluginManager.InitStartGame(this);
		// Start only begins the chain; each ExeCallBack step starts the next one, either directly
		// or from a coroutine once its download ends.
		ExeCallBack(ExeOrder.Exe0_ReadLocalConfig);
	}
	
	void SetNoBackupFlagRecursive(DirectoryInfo dirInfo)
	{
		FileInfo[] fileInfos = dirInfo.GetFiles();
		foreach (FileInfo fileInfo in fileInfos)
		{
		}
		DirectoryInfo[] childDirInfos = dirInfo.GetDirectories();
		foreach (DirectoryInfo childDirInfo in childDirInfos)
		{
			SetNoBackupFlagRecursive(childDirInfo);
		}
	}

	/// <summary>
	/// Runs after the plugin has received the packed object, releasing the version, config and DLL
	/// bytes held here and in the statics.
	/// </summary>
	void Clear()
	{
		m_SVersionJd = null;
		m_CVersionJd = null;
		m_ConfigJd = null;
		m_UrlFormJd = null;
		m_BootTextJd = null;
		m_TestNetJd = null;
		
		m_SVersionURL = null;
		m_CVersionPath = null;
		
		m_DownLoadDllURL = null;
		m_CDownLoadDllPath = null;
		m_DownLoadDll = null;
	}
	
	void initLocalPath()
	{
		m_CVersionPath = Path.Combine(DataPath, m_VersionName);
		
		m_CDownLoadDllPath = Path.Combine(DataPath, "Dll/DownLoad.bytes");

		m_TestFlagPath = Path.Combine(DataPath, "TestFlag.txt");
		m_TestNetPath = Path.Combine(DataPath, "TestNet.txt");
	}
	
	/// <summary>
	/// Needs m_UrlFormJd from doDownUrlForm; both URLs are built from its urlResource entry, which
	/// a TestNet Url may have replaced.
	/// </summary>
	void initURL()
	{
		m_SVersionURL = Path.Combine(m_UrlFormJd[URLFormConst.urlResource].ToString(), m_VersionName);
		
		m_DownLoadDllURL = Path.Combine(m_UrlFormJd[URLFormConst.urlResource].ToString(), "Dll/DownLoad.bytes");
	}
	
	void StartMoudle()
	{
		UnityEngine.Debug.Log("StartMoudle");
		// These keys are what the started plugin receives; TestNet is added only when the TestNet
		// file had a Num entry.
		JsonData jd = new JsonData();
		jd["SVersion"] = m_SVersionJd;
		jd["CVersion"] = m_CVersionJd;
		jd["Config"] = m_ConfigJd;
		jd["UrlForm"] = m_UrlFormJd;
		jd["BootText"] = m_BootTextJd;
		jd["IsLoadDll"] = m_IsLoadDll;
		jd["DataPath"] = DataPath;
		if (m_TestNetJd != null && m_TestNetJd.Contains("Num")) {
			jd["TestNet"] = m_TestNetJd["Num"];
		}
		
		// With m_IsLoadDll set, the bytes from readDownLoadDll or doDownLoadDll are loaded under
		// the name DownLoad first; otherwise the type is looked up by name through Type.GetType.
		if (m_IsLoadDll) {
			GamePluginManager.AssemblyLoad("DownLoad", m_DownLoadDll);
			GamePluginManager.LoadAndRunPlugin("DownLoad", "DownLoadStart", jd);
		} else {
			Type type = Type.GetType("DownLoadStart");
			GamePluginManager.CreateAndAddPlugin(type.Name, type);
			GamePluginManager.RunPlugin(type.Name, jd);
		}

		Clear();
	}

	IEnumerator doDownUrlForm() 
	{
		// The query combines the config's channel and flag with the local MainVersion; flag is 1
		// when TestFlag.txt exists and 0 otherwise, as ReadConfigFlag sets it.
		string reqCDN = string.Format("{0}?act=initParam&channel={1}&flag={2}&version={3}", 
			m_ConfigJd[ConfigConst.CenterUrl].ToString(), 
			m_ConfigJd[ConfigConst.Channel].ToString(), 
			m_ConfigJd[ConfigConst.Flag].ToString(),
			m_CVersionJd[VersionConst.MainVersion].ToString()
			);

		// Retries until the server answers with retCode 0; after a network error, a parse error or
		// a non-zero code, it waits for the DownTips prompt and requests again.
		while (true) {
			WWW www = new WWW(reqCDN, null, m_noCacheHeader);
			while (!www.isDone) {
				yield return null;
			}
			if (string.IsNullOrEmpty(www.error)) {				
				UnityEngine.Debug.Log(www.text);

				JsonData jd = null;
				// Stays -1 if parsing or the param/retCode lookup throws, so that reply is treated
				// as a failure.
				int ret = -1;
				try {
					jd = JsonMapper.ToObject(www.text);
					ret = jd["param"]["retCode"].ToInt32();
				} catch (Exception ex) {
					UnityEngine.Debug.LogError(ex.Message + ", " + reqCDN);
				}
				if (ret == 0) {
					m_UrlFormJd = jd["param"];
					
					// A TestNet Url overrides the resource host taken from the server reply.
					if (m_TestNetJd != null && m_TestNetJd.Contains("Url")) {
						m_UrlFormJd["urlResource"] = m_TestNetJd["Url"];
					}

					www.Dispose();
					ExeCallBack(ExeOrder.Exe2_InitURL);
					yield break;
				}
				UnityEngine.Debug.LogError("retCode = " + ret);
				www.Dispose();
			}
			else {
				UnityEngine.Debug.LogError("file not exists !! path=" + reqCDN + ", " + www.error);
				www.Dispose();
			}

			yield return StartCoroutine(DownTips.Inst.Tips("网络异常", "重试", "退出"));
		}
	}

	/// <summary>
	/// Must run after ReadConfig, because it writes into m_ConfigJd, and before doDownUrlForm
	/// builds its query.
	/// </summary>
	public void ReadConfigFlag()
	{
		if (File.Exists(m_TestFlagPath)) {
			m_ConfigJd[ConfigConst.Flag] = 1;
		} else {
			m_ConfigJd[ConfigConst.Flag] = 0;
		}

		if (File.Exists(m_TestNetPath)) {
			string txt = File.ReadAllText(m_TestNetPath);
			m_TestNetJd = JsonMapper.ToObject(txt);
		}
	}

	public void ReadConfig()
	{
		// iPhone reads Config.txt from StreamingAssets, possibly asynchronously. The next step is
		// therefore triggered by whichever reader finishes.
		if (Application.platform != RuntimePlatform.IPhonePlayer) {
			string str = Path.GetFileNameWithoutExtension(m_ConfigName);
			TextAsset ta = Resources.Load(str) as TextAsset;
		    m_ConfigJd = JsonMapper.ToObject(ta.text);
			
			ExeCallBack(ExeOrder.Exe00_DownURLForm);
		} else {
			// iOS 從 StreamingAssets 讀取配置
			StartCoroutine(doReadConfig());
		}
	}
	
	IEnumerator doReadConfig() 
	{
		string filePath = Path.Combine(Application.streamingAssetsPath, m_ConfigName);
		// A path with a scheme cannot be read with File, so it is fetched through WWW; on failure
		// only an error is logged and the chain stops here.
		if (filePath.Contains("://")) {
			WWW www = new WWW(filePath, null, m_noCacheHeader);
			while (!www.isDone) {
				yield return null;
			}

			if (string.IsNullOrEmpty(www.error)) {
				m_ConfigJd = JsonMapper.ToObject(www.text);
				
				ExeCallBack(ExeOrder.Exe00_DownURLForm);
			}
			else {
				UnityEngine.Debug.LogError("file not exists !! path=" + filePath);
			}
			
			yield break;
		}

		string txtConfig = File.ReadAllText(filePath);
		m_ConfigJd = JsonMapper.ToObject(txtConfig);
		
		ExeCallBack(ExeOrder.Exe00_DownURLForm);
	}
	
	/// <summary>
	/// Prefers DLL bytes saved earlier under persistentDataPath and falls back to the bundled
	/// Dll/DownLoad asset; if neither exists, m_DownLoadDll is left unchanged.
	/// </summary>
	void readDownLoadDll()
	{
		if (File.Exists(m_CDownLoadDllPath)) {
			m_DownLoadDll = File.ReadAllBytes(m_CDownLoadDllPath);
		} else {
			string filename = Path.GetFileNameWithoutExtension(m_DownLoadDllName);
			TextAsset bytes = Resources.Load("Dll/" + filename) as TextAsset;
			if (bytes != null) {
				m_DownLoadDll = bytes.bytes;
			} else {
				UnityEngine.Debug.LogError("Error!! no find " + filename);
			}
		}
	}
	
	/// <summary>
	/// Saves the downloaded bytes, then raises the local DownLoad version to the server's value and
	/// persists it, so the next launch uses this copy instead of downloading again.
	/// </summary>
	void DownLoadDllDeal(byte[] bytes)
	{
		m_DownLoadDll = bytes;
		CreateDirectory(m_CDownLoadDllPath);
		File.WriteAllBytes(m_CDownLoadDllPath, bytes);
		m_CVersionJd[VersionConst.DownLoad] = m_SVersionJd[VersionConst.DownLoad].ToInt32();
		SaveCVersion();
		
		ExeCallBack(ExeOrder.Exe4_StartMoudle);
	}
	
	static void CreateDirectory(string fullPath)
	{
		string dir = Path.GetDirectoryName(fullPath);
		if(!Directory.Exists(dir))
		{
			Directory.CreateDirectory(dir);
		}
	}
	
	/// <summary>
	/// The numbering does not match the order of calls: the chain runs Exe0, Exe00, Exe2_InitURL,
	/// Exe01, Exe2_DownLoad, then Exe4.
	/// </summary>
	public enum ExeOrder
	{
		Exe0_ReadLocalConfig,// 讀取本地的配置信息
		Exe00_DownURLForm,// 讀取網址
		Exe2_InitURL,		//初始化網址
		Exe01_DownVersion, //下载版本文件
		Exe1_BigVersion,	 //大版本號变化
		Exe2_DownLoad,		//下载DLL
		Exe3_FileList,		// 下載檔案列表
		Exe4_StartMoudle	//DLL启动
	}

    public static class ConfigConst
	{	
		public const string CenterUrl = "CenterUrl";
		public const string Channel = "Channel";
		public const string Flag = "Flag";
		public const string Exists = "Exists";
		public const string Localize = "Localize";
	}

	public static class URLFormConst
	{	
		public const string urlResource = "urlResource";
		public const string urlLog = "urlLog";
		public const string retCode = "retCode";
		public const string param = "param";
	}
	
	public static class VersionConst
	{
		public const string DownLoad = "DownLoad";		
		public const string FileList = "FileList";		
		public const string MainVersion = "MainVersion";
		public const string SrcFileList = "SrcFileList";
	}
	
	public void ExeCallBack(ExeOrder order)
	{
		switch(order)
		{
		case ExeOrder.Exe0_ReadLocalConfig:
			//初始化地址
			initLocalPath();
			ReadCVersion();
			ReadConfig();

			break;
		case ExeOrder.Exe00_DownURLForm:
			ReadConfigFlag();
			
			Loading.Progress = 0.4f;
			StartCoroutine(doDownUrlForm());
			break;
		case ExeOrder.Exe2_InitURL:
			initURL();
			
			ExeCallBack(ExeOrder.Exe01_DownVersion);
			break;

		case ExeOrder.Exe01_DownVersion:
			Loading.Progress = 0.6f;
			StartCoroutine(doDownSVersion());
			break;
		case ExeOrder.Exe2_DownLoad:
			Loading.Progress = 0.8f;
			
			if (m_IsLoadDll) {
				// DownLoad 字段版本升级
				if (m_SVersionJd[VersionConst.DownLoad].ToInt32() > m_CVersionJd[VersionConst.DownLoad].ToInt32()) {
					StartCoroutine(doDownLoadDll());
				} else {
					readDownLoadDll();
					// Saved even without a download, so the merged local version, including
					// SrcFileList, is written to Version.txt.
					SaveCVersion();
					
					ExeCallBack(ExeOrder.Exe4_StartMoudle);
				}
			} else {
				SaveCVersion();
				
				ExeCallBack(ExeOrder.Exe4_StartMoudle);
			}
			break;
		case ExeOrder.Exe4_StartMoudle:
			Loading.Progress = 0.9f;
			
			StartMoudle();
			break;
		}
	}
	
	/// <summary>
	/// Starts from the bundled Version asset, then takes the larger DownLoad and FileList numbers
	/// from the saved Version.txt, field by field; for example, bundled 3 and saved 5 gives 5,
	/// while bundled 6 and saved 5 keeps 6.
	/// </summary>
	public void ReadCVersion()
	{
		string str = Path.GetFileNameWithoutExtension(m_VersionName);
		TextAsset ta = Resources.Load(str) as TextAsset;
		if (ta == null) {
			UnityEngine.Debug.LogError("Resources no find filename = " + str);
		} else {
	    	m_CVersionJd = JsonMapper.ToObject(ta.text);
		}
		//用来比较的原始档列表
		m_CVersionJd[VersionConst.SrcFileList] = m_CVersionJd[VersionConst.FileList];
		// SrcFileList is copied before the merge, so it keeps the bundled FileList number even
		// when the saved one is higher.
		if (File.Exists(m_CVersionPath))
		{
	    	string txt = File.ReadAllText(m_CVersionPath);
		    JsonData jsonData = JsonMapper.ToObject(txt);
			
			if (jsonData[VersionConst.DownLoad].ToInt32() > m_CVersionJd[VersionConst.DownLoad].ToInt32()) {
				m_CVersionJd[VersionConst.DownLoad] = jsonData[VersionConst.DownLoad];
			}
			if (jsonData[VersionConst.FileList].ToInt32() > m_CVersionJd[VersionConst.FileList].ToInt32()) {
				m_CVersionJd[VersionConst.FileList] = jsonData[VersionConst.FileList];
			}
		}
	}
	
	public void SaveCVersion()
	{
		if (m_CVersionJd != null)
		{
			// Overwrites Version.txt under persistentDataPath with the merged JSON,
			// pretty-printed.
			using (StreamWriter sw = new StreamWriter(m_CVersionPath))
			{
				JsonWriter jw = new JsonWriter(sw);
				jw.PrettyPrint = true;
				
				JsonMapper.ToJson(m_CVersionJd, jw);
			}
		}
	}
	
	/// <summary>
	/// Moves on to Exe2_DownLoad only when the reply parses; exceptions thrown by the later steps
	/// run inside ExeCallBack are also caught here and lead to the retry prompt.
	/// </summary>
	IEnumerator doDownSVersion()
	{
		while (true) {
			UnityEngine.Debug.Log(m_SVersionURL);
			WWW www = new WWW(m_SVersionURL, null, m_noCacheHeader);
			while (!www.isDone) {
				yield return null;
			}
			if (string.IsNullOrEmpty(www.error)) {
				try {
					m_SVersionJd = JsonMapper.ToObject(www.text);
					
					ExeCallBack(ExeOrder.Exe2_DownLoad);			
					break;
				} catch (Exception ex) {
					UnityEngine.Debug.LogError(ex.StackTrace + ", " + m_SVersionURL);
				}
			}
			else {
				UnityEngine.Debug.LogError(m_SVersionURL + ", error = " + www.error);
			}

			yield return StartCoroutine(DownTips.Inst.Tips("网络异常", "重试", "退出"));
		}
	}
	
	/// <summary>
	/// DownLoadDllDeal runs inside the try, so a failure while writing the file or updating the
	/// version also ends in the retry prompt.
	/// </summary>
	IEnumerator doDownLoadDll()
	{
		while (true) {
			WWW www = new WWW(m_DownLoadDllURL, null, m_noCacheHeader);
			while (!www.isDone) {
				yield return null;
			}
			if (string.IsNullOrEmpty(www.error)) {
				try {
					DownLoadDllDeal(www.bytes);
					break;
				} catch (Exception ex) {
					UnityEngine.Debug.LogError(ex.Message);
				}
			}
			else {
				UnityEngine.Debug.LogError(www.error);
			}

			yield return StartCoroutine(DownTips.Inst.Tips("网络异常", "重试", "退出"));
		}
	}
}
