/*
 * Loads the emoticon table once, when the singleton is created, and answers lookups by id,
 * returning null for unknown ids. After filling the map, loading also grants emoticon 3 through
 * PlayerManager, so the first access here also touches the PlayerManager singleton.
 */
using UnityEngine;
using System.Collections.Generic;

class EmoticonManager
{
	static EmoticonManager m_pInst = null;
	
	Dictionary<int, Emoticon> m_kEmoticonInfoMap;

	public EmoticonManager() {
		LoadEmoticonCsv();
	}
	
	public static EmoticonManager GetInst() {
		if ( m_pInst == null ) {
			m_pInst = new EmoticonManager();
		}
		return m_pInst;
	}
	
	public Dictionary<int, Emoticon> GetEmoticonInfoMap()
	{
		return m_kEmoticonInfoMap;
	}
	
	public Emoticon GetEmoticonInfo(int id)
	{
		if ( m_kEmoticonInfoMap.ContainsKey(id) )
		{
			return m_kEmoticonInfoMap[id];
		}
		return null;
	}

	void LoadEmoticonCsv()
	{
		m_kEmoticonInfoMap = new Dictionary<int, Emoticon>();
		TextAsset pTextAsset = (TextAsset)Resources.Load( "Csv/item_emoticon" );
		string strLines = pTextAsset.text;
		string[] strList = strLines.Split( "\n"[0] );
		Dictionary<string,int> fieldMap = SubUtil.SplitField(strList[0]);
		for( int i = 1 ; i < strList.Length ; ++i )
		{
			string[] strElemList = strList[i].Split(';');
			if ( strElemList.Length == 0 || strElemList[0].CompareTo(string.Empty) == 0 )
			{
				continue;
			}
			
			if ( strElemList[strElemList.Length-1].EndsWith('\r'))
			{
				strElemList[strElemList.Length-1] = strElemList[strElemList.Length-1].Substring(0, strElemList[strElemList.Length-1].Length-1);
			}
			
			int iId = int.Parse(strElemList[fieldMap["id"]]);
			string strName = strElemList[fieldMap["name"]];
			// Prices are read with int.Parse and then widened to float, so the file must hold
			// whole numbers.
			float buyGold = int.Parse(strElemList[fieldMap["buyGold"]]);
			float buyCashGoogle = int.Parse(strElemList[fieldMap["buyCashGoogle"]]);
			float buyCashApple = int.Parse(strElemList[fieldMap["buyCashApple"]]);
			// Add throws ArgumentException on a duplicate id.
			m_kEmoticonInfoMap.Add(iId, new Emoticon(iId, strName, string.Empty, buyGold, buyCashGoogle, buyCashApple ));
		}
		// Runs once, after the loop. Loading happens only in the constructor, so this runs once
		// per singleton instance.
		PlayerManager.GetInst().AddEmoticon(3);
	}
}
