/*
 * Shows the road screen and links its world to the town's road. Init runs lazily on the first
 * Display, then hooks SceneLoader's road-loaded and run-started events. Awake displays the view
 * according to whether the road view is active, then raises OnRoadViewInitComplete.
 */
using UnityEngine;
using Kingdom.Application.Generic;
using System;
using Kingdom.Run.Camera;
using TPLib;
using Kingdom.Run.Town;

namespace Kingdom.Run.Road
{
	/// <summary>
	/// A view representing a road with its houses.
	/// </summary>
	public class RoadView : View<RoadView>
	{
		public static event Action OnRoadViewDisplayed = () => { };
		public static event Action OnRoadViewInitComplete = () => { };

		[SerializeField]
		private RoadCamera roadCamera;
		public RoadCamera RoadCamera => roadCamera;

		[SerializeField]
		private RoadWorld roadWorld;
		public RoadWorld RoadWorld => roadWorld;

		private bool isInit;

		public void Init()
		{
			RoadWorld.ChangeRoad(TownManager.Instance.Road);
			RoadWorld.Init();
			SceneLoader.Instance.OnRoadLoaded += Display;
			SceneLoader.Instance.OnRunStarted += Refresh;
			isInit = true;
		}

		protected override void Display(bool show)
		{
			if(!isInit)
			{
				Init();
			}

			// On hide only the base handling runs; Refresh and OnRoadViewDisplayed happen only on
			// show.
			base.Display(show);

			if (!show)
			{
				return;
			}

			Refresh();
			OnRoadViewDisplayed();
		}

		protected override void Refresh()
		{
			RoadWorld.Refresh();
		}

		protected override void Awake()
		{
			base.Awake();
			Display(SceneLoader.Instance.IsRoadViewActive());
			OnRoadViewInitComplete();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			// Handlers are removed only if Init added them.
			if(isInit && SceneLoader.Exist())
			{
				SceneLoader.Instance.OnRoadLoaded -= Display;
				SceneLoader.Instance.OnRunStarted -= Refresh;
			}
			isInit = false;
			
		}
	}
}
