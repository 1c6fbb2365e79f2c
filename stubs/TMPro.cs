// Stand-in for TextMeshPro (TMPro): a text component, nothing more.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        public string text = "";
    }
}
