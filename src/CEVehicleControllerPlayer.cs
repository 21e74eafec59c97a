/*
 * Turns the player's touch buttons, accelerometer tilt or virtual stick into the behaviour's
 * shared command every frame. The car is always at full throttle unless a brake is requested.
 * m_usedInputsType picks the scheme: 2 is two buttons, 3 or 4 is a second pair of buttons, 0 is
 * one gyroscope and 1 is the virtual pad. Holding a steer long enough at high speed brakes the car
 * to start a drift, and in the button schemes, steering again just after a drift ends resumes it
 * at once. ForceBrake overrides all input, and the turbo button works only from ten seconds after
 * initialization.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;


public class CEVehicleControllerPlayer : CEIVehicleController
{
    /// <summary>
    /// Speed bands taken from the behaviour's last relative velocity: HIGH_SPEED at 20 or above,
    /// LOW_SPEED strictly between 3 and 20, and IMMOBILE_OR_BACK at 3 or below.
    /// </summary>
    public enum CarState
    {
        IMMOBILE_OR_BACK,
        LOW_SPEED,
        HIGH_SPEED,
    };

    #region public_members
    /// <summary>
    /// Tilt smaller than this counts as zero, and the same amount is subtracted from larger tilts
    /// before scaling.
    /// </summary>
    public const float      C_STICK_DEADZONE = 0.1f;
    #endregion

    #region private_members

    /// <summary>
    /// When true, long steering at high speed triggers the drift brake, and the button schemes
    /// ignore the brake button. When false, the brake button alone sets isBraking in those schemes.
    /// </summary>
    [SerializeField]    private bool                m_driftAutomatically = true;

    /// <summary>
    /// Time the current steer started, or -1 when no steer is held.
    /// </summary>
    private             float                       m_steerTimeBegin = -1;
    /// <summary>
    /// Seconds a steer must be held at high speed before the drift brake applies; the default is
    /// 0.4.
    /// </summary>
    [SerializeField]    private float               m_steerTimeBeforeDrift = 0.4f;
    /// <summary>
    /// Window after a drift ends in which steering again resumes the drift at once; the default is
    /// 0.2 seconds.
    /// </summary>
    [SerializeField]    private float               m_timeToReDrift = 0.2f;
    /// <summary>
    /// Time the last drift ended. Starting at -10 keeps the re-drift window closed at the start of
    /// play, since Time.time minus -10 is at least 10.
    /// </summary>
    private             float                       m_driftStopTime = -10;

    /// <summary>
    /// Colour of the steer buttons in every band except IMMOBILE_OR_BACK, where they turn red.
    /// </summary>
    [SerializeField]    private Color               m_defaultButtonColor = Color.white;

    // Gyro initial parameters
    private             float                       m_gyroSensibility;
    
    // Controls type
    private             AnalogicStick               m_stick;
    /// <summary>
    /// Defaults to 0, the one-gyroscope scheme, when the options manager is absent.
    /// m_gyroSensibility is then also 0, so the tilt never steers.
    /// </summary>
    private             int                         m_usedInputsType;
    private             bool                        m_canUseTurbo;

    /// <summary>
    /// Smoothed accelerometer reading, seeded with the value read at initialization.
    /// </summary>
    private             Vector3                     m_gyroZeroAc;
    #endregion

    #region init
    // Initialization

    public override void InitializeComponent()
    {
        m_vehicleBehaviour = GetComponent<CEIVehicleBehaviour>();
        m_vehicleCommand = m_vehicleBehaviour.CarCommand;
        
        if (m_vehicleCommand != null)
        {
            m_vehicleCommand.throttle = 1.0f;
        }

        CEOptionsManager optionsManager = CEOptionsManager.Instance;
        if (optionsManager != null)
        {
            m_gyroSensibility = optionsManager.GetGyroSensibility();
            m_usedInputsType = CEOptionsManager.GetInputType();
        }

        m_gyroZeroAc = Input.acceleration;

        m_stick = CEGameButtonsManager.Instance.Stick;

        if (CEGameButtonsManager.Instance.TurboButton != null)
        {
            CEGameButtonsManager.Instance.TurboButton.SetColor(Color.grey);
            StartCoroutine(EnableTurbo());
        }
    }

    private void OnDestroy()
    {
        m_vehicleCommand = null;
        m_vehicleBehaviour = null;

        m_stick = null;
    }

    /// <summary>
    /// Started from initialization only when a turbo button exists; the button stays grey and turbo
    /// stays locked for ten seconds.
    /// </summary>
    private IEnumerator EnableTurbo()
    {
        // Turbo is disable for the 10 first seconds
        yield return new WaitForSeconds(10);
        m_canUseTurbo = true;
        CEGameButtonsManager.Instance.TurboButton.SetColor(Color.white);
    }

    #endregion

    /// <summary>
    /// Runs once per rendered frame, so input is sampled at frame rate rather than at the physics
    /// rate.
    /// </summary>
    private void Update()
    {
        UpdateFromInputs();
    }
    private void UpdateFromInputs()
    {
        // The command may still be null at initialization, so it is fetched again here every frame
        // until one is found.
        if (m_vehicleCommand == null)
        {
            m_vehicleCommand = m_vehicleBehaviour.CarCommand;
        }
        // Forced braking takes priority over every input scheme and also skips the turbo check
        // below.
        if (m_forceBrake)
        {
            // Steer and isMovingBack are also zeroed, so no turn or reverse request survives the
            // forced brake.
            m_vehicleCommand.throttle = 0;
            m_vehicleCommand.isBraking = true;
            m_vehicleCommand.isMovingBack = false;
            m_vehicleCommand.steer = 0;
            return;
        }
        // Throttle defaults to full every frame, and the branches below drop it to 0 only to
        // brake. With no buttons manager, this is the only change made.
        m_vehicleCommand.throttle = 1;

        CEGameButtonsManager gameButtonsManager = CEGameButtonsManager.Instance;
        if (gameButtonsManager != null)
        {
            // ===================================================================================
            // Two buttons
            // ===================================================================================
            if (m_usedInputsType == 2)
            {
                m_vehicleCommand.throttle = 1;

                bool button1Clicked = gameButtonsManager.LeftButton2.IsClicked();
                bool button2Clicked = gameButtonsManager.RightButton2.IsClicked();
                bool mustBrake = false;

                // Determination of the speed of a car
                float localVelocity = m_vehicleBehaviour.GetLastRelativeVelocity();
                CarState carSpeed = CarState.HIGH_SPEED;
                // A velocity of 10 falls in LOW_SPEED, while exactly 3 counts as IMMOBILE_OR_BACK
                // and turns both buttons red.
                if (localVelocity < 20 && localVelocity > 3)
                {
                    carSpeed = CarState.LOW_SPEED;
                    gameButtonsManager.LeftButton2.SetColor(m_defaultButtonColor);
                    gameButtonsManager.RightButton2.SetColor(m_defaultButtonColor);
                }
                else if (localVelocity <= 3)
                {
                    carSpeed = CarState.IMMOBILE_OR_BACK;
                    gameButtonsManager.LeftButton2.SetColor(Color.red);
                    gameButtonsManager.RightButton2.SetColor(Color.red);
                }
                else
                {
                    gameButtonsManager.LeftButton2.SetColor(m_defaultButtonColor);
                    gameButtonsManager.RightButton2.SetColor(m_defaultButtonColor);
                }

                // if both buttons are clicked at the same time, and
                //		- if the car is under 20 kph and above 3 kph, the car brakes as if back movement were caused by user
                //		- if the car is under 3 kph, the car continues to go back
                if (button1Clicked && button2Clicked)
                {
                    m_vehicleCommand.steer = 0;
                    
                    // Pressing both buttons while isMovingBack is false cancels any steer timing
                    // and closes the re-drift window by resetting the drift stop time.
                    if (!m_vehicleCommand.isMovingBack)
                    {
                        if (m_steerTimeBegin >= 0)
                        {
                            m_steerTimeBegin = -1;
                            m_driftStopTime = -10;
                        }
                    }
                    else
                    {
                        // When isMovingBack is set, both buttons brake with zero throttle, and
                        // mustBrake stops the auto-drift code below from clearing the brake.
                        m_vehicleCommand.isBraking = true;
                        m_vehicleCommand.throttle = 0;

                        if (m_driftAutomatically)
                        {
                            mustBrake = true;
                        }
                    }
                }

                // If left button is clicked
                else if (button1Clicked)
                {
                    // The first frame of a steer records its start time; later held frames keep
                    // it.
                    if (m_steerTimeBegin < 0)
                    {
                        m_steerTimeBegin = Time.time;
                    }
                    // Steering again within m_timeToReDrift of a drift's end takes the start as
                    // a full drift delay before that end, so the drift resumes at once.
                    if (Time.time - m_driftStopTime < m_timeToReDrift)
                    {
                        // Example with the defaults: a drift ended at 10.0 and steering resumes at
                        // 10.1. The start becomes 9.6, and since 10.1 - 9.6 = 0.5 exceeds 0.4, the
                        // drift brake applies right away.
                        m_steerTimeBegin = m_driftStopTime - m_steerTimeBeforeDrift;
                    }
                    // if the player has steered for  enough time, and the car is at a speed above 25 kph, the car begins to brake and drift
                    if ((Time.time - m_steerTimeBegin > m_steerTimeBeforeDrift && carSpeed == CarState.HIGH_SPEED && m_driftAutomatically) || carSpeed == CarState.IMMOBILE_OR_BACK)
                    {
                        // At IMMOBILE_OR_BACK this brake applies at once, whatever the steer time
                        // or drift setting.
                        m_vehicleCommand.isBraking = true;
                        m_vehicleCommand.throttle = 0;
                        mustBrake = true;
                    }
                    // Left gives full steer -1 and right gives +1; the button schemes have no
                    // partial steer.
                    m_vehicleCommand.steer = -1;
                }
                // If right button is clicked
                else if (button2Clicked)
                {
                    if (m_steerTimeBegin < 0)
                    {
                        m_steerTimeBegin = Time.time;
                    }
                    if (Time.time - m_driftStopTime < m_timeToReDrift)
                    {
                        m_steerTimeBegin = m_driftStopTime - m_steerTimeBeforeDrift;
                    }
                    // if the player has steered for  enough time, and the car is at a speed above 25 kph, the car begins to brake and drift
                    if ((Time.time - m_steerTimeBegin > m_steerTimeBeforeDrift && carSpeed == CarState.HIGH_SPEED && m_driftAutomatically) || carSpeed == CarState.IMMOBILE_OR_BACK)
                    {
                        m_vehicleCommand.isBraking = true;
                        m_vehicleCommand.throttle = 0;
                        mustBrake = true;
                    }
                    m_vehicleCommand.steer = 1;
                }

                // if no buttons are clicked, the car doesn't drift any more
                else
                {
                    // Releasing after steering longer than the drift delay records the drift end
                    // time, which opens the re-drift window; shorter steers just clear the timer.
                    if (m_steerTimeBegin >= 0)
                    {
                        if (Time.time - m_steerTimeBegin > m_steerTimeBeforeDrift)
                        {
                            m_driftStopTime = Time.time;
                        }
                        m_steerTimeBegin = -1;
                    }

                    m_vehicleCommand.steer = 0;
                }

                // With auto drift on, braking left over from an earlier frame is cleared unless a
                // branch above asked for it this frame.
                if (m_driftAutomatically && !mustBrake)
                {
                    m_vehicleCommand.isBraking = false;
                }

                // Without auto drift, the brake button alone decides isBraking. This also clears a
                // brake set by steering at IMMOBILE_OR_BACK, though throttle stays 0.
                if (!m_driftAutomatically)
                {
                    if (gameButtonsManager.BrakeButton.IsClicked())
                    {
                        m_vehicleCommand.throttle = 0;
                        m_vehicleCommand.isBraking = true;
                    }
                    else
                    {
                        m_vehicleCommand.isBraking = false;
                    }
                }
            }

            // ===================================================================================
            // Two gyroscopes
            // ===================================================================================
            else if (m_usedInputsType == 3 || m_usedInputsType == 4)
            {
                // Same logic as the two-button scheme, but reading the LeftButton3 and
                // RightButton3 pair.
                m_vehicleCommand.throttle = 1;

                bool button1Clicked = gameButtonsManager.LeftButton3.IsClicked();
                bool button2Clicked = gameButtonsManager.RightButton3.IsClicked();
                bool mustBrake = false;

                // Determination of the speed of a car
                float localVelocity = m_vehicleBehaviour.GetLastRelativeVelocity();
                CarState carSpeed = CarState.HIGH_SPEED;
                if (localVelocity < 20 && localVelocity > 3)
                {
                    carSpeed = CarState.LOW_SPEED;
                    gameButtonsManager.LeftButton3.SetColor(m_defaultButtonColor);
                    gameButtonsManager.RightButton3.SetColor(m_defaultButtonColor);
                }
                else if (localVelocity <= 3)
                {
                    carSpeed = CarState.IMMOBILE_OR_BACK;
                    gameButtonsManager.LeftButton3.SetColor(Color.red);
                    gameButtonsManager.RightButton3.SetColor(Color.red);
                }
                else
                {
                    gameButtonsManager.LeftButton3.SetColor(m_defaultButtonColor);
                    gameButtonsManager.RightButton3.SetColor(m_defaultButtonColor);
                }

                // if both buttons are clicked at the same time, and
                //		- if the car is under 20 kph and above 3 kph, the car brakes as if back movement were caused by user
                //		- if the car is under 3 kph, the car continues to go back
                if (button1Clicked && button2Clicked)
                {
                    m_vehicleCommand.steer = 0;
                    if (!m_vehicleCommand.isMovingBack)
                    {
                        if (m_steerTimeBegin >= 0)
                        {
                            m_steerTimeBegin = -1;
                            m_driftStopTime = -10;
                        }
                    }
                    else
                    {
                        m_vehicleCommand.isBraking = true;
                        m_vehicleCommand.throttle = 0;
                        if (m_driftAutomatically)
                        {
                            mustBrake = true;
                        }
                    }
                }

                // If left button is clicked
                else if (button1Clicked)
                {
                    if (m_steerTimeBegin < 0)
                    {
                        m_steerTimeBegin = Time.time;
                    }
                    if (Time.time - m_driftStopTime < m_timeToReDrift)
                    {
                        m_steerTimeBegin = m_driftStopTime - m_steerTimeBeforeDrift;
                    }
                    // if the player has steered for  enough time, and the car is at a speed above 25 kph, the car begins to brake and drift
                    if ((Time.time - m_steerTimeBegin > m_steerTimeBeforeDrift && carSpeed == CarState.HIGH_SPEED && m_driftAutomatically) || carSpeed == CarState.IMMOBILE_OR_BACK)
                    {
                        m_vehicleCommand.isBraking = true;
                        m_vehicleCommand.throttle = 0;
                        mustBrake = true;
                    }
                    m_vehicleCommand.steer = -1;
                }
                // If right button is clicked
                else if (button2Clicked)
                {
                    if (m_steerTimeBegin < 0)
                    {
                        m_steerTimeBegin = Time.time;
                    }
                    if (Time.time - m_driftStopTime < m_timeToReDrift)
                    {
                        m_steerTimeBegin = m_driftStopTime - m_steerTimeBeforeDrift;
                    }
                    // if the player has steered for  enough time, and the car is at a speed above 25 kph, the car begins to brake and drift
                    if ((Time.time - m_steerTimeBegin > m_steerTimeBeforeDrift && carSpeed == CarState.HIGH_SPEED && m_driftAutomatically) || carSpeed == CarState.IMMOBILE_OR_BACK)
                    {
                        m_vehicleCommand.isBraking = true;
                        m_vehicleCommand.throttle = 0;
                        mustBrake = true;
                    }
                    m_vehicleCommand.steer = 1;
                }

                // if no buttons are clicked, the car doesn't drift any more
                else
                {
                    if (m_steerTimeBegin >= 0)
                    {
                        if (Time.time - m_steerTimeBegin > m_steerTimeBeforeDrift)
                        {
                            m_driftStopTime = Time.time;
                        }
                        m_steerTimeBegin = -1;
                    }
                    m_vehicleCommand.steer = 0;
                }

                if (m_driftAutomatically && !mustBrake)
                {
                    m_vehicleCommand.isBraking = false;
                }

                if (!m_driftAutomatically)
                {
                    if (gameButtonsManager.BrakeButton.IsClicked())
                    {
                        m_vehicleCommand.throttle = 0;
                        m_vehicleCommand.isBraking = true;
                    }
                    else
                    {
                        m_vehicleCommand.isBraking = false;
                    }
                }
            }

            // ===================================================================================
            // One gyroscope
            // ===================================================================================
            else if (m_usedInputsType == 0)
            {
                m_vehicleCommand.throttle = 1;
                
                // Moving halfway toward the new reading each frame smooths the tilt; after n
                // frames, an old reading keeps a weight of 0.5 to the power n.
                m_gyroZeroAc = Vector3.Lerp(m_gyroZeroAc, Input.acceleration, 0.5f);
                float ac = m_gyroZeroAc.x;

                if (Mathf.Abs(ac) < C_STICK_DEADZONE)
                {
                    ac = 0;
                }
                
                // Dead zone
                float t = ac - Mathf.Sign(ac) * C_STICK_DEADZONE;
                // Example with a tilt of 0.5 and sensitivity 5: t is 0.4, and ac becomes 0.5 × 0.4
                // × 5 = 1.0, enough to start drift timing. A zeroed tilt stays 0 even though
                // Mathf.Sign(0) is 1.
                ac *= Mathf.Abs(t) * m_gyroSensibility;

                bool mustBrake = false;

                // Determination of the speed of a car
                float localVelocity = m_vehicleBehaviour.GetLastRelativeVelocity();
                CarState carSpeed = CarState.HIGH_SPEED;
                if (localVelocity < 20 && localVelocity > 3)
                {
                    carSpeed = CarState.LOW_SPEED;
                }
                else if (localVelocity <= 3)
                {
                    // In this scheme, IMMOBILE_OR_BACK matters only by not being HIGH_SPEED, and
                    // no button colours are set.
                    carSpeed = CarState.IMMOBILE_OR_BACK;
                }

                // if the player has steered for  enough time, and the car is at a speed above 25 kph, the car begins to brake and drift
                if (Mathf.Abs(ac) >= 1.0f)
                {
                    // Only a tilt that reaches full steer after scaling (absolute value 1 or more)
                    // counts as steering for drift timing.
                    if (m_steerTimeBegin < 0)
                    {
                        m_steerTimeBegin = Time.time;
                    }

                    // Unlike the button schemes, this scheme has no re-drift backdating and no
                    // immediate brake at low speed.
                    if (Time.time - m_steerTimeBegin > m_steerTimeBeforeDrift && carSpeed == CarState.HIGH_SPEED && m_driftAutomatically)
                    {
                        m_vehicleCommand.isBraking = true;
                        m_vehicleCommand.throttle = 0;
                        mustBrake = true;
                    }
                }
                else
                {
                    if (m_steerTimeBegin >= 0)
                    {
                        if (Time.time - m_steerTimeBegin > m_steerTimeBeforeDrift)
                        {
                            m_driftStopTime = Time.time;
                        }
                        m_steerTimeBegin = -1;
                    }

                    m_vehicleCommand.steer = 0;
                }
                
                // Steer follows the scaled tilt clamped to -1..1, so weaker tilts give partial
                // steering.
                m_vehicleCommand.steer = Mathf.Clamp(ac, -1, 1);
                // Here the brake button works whatever m_driftAutomatically is set to; without it,
                // braking is cleared unless the drift brake is on.
                if (gameButtonsManager.BrakeButton.IsClicked())
                {
                    m_vehicleCommand.throttle = 0;
                    m_vehicleCommand.isBraking = true;
                }		
                else if (!mustBrake)
                {
                    m_vehicleCommand.isBraking = false;
                }
            }

            // ===================================================================================
            // Virtual pad
            // ===================================================================================
            else if (m_usedInputsType == 1)
            {
                InitCarCommandFromStick();
            }

            // ===================================================================================
            // Turbo
            // ===================================================================================
            EZGuiInputZone turboButton = gameButtonsManager.TurboButton;
            // Checked every frame after the chosen scheme, for every input type; when
            // TryActivateTurbo returns true, the track manager is told.
            if (m_canUseTurbo && turboButton != null && turboButton.IsClicked())
            {
                if (m_vehicleBehaviour.TryActivateTurbo())	// <= if turbo is activated (recharge is done)
                {
                    CETrackManager.Instance.OnTurboUsed();
                }
            }
        }
    }

    // ========================================================= Input Methods ========================================================= //
    private void InitCarCommandFromStick()
    {
        m_vehicleCommand.throttle = 1;

        // Pulling the stick below centre brakes with zero throttle; steer copies the stick's x
        // value without clamping here.
        if (m_stick.m_stickPosition.y < 0)
        {
            m_vehicleCommand.throttle = 0;
            m_vehicleCommand.isBraking = true;
        }
        else
        {
            m_vehicleCommand.isBraking = false;
        }
        m_vehicleCommand.steer = m_stick.m_stickPosition.x;
    }

    /// <summary>
    /// Nothing is reset for the player on respawn, so the drift timers and the command keep their
    /// values.
    /// </summary>
    public override void OnRespawn()
    {
        
    }

    /// <summary>
    /// Rereads the scheme from the options so the next Update uses it; CEVehicle.OnInputTypeChanged
    /// forwards to this method.
    /// </summary>
    public void OnInputTypeChanged()
    {
        m_usedInputsType = CEOptionsManager.GetInputType();
    }
}
