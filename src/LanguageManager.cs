/*
 * Provides localized strings and matching fonts for Korean, English and Japanese. The singleton
 * constructor settles a base language from the saved preference or the system language. It then
 * loads every row of the language CSV into three dictionaries keyed by id. GetText reads from the
 * dictionary for the current base language, and the font getters pick a font path from it and
 * cache each loaded font by path. Several helpers switch m_strBaseLanguage temporarily and then
 * restore it, so this field is shared state that all the getters read.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 다국어를 관리하는 클래스
/// </summary>
public class LanguageManager {
    private static LanguageManager m_pInst = null;

    private Dictionary<string, string> m_kKorean;
    private Dictionary<string, string> m_kEnglish;
    private Dictionary<string, string> m_kJapanese;

    private Dictionary<string, tk2dFontData> m_kFontDataMap_tk2d;
    private Dictionary<string, UIFont> m_kFontDataMap_ngui;
    /// <summary>
    /// Holds "Korean", "English" or "Japanese" after construction; SetBaseLanguage can store any
    /// string.
    /// </summary>
    private string m_strBaseLanguage;

    public LanguageManager() {
        // An empty saved value counts as no preference, so the device language name is used
        // instead.
        if(PlayerPrefs.GetString("localLanguage", string.Empty) == string.Empty) {
            m_strBaseLanguage = Application.systemLanguage.ToString();
        }
        else {
            m_strBaseLanguage = PlayerPrefs.GetString("localLanguage");
        }
        // Every other system language, and any unsupported saved value, is mapped to English here.
        if (m_strBaseLanguage != "Korean" && m_strBaseLanguage != "Japanese") {
            m_strBaseLanguage = "English";
        }

        m_kKorean = new Dictionary<string, string>();
        m_kEnglish = new Dictionary<string, string>();
        m_kJapanese = new Dictionary<string, string>();
        m_kFontDataMap_tk2d = new Dictionary<string, tk2dFontData>();
        m_kFontDataMap_ngui = new Dictionary<string, UIFont>();
        LoadLanguageCsv();
    }

    public static LanguageManager GetInst() {
        if(m_pInst == null) {
            m_pInst = new LanguageManager();
        }
        return m_pInst;
    }

    public UIFont GetNguiFontDataByUser(User pUser) {
        string strSave = m_strBaseLanguage;
        UIFont pFont;
        // Only nation code JP selects the Japanese font. Every other code uses the Korean setting,
        // which GetNguiFontData resolves to the same ngeb font as English.
        if (pUser.m_strNationCode == "JP") {
            m_strBaseLanguage = "Japanese";
            pFont = GetNguiFontData();
            // Restores the caller's language so the temporary switch does not affect later
            // lookups.
            m_strBaseLanguage = strSave;
        }
        else {
            m_strBaseLanguage = "Korean";
            pFont = GetNguiFontData();
            m_strBaseLanguage = strSave;
        }
        return pFont;
    }

    public tk2dFontData GetTk2dFontDataByUser(User pUser) {
        string strSave = m_strBaseLanguage;
        tk2dFontData pData;
        if (pUser.m_strNationCode == "JP") {
            m_strBaseLanguage = "Japanese";
            pData = GetTk2dFontData();
            m_strBaseLanguage = strSave;
        }
        else {
            m_strBaseLanguage = "Korean";
            pData = GetTk2dFontData();
            m_strBaseLanguage = strSave;
        }
        return pData;
    }

    public tk2dFontData GetTk2dFontData() {
        string strPath = string.Empty;
        // Only Japanese uses the jpround font; Korean and English share ngeb.
        if (m_strBaseLanguage == "Japanese") {
            strPath = "Fonts/jpround/jpround_tk2ddata";
        } else {
            strPath = "Fonts/ngeb/ngeb_tk2ddata";
        }
        // The cache is keyed by resource path, so it holds at most two entries, one per font.
        if (m_kFontDataMap_tk2d.ContainsKey(strPath)) {
            return m_kFontDataMap_tk2d[strPath];
        }
        // A missing resource makes the cast null, and GetComponent then throws
        // NullReferenceException.
        tk2dFontData pData = (Resources.Load(strPath) as GameObject).GetComponent<tk2dFontData>();
        m_kFontDataMap_tk2d.Add(strPath, pData);
        return pData;
    }

    public UIFont GetNguiFontData() {
        string strPath = string.Empty;
        if (m_strBaseLanguage == "Japanese") {
            strPath = "Fonts/jpround/jpround";
        }
        else {
            strPath = "Fonts/ngeb/ngeb";
        }
        if (m_kFontDataMap_ngui.ContainsKey(strPath)) {
            return m_kFontDataMap_ngui[strPath];
        }
        UIFont pData = (Resources.Load(strPath, typeof(GameObject)) as GameObject).GetComponent<UIFont>();
        m_kFontDataMap_ngui.Add(strPath, pData);
        return pData;
    }

    public void SetBaseLanguage(string strLang) {
        m_strBaseLanguage = strLang;
        // Saved under the same localLanguage key the constructor reads. The value is not
        // normalized here, so a name other than the three supported ones makes GetText return an
        // empty string.
        PlayerPrefs.SetString("localLanguage", strLang);
    }

    /// <summary>
    /// 언어 CSV파일 읽기
    /// </summary>
    private void LoadLanguageCsv() {
        TextAsset kCsv = (TextAsset)Resources.Load("Csv/language");

        string str = kCsv.text;
        string[] kStrLine = str.Split('\n');
        Dictionary<string, int> kFieldMap = SubUtil.SplitField(kStrLine[0]);

        for(int i = 1; i < kStrLine.Length; i++) {
            string[] kFieldStr = kStrLine[i].Split(';');

            if(kFieldStr.Length == 0 || kFieldStr[0].CompareTo(string.Empty) == 0) {
                continue;
            }
            if(kFieldStr[kFieldStr.Length - 1].EndsWith('\r')) {
                kFieldStr[kFieldStr.Length - 1] = kFieldStr[kFieldStr.Length - 1].Substring(0, kFieldStr[kFieldStr.Length - 1].Length - 1);
            }

            string strId = kFieldStr[kFieldMap["id"]];
            string strKr = kFieldStr[kFieldMap["Korean"]];
            string strEn = kFieldStr[kFieldMap["English"]];
            string strJp = kFieldStr[kFieldMap["Japanese"]];

            // Add throws ArgumentException on a repeated id, so ids must be unique in the CSV.
            m_kKorean.Add(strId, strKr);
            m_kEnglish.Add(strId, strEn);
            m_kJapanese.Add(strId, strJp);
        }
    }

    public string GetBaseLanguage() {
        return m_strBaseLanguage;
    }

    /// <summary>
    /// 언어ID를 통해 기본언어를 참조하여 언어문장 리턴
    /// </summary>
    /// <param name="strId">언어ID</param>
    /// <returns></returns>
    public string GetText(string strId, string strCustomArg) {
        string strText = string.Empty;
        // An id missing from the dictionary throws KeyNotFoundException.
        if(m_strBaseLanguage == "Korean") {
            strText = m_kKorean[strId];
        }
        else if (m_strBaseLanguage == "English") {
            strText = m_kEnglish[strId];
        }
        else if (m_strBaseLanguage == "Japanese") {
            strText = m_kJapanese[strId];
        }

        // '@' in the CSV marks a line break. For example, "Lv@#1" with the argument "5" becomes
        // "Lv", a newline, then "5".
        strText = strText.Replace('@', '\n');

        // Only the placeholder #1 is supported, and every occurrence of it is replaced.
        if(strCustomArg != string.Empty) {
            strText = strText.Replace("#1", strCustomArg);
        }

        return strText;
    }

    public string GetText(string strId) {
        return GetText(strId, string.Empty);
    }

    public string GetTextNation(string strId, string strNation) {
        string strSave = m_strBaseLanguage;
        // strNation must be a language name such as "Japanese", not a nation code such as "JP".
        m_strBaseLanguage = strNation;
        string strText = GetText(strId);
        m_strBaseLanguage = strSave;
        return strText;
    }

    public string GetMarketLink() {
        return "https://play.google.com/store/apps/details?id=com.example.chemi";
    }
}
