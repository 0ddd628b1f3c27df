 /*
  * An image that, when pressed, asks the camera controller to move close to a patch and then
  * continues with normal mouse handling. The patch comes from a callback evaluated at each press,
  * so the patch current at that moment is used.
  */
 using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using QuaviBex.Game;
using QuaviBex.Input;
using QuaviBex.UI.Controls;
using Reus.Actions;
using Reus.Model;
using QuaviBex.Animation.Easing;

namespace Reus.View.UI.Giants;

internal class Portrait : Image
{
	readonly Func<Patch> getPatch;
	readonly Reus.View.Common.ICameraController cameraController;

	public Portrait(Func<Patch> getPatch, Reus.View.Common.ICameraController cameraController)
	{
		this.getPatch = getPatch;
		this.cameraController = cameraController;
	}

	protected override bool OnMousePressed(MouseButtons button, bool isDoubleClick)
	{
		cameraController.SetTarget(getPatch(), SetCameraTargetZoom.CloseTo, false, null, null, true);
		return base.OnMousePressed(button, isDoubleClick);
	}
}
