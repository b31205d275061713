/*
 * Composite display that passes its linking and refresh calls down to child StatDisplays. It can
 * sort the children's transforms by value and can hide itself when its own stat sits at the
 * minimum.
 */
namespace Kingdom.Run.Stat.Display
{
    using TPLib;
    using System.Linq;
    using UnityEngine;

    public class StatGroupDisplay : StatDisplay
    {
        [SerializeField]
        private bool hideIfStatValueMinimum = false;
        [SerializeField]
        private bool orderByDescending = false;
        [SerializeField]
        private StatDisplay[] statDisplays;

        public override void ChangeLinkedStat( StatsOwner newStatOwner )
        {
            if( RefStat != null)
            {
                // The base is called only when there is a RefStat, since the base logs an error
                // without one.
                base.ChangeLinkedStat( newStatOwner );
            }
            //else the stat reference are directly assigned in the StatsDisplays
            foreach ( var statDisplay in this.statDisplays )
            {
                //assigned reference if not already given
                if (statDisplay.RefStat == null) 
                    statDisplay.RefStat = this.RefStat;

                // Each child then resolves its own stat from the same owner by its RefStat id.
                statDisplay.ChangeLinkedStat( newStatOwner );
            }
        }

        public override void ChangeLinkedStat( Stat newStat )
        {
            base.ChangeLinkedStat( newStat );
            foreach ( var statDisplay in this.statDisplays )
            {
                statDisplay.ChangeLinkedStat( newStat );
            }
        }

        public override void Refresh()
        {
            base.Refresh();
            foreach ( var statDisplay in this.statDisplays )
            {
                statDisplay.Refresh();
            }
            if ( this.orderByDescending )
            {
                this.OrderByDescendingStatDisplays();
            }
        }

        private void OrderByDescendingStatDisplays()
        {
            // Every child must have a linked stat here, because each one's final value is read;
            // children valued 3, 7 and 5 end up at sibling indices 2, 0 and 1.
            var listSorted = this.statDisplays.OrderByDescending( display => display.LinkedStat.GetFinalValue() ).ToList();

            for (int index = 0; index < listSorted.Count; index++)
            {
                listSorted[index].transform.SetSiblingIndex( index );
            }
        }

        protected override void RefreshValue( float newValue )
        {
            if ( this.hideIfStatValueMinimum )
            {
                // A value equal to the lower boundary x counts as the minimum, so the object is
                // deactivated; without the flag nothing happens.
                bool aboveMinimum = newValue > this.LinkedStat.Boundaries.x;
                this.gameObject.SetActive( aboveMinimum );
                return;
            }
        }

    }
}
