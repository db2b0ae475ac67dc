/*
 * Builds the customization shop: one tab and one item grid per entry of allCustomizations, filled
 * from GameManager's body and trail lists, with owned items selectable and the rest buyable.
 * Clicking a locked item checks funds and opens the confirmation screen, and on confirm
 * PurchaseConfirmed turns it into an owned item and Purchased applies it. The selected array holds
 * the highlighted item's "Selected" image per category, index 0 for bodies and 1 for trails, and
 * after Start only Purchased changes it. While a tab is shown, TransitionTabs slides the preview
 * copter sideways, and locationMoved records the offset so the exit button can undo it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CustomizeController : View
{
    public GameObject tabsParent, tabTemplate;
    public GameObject tabGroupParent, tabItemTemplate;
    /// <summary>
    /// One entry per category, in the order of allCustomizations; a null entry means nothing in
    /// that category is highlighted yet.
    /// </summary>
    public Image[] selected;

    private Button exit, earnGems;

    /// <summary>
    /// activeTab is the Content object of the shown group; selectedTab is the tab button whose name
    /// decides the copter slide direction in TransitionTabs.
    /// </summary>
    public GameObject activeTab, selectedTab;

    /// <summary>
    /// Maps each category name to the Content object under its instantiated group, which is where
    /// that category's items are parented.
    /// </summary>
    private Dictionary<string, GameObject> tabGroups = new Dictionary<string, GameObject>();
    /// <summary>
    /// Both are keyed by a group's Content object: tabPages holds the page count, -1 until the
    /// items are counted, and tabPageNumber starts every group on page 1.
    /// </summary>
    private Dictionary<GameObject, int> tabPages = new Dictionary<GameObject, int>(), tabPageNumber = new Dictionary<GameObject, int>();

    /// <summary>
    /// These names serve as tab labels and dictionary keys, and Start and TransitionTabs look them
    /// up as the literals "BODY" and "TRAIL", so they must match.
    /// </summary>
    private string[] allCustomizations = new string[] { "BODY", "TRAIL" };

    public Sprite leftTab, rightTab;

    public Sprite copterLocked;

    private bool switched;

    void Awake()
    {
        // GameObject.Find searches the whole scene by name and finds only active objects, so the
        // exit button must be active when this runs.
        exit = GameObject.Find("Exit").GetComponent<Button>();
        earnGems = transform.Find("Tabs").Find("EarnGems").GetComponent<Button>();
        // The gems are added only through the callback handed to the rewarded video call, not
        // directly on click.
        earnGems.onClick.AddListener(() => GameManager.instance.ShowRewardedVideo(() => GameManager.instance.AddToBank(10)));
    }

    // Start is called before the first frame update
    void Start()
    {
        int count = 1;
        GameObject firstTab = null;

        foreach (string customization in allCustomizations)
        {
            GameObject tab = Instantiate<GameObject>(tabTemplate, tabsParent.transform);
            tab.name = customization;
            tab.GetComponentInChildren<TextMeshProUGUI>().text = customization;

            // Only the first created tab is kept, so it can be selected once every group exists.
            if (count == 1)
            {
                firstTab = tab;
                count++;
            }
            GameObject tabGroup = Instantiate(tabGroupParent, transform);
            tabGroups.Add(customization, tabGroup.transform.Find("Content").gameObject);
            tabPages.Add(tabGroup.transform.Find("Content").gameObject, -1);
            tabPageNumber.Add(tabGroup.transform.Find("Content").gameObject, 1);
            // Moves the new group to second-to-last among this object's children, so the child
            // that was last stays after it; with 5 children the new one moves from index 4 to 3.
            tabGroup.transform.SetSiblingIndex(tabGroup.transform.parent.childCount - 2);

            // foreach gives each iteration its own customization and tab variables, so every
            // listener selects its own tab.
            tab.GetComponent<Button>().onClick.AddListener(() => SelectTab(customization, tab));
        }


        int i = 0;
        selected = new Image[allCustomizations.Length];

        // Nine items per page: 10 bodies give CeilToInt(10 / 9f) = CeilToInt(1.11) = 2 pages.
        tabPages[tabGroups["BODY"]] = Mathf.CeilToInt(GameManager.instance.customBodies.Length / 9f);

        foreach (Skin custom in GameManager.instance.customBodies)
        {
            GameObject instantiatedItem = Instantiate<GameObject>(tabItemTemplate, tabGroups["BODY"].transform);
            Image instantiatedImage = instantiatedItem.transform.Find("Icon").GetComponent<Image>();
            instantiatedImage.sprite = custom.GetIcon();
            instantiatedItem.transform.Find("Name").GetComponent<TextMeshProUGUI>().text = custom.GetName();

            // Owned items get the Purchased listener, a hidden price and an enlarged, lowered
            // icon; locked ones get OnSelect and show their price.
            if (unlockedCustomization(GameManager.instance.unlockedBodies, custom.ID))
            {
                instantiatedItem.GetComponent<Button>().onClick.AddListener(() => Purchased(instantiatedItem.transform.Find("Selected").GetComponent<Image>(), custom));
                instantiatedImage.color = Color.white;
                instantiatedItem.transform.Find("Info").gameObject.SetActive(false);
                RectTransform rect = instantiatedImage.GetComponent<RectTransform>();
                // PurchaseConfirmed repeats this shift (down 18, 25 larger) for newly bought
                // items, so both places must stay the same.
                rect.localPosition -= Vector3.up * 18;
                instantiatedImage.GetComponent<RectTransform>().sizeDelta += Vector2.one * 25;

                // Highlights the item matching the saved body index, so the current choice shows
                // as selected when the shop opens.
                if (GameManager.instance.customBodies[GameManager.instance.customBody] == custom)
                {
                    selected[0] = instantiatedItem.transform.Find("Selected").GetComponent<Image>();
                    selected[0].color = new Color(.02f, .8f, .02f, 1);
                }
            }
            else
            {
                // PurchaseConfirmed later reaches the item root through this Selected image's
                // parent, so Selected must stay a direct child of the item.
                instantiatedItem.GetComponent<Button>().onClick.AddListener(() => OnSelect(instantiatedItem.transform.Find("Selected").GetComponent<Image>(), custom));
                instantiatedItem.transform.Find("Info").Find("Price").GetComponent<TextMeshProUGUI>().text = custom.price.ToString();
                // Dividing Color.white by 2 halves every channel, alpha included, which dims and
                // fades the locked icon.
                instantiatedImage.color = Color.white / 2;
            }

            instantiatedItem.transform.localScale = Vector3.one;

            i++;
        }

        i = 0;

        tabPages[tabGroups["TRAIL"]] = Mathf.CeilToInt(GameManager.instance.customTrails.Length / 9f);

        foreach (Trail custom in GameManager.instance.customTrails)
        {
            GameObject instantiatedItem = Instantiate<GameObject>(tabItemTemplate, tabGroups["TRAIL"].transform);
            Image instantiatedImage = instantiatedItem.transform.Find("Icon").GetComponent<Image>();
            instantiatedImage.sprite = custom.GetIcon();
            instantiatedItem.transform.Find("Name").GetComponent<TextMeshProUGUI>().text = custom.GetName();

            TextMeshProUGUI price = instantiatedItem.transform.Find("Info").Find("Price").GetComponent<TextMeshProUGUI>();

            if (unlockedCustomization(GameManager.instance.unlockedTrails, custom.ID))
            {
                instantiatedItem.GetComponent<Button>().onClick.AddListener(() => Purchased(instantiatedItem.transform.Find("Selected").GetComponent<Image>(), custom));
                instantiatedImage.color = Color.white;
                instantiatedItem.transform.Find("Info").gameObject.SetActive(false);
                RectTransform rect = instantiatedImage.GetComponent<RectTransform>();
                rect.localPosition -= Vector3.up * 18;
                instantiatedImage.GetComponent<RectTransform>().sizeDelta += Vector2.one * 25;

                if (GameManager.instance.customTrails[GameManager.instance.customTrail] == custom)
                {
                    selected[1] = instantiatedItem.transform.Find("Selected").GetComponent<Image>();
                    selected[1].color = new Color(.02f, .8f, .02f, 1);
                }
            }
            else
            {
                instantiatedItem.GetComponent<Button>().onClick.AddListener(() => OnSelect(instantiatedItem.transform.Find("Selected").GetComponent<Image>(), custom));
                price.text = custom.price.ToString();
                instantiatedImage.color = Color.white / 2;
            }

            instantiatedItem.transform.localScale = Vector3.one;

            i++;
        }
        // The templates are scene objects used only for copying; they are removed once every tab,
        // group and item has been made.
        Destroy(tabTemplate);
        Destroy(tabGroupParent);
        Destroy(tabItemTemplate);

        // Shows the first group and hides the others, and sets selectedTab before the slide
        // coroutine reads it.
        SelectTab(allCustomizations[0], firstTab);
        if (selectedTab != null)
        {
            StartCoroutine(TransitionTabs());
        }

        // Keeps the gems button after the generated tabs in the layout order.
        transform.Find("Tabs").Find("EarnGems").SetAsLastSibling();
    }

    public void CheckConnection()
    {
        // Shows the gems button only when the device reports some network reachability.
        earnGems.gameObject.SetActive(Application.internetReachability != NetworkReachability.NotReachable);
    }

    /// <summary>
    /// Linear search by ID; an empty array means nothing in that category is unlocked.
    /// </summary>
    private bool unlockedCustomization(string[] array, string ID)
    {
        foreach (string str in array)
            if (str == ID)
                return true;

        return false;
    }

    /// <summary>
    /// Restores the previous tab's unselected look and makes it clickable again, then marks the new
    /// tab and disables it so it can't be clicked twice; only the matching group's parent stays
    /// active.
    /// </summary>
    private void SelectTab(string selectedCustomize, GameObject tab)
    {
        AudioManager.instance.ButtonSound();

        if (selectedTab != null)
        {
            selectedTab.GetComponent<Button>().interactable = true;
            selectedTab.GetComponent<Image>().color = new Color(.43f, .46f, .4f, 1);
            selectedTab.GetComponentInChildren<TextMeshProUGUI>().color = new Color(.43f, .46f, .4f, 1);
        }
        selectedTab = tab;

        selectedTab.GetComponent<Button>().interactable = false;
        selectedTab.GetComponent<Image>().color = new Color(.02f, .8f, .02f, 1);
        selectedTab.GetComponentInChildren<TextMeshProUGUI>().color = new Color(.02f, .8f, .02f, 1);

        foreach (string customization in allCustomizations)
        {
            if (customization == selectedCustomize)
            {
                tabGroups[customization].transform.parent.gameObject.SetActive(true);
                activeTab = tabGroups[customization];
            }
            else
            {
                tabGroups[customization].transform.parent.gameObject.SetActive(false);
            }
        }          
    }

    /// <summary>
    /// Listeners run in the order added: the caller's action, then stopping the slide coroutine,
    /// then ResetCopter, so the copter isn't moved again after being put back.
    /// </summary>
    public void SetOnExitClick(UnityEngine.Events.UnityAction call)
    {
        exit.onClick.AddListener(call);
        exit.onClick.AddListener(StopAllCoroutines);
        exit.onClick.AddListener(ResetCopter);
    }

    /// <summary>
    /// Total sideways offset TransitionTabs has applied to the preview copter's parent, from 0 up
    /// to about 1.
    /// </summary>
    float locationMoved;

    /// <summary>
    /// Removes the whole offset in one step, returning the copter to its starting spot.
    /// </summary>
    private void ResetCopter()
    {
        GameManager.instance.previewCopter.parent.localPosition -= Vector3.right * locationMoved;
        locationMoved = 0;
    }

    public void OnSelect(Image select, IPurchaseable custom)
    {
        // With enough funds the purchase waits for the confirmation screen; otherwise no screen
        // opens.
        if (GameManager.instance.CheckFunds(custom.GetPrice()))
        {
            GameManager.instance.uiManager.loadConfirmationScreen(() => PurchaseConfirmed(select, custom, true));
            AudioManager.instance.ButtonSound();
        }
        else
        {
            // Random.Range with int bounds returns 0 to 3, so each lacking-funds clip has an even
            // chance.
            AudioManager.instance.PlaySoundFX(Random.Range(0, 4) < 2 ? AudioManager.instance.lackingFunds : AudioManager.instance.lackingFunds2);
        }     
    }

    /// <summary>
    /// Replaces the item's listeners so later clicks only select it, hides its price, applies the
    /// owned-item icon layout from Start, then calls Purchased with unlock true to select it and
    /// play the unlock sound.
    /// </summary>
    public void PurchaseConfirmed(Image select, IPurchaseable custom, bool unlock = false)
    {
        select.transform.parent.GetComponent<Button>().onClick.RemoveAllListeners();
        select.transform.parent.GetComponent<Button>().onClick.AddListener(() => Purchased(select, custom));
        select.transform.parent.Find("Info").gameObject.SetActive(false);
        RectTransform rect = select.transform.parent.Find("Icon").GetComponent<RectTransform>();
        rect.localPosition -= Vector3.up * 18;
        rect.sizeDelta += Vector2.one * 25;
        rect.GetComponent<Image>().color = Color.white;
        Purchased(select, custom, true);
    }

    public void Purchased(Image select, IPurchaseable custom, bool unlock = false)
    {
        if(unlock)
            AudioManager.instance.PlaySoundFX(Random.Range(0, 4) < 2 ? AudioManager.instance.unlock : AudioManager.instance.unlock2);
        else AudioManager.instance.ButtonSound();

        // Any type other than BODY is handled as a trail.
        if (custom.GetCType() == CustomizationType.BODY)
        {
            // Clicking the item that is already selected does nothing beyond the sound.
            if (selected[0] != select)
            {
                if (selected[0] != null)
                    selected[0].color = new Color(.43f, .46f, .4f, 1);
                selected[0] = select;
                selected[0].color = new Color(.02f, .8f, .02f, 1);
                // The cast relies on BODY items being Skin objects, as Start builds them from
                // customBodies.
                GameManager.instance.ChangeBody((Skin) custom, unlock);
            }
        }
        else
        {
            if (selected[1] != select)
            {
                if (selected[1] != null)
                    selected[1].color = new Color(.43f, .46f, .4f, 1);
                selected[1] = select;
                selected[1].color = new Color(.02f, .8f, .02f, 1);
                GameManager.instance.ChangeTrail((Trail) custom, unlock);
            }
        }
    }

    /// <summary>
    /// Starts the slide coroutine again when a tab is selected.
    /// </summary>
    public void HideMessage()
    {
        if (selectedTab != null)
        {
            StartCoroutine(TransitionTabs());
        }
    }

    /// <summary>
    /// Runs until stopped: every 0.025 s it moves the copter 0.05 toward offset 1 on a non-BODY tab
    /// or back toward 0 on BODY, so a full slide takes 20 steps, about 0.5 s.
    /// </summary>
    private IEnumerator TransitionTabs()
    {
        while (true)
        {
            if (selectedTab.name.Equals("BODY"))
            {
                if (locationMoved > 0)
                {
                    GameManager.instance.previewCopter.parent.localPosition -= Vector3.right * .05f;
                    locationMoved -= .05f;
                }
            }
            else
            {
                if (locationMoved < 1)
                {
                    GameManager.instance.previewCopter.parent.localPosition += Vector3.right * .05f;
                    locationMoved += .05f;
                }
            }
            yield return new WaitForSeconds(.025f);
        }
    }
}
