/*
 * Caches effect, particle and shop-animation assets loaded from Resources by name. Each getter
 * loads an asset on the first request and returns the stored Object after that. A lazily created
 * singleton owns the three caches.
 */
using UnityEngine;
using System.Collections.Generic;

public class EffectManager
{
	private Dictionary<string, Object> m_kEffectMap;
	private Dictionary<string, Object> m_kParticleMap;
	/// <summary>
	/// Shared by the character and equipment shop getters. Equipment keys carry a "pickbox_equip/"
	/// prefix so the two kinds never collide.
	/// </summary>
	private Dictionary<string, Object> m_kShopObjMap;
	
	private static EffectManager m_pInst = null;
	
	public EffectManager()
	{
		m_kEffectMap = new Dictionary<string, Object>();
		m_kParticleMap = new Dictionary<string, Object>();
		m_kShopObjMap = new Dictionary<string, Object>();
	}
	
	public static EffectManager GetInst()
	{
		if ( m_pInst == null ) 
		{
			m_pInst = new EffectManager();
		}
		return m_pInst;
	}
	
	public Object GetEffectObj(string name)
	{
		if ( !m_kEffectMap.ContainsKey(name) )
		{
			m_kEffectMap[name] = Resources.Load("Maps/effect/" + name + "/" + name);
		}
		return m_kEffectMap[name];
	}
	
	public Object GetShopCharAniObj(string name)
	{
		if ( !m_kShopObjMap.ContainsKey(name) )
		{
			m_kShopObjMap[name] = Resources.Load("Effects/pickbox_char/" + name);
		}
		return m_kShopObjMap[name];
	}
	
	public Object GetShopEquipAniObj(string name)
	{
		// Without the prefix, an equipment asset with the same name as a cached character asset
		// would return the character object.
		if ( !m_kShopObjMap.ContainsKey("pickbox_equip/" + name) )
		{
			m_kShopObjMap["pickbox_equip/" + name] = Resources.Load("Effects/pickbox_equip/" + name);
		}
		return m_kShopObjMap["pickbox_equip/" + name];
	}
	
	public Object GetParticleObj(string name)
	{
		if ( !m_kParticleMap.ContainsKey(name) )
		{
			m_kParticleMap[name] = Resources.Load("Effects/prefab/" + name);
		}
		return m_kParticleMap[name];
	}
	
	/// <summary>
	/// A plain field holder with no behaviour of its own.
	/// </summary>
	public class EffectProp
	{
		public string			m_strName;
		
		public SmoothMoves.BoneAnimation		m_pAni;
		public float			m_fTime;
		public bool			m_isBlink;
	}
}
