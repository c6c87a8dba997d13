/*
 * Translates UI text: each language's XML key/value table is loaded from Resources into a
 * per-language dictionary cache, one dictionary is made current, and each registered Loaclize
 * component copies its looked-up string into its Text. Setting Localization.Language starts
 * everything: the first assignment loads every enum-named table, then a new non-empty name selects
 * that table and broadcasts a refresh. LanguageSelect picks the startup language by indexing the
 * enum names with a stored id. Loaclize components join and leave a shared static list in Awake
 * and OnDestroy. Lookups made before any language is selected return empty strings.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using UnityEngine.UI;

public class LanguageSelect : MonoBehaviour
{
    /// <summary>
    /// Member order matters: knownLanguages lists these names by position, and each name is also
    /// the Resources file name, so English loads Localization/English.
    /// </summary>
    public enum Language
    {
        English,//英语
        ChineseSimple,//简体中文
        ChineseTrandition,//繁体中文
        Hindi,  //印度语
        Russian,//俄语
        Portuguese,//葡萄牙语
        Espanol,//西班牙语
    }

    /// <summary>
    /// Returns the language's own-script display name for an enum position, or an empty string for
    /// any id outside the seven members.
    /// </summary>
    public static string TranslateLanguageName(int id)
    {
        string str = string.Empty;
        switch (id)
        {
            case (int)LanguageSelect.Language.English:
                str = "English";
                break;
            case (int)LanguageSelect.Language.ChineseSimple:
                str = "简体中文";
                break;
            case (int)LanguageSelect.Language.ChineseTrandition:
                str = "繁體中文";
                break;
            case (int)LanguageSelect.Language.Hindi:
                str = "हिंदी";
                break;
            case (int)LanguageSelect.Language.Russian:
                str = "Pусский";
                break;
            case (int)LanguageSelect.Language.Portuguese:
                str = "Português";
                break;
            case (int)LanguageSelect.Language.Espanol:
                str = "Español";
                break;
            default:
                break;
        }
        return str;
    }
    /// <summary>
    /// Registry of live Loaclize components that BroadCast refreshes.
    /// </summary>
    public static List<Loaclize> locals = new List<Loaclize>();
    //语言选择
    void Awake()
    {
        if (Localization.knownLanguages != null)
        {
            // The id from LocalDB indexes the enum names, so it must lie between 0 and 6; for
            // example 2 selects ChineseTrandition.
            Localization.Language = Localization.knownLanguages[LocalDB.getLanguageId()];
        }
    }
}

public class Loaclize : MonoBehaviour
{
    Text text;
    public string key = string.Empty;
    private string value = string.Empty;
    /// <summary>
    /// Looks up the Text component on first use and caches it.
    /// </summary>
    public Text Text
    {
        get
        {
            if (text == null)
            {
                text = GetComponent<Text>();
            }
            return text;
        }
    }

    // Use this for initialization
    void Awake()
    {
        // Registers before localizing so that later language switches reach this component, and
        // the Contains check keeps it from being added twice.
        if (!LanguageSelect.locals.Contains(this))
        {
            LanguageSelect.locals.Add(this);
        }
        // If no language has been selected yet, this shows an empty string until the first
        // selection's broadcast fills it in.
        OnLocalize();
    }

    void OnDestroy()
    {
        if (LanguageSelect.locals.Contains(this))
        {
            LanguageSelect.locals.Remove(this);
        }
    }

    public void OnLocalize()
    {
        // A null, empty or unknown key yields an empty string, which is then displayed.
        value = Localization.Get(key);
        Text.text = value;
    }
	
	/// <summary>
	/// Returns the translation for this key without changing the displayed text.
	/// </summary>
	public string Get(){
		return Localization.Get(key);
	}
}

public static class Localization
{
    /// <summary>
    /// Set after the first Language assignment has loaded every table, so later assignments skip
    /// the bulk load.
    /// </summary>
    public static bool hasLocalization = false;
    static string[] allLanguages = null;
    /// <summary>
    /// Enum member names in declaration order, built on first access and then reused.
    /// </summary>
    public static string[] knownLanguages
    {
        get
        {
            if (allLanguages == null)
            {
                allLanguages = System.Enum.GetNames(typeof(LanguageSelect.Language));
            }
            return allLanguages;
        }
    }
    static string mLanguage = string.Empty;//当前读取的语言
    public static string Language
    {
        set
        {
            if (!hasLocalization)
            {
                LoadAllDictionarys(knownLanguages);
                hasLocalization = true;
            }
            // Assigning the current name or an empty one does nothing further, so no refresh is
            // broadcast.
            if (!string.IsNullOrEmpty(value) && !string.Equals(mLanguage, value))
            {
                mLanguage = value;
                LoadAndSelect(mLanguage);
            }
        }
    }

    /// <summary>
    /// 当前语言字典，key-value
    /// </summary>
    static Dictionary<string, string> mCurLanguageDic = new Dictionary<string, string>();
    /// <summary>
    /// 加载的所有语言字典
    /// </summary>
    static Dictionary<string, Dictionary<string, string>> mAllLanguageDic = new Dictionary<string, Dictionary<string, string>>();


    /// <summary>
    /// Missing keys are logged with the current language name before an empty string is returned.
    /// </summary>
    public static string Get(string key)
    {
        if (string.IsNullOrEmpty(key))
        {
            return string.Empty;
        }
        if (mCurLanguageDic.ContainsKey(key))
        {
            return mCurLanguageDic[key];
        }
        Debug.Log(mLanguage + "has not the key --" + key);
        return string.Empty;
    }
    /// <summary>
    /// 加载某一种语言字典
    /// </summary>
    /// <param name="value"></param>
    static bool LoadDictionary(string value)
    {
        // The path is Localization/ plus the language name, for example Localization/Russian.
        TextAsset text = Resources.Load<TextAsset>("Localization/" + value);
        // Both failure returns happen before the current dictionary is cleared, so its previous
        // entries stay in place.
        if (text == null)
        {
            Debug.Log(value+" is not exit!!!");
            return false;
        }
        string textStr = text.ToString();
        XmlDocument doc = new XmlDocument();
        // A null resolver stops the parser from fetching external resources referenced by the XML.
        doc.XmlResolver = null;
        doc.LoadXml(textStr);
        // The root must be "Lang"; its child elements carry key and value attributes, and other
        // nodes such as comments are skipped.
        XmlNode node = doc.SelectSingleNode("Lang");
        if (node == null)
        {
            Debug.Log(value+" is not exit!!!");
            return false;
        }
        XmlNodeList list = node.SelectNodes("*");
        string key = string.Empty;
        string val = string.Empty;
        // The current dictionary is emptied and refilled in place rather than replaced.
        mCurLanguageDic.Clear();
        for (int i = 0; i < list.Count; i++)
        {
            XmlElement element = (XmlElement)list[i];
            // A missing attribute gives an empty string, so such an element is stored under the
            // empty key, which Get never looks up.
            key = element.GetAttribute("key");
            val = element.GetAttribute("value");
            // Add throws on a duplicate key and the exception is swallowed, so the first
            // occurrence in the file wins.
            try
            {
                mCurLanguageDic.Add(key, val);
            }
            catch (System.Exception)
            {
            }
        }
        return true;
    }
    /// <summary>
    /// 根据某一语言选择显示该语言的字典/内存 应该检测移除无用的字典，但是在切换语言频繁的情况下反复加载浪费加载时间，所以不移除
    /// </summary>
    /// <param name="value"></param>
    static void LoadAndSelect(string value)
    {
        // A cached language only switches the reference; an uncached one is loaded and cached, and
        // if loading fails the previous dictionary stays current while the refresh is still
        // broadcast.
        if (mAllLanguageDic.ContainsKey(value))
        {
            mCurLanguageDic = mAllLanguageDic[value];
        }
        else
        {
            if (LoadDictionary(value))
            {
                mAllLanguageDic.Add(value, mCurLanguageDic);
            }
        }
        BroadCast();
    }
    /// <summary>
    /// 广播刷新
    /// </summary>
    static void BroadCast()
    {
        // Calls OnLocalize on each registered component so its text shows the newly selected
        // language.
        for (int i = 0; i < LanguageSelect.locals.Count; i++)
        {
            LanguageSelect.locals[i].OnLocalize();
        }
    }
    /// <summary>
    /// 加载所有语言字典
    /// </summary>
    /// <param name="values"></param>
    static void LoadAllDictionarys(params string[] values)
    {
        // Tables that fail to load are skipped, with only LoadDictionary's log message.
        for (int i = 0; i < values.Length; i++)
        {
            if (LoadDictionary(values[i]))
            {
                if (!mAllLanguageDic.ContainsKey(values[i]))
                {
                    // A copy is required because the next LoadDictionary call clears
                    // mCurLanguageDic; without it every cached language would share one
                    // dictionary.
                    mAllLanguageDic.Add(values[i], new Dictionary<string, string>(mCurLanguageDic));
                }
                else
                {
                    Debug.Log(values[i] + " Has Been Loaded!!!");
                }
            }
        }
    }
}
