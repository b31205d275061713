/*
 * Entry point for formatting. Format wraps the given actors in entries tagged with ActorIds
 * numbered by argument position and passes them to the TextFormatter set in the inspector. Both
 * the entry list and the entries come from pools kept in this manager. A pool is searched for an
 * item whose CurrentlyUsed is false, and a new item is created when none is free. Releasing the
 * list after formatting clears each entry's flag and empties the list, so every object can serve
 * the next call.
 */
using System.Collections.Generic;
using Framework;
using Kingdom.Application.Generic.Pool;
using Kingdom.Application.Localisation.TextFormatting;
using Kingdom.Run.TownEvent;
using TPLib;
using UnityEngine;

namespace Kingdom.Application.Localisation
{
    public class TextFormattingManager : Manager<TextFormattingManager>
    {
        /// <summary>
        /// A pooled list wrapper: Use marks it taken, and Release frees its entries and then the
        /// list itself.
        /// </summary>
        public class PooledListOfActors : IPooledData
        {
            //members
            private int actorsIndex = 0;

            //properties
            public bool CurrentlyUsed { get; protected set; }
            public List<TextFormatterTextActorAndData> ActorsData { get; private set; } = new List<TextFormatterTextActorAndData>();

            //methods
            public void ReleaseContent()
            {
                actorsIndex = 0;
                // Entries are flagged free before Clear drops the references; the entries
                // themselves remain in the manager's pooledActorsData.
                while (actorsIndex < ActorsData.Count)
                {
                    ActorsData[actorsIndex].CurrentlyUsed = false;
                    actorsIndex++;
                }

                ActorsData.Clear();
            }

            public void Release()
            {
                ReleaseContent();

                CurrentlyUsed = false;
            }

            public void Use()
            {
                CurrentlyUsed = true;
            }
        }

        #region VARIABLES

        #region Inspector

        [SerializeField] private TextFormatter textFormatter;

        #endregion Inspector

        #region Fields

        private List<PooledListOfActors> pooledListOfActorsData = new List<PooledListOfActors>();
        private List<TextFormatterTextActorAndData> pooledActorsData = new List<TextFormatterTextActorAndData>();

        #endregion Fields

        #region Properties

        public TextFormatter TextFormatter { get => textFormatter; }

        #endregion Properties

        #endregion VARIABLES

        #region METHODS

        public string Format(string textToFormat, params ITextActor[] actors)
        {
            // With no actors, the text is returned unformatted, tags included.
            if (actors == null || actors.Length == 0)
            {
                return textToFormat;
            }

            PooledListOfActors listOfActors = GetPooledListOfActorAndData();

            for (int i = 0; i < actors.Length; i++)
            {
                // The argument index becomes the ActorId, so the second actor gets (ActorId)1,
                // which TextFormatter matches against its configured actors.
                listOfActors.ActorsData.Add(GetPooledActorAndData((ActorId)i, actors[i]));
            }

            // If formatting re-enters Format, as WorkKeyWord does, the list and entries here are
            // still flagged used, so the nested call takes other pool items.
            string result = TextFormatter.Format(textToFormat, listOfActors.ActorsData);

            // Without this release, the list and its entries would stay marked used and the pools
            // would grow with each call.
            listOfActors.Release();

            return result;
        }

        #region POOL
        public PooledListOfActors GetPooledListOfActorAndData()
        {
            // Linear search; the first free list is reused.
            PooledListOfActors pooledActors = pooledListOfActorsData.Find((PooledListOfActors aList) =>
            {
                return !aList.CurrentlyUsed;
            });

            if (pooledActors != null)
            {
                pooledActors.Use();
            }
            else
            {
                pooledActors = new PooledListOfActors();
                pooledListOfActorsData.Add(pooledActors);

                pooledActors.Use();
            }

            return pooledActors;
        }

        public TextFormatterTextActorAndData GetPooledActorAndData(ActorId actorId, ITextActor textActor)
        {
            TextFormatterTextActorAndData pooledActor = pooledActorsData.Find((TextFormatterTextActorAndData actorData) =>
            {
                return !actorData.CurrentlyUsed;
            });

            if (pooledActor != null)
            {
                // A reused entry is overwritten in place, so any reference kept from an earlier
                // call now sees the new actor and id.
                pooledActor.ActorId = actorId;
                pooledActor.Data = textActor;
                pooledActor.CurrentlyUsed = true;
            }
            else
            {
                pooledActor = new TextFormatterTextActorAndData(actorId, textActor);
                pooledActor.CurrentlyUsed = true;
                pooledActorsData.Add(pooledActor);
            }

            return pooledActor;
        }


        #endregion POOL

        #endregion METHODS
    }
}
