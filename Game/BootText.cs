/*
 * Loads a JSON text table called BootText and reads values from it by key. It prefers a file under
 * the persistent data folder over a bundled Resources asset, and tries the language subfolder
 * before the shared one. Get returns empty text when nothing was loaded.
 */
using UnityEngine;
using LitJson;
using System.IO;

public class BootText
{
    private JsonData m_json = null;
    /// <summary>
    /// Set before any loading starts, so a failed load is not retried on the same instance.
    /// </summary>
    private bool m_isInit = false;

    public BootText(string language)
    {
        init(language);
    }

    string loadFileResources(string path)
    {
        TextAsset asset = Resources.Load<TextAsset>(path);
        if (asset == null) {
            return null;
        }
        return asset.text;
    }

    string loadFilePersistent(string path)
    {
        string fullPath = Path.Combine(Application.persistentDataPath, path);
        if (!File.Exists(fullPath)) {
            return null;
        }
        return File.ReadAllText(fullPath);
    }

    /// <summary>
    /// The persistent copy wins, so a file at the same relative path, such as Csv/BootText, under
    /// persistentDataPath overrides the bundled asset.
    /// </summary>
    string loadFile(string path)
    {
        string txt = loadFilePersistent(path);
        if (txt == null) {
            txt = loadFileResources(path);
        }
        return txt;
    }

    void init(string language)
    {
        if (m_isInit) {
            return;
        }
        m_isInit = true;

        string path;
        string txt;
        if (string.IsNullOrEmpty(language)) {
            path = "Csv/BootText";
            txt = loadFile(path);
        } else {
            path = "Csv/" + language + "/BootText";
            txt = loadFile(path);
            if (txt == null) {
                path = "Csv/BootText";
                txt = loadFile(path);
            }
        }
        if (txt == null) {
            return;
        }

        m_json = JsonMapper.ToObject(txt);
        if (m_json == null) {
            Debug.LogError("BootText.ToObject error! " + txt);
            return;
        }
    }

    /// <summary>
    /// An empty string covers both a missing table and a missing key, so callers cannot tell the
    /// two apart.
    /// </summary>
    public string Get(string key)
    {
        if (m_json == null)
            return string.Empty;
        if (!m_json.Contains(key))
            return string.Empty;
        return m_json[key].ToString();
    }

    public JsonData Json {
        get {
            return m_json;
        }
    }
}
