/*
 * Shows one civilization's side of a war: an icon, a strength number, a progress bar and the
 * civilization's name. It works in one of two modes. Offensive mode tracks the civilization's
 * fighting unit, and defensive mode tracks the civilization's own HP and defense. OnLoad picks the
 * mode and subscribes to the matching change events, OnUnload removes them, and
 * OnMilitaryUnitsChanged can switch from offensive to defensive when the unit leaves the war.
 * Every handler ends in UpdateProgressbar.
 */
using System.Collections.Specialized;
using System.Linq;
using Microsoft.Xna.Framework;
using Reus.Model;
using Reus.Model.Civilizations;
using Reus.Model.Wars;
using QuaviBex.UI;
using QuaviBex.UI.Controls;

namespace Reus.View.UI.Global;

internal class WarParticipant : UIControl
{
	readonly War model;
	readonly Civilization civ;
	readonly int index;

	ProgressBar progressBar;
	bool isCurrentlyOffensive;
	MilitaryGuy? army;
	UIControl image;
	TextBlock strengthText;

	public WarParticipant(War model, Civilization civ)
	{
		this.model = model;
		this.civ = civ;
		// The civilization's position among the participants becomes the visual state, so styles
		// can differ per side. A civilization that is not in the list gives -1.
		this.index = model.Participants.ToList().IndexOf(civ);
		this.Style = "WarUI.Stack";
	}

	public override string VisualState => this.index.ToString();

	protected override void OnLoad()
	{
		base.OnLoad();

		this.isCurrentlyOffensive = this.IsCurrentlyOffensive();

		this.image = new ScaleImage
		{
			HorizontalAlignment = HorizontalAlignment.Right,
			VerticalAlignment = VerticalAlignment.Top,
			Margin = new(0f, 0f, 23f, 3f)
		};
		this.Children.Add(this.image);

		this.Children.Add(new ContentControl
		{
			X = 200f,
			Y = 3f,
			Width = 51f,
			Height = 19f,
			ContentStyle = "TextBlock",
			Content = this.strengthText = new TextBlock
			{
				Font = "GlobalUI",
				HorizontalAlignment = HorizontalAlignment.Center,
				VerticalAlignment = VerticalAlignment.Center,
			},  
		});

		if (this.isCurrentlyOffensive)
		{
			this.army = this.model.GetFightingUnit(this.civ);

			// If there is no unit yet, the war's unit list is watched until one appears. If there
			// is a unit, only its HP is watched.
			if (this.army is null)
				this.model.MilitaryUnits.CollectionChanged += this.OnMilitaryUnitsChanged;
			else
				this.army.PropertyChanged[MilitaryGuyProperties.HP] += this.OnMilitaryUnitHPChanged;
		}
		else
		{
			this.civ.PropertyChanged[CivilizationProperties.StatStrength] += this.OnCivHPChanged;
			this.civ.PropertyChanged[CivilizationProperties.MaxHP] += this.OnCivHPChanged;
			this.civ.PropertyChanged[CivilizationProperties.HP] += this.OnDefenseChanged;
			this.civ.PropertyChanged[CivilizationProperties.Army] += this.OnArmyChanged;
		}

		this.progressBar = new ProgressBar();
		this.Children.Add(this.progressBar);
		this.UpdateProgressbar();
		this.Children.Add(new ContentControl
		{
			Style = "WarUI.Name.Holder",
			Content = new TextBlock(this.civ.Name)
			{
				WrapText = true
			},
			Margin = new(24f, 2f, 101f, 13f),
		});
	}

	void OnDefenseChanged(object sender, PropertyChangedEventArgs<CivilizationProperties> e) => 
		this.UpdateProgressbar();

	void OnArmyChanged(object sender, PropertyChangedEventArgs<CivilizationProperties> e) => 
		this.UpdateProgressbar();

	protected override void OnUnload()
	{
		base.OnUnload();
		// Both offensive subscriptions are removed, since either one may be attached.
		if (this.isCurrentlyOffensive)
		{
			if (this.army != null)
				this.army.PropertyChanged[MilitaryGuyProperties.HP] -= this.OnMilitaryUnitHPChanged;
			this.model.MilitaryUnits.CollectionChanged -= this.OnMilitaryUnitsChanged;
		}
		else
		{
			this.civ.PropertyChanged[CivilizationProperties.StatStrength] -= this.OnCivHPChanged;
			this.civ.PropertyChanged[CivilizationProperties.MaxHP] -= this.OnCivHPChanged;
			this.civ.PropertyChanged[CivilizationProperties.HP] -= this.OnDefenseChanged;
			this.civ.PropertyChanged[CivilizationProperties.Army] -= this.OnArmyChanged;
		}
	}

	void OnCivHPChanged(object sender, PropertyChangedEventArgs<CivilizationProperties> e) => 
		this.UpdateProgressbar();

	void OnMilitaryUnitHPChanged(object sender, PropertyChangedEventArgs<MilitaryGuyProperties> e) => 
		this.UpdateProgressbar();

	void OnMilitaryUnitsChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
		// Case one: the tracked unit has left the war, so the control switches to defensive mode
		// and, unless the war is defensive, starts watching the civilization's stats. This branch
		// can only run when the unit was found after loading, because only then is this handler
		// attached.
		if (this.army != null && e.OldItems != null && e.OldItems.Contains(this.army))
		{
			this.isCurrentlyOffensive = false;
			this.army.PropertyChanged[MilitaryGuyProperties.HP] -= this.OnMilitaryUnitHPChanged;
			this.model.MilitaryUnits.CollectionChanged -= this.OnMilitaryUnitsChanged;

			if (!this.model.IsDefensive)
			{
				this.civ.PropertyChanged[CivilizationProperties.StatStrength] += this.OnCivHPChanged;
				this.civ.PropertyChanged[CivilizationProperties.MaxHP] += this.OnCivHPChanged;
				this.civ.PropertyChanged[CivilizationProperties.HP] += this.OnDefenseChanged;
				this.civ.PropertyChanged[CivilizationProperties.Army] += this.OnArmyChanged;
			}
		}
		else if (this.army is null && (this.army = this.model.GetFightingUnit(this.civ)) != null)
		{
			this.army.PropertyChanged[MilitaryGuyProperties.HP] += this.OnMilitaryUnitHPChanged;
		}
		else
			return;

		this.UpdateProgressbar();
	}

	/// <summary>
	/// Requires image, strengthText and progressBar, all of which OnLoad creates before the first
	/// call.
	/// </summary>
	private void UpdateProgressbar()
	{
		this.progressBar.Style = this.isCurrentlyOffensive
			? "WarUI.ProgressBar.Army"
			: "WarUI.ProgressBar.City";

		this.image.Style = this.isCurrentlyOffensive
			? "WarUI.Icon.Offensive"
			: "WarUI.Icon.Defensive";

		this.image.Margin = new(0, 4, 23, 0);

		if (this.isCurrentlyOffensive)
		{
			var unit = this.model.GetFightingUnit(this.civ);
			// An offensive civilization that has not sent its unit shows a full bar and its Army
			// value truncated to an integer, so an Army of 12.7 shows 12.
			if (unit is null)
			{
				this.progressBar.Maximum = 1f;
				this.progressBar.Value = 1f;
				this.strengthText.Text = $"{(int)this.civ.Army}";
				return;
			}
			this.progressBar.Maximum = unit.MaxHP;
			this.progressBar.Value = unit.HP;
			this.strengthText.Text = $"{(int)unit.Strength}";
		}
		else
		{
			this.progressBar.Maximum = this.civ.MaxHP;
			this.progressBar.Value = this.civ.HP;
			this.strengthText.Text = $"{(int)this.civ.CivilizationDefenseStrength}";
		}
	}

	/// <summary>
	/// True when the civilization attacks in this war and either has not sent its unit yet or its
	/// sent unit is still fighting. A sent unit that is gone means defensive mode.
	/// </summary>
	private bool IsCurrentlyOffensive()
	{
		if (this.model.IsOffensive(this.civ))
		{
			var sent = this.model.SentUnit[this.civ];
			if (!sent)
				return true;
			var unit = this.model.GetFightingUnit(this.civ);
			if (unit != null)
				return true;
		}
		return false;
	}
}
