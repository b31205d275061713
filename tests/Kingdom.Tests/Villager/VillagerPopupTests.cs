/*
 * Builds a villager popup from a prefab with a life page and a relations page, opens it on the
 * first living villager, and reads its private fields through World's reflection helpers to check
 * that the identity box name and the portrait follow the shown villager. Pressing the identity
 * box's next button moves to the second living villager, switching to page 1 shows the relations
 * page with that same villager, and closing clears the popup's villager. The setup assigns
 * Prefab's Kinds, Unset and Data before Prefab.Build, stores the popup on the UI linker, and steps
 * one frame before the popup is used.
 */
using System.Collections.Generic;
using System.Linq;
using Kingdom.Run.Town;
using Kingdom.Run.Villager;
using Kingdom.Run.Villager.VillagerPopup;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using VillagerAsset = Kingdom.Run.Villager.Villager;

namespace Kingdom.Tests.Villager
{
    public class VillagerPopupTests : WorldTest
    {
        /// <summary>The adult works, each done in a building asking for charisma and morale.</summary>
        private static Kingdom.Run.Villager.Work.WorkItems Works(params string[] ids) => World.Set(ScriptableObject.CreateInstance<Kingdom.Run.Villager.Work.WorkItems>(), "items",
            ids.Select(id => World.Set(World.Set(ScriptableObject.CreateInstance<Kingdom.Run.Villager.Work.Work>(), "id", id), "building", World.Set(World.Set(ScriptableObject.CreateInstance<Kingdom.Run.Building.Building>(), "id", id),
                "buildingProfile", World.Set(World.Set(new Kingdom.Run.Building.BuildingProfile(), "buildingMainCarac", Folk.Stat("Charisma")), "buildingPrimarySkill", Folk.Stat("Morale"))))).ToArray());

        [Fact]
        public void The_villager_popup_shows_its_villager_on_the_life_and_relations_pages_steps_to_the_next_and_closes()
        {
            TownManager town = Templates.Town();
            VillagersOwner owner = Templates.Owner(Templates.Villager("Baby", new Vector2Int(0, 0)),
                Templates.Villager("Mother", new Vector2Int(30, 30), female: true), Templates.Villager("Father", new Vector2Int(30, 30), female: false));
            // ann and bob are the first two entries of LivingVillagers, so the later check that
            // next moves from ann to bob depends on that list order.
            VillagerAsset ann = owner.LivingVillagers[0], bob = owner.LivingVillagers[1];
            // Three adult works from Works are put into the settings linker before the scene is
            // built.
            World.Set(Kingdom.Application.Generic.SettingsLinker.Instance, "adultWorkItems", Works("Farmer", "Smith", "Priest"));
            Kingdom.Application.Generic.UILinker linker = Prefab.Scene();
            World.Set(town.SocialRelationOwner, "relationSlot", new Kingdom.Run.Villager.SocialRelation.RelationSlot());
            VillagerPopupPageLife life = null;
            VillagerPopupPageRelations relations = null;
            VillagerPopupPagesHandler pages = null;
            Prefab.Kinds = new[] { typeof(Kingdom.Run.Villager.Citizen.Display.CitizenLevelDisplay), typeof(Kingdom.Run.Villager.SocialRelation.SocialRelationHUDFiltersList) };
            Prefab.Unset = new[] { "classIcon", "textBG" };
            Prefab.Data = new object[] { ScriptableObject.CreateInstance<TPLib.DataSpriteDictionary>() };
            // The build callback fills the popup's serialized fields by reflection: life is the
            // default page, the pages list puts relations second so it is index 1, and the pages
            // handler gets two toggle and canvas pairs.
            VillagerPopup popup = Prefab.Build<VillagerPopup>(p =>
            {
                life = Prefab.Part<VillagerPopupPageLife>(p);
                World.Set(p, "defaultPage", life);
                relations = Prefab.Part<VillagerPopupPageRelations>(p);
                World.Set(p, "pages", new List<VillagerPopupPage> { life, relations });
                World.Set(p, "villagerPopupPagesHandler", pages = Prefab.Part<VillagerPopupPagesHandler>(p, handler =>
                    World.Set(handler, "togglePages", new Dictionary<Toggle, Canvas> { { Prefab.Part<Toggle>(handler), Prefab.Part<Canvas>(handler) }, { Prefab.Part<Toggle>(handler), Prefab.Part<Canvas>(handler) } })));
            });
            World.Set(linker, "villagerPopup", popup);
            World.Step();

            // ChangeVillager, Refresh and then Open put ann on screen before anything is asserted.
            popup.ChangeVillager(ann);
            popup.Refresh();
            popup.Open();

            Assert.True(popup.CurrentOpened);
            VillagerPopupIdentityBox identity = World.Get<VillagerPopupIdentityBox>(life, "villagerPopupIdentityBox");
            Assert.Equal(ann.Identity.FullName, World.Get<TMPro.TextMeshProUGUI>(identity, "villagerName").text);
            Assert.Same(ann, World.Get<Kingdom.Run.Villager.Identity.Portrait.VillagerPortraitPanel>(life, "villagerPortraitPanel").PortraitVillager);
            VillagerPopupChangeVillagerButton next = World.Get<VillagerPopupChangeVillagerButton>(identity, "nextButton");
            Assert.True(next.gameObject.activeSelf);
            // The click is simulated by invoking onClick directly.
            next.Button.onClick.Invoke();
            Assert.Same(bob, popup.Villager);
            Assert.Equal(bob.Identity.FullName, World.Get<TMPro.TextMeshProUGUI>(identity, "villagerName").text);
            Assert.Same(bob, World.Get<Kingdom.Run.Villager.Identity.Portrait.VillagerPortraitPanel>(life, "villagerPortraitPanel").PortraitVillager);
            // Page 1 is relations because of the list order set in the build callback; each page's
            // CanvasGroup alpha tells which page shows, 1 for shown and 0 for hidden.
            pages.ChangePage(1);
            Assert.Equal(1, World.Get<CanvasGroup>(relations, "canvasGroup").alpha);
            Assert.Equal(0, World.Get<CanvasGroup>(life, "canvasGroup").alpha);
            Assert.Same(bob, World.Get<Kingdom.Run.Villager.Identity.Portrait.VillagerPortraitPanel>(relations, "villagerPortraitPanel").PortraitVillager);
            // Close must both report the popup as not opened and set Villager back to null.
            popup.Close();
            Assert.False(popup.IsOpened);
            Assert.Null(popup.Villager);
        }
    }
}
