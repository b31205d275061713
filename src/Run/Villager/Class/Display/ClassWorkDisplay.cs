/*
 * Class display whose label joins the class name and the villager's work name, and which also
 * redraws whenever the villager's work changes or the villager dies.
 */
using Kingdom.Application.Localisation;
using TPLib;
using Kingdom.Application;

namespace Kingdom.Run.Villager.Class.Display
{
	public class ClassWorkDisplay : ClassDisplay
	{
		public Villager Villager { get; private set; }

		public override void ChangeClass(Class newClass)
		{
			base.ChangeClass(newClass);

			ChangeVillager(newClass?.ClassesOwner.Villager);
		}

		protected override void OnDestroy()
		{
			ChangeVillager(null);
			base.OnDestroy();
		}

		// On refresh le nom de la classe et du travail du villageois en fonction du textformat manager et de la culture
		//Example: Artisan - Teamster
		protected override void RefreshText()
		{
			if (ClassName == null || Class == null || Villager == null)
				return;

			ClassName.enabled = Villager != null;

			if (Villager != null)
			{
				ClassName.text =
					"<b>" +
				TPLib.Localization.Localizer.Get(Class.NameLocaKey) +
					"</b>" +
				" - " +
					TPSingleton<TextFormattingManager>.Instance.Format(
					Work.Work.GetLocalizedWorkName(Villager.BuildingSlot), Villager
					);
			}
		}

		/// <summary>
		/// Moves the work and death handlers from the old villager to the new one, so only one
		/// villager is watched at a time; passing null only unsubscribes.
		/// </summary>
		private void ChangeVillager(Villager newVillager)
		{
			if (newVillager == Villager)
				return;

			if (Villager != null)
			{
				Villager.OnWorkChanged -= Refresh;
				Villager.OnDied        -= Refresh;
			}

			if (newVillager != null)
			{
				newVillager.OnWorkChanged += Refresh;
				newVillager.OnDied        += Refresh;
			}

			Villager = newVillager;
		}
	}
}
