using UnityEngine;

/// <summary>
/// Player ship controller: moves the ship and the aiming reticle, handles banking and barrel rolls,
/// and sizes the rocket flames for breaking and accelerating.
/// </summary>
public class ShipController : MonoBehaviour
{
    /*------------------------------------------*/
    /* ------------- PUBLIC VARIABLES ----------*/
    /*------------------------------------------*/
    [SerializeField]
    protected float _bankSpeed = 1f;

    [SerializeField]
    protected float _bankAmountInDegrees = 90f;

    [SerializeField]
    protected float _barrelRollWindowInSeconds = 0.5f;

    [SerializeField]
    protected float _barrelRollSpeed = 4f; // Full turns per second

    [SerializeField]
    protected float _barrelRollDurationInSeconds = 1.5f;

    [SerializeField]
    protected float _moveSpeed = 1f;

    // Visual
    [SerializeField]
    protected float _noseUpDownAngleMax = 20f;

    [SerializeField]
    protected float _noseUpDownLerpSpeed = 1f;

    [SerializeField]
    protected float _noseLeftRightAngleMax = 20f;
    [SerializeField]
    protected float _bankBoost = 2f;
    [SerializeField]
    protected float _bankLag = 0.5f;




    // Singleton style access for movement intent
    public static ShipController Instance;


    
    /*------------------------------------------*/
    /* ------------- PROPERTIES ----------------*/
    /*------------------------------------------*/

    [SerializeField]
    protected Transform _reticle;

    [SerializeField]
    protected Transform _camera;

    /// <summary>
    /// Unit vector from the reticle toward the camera. Projectiles negate it to fly from the camera
    /// side toward the reticle.
    /// </summary>
    public Vector3 BlasterAngleFromReticle
    {
        get
        {
            return (_camera.position - _reticle.position).normalized;
        }
    }




    /*---------------------------*/
    /* ------ BANKING / ROLLING ------ */
    /*---------------------------*/
    protected float _bankLerpProgress;
    protected Quaternion _bankFrom;
    protected Quaternion _bankTo;
    protected bool _banking;
    protected float _origZrot;

    // Reentrance management
    protected bool _returnFromBank;
    protected Quaternion _returnFromBankFrom;
    protected Quaternion _returnFromBankTo;

    // Barrel Rolls!
    protected float _timeSinceLastLeftBank;
    protected float _timeSinceLastRightBank;
    protected bool _prevBankLeft;
    protected bool _prevBankRight;
    protected bool _barrelRolling;
    protected float _curBarrelRollDuration;
    protected float _barrelRollDirection; // 1f for counterclockwise (default), -1f for clockwise (BankRight)




    /*---------------------------*/
    /* --------- MOVEMENT -----------*/
    /*---------------------------*/
    // Parent guide that bounds our movement
    protected ShipGuide _shipGuide;

    // We'll aim for this and arrive over a time determined by our speed
    protected Vector3 _intendedPosition;
    protected Vector3 _prevPosition;

    // Visual designs for AAA3D 
    protected Quaternion _targetNoseUpDownAngle;
    protected bool _barrelRollLeft; // Last bank was to the left; used for the bank boost while barrel rolling
    protected bool _barrelRollRight; // Last bank was to the right; used for the bank boost while barrel rolling
    [SerializeField]
    protected ParticleSystem[] _rocketFlames;
    protected bool _breaking;
    protected bool _accelerating;
    protected float _origRocketSize;
    [SerializeField]
    protected float _breakRocketSize = 0.25f;
    [SerializeField]
    protected float _accelRocketSize = 2f;
    public float BreakRocketSize { get { return _breakRocketSize; } }
    public float AccelRocketSize { get { return _accelRocketSize; } }
    public bool Breaking { get { return _breaking; } }
    public bool Accelerating { get { return _accelerating; } }




    /*---------------------------*/
    /* ----------INIT ------------*/
    /*---------------------------*/

    protected void Awake()
    {
        // A second controller logs and pauses the editor, and Instance stays with the first one.
        if (Instance == null)
        {
            Instance = this;
        }else
        {
            Debug.LogWarning("NO, this is a partial and last minute singleton thingie");
            Debug.Break();
        }

        _bankLerpProgress = 0f;
        _bankFrom = Quaternion.identity;
        _bankTo = Quaternion.identity;
        _origZrot = 0f;

        _returnFromBank = false;
        _returnFromBankFrom = Quaternion.identity;
        _returnFromBankTo = Quaternion.identity;

        _timeSinceLastLeftBank = 0f;
        _timeSinceLastRightBank = 0f;
        _prevBankLeft = false;
        _prevBankRight = false;
        _barrelRolling = false;
        _curBarrelRollDuration = 0f;
        _barrelRollDirection = 1f;

        // The ship must be parented to a ShipGuide. Position limits are applied in the guide's
        // local space.
        _shipGuide = transform.parent.GetComponent<ShipGuide>();
        _intendedPosition = Vector3.zero;
        _prevPosition = transform.position;

        _targetNoseUpDownAngle = Quaternion.identity;
        _barrelRollLeft = false;
        _barrelRollRight = false;
        _breaking = false;
        _accelerating = false;
        // Every flame is resized relative to the first flame's start size, so the flames are
        // expected to share one base size.
        _origRocketSize = _rocketFlames[0].startSize;

        Debug.Log("_shipGuide.Ship_Controller = " + this);
        _shipGuide.Ship_Controller = this;
    }




    /*---------------------------*/
    /* --------- MAIN LOOP --------*/
    /*---------------------------*/

    protected void Update()
    {
        // Bank runs after input handling, so a bank or return started this frame already advances
        // in the same frame.
        CheckInput();

        if (_banking || _returnFromBank)
        {
            Bank();
        }
    }

    protected void CheckInput()
    {
        // BankingManagement must run before BarrelRollMonitoring. It sets _barrelRollDirection on
        // the press that starts a roll, and InitBarrelRoll then cancels the bank it just began.
        ShipMovement();
        BankingManagement();
        BarrelRollMonitoring();
    }





    /*----------------------------------*/
    /* --------- MOVEMENT LOGIC --------*/
    /*----------------------------------*/

    protected void ShipMovement()
    {

        // Handle camera reticle movement
        _reticle.position += _reticle.up * InputManager.Instance.MoveVertical * _moveSpeed * Time.deltaTime;
        // The reticle moves at the ship's base speed, with no bank boost and no clamping.
        _reticle.position += _reticle.right * InputManager.Instance.MoveHorizontal * _moveSpeed * Time.deltaTime;

        _prevPosition = transform.position;
        _intendedPosition = transform.position;

        // Calculate our movement
        _intendedPosition += _shipGuide.transform.up * InputManager.Instance.MoveVertical * _moveSpeed * Time.deltaTime;
        float bankMultiplier = 1f;
        // Moving sideways toward the current bank, or toward the last bank during a roll, uses
        // _bankBoost. Moving against the bank uses _bankLag. With defaults and full stick this
        // gives 2 or 0.5 units per second instead of 1, and only while banking or rolling.
        if ((InputManager.Instance.MoveHorizontal < 0f && (InputManager.Instance.BankLeft || (_barrelRolling && _barrelRollLeft))) ||
            (InputManager.Instance.MoveHorizontal > 0f && (InputManager.Instance.BankRight || (_barrelRolling && _barrelRollRight))))
        {
            bankMultiplier = _bankBoost;
        }else if ((InputManager.Instance.MoveHorizontal > 0f && InputManager.Instance.BankLeft) ||
                  (InputManager.Instance.MoveHorizontal < 0f && InputManager.Instance.BankRight))
        {
            bankMultiplier = _bankLag;
        }
        _intendedPosition += _shipGuide.transform.right * InputManager.Instance.MoveHorizontal * _moveSpeed * Time.deltaTime * ((_banking || _barrelRolling) ? bankMultiplier : 1f);

        // Move to the intended location, then clamp it to the guide's bounds
        transform.position = _intendedPosition;
        LimitPosition();

        // Visual east-to-west and north-to-south transformation into desired location nose angles, percent multipliers are determined by the maximum angle we want them to go and the inputs starting from neutral input of 0f
        _targetNoseUpDownAngle = Quaternion.Euler(-(_noseUpDownAngleMax * InputManager.Instance.MoveVertical), 
                                                  _noseLeftRightAngleMax * InputManager.Instance.MoveHorizontal, 
                                                  _barrelRolling ? transform.localRotation.eulerAngles.z : _origZrot);
        // This is a per-frame ease toward the target. While banking or returning, Bank runs later
        // in the same Update and replaces this rotation.
        transform.localRotation = Quaternion.Lerp(transform.localRotation, _targetNoseUpDownAngle, _noseUpDownLerpSpeed * Time.deltaTime);




        // Checking break and accel inputs so we can determine rocket sizing and other movement details
        BreakingAndAcceleration();
    }

    protected void BreakingAndAcceleration()
    {
        // Check
        if (!Mathf.Approximately(InputManager.Instance.Break, 0f) && Mathf.Approximately(InputManager.Instance.Accel, 0f))
        {
            _breaking = true;
            _accelerating = false;
        }else if (Mathf.Approximately(InputManager.Instance.Break, 0f) && !Mathf.Approximately(InputManager.Instance.Accel, 0f))
        {
            _breaking = false;
            _accelerating = true;
        }else if (Mathf.Approximately(InputManager.Instance.Break, 0f) && Mathf.Approximately(InputManager.Instance.Accel, 0f))
        {
            _breaking = false;
            _accelerating = false;
        }

        // Only visual for now: resize the rocket flames
        for (int i = 0; i < _rocketFlames.Length; i++)
        {
            if (_breaking)
            {
                // Break is at or below 0, so breaking shrinks the flames. For example, a base of 1
                // with full break gives 1 + 0.25 * -1 = 0.75, and full accel gives 1 + 2 * 1 = 3.
                _rocketFlames[i].startSize = _origRocketSize + (_breakRocketSize * InputManager.Instance.Break);
            }else if (_accelerating)
            {
                _rocketFlames[i].startSize = _origRocketSize + (_accelRocketSize * InputManager.Instance.Accel);
            }else
            {
                _rocketFlames[i].startSize = _origRocketSize;
            }
        }
    }

    /// <summary>
    /// Clamps local x to ±MaxXDist and y to ±MaxYDist. Z is left untouched.
    /// </summary>
    protected void LimitPosition()
    {
        Vector3 lp = transform.localPosition;

        if (lp.x > _shipGuide.MaxXDist)
        {
            lp.x = _shipGuide.MaxXDist;
        }else if (lp.x < -_shipGuide.MaxXDist)
        {
            lp.x = -_shipGuide.MaxXDist;
        }

        if (lp.y > _shipGuide.MaxYDist)
        {
            lp.y = _shipGuide.MaxYDist;
        }else if (lp.y < -_shipGuide.MaxYDist)
        {
            lp.y = -_shipGuide.MaxYDist;
        }

        transform.localPosition = lp;
    }

    protected bool InRange()
    {
        bool xInRange = false;
        bool yInRange = false;

        if (transform.localPosition.x > 0f && transform.localPosition.x < _shipGuide.MaxXDist)
        {
            xInRange = true;
        }else if (transform.localPosition.x < 0f && transform.localPosition.x > -_shipGuide.MaxXDist)
        {
            xInRange = true;
        }

        if (transform.localPosition.y > 0f && transform.localPosition.y < _shipGuide.MaxYDist)
        {
            yInRange = true;
        }else if (transform.localPosition.y < 0f && transform.localPosition.y > -_shipGuide.MaxYDist)
        {
            yInRange = true;
        }

        return xInRange && yInRange;
    }


    protected void BarrelRollMonitoring()
    {
        // Accumulate from Time.deltaTime rather then just assess it once for roundoff inconsistencies with how fast an update is called between banking
        _timeSinceLastLeftBank += Time.deltaTime;
        _timeSinceLastRightBank += Time.deltaTime;

        // Two left bank presses within the window start a barrel roll
        if (!_barrelRolling && InputManager.Instance.BankLeft && !_prevBankLeft)
        {
            if (_timeSinceLastLeftBank < _barrelRollWindowInSeconds)
            {
                InitBarrelRoll();
            }
            // Any fresh press restarts its timer, including the one that starts a roll. Presses
            // during a roll are ignored.
            _timeSinceLastLeftBank = 0f;
            _barrelRollLeft = true;
            _barrelRollRight = false;
        }

        // Two right bank presses within the window start a barrel roll
        if (!_barrelRolling && InputManager.Instance.BankRight && !_prevBankRight)
        {
            if (_timeSinceLastRightBank < _barrelRollWindowInSeconds)
            {
                InitBarrelRoll();
            }
            _timeSinceLastRightBank = 0f;
            _barrelRollLeft = false;
            _barrelRollRight = true;
        }

        // Handle if we're barrell rolling
        if (_barrelRolling)
        {
            _curBarrelRollDuration += Time.deltaTime;
            // The duration is checked before this frame's spin, so the final frame still rotates.
            if (_curBarrelRollDuration > _barrelRollDurationInSeconds)
            {
                _barrelRolling = false;
            }

            // Spin per frame is 360 * _barrelRollSpeed * deltaTime. With defaults that is about 24
            // degrees at 60 fps, and 4 turns per second over 1.5 s gives about 6 full turns.
            transform.localRotation = Quaternion.Euler(transform.localRotation.eulerAngles.x, 
                                                       transform.localRotation.eulerAngles.y, 
                                                       transform.localRotation.eulerAngles.z + (360f * _barrelRollSpeed * Time.deltaTime * _barrelRollDirection));

            if (!_barrelRolling)
            {
                // Make sure the barrel roll result x and y are treated as the new X and Y axis
                InitReturnFromBank(Quaternion.Euler(transform.localRotation.eulerAngles.x, 
                                                    transform.localRotation.eulerAngles.y, 
                                                    _origZrot));
            }
        }

        // Navigation for buffer management on banking
        _prevBankLeft = InputManager.Instance.BankLeft;
        _prevBankRight = InputManager.Instance.BankRight;
    }

    /// <summary>
    /// Cancels any bank or return in progress. The roll itself is driven by BarrelRollMonitoring.
    /// </summary>
    protected void InitBarrelRoll()
    {
        _barrelRolling = true;
        _banking = false;
        _returnFromBank = false;
        _curBarrelRollDuration = 0f;
    }




    /*-----------------------------------*/
    /* ---------- BANKING LOGIC ----------*/
    /*-----------------------------------*/

    protected void BankingManagement()
    {
        // No new bank can start during a roll. The end of the roll starts the return instead.
        if (_barrelRolling)
        {
            return;
        }

        // Someone just started banking; lets start
        if (InputManager.Instance.BankLeft && !_banking)
        {
            // Left is checked first and sets _banking, so if both buttons are pressed from level
            // flight, the left bank wins.
            InitBank(Quaternion.Euler(transform.localRotation.eulerAngles.x, transform.localRotation.eulerAngles.y, _bankAmountInDegrees));
            _barrelRollDirection = 1f; // used for barrel roll counterclockwise
        }

        if (InputManager.Instance.BankRight && !_banking)
        {
            InitBank(Quaternion.Euler(transform.localRotation.eulerAngles.x, transform.localRotation.eulerAngles.y, -_bankAmountInDegrees));
            _barrelRollDirection = -1f; // used for barrel roll clockwise
        }

        // If no bank inputs, return from bank!
        if (!InputManager.Instance.BankLeft && !InputManager.Instance.BankRight && _banking)
        {
            _banking = false;
            InitReturnFromBank(Quaternion.Euler(transform.localRotation.eulerAngles.x, transform.localRotation.eulerAngles.y, _origZrot));
        }
    }

    protected void Bank()
    {
        // Progress goes from 0 to 1 over 1 / _bankSpeed seconds, which is 1 second at the default.
        _bankLerpProgress += Time.deltaTime * _bankSpeed;
        
        if (_returnFromBank)
        {
            if (_bankLerpProgress > 1f)
            {
                _bankLerpProgress = 1f;
                _returnFromBank = false;
            }

            // The lerp starts from the rotation captured at init, not the current one, so the
            // blend is linear in time.
            transform.localRotation = Quaternion.Lerp(_returnFromBankFrom, _returnFromBankTo, _bankLerpProgress);
        }
        else
        {
            if (_bankLerpProgress > 1f)
            {
                _bankLerpProgress = 1f;
                
                // We don't touch _banking here between reentrance prevention on the Return From Bank procedure, if we 
                // banked left and right at the same time for instance, we would initiate a return from bank procedure out of the blue if this were included
            }

            transform.localRotation = Quaternion.Lerp(_bankFrom, _bankTo, _bankLerpProgress);
        }
    }

    protected void InitBank(Quaternion to)
    {
        // Captures the current rotation, so a bank begun mid-return starts from where the ship is
        // now.
        _bankFrom = transform.localRotation;
        _bankTo = to;
        _banking = true;
        _bankLerpProgress = 0f;
        _returnFromBank = false;
    }

    protected void InitReturnFromBank(Quaternion to)
    {
        _returnFromBankFrom = transform.localRotation;
        _returnFromBankTo = to;
        _returnFromBank = true;


        // Restored to align rotation along its axis
        _bankLerpProgress = 0f;
    }
}
