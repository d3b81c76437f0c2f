/*
 * Reads player input for movement, crouching, snow collection and throwing, and keeps a crosshair
 * trailing ahead in the direction last moved. Input callbacks are hooked in OnEnable and removed
 * in OnDisable. An aim press starts a charge that throws on release or when full. On a device with
 * a linear acceleration sensor, a strong shake also throws when GameManager enables gyro. Throws
 * go in the facing direction, which Move derives from the body's actual displacement, at full
 * range, with speed scaled by shake strength when the sensor is in use.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using Utils;
using Snow;

namespace Characters.Player
{
    public class PlayerController : Character
    {
        /// <summary>
        /// Set in AwakeInit, so it refers to the most recently awakened player.
        /// </summary>
        public static PlayerController Current { get; private set; }


        [Header("Player/Setup")]
        [SerializeField]
        private GameObject pfCrosshair = null;

        [Header("Player/Inputs")]
        [SerializeField]
        private InputActionReference moveAction = null;
        [SerializeField]
        private InputActionReference crouchAction = null;
        [SerializeField]
        private InputActionReference collectSnowAction = null;
        [SerializeField]
        private InputActionReference aimThrowAction = null;
        [SerializeField, Min(0f)]
        private float crosshairSpeed = 1f;
        /// <summary>
        /// Fraction of the max throw range at which the crosshair sits ahead of the player.
        /// </summary>
        [SerializeField, Range(0f, 1f)] private float crosshairOffset = 0.5f;
        [SerializeField, Min(0f)]
        private float throwAccelThreshold = 1f;
        /// <summary>
        /// Minimum seconds between shake-triggered throws.
        /// </summary>
        [SerializeField, Min(0f)]
        private float throwAccelTriggerDelay = 0.33f;

        [Header("Player/Stats")]
        [SerializeField, Min(0f)]
        private float maxThrowRange = 8f;
        [SerializeField, Min(0f)]
        private float maxThrowChargeDuration = 1f;

        [SerializeField, ReadOnly]
        private bool isAiming = false;
        [SerializeField, ReadOnly]
        private float startAimTimestamp = 0f;
        /// <summary>
        /// Aim progress from 0 at press to 1 after maxThrowChargeDuration seconds.
        /// </summary>
        [SerializeField, ReadOnly]
        private float throwCharge = 0f;
        [Header("Player/Debug")]
        [SerializeField, ReadOnly]
        private Vector2 direction = Vector2.up;
        private Vector2 lastPos;
        /// <summary>
        /// float.MinValue lets the first shake throw happen immediately.
        /// </summary>
        private float lastThrowAccelTimestamp;
        private Transform crosshair = null;


        protected override void AwakeInit()
        {
            Current = this;
            this.lastPos = this.rb.position;
            this.lastThrowAccelTimestamp = float.MinValue;
        }

        private void OnEnable()
        {
            this.moveAction.action.Enable();
            this.crouchAction.action.Enable();
            this.collectSnowAction.action.Enable();
            this.aimThrowAction.action.Enable();
            this.crouchAction.action.performed += this.Crouch;
            this.collectSnowAction.action.performed += this.CollectSnow;
            this.aimThrowAction.action.performed += this.Aim;

            // The sensor is switched on only if present and off, and OnDisable switches it back
            // off.
            if (LinearAccelerationSensor.current != null && LinearAccelerationSensor.current.enabled == false)
            {
                InputSystem.EnableDevice(LinearAccelerationSensor.current);
            }
        }

        private void OnDisable()
        {
            this.crouchAction.action.performed -= this.Crouch;
            this.collectSnowAction.action.performed -= this.CollectSnow;
            this.aimThrowAction.action.performed -= this.Aim;
            this.moveAction.action.Disable();
            this.crouchAction.action.Disable();
            this.collectSnowAction.action.Disable();
            this.aimThrowAction.action.Disable();

            if (LinearAccelerationSensor.current != null && LinearAccelerationSensor.current.enabled == true)
            {
                InputSystem.DisableDevice(LinearAccelerationSensor.current);
            }
        }

        private void Start()
        {
            // Spawns the crosshair at its resting point ahead of the player; UpdateExtension moves
            // it every frame.
            this.crosshair = Instantiate(this.pfCrosshair, GetThrowTarget(this.crosshairOffset).crosshairPos, Quaternion.identity).transform;
        }

        protected override void UpdateExtension()
        {
            // Lerping with crosshairSpeed * deltaTime eases the crosshair toward its target each
            // frame rather than snapping.
            this.crosshair.position = Vector2.Lerp(this.crosshair.position, GetThrowTarget(this.crosshairOffset).crosshairPos, this.crosshairSpeed * Time.deltaTime);

            if (this.isAiming == true)
            {
                // Charge from elapsed time: start 10 s, duration 1 s, now 10.5 s gives 0.5; at 11
                // s it reaches 1 and the throw fires without waiting for release.
                this.throwCharge = Mathf.InverseLerp(this.startAimTimestamp, this.startAimTimestamp + this.maxThrowChargeDuration, Time.time);

                if (this.throwCharge >= 1f)
                {
                    Throw();
                }
            }

            // The delay check runs before the sensor is read, and the timestamp is set even if
            // Throw returns early with no snowballs.
            if (LinearAccelerationSensor.current != null && GameManager.Inst.UseGyro && Time.time > this.lastThrowAccelTimestamp + this.throwAccelTriggerDelay)
            {
                if (LinearAccelerationSensor.current.acceleration.ReadValue().magnitude > this.throwAccelThreshold)
                {
                    Throw();
                    this.lastThrowAccelTimestamp = Time.time;
                }
            }
        }

        private void FixedUpdate()
        {
            Move();
        }

        private void Move()
        {
            if (this.isCrouching == true || this.isCollecting == true || this.isFrozen == true)
            {
                this.rb.velocity = Vector2.zero;
            }
            else
            {
                this.rb.velocity = this.moveAction.action.ReadValue<Vector2>() * this.speed * Time.fixedDeltaTime;
            }

            // Direction comes from the displacement since the previous physics step, not from
            // input, so pushing against a wall gives zero movement and a zero direction.
            if (this.rb.velocity.sqrMagnitude > 0f)
                this.direction = (this.rb.position - this.lastPos).normalized;

            this.lastPos = this.rb.position;
        }

        private void Crouch(InputAction.CallbackContext ctx)
        {
            if (this.isFrozen == true)
                return;

            this.isCrouching = ctx.ReadValueAsButton();
        }

        private async void CollectSnow(InputAction.CallbackContext ctx)
        {
            if (this.isCollecting == true || this.isAiming == true || this.isFrozen == true)
                return;
            if (this.currSnowballs >= this.maxSnowballs)
                return; // Max snowballs reached! Abort now
            if (SnowManager.Inst.CollectSnow(GridHelper.Inst.PosToTileCoords(transform.position), this.snowballSnowAmountFactor) == false)
                return; // No snow to collect, abort

            this.isCollecting = true;

            // Freeze clears isCollecting during this wait, cancelling the increment below.
            await System.Threading.Tasks.Task.Delay((int)(this.collectSnowTime * 1000f));

            if (this.isCollecting == false)
                return; // Freezing cancelled the collection
            this.currSnowballs++;
            this.isCollecting = false;
        }

        private void Aim(InputAction.CallbackContext ctx)
        {
            // With no snowballs or when frozen, the press is ignored and isAiming stays unchanged.
            if (this.currSnowballs == 0 || this.isFrozen == true)
                return;

            bool pressed = ctx.ReadValueAsButton();

            // A press records the charge start and a release throws; if a full charge already
            // threw, isAiming is false at release, so nothing more happens.
            if (this.isAiming == false && pressed == true)
            {
                this.startAimTimestamp = Time.time;
            }
            else if (this.isAiming == true && pressed == false)
            {
                Throw();
            }

            this.isAiming = pressed;
        }

        private void Throw()
        {
            if (this.currSnowballs == 0 || this.isFrozen == true)
                return;

            (Vector2 direction, float range, _) = GetThrowTarget();

            // Range is maxThrowRange at full length along the facing direction.
            Snowball.Create(this.coll, this.throwTransform.position, new SnowballParams
            {
                snowAmount = SnowManager.DefaultSnowballSnowAmount * this.snowballSnowAmountFactor,
                speed = GetThrowSpeed(),
                direction = direction,
                range = range
            });

            // Clearing isAiming ends any charge, so a later button release does not throw again.
            this.isAiming = false;
            this.throwCharge = 0f;
            this.currSnowballs--;
            this.anim.SetTrigger("Throw");
        }

        /// <summary>
        /// Same reset as the NPC freeze plus the aim state; clearing isCollecting cancels a
        /// collection waiting in CollectSnow.
        /// </summary>
        protected override async void Freeze()
        {
            this.isCrouching = false;
            this.isCollecting = false;
            this.currSnowballs = 0;
            this.isAiming = false;
            this.throwCharge = 0f;
            this.currLifes = this.lifes;

            // Start frozen time
            this.isFrozen = true;
            Instantiate(this.pfFreezeVFX, transform.position, Quaternion.identity);
            await System.Threading.Tasks.Task.Delay((int)(this.frozenTime * 1000f));
            this.isFrozen = false;
            // End frozen time
        }

        private (Vector2 direction, float range, Vector2 crosshairPos) GetThrowTarget(float length = 1f)
        {
            Vector2 throwDirection = this.direction == Vector2.zero ? Vector2.up : this.direction;
            float throwRange = this.maxThrowRange;
            Vector2 throwTarget = this.rb.position + throwDirection * throwRange * length;

            return (throwDirection, throwRange, throwTarget);
        }

        private float GetThrowSpeed()
        {
            if (LinearAccelerationSensor.current != null && GameManager.Inst.UseGyro)
            {
                // Maps shake magnitude from the threshold up to twice the threshold onto a clamped
                // 0.75 to 1.5 speed multiplier; with threshold 1, a magnitude of 1.5 gives 1.125
                // times throwSpeed.
                return this.throwSpeed * Mathf.Lerp(0.75f, 1.5f, Mathf.InverseLerp(this.throwAccelThreshold, this.throwAccelThreshold * 2f, LinearAccelerationSensor.current.acceleration.ReadValue().magnitude));
            }
            else
            {
                return this.throwSpeed;
            }
        }
    }
}
