// The scenes that Unity's editor would hold, built in code: each scene is its maker on /SceneMaker, with the objects
// the scene places and the panels it starts hidden. Everything else the code looks up is made blank by the engine stand-in.
using UnityEngine;

/// <summary>
/// Builds each scene's objects from code. A builder first makes the scene's maker component. It
/// then adds components and click or tween callbacks to the maker's objects and swaps some template
/// fields for prefabs from Resources. Last, it hides what starts closed.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Returns the added component rather than the object, so each builder can read the maker's
    /// fields straight away.
    /// </summary>
    static T Maker<T>() where T : MonoBehaviour
    {
        return new GameObject("SceneMaker").AddComponent<T>();
    }

    /// <summary>
    /// Deactivates the given objects in the order passed; with no arguments the loop does nothing.
    /// </summary>
    static void Hide(params GameObject[] kObjects)
    {
        foreach (GameObject pObj in kObjects) pObj.SetActive(false);
    }

    /// <summary>
    /// Binds ten names to the builders of the same name; a scene is only built here if EngineLoop
    /// is asked for one of these names.
    /// </summary>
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
        // QuickStartBtn must be a direct child of the maker. Its component is added here so that
        // its m_pLoadingPanel exists when the panels are hidden below.
        mode_quickStartBtn pQuickStart = pMaker.transform.Find("QuickStartBtn").gameObject.AddComponent<mode_quickStartBtn>();
        Hide(pMaker.m_pOkPanel, pQuickStart.m_pLoadingPanel);
    }

    // The Ready room: the roster's 4 slots, the chat's label rows, the Play button (Play, for the master) and ready items.
    static void Ready()
    {
        ready_sceneMaker pMaker = Maker<ready_sceneMaker>();
        // The grid needs at least Globals.MAX_ROOM_USER children, or GetChild throws; each child
        // becomes one roster slot.
        for (int i = 0; i < Globals.MAX_ROOM_USER; i++) pMaker.m_pGrid.GetChild(i).gameObject.AddComponent<char_charSlot>();
        for (int i = 0; i < 4; i++) pMaker.m_pChatGrid.GetChild(i).GetComponent<UILabel>();

        // NGUI's EventDelegate calls the maker's method by the name Play, so renaming that method
        // silently breaks the click.
        pMaker.m_pPlayBtn.GetComponent<UIButton>().onClick.Add(new EventDelegate(pMaker, "Play"));
        pMaker.m_pPlayBtn.transform.GetChild(0).name = "Background";    // the button's sprite, child 0
        // The ready button brings its own loading panel. That panel is destroyed and the field
        // pointed at the scene's shared one, so a single panel serves both the button and the
        // scene.
        ready_readyBtn pReadyBtn = pMaker.m_pPlayBtn.AddComponent<ready_readyBtn>();
        Object.DestroyImmediate(pReadyBtn.m_pLoadingPanel);
        pReadyBtn.m_pLoadingPanel = pMaker.m_pLoadingPanel;

        // Items/0 gets RandomItemGet, Items/1 HPMaxPlus10 and Items/2 FullSP, matched by index. A
        // type added here needs a child with the next number.
        ReadyItem.ItemType[] kItems = { ReadyItem.ItemType.RandomItemGet, ReadyItem.ItemType.HPMaxPlus10, ReadyItem.ItemType.FullSP };
        for (int i = 0; i < kItems.Length; i++)
        {
            GameObject pItem = pMaker.transform.Find("Items/" + i).gameObject;
            pItem.AddComponent<UIToggle>();
            pItem.AddComponent<ready_itemBtn>().m_eItemType = kItems[i];
        }
        // Hidden last, after the ready button has taken the shared loading panel.
        Hide(pMaker.m_pLoadingPanel, pMaker.m_pOkPanel);
    }

    // The Game scene: the equipment/ready-item explain popups (each back to its queue when its tween ends), the item
    // button (its child 0 the held item's icon) and the emoticon toggle, whose panel (m_pChildPanel, holding the table
    // of Prefabs/emoticonBtn, a button's parent.parent.parent) starts closed.
    static void Game()
    {
        game_sceneMaker pMaker = Maker<game_sceneMaker>();
        pMaker.m_pItemUseBtn.AddComponent<game_itemUseBtn>();
        game_emoticonToggleBtn pToggle = pMaker.m_pEmoticonToggleBtn.AddComponent<game_emoticonToggleBtn>();
        // The table moves under m_pChildPanel with its local transform kept (false). Hiding that
        // panel below therefore closes the table too.
        Transform pPanel = pToggle.transform.Find("m_pChildPanel");
        pToggle.transform.Find("m_pTable").SetParent(pPanel, false);
        // m_pTableContent is non-public, so reflection reads and writes it. Its current object is
        // destroyed, then the field is set to the emoticonBtn prefab asset. If the field were
        // renamed, GetField would return null and GetValue would throw.
        System.Reflection.FieldInfo pContent = typeof(game_emoticonToggleBtn).GetField("m_pTableContent", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        Object.DestroyImmediate((GameObject)pContent.GetValue(pToggle));
        pContent.SetValue(pToggle, Resources.Load("Prefabs/emoticonBtn"));
        foreach (GameObject pExplain in pMaker.m_pEquipExplains)
        {
            game_equipExplain pGee = pExplain.AddComponent<game_equipExplain>();
            pExplain.transform.Find("equipSlot").gameObject.AddComponent<equip_equipSlot>();
            pExplain.transform.Find("ItemBtn").gameObject.AddComponent<ready_itemBtn>();
            // Each popup's TweenPosition calls its own game_equipExplain.OnFinished by name when
            // the tween ends.
            pExplain.GetComponent<TweenPosition>().onFinished.Add(new EventDelegate(pGee, "OnFinished"));
        }
        // pPanel is the emoticon child panel found above; it starts closed along with the result,
        // ok, tutorial, explain and score objects.
        Hide(pMaker.m_pResultPanel.gameObject, pMaker.m_pOkPanel, pMaker.m_pTutorialPanel, pMaker.m_pUIExplain, pMaker.m_pScoreBtn, pPanel.gameObject);

        // The tutorial's marks and arrows, and its panel's notice, guides (hidden) and touch icon.
        new GameObject("TutorialSceneMaker").AddComponent<game_tutorialMaker>();
        Transform pTutorial = pMaker.m_pTutorialPanel.transform;
        pTutorial.Find("noticeBg/Label").GetComponent<UILabel>();
        pTutorial.Find("touchIcon");
        Hide(pTutorial.Find("joysticGuider").gameObject, pTutorial.Find("itemGuider").gameObject, pTutorial.Find("skillGuider").gameObject);
    }

    static void Char()
    {
        char_sceneMaker pMaker = Maker<char_sceneMaker>();
        // Child 1 of the ok panel is the box holding the OkBtn, CancelBtn and UpgradeBtn children,
        // so this index follows the prefab's child order.
        Transform pBox = pMaker.m_pOkPanel.transform.GetChild(1);
        Hide(pMaker.m_pOkPanel, pMaker.m_pLoadingPanel, pBox.FindChild("OkBtn").gameObject, pBox.FindChild("CancelBtn").gameObject, pBox.FindChild("UpgradeBtn").gameObject);
        Object.DestroyImmediate(pMaker.m_pCharThum);
        // Resources.Load returns the prefab asset itself, so the maker's thumbnail template
        // becomes the char_thum prefab.
        pMaker.m_pCharThum = (GameObject)Resources.Load("Prefabs/char_thum");
    }

    static void Equip()
    {
        equip_sceneMaker pMaker = Maker<equip_sceneMaker>();

        // An equipment slot: equip_equipSlot; children 0 level, 1 equipped mark, 2 selector, 3 lock (label), 4 item, 5, 6 light, 7 newBadge.
        GameObject Slot(GameObject pObj)
        {
            // The check keeps a component the object already has, so Slot can be applied to a
            // prefab or scene object without stacking a second one.
            if (pObj.GetComponent<equip_equipSlot>() == null) pObj.AddComponent<equip_equipSlot>();
            for (int i = 0; i < 7; i++) pObj.transform.GetChild(i);
            pObj.transform.Find("newBadge");
            // Children 1, 2, 3, 5, 6 and 7 start hidden, while 0 (level) and 4 (item) stay shown.
            // GetChild(7) means a slot needs at least eight children.
            foreach (int i in new[] { 1, 2, 3, 5, 6, 7 }) pObj.transform.GetChild(i).gameObject.SetActive(false);
            return pObj;
        }

        Object.DestroyImmediate(pMaker.m_pEquipSlot);
        // The slot template becomes the equipSlot prefab, prepared by Slot like every scene slot.
        pMaker.m_pEquipSlot = Slot((GameObject)Resources.Load("Prefabs/equipSlot"));
        string[] kSlotNames = { "COpen", "BOpen", "AOpen", "SOpen" };
        // Slot i gets slot number i and the name kSlotNames[i], in the C, B, A, S order of
        // CharDefine.MOUNT_SLOT; kSlotNames holds four names.
        for (int i = 0; i < pMaker.m_pEquipedSlot.Length; i++)
        {
            GameObject pSlot = Slot(pMaker.m_pEquipedSlot[i]);
            pSlot.name = kSlotNames[i];
            pSlot.GetComponent<equip_equipSlot>().m_iSlotNum = i;
            // pSlot is declared inside the loop, so each lambda captures its own slot and a click
            // passes that slot to OnEquipedSlotClick.
            pSlot.GetComponent<UIButton>().onClick.Add(new EventDelegate(() => pMaker.OnEquipedSlotClick(pSlot)));
        }
        // In each equip set panel, the slot is child 3 of child 1.
        Slot(pMaker.m_pEquipSetPanel1.transform.GetChild(1).GetChild(3).gameObject);
        Slot(pMaker.m_pEquipSetPanel2.transform.GetChild(1).GetChild(3).gameObject);
        Slot(pMaker.m_pOkPanel.transform.Find("equipSlot").gameObject);

        // The upgrade panel's target and material slots and their effect: light, move, fade out, then the result.
        foreach (GameObject pSlot in new[] { pMaker.m_pTargetSlot, pMaker.m_pMaterialSlot })
            Slot(pSlot).transform.SetParent(pMaker.m_pUpgradePanel.transform, false);
        // Three tween ends chain the upgrade effect. The light's (child 6) alpha end calls
        // LightEnd, the slot's position tween calls MoveEnd, and its own alpha tween calls
        // FadeOutEnd.
        EventDelegate.Add(pMaker.m_pTargetSlot.transform.GetChild(6).GetComponent<TweenAlpha>().onFinished, pMaker.ShowUpgradeEffect_LightEnd);
        EventDelegate.Add(pMaker.m_pTargetSlot.GetComponent<TweenPosition>().onFinished, pMaker.ShowUpgradeEffect_MoveEnd);
        EventDelegate.Add(pMaker.m_pTargetSlot.GetComponent<TweenAlpha>().onFinished, pMaker.ShowUpgradeEffect_FadeOutEnd);

        Transform pOk = pMaker.m_pOkPanel.transform;
        Hide(pOk.Find("result").gameObject, pOk.Find("equipSlot").gameObject, pOk.Find("upgradeResult").gameObject);
        Hide(pMaker.m_pEquipSetPanel1, pMaker.m_pEquipSetPanel2, pMaker.m_pUpgradePanel, pMaker.m_pEquipSellPanel, pMaker.m_pOkPanel, pMaker.m_pLoadingPanel);
    }

    static void Pet()
    {
        pet_sceneMaker pMaker = Maker<pet_sceneMaker>();

        // A pet slot: pet_petSlot; children level, pet, equip, price (label), select; the marks start hidden.
        GameObject Slot(GameObject pObj)
        {
            // As in Equip, an existing pet_petSlot is kept. The equip, price and select children
            // must all exist, or Find returns null and the next call throws.
            if (pObj.GetComponent<pet_petSlot>() == null) pObj.AddComponent<pet_petSlot>();
            foreach (string strChild in new[] { "equip", "price", "select" }) pObj.transform.Find(strChild).gameObject.SetActive(false);
            return pObj;
        }

        Object.DestroyImmediate(pMaker.m_pPetSlot);
        // The pet slot template becomes the petSlot prefab, with its marks hidden by Slot.
        pMaker.m_pPetSlot = Slot((GameObject)Resources.Load("Prefabs/petSlot"));
        Slot(pMaker.m_pCurPetSlot);
        Hide(pMaker.m_pSellDialog.gameObject, pMaker.m_pLoadingPanel, pMaker.m_pOkPanel);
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
        // The market row template is swapped for the market_content prefab asset after the old
        // object is destroyed.
        pMaker.m_pMarketContent = (GameObject)Resources.Load("Prefabs/market_content");
    }
}
