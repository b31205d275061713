/*
 * Runs the neighbour merchant cycle on a single day countdown. While trading is closed,
 * TradingCooldown counts down; when it runs out, MerchantResourcesTable draws asked and given
 * resources and trading opens for the proposal duration. When that runs out, or when no space is
 * still Available after a payment, the merchant leaves and the formula cooldown starts. Each
 * opening or closing refreshes the trading spaces, whose statuses and watched resources feed
 * HasAPossibleTrade. Until the trader building is built, only space 0 can trade.
 */
namespace Kingdom.Run.Neighbourhood
{
    using System;
    using Framework;
    using Framework.Save;
    using Kingdom.Application.Formula;
    using Kingdom.Application.Generic;
    using Kingdom.Run.Resource;
    using Kingdom.Run.Timing;
    using Kingdom.Run.Town;
    using Sirenix.OdinInspector;
    using Sirenix.Serialization;
    using TPLib.Debugging;
    using TPLib.Debugging.Console;
    using TPLib;
    using UnityEngine;
    using static Kingdom.Run.Neighbourhood.NeighbourTrading;

    [CreateAssetMenu(fileName = "Neighbours Trading", menuName = "Kingdom/Neighbourhood/New NeighbourTrading")]
    public class NeighbourTrading : Owner, ISerializable
    {
        /// <summary>
        /// Space i matches index i of MerchantResourcesTable in RefreshTradingSpaces and
        /// Deserialize.
        /// </summary>
        [SerializeField] TradingSpaceInfo[] tradingSpaceInfo;
        [SerializeField] NeighbourTradingSettings tradingSettings    ;
        
        /// <summary>
        /// Recomputed by CheckTradeAvailability: true when an Available space's asked resource is
        /// payable.
        /// </summary>
        public bool HasAPossibleTrade                                ;
         
        public NeighbourTradingSettings TradingSettings => tradingSettings;
        public TradingSpaceInfo[] TradingSpaceInfo => tradingSpaceInfo;

        public event Action OnResetCooldown = delegate { };
        public event Action OnTradeAvailableChanged = delegate { };
        public event Action OnMerchantLeaving = delegate { };
        public event Action OnDealAccepted = delegate { };
        public event Action OnCheckTradeAvailability = delegate { };

        /// <summary>
        /// Available means trading is open and the space has an offer; WaitingForMerchant means the
        /// space is usable but has no offer; LockedTrader marks any space after 0 while the trader
        /// building is not built.
        /// </summary>
        public enum EnumStatus { Available, WaitingForMerchant, LockedTrader }

        public bool AreTimersActive { get; protected set; }

        public bool IsTradingAvailable { get; protected set; }
        /// <summary>
        /// Seeded in Init from the proposal setting, then saved and loaded. The countdown itself
        /// runs on TradingCooldown.
        /// </summary>
        public int NewProposalTimer { get; set; }

        public int TradingCooldown { get; protected set; }

        /// <summary>
        /// Incremented by each TradePayed, after its events have fired.
        /// </summary>
        public int NbTradingDeal { get; set; }
        /// <summary>
        /// Saved and loaded with the rest of the state.
        /// </summary>
        public int NbTradingCallUsed { get; set; }

        #region Setup data


        /// <summary>
        /// Copy shares the settings and the same TradingSpaceInfo array reference with its source.
        /// </summary>
        public override void Copy(Owner ownerToCopy)
        {
            base.Copy(ownerToCopy);
            NeighbourTrading recruitmentToCopy = ownerToCopy as NeighbourTrading;
            name = recruitmentToCopy.name + GetInstanceID();

            tradingSettings = recruitmentToCopy.tradingSettings;
            tradingSpaceInfo = recruitmentToCopy.tradingSpaceInfo;
        }
        
        /// <summary>
        /// Settings are initialised first so the cooldown formulas are ready. OnMerchantLeaving
        /// fires so listeners start from a closed state. The trader building's construction event
        /// triggers a refresh of the spaces.
        /// </summary>
        public override void Init(ISerializedData serializedData = null)
        {
            base.Init(serializedData);
            TPSingleton<SceneLoader>.Instance.OnRestart -= StopTimers;

            TradingSettings.Init();
            NewProposalTimer = TradingSettings.CooldownSetting.GetNewTradingProposalTimer();
            
            OnMerchantLeaving.Invoke();
            
            //No save
            if (serializedData == null)
            {
                // The last argument selects the fixed first cooldown with trading closed, and
                // TradeChanges then marks the spaces as waiting or locked.
                ResetCooldown(false, false, true, true);
                StartTimers();
            }
            
            TPSingleton<SceneLoader>.Instance.OnRestart += CheckOnRestart;
            tradingSettings.TraderBuilding.OnBuildingConstruction += TraderBuilt;
        }

        /// <summary>
        /// Called after a deal is paid. Trading stays open only while the trader building is built
        /// and at least one space is still Available. Before the building exists, one payment
        /// therefore ends the visit.
        /// </summary>
        public void TradePayed()
        {
            if (TradingSettings.TraderBuilding.IsBuilt && !CheckAllTradeUsed())
            {
                OnTradeAvailableChanged.Invoke();
            }
            else
            {
                OnMerchantLeaving.Invoke();
                ResetCooldown(false);
            }

            OnDealAccepted.Invoke();
            CheckTradeAvailability();
            // Listeners of OnDealAccepted still see the previous count because the increment comes
            // last.
            NbTradingDeal++;
        }

        /// <summary>
        /// Example: setting the cooldown to 0 and calling UpdateTimers(0) gives 0, which is at or
        /// below 0 while trading is closed. New resources are drawn and trading opens at once.
        /// </summary>
        public void ForceResetCooldown()
        {
            IsTradingAvailable = false;
            TradingCooldown = 0;
            UpdateTimers(0);
            CheckTradeAvailability();
        }
        #endregion

        #region TIMERS

        /// <summary>
        /// The guard stops a second subscription unless forceStart is set. The flag is set even
        /// without a TimeManager.
        /// </summary>
        protected void StartTimers(bool forceStart = false)
        {
            if (!forceStart && AreTimersActive) return;

            if (TPSingleton<TimeManager>.Exist())
                TPSingleton<TimeManager>.Instance.OnAmountOfDaysPassed += UpdateTimers;
            AreTimersActive = true;
        }

        /// <summary>
        /// Detaches UpdateTimers; does nothing when the timers are already stopped.
        /// </summary>
        protected void StopTimers()
        {
            if (!AreTimersActive) return;

            if (TPSingleton<TimeManager>.Exist())
                TPSingleton<TimeManager>.Instance.OnAmountOfDaysPassed -= UpdateTimers;

            AreTimersActive = false;
        }

        /// <summary>
        /// newProposal takes precedence: it opens for the proposal duration. Otherwise the formula
        /// cooldown is used, unless isFirstCooldown forces the fixed first cooldown and a closed
        /// state.
        /// </summary>
        protected void ResetCooldown(bool isTradingAvailable, bool newProposal = false, bool refreshSpaces = true, bool isFirstCooldown = false)
        {
            if (newProposal)
            {
                TradingCooldown = TradingSettings.CooldownSetting.GetNewTradingProposalTimer();
                IsTradingAvailable = isTradingAvailable;
            }
            else if (!isFirstCooldown)
            {
                TradingCooldown = TradingSettings.CooldownSetting.GetCooldownValue();
                IsTradingAvailable = isTradingAvailable;
            }
            else
            {
                TradingCooldown = TradingSettings.CooldownSetting.GetFirstCooldownValue();
                IsTradingAvailable = false;
            }
            
            OnResetCooldown.Invoke();
            TradeChanges();
        }
        
        /// <summary>
        /// A single countdown drives both states. When it expires, new resources are drawn and
        /// trading opens for the proposal duration. When that duration expires, the merchant leaves
        /// and the closed formula cooldown starts.
        /// </summary>
        protected void UpdateTimers(int daysPassed)
        {
            // Example: a cooldown of 3 with 3 days passed gives 0. An open merchant leaves and the
            // formula cooldown starts; otherwise resources are drawn and trading opens.
            TradingCooldown -= daysPassed;

            if (TradingCooldown <= 0) 
            {
                if (IsTradingAvailable)
                {
                    OnMerchantLeaving.Invoke();
                    ResetCooldown(false);
                    return;
                }

                // Resources are drawn before ResetCooldown because its TradeChanges call copies
                // them from the table into the spaces.
                tradingSettings.MerchantResourcesTable.InitAskedResource();
                tradingSettings.MerchantResourcesTable.InitGivenResource();
                ResetCooldown(true, true);
            }
        }
        
        protected override void OnDestroy()
        {
            base.OnDestroy();
        }


        void CheckOnRestart()
        {
            TPSingleton<SceneLoader>.Instance.OnRestart -= CheckOnRestart;

            StopTimers();
        }
        #endregion

        /// <summary>
        /// Once the building exists, spaces after 0 move out of LockedTrader.
        /// </summary>
        private void TraderBuilt()
        {
            RefreshTradingSpaces();
            OnTradeAvailableChanged.Invoke();
            CheckTradeAvailability();
        }
        
        private void TradeChanges()
        {
            RefreshTradingSpaces();
            OnTradeAvailableChanged.Invoke();
            CheckTradeAvailability();
        }
        
        /// <summary>
        /// Space 0 stays usable without the trader building. Other spaces need the building.
        /// </summary>
        private void RefreshTradingSpaces()
        {
            for (int i = 0; i < TradingSpaceInfo.Length; i++)
            {
                if (IsTradingAvailable)
                {
                    // The handler is removed from the old asked resource before the space gets new
                    // resources, so a replaced resource no longer triggers checks.
                    if (TradingSpaceInfo[i].ResourceAsked != null)
                        TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(TradingSpaceInfo[i].ResourceAsked.Resource.Id).OnValueChanged -= CheckTradeAvailability;
                    
                    TradingSpaceInfo[i].ChangeResources(tradingSettings.MerchantResourcesTable.GetAskedResource(i), tradingSettings.MerchantResourcesTable.GetGainedResource(i));
                }

                if (tradingSettings.TraderBuilding.IsBuilt || i == 0)
                {
                    // A space the table left without an offer waits for the next merchant.
                    if (IsTradingAvailable && TradingSpaceInfo[i].ResourceAsked != null)
                    {
                        TradingSpaceInfo[i].ChangeStatus(EnumStatus.Available);
                        // Watching the asked resource recomputes HasAPossibleTrade whenever its
                        // value changes.
                        TPSingleton<TownManager>.Instance.ResourcesOwner.GetResourceById(TradingSpaceInfo[i].ResourceAsked.Resource.Id).OnValueChanged += CheckTradeAvailability;
                    }
                    else
                    {
                        TradingSpaceInfo[i].ChangeStatus(EnumStatus.WaitingForMerchant);
                    }
                }
                else
                {
                    TradingSpaceInfo[i].ChangeStatus(EnumStatus.LockedTrader);
                }
            }
        }

        /// <summary>
        /// The int parameter matches the resource OnValueChanged handler, so this method can be
        /// subscribed there; its value is ignored. OnCheckTradeAvailability fires once in either
        /// outcome.
        /// </summary>
        private void CheckTradeAvailability(int newValue = 0)
        {
            HasAPossibleTrade = false;

            for (int i = 0; i < TradingSpaceInfo.Length; i++)
            {
                if (TradingSpaceInfo[i].Status == EnumStatus.Available && TradingSpaceInfo[i].ResourceAsked.IsPayable())
                {
                    HasAPossibleTrade = true;
                    
                    OnCheckTradeAvailability.Invoke();
                    return;
                }
            }
            
            OnCheckTradeAvailability.Invoke();
        }

        /// <summary>
        /// Returns true when no space is Available, including when the array is empty.
        /// </summary>
        private bool CheckAllTradeUsed()
        {
            for (int i = 0; i < TradingSpaceInfo.Length; i++)
            {
                if (TradingSpaceInfo[i].Status == EnumStatus.Available)
                    return false;
            }

            return true;
        }
        
        
        /// <summary>
        /// Debug command: rejects values at or below 0 and sets the countdown directly, without any
        /// event or refresh.
        /// </summary>
        [DevConsoleCommand("TradingSetCooldown", Options = DevConsoleCommandOptions.Debug)]
        public static void DBG_TradingSetCooldown(int newCooldown = 3)
        {
            if (newCooldown <= 0)
            {
                TPSingleton<DebugManager>.Instance.LogDevConsoleError("Can't set new cooldown <= 0.");
                return;
            }
            
            TPSingleton<NeighbourhoodManager>.Instance.NeighbourTrading.TradingCooldown = newCooldown;
        }
        
        /// <summary>
        /// Same check, applied to NewProposalTimer.
        /// </summary>
        [DevConsoleCommand("TradingSetProposalTimer", Options = DevConsoleCommandOptions.Debug)]
        public static void DBG_TradingSetProposalTimer(int newProposalTimer = 3)
        {
            if (newProposalTimer <= 0)
            {
                TPSingleton<DebugManager>.Instance.LogDevConsoleError("Can't set new proposal timer <= 0.");
                return;
            }
            
            TPSingleton<NeighbourhoodManager>.Instance.NeighbourTrading.NewProposalTimer = newProposalTimer;
        }

        [DevConsoleCommand("TradingResetTrade", Options = DevConsoleCommandOptions.Debug)]
        public static void DBG_TradingResetTrade()
        {
            // Opens trading at once through ForceResetCooldown.
            TPSingleton<NeighbourhoodManager>.Instance.NeighbourTrading.ForceResetCooldown();
        }



        /// <summary>
        /// Restores the flags, counters and each space by index from the saved array, then pushes
        /// each space's resources back into the table so both hold the same offer. The timers
        /// restart at the end.
        /// </summary>
        public void Deserialize(ISerializedData serializedData)
        {
            NeighbourTradingSerialized neighbourTradingSerialized = serializedData as NeighbourTradingSerialized;
            
            // Load Recruit Characteristics
            IsTradingAvailable = neighbourTradingSerialized.IsTradingAvailable;
            TradingCooldown = neighbourTradingSerialized.TradingCooldown;
            NewProposalTimer = neighbourTradingSerialized.NewProposalTimer;
            NbTradingDeal = neighbourTradingSerialized.NbTradingDeal;
            NbTradingCallUsed = neighbourTradingSerialized.NbTradingCallUsed;
            
            for (int i = 0; i < TradingSpaceInfo.Length; i++)
            {
                TradingSpaceInfo[i].Deserialize(neighbourTradingSerialized.TradingSpaceInfo[i]);

                TradingSettings.MerchantResourcesTable.SetAskedResource(i, TradingSpaceInfo[i].ResourceAsked);
                TradingSettings.MerchantResourcesTable.SetGainedResource(i, TradingSpaceInfo[i].ResourceGiven);
            }

            // RESTART TIMERS
            StartTimers();
        }

        /// <summary>
        /// Each space serializes itself; the array keeps the order of the spaces so Deserialize can
        /// match them by index.
        /// </summary>
        public ISerializedData Serialize()
        {
            TradingSpaceInfo.TradingSpaceInfoSerialized[] _tsis = new TradingSpaceInfo.TradingSpaceInfoSerialized[TradingSpaceInfo.Length];
            for (int i = 0; i < TradingSpaceInfo.Length; i++)
            {
                _tsis[i] = TradingSpaceInfo[i].Serialize() as TradingSpaceInfo.TradingSpaceInfoSerialized;
            }
                
            return new NeighbourTradingSerialized
            {
                // DATA FO TIMING
                IsTradingAvailable = IsTradingAvailable,
                NewProposalTimer = NewProposalTimer,
                TradingCooldown = TradingCooldown,
                NbTradingDeal = NbTradingDeal,
                NbTradingCallUsed = NbTradingCallUsed,

                TradingSpaceInfo = _tsis
            };
        }

        /// <summary>
        /// Save data for one trading instance, written by Serialize and read by Deserialize.
        /// </summary>
        [System.Serializable]
        public class NeighbourTradingSerialized : ISerializedData
        {
            public bool IsTradingAvailable { get; set; }
            public int NewProposalTimer { get; set; }
            public int TradingCooldown { get; set; }
            public int NbTradingDeal { get; set; }
            public int NbTradingCallUsed { get; set; }
            public TradingSpaceInfo.TradingSpaceInfoSerialized[] TradingSpaceInfo { get; set; }
        }

    }

}
