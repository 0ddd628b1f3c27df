/*
 * Manages the views of the planet's mines by passing its mine collection to the ModelManager base.
 * On load it registers itself as a service so other objects can look it up.
 */
using System;
using Reus.View.Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Reus.Model;
using Reus.Model.Mines;
using QuaviBex;
using QuaviBex.Animation;
using QuaviBex.Collections;
using QuaviBex.Extensions;
using QuaviBex.Game;
using QuaviBex.Game2D;
using QuaviBex.Graphics;

namespace Reus.View.Nature.Mines
{
    /// <summary>
    /// Provides a base class for managing mine representations
    /// in a view.
    /// </summary>
    public class MineRepresentationManager : ModelManager<MineAsset, MineRepresentation>
    {
        public MineRepresentationManager(Planet planet)
            : base(planet.Mines.Mines)
        {
            Name = "Planet.MinesRepresentation";
        }

        protected override void OnLoad()
        {
            base.OnLoad();
            // Registered after the base load, so the service is available only from this point on.
            this.Environment.Services.AddService<MineRepresentationManager>(this);
        }
    }
}
