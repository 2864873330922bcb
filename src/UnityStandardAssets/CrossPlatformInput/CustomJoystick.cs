/*
 * Turns pointer presses and drags on an on-screen stick into steering and throttle or brake
 * values. Pointer handlers move the stickMovement knob within a circle of radius MovementRange
 * around startPos and pass its position to UpdateAxes. UpdateAxes scales that offset into
 * _vertical and _horizontal. Update sends those two fields to EventManager every frame, so the
 * last values keep going out until release or disable zeroes them.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityStandardAssets.CrossPlatformInput
{
    public class CustomJoystick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        public enum AxisOption
        {
            // Options for which axes to use
            Both = 0, // Use both
            OnlyHorizontal = 1, // Only horizontal
            OnlyVertical = 2 // Only vertical
        }

        public float MovementRange = 100;
        public float deadzone;
        public AxisOption axesToUse = AxisOption.Both;
        /// <summary>
        /// Centre of the stick, taken from this transform in Start and again on every pointer
        /// press.
        /// </summary>
        Vector3 startPos;
        Vector3 initTouchPos;
        public Transform stickMovement;

        public bool useHighlights;
        public Image highlightUp;
        public Image highlightDown;
        public Image highlightLeft;
        public Image highlightRight;
        public Color highlightColor = Color.white;

        private bool useX; // Toggle for using the x axis
        private bool useY; // Toggle for using the Y axis

        public bool invertX;
        public bool invertY;

        private CrossPlatformInputManager.VirtualAxis horizontalVirtualAxis; // Reference to the joystick in the cross platform input
        private CrossPlatformInputManager.VirtualAxis verticalVirtualAxis; // Reference to the joystick in the cross platform input

        protected float _vertical;
        protected float _horizontal;

        // Use this for initialization
        void Start()
        {
            this.startPos = this.transform.position;

            this.CreateVirtualAxes();
        }

        /// <summary>
        /// Takes the offset of value from startPos, flips y and divides by MovementRange. Example
        /// with range 100: a knob 50 right and 80 up gives (-0.5, 0.8), so _vertical becomes 0.5
        /// and _horizontal 0.8. The deadzone is compared with these scaled values, so a deadzone of
        /// 0.1 means 10 percent of the range.
        /// </summary>
        void UpdateAxes(Vector3 value)
        {
            Vector3 returnValue = this.startPos - value;
            returnValue.y = -returnValue.y;
            returnValue = returnValue / this.MovementRange;

            if (useX)
            {
                if (Mathf.Abs(returnValue.x) > this.deadzone)
                {
                    this._vertical = invertX ? returnValue.x : -returnValue.x;
                }
                else
                {
                    this._vertical = 0;
                }

                // The left highlight lights when the knob is left of centre and the right one when
                // it is right. Alpha equals the scaled offset.
                if (useHighlights)
                {
                    if (highlightLeft != null)
                    {
                        highlightLeft.color = new Color(highlightColor.r, highlightColor.g, highlightColor.b, returnValue.x > 0 ? Math.Abs(returnValue.x) : 0);
                    }
                    if (highlightRight != null)
                    {
                        highlightRight.color = new Color(highlightColor.r, highlightColor.g, highlightColor.b, returnValue.x < 0 ? Math.Abs(returnValue.x) : 0);
                    }
                }
            }
            if (useY)
            {
                if (Mathf.Abs(returnValue.y) > this.deadzone)
                {
                    this._horizontal = invertY ? -returnValue.y : returnValue.y;
                }
                else
                {
                    this._horizontal = 0;
                }

                if (useHighlights)
                {
                    if (highlightUp != null)
                    {
                        highlightUp.color = new Color(highlightColor.r, highlightColor.g, highlightColor.b, returnValue.y > 0 ? Math.Abs(returnValue.y) : 0);
                    }
                    if (highlightDown != null)
                    {
                        highlightDown.color = new Color(highlightColor.r, highlightColor.g, highlightColor.b, returnValue.y < 0 ? Mathf.Abs(returnValue.y) : 0);
                    }
                }
            }
        }

        /// <summary>
        /// Positive _horizontal goes out as throttle. Zero or negative goes out as brake with the
        /// sign removed, so a centred stick sends a brake of 0 every frame.
        /// </summary>
        protected void Update()
        {
            if (this._horizontal > 0)
            {
                EventManager.UpdateThrottleInputChanged(this._horizontal);
            }
            else
            {
                EventManager.UpdateBrakeInputChanged(-this._horizontal);
            }
            EventManager.UpdateSteeringInputChanged(this._vertical);
        }

        private void CreateVirtualAxes()
        {
            // set axes to use
            useX = (axesToUse == AxisOption.Both || axesToUse == AxisOption.OnlyHorizontal);
            useY = (axesToUse == AxisOption.Both || axesToUse == AxisOption.OnlyVertical);
        }

        public void OnDrag(PointerEventData data)
        {
            Vector3 newPos = Vector3.zero;

            if (useX)
            {
                // The int cast drops fractional pixels. A disabled axis stays 0, which keeps the
                // knob on the other axis line.
                int delta = (int)(data.position.x - startPos.x);
                newPos.x = delta;
            }

            if (useY)
            {
                int delta = (int)(data.position.y - startPos.y);
                newPos.y = delta;
            }
            // ClampMagnitude limits the offset to a circle of radius MovementRange before it is
            // added back onto startPos.
            stickMovement.position = Vector3.ClampMagnitude(new Vector3(newPos.x, newPos.y, newPos.z), MovementRange) + startPos;

            UpdateAxes(stickMovement.position);
        }

        public void OnPointerUp(PointerEventData data)
        {
            // Recentring and passing startPos gives a zero offset, which sets both values to 0.
            stickMovement.position = startPos;
            UpdateAxes(startPos);
        }

        public void OnPointerDown(PointerEventData data)
        {
            // Re-read on each press so the centre follows the joystick if it has moved since
            // Start.
            startPos = this.transform.position;

            Vector2 posnew = new Vector2(data.position.x - startPos.x, data.position.y - startPos.y);
            stickMovement.position = Vector3.ClampMagnitude(new Vector3(posnew.x, posnew.y, 0.0f), MovementRange) + startPos;

            UpdateAxes(stickMovement.position);
        }

        void OnDisable()
        {
            // Zeroed so that re-enabling does not resume sending the last input.
            this._horizontal = 0;
            this._vertical = 0;
        }
    }
}
