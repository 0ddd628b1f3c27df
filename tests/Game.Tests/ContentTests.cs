using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework;
using QuaviBex.Content;
using Xunit;

namespace Game.Tests
{
    public class ContentTests
    {
        /// <summary>
        /// The program's own content manager, as Application.Initialize makes it, over the built
        /// content beside the tests, with a graphics device for textures and effects.
        /// </summary>
        internal static ReferencedContentManager NewContentManager()
        {
            var game = new Microsoft.Xna.Framework.Game();
            var graphics = new GraphicsDeviceManager(game);
            ((IGraphicsDeviceManager)graphics).CreateDevice();
            return new ReferencedContentManager(game.Services, "", new[] { "Textures/", "UI/", "Settings/", "Effects/", "Skeletons/", "Particles/", "MainMenu/" });
        }

        internal static string SourceFolder()
        {
            var folder = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(folder, "Game.sln")))
                folder = Path.GetDirectoryName(folder);
            return folder;
        }

        [Fact]
        public void EveryAssetTheStartAndThePreloadListNameLoads()
        {
            // The fixed names that the start (Application, the intro, the main menu and its menus,
            // the credits) and the loading screen's preload list give the content manager.
            var source = SourceFolder();
            var files = new[] { "Application.cs", "IntroScreen.cs", "MainMenu", "Credits" }
                .Select(f => Path.Combine(source, "Reus", f))
                .SelectMany(f => Directory.Exists(f) ? Directory.GetFiles(f, "*.cs") : new[] { f });
            var call = new Regex(@"(?:Load(?:Swapable)?<[^;]*?>\(\s*|LoadContentItem<[^;]*?>\(this\.Content,\s*|SettingsImage\([^,]+,\s*)@?""([^""{]+)""");
            var names = files.SelectMany(f => call.Matches(File.ReadAllText(f)).Select(m => m.Groups[1].Value)).Distinct().ToList();
            Assert.True(names.Count > 150);

            var content = NewContentManager();
            var failures = new List<string>();
            foreach (var name in names)
            {
                try
                {
                    Assert.NotNull(content.Load<object>(name));
                }
                catch (Exception e)
                {
                    failures.Add(name + ": " + e.GetBaseException().Message);
                }
            }
            Assert.True(failures.Count == 0, string.Join("\n", failures));
        }
    }
}
