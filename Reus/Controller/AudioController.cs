/*
 * Drives the music from game state: planet prosperity is copied into the "Prosperity" music
 * parameter, the "Game" prompt begins on the first giant action (or at once for a saved game), and
 * wars switch between the "War" and "Game" prompts.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Reus.Actions;
using Reus.Model;
using Reus.Model.Giants;
using QuaviBex;
using QuaviBex.Audio;

namespace Reus.Controller
{
    public class AudioController
    {
        private readonly Model.Planet planet;
        /// <summary>
        /// Set once the "Game" prompt has begun, so later giant actions don't begin it again.
        /// </summary>
        private bool firstActionPerformed;

        private MusicSystem musicSystem;

        /// <summary>
        /// Whether wars were running at the last war change, so "War" is prompted only on a change
        /// from no wars to some.
        /// </summary>
        private bool hasWar;

        public AudioController(UserActionPump receiveActionPump, Model.Planet planet)
        {
            this.planet = planet;
            musicSystem = Application.Instance.AudioManager.Music;

            receiveActionPump.AddSink<GiantAction>(OnGiantAction);

            planet.Wars.WarAdded += OnWarsChanged;
            planet.Wars.WarRemoved += OnWarsChanged;
            planet.PropertyChanged[PlanetProperties.Prosperity]+=OnProsperityChanged;
            musicSystem.GetParameter("Prosperity").Value = planet.Prosperity;

            // A loaded game doesn't wait for a first giant action, and its war music state is
            // restored straight away.
            if (planet.FromSaveGame)
            {
                firstActionPerformed = true;
                musicSystem.GetPrompt("Game").Begin();
                hasWar = planet.Wars.Count > 0;
                if(hasWar)
                    musicSystem.GetPrompt("War").Prompt();

            }
        }

        private void OnProsperityChanged(object sender, PropertyChangedEventArgs<PlanetProperties> e)
        {
            musicSystem.GetParameter("Prosperity").Value = planet.Prosperity;
        }

        private void OnWarsChanged(object sender, Model.Wars.WarEventArgs e)
        {
            if (planet.Giants.Any(g => g.IsDying || g.IsDead))
            {
                //Suppress them closing at end game.
                return;
            }

            var currentWarCount = planet.Wars.Count;

            // Adding a war while another is running leaves the music alone; only the first war
            // starting or the last one ending changes the prompt.
            if (currentWarCount > 0 && !hasWar)
            {
                musicSystem.GetPrompt("War").Prompt();
            }
            else if(currentWarCount == 0)
            {
                musicSystem.GetPrompt("Game").Prompt();
            }
            
            hasWar = !(currentWarCount == 0);
        }

        private void OnGiantAction(GiantAction obj)
        {
            if (!firstActionPerformed)
            {
                Application.Instance.AudioManager.Music.GetPrompt("Game").Begin();
                firstActionPerformed = true;
            }
        }
    }
}
