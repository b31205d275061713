/*
 * Shows and hides TutorialBox instances in response to the static TutorialEntry state-change
 * event, keeping active and pooled boxes in lists keyed by box-type id. Start subscribes and
 * builds the prefab lookup. When an entry is triggered or resumed, a box is taken from that type's
 * pool or instantiated, moved to the active list, bound to the entry and shown. For any other
 * state, the active box bound to that entry's id is returned to the pool and hidden.
 * OnTutorialBoxDisplayChanged is raised after each change, but not when no box was found.
 */
namespace Kingdom.Run.Tutorial.Display {
	using Kingdom.Run.Notification;
	using Sirenix.OdinInspector;
	using Sirenix.Serialization;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;
	using UnityEngine.Serialization;

	public class TutorialBoxDisplayer : SerializedMonoBehaviour {
		public event System.Action OnTutorialBoxDisplayChanged = () => { };

		[FormerlySerializedAs ("refNotifications")][SerializeField] private List<TutorialBoxAndTypes> refTutorialBoxes;
		[SerializeField] private RectTransform tutorialBoxesParent = default;

		/// <summary>
		/// Prefab for each box-type id, filled from refTutorialBoxes in Init.
		/// </summary>
		private Dictionary<string, TutorialBox> dicoTutorialBoxAndType = new Dictionary<string, TutorialBox>();
		/// <summary>
		/// Instantiated boxes not currently showing an entry, listed per box-type id.
		/// </summary>
		private Dictionary<string, List<TutorialBox>> pooledTutorialBoxes = new Dictionary<string, List<TutorialBox>>();

		public Dictionary<string, List<TutorialBox>> ActiveTutorialBoxes { get; protected set; } = new Dictionary<string, List<TutorialBox>>();

		protected void CheckChangeEntryDisplay(TutorialEntry tutorialEntry, SequenceState state) {
			// Triggered or Resumed shows the entry; every other state hides it.
			bool bShouldShow = state == SequenceState.Resumed || state == SequenceState.Triggered;
			TutorialBox tutorialBox = null;
			if (bShouldShow) {
				tutorialBox = GetAvailableTutorialBox(tutorialEntry);
			}
			else {
				tutorialBox = GetActiveTutorialBox(tutorialEntry);
			}

			if (tutorialBox == null) {
				return;
			}

			if (bShouldShow) {
				tutorialBox.SetEntry(tutorialEntry);
				AddTutorialBoxToDico(ActiveTutorialBoxes, tutorialBox, tutorialEntry.TutorialBoxType.Id);
				RemoveTutorialBoxFromDico(pooledTutorialBoxes, tutorialBox, tutorialEntry.TutorialBoxType.Id);
				tutorialBox.Show();
			}
			else {
				if (tutorialBox.LinkedEntry != null && tutorialBox.LinkedEntry.Id == tutorialEntry.Id) {
					// The pool add and the active removal both use the entry's type id, so the box
					// returns to the list it came from.
					AddTutorialBoxToDico(pooledTutorialBoxes, tutorialBox, tutorialBox.LinkedEntry.TutorialBoxType.Id);
					RemoveTutorialBoxFromDico(ActiveTutorialBoxes, tutorialBox, tutorialBox.LinkedEntry.TutorialBoxType.Id);
					tutorialBox.Hide();
				}
			}

			OnTutorialBoxDisplayChanged();
		}

		protected TutorialBox GetActiveTutorialBox(TutorialEntry tutorialEntry) {
			if (ActiveTutorialBoxes.ContainsKey(tutorialEntry.TutorialBoxType.Id)) {
				return ActiveTutorialBoxes[tutorialEntry.TutorialBoxType.Id].Find(aTutorialBox => aTutorialBox.LinkedEntry != null && aTutorialBox.LinkedEntry.Id == tutorialEntry.Id);
			}
			return null;
		}

		protected TutorialBox GetAvailableTutorialBox(TutorialEntry tutorialEntry) {
			if (tutorialEntry == null || tutorialEntry.TutorialBoxType == null) {
				return null;
			}

			if (pooledTutorialBoxes.ContainsKey(tutorialEntry.TutorialBoxType.Id) && pooledTutorialBoxes[tutorialEntry.TutorialBoxType.Id].Count > 0) {
				// Pooled boxes normally have no entry because Hide clears it; if none qualifies,
				// null is returned and nothing is shown.
				var tutoBox = pooledTutorialBoxes[tutorialEntry.TutorialBoxType.Id].Find(aTutorialBox => aTutorialBox.LinkedEntry == null);
				return tutoBox;
			}
			else if (dicoTutorialBoxAndType.ContainsKey(tutorialEntry.TutorialBoxType.Id)) {
				// A new instance goes straight into the pool, so the caller's move from pool to
				// active list finds it there.
				var tutoBox = Instantiate(dicoTutorialBoxAndType[tutorialEntry.TutorialBoxType.Id], tutorialBoxesParent);
				if (tutoBox != null) {
					AddTutorialBoxToDico(pooledTutorialBoxes, tutoBox, tutorialEntry.TutorialBoxType.Id);
					return tutoBox;
				}
			}
			return null;
		}

		protected void Init() {
			if (refTutorialBoxes != null && refTutorialBoxes.Count > 0) {
				TutorialBoxAndTypes tutoBox;
				for (int i = 0; i < refTutorialBoxes.Count; i++) {
					tutoBox = refTutorialBoxes[i];
					// When two list items share a type id, the first one is kept.
					if (!dicoTutorialBoxAndType.ContainsKey(tutoBox.TutorialBoxType.Id)) {
						dicoTutorialBoxAndType[tutoBox.TutorialBoxType.Id] = tutoBox.TutorialBox;
					}
				}
			}
		}

		private void AddTutorialBoxToDico(Dictionary<string, List<TutorialBox>> tutoDictionary, TutorialBox tutoBox, string tutoBoxType) {
			if (tutoDictionary.ContainsKey(tutoBoxType)) {
				tutoDictionary[tutoBoxType].Add(tutoBox);
			}
			else {
				tutoDictionary.Add(tutoBoxType, new List<TutorialBox>() { tutoBox });
			}
		}

		private void RemoveTutorialBoxFromDico(Dictionary<string, List<TutorialBox>> tutoDictionary, TutorialBox tutoBox, string tutoBoxType) {
			// Removing a box that is absent, or whose type has no list, does nothing.
			if (tutoDictionary.ContainsKey(tutoBoxType) && tutoDictionary[tutoBoxType].Contains(tutoBox)) {
				tutoDictionary[tutoBoxType].Remove(tutoBox);
			}
		}

		private void OnDestroy() {
			TutorialEntry.OnEntryStateChanged -= CheckChangeEntryDisplay;
		}

		private void Start() {
			TutorialEntry.OnEntryStateChanged += CheckChangeEntryDisplay;
			Init();
		}
	}

	/// <summary>
	/// Inspector pairing of a box type with the prefab to instantiate for it.
	/// </summary>
	[System.Serializable]
	public class TutorialBoxAndTypes {
		[SerializeField] private TutorialBoxType tutorialBoxType;
		[SerializeField] private TutorialBox tutorialBox;

		public TutorialBox TutorialBox => tutorialBox;
		public TutorialBoxType TutorialBoxType => tutorialBoxType;
	}
} // namespace Kingdom.Run.Tutorial.Display
