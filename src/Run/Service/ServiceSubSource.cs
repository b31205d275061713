/*
 * One named amount inside a service source, increased by AddAmount and saved as an id and amount
 * pair.
 */
using System;
using Framework.Save;
using Newtonsoft.Json;
using TPLib.Localization;
using UnityEngine;

namespace Kingdom.Run.Service
{
    [Serializable]
    public class ServiceSubSource : ISerializable
    {
        #region Fields

        /// <summary>
        /// Sub-source id used when a caller of ServicesOwner.ChangeServiceValue names none.
        /// </summary>
        public const string DefaultId = "Default";

        [SerializeField] private string sourceId = string.Empty;
        [SerializeField] private float amount;

        #endregion

        /// <summary>
        /// Accepts signed values, so negative changes lower the amount and can take it below zero.
        /// </summary>
        public void AddAmount(float value) { amount += value; }

        public void Init(string id, float value)
        {
            sourceId = id;
            amount = value;
        }

        public float GetAmount() { return amount; }

        public string GetSourceId() { return sourceId; }

        #region Save

        public void Deserialize(ISerializedData serializedData)
        {
            // Data of any other type is ignored, and the fields keep their current values.
            if (serializedData is ServiceSubSourceSerialized serviceSubSourceSerialized)
                Init(serviceSubSourceSerialized.SourceId, serviceSubSourceSerialized.Amount);
        }

        public ISerializedData Serialize()
        {
            return new ServiceSubSourceSerialized
            {
                SourceId = GetSourceId(),
                Amount = GetAmount()
            };
        }

        public class ServiceSubSourceSerialized : ISerializedData
        {
            #region Properties

            public string SourceId { get; set; }

            public float Amount { get; set; }

            #endregion
        }

        #endregion
    }
}
