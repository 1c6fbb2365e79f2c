/*
 * Holds the bet on one number spot. A left click, or the digit key that matches cardName, adds the
 * shared selected chip amount through PlayNo. A right click takes it away through RemoveNo. Each
 * accepted change is reported to GreenChakriManager.gm via nowPlayGame or nowRemovePlayGame, with
 * the amount and cardName. Amounts change only while gm.isGameStart is true, and an addition needs
 * gm.point to cover it and must keep the spot at or below 5000. clearPlay saves the bet so
 * playRepeat can place it once more, while resetPlay discards it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class GNumberButton : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    [Header("[-- VERIABLES --]")]
    [SerializeField] private string cardName;
    /// <summary>
    /// Bet saved by clearPlay for playRepeat; zero means there is nothing to repeat.
    /// </summary>
    [SerializeField] private int oldPlay = 0;
    /// <summary>
    /// Stake on this spot; every adding path refuses to push it past 5000.
    /// </summary>
    [SerializeField] private int playValue = 0;

    [Header("[-- BUTTONS --]")]
    [SerializeField] private Button btnNumber;

    [Header("[-- TEXT --]")]
    [SerializeField] private TMP_Text playValueText;

    // Start is called before the first frame update
    void Start()
    {

    }

    public void cardButtonClicked()
    {
        PlayNo();
    }

    // Update is called once per frame
    void Update()
    {
        // The chain is else-if, so each frame only the lowest digit pressed that frame is tested:
        // if 3 and 7 go down together, only the spot named "3" reacts.
        if(Input.GetKeyDown(KeyCode.Alpha0) || Input.GetKeyDown(KeyCode.Keypad0))
        {
            if(cardName == "0")
                cardButtonClicked();
        }
        else if (Input.GetKeyDown(KeyCode.Alpha1) || Input.GetKeyDown(KeyCode.Keypad1))
        {
            if (cardName == "1")
                cardButtonClicked();
        }
        else if (Input.GetKeyDown(KeyCode.Alpha2) || Input.GetKeyDown(KeyCode.Keypad2))
        {
            if (cardName == "2")
                cardButtonClicked();
        }
        else if (Input.GetKeyDown(KeyCode.Alpha3) || Input.GetKeyDown(KeyCode.Keypad3))
        {
            if (cardName == "3")
                cardButtonClicked();
        }
        else if (Input.GetKeyDown(KeyCode.Alpha4) || Input.GetKeyDown(KeyCode.Keypad4))
        {
            if (cardName == "4")
                cardButtonClicked();
        }
        else if (Input.GetKeyDown(KeyCode.Alpha5) || Input.GetKeyDown(KeyCode.Keypad5))
        {
            if (cardName == "5")
                cardButtonClicked();
        }
        else if (Input.GetKeyDown(KeyCode.Alpha6) || Input.GetKeyDown(KeyCode.Keypad6))
        {
            if (cardName == "6")
                cardButtonClicked();
        }
        else if (Input.GetKeyDown(KeyCode.Alpha7) || Input.GetKeyDown(KeyCode.Keypad7))
        {
            if (cardName == "7")
                cardButtonClicked();
        }
        else if (Input.GetKeyDown(KeyCode.Alpha8) || Input.GetKeyDown(KeyCode.Keypad8))
        {
            if (cardName == "8")
                cardButtonClicked();
        }
        else if (Input.GetKeyDown(KeyCode.Alpha9) || Input.GetKeyDown(KeyCode.Keypad9))
        {
            if (cardName == "9")
                cardButtonClicked();
        }
    }

    public void PlayNo()
    {
        SoundManager.sm.playSound(9);
        if (GreenChakriManager.gm.isGameStart)
        {
            // Balance is checked before the limit. With point 100, chip 50 and playValue 4980, the
            // balance passes but 5030 exceeds 5000, so only the message is set.
            int tmpPoint = GreenChakriManager.gm.point;
            int tmpSelectedValue = GreenChakriManager.gm.selectedValue;

            if (tmpPoint >= tmpSelectedValue)
            {
                if (playValue + tmpSelectedValue <= 5000)
                {
                    playValue += tmpSelectedValue;
                    playValueText.text = "" + playValue;
                    GreenChakriManager.gm.nowPlayGame(tmpSelectedValue, cardName);
                }
                else
                {
                    GreenChakriManager.gm.betInfoText.text = "Bet Limit Over";
                }
            }
            else
            {
                GreenChakriManager.gm.betInfoText.text = "Insufficient Balance";
            }
        }
    }

    public void RemoveNo()
    {
        SoundManager.sm.playSound(9);
        int tmpSelectedValue = GreenChakriManager.gm.selectedValue;
        if (GreenChakriManager.gm.isGameStart)
        {
            // A chip larger than the stake removes nothing and shows no message, for example a
            // stake of 30 with a chip of 50.
            if (playValue >= tmpSelectedValue)
            {
                playValue -= tmpSelectedValue;
                if (playValue > 0)
                {
                    playValueText.text = "" + playValue;
                }
                else
                {
                    // A zero stake shows blank text rather than 0, matching clearPlay and
                    // resetPlay.
                    playValueText.text = "";
                }
                GreenChakriManager.gm.nowRemovePlayGame(tmpSelectedValue, cardName);
            }
        }
    }

    public void playRepeat()
    {
        if (oldPlay > 0)
        {
            int val = oldPlay;
            // Cleared before any check, so a repeat refused for the limit, the balance or a
            // stopped game still uses up the saved bet. For example, oldPlay 200 on a 4900 stake
            // gives "Bet Limit Over" and leaves nothing to repeat.
            oldPlay = 0;
            if (GreenChakriManager.gm.isGameStart)
            {
                int tmpPoint = GreenChakriManager.gm.point;

                if (playValue + val > 5000)
                {
                    GreenChakriManager.gm.betInfoText.text = "Bet Limit Over";
                }
                else if (tmpPoint >= val)
                {
                    playValue += val;
                    playValueText.text = "" + playValue;
                    GreenChakriManager.gm.nowPlayGame(val, cardName);
                }
                else
                {
                    GreenChakriManager.gm.betInfoText.text = "Insufficient Balance";
                }
            }
        }
    }

    public void playDouble()
    {
        // Doubling adds the current stake again, so point only has to cover the added half. A
        // stake of 2000 becomes 4000, while 3000 would reach 6000 and be refused.
        int val = playValue;
        if (playValue > 0)
        {
            if (GreenChakriManager.gm.isGameStart)
            {
                int tmpPoint = GreenChakriManager.gm.point;

                if (playValue + val > 5000)
                {
                    GreenChakriManager.gm.betInfoText.text = "Bet Limit Over";
                }
                else if (tmpPoint >= val)
                {
                    playValue += val;
                    playValueText.text = "" + playValue;
                    GreenChakriManager.gm.nowPlayGame(val, cardName);
                }
                else
                {
                    GreenChakriManager.gm.betInfoText.text = "Insufficient Balance";
                }
            }
        }
    }

    public void clearPlay()
    {
        // Saving before zeroing lets playRepeat place this stake again later.
        oldPlay = playValue;
        playValue = 0;
        playValueText.text = "";
    }

    public void resetPlay()
    {
        oldPlay = 0;
        playValue = 0;
        playValueText.text = "";
    }

    public void HideButton()
    {
        btnNumber.interactable = false;
    }

    public void ShowButton()
    {
        btnNumber.interactable = true;
    }

    /// <summary>
    /// Left and right are separate checks on one button value, so a click runs at most one action;
    /// other mouse buttons do nothing.
    /// </summary>
    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Left)
        {
           
            print("Left Button Clicked " + cardName);
            PlayNo();
        }

        if (eventData.button == PointerEventData.InputButton.Right)
        {
            
            print("Right Button Clicked " + cardName);
            RemoveNo();
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Hover shrinks the spot from its resting scale (1, 0.84) to (0.94, 0.8), and
        // OnPointerExit restores the resting scale.
        transform.localScale = new Vector3(0.94f, 0.8f, 1f);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        transform.localScale = new Vector3(1f, 0.84f, 1f);
    }
}
