/*
 * Draws one pet slot: a thumbnail, a level label, a status badge and an optional selection marker,
 * chosen by a State value from pet_sceneMaker. Clicking the slot reports its stored pet back to
 * the scene maker, which is found at the root object /SceneMaker.
 */
using UnityEngine;

public class pet_petSlot : MonoBehaviour
{
	/// <summary>
	/// None draws no badge; Equiped and Having use the equip child, while GoldBuy and GemBuy use
	/// the price child and hide the level label.
	/// </summary>
	public enum State
	{
		None,
		Equiped,
		Having,
		GoldBuy,
		GemBuy,

	}

	/// <summary>
	/// Pet last passed to RefreshScene; a null pet does not clear it, and it stays null if none was
	/// ever passed.
	/// </summary>
	private Pet m_pMe;
	private pet_sceneMaker m_pSceneMaker;

	// Use this for initialization
	void Start ()
	{
		m_pSceneMaker = GameObject.Find("/SceneMaker").GetComponent<pet_sceneMaker>();
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	void OnClick()
	{
		SoundManager.GetSingleton().PlayShot("snd_button_beep");

		m_pSceneMaker.SelectPetSlot(m_pMe);
	}


	/// <summary>
	/// Badges and the select marker are only switched on here, never off, so a reused slot keeps
	/// earlier indicators; the list slots are rebuilt fresh by RefreshPetList.
	/// </summary>
	public void RefreshScene(Pet pPet, State eState, bool isSelected)
	{
		if (pPet != null)
		{
			m_pMe = pPet;
		}

		Transform pLevelObj = transform.FindChild("level");

		UISprite pPetSp = transform.FindChild("pet").GetComponent<UISprite>();


		if (pPet == null)
		{
			pPetSp.gameObject.SetActive(false);
			pLevelObj.gameObject.SetActive(false);
		}
		else
		{
			pPetSp.gameObject.SetActive(true);
			pLevelObj.gameObject.SetActive(true);

			pPetSp.spriteName = "pet_" + pPet.GetResName() + "_thumbnail";
		}

		if (eState == State.Equiped)
		{
			Transform pEquip = transform.FindChild("equip");
			if (pEquip != null)
			{
				UISprite pSp = pEquip.GetComponent<UISprite>();
				pSp.gameObject.SetActive(true);
				pSp.spriteName = "pet_status_equiped";
			}
		}
		else if (eState == State.Having)
		{
			Transform pEquip = transform.FindChild("equip");
			if (pEquip != null)
			{
				UISprite pSp = pEquip.GetComponent<UISprite>();
				pSp.gameObject.SetActive(true);
				pSp.spriteName = "pet_status_possession";
			}
		}
		else if (eState == State.GoldBuy)
		{
			Transform pEquip = transform.FindChild("price");
			if (pEquip != null)
			{
				UISprite pSp = pEquip.GetComponent<UISprite>();
				pSp.gameObject.SetActive(true);
				pSp.spriteName = "pet_status_locked_gold";

				pLevelObj.gameObject.SetActive(false);

				// The price text goes into the first child of the price object.
				Transform pPriceLabel = pEquip.GetChild(0);
				pPriceLabel.GetComponent<UILabel>().text = pPet.GetGoldPrice().ToString();
			}
		}
		else if (eState == State.GemBuy)
		{
			Transform pEquip = transform.FindChild("price");
			if (pEquip != null)
			{
				UISprite pSp = pEquip.GetComponent<UISprite>();
				pSp.gameObject.SetActive(true);
				pSp.spriteName = "pet_status_locked_gem";

				pLevelObj.gameObject.SetActive(false);

				Transform pPriceLabel = pEquip.GetChild(0);
				pPriceLabel.GetComponent<UILabel>().text = pPet.GetGemPrice().ToString();
			}
		}

		// Level shows the owned PetOwn level, or 1 for a pet the player does not own; for price
		// states this still writes the hidden label.
		if (pLevelObj != null && pPet != null)
		{
			UILabel pLabel = pLevelObj.GetComponent<UILabel>();
			if (PlayerManager.GetInst().GetPetMap().ContainsKey(pPet.GetId()))
			{
				PetOwn pPetOwn = PlayerManager.GetInst().GetPetMap()[pPet.GetId()];
				
				pLabel.text = pPetOwn.GetLevel().ToString();
			}
			else
			{
				pLabel.text = "1";
			}
		}
		
		if (isSelected)
		{
			Transform pSelect = transform.FindChild("select");
			if (pSelect != null)
			{
				pSelect.gameObject.SetActive(true);
			}
		}
		

	}
}
