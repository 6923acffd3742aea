/*
 * Shows tutorial markers. A single exclamation mark is moved onto a unit for two seconds. Copies
 * of a hidden arrow template are placed at map points or on tile prefabs whose names contain "sp"
 * or "Box". Ground arrows and object arrows are kept in separate lists, so each group can be
 * removed on its own.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 튜토리얼의 느낌표와 화살표 : 바닥의 목표 지점, SP와 아이템 박스 위에 화살표를 붙이고 뗀다.
/// </summary>
public class game_tutorialMaker : MonoBehaviour
{
	public GameObject	m_pArrow;				// 화살표 원본
	public GameObject	m_pExclamationMark;		// 느낌표

	List<GameObject>	m_kGroundArrowList = new List<GameObject>();
	List<GameObject>	m_kObjArrowList = new List<GameObject>();

	void Start()
	{
		// The templates stay hidden; only the copies made in AddArrow are switched on.
		m_pArrow.SetActive(false);
		m_pExclamationMark.SetActive(false);
	}

	// 유닛 머리 위에 느낌표를 잠시 보여준다.
	public void ShowExclamationMark(Unit pUnit)
	{
		m_pExclamationMark.transform.parent = pUnit.transform;
		m_pExclamationMark.transform.localPosition = new Vector3(0, 1.0f, 0);
		m_pExclamationMark.SetActive(true);
		// This cancels a hide still pending from an earlier call, so the new mark gets its full
		// two seconds. It also stops any other coroutine on this component.
		StopAllCoroutines();
		StartCoroutine(HideExclamationMark());
	}

	IEnumerator HideExclamationMark()
	{
		yield return new WaitForSeconds(2.0f);
		m_pExclamationMark.SetActive(false);
	}

	GameObject AddArrow(Transform pParent, Vector3 kLocalPos)
	{
		GameObject pArrow = Instantiate(m_pArrow) as GameObject;
		pArrow.transform.parent = pParent;
		pArrow.transform.localPosition = kLocalPos;
		pArrow.SetActive(true);
		return pArrow;
	}

	public void AttachGroundArrow(Vector2 kWorldPos)
	{
		// The given position is set as a local position under the map instance, with z set to 0.
		m_kGroundArrowList.Add(AddArrow(MapManager.GetInst().m_pMapInst.transform, new Vector3(kWorldPos.x, kWorldPos.y, 0)));
	}

	// 맵 오브젝트 중 이름에 strName이 들어간 것 위에 화살표
	void AttachObjArrows(string strName)
	{
		int mapX = 0;
		int mapY = 0;
		int layer = 0;
		GameObject prefabOfTile = null;
		tk2dTileMap pTileMap = MapManager.GetInst().m_pTileMap;
		for (int i = 0; i < pTileMap.GetTilePrefabsListCount(); i++)
		{
			pTileMap.GetTilePrefabsListItem(i, ref mapX, ref mapY, ref layer, ref prefabOfTile);
			// The name match is a case-sensitive substring test. The arrow is placed 0.5 above the
			// prefab and moves with it.
			if (prefabOfTile && prefabOfTile.name.Contains(strName))
				m_kObjArrowList.Add(AddArrow(prefabOfTile.transform, new Vector3(0, 0.5f, 0)));
		}
	}

	public void AttachSpArrow()
	{
		AttachObjArrows("sp");
	}

	public void AttachItemBoxArrow()
	{
		AttachObjArrows("Box");
	}

	void DetachArrows(List<GameObject> kList)
	{
		foreach (GameObject pArrow in kList)
			Destroy(pArrow);
		// The list is cleared after destroying, so a second call does nothing to arrows already
		// removed.
		kList.Clear();
	}

	public void DetachGroundArrows()
	{
		DetachArrows(m_kGroundArrowList);
	}

	public void DetachObjArrows()
	{
		DetachArrows(m_kObjArrowList);
	}
}
