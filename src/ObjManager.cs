/*
 * Caches object prefabs loaded from Maps/obj by name. For each scene GameObject it also caches the
 * ObjBase, Renderer and Collider2D components, so repeated lookups skip Resources.Load and
 * GetComponent. Entries are kept for the life of the singleton.
 */
using UnityEngine;
using System.Collections.Generic;


class ObjManager
{
    private static ObjManager m_pInst;

    public class ObjCache {
        public Renderer m_pRenderer;
        public Collider2D m_pCollider;
        public ObjBase m_pBaseScript;
    }

    private Dictionary<string, Object> m_kObjMap;
    private Dictionary<GameObject, ObjCache> m_kObjCacheMap;

    public ObjManager()
    {
        m_kObjMap = new Dictionary<string, Object>();
        m_kObjCacheMap = new Dictionary<GameObject, ObjCache>();
    }

    public static ObjManager GetInst() {
        if(m_pInst == null) {
            m_pInst = new ObjManager();
        }
        return m_pInst;
    }    

	public Object GetObj(string name) {
		if(!m_kObjMap.ContainsKey(name)) {
			m_kObjMap[name] = Resources.Load("Maps/obj/"+name);
		}
		return m_kObjMap[name];
    }

    public ObjCache GetObjCache(GameObject pObj) {
        // Components are read only on the first request, so a component added or removed later is
        // not reflected in the cache.
        if(!m_kObjCacheMap.ContainsKey(pObj)) {
            ObjCache pCache = new ObjCache();
            pCache.m_pBaseScript = pObj.GetComponent<ObjBase>();
            pCache.m_pRenderer = pObj.GetComponent<Renderer>();
            pCache.m_pCollider = pObj.GetComponent<Collider2D>();
            m_kObjCacheMap[pObj] = pCache;
        }

        return m_kObjCacheMap[pObj];
    }
}
