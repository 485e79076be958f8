/*
 * Drives the player hero on a rotating planet. Each frame, Update reads the keys and turns the
 * hero's transform about z to walk, eases the planet toward the hero's rotation, and moves the
 * camera zoom, the sprite animation and health regeneration to match the current form. The form
 * index (0, 1 or 2) selects a FormValueReference entry that supplies speeds, collider, zoom and
 * animation frames. Form 0 jumps, form 1 attacks enemies gathered by the trigger callbacks, and
 * form 2 can dive under water, where child 1 is moved instead. Health and obelisk progress go
 * through clamped properties that also update the GameInterface. Full progress stops time and
 * shows Win, while zero health runs Respawn and then OnRespawn; Update ignores input until Init
 * has been called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerAction : MonoBehaviour {
	/// <summary>
	/// The coroutine started in Start polls this every frame; once it reaches 3, every EnemySpawner
	/// is allowed to spawn.
	/// </summary>
	public int killedEnemys;

	/// <summary>
	/// Singleton reference set in Awake; a second PlayerAction destroys its own GameObject.
	/// </summary>
	private static PlayerAction instance;

	[Header("Player Stats")]
	public float _health = 100;
	public GameObject Win;


	[Header("Sound Ref")]
	public AudioClip ICanSenseTheEnergyUnderwater;
	public AudioClip IMissTheTasteOfBlood;
	public AudioClip ThisCristal;
	public AudioSource fight;
	public AudioSource textSound;

	private bool obelisIsAtacked;
	private float _ObeliskProgress;

	/// <summary>
	/// Stays false until the first shard is picked up; from then on Update ticks every ShardRespawn
	/// under ShardsParent.
	/// </summary>
	public bool SpawnShards;
	public Transform ShardsParent;


	[Space(8)]
	public FormValueReference[] formValueReference;

	[Header("Walking")]
	public float speed;
	public float followSpeed;
	[Header("God Form")]
	public int actualFormIndex = 1;
	public bool UnderWater;

	/// <summary>
	/// Set and cleared by the wall trigger tags; only the under-water movement checks them.
	/// </summary>
	public bool leftLocked;
	public bool rightLocked;
	public bool bottonLocked;
	public bool topLocked;

	//animation//
	[Space(8)]
	public float animFrame;
	public int actualAnimIndex;
	// The form whose clip actualAnimIndex points at; it starts as actualFormIndex's default.
	private int animFormIndex = 1;
	public AnimationType _animationType;

	[Space(8)]
	public Transform planet, mist;

	[Header("Zoom Adjusting")]
	public float zoomSpeed;
	public float heightSpeed;

	[Header("Attacking")]
	public float damagePerTime;
	public float attackTime;
	/// <summary>
	/// Seconds Space has been held since the last hit; it is reset on key release, so every new
	/// press waits a full attackTime.
	/// </summary>
	private float attackTimeDelta;

	private GameInterface gameInterface;
	public Transform actualTransform;
	private bool isMovingLeft;
	/// <summary>
	/// True while the dive or ascent clip plays; it blocks input until DoAnimation reaches the
	/// clip's end.
	/// </summary>
	private bool GoingUnderWather;

	private bool isInitialized;

	/// <summary>
	/// Enemies currently overlapping the hero's trigger, without duplicates; Attack damages entries
	/// from this list.
	/// </summary>
	private List<Enemy> enemies = new List<Enemy>();

	private bool WaterTriger;

	private bool fightText;
	private bool surfaceShardText;
	private bool UnderWatherShardText;
	private bool respawn;
	private bool isDying;
	/// <summary>
	/// True during the pause after the first voice line, which blocks input the same way a dive
	/// does.
	/// </summary>
	private bool WhaitForIt;

	public SpriteRenderer spriteRenderer, shadow;
	public Animator animator;
	private BoxCollider2D boxCollider;
	/// <summary>
	/// Handle of the running music dip, so a new voice line can stop it before starting its own.
	/// </summary>
	private Coroutine fightSoundOffFor;


	private bool isJumping;
	private float jumpTimeDelta;

	public static PlayerAction Instance {
		get { return instance; }
	}

	/// <summary>
	/// Clamps to 0..100 and pushes the fraction to the UI; for example 95 plus a shard's 20 stores
	/// 100 and shows 1.0. Because of the clamp, health never reads below 0, so the death check in
	/// Damage sees exactly 0.
	/// </summary>
	float health {
		get { return _health; }
		set {
			_health = Mathf.Clamp(value, 0, 100);
			gameInterface.SetHealth(_health / 100f);
		}
	}

	/// <summary>
	/// Becomes true only when the hero's z angle is strictly between 30 and 330, that is more than
	/// 30 degrees either way from zero rotation; Move clears it once the hero is back inside that
	/// band.
	/// </summary>
	public bool ObeliskIsAtacked {
		get { return obelisIsAtacked; }
		set {
			if (value)
				if (this.transform.eulerAngles.z > 30f)
					if (this.transform.eulerAngles.z < 330f)
						obelisIsAtacked = true;
					else
						obelisIsAtacked = false;
				else
					obelisIsAtacked = false;
			else
				obelisIsAtacked = false;
		}
	}

	/// <summary>
	/// Clamps to 0..100 and updates the UI. Hitting exactly 100 (for example 90 plus a shard's 15)
	/// shows Win, clears isInitialized so Update stops handling input, and sets the time scale to
	/// 0.
	/// </summary>
	float ObeliskProgress {
		get { return _ObeliskProgress; }
		set {
			_ObeliskProgress = Mathf.Clamp(value, 0, 100);
			gameInterface.SetObeliskProgress(_ObeliskProgress / 100f);
			if (_ObeliskProgress == 100f) {
				Win.SetActive(true);
				isInitialized = false;


				Time.timeScale = 0f;
			}
		}
	}

	/// <summary>
	/// Length of a jump in seconds; Jump moves the hero until its timer passes this.
	/// </summary>
	float jumpTime = 0.5f;

	public AnimationType animationType {
		get { return _animationType; }
		set {
			// Re-setting the same type in the same form does nothing, so a looping animation is not
			// restarted each frame by the input code; a form switch picks the new form's clip.
			if (_animationType != value || animFormIndex != actualFormIndex) {
				_animationType = value;
				animFormIndex = actualFormIndex;
				animFrame = 0;
				// Gathers every clip of the form that has this type and picks one at random; if
				// none match, clip 0 is used.
				var animations = new List<int>();
				for (int x = 0; x < formValueReference[actualFormIndex].Animations.Length; x++) {
					if (formValueReference[actualFormIndex].Animations[x].animationType == value) {
						animations.Add(x);
					}
				}
				actualAnimIndex = animations.Count > 0 ? animations[Random.Range(0, animations.Count)] : 0;
			}
		}
	}

	private void Awake() {
		// A win leaves the time scale at 0, so it is restored here whenever a scene with this
		// component loads.
		Time.timeScale = 1f;
		if (instance != null && instance != this) {
			Destroy(this.gameObject);
		} else {
			instance = this;
		}
	}

	// Start is called before the first frame update
	void Start() {
		boxCollider = this.GetComponent<BoxCollider2D>();
		// The UI must be found before the health and progress properties are assigned, since their
		// setters call into it.
		gameInterface = GameObject.FindGameObjectWithTag("UISC").GetComponent<GameInterface>();
		ObeliskProgress = 0;
		health = 100f;
		StartCoroutine(WhaitForKilling3Enemys());
	}

	public void WinCountinue() {
		SceneManager.LoadScene("default", LoadSceneMode.Single);

	}

	/// <summary>
	/// Waits frame by frame for three kills, then opens the spawners, plays the voice line with the
	/// music dipped, and holds input off for part of the line.
	/// </summary>
	IEnumerator WhaitForKilling3Enemys() {
		while (killedEnemys < 3) {
			yield return null;
		}


		foreach (EnemySpawner es in FindObjectsOfType<EnemySpawner>()) {
			es.AllowSpawn(true);
		}

		// A voice line's dip still running is stopped before this one starts.
		if (fightSoundOffFor != null) {
			StopCoroutine(fightSoundOffFor);
		}
		// The dip lasts the clip length plus 0.5 s to cover the half-second wait before the line
		// starts.
		fightSoundOffFor = StartCoroutine(FightSoundOffFor(IMissTheTasteOfBlood.length + 0.5f));
		yield return new WaitForSeconds(0.5f);
		textSound.PlayOneShot(IMissTheTasteOfBlood);
		WhaitForIt = true;

		animationType = AnimationType.Indle;
		// Input stays blocked for two thirds of the clip; a 3 s line gives 2 s.
		yield return new WaitForSeconds(IMissTheTasteOfBlood.length / 1.5f);
		WhaitForIt = false;
	}

	/// <summary>
	/// Starts the tutorial spawn on every spawner and lets Update begin handling the hero.
	/// </summary>
	public void Init() {
		foreach (EnemySpawner spawner in FindObjectsOfType<EnemySpawner>()) {
			spawner.TutorialSpawn();
		}

		isInitialized = true;
	}

	// Update is called once per frame
	void Update() {
		// During a respawn the planet eases back to identity rotation at twice deltaTime. The
		// cross product's z equals 15 times child 0's x position, so the check passes once that x
		// is within 2/3 of a unit of zero, and OnRespawn then starts.
		if (respawn) {
			MovePlanetToStart(Time.deltaTime * 2f);
			if (Mathf.Abs(Vector3.Cross(this.planet.GetChild(0).position, new Vector3(0f, 15f, 0f)).z) <= 10f) {
				respawn = false;
				StartCoroutine(OnRespawn());
			}
		}

		// While dying or respawning, none of the regeneration, movement or input below runs.
		if (!isInitialized || respawn || isDying) return;

		RegenerateHealth(Time.deltaTime);

		if (isJumping) {
			Jump(Time.deltaTime);
		}

		// The planet trails the hero: each frame it closes part of the rotation gap, scaled by the
		// form's FollowingSpeed.
		MovePlanet(Time.deltaTime * formValueReference[actualFormIndex].FollowingSpeed);
		AdjustTheDistance(actualFormIndex);
		DoAnimation();

		if (SpawnShards) {
			for (int x = 0; x < ShardsParent.childCount; x++) {
				ShardsParent.GetChild(x).GetComponent<ShardRespawn>().TimeUpdate(Time.deltaTime);
			}
		}


		// Animation and planet follow have already run above, so a dive or ascent clip can still
		// finish while input is blocked here.
		if (GoingUnderWather || WhaitForIt) return;
		if (!UnderWater) {
			// The Animator is only triggered on the press that starts a jump; Jump clears
			// isJumping when the jump ends.
			if (Input.GetKeyDown(KeyCode.Space) && actualFormIndex == 0) {
				if (!isJumping) {
					PlayAnimation("Jumping");
				}

				isJumping = true;
			}

			// While Space is held, walking keys are ignored; only form 1 turns that into attacks.
			if (Input.GetKey(KeyCode.Space)) {
				if (actualFormIndex == 1) {
					Attack(Time.deltaTime);
					animationType = AnimationType.Atack;
				}
			} else if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.D)) {
				if (Input.GetKey(KeyCode.A) && Input.GetKey(KeyCode.D)) {
					animationType = AnimationType.Indle;
				} else if (Input.GetKey(KeyCode.A) && !isJumping) {
					isMovingLeft = true;
					// Child 0 and child 1 sprites flip together so both face the walking
					// direction.
					transform.GetChild(0).GetComponent<SpriteRenderer>().flipX = true;
					transform.GetChild(1).GetComponent<SpriteRenderer>().flipX = true;
					Move(formValueReference[actualFormIndex].WalkingSpeed * Time.deltaTime);
					MoveMist(-formValueReference[actualFormIndex].WalkingSpeed * Time.deltaTime * 0.1f);
					animationType = AnimationType.Walking;
				} else if (Input.GetKey(KeyCode.D) && !isJumping) {
					isMovingLeft = false;
					transform.GetChild(0).GetComponent<SpriteRenderer>().flipX = false;
					transform.GetChild(1).GetComponent<SpriteRenderer>().flipX = false;
					Move(-formValueReference[actualFormIndex].WalkingSpeed * Time.deltaTime);
					MoveMist(formValueReference[actualFormIndex].WalkingSpeed * Time.deltaTime * 0.1f);
					animationType = AnimationType.Walking;
				}

			} else {
				animationType = AnimationType.Indle;
			}

			if (Input.GetKeyUp(KeyCode.Space)) {
				attackTimeDelta = 0;
			}

			// The animationType setter sees the form change and picks a clip from the new form;
			// the collider takes the form's size and offset.
			if (Input.GetKeyDown(KeyCode.Alpha1)) {
				actualFormIndex = 0;
				animationType = AnimationType.Indle;
				animFrame = 0;
				boxCollider.size = formValueReference[actualFormIndex].ColliderSize;
				boxCollider.offset = formValueReference[actualFormIndex].ColliderOffset;
				gameInterface.SelectHead(0);
			}
			if (Input.GetKeyDown(KeyCode.Alpha2)) {
				actualFormIndex = 1;
				animationType = AnimationType.Indle;
				animFrame = 0;
				boxCollider.size = formValueReference[actualFormIndex].ColliderSize;
				boxCollider.offset = formValueReference[actualFormIndex].ColliderOffset;
				gameInterface.SelectHead(1);
			}
			if (Input.GetKeyDown(KeyCode.Alpha3)) {
				actualFormIndex = 2;
				animationType = AnimationType.Indle;
				animFrame = 0;
				boxCollider.size = formValueReference[actualFormIndex].ColliderSize;
				boxCollider.offset = formValueReference[actualFormIndex].ColliderOffset;
				gameInterface.SelectHead(2);
			}

			//Water
			if (Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.Space)) {
				if (WaterTriger && actualFormIndex == 2) {
					UnderWater = true;
					GoingUnderWather = true;
					animationType = AnimationType.Dive;
					boxCollider.size = new Vector2(1f, 1f);
					transform.GetChild(0).gameObject.SetActive(false);
				}
			}

			//Water End
		} else {
			//Under water
			if (Input.GetKey(KeyCode.A) && !leftLocked) {
				isMovingLeft = true;
				transform.GetChild(0).GetComponent<SpriteRenderer>().flipX = true;
				transform.GetChild(1).GetComponent<SpriteRenderer>().flipX = true;
				Move(formValueReference[actualFormIndex].WalkingSpeed * Time.deltaTime * 2f);
				transform.GetChild(1).localEulerAngles = new Vector3(0, 0, 90f);
			}

			if (Input.GetKey(KeyCode.D) && !rightLocked) {
				isMovingLeft = false;
				transform.GetChild(0).GetComponent<SpriteRenderer>().flipX = false;
				transform.GetChild(1).GetComponent<SpriteRenderer>().flipX = false;
				Move(-formValueReference[actualFormIndex].WalkingSpeed * Time.deltaTime * 2f);
				transform.GetChild(1).localEulerAngles = new Vector3(0, 0, 270f);
			}

			if (Input.GetKey(KeyCode.S) && !bottonLocked) {
				transform.GetChild(1).transform.localPosition += new Vector3(0, -1f * Time.deltaTime, 0);
				GetComponent<BoxCollider2D>().offset = new Vector2(0, transform.GetChild(1).transform.localPosition.y);
				transform.GetChild(1).localEulerAngles = new Vector3(0, 0, 180f);
			} else if (Input.GetKey(KeyCode.W) && !topLocked) {
				transform.GetChild(1).transform.localPosition += new Vector3(0, 1f * Time.deltaTime, 0);
				GetComponent<BoxCollider2D>().offset = new Vector2(0, transform.GetChild(1).transform.localPosition.y);
				transform.GetChild(1).localEulerAngles = new Vector3(0, 0, 0f);
			}

			// These diagonal checks run after the single-key angles, so their facing overrides
			// those.
			if (Input.GetKey(KeyCode.A) && Input.GetKey(KeyCode.W)) {
				transform.GetChild(1).localEulerAngles = new Vector3(0, 0, 45f);
			}

			if (Input.GetKey(KeyCode.D) && Input.GetKey(KeyCode.W)) {
				transform.GetChild(1).localEulerAngles = new Vector3(0, 0, 315f);
			}

			if (Input.GetKey(KeyCode.A) && Input.GetKey(KeyCode.S)) {
				transform.GetChild(1).localEulerAngles = new Vector3(0, 0, 135f);
			}

			if (Input.GetKey(KeyCode.D) && Input.GetKey(KeyCode.S)) {
				transform.GetChild(1).localEulerAngles = new Vector3(0, 0, 225f);
			}

			if (Input.GetKey(KeyCode.W)) {

				// A dive leaves child 1 at 14.5, so holding W right after diving crosses this at
				// once. Surfacing snaps child 1 to 15, restores the form's collider and plays the
				// ascent clip with input blocked.
				if (transform.GetChild(1).localPosition.y > 14.5f) {
					UnderWater = false;
					GoingUnderWather = true;
					animationType = AnimationType.Ascent;
					transform.GetChild(1).localPosition = new Vector3(0, 15f, 0);
					boxCollider.size = formValueReference[actualFormIndex].ColliderSize;
					boxCollider.offset = formValueReference[actualFormIndex].ColliderOffset;
					transform.GetChild(1).localEulerAngles = new Vector3(0, 0, 0);
				}
			}
		}
	}

	/// <summary>
	/// Regenerates per second by the form's rate; a rate of 2 gives 2 per second, or 8 for form 2
	/// while under water.
	/// </summary>
	void RegenerateHealth(float time) {
		float calcTime = formValueReference[actualFormIndex].HpRegenerationSpeed * time;
		if (actualFormIndex == 2 && UnderWater) {
			calcTime *= 4;
		}

		health += calcTime;
	}

	/// <summary>
	/// Positive values turn the hero one way (A) and negative the other (D). Once back within 30
	/// degrees of zero rotation the obelisk-attacked flag drops.
	/// </summary>
	void Move(float value) {
		transform.eulerAngles += new Vector3(0, 0, value);
		if (ObeliskIsAtacked)
			if (transform.eulerAngles.z >= 0f && transform.eulerAngles.z <= 30f || transform.eulerAngles.z >= 330f && transform.eulerAngles.z <= 360f)
				ObeliskIsAtacked = false;
	}

	/// <summary>
	/// Slerp clamps its factor to 0..1; a factor of 0.05 covers 5% of the remaining angle each
	/// frame.
	/// </summary>
	void MovePlanet(float value) {
		planet.transform.rotation = Quaternion.Slerp(planet.transform.rotation, transform.rotation, value);
	}

	void MoveMist(float value) {
		mist.eulerAngles += new Vector3(0, 0, value);
	}

	void MovePlanetToStart(float value) {
		planet.transform.rotation = Quaternion.Slerp(planet.transform.rotation, Quaternion.identity, value);
	}

	/// <summary>
	/// The lerp factors are applied per frame, not scaled by deltaTime; the camera's z stays fixed
	/// at -32.
	/// </summary>
	void AdjustTheDistance(int value) {
		Camera.main.orthographicSize = Mathf.Lerp(Camera.main.orthographicSize, formValueReference[value].ZoomDistance, zoomSpeed);
		Camera.main.transform.localPosition = new Vector3(0, Mathf.Lerp(Camera.main.transform.localPosition.y, formValueReference[value].HeightDistance, heightSpeed), -32);
	}

	/// <summary>
	/// Sprite and shadow share the same frame. At the end of a clip, a finished dive switches to
	/// swimming and a finished ascent to idle; then a random clip of the current type is picked, so
	/// looping types can vary each cycle.
	/// </summary>
	void DoAnimation() {
		spriteRenderer.sprite = formValueReference[actualFormIndex].Animations[actualAnimIndex].sprite[(int)animFrame];
		shadow.sprite = formValueReference[actualFormIndex].Animations[actualAnimIndex].sprite[(int)animFrame];
		animFrame += Time.deltaTime * formValueReference[actualFormIndex].Animations[actualAnimIndex].speed;
		if (animFrame >= formValueReference[actualFormIndex].Animations[actualAnimIndex].sprite.Length) {
			if (animationType == AnimationType.Dive) {
				GoingUnderWather = false;
				UnderWater = true;
				animationType = AnimationType.Swimming;
				// Swimming starts with child 1 at 14.5 and the collider offset at 14, just below
				// the surfacing height checked in Update.
				transform.GetChild(1).localPosition = new Vector3(0, 14.5f, 0);
				transform.GetComponent<BoxCollider2D>().offset = new Vector2(0, 14);
			}

			if (animationType == AnimationType.Ascent) {
				GoingUnderWather = false;
				UnderWater = false;
				animationType = AnimationType.Indle;
				transform.GetChild(0).gameObject.SetActive(true);
			}

			animFrame = 0;
			var animations = new List<int>();
			for (int x = 0; x < formValueReference[actualFormIndex].Animations.Length; x++) {
				if (formValueReference[actualFormIndex].Animations[x].animationType == animationType) {
					animations.Add(x);
				}
			}
			actualAnimIndex = animations.Count > 0 ? animations[Random.Range(0, animations.Count)] : 0;
		}
	}

	/// <summary>
	/// Tag-based dispatch; several branches can match one collider.
	/// </summary>
	void OnTriggerEnter2D(Collider2D other) {
		if (other.gameObject.CompareTag("Enemy")) {
			var enemy = other.GetComponent<Enemy>();
			if (!enemies.Contains(enemy))
				enemies.Add(enemy);
		}

		if (other.gameObject.CompareTag("WaterTriger")) {
			WaterTriger = true;
		}

		if (other.gameObject.CompareTag("WallLeft")) {
			leftLocked = true;
		}

		if (other.gameObject.CompareTag("WallRight")) {
			rightLocked = true;
		}

		if (other.gameObject.CompareTag("WallOnBottom")) {
			bottonLocked = true;
		}

		if (other.gameObject.CompareTag("WallTop")) {
			topLocked = true;
		}

		// Only the collider named ShardCol counts; its parent must carry ShardRespawn. A pickup
		// gives 20 health and 15 progress and starts the shard timers.
		if (other.gameObject.CompareTag("Shard") && other.gameObject.name == "ShardCol") {
			Debug.Log("GotShard");

			SpawnShards = true;

			health += 20;
			ObeliskProgress += 15f;
			other.transform.parent.GetComponent<ShardRespawn>().ShardWasGoten();
		}

		// Each first-shard voice line plays once; a running dip and line are stopped first so only
		// one music dip is active.
		if (other.gameObject.name == "FirstShardSurvace" && !surfaceShardText) {
			if (fightSoundOffFor != null) {
				StopCoroutine(fightSoundOffFor);
				textSound.Stop();
			}
			textSound.PlayOneShot(ThisCristal);
			fightSoundOffFor = StartCoroutine(FightSoundOffFor(ThisCristal.length));
			surfaceShardText = true;
		}
		if (other.gameObject.name == "FirstShardUnderwater" && !UnderWatherShardText) {
			if (fightSoundOffFor != null) {
				StopCoroutine(fightSoundOffFor);
				textSound.Stop();
			}
			textSound.PlayOneShot(ICanSenseTheEnergyUnderwater);
			fightSoundOffFor = StartCoroutine(FightSoundOffFor(ICanSenseTheEnergyUnderwater.length));
			UnderWatherShardText = true;
		}
	}

	/// <summary>
	/// Lowers the music by 0.02 per frame until it reaches 0.1, holds for the given length, then
	/// raises it by 0.02 per frame until it reaches 0.5. From 0.5 that is about 20 frames each way.
	/// </summary>
	IEnumerator FightSoundOffFor(float length) {
		float val = fight.volume;
		while (val > 0.1f) {
			val -= 0.02f;
			fight.volume = val;
			yield return null;
		}

		yield return new WaitForSeconds(length);

		while (val < 0.5) {
			val += 0.02f;
			fight.volume = val;
			yield return null;
		}
	}

	/// <summary>
	/// Re-adds an overlapping enemy that is not in the list; the Contains check keeps the list free
	/// of duplicates.
	/// </summary>
	void OnTriggerStay2D(Collider2D other) {
		if (other.gameObject.CompareTag("Enemy")) {
			var enemy = other.GetComponent<Enemy>();
			if (!enemies.Contains(enemy))
				enemies.Add(enemy);
		}
	}

	/// <summary>
	/// Leaving a zone clears the matching enemy entry, water flag or wall lock.
	/// </summary>
	void OnTriggerExit2D(Collider2D other) {
		if (other.gameObject.CompareTag("Enemy")) {
			var enemy = other.GetComponent<Enemy>();
			if (enemies.Contains(enemy))
				enemies.Remove(enemy);
		}

		if (other.gameObject.CompareTag("WaterTriger")) {
			WaterTriger = false;
		}

		if (other.gameObject.CompareTag("WallLeft")) {
			leftLocked = false;
		}

		if (other.gameObject.CompareTag("WallRight")) {
			rightLocked = false;
		}

		if (other.gameObject.CompareTag("WallOnBottom")) {
			bottonLocked = false;
		}

		if (other.gameObject.CompareTag("WallTop")) {
			topLocked = false;
		}
	}

	/// <summary>
	/// Every attackTime seconds of holding Space, one strike hits every listed enemy on the facing
	/// side, each taking damagePerTime. The sign of the cross product's z tells the side: for hero
	/// position a and enemy b it is a.x*b.y - a.y*b.x, and zero or more counts when moving left,
	/// zero or less when moving right.
	/// </summary>
	void Attack(float time) {
		attackTimeDelta += time;
		if (attackTimeDelta >= attackTime) {
			attackTimeDelta = 0;
			var hitAnyEnemy = false;
			if (enemies.Count > 0) {
				foreach (var e in enemies) {
					if (e != null) {
						if (isMovingLeft && Vector3.Cross(actualTransform.position, e.transform.position).z >= 0f || !isMovingLeft && Vector3.Cross(actualTransform.position, e.transform.position).z <= 0f) {
							hitAnyEnemy = true;
							e.Damage(damagePerTime);
						}
					}
				}
			}
			// A hit plays a woosh 30% of the time or a hit sound otherwise, plus a 30% chance of a
			// growl; a miss always whooshes.
			if (hitAnyEnemy) {
				float random = Random.Range(0f, 100f);
				if (random <= 30f)
					SoundManager.Instance.PlayRandomSoundIfCan("woosh", 1, 3);
				else
					SoundManager.Instance.PlayRandomSoundIfCan("bear_hit", 1, 5);
				random = Random.Range(0f, 100f);
				if (random <= 30f)
					SoundManager.Instance.PlayRandomSoundIfCan("bear", 1, 5);
			}
			else
				SoundManager.Instance.PlayRandomSoundIfCan("woosh", 1, 3);
		}
	}

	/// <summary>
	/// For jumpTime seconds the hero moves at twice walking speed in the facing direction; then the
	/// timer resets and sprite rendering comes back.
	/// </summary>
	void Jump(float time) {
		jumpTimeDelta += time;
		if (jumpTimeDelta < jumpTime) {
			if (isMovingLeft) {
				Move(formValueReference[actualFormIndex].WalkingSpeed * time * 2f);
			} else {
				Move(-formValueReference[actualFormIndex].WalkingSpeed * time * 2f);
			}
		} else {
			jumpTimeDelta = 0;
			isJumping = false;
			StopAnimation();
		}
	}

	public void AddObeliskPoints(float points) {
		ObeliskProgress += points;
	}

	public void DamageObelisk(float points) {
		ObeliskProgress -= points;
	}

	public void ObeliskAtackedEvent(bool value) {
		ObeliskIsAtacked = value;
	}

	/// <summary>
	/// Damage is scaled by the form's DamageScale. The flags make death start once, even if more
	/// hits arrive during the death animation.
	/// </summary>
	public void Damage(float damage) {
		if (actualFormIndex == 1) {
			float random = Random.Range(0f, 100f);
			if (random <= 30f)
				SoundManager.Instance.PlayRandomSoundIfCan("bear", 1, 5);
		}
		health -= damage *formValueReference[actualFormIndex].DamageScale;
		if (!respawn && !isDying && health <= 0) {
			isDying = true;
			StartCoroutine(Respawn());
		}
	}

	/// <summary>
	/// Hands drawing to the Animator child, hides the frame sprites, and moves the collider offset
	/// to 1000,1000 so triggers no longer reach the hero until StopAnimation restores 0,15.5.
	/// </summary>
	void PlayAnimation(string triggerName) {
		if (animator.gameObject.activeSelf == false)
			animator.gameObject.SetActive(true);
		animator.GetComponent<SpriteRenderer>().flipX = spriteRenderer.flipX;
		spriteRenderer.enabled = false;
		shadow.enabled = false;
		GetComponent<Collider2D>().offset = new Vector2(1000, 1000);
		animator.SetTrigger(triggerName);
	}

	void StopAnimation() {
		spriteRenderer.enabled = true;
		shadow.enabled = true;
		GetComponent<Collider2D>().offset = new Vector2(0, 15.5f);
		animator.SetTrigger("Idle");
		if (animator.gameObject.activeSelf != false)
			animator.gameObject.SetActive(false);
	}

	public void gameStart() {
		StartCoroutine(gStart());
	}

	/// <summary>
	/// Adds 0.005 volume per frame for 100 frames, raising the music by 0.5 over its starting
	/// volume.
	/// </summary>
	IEnumerator gStart() {
		fight.gameObject.SetActive(true);
		fight.Play();
		float val = 0f;
		while (val < 0.5f) {
			fight.volume += 0.005f;
			val += 0.005f;
			yield return null;
		}
	}

	/// <summary>
	/// Plays the form's death animation, then after 1 s resets health, progress, form and water
	/// state. Setting respawn makes Update ease the planet back before OnRespawn runs.
	/// </summary>
	IEnumerator Respawn() {
		string anim = actualFormIndex == 0 ? "FoxDying" : actualFormIndex == 1 ? "Dying" : "SailDying";
		PlayAnimation(anim);
		yield return new WaitForSeconds(1f);
		health = 100;
		ObeliskProgress = 0;
		WaterTriger = false;
		actualFormIndex = 1;
		animationType = AnimationType.Indle;
		animFrame = 0;
		gameInterface.SelectHead(1);
		UnderWater = false;
		// A death under water or in a dive or ascent brings the hero back on the surface.
		GoingUnderWather = false;
		transform.GetChild(0).gameObject.SetActive(true);
		transform.GetChild(1).localPosition = new Vector3(0, 15f, 0);
		transform.GetChild(1).localEulerAngles = new Vector3(0, 0, 0);
		// Only the size is set here; StopAnimation in OnRespawn restores the collider offset.
		boxCollider.size = formValueReference[actualFormIndex].ColliderSize;
		respawn = true;
	}

	/// <summary>
	/// Resets the hero's rotation, plays the spawn animation, and after 1 s removes the enemies
	/// attacking the obelisk. Clearing isDying lets Update run fully again.
	/// </summary>
	IEnumerator OnRespawn() {
		gameObject.transform.eulerAngles = Vector3.zero;
		PlayAnimation("Spawning");
		yield return new WaitForSeconds(1f);
		foreach (EnemySpawner es in FindObjectsOfType<EnemySpawner>()) {
			es.KillAllAttackingObeliskEnemies();
		}
		StopAnimation();
		isDying = false;
	}
}
