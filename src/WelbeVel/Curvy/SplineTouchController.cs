/*
 * Extends the Curvy spline controller so horizontal drag on a camera touch panel sets the travel
 * speed. Before each base update, in whichever of Update, LateUpdate or FixedUpdate the controller
 * runs, speed is set from the drag and direction from its sign.
 */
using UnityEngine;
using FluffyUnderware.Curvy.Controllers;
using FluffyUnderware.Curvy;
using FluffyUnderware.Curvy.Utils;
using WelbeVel.Utility;
using FluffyUnderware.DevTools;

namespace WelbeVel.Curvy
{
    public class SplineTouchController : SplineController
    {
        [Section("SplineTouch", true, false, 100)]
        public CameraTouchPanel CameraTouchPanel;

        public float MaxSpeed = 30f;

        protected virtual void ControlSpeed()
        {
            if (CameraTouchPanel != null)
            {
                // Speed follows the drag, e.g. DragForce.x 0.5 × 30 = 15; it keeps its last value
                // when no panel is set.
                base.Speed = MaxSpeed * CameraTouchPanel.DragForce.x;
            }
            // Direction is the inverse of the speed sign. Mathf.Sign(0) is 1, so zero speed gives
            // -1.
            base.Direction = (int)Mathf.Sign(base.Speed) * -1;
        }

        protected override void Update()
        {
            if (UpdateIn == CurvyUpdateMethod.Update)
            {
                ControlSpeed();
            }
            base.Update();
        }

        protected override void LateUpdate()
        {
            if (UpdateIn == CurvyUpdateMethod.LateUpdate)
            {
                ControlSpeed();
            }
            base.LateUpdate();
        }

        protected override void FixedUpdate()
        {
            if (UpdateIn == CurvyUpdateMethod.FixedUpdate)
            {
                ControlSpeed();
            }
            base.FixedUpdate();
        }
    }

}
