/*
 * Asset listing every dating location; DatingLocationPool reads Items to refill its ids and uses
 * GetItem to look them up.
 */
using Kingdom.Application.Generic.ScriptableData;
using Kingdom.Run.Couple.DatingScene;
using UnityEngine;

namespace Kingdom.Run.Couple.DatingScene
{
    [CreateAssetMenu(fileName = "Dating Location Items", menuName = "Kingdom/Couple/New Dating Location Items", order = 0)]
    public class DatingLocationItems : ScriptableObjectsItems<DatingLocation>
    {
    }
}
