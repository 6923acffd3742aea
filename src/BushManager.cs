/*
 * Tracks bush objects and, per bush group number, the objects hidden in that group, and switches
 * their renderers on or off for a viewing unit. A lazily created singleton keeps a group map and a
 * flat list of every hide object. AddBushHideObject and RemoveBushHideObject keep the two in step,
 * and SetVisibleAllHideObj walks the flat list.
 */
using UnityEngine;
using System.Collections.Generic;

public class BushManager {
	static BushManager m_pInst = null;
	
	List<Bush_obj> m_kBushList;
	
	/// <summary>
	/// An object added under two groups appears in both group lists and twice in m_kHideObjList;
	/// each Remove drops only one occurrence.
	/// </summary>
	Dictionary<int, List<ObjBase>> m_kBushHideMap;
	List<ObjBase> m_kHideObjList;
	
	public BushManager() {
		m_kBushList = new List<Bush_obj>();
		m_kBushHideMap = new Dictionary<int, List<ObjBase>>();
		m_kHideObjList = new List<ObjBase>();
	}
	public static void Destroy() {
		m_pInst = null;
	}
	public static BushManager GetInst() {
		if ( m_pInst == null ) {
			m_pInst = new BushManager();
		}
		return m_pInst;
	}
	
	public void AddBush(Bush_obj pBush)
	{
		m_kBushList.Add(pBush);	
	}
	
	public List<Bush_obj> GetBushList()
	{
		return m_kBushList;
	}
	
	public void AddBushHideObject(int iGroupNum, ObjBase pObj)
	{
		if ( !m_kBushHideMap.ContainsKey(iGroupNum) )
		{
			m_kBushHideMap[iGroupNum] = new List<ObjBase>();
		}
		
		m_kBushHideMap[iGroupNum].Add(pObj);
		m_kHideObjList.Add(pObj);
	}
	
	/// <summary>
	/// The group must already exist; for an unknown group the dictionary indexer throws
	/// KeyNotFoundException.
	/// </summary>
	public void RemoveBushHideObject(int iGroupNum, ObjBase pObj)
	{
		m_kBushHideMap[iGroupNum].Remove(pObj);
		m_kHideObjList.Remove(pObj);
	}
	
	public List<ObjBase> GetBushHideObjectList(int iGroupNum)
	{
		if ( m_kBushHideMap.ContainsKey(iGroupNum) )
		{
			return m_kBushHideMap[iGroupNum];
		}
		return null;
	}
	
	public void SetVisibleAllHideObj(Unit pUnit, bool bVisible)
	{
		foreach ( ObjBase pObj in m_kHideObjList )
		{
			// When hiding while the unit is in a bush, objects of the unit's own group are skipped
			// and keep their current renderer state. When showing, every object is enabled.
			if ( !bVisible && pUnit.m_pBush != null
				&& m_kBushHideMap.ContainsKey(pUnit.m_iBushGroup)
				&& m_kBushHideMap[pUnit.m_iBushGroup].Contains(pObj) )
			{
				continue;
			}
			
			pObj.GetComponent<Renderer>().enabled = bVisible;
		}
	}
}
