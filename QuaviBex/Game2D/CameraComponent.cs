/*
 * Provides a 2D camera that registers with the RenderManager2D service and lazily derives world
 * extents, an orthographic projection and a view frustum. Setters clear validity flags, and each
 * getter recomputes only what is stale, with WorldExtends feeding Projection and Projection
 * feeding the frustum. The view is read directly from the owner's TransformComponent, found in
 * AfterLoad, whose changes only mark the frustum stale.
 */
using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using QuaviBex.Game;
using GameComponent = QuaviBex.Game.GameComponent;
using QuaviBex.Graphics;
using QuaviBex.Graphics.Stereo;

namespace QuaviBex.Game2D
{

	public class CameraComponent : GameComponent, ISceneCamera2D
	{
		/// <summary>
		/// Zoom defaults to 1, and its value lives in the owner's property bag, fetched in
		/// OnAttached, so Zoom works only after attachment.
		/// </summary>
		public static readonly GamePropertyMetadata<float> ZoomPropertyMeta = GamePropertyDatabase.CreateProperty<float>("Zoom", "Layout", "", 1);

		public float Zoom { get { return zoom.Value; } set { zoom.Value = value; } }

		#region Camera Values

		RenderManager2D renderManager;
		TransformComponent transformComponent;
		GameProperty<float> zoom;
		Eye eye;

		ViewFrustrum2D viewFrustrum2D;
		#endregion

		[Browsable(false)]
		public TransformComponent Transform { get; private set; }

		[Browsable(false)]
		public ViewFrustrum2D ViewFrustrum2D
		{
			get
			{
				ValidateViewFrustrum2D();
				return viewFrustrum2D;
			}
			set { viewFrustrum2D = value; }
		}

		protected override void OnAttached()
		{
			zoom = Owner.Properties.Get(ZoomPropertyMeta);
		}

		protected override void OnLoad()
		{
			renderManager = Owner.Environment.Services.GetService<RenderManager2D>();
			if (renderManager != null)
				renderManager.Camera = this;

			ViewFrustrum2D = new ViewFrustrum2D();
		}

		protected override void OnUnload()
		{
			// Clears the slot only while it still points here, so a camera that took the slot
			// later stays in place.
			if (renderManager != null)
				if (renderManager.Camera == this)
					renderManager.Camera = null;
		}

		protected internal override void AfterLoad()
		{
			Transform = Owner.Components.FindComponent<TransformComponent>();

			if (Transform == null)
				throw new Exception("Cannot find View component that is required by the Camera.");

			// Moving the camera changes only the view, so just the frustum is marked stale;
			// projection and extents stay cached.
			Transform.TransformChanged += (sender, args) =>
			{
				viewFrustrumValid = false;
			};

			zoom.Changed += OnZoomChanged;
		}

		void OnZoomChanged(object sender, GamePropertyEventArgs<float> e)
		{
			InvalidateModifiedExtends();
		}

		bool transformValid;
		bool projectionValid;

		Matrix transform;
		Matrix projection;

		void InvalidateModifiedExtends()
		{
			modifiedExtendsValid = false;

			projectionValid = false;

			viewFrustrumValid = false;
		}

		[Browsable(false)]
		Matrix ISceneCamera2D.View { get { return Transform.InverseWorldTransform; } }

		[Browsable(false)]
		public Matrix Projection
		{
			get
			{
				ValidateProjection();
				return projection;
			}
		}

		#region Layout

		float aspectRatio = 1;

		Vector2 extends = new Vector2(1000, 1000);

		public Vector2 LocalExtends
		{
			get { return extends; }
			set { extends = value; InvalidateModifiedExtends(); }
		}

		Vector2 modifiedExtends;
		bool modifiedExtendsValid;

		[Browsable(false)]
		public Vector2 WorldExtends
		{
			get
			{
				ValidateWorldExtends();

				return modifiedExtends;
			}
		}

		private void ValidateProjection()
		{
			if (!projectionValid)
			{
				Vector2 extendsToUse = WorldExtends;

				// An orthographic box centered on the origin spans the world extents with depth 0
				// to 1, preceded by a half-unit shift; for extents (1600, 1000), x runs from -800
				// to 800 and y from -500 to 500.
				projection = Matrix.CreateTranslation(-0.5f, -0.5f, 0) *
				             Matrix.CreateOrthographicOffCenter(
				                 -0.5f * extendsToUse.X, 0.5f * extendsToUse.X,
				                 -0.5f * extendsToUse.Y, 0.5f * extendsToUse.Y,
				                 0, 1);

				projectionValid = true;
			}
		}

		bool viewFrustrumValid;

		/// <summary>
		/// Uses the frustum object created in OnLoad and the Transform found in AfterLoad, and
		/// marks the frustum valid after rebuilding it from view and projection.
		/// </summary>
		public void ValidateViewFrustrum2D()
		{
			if (!viewFrustrumValid)
			{
				viewFrustrum2D.SetViewProjectionMatrix(Transform.InverseWorldTransform, Projection);
			}

			viewFrustrumValid = true;
		}

		[Browsable(false)]
		public float AspectRatio
		{
			get { return aspectRatio; }
			set
			{
				if (value == aspectRatio)
					return;

				aspectRatio = value;

				InvalidateModifiedExtends();
			}
		}

		public Eye Eye
		{
			get { return eye; }
			set
			{
				if (eye != value)
					projectionValid = false;

				eye = value;
			}
		}

		bool resizeToDisplayAspect = true;
		public bool ResizeToDisplayAspectRatio
		{
			get { return resizeToDisplayAspect; }
			set
			{
				if (resizeToDisplayAspect != value)
				{
					InvalidateModifiedExtends();
				}
				resizeToDisplayAspect = value;
			}
		}

		bool resizeDisplayFixedWidth = false;
		public bool ResizeToDisplayFixedWidth
		{
			get { return resizeDisplayFixedWidth; }
			set
			{
				if (resizeDisplayFixedWidth != value)
				{
					InvalidateModifiedExtends();
				}
				resizeDisplayFixedWidth = value;
			}
		}

		/// <summary>
		/// Calculate the size of visible world and adjust horizontal or vertical
		/// (depending if screen is landscape or portrait)
		/// to keep "visible world's" ratio the same as the screen's ratio.
		/// </summary>
		private void ValidateWorldExtends()
		{
			if (modifiedExtendsValid)
				return;

			modifiedExtends = extends;

			// adjust it in case of differences in target ratio and requested.
			if (ResizeToDisplayAspectRatio || ResizeToDisplayFixedWidth)
			{
				// For extents (1000, 1000) and aspect 1.6, inverseAR is 1, so X becomes 1000 * 1.6
				// = 1600; at aspect 0.5, Y becomes 1000 / 0.5 = 2000. Fixed width always
				// recomputes Y from X.
				float inverseAR = extends.Y / extends.X;

				if (inverseAR != aspectRatio)
				{
					if (ResizeToDisplayFixedWidth || aspectRatio < inverseAR)
						modifiedExtends.Y = extends.X * (1 / aspectRatio);
					else
						modifiedExtends.X = extends.Y * aspectRatio;
				}
			}

			// Zoom scales both axes after the aspect fit, so zoom 2 turns (1600, 1000) into (3200,
			// 2000) and shows more of the world.
			modifiedExtends *= Zoom;

			modifiedExtendsValid = true;
		}
		#endregion
		public Vector2 ConvertToWorld(Vector2 screenPosition)
		{
			// Maps a normalized screen point to clip space with Y flipped, so (0, 0) becomes (-1,
			// 1) and (1, 1) becomes (1, -1), then undoes view and projection.
			Vector2 point =
				(screenPosition - new Vector2(0.5f, 0.5f))
				* new Vector2(2, -2);

			Matrix viewProjection = Transform.InverseWorldTransform * Projection;

			Matrix inverseMatrix = Matrix.Invert(viewProjection);

			return Vector2.Transform(point, inverseMatrix);
		}
	}
}
