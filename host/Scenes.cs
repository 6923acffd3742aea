// The scenes that Unity's editor would hold, built in code: each scene is its maker on /SceneMaker, with the panels
// that the scene starts hidden. Everything else the code looks up is made blank by the engine stand-in.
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
        EngineLoop.RegisterScene("Login", () =>
        {
            login_sceneMaker pMaker = Maker<login_sceneMaker>();
            Hide(pMaker.m_pOkPanel, pMaker.m_pUpdatePanel, pMaker.m_pLogoPanel, pMaker.m_pInputBg, pMaker.m_pLoadingPanel);
        });
        EngineLoop.RegisterScene("SLobby", () => Maker<slobby_sceneMaker>());
        EngineLoop.RegisterScene("Mode", () => Maker<mode_sceneMaker>());
        EngineLoop.RegisterScene("Ready", () => Maker<ready_sceneMaker>());
        EngineLoop.RegisterScene("Game", () => Maker<game_sceneMaker>());
        EngineLoop.RegisterScene("Char", () => Maker<char_sceneMaker>());
        EngineLoop.RegisterScene("Equip", () => Maker<equip_sceneMaker>());
        EngineLoop.RegisterScene("Pet", () => Maker<pet_sceneMaker>());
        EngineLoop.RegisterScene("Shop", () => Maker<shop_sceneMaker>());
        EngineLoop.RegisterScene("Market", () => Maker<market_sceneMaker>());
    }
}
