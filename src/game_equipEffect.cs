/*
 * Draws an equipment effect icon from three stacked sprites: a background picked by whom the
 * effect targets, a grade frame and the item picture. RefreshEffect chooses the sprites, and
 * SetVisible and SetAlpha apply one setting to all three at once.
 */
using UnityEngine;

public class game_equipEffect : MonoBehaviour
{
	public tk2dSprite		m_pBackImg;
	public tk2dSprite		m_pGradeImg;
	public tk2dSprite		m_pItemImg;

	public bool				m_isPlaying;


	// Use this for initialization
	void		Start ()
	{
		m_isPlaying = false;
	}
	
	public void	RefreshEffect( Equipment pEquip )
	{
		// If the target is neither ME nor TARGET, the background keeps whatever sprite it last
		// showed.
		if ( pEquip.GetEffectTarget() == Skill.SkillTarget.ME )
		{
			m_pBackImg.SetSprite( "game_effect_self" );
		}
		else if ( pEquip.GetEffectTarget() == Skill.SkillTarget.TARGET )
		{
			m_pBackImg.SetSprite( "game_effect_enemy" );
		}

		m_pGradeImg.SetSprite( "equipment_grade_" + pEquip.GetClass() );
		m_pItemImg.SetSprite( "equipment_item_" + pEquip.GetImgId() );
	}

	public void	SetVisible( bool bShow )
	{
		m_pBackImg.GetComponent<Renderer>().enabled = bShow;
		m_pGradeImg.GetComponent<Renderer>().enabled = bShow;
		m_pItemImg.GetComponent<Renderer>().enabled = bShow;
	}

	public void	SetAlpha( float fAlpha )
	{
		// A white tint leaves the sprite colours as they are, so only the alpha changes.
		Color	col = new Color( 1.0f, 1.0f, 1.0f, fAlpha );

		m_pBackImg.color = col;
		m_pGradeImg.color = col;
		m_pItemImg.color = col;
	}
}
