using UnityEngine;
using UnityEngine.UI;

namespace Kingdom.Run.Villager.Class.Display
{
	public class ClassGroupDisplay : ClassDisplay
	{
		[SerializeField] private ClassDisplay[] classDisplays;
		[SerializeField] private bool           changeBgWhenClassTransition;
		
		[SerializeField] private Image onTransitionImage;
		[SerializeField] private Image staticImage;
		[SerializeField] private RectTransform classBox;
		[SerializeField] private RectTransform staticClassBoxPos;
		[SerializeField] private RectTransform transitionClassBoxPos;

		/// <summary>
		/// Child displays follow the same class as the group.
		/// </summary>
		public override void ChangeClass(Class newClass)
		{
			base.ChangeClass(newClass);

			for (int i = 0; i < classDisplays.Length; i++)
				classDisplays[i].ChangeClass(newClass);
		}

		// On refresh tout les composants contenu dans ce group de display
		public override void Refresh()
		{
			base.Refresh();

			for (int i = 0; i < classDisplays.Length; i++)
				classDisplays[i].Refresh();
			
			// Swaps the background and moves the class box while a transition is pending; skipped
			// when there is no class.
			if (changeBgWhenClassTransition && Class != null)
			{
				bool willBeNewClass = Class.ClassesOwner.ClassTransitionTime > 0 &&
				                      Class.ClassesOwner.Villager.BuildingSlot != null && Class.ClassesOwner.Villager.BuildingSlot.LinkedWork
					                      .HasTransitionTime;
				
				onTransitionImage.gameObject.SetActive(willBeNewClass);
				staticImage.gameObject.SetActive(!willBeNewClass);
				classBox.anchoredPosition = willBeNewClass? transitionClassBoxPos.anchoredPosition:staticClassBoxPos.anchoredPosition;
				
			}
		}
	}
}
