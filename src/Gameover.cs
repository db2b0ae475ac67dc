/*
 * Turns any click on the game-over screen into a restart and wires the double-gems button to the
 * UI manager.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

public class Gameover : View, IPointerClickHandler
{
    public GameObject revive;

    void Awake()
    {
        revive = transform.Find("Revive").gameObject;

        transform.Find("DoubleGems").GetComponent<Button>().onClick.AddListener(() => GameManager.instance.uiManager.DoublePressed());
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // A click on a fully visible revive button is left to that button; any other click
        // restarts.
        if (!(eventData.pointerEnter == revive && revive.GetComponent<CanvasGroup>().alpha == 1))
        {
            GameManager.instance.RestartGame();
            AudioManager.instance.StopSoundFX();
            AudioManager.instance.PlayMusic();
        }
    }
}
