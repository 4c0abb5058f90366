/*
 * Drives the player: ground checks, up to three jumps with their animation triggers, and a gradual
 * speed-up. Animator speed doubles as the world's scroll speed and is published each frame in the
 * static deltaSpeed and deltaSpeedVector, which LevelController and the hazards read. Jump is
 * called from outside, and IncreaseSpeed runs on a repeating invoke started from Start.
 */
using UnityEngine;

public class Player : MonoBehaviour {

    /// <summary>
    /// Animator speed times frame time. It becomes 0 once the game is over, which stops all
    /// scrolling.
    /// </summary>
    public static float deltaSpeed;
    public static Vector3 deltaSpeedVector;

    private Rigidbody2D rb2D;
    private Animator animator;

    [Header("Speed Settings")]
    public float startSpeed = 2;
    public float increment = 0.2f;
    public int amountRepeat = 10;
    public int repeatRateSec = 10;

    public float jumpForce;
    
    public LayerMask groundMask;
    public Transform[] groundCheck;

    private float jumpSoundDelay = 1;
    public float maxSpeed;

    private float groundCheckRadius = 0.18f;
    private float lastGroundedTime = 0;

    private bool increasingSpeed;
    private int amountIncreased = 0;
    private bool grounded = false;
    private static bool jumped = false;
    private static bool doubleJumped = false;
    private bool tripleJumped = false;

    public static bool isInvulnerable;
    public static bool isTripleJumpActive;

    public static bool isJumped {
        get {
            return jumped;
        }
    }
    public static bool isDoubleJumped {
        get {
            return doubleJumped;
        }
    }

    // Start is called before the first frame update
    void Start() {
        // Without the menu's GameController the level is loading the menu instead.
        if (GameController.instance == null) {
            enabled = false;
            return;
        }
        rb2D = GetComponent<Rigidbody2D>();
        animator = GetComponent<Animator>();
        animator.speed = startSpeed;
        // Statics survive scene reloads, so jump and booster flags from a previous round are reset
        // here.
        jumped = false;
        doubleJumped = false;
        if(GameController.instance.testing && GameController.instance.startInvulnerable) {
            isInvulnerable = true;
        } else {
            isInvulnerable = false;
        }
        isTripleJumpActive = false;
        IncreaseSpeedContinuously();
    }

    // Update is called once per frame
    void Update() {
        if (GameController.instance.gameOver == true) {
            animator.speed = 0;
        }
        deltaSpeed = animator.speed * Time.deltaTime;
        deltaSpeedVector = Vector3.left * deltaSpeed;

        // The player is grounded if either check point touches ground. Landing restores every
        // jump, and the landing sound plays at most once per jumpSoundDelay seconds.
        if (Physics2D.OverlapCircle(groundCheck[0].position, groundCheckRadius, groundMask) || Physics2D.OverlapCircle(groundCheck[1].position, groundCheckRadius, groundMask)) {
            if (!grounded) {
                if (lastGroundedTime + jumpSoundDelay < Time.time) {
                    AudioManager.instance.Play("PlayerLand");
                    lastGroundedTime = Time.time;
                }
                jumped = false;
                doubleJumped = false;
                tripleJumped = false;
            }
            grounded = true;
        } else {
            grounded = false;
        }
        animator.SetBool("grounded", grounded);
        // While falling, "fall" plays once no jump is left: after a triple jump, or after a double
        // jump without the triple-jump booster. Otherwise "hover" plays.
        if(rb2D.velocity.y < 0) {
            if (tripleJumped) {
                animator.SetTrigger("fall");
            }else if (doubleJumped && !isTripleJumpActive) {
                animator.SetTrigger("fall");
            } else {
                animator.SetTrigger("hover");
            }
        }
    }

    public void Jump() {
        // Each call spends the next available jump; with all jumps spent it returns without
        // effect.
        if(jumped == false) {
            jumped = true;
        } else if (doubleJumped == false) {
            doubleJumped = true;
        } else if(isTripleJumpActive == true && tripleJumped == false) {
            tripleJumped = true;
        } else {
            return;
        }
        // Zeroing velocity first makes every jump the same height, regardless of fall speed.
        rb2D.velocity = Vector2.zero;
        rb2D.AddForce(new Vector2(0, jumpForce));
        animator.SetTrigger("jump");
        AudioManager.instance.Play("PlayerJump");
    }

    public void DecreaseSpeed() {
        // Lowers speed by 1, but only above 2: 3.4 becomes 2.4 and 2 stays.
        if (animator.speed > 2) {
            animator.speed -= 1;
        }
    }

    public void IncreaseSpeed() {
        if (increasingSpeed && GameController.instance.gameOver == false) {
            // Each tick adds increment unless speed has already reached maxSpeed, but the tick is
            // counted either way. Start 2, increment 0.2 and 10 repeats give 4 after 100 s, if
            // maxSpeed is at least 4. The tick after the last repeat cancels the invoke.
            if (amountRepeat > amountIncreased) {
                if (animator.speed < maxSpeed) {
                    animator.speed += increment;
                }
                amountIncreased += 1;
                AudioManager.instance.pitchAdjust("Theme", animator.speed, startSpeed);
            } else {
                increasingSpeed = false;
                CancelInvoke("IncreaseSpeed");
            }
        }
    }

    public void IncreaseSpeedContinuously() {
        increasingSpeed = true;
        InvokeRepeating("IncreaseSpeed", repeatRateSec, repeatRateSec);
    }
}
