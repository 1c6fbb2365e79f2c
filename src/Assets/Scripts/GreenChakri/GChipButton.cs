/*
 * Sets the shared chip amount in GreenChakriManager.gm when clicked, with a sound. Shows its glow
 * image only while that shared amount equals its own chipValue.
 */
using UnityEngine;
using UnityEngine.UI;

public class GChipButton : MonoBehaviour
{
    [Header("VARIABLES")]
    [SerializeField] private int chipValue = 0;

    [Header("GAMEOBJECT")]
    [SerializeField] private GameObject glowImage;

    // Start is called before the first frame update
    void Start()
    {
        transform.GetComponent<Button>().onClick.AddListener(ClickMe);
    }

    private void ClickMe()
    {
        SoundManager.sm.playSound(8);
        GreenChakriManager.gm.selectedValue = chipValue;
        GreenChakriManager.gm.setSelectedButton();
        GreenChakriManager.gm.isRemovePlat = false;
    }

    public void setSelectedButton()
    {
        // Matching is by value alone, so two chips with the same chipValue would both glow.
        if (GreenChakriManager.gm.selectedValue == chipValue)
        {
            glowImage.SetActive(true);
        }
        else
        {
            glowImage.SetActive(false);
        }
    }

    public void removeGlow()
    {
        glowImage.SetActive(false);
    }
}
