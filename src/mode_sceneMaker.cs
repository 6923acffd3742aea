/*
 * Scene controller for the mode screen. On start it resets the gold reducer to 0, refreshes the
 * status bar and pushes "Mode" onto the scene stack. Back pops that stack, home clears it and goes
 * to SLobby, and an OK panel shows messages.
 */
using UnityEngine;

// 빠른 시작의 매치 서버 콜백(Connected, FullRoomError, ConnectionFail)은 로비의 것을 물려받는다.
public class mode_sceneMaker : slobby_sceneMaker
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
		// Disabling the collider first also blocks the Escape check in Update, so the step stack
		// is popped only once during the fade.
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
