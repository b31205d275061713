/*
 * Manages the row of scene progress boxes. When DatingScenesPlayer finishes initialising, one box
 * is set up and shown per scene and the rest are hidden. On every scene change, only the visible
 * boxes are refreshed.
 */
using Kingdom.Run.Couple.DatingScene;
using UnityEngine;

namespace Kingdom.Run.Couple.DatingPopup.DatingScene
{
    public class DatingPopupScenesProgressPanel : MonoBehaviour
    {
        [SerializeField] private DatingPopupSceneStateBox[] scenesStates;

        private DatingScenesPlayer DatingScenesPlayer => DatingScenesPlayer.Instance;

        protected void Init()
        {
            // Without a current scene and step, the boxes keep their earlier state.
            if (this.DatingScenesPlayer.CurrentScene == null || this.DatingScenesPlayer.CurrentSceneStep == null)
            {
                return;
            }

            var dateScenesNb = this.DatingScenesPlayer.DatingScenes.Count;
            for (var i = 0; i < this.scenesStates.Length; i++)
            {
                // Boxes are matched to scenes by position. With 3 scenes and 5 boxes, boxes 0 to 2
                // show and 3 and 4 hide. Scenes beyond the box count get no box.
                if (i < dateScenesNb)
                {
                    this.scenesStates[i].Init(i, dateScenesNb, this.DatingScenesPlayer);
                    this.scenesStates[i].Show();
                }
                else
                {
                    this.scenesStates[i].Hide();
                }
            }

            Refresh();
        }

        protected void OnDestroy()
        {
            if (this.DatingScenesPlayer != null)
            {
                this.DatingScenesPlayer.OnInitComplete -= this.Init;
                this.DatingScenesPlayer.OnSceneChanged -= this.Refresh;
            }
        }

        protected void Refresh()
        {
            for (var i = 0; i < this.scenesStates.Length; i++)
            {
                // Hidden boxes are skipped, so unused boxes are never updated.
                if (this.scenesStates[i].IsVisible)
                {
                    this.scenesStates[i].Refresh();
                }
            }
        }

        protected void Start()
        {
            // Reads DatingScenesPlayer.Instance without a null check, so the scenes player must
            // exist before this Start runs.
            this.DatingScenesPlayer.OnInitComplete += this.Init;
            this.DatingScenesPlayer.OnSceneChanged += this.Refresh;
        }
    }
}
