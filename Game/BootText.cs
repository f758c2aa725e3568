using UnityEngine;
using LitJson;
using System.IO;

public class BootText
{
    private JsonData m_json = null;
    private bool m_isInit = false;

    public BootText(string language)
    {
        init(language);
    }

    string loadFileResources(string path)
    {
        TextAsset jd = Resources.Load<TextAsset>(path);
        if (jd == null) {
            return null;
        }
        return jd.text;
    }

    string loadFilePersistent(string path)
    {
        string path2 = Path.Combine(Application.persistentDataPath, path);
        if (!File.Exists(path2)) {
            return null;
        }
        return File.ReadAllText(path2);
    }

    string loadFile(string path)
    {
        string jd = loadFilePersistent(path);
        if (jd == null) {
            jd = loadFileResources(path);
        }
        return jd;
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
