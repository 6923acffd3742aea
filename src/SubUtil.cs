/*
 * Static helpers used across scenes: they read semicolon-separated table headers and
 * comma-separated number lists, map grades to and from numbers, format counts with commas, check
 * server replies for a "fail" object and check nicknames. The bot helpers share m_pRandom.
 * SetRandomSeed replaces it, so the same seed gives the same nicknames and countries.
 * GetRandomCountry needs SetupCountryProb to have summed the weights first. Until then the total
 * is 0, Next(0, 0) gives 0, and the first country is always picked.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Json;

/// <summary>
/// 공용 유틸리티 : 테이블 읽기, 서버 응답 검사, 숫자 표시, 봇의 닉네임과 국가
/// </summary>
public static class SubUtil
{
    public static int m_iSCDeltaTime = 0;                  // 서버 시간 - 클라이언트 시간
    public static System.Random m_pRandom = new System.Random();

    // 국가 코드와 봇이 그 국가로 나올 확률(가중치)
    static readonly string[] m_kCountryList = { "KR", "US", "JP", "CN", "TW", "DE", "FR", "GB", "BR", "RU" };
    /// <summary>
    /// These weights match m_kCountryList position by position and add up to 100, so each weight is
    /// a percentage; KR gets 30%.
    /// </summary>
    static readonly int[] m_kCountryProbList = { 30, 20, 15, 10, 5, 5, 5, 4, 3, 3 };
    static int m_iCountryProbTotal = 0;

    static readonly string[] m_kNickFront = { "Spooky", "Brave", "Swift", "Sneaky", "Lucky", "Tiny", "Mad", "Shy" };
    static readonly string[] m_kNickBack = { "Ghost", "Runner", "Bat", "Pumpkin", "Witch", "Mummy", "Wolf", "Cat" };

    /// <summary>
    /// 테이블 헤더 라인 -> 필드명, 인덱스
    /// </summary>
    public static Dictionary<string, int> SplitField(string strHeader)
    {
        Dictionary<string, int> kFieldMap = new Dictionary<string, int>();
        string[] kFieldList = strHeader.Trim().Split(';');
        for (int i = 0; i < kFieldList.Length; i++)
            kFieldMap[kFieldList[i].Trim()] = i;
        return kFieldMap;
    }

    public static int[] GetIntArrayStr(string strValue)
    {
        // Values are read as floats and truncated toward zero, so "1.9,-2.5" gives 1 and -2.
        float[] kFloatList = GetFloatArrayStr(strValue);
        int[] kIntList = new int[kFloatList.Length];
        for (int i = 0; i < kFloatList.Length; i++)
            kIntList[i] = (int)kFloatList[i];
        return kIntList;
    }

    public static float[] GetFloatArrayStr(string strValue)
    {
        // Empty entries are dropped, so "1,,2," gives two values and an empty string gives an
        // empty array. A token that is not a number throws FormatException.
        string[] kStrList = strValue.Trim().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        float[] kList = new float[kStrList.Length];
        for (int i = 0; i < kStrList.Length; i++)
            kList[i] = float.Parse(kStrList[i].Trim(), CultureInfo.InvariantCulture);
        return kList;
    }

    // 등급 : C, B, A, S <-> 1 ~ 4
    static readonly string[] m_kGradeList = { "C", "B", "A", "S" };

    public static int Grade2Num(string strGrade)
    {
        // An unknown grade gives an IndexOf of -1, so the result is 0. "A" gives 3.
        return Array.IndexOf(m_kGradeList, strGrade.Trim()) + 1;
    }

    public static string Num2Grade(int iGrade)
    {
        // Only 1 to 4 are valid; any other value throws IndexOutOfRangeException.
        return m_kGradeList[iGrade - 1];
    }

    public static string GetCommaNum(int iNum)
    {
        // 1234567 becomes "1,234,567", and -1500 becomes "-1,500".
        return iNum.ToString("#,0", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// 서버 응답에 fail이 있으면 로그를 남기고 true
    /// </summary>
    public static bool FailCheckLog(JsonObjectCollection pReadData)
    {
        int iFailType;
        string strServerMsg;
        return FailCheckLog(pReadData, out iFailType, out strServerMsg);
    }

    public static bool FailCheckLog(JsonObjectCollection pReadData, out int iFailType, out string strServerMsg)
    {
        iFailType = -1;
        strServerMsg = string.Empty;
        // A null reply counts as a failure. If "fail" is missing, or is not an object, the as-cast
        // gives null and the reply passes.
        JsonObjectCollection pFail = pReadData == null ? null : pReadData["fail"] as JsonObjectCollection;
        if (pReadData != null && pFail == null)
            return false;

        if (pFail != null)
        {
            // A type that is not an integer makes int.Parse throw. A missing type or msg leaves -1
            // or an empty string in the log.
            if (pFail["type"] != null) iFailType = int.Parse(pFail["type"].GetValue().ToString());
            if (pFail["msg"] != null) strServerMsg = pFail["msg"].GetValue().ToString();
        }
        Debug.Log("Server Fail : " + iFailType + " " + strServerMsg);
        return true;
    }

    /// <summary>
    /// 닉네임 검사 : 문제가 있으면 에러 문구, 없으면 빈 문자열
    /// </summary>
    public static string CheckNickname(UILabel pLabel)
    {
        // The width is the label's laid-out width, so the length check runs before the character
        // check.
        if (pLabel.width > 124)
            return "닉네임이 너무 깁니다.";

        foreach (char c in pLabel.text)
        {
            // Spaces and punctuation are rejected. An empty text passes.
            if (!char.IsLetterOrDigit(c))
                return LanguageManager.GetInst().GetText("NOT_SPECIAL_CHAR");
        }
        return string.Empty;
    }

    // 결제 영수증 검증용 객체
    public static JsonObjectCollection inAppVerifyObject(string strOriginalJson, string strSignature)
    {
        JsonObjectCollection pVerifyObj = new JsonObjectCollection();
        pVerifyObj.Add(new JsonStringValue("originalJson", strOriginalJson));
        pVerifyObj.Add(new JsonStringValue("signature", strSignature));
        return pVerifyObj;
    }

    public static void SetRandomSeed(int iSeed)
    {
        m_pRandom = new System.Random(iSeed);
    }

    public static string GenerateRandomNick()
    {
        // Next excludes its upper bound, so the number runs from 1 to 99, as in "SwiftBat42".
        return m_kNickFront[m_pRandom.Next(0, m_kNickFront.Length)] + m_kNickBack[m_pRandom.Next(0, m_kNickBack.Length)] + m_pRandom.Next(1, 100);
    }

    public static void SetupCountryProb()
    {
        m_iCountryProbTotal = 0;
        foreach (int iProb in m_kCountryProbList)
            m_iCountryProbTotal += iProb;
    }

    public static string GetRandomCountry()
    {
        // With a total of 100, iProb runs from 0 to 99. For 52: 52-30=22, 22-20=2, 2-15=-13, so
        // the result is JP.
        int iProb = m_pRandom.Next(0, m_iCountryProbTotal);
        for (int i = 0; i < m_kCountryList.Length; i++)
        {
            iProb -= m_kCountryProbList[i];
            if (iProb < 0)
                return m_kCountryList[i];
        }
        return m_kCountryList[0];
    }

    // game_flag_<국가코드> 스프라이트가 있는 국가인지
    public static bool IsExistFlag(string strCountry)
    {
        return strCountry != null && Array.IndexOf(m_kCountryList, strCountry) >= 0;
    }
}
