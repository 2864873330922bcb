/*
 * Ship variant of transform sync. It stores the latest ship-control values passed to
 * GetNetworkShipData, switches off rotation lerping for non-owners, and after each base
 * FixedUpdate computes predictedPoint from the last synced position plus a velocity correction.
 */
using GameSparks.RT;
using System.Collections.Generic;
using UnityEngine;

namespace DaldeRio.Networking
{
    public class SyncTransformPirate : SyncTransform
    {
        public Vector3 predictedPoint;
        float lastSteeringInput;
        float lastCurrentSpeed;
        float lastRotation;
        float lastDesiredRotation;
        Vector3 LastUpdatedPosition;
        Dictionary<long, RTData> shipHistory = new Dictionary<long, RTData>();
        private float velocityMultiplier = 12000;
        protected float torqueMultiplier = .1f;

        /// <summary>
        /// The history argument is stored by reference, so later changes the caller makes to that
        /// dictionary are visible here.
        /// </summary>
        public void GetNetworkShipData(float steeringInput, float CurrentSpeed, float RotationY, float desiredRotation, Vector3 newPos, Dictionary<long, RTData> history)
        {
            shipHistory = history;
            lastSteeringInput = steeringInput;
            lastCurrentSpeed = CurrentSpeed;
            lastRotation = RotationY;
            lastDesiredRotation = desiredRotation;
            LastUpdatedPosition = newPos;
        }
        public override void InterpolatePosition()
        {
            lastPos = targetSyncPosition;
            _transform.localPosition = Vector3.Lerp(_transform.localPosition, targetSyncPosition, interpolationFraction);
        }

        /// <summary>
        /// Empty, so non-owners no longer lerp rotation in Update.
        /// </summary>
        public override void InterpolateRotation()
        {
        }

        public override void FixedUpdate()
        {
            // Runs for owner and non-owner alike; ExtraPolation itself has no ownership check.
            base.FixedUpdate();
            ExtraPolation();
        }

        /// <summary>
        /// Without a Rigidbody nothing happens and predictedPoint keeps its last value. Example:
        /// speed 10, forward (0,0,1), velocity (0,0,6), mass 2 gives targetVelocity (0,0,4) and vel
        /// (0,0,40).
        /// </summary>
        protected virtual void ExtraPolation()
        {
            Vector3 targetVelocity = Vector3.zero;
            Vector3 vel;
            if (rigidBody != null)
            {
                targetVelocity = (_transform.forward * lastCurrentSpeed) - rigidBody.velocity;
                vel = 20f * (targetVelocity / rigidBody.mass);

                var rot = new Vector3(0, lastDesiredRotation * Time.fixedDeltaTime * torqueMultiplier, 0);
                var worldInertiaTensor = _transform.rotation * rigidBody.inertiaTensorRotation;
                var localAngVel = Quaternion.Inverse(worldInertiaTensor) * rot;
                var targetAngVel = worldInertiaTensor * Vector3.Scale(rigidBody.inertiaTensor, localAngVel);

                // Height is dropped: the prediction starts from lastPos at y = 0 and adds vel, so
                // with the example above it lies 40 units ahead on z.
                predictedPoint = new Vector3(lastPos.x, 0, lastPos.z) + vel;
            }
        }
    }
}
