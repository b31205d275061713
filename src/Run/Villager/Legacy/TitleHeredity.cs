/*
 * Tracks who can inherit a villager's heritable titles. Each villager keeps a list of heirs,
 * sorted highest inheritance score first, and a list of predecessors, the villagers that list it
 * as an heir; AddToHeirsList keeps both sides in step. BecomeInheritor links this villager both
 * ways to its parents and to the parents' children. Heir choice combines GetInheritanceScore,
 * which ranks children over siblings over half-siblings with age added on top, with each title's
 * own rules through HasPotentialHeir and GetFirstHeir.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Kingdom.Run.Villager.HeritableTitle;
using Kingdom.Run.Villager.Identity.Portrait;
using TPLib;
using Kingdom.Run.Town;

namespace Kingdom.Run.Villager.Legacy
{
    public class TitleHeredity
    {
        /// <summary>
        /// Starts with an empty handler so it can be raised without a null check.
        /// </summary>
        public event Action<Villager> OnHeirAdded = (Villager villager) => { };

        public HeritableTitlesOwner HeritableTitlesOwner { get; protected set; }
        public List<Villager> Heirs { get; private set; } = new List<Villager>();
        public List<Villager> Predecessors { get; private set; } = new List<Villager>();
        public Legacy Legacy { get; private set; }

        public HeritableTitle.HeritableTitle TitleToInheritAsDesignatedHeir { get; protected set; }
        private InheritanceComparer heirsComparer;
        /// <summary>
        /// Built on first use and then reused; it ranks heirs against this villager's Self.
        /// </summary>
        private InheritanceComparer HeirsComparer
        {
            get
            {
                if (heirsComparer == null)
                {
                    heirsComparer = new InheritanceComparer(Legacy.Self);
                }
                return heirsComparer;
            }
        }

        public TitleHeredity(Legacy legacy)
        {
            Legacy = legacy;
            HeritableTitlesOwner = new HeritableTitlesOwner();
            // Init receives the owning villager, so Legacy.Self must already be set when this
            // constructor runs.
            HeritableTitlesOwner.Init(Legacy.Self);
        }

        public void AddToHeirsList(Villager heir)
        {
            // Repeats are ignored, so OnHeirAdded fires once per heir.
            if (Heirs.Contains(heir))
            {
                return;
            }

            // The heir records this villager as a predecessor, which CanBeDesignatedHeir later
            // walks.
            if (!heir.Legacy.TitleHeredity.Predecessors.Contains(Legacy.Self))
            {
                heir.Legacy.TitleHeredity.Predecessors.Add(Legacy.Self);
            }

            Heirs.Add(heir);
            // Re-sorted on every addition so Heirs stays highest score first.
            Heirs.Sort(HeirsComparer);
            OnHeirAdded(heir);
        }

        public void BecomeInheritor(Villager mother, Villager father)
        {
            mother?.Legacy.TitleHeredity.AddToHeirsList(Legacy.Self);
            father?.Legacy.TitleHeredity.AddToHeirsList(Legacy.Self);

            List<Villager> children = new List<Villager>();
            if (mother != null)
            {
                children.AddRange(mother.Legacy.Relative.Children);
            }
            if (father != null)
            {
                children.AddRange(father.Legacy.Relative.Children);
            }
            // Each child of either parent gets this villager as an heir and becomes one of this
            // villager's heirs; a child listed by both parents appears twice, and AddToHeirsList
            // ignores the repeat.
            for (int i = 0; i < children.Count; i++)
            {
                children[i].Legacy.TitleHeredity.AddToHeirsList(Legacy.Self);
                AddToHeirsList(children[i]);
            }
        }

        /// <summary>
        /// True when any predecessor holds a current title whose own rule accepts this villager.
        /// </summary>
        public bool CanBeDesignatedHeir()
        {
            if (Predecessors.Count > 0)
            {
                for (int i = 0; i < Predecessors.Count; i++)
                {
                    if (Predecessors[i].Legacy.TitleHeredity.HeritableTitlesOwner.HasTitles())
                    {
                        for (int j = 0; j < Predecessors[i].Legacy.TitleHeredity.HeritableTitlesOwner.CurrentTitles.Count; j++)
                        {
                            if (Predecessors[i].Legacy.TitleHeredity.HeritableTitlesOwner.CurrentTitles[j].CanBeDesignatedHeir(Legacy.Self))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Only the first predecessor holding the title, or a title of the same type when
        /// isTitleInstanciated is false, is consulted; later predecessors are not looked at.
        /// </summary>
        public bool CanBeDesignatedHeir(HeritableTitle.HeritableTitle title, bool isTitleInstanciated = true)
        {
            for (int i = 0; i < Predecessors.Count; i++)
            {
                if (isTitleInstanciated)
                {
                    if (Predecessors[i].Legacy.TitleHeredity.HeritableTitlesOwner.HasTitle(title))
                    {
                        return title.CanBeDesignatedHeir(Legacy.Self);
                    }
                }
                else
                {
                    HeritableTitle.HeritableTitle foundTitle = Predecessors[i].Legacy.TitleHeredity.HeritableTitlesOwner.GetTitleFromType(title);
                    if (foundTitle != null)
                    {
                        return foundTitle.CanBeDesignatedHeir(Legacy.Self);
                    }
                }
            }

            return false;
        }

        public void ChangeTitleToInheritAsDesignatedHeir(HeritableTitle.HeritableTitle newTitle)
        {
            TitleToInheritAsDesignatedHeir = newTitle;

            // Exiled villagers keep their clothes; otherwise the wardrobe of every age step
            // switches for the new title.
            if (!Legacy.Self.IsExiled)
            {
                foreach (var pair in Legacy.Self.Identity.PhysicalIdentity.PortraitIdentity.AgeSteps)
                {
                    pair.Value.ClothesWardrobe.ChangeHeirClothes(newTitle);
                }
            }
        }

        public Villager GetFirstHeir(HeritableTitle.HeritableTitle title)
        {
            if (title == null || !HeritableTitlesOwner.HasTitle(title))
            {
                return null;
            }

            // Sorted again here because scores include age, which changes after insertion.
            Heirs.Sort(HeirsComparer);
            return Heirs.Find((Villager heir) => HasPotentialHeir(title, heir));
        }

        public int GetInheritanceScore(Villager titledVillager)
        {
            // -1 means not eligible. With default settings a child aged 5 scores 10000 + 5 =
            // 10005, and an adult full sibling aged 30 scores 1000 + 30 = 1030.
            int score = -1;
            if (!Legacy.Self.IsExiled)
            {
                // start by checking if we are a child of the titled villager.
                if (Legacy.Relative.ParentOwner == titledVillager || Legacy.Relative.ParentPartner == titledVillager)
                {
                    score = TPSingleton<TownManager>.Instance.VillagerOwner.TitleHereditySettings.ChildHeredityScore;
                }
                else if (Legacy.Self.Identity.PhysicalIdentity.PhysicalAging.IsAnAdult)
                {
                    if (Legacy.Relative.IsSibling(titledVillager))
                    {
                        score = TPSingleton<TownManager>.Instance.VillagerOwner.TitleHereditySettings.SiblingHeredityScore;
                    }
                    else if (titledVillager.Legacy.TitleHeredity.HeritableTitlesOwner.HasTitles())
                    {
                        Villager sharedParent = Legacy.Relative.GetSharedParent(titledVillager);
                        if (sharedParent != null)
                        {
                            bool hasSharedTitle = false;
                            for (int i = 0; i < titledVillager.Legacy.TitleHeredity.HeritableTitlesOwner.CurrentTitles.Count; i++)
                            {
                                // The flag is set if any current title of the titled villager
                                // appears in the shared parent's title history.
                                if (sharedParent.Legacy.TitleHeredity.HeritableTitlesOwner.HasTitleInHistory(titledVillager.Legacy.TitleHeredity.HeritableTitlesOwner.CurrentTitles[i]))
                                {
                                    hasSharedTitle = true;
                                }
                            }

                            if (hasSharedTitle)
                            {
                                score = TPSingleton<TownManager>.Instance.VillagerOwner.TitleHereditySettings.HalfSiblingHeredityScore;
                            }
                        }
                    }
                }
            }

            // add to the score the villager age, avoid same heir as score.
            if (score != -1)
            {
                score += Legacy.Self.Identity.PhysicalIdentity.PhysicalAging.Age;
            }
            return score;
        }

        public bool HasPotentialHeir(HeritableTitle.HeritableTitle title, Villager heir)
        {
            if (heir == null || title == null || !HeritableTitlesOwner.HasTitle(title) || !Heirs.Contains(heir))
            {
                return false;
            }

            // Besides being in Heirs with a score other than -1, the heir must pass the title's
            // own CanInheritItemIfEmpty check.
            return heir != null && heir.Legacy.TitleHeredity.GetInheritanceScore(Legacy.Self) != -1 && title.CanInheritItemIfEmpty(heir);
        }

        public bool IsDesignatedHeir(HeritableTitle.HeritableTitle title)
        {
            return TitleToInheritAsDesignatedHeir != null && TitleToInheritAsDesignatedHeir == title;
        }

        /// <summary>
        /// Puts higher scores first by comparing B against A; with no titled villager every pair
        /// compares equal.
        /// </summary>
        public class InheritanceComparer : Comparer<Villager>
        {
            private Villager titledVillager;
            public InheritanceComparer(Villager titledVillager)
            {
                this.titledVillager = titledVillager;
            }
            public override int Compare(Villager heirA, Villager heirB)
            {
                if (titledVillager == null)
                {
                    return 0;
                }

                return heirB.Legacy.TitleHeredity.GetInheritanceScore(titledVillager).CompareTo(heirA.Legacy.TitleHeredity.GetInheritanceScore(titledVillager));
            }
        }
    }
}
