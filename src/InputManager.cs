using UnityEngine;

/// <summary>
///  A class to store all inputs for the game; hold in its own script so all other management classes or objects can check it without
///  constantly instantiating every check and logic needed for the newly-established inputs.
/// </summary>
public class InputManager : MonoBehaviour
{
    /*------------------------------------------*/
    /* ------------ BASIC PROPERTIES ------------*/
    /*------------------------------------------*/

    public static InputManager Instance
    {
        // Lazily creates a manager if none exists. AddComponent runs Awake immediately while
        // _instance is still null, so Awake takes the first-instance branch and the assignment
        // here stores the same component.
        get 
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("InputManager");
                _instance = go.AddComponent<InputManager>();
            }
            return _instance;
        }
    }

    // Holds all the input data we need in one place.
    protected static InputManager _instance;
    protected float _moveHorizontal;
    protected float _moveVertical;
    protected bool _bankRight;
    protected bool _bankLeft;
    protected float _break;
    protected float _accel;
    protected bool _shoot;
    protected bool _bomb;
    protected bool _special;
    protected bool _accept;

    public float MoveHorizontal 
    {
        get {return _moveHorizontal;}
    }

    public float MoveVertical
    {
        get {return _moveVertical;}
    }

    public bool BankLeft
    {
        get {return _bankLeft;}
    }

    public bool BankRight
    {
        get {return _bankRight;}
    }

    public float Break
    {
        get {return _break;}
    }

    public float Accel
    {
        get {return _accel;}
    }

    public bool Shoot
    {
        get {return _shoot;}
    }

    public bool Bomb
    {
        get {return _bomb;}
    }

    public bool Special
    {
        get {return _special;}
    }

    public bool Accept
    {
        get {return _accept;}
    }

    // Special dpad / menu inputs for navigating menus
    protected int _curDpadX;
    protected int _prevDpadX;
    protected bool _menuLeft;
    protected bool _menuRight;

    protected int _curDpadY;
    protected int _prevDpadY;
    protected bool _menuUp;
    protected bool _menuDown;

    public bool MenuLeft
    {
        get {return _menuLeft;}
    }

    public bool MenuRight
    {
        get {return _menuRight;}
    }

    public bool MenuUp
    {
        get {return _menuUp;}
    }

    public bool MenuDown
    {
        get {return _menuDown;}
    }

    // Horizontal stick tilt converted to -1 / 0 / 1 like the dpad, so the stick can navigate menus as well
    protected int _curLeftStickX;
    protected int _prevLeftStickX;

    // Vertical stick tilt converted to -1 / 0 / 1 like the dpad, so the stick can navigate menus as well
    protected int _curLeftStickY;
    protected int _prevLeftStickY;

    // Another version of ignoring for if the leftstick is being used as well.
    protected bool _leftStickMenuIgnore;



    /*------------------------------------------*/
    /* --------------- INITIALIZATION ------------*/
    /*------------------------------------------*/

    protected void Awake()
    {
        // Singleton forced in to manager class, this is our input source.
        if (_instance != null)
        {
            // A second manager logs and pauses the editor, and _instance keeps pointing at the
            // first one.
            Debug.LogError("NO! It's like highlander, there can be only one! :[");
            Debug.Break();
        }else
        {
            _instance = this;
        }
        // Kept across scene loads, so button states and dpad or stick history carry over between
        // scenes.
        DontDestroyOnLoad(this.gameObject);

        // Initialize 
        _moveHorizontal = 0f;
        _moveVertical = 0f;
        _bankRight = false;
        _bankLeft = false;
        _break = 0f;
        _accel = 0f;

        _shoot = false;
        _bomb = false;
        _special = false;
        _accept = false;

        _curDpadX = 0;
        _prevDpadX = 0;
        _menuLeft = false;
        _menuRight = false;

        _curDpadY = 0;
        _prevDpadY = 0;
        _menuUp = false;
        _menuDown = false;

        _curLeftStickX = 0;
        _prevLeftStickX = 0;

        _curLeftStickY = 0;
        _prevLeftStickY = 0;

        _leftStickMenuIgnore = false;
    }




    /*------------------------------------------*/
    /* --------------- UPDATE --------------------*/
    /*------------------------------------------*/

    protected void Update()
    {
        CheckInputs();
    }
    



    /*------------------------------------------*/
    /* --------------- CLEANUP ------------------*/
    /*------------------------------------------*/

    protected void OnDestroy()
    {
        // Clearing this lets the next Instance access create a fresh manager.
        _instance = null;
    }




    /*------------------------------------------*/
    /* --------------- LOGIC METHODS ------------*/
    /*------------------------------------------*/

    protected void CheckInputs()
    {
        MenuNavigationLogic();

        _moveHorizontal = Input.GetAxis("Horizontal");
        _moveVertical = Input.GetAxis("Vertical");

        // GetKeyDown and GetKeyUp are true only in the frame of the change, so these flags stay
        // true from the press frame until the release frame.
        if (Input.GetKeyDown("joystick button 4"))
        {
            _bankLeft = true;
        }else if (Input.GetKeyUp("joystick button 4"))
        {
            _bankLeft = false;
        }

        if (Input.GetKeyDown("joystick button 5"))
        {
            _bankRight = true;
        }
        else if (Input.GetKeyUp("joystick button 5"))
        {
            _bankRight = false;
        }

        
        // Break keeps only negative axis values and Accel only positive ones, so Break lies in
        // -1..0 and Accel in 0..1.
        _break = Input.GetAxis("Break");
        _break = (_break < 0f) ? _break : 0f;
        
        _accel = Input.GetAxis("Accel");
        _accel = (_accel > 0f) ? _accel : 0f;



        if (Input.GetKeyDown("joystick button 2"))
        {
            _shoot = true;
        }
        else if (Input.GetKeyUp("joystick button 2"))
        {
            _shoot = false;
        }

        if (Input.GetKeyDown("joystick button 1"))
        {
            _bomb = true;
        }
        else if (Input.GetKeyUp("joystick button 1"))
        {
            _bomb = false;
        }

        if (Input.GetKeyDown("joystick button 3"))
        {
            _special = true;
        }
        else if (Input.GetKeyUp("joystick button 3"))
        {
            _special = false;
        }

        if (Input.GetKeyDown("joystick button 0"))
        {
            _accept = true;
        }
        else if (Input.GetKeyUp("joystick button 0"))
        {
            _accept = false;
        }
    }




    /*------------------------------------------*/
    /* --------------- LOGIC METHODS ------------*/
    /*------------------------------------------*/

    protected void MenuNavigationLogic()
    {
        // When the stick and dpad are both off neutral in the same frame, no menu step is produced
        // at all.
        if (StickAndDpadConflict())
        {
            _menuLeft = false;
            _menuRight = false;
            _menuUp = false;
            _menuDown = false;
            return;
        }

        DpadMenuNavigationLogic();

        // With the dpad held the stick rests (no conflict), so it has no step to add and must not wipe the dpad's
        if (_curDpadX == 0 && _curDpadY == 0)
        {
            LeftStickMenuNavigationLogic();
        }
    }

    public bool StickAndDpadConflict()
    {
        // Hack prevention for holding the left stick plus pressing the dpad at the same time 
        bool leftStickActive = (!Mathf.Approximately(Input.GetAxis("Horizontal"), 0f) || !Mathf.Approximately(Input.GetAxis("Vertical"), 0f));
        // The int cast truncates toward zero, so 0.99 becomes 0 and only a fully pressed dpad axis
        // counts as active.
        bool dpadActive = ((int)Input.GetAxis("DPadX") != 0 || (int)Input.GetAxis("DPadY") != 0);

        return leftStickActive && dpadActive;
    }

    /// <summary>
    /// Edge detection: a step flag is true only in the frame the dpad value changes. Holding a
    /// direction gives one step, and returning to 0 clears both flags.
    /// </summary>
    protected void DpadMenuNavigationLogic()
    {

        _curDpadX = ((int)Input.GetAxis("DPadX"));
        if (_curDpadX != _prevDpadX)
        {
            switch(_curDpadX)
            {
                case -1:
                    _menuLeft = true;
                    _menuRight = false;
                    break;
                case 0:
                    _menuLeft = false;
                    _menuRight = false;
                    break;
                case 1:
                    _menuLeft = false;
                    _menuRight = true;
                    break;
            }
        }else
        {
            _menuLeft = false;
            _menuRight = false;
        }
        _prevDpadX = _curDpadX;



        _curDpadY = ((int)Input.GetAxis("DPadY"));
        if (_curDpadY != _prevDpadY)
        {
            switch(_curDpadY)
            {
                // Down is -1 and up is 1 on the DPadY axis.
                case -1:
                    _menuUp = false;
                    _menuDown = true;
                    break;
                case 0:
                    _menuUp = false;
                    _menuDown = false;
                    break;
                case 1:
                    _menuUp = true;
                    _menuDown = false;
                    break;
            }
        }else
        {
            _menuUp = false;
            _menuDown = false;
        }
        _prevDpadY = _curDpadY;
    }

    /// <summary>
    /// Turns stick tilt into the same -1 / 0 / 1 steps as the dpad, with the same edge detection.
    /// </summary>
    protected void LeftStickMenuNavigationLogic()
    {
        // Treat the stick in as if it were the same as the dpad. X first   
        if (_leftStickMenuIgnore)
        {
            // Keep ignoring the stick until it returns to neutral, so one tilt registers only one menu step
            _leftStickMenuIgnore = (!Mathf.Approximately(Input.GetAxis("Vertical"), 0f) || !Mathf.Approximately(Input.GetAxis("Horizontal"), 0f));
            if (_leftStickMenuIgnore)
            {
                return;
            }
        }  

        float curHorizStickTiltAmount = Input.GetAxis("Horizontal");
        // Tilt within ±0.1 maps to 0. For example, -0.05 gives 0, -0.3 gives -1, and exactly 0.1
        // gives 0.
        _curLeftStickX = Mathf.Approximately(curHorizStickTiltAmount, 0f) ? 0 : (curHorizStickTiltAmount < -0.1f) ? -1 : (curHorizStickTiltAmount > 0.1f) ? 1 : 0;
        if (_curLeftStickX != _prevLeftStickX)
        {
            switch(_curLeftStickX)
            {
                case -1:
                    _menuLeft = true;
                    _menuRight = false;
                    break;
                case 0:
                    _menuLeft = false;
                    _menuRight = false;
                    break;
                case 1:
                    _menuLeft = false;
                    _menuRight = true;
                    break;
            }
        }else
        {
            _menuLeft = false;
            _menuRight = false;
        }
        _prevLeftStickX = _curLeftStickX;

        // Y next so we can do diag rejection after having matched up all the delta input values
        float curVertStickTiltAmount = Input.GetAxis("Vertical");
        _curLeftStickY = Mathf.Approximately(curVertStickTiltAmount, 0f) ? 0 : (curVertStickTiltAmount < -0.1f) ? -1 : (curVertStickTiltAmount > 0.1f) ? 1 : 0;
        if (_curLeftStickY != _prevLeftStickY)
        {
            switch(_curLeftStickY)
            {
                case -1:
                    _menuUp = false;
                    _menuDown = true;
                    break;
                case 0:
                    _menuUp = false;
                    _menuDown = false;
                    break;
                case 1:
                    _menuUp = true;
                    _menuDown = false;
                    break;
            }
        }else
        {
            _menuUp = false;
            _menuDown = false;
        }
        _prevLeftStickY = _curLeftStickY;

        // Fix detection on the diagonals so that it doesn't fire off both directions with our custom logic
        DiagonalRejectionForMenus();

        // Start ignoring the stick once it has produced a menu step
        _leftStickMenuIgnore = (_menuUp || _menuDown || _menuLeft || _menuRight);

        // For reference:
        // Left = -1;
        // Right = 1;
        // Down = -1;
        // Up = 1;
    }

    /// <summary>
    /// When a vertical and a horizontal step fire in the same frame, only the axis with the larger
    /// tilt is kept, and ties go to the horizontal one. For example, a stick at (0.4, 0.7) keeps up
    /// and drops right.
    /// </summary>
    protected void DiagonalRejectionForMenus()
    {
        // Top left, Top right, Down right and Down left relative to UI anchoring 
        if (_menuUp && _menuLeft)
        {
            float yVal = Input.GetAxis("Vertical");
            float xVal = Input.GetAxis("Horizontal");
            // X is negated so both values are compared as positive magnitudes.
            xVal *= -1;

            _menuUp = (yVal > xVal);
            _menuLeft = !_menuUp;
        }
        else if (_menuUp && _menuRight)
        {
            float yVal = Input.GetAxis("Vertical");
            float xVal = Input.GetAxis("Horizontal");

            _menuUp = (yVal > xVal);
            _menuRight = !_menuUp;
        }
        else if (_menuDown && _menuRight)
        {
            float yVal = Input.GetAxis("Vertical");
            yVal *= -1;
            float xVal = Input.GetAxis("Horizontal");

            _menuDown = (yVal > xVal);
            _menuRight = !_menuDown;
        }
        else if (_menuDown && _menuLeft)
        {
            float yVal = Input.GetAxis("Vertical");
            float xVal = Input.GetAxis("Horizontal");

            // Both values are negative here, so y < x means the vertical tilt is larger.
            _menuDown = (yVal < xVal);
            _menuLeft = !_menuDown;
        }
    }
}
