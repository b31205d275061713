/*
 * Base for reusable DOTween sequences: Init creates a paused sequence that subclasses fill after
 * calling it, and the play, pause and finish methods drive it, raising OnComplete at the end.
 */
using DG.Tweening;
using System;
using UnityEngine;

namespace Kingdom.Application.Generic.Sequence
{
	[Serializable]
	public abstract class GenericSequence
	{
		public DG.Tweening.Sequence Sequence { get; set; }
		public event Action OnComplete = delegate { };

		public virtual void Init()
		{
			Sequence = DOTween.Sequence();
			// Kept alive after completing so PlaySequence can restart it repeatedly.
			Sequence.SetAutoKill(false);
			Sequence.Pause();
			Sequence.OnComplete(CompleteSequence);
		}

		public virtual void PlaySequence()
		{
			// The null-conditional calls make these methods do nothing before Init has run.
			Sequence?.Restart();
		}

		public virtual void PauseSequence()
		{
			Sequence?.Pause();
		}

		public virtual void FinishSequence()
		{
			Sequence?.Complete();
		}

		protected virtual void CompleteSequence()
		{
			OnComplete?.Invoke();
		}
	}
}
