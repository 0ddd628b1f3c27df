/*
 * Shows the portrait of one ambassador slot, chosen by its zero-based index, for the currently
 * selected giant. Setting SelectedGiant moves the CollectionChanged subscription from the previous
 * giant to the new one and reloads. Any later change to that giant's ambassador list reloads
 * again. LoadAmbassador hides the control when the slot is empty; otherwise it sets the portrait
 * texture and a bold-name tooltip. It relies on the databases and portrait image created in
 * OnLoad, so OnLoad has to run before a giant with an ambassador in this slot is assigned.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using Reus.View.Ambassadors;
using Reus.View.Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Reus.Localization;
using Reus.Model;
using Reus.Model.Giants;
using QuaviBex;
using QuaviBex.Extensions;
using QuaviBex.Graphics;
using QuaviBex.Input;
using QuaviBex.UI;
using QuaviBex.UI.Controls;

namespace Reus.View.UI.Giants {
	internal class AmbassadorControl : UIControl, IRepresentation<Ambassador> {

		/// <summary>
		/// Fixed slot position in the giant's Ambassadors list.
		/// </summary>
		private readonly int index;
		private Giant selectedGiant;
		private Ambassador ambassador;
		private QuaviBex.UI.Controls.Image portrait;
		private RepresentationDefinitionDatabase representationDefinitionDatabase;
		private TextureAtlas portraitAtlas;
		private Dictionary<string, string> giantBuffVisualNames;

		/// <summary>
		/// Gets or sets the <see cref="Giant"/> whose ambassador is shown.
		/// </summary>
		public Giant SelectedGiant {
			get { return this.selectedGiant; }
			set {
				// The handler is removed from the old giant first, so one control never reacts to
				// two giants' lists.
				if (this.selectedGiant != null) {
					this.selectedGiant.Ambassadors.CollectionChanged -= this.OnAmbassadorCollectionChanged;
				}
				this.selectedGiant = value;
				this.selectedGiant.Ambassadors.CollectionChanged += this.OnAmbassadorCollectionChanged;
				this.LoadAmbassador();
			}
		}

		/// <summary>
		/// Every kind of change (add, remove, replace, reset) triggers a full reload, because the
		/// ambassador at this index may have shifted.
		/// </summary>
		private void OnAmbassadorCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
			this.LoadAmbassador();
		}


		public Ambassador Model {
			get { return this.ambassador; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AmbassadorControl"/> class.
		/// </summary>
		/// <param name="index">The zero-based index of the represented <see cref="Ambassador"/>.</param>
		public AmbassadorControl(int index) {
			this.index = index;
		}

		protected override void OnLoad() {
			base.OnLoad();

			var content = this.Screen.Environment.Services.GetService<ContentManager>();
			this.representationDefinitionDatabase = content.Load<RepresentationDefinitionDatabase>("Settings/View/Ambassadors");
			this.portraitAtlas = content.Load<TextureAtlas>("Textures/Icons/Ambassadors/Icons");
			this.giantBuffVisualNames = content.Load<Dictionary<string, string>>("Settings/View/GiantBuffVisualNames");

			this.Children.Add(this.portrait = new QuaviBex.UI.Controls.Image {
			    Style = "GiantUI.Ambassador.Border"
			});
		}

		private void LoadAmbassador() {
			// With index 1, a giant that has one ambassador yields null and the control is hidden.
			// With two ambassadors, it shows the second one.
			this.ambassador = this.selectedGiant.Ambassadors.Count > this.index ? this.selectedGiant.Ambassadors[this.index] : null;
			this.IsVisible = this.ambassador != null;
			if (this.ambassador == null) {
				return;
			}

			var visual = this.representationDefinitionDatabase[this.ambassador.Definition.Visual];
			var sprite = this.portraitAtlas.Sprites[visual.Icon];
			// The level of detail is picked from the control's actual size at the moment the
			// ambassador loads.
			var rect = sprite.GetOptimalLODLevel(this.ActualWidth, this.ActualHeight);

			this.portrait.Texture = rect.Texture;
			this.portrait.SourceRectangle = rect.SourceRectangle;
			this.portrait.Tag = this.ambassador;
			this.portrait.ToolTip = this.BuildTooltip();
		}

		private string BuildTooltip() {
			var visual = this.representationDefinitionDatabase[this.ambassador.Definition.Visual];
			StringBuilder sb = new StringBuilder();
			// The tooltip holds only the localized display name, wrapped in the Bold markup tag.
			sb.AppendFormat("[Bold:{0}]", L.Get(visual.Display, visual.DisplayName));
			return sb.ToString();
		}

		private string BuildBuffString(IEnumerable<Reus.Settings.Model.Ambassadors.AmbassadorBuff> buffs) {
			// Buffs whose modifier is within 0.001 of zero are dropped. Property names are mapped
			// through the visual-name table and fall back to the raw property. The format uses
			// only its third argument, so each entry is just that name, and entries are joined
			// with ", ".
			return string.Join(", ", buffs.Where(buf => Math.Abs(buf.Modifier - 0) > 0.001).Select(buf => {
				string @sign = buf.Modifier > 0 ? "+" : "-";
				string visual;
				if (!this.giantBuffVisualNames.TryGetValue(buf.Property, out visual)) {
					visual = buf.Property;
				}
				return string.Format("{2}", sign, buf.Modifier, visual);
			}));
		}
	}
}
