/*
 * Shows one challenge requirement as wrapping text and picks its visual state from whether the
 * requirement's handle is active. RequirementDetailControl gets its text from an
 * IChallengeInfoProxy. It initializes the proxy on load, copies the proxy's text into its text
 * block on every update, and disposes the proxy on unload. DestroyRequirementDetailControl is one
 * such proxy: it builds its text and tooltip from the name of the civilization the destroy
 * requirement targets.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using QuaviBex.Game;
using QuaviBex.UI;
using QuaviBex.UI.Controls;
using QuaviBex.UI.Rendering;

namespace Reus.View.UI.Detail.Challenge
{
	internal class RequirementDetailControl : UIControl
	{
		private RichTextBlock textBlock;
		private IChallengeInfoProxy proxy;
		
		/// <summary>
		/// The style resolves its images by this state name, so the look switches between
		/// "Completed" and "Pending" as soon as the handle's IsActive flag changes.
		/// </summary>
		public override string VisualState {
			get
			{
				if (proxy.Handle.IsActive)
				{
					return "Completed";
				}
				else
				{
					return "Pending";
				}
			}
		}
		
		public RequirementDetailControl(IChallengeInfoProxy proxy)
		{
			this.proxy = proxy;
			
			Style = "DetailWindow.Challenge.Requirement";
		}

		protected override void OnLoad()
		{
			base.OnLoad();
			
			ContentManager contentManager = Environment.Services.GetService<ContentManager>();
			// The proxy must be initialized before its Text is read for the text block below.
			proxy.Initialize();
			
			textBlock = new RichTextBlock(proxy.Text);
			textBlock.HorizontalAlignment = HorizontalAlignment.Left;
			textBlock.VerticalAlignment = VerticalAlignment.Top;
			textBlock.WrapText = true;
			textBlock.Font = "Game";
			
			Children.Add(textBlock);
		}
		
		protected override void OnUnload()
		{
			base.OnUnload();
			proxy.Dispose();
		}
		
		protected override void OnUpdate(GameTime gameTime)
		{
			// The text is copied from the proxy on every frame, so changes in the requirement's
			// progress appear without rebuilding the control. It is set before the base update so
			// that pass sees the new text.
			textBlock.Text = proxy.Text;
			
			base.OnUpdate(gameTime);
		}
	}
	internal class DestroyRequirementDetailControl : CachedChallengeInfoProxy
	{
		private readonly Reus.Model.Civilizations.Challenges.CivChallenge challenge;
		private readonly Reus.Model.Civilizations.Civilization civ;
		
		private readonly Reus.Model.Civilizations.Civilization targetCiv;
		
		private readonly Reus.Model.Civilizations.Challenges.DestroyRequirement requirement;
		private readonly Reus.Model.Civilizations.Challenges.DestroyRequirement.DestroyRequirementHandle handle;
		
		public DestroyRequirementDetailControl(Reus.Model.Civilizations.Challenges.CivChallenge challenge, Reus.Model.Civilizations.Challenges.DestroyRequirement requirement, Reus.Model.Civilizations.Challenges.ICivChallengeRequirementHandle handle) : base(handle)
		{
			this.challenge = challenge;
			this.civ = challenge.Civilization;
			
			this.requirement = requirement;
			// The handle must be a DestroyRequirementHandle; any other handle type makes this cast
			// throw InvalidCastException in the constructor.
			this.handle = (Reus.Model.Civilizations.Challenges.DestroyRequirement.DestroyRequirementHandle)handle;
			// The target civilization is read once here, and both the tooltip and the text use its
			// name.
			targetCiv = this.handle.TargetCivilization;
		}
		
		/// <summary>
		/// Every value this proxy needs is already set in the constructor, so there is nothing to
		/// prepare and, in Dispose, nothing to release.
		/// </summary>
		public override void Initialize()
		{
		}

		protected override string BuildTooltip()
		{
			return Reus.Localization.L.Get(Reus.Localization.LK.CivilizationRequirementEliminationTooltip, targetCiv.Name);
		}

		protected override string BuildText()
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			builder.AppendFormat(Reus.Localization.L.Get(Reus.Localization.LK.CivilizationRequirementElimination, targetCiv.Name));
			return builder.ToString();
		}

		public override void Dispose()
		{
		}
	}
}
