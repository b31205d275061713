/*
 * Draws a service's progress bar: a filled image whose fill follows the service's completion and
 * whose color follows its current step, plus section markers and hover areas laid out along the
 * gauge from the service's step keys. Start builds a paused pop animation and looks up the live
 * service through TownManager by the serialized reference's Id. It then subscribes to that
 * service's value, activation and step-decrease events, refreshes the bar, lays out the steps and
 * gives each hover area its step. OnDestroy removes the same three handlers. A decrease plays an
 * alert animation, one at a time, gated by a flag that the animation's completion callback clears.
 */
using System.Collections.Generic;
using DG.Tweening;
using Kingdom.Run.Town;
using Sirenix.OdinInspector;
using TPLib;
using TPLib.UI.Tooltips;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Kingdom.Run.Service.Display
{
    public class ServiceBarDisplay : MonoBehaviour
    {
        #region Inspector

        /// <summary>
        /// Only its Id is read: Start and OnDestroy use it to fetch the live service instance from
        /// the town's service owner.
        /// </summary>
        [SerializeField] private Service serviceRef;
        [SerializeField] private Image barImage;
        [SerializeField] private DataColorTable stepColors;

        [SerializeField, FormerlySerializedAs("genericTooltipDisplayerNewGen")]
        private TPGenericTooltipDisplayer tpGenericTooltipDisplayer;

        [SerializeField] private List<ServiceStepHover> linkedStepDisplayers;

        [SerializeField] private RectTransform sectionPrefab;
        /// <summary>
        /// Section markers for interior step boundaries; CheckEnoughGaugeSteps grows or shrinks
        /// this list to the step count minus two.
        /// </summary>
        [SerializeField, BoxGroup("Service Bar")] private List<RectTransform> sectionsRect = new List<RectTransform>();
        [SerializeField] private RectTransform sectionParentRect;
        [SerializeField] private RectTransform displayerRef;
        [SerializeField] private RectTransform displayerParentRect;
        /// <summary>
        /// Hover areas, one per gap between consecutive step keys; resized to the step count minus
        /// one.
        /// </summary>
        [SerializeField, BoxGroup("Service Bar")] private List<RectTransform> displayersRect = new List<RectTransform>();
        [SerializeField] private RectTransform serviceGaugeDisplayRect;
        /// <summary>
        /// Base anchored x; ApplyOffset adds to it, so an offset of 10 gives x 251.5.
        /// </summary>
        [SerializeField] private float defaultOffset = 241.5f;
        [SerializeField] private ServiceBarDisplaySettings serviceBarDisplaySettings;
        [SerializeField, BoxGroup("Service Bar")] private Image imageColorSquare;
        [SerializeField, BoxGroup("Service Bar")] private Transform transAlert;

        [SerializeField] private RectTransform parent;

        public Image BarImage => barImage;

        private RectTransform barImageRectTransform;
        public RectTransform BarImageRectTransform => barImageRectTransform ?? (barImageRectTransform = barImage.GetComponent<RectTransform>());

        public DataColorTable StepColors => stepColors;

        /// <summary>
        /// Assigned in Start; refresh, layout and alert code all read it, so they need Start to
        /// have run.
        /// </summary>
        public Service LinkedService { get; set; }

        public Sequence Sequence => sequence;

        public List<ServiceStepHover> LinkedStepDisplayers => linkedStepDisplayers;

        /// <summary>
        /// Snapshots of the serialized lists taken before resizing, so trimming walks a list it is
        /// not removing from.
        /// </summary>
        private List<RectTransform> initSectionsRect;
        private List<RectTransform> initDisplayersRect;

        private RectTransform rectTransform;

        public RectTransform RectTransform => rectTransform ?? (rectTransform = GetComponent<RectTransform>());
        public TPGenericTooltipDisplayer TpGenericTooltipDisplayer => tpGenericTooltipDisplayer;
        public RectTransform Parent => parent;

        #endregion

        /// <summary>
        /// Pop animation built once in Start with auto-kill off, so RefreshBar can restart it each
        /// time the bar reappears.
        /// </summary>
        private Sequence sequence;
        private Sequence sequenceAlert;
        /// <summary>
        /// True while an alert plays; further decrease events are ignored until
        /// DecreaseAlertFinished clears it.
        /// </summary>
        private bool isSequenceAlertActive;

        public void ApplyOffset(float offset)
        {
            var pos = RectTransform.anchoredPosition;
            pos.x = defaultOffset + offset;
            RectTransform.anchoredPosition = pos;
        }

        protected void InitGaugeSteps()
        {
            // Lists are resized to the step count before positions are set, because both layout
            // loops index step keys by list position.
            CheckEnoughGaugeSteps();
            SetGaugeSteps();
            SetGaugeStepDisplayers();
        }

        protected virtual void OnDestroy()
        {
            if (TownManager.Exist() && serviceRef != null)
            {
                TownManager.Instance.ServicesOwner.GetServiceById(serviceRef.Id).OnValueChanged -= RefreshBar;
                TownManager.Instance.ServicesOwner.GetServiceById(serviceRef.Id).OnActivateStateChanged -= RefreshBar;
                TownManager.Instance.ServicesOwner.GetServiceById(serviceRef.Id).OnStepDecreased -= DisplayDecreaseAlert;
            }
        }

#region Service Bar

        private void CheckEnoughGaugeSteps()
        {
            initSectionsRect = new List<RectTransform>(sectionsRect);
            initDisplayersRect = new List<RectTransform>(displayersRect);

            // Example: keys 0, 30, 70, 100 make four steps, so two section markers (at 30 and 70)
            // and three hover areas.
            if (sectionsRect.Count < LinkedService.ServiceSteps.Count - 2)
            {
                for (var i = sectionsRect.Count; i < LinkedService.ServiceSteps.Count - 2; i++)
                {
                    sectionsRect.Add(Instantiate(sectionPrefab, sectionParentRect));
                }
            }
            else if (sectionsRect.Count > LinkedService.ServiceSteps.Count - 2)
            {
                // Surplus goes from the front of the initial list: each pass deactivates and drops
                // one original marker until the count matches.
                for (var i = 0; i < initSectionsRect.Count; i++)
                {
                    if (sectionsRect.Count == LinkedService.ServiceSteps.Count - 2)
                        break;

                    initSectionsRect[i].gameObject.SetActive(false);
                    sectionsRect.Remove(initSectionsRect[i]);
                }
            }

            if (displayersRect.Count < LinkedService.ServiceSteps.Count - 1)
            {
                for (var i = displayersRect.Count; i < LinkedService.ServiceSteps.Count - 1; i++)
                {
                    var newDisplayerRect = Instantiate(displayerRef, displayerParentRect);
                    displayersRect.Add(newDisplayerRect);
                    // A new hover area joins LinkedStepDisplayers only if a ServiceStepHover is
                    // found in its children.
                    var displayer = newDisplayerRect.GetComponentInChildren<ServiceStepHover>();
                    if (displayer)
                    {
                        LinkedStepDisplayers.Add(displayer);
                    }
                }
            }
            else if (displayersRect.Count > LinkedService.ServiceSteps.Count - 1)
            {
                for (var i = 0; i < initDisplayersRect.Count; i++)
                {
                    if (displayersRect.Count == LinkedService.ServiceSteps.Count - 1)
                        break;

                    // The hover also leaves LinkedStepDisplayers, keeping that list in step with
                    // the remaining areas for Start's SetService loop.
                    LinkedStepDisplayers.Remove(initDisplayersRect[i].GetComponentInChildren<ServiceStepHover>());
                    initDisplayersRect[i].gameObject.SetActive(false);
                    displayersRect.Remove(initDisplayersRect[i]);
                }
            }
        }

        private Vector3 DisplayerSize(int displayerIndex)
        {
            Vector3 vector3 = displayersRect[displayerIndex].sizeDelta;
            // Width is the gauge width times the gap between this key and the next, read as a
            // percentage: a gauge 500 wide with keys 30 and 70 gives 200. Height and depth are
            // kept.
            return new Vector3(serviceGaugeDisplayRect.sizeDelta.x * ((LinkedService.ServiceSteps.Keys[displayerIndex + 1] - LinkedService.ServiceSteps.Keys[displayerIndex]) / 100f), vector3.y, vector3.z);
        }

        public virtual void RefreshBar()
        {
            // An inactive service hides the parent container when one is assigned, otherwise this
            // object.
            if (!LinkedService.Activated)
            {
                (parent ? parent : RectTransform).gameObject.SetActive(false);
                return;
            }

            if (!(parent ? parent : RectTransform).gameObject.activeSelf)
            {
                (parent ? parent : RectTransform).gameObject.SetActive(true);
                // The pop only replays when a parent is assigned, since its tweens scale Parent.
                if (parent != null)
                    sequence?.Restart();
            }

            if (TownManager.Exist() && barImage != null)
            {
                // Image.fillAmount is clamped to 0–1, so completion outside that range shows as
                // empty or full.
                barImage.fillAmount = LinkedService.GetCompletion();
            }

            // A step index past the color table logs an error and falls back to white rather than
            // reading past the table.
            if (LinkedService.CurrentStepIndex >= stepColors._Colors.Length)
            {
                TownManager.Instance.ServicesOwner.LogError(LinkedService.Id + " has more steps than available colors. Add more colors in " + stepColors.name + ".", TPLib.Log.CLogLevel.Error);
                barImage.color = Color.white;
                return;
            }

            barImage.color = stepColors.GetColorAt(LinkedService.CurrentStepIndex);
        }

        public virtual void DisplayDecreaseAlert()
        {
            if (isSequenceAlertActive)
                return;

            isSequenceAlertActive = true;
            imageColorSquare.gameObject.SetActive(true);
            transAlert.gameObject.SetActive(true);
            // The square takes the color of the current step at the moment the decrease event
            // fires.
            imageColorSquare.color = stepColors.GetColorAt(LinkedService.CurrentStepIndex);
            // Position and scale are reset on each alert so repeated alerts start from the same
            // pose.
            transAlert.localPosition = new Vector3(transAlert.localPosition.x, serviceBarDisplaySettings.AlertBaseY, transAlert.localPosition.z);
            transAlert.localScale = Vector3.one * serviceBarDisplaySettings.AlertBaseScale;
            sequenceAlert = DOTween.Sequence();
            // Moves up, then scales with two yoyo loops, out to AlertFinalScale and back: with
            // defaults 0.75 s plus 2 × 0.25 s.
            sequenceAlert.Append(transAlert.DOLocalMoveY(serviceBarDisplaySettings.AlertMoveY, serviceBarDisplaySettings.AlertMoveDuration).SetEase(serviceBarDisplaySettings.AlertMoveEase));
            sequenceAlert.Append(transAlert.DOScale(serviceBarDisplaySettings.AlertFinalScale, serviceBarDisplaySettings.AlertScaleDuration).SetEase(serviceBarDisplaySettings.AlertScaleEase).SetLoops(2, LoopType.Yoyo));

            // The shake is inserted at time 0 so it runs alongside the chain, and its OnComplete
            // ends the alert. With defaults it lasts 1.5 s, longer than the 1.25 s move-and-scale
            // chain.
            sequenceAlert.Insert(0, Parent.DOShakePosition(serviceBarDisplaySettings.BoxScaleDuration, Vector3.one * serviceBarDisplaySettings.BoxScalePower, serviceBarDisplaySettings.BoxScaleVibrato, serviceBarDisplaySettings.BoxScaleRandomness).OnComplete(DecreaseAlertFinished));
        }

        private void DecreaseAlertFinished()
        {
            imageColorSquare.gameObject.SetActive(false);
            transAlert.gameObject.SetActive(false);
            isSequenceAlertActive = false;
        }

        private void SetGaugeSteps()
        {
            for (var i = 0; i < sectionsRect.Count; i++)
            {
                var currPos = sectionsRect[i].anchoredPosition3D;
                // Section i sits at key i+1, skipping the first key: a gauge 500 wide and key 30
                // put it at x 150.
                sectionsRect[i].anchoredPosition = new Vector3(serviceGaugeDisplayRect.sizeDelta.x * (LinkedService.ServiceSteps.Keys[i + 1] / 100f), currPos.y, currPos.z);
            }
        }

        private void SetGaugeStepDisplayers()
        {
            for (var i = 0; i < displayersRect.Count; i++)
            {
                var currPos = displayersRect[i].anchoredPosition3D;
                // Hover area i starts at key i and spans to key i+1 via DisplayerSize.
                displayersRect[i].anchoredPosition = new Vector3(serviceGaugeDisplayRect.sizeDelta.x * (LinkedService.ServiceSteps.Keys[i] / 100f), currPos.y, currPos.z);
                displayersRect[i].sizeDelta = DisplayerSize(i);
            }
        }

#endregion

        protected virtual void Start()
        {
            sequence = DOTween.Sequence();
            // Auto-kill off keeps the tween alive after it completes so Restart can replay it;
            // pausing keeps it from playing on creation.
            sequence.SetAutoKill(false);
            sequence.Pause();
            // Timeline: 0.25 s wait, grow to 1.2 over 0.25 s, 0.25 s wait, shrink back to 1 over
            // 0.25 s, one second in all.
            sequence.AppendInterval(.25f);
            sequence.Append(Parent.DOScale(Vector3.one * 1.2f, .25f).SetEase(Ease.OutBack));
            sequence.AppendInterval(.25f);
            sequence.Append(Parent.DOScale(Vector3.one, .25f).SetEase(Ease.InBack));

            LinkedService = TownManager.Instance.ServicesOwner.GetServiceById(serviceRef.Id);
            LinkedService.OnValueChanged += RefreshBar;
            LinkedService.OnActivateStateChanged += RefreshBar;
            LinkedService.OnStepDecreased += DisplayDecreaseAlert;
            // Refresh sets visibility, fill and color first; then markers and hover areas are laid
            // out against the step keys.
            RefreshBar();
            InitGaugeSteps();

            tpGenericTooltipDisplayer?.SetTooltipClient(TownManager.Instance.ServicesOwner.GetServiceById(serviceRef.Id), true);

            if (linkedStepDisplayers != null)
            {
                for (var i = 0; i < LinkedStepDisplayers.Count; i++)
                {
                    // Hover i is paired with step value i, matching the hover area placed at key
                    // i.
                    LinkedStepDisplayers[i]?.SetService(LinkedService, LinkedService.ServiceSteps.Values[i], i);
                }
            }
        }
    }
}
