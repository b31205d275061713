/*
 * Holds the string keys for the game's localised text as compile-time constants, grouped into
 * nested static classes by screen or game concept such as tooltips, popups, villagers, buildings
 * and time. Nothing here runs and no state is kept. Callers read a key through its full path, such
 * as LocalisationKey.Affinity.CoupleAffinityTooltipTitle, and the compiler copies the string into
 * the calling code. Besides complete keys, some values are stems that end in an underscore, some
 * are suffixes that start with one, and one is a composite format string with a {0} item.
 */
using Framework;
using TPLib;
using UnityEngine;

namespace Kingdom.Application.Localisation
{
	/// <summary>
	/// Being static, the class and its nested classes have no instances, and every member is read
	/// through the type name. A const value is copied into each caller at compile time, so a change
	/// to a value reaches other assemblies only once they are recompiled. Only the value reaches
	/// callers, so renaming a member is a compile-time change while changing a value changes the
	/// text being asked for.
	/// </summary>
	public static class LocalisationKey
	{
		/// <summary>
		/// Tooltip keys for couple affinity. The four Computation keys share the stem
		/// CoupleAffinity_Tooltip_Computation_ and differ only in their last word: Base, Topic,
		/// Natural and Trait.
		/// </summary>
		public static class Affinity
		{
			public const string CoupleAffinityTooltipTitle                   = "CoupleAffinity_Tooltip_Title";
			public const string CoupleAffinityTooltipDescription             = "CoupleAffinity_Tooltip_Description";
			public const string CoupleAffinityTooltipPositiveEffect          = "CoupleAffinity_Tooltip_PositiveEffect";
			public const string CoupleAffinityTooltipNegativeEffect          = "CoupleAffinity_Tooltip_NegativeEffect";
			public const string CoupleAffinityTooltipComputationBase         = "CoupleAffinity_Tooltip_Computation_Base";
			public const string CoupleAffinityTooltipComputationTopic        = "CoupleAffinity_Tooltip_Computation_Topic";
			public const string CoupleAffinityTooltipComputationNatural      = "CoupleAffinity_Tooltip_Computation_Natural";
			public const string CoupleAffinityTooltipComputationTrait        = "CoupleAffinity_Tooltip_Computation_Trait";
			}

		/// <summary>
		/// Two stems are mixed here: Ambiance_Tooltip_ for the general tooltip and
		/// Ambiance_WorkerSlotTooltip_ for the worker slot tooltip. Member names mirror the values
		/// with the underscores removed.
		/// </summary>
		public static class Ambiance
		{
			public const string AmbianceTooltipTitle                         = "Ambiance_Tooltip_Title";
			public const string AmbianceTooltipDescription                   = "Ambiance_Tooltip_Description";
			public const string AmbianceTooltipDescriptionServices           = "Ambiance_Tooltip_Description_Services";
			public const string AmbianceTooltipIndicesSympathies             = "Ambiance_Tooltip_IndicesSympathies";
			public const string AmbianceTooltipBonusProdLabel                = "Ambiance_Tooltip_BonusProdLabel";
			public const string AmbianceWorkerSlotTooltipTitle               = "Ambiance_WorkerSlotTooltip_Title";
			public const string AmbianceWorkerSlotTooltipRelationsTitle      = "Ambiance_WorkerSlotTooltip_RelationsTitle";
		}

		public static class Attic
		{
			/// <summary>
			/// The only value in the class holding a composite format item.
			/// string.Format(AtticProductionLabel, 2) yields "Attic_ProductionLabel_2". Used
			/// without formatting, the literal braces stay part of the string.
			/// </summary>
			public const string AtticProductionLabel                         = "Attic_ProductionLabel_{0}";
			public const string AtticTitle                                   = "Attic_Title";
			public const string AtticDescription                             = "Attic_Description";
			public const string AtticEmphase                                 = "Attic_Emphase";
			}

		/// <summary>
		/// The two values use different stems, Builder_ and BuilderPanel_, so the class name does
		/// not match either one exactly.
		/// </summary>
		public static class Builder
		{
			public const string BuilderResourceCostsTooltipUseTickets        = "Builder_ResourceCostsTooltip_UseTickets";
			public const string BuilderPanelTitle                            = "BuilderPanel_Title";
		}

		public static class Building
		{
			/// <summary>
			/// Ends in an underscore, so the value is a stem rather than a whole key. For an
			/// identifier X, BuildingNamePrefix + X gives "Building_Name_X".
			/// </summary>
			public const string BuildingNamePrefix                           = "Building_Name_";
			/// <summary>
			/// This value equals BuildingEffectDescriptionPrefix + "BaseTime". An identifier
			/// spelled BaseTime joined to that prefix therefore produces the same string as this
			/// constant.
			/// </summary>
			public const string BuildingEffectDescriptionBaseTime            = "Building_Effect_Description_BaseTime";
			public const string BuildingEffectDescriptionPrefix              = "Building_Effect_Description_";
			/// <summary>
			/// The ShortDescription stem differs from the Description stem above only by "Short",
			/// and each ends in an underscore. As a result, no identifier joined to one can produce
			/// a string the other makes with the same identifier.
			/// </summary>
			public const string BuildingEffectShortDescriptionPrefix         = "Building_Effect_ShortDescription_";
			public const string BuildingConditionDescriptionPrefix           = "Building_Condition_Description_";
			public const string BuildingUpgradeNamePrefix                    = "Building_Upgrade_Name_";
			public const string BuildingUpgradeDescriptionPrefix             = "Building_Upgrade_Description_";
			public const string BuildingUpgradeLevelMax                      = "Building_Upgrade_LevelMax";
			/// <summary>
			/// The member name lacks "Prefix", but the value ends in an underscore like the stems
			/// above it.
			/// </summary>
			public const string BuildingAmbianceName                         = "Building_AmbianceName_";
			}

		/// <summary>
		/// Values here come from several stems: MentorSlot_, WorkerSlot_, BuildingPopup_,
		/// BuildingPopupTitle_ and BuildingNoblePopup_. The class name does not predict a value, so
		/// search by the string itself when tracing where an entry is used.
		/// </summary>
		public static class BuildingPopup
		{
			/// <summary>
			/// These two MentorSlot_ keys sit in this class rather than in Mentoring, though their
			/// values follow the same stem as the mentor slot keys there.
			/// </summary>
			public const string MentorSlotDead                               = "MentorSlot_Dead";
			public const string MentorSlotExiled                             = "MentorSlot_Exiled";
			/// <summary>
			/// A stem ending in an underscore. For an identifier X, NoClassTypePrefix + X gives
			/// "BuildingPopup_NoClassType_X".
			/// </summary>
			public const string NoClassTypePrefix                            = "BuildingPopup_NoClassType_";
			/// <summary>
			/// Holds the same value as WorkerSlot.WorkerSlotGaugeDuration. The two are separate
			/// constants, so editing one leaves the other pointing at the old string.
			/// </summary>
			public const string WorkerSlotGaugeDuration                      = "WorkerSlot_GaugeDuration";
			public const string WorkerSlotAllServicesAffected                = "WorkerSlot_AllServicesAffected";
			/// <summary>
			/// The class tooltip title and description each have Illicit variants next to them and
			/// Service variants further down. The description additionally has the DefaultSuffix
			/// and NobleSuffix keys.
			/// </summary>
			public const string BuildingClassTooltipTitle                    = "BuildingPopupTitle_ClassTooltip_Title";
			public const string BuildingPopupTitleClassTooltipTitleIllicit   = "BuildingPopupTitle_ClassTooltip_Title_Illicit";
			public const string BuildingClassTooltipDescription              = "BuildingPopupTitle_ClassTooltip_Description";
			public const string BuildingPopupTitleClassTooltipDescriptionIllicit = "BuildingPopupTitle_ClassTooltip_Description_Illicit";
			public const string BuildingPopupTitleClassTooltip_DescriptionService = "BuildingPopupTitle_ClassTooltip_Description_Service";
			public const string BuildingSkillTooltipTitle                    = "BuildingPopupTitle_SkillTooltip_Title";
			public const string BuildingSkillTooltipDescription              = "BuildingPopupTitle_SkillTooltip_Description";
			public const string BuildingSkillTooltipServiceDescription       = "BuildingPopupTitle_SkillTooltip_ServiceDescription";
			public const string BuildingStatTooltipTitle                     = "BuildingPopupTitle_StatTooltip_Title";
			public const string BuildingStatTooltipDescription               = "BuildingPopupTitle_StatTooltip_Description";
			public const string BuildingStatTooltipComputationDays           = "BuildingPopupTitle_StatTooltip_ComputationDays";
			/// <summary>
			/// The four StartProd keys cover missing workers, missing attendees, missing resources
			/// and the producing state. All share the stem BuildingNoblePopup_Tooltip_StartProd.
			/// </summary>
			public const string BuildingNoblePopupTooltipStartProdMissingWorkers    = "BuildingNoblePopup_Tooltip_StartProdMissingWorkers";
			public const string BuildingNoblePopupTooltipStartProdMissingAttendees  = "BuildingNoblePopup_Tooltip_StartProdMissingAttendees";
			public const string BuildingNoblePopupTooltipStartProdMissingResources  = "BuildingNoblePopup_Tooltip_StartProdMissingResources";
			public const string BuildingNoblePopupTooltipStartProdProducing         = "BuildingNoblePopup_Tooltip_StartProdProducing";
			public const string BuildingNoblePopupTooltipVillagerEmphasis           = "BuildingNoblePopup_Tooltip_VillagerEmphasis";
			public const string BuildingNoblePopupTooltipVillagerEmphasisNoble      = "BuildingNoblePopup_Tooltip_VillagerEmphasisNoble";
			/// <summary>
			/// Although named Suffix, both values are complete strings under
			/// BuildingPopupTitle_ClassTooltip_Description_. Their final words, DefaultSuffix and
			/// NobleSuffix, are part of the value itself.
			/// </summary>
			public const string BuildingPopupTitleClassTooltipDescriptionDefaultSuffix = "BuildingPopupTitle_ClassTooltip_Description_DefaultSuffix";
			public const string BuildingPopupTitleClassTooltipDescriptionNobleSuffix   = "BuildingPopupTitle_ClassTooltip_Description_NobleSuffix";
			/// <summary>
			/// Three parallel base-quantity keys, for resource, service and trait effects. They
			/// differ only in the word before EffectBaseQuantity.
			/// </summary>
			public const string BuildingPopupTitleSkillTooltipResourceEffectBaseQuantity = "BuildingPopupTitle_SkillTooltip_ResourceEffectBaseQuantity";
			public const string BuildingPopupTitleSkillTooltipServiceEffectBaseQuantity  = "BuildingPopupTitle_SkillTooltip_ServiceEffectBaseQuantity";
			public const string BuildingPopupTitleSkillTooltipTraitEffectBaseQuantity    = "BuildingPopupTitle_SkillTooltip_TraitEffectBaseQuantity";
			public const string BuildingPopupTitleSkillTooltipEffectBonusLabel           = "BuildingPopupTitle_SkillTooltip_EffectBonusLabel";
			public const string BuildingPopupTitleSkillTooltipEffectMalusLabel           = "BuildingPopupTitle_SkillTooltip_EffectMalusLabel";
			public const string BuildingPopupTitleSkillTooltipNobleRelationLabel         = "BuildingPopupTitle_SkillTooltip_NobleRelationLabel";
			public const string BuildingPopupTitleStatTooltipDays                        = "BuildingPopupTitle_StatTooltip_Days";
			public const string BuildingPopupTitleTooltipRelationEffectData              = "BuildingPopupTitle_Tooltip_RelationEffectData";
			public const string BuildingPopupTitleClassTooltipTitleService               = "BuildingPopupTitle_ClassTooltip_Title_Service";
		}

		/// <summary>
		/// The values use the BuildingWarningTooltip_Sentence_ stem; neither contains the word
		/// BuildingWorld.
		/// </summary>
		public static class BuildingWorld
		{
			public const string BuildingWarningMissingRegent                 = "BuildingWarningTooltip_Sentence_MissingRegent";
			public const string BuildingWarningMissingSovereignHeir          = "BuildingWarningTooltip_Sentence_MissingSovereignHeir";
		}

		public static class BuildingsTimeline
		{
			/// <summary>
			/// A stem ending in an underscore. For an identifier X it forms
			/// "BuildingsTimeline_Name_X".
			/// </summary>
			public const string TimelineNamePrefix = "BuildingsTimeline_Name_";
		}

		/// <summary>
		/// Castle keys drawn from the CastlePopup_, CastlePopupSlot_, CastlePopupTaxes_,
		/// CastlePopupSatisfaction_ and CastlePopupOverthrow_ stems. Several tooltips come as
		/// title, description, effects and emphasis sets.
		/// </summary>
		public static class CastlePopup
		{
			/// <summary>
			/// Holds the same value as Taxes.CastlePopupTaxesLevelName. The two constants are
			/// independent, so a change to one is not seen through the other.
			/// </summary>
			public const string CastlePopupTaxesLevelNamePrefix = "CastlePopupTaxes_LevelName_";
			/// <summary>
			/// A stem ending in an underscore; an identifier X yields
			/// "CastlePopupSatisfaction_LevelName_X".
			/// </summary>
			public const string CastlePopupSatisfactionLevelNamePrefix = "CastlePopupSatisfaction_LevelName_";
			public const string CastlePopupRegentTooltipDescription = "CastlePopup_RegentTooltip_Description";
			public const string CastlePopupRegentTooltipTitle = "CastlePopup_RegentTooltip_Title";
			public const string CastlePopupSovereignTooltipDescription = "CastlePopupSlot_SovereignTooltip_ Description";
			public const string CastlePopupSovereignTooltipMentoringEffects = "CastlePopupSlot_SovereignTooltip_MentoringEffects";
			public const string CastlePopupSovereignTooltipMentoringEffectsChances = "CastlePopupSlot_SovereignTooltip_MentoringEffectsChances";
			public const string CastlePopupSovereignTooltipTitle = "CastlePopupSlot_SovereignTooltip_ Title";
			public const string CastlePopupTotalTaxesProduction = "CastlePopupTaxes_TaxesProduction";
			/// <summary>
			/// The crown button tooltip has title, effects and emphasis keys but no description
			/// key.
			/// </summary>
			public const string CastlePopupCrownButtonTooltipTitle = "CastlePopup_CrownButtonTooltip_Title";
			public const string CastlePopupCrownButtonTooltipEffects = "CastlePopup_CrownButtonTooltip_Effects";
			public const string CastlePopupCrownButtonTooltipEmphasis = "CastlePopup_CrownButtonTooltip_Emphasis";
			/// <summary>
			/// The consort title uses the RoyalTitle_ segment, unlike the Tooltip_ segment of its
			/// neighbours.
			/// </summary>
			public const string CastlePopupConsortTitle = "CastlePopupSlot_RoyalTitle_Consort";
			public const string CastlePopupConsortTooltipDescription = "CastlePopupSlot_ConsortTooltip_Description";
			/// <summary>
			/// The heir tooltip has the full title, description, effects and emphasis set, plus
			/// RevokeEffects, which no other slot tooltip here has.
			/// </summary>
			public const string CastlePopupHeirTooltipDescription = "CastlePopupSlot_HeirTooltip_Description";
			public const string CastlePopupHeirTooltipEffects = "CastlePopupSlot_HeirTooltip_Effects";
			public const string CastlePopupHeirTooltipEmphasis = "CastlePopupSlot_HeirTooltip_Emphasis";
			public const string CastlePopupHeirTooltipRevokeEffects = "CastlePopupSlot_HeirTooltip_RevokeEffects";
			public const string CastlePopupHeirTooltipTitle = "CastlePopupSlot_HeirTooltip_Title";
			/// <summary>
			/// The missing designated heir tooltip has only a title and a description.
			/// </summary>
			public const string CastlePopupMissingDesignatedHeirTooltipTitle = "CastlePopupSlot_MissingDesignatedHeirTooltip_Title";
			public const string CastlePopupMissingDesignatedHeirTooltipDescription = "CastlePopupSlot_MissingDesignatedHeirTooltip_Description";
			/// <summary>
			/// The overthrow button keys form the complete title, description, effects and emphasis
			/// set under CastlePopupOverthrow_OverthrowButtonTooltip_.
			/// </summary>
			public const string CastlePopupOverthrowButtonTooltipTitle = "CastlePopupOverthrow_OverthrowButtonTooltip_Title";
			public const string CastlePopupOverthrowButtonTooltipDescription = "CastlePopupOverthrow_OverthrowButtonTooltip_Description";
			public const string CastlePopupOverthrowButtonTooltipEffects = "CastlePopupOverthrow_OverthrowButtonTooltip_Effects";
			public const string CastlePopupOverthrowButtonTooltipEmphasis = "CastlePopupOverthrow_OverthrowButtonTooltip_Emphasis";
			public const string CastlePopupWorkerPenaltyTooltipEffects = "CastlePopupSlot_WorkerPenaltyTooltip_Effects";
		}
		
		/// <summary>
		/// Both values use the VillagerPopup_Citizenship_ stem, so they sit beside other
		/// VillagerPopup_ keys kept in the Need and VillagerPopup classes.
		/// </summary>
		public static class Citizen
		{
			public const string VillagerPopupCitizenshipDescription          = "VillagerPopup_Citizenship_Description";
			public const string VillagerPopupCitizenshipTitle                = "VillagerPopup_Citizenship_Title";
		}

		public static class Class
		{
			/// <summary>
			/// A stem ending in an underscore. Combined with the suffix below, ClassNamePrefix + X
			/// + ClassNamePluralSuffix gives "Class_Name_X_Plural", while ClassNamePrefix + X alone
			/// gives "Class_Name_X".
			/// </summary>
			public const string ClassNamePrefix                              = "Class_Name_";
			/// <summary>
			/// Starts with an underscore, so it brings its own separator and is placed directly
			/// after the identifier.
			/// </summary>
			public const string ClassNamePluralSuffix                        = "_Plural";
			public const string ClassTooltipDescription                      = "Class_Tooltip_Description";
			public const string ClassTooltipEmphase                          = "Class_Tooltip_Emphase";
		}

		

		/// <summary>
		/// Keys grouped by blank lines: default buttons, main menu, tutorial prompt, give up,
		/// loading problems and loading errors.
		/// </summary>
		public static class ConfirmationPopup
		{
			/// <summary>
			/// The cancel key's value has no Default word: it is "ConfirmationPopup_Cancel", while
			/// the confirm key is "ConfirmationPopup_DefaultConfirm".
			/// </summary>
			public const string DefaultConfirmButton                         = "ConfirmationPopup_DefaultConfirm";
			public const string DefaultCancelButton                          = "ConfirmationPopup_Cancel";

			public const string MainMenuConfirmButton                        = "MainMenu_ConfirmationPopup_Confirm";
			public const string MainMenuConfirmTitle                         = "MainMenu_ConfirmationPopup_Title";
			public const string MainMenuConfirmDescription                   = "MainMenu_ConfirmationPopup_Description";

			public const string MainMenuTutorialConfirmationCancelButton     = "MainMenu_TutorialConfirmationPopup_Cancel";
			public const string MainMenuTutorialConfirmationConfirmButton    = "MainMenu_TutorialConfirmationPopup_Confirm";
			public const string MainMenuTutorialConfirmationDescription      = "MainMenu_TutorialConfirmationPopup_Description";
			public const string MainMenuTutorialConfirmationToggle           = "MainMenu_TutorialConfirmationPopup_Toggle";

			public const string OptionPopupGiveUpConfirmationPopupTitle      = "OptionPopup_GiveUp_ConfirmationPopup_Title";
			public const string OptionPopupGiveUpConfirmationPopupDescription = "OptionPopup_GiveUp_ConfirmationPopup_Description";
			public const string OptionPopupGiveUpConfirmationPopupConfirm    = "OptionPopup_GiveUp_ConfirmationPopup_Confirm";
			
			/// <summary>
			/// Incompatibility and corruption each have a title and a description. NewGame and
			/// BackToMenu are shared button labels under the same Loading_ConfirmationPopup_ stem.
			/// </summary>
			public const string LoadingConfirmationPopupIncompatibilityTitle = "Loading_ConfirmationPopup_Incompatibility_Title";
			public const string LoadingConfirmationPopupIncompatibilityDescription = "Loading_ConfirmationPopup_Incompatibility_Description";
			public const string LoadingConfirmationPopupNewGame              = "Loading_ConfirmationPopup_NewGame";
			public const string LoadingConfirmationPopupBackToMenu           = "Loading_ConfirmationPopup_BackToMenu";
			public const string LoadingConfirmationPopupCorruptionTitle      = "Loading_ConfirmationPopup_Corruption_Title";
			public const string LoadingConfirmationPopupCorruptionDescription = "Loading_ConfirmationPopup_Corruption_Description";
			
			/// <summary>
			/// LoadingError has both a title and a description, but InitError has only a
			/// description.
			/// </summary>
			public const string LoadingConfirmationPopupLoadingErrorTitle    = "Loading_ConfirmationPopup_LoadingError_Title";
			public const string LoadingConfirmationPopupLoadingErrorDescription = "Loading_ConfirmationPopup_LoadingError_Description";
			public const string LoadingConfirmationPopupInitErrorDescription = "Loading_ConfirmationPopup_InitError_Description";
		}
		
		public static class ConstructionPopup
		{
			/// <summary>
			/// The class holds a single key.
			/// </summary>
			public const string ConstructionPopupNoBuilding = "ConstructionPopup_NoBuilding";
		}

		public static class DatingLocation
		{
			/// <summary>
			/// Three stems, one for each kind of text about a dating location. For an identifier X
			/// they give Dating_Location_Description_X, Dating_Location_RightAnswerTransition_X and
			/// Dating_Location_WrongAnswerTransition_X.
			/// </summary>
			public const string DescriptionPrefix                            = "Dating_Location_Description_";
			public const string RightAnswerTransitionPrefix                  = "Dating_Location_RightAnswerTransition_";
			public const string WrongAnswerTransitionPrefix                  = "Dating_Location_WrongAnswerTransition_";
		}
		
		/// <summary>
		/// Most values share the DatingPopup_Meeting_ stem. The required-affection key instead uses
		/// DatingPopup_Dating_, and the button keys use DatingPopup_&lt;Button&gt;_.
		/// </summary>
		public static class DatingPopup
		{
			public const string DatingPopupMeetingFreeNopesValue = "DatingPopup_Meeting_FreeNopesValue";
			public const string DatingPopupMeetingRelationTitle = "DatingPopup_Meeting_Relation_Title";
			public const string DatingPopupMeetingNoRelationTitle = "DatingPopup_Meeting_NoRelation_Title";
			public const string DatingPopupMeetingAlreadyDatedInfo = "DatingPopup_Meeting_AlreadyDatedInfo";
			public const string DatingPopupMeetingNoDatedInfo = "DatingPopup_Meeting_NoDatedInfo";
			public const string DatingPopupMeetingPreviouslyMarriedInfo = "DatingPopup_Meeting_PreviouslyMarriedInfo";
			public const string DatingPopupMeetingRelationTraitInfo = "DatingPopup_Meeting_RelationTraitInfo";
			public const string DatingPopupMeetingTraitEffectNotStackableInfo = "DatingPopup_Meeting_TraitEffectNotStackableInfo";
			public const string DatingPopupMeetingTraitInfo = "DatingPopup_Meeting_TraitInfo";
			/// <summary>
			/// The member says Scene, but the value says
			/// DatingPopup_Dating_DateRequiredAffectionTooltip; only the value reaches callers.
			/// </summary>
			public const string DatingPopupSceneRequiredAffectionTooltip = "DatingPopup_Dating_DateRequiredAffectionTooltip";
			public const string DatingPopupTryMatchButtonTitle = "DatingPopup_TryMatchButton_Title";
			public const string DatingPopupChangeVillagerButtonTitle = "DatingPopup_ChangeVillagerButton_Title";
			/// <summary>
			/// A stem ending in an underscore; an identifier X gives "DatingPopup_Gender_X".
			/// </summary>
			public const string DatingPopupGenderPrefix = "DatingPopup_Gender_";
			/// <summary>
			/// The Lakeburg button has a title, description and emphasis, all under
			/// DatingPopup_LakeburgButton_.
			/// </summary>
			public const string DatingPopupLakeburgButtonTitle = "DatingPopup_LakeburgButton_Title";
			public const string DatingPopupLakeburgButtonDescription = "DatingPopup_LakeburgButton_Description";
			public const string DatingPopupLakeburgButtonEmphasis = "DatingPopup_LakeburgButton_Emphasis";
			}
		
		public static class DatingScene
		{
			/// <summary>
			/// Six stems, one for each combination of liked or disliked with answer, right answer
			/// or wrong answer. All begin with Topic_, as does Topic.TopicNamePrefix. Their second
			/// segment, Liked_ or Disliked_ versus Name_, keeps the strings apart.
			/// </summary>
			public const string TopicLikedAnswerPrefix                       = "Topic_Liked_Answer_";
			public const string TopicLikedRightAnswerPrefix                  = "Topic_Liked_RightAnswer_";
			public const string TopicLikedWrongAnswerPrefix                  = "Topic_Liked_WrongAnswer_";
			public const string TopicDislikedAnswerPrefix                    = "Topic_Disliked_Answer_";
			public const string TopicDislikedRightAnswerPrefix               = "Topic_Disliked_RightAnswer_";
			public const string TopicDislikedWrongAnswerPrefix               = "Topic_Disliked_WrongAnswer_";
		}

		public static class Event
		{
			/// <summary>
			/// Four stems, each ending in an underscore. For an event identifier X they give
			/// Event_Title_X, Event_Description_X and Event_Choice_X. The effect stem starts with
			/// EventEffect_ rather than Event_.
			/// </summary>
			public const string EventTitlePrefix                     = "Event_Title_";
			public const string EventDescriptionPrefix               = "Event_Description_";
			public const string EventChoicePrefix                    = "Event_Choice_";
			public const string EventEffectDescriptionPrefix         = "EventEffect_Description_";
			/// <summary>
			/// This value equals EventEffectDescriptionPrefix + "AddTraitToGroupWorkDetail", and
			/// the next one equals that prefix + "AddTraitToGroupClassDetail". An identifier with
			/// either name joined to the prefix produces the same string.
			/// </summary>
			public const string AddTraitToGroupWorkDetail            = "EventEffect_Description_AddTraitToGroupWorkDetail";
			public const string AddTraitToGroupClassDetail           = "EventEffect_Description_AddTraitToGroupClassDetail";

			/// <summary>
			/// A static class nested two levels deep, so its members are reached as
			/// LocalisationKey.Event.EventTooltip.EventTooltipActor and so on.
			/// </summary>
			public static class EventTooltip
			{
				public const string EventTooltipActorNone        = "EventTooltip_ActorNone";
				public const string EventTooltipActor            = "EventTooltip_Actor";
				public const string EventTooltipSocial           = "EventTooltip_Social";
				public const string EventTooltipCouple           = "EventTooltip_Couple";
				public const string EventTooltipInfluencedBy     = "EventTooltip_InfluencedBy";
				/// <summary>
				/// The value extends EventTooltip_InfluencedBy with "Villager", so it is a separate
				/// entry rather than a formatted form of it.
				/// </summary>
				public const string EventTooltipInfluencedByVillager    = "EventTooltip_InfluencedByVillager";
				public const string EventTooltipAge              = "EventTooltip_Age";
				/// <summary>
				/// The member says CitizenLevel, but the value ends in Citizenship.
				/// </summary>
				public const string EventTooltipCitizenLevel     = "EventTooltip_Citizenship";
				public const string EventTooltipMainClass        = "EventTooltip_MainClass";
				public const string EventTooltipTopics           = "EventTooltip_Topics";
				public const string EventTooltipRelation         = "EventTooltip_Relation";
				public const string EventTooltipSatisfaction     = "EventTooltip_Satisfaction";
				public const string EventTooltipResource         = "EventTooltip_Resource";
			}
		}

		public static class Family
		{
			/// <summary>
			/// Bubble keys for two family moments, just married and baby expected, both under
			/// Family_Bubble_.
			/// </summary>
			public const string FamilyBubbleJustMarried                      = "Family_Bubble_JustMarried";
			public const string FamilyBubbleBabyExpected                     = "Family_Bubble_BabyExpected";
		}

		public static class FilterBar
		{
			/// <summary>
			/// The values use the VillagerBar_ stem. Four group titles differ only in their final
			/// word, and the age key belongs to the VillagerBar_Tooltip_ stem.
			/// </summary>
			public const string VillagerBarVillagerGroupTitleOrphan          = "VillagerBar_VillagerGroupTitle_Orphan";
			public const string VillagerBarVillagerGroupTitleSingle          = "VillagerBar_VillagerGroupTitle_Single";
			public const string VillagerBarVillagerGroupTitleFamily          = "VillagerBar_VillagerGroupTitle_Family";
			public const string VillagerBarVillagerGroupTitleWorkAbility     = "VillagerBar_VillagerGroupTitle_WorkAbility";
			public const string VillagerBarTooltipAge                        = "VillagerBar_Tooltip_Age";
		}
		
		public static class GameOverPopup
		{
			/// <summary>
			/// Most values use the VictoryPopup_ stem, including the game-over and giving-up keys.
			/// Only the demo end title uses DemoEndPopup_.
			/// </summary>
			public const string DemoEndPopupDemoEndTitle = "DemoEndPopup_DemoEndTitle";
			public const string PrestigeGained = "VictoryPopup_PrestigeGained";
			public const string VictoryTitle = "VictoryPopup_PrestigeTitle"; 
			public const string VictoryDescription = "VictoryPopup_TimeTitle";
			public const string GameOverTitle = "VictoryPopup_GameOverTitle"; 
			public const string GameOverDescription = "VictoryPopup_GameOverDescription";
			public const string GivingUpTitle = "VictoryPopup_GiveUpOverTitle";
			public const string GivingUpDescription = "VictoryPopup_GiveUpDescription";
		}

		public static class HeritableTitle
		{
			/// <summary>
			/// A stem ending in an underscore; an identifier X gives
			/// "HeritableTitleEffect_Description_X".
			/// </summary>
			public const string HeritableTitleEffectDescriptionPrefix        = "HeritableTitleEffect_Description_";
		}

		public static class House
		{
			/// <summary>
			/// These two keys use the CoupleEvent_ stem. The second ends in an underscore and is a
			/// stem for effect identifiers.
			/// </summary>
			public const string CoupleEventStart                = "CoupleEvent_Start";
			public const string CoupleEventEffectDescriptionPrefix         = "CoupleEvent_Effect_Description_";
			public const string HouseOwnerTitle                              = "House_OwnerTitle";
			public const string HouseNoOwnerTitle                            = "House_NoOwnerTitle";
			public const string HousePopupChildSlotWaitTitle                 = "HousePopup_ChildSlot_Wait_Title";
			public const string HousePopupChildSlotWaitTitleSingle           = "HousePopup_ChildSlot_Wait_Title_Single";
			public const string HouseChildSlotTooltipDescription             = "HouseSlot_ChildSlotTooltip_Description";
			/// <summary>
			/// The break-up button has a title, a description and three effect keys, for relation,
			/// traits and moving out.
			/// </summary>
			public const string HousePopupTooltipBreakUpButtonTitle          = "HousePopup_Tooltip_BreakUpButton_Title";
			public const string HousePopupTooltipBreakUpButtonDescription    = "HousePopup_Tooltip_BreakUpButton_Description";
			public const string HousePopupTooltipBreakUpButtonEffectRelation = "HousePopup_Tooltip_BreakUpButton_EffectRelation";
			public const string HousePopupTooltipBreakUpButtonEffectTraits   = "HousePopup_Tooltip_BreakUpButton_EffectTraits";
			public const string HousePopupTooltipBreakUpButtonEffectMoveOut  = "HousePopup_Tooltip_BreakUpButton_EffectMoveOut";
			/// <summary>
			/// The baby buttons differ in size. GoBabies has title, description and effect.
			/// NoBabies adds one emphasis. HaveBaby adds two emphasis keys numbered 1 and 2.
			/// </summary>
			public const string HousePopupTooltipGoBabiesButtonTitle         = "HousePopup_Tooltip_GoBabiesButton_Title";
			public const string HousePopupTooltipGoBabiesButtonDescription   = "HousePopup_Tooltip_GoBabiesButton_Description";
			public const string HousePopupTooltipGoBabiesButtonEffect        = "HousePopup_Tooltip_GoBabiesButton_Effect";
			public const string HousePopupTooltipNoBabiesButtonTitle         = "HousePopup_Tooltip_NoBabiesButton_Title";
			public const string HousePopupTooltipNoBabiesButtonDescription   = "HousePopup_Tooltip_NoBabiesButton_Description";
			public const string HousePopupTooltipNoBabiesButtonEffect        = "HousePopup_Tooltip_NoBabiesButton_Effect";
			public const string HousePopupTooltipNoBabiesButtonEmphasis      = "HousePopup_Tooltip_NoBabiesButton_Emphasis";
			public const string HousePopupTooltipHaveBabyButtonTitle         = "HousePopup_Tooltip_HaveBabyButton_Title";
			public const string HousePopupTooltipHaveBabyButtonDescription   = "HousePopup_Tooltip_HaveBabyButton_Description";
			public const string HousePopupTooltipHaveBabyButtonEffect        = "HousePopup_Tooltip_HaveBabyButton_Effect";
			public const string HousePopupTooltipHaveBabyButtonEmphasis1     = "HousePopup_Tooltip_HaveBabyButton_Emphasis1";
			public const string HousePopupTooltipHaveBabyButtonEmphasis2     = "HousePopup_Tooltip_HaveBabyButton_Emphasis2";
			public const string HousePopupTooltipBabyChancesTitle            = "HousePopup_Tooltip_BabyChances_Title";
			public const string HousePopupTooltipBabyChancesDescription      = "HousePopup_Tooltip_BabyChances_Description";
			/// <summary>
			/// The baby chance breakdown has three computation lines, for love, trait and age, each
			/// under HousePopup_Tooltip_BabyChances_Computation_.
			/// </summary>
			public const string HousePopupTooltipBabyChancesComputationLove  = "HousePopup_Tooltip_BabyChances_Computation_Love";
			public const string HousePopupTooltipBabyChancesComputationTrait = "HousePopup_Tooltip_BabyChances_Computation_Trait";
			public const string HousePopupTooltipBabyChancesComputationAge   = "HousePopup_Tooltip_BabyChances_Computation_Age";
			/// <summary>
			/// Fold and unfold keys for the house history list form a pair that differs only in
			/// Fold versus Unfold.
			/// </summary>
			public const string HousePopupHistoricFoldTooltip        = "HousePopup_Historic_Fold_Tooltip";
			public const string HousePopupHistoricUnfoldTooltip      = "HousePopup_Historic_Unfold_Tooltip";
		}

		public static class MarriedCouple
		{
			public const string MarriedCoupleAffectionGaugeTooltipTitle = "MarriedCouple_AffectionGaugeTooltip_Title";
			/// <summary>
			/// Title_Section and Title_FirstSection are separate keys. The first section's title is
			/// a different entry, not the general section title with another argument.
			/// </summary>
			public const string MarriedCoupleAffectionGaugeTooltipTitleSection = "MarriedCouple_AffectionGaugeTooltip_Title_Section";
			public const string MarriedCoupleAffectionGaugeTooltipTitleFirstSection = "MarriedCouple_AffectionGaugeTooltip_Title_FirstSection";
			public const string MarriedCoupleAffectionGaugeTooltipDescription = "MarriedCouple_AffectionGaugeTooltip_Description";
			public const string MarriedCoupleAffectionGaugeTooltipComputation = "MarriedCouple_AffectionGaugeTooltip_Computation";
			public const string MarriedCoupleAffectionGaugeTooltipEffect = "MarriedCouple_AffectionGaugeTooltip_Effect";
			public const string MarriedCoupleAffectionGaugeTooltipEffectRange = "MarriedCouple_AffectionGaugeTooltip_EffectRange";
			/// <summary>
			/// The member name ends in ResourceAmount, but the value ends in _Resource.
			/// </summary>
			public const string MarriedCoupleAffectionGaugeTooltipResourceAmount = "MarriedCouple_AffectionGaugeTooltip_Resource";
			}
		
		public static class Mentoring
		{
			/// <summary>
			/// A stem ending in an underscore; an identifier X gives
			/// "Mentoring_Effect_Description_X".
			/// </summary>
			public const string MentoringEffectDescriptionPrefix             = "Mentoring_Effect_Description_";

			/// <summary>
			/// These three keys use the StudentSlot_MentoringTooltip_ stem. The keys after the
			/// blank line use StudentSlot_Tooltip_ and MentorSlot_Tooltip_ instead.
			/// </summary>
			public const string StudentSlotMentoringTooltipTitle             = "StudentSlot_MentoringTooltip_Title";
			public const string StudentSlotMentoringTooltipAspirationTraitEffectOnSkills = "StudentSlot_MentoringTooltip_AspirationTraitEffectOnSkills";
			public const string StudentSlotMentoringTooltipIncreaseSkillTitle           = "StudentSlot_MentoringTooltip_IncreaseSkill_Title";

			public const string MentorSlotTooltipTitle = "MentorSlot_Tooltip_Title";
			public const string MentorSlotTooltipNbStudent = "MentorSlot_Tooltip_NbStudent";
			public const string StudentSlotTooltipEmphasis = "StudentSlot_Tooltip_Emphasis";
			public const string StudentSlotTooltipMentorSkillCap = "StudentSlot_Tooltip_MentorSkillCap";
			public const string StudentSlotTooltipLearningTimeTitle = "StudentSlot_Tooltip_LearningTimeTitle";
			public const string StudentSlotTooltipNoMentorEmphasis = "StudentSlot_Tooltip_NoMentor_Emphasis";
			
			public const string MentorSlotMainTooltipTitle           = "MentorSlot_MainTooltip_Title";
			public const string MentorSlotMainTooltipDescription     = "MentorSlot_MainTooltip_Description";
			/// <summary>
			/// The member is named Effects, but the value is the more specific
			/// MentorSlot_MainTooltip_Effects_AddTrait.
			/// </summary>
			public const string MentorSlotMainTooltipEffects         = "MentorSlot_MainTooltip_Effects_AddTrait";
			public const string MentorSlotMainTooltipEmphasis        = "MentorSlot_MainTooltip_Emphasis";
		}

		public static class MovingIn
		{
			/// <summary>
			/// Orphan keys come in singular and plural pairs, PotentialOrphan and PotentialOrphans,
			/// HomelessOrphan and HomelessOrphans. FirstPart has a separate _Castle variant.
			/// </summary>
			public const string MovingInDatingInfosFirstPart                = "MovingIn_DatingInfos_FirstPart";
			public const string MovingInDatingInfosPotentialOrphan          = "MovingIn_DatingInfos_PotentialOrphan";
			public const string MovingInDatingInfosPotentialOrphans         = "MovingIn_DatingInfos_PotentialOrphans";
			public const string MovingInDatingInfosFirstPartCastle          = "MovingIn_DatingInfos_FirstPart_Castle";
			public const string MovingInDatingInfosHomelessOrphans          = "MovingIn_DatingInfos_HomelessOrphans";
			public const string MovingInDatingInfosHomelessOrphan           = "MovingIn_DatingInfos_HomelessOrphan";
			/// <summary>
			/// The two popup keys use the MovingIn_Popup_ stem, unlike the MovingIn_DatingInfos_
			/// keys above.
			/// </summary>
			public const string MovingInPopupRoyalFamilyLiveInCastle        = "MovingIn_Popup_RoyalFamilyLiveInCastle";
			public const string MovingInPopupNoHouseSecondFamily            = "MovingIn_Popup_NoHouseSecondFamily";
		}
		
		public static class Need
		{
			public const string NeedTooltipTitle                            = "Need_Tooltip_Title";
			public const string NeedTooltipResource                         = "Need_Tooltip_Resource";
			/// <summary>
			/// A stem ending in an underscore; an identifier X gives "NeedEffect_Description_X".
			/// </summary>
			public const string NeedEffectDescriptionPrefix                 = "NeedEffect_Description_";

			/// <summary>
			/// The remaining keys use the VillagerPopup_Needs_ stem. Vital and other needs have
			/// separate emphasis keys, and the locked state has a title and a description.
			/// </summary>
			public const string VillagerPopupNeedsTooltipNeedDescription    = "VillagerPopup_Needs_Tooltip_NeedDescription";
			public const string VillagerPopupNeedsTooltipNeedTitle          = "VillagerPopup_Needs_Tooltip_NeedTitle";
			public const string VillagerPopupNeedsTooltipEmphasisVital      = "VillagerPopup_Needs_Tooltip_Emphasis_Vital";
			public const string VillagerPopupNeedsTooltipEmphasisOthers     = "VillagerPopup_Needs_Tooltip_Emphasis_Others";
			public const string VillagerPopupNeedsLevelAbbreviation         = "VillagerPopup_Needs_LevelAbbreviation";
			public const string VillagerPopupNeedsTooltipValue              = "VillagerPopup_Needs_TooltipValue";
			public const string VillagerPopupNeedsBaseQuantity              = "VillagerPopup_Needs_BaseQuantity";
			public const string VillagerPopupNeedsTraitQuantity          	 = "VillagerPopup_Needs_TraitQuantity";
			public const string VillagerPopupNeedsLockedTitle               = "VillagerPopup_Needs_LockedTitle";
			public const string VillagerPopupNeedsLockedDescription         = "VillagerPopup_Needs_LockedDescription";
			/// <summary>
			/// A stem ending in an underscore; a category identifier X gives
			/// "VillagerPopup_Needs_Category_X".
			/// </summary>
			public const string VillagerPopupNeedsCategoryPrefix            = "VillagerPopup_Needs_Category_";
		}

		public static class NeighbourhoodPopup
		{
			public const string NeighbourhoodPopupHousingHouseBuilt          = "NeighbourhoodPopup_Housing_HouseBuilt";
			public const string NeighbourhoodPopupHousingHouseFilled         = "NeighbourhoodPopup_Housing_HouseFilled";
			public const string NeighbourhoodPopupHousingHomeless            = "NeighbourhoodPopup_Housing_Homeless";
			/// <summary>
			/// The member names mention RecruitmentCooldown, but the values are
			/// NeighbourhoodPopup_NextRecruitmentTitle and NeighbourhoodPopup_NextRerollTitle.
			/// </summary>
			public const string NeighbourhoodPopupRecruitmentCooldownNextRecruitment = "NeighbourhoodPopup_NextRecruitmentTitle";
			public const string NeighbourhoodPopupRecruitmentCooldownNextReroll      = "NeighbourhoodPopup_NextRerollTitle";
			/// <summary>
			/// Trading tooltip keys share the NeighbourhoodPopup_Trading_Tooltip_ stem. Slot
			/// tooltips have one title, separate central and side descriptions, and emphasis keys
			/// for waiting, away and locked states.
			/// </summary>
			public const string NeighbourhoodPopupResetCooldownTooltipTitle              = "NeighbourhoodPopup_Trading_Tooltip_ResetCooldown_Title";
			public const string NeighbourhoodPopupResetCooldownTooltipDescription              = "NeighbourhoodPopup_Trading_Tooltip_ResetCooldown_Description";
			public const string NeighbourhoodPopupSlotTooltipTitle              = "NeighbourhoodPopup_Trading_Tooltip_Slot_Title";
			public const string NeighbourhoodPopupCentralSlotTooltipDescription = "NeighbourhoodPopup_Trading_Tooltip_CentralSlot_Description";
			public const string NeighbourhoodPopupSideSlotTooltipDescription    = "NeighbourhoodPopup_Trading_Tooltip_SideSlot_Description";
			public const string NeighbourhoodPopupWaitingSlotTooltipEmphase     = "NeighbourhoodPopup_Trading_Tooltip_WaitingSlot_Emphase";
			public const string NeighbourhoodPopupErnestoAwayTooltipEmphase     = "NeighbourhoodPopup_Trading_Tooltip_ErnestoAway_Emphase";
			public const string NeighbourhoodPopupLockedSlotTooltipEmphase      = "NeighbourhoodPopup_Trading_Tooltip_LockedSlot_Emphase";
			public const string NeighbourhoodPopupVitalNeedTitle                = "NeighbourhoodPopup_VitalNeed_Title";
			public const string NeighbourhoodPopupVitalNeedDescription          = "NeighbourhoodPopup_VitalNeed_Description";
			/// <summary>
			/// Named Prefix, but the value has no trailing underscore. Anything joined to it must
			/// bring its own separator: "NeighbourhoodPopup_Needs" + "_X" gives
			/// "NeighbourhoodPopup_Needs_X".
			/// </summary>
			public const string NeighbourhoodPopupNeedsPrefix                   = "NeighbourhoodPopup_Needs";
			public const string NeighbourhoodPopupResourceAskedTooltip          = "NeighbourhoodPopup_Trading_Tooltip_ResourceAsked";
			public const string NeighbourhoodPopupResourceGivenTooltip          = "NeighbourhoodPopup_Trading_Tooltip_ResourceGiven";
			public const string NeighbourhoodPopupTradeTooltip                  = "NeighbourhoodPopup_Trading_Tooltip_Trade";
		}

		public static class Notification
		{
			/// <summary>
			/// Homeless, couple and single each come as Singular and Plural keys. Neighbour,
			/// trading and building-available have one key each.
			/// </summary>
			public const string NotificationTooltipSentenceHomelessSingular = "NotificationTooltip_Sentence_Homeless_Singular";
			public const string NotificationTooltipSentenceHomelessPlural = "NotificationTooltip_Sentence_Homeless_Plural";
			public const string NotificationTooltipSentenceCoupleSingular = "NotificationTooltip_Sentence_Couple_Singular";
			public const string NotificationTooltipSentenceCouplePlural = "NotificationTooltip_Sentence_Couple_Plural";
			public const string NotificationTooltipSentenceSingleSingular = "NotificationTooltip_Sentence_Single_Singular";
			public const string NotificationTooltipSentenceSinglePlural = "NotificationTooltip_Sentence_Single_Plural";
			public const string NotificationTooltipSentenceNeighbour = "NotificationTooltip_Sentence_Neighbour";
			public const string NotificationTooltipSentenceTrading = "NotificationTooltip_Sentence_Trading";
			public const string NotificationTooltipSentenceBuildingAvailable = "NotificationTooltip_Sentence_BuildingAvailable";
		}
	
		public static class Objective
		{
			/// <summary>
			/// Two stems ending in an underscore; an objective identifier X gives Objective_Name_X
			/// and Objective_Condition_X. The success notification uses ObjectivePopup_ instead.
			/// </summary>
			public const string ObjectiveNamePrefix                          = "Objective_Name_";
			public const string ObjectiveConditionPrefix                     = "Objective_Condition_";
			public const string ObjectiveNotificationSuccess                 = "ObjectivePopup_NotificationSuccess";
		}

		public static class Profiling
		{
			/// <summary>
			/// Named Prefix, but the value has no trailing underscore. The next key shows the
			/// pattern: ProfilingShortDescPrefix + "_EmptyProfile" equals
			/// ProfilingShortDescEmptyProfile.
			/// </summary>
			public const string ProfilingShortDescPrefix = "Profiling_ShortDesc";
			public const string ProfilingShortDescEmptyProfile = "Profiling_ShortDesc_EmptyProfile";
		}

		public static class Relation
		{
			/// <summary>
			/// A stem ending in an underscore; a relation type X gives "SocialRelation_Type_X".
			/// </summary>
			public const string RelationTypePrefix                           = "SocialRelation_Type_";
			/// <summary>
			/// Though kept in Relation, these five values use the Trait_Tooltip_ stem. They are
			/// grouped with trait tooltip text by value, not by this class.
			/// </summary>
			public const string RelationLevel                                = "Trait_Tooltip_RelationLevel";    
			public const string RelationAffinity                             = "Trait_Tooltip_RelationAffinity";  
			public const string Positive                                     = "Trait_Tooltip_RelationAffinityPositives";  
			public const string Negative                                     = "Trait_Tooltip_RelationAffinityNegatives";  
			public const string RelationTraitType                            = "Trait_Tooltip_RelationTraitType";
		}

		public static class Resource
		{
			/// <summary>
			/// Two stems ending in an underscore; a resource identifier X gives Resource_Name_X and
			/// Resource_Description_X.
			/// </summary>
			public const string ResourceNamePrefix                           = "Resource_Name_";
			public const string ResourceDescriptionPrefix                    = "Resource_Description_";
			public const string ResourceTooltipValueTitle                    = "Resource_Tooltip_Value_Title";
			public const string ResourceTooltipResourceMaxStockFeedback      = "Resource_Tooltip_ResourceMaxStock_Feedback";
			public const string ResourceTooltipPotentialBuildingConsumption  = "Resource_Tooltip_PotentialBuildingConsumption";
			public const string ResourceTooltipStockDescription              = "Resource_Tooltip_Stock_Description";
			public const string ResourceTooltipMultipleBar					 = "Resource_Tooltip_MultipleBar";
			/// <summary>
			/// Both Status values end in an underscore and act as stems, though the member names
			/// lack Prefix. A status X gives Resource_Tooltip_Status_Title_X and
			/// Resource_Tooltip_Status_Description_X.
			/// </summary>
			public const string ResourceTooltipStatusTitle                   = "Resource_Tooltip_Status_Title_";
			public const string ResourceTooltipStatusDescription             = "Resource_Tooltip_Status_Description_";
			public const string ResourceTooltipPerYear                       = "Resource_Tooltip_PerYear";
			/// <summary>
			/// The value is "Identity_Years", outside the Resource_ stem the rest of this class
			/// uses.
			/// </summary>
			public const string ResourceTooltipYears                         = "Identity_Years";
		}

		public static class Road
		{
			/// <summary>
			/// HouseLot keys cover a title, a description, a computation title with to-build, empty
			/// and full lines, and a locked description. The last two keys use the separate
			/// RoadHUD_House_Tooltip_ stem.
			/// </summary>
			public const string RoadHUDHouseLotTooltipTitle                  = "RoadHUD_HouseLot_Tooltip_Title";
			public const string RoadHUDHouseLotTooltipDescription            = "RoadHUD_HouseLot_Tooltip_Description";
			public const string RoadHUDHouseLotTooltipComputationTitle       = "RoadHUD_HouseLot_Tooltip_Computation_Title";
			public const string RoadHUDHouseLotTooltipComputationToBuild     = "RoadHUD_HouseLot_Tooltip_Computation_ToBuild";
			public const string RoadHUDHouseLotTooltipComputationEmpty       = "RoadHUD_HouseLot_Tooltip_Computation_Empty";
			public const string RoadHUDHouseLotTooltipComputationFull        = "RoadHUD_HouseLot_Tooltip_Computation_Full";
			public const string RoadHUDHouseLotLockedTooltipDescription      = "RoadHUD_HouseLot_Locked_Tooltip_Description";
			public const string RoadHUDHouseTooltipHeaderTitle               = "RoadHUD_House_Tooltip_HeaderTitle";
			public const string RoadHUDHouseTooltipSlotsRecapTitle           = "RoadHUD_House_Tooltip_SlotsRecapTitle";
		}
		
		public static class RunSettings
		{
			/// <summary>
			/// A stem ending in an underscore. "MainMenu_RunSettings_Difficulty_" + X cannot equal
			/// a DifficultyPreset_ key, since that stem has "Preset" where this one has the
			/// underscore.
			/// </summary>
			public const string RunDifficultyNamePrefix = "MainMenu_RunSettings_Difficulty_";
			public const string RunDurationTooltipYears = "MainMenu_RunSettings_DurationTooltip_Years";
			public const string RunPresetNamePrefix = "MainMenu_RunSettings_DifficultyPreset_";
			/// <summary>
			/// Used with the suffix below: RunPresetTooltipDescriptionPrefix + X +
			/// RunPresetTooltipDescriptionSuffix gives
			/// "MainMenu_RunSettings_DifficultyPresetTooltip_X_Description".
			/// </summary>
			public const string RunPresetTooltipDescriptionPrefix = "MainMenu_RunSettings_DifficultyPresetTooltip_";
            public const string RunPresetTooltipDescriptionSuffix = "_Description";
			/// <summary>
			/// A stem ending in an underscore; a system identifier X gives
			/// "MainMenu_RunSettings_System_X".
			/// </summary>
			public const string RunSystemNamePrefix = "MainMenu_RunSettings_System_";
		}

		public static class Satisfaction
		{
			public const string SatisfactionTooltipTitle                     = "SatisfactionTooltip_Title";
			public const string SatisfactionTooltipValue                     = "SatisfactionTooltip_Value";
			public const string SatisfactionTooltipValueDetail               = "SatisfactionTooltip_Value_Detail";
			/// <summary>
			/// Two stems from different families: description text under
			/// SatisfactionTooltip_Description_ and effect text under
			/// SatisfactionEffect_Description_.
			/// </summary>
			public const string SatisfactionDescriptionPrefix                = "SatisfactionTooltip_Description_";
			public const string SatisfactionEffectPrefix                     = "SatisfactionEffect_Description_";
			public const string SatisfactionTooltipLowLevelDescription       = "SatisfactionTooltip_LowLevelDescription";
		}

		public static class Service
		{
			/// <summary>
			/// Three stems, each ending in an underscore, for service name, description and effect
			/// description of an identifier X.
			/// </summary>
			public const string ServiceNamePrefix                            = "Service_Name_";
			public const string ServiceDescriptionPrefix                     = "Service_Description_";
			public const string ServiceTooltipValue                          = "Service_Tooltip_Value";
			public const string ServiceEffectDescriptionPrefix               = "Service_Effect_Description_";
			public const string ServiceTooltipDuration                       = "Service_Tooltip_Duration";
			/// <summary>
			/// This value equals ServiceEffectDescriptionPrefix + "RandomAddTraitServiceEffect", so
			/// it is the effect description stem already joined with that identifier.
			/// </summary>
			public const string ServiceEffectRandomAddTraitDesc              = "Service_Effect_Description_RandomAddTraitServiceEffect";
			public const string ServiceStepTooltipTitleUnder                 = "Service_StepTooltip_Title_Under";
			public const string ServiceStepTooltipTitleBetween               = "Service_StepTooltip_Title_Between";
			/// <summary>
			/// Four category headings for the service tooltip: classes, amenities, traits and
			/// event.
			/// </summary>
			public const string ServiceTooltipClassesCategory                = "Service_Tooltip_Classes_Category";
			public const string ServiceTooltipAmenitiesCategory              = "Service_Tooltip_Amenities_Category";
			public const string ServiceTooltipTraitsCategory                 = "Service_Tooltip_Traits_Category";
			public const string ServiceTooltipEventCategory                  = "Service_Tooltip_Event_Category";
			public const string ServiceTooltipFixed                          = "Service_Tooltip_Fixed";
			public const string ServiceTooltipTemporary                      = "Service_Tooltip_Temporary";
			public const string ServiceTooltipDaysLeft                       = "Service_Tooltip_DaysLeft";
			/// <summary>
			/// These keys use the BuildingAffectService_Tooltip_ stem. SlotEffectDetail has a
			/// separate Delayed variant.
			/// </summary>
			public const string BuildingAffectServiceTooltipTitle            = "BuildingAffectService_Tooltip_Title";
			public const string BuildingAffectServiceTooltipSlotEffect       = "BuildingAffectService_Tooltip_SlotEffect";
			public const string BuildingAffectServiceTooltipSlotEffectDetail = "BuildingAffectService_Tooltip_SlotEffectDetail";
			public const string BuildingAffectServiceTooltipSlotEffectDetailDelayed = "BuildingAffectService_Tooltip_SlotEffectDetailDelayed";
		}

		public static class Stat
		{
			
			/// <summary>
			/// Two stems ending in an underscore; a stat identifier X gives Stat_Name_X and
			/// Stat_Description_X.
			/// </summary>
			public const string StatNamePrefix                               = "Stat_Name_";
			public const string StatDescriptionPrefix                        = "Stat_Description_";
			public const string CharacCommonDescription                      = "Stat_Carac_CommonDescription";
			public const string SkillCommonDescription                       = "Stat_Skill_CommonDescription";
			public const string StatAverageCaracCommonDescription            = "Stat_AverageCarac_CommonDescription";
			public const string StatTooltipBase                              = "Stat_Tooltip_Base";
			public const string StatTooltipTrait                             = "Stat_Tooltip_Trait";
			public const string StatTooltipBuilding                          = "Stat_Tooltip_Building";
			public const string StatTooltipTotal                             = "Stat_Tooltip_Total";
			public const string StatTooltipHealthTotal                       = "Stat_Tooltip_HealthTotal";
			/// <summary>
			/// This value equals StatNamePrefix + "Morale", the same string the stem yields for an
			/// identifier spelled Morale.
			/// </summary>
			public const string StatNameMorale                               = "Stat_Name_Morale";
			public const string StatTooltipEachMonth                         = "Stat_Tooltip_EachMonth";
			public const string StatTooltipRelations                         = "Stat_Tooltip_Relations";
			public const string StatTooltipWork                              = "Stat_Tooltip_Work";
			public const string StatTooltipStaticLost                        = "Stat_Tooltip_StaticLost";
			/// <summary>
			/// This value equals StatNamePrefix + "CaracAverage" and overlaps with the stem in the
			/// same way.
			/// </summary>
			public const string StatNameCaracAverage                         = "Stat_Name_CaracAverage";
			public const string StatAverageCaracTotalValue                   = "Stat_AverageCarac_TotalValue";
			/// <summary>
			/// Health step stems ending in an underscore; a step identifier X gives
			/// Stat_HealthStep_Name_X and Stat_HealthStep_Description_X.
			/// </summary>
			public const string StatHealthStepNamePrefix                     = "Stat_HealthStep_Name_";
			public const string StatHealthStepDescriptionPrefix              = "Stat_HealthStep_Description_";
		}

		public static class Taxes
		{
			/// <summary>
			/// Holds the same stem as CastlePopup.CastlePopupTaxesLevelNamePrefix, although this
			/// member name has no Prefix.
			/// </summary>
			public const string CastlePopupTaxesLevelName                  = "CastlePopupTaxes_LevelName_";
			public const string TaxesTooltipTitle                          = "Taxes_Tooltip_Title"; 
			public const string TaxesTooltipDescription                    = "Taxes_Tooltip_Description"; 
			public const string TaxesTooltipComputationTitle               = "Taxes_Tooltip_Computation_Title"; 
			public const string TaxesTooltipComputationGold                = "Taxes_Tooltip_Computation_Gold"; 
			public const string TaxesTooltipComputationMorale              = "Taxes_Tooltip_Computation_Morale";
			/// <summary>
			/// The All keys use the TaxesTotal_ stem and mirror the single tax keys above under
			/// Taxes_, adding a Morale title.
			/// </summary>
			public const string AllTaxesTooltipTitle                       = "TaxesTotal_Tooltip_Title"; 
			public const string AllTaxesTooltipDescription                 = "TaxesTotal_Tooltip_Description"; 
			public const string AllTaxesTooltipComputationTitle            = "TaxesTotal_Tooltip_Computation_Title"; 
			public const string AllTaxesTooltipComputationGold             = "TaxesTotal_Tooltip_Computation_Gold"; 
			public const string AllTaxesTooltipComputationMorale           = "TaxesTotal_Tooltip_Computation_Morale"; 
			public  const string AllTaxesTooltipMoraleTitle                = "TaxesTotal_Tooltip_Morale_Title";
		}

		public static class Time
		{
			public const string TimeTooltipTitle                             = "Time_Tooltip_Title";
			/// <summary>
			/// A stem ending in an underscore; a month identifier X gives "Time_Month_X".
			/// </summary>
			public const string TimeMonthPrefix                              = "Time_Month_";
			public const string TimeTooltipDescription                       = "Time_Tooltip_Description";
			public const string TimeYearHUD                                  = "Time_YearHUD";
			public const string TimeTooltipSpeed                             = "Time_Tooltip_Speed";
			public const string TimeTooltipComputation                       = "Time_Tooltip_Computation";
		}

		public static class Topic
		{
			/// <summary>
			/// A stem ending in an underscore; a topic identifier X gives "Topic_Name_X".
			/// </summary>
			public const string TopicNamePrefix                              = "Topic_Name_";
      	}

		public static class TownJournal
		{
			/// <summary>
			/// Two journal entry keys under the TownJournal_Entry_ stem.
			/// </summary>
			public const string TownJournalEntryCategoryAndImportance    = "TownJournal_Entry_CategoryAndImportance";
			public const string TownJournalEntrySeparator                = "TownJournal_Entry_Separator";
		}

		public static class Trait
		{
			/// <summary>
			/// Stems ending in an underscore for trait name, description and effect description.
			/// The effect stem uses Trait_Tooltip_EffectDesc_ rather than a Trait_Effect_ form.
			/// </summary>
			public const string TraitNamePrefix                              = "Trait_Name_";
			public const string TraitDescriptionPrefix                       = "Trait_Description_";
			public const string TraitEffectDescriptionPrefix                 = "Trait_Tooltip_EffectDesc_";
			public const string TraitTooltipEffectDuration                   = "Trait_Tooltip_EffectDuration";
			public const string TraitTooltipDuration                         = "Trait_Tooltip_Duration";
			/// <summary>
			/// The value ends in an underscore, so it is a stem even though the member name lacks
			/// Prefix.
			/// </summary>
			public const string TraitTooltipEmphasis                         = "Trait_TooltipEmphasis_";    
			public const string TraitTooltipAspirationLevel                  = "Trait_Tooltip_AspirationLevel";
		}
		
		public static class TraitSource
		{
			/// <summary>
			/// A stem ending in an underscore; a source identifier X gives "TraitSource_Name_X".
			/// </summary>
			public const string TraitSourceNamePrefix                        = "TraitSource_Name_";
		}

		public static class Tutorial
		{
			/// <summary>
			/// A stem for tutorial entries; an identifier X gives "Tutorial_Entry_Description_X".
			/// The other three keys use the TutorialBox_ stem.
			/// </summary>
			public const string TutorialEntryDescriptionPrefix               = "Tutorial_Entry_Description_";
			public const string TutorialBoxClickToClose                      = "TutorialBox_ClickToClose";
			public const string TutorialBoxClickToContinue                   = "TutorialBox_ClickToContinue";
			public const string TutorialBoxSkipSequence                      = "TutorialBox_SkipSequence";
		}

		public static class VillagerCount
		{
			/// <summary>
			/// Bubble keys for four population changes: newborn, death, exile and welcomed
			/// neighbour.
			/// </summary>
			public const string VillagerCountBubbleNewBorn                   = "VillagerCount_Bubble_NewBorn";
			public const string VillagerCountBubbleDeath                     = "VillagerCount_Bubble_Death";
			public const string VillagerCountBubbleExile                     = "VillagerCount_Bubble_Exile";
			public const string VillagerCountBubbleWelcomedNeighbour         = "VillagerCount_Bubble_WelcomedNeighbour";
		}

		public static class VillagerPopup
		{
			/// <summary>
			/// The class holds a single key. Other VillagerPopup_ values live in the Citizen and
			/// Need classes.
			/// </summary>
			public const string VillagerPopupChangeVillagerButtonLabel       = "VillagerPopup_ChangeVillagerButton_Label";
		}

		public static class Work
		{
			/// <summary>
			/// A stem ending in an underscore; a work identifier X gives "Work_Name_X". The ability
			/// tooltip keys use the separate WorkAbilityTooltip_ stem.
			/// </summary>
			public const string WorkNamePrefix                               = "Work_Name_";
			public const string WorkUnemployed                               = "Work_Unemployed";
			public const string WorkAbilityTooltipTitle                      = "WorkAbilityTooltip_Title";
			public const string WorkAbilityTooltipDescription                = "WorkAbilityTooltip_Description";
			public const string WorkAbilityTooltipCharacteristic             = "WorkAbilityTooltip_Characteristic";
			public const string WorkAbilityTooltipSkill                      = "WorkAbilityTooltip_Skill";
			/// <summary>
			/// The value uses the WorkerSlot_Tooltip_ stem even though it is declared in Work
			/// rather than WorkerSlot.
			/// </summary>
			public const string WorkerSlotTooltipAspirationMatch             = "WorkerSlot_Tooltip_AspirationMatch";
		}

		public static class WorkerSlot
		{
			/// <summary>
			/// The value "WorkerSlot_" is also the start of several complete keys here. For
			/// example, UniqueIdPrefix + "GaugeDuration" equals WorkerSlotGaugeDuration.
			/// </summary>
			public const string UniqueIdPrefix                               = "WorkerSlot_";
			public const string WorkerSlotEffectProductionTooltipBase        = "WorkerSlotEffect_ProductionTooltip_Base";
			public const string WorkerSlotEffectProductionTooltipTitle       = "WorkerSlotEffect_ProductionTooltip_Title";
			public const string WorkerSlotEffectProductionTooltipRelationTitle = "WorkerSlotEffect_ProductionTooltip_RelationTitle";
			/// <summary>
			/// Holds the same value as BuildingPopup.WorkerSlotGaugeDuration. The two constants are
			/// independent, so both must change together to stay equal.
			/// </summary>
			public const string WorkerSlotGaugeDuration                      = "WorkerSlot_GaugeDuration";
			public const string WorkerSlotGaugeTooltipTitle                  = "WorkerSlot_GaugeTooltip_Title";
			public const string WorkerSlotCostTooltipDescription             = "WorkerSlot_CostTooltip_Description";
			public const string WorkerSlotCostTooltipTitle                   = "WorkerSlot_CostTooltip_Title";
			public const string WorkerSlotLockTicketsTooltipEmpahasis        = "WorkerSlotLock_Tickets_TooltipEmpahasis";
			public const string WorkerSlotConditionTooltipTitle              = "WorkerSlot_ConditionTooltip_Title";
			public const string WorkerSlotVillagerEffectsTooltipTitle        = "WorkerSlot_VillagerEffects_Tooltip_Title";
			public const string WorkerSlotVillagerEffectsTooltipTimeBeforeNewClass = "WorkerSlot_VillagerEffects_Tooltip_TimeBeforeNewClass";
			public const string WorkerSlotEffectTraitEffectLabel             = "WorkerSlot_EffectTrait_EffectLabel";
			public const string WorkerSlotEffectTraitTooltipTitle            = "WorkerSlot_EffectTrait_Tooltip_Title";
			public const string WorkerSlotEffectServiceTooltipTitle          = "WorkerSlot_EffectService_Tooltip_Title";
			public const string WorkerSlotEffectTooltipTrait                 = "WorkerSlot_Effect_Tooltip_Trait";
			/// <summary>
			/// The illicit slot unlock tooltip has a title and a description under
			/// IllicitWorkerSlot_UnlockTooltip_.
			/// </summary>
			public const string IllicitWorkerSlotUnlockTooltipTitle          = "IllicitWorkerSlot_UnlockTooltip_Title";
			public const string IllicitWorkerSlotUnlockTooltipDescription    = "IllicitWorkerSlot_UnlockTooltip_Description";

			/// <summary>
			/// Three gauge duration tooltip lines, for trait production, relation trait production
			/// and ambiance bonus, all under WorkerSlot_GaugeDurationTooltip_.
			/// </summary>
			public const string WorkerSlotGaugeDurationTooltipTraitProd          = "WorkerSlot_GaugeDurationTooltip_TraitProd";
			public const string WorkerSlotGaugeDurationTooltipRelationTraitProd  = "WorkerSlot_GaugeDurationTooltip_RelationTraitProd";
			public const string WorkerSlotGaugeDurationTooltipAmbianceBonus      = "WorkerSlot_GaugeDurationTooltip_AmbianceBonus";
		}
	}
}
