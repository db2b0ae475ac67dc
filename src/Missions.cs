/*
 * Mission list screen that builds one button per mission from a template, marks completed ones
 * green and shows overall progress. Start wires the confirm, cancel and exit buttons before
 * building the list. Picking an item opens an info panel with that mission's statement, and
 * confirming completes a mission through GameManager and returns to the main screen.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Missions : View
{
    public GameObject itemTemplate;
    public Slider missionsCompleteBar;
    public TextMeshProUGUI missionsCompleteFraction;
    public Transform content;

    public GameObject missionInfoScreen;
    public TextMeshProUGUI missionMessage;
    public Button confirm, cancel, exit;

    public string selectedID;

    static UnityEngine.Events.UnityAction ud;

    // Start is called before the first frame update

    void Start()
    {
        // Confirm Button
        confirm.GetComponent<Button>().onClick.AddListener(()=>{
            AcceptCurrentMission();
            GameManager.instance.uiManager.LoadMainFromCustomization();
        });

        // Cancel Button
        cancel.GetComponent<Button>().onClick.AddListener(()=>{
            missionInfoScreen.SetActive(false);
            AudioManager.instance.PlaySoundFX(AudioManager.instance.generalButton);
        });

        // Exit Button
        exit.GetComponent<Button>().onClick.AddListener(()=>{
            GameManager.instance.uiManager.LoadMainFromCustomization();
        });

        CreateMissionView();
    }

    void CreateMissionView()
    {
        int num = 0;
        foreach (Mission mission in GameManager.instance.missions)
        {
            GameObject newMission = Instantiate(itemTemplate, content);
            // Items are labelled with their zero-based position in the list, not the mission ID.
            newMission.transform.Find("Name").GetComponent<TextMeshProUGUI>().text = num.ToString();
            newMission.transform.Find("Completed").GetComponent<Image>().color = Completed(GameManager.instance.completedMissions, mission.ID) ? Color.green : Color.white;
            // The foreach variable is fresh per iteration, so each button keeps its own mission.
            newMission.GetComponent<Button>().onClick.AddListener(() => OnSelect(mission));
            newMission.transform.localScale = Vector3.one;
            ++num;
        }

        SetCompletionProgress();
        // Destroying the template after building means the list can be built only once per
        // instance.
        Destroy(itemTemplate);
    }

    public void SetCompletionProgress()
    {
        float numCompleted = GameManager.instance.completedMissions.Length;
        // A single completed entry shorter than two characters counts as none, e.g. a list holding
        // only an empty string shows 0.
        if (numCompleted == 1f && GameManager.instance.completedMissions[0].Length < 2)
        {
            numCompleted = 0f;
        }
        // E.g. 3 completed of 12 missions sets the bar to 0.25 and the text to "3 / 12".
        missionsCompleteBar.value = numCompleted / GameManager.instance.missions.Length;
        missionsCompleteFraction.text = numCompleted + " / " + GameManager.instance.missions.Length;
    }

    bool Completed (string[] array, string ID)
    {
        foreach(string id in array) { if (id == ID) return true; }
        return false;
    }

    public void OnSelect(IStatement mission)
    {
        missionInfoScreen.SetActive(true);
        selectedID = mission.GetID();
        missionMessage.text = mission.GetStatement();
        AudioManager.instance.PlaySoundFX(AudioManager.instance.generalButton);
    }

    void AcceptCurrentMission()
    {
        GameManager.instance.CompleteMission();
    }
}                          // Missions    
