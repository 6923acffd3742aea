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
        Hide(pMaker.m_pOkPanel);
    }

    static void Ready()
    {
        Maker<ready_sceneMaker>();
    }

    static void Game()
    {
        Maker<game_sceneMaker>();
    }

    static void Char()
    {
        char_sceneMaker pMaker = Maker<char_sceneMaker>();
        Transform pBox = pMaker.m_pOkPanel.transform.GetChild(1);
        Hide(pMaker.m_pOkPanel, pMaker.m_pLoadingPanel, pBox.FindChild("OkBtn").gameObject, pBox.FindChild("CancelBtn").gameObject, pBox.FindChild("UpgradeBtn").gameObject);
        Object.DestroyImmediate(pMaker.m_pCharThum);
        pMaker.m_pCharThum = (GameObject)Resources.Load("Prefabs/char_thum");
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
        shop_sceneMaker pMaker = Maker<shop_sceneMaker>();
        Hide(pMaker.m_pLoadingPanel, pMaker.m_pYesNoPanel, pMaker.m_pOkPanel, pMaker.m_pPickEft.gameObject, pMaker.m_pWhiteBg, pMaker.m_pResultBg, pMaker.m_pOkBtn);
    }

    static void Market()
    {
        market_sceneMaker pMaker = Maker<market_sceneMaker>();
        Hide(pMaker.m_pLoadingPanel, pMaker.m_pOkPanel, pMaker.m_pYesNoPanel, pMaker.m_pSpecialItem);
        Object.DestroyImmediate(pMaker.m_pMarketContent);
        pMaker.m_pMarketContent = (GameObject)Resources.Load("Prefabs/market_content");
    }
}
