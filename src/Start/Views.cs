/*
 * Builds every UI screen as a prefab registered under Prefabs/UI/ plus the screen name, and adds
 * the showroom straight onto the live canvas. Each screen is a RectTransform tree made by UI, with
 * buttons from Button (an Image plus a Button) and labels from Text (a TextMeshProUGUI). Screens
 * and panels that start hidden are switched off here, and fading groups start at alpha 0.
 * Persistent listeners point at the same screen's controller and call its methods by name, so
 * those names must match the controller's methods.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The UI prefabs that UIManager loads from Resources, and the showroom screen: only the children,
/// fields and inspector-wired listeners that the code looks up or relies on.
/// </summary>
public static partial class SceneBuilder
{
    static void BuildViews()
    {
        GameObject global = UI("Global", null);
        Text("Gem Total", global.transform, "0");
        UI("Gem Icon", global.transform, typeof(Image));
        // Gem Added holds both its CanvasGroup and its "+ 1" label on one object, using the Text
        // overload that takes an existing GameObject.
        GameObject added = UI("Gem Added", global.transform, typeof(CanvasGroup));
        Text(added, "+ 1");
        View("Global", global);

        BuildMainMenu();

        GameObject gameScreen = UI("Game Screen", null, typeof(View));
        Text("Score", gameScreen.transform, "0");
        GameObject message = UI("RingMessage", gameScreen.transform, typeof(CanvasGroup));
        // RingMessage starts fully transparent, and its Word and Number labels start empty.
        message.GetComponent<CanvasGroup>().alpha = 0;
        Text("Word", message.transform, "");
        Text("Number", message.transform, "");
        View("Game Screen", gameScreen);

        GameObject gameOver = UI("Game Over", null, typeof(Gameover));
        Text("Score", gameOver.transform, "0");
        Text("Best Score", gameOver.transform, "Best: 0");
        // The gem count is nested one level down, under Gems.
        Text("Count", UI("Gems", gameOver.transform).transform, "0");
        // The revive group starts invisible but active, unlike DoubleGems, which starts inactive.
        GameObject revive = UI("Revive", gameOver.transform, typeof(CanvasGroup));
        revive.GetComponent<CanvasGroup>().alpha = 0;
        Button("Revive Button", revive.transform);
        UI("Timer", revive.transform, typeof(Image));
        UI("Icon", revive.transform, typeof(Image));
        GameObject doubleGems = Button("DoubleGems", gameOver.transform).gameObject;
        Text("GemsCollected", doubleGems.transform, "0");
        doubleGems.SetActive(false);
        View("Game Over", gameOver);

        BuildCustomize();

        // Each of these three screens holds only a View and one button named by Screen's second
        // argument; that button has no text of its own.
        View("Continue", Screen("Continue", "Tap To Continue"));
        View("Pause", Screen("Pause", "Resume"));
        View("Tutorial", Screen("Tutorial", "Got It"));

        GameObject confirmation = UI("Confirmation", null, typeof(Confirmation));
        GameObject panel = UI("Panel", confirmation.transform);
        Text("Question", panel.transform, "Buy this item?");
        Button("Confirm", panel.transform);
        Button("Cancel", panel.transform);
        View("Confirmation", confirmation);

        GameObject rateUs = UI("Rate Us", null, typeof(RateUs));
        GameObject options = UI("Options", rateUs.transform);
        Text("Question", options.transform, "Enjoying the game? Rate us!");
        GameObject buttons = UI("Buttons", options.transform);
        Button("Decline", buttons.transform);
        Button("Accept", buttons.transform);
        View("Rate Us", rateUs);

        GameObject settingsRoot = UI("Settings", null);
        Settings settings = settingsRoot.AddComponent<Settings>();
        settings.mute = Button("Mute", settingsRoot.transform);
        // The mute image is the Image that Button put on the same object as the button.
        settings.muteImage = settings.mute.GetComponent<Image>();
        settings.sound = Sprite("sound");
        settings.muted = Sprite("muted");
        settings.restore = Button("Restore Purchases", settingsRoot.transform);
        settings.exit = Button("Close", settingsRoot.transform);
        GameObject messageBack = UI("Message Back", settingsRoot.transform, typeof(CanvasGroup));
        messageBack.GetComponent<CanvasGroup>().alpha = 0;
        // The message group starts transparent, and its text starts empty.
        settings.messageBack = messageBack.GetComponent<CanvasGroup>();
        settings.message = Text("Message", messageBack.transform, "");
        View("Settings", settingsRoot);

        GameObject missionsRoot = UI("Missions", null);
        Missions missions = missionsRoot.AddComponent<Missions>();
        // The mission item template is a button under the screen root, with a Name label and a
        // Completed image.
        missions.missionsCompleteBar = UI("Progress", missionsRoot.transform, typeof(Slider)).GetComponent<Slider>();
        missions.missionsCompleteFraction = Text("Fraction", missionsRoot.transform, "");
        missions.content = UI("List", missionsRoot.transform).transform;
        missions.itemTemplate = Button("Mission", missionsRoot.transform).gameObject;
        Text("Name", missions.itemTemplate.transform, "");
        UI("Completed", missions.itemTemplate.transform, typeof(Image));
        missions.exit = Button("Back", missionsRoot.transform);
        missions.missionInfoScreen = UI("Mission Info", missionsRoot.transform);
        missions.missionMessage = Text("Statement", missions.missionInfoScreen.transform, "");
        missions.confirm = Button("Accept Mission", missions.missionInfoScreen.transform);
        missions.cancel = Button("Cancel", missions.missionInfoScreen.transform);
        // The info screen, holding the statement, Accept Mission and Cancel, starts inactive.
        missions.missionInfoScreen.SetActive(false);
        View("Missions", missionsRoot);
    }

    static void BuildMainMenu()
    {
        GameObject root = UI("Main Menu", null);
        MainMenuController menu = root.AddComponent<MainMenuController>();
        menu.highscore = Text("Highscore", root.transform, "0");
        menu.screenButton = Button("Play", root.transform);
        // The Play button pulses, with opacity going from .3 at time 0 to 1 at time 1 and an
        // animationTime of 1.
        PulseText pulse = menu.screenButton.gameObject.AddComponent<PulseText>();
        pulse.opacityCurve = Curve(0, .3f, 1, 1);
        pulse.animationTime = 1;
        menu.screenButton.gameObject.AddComponent<TextMeshProUGUI>().text = "tap to play";
        menu.settingsButton = Button("Settings", root.transform);
        menu.customizeButton = Button("Customize", root.transform);
        menu.missionBtn = Button("Missions", root.transform);
        menu.leaderboards = Button("Leaderboards", root.transform);
        menu.reward = Button("Reward", root.transform);
        menu.noAdsButton = Button("No Ads", root.transform);

        menu.mute = Button("Mute", root.transform).gameObject;
        menu.muteImage = menu.mute.GetComponent<Image>();
        menu.sound = Sprite("sound");
        menu.muted = Sprite("muted");
        // ToggleMute is bound by its method name on MainMenuController.
        menu.mute.GetComponent<Button>().onClick.AddPersistentListener(menu, "ToggleMute");

        menu.ringB = Button("Rings", root.transform).gameObject;
        // Rings and No Rings both call ToggleRings, passing true and false. No Rings starts
        // inactive, so only the Rings button shows at first.
        menu.ringB.GetComponent<Button>().onClick.AddPersistentListener(menu, "ToggleRings", true);
        menu.noRingB = Button("No Rings", root.transform).gameObject;
        menu.noRingB.GetComponent<Button>().onClick.AddPersistentListener(menu, "ToggleRings", false);
        menu.noRingB.SetActive(false);

        GameObject panel = UI("Panel", root.transform);
        // The start-time field shows "0", and moving the slider calls ChangeStartTime with the new
        // value.
        UI("StartTimeDisplay", panel.transform, typeof(InputField)).GetComponent<InputField>().text = "0";
        UI("Start Time", panel.transform, typeof(Slider)).GetComponent<Slider>().onValueChanged.AddPersistentListener(menu, "ChangeStartTime");

        menu.removeAds = UI("Remove Ads", root.transform);
        menu.purchase = Button("Purchase", menu.removeAds.transform);
        menu.cancel = Button("Cancel", menu.removeAds.transform);
        // The Remove Ads panel, with Purchase and Cancel, starts inactive.
        menu.removeAds.SetActive(false);
        View("Main Menu", root);
    }

    static void BuildCustomize()
    {
        // The shop screen holds a tab template with a Label, an EarnGems button beside the tabs, a
        // Group with a Content child, and an item template whose Price sits inside Info. Exit is
        // created here but wired to no field.
        GameObject root = UI("Customize Screen", null);
        CustomizeController shop = root.AddComponent<CustomizeController>();
        shop.tabsParent = UI("Tabs", root.transform);
        shop.tabTemplate = Button("Tab", shop.tabsParent.transform).gameObject;
        Text("Label", shop.tabTemplate.transform, "");
        Button("EarnGems", shop.tabsParent.transform);
        shop.tabGroupParent = UI("Group", root.transform);
        UI("Content", shop.tabGroupParent.transform);
        shop.tabItemTemplate = Button("Item", root.transform).gameObject;
        Transform item = shop.tabItemTemplate.transform;
        UI("Icon", item, typeof(Image));
        Text("Name", item, "");
        UI("Selected", item, typeof(Image));
        Text("Price", UI("Info", item).transform, "");
        Button("Exit", root.transform);
        shop.leftTab = Sprite("leftTab");
        shop.rightTab = Sprite("rightTab");
        shop.copterLocked = Sprite("copterLocked");
        View("Customize Screen", root);
    }

    /// <summary>The showroom: its own screen on the canvas, with the sliders its inspector wires.</summary>
    static void BuildShowroom(Transform canvas, Transform rig)
    {
        // Unlike the other screens, this one is not a registered prefab but a child of the live
        // canvas, and it uses legacy Text rather than TextMeshPro labels.
        GameObject root = UI("Showroom", canvas);
        ShowRoomUI room = root.AddComponent<ShowRoomUI>();
        room.tabsParent = UI("Tabs", root.transform);
        room.tabTemplate = Button("Tab", room.tabsParent.transform).gameObject;
        UI("Label", room.tabTemplate.transform, typeof(Text));
        room.tabGroupParent = UI("Group", root.transform);
        UI("Content", room.tabGroupParent.transform);
        // Items here carry an extra Gem image and a Price text placed directly on the item.
        room.tabItemTemplate = Button("Item", root.transform).gameObject;
        Transform item = room.tabItemTemplate.transform;
        UI("Icon", item, typeof(Image));
        UI("Name", item, typeof(Text));
        UI("Selected", item, typeof(Image));
        UI("Price", item, typeof(Text));
        UI("Gem", item, typeof(Image));
        // Transform.Find searches only the rig's direct children, where Build placed Platform.
        room.helicopterPlatform = rig.Find("Platform");
        room.preview = rig;
        room.displayScale = UI("Time Scale Value", root.transform, typeof(Text)).GetComponent<Text>();
        room.displayFoV = UI("Field Of View Value", root.transform, typeof(Text)).GetComponent<Text>();
        // Each readout starts formatted like its value: the scale 1 with three decimals, the field
        // of view 60 with one.
        Slider(root.transform, "Time Scale", 1, room.displayScale, "1.000").onValueChanged.AddPersistentListener(room, "ChangeTimeScale");
        Slider(root.transform, "Field Of View", 60, room.displayFoV, "60.0").onValueChanged.AddPersistentListener(room, "ChangePoV");
    }

    /// <summary>A slider at the value its inspector holds, with its readout showing it.</summary>
    static Slider Slider(Transform parent, string name, float value, Text readout, string shown)
    {
        // The value and readout are set before the caller attaches its listener, so the handler
        // does not run for the starting value; the readout text is written directly instead.
        Slider slider = UI(name, parent, typeof(Slider)).GetComponent<Slider>();
        slider.value = value;
        readout.text = shown;
        return slider;
    }

    static GameObject Screen(string name, string button)
    {
        GameObject root = UI(name, null, typeof(View));
        Button(button, root.transform);
        return root;
    }

    static void View(string name, GameObject prefab)
    {
        // Every call here passes the screen's own object name, so each path matches its prefab's
        // name.
        Resources.Register("Prefabs/UI/" + name, prefab);
    }

    static GameObject UI(string name, Transform parent, params Type[] components)
    {
        // RectTransform comes first so the object is created as a UI element, and the other
        // components follow from index 1. An empty list gives an object with only a RectTransform.
        Type[] all = new Type[components.Length + 1];
        all[0] = typeof(RectTransform);
        components.CopyTo(all, 1);
        return New(name, parent, all);
    }

    static Button Button(string name, Transform parent)
    {
        // The Image is added before the Button, so the button has a graphic on the same object.
        return UI(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
    }

    static TextMeshProUGUI Text(string name, Transform parent, string text)
    {
        return Text(UI(name, parent), text);
    }

    static TextMeshProUGUI Text(GameObject go, string text)
    {
        // The label goes onto an existing object, which lets it share that object with other
        // components.
        TextMeshProUGUI label = go.AddComponent<TextMeshProUGUI>();
        label.text = text;
        return label;
    }
}
