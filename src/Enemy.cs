/*
 * Runs one creature as a state machine: Init sets it up as Idle, SendTo makes it Running, trigger
 * contacts switch it to attacking the player or the obelisk, and leaving a contact makes it
 * Waiting for a while before it runs again. Damage either starts a knockback (Damaging) or the Die
 * coroutine, which reports back to the EnemySpawner. The creature moves by rotating its parent
 * transform around z, so its position follows an arc around the parent's pivot. Init must run
 * before the other methods, because it fills in the animator, parent and spawner they use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Enemy : MonoBehaviour
{
    /// <summary>
    /// Idle, Dying and Waiting have no branch in Update, so in those states the creature stands
    /// still.
    /// </summary>
    public enum State { Idle, Running, AttackingPlayer, AttackingObelisk, Dying, Damaging, Waiting }

    public float speed;
    public float hp;
    public float obeliskPoints;

    public float damagePlayer;
    public float damageObelisk;
    public float attackTime;
    /// <summary>
    /// Separate timers for each attack target; each resets to zero when it reaches attackTime, so
    /// damage lands once every attackTime seconds.
    /// </summary>
    float attackPlayerDeltaTime = 0;
    float attackObeliskDeltaTime = 0;

    public EnemySpawner enemySpawner;
    public Animator animator;

    public Transform parent;
    public Transform destination;
    /// <summary>
    /// Knockback target rotation, set in Damage and eased toward in the Damaging branch of Update.
    /// </summary>
    Quaternion back;

    public State state;

    public Sprite[] remains;

    private bool isFlipped;
    private float damageTimeDelta;
    private float randomTimeToContinueAttack;

    /// <summary>
    /// Changes speed by up to 30 percent either way, so a speed of 10 becomes a value from 7 to 13.
    /// </summary>
    public void Init(EnemySpawner enemySpawner)
    {
        float randomSpeedDiff = Random.Range(-speed * 0.30f, speed * 0.30f);
        speed += randomSpeedDiff;

        this.enemySpawner = enemySpawner;
        parent = transform.parent;
        animator = GetComponent<Animator>();
        name = Random.Range(0, 100000).ToString();
        state = State.Idle;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        CheckTrigger(other);
    }

    /// <summary>
    /// Re-checking while still overlapping lets a creature that was Running or Idle start attacking
    /// a target it is already touching.
    /// </summary>
    void OnTriggerStay2D(Collider2D other)
    {
        if (state == State.AttackingPlayer || state == State.AttackingObelisk)
            return;

        CheckTrigger(other);
    }

    /// <summary>
    /// The Attacking animator flag is set for any obelisk or player contact, but the obelisk state
    /// is only taken while the shared scout count is below its total.
    /// </summary>
    private void CheckTrigger(Collider2D other)
    {
        if (state == State.Dying || state == State.Damaging || state == State.Waiting)
            return;

        if (other.gameObject.CompareTag("Obelisk") || other.gameObject.CompareTag("Player"))
        {
            animator.SetBool("Attacking", true);

            if (other.gameObject.CompareTag("Obelisk") && EnemySpawner.currentScoutsCount < EnemySpawner.totalScoutsCount)
            {
                state = State.AttackingObelisk;
                // Raises the obelisk alert on entry; the matching clear comes from OnTriggerExit2D
                // or WaitForAWhile.
                PlayerAction.Instance.ObeliskAtackedEvent(true);
            }
            else if (other.gameObject.CompareTag("Player"))
            {
                state = State.AttackingPlayer;
            }
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        // A creature knocked back or killed off the monument still clears the monument alert.
        if ((state == State.Dying || state == State.Damaging) && other.gameObject.CompareTag("Obelisk"))
            PlayerAction.Instance.ObeliskAtackedEvent(false);
        // Hurt, dying or already waiting creatures ignore the exit, so a second wait coroutine is
        // not started.
        if (state == State.Dying || state == State.Damaging || state == State.Waiting)
            return;

        if (other.gameObject.CompareTag("Obelisk") || other.gameObject.CompareTag("Player"))
        {
            state = State.Waiting;
            animator.SetBool("Waiting", true);

            // The collider is passed on so the coroutine can tell whether to clear the obelisk
            // alert.
            StartCoroutine(WaitForAWhile(other));
        }
    }

    IEnumerator WaitForAWhile(Collider2D other)
    {
        // The cast comes before the division so fractions are kept: a form index of 3 waits 1.5
        // seconds.
        float time = (float)PlayerAction.Instance.actualFormIndex / 2;
        yield return new WaitForSeconds(time);
        animator.SetBool("Waiting", false);
        animator.SetBool("Attacking", false);
        // With no destination yet the creature stays Waiting, since Running would dereference a
        // null destination in Update; a creature hurt or killed meanwhile keeps that state.
        if (destination != null && state == State.Waiting)
        {
            state = State.Running;
        }

        // The alert is cleared by the collider's tag, whatever state the creature is in by now.
        if (other.gameObject.CompareTag("Obelisk"))
        {
            PlayerAction.Instance.ObeliskAtackedEvent(false);
        }
    }

    /// <summary>
    /// Adds value degrees to the parent's z angle. Past 180 degrees the sprite is mirrored, and a
    /// random vertical jitter of up to 0.2 local units is added.
    /// </summary>
    public void Move(float value)
    {
        parent.transform.eulerAngles += new Vector3(0, 0, value);
        if (parent.transform.eulerAngles.z > 180)
        {
            transform.localScale = new Vector3(-1, 1, 1);
        }
        float randomYoffset = Random.Range(-0.2f, 0.2f);
        transform.localPosition += new Vector3(0, randomYoffset, 0);

    }

    /// <summary>
    /// Update's Running branch reads this destination on every frame.
    /// </summary>
    public void SendTo(Transform dest)
    {
        destination = dest;
        animator.SetBool("Running", true);
        state = State.Running;
    }

    /// <summary>
    /// Dying creatures ignore hits. A hit on a creature already in Damaging only lowers hp and does
    /// not restart the knockback or its timer.
    /// </summary>
    public void Damage(float value)
    {
        if (state == State.Dying)
            return;

        SoundManager.Instance.PlayRandomSoundIfCan("die",1,10);
        hp -= value;
        if (hp <= 0)
        {
            StartCoroutine(Die(1f));
        }
        else
        {
            if (state != State.Damaging)
            {
                // The knockback pushes 3 degrees away from the side the creature faces: an
                // unflipped creature at parent angle 90 gets a target of 93.
                float offset = isFlipped ? -3f : 3f;

                back = Quaternion.Euler(0, 0, parent.transform.eulerAngles.z + (offset));
                randomTimeToContinueAttack = Random.Range(1f, 3f);
                state = State.Damaging;
                animator.SetBool("Attacking", false);
                animator.SetBool("Running", false);
                animator.SetTrigger("Damaging");
            }
        }
    }

    /// <summary>
    /// The spawner is told first, so its lists and spawn timers update at once. Moving the collider
    /// offset 1000 units away stops further trigger contacts.
    /// </summary>
    IEnumerator Die(float delay)
    {
        enemySpawner.EnemyKilledEvent(this);
        state = State.Dying;
        GetComponent<BoxCollider2D>().offset = new Vector2(1000, 1000);

        // Leaves a random remains sprite under the spawner for 10 seconds.
        GameObject dieBody = new GameObject();
        dieBody.transform.position = transform.position;
        dieBody.transform.rotation = transform.rotation;
        dieBody.transform.parent = enemySpawner.transform;

        SpriteRenderer sr = dieBody.AddComponent<SpriteRenderer>();
        int random = Random.Range(0, remains.Length);
        sr.sprite = remains[random];
        Destroy(dieBody, 10);

        animator.SetTrigger("Dying");
        PlayerAction.Instance.killedEnemys += 1;
        yield return new WaitForSeconds(delay);
        parent.transform.position = new Vector3(1000, 1000, 1000);
        PlayerAction.Instance.AddObeliskPoints(obeliskPoints);
        Destroy(parent.gameObject,1);
    }

    /// <summary>
    /// isFlipped is read by Damage to pick the knockback direction.
    /// </summary>
    void Flip(bool value)
    {
        float flipped = value ? -1 : 1;
        transform.localScale = new Vector3(flipped, 1, 1);
        this.isFlipped = value;
    }

    void Update()
    {

        switch (state)
        {
            case State.Running:
                // Underwater, the destination is forced back to the obelisk on every frame.
                if (PlayerAction.Instance.UnderWater)
                {
                    destination = enemySpawner.obelisk;
                }

                // RotateTowards turns at most speed degrees per second: at speed 10 and 0.02 s
                // frames, that is 0.2 degrees per frame.
                parent.transform.rotation = Quaternion.RotateTowards(parent.transform.rotation, destination.rotation, Time.deltaTime * speed);
                // The z of the cross product is positive when the creature lies counterclockwise
                // of the destination, as seen from the origin; otherwise the sprite is flipped.
                if (Vector3.Cross(destination.position, transform.position).z <= 0)
                {
                    Flip(true);
                }
                else
                {
                    Flip(false);
                }
                break;
            case State.AttackingPlayer:

                attackPlayerDeltaTime += Time.deltaTime;

                if (attackPlayerDeltaTime >= attackTime)
                {
                    attackPlayerDeltaTime = 0;
                    PlayerAction.Instance.Damage(damagePlayer);
                    SoundManager.Instance.PlayRandomSoundIfCan("speech",1,13);
                }


                if (Vector3.Cross(PlayerAction.Instance.actualTransform.position, transform.position).z <= 0)
                {
                    Flip(true);
                }
                else
                {
                    Flip(false);
                }
                break;
            case State.AttackingObelisk:

                attackObeliskDeltaTime += Time.deltaTime;

                if (attackObeliskDeltaTime >= attackTime)
                {
                    attackObeliskDeltaTime = 0;
                    PlayerAction.Instance.DamageObelisk(damageObelisk);
                }


                // The obelisk facing uses a plain x comparison instead of the cross product.
                if (destination.position.x <= transform.position.x)
                {
                    Flip(true);
                }
                else
                {
                    Flip(false);
                }
                break;
            case State.Damaging:
                // Knockback turns at twice the running speed until the random 1 to 3 second
                // recovery ends; a creature never sent anywhere goes back to Idle.
                parent.transform.rotation = Quaternion.Slerp(parent.transform.rotation, back, Time.deltaTime * speed * 2);

                // The recovery timer counts only while in Damaging and is reset when recovery
                // ends.
                damageTimeDelta += Time.deltaTime;
                if (damageTimeDelta >= randomTimeToContinueAttack)
                {
                    damageTimeDelta = 0;
                    state = destination != null ? State.Running : State.Idle;
                    animator.SetBool("Running", destination != null);
                }
                break;
        }
    }
}
