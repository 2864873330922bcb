/*
 * Keeps an object's local pose in sync between owner and peers. The owner samples its transform in
 * Update, at most dataTransferRate times a second, or every FixedUpdate for Rigidbody3D, and when
 * a value changed it sends an unreliable message of code 25, the ID and the vectors to everyone.
 * Non-owners receive this through ReceiveData, store the values as targets and move toward them
 * each frame with a fraction that restarts at 0 on every packet. All work is skipped outside a
 * network game, and _transform and writer are set only in that case.
 */
using UnityEngine;

namespace DaldeRio.Networking {
    public class SyncTransform : NetworkGameObject {
        public SyncType syncType;

        public float maximumInterpolationSpeed;

        /// <summary>
        /// Packets per second. It sets sendInterval (20 gives 0.05 s) and also the rate at which
        /// interpolationFraction rises on receivers.
        /// </summary>
        [Range(1, 30)]
        [Header("Packages per second")]
        public float dataTransferRate = 20;

        /// <summary>
        /// Starting at -1 makes the first throttle check pass, since Time.time + 1 is at least the
        /// largest interval of 1 s.
        /// </summary>
        float lastSendTime = -1;

        public float sendInterval;


        float lastSyncTime;

        /// <summary>
        /// Time between the last two received packets, measured in ReceiveData.
        /// </summary>
        float syncDelay;
        float syncTime;

        /// <summary>
        /// Lerp factor for receivers: reset to 0 on each packet, then raised by deltaTime × (rate −
        /// 1) and clamped to 0..1. At rate 20 and 60 fps it goes 0.317, 0.633, 0.95, 1, so the
        /// object reaches the target about four frames after a packet.
        /// </summary>
        public float interpolationFraction;

        bool reliable;

        public bool interpolateMovement = true;
        public bool interpolateRotation = true;

        byte[] data;

        public Vector3 targetSyncPosition;
        public Vector3 lastSyncPosition;

        public Vector3 lastPos = Vector3.zero;
        public Vector3 lastEuler = Vector3.zero;

        Vector3 lastVelocity = Vector3.zero;
        Vector3 lastAngularVelocity = Vector3.zero;

        /// <summary>
        /// Squared distance between the last two received positions.
        /// </summary>
        float positionSyncDifference;

        Vector3 targetSyncRotation;
        Quaternion targetSyncQuaternion;

        Vector3 targetSyncVelocity;
        Vector3 targetSyncAngularVelocity;

        Vector3 targetPositionDirection;

        public Transform _transform;


        public Vector3 curPos;
        public Vector3 curEuler;
        Vector3 curVelocity;
        Vector3 curAngularVelocity;

        public Rigidbody rigidBody;

        float fixedDeltaTime;

        NetworkWriter writer;

        /// <summary>
        /// Runs before Start, so _transform is ready when Start seeds the targets. Outside a
        /// network game _transform and writer stay null, which is why every later method returns
        /// early in that case.
        /// </summary>
        protected virtual void OnEnable() {
            if (!NetworkGameHandler.IsNetworkGame())
                return;

            _transform = transform;
            lastPos = _transform.localPosition;
            lastEuler = _transform.localEulerAngles;
            sendInterval = 1 / dataTransferRate;
            writer = new NetworkWriter(32);
        }
        /// <summary>
        /// base.Start, and with it predefinedId registration, runs only in a network game. The
        /// targets are seeded with the current pose so that a non-owner does not lerp toward zero
        /// before its first packet.
        /// </summary>
        public override void Start() {
            if(!NetworkGameHandler.IsNetworkGame()) {
                return;
            }

            base.Start();

            rigidBody = GetComponent<Rigidbody>();

            fixedDeltaTime = Time.fixedDeltaTime;

            targetSyncPosition = _transform.localPosition;
            targetSyncRotation = _transform.localEulerAngles;
            targetSyncQuaternion = _transform.localRotation;

            if (rigidBody != null) {
                targetSyncAngularVelocity = rigidBody.angularVelocity;
                targetSyncVelocity = rigidBody.velocity;
            }
        }

        /// <summary>
        /// Reads in the order the owner writes: position, then Euler angles, then linear and
        /// angular velocity. The Rigidbody3D case depends on this order, because ReadVelocity uses
        /// the position and rotation just read.
        /// </summary>
        public void ReceiveData(NetworkReader reader) {
            interpolationFraction = 0;

            switch (syncType) {
                case SyncType.None:
                    break;
                case SyncType.LocalPosition:
                    ReadPosition(reader);
                    break;
                case SyncType.LocalEuler:
                    ReadRotation(reader);
                    break;
                case SyncType.PositionAndEuler:
                    ReadPosition(reader);
                    ReadRotation(reader);
                    break;
                case SyncType.Rigidbody3D:
                    ReadPosition(reader);
                    ReadRotation(reader);
                    ReadVelocity(reader);
                    break;
                default:
                    break;
            }

            syncDelay = Time.time - lastSyncTime;
            lastSyncTime = Time.time;
            syncTime = 0f;
        }

        protected virtual void DataReadyToSend(bool isReliable, byte[] data) {
            NetworkGameHandler.SendMessageToAll(isReliable, data, 1);
        }
        /// <summary>
        /// Rigidbody3D has no case in either switch here; its sending and its interpolation happen
        /// in FixedUpdate.
        /// </summary>
        protected virtual void Update() {
            if (!NetworkGameHandler.IsNetworkGame())
                return;

            if (IsOwner()) {
                // Throttle: at 20 packets per second, frames less than 0.05 s after the last send
                // return here without sampling.
                if (Time.time - lastSendTime < sendInterval)
                    return;

                lastSendTime = Time.time;

                // These samples are compared against lastPos and lastEuler, which change only when
                // something is sent, so an unchanged pose sends nothing.
                curPos = _transform.localPosition;
                curEuler = _transform.localEulerAngles;

                if (rigidBody != null) {
                    curVelocity = rigidBody.velocity;
                    curAngularVelocity = rigidBody.angularVelocity;
                }

                switch (syncType) {
                    case SyncType.None:
                        break;
                    case SyncType.LocalPosition:
                        if (PositionChanged()) {
                            writer.Reset();
                            // Code 25 makes NetworkGameHandler route the message to
                            // NetworkGameObjects.SyncTransform on the receiving side.
                            writer.Write((byte)25);
                            writer.Write(ID);
                            SyncPosition(writer);

                            DataReadyToSend(false, writer.ToArray());
                        }
                        break;
                    case SyncType.LocalEuler:
                        if (EulerChanged()) {
                            writer.Reset();
                            writer.Write((byte)25);
                            writer.Write(ID);
                            SyncEulerRotation(writer);

                            DataReadyToSend(false, writer.ToArray());
                        }
                        break;
                    case SyncType.PositionAndEuler:
                        if (EulerChanged() || PositionChanged()) {
                            writer.Reset();
                            writer.Write((byte)25);
                            writer.Write(ID);
                            SyncPosition(writer);
                            SyncEulerRotation(writer);

                            DataReadyToSend(false, writer.ToArray());
                        }
                        break;
                    default:
                        break;
                }
            } else {
                // Advances the factor from the packet-reset value toward 1; see the example on
                // interpolationFraction.
                interpolationFraction += (Time.deltaTime * (dataTransferRate - 1));
                interpolationFraction = Mathf.Clamp(interpolationFraction, 0, 1);

                switch (syncType) {
                    case SyncType.None:
                        break;
                    case SyncType.LocalPosition:
                        InterpolatePosition();
                        break;
                    case SyncType.LocalEuler:
                        InterpolateRotation();
                        break;
                    case SyncType.PositionAndEuler:
                        InterpolatePosition();
                        InterpolateRotation();
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// For Rigidbody3D the owner sends on every physics step, without the sendInterval
        /// throttle, whenever a value differs. The cur values it compares come from Update's
        /// throttled sampling, while the Sync methods write the live transform and body values.
        /// </summary>
        public virtual void FixedUpdate() {
            if (!NetworkGameHandler.IsNetworkGame())
                return;

            if (!IsOwner()) {
                switch (syncType) {
                    case SyncType.None:
                        break;
                    case SyncType.LocalPosition:
                        break;
                    case SyncType.LocalEuler:
                        break;
                    case SyncType.PositionAndEuler:
                        break;
                    case SyncType.Rigidbody3D:
                        InterpolateRigidBody3D();
                        break;
                    default:
                        break;
                }
            } else {
                if (syncType == SyncType.Rigidbody3D) {
                    var velChanged = VelocityChanged();
                    if (EulerChanged() || PositionChanged() || velChanged) {
                        writer.Reset();
                        writer.Write((byte)25);
                        writer.Write(ID);

                        SyncPosition(writer);
                        SyncEulerRotation(writer);
                        SyncVelocity(writer);

                        DataReadyToSend(false, writer.ToArray());
                    }
                }
            }
        }
        /// <summary>
        /// Exact float comparison, so any change at all, however small, counts and triggers a send.
        /// </summary>
        bool PositionChanged() {
            if (lastPos.x != curPos.x || lastPos.y != curPos.y || lastPos.z != curPos.z)
                return true;

            return false;
        }

        bool EulerChanged() {
            if (lastEuler.x != curEuler.x || lastEuler.y != curEuler.y || lastEuler.z != curEuler.z)
                return true;

            return false;
        }

        bool VelocityChanged() {
            if (lastVelocity.x != curVelocity.x || lastVelocity.y != curVelocity.y || lastVelocity.z != curVelocity.z
                || lastAngularVelocity.x != curAngularVelocity.x || lastAngularVelocity.y != curAngularVelocity.y || lastAngularVelocity.z != curAngularVelocity.z)
                return true;

            return false;
        }

        /// <summary>
        /// Records the value it sent as lastPos, so the next change check compares against what
        /// peers last received.
        /// </summary>
        void SyncPosition(NetworkWriter writer) {
            reliable = false;
            writer.Write(_transform.localPosition);
            lastPos = _transform.localPosition;
        }

        void SyncEulerRotation(NetworkWriter writer) {
            reliable = false;
            writer.Write(_transform.localEulerAngles);
            lastEuler = _transform.localEulerAngles;
        }

        void SyncVelocity(NetworkWriter writer) {
            reliable = false;
            writer.Write(rigidBody.velocity);
            lastVelocity = rigidBody.velocity;

            writer.Write(rigidBody.angularVelocity);
            lastAngularVelocity = rigidBody.angularVelocity;
        }

        /// <summary>
        /// Keeps the previous target so that positionSyncDifference can measure the jump between
        /// packets. With interpolateMovement off the object snaps to the target.
        /// </summary>
        void ReadPosition(NetworkReader reader) {
            lastSyncPosition = targetSyncPosition;
            targetSyncPosition = reader.ReadVector3();
            positionSyncDifference = (targetSyncPosition - lastSyncPosition).sqrMagnitude;

            targetPositionDirection = (targetSyncPosition - transform.position).normalized;

            if (!interpolateMovement) {
                _transform.localPosition = targetSyncPosition;
            }
        }

        void ReadRotation(NetworkReader reader) {
            targetSyncRotation = reader.ReadVector3();

            targetSyncQuaternion = Quaternion.Euler(targetSyncRotation);

            if (!interpolateRotation) {
                _transform.localEulerAngles = targetSyncRotation;
            }
        }

        /// <summary>
        /// Uses targetSyncPosition and targetSyncRotation, so it must run after ReadPosition and
        /// ReadRotation. It also needs rigidBody to be set.
        /// </summary>
        void ReadVelocity(NetworkReader reader) {
            targetSyncVelocity = reader.ReadVector3();
            targetSyncAngularVelocity = reader.ReadVector3();

            if (!interpolateMovement) {
                rigidBody.position = targetSyncPosition;
                rigidBody.velocity = targetSyncVelocity;
            }

            targetSyncQuaternion = Quaternion.Euler(targetSyncRotation);

            if (!interpolateRotation) {
                rigidBody.rotation = targetSyncQuaternion;
                rigidBody.angularVelocity = targetSyncAngularVelocity;
            }
        }

        /// <summary>
        /// Lerps from the current position each frame, so the share of the remaining gap covered
        /// grows with the fraction until the object sits on the target.
        /// </summary>
        public virtual void InterpolatePosition() {
            lastPos = targetSyncPosition;
            // Lerps local position toward a target that was received as a local position.
            _transform.localPosition = Vector3.Lerp(_transform.localPosition, targetSyncPosition, interpolationFraction);
        }

        public virtual void InterpolateRotation() {
            _transform.localRotation = Quaternion.Lerp(_transform.localRotation, targetSyncQuaternion, interpolationFraction);
        }

        /// <summary>
        /// Runs in FixedUpdate with the fraction that Update advances, so each physics step blends
        /// velocity, position and rotation toward the received values.
        /// </summary>
        void InterpolateRigidBody3D() {
            rigidBody.angularVelocity = Vector3.Lerp(rigidBody.angularVelocity, targetSyncAngularVelocity, interpolationFraction);
            rigidBody.velocity = Vector3.Lerp(rigidBody.velocity, targetSyncVelocity, interpolationFraction);
            rigidBody.position = Vector3.Lerp(rigidBody.position, targetSyncPosition, interpolationFraction);

            rigidBody.MoveRotation(Quaternion.Slerp(rigidBody.rotation, targetSyncQuaternion, interpolationFraction));
        }
    }
}
