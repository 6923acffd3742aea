/*
 * Fills one row of a ranking list with the rank, the name, and the gold and ranking-point rewards
 * written with commas. It keeps both rewards for GetRewardGold and GetRewardRP. The "me" marker is
 * turned on when the unit belongs to the local user.
 */
using UnityEngine;

public class game_rankBar : MonoBehaviour
{
	private int		m_iRewardGold;
	private int		m_iRewardRP;

	// Use this for initialization
	void	Start()
	{
	
	}
	
	// Update is called once per frame
	void	Update()
	{
	
	}

	//-------------------------------------------------------------------------

	public int		GetRewardGold()
	{
		return	m_iRewardGold;
	}

	public int		GetRewardRP()
	{
		return	m_iRewardRP;
	}

	public void		RefreshRankInfo( Unit pUnit, int iRank, string strName, int iGold, int iRankingPoint )
	{
		m_iRewardGold = iGold;
		m_iRewardRP = iRankingPoint;

		Transform	pRank = transform.FindChild( "rank" );
		pRank.GetComponent<UILabel>().text = iRank.ToString();


		Transform	pName = transform.FindChild( "name" );
		pName.GetComponent<UILabel>().text = strName;


		Transform	pGold = transform.FindChild( "gold" );
		// The gold and rankingPoint nodes each hold their label as their first child.
		pGold.GetChild( 0 ).GetComponent<UILabel>().text = SubUtil.GetCommaNum( iGold );


		Transform	pRankingPoint = transform.FindChild( "rankingPoint" );
		pRankingPoint.GetChild( 0 ).GetComponent<UILabel>().text = SubUtil.GetCommaNum( iRankingPoint );


		// This method only ever activates the marker and never hides it.
		if ( pUnit.m_pUser == UserManager.GetInst().m_pMe )
		{
			Transform	pMe = transform.FindChild( "me" );
			pMe.gameObject.SetActive( true );
		}
	}
}
