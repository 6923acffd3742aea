// The scenes that Unity's editor would hold, built in code: each scene is its maker on /SceneMaker, with the objects
// the scene places and the panels it starts hidden. Everything else the code looks up is made blank by the engine stand-in.
using UnityEngine;

public static class Scenes
{
    static T Maker<T>() where T : MonoBehaviour
    {
        return new GameObject("SceneMaker").AddComponent<T>();
    }

    static void Hide(params GameObject[] kObjects)
    {
        foreach (GameObject pObj in kObjects) pObj.SetActive(false);
    }

    public static void Register()
    {
        EngineLoop.RegisterScene("Login", Login);
        EngineLoop.RegisterScene("SLobby", SLobby);
        EngineLoop.RegisterScene("Mode", Mode);
        EngineLoop.RegisterScene("Ready", Ready);
        EngineLoop.RegisterScene("Game", Game);
        EngineLoop.RegisterScene("Char", Char);
        EngineLoop.RegisterScene("Equip", Equip);
        EngineLoop.RegisterScene("Pet", Pet);
        EngineLoop.RegisterScene("Shop", Shop);
        EngineLoop.RegisterScene("Market", Market);
    }

    static void Login()
    {
        login_sceneMaker pMaker = Maker<login_sceneMaker>();
        Hide(pMaker.m_pOkPanel, pMaker.m_pUpdatePanel, pMaker.m_pLogoPanel, pMaker.m_pInputBg, pMaker.m_pLoadingPanel);
    }

    static void SLobby()
    {
        slobby_sceneMaker pMaker = Maker<slobby_sceneMaker>();
        Hide(pMaker.m_pOkPanel);
    }

    static void Mode()
    {
        mode_sceneMaker pMaker = Maker<mode_sceneMaker>();
        mode_quickStartBtn pQuickStart = pMaker.transform.Find("QuickStartBtn").gameObject.AddComponent<mode_quickStartBtn>();
        Hide(pMaker.m_pOkPanel, pQuickStart.m_pLoadingPanel);
    }

    // The Ready room: the roster's 4 slots, the chat's label rows, the Play button (Play, for the master) and ready items.
    static void Ready()
    {
        ready_sceneMaker pMaker = Maker<ready_sceneMaker>();
        for (int i = 0; i < 4; i++) pMaker.m_pGrid.GetChild(i).gameObject.AddComponent<char_charSlot>();
        for (int i = 0; i < 4; i++) pMaker.m_pChatGrid.GetChild(i).GetComponent<UILabel>();

        pMaker.m_pPlayBtn.GetComponent<UIButton>().onClick.Add(new EventDelegate(pMaker, "Play"));
        pMaker.m_pPlayBtn.transform.GetChild(0).name = "Background";    // the button's sprite, child 0
        ready_readyBtn pReadyBtn = pMaker.m_pPlayBtn.AddComponent<ready_readyBtn>();
        Object.DestroyImmediate(pReadyBtn.m_pLoadingPanel);
        pReadyBtn.m_pLoadingPanel = pMaker.m_pLoadingPanel;

        ReadyItem.ItemType[] kItems = { ReadyItem.ItemType.RandomItemGet, ReadyItem.ItemType.HPMaxPlus10, ReadyItem.ItemType.FullSP };
        for (int i = 0; i < kItems.Length; i++)
        {
            GameObject pItem = pMaker.transform.Find("Items/" + i).gameObject;
            pItem.AddComponent<UIToggle>();
            pItem.AddComponent<ready_itemBtn>().m_eItemType = kItems[i];
        }
        Hide(pMaker.m_pLoadingPanel, pMaker.m_pOkPanel);
    }

    static void Game()
    {
        game_sceneMaker pMaker = Maker<game_sceneMaker>();
        Hide(pMaker.m_pResultPanel.gameObject, pMaker.m_pOkPanel, pMaker.m_pTutorialPanel, pMaker.m_pUIExplain);
    }

    static void Char()
    {
        Maker<char_sceneMaker>();
    }

    static void Equip()
    {
        Maker<equip_sceneMaker>();
    }

    static void Pet()
    {
        Maker<pet_sceneMaker>();
    }

    static void Shop()
    {
        Maker<shop_sceneMaker>();
    }

    static void Market()
    {
        Maker<market_sceneMaker>();
    }
}
