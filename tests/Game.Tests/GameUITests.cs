/*
 * Builds the game's UI controls on an 800x600 UIScreen with an in-memory content manager and a
 * minimal theme, then checks what the controls show and which actions they queue. Content serves
 * one TextureAtlas of named sprites and an AbilityDescriptionCollection with one entry per Ability
 * value, and creates any other type empty. Add puts a control on the screen and lays it out. Click
 * feeds the InputManager a mouse click at the control's centre. Tests then read control
 * properties, some by name through Get, and read queued actions after pump.Pump.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using QuaviBex;
using QuaviBex.Collections;
using QuaviBex.Content;
using QuaviBex.Graphics;
using QuaviBex.Input;
using QuaviBex.UI.Controls;
using QuaviBex.UI.Rendering;
using Reus.Actions;
using Reus.Model;
using Reus.Model.Civilizations;
using Reus.Model.Giants;
using Reus.Settings.Model;
using Reus.View.Giants;
using Reus.View.UI;
using Reus.View.UI.Giants;
using Xunit;
using static Game.Tests.ModelFixture;
using AbilityDescription = Reus.View.UI.AbilityDescription;

namespace Game.Tests
{
    /// <summary>
    /// The game's UI on an 800x600 screen with no graphics device, driven through the input manager;
    /// its content comes from memory.
    /// </summary>
    public class GameUITests
    {
        /// <summary>
        /// Absolute path to a TrueType font on the machine running the tests; the theme's default
        /// font points at it.
        /// </summary>
        private const string DejaVuSans = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";

        /// <summary>
        /// Every atlas holds the sprites the UI asks for by name; any other content is made empty.
        /// </summary>
        private class Content : ReferencedContentManager
        {
            /// <summary>
            /// Built once per Content instance, and the same atlas object answers every
            /// TextureAtlas request.
            /// </summary>
            private readonly TextureAtlas atlas = Atlas("Ability_Placeholder", "Disabled/Ability_Placeholder_disabled", "Giant_portraits/rock_giant_portrait",
                "icon_greed_0", "icon_greed_1", "icon_greed_2", "icon_greed_3", "icon_greed_4", "icon_greed_5", "icon_greed_6", "icon_greed_7", "icon_greed_8");

            private readonly AbilityDescriptionCollection abilities = new AbilityDescriptionCollection();

            public Content() : base(new GameServiceContainer(), "", new string[0])
            {
                // One description per Ability enum value, using the enum name as both the name and
                // the single level description.
                var descriptions = Enum.GetValues(typeof(Ability)).Cast<Ability>().Select(a => new AbilityDescription
                {
                    Ability = a,
                    Name = a.ToString(),
                    Descriptions = new AbilityLevelDescriptionCollection { new AbilityLevelDescription { Description = a.ToString() } },
                });
                // The collection is written by name into SerializableDescriptions.
                Set(abilities, "SerializableDescriptions", new CategorizableCollection<AbilityDescription>(descriptions));
            }

            public override T Load<T>(string assetName)
            {
                // The cast through object is needed to turn a concrete type into the generic T.
                if (typeof(T) == typeof(TextureAtlas)) return (T)(object)atlas;
                if (typeof(T) == typeof(AbilityDescriptionCollection)) return (T)(object)abilities;
                // The nonPublic flag lets Activator use a non-public parameterless constructor. A
                // type with no parameterless constructor throws MissingMethodException.
                return (T)Activator.CreateInstance(typeof(T), true);
            }
        }

        /// <summary>
        /// The screen is given this manager, so Click drives the UI by updating it directly.
        /// </summary>
        private readonly InputManager input = new InputManager(new GameServiceContainer(), IntPtr.Zero);
        private readonly UIScreen screen;
        private readonly UserActionPump pump = new UserActionPump();
        private readonly Planet planet = NewPlanet();

        public GameUITests()
        {
            var theme = new Theme();
            // The only texture, named Icons.Abundance, is the icon the patch tooltip stat test
            // passes.
            Set(theme, "Textures", new NamedObjectCollection<ThemeTexture> { Make<ThemeTexture>("Name", "Icons.Abundance") });
            Set(theme, "Tags", new NamedObjectCollection<ThemeTextTag>());
            // The only font, marked default, read from the DejaVuSans path at size 20.
            Set(theme, "Fonts", new NamedObjectCollection<ThemeFont> { Make<ThemeFont>("Name", "Default", "IsDefault", true, "PathOrName", DejaVuSans, "Size", 20f) });
            Set(theme, "Styles", new NamedObjectCollection<ThemeStyle>());

            var renderer = new UIRenderer(null, theme);
            screen = new UIScreen(renderer, new Content(), input, null) { Width = 800, Height = 600 };
            // Set after the screen exists, because the screen itself is built with this renderer.
            renderer.Screen = screen;
        }

        [Fact]
        public void GiantBarShowsTheSelectedGiantsAbilitiesAndAClickQueuesTheSelection()
        {
            var giant = NewGiant();
            var bar = ShowBar(giant);
            var buttons = AbilityButtons(bar);
            // The order the bar is expected to lay out its buttons: signature first, then each
            // colour's sun and moon slot.
            var slots = new[] { AbilitySlot.Signature, AbilitySlot.RedSun, AbilitySlot.RedMoon, AbilitySlot.YellowSun, AbilitySlot.YellowMoon, AbilitySlot.BlueSun, AbilitySlot.BlueMoon };

            // Each button's Model is read by name and compared with the giant's ability in the
            // matching slot.
            Assert.Equal(slots.Select(s => giant.Abilities[s]), buttons.Select(b => (Reus.Model.Giants.GiantAbility)Get(b, "Model")));

            var queued = new List<SelectGiantAbility>();
            pump.AddSink<SelectGiantAbility>(queued.Add);
            // The second button is the RedSun slot, which for this rock giant holds
            // PreciousMetals, as the final assertion checks.
            Click(buttons[1]);
            pump.Pump();

            var action = Assert.Single(queued);
            Assert.Same(giant, action.Giant);
            Assert.Equal(Ability.PreciousMetals, action.Ability);
        }

        [Fact]
        public void CooldownControlFillsWithTheTimePassedWhileNoChargeIsLeft()
        {
            var giant = NewGiant();
            // The first button is the signature slot, which holds RaiseMountain, as read on the
            // next line.
            var cooldown = (RangeBase)Get(AbilityButtons(ShowBar(giant))[0], "CooldownControl");
            var ability = giant.Abilities[Ability.RaiseMountain];
            ability.NumCharges = 0;
            ability.CooldownTime = 10;
            ability.CurrentCooldownTime = 4;

            // With no charge left, the control fills with the time already passed: CooldownTime 10
            // minus CurrentCooldownTime 4 gives 6.
            Update();
            Assert.True(cooldown.IsVisible);
            Assert.Equal(10, cooldown.Maximum);
            Assert.Equal(6, cooldown.Value);

            // With 1 second left, the value becomes 10 - 1 = 9.
            ability.CurrentCooldownTime = 1;
            Update();
            Assert.Equal(9, cooldown.Value);

            // One charge is enough to hide the control.
            ability.NumCharges = 1;
            Update();
            Assert.False(cooldown.IsVisible);
        }

        [Fact]
        public void PatchTooltipStatFollowsTheValueChainOfTheAssetOnThePatch()
        {
            var abundance = new ValueChain(2);
            var stat = Add((UIControl)New("Reus.View.UI.PatchTooltip.PatchValueChainTooltipStat", "Icons.Abundance", abundance, "Abundance", planet.Surface[10]));
            // Adding this modifier to a chain that starts at 2 gives 2 + 3 = 5.
            var symbiosis = new AdditiveValueChainModifier(3, ValueChainModifierPriority.Rule);

            abundance.Add(symbiosis);
            Assert.Equal("5", Get(stat, "Text"));
            // The tooltip names the modifier and its amount while it is in the chain.
            Assert.Contains("On-Patch Symbiosis: 3", (string)stat.ToolTip);

            abundance.Remove(symbiosis);
            Assert.Equal("2", Get(stat, "Text"));
            Assert.DoesNotContain("Symbiosis", (string)stat.ToolTip);

            // With no modifiers left and a starting value of 0, the stat hides itself.
            abundance.InitialValue = 0;
            Assert.False(stat.IsVisible);
        }

        [Fact]
        public void CityListFollowsVillagesAddedAndRemoved()
        {
            var villages = new CivilizationCollection(planet);
            // The list is built by name around the collection and the pump, and keeps one child
            // per village, in the order they were added.
            var list = Add((StackPanel)New("Reus.View.UI.Global.CityCollectionUI", villages, pump));
            var first = Village();
            var second = Village();

            villages.Add(first);
            villages.Add(second);
            Assert.Equal(new[] { first, second }, list.VisualChildren.Select(c => Get(c, "Model")));

            villages.Remove(first);
            Assert.Equal(new[] { second }, list.VisualChildren.Select(c => Get(c, "Model")));
        }

        [Fact]
        public void GreedGrowthMarkerFollowsTheVillagePopulation()
        {
            // The village is on patch 10, and the berries planted next are on patch 12.
            var civ = new Civilization(planet, planet.Surface[10], 10f, "Ur");
            planet.Civilizations.Add(civ);
            var berries = new FloraAssetDefinition { Name = "Berries", Specialization = AssetSpecialization.Fruits, FloraRange = 1, Abundance = 3 };
            // Set is used inline to give the definition an empty requirement array before the
            // plant is spawned.
            planet.Flora.SpawnFloraAsset(Set(berries, "Requirements", new Reus.Model.Requirements.IAssetRequirement[0]), planet.Surface[12], null);
            var marker = Add((UIControl)New("Reus.View.UI.Global.CityGreedGrowthControl", civ));
            Assert.Equal("Growing", marker.VisualState);

            // At a population of 29 the marker stops showing growth.
            civ.Population = 29;
            Assert.Equal("Nothing", marker.VisualState);
        }

        private Giant NewGiant()
        {
            var giant = new Giant(planet, GiantType.Rock, false);
            planet.Giants.Add(giant);
            return giant;
        }

        /// <summary>
        /// A village as the save reader makes it before its data is filled in.
        /// </summary>
        private static Civilization Village()
        {
            // The nonPublic flag selects Civilization's non-public parameterless constructor.
            return (Civilization)Activator.CreateInstance(typeof(Civilization), true);
        }

        /// <summary>
        /// Shows the bar with the giant selected; the bar only asks the giant's view for its model.
        /// </summary>
        private GiantBar ShowBar(Giant giant)
        {
            var bar = Add(new GiantBar(pump, null) { Width = 800, Height = 128 });
            // The view is made without running its constructor and only its Model is set. It is
            // cast to GiantRepresentation to fit the bar's property.
            var view = (GiantRepresentation)RuntimeHelpers.GetUninitializedObject(typeof(SkeletalGiantRepresentation));
            Set(view, "Model", giant);
            bar.GiantRepresentation = view;
            // Layout gives each button the position that Click aims at.
            screen.UpdateLayout();
            return bar;
        }

        private static UIControl[] AbilityButtons(GiantBar bar)
        {
            // Matched by full type name, because the view control shares the name GiantAbility
            // with Reus.Model.Giants.GiantAbility.
            return bar.Children.Cast<UIControl>().Where(c => c.GetType().FullName == "Reus.View.UI.Giants.GiantAbility").ToArray();
        }

        private T Add<T>(T control) where T : UIControl
        {
            screen.Children.Add(control);
            screen.UpdateLayout();
            return control;
        }

        private void Update()
        {
            // A zero total time with 0.1 seconds elapsed is enough for the cooldown control to
            // refresh.
            screen.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.1)));
        }

        private void Click(UIControl control)
        {
            // The centre of the control; one at x 100 with a width of 64 is clicked at x 132.
            var x = (int)(control.ActualX + control.ActualWidth / 2);
            var y = (int)(control.ActualY + control.ActualHeight / 2);
            // The left button goes from released to pressed and back to released. Every other
            // button stays released and the scroll wheel stays at 0.
            foreach (var left in new[] { ButtonState.Released, ButtonState.Pressed, ButtonState.Released })
                input.Update(new KeyboardState(), new MouseState(x, y, 0, left, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released));
        }

        private static TextureAtlas Atlas(params string[] names)
        {
            // TextureAtlas is made through its non-public parameterless constructor.
            var atlas = (TextureAtlas)Activator.CreateInstance(typeof(TextureAtlas), true);
            foreach (var name in names)
            {
                var sprite = new TextureAtlasSprite { Name = name };
                // Each sprite gets a single empty LOD level.
                Set(sprite, "LODLevels", new[] { new TextureAtlasLODLevel() });
                atlas.Sprites.Add(sprite);
            }
            return atlas;
        }
    }
}
