/*
 * Collection of tutorial anchors in which each item the base collection initialises is also Reset,
 * emptying its registered displays and sort flag.
 */
using Kingdom.Application.Generic.ScriptableData;
using UnityEngine;

namespace Kingdom.Run.Tutorial
{
    [CreateAssetMenu(fileName = "Tutorial Entry Anchor Items 01", menuName = "Kingdom/Tutorial/New Tutorial Entry Anchor Items")]
    public class TutorialEntryAnchorItems : ScriptableObjectsItems<TutorialEntryAnchor>
    {
        protected override void InitItem(TutorialEntryAnchor item)
        {
            base.InitItem(item);
            
            item.Reset();
        }
    }
}
