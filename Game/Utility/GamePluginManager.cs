/*
 * Loads assemblies from raw bytes, creates plugin instances by reflection and starts them, keeping
 * all state in static dictionaries. AssemblyLoad has to register a DLL name before
 * LoadAndRunPlugin can find its types. RunPlugin resolves the type with Type.GetType instead. Both
 * paths cache created plugins by name through CreateAndAddPlugin, so a later call reuses the
 * instance and calls PStart again. A static JSON object holds shared key-value data, and a stored
 * MonoBehaviour reference is exposed to callers.
 */
using UnityEngine;
using System;
using System.Reflection;
using System.Collections.Generic;
using LitJson;

namespace Utility{
	public class GamePluginManager {
		static Dictionary<string, IGamePlugin> m_loaded_plugins = new Dictionary<string, IGamePlugin>();
		static JsonData m_shareData = new JsonData();
		static Dictionary<string, Assembly > _loaded_assemblys = new Dictionary<string, Assembly > ();//所有加载的DLL
		private static MonoBehaviour m_startGame;

		public static void SetShareDate(string key, JsonData data){
			// Setting an existing key replaces its value.
			m_shareData[key] = data;
		}
		
		public static JsonData GetShareData(string key){
			if (m_shareData.Contains(key)){
				return m_shareData[key];
			}else{
				// A missing key returns null rather than throwing.
				return null;
			}
		}

		public static MonoBehaviour StartGame{
			get{ return m_startGame;}
		}
		public static void InitStartGame(MonoBehaviour startGame){
			m_startGame = startGame;
		}


		public static IGamePlugin CreateAndAddPlugin(string name, Type type){
			try{
				IGamePlugin plugin = (IGamePlugin)Activator.CreateInstance(type);
				if (plugin != null){
					// Dictionary.Add throws on a duplicate name, and the catch below turns that
					// into a logged null return.
					m_loaded_plugins.Add(name, plugin);
					return plugin;
				}else{
					Debug.LogError("plugin is null!!" + name + "," + type.FullName);
				}
			}catch(Exception e){
				Debug.LogError("plugin is null!!" + name + "," + type.FullName + "," + e.Message);
			}
			return null;
		}

		/// <summary>
		/// Instances are cached under "dll:type", so "A" and "B" give "A:B". A repeat call reuses
		/// the instance and calls PStart again. Returns 0 on start, -1 if the assembly was never
		/// loaded, -2 if the type is not found, and -3 if it cannot be created.
		/// </summary>
		public static int LoadAndRunPlugin(string dll_name, string plugin_name, JsonData arg = null) {
			string full_name = dll_name + ":" + plugin_name;
			Assembly assembly = null;
			if (!_loaded_assemblys.TryGetValue(dll_name, out assembly)) {
				Debug.LogError("assemblys no exists!!, fname:" + dll_name);
				return -1;
			}

			IGamePlugin plugin = null;
			if (!m_loaded_plugins.TryGetValue(full_name, out plugin)){
				Type objType = assembly.GetType(plugin_name);
				if (objType == null) {
					Debug.LogError("dll " + dll_name + " cant find type " + plugin_name);
					return -2;
				}
				
				plugin = CreateAndAddPlugin(full_name, objType);
				if (plugin == null)
					return -3;
			}

			
			Debug.Log("start plugin, full_name: " + full_name);
			plugin.PStart(arg);
			
			return 0;
		}

		public static Assembly AssemblyLoad(string dll_name, byte[] bytes) {
			try {
				Assembly assembly = Assembly.Load(bytes);
				// A second load under the same name makes Add throw, so null is returned and the
				// first assembly stays registered.
				_loaded_assemblys.Add (dll_name, assembly);
				return assembly;
			} catch (Exception ex) {
				Debug.LogError (ex.Message);
			}
			return null;
		}

		public static void RunPlugin(string plugin_name, JsonData arg = null){
			IGamePlugin plugin = null;
			if (!m_loaded_plugins.TryGetValue(plugin_name, out plugin)){
				// The cache key here is the bare type name, kept apart from the "dll:type" keys
				// that LoadAndRunPlugin uses.
				Type objType = Type.GetType(plugin_name);
				if (objType == null) {
					Debug.LogError("RunPlugin, cant get type: " + plugin_name);
					return;
				}

				plugin = CreateAndAddPlugin(plugin_name, objType);
				if (plugin == null)
					return;
			}
			plugin.PStart(arg);
		}
	}
}
