using LitJson;
using UnityEngine;
using Utility;

/// <summary>
/// Entry of the DownLoad module: keeps StartGame's hand-off for the rest of the game and ends the boot.
/// </summary>
public class DownLoadStart : IGamePlugin
{
	public void PStart(JsonData argJd)
	{
		foreach (string key in argJd.Keys)
		{
			GamePluginManager.SetShareDate(key, argJd[key]);
		}
		Debug.Log("DownLoadStart: module started");
		Loading.Hide();
	}

	public void PNotify(JsonData argJd)
	{
	}

	public void PDestory(JsonData argJd)
	{
	}
}
