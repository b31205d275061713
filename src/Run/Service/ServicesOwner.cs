/*
 * Asset that holds the town's service templates and, once Init has run, their runtime copies plus
 * a parallel array of ids used for lookup. ChangeServiceValue and the debug commands find a
 * service by id and forward to its ChangeValue. Save data is a list of per-service records matched
 * to Services by position. The console converter supplies the ids as the valid values for command
 * arguments.
 */
using System;
using System.Collections.Generic;
using Framework;
using Framework.Save;
using Kingdom.Application.Generic;
using Kingdom.Run.Town;
using Newtonsoft.Json;
using TPLib;
using TPLib.Debugging;
using TPLib.Debugging.Console;
using TPLib.Log;
using TPLib.UI;
using UnityEngine;

namespace Kingdom.Run.Service
{
    [CreateAssetMenu(fileName = "Services Owner 01", menuName = "Kingdom/Service/New Services Owner")]
    public class ServicesOwner : Owner, ISerializable
    {
        #region Fields

        [SerializeField] private Service[] services;
        /// <summary>
        /// Passed through unchanged by ServiceSourcesLocaKeyOrder; nothing in this class reads it.
        /// </summary>
        [SerializeField] private string[] serviceSourcesLocaKeyOrder;

        #endregion

        #region Properties

        public string[] ServiceIds { get; private set; }
        public Service[] Services { get; private set; }
        public string[] ServiceSourcesLocaKeyOrder => serviceSourcesLocaKeyOrder;

        #endregion

        public void ChangeServiceValue(string serviceId, float amount, string source = "", string subSource = ServiceSubSource.DefaultId, int duration = -1)
        {
            // With the defaults, the change goes to the Default sub-source with no expiry (-1).
            GetServiceById(serviceId).ChangeValue(amount, source, subSource, duration);
        }

        public override void Copy(Owner ownerToCopy)
        {
            base.Copy(ownerToCopy);

            ServicesOwner ownerToCopyTown = ownerToCopy as ServicesOwner;

            // Appending the instance id gives each copy its own asset name.
            name = ownerToCopyTown.name + GetInstanceID();
            // Template arrays are shared by reference; Init builds the separate runtime services
            // from them.
            services = ownerToCopyTown.services;
            serviceSourcesLocaKeyOrder = ownerToCopyTown.serviceSourcesLocaKeyOrder;
        }

        public Service GetServiceById(string serviceId)
        {
            // Requires Init to have run. An unknown id makes IndexOf return -1, and the array
            // access then throws.
            return Services[Array.IndexOf(ServiceIds, serviceId)];
        }

        public override void Init(ISerializedData serializedData = null)
        {
            base.Init(serializedData);

            Services = new Service[services.Length];
            ServiceIds = new string[services.Length];

            for (int i = 0; i < Services.Length; i++)
            {
                // Each runtime service is created from its template's type, filled by Copy and
                // then initialized, and its id is stored at the same index.
                Services[i] = services[i].CreateInstance();
                Services[i].Copy(services[i]);
                Services[i].Init();

                ServiceIds[i] = services[i].Id;
            }
        }

        [DevConsoleCommand("ServiceGet")]
        public static void DBG_TownServiceGet([StringConverter(typeof(StringToServiceIdConverter))] string serviceId)
        {
            TPSingleton<DebugManager>.Instance.LogDevConsole(TPSingleton<TownManager>.Instance.ServicesOwner.GetServiceById(serviceId).CurrentValue);
        }

        [DevConsoleCommand("ServiceSet")]
        public static void DBG_TownServiceSet([StringConverter(typeof(StringToServiceIdConverter))] string serviceId, float serviceValue)
        {
            Service service = TPSingleton<TownManager>.Instance.ServicesOwner.GetServiceById(serviceId);

            // Passes the difference so that the current value lands on the target: going from 30
            // to 50 applies +20.
            service.ChangeValue(serviceValue - service.CurrentValue, "DEBUG");

            TPSingleton<DebugManager>.Instance.LogDevConsole($"{serviceId} => {service.FinalValue} (Boundaries: 0;{service.Boundary})");
        }

        #region Save

        public void Deserialize(ISerializedData serializedData)
        {
            ServicesOwnerSerialized ownerSerialized = serializedData as ServicesOwnerSerialized;

            // Records are read by position, so the save must list services in the same order as
            // the asset, and Init must run first.
            for (int i = 0; i < Services.Length; i++) Services[i].Deserialize(ownerSerialized.ServicesSerialized[i]);
        }

        public ISerializedData Serialize()
        {
            Service.ServiceSerialized[] serializableServices = new Service.ServiceSerialized[Services.Length];
            for (int i = 0; i < Services.Length; i++)
                serializableServices[i] = Services[i].Serialize() as Service.ServiceSerialized;

            return new ServicesOwnerSerialized
            {
                ServicesSerialized = serializableServices
            };
        }

        public class ServicesOwnerSerialized : ISerializedData
        {
            #region Properties

            public Service.ServiceSerialized[] ServicesSerialized { get; set; }

            #endregion
        }

        #endregion

        public class StringToServiceIdConverter : StringToStringCollectionEntryConverter
        {
            #region Properties

            /// <summary>
            /// Builds a new list from the current ServiceIds on every read.
            /// </summary>
            protected override List<string> Entries => new List<string>(TPSingleton<TownManager>.Instance.ServicesOwner.ServiceIds);

            #endregion
        }
    }
}
