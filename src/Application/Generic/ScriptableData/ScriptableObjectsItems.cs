/*
 * Holds an editor-set array of identifiable items and builds an id lookup from it when first
 * needed. The Items getter and GetItem both call Init while the dictionary is empty. Init lets
 * subclasses prepare each item through InitItem before the item is indexed. ItemsIds lists the ids
 * in array order, duplicates included, and is filled only while it is still empty.
 */
using System.Collections.Generic;

using Sirenix.OdinInspector;

using TPLib.Log;

using UnityEngine;

namespace Kingdom.Application.Generic.ScriptableData
{
	public abstract class ScriptableObjectsItems< T > : SerializedScriptableObject where T : IIdentifiableScriptableObject
	{
		public class Constants
		{
			public const string LogId 					= "ScriptableObjectsItems";
		}

		[ SerializeField ] private T[ ] items										= null;

		private Dictionary< string, T > itemsDictionary								= new Dictionary< string, T >();

		private List< string > itemsIds												= new List< string >();

		public T[ ] Items
		{
			get 
			{ 
				// An empty dictionary is taken as not yet built.
				if (itemsDictionary.Count == 0 && items.Length > 0)
				{
					Init();
				} 
				return items; 
			}
		}
		public List< string > ItemsIds
		{
			get 
			{ 
				if( itemsIds.Count == 0 )
				{
					for( int i = 0; i < Items.Length; ++i )
					{
						itemsIds.Add( Items[ i ].IdentifierId );
					}
				}
				return itemsIds; 
			}
		}

		public virtual void Init()
		{
			if( itemsDictionary.Keys.Count > 0 )
			{
				itemsDictionary.Clear();
			}

			for( int i = 0; i < items.Length; ++i )
			{
				// InitItem runs for every array entry, duplicates included; only the first item
				// with a given id enters the dictionary, and later ones are logged.
				InitItem( items[ i ] );

				if( !itemsDictionary.ContainsKey( items[ i ].IdentifierId ) )
				{
					itemsDictionary.Add( items[ i ].IdentifierId, items[ i ] );
				}
				else
				{
					LogWarning( name + " has a duplicated item with id: " + items[ i ].IdentifierId + " !" );
				}
			}
		}

		public virtual T GetItem( string identifierId )
		{
			if( string.IsNullOrEmpty( identifierId ) )
			{
				LogWarning( name + " is trying to get an item with an empty identifier !" );
				return default( T );
			}

			if( itemsDictionary.ContainsKey( identifierId ) )
			{
				return itemsDictionary[ identifierId ];
			}
			else
			{
				// An empty dictionary means Init has not run yet, so one rebuild and retry is made
				// before giving up.
				if( itemsDictionary.Count == 0 )
				{
					Init();
					if( itemsDictionary.ContainsKey( identifierId ) )
					{
						return itemsDictionary[ identifierId ];
					}
				}

				LogWarning( name + ", Item not found with id: " + identifierId + " !");
				return default( T );
			}
		}

		protected virtual void InitItem( T item )
		{}

		protected void LogWarning( string logContent)
		{
			CLoggerManager.Log( logContent, LogType.Warning, CLogLevel.One, true, Constants.LogId );
		}
	}
}
