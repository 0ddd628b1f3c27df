/*
 * Central store of game-model settings loaded through the content manager: name-generator
 * rulesets, planet and civilization parameters, the flora, animal, mine, aspect, challenge and
 * ambassador databases, the conversation network and per-giant settings. Everything is loaded from
 * the constructor, and the properties are assigned only there. The object is published through the
 * static Instance property, so other code, such as mine deserialization, reaches the definitions
 * without holding a reference.
 */
using System.Collections.Generic;
using Game.Settings.Grammar;
using Microsoft.Xna.Framework.Content;
using Reus.Model.Animals;
using Reus.Model.Aspects;
using Reus.Model.Civilizations.Challenges;
using Reus.Model.Civilizations.Conversations;
using Reus.Model.Flora;
using Reus.Model.Mines;
using Reus.Settings.Model;
using Reus.Settings.Model.Ambassadors;
using Reus.Settings.Model.Giants;
using QuaviBex.Content;

namespace Reus.Model {
    public class ModelSettings {
        private readonly ReferencedContentManager contentManager;

        public ModelSettings(ReferencedContentManager contentManager, IUnlockService unlockService) {
            // Instance is assigned before any content loads, so code running during loading
            // already sees this object, though properties not yet loaded are still null; a later
            // ModelSettings replaces it.
            Instance = this;
            // Created before LoadSettings because LoadGiantSettings adds to it.
            GiantType2Settings = new Dictionary<GiantType, GiantSettings>();
            this.contentManager = contentManager;
            LoadSettings(unlockService);
        }

        public AssetHandle<Parameters> PlanetParams {
            get; private set;
        }

        public FloraAssetDefinitionDatabase FloraDefinitions {
            get; private set;
        }

        public AnimalDefinitionDatabase AnimalDefinitions {
            get; private set;
        }

        public MineDefinitionDatabase MineDefinitions {
            get; private set;
        }

        public AspectDefinitionDatabase AspectParams {
            get; private set;
        }

        public CivilizationParameters CivParams {
            get; private set;
        }

        public CivChallengeDefinitionDatabase ChallengeDefinitions {
            get; private set;
        }

        public AmbassadorDefinitionDatabase AmbassadorDefinitions {
            get; private set;
        }

        public Ruleset CityNamesRuleset {
            get; private set;
        }

        public Ruleset MotivationalRuleset {
            get; private set;
        }

        public Ruleset WarRuleset {
            get; private set;
        }

        public SemanticNetwork ConversationNetwork {
            get; private set;
        }

        public IUnlockService UnlockService {
            get; private set;
        }

        public GiantAbilityParameters GiantAbilityParams {
            get; private set;
        }

        public Dictionary<GiantType, GiantSettings> GiantType2Settings {
            get; private set;
        }

        public static ModelSettings Instance {
            get; private set;
        }

        private void LoadSettings(IUnlockService unlockService) {
            MotivationalRuleset = contentManager.Load<Ruleset>("Settings/Controller/NameGenerator/Motivationals");
            WarRuleset = contentManager.Load<Ruleset>("Settings/Controller/NameGenerator/Wars");
            // Planet parameters, civilization parameters and topics are loaded as swappable
            // handles rather than as plain assets.
            PlanetParams = contentManager.LoadSwapable<Parameters>("Settings/Model/Parameters");
            FloraDefinitions = contentManager.Load<FloraAssetDefinitionDatabase>("Settings/Model/FloraI18n");
            AnimalDefinitions = contentManager.Load<AnimalDefinitionDatabase>("Settings/Model/AnimalsI18n");
            MineDefinitions = contentManager.Load<MineDefinitionDatabase>("Settings/Model/MinesI18n");
            AspectParams = contentManager.Load<AspectDefinitionDatabase>("Settings/Model/Aspects");
            CivParams = (CivilizationParameters) contentManager.LoadSwapable<CivilizationParameters>("Settings/Model/Civilizations");
            ChallengeDefinitions = contentManager.Load<CivChallengeDefinitionDatabase>("Settings/Model/CivChallengesI18n");
            AmbassadorDefinitions = contentManager.Load<AmbassadorDefinitionDatabase>("Settings/Model/Ambassadors");
            CityNamesRuleset = contentManager.Load<Ruleset>("Settings/Controller/NameGenerator/CityNames");
            UnlockService = unlockService;
            AssetHandle<TopicList> topicListHandle = contentManager.LoadSwapable<TopicList>("Settings/Model/Topics");
            LoadConversationNetwork(topicListHandle);
            LoadGiantSettings();
        }

        private void LoadConversationNetwork(AssetHandle<TopicList> topicListHandle) {
            // The loaded topic list is initialized before SemanticNetwork receives it.
            topicListHandle.Asset.Initialize();
            ConversationNetwork = new SemanticNetwork(topicListHandle.Asset);
        }

        /// <summary>
        /// Ability parameters load first, then one settings asset per giant type; Dictionary.Add
        /// throws on a repeated key, so this can only run once per instance.
        /// </summary>
        private void LoadGiantSettings() {
            GiantAbilityParams = contentManager.Load<GiantAbilityParameters>("Settings/Model/Giants/AbilityParameters");

            GiantType2Settings.Add(GiantType.Forest, contentManager.Load<GiantSettings>("Settings/Model/Giants/Forest"));
            GiantType2Settings.Add(GiantType.Ocean, contentManager.Load<GiantSettings>("Settings/Model/Giants/Ocean"));
            GiantType2Settings.Add(GiantType.Rock, contentManager.Load<GiantSettings>("Settings/Model/Giants/Rock"));
            GiantType2Settings.Add(GiantType.Swamp, contentManager.Load<GiantSettings>("Settings/Model/Giants/Swamp"));
        }
    }
}
