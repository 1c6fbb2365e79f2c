/*
 * Fills two text fields with a result and a multiplier label.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GreenResBox : MonoBehaviour
{
    [Header("TEXT")]
    [SerializeField] private TMP_Text resText = null;
    [SerializeField] private TMP_Text rexEx = null;


    public void setResultBox(string res, string ex)
    {
        resText.text = res;
        // Only an empty string gives "1x"; a null ex yields just "x".
        if (ex != "")
        {
            rexEx.text = ex + "x";
        }
        else
        {
            rexEx.text = "1x";
        }
        
    }
}
