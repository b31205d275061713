// Replacement for the studio's TPLib library (TPLib.UI.AdaptablePreferredHeight): a layout component the game only references in data; it does nothing on its own here.
using UnityEngine;

namespace TPLib.UI
{
    public class AdaptablePreferredHeight : MonoBehaviour
    {
    }
}
