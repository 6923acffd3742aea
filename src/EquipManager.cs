/*
 * Loads the equipment-grade and equipment tables when the singleton is first built, then serves
 * equipment records, grade data and cached prefabs. Grades load first and items second. Each
 * item's maximum level comes from ExpTable by grade, so ExpTable must be usable while this
 * constructor runs. Records are keyed by their own id, and grade data by the number
 * SubUtil.Grade2Num returns.
 */
using UnityEngine;
using System.Collections.Generic;

public class EquipManager
{
	private static EquipManager m_pInst = null;
	
	Dictionary<string, Object> m_kEquipResMap;
	Dictionary<int, Equipment> m_kEquipInfoMap;
	Dictionary<int, EquipGradeData> m_kEquipGradeMap;
	
	public EquipManager()
	{
		m_kEquipResMap = new Dictionary<string, Object>();
		m_kEquipInfoMap = new Dictionary<int, Equipment>();
		m_kEquipGradeMap = new Dictionary<int, EquipGradeData>();
		
		LoadEquipGradeCsv();
		LoadEquipCsv();
	}
	
	public static EquipManager GetInst()
	{
		if ( m_pInst == null ) 
		{
			m_pInst = new EquipManager();
		}
		return m_pInst;
	}
	
	void LoadEquipGradeCsv()
	{
		TextAsset pTextAsset = (TextAsset)Resources.Load( "Csv/equip_grade" );
		string strLines = pTextAsset.text;
		string[] strList = strLines.Split( "\n"[0] );
		Dictionary<string,int> fieldMap = SubUtil.SplitField(strList[0]);
		for( int i = 1 ; i < strList.Length ; ++i )
		{
			string[] strElemList = strList[i].Split(';');
			if ( strElemList.Length == 0 || strElemList[0].CompareTo(string.Empty) == 0)
			{
				continue;
			}
			
			if ( strElemList[strElemList.Length-1].EndsWith('\r'))
			{
				strElemList[strElemList.Length-1] = strElemList[strElemList.Length-1].Substring(0, strElemList[strElemList.Length-1].Length-1);
			}
			
			int iGrade = SubUtil.Grade2Num(strElemList[fieldMap["grade"]]);
			int iValuePoint = int.Parse(strElemList[fieldMap["vp"]]);
			int iSellGold = int.Parse(strElemList[fieldMap["sellGold"]]);
			
			// A repeated grade overwrites the earlier row.
			m_kEquipGradeMap[iGrade] = new EquipGradeData( iValuePoint,  iSellGold);
		}
	}
	
	void LoadEquipCsv()
	{
		TextAsset pTextAsset = (TextAsset)Resources.Load( "Csv/equip" );
		string strLines = pTextAsset.text;
		string[] strList = strLines.Split( "\n"[0] );
		Dictionary<string,int> fieldMap = SubUtil.SplitField(strList[0]);
		for( int i = 1 ; i < strList.Length ; ++i )
		{
			string[] strElemList = strList[i].Split(';');
			if ( strElemList.Length == 0 || strElemList[0].CompareTo(string.Empty) == 0)
			{
				continue;
			}
			
			if ( strElemList[strElemList.Length-1].EndsWith('\r'))
			{
				strElemList[strElemList.Length-1] = strElemList[strElemList.Length-1].Substring(0, strElemList[strElemList.Length-1].Length-1);
			}
			
			int iId = int.Parse(strElemList[fieldMap["id"]]);
			int iImgId = int.Parse(strElemList[fieldMap["imgId"]]);
			string strName = strElemList[fieldMap["name"]];
			string strExplain = strElemList[fieldMap["explain"]];
			string strSkillView = strElemList[fieldMap["skillView"]];
			int iGrade = SubUtil.Grade2Num(strElemList[fieldMap["grade"]]);
			// SubUtil.GetIntArrayStr turns this single field into the int array passed to
			// Equipment.
			int[] iSkillArr = SubUtil.GetIntArrayStr(strElemList[fieldMap["skillCsvIds"]]);
			
			int iEffectTarget = int.Parse(strElemList[fieldMap["effectTarget"]]);
			int iSeriesNo = int.Parse(strElemList[fieldMap["seriesNo"]]);
			// '@' in the file becomes a line break, so multi-line text can sit inside one
			// semicolon-separated field.
			strExplain = strExplain.Replace('@', '\n');
			strSkillView = strSkillView.Replace('@', '\n');
			
			Equipment equipment = new Equipment(iId, iImgId, strName, iGrade, iSeriesNo, ExpTable.GetInst().GetEquipMaxLevel(iGrade), iSkillArr, strExplain, strSkillView, iEffectTarget);
			// Keyed by the id the Equipment object reports; a later row with the same id replaces
			// the earlier one.
			m_kEquipInfoMap[equipment.GetId()] = equipment;
		}
	}
	
	public Object GetEquipObj(string name)
	{
		if ( !m_kEquipResMap.ContainsKey(name) )
		{
			// A missing asset is cached as null too.
			m_kEquipResMap[name] = Resources.Load("Maps/equip/" + name + "/" + name);
		}
		return m_kEquipResMap[name];
	}
	
	public Equipment GetEquipInfo(int iId)
	{
		// Unlike CharManager.GetCharInfo, an unknown id throws KeyNotFoundException instead of
		// returning null. User.SetBriefInfo calls this without a check.
		return 	m_kEquipInfoMap[iId];
	}
	
	public EquipGradeData GetEquipGradeData( int iGrade )
	{
		return m_kEquipGradeMap[iGrade];
	}
	
	/// <summary>
	/// Returned by value from GetEquipGradeData, so editing the copy leaves the table unchanged.
	/// </summary>
	public struct EquipGradeData {
		public int m_iValuePoint;
		public int m_iSellGold;
		
		public EquipGradeData(int iValuePoint, int iSellGold) {
			m_iValuePoint = iValuePoint;
			m_iSellGold = iSellGold;
		}
	}
}
