/*
 * Holds the content objects and constant clients that the generic tooltip parts read from.
 * ImportanceString, EffectsTooltipData, ScaledSprite and IconString carry text or icons.
 * ICanDisplayTrait implementers also carry a flag and RefTrait entries, which tell the trait part
 * where to place trait boxes relative to a line. ConstantCompleteVersatileTooltipClient is an
 * asset that exposes its inspector fields through many client interfaces, returning them as
 * stored. ConstantFoldableObjectSingleWordTooltipClient resolves a localized word from a foldable
 * object's current fold state.
 */
using System;
using System.Collections.Generic;
using Kingdom.Run.Villager.Trait;
using Newtonsoft.Json;
using Sirenix.OdinInspector;
using TPLib;
using TPLib.Localization;
using TPLib.UI;
using TPLib.UI.Tooltips;
using TPLib.UI.Tooltips.ConstantTooltipClients;
using TPLib.UI.Tooltips.TooltipClassInterface;
using UnityEngine;

namespace Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces
{
	/// <summary>
	/// Pairs a trait with placement settings for its box. TransmitTraitBoxTarget copies Direction
	/// and Alignment into the trait part's display data, with defaults of Left and 1.
	/// </summary>
	public class RefTrait
	{
		public Trait Trait { get; set; }
		public Direction Direction { get; set; } = Direction.Left;
		public float Alignment { get; set; } = 1f;
	}

	/// <summary>
	/// Being a list itself, it can be iterated as lines while still exposing the trait flag and
	/// references.
	/// </summary>
	[Serializable]
	public class ImportanceStrings : List<ImportanceString>, ICanDisplayTrait
	{
		public bool ShouldDisplayTrait { get; set; }
		public RefTrait[] Traits { get; set; }
	}
	
	[Serializable]
	public class ImportanceString
	{
		[SerializeField, TextArea]
		private string content;
		/// <summary>
		/// The 0 to 5 range is only enforced by the inspector; the constructor stores any value it
		/// is given.
		/// </summary>
		[SerializeField, Range(0, 5)]
		private int importance;

		public ImportanceString(string content, int importance = 0)
		{
			this.content = content;
			this.importance = importance;
		}

		public string Content => content;
		public int Importance => importance;

		/// <summary>
		/// Only the content is returned, so the importance is dropped when the object is formatted
		/// as text.
		/// </summary>
		public override string ToString()
		{
			return content;
		}
	}
	
	public class StringCanDisplayTrait : ICanDisplayTrait
	{
		public bool ShouldDisplayTrait { get; set; } = false;
		public RefTrait[] Traits { get; set; }
		public string Text { get; set; }
		
		/// <summary>
		/// Lets a plain string be returned where this type is expected, as
		/// GetDescriptionTooltipText does. The result has ShouldDisplayTrait false and Traits null,
		/// and a null string still yields a non-null object whose Text is null.
		/// </summary>
		public static implicit operator StringCanDisplayTrait(string str)
		{
			return new StringCanDisplayTrait()
			{
				Text = str
			};
		}
	}
	
	[Serializable]
	public class EffectsTooltipData : ICanDisplayTrait
	{
		[SerializeField]
		private string text;

		[SerializeField]
		private bool shouldDisplayTrait;
		/// <summary>
		/// EffectsGenericTooltipPart reads ShouldDisplayTrait and these references to bind its line
		/// to the matching trait boxes.
		/// </summary>
		[SerializeField]
		private RefTrait[] traits;
		public EffectsTooltipData(string text)
		{
			Text = text;
		}

		public string Text
		{
			get => text;
			set => text = value;
		}
		
		public bool ShouldDisplayTrait
		{
			get => shouldDisplayTrait;
			set => shouldDisplayTrait = value;
		}
		
		public RefTrait[] Traits
		{
			get => traits;
			set => traits = value;
		}
	}

	[Serializable]
	public class ScaledSprite
	{
		[SerializeField]
		private Sprite sprite;

		/// <summary>
		/// Multiplies the sprite's native size in EmphasisGenericTooltipPart; for example, 0.5 on a
		/// 64x64 sprite gives 32x32.
		/// </summary>
		[SerializeField]
		private float sizeRatio = 1f;
		public ScaledSprite(Sprite sprite, float ratio = 1f)
		{
			this.sprite = sprite;
			this.sizeRatio = ratio;
		}
		
		public Sprite Sprite => sprite;
		public float Ratio => sizeRatio;
	}

	public class IconString
	{
		public Sprite Icon { get; set; }
		public string Text { get; set; }
		
		/// <summary>
		/// Both values may be left null; a null icon makes MinimalisticLineBox hide its icon.
		/// </summary>
		public IconString(string text = null, Sprite icon = null)
		{
			Icon = icon;
			Text = text;
		}
	}
}

namespace Kingdom.Application.Generic.Tooltip.GenericTooltipSystem.TooltipClientInterfaces.Constants
{
	[CreateAssetMenu(fileName = "CompleteVersatileTooltipClient",
		menuName = "TP Lib/Tooltip/Complete Versatile Tooltip Client")]
	public class ConstantCompleteVersatileTooltipClient : TPScriptableConstantTooltipClient,
		ITooltipAllClient, ITooltipTitleClient , ITooltipDescriptionClient, ITooltipValueClient, ITooltipComputationClient, ITooltipEffectsClient, ITooltipEmphasisClient, ITooltipTraitsClient

	{
		[SerializeField, TextArea]
		private string title;
		[SerializeField, TextArea]
		private string description;
		[SerializeField, TextArea]
		private string value;

		[SerializeField]
		private ImportanceString[] computations;
		[SerializeField, TextArea] private EffectsTooltipData[] effects;
		
		[SerializeField]
		private Trait[] traits;
		
		[SerializeField, TextArea]
		private string emphasis;
		[SerializeField]
		private ScaledSprite emphasisSprite;

		public string GetTitleTooltipText()
		{
			return title;
		}

		/// <summary>
		/// Goes through the implicit string conversion, so the description never requests trait
		/// display.
		/// </summary>
		public StringCanDisplayTrait GetDescriptionTooltipText()
		{
			return description;
		}
		
		public string GetTotalValueTooltipText()
		{
			return value;
		}

		public ImportanceString[] GetComputationDetailsTooltipTexts()
		{
			return computations;
		}

		public EffectsTooltipData[] GetEffectsTooltipTexts()
		{
			return effects;
		}

		public string GetEmphasisTooltipText()
		{
			return emphasis;
		}
		
		public ScaledSprite GetEmphasisTooltipIcon()
		{
			return emphasisSprite;
		}

		/// <summary>
		/// Returns the serialized array itself, so callers share it with the asset.
		/// </summary>
		public Trait[] GetTraitsForTooltip()
		{
			return traits;
		}
	}
	
	public class ConstantFoldableObjectSingleWordTooltipClient : ConstantTooltipClient, ITooltipSingleWordClient
	{
		[Serializable]
		public class FoldingLocaKey
		{
			[SerializeField]
			private FoldableObject.FoldState foldState = FoldableObject.FoldState.None;
	
			[SerializeField]
			private string locaKey;

			public FoldableObject.FoldState FoldState => foldState;

			public string LocaKey => locaKey;
		}

		[SerializeField]
		private FoldableObject foldableObject;

		[SerializeField]
		private List<FoldingLocaKey> foldingLocaKeys;
		/// <summary>
		/// Takes the first entry whose fold state equals the object's current state, so duplicate
		/// states after the first are ignored. When nothing matches it returns null, which
		/// SingleWordGenericTooltipPart treats as a reason to hide.
		/// </summary>
		public string GetWord()
		{
			var foldingLocaKey = foldingLocaKeys.Find(x => x.FoldState == foldableObject.CurrentFoldState);
			if (foldingLocaKey != null)
			{
				return Localizer.Get(foldingLocaKey.LocaKey);
			}

			return null;
		}
	}
}
