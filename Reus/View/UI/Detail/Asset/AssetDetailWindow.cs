/*
 * Builds a detail window for one patch slot: it shows the asset in that slot or, when the model is
 * null, an empty-slot view with only the patch details, a name and a blank portrait. The
 * constructor looks up the asset's representation and icon. OnLoad builds the child controls and
 * subscribes to asset and patch events, and OnUnload removes those same subscriptions. The health
 * bar and its text follow the asset's health through event handlers. Mine use changes, removal of
 * the asset, a special asset being added, a challenge change or the patch becoming a city center
 * each close the window through Destroy.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Reus.View.Ambassadors;
using Reus.View.Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Reus.Actions;
using Reus.Localization;
using Reus.Model;
using Reus.Model.Mines;
using Reus.View.Nature;
using QuaviBex.Game;
using QuaviBex.UI;
using QuaviBex.UI.Controls;

namespace Reus.View.UI.Detail.Asset
{
    internal class AssetDetailWindow : UIControl, IRepresentation<NatureAsset>
    {
        private readonly UserActionPump actionPump;

        private ProgressBar healthBar;
        private TextBlock healthBarText;
        private ScaleImage portrait;
        private UIControl typeIcon;

        private GameObject representation;
        private Icon icon;
        private ContentManager contentManager;

        public NatureAsset Model { get; private set; }

        public Patch Patch { get; private set; }

        public bool HasAsset { get { return Model != null; } }

        /// <summary>
        /// A null model is allowed and gives the empty-slot view. The representation and icon are
        /// looked up only when an asset is present, so icon stays null otherwise, and every later
        /// use of it is guarded by HasAsset.
        /// </summary>
        public AssetDetailWindow(Patch patch, NatureAsset model, IAssetRepresentationMap<Model.Asset> assetRepresentations, UserActionPump actionPump)
        {
            this.actionPump = actionPump;
            Model = model;
            Patch = patch;

            Style = "DetailWindow";

            if (HasAsset)
            {
                representation = assetRepresentations.GetRepresentationOf(model);
                icon = representation.Components.FindComponent<IIconFactory>().GenerateIcon();
            }
        }

        protected override void OnLoad()
        {
            base.OnLoad();

            contentManager = Environment.Services.GetService<ContentManager>();

            var containerPanel = new StackPanel();
            containerPanel.Style = "DetailWindow.DropDown";

            // The aspect and asset detail controls are stacked above the patch details, which are
            // added for empty slots as well.
            if (HasAsset)
            {
                var assetAndPatchContainer = new StackPanel();
                assetAndPatchContainer.Orientation = Orientation.Vertical;
                assetAndPatchContainer.VisualChildren.Add(new AspectControl(Model));
                assetAndPatchContainer.VisualChildren.Add(new AssetDetailControl(Model, actionPump));
                containerPanel.VisualChildren.Add(assetAndPatchContainer);
            }

            containerPanel.VisualChildren.Add(new PatchDetailControl(Patch));

            Children.Add(containerPanel);

            healthBar = new ProgressBar();
            healthBar.Style = "DetailWindow.HP";

            // The health text block and both health subscriptions exist only when there is an
            // asset, which is why OnHealthChanged and OnMaxHealthChanged can use healthBarText
            // without a null check.
            if (HasAsset)
            {
                healthBar.Maximum = (float)Model.MaxHealth;
                healthBar.Value = Model.Health;

                healthBarText = new TextBlock(BuildHealthBarText());
                healthBarText.Style = "DetailWindow.HP.Text";

                healthBar.Children.Add(healthBarText);

                Model.HealthChanged += OnHealthChanged;
                Model.MaxHealth.PropertyChanged += OnMaxHealthChanged;
            }

            Children.Add(healthBar);

            portrait = new ScaleImage();
            portrait.Style = "DetailWindow.Portrait";
            portrait.Texture = HasAsset ? icon.Texture : null;
            portrait.SourceRectangle = HasAsset ? (Rectangle?)icon.SourceRectangle : null;
            portrait.Padding = new Vector4(11f);
            Children.Add(portrait);

            var labelHolder = new ContentControl();

            string name = String.Empty;
            if (HasAsset)
            {
                // DisplayName is preferred and Name is the fallback; either one is parsed into a
                // localization key before lookup.
                var untranslatedName = Model.Definition.DisplayName ?? Model.Definition.Name;
                name = L.Get(LHelper.Parse(untranslatedName));
            }
            else
            {
                name = L.Get(LK.UIHolderSlotName);
            }

            labelHolder.Content = new RichTextBlock(name);
            labelHolder.Style = "DetailWindow.LabelHolder";

            Children.Add(labelHolder);

            if (HasAsset)
            {
                typeIcon = new UIControl();
                // The style and the tooltip key both come from the asset type's name; the key uses
                // its upper-case form after the UI_ASSETTYPE_ prefix.
                typeIcon.Style = "DetailWindow.TypeIcon." + Model.AssetType;
                typeIcon.ToolTip = L.Get(LHelper.Parse("UI_ASSETTYPE_" + Model.AssetType.ToString().ToUpper()));

                Children.Add(typeIcon);
            }

            // With no asset, Model is null and the cast yields null, so only a real mine asset
            // gets the in-use subscription.
            var mineAsset = Model as MineAsset;

            if (mineAsset != null)
            {
                mineAsset.PropertyChanged[MineProperties.InUse] += OnMineUseChanged;
            }

            // These patch subscriptions are made for empty slots too, so OnUnload removes them
            // unconditionally.
            Patch.Slots.AssetAdded += OnAssetAdded;

            if (HasAsset)
            {
                Model.Removed += OnAssetRemoved;
            }

            Patch.PropertyChanged[PatchProperties.Challenge] += OnChallengeChanged;
            Patch.PropertyChanged[PatchProperties.Owner] += OnOwnerChanged;
        }

        private void OnMineUseChanged(object sender, PropertyChangedEventArgs<MineProperties> e)
        {
            Destroy();
        }

        /// <summary>
        /// A removal flagged as a replacement leaves the window open; only a plain removal of this
        /// window's own asset closes it.
        /// </summary>
        private void OnAssetRemoved(object sender, AssetRemovedEventArgs e)
        {
            if (e.Asset == Model && !e.IsReplacement)
            {
                Destroy();
            }
        }

        private void OnAssetAdded(object sender, AssetAddedEventArgs e)
        {
            if (e.Asset == e.Asset.Patch.SpecialAsset)
            {
                Destroy();
            }
        }

        private void OnChallengeChanged(object sender, PropertyChangedEventArgs<PatchProperties> e)
        {
            Destroy();
        }

        /// <summary>
        /// Owner changes are ignored unless the patch is now a city center.
        /// </summary>
        private void OnOwnerChanged(object sender, PropertyChangedEventArgs<PatchProperties> e)
        {
            if (Patch.IsCityCenter)
            {
                Destroy();
            }
        }

        /// <summary>
        /// Mirrors every subscription made in OnLoad. A missed one would leave the model or the
        /// patch calling handlers on an unloaded window.
        /// </summary>
        protected override void OnUnload()
        {
            base.OnUnload();

            if (HasAsset)
            {
                Model.HealthChanged -= OnHealthChanged;
                Model.MaxHealth.PropertyChanged -= OnMaxHealthChanged;

                Model.Removed -= OnAssetRemoved;
            }

            var mineAsset = HasAsset ? Model as MineAsset : null;

            if (mineAsset != null)
            {
                mineAsset.PropertyChanged[MineProperties.InUse] -= OnMineUseChanged;
            }

            Patch.PropertyChanged[PatchProperties.Challenge] -= OnChallengeChanged;
            Patch.PropertyChanged[PatchProperties.Owner] -= OnOwnerChanged;

            Patch.Slots.AssetAdded -= OnAssetAdded;
        }

        private void OnMaxHealthChanged(object sender, PropertyChangedEventArgs e)
        {
            healthBar.Maximum = (float)Model.MaxHealth;
            healthBarText.Text = BuildHealthBarText();
        }

        private void OnHealthChanged(object sender, EventArgs e)
        {
            healthBar.Value = Model.Health;
            healthBarText.Text = BuildHealthBarText();
        }

        /// <summary>
        /// Both numbers are rounded up before the cast to int. A health of 12.2 out of 40 shows as
        /// "13/40", and a remaining 0.1 still shows as 1, not 0.
        /// </summary>
        private string BuildHealthBarText()
        {
            return String.Format("{0}/{1}", (int)Math.Ceiling(Model.Health), (int)Math.Ceiling((float)Model.MaxHealth));
        }

        /// <summary>
        /// A hit counts only on one of the child controls, so the gaps between them are not part of
        /// the window.
        /// </summary>
        public override bool HitTest(UIControl control, Vector2 position)
        {
            return Children.OfType<UIControl>().Any(child => child.HitTest(control, position));
        }
    }
}
