using Kingdom.Application.Localisation;
using TMPro;
using TPLib;
using TPLib.UI.Tooltips;
using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Villager.Class.Display
{
	public class ClassDisplay : DynamicLocalizedMonoBehaviour
	{
		[SerializeField] private Image                       classIcon;
		[SerializeField] private DataSpriteDictionary        classIconSprites;
		[SerializeField] private TextMeshProUGUI             className;
		[SerializeField] private TPGenericTooltipDisplayer genericTooltipDisplayer;

		public Class Class { get; protected set; }

		protected DataSpriteDictionary ClassIconSprites => classIconSprites;
		protected TextMeshProUGUI      ClassName        => className;

		/// <summary>
		/// Moves the owner event subscriptions from the old class to the new class so that handlers
		/// do not pile up.
		/// </summary>
		public virtual void ChangeClass(Class newClass)
		{
			if (newClass == Class)
				return;

			if (Class != null && Class.ClassesOwner != null)
			{
				Class.ClassesOwner.OnClassTransitionTimeChanged -= Refresh;
				Class.ClassesOwner.OnCurrentClassChanged        -= RefreshOnClassChanged;
			}

			Class = newClass;

			if (Class != null && Class.ClassesOwner != null)
			{
				genericTooltipDisplayer?.SetTooltipClient(Class.ClassesOwner, true);
				// Transition refreshes are subscribed so that later transitions update the display.
				Class.ClassesOwner.OnClassTransitionTimeChanged += Refresh;
				Class.ClassesOwner.OnCurrentClassChanged        += RefreshOnClassChanged;
			}
		}

		// On refresh tout les composants a l'interieur du display (icone image)
		public virtual void Refresh()
		{
			// With no class, the whole display is hidden.
			gameObject.SetActive(Class != null);

			if (Class == null)
				return;

			if (classIcon != null)
				classIcon.sprite = classIconSprites.GetSpriteById(Class.Id);

			RefreshText();
		}

		// On refresh le display en fonction du current class du class owner
		protected virtual void RefreshOnClassChanged()
		{
			ChangeClass(Class.ClassesOwner.CurrentClass);
			Refresh();
		}

		protected override void OnDestroy()
		{
			if (Class != null && Class.ClassesOwner != null)
			{
				Class.ClassesOwner.OnClassTransitionTimeChanged -= Refresh;
				Class.ClassesOwner.OnCurrentClassChanged        -= RefreshOnClassChanged;
			}
			base.OnDestroy();
		}

		// On refresh le nom de la classe en fonction de la culture
		protected override void RefreshText()
		{
			if (className != null)
			{
				className.text =
					Class != null
						? TPLib.Localization.Localizer.Get(Class.NameLocaKey)
						: string.Empty;
			}
		}
	}
}
