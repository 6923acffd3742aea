/*
 * GameStart shows the loading panel and either lets the tutorial start the game or picks a map for
 * the current user count and stores it on MatchServer. When the skip flag is set, LateUpdate
 * triggers OnClick once after a delay.
 */
using UnityEngine;
using System.Collections;

public class ready_readyBtn : MonoBehaviour
{
	public ready_sceneMaker	m_pSceneMaker;
	public GameObject m_pLoadingPanel;

	// Use this for initialization
	void Start ()
	{
	}
	
	void OnDestroy()
	{
	}

	void GameStart ()
	{
		print("started");
		m_pLoadingPanel.SetActive(true);

		if ( Tutorial.GetInst().IsEnable() == true )
		{
			Tutorial.GetInst().GameStart();
		}
		else
		{
			MatchServer.GetInst().m_strMapName = MapManager.GetInst().ChoiceMap(UserManager.GetInst().GetUserCount());
		}
	}

	void OnClick()
	{
	}

	void LateUpdate()
	{
		if (AutoClick.autoClick.skipReadyScene)
		{
			StartCoroutine(BtnClickAfterDelay());
			AutoClick.autoClick.skipReadyScene = false;
		}
	}

	IEnumerator BtnClickAfterDelay()
	{
		yield return new WaitForSeconds(AutoClick.autoClick.btnDelay);

		OnClick();
	}
}
