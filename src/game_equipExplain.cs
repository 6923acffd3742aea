/*
 * Shows a popup that explains either an owned equipment or a ready item. Play shows the matching
 * child, fills the title and explanation, and runs the position and alpha tweens forward.
 * OnFinished hides the popup, rewinds and disables both tweens, and then asks the scene to run its
 * queue of explanations. m_isReady stays false from Play until OnFinished.
 */
using UnityEngine;

public class game_equipExplain : MonoBehaviour
{
	public bool				m_isReady;

	public game_sceneMaker	m_pGameScene;

	// Use this for initialization
	void	Start ()
	{
		m_isReady = true;
	
	}
	
	// Update is called once per frame
	void	Update ()
	{
	
	}

	//----------------------------------------------------------------------------------------------------

	public void OnFinished()
	{
		m_isReady = true;
		gameObject.SetActive( false );

		// Rewinding before disabling makes the next Play start both tweens from their first frame.
		GetComponent<TweenPosition>().ResetToBeginning();
		GetComponent<TweenAlpha>().ResetToBeginning();

		GetComponent<TweenPosition>().enabled = false;
		GetComponent<TweenAlpha>().enabled = false;

		// This call comes last, after m_isReady is true again and the tweens are reset, so the
		// scene can start another Play on this same object.
		m_pGameScene.RunEquipExplainQueue();
	}

	public void	Play( EquipmentOwn pEo )
	{
		m_isReady = false;
		gameObject.SetActive( true );

		// The two Play overloads show opposite children: equipment uses equipSlot and ready items
		// use ItemBtn.
		transform.FindChild( "ItemBtn" ).gameObject.SetActive( false );
		transform.FindChild( "equipSlot" ).gameObject.SetActive( true );


		transform.FindChild( "equipSlot" ).GetComponent<equip_equipSlot>().RefreshItemScene( pEo, equip_equipSlot.State.None );
		transform.FindChild( "title" ).GetComponent<UILabel>().text = pEo.GetEquip().GetName();
		// The explanation is the name of the equipment's first skill, looked up by that skill's
		// type cast to an integer id.
		transform.FindChild( "explain" ).GetComponent<UILabel>().text = SkillManager.GetInst().GetSkillData( (int)pEo.GetEquip().GetFirstSkill().GetSkillType() ).m_strName;

		GetComponent<TweenPosition>().enabled = true;
		GetComponent<TweenAlpha>().enabled = true;

		GetComponent<TweenPosition>().PlayForward();
		GetComponent<TweenAlpha>().PlayForward();
	}

	public void	Play( ReadyItem pItem )
	{
		m_isReady = false;
		gameObject.SetActive( true );

		transform.FindChild( "ItemBtn" ).gameObject.SetActive( true );
		transform.FindChild( "equipSlot" ).gameObject.SetActive( false );

		transform.FindChild( "ItemBtn" ).GetComponent< ready_itemBtn >().Refresh( pItem );
		transform.FindChild( "title" ).GetComponent<UILabel>().text = pItem.GetShowName();
		transform.FindChild( "explain" ).GetComponent<UILabel>().text = pItem.GetExplain();

		GetComponent<TweenPosition>().enabled = true;
		GetComponent<TweenAlpha>().enabled = true;

		GetComponent<TweenPosition>().PlayForward();
		GetComponent<TweenAlpha>().PlayForward();
	}
}
