/*
 * Event arguments carrying a SetCameraTargetResult, which is set once in the constructor and is
 * read-only afterwards.
 */
using System;
using Reus.Actions;

namespace Reus.View
{
    internal class CameraControllerReachedTarget : EventArgs
    {
        public CameraControllerReachedTarget(SetCameraTargetResult result)
        {
            Result = result;
        }

        public SetCameraTargetResult Result { get; private set; }
    }
}
