/*
 * Base for scene objects that turn Unity's mouse callbacks into OnDown, OnEnter and OnExit events.
 * CanClick and CanHover, which subclasses define, decide whether each event is raised. A press
 * that passes CanClick raises OnDown and then runs the exit path, which clears IsHovered and
 * raises OnExit only when CanHover is true too.
 */
using System;
using UnityEngine;

namespace Kingdom.Application.Generic.WorldClickable
{
    public abstract class WorldClickable : MonoBehaviour
    {
        /// <summary>
        /// Each event starts with an empty handler, so raising it needs no null check.
        /// </summary>
        public event Action OnDown = () => { };
        public event Action OnEnter = () => { };
        public event Action OnExit = () => { };

        protected virtual bool IsHovered { get; set; }
        protected abstract bool CanClick { get; }
        protected abstract bool CanHover { get; }

        /// <summary>
        /// Lets other components raise OnExit without mouse input, for example to set an initial
        /// hidden state.
        /// </summary>
        public void TriggerOnExit() { OnExit(); }

        protected virtual void OnMouseDown()
        {
            if (CanClick)
            {
                OnDown();
                OnMouseExit();
            }
        }

        protected virtual void OnMouseEnter()
        {
            if (CanHover)
            {
                IsHovered = true;
                OnEnter();
            }
        }

        protected virtual void OnMouseExit()
        {
            if (CanHover)
            {
                IsHovered = false;
                OnExit();
            }
        }
    }
}
