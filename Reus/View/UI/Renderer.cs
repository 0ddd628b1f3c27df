/*
 * Draws the game's own UI controls on top of the generic UI renderer, using a theme and a shader
 * effect loaded in the constructor. The renderer registers named render callbacks. Each callback
 * draws the control's non-overlay theme images, then its children, then its overlay images, so
 * overlays always end up on top. The giant-ability callback adds the icon, hover, lock, level
 * badge and hotkey badge. The cooldown callback interrupts the sprite batch to draw its indicator
 * through a shader technique. The glow callback pulses the scale of the image named "Glow" over
 * time.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using QuaviBex;
using QuaviBex.Content;
using QuaviBex.Font;
using QuaviBex.Game;
using QuaviBex.Graphics;
using QuaviBex.UI;
using QuaviBex.UI.Controls;
using QuaviBex.UI.Rendering;
using Reus.View.Common;
using Reus.View.UI.Controls;
using Reus.View.UI.Giants;

namespace Reus.View.UI
{
	public class Renderer : UIRenderer
	{
		private readonly ReferencedContentManager contentManager;
		private readonly Effect customEffects;

		public Renderer(GraphicsDevice graphicsDevice, ReferencedContentManager contentManager)
			: base(graphicsDevice)
		{
			this.contentManager = contentManager;
			ThemeAsset = contentManager.LoadSwapable<Theme>("UI/Theme");
            // This effect is kept for the renderer's lifetime and is handed to the sprite batch
            // only while a cooldown indicator is drawn.
            customEffects = (Effect)contentManager.LoadSwapable<Effect>("Effects/UI");
		}
		
		protected override void InitializeDefaultRenderCallbacks()
		{
			// The base defaults are registered first, and the game-specific callbacks are added
			// next to them under their own style names.
			base.InitializeDefaultRenderCallbacks();
			RenderCallbacks.Add("CooldownControl", RenderCooldownControl);
			RenderCallbacks.Add("GlowControl", RenderGlowControl);
			RenderCallbacks.Add("GiantAbility", RenderGiantAbility);
			RenderCallbacks.Add("FancyButton", RenderFancyButton);
		}
		
		private void RenderGiantAbility(UIRenderContext context)
		{
			RenderImages(context, false);
			
			GiantAbility control = context.Control as GiantAbility;
			if (control != null && control.Model != null)
			{
				Settings.Model.AbilitySlot slot = control.Slot;
				Font font = GetFont("Game");
				
				RectangleF contentBounds = UIRenderer.GetContentBounds(control);
				float hoverOpacity = control.HoverOpacity;
				
				RectangleF levelUpBounds = UIRenderer.GetContentBounds(control);
				levelUpBounds.X -= 12f;
				levelUpBounds.Y -= 12f;
				levelUpBounds.Width += 24f;
				levelUpBounds.Height += 24f;
				
				// The hotkey badge is coloured only for an ability that has charges and is not
				// locked. Any other ability gets the disabled badge.
				bool hasHotkey = control.Model.HasCharges && !control.Model.IsLocked;
				float uiScale = Screen.UIScale;
				
				// The level of detail is chosen from the on-screen size, which is the content size
				// times the transform scale. A 64-unit icon at scale 2 therefore asks for a
				// 128-pixel level.
				TextureAtlasLODLevel optimalLODLevel = control.Icon.GetOptimalLODLevel(UIRenderer.GetContentBounds(control).Size * context.RenderTransform.Scale);
				context.RenderTransform.Draw(SpriteBatch, optimalLODLevel.Texture, UIRenderer.GetContentBounds(control), optimalLODLevel.SourceRectangle, context.ForeColor * context.Opacity);
				
				// Children render after the icon and before the badges, so the lock, level and
				// hotkey badges are drawn over them.
				foreach (UIControl child in control.Children.OfType<UIControl>())
				{
					child.Render(context.ControlContext);
				}
				
				BeginBatch();
				
				if (hoverOpacity > 0)
				{
					context.RenderTransform.Draw(SpriteBatch, Theme.Textures["GiantAbility.Hover"].Texture, UIRenderer.GetContentBounds(control), null, context.ForeColor * context.Opacity * hoverOpacity);
				}
				
				if (control.Model.IsLocked)
				{
					Texture2D texture = Theme.Textures["GiantAbility.Lock"].Texture;
					// This centres the lock in the content area. With 64×64 bounds and a 32×32
					// texture, the lock is drawn 16 units in from the top-left corner.
					context.RenderTransform.Draw(SpriteBatch, texture, contentBounds.Location + (new Vector2(contentBounds.Width, contentBounds.Height) - new Vector2(texture.Width, texture.Height)) * 0.5f, context.ForeColor * context.Opacity);
				}
				
				// The level badge is shown only for an ability in a real slot that is not locked.
				// The unnamed slot (None) never gets one.
				if (slot != Settings.Model.AbilitySlot.None && !control.Model.IsLocked)
				{
					string levelString = control.Model.Level.ToString(System.Globalization.CultureInfo.InvariantCulture);
					// Text width is divided by the UI scale to bring it into layout units. The
					// line height is used as it is.
					Vector2 levelStringSize = new Vector2(font.MeasureWidth(levelString) / uiScale, font.LineHeight);
					// The level text is centred horizontally, and its vertical middle sits just
					// below the bottom edge. For a content height of 64 and a line height of 20,
					// the y offset is 64 − 10 + 1 = 55.
					Vector2 levelStringOffset = new Vector2((contentBounds.Width - levelStringSize.X) * 0.5f, contentBounds.Height - levelStringSize.Y * 0.5f + 1f);
					string popTexture = "";
					// Each colour's sun and moon slots share one badge texture. An ability without
					// charges uses the disabled badge whatever its slot.
					if (control.Model.HasCharges)
					{
						switch (slot)
						{
							case Settings.Model.AbilitySlot.RedSun:
							case Settings.Model.AbilitySlot.RedMoon:
								popTexture = "GiantAbility.LevelPop";
								break;
							case Settings.Model.AbilitySlot.YellowSun:
							case Settings.Model.AbilitySlot.YellowMoon:
								popTexture = "GiantAbility.LevelWealth";
								break;
							case Settings.Model.AbilitySlot.BlueSun:
							case Settings.Model.AbilitySlot.BlueMoon:
								popTexture = "GiantAbility.LevelTech";
								break;
							default:
								break;
						}
					}
					else
					{
						popTexture = "GiantAbility.LevelDisabled";
					}
					Texture2D texture = Theme.Textures[popTexture].Texture;

					// The badge is centred on the measured level text and shifted 1 unit to the
					// right.
					context.RenderTransform.Draw(SpriteBatch, texture, new RectangleF(contentBounds.Location.X + levelStringOffset.X + (levelStringSize.X - texture.Width) * 0.5f + 1f, contentBounds.Location.Y + levelStringOffset.Y + (levelStringSize.Y - texture.Height) * 0.5f, texture.Width, texture.Height), null, context.ForeColor * context.Opacity);
					context.RenderTransform.DrawString(SpriteBatch, font, levelString, levelStringOffset + contentBounds.Location, context.ForeColor * context.Opacity);
				}
				{
					// This block runs for every ability, locked ones included. hotkeyString stays
					// null when no key is bound, and the ?? "" below then measures and draws an
					// empty string.
					string hotkeyString = null;
					Microsoft.Xna.Framework.Input.Keys hotkey = control.Hotkey;
					if (hotkey != Microsoft.Xna.Framework.Input.Keys.None)
					{
						hotkeyString = hotkey.ToString();
					}
					
					string super = "";
					if (hasHotkey)
					{
						switch (slot)
						{
							case Settings.Model.AbilitySlot.RedSun:
							case Settings.Model.AbilitySlot.RedMoon:
								super = "GiantAbility.HotKeyPop";
								break;
							case Settings.Model.AbilitySlot.YellowSun:
							case Settings.Model.AbilitySlot.YellowMoon:
								super = "GiantAbility.HotKeyWealth";
								break;
							case Settings.Model.AbilitySlot.BlueSun:
							case Settings.Model.AbilitySlot.BlueMoon:
								super = "GiantAbility.HotKeyTech";
								break;
							// The None slot gets its own badge only when it has a hotkey.
							// Otherwise it falls to the disabled badge like the others.
							case Settings.Model.AbilitySlot.None:
								super = "GiantAbility.HotKeySig";
								break;
							default:
								break;
						}
					}
					else
					{
						super = "GiantAbility.HotKeyDisabled";
					}
					Texture2D texture = Theme.Textures[super].Texture;
					
					Vector2 hotkeyStringSize = new Vector2(font.MeasureWidth(hotkeyString ?? "") / uiScale, font.LineHeight);
					// The badge sits in the top-right corner of the content area, and the hotkey
					// text is centred inside the badge.
					Vector2 hotkeyStringOffset = new Vector2(contentBounds.Right - texture.Width, contentBounds.Top);
					
					context.RenderTransform.Draw(SpriteBatch, texture, hotkeyStringOffset, context.ForeColor * context.Opacity);
					context.RenderTransform.DrawString(SpriteBatch, font, hotkeyString ?? "", hotkeyStringOffset + (new Vector2(texture.Width, texture.Height) - hotkeyStringSize) * 0.5f, context.ForeColor * context.Opacity);
				}
			}
			
			RenderImages(context, true);
		}
		
		private void RenderCooldownControl(UIRenderContext context)
		{
			UIControl control = context.Control;
			ThemeImage indicatorImage = null;
			
			ThemeState state = context.State;
			if (state != null)
			{
				foreach (ThemeImage image in state.Images)
				{
					// The image named "Indicator" is held back rather than drawn here, because it
					// may need the cooldown shader. Overlays are left for the RenderImages call at
					// the end.
					if (image.Name == "Indicator")
					{
						indicatorImage = image;
					}
					else if (!image.IsOverlay)
					{
						RenderImage(context.RenderTransform, UIRenderer.GetActualBoundsRounded(control), image, context.Opacity);
					}
				}
			}
			
			CooldownControl cool = control as CooldownControl;
			
			if (indicatorImage != null && cool != null)
			{
				RectangleF ActualBounds = cool.ActualBounds;
				// The cooldown is normalized to 0–1. For example, Minimum 0, Maximum 10 and Value
				// 4 give 0.4. An empty or inverted range counts as 1, which draws the indicator
				// plainly.
				float cooldownValue = cool.Maximum <= cool.Minimum ? 1f : (cool.Value - cool.Minimum) / (cool.Maximum - cool.Minimum);
				
				if (cooldownValue < 1f)
				{
					// The current batch must end before EffectOverride is set, so only the
					// indicator's batch uses the cooldown technique.
					EndBatch();
					
					EffectOverride = customEffects;
					EffectOverride.CurrentTechnique = EffectOverride.Techniques["CooldownTechnique"];
					EffectOverride.Parameters["CooldownValue"].SetValue(cooldownValue);
					EffectOverride.Parameters["CooldownOffset"].SetValue(cool.Offset);
					
					// The shader gets the centre of the control in screen space, which is the
					// bounds centre passed through the render transform.
					EffectOverride.Parameters["RenderTransformOrigin"].SetValue(context.RenderTransform.TransformPoint(ActualBounds.Location + new Vector2(ActualBounds.Width * 0.5f, ActualBounds.Height * 0.5f)));
					
					// This maps viewport pixels to clip space, with y growing downward and a
					// half-pixel shift.
					EffectOverride.Parameters["MatrixTransform"].SetValue(
						Matrix.CreateTranslation(-0.5f, -0.5f, 0f) *
						Matrix.CreateOrthographicOffCenter(0, GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height, 0f, 0f, 1f)
					);
					
					BeginBatch();
					
					RenderImage(context.RenderTransform, ActualBounds, indicatorImage, context.Opacity);
					
					EndBatch();
					
					// The override is cleared and a fresh batch is begun, so children and overlays
					// draw with the default effect.
					EffectOverride = null;
					BeginBatch();
				}
				else
				{
					RenderImage(context.RenderTransform, ActualBounds, indicatorImage, context.Opacity);
				}
			}
			
			foreach (UIControl child in control.Children)
			{
				child.Render(context.ControlContext);
			}
			
			RenderImages(context, true);
		}
		
		private void RenderFancyButton(UIRenderContext context)
		{
			// The cast throws if a control that is not a FancyButton uses this style.
			FancyButton button = (FancyButton)context.Control;
			RectangleF actualBounds = UIRenderer.GetActualBoundsRounded(context.Control);
			
			foreach (ThemeImage image in context.State.Images)
			{
				if (!image.IsOverlay)
				{
					// Images named "Hover" fade with the button's hover opacity, and "Active"
					// images are hidden while the button is not active. The same rules are applied
					// again in the overlay pass below.
					float imageOpacity = image.Name == "Hover" ? button.HoverOpacity : 1f;
					if (image.Name == "Active" && !button.IsActive)
					{
						imageOpacity = 0f;
					}
					
					RenderImage(context.RenderTransform, actualBounds, image, context.Opacity * imageOpacity);
				}
			}
			
			foreach (UIControl child in context.Control.Children)
			{
				child.Render(context.ControlContext);
			}
			
			foreach (ThemeImage image in context.State.Images)
			{
				if (image.IsOverlay)
				{
					float imageOpacity = image.Name == "Hover" ? button.HoverOpacity : 1f;
					if (image.Name == "Active" && !button.IsActive)
					{
						imageOpacity = 0f;
					}
					
					RenderImage(context.RenderTransform, actualBounds, image, context.Opacity * imageOpacity);
				}
			}
		}
		
		private void RenderGlowControl(UIRenderContext context)
		{
			// The glow repeats every 1 second, and its scale swings between 1 and 1.5.
			RenderImagesWithGlow(context, false, 1.0, 1f, 1.5f);
			
			foreach (UIControl child in context.Control.Children)
			{
				child.Render(context.ControlContext);
			}
			
			RenderImagesWithGlow(context, true, 1.0, 1f, 1.5f);
		}

		private void RenderImagesWithGlow(UIRenderContext context, bool renderOverlay, double ScalePeriod, float ScaleMinSize, float ScaleMaxSize)
		{
			RectangleF actualBounds = UIRenderer.GetActualBoundsRounded(context.Control);
			foreach (ThemeImage image in context.State.Images)
			{
				if (image.IsOverlay == renderOverlay)
				{
					if (image.Name == "Glow")
					{
						// This is a triangle wave over game time. With a period of 1 and a total
						// time of 1.25, the time modulo 2 is 1.25, which is above 1, so the phase
						// reverses to 1 − 0.25 = 0.75. The scale therefore grows during one period
						// and shrinks during the next.
						double totalTime = Screen.GameTime.TotalSeconds;
						double timeInPeriod = totalTime % ScalePeriod;
						
						if ((totalTime % (ScalePeriod * 2)) > ScalePeriod)
						{
							timeInPeriod = ScalePeriod - timeInPeriod;
						}
						
						var easing = new QuaviBex.Animation.Easing.QuadraticEase(QuaviBex.Animation.Easing.EasingMode.InOut);
						// The quadratic in-out ease smooths the turns. An eased factor of 0.5
						// gives a scale of Lerp(1, 1.5, 0.5) = 1.25.
						float easeFactor = easing.Ease((float)(timeInPeriod / ScalePeriod));
						
						// The bounds size and top-left corner are moved into screen space so that
						// the extra transform, with its (0.5, 0.5) argument and eased scale, is
						// built in the same space as the context transform it is combined with.
						Vector2 vSize = context.RenderTransform.TransformVector(new Vector2(actualBounds.Width, actualBounds.Height));
						
						RenderImage(
							context.RenderTransform * new RenderTransform(
							    context.RenderTransform.TransformPoint(new Vector2(actualBounds.X, actualBounds.Y)),
							    vSize.X, vSize.Y,
								new Vector2(0.5f, 0.5f),
								new Vector2(MathHelper.Lerp(ScaleMinSize, ScaleMaxSize, easeFactor)),
								0f,
								Vector2.Zero
							),
							actualBounds, 
							image, 
							context.Opacity
						);
					}
					else
					{
						// Images other than "Glow" on this pass are drawn with the unchanged
						// transform.
						RenderImage(context.RenderTransform, actualBounds, image, context.Opacity);
					}
				}
			}
		}
	}
}
