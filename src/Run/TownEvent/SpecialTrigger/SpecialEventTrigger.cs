namespace Kingdom.Run.TownEvent.SpecialTrigger
{
    /// <summary>
    /// Base for triggers that listen to a game happening and queue a copy of their SpecialEvent.
    /// </summary>
    public abstract class SpecialEventTrigger
    {
        #region Fields & Properties

        /// <summary>
        /// Set by SpecialEvent.StartListen before listening; handlers copy this event each time
        /// they fire.
        /// </summary>
        public SpecialEvent SpecialEvent { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Adds a listener. The actions to subscribe to depends of the implementation.
        /// </summary>
        public abstract void AddListener();

        /// <summary>
        /// Copy the event trigger.
        /// </summary>
        /// <param name="eventTriggerToCopy">Event trigger to copy.</param>
        public abstract void Copy(SpecialEventTrigger eventTriggerToCopy);

        /// <summary>
        /// Creates an instance of event trigger.
        /// </summary>
        /// <returns>A copy of the event trigger instance.</returns>
        public abstract SpecialEventTrigger CreateInstance();

        /// <summary>
        /// Initialize an Event trigger. Called when copying a trigger.
        /// </summary>
        public abstract void Init();


        #endregion
    }
}
