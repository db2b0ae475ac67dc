/*
 * Customization shop with a BODY tab and a TRAIL tab, each holding one item per custom body or
 * trail built from templates. tabGroups maps each tab name to its Content object. selected keeps
 * the highlighted item image for bodies at 0 and trails at 1. Clicking a locked item switches it
 * to the unlocked layout and then equips it as an unlocked item does. Choosing a tab also
 * repositions the preview copter, camera and floor, and in trail mode Update moves the preview
 * forward each frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShowRoomUI : View
{
    public GameObject tabsParent, tabTemplate, tabGroupParent, tabItemTemplate;
    public Image[] selected;
    public GameObject activeTab, selectedTab;
    public Sprite leftTab, rightTab;
    public Transform helicopterPlatform, preview;
    public bool trailPreview;
    public float startTime;

    private Camera previewCam;
    private Transform floor;
    private bool switched;

    private Dictionary<string, GameObject> tabGroups = new Dictionary<string, GameObject>();
    private Dictionary<GameObject, int> tabPages = new Dictionary<GameObject, int>(), tabPageNumber = new Dictionary<GameObject, int>();
    private string[] allCustomizations = new string[] { "BODY", "TRAIL" };

    public Text displayScale, displayFoV;

    // Start is called before the first frame update
    void Awake()
    {
        // Needs an object tagged PreviewCamera; the floor is the "Floor" child of that camera's
        // parent.
        previewCam = GameObject.FindGameObjectWithTag("PreviewCamera").GetComponent<Camera>();
        floor = previewCam.transform.parent.Find("Floor");
    }

    void Start()
    {
        int tabCount = 1;
        GameObject firstTab = null;

        foreach (string customization in allCustomizations)
        {
            GameObject tab = Instantiate(tabTemplate, tabsParent.transform);
            tab.name = customization;
            tab.GetComponentInChildren<Text>().text = customization;
            // Only the first tab is remembered, so it can be opened at the end of Start.
            if (tabCount == 1)
            {
                firstTab = tab;
                ++tabCount;
            }

            GameObject tabGroup = Instantiate(tabGroupParent, transform);
            tabGroups.Add(customization, tabGroup.transform.Find("Content").gameObject);
            tabPages.Add(tabGroup.transform.Find("Content").gameObject, -1);
            tabPageNumber.Add(tabGroup.transform.Find("Content").gameObject, 1);
            // Puts the new group just before the current last child, which therefore stays drawn
            // above the groups.
            tabGroup.transform.SetSiblingIndex(tabGroup.transform.parent.childCount - 2);

            // customization and tab are fresh per iteration, so each tab button opens its own
            // group.
            tab.GetComponent<Button>().onClick.AddListener(() => SelectTab(customization, tab));
        }

        selected = new Image[allCustomizations.Length];
        int count = 0;
        // Nine items per page, rounded up, e.g. 10 bodies give 2 pages.
        tabPages[tabGroups["BODY"]] = Mathf.CeilToInt(GameManager.instance.customBodies.Length / 9f);
        foreach (Skin custom in GameManager.instance.customBodies)
        {
            GameObject item = Instantiate(tabItemTemplate, tabGroups["BODY"].transform);

            Image icon = item.transform.Find("Icon").GetComponent<Image>();
            icon.sprite = custom.GetIcon();

            item.transform.Find("Name").GetComponent<Text>().text = custom.GetName();
            // Unlocked items get the same layout PurchaseConfirmed applies later: price and gem
            // hidden, icon moved down 18 and enlarged by 25.
            if (unlockedCustomization(GameManager.instance.unlockedBodies, custom.ID))
            {
                item.GetComponent<Button>().onClick.AddListener(() => Purchased(item.transform.Find("Selected").GetComponent<Image>(), custom, false));
                icon.color = Color.white;
                item.transform.Find("Price").GetComponent<Text>().text = string.Empty;
                item.transform.Find("Gem").gameObject.SetActive(false);
                RectTransform rectTrans = icon.GetComponent<RectTransform>();
                rectTrans.localPosition = rectTrans.localPosition - Vector3.up * 18f;
                icon.GetComponent<RectTransform>().sizeDelta += Vector2.one * 25f;

                // The currently equipped body starts highlighted green in slot 0.
                if (GameManager.instance.customBodies[GameManager.instance.customBody] == custom)
                {
                    selected[0] = item.transform.Find("Selected").GetComponent<Image>();
                    selected[0].color = new Color(0.02f, 0.8f, 0.02f);
                }
            }
            else
            {
                item.GetComponent<Button>().onClick.AddListener(() => OnSelect(item.transform.Find("Selected").GetComponent<Image>(), custom));
                item.transform.Find("Price").GetComponent<Text>().text = custom.price.ToString();
                // Dividing white by 2 halves alpha as well, so locked icons are dimmed and half
                // transparent.
                icon.color = Color.white / 2f;
            }
            item.transform.localScale = Vector3.one;
            ++count;
        }

        count = 0;
        // Same steps as for bodies, with trails using slot 1 of selected.
        tabPages[tabGroups["TRAIL"]] = Mathf.CeilToInt(GameManager.instance.customTrails.Length / 9f);
        foreach (Trail custom in GameManager.instance.customTrails)
        {
            GameObject item = Instantiate(tabItemTemplate, tabGroups["TRAIL"].transform);

            Image icon = item.transform.Find("Icon").GetComponent<Image>();
            icon.sprite = custom.GetIcon();

            item.transform.Find("Name").GetComponent<Text>().text = custom.GetName();
            Text price = item.transform.Find("Price").GetComponent<Text>();
            if (unlockedCustomization(GameManager.instance.unlockedTrails, custom.ID))
            {
                item.GetComponent<Button>().onClick.AddListener(() => Purchased(item.transform.Find("Selected").GetComponent<Image>(), custom, false));
                icon.color = Color.white;
                item.transform.Find("Gem").gameObject.SetActive(false);
                price.text = string.Empty;
                RectTransform rectTrans = icon.GetComponent<RectTransform>();
                rectTrans.localPosition = rectTrans.localPosition - Vector3.up * 18f;
                icon.GetComponent<RectTransform>().sizeDelta += Vector2.one * 25f;

                if (GameManager.instance.customTrails[GameManager.instance.customTrail] == custom)
                {
                    selected[1] = item.transform.Find("Selected").GetComponent<Image>();
                    selected[1].color = new Color(0.02f, 0.8f, 0.02f);
                }
            }
            else
            {
                item.GetComponent<Button>().onClick.AddListener(() => OnSelect(item.transform.Find("Selected").GetComponent<Image>(), custom));
                price.text = custom.price.ToString();
                icon.color = Color.white / 2f;
            }
            item.transform.localScale = Vector3.one;
            ++count;
        }

        // Templates are removed once all clones exist; opening the first tab here also plays the
        // button sound at start-up.
        Destroy(tabTemplate);
        Destroy(tabGroupParent);
        Destroy(tabItemTemplate);
        SelectTab(allCustomizations[0], firstTab);
    }

    bool unlockedCustomization(string[] array, string ID)
    {
        foreach (string id in array) { if (id == ID) return true; }
        return false;
    }

    private void SelectTab(string selectedCustomize, GameObject tab)
    {
        AudioManager.instance.ButtonSound();
        // The previous tab returns to grey and clickable; the new one turns green and can't be
        // clicked, so a tab can't be reselected while open.
        if (selectedTab != null)
        {
            selectedTab.GetComponent<Button>().interactable = true;
            selectedTab.GetComponent<Image>().color = new Color(0.43f, 0.46f, 0.40f);
            selectedTab.GetComponentInChildren<Text>().color = new Color(0.43f, 0.46f, 0.40f);
        }

        selectedTab = tab;
        selectedTab.GetComponent<Button>().interactable = false;
        selectedTab.GetComponent<Image>().color = new Color(0.02f, 0.8f, 0.02f);
        selectedTab.GetComponentInChildren<Text>().color = new Color(0.02f, 0.8f, 0.02f);

        foreach (string customize in allCustomizations)
        {
            if (customize == selectedCustomize)
            {
                // The Content object's parent is the cloned group, so that whole group is shown or
                // hidden.
                tabGroups[customize].transform.parent.gameObject.SetActive(true);
                activeTab = tabGroups[customize];

                SwitchShowroomType (customize == "TRAIL");
            }
            else
            {
                tabGroups[customize].transform.parent.gameObject.SetActive(false);
            }
        }
    }

    public void OnSelect(Image select, IPurchaseable custom)
    {
        // Locked items skip any confirmation and go straight to PurchaseConfirmed.
        PurchaseConfirmed(select, custom, true);
    }

    public void PurchaseConfirmed (Image select, IPurchaseable custom, bool unlock = false)
    {
        // From now on a click on this item only equips it.
        select.transform.parent.GetComponent<Button>().onClick.RemoveAllListeners();
        select.transform.parent.GetComponent<Button>().onClick.AddListener(() => Purchased(select, custom));
        select.transform.parent.Find("Gem").gameObject.SetActive(false);
        select.transform.parent.Find("Price").gameObject.SetActive(false);

        RectTransform icon = select.transform.parent.Find("Icon").GetComponent<RectTransform>();
        icon.localPosition = icon.localPosition - Vector3.up * 18f;
        icon.sizeDelta += Vector2.one * 25f;
        icon.GetComponent<Image>().color = Color.white;
        // Purchased runs with unlock false, so the button sound plays rather than an unlock sound.
        Purchased(select, custom, false);
    }

    public void Purchased (Image select, IPurchaseable custom, bool unlock = false)
    {
        if (unlock)
        {
            // Random.Range with ints excludes 4, so 0 to 3 are possible and each unlock sound has
            // an even chance.
            AudioManager.instance.PlaySoundFX(Random.Range(0,4) < 2 ? AudioManager.instance.unlock : AudioManager.instance.unlock2);
        }
        else AudioManager.instance.ButtonSound();

        if (custom.GetCType() == CustomizationType.BODY)
        {
            // Clicking the already highlighted item changes nothing beyond the sound.
            if (selected[0] != select)
            {
                if (selected[0] != null) selected[0].color = new Color(0.43f, 0.46f, 0.40f);
                selected[0] = select;
                selected[0].color = new Color(0.02f, 0.8f, 0.02f);

                // custom is cast by its reported type, so a BODY item must be a Skin and any other
                // a Trail.
                GameManager.instance.ChangeBody ((Skin)custom, unlock);
            }
        }
        else
        {
            if (selected[1] != select)
            {
                if (selected[1] != null) selected[1].color = new Color(0.43f, 0.46f, 0.40f);
                selected[1] = select;
                selected[1].color = new Color(0.02f, 0.8f, 0.02f);

                GameManager.instance.ChangeTrail ((Trail)custom, unlock);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (trailPreview)
        {
            // Speed comes from GetSpeed of elapsed seconds over 5, e.g. 10 s after startTime gives
            // GetSpeed(2). The step is scaled by 30 times the frame time and applied equally to x
            // and z.
            float delta = Time.deltaTime * 30;
            float speed = GameManager.instance.GetSpeed((Time.time - startTime) / 5f);
            preview.position += new Vector3(speed, 0, speed) * delta;
        }
    }

    public void SwitchShowroomType (bool trail)
    {
        if (trail)
        {
            GameManager.instance.previewCopter.eulerAngles = new Vector3(0, -45, 0);
            helicopterPlatform.localPosition = new Vector3(1, 2.85f, 1f);
            GameManager.instance.previewCopter.Find("TrailHandle").gameObject.SetActive(true);
            // Moves are relative: the body branch subtracts what this one adds, so they cancel
            // only when calls alternate; the first call from Start already shifts the copter.
            GameManager.instance.previewCopter.localPosition += Vector3.right;

            previewCam.transform.localPosition = new Vector3(2.67f, 4.353f, -3.43f);
            previewCam.fieldOfView = 30f;
            floor.localPosition = new Vector3(-.584f, -3.14f, .584f);
        }
        else
        {
            GameManager.instance.previewCopter.eulerAngles = new Vector3(0, 0, 0);
            helicopterPlatform.localPosition = new Vector3(0, 0, 0);
            GameManager.instance.previewCopter.Find("TrailHandle").gameObject.SetActive(false);
            GameManager.instance.previewCopter.localPosition -= Vector3.right;

            previewCam.transform.localPosition = new Vector3(1.32f, 1.083f, -2.08f);
            previewCam.fieldOfView = 60f;
            floor.localPosition = new Vector3(-.584f, 0, .584f);
        }

        // Update starts or stops the preview movement from this flag.
        trailPreview = trail;
    }

    public void ChangeTimeScale(float scale)
    {
        displayScale.text = scale.ToString("f3");
        // Sets the global time scale, which also scales the Time.deltaTime used by Update here.
        Time.timeScale = scale;
    }

    public void ChangePoV(float fov)
    {
        displayFoV.text = fov.ToString("f1");
        previewCam.fieldOfView = fov;
    }
}
