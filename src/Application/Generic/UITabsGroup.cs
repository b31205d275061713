/*
 * Shows one canvas of tabCanvases at a time, and next/previous clicks move through them, wrapping
 * at both ends. Start caches each canvas's GraphicRaycaster and enables only the first tab.
 * ChangeCurrentTabIndex disables the old canvas and its raycaster, enables the new ones, and then
 * raises OnTabIndexChanged. Subclasses can override both methods.
 */
using Sirenix.OdinInspector;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Application.Generic
{
    public class UITabsGroup : SerializedMonoBehaviour
    {
        [SerializeField] Canvas[] tabCanvases = null;

        public event Action OnTabIndexChanged = () => { };

        public int CurrentTabIndex { get; protected set; }

        protected GraphicRaycaster[] GraphicRaycasters { get; set; }
        protected Canvas[] TabCanvases { get { return tabCanvases; } }

        public void OnNextTabClick()
        {
            ChangeCurrentTabIndex(CurrentTabIndex + 1);
        }

        public void OnPreviousTabClick()
        {
            ChangeCurrentTabIndex(CurrentTabIndex - 1);
        }

        protected virtual void ChangeCurrentTabIndex(int newTabIndex)
        {
            // Wraps at both ends. With 3 tabs, going back from 0 gives -1, which becomes 2. Going
            // forward from 2 gives 3, which becomes 0.
            if (newTabIndex < 0 ) newTabIndex = tabCanvases.Length - 1;
            if (newTabIndex >= tabCanvases.Length) newTabIndex = 0;
            // With a single tab, every click lands here, and the event is not raised because
            // nothing changed.
            if (newTabIndex == CurrentTabIndex) return;

            tabCanvases[CurrentTabIndex].enabled = false;
            // The raycaster entry is null for a canvas that has no GraphicRaycaster, hence the
            // check.
            if (GraphicRaycasters[CurrentTabIndex] != null) GraphicRaycasters[CurrentTabIndex].enabled = false;

            tabCanvases[newTabIndex].enabled = true;
            if (GraphicRaycasters[newTabIndex] != null) GraphicRaycasters[newTabIndex].enabled = true;

            CurrentTabIndex = newTabIndex;
            OnTabIndexChanged();

        }

        protected virtual void Start()
        {
            // The array is only allocated here, so tab changes depend on Start having run.
            GraphicRaycasters = new GraphicRaycaster[tabCanvases.Length];
            for (int i = 0; i < GraphicRaycasters.Length; i++)
            {
                GraphicRaycasters[i] = tabCanvases[i].GetComponent<GraphicRaycaster>();
            }

            CurrentTabIndex = 0;
            for (int i = 0; i < tabCanvases.Length; i++)
            {
                // Only index 0 ends up enabled, whatever the canvases' state in the scene.
                tabCanvases[i].enabled = i == CurrentTabIndex;
                if (GraphicRaycasters[i] != null) GraphicRaycasters[i].enabled = i == CurrentTabIndex;
            }
        }
    }
}
