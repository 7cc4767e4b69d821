/*
 * Drives a Rigidbody first-person player through mouse look, smoothed force-based movement, jumps,
 * ducking, zoom, and picking up, holding and throwing tapes. Other code reaches it through the
 * static instance, for example to drop a tape or to block grabbing. Initialize must run before the
 * first Update, because it fills the colour queue and the head, camera and ground-check values
 * that Update uses. Update reads input and chooses grab or throw. FixedUpdate applies movement
 * forces and steers any held tape toward a target that is kept in static fields.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//attach to the player at the top level so that the Rigidbody and Collider components are here
public class Player : MonoBehaviour
{
    public static Player instance;
    private bool isPaused = false;

    //camera settings
    public Vector2 mouseSensitivity;
    public float mouseLookLimit;
    public bool invertMouse;
    private Vector2 mouseInput;
    private Vector2 smoothedMouseInput;
    private Vector2 moveInput;
    private Vector2 smoothedMoveInput;
    public float mouseSmoothing;
    public float moveForce;
    public float moveSmoothing;
    public float moveDrag;
    public Rigidbody myRigidbody;
    private CapsuleCollider myCapsuleCollider;
    public Transform playerHeadTransform, playerCameraTransform;
    public Camera playerCamera;
    private Vector3 currentMoveForce, currentDragForce, lookRotation;


    //ducking
    public float duckHeight;
    public float duckSmooth;
    private Vector3 duckPos, standPos, headTargetPos;

    //jumping
    public float jumpForce;
    public float jumpTimeLeeway;
    private float jumpRequestedTime, leftGroundTime;
    private bool jumpRequested;
    public bool jumped;
    
    //grounded
    private float groundCheckDistance, groundCheckRadius;
    public bool isGrounded;
    private Ray groundCheckRay;

    private Vector3 pauseVelocity;

    public PhysicMaterial playerPhysicMaterial;
    
    //tape grabbing
    private RaycastHit tapeHit;
    public Transform tapeOutline;
    public LayerMask tapeMask;
    public float grabDistance;
    public float grabRadiusSmall;
    public float grabRadiusBig;
    public bool canGrab;
    public Transform holdPosition;
    public Rigidbody grabbedRigidbody;
    public Renderer grabbedRenderer;
    public float throwForce;
    public float throwSpin;
    public float holdSmoothing1, holdSmoothing2, rotSmoothing1, rotSmoothing2;
    /// <summary>
    /// Distance from the hold point to the tape at the moment it was grabbed, used to scale the
    /// hold smoothing inside a TV zone.
    /// </summary>
    public static float grabDist;
    public static Vector3 holdTargetPos;
    public static Quaternion holdTargetRot;
    public GameObject replaceTape;
    private MenuTape replaceTapeMT;
    public PhysicMaterial tapePhysics, holdPhysics;
    private Collider tapeCollider;
    public bool inTvZone;
    public Television inTvTrigger;
    public Transform tvTapeTransform;

    public bool tapeMoving;

    private float heldTime;

    public LayerMask groundedMask;

    private float FOV;
    public float zoomFOV, zoomSpeed;
    private float zoom, targetFOV;
    private bool isZooming;

    /// <summary>
    /// The outline colours cycle through this queue: each frame a tape is targeted, one colour is
    /// dequeued and enqueued again.
    /// </summary>
    private Queue<Color> outlineColors = new Queue<Color>();
    public Material outlineMaterial;
    private Color outlineColor;

    private Vector3 outOfTheWay = new Vector3(-999, -999, -999);

    void Awake()
    {
        instance = this;
        this.myRigidbody = this.GetComponent<Rigidbody>();
        this.myCapsuleCollider = this.GetComponent<CapsuleCollider>();
    }

    public void Initialize()
    {
        // Fills the queue with 25 colours, so the outline changes colour on every frame a tape
        // stays targeted.
        for (int i = 0; i < 25; i++)
        {
            this.outlineColors.Enqueue (ColorHelper.RandomBrightColor());
        }

        this.replaceTapeMT = this.replaceTape.GetComponent<MenuTape>();

        //get some references
        this.playerCamera = this.GetComponentInChildren<Camera>();
        this.playerCamera.enabled = false;
        this.playerCameraTransform = this.playerCamera.transform;
        this.playerHeadTransform = this.playerCameraTransform.parent;

        //calculate grounded stuff
        this.groundCheckRadius = this.myCapsuleCollider.radius * 0.95f;
        // For a head at y 1.6 and a capsule radius of 0.5, the radius is 0.475 and the cast length
        // 1.225, so the sphere's lowest point ends 0.1 below the player root's origin.
        this.groundCheckDistance = this.playerHeadTransform.localPosition.y - this.groundCheckRadius + 0.1f;
        this.groundCheckRay.direction = -Vector3.up;

        //duck values
        this.standPos = this.playerHeadTransform.localPosition;
        this.duckPos = this.standPos;
        // Ducking keeps the head's x and z and replaces only its height.
        this.duckPos.y = this.duckHeight;
        this.headTargetPos = this.standPos;
    }

    /// <summary>
    /// Lets go of a held tape with a random spin but no throw force. Apparition calls this when its
    /// figure appears.
    /// </summary>
    public void DropTape()
    {
        if (this.grabbedRigidbody != null)
        {
            this.grabbedRenderer.enabled = true;

            this.tapeMoving = true;
            StartCoroutine(this.TapeStop());

            this.replaceTape.SetActive(false);
            this.grabbedRigidbody.isKinematic = false;
            // Layer 10 is used for free tapes and layer 13 for held ones.
            this.grabbedRigidbody.gameObject.layer = 10;
            this.tapeCollider.material = this.tapePhysics;
            this.grabbedRigidbody.AddTorque(Random.insideUnitSphere * this.throwSpin);
            this.grabbedRigidbody = null;

            this.canGrab = true;
        }
    }

    /// <summary>
    /// Keeps tapeMoving true until the held tape is within 0.125 of the hold point, or is released;
    /// while it is true, a click cannot throw.
    /// </summary>
    IEnumerator TapeMoving()
    {
        while ((this.grabbedRigidbody != null) && Vector3.Distance(this.grabbedRigidbody.transform.position, this.holdPosition.position) > 0.125f)
        {
            yield return null;
        }

        this.tapeMoving = false;
    }

    /// <summary>
    /// The zoom value serves as both progress and lerp factor, so each frame covers a growing share
    /// of the remaining gap. With zoomSpeed 2, the zoom ends after about half a second and snaps to
    /// the target.
    /// </summary>
    IEnumerator Zooming()
    {
        while (this.isZooming)
        {
            this.playerCamera.fieldOfView = Mathf.Lerp(this.playerCamera.fieldOfView, this.targetFOV, this.zoom);
            this.zoom += Time.deltaTime * this.zoomSpeed;

            if (this.zoom > 1)
            {
                this.isZooming = false;
                this.playerCamera.fieldOfView = this.targetFOV;
            }

            yield return null;
        }
    }


    void Update()
    {
        if (Input.GetKeyDown(KeyCode.R))
        {
            Application.CaptureScreenshot ("Tapes" + Time.time + ".png");
        }

        if (!this.isPaused)
        {
            this.CheckGrounded();

            this.mouseInput.x = Input.GetAxisRaw("Mouse X");
            // Mouse Y is negated by default, because a positive x rotation pitches the camera
            // down.
            if (!this.invertMouse) this.mouseInput.y = -Input.GetAxisRaw("Mouse Y");
            else this.mouseInput.y = Input.GetAxisRaw("Mouse Y");
            this.mouseInput = Vector2.Scale(this.mouseInput, this.mouseSensitivity);
            // mouseSmoothing is the share of last frame's value that is kept. At 0.8, each frame
            // takes only 20 percent of the new input, and at 0 the input is used raw.
            this.smoothedMouseInput = Vector2.Lerp(this.mouseInput, this.smoothedMouseInput, this.mouseSmoothing);
            this.playerHeadTransform.Rotate(0, this.smoothedMouseInput.x, 0);
            // Yaw turns the head; pitch is stored separately and clamped to plus or minus
            // mouseLookLimit before it is applied to the camera.
            this.lookRotation.x = Mathf.Clamp(this.lookRotation.x + this.smoothedMouseInput.y, -this.mouseLookLimit, this.mouseLookLimit);
            this.playerCameraTransform.localEulerAngles = this.lookRotation;

            if (Input.GetButtonDown ("Jump"))
            {
                if (!this.jumped && this.isGrounded)
                {
                    this.DoJump();
                }
                else if (!this.jumped && (Time.time - this.leftGroundTime) < this.jumpTimeLeeway)
                {
                    this.DoJump();
                }
                else
                {
                    // Buffered jump, which CheckGrounded carries out on landing if it happens
                    // within the leeway.
                    this.jumpRequested = true;
                    this.jumpRequestedTime = Time.time;
                }
            }

            if (Input.GetMouseButtonDown (2))
            {
                // A press or release restarts the zoom with a new target. If a zoom coroutine is
                // already running, it takes the new target and no second one starts.
                this.zoom = 0.0f;
                this.targetFOV = this.zoomFOV;
                if (!this.isZooming)
                {
                    this.isZooming = true;
                    StartCoroutine(this.Zooming());
                }
            }

            if (Input.GetMouseButtonUp (2))
            {
                this.zoom = 0.0f;
                // Returns to the field of view last given to SetFOV.
                this.targetFOV = this.FOV;
                if (!this.isZooming)
                {
                    this.isZooming = true;
                    StartCoroutine(this.Zooming());
                }
            }

            //duck smoothing
            if (Input.GetButton ("Duck"))
            {
                this.headTargetPos = this.duckPos;
            }
            else
            {
                this.headTargetPos = this.standPos;
            }
            // With a fixed lerp factor, the head moves that share of the remaining distance each
            // frame; at 0.2 it moves 20 percent.
            this.playerHeadTransform.localPosition = Vector3.Lerp(this.playerHeadTransform.localPosition, this.headTargetPos, this.duckSmooth);

            //drop any held tapes & throw them
            if (Input.GetMouseButtonDown(0) && !this.inTvZone && this.grabbedRigidbody != null && !this.tapeMoving)
            {
                

                this.grabbedRenderer.enabled = true;

                this.tapeMoving = true;
                StartCoroutine(this.TapeStop());

                this.replaceTape.SetActive(false);
                this.grabbedRigidbody.isKinematic = false;
                this.grabbedRigidbody.gameObject.layer = 10;
                this.tapeCollider.material = this.tapePhysics;
                // The player's current velocity is added to the throw force vector.
                this.grabbedRigidbody.AddForce(this.playerCameraTransform.forward * this.throwForce + instance.myRigidbody.velocity);
                this.grabbedRigidbody.AddTorque(Random.insideUnitSphere * this.throwSpin);
                this.grabbedRigidbody = null;

                this.canGrab = true;
            }
            //if not, get a tape
            else if (this.canGrab && Physics.SphereCast(this.playerHeadTransform.position, this.grabRadiusSmall, this.playerCameraTransform.forward, out this.tapeHit, this.grabDistance, this.tapeMask))
            {
                // Objects tagged TV can be hit by the cast but are never outlined or grabbed.
                if (this.tapeHit.collider.tag != "TV")
                {
                    //update the outline
                    this.outlineColor = this.outlineColors.Dequeue();
                    this.outlineMaterial.SetColor ("_Color", this.outlineColor);
                    this.outlineColors.Enqueue (this.outlineColor);

                    this.tapeOutline.position = this.tapeHit.collider.transform.position;
                    this.tapeOutline.rotation = this.tapeHit.collider.transform.rotation;

                    //were we looking directly at a tape & clicked?
                    if (Input.GetMouseButtonDown(0))
                    {
                        this.tapeMoving = true;
                        this.canGrab = false;
                        this.heldTime = 0;
                        // The tape itself is hidden and follows the hold target, while
                        // replaceTape, parented to it, is the visible copy.
                        this.grabbedRigidbody = this.tapeHit.collider.gameObject.GetComponent<Rigidbody>();

                        this.grabbedRenderer = this.grabbedRigidbody.GetComponent<Renderer>();

                        this.grabbedRenderer.enabled = false;

                        // The tape's object name must be an integer seed, or int.Parse throws.
                        GameController.instance.currentTapeSeed = int.Parse(this.grabbedRigidbody.gameObject.name);

                        StartCoroutine (this.TapeMoving());
                        this.tapeCollider = this.tapeHit.collider;
                        this.tapeCollider.material = this.holdPhysics;
                        // Measured before the tape moves, so it holds the starting distance.
                        Player.grabDist = Vector3.Distance(this.holdPosition.position, this.grabbedRigidbody.position);

                        this.replaceTape.SetActive(true);
                        this.replaceTapeMT.GenerateTape (int.Parse (this.grabbedRigidbody.gameObject.name));
                        this.replaceTape.transform.position = this.grabbedRigidbody.position;
                        this.replaceTape.transform.rotation = this.grabbedRigidbody.rotation;
                        this.replaceTape.transform.parent = this.grabbedRigidbody.transform;

                        this.grabbedRigidbody.gameObject.layer = 13;
                        // Kinematic, so only MovePosition and MoveRotation in FixedUpdate move it.
                        this.grabbedRigidbody.isKinematic = true;

                        this.tapeOutline.position = this.outOfTheWay;
                    }
                }
                else
                {
                    this.tapeOutline.position = this.outOfTheWay;
                }
            }
            //if not, get another tape
            else if (this.canGrab && Physics.SphereCast(this.playerHeadTransform.position, this.grabRadiusBig, this.playerCameraTransform.forward, out this.tapeHit, this.grabDistance, this.tapeMask))
            {
                if (this.tapeHit.collider.tag != "TV")
                {
                    //update the outline
                    this.outlineColor = this.outlineColors.Dequeue();
                    this.outlineMaterial.SetColor ("_Color", this.outlineColor);
                    this.outlineColors.Enqueue (this.outlineColor);
                    
                    this.tapeOutline.position = this.tapeHit.collider.transform.position;
                    this.tapeOutline.rotation = this.tapeHit.collider.transform.rotation;

                    //were we looking directly at a tape & clicked?
                    if (Input.GetMouseButtonDown(0))
                    {
                        this.tapeMoving = true;
                        this.canGrab = false;
                        this.heldTime = 0;
                        this.grabbedRigidbody = this.tapeHit.collider.gameObject.GetComponent<Rigidbody>();

                        this.grabbedRenderer = this.grabbedRigidbody.GetComponent<Renderer>();

                        this.grabbedRenderer.enabled = false;

                        GameController.instance.currentTapeSeed = int.Parse(this.grabbedRigidbody.gameObject.name);

                        StartCoroutine (this.TapeMoving());
                        this.tapeCollider = this.tapeHit.collider;
                        this.tapeCollider.material = this.holdPhysics;
                        Player.grabDist = Vector3.Distance(this.holdPosition.position, this.grabbedRigidbody.position);

                        this.replaceTape.SetActive(true);
                        this.replaceTapeMT.GenerateTape (int.Parse (this.grabbedRigidbody.gameObject.name));
                        this.replaceTape.transform.position = this.grabbedRigidbody.position;
                        this.replaceTape.transform.rotation = this.grabbedRigidbody.rotation;
                        this.replaceTape.transform.parent = this.grabbedRigidbody.transform;

                        this.grabbedRigidbody.gameObject.layer = 13;
                        this.grabbedRigidbody.isKinematic = true;

                        this.tapeOutline.position = this.outOfTheWay;
                    }
                }
                else
                {
                    this.tapeOutline.position = this.outOfTheWay;
                }
            }
            else
            {
                // Parking the outline far away hides it whenever no tape is targeted.
                this.tapeOutline.position = this.outOfTheWay;
            }
        }
    }

    /// <summary>
    /// After a release, keeps tapeMoving true for two frames, then clears it.
    /// </summary>
    IEnumerator TapeStop()
    {
        yield return null;
        yield return null;
        this.tapeMoving = false;
    }

    /// <summary>
    /// Clears the hold, but unlike DropTape it leaves the tape's rigidbody kinematic, its renderer
    /// hidden and its layer at 13.
    /// </summary>
    public void SurrenderTape()
    {
        this.tapeCollider.material = this.tapePhysics;
        this.replaceTape.SetActive(false);
        this.canGrab = true;
        this.grabbedRigidbody = null;
    }

    void FixedUpdate()
    {
        //whip a rigidbody character around!
        if (!this.isPaused)
        {
            this.moveInput.x = Input.GetAxisRaw("Horizontal");
            this.moveInput.y = Input.GetAxisRaw("Vertical");
            // Clamping to length 1 stops diagonal input from pushing harder than straight input.
            this.moveInput = Vector2.ClampMagnitude(this.moveInput, 1.0f);
            this.smoothedMoveInput = Vector2.Lerp(this.moveInput, this.smoothedMoveInput, this.moveSmoothing);

            //figure out drag depending on grounded, then use that for max speed
            this.currentDragForce.x = -this.myRigidbody.velocity.x;
            this.currentDragForce.z = -this.myRigidbody.velocity.z;

            // The drag term works against horizontal velocity, so speed levels off where input
            // equals velocity times moveDrag. At full input with moveDrag 0.2, that is 5 units per
            // second. Drag's y stays 0, so falling is not slowed.
            this.currentMoveForce = (this.playerHeadTransform.forward * this.smoothedMoveInput.y) + (this.playerHeadTransform.right * this.smoothedMoveInput.x) + (this.currentDragForce * this.moveDrag);

            this.myRigidbody.AddForce(this.currentMoveForce * this.moveForce);

            if (this.isGrounded && this.moveInput.magnitude < 0.1f && this.myRigidbody.velocity.magnitude < 1)
            {
                // High friction while standing still on the ground keeps the player from sliding,
                // for example down slopes.
                this.playerPhysicMaterial.staticFriction = 25.0f;
                this.playerPhysicMaterial.dynamicFriction = 25.0f;
            }
            else
            {
                this.playerPhysicMaterial.staticFriction = 1.0f;
                this.playerPhysicMaterial.dynamicFriction = 1.0f;
            }

            if (this.grabbedRigidbody != null)
            {
                if (!this.inTvZone)
                {


                    // Ramps from 0 to 1 over one second of physics steps after a grab, shifting
                    // the smoothing from the first value to the second.
                    this.heldTime = Mathf.Clamp01 (this.heldTime + Time.deltaTime);

                    // The lerp factor is the share of the tape's current position it keeps. For
                    // example, holdSmoothing1 0.9, holdSmoothing2 0.5 and heldTime 0.5 give 0.7,
                    // so the tape closes 30 percent of the gap each step.
                    Player.holdTargetPos = Vector3.Lerp(this.holdPosition.position, this.grabbedRigidbody.position, Mathf.Lerp (this.holdSmoothing1, this.holdSmoothing2, this.heldTime));
                    Player.holdTargetRot = Quaternion.Lerp (this.holdPosition.rotation, this.grabbedRigidbody.rotation, Mathf.Lerp (this.rotSmoothing1, this.rotSmoothing2, this.heldTime));
                }
                else
                {
                    // Inside a TV zone, the target becomes the TV's tape slot. The smoothing runs
                    // from holdSmoothing2 when the tape is at the hold point to holdSmoothing1
                    // when it is grabDist away from it.
                    Player.holdTargetPos = Vector3.Lerp(this.tvTapeTransform.position, this.grabbedRigidbody.position, Mathf.Lerp (this.holdSmoothing2, this.holdSmoothing1, Mathf.InverseLerp (0, Player.grabDist, Vector3.Distance(this.holdPosition.position, this.grabbedRigidbody.position))));
                    Player.holdTargetRot = Quaternion.Lerp (this.tvTapeTransform.rotation, this.grabbedRigidbody.rotation, Mathf.Lerp (this.rotSmoothing2, this.rotSmoothing1, Mathf.InverseLerp (0, Player.grabDist, Vector3.Distance(this.holdPosition.position, this.grabbedRigidbody.position))));
                }

                this.grabbedRigidbody.MovePosition (Player.holdTargetPos);
                this.grabbedRigidbody.MoveRotation (Player.holdTargetRot);
            }
        }
    }

    void DoJump()
    {
        this.jumped = true;
        this.jumpRequested = false;
        this.jumpRequestedTime = 0;
        // Zeroes vertical velocity before the impulse, so a jump starts the same whether the
        // player was rising or falling.
        myRigidbody.velocity = Vector3.Scale(myRigidbody.velocity, Vector3.one - Vector3.up);
        this.myRigidbody.AddForce(Vector3.up * this.jumpForce, ForceMode.Impulse);
    }

    void CheckGrounded()
    {
        this.groundCheckRay.origin = this.playerHeadTransform.position;

        // The sphere is cast down from the head, not from the feet, so ducking moves the probe's
        // start point.
        if (Physics.SphereCast(this.groundCheckRay, this.groundCheckRadius, this.groundCheckDistance, groundedMask))
        {
            if (!this.isGrounded)
            {
                this.jumped = false;

                // Carries out a buffered jump only if the press came less than jumpTimeLeeway
                // before landing.
                if (this.jumpRequested && Time.time - this.jumpRequestedTime < this.jumpTimeLeeway)
                {
                    this.DoJump();
                }
            }

            this.isGrounded = true;
        }
        else
        {
            // Set on the first frame the probe misses, so the leeway runs from leaving the ground.
            if (this.isGrounded) this.leftGroundTime = Time.time;
            this.isGrounded = false;
        }
    }

    
    public void Pause()
    {
        this.isPaused = true;
        // Velocity is stored so UnPause can resume motion; Update and FixedUpdate skip input and
        // forces while paused, though the screenshot key still works.
        pauseVelocity = this.myRigidbody.velocity;
        this.myRigidbody.isKinematic = true;
        this.myRigidbody.constraints = RigidbodyConstraints.FreezeAll;
    }
    
    public void UnPause()
    {
        this.isPaused = false;
        this.myRigidbody.isKinematic = false;
        this.myRigidbody.velocity = pauseVelocity;
        // Unpausing unfreezes position but keeps rotation frozen.
        this.myRigidbody.constraints = RigidbodyConstraints.FreezeRotation;
    }
    
    public void TogglePause()
    {
        if (this.isPaused)
        {
            this.UnPause();
        }
        else
        {
            this.Pause();
        }
    }

    public void SetFOV(float fov)
    {
        this.playerCamera.fieldOfView = fov;
        // Also remembered as the field of view that zooming returns to.
        this.FOV = fov;
    }
}
