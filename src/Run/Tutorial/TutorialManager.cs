/*
 * Scene manager that owns the run's tutorial state. Init builds a working TutorialSequencesOwner
 * once, copied from the referenced asset, and hands it the save data. Serialize and Deserialize
 * wrap and unwrap that owner's data, so Init must have run before either.
 */
using Framework;
using Framework.Save;
using Kingdom.Application.Tutorial;
using UnityEngine;

namespace Kingdom.Run.Tutorial
{
    public class TutorialManager : Manager<TutorialManager>, ISerializable
    {
        [SerializeField] private TutorialSequencesOwner refTutorialSequencesOwner;
        [SerializeField] private TutorialSettings refTutorialSettings;

        [SerializeField] private TutorialEntryAnchorItems anchorItems;

        /// <summary>
        /// False when no manager exists or its owner has not been created yet, so callers can query
        /// it at any time.
        /// </summary>
        public static bool IsLockingPlayerActions => Exist() && Instance.TutorialSequencesOwner != null && Instance.TutorialSequencesOwner.IsLockingPlayerActions;
        public TutorialSequencesOwner TutorialSequencesOwner { get; private set; }
        public TutorialSettings TutorialSettings => refTutorialSettings;

        /// <summary>
        /// Calls on anything but the singleton instance return at once. Later calls reuse the
        /// existing owner and only re-run its Init, passing null when there is no save.
        /// </summary>
        public void Init(TutorialManagerSerialized tutorialManagerSave = null)
        {
            if (Instance != this) return;

            anchorItems.Init();
            
            if (TutorialSequencesOwner == null)
            {
                // Works on a new instance filled by Copy rather than on the referenced asset
                // itself.
                TutorialSequencesOwner = ScriptableObject.CreateInstance<TutorialSequencesOwner>();
                TutorialSequencesOwner.Copy(refTutorialSequencesOwner);
            }

            TutorialSequencesOwner.Init(tutorialManagerSave?.TutorialSequencesOwnerSerialized);
        }

        public void Deserialize(ISerializedData serializedData)
        {
            // Expects a TutorialManagerSerialized, and an owner already created by Init.
            TutorialManagerSerialized castedSave = serializedData as TutorialManagerSerialized;

            TutorialSequencesOwner.Deserialize(castedSave.TutorialSequencesOwnerSerialized);
        }

        public ISerializedData Serialize()
        {
            return new TutorialManagerSerialized
            {
                TutorialSequencesOwnerSerialized = TutorialSequencesOwner.Serialize() as TutorialSequencesOwner.TutorialSequencesOwnerSerialized
            };
        }

        public class TutorialManagerSerialized : ISerializedData
        {
            public TutorialSequencesOwner.TutorialSequencesOwnerSerialized TutorialSequencesOwnerSerialized { get; set; }
        }
    }
}
