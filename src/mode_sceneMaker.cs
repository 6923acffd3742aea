using UnityEngine;

public class mode_sceneMaker : MonoBehaviour
{
	public GameObject m_pOkPanel;

	// Use this for initialization
	void Start ()
	{
		PlayerManager.GetInst().SetGoldReducer(0);
		PlayerManager.GetInst().RefreshStatusBar();
		PlayerManager.GetInst().PushSceneStep("Mode");
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (GameObject.Find("BackBtn").GetComponent<BoxCollider>().enabled == true)
			{
				OnBack();
			}
		}
	}

	public void OnBack()
	{
		GameObject.Find("BackBtn").GetComponent<BoxCollider>().enabled = false;

		AutoFade.LoadLevel(PlayerManager.GetInst().PopSceneStep(), 0.3f, 0.3f, Color.black);
	}

	public void OnHome()
	{
		PlayerManager.GetInst().ClearSceneStep();
		AutoFade.LoadLevel("SLobby", 0.3f, 0.3f, Color.black);
	}

	public void OpenOkPanel(string strText)
	{
		m_pOkPanel.SetActive(true);
		
		m_pOkPanel.transform.FindChild("Dialog").FindChild("body").GetComponent<UILabel>().text = strText;
	}
	
	public void OnOkPanelOkBtn()
	{
		m_pOkPanel.SetActive(false);
	}
}
