/*
 * An empty component that marks the prefab type pooled per numeral value.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Application.Generic
{
    public class RomanImage : MonoBehaviour
    {
        
    }
}
