using System;
using System.Diagnostics;
using Reus.IO;
using Reus.Model.Aspects.Plants;

namespace Reus.Model.Aspects
{
    /// <summary>
    /// Defines a nature aspect that can be attached to a nature asset.
    /// </summary>
    [DebuggerDisplay("{Logic.Name}")]
    public class Aspect : ISerializable
    {
        private NatureAsset asset;

        private IAspectHandle handle;

        /// <summary>
        /// Occurs when the aspect has been activated.
        /// </summary>
        public event EventHandler Activated;

        /// <summary>
        /// Occurs when the aspect has been deactivated.
        /// </summary>
        public event EventHandler Deactivated;

        /// <summary>
        /// Gets the patch this aspect is attached to.
        /// </summary>
        public Patch Patch { get; internal set; }

        /// <summary>
        /// The aspect starts inactive and gets no handle here; Activate or AddedAfterSerialization
        /// create it later.
        /// </summary>
        public Aspect(Patch patch, IAspectHandleProvider logic, TimeSpan activationTime)
        {
            if (patch == null)
                throw new ArgumentNullException("patch");
            Patch = patch;
            Logic = logic;
            IsActive = false;
            ActivationTime = activationTime;
        }

        /// <summary>
        /// Loading rebuilds only the activation time and the logic; Patch and IsActive are restored
        /// by AddedAfterSerialization. A missing time loads as zero, and a logic name absent from
        /// AspectParams fails here.
        /// </summary>
        internal Aspect(Token token)
        {
            ActivationTime = TimeSpan.FromTicks(token.GetValue<long>("ActivationTime", 0L));
            Logic = ModelSettings.Instance.AspectParams[token.GetValue<string>("Logic", "")];
        }

        public Token Serialize()
        {
            var dictionary = new TokenDictionary();
            // A zero activation time is passed as the default, so it can be left out of the saved
            // token; loading falls back to the same zero.
            dictionary.Add("ActivationTime", ActivationTime.Ticks, 0L);
            dictionary.Add("Logic", Logic.Name);
            return dictionary;
        }

        /// <summary>
        /// Call this only after the aspect has an Asset, because the handle is built from
        /// Asset.Planet. An aspect whose activation time has already passed comes back active
        /// without raising Activated.
        /// </summary>
        internal void AddedAfterSerialization(Patch patch)
        {
            Patch = patch;
            IsActive = Patch.Planet.GameTime >= ActivationTime;
            if (IsActive)
                handle = Logic.CreateHandle(this, Asset.Planet);
        }

        /// <summary>
        /// Gets the logic provider for the aspect.
        /// </summary>
        /// <value>The logic provider for the aspect or <c>null</c> if no logic is attached to the aspect.</value>
        public IAspectHandleProvider Logic { get; private set; }

        /// <summary>
        /// Gets the logic handle for this aspect.
        /// </summary>
        public IAspectHandle LogicHandle
        {
            get { return handle; }
        }

        /// <summary>
        /// Gets or sets the nature asset this aspect is attached.
        /// </summary>
        public NatureAsset Asset
        {
            get { return asset; }
            set
            {
                // A live handle holds boosts on the current asset, so moving an active aspect
                // would leave those boosts orphaned.
                if (IsActive && handle != null)
                    throw new InvalidOperationException("Cannot change the asset of a Aspect when it is active.");
                asset = value;
            }
        }

        /// <summary>
        /// Gets the time the aspect needs to become active.
        /// </summary>
        /// <value>The time the aspect to become active.</value>
        public TimeSpan ActivationTime { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the this instance is active.
        /// </summary>
        /// <value><c>true</c> if this instance is active; otherwise, <c>false</c>.</value>
        public bool IsActive { get; private set; }

        /// <summary>
        /// Activates this instance.
        /// </summary>
        public void Activate(Planet planet)
        {
            if (IsActive)
                throw new InvalidOperationException("The aspect is already active.");

            // The handle is created before IsActive is set, so if creating it throws, the aspect
            // stays inactive.
            handle = Logic.CreateHandle(this, planet);
            IsActive = true;

            OnActivated(EventArgs.Empty);
        }

        /// <summary>
        /// Deactivates this instance.
        /// </summary>
        public void Deactivate()
        {
            // Calling this on an inactive aspect does nothing, so it may be called more than once.
            if (IsActive)
            {
                // Destroying the handle removes its boosts before Deactivated is raised, so
                // listeners see values that are already reverted.
                handle.Destroy();
                handle = null;
                IsActive = false;
                OnDeactivated(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Called when the aspect has been activated.
        /// </summary>
        /// <param name="e">The event data.</param>
        private void OnActivated(EventArgs e)
        {
            var handler = Activated;
            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Called when the aspect has been deactivated.
        /// </summary>
        /// <param name="e">The event data.</param>
        private void OnDeactivated(EventArgs e)
        {
            var handler = Deactivated;
            if (handler != null)
                handler(this, e);
        }
    }
}
