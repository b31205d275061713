using System;
using TPLib;
using TPLib.Log;
using TPLib.Localization;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Kingdom.Application.Input
{
    /// <summary>
    /// Turns Input System action callbacks into parameterless C# events, so listeners do not depend
    /// on the input assets.
    /// </summary>
    public class InputActionManager : Framework.Manager<InputActionManager>
    {
        #region Fields.

        /// <summary>
        /// The Move <see cref="InputAction"/>.
        /// </summary>
        [SerializeField]
        private InputActionReference moveAction = default;

        /// <summary>
        /// The ChangeView <see cref="InputAction"/>.
        /// </summary>
        [SerializeField]
        private InputActionReference changeViewAction = default;

        /// <summary>
        /// The Cancel <see cref="InputAction"/>.
        /// </summary>
        [SerializeField]
        private InputActionReference cancelAction = default;

        /// <summary>
        /// The Confirm <see cref="InputAction"/>.
        /// </summary>
        [SerializeField]
        private InputActionReference confirmAction = default;

        /// <summary>
        /// The OpenVillagerPopup <see cref="InputAction"/>.
        /// </summary>
        [SerializeField]
        private InputActionReference openVillagerPopupAction = default;

        /// <summary>
        /// The SelectPrevious <see cref="InputAction"/>.
        /// </summary>
		[SerializeField]
        private InputActionReference selectPreviousAction = default;

        /// <summary>
        /// The SelectNext <see cref="InputAction"/>.
        /// </summary>
		[SerializeField]
        private InputActionReference selectNextAction = default;

        /// <summary>
        /// The IncreaseSpeed <see cref="InputAction"/>.
        /// </summary>
        [SerializeField]
        private InputActionReference increaseSpeedAction = default;

        /// <summary>
        /// The DecreaseSpeed <see cref="InputAction"/>.
        /// </summary>
        [SerializeField]
        private InputActionReference decreaseSpeedAction = default;

        /// <summary>
        /// The PausePlaySpeed <see cref="InputAction"/>.
        /// </summary>
		[SerializeField]
        private InputActionReference pausePlaySpeedAction = default;

        /// <summary>
        /// The Pan <see cref="InputAction"/>.
        /// </summary>
		[SerializeField]
        private InputActionReference panAction = default;

        /// <summary>
        /// The Skip <see cref="InputAction"/>.
        /// </summary>
		[SerializeField]
        private InputActionReference skipAction = default;

        /// <summary>
        /// The <see cref="InputAction"/>s updating the speed.
        /// </summary>
        [SerializeField]
        private InputActionReference[] changeSpeedActions = default;

        /// <summary>
        /// The process <see cref="InputAction"/> of the main menu.
        /// </summary>
        [SerializeField]
        private InputActionReference mainMenuCancelAction = default;

        /// <summary>
        /// The process <see cref="InputAction"/> of the credits.
        /// </summary>
        [SerializeField]
        private InputActionReference creditsCancelAction = default;

        /// <summary>
        /// Wether to listen to move canceled or performed action or not.
        /// </summary>
        private bool isTrackingMove;

        /// <summary>
        /// Removes every callback registered on the input actions.
        /// </summary>
        private Action unregisterCallbacks = delegate
        { };

        #endregion



        #region Methods.



        /// <summary>
        /// Invoked by the Cancel action performed.
        /// </summary>
        public event Action OnCancelPerformed = delegate
        { };

        /// <summary>
        /// Invoked by the <see cref="Confirm"/> action performed.
        /// </summary>
		public event Action OnConfirmPerformed = delegate
        { };

        /// <summary>
        /// Invoked by the <see cref="Confirm"/> action started.
        /// </summary>
		public event Action OnConfirmStarted = delegate
        { };

        /// <summary>
        /// Invoked by the <see cref="ChangeView"/> action performed.
        /// </summary>
		public event Action OnChangeViewPerformed = delegate
        { };

        /// <summary>
        /// Invoked by the <see cref="DecreaseSpeed"/> action performed.
        /// </summary>
		public event Action OnDecreaseSpeedPerformed = delegate
        { };

        /// <summary>
        /// Invoked by the <see cref="IncreaseSpeed"/> action performed.
        /// </summary>
		public event Action OnIncreaseSpeedPerformed = delegate
        { };

        /// <summary>
        /// Invoked by the <see cref="Move"/> action performed or canceled.
        /// </summary>
		public event Action<Vector2> OnMovePerformed = delegate
        { };

        /// <summary>
        /// Invoked by the <see cref="SelectNext"/> action performed.
        /// </summary>
		public event Action OnSelectNextPerformed = delegate
        { };

        /// <summary>
        /// Invoked by the <see cref="OpenVillagerPopup"/> action performed.
        /// </summary>
        public event Action OnOpenVillagerPopupPerformed = delegate
        { };

        /// <summary>
        /// Invoked by the <see cref="PausePlaySpeed"/> action performed.
        /// </summary>
        public event Action OnPausePlayPerformed = delegate
        { };

        /// <summary>
        /// Invoked by the <see cref="SelectPrevious"/> action performed.
        /// </summary>
		public event Action OnSelectPreviousPerformed = delegate
        { };

        /// <summary>
        /// Invoked by the <see cref="Skip"/> action performed.
        /// </summary>
		public event Action OnSkipPerformed = delegate
        { };

        /// <summary>
        /// Invoked by the <see cref="ChangeSpeed"/> action performed.
        /// </summary>
		public event Action<int> OnSpeedChangedPerformed = delegate
        { };

        protected override void Awake()
        {
            base.Awake();
            // An instance that is not the valid singleton does not register callbacks, so events
            // are not raised twice.
            if (!_IsValid)
            {
                return;
            }

            // Each lambda logs and then raises the event; the events start with an empty delegate,
            // so they can be invoked without a null check.
            AddPerformed(changeViewAction, context => { LogPerformedAction(context); OnChangeViewPerformed(); });
            AddPerformed(openVillagerPopupAction, context => { LogPerformedAction(context); OnOpenVillagerPopupPerformed(); });
            AddPerformed(cancelAction, context => { LogPerformedAction(context); OnCancelPerformed(); });
            AddPerformed(confirmAction, context => { LogPerformedAction(context); OnConfirmPerformed(); });
            // Confirm raises one event when the press starts and another when it is performed, so
            // listeners can react to both.
            InputAction confirmInput = confirmAction.action;
            Action<InputAction.CallbackContext> confirmStarted = context => { LogStartedAction(context); OnConfirmStarted(); };
            confirmInput.started += confirmStarted;
            unregisterCallbacks += () => confirmInput.started -= confirmStarted;
            AddPerformed(increaseSpeedAction, context => { LogPerformedAction(context); OnIncreaseSpeedPerformed(); });
            AddPerformed(decreaseSpeedAction, context => { LogPerformedAction(context); OnDecreaseSpeedPerformed(); });
            AddPerformed(pausePlaySpeedAction, context => { LogPerformedAction(context); OnPausePlayPerformed(); });
            // Move is not forwarded from its callbacks; Update polls the value every frame while
            // the action is held.
            InputAction moveInput = moveAction.action;
            Action<InputAction.CallbackContext> moveStarted = context => { StartTrackingMove(); };
            Action<InputAction.CallbackContext> moveCanceled = context => { StopTrackingMove(); };
            moveInput.started += moveStarted;
            moveInput.canceled += moveCanceled;
            unregisterCallbacks += () => { moveInput.started -= moveStarted; moveInput.canceled -= moveCanceled; };
            AddPerformed(selectPreviousAction, context => { LogPerformedAction(context); OnSelectPreviousPerformed(); });
            AddPerformed(selectNextAction, context => { LogPerformedAction(context); OnSelectNextPerformed(); });
            AddPerformed(skipAction, context => { LogPerformedAction(context); OnSkipPerformed(); });
            for (int i = 0; i < changeSpeedActions.Length; i++)
            {
                // A per-iteration copy is captured, so each lambda keeps its own index and not the
                // final value of i.
                int currentActionSpeedIndex = i;
                // The event carries the action's position in the array, so the array order defines
                // the speed indices.
                AddPerformed(changeSpeedActions[i], context => { LogPerformedAction(context); OnSpeedChangedPerformed(currentActionSpeedIndex); });
            }
            // The main menu and credits cancel actions raise the same event as the game Cancel
            // action.
            AddPerformed(mainMenuCancelAction, context => { LogPerformedAction(context); OnCancelPerformed(); });
            AddPerformed(creditsCancelAction, context => { LogPerformedAction(context); OnCancelPerformed(); });
        }

        private void AddPerformed(InputActionReference reference, Action<InputAction.CallbackContext> callback)
        {
            InputAction action = reference.action;
            action.performed += callback;
            unregisterCallbacks += () => action.performed -= callback;
        }

        private void Start()
        {
            if (TPSingleton<Generic.UILinker>.Exist())
            {
                if (TPSingleton<Generic.UILinker>.Instance.DraggedPortrait != null)
                    TPSingleton<Generic.UILinker>.Instance.DraggedPortrait.OnPortraitVillagerChanged += AdaptPanActionOnVillagerDragged;
            }
        }

        private void AdaptPanActionOnVillagerDragged(Run.Villager.Villager draggedVillager)
        {
            if (draggedVillager == null)
            {
                // Panning comes back once no villager is dragged.
                panAction.action.Enable();
                return;
            }

            // Panning is disabled while a villager portrait is dragged, so the drag does not also
            // move the view.
            panAction.action.Disable();
        }

        private void LogPerformedAction(InputAction.CallbackContext context)
        {
            Log($"{context.action.name} input action performed.", level: CLogLevel.Verbose);
        }

        private void LogStartedAction(InputAction.CallbackContext context)
        {
            Log($"{context.action.name} input action started.", level: CLogLevel.Verbose);
        }

        private void StartTrackingMove()
        {
            Log($"Start to track the Move action.", level: CLogLevel.Verbose);
            isTrackingMove = true;
        }

        private void StopTrackingMove()
        {
            Log($"Stop to track the Move action.", level: CLogLevel.Verbose);
            isTrackingMove = false;

            // A final zero vector is sent on release so listeners stop moving; polling alone would
            // leave the last value.
            OnMovePerformed(Vector2.zero);
        }

        private void TrackMoveAction()
        {
            var value = moveAction.action.ReadValue<Vector2>();
            OnMovePerformed(value);
        }

        private void Update()
        {
            // Polling runs only between Move started and canceled, giving continuous values while
            // the input is held.
            if (isTrackingMove)
            {
                TrackMoveAction();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            unregisterCallbacks();
            unregisterCallbacks = delegate
            { };

            // Unsubscribing is guarded because the UILinker or its portrait may already be
            // destroyed.
            if(TPSingleton<Generic.UILinker>.Exist())
            {
                if (TPSingleton<Generic.UILinker>.Instance.DraggedPortrait != null)
                    TPSingleton<Generic.UILinker>.Instance.DraggedPortrait.OnPortraitVillagerChanged -= AdaptPanActionOnVillagerDragged;
            }
        }
	}
	#endregion
}
