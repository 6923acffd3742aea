/*
 * Loads integer key/value pairs from the const table once, when the singleton is first requested,
 * and returns them by key. It uses the same header-indexed semicolon parsing as the other
 * managers.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConstManager
{
	private static ConstManager m_pInst = null;
	
	Dictionary<string, int> m_kConstMap;	
	
	public ConstManager( )
	{
		m_kConstMap = new Dictionary<string, int>();
		LoadConstData();
	}
	
	//싱글톤
	public  static ConstManager GetInst( )
	{
		if ( m_pInst == null ) 
		{
			m_pInst = new ConstManager();
		}
		
		return m_pInst;
	}
	
	private void LoadConstData()
	{
		TextAsset pTextAsset = (TextAsset)Resources.Load( "Csv/const" );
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
			
			string strKey = strElemList[fieldMap["key"]];
			int iValue = int.Parse(strElemList[fieldMap["value"]]);
			// Uses Add rather than the indexer, so a duplicate key in the file throws
			// ArgumentException during loading.
			m_kConstMap.Add(strKey, iValue);
		}
	}
	
	public int GetConstValue(string strKey)
	{
		// An unknown key throws KeyNotFoundException; there is no default value.
		return m_kConstMap[strKey];
	}
}
