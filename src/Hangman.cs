/*
 * Drives an enemy that patrols between its spawn point and a child named "target", pausing at each
 * end and turning in between, and throws an axe when the player is above and ahead of it.
 * FixedUpdate advances a six-state cycle with a normalized progress value. Fire starts an attack
 * phase, timed by attackingTimer, in which the held axe is released and later replaced through
 * Reload. A hit from the player or a player shot stuns it, and after stunDuration a "getup"
 * animation plays. OnAnimationFinished, called back by the AnimationQueue registered in Start,
 * then resumes the patrol. The flags move, stunned, attacking and waitForGetUp together choose
 * what FixedUpdate does.
 */
using UnityEngine;
using System;


public class Hangman : IEnemy
{
    /// <summary>
    /// Seconds spent idle at each end of the patrol before turning.
    /// </summary>
    public float waitTime = 1.0f;
    /// <summary>
    /// Seconds a stun lasts before the getup animation starts; counted only while not attacking.
    /// </summary>
    public float stunDuration = 3.0f;
    /// <summary>
    /// Seconds into an attack at which the held axe is released.
    /// </summary>
    public float throwTime = 0.2f;
    /// <summary>
    /// Seconds into an attack after which a new axe is spawned if the last one was thrown.
    /// </summary>
    public float reloadTime = 1.4f;
    /// <summary>
    /// Seconds after which the attack phase ends and attacking is cleared.
    /// </summary>
    public float attackingTime = 5.0f;

    /// <summary>
    /// Patrol speed in world units per second, turned into a progress rate in Start.
    /// </summary>
    public float speed;
    /// <summary>
    /// Seconds a 180 degree turn takes.
    /// </summary>
    public float rotationTime;

    /// <summary>
    /// Minimum horizontal distance ahead of the enemy the player must be for a throw.
    /// </summary>
    public float detectionRangeMin = 0.5f;
    /// <summary>
    /// Maximum straight-line distance to the player for a throw.
    /// </summary>
    public float detectionRangeMax = 2.0f;

    public Transform model;
    /// <summary>
    /// Bone the axe is parented to while held, so it follows the hand animation.
    /// </summary>
    public Transform boneHand;
    public GameObject prefabAxe;
    public AudioClip sndWalk;
    public AudioClip sndStun;
    public AudioClip sndFire;

    private Vector3 leftPosition;
    private Vector3 rightPosition;
    /// <summary>
    /// Normalized 0..1 position within the current state; reset to 0 on every state change.
    /// </summary>
    private float progress = 0.0f;
    /// <summary>
    /// Fraction of the patrol path covered per second. Example: speed 2 with ends 4 units apart
    /// gives 0.5, so one walk takes 2 seconds.
    /// </summary>
    private float movePerSecond;
    private State state;
    private AnimationQueue anim;
    private float stunTimer;
    /// <summary>
    /// Axe currently held in the hand; null between a throw and the next Reload.
    /// </summary>
    private HangmanAxe axe = null;
    private float attackingTimer;

    private bool attacking = false;
    /// <summary>
    /// Keeps a reloaded axe from being thrown a second time within the same attack.
    /// </summary>
    private bool thrown = false;
    /// <summary>
    /// Set by a hit and also by Fire, which uses it to keep the patrol branch of FixedUpdate from
    /// running during an attack.
    /// </summary>
    private bool stunned = false;
    private bool move = true;
    /// <summary>
    /// While true FixedUpdate returns at once, freezing timers and movement until
    /// OnAnimationFinished sees the getup end.
    /// </summary>
    private bool waitForGetUp = false;

    /// <summary>
    /// Cycle order is moveRight, waitRight, turnToLeft, moveLeft, waitLeft, turnToRight, then back
    /// to moveRight.
    /// </summary>
    private enum State
    {
        moveRight,
        waitRight,
        turnToLeft,
        moveLeft,
        waitLeft,
        turnToRight
    }

	
    void Start()
    {
        Transform target = gameObject.transform.FindChild("target");

        // Registering the callback is what lets OnAnimationFinished end the getup and attack
        // phases.
        anim = (AnimationQueue)model.GetComponent(typeof(AnimationQueue));
        anim.SetCallback(this);

        // Without a target the enemy stands still: move stays false and both end positions remain
        // zero.
        if (target != null)
        {
            // The target is left of the start position
            if (target.position.x < transform.position.x)
            {
                leftPosition = target.position;
                rightPosition = transform.position;
                // Yaw 180 faces left and 0 faces right; the turn states interpolate between these.
                transform.eulerAngles = new Vector3(0.0f, 180.0f, 0.0f);
                state = State.moveLeft;
            }
            else
            {
                leftPosition = transform.position;
                rightPosition = target.position;
                transform.eulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
                state = State.moveRight;
            }
			anim.AddAnimation("walk", true);
			move = true;
		}
		else
		{
			move = false;
		}

        // setup sound
        if (audio != null && sndWalk != null)
        {
            audio.clip = sndWalk;
            audio.loop = true;
            audio.Play();
        }

        progress = 0.0f;
        movePerSecond = speed / Mathf.Abs(leftPosition.x - rightPosition.x);

        // Gives the enemy an axe in hand before its first attack.
        Reload();
	}

    private void FixedUpdate()
    {
        // waitForGetUp also pauses the attack timer, so a getup halts everything until its
        // animation ends.
        if (Game.GetState() != Game.State.play || Game.paused || waitForGetUp)
        {
            return;
        }

        // With the defaults the axe leaves the hand once attackingTimer passes 0.2 s, a new one
        // appears after 1.4 s, and the phase ends after 5 s. The reload branch needs axe to be
        // null, so before the throw each step falls through to the throw branch.
        if (attacking)
        {
            attackingTimer += Time.fixedDeltaTime;

            if (attackingTimer > attackingTime)
            {
                attacking = false;
            }
            else if (attackingTimer > reloadTime &&
                axe == null)
            {
                Reload();
            }
            else if (attackingTimer > throwTime &&
                axe != null && !thrown)
            {
                axe.Fire();
                // Dropping the reference lets the reload branch spawn a replacement; the thrown
                // axe now moves on its own.
                axe = null;
                thrown = true;
                if (audio != null && sndFire != null)
                {
                    audio.PlayOneShot(sndFire);
                }
            }
        }

        // Fire also sets stunned, so once attacking clears this countdown runs, unless the attack
        // animation has already cleared stunned in OnAnimationFinished.
        if (stunned && attacking == false)
        {
            stunTimer -= Time.fixedDeltaTime;

            if (stunTimer < 0.0f)
            {
                // move is set here, but waitForGetUp stops FixedUpdate until the getup animation
                // finishes, where move is recomputed.
                move = true;
                waitForGetUp = true;

                anim.StopAnimation();
                anim.AddAnimation("getup", false);
            }
        }
        else if (move)
        {
            // Walking advances by movePerSecond, a turn takes rotationTime seconds and a wait
            // takes waitTime seconds. Example: waitTime 1.0 at a 0.02 s step needs 50 steps.
            if (state == State.moveLeft || state == State.moveRight)
            {
                progress += Time.fixedDeltaTime * movePerSecond;
            }
            else if (state == State.turnToRight || state == State.turnToLeft)
            {
                // wait some more time when changing direction
                progress += Time.fixedDeltaTime / rotationTime;
            }
            else
            {
                // wait some time at the end positions
                progress += Time.fixedDeltaTime / waitTime;
            }

            // Snapping to the end point on each transition discards any overshoot beyond progress
            // 1.
            if (progress >= 1.0f)
            {
                progress = 0.0f;

                if (state == State.moveLeft)
                {
                    transform.position = leftPosition;

                    anim.AddAnimation("idle", true);
                    state = State.waitLeft;
                }
                else if (state == State.waitLeft)
                {
                    transform.position = leftPosition;

                    anim.AddAnimation("walk", true);
                    state = State.turnToRight;
                }
                else if (state == State.turnToRight)
                {
                    transform.eulerAngles = new Vector3(0.0f, 0.0f, 0.0f);

                    anim.AddAnimation("walk", true);
                    state = State.moveRight;
                }
                else if (state == State.moveRight)
                {
                    transform.position = rightPosition;

                    anim.AddAnimation("idle", true);
                    state = State.waitRight;
                }
                else if (state == State.waitRight)
                {
                    transform.position = rightPosition;

                    anim.AddAnimation("walk", true);
                    state = State.turnToLeft;
                }
                else
                {
                    transform.eulerAngles = new Vector3(0.0f, 180.0f, 0.0f);

                    anim.AddAnimation("walk", true);
                    state = State.moveLeft;
                }

                // toggle sound
                if (audio != null)
                {
                    // The looping walk sound stops while idling at an end and restarts for turning
                    // and walking.
                    if (state == State.waitRight || state == State.waitLeft)
                    {
                        audio.Stop();
                    }
                    else
                    {
                        audio.Play();
                    }
                }
            }
            else
            {
                if (state == State.moveLeft)
                {
                    // Linear interpolation: progress 0 is rightPosition and 1 is leftPosition, so
                    // at 0.25 the enemy is a quarter of the way left.
                    transform.position = leftPosition * progress + rightPosition * (1.0f - progress);
                }
                else if (state == State.turnToRight)
                {
                    // Yaw falls from 180 to 0 as progress rises, turning to face right.
                    transform.eulerAngles = new Vector3(0.0f, 180.0f * (1.0f - progress), 0.0f);
                }
                else if (state == State.moveRight)
                {
                    transform.position = rightPosition * progress + leftPosition * (1.0f - progress);
                }
                else if (state == State.turnToLeft)
                {
                    // Yaw rises from 0 to 180, turning to face left.
                    transform.eulerAngles = new Vector3(0.0f, 180.0f * progress, 0.0f);
                }
            }

            // only move and fire if not turning
            if (state != State.turnToRight && state != State.turnToLeft)
            {
                Vector3 direction = Game.GetPumpkin().transform.position - transform.position;

                // The player must be within detectionRangeMax and above the enemy.
                if (direction.y > 0.0f && direction.magnitude < detectionRangeMax)
                {
                    // The player must also be ahead in the facing direction by more than
                    // detectionRangeMin. Example facing right: an offset of (1.0, 0.5) has length
                    // about 1.12, below 2.0, and x above 0.5, so it throws; an offset of (0.3,
                    // 1.0) does not.
                    if (((state == State.moveLeft || state == State.waitLeft) && direction.x < -detectionRangeMin) ||
                        ((state == State.moveRight || state == State.waitRight) && direction.x > detectionRangeMin))
                    {
                        Fire();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Always returns true. Hits are ignored while stunned except during an attack, because Fire
    /// also sets stunned; a hit then cancels the attack.
    /// </summary>
    public override bool OnCollision(CollisionShape _collider)
    {
        if (_collider != null)
        {
            CollisionObject colComponent = (CollisionObject)_collider.transform.GetComponent(typeof(CollisionObject));
            if (colComponent == null)
            {
                return true;
            }

            // In case the enemy is stunned -> not affected by shots anymore
            if (stunned == false || attacking == true)
            {
                // Ouch
                if (colComponent.objectType == CollisionObject.ObjectType.PLAYER ||
                    colComponent.objectType == CollisionObject.ObjectType.SHOT_PLAYER)
                {
                    move = false;
                    waitForGetUp = false;
                    stunned = true;
                    stunTimer = stunDuration;

                    anim.StopAnimation();
                    anim.AddAnimation("hit", false);
                    anim.AddAnimation("stunned", true);
                    stunned = true;

                    // Further contacts are ignored until OnAnimationFinished re-enables collision
                    // after the getup.
                    collisionObject.ignoreCollision = true;

                    if (audio != null && sndStun != null)
                    {
                        audio.PlayOneShot(sndStun);
                    }

                    if (audio != null)
                    {
                        audio.Stop();
                    }

                    // If the axe was already thrown, a replacement is spawned now, since the
                    // attack timer that would reload it stops along with attacking.
                    if (attacking)
                    {
                        attacking = false;

                        if (axe == null)
                        {
                            Reload();
                        }
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Handles the end of getup while stunned or the end of attack. It resumes idle or walk to
    /// match the current state, re-enables collision, and restarts movement only if a target child
    /// exists.
    /// </summary>
    public override void OnAnimationFinished(string _animation)
    {
        if ((stunned && _animation.CompareTo("getup") == 0) ||
            _animation.CompareTo("attack") == 0)
        {
            anim.StopAnimation();

            if (state == State.waitRight || state == State.waitLeft)
            {
                anim.AddAnimation("idle", true);
            }
            else
            {
                anim.AddAnimation("walk", true);
                if (audio != null)
                {
                    audio.Play();
                }
            }

            collisionObject.ignoreCollision = false;
            stunned = false;
            move = transform.FindChild("target") != null;
            waitForGetUp = false;
        }
    }

    public override void OnAnimationEvent(string _animation, AnimationEvent _event)
    {}

    /// <summary>
    /// Does nothing while an axe is held or no prefab is set. The new axe copies the hand bone's
    /// pose and is parented to it.
    /// </summary>
    private void Reload()
    {
        if (prefabAxe != null &&
            axe == null)
        {
            GameObject newObject = (GameObject)GameObject.Instantiate(prefabAxe);

            if (newObject != null)
            {
                axe = (HangmanAxe)newObject.GetComponent(typeof(HangmanAxe));
            }

            if (axe != null)
            {
                axe.transform.position = boneHand.position;
                axe.transform.rotation = boneHand.rotation;
                axe.transform.parent = boneHand;
            }
        }
    }

    /// <summary>
    /// Does nothing without an axe in hand, so no attack starts before a reload. Otherwise it stops
    /// movement and resets the attack timer, and FixedUpdate then performs the throw.
    /// </summary>
    private void Fire()
    {
        if (axe != null)
        {
            anim.StopAnimation();
            anim.AddAnimation("attack", false);

            attackingTimer = 0.0f;
            attacking = true;
            thrown = false;
            move = false;
            waitForGetUp = false;
            stunned = true;

            if (audio != null)
            {
                audio.Stop();
            }
        }
    }
}
