// Replacement for the studio's TPLib library (TPLib.UI.FollowElement, FollowElement.FollowDatas): a UI element kept on a target transform.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TPLib.UI
{
    /// <summary>
    /// Moves its RectTransform onto the target of CurrentFollowDatas (plus the offset), or onto the mouse when there is
    /// no target. CurrentFollowDatas is null while nobody uses the element (StartUseBy / StopUseBy).
    /// With AlwaysFollow the element moves every frame; otherwise only when AutoMove is called.
    /// </summary>
    public class FollowElement : MonoBehaviour
    {
        [Serializable]
        public class FollowDatas
        {
            [SerializeField] private Transform followTarget;
            [SerializeField] private Vector3 offset;
            [SerializeField] private bool offsetAffectedByScale;
            [SerializeField] private bool alwaysFollow = true;
            [SerializeField] private bool clampToParent;

            public Transform FollowTarget { get => followTarget; set => followTarget = value; }
            public Vector3 Offset { get => offset; set => offset = value; }
            public bool OffsetAffectedByScale { get => offsetAffectedByScale; set => offsetAffectedByScale = value; }
            public bool AlwaysFollow { get => alwaysFollow; set => alwaysFollow = value; }
            public bool ClampToParent { get => clampToParent; set => clampToParent = value; }

            public FollowDatas Copy() => (FollowDatas)MemberwiseClone();
        }

        [SerializeField] private FollowDatas followDatas = new FollowDatas();

        readonly HashSet<object> users = new HashSet<object>();

        /// <summary>Raised each time the element is placed.</summary>
        public event Action OnPositionChanged;

        /// <summary>What the element follows now; null while it is not used.</summary>
        public FollowDatas CurrentFollowDatas { get; set; }

        public RectTransform RectTransform => transform as RectTransform;

        /// <summary>Follows these datas from now on (the element's own datas when null).</summary>
        public void ChangeFollowDatas(FollowDatas newFollowDatas)
        {
            CurrentFollowDatas = newFollowDatas ?? followDatas.Copy();
        }

        /// <summary>Follows the target with the element's own offset and settings.</summary>
        public void ChangeTarget(Transform newTarget)
        {
            FollowDatas datas = (CurrentFollowDatas ?? followDatas).Copy();
            datas.FollowTarget = newTarget;
            CurrentFollowDatas = datas;
        }

        public void StartUseBy(object user)
        {
            users.Add(user);
            if (CurrentFollowDatas == null)
                CurrentFollowDatas = followDatas.Copy();
        }

        public void StopUseBy(object user)
        {
            users.Remove(user);
            if (users.Count == 0)
                CurrentFollowDatas = null;
        }

        /// <summary>Places the element on its target now.</summary>
        public virtual void AutoMove()
        {
            if (CurrentFollowDatas == null)
                return;

            Vector3 offset = CurrentFollowDatas.OffsetAffectedByScale ? CurrentFollowDatas.Offset * transform.lossyScale.x : CurrentFollowDatas.Offset;
            SetPosition(CurrentFollowDatas.FollowTarget != null ? CurrentFollowDatas.FollowTarget.position + offset : Input.mousePosition + offset);
        }

        public void TriggerOnPositionChanged() => OnPositionChanged?.Invoke();

        protected void SetPosition(Vector3 position)
        {
            transform.position = position;
            TriggerOnPositionChanged();
        }

        protected virtual void LateUpdate()
        {
            if (CurrentFollowDatas != null && CurrentFollowDatas.AlwaysFollow)
                AutoMove();
        }
    }
}
