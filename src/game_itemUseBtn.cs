/*
 * Flags the player's item-use press on the scene when clicked or when J is pressed.
 */
using UnityEngine;

public class game_itemUseBtn : MonoBehaviour
{
	public game_sceneMaker	m_pGameScene;

	

	void	Update()
	{
		if ( Input.GetKeyDown( KeyCode.J ) )
		{
			OnClick();
		}
	}

	void	OnClick()
	{
		m_pGameScene.m_pMe.m_bItemUsePress = true;
	}
}
