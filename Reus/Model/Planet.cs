using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Reus.IO;
using Reus.Model.Animals;
using Reus.Model.Aspects;
using Reus.Model.Aura;
using Reus.Model.Civilizations;
using Reus.Model.Civilizations.Challenges;
using Reus.Model.Eggs;
using Reus.Model.Flora;
using Reus.Model.Giants;
using Reus.Model.Missions;
using Reus.Model.Wars;
using Reus.Settings.Model;
using QuaviBex;
using PatchType = Reus.Settings.Model.PatchType;

namespace Reus.Model
{
    public class Planet : INotifyPropertyChanged<PlanetProperties>, ISerializable
    {
        public const float PatchHeight = 3f;
        public const float PathSize = 36.442f;

        public int PlanetPatchCount { get { return (int)Settings.PlanetSize; } }

        public float SeaLevel { get; set; }
        public float HumusAtSeaHeight { get { return SeaLevel - 40f; } }
        public TimeSpan LastCityDestroyed { get; set; }

        public Guid GUID { get; private set; }

        private readonly Reus.Model.Aura.AuraCollection auras;
        private readonly Reus.Model.Animals.AnimalLogic animals;
        private readonly BoulderCollection boulders;
        private readonly ViewItemCollection viewItems;
        private readonly AuroraCollection auroras;
        private readonly CivilizationCollection civilizations;
        private readonly ChallengeCollection challenges;
        private readonly Reus.Model.Eggs.EggCollection eggs;
        private readonly AmbassadorCollection ambassadors;
        private readonly FloraLogic flora;
        private readonly Reus.Model.Aspects.AspectDefinitionDatabase aspects;
        private readonly GiantCollection giants;
        private readonly Reus.Model.Mines.MineLogic mines;
        private readonly NomadCollection nomads;
        private readonly HiderCollection hiders;
        private readonly Surface surface;

        private string[] advertisedUnlocks;
        private int numComets, numDestroyedCities;
        private Parameters parameters;
        private Reus.Model.Missions.Mission mission;
        private float prosperity;
        private float maxProsperity;
        private string levelName;
        private bool isDeserializing;
        private int prosperityTriggerIndex;
        private GameMode gameMode;

        private readonly PropertyChangedEventCollection<PlanetProperties> propertyChangedEvents = new PropertyChangedEventCollection<PlanetProperties>();
        private readonly List<ProsperityTrigger> prosperityTriggers = new List<ProsperityTrigger>();
        private int availableNomads;

        public GameSettings Settings { get; private set; }

        public Planet(Token token, bool fromSaveGame, GameMode mode, GameSettings settings = null)
        {
            FromSaveGame = fromSaveGame;
            isDeserializing = true;
            parameters = ModelSettings.Instance.PlanetParams;
            aspects = ModelSettings.Instance.AspectParams;
            levelName = token["LevelName"].GetValue("");
            GameTime = new TimeSpan(token.GetValue("GameTime", 0L));
            prosperity = token["Prosperity"].GetValue(0f);
            Settings = settings ?? new GameSettings(token);
            SeaLevel = (PathSize * PlanetPatchCount) / ((float)Math.PI * 2f);

            auras = new AuraCollection(this);
            eggs = new EggCollection(this);
            Wars = new WarCollection(this);
            auras = new AuraCollection(this);
            eggs = new EggCollection(this);
            ambassadors = new AmbassadorCollection();
            boulders = new BoulderCollection(this);
            viewItems = new ViewItemCollection();
            auroras = new AuroraCollection(this);
            surface = new Surface(PlanetPatchCount, this);
            giants = new GiantCollection(this);
            civilizations = new CivilizationCollection(this);
            challenges = new ChallengeCollection();
            nomads = new NomadCollection(this);
            hiders = new HiderCollection(this);
            flora = new FloraLogic(this);
            animals = new Reus.Model.Animals.AnimalLogic(this);
            mines = new Reus.Model.Mines.MineLogic(this);
            GUID = Guid.NewGuid();
            WinningCivChallengesInQueue = 0;
            NumDestroyedCities = 0;

            surface.Deserialize(token["Surface"]);
            nomads.Deserialize(token["Nomads"]);
            civilizations.Deserialize(token["Civilizations"]);
            giants.Deserialize(token["Giants"]);
            ambassadors.Deserialize(token["Ambassadors"], this);
            Wars.Deserialize(token["Wars"]);

            CityCount = token.GetValue("CityCount", civilizations.Count);
            availableNomads = token.GetValue("AvailableNomands", 0);

            GUID = token.GetValue("GUID", Guid.NewGuid());
            TimeLimit = new TimeSpan(token.GetValue("TimeLimit", TimeSpan.Zero.Ticks));
            TutorialIndex = -1;

            if (fromSaveGame)
            {
                GameMode = TimeLimit > TimeSpan.Zero ? GameMode.Era : GameMode.Freeplay;
            }
            else
            {
                GameMode = mode;
            }

            this.isDeserializing = false;
        }

        public int AvailableNomads
        {
            get
            {
                return availableNomads;
            }
            set
            {
                if (availableNomads == value)
                {
                    return;
                }
                availableNomads = value > 0 ? value : 0;
                this.propertyChangedEvents.InvokePropertyChanged(this, PlanetProperties.AvailableNomads);
            }
        }

        public int TutorialIndex { get; set; }

        public GameMode GameMode
        {
            get
            {
                return this.gameMode;
            }
            set
            {
                if (this.gameMode == value)
                {
                    return;
                }
                this.gameMode = value;
                this.propertyChangedEvents.InvokePropertyChanged(this, PlanetProperties.GameMode);
            }
        }

        public bool FromSaveGame { get; private set; }

        public Token Serialize()
        {
            var t = new TokenDictionary();
            t.Add("LevelName", levelName);
            t.Add("GameTime", GameTime.Ticks);
            t.Add("Surface", surface);
            t.Add("Nomads", nomads);
            t.Add("Civilizations", civilizations);
            t.Add("Prosperity", prosperity);
            t.Add("Giants", giants);
            t.Add("Ambassadors", Ambassadors);
            t.Add("Wars", Wars);
            t.Add("GUID", GUID);
            t.Add("CityCount", CityCount);
            t.Add("AvailableNomands", availableNomads);

            Settings.Serialize(t);

            if (HasTimeLimit)
            {
                t.Add("TimeLimit", TimeLimit.Ticks);
            }

            return t;
        }

        public bool IsDeserializing { get { return isDeserializing; } }

        public float Prosperity
        {
            get { return prosperity; }
            set
            {
                if (Math.Abs(prosperity - value) <= 0.001f)
                {
                    return;
                }
                var oldVal = this.prosperity;
                prosperity = value;
                if (oldVal < prosperity)
                {
                    while (prosperityTriggerIndex < prosperityTriggers.Count &&
                        prosperityTriggers[prosperityTriggerIndex].Value <= prosperity)
                    {
                        prosperityTriggers[prosperityTriggerIndex++].Trigger();
                    }
                }
                else
                {
                    while (prosperityTriggerIndex > 0 && prosperity < prosperityTriggers[prosperityTriggerIndex - 1].Value)
                    {
                        prosperityTriggers[--prosperityTriggerIndex].UnTrigger();
                    }
                }
                this.propertyChangedEvents.InvokePropertyChanged(this, PlanetProperties.Prosperity);
            }
        }

        public int NumDestroyedCities { get; set; }

        public float MaxProsperity
        {
            get { return maxProsperity; }
            set
            {
                if (Math.Abs(maxProsperity - value) <= 0.001f)
                {
                    return;
                }
                maxProsperity = value;
                this.propertyChangedEvents.InvokePropertyChanged(this, PlanetProperties.MaxProsperity);
            }
        }
        public IEnumerable<float> ProsperityTriggers { get { return prosperityTriggers.Select(t => t.Value); } }
        public int ProsperityLevel { get { return prosperityTriggerIndex; } }

        public void AddProsperityTrigger(float value)
        {
            prosperityTriggers.Add(new ProsperityTrigger(value, (v) =>
                                                                {
                                                                    AvailableNomads++;
                                                                }, (v) =>
                                                                {
                                                                    AvailableNomads--;
                                                                }));
            prosperityTriggers.Sort(Comparer<ProsperityTrigger>.Create((a, b) => a.Value.CompareTo(b.Value)));
            if (value < Prosperity && !FromSaveGame)
            {
                AvailableNomads++;
            }
            prosperityTriggerIndex = prosperityTriggers.TakeWhile(t => t.Value < Prosperity).Count();
            this.propertyChangedEvents.InvokePropertyChanged(this, PlanetProperties.ProsperityTriggers);
        }

        public int WinningCivChallengesInQueue { get; set; }
        public Surface Surface { get { return surface; } }
        public WarCollection Wars { get; private set; }

        public AuraCollection Auras { get { return auras; } }
        public GiantCollection Giants { get { return giants; } }
        public CivilizationCollection Civilizations { get { return civilizations; } }
        public ChallengeCollection Challenges { get { return challenges; } }
        public ViewItemCollection ViewItems { get { return viewItems; } }
        public NomadCollection Nomads { get { return nomads; } }
        public AmbassadorCollection Ambassadors { get { return ambassadors; } }
        public IEnumerable<Ambassador> AllAmbassadors { get { return Ambassadors.Concat(Giants.SelectMany(g => g.Ambassadors)); } }
        public FloraLogic Flora { get { return flora; } }
        public Reus.Model.Animals.AnimalLogic Animals { get { return animals; } }
        public Reus.Model.Mines.MineLogic Mines { get { return mines; } }
        public EggCollection Eggs { get { return eggs; } }
        public BoulderCollection Boulders { get { return boulders; } }
        public AuroraCollection Auroras { get { return auroras; } }
        public AspectDefinitionDatabase Aspects { get { return aspects; } }

        public Mission Mission
        {
            get { return mission; }
            set
            {
                if (mission == value)
                {
                    return;
                }
                mission = value;
                this.propertyChangedEvents.InvokePropertyChanged(this, PlanetProperties.Mission);
            }
        }
        public TimeSpan GameTime { get; set; }
        public bool HasTimeLimit
        {
            get { return GameMode == Reus.Model.GameMode.Era; }
        }

        public TimeSpan TimeLimit { get; set; }

        public event EventHandler<EventArgs> ParametersChanged;

        public Parameters Parameters
        {
            get { return parameters; }
            set
            {
                parameters = value;
                var handler = ParametersChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        public int NumComets
        {
            get { return numComets; }
            set
            {
                if (numComets == (numComets = value))
                {
                    return;
                }
                this.propertyChangedEvents.InvokePropertyChanged(this, PlanetProperties.NumComets);
            }
        }

        public List<OceanInfo> GetAllOceans()
        {
            var oceans = new List<OceanInfo>();
            var starts = new List<Patch>();
            var ends = new List<Patch>();

            var intersections = (IEnumerable<Patch>)Surface;

            if (Surface[0].Type == PatchType.Ocean)
            {
                // Remove patches until there is a land patch
                intersections =
                    Surface.SkipWhile(patch => patch.Type == PatchType.Ocean)
                        .ToList();

                // Find the set that is not wrapped around. We do this by removing patches at the end
                var withoutEndOverlap =
                    Surface.Reverse().SkipWhile(patch => patch.Type == PatchType.Ocean).ToList();

                if (intersections.Count() == 0)
                {
                    starts.Add(Surface[0]);
                    ends.Add(Surface[0]);
                    var info = new OceanInfo
                    {
                        Start = Surface[0],
                        End = Surface[0],
                        OceanLength = this.PlanetPatchCount
                    };
                    oceans.Add(info);
                    return oceans;
                }
                // Find begin of the ocean
                // First water patch after land in the beginning of the set
                starts.Add(withoutEndOverlap.First().Next);

                // Find last water patch
                // Last water patch in the set, just before the beginning of land in the set
                ends.Add(intersections.First().Previous);

                // Find the region of intersection, and work with that
                intersections = intersections.Skip(1).Intersect(withoutEndOverlap).ToList();
            }

            // Find start of ocean
            starts.AddRange(intersections.Where(patch => patch.Type == PatchType.Ocean && !(patch.Previous.Type == PatchType.Ocean)));

            // Find end of ocean
            ends.AddRange(intersections.Where(patch => patch.Type == PatchType.Ocean && !(patch.Next.Type == PatchType.Ocean)));

            for (int i = 0; i < starts.Count; i++)
            {
                var info = new OceanInfo
                {
                    Start = starts[i],
                    End = ends[i]
                };
                if (starts[i].Index <= ends[i].Index)
                {
                    info.OceanLength = ends[i].Index - starts[i].Index + 1;
                }
                else
                {
                    info.OceanLength = Surface.Count - starts[i].Index + ends[i].Index + 1;
                }
                oceans.Add(info);
            }

            return oceans;
        }

        public OceanInfo? GetOceanInfoAtPatch(Patch patch)
        {
            foreach (var ocean in GetAllOceans())
            {
                if (ocean.Start.Index == 0 && ocean.End.Index == 0)
                {
                    return ocean;
                }
                if (ocean.Start.Index > ocean.End.Index)
                {
                    if (patch.Index < ocean.Start.Index &&
                        patch.Index > ocean.End.Index)
                    {
                        continue;
                    }
                    return ocean;
                }

                if (patch.Index >= ocean.Start.Index && patch.Index <= ocean.End.Index)
                {
                    return ocean;
                }
            }
            return null;
        }


        public TimeSpan LastBoostIncrementTime { get; set; }

        public float Distance(Vector2 pos1, Vector2 pos2)
        {
            var diffX = PlanetPatchCount * (pos1.X - pos2.X);
            if (Math.Abs(diffX) > PlanetPatchCount / 2)
            {
                diffX -= Math.Sign(diffX) * PlanetPatchCount;
            }
            var diffY = PatchHeight * (pos1.Y - pos2.Y);
            return (float)Math.Sqrt(diffX * diffX + diffY * diffY) / (float)PlanetPatchCount;
        }

        public static Vector2 SignedDistance(Vector2 pos1, Vector2 pos2)
        {
            var diffX = pos2.X - pos1.X;
            if (Math.Abs(diffX) > 0.5f)
            {
                diffX -= Math.Sign(diffX);
            }
            return new Vector2(diffX, pos2.Y - pos1.Y);
        }

        public static int Distance(Patch patch1, Patch patch2)
        {
            var diffX = patch1.Index - patch2.Index;
            if (Math.Abs(diffX) > patch1.Planet.PlanetPatchCount / 2)
            {
                diffX -= Math.Sign(diffX) * patch1.Planet.PlanetPatchCount;
            }
            return Math.Abs(diffX);
        }

        public int CityCount { get; set; }

        public IPropertyChangedEventCollection<PlanetProperties> PropertyChanged { get { return propertyChangedEvents; } }

        public HiderCollection Hiders { get { return hiders; } }

        public string[] AdvertisedUnlocks
        {
            get { return advertisedUnlocks; }
            set
            {
                advertisedUnlocks = value;
                this.propertyChangedEvents.InvokePropertyChanged(this, PlanetProperties.AdvertisedUnlocks);
            }
        }

        private class ProsperityTrigger
        {
            public ProsperityTrigger(float val, Action<float> trigger, Action<float> untrigger)
            {
                Value = val;
                TriggerAction = trigger;
                DeTriggerAction = untrigger;
            }

            public float Value { get; private set; }
            public Action<float> TriggerAction { get; private set; }
            public Action<float> DeTriggerAction { get; private set; }

            public void Trigger()
            {
                if (TriggerAction != null) { TriggerAction(Value); }
            }

            public void UnTrigger()
            {
                if (DeTriggerAction != null) { DeTriggerAction(Value); }
            }
        }
    }
}
