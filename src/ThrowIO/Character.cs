/*
 * Drives one networked player or bot: spawning, movement, health and armor, poison, experience and
 * levels, kills, and pickup collection. Awake reads its components and sends the loadout;
 * SpawnRandom then places and activates it. Per-frame, fixed-step and once-a-second callbacks from
 * GlobalEvents do the simulation. Only the PhotonView owner changes health or spawns, and it tells
 * other clients through buffered RPCs; bots are owned by the master client. Kills and deaths are
 * counted on every client through an RPC sent to all.
 */
using System;
using UnityEngine;

namespace ThrowIO
{
	public class Character : MonoBehaviour
	{
		[SerializeField]
		private ParticleSystem poisonParticles;
		[SerializeField]
		private ParticleSystem candyPoisonParticles;
		[SerializeField]
		private ParticleSystem cloudParticles;
		[SerializeField]
		private ParticleSystem[] stepsParticles;

		[SerializeField]
		private ParticleSystem collectParticles;

		[SerializeField]
		public CharSkin skin;

		public string playerName;

		private short maxHealth;

		private short maxArmor;

		private float deathTimer;

		private float poisonTimer;

		private Character poisonAttacker;

		private float candyPoisonTimer;

		private Character candyPoisonAttacker;

		private float moveSpeed = 4f;

		public float collisionForce = 10f;

		private float collisionVelocityDecrease = 25f;

		private const ControllerType controllerType = ControllerType.Rigidbody;

		private float timeBeforePoison = 2f;

		public event OnStatsChanged onStatsChanged;

		public event OnChangeHealth onChangeHealth;

		public event OnChangeExp onChangeExp;

		public event OnKill onKill;

		public event OnDead onDead;

		public int gameExp;

		public int gameLevel;

		public short health;

		public short armor;

		private Vector3 localMoveInput;

		private Vector3 cameraTargetAngle = Vector3.zero;

		private Vector3 velocity = Vector3.zero;

		private CapsuleCollider col;

		private CharacterController charController;

		private Rigidbody rb;

		public PlayerInput input;

		public BotController bot;

		private PlayerDataUI playerUI;

		private AudioListener audioListener;

		private Vector3 syncedPosition;

		private float syncedRotationY;

		private bool isVictory;

		private bool skipFixedUpdate;

		private float waitForOffscreenMove;

		private Vector3 lastPosition;

		private float stepsParticlesTimer;

		private bool stepType;

		private ParticleSystem.MainModule[] steps;

		private float cloudParticlesTimer;

		private float nonZeroVelocityTimer;

		private float prevVelocity;

		private float prevAngle;

		private float poisonParticlesTimer;

		private float candyPoisonParticlesTimer;

		private const float killStreakTime = 6f;

		private int killStreakCounter;

		private float lastKillTime;

		private int killsFromLastHealth;

		public Vector3 collisionVelocity;

		/// <summary>
		/// Projectiles move 1.4 times the walk speed, so 4 × 1.4 = 5.6 units per second.
		/// </summary>
		public float BulletSpeed
		{
			get
			{
				return moveSpeed * 1.4f;
			}
		}

		/// <summary>
		/// The experience needed to level up grows by 50 per level: level 0 needs 100 and level 3
		/// needs 250.
		/// </summary>
		public int targetExp
		{
			get
			{
				return 100 + gameLevel * 50;
			}
		}

		/// <summary>
		/// Each level adds 5% size, capped at +150%: level 10 gives 1.5, and level 30 or higher
		/// gives 2.5.
		/// </summary>
		public float scaleFactor
		{
			get
			{
				return 1f + Mathf.Clamp(gameLevel * 0.05f, 0f, 1.5f);
			}
		}

		public bool isDead
		{
			get
			{
				return health == 0;
			}
		}

		public bool scoping { get; private set; }

		public Transform t { get; private set; }

		public CharWeapon weapon { get; private set; }

		public bool Initialized { get; private set; }

		public bool Spawned { get; private set; }

		public PhotonView photonView { get; private set; }

		/// <summary>
		/// This is true only for the local human player. A bot owned by the master client has
		/// isLocalPlayer true but isMine false.
		/// </summary>
		public bool isMine
		{
			get
			{
				return photonView.isMine && !isBot;
			}
		}

		public bool isLocalPlayer
		{
			get
			{
				return photonView.isMine;
			}
		}

		public bool isBot
		{
			get
			{
				return bot != null;
			}
		}

		public Transform forwardDirection { get; private set; }

		/// <summary>
		/// Without the tagged ForwardDirection object, movement input cannot be turned into world
		/// space, so the character is disabled instead of initialised.
		/// </summary>
		private void Awake()
		{
			t = base.transform;
			initForwardDirection();
			if (forwardDirection == null)
			{
				Core.Analytics.GameFailed(5);
				base.gameObject.SetActive(false);
			}
			else
			{
				getComponents();
				initPlayerUI();
				initWeapon();
				initSkin();
				initAudio();
				initLocalPlayer();
				initBot();
			}
		}

		private void getComponents()
		{
			col = GetComponent<CapsuleCollider>();
			bot = GetComponent<BotController>();
			weapon = GetComponent<CharWeapon>();
			charController = GetComponent<CharacterController>();
			rb = GetComponent<Rigidbody>();
			photonView = GetComponent<PhotonView>();
			input = GetComponent<PlayerInput>();
			audioListener = GetComponent<AudioListener>();
		}

		private void initPlayerUI()
		{
			playerUI = Core.UI.battle.GetPlayerUI(this);
			playerUI.gameObject.SetActive(true);
		}

		private void initForwardDirection()
		{
			GameObject forwardObject = GameObject.FindGameObjectWithTag("ForwardDirection");
			if (forwardObject != null)
			{
				forwardDirection = forwardObject.transform;
			}
		}

		private void initAudio()
		{
			if (audioListener != null)
			{
				// Only the local human player's listener is enabled, so each client hears the
				// scene from a single point.
				audioListener.enabled = (photonView.isMine && !isBot);
			}
		}

		private void initWeapon()
		{
			weapon.Init();
		}

		private void initSkin()
		{
			skin.Init();
		}

		private void initLocalPlayer()
		{
			if (photonView.isMine && !isBot)
			{
				// The RPC is buffered to others so that clients joining later still receive this
				// character's skin, weapon and name. The same values are then applied locally.
				photonView.RPC("RpcSpawnWith", PhotonTargets.OthersBuffered, (int)Core.Player.CurrentSkin, (int)Core.Player.CurrentWeapon, Core.Player.PlayerName);
				SetCharSkin((int)Core.Player.CurrentSkin);
				SetCharWeapons((int)Core.Player.CurrentWeapon);
				chooseWeaponSlot(0);
				// The character stays hidden and unspawned until SpawnRandom activates it.
				SetActive(false);
				playerName = Core.Player.PlayerName;
				GameCore.AddPlayer(this);
				maxHealth = 4;
				maxArmor = 0;
			}
		}

		private void initBot()
		{
			// Only the master client sets up bots, which gives every bot a single owner that
			// simulates it and sends its loadout.
			if (PhotonNetwork.isMasterClient && isBot)
			{
				bot.Init();
				bot.RandomizeBot();
				photonView.RPC("RpcSpawnWith", PhotonTargets.OthersBuffered, bot.data.skinId, bot.data.weapon, bot.botName);
				SetCharSkin(bot.data.skinId);
				SetCharWeapons(bot.data.weapon);
				chooseWeaponSlot(0);
				SetActive(false);
				playerName = bot.botName;
				GameCore.AddPlayer(this);
				maxHealth = 4;
				maxArmor = 0;
			}
		}

		public void Suicide()
		{
			// This deals damage equal to the current health with the character as its own
			// attacker, which drops health to 0 without crediting any kill.
			ApplyDamage(health, this, false, false, false, false);
		}

		public void AddFakeKill()
		{
			if (GameCore.GameMode.Type == GameMode.TDM)
			{
				addKill(false);
				AddKillExp(gameLevel);
			}
		}

		public void AddKillExp(int victimLevel)
		{
			if (!isMine)
			{
				return;
			}
			int levelDifference = victimLevel - gameLevel;
			// A bonus applies only when the victim has a higher level. For example, a level-2
			// killer and a level-4 victim give bonusFactor 1.0, expShare 0.54 and targetExp 200,
			// so exp is 108 + 108 = 216.
			float bonusFactor = ((levelDifference <= 0) ? 0f : (levelDifference * 0.5f));
			float expShare = 0.6f - Mathf.Clamp(gameLevel * 0.03f, 0f, 0.5f);
			int exp = Mathf.RoundToInt(targetExp * expShare);
			exp += Mathf.RoundToInt(exp * bonusFactor);
			AddExp(exp);
		}

		public void AddExp(int exp)
		{
			if (isBot)
			{
				return;
			}
			gameExp += exp;
			// At most one level is gained per call, and the excess carries over. For example, 180
			// + 30 against a target of 200 gives level +1 with 10 exp left.
			if (gameExp > targetExp)
			{
				gameExp -= targetExp;
				gameLevel++;
				updateScale();
				GameCore.SetLevel(photonView.viewID, gameLevel);
				if (isMine)
				{
					Core.Quests.Trigger(QuestType.q_reach_level, 1);
					Core.Audio.PlayUI(AudioManager.UISoundType.LevelUp);
					playerUI.levelUpAnimation.Play();
				}
			}
			if (onChangeExp != null)
			{
				onChangeExp(gameExp, targetExp, gameLevel);
			}
		}

		private void updateScale()
		{
			t.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
			Vector3 position = t.position;
			// The character is set back onto the ground plane after rescaling.
			position.y = 0f;
			t.position = position;
			if (isMine)
			{
				CharCamera.SetScale(scaleFactor);
			}
			// Larger characters animate slower: a scale of 1.25 gives 0.75, and any scale of 1.5
			// or more is clamped to 0.5.
			skin.SetSpeedFactor(Mathf.Clamp(1f - (scaleFactor - 1f), 0.5f, 1f));
		}

		[PunRPC]
		private void RpcSpawnWith(int skinId, int weapon, string playerName)
		{
			SetCharSkin(skinId);
			SetCharWeapons(weapon);
			chooseWeaponSlot(0);
			SetActive(false);
			this.playerName = playerName;
			GameCore.AddPlayer(this);
		}

		public void SetActive(bool active)
		{
			// The camera follows only the local human player, and it is released when that player
			// is deactivated.
			if (photonView.isMine && !isBot)
			{
				CharCamera.SetCharacter(active ? this : null);
			}
			skin.SetActive(active);
			if (charController)
			{
				charController.enabled = active;
			}
			Spawned = active;
		}

		public void SpawnRandom(bool firstSpawn = false)
		{
			deathTimer = 0f;
			if (isBot)
			{
				bot.RandomizeBot();
				SetCharSkin(bot.data.skinId);
				SetCharWeapons(bot.data.weapon);
				chooseWeaponSlot(0);
				playerName = bot.botName;
				GameCore.PlayersStats[photonView.viewID].PlayerName = playerName;
			}
			playerUI.playerNameField.text = playerName;
			Transform randomPoint = GameCore.Spawns.GetRandomPoint();
			t.position = randomPoint.position;
			lastPosition = t.position;
			gameExp = 0;
			gameLevel = 0;
			// Every spawn starts at level 0 with 1 health. A bot's first spawn may then get random
			// values.
			health = 1;
			if (isBot && firstSpawn)
			{
				if (GameCore.GameMode.Type == GameMode.BattleRoyale)
				{
					health = 1;
					gameLevel = 0;
					Kills = 0;
				}
				else
				{
					if ((int)Core.Player.Balance.Level < 3)
					{
						health = 1;
						gameLevel = UnityEngine.Random.Range(0, 2);
					}
					else
					{
						// Because the integer Random.Range excludes its upper bound, maxHealth 4
						// gives health 1 or 2 here.
						health = (short)UnityEngine.Random.Range(1, maxHealth - 1);
						gameLevel = UnityEngine.Random.Range(0, 8);
					}
					Kills = UnityEngine.Random.Range(0, 10);
				}
				GameCore.SetLevel(photonView.viewID, gameLevel);
				GameCore.AddKills(photonView.viewID, Kills);
			}
			killsFromLastHealth = 0;
			armor = 0;
			onChangeHealthEvent();
			weapon.Reset();
			SetActive(true);
			rb.isKinematic = false;
			// Buffered so that later joiners receive the spawn position and stats. The remote side
			// applies them in RpcSpawn.
			photonView.RPC("RpcSpawn", PhotonTargets.OthersBuffered, health, armor, t.position);
			if (isMine)
			{
				Core.Audio.PlayUI(AudioManager.UISoundType.Respawn);
			}
			updateScale();
			// Adding zero experience does not change the level, but it still raises onChangeExp,
			// so listeners get the reset values.
			AddExp(0);
			skin.SetDeath(false);
			col.enabled = true;
			playerUI.poisonMarkerImage.fillAmount = 0f;
			playerUI.candyPoisonMarkerImage.fillAmount = 0f;
			poisonTimer = 0f;
			candyPoisonTimer = 0f;
			isVictory = false;
		}

		[PunRPC]
		private void RpcSpawn(short health, short armor, Vector3 position)
		{
			t.position = position;
			this.health = health;
			this.armor = armor;
			SetActive(true);
		}

		public void SetCharSkin(int skinId)
		{
			skin.SetSkin(skinId);
			Initialized = true;
		}

		public void SetCharWeapons(int weaponId)
		{
			weapon.SetWeapon(weaponId);
		}

		public void ChooseWeaponSlot(short slotIndex)
		{
			chooseWeaponSlot(slotIndex);
			photonView.RPC("RpcChooseSlot", PhotonTargets.OthersBuffered, slotIndex);
		}

		private void chooseWeaponSlot(short slotIndex)
		{
			skin.SetWeapon(weapon.chosenSlot.data.id);
		}

		[PunRPC]
		private void RpcChooseSlot(short slotIndex)
		{
			chooseWeaponSlot(slotIndex);
		}

		public void ApplyHit(int toCharViewId, short damage, bool poisonAttack, bool candyPoisonAttack, bool isCritical)
		{
			PhotonView targetView = PhotonView.Find(toCharViewId);
			if (targetView != null)
			{
				Character target = targetView.GetComponent<Character>();
				if (target != null)
				{
					if (isMine)
					{
						Core.Quests.Trigger(QuestType.q_make_n_hits, 1);
					}
					target.ApplyDamage(damage, this, isCritical, poisonAttack, candyPoisonAttack, false);
					GameCore.AddHit(photonView.viewID);
				}
				else
				{
					Debug.LogError("RpcApplyHit char not found " + toCharViewId);
				}
			}
			else
			{
				Debug.LogError("RpcApplyHit view not found " + toCharViewId);
			}
		}

		public void ApplyDamage(short damage, Character from, bool isCritical, bool poisonAttack, bool candyPoisonAttack, bool fromPoison)
		{
			// A dead character ignores further hits, which prevents a second death or a second
			// kill credit.
			if (health == 0)
			{
				return;
			}
			if (from != null && from != this)
			{
				// Damage statistics are recorded on every client, before the ownership check.
				GameCore.AddDamage(from.photonView.viewID, damage);
			}
			cloudParticles.Emit(5);
			// Only the owning client changes health and armor. Other clients wait for
			// RpcSyncHealth.
			if (!photonView.isMine)
			{
				return;
			}
			// Armor absorbs damage first. For example, armor 1 and health 3 hit for 2 leave armor
			// 0 and health 2.
			if (armor == 0)
			{
				health -= damage;
			}
			else if (armor >= damage)
			{
				armor -= damage;
			}
			else if (armor < damage)
			{
				health -= (short)(damage - armor);
				armor = 0;
			}
			if (health < 0)
			{
				health = 0;
			}
			Core.Audio.PlayWorldAudio(Core.GameSettings.Audio.HitSound, t.position);
			if (from != null && from.isMine)
			{
				// A direct hit from farther than 7 planar units counts as a bullseye for the
				// attacking local player.
				if (!fromPoison && !Utils.CheckPlanarDistance(from.t.position, t.position, 7f))
				{
					Core.UI.battle.ShowEffect(EffectType.Bullseye);
					Core.Quests.Trigger(QuestType.q_get_n_bullseye, 1);
				}
				if (fromPoison && isDead)
				{
					Core.Quests.Trigger(QuestType.q_kill_by_poison, 1);
				}
			}
			onChangeHealthEvent();
			if (health == 0)
			{
				myDeath();
				if (from != null && from != this)
				{
					// Sent to all clients, buffered, so that every client credits the killer and
					// records the victim's death.
					photonView.RPC("RpcCountKillFor", PhotonTargets.AllBuffered, from.photonView.viewID, isCritical);
				}
				if (onDead != null)
				{
					onDead(this);
				}
			}
			// A poison hit starts a delayed tick only when no poison timer is already running, so
			// repeated hits do not stack.
			if (!isDead & poisonAttack && poisonTimer <= 0f)
			{
				poisonTimer = timeBeforePoison;
				poisonAttacker = from;
			}
			if (!isDead & candyPoisonAttack && candyPoisonTimer <= 0f)
			{
				candyPoisonTimer = timeBeforePoison;
				candyPoisonAttacker = from;
			}
			// Others receive the owner's final health and armor and run their own death handling
			// when health is 0.
			photonView.RPC("RpcSyncHealth", PhotonTargets.Others, health, armor);
		}

		[PunRPC]
		private void RpcCountKillFor(int killerViewId, bool isCriticalDamage)
		{
			PhotonView killerView = PhotonView.Find(killerViewId);
			if (killerView != null)
			{
				Character killer = killerView.GetComponent<Character>();
				if (killer != null)
				{
					killer.addKill();
					// The victim's current level feeds the killer's experience bonus. AddKillExp
					// ignores this on clients other than the killer's owner.
					killer.AddKillExp(gameLevel);
					addDeath();
					if (onKill != null)
					{
						onKill(killer, this);
					}
				}
			}
		}

		private void onChangeHealthEvent()
		{
			if (onChangeHealth != null)
			{
				onChangeHealth(health, maxHealth, armor, maxArmor);
			}
			GameObject[] healthObjects = playerUI.healthObjects;
			foreach (GameObject healthObject in healthObjects)
			{
				healthObject.SetActive(false);
			}
			// One health icon is shown per point of health, up to the number of icons.
			for (int j = 0; j < health && j < healthObjects.Length; j++)
			{
				healthObjects[j].SetActive(true);
			}
		}

		[PunRPC]
		private void RpcSyncHealth(short health, short armor)
		{
			this.health = health;
			this.armor = armor;
			onChangeHealthEvent();
			if (health == 0)
			{
				othersDeath();
			}
		}

		private void myDeath()
		{
			if (photonView.isMine)
			{
				deadBody();
				skin.DestroyBullets();
				if (!isBot)
				{
					Core.Audio.PlayUI(AudioManager.UISoundType.Death);
					PUNConnection.GameEnded = true;
					// After a 2-second delay the local player leaves the room, and the lobby is
					// loaded with the rewards screen.
					Core.WaitBefore(2f, delegate
					{
						PhotonNetwork.LeaveRoom();
						Core.LoadLobbyScene(delegate
						{
							Core.UI.SetState(UIState.GameRewards);
						});
					});
				}
			}
		}

		private void othersDeath()
		{
			deadBody();
		}

		private void deadBody()
		{
			skin.SetDeath(true);
			col.enabled = false;
			// The body becomes kinematic and its collider is turned off, so it stops taking part
			// in collisions and movement.
			rb.isKinematic = true;
			rb.velocity = Vector3.zero;
			rb.angularVelocity = Vector3.zero;
		}

		private void OnEnable()
		{
			GlobalEvents.onUpdateDelta += updateDelta;
			GlobalEvents.onFixedUpdate += updateFixed;
			GlobalEvents.onSecondUpdate += onSecondUpdate;
		}

		private void OnDisable()
		{
			GlobalEvents.onUpdateDelta -= updateDelta;
			GlobalEvents.onFixedUpdate -= updateFixed;
			GlobalEvents.onSecondUpdate -= onSecondUpdate;
		}

		private void OnDestroy()
		{
			if (playerUI != null && playerUI.gameObject != null)
			{
				playerUI.gameObject.SetActive(false);
			}
		}

		private void updateFixed()
		{
			if (isVictory)
			{
				return;
			}
			// The flag toggles on every fixed step, so pickup checks run on every other step.
			skipFixedUpdate = !skipFixedUpdate;
			if (collisionVelocity.magnitude > 0f)
			{
				// The knockback decays by 25 units per second. A push of 10 fades out in 0.4
				// seconds.
				collisionVelocity = Vector3.ClampMagnitude(collisionVelocity, Mathf.MoveTowards(collisionVelocity.magnitude, 0f, Time.fixedDeltaTime * collisionVelocityDecrease));
			}
			if (Spawned && !isDead)
			{
				rb.angularVelocity = Vector3.zero;
				// Physics velocity is cleared each step, and the position is driven only through
				// MovePosition from the computed velocity.
				rb.velocity = Vector3.zero;
				if (velocity.magnitude > 0f)
				{
					rb.MovePosition(t.position + velocity * Time.fixedDeltaTime);
				}
				// Pickups are collected by the local human player, and by bots only while they are
				// on screen.
				if (!skipFixedUpdate && (isMine || (isBot && !skin.IsOffScreen)))
				{
					checkPoints();
				}
				updateSkin();
			}
		}

		private void onSecondUpdate()
		{
			if (!isVictory && Initialized && GameCore.States.state == GameState.Game)
			{
				GameCore.AddTime(photonView.viewID, 1f);
				if (isDead)
				{
					// Death time is counted once per second, and the body is hidden on the third
					// second after death.
					deathTimer += 1f;
					if (deathTimer > 2f)
					{
						SetActive(false);
					}
				}
				else if (GameCore.GameMode.Type == GameMode.BattleRoyale && GameModeBattleRoyale.ring.IsOutside(t))
				{
					battleRoyalePoison();
				}
			}
		}

		private void battleRoyalePoison()
		{
			if (!isDead && poisonTimer <= 0f)
			{
				// Outside the battle royale ring, poison is applied with no attacker, so the
				// resulting damage credits no kill.
				poisonTimer = timeBeforePoison;
				poisonAttacker = null;
			}
		}

		private void innerUpdateDelta(float deltaTime)
		{
			if (!Initialized)
			{
				return;
			}
			if (isMine)
			{
				input.update(deltaTime);
			}
			if (isBot && photonView.isMine)
			{
				input.update(deltaTime);
			}
			if (GameCore.States.state != GameState.Game)
			{
				return;
			}
			// Remote human players are moved toward their synced position and are not simulated
			// here.
			if (!isMine && !isBot)
			{
				syncPosition(deltaTime);
			}
			if (!Spawned || isDead)
			{
				return;
			}
			// Movement runs for everything this client owns, which includes bots on the master
			// client.
			if (isLocalPlayer)
			{
				if (input.Move.magnitude > 0f)
				{
					localMoveInput.x = input.Move.x;
					localMoveInput.z = input.Move.y;
					// Stick input is read as x/z in the ForwardDirection object's space, and the
					// character turns toward it at up to 540 degrees per second.
					Quaternion to = Quaternion.LookRotation(forwardDirection.TransformDirection(localMoveInput).normalized);
					t.rotation = Quaternion.RotateTowards(t.rotation, to, deltaTime * 540f);
					velocity = t.forward * moveSpeed;
				}
				else
				{
					velocity = Vector3.zero;
				}
				// Collision knockback is added on top of walking and is applied in updateFixed.
				velocity += collisionVelocity;
				weapon.update(deltaTime);
				float planarDistance = Utils.GetPlanarDistance(t.position, lastPosition);
				GameCore.AddMeters(photonView.viewID, planarDistance);
				lastPosition = t.position;
			}
			updatePoison(deltaTime);
			updateCloudParticles(deltaTime);
			updateStepsParticles(deltaTime);
		}

		private void updateStepsParticles(float deltaTime)
		{
			if (Mathf.Approximately(velocity.magnitude, 0f))
			{
				return;
			}
			if (steps == null)
			{
				steps = new ParticleSystem.MainModule[2];
				steps[0] = stepsParticles[0].main;
				// The two step emitters are cached on first use.
				steps[1] = stepsParticles[1].main;
			}
			stepsParticlesTimer += deltaTime;
			if (stepsParticlesTimer > 0.25f)
			{
				stepsParticlesTimer = 0f;
				// Footprints alternate between the two emitters every 0.25 seconds, rotated by the
				// yaw converted to radians and sized with the scale.
				steps[(!stepType) ? 1 : 0].startRotationZ = t.eulerAngles.y / 180f * (float)Math.PI;
				steps[(!stepType) ? 1 : 0].startSize = 0.6f * scaleFactor;
				stepsParticles[(!stepType) ? 1 : 0].Emit(1);
				stepType = !stepType;
			}
		}

		private void updateCloudParticles(float deltaTime)
		{
			bool emit = true;
			float moveAngle = Vector2.SignedAngle(input.Move, Vector2.up);
			// Stopping or turning the input by more than 50 degrees restarts the window, so dust
			// is emitted only during the first 0.3 seconds of each new movement, at most once
			// every 0.07 seconds.
			if (Mathf.Approximately(velocity.magnitude, 0f) || Mathf.Abs(moveAngle - prevAngle) > 50f)
			{
				emit = false;
				nonZeroVelocityTimer = 0f;
			}
			prevVelocity = velocity.magnitude;
			prevAngle = moveAngle;
			nonZeroVelocityTimer += deltaTime;
			cloudParticlesTimer += deltaTime;
			if (nonZeroVelocityTimer < 0.3f && emit && cloudParticlesTimer > 0.07f)
			{
				cloudParticles.Emit(1);
				cloudParticlesTimer = 0f;
			}
		}

		private void updatePoison(float deltaTime)
		{
			if (poisonTimer > 0f)
			{
				poisonParticlesTimer += deltaTime;
				// After 2 seconds the poison deals 1 damage marked as fromPoison. Until then a
				// particle is emitted about every 0.1 seconds.
				poisonTimer -= deltaTime;
				if (poisonTimer <= 0f)
				{
					if (!isDead)
					{
						ApplyDamage(1, poisonAttacker, false, false, false, true);
						if (isMine && !isDead)
						{
							Core.Quests.Trigger(QuestType.q_be_alive_after_poison, 1);
						}
					}
				}
				else if (poisonParticlesTimer > 0.1f)
				{
					poisonParticles.Emit(1);
					poisonParticlesTimer = 0f;
				}
			}
			if (candyPoisonTimer > 0f)
			{
				candyPoisonParticlesTimer += deltaTime;
				candyPoisonTimer -= deltaTime;
				if (candyPoisonTimer <= 0f)
				{
					if (!isDead)
					{
						ApplyDamage(1, candyPoisonAttacker, false, false, false, true);
						if (isMine && !isDead)
						{
							Core.Quests.Trigger(QuestType.q_be_alive_after_poison, 1);
						}
					}
				}
				else if (candyPoisonParticlesTimer > 0.1f)
				{
					candyPoisonParticles.Emit(1);
					candyPoisonParticlesTimer = 0f;
				}
			}
		}

		private void checkPoints()
		{
			float radius = scaleFactor;
			int ring = 0;
			// The origin is rounded to an even grid point, with odd values moved away from zero.
			// For example, 3 becomes 4 and -3 becomes -4.
			int originX = (int)t.position.x + (int)t.position.x % 2;
			int originZ = (int)t.position.z + (int)t.position.z % 2;
			bool found;
			do
			{
				found = false;
				// Each pass visits the column at x offset ring and the row at z offset ring,
				// covering the new L-shaped edge of the square; the ring > 0 check keeps the corner
				// at ring == 0 from being visited twice.
				for (int i = 0; i <= ring; i++)
				{
					int columnX = originX + ring;
					int columnZ = originZ + i;
					if (Utils.CheckPlanarDistance(columnX, columnZ, t.position.x, t.position.z, radius))
					{
						found = true;
						checkPoint(columnX, columnZ);
					}
					if (ring > 0)
					{
						int rowX = originX + i;
						int rowZ = originZ + ring;
						if (Utils.CheckPlanarDistance(rowX, rowZ, t.position.x, t.position.z, radius))
						{
							found = true;
							checkPoint(rowX, rowZ);
						}
					}
				}
				// The square keeps growing while any point on its newest edge lies within the
				// radius.
				if (found)
				{
					ring++;
				}
			}
			while (found);
		}

		private void checkPoint(int x, int z)
		{
			// Each pickup collected gives 5 exp and adds to the bottle statistics.
			if (GameCore.Bonuses.TryToGetPoint(x, z))
			{
				AddExp(5);
				GameCore.AddBottle(photonView.viewID, 1);
				if (collectParticles != null)
				{
					collectParticles.Play();
				}
			}
		}

		private void updateDelta(float deltaTime)
		{
			if (!isVictory)
			{
				innerUpdateDelta(deltaTime);
			}
		}

		private void syncPosition(float deltaTime)
		{
			Vector3 nextPosition = Vector3.MoveTowards(t.position, syncedPosition, moveSpeed * deltaTime);
			Vector3 step = nextPosition - t.position;
			// The character moves toward the synced position at walk speed, but snaps straight to
			// it when more than 3 planar units away.
			if (!Utils.CheckPlanarDistance(t.position, syncedPosition, 3f))
			{
				rb.MovePosition(syncedPosition);
			}
			else
			{
				rb.MovePosition(nextPosition);
			}
			if (step != Vector3.zero)
			{
				Quaternion to = Quaternion.LookRotation(step);
				t.rotation = Quaternion.RotateTowards(t.rotation, to, deltaTime * 540f);
			}
			else
			{
				// When not moving, the character turns toward the synced yaw instead of the
				// direction of travel.
				Vector3 eulerAngles = t.eulerAngles;
				eulerAngles.y = syncedRotationY;
				Quaternion syncedRotation = Quaternion.Euler(eulerAngles);
				t.rotation = Quaternion.RotateTowards(t.rotation, syncedRotation, deltaTime * 540f);
			}
		}

		public void SetVictory()
		{
			isVictory = true;
			skin.SetVictory();
		}

		private Vector3 prevPosition = Vector3.zero;

		private void updateSkin()
		{
			float planarDistance = Utils.GetPlanarDistance(prevPosition, t.position);
			// The run animation is shown whenever the character moved more than 0.01 planar units
			// since the last fixed step.
			skin.UpdateRun(planarDistance > 0.01f);
			prevPosition = t.position;
		}

		public int Kills { get; private set; }

		public int Deaths { get; private set; }

		private void checkKillstreak()
		{
			// The counter is 0 for a first kill and goes up for each kill within 6 seconds of the
			// previous one. For example, 1 means a double kill and 4 or more means Butcher.
			if (Time.time - lastKillTime <= killStreakTime)
			{
				killStreakCounter++;
			}
			else
			{
				killStreakCounter = 0;
			}
			lastKillTime = Time.time;
			if (killStreakCounter == 1)
			{
				Core.UI.battle.killsActions.ShowStreak(playerName, EffectType.DoubleKill);
				if (isMine)
				{
					Core.Achivements.DoubleKill();
					Core.UI.battle.ShowEffect(EffectType.DoubleKill);
					Core.Quests.Trigger(QuestType.q_get_n_doublekills, 1);
				}
			}
			if (killStreakCounter == 2)
			{
				Core.UI.battle.killsActions.ShowStreak(playerName, EffectType.TripleKill);
				if (isMine)
				{
					Core.Achivements.TripleKill();
					Core.UI.battle.ShowEffect(EffectType.TripleKill);
					Core.Quests.Trigger(QuestType.q_get_n_triplekills, 1);
				}
			}
			if (killStreakCounter == 3)
			{
				Core.UI.battle.killsActions.ShowStreak(playerName, EffectType.MegaKill);
				if (isMine)
				{
					Core.Achivements.MegaKill();
					Core.UI.battle.ShowEffect(EffectType.MegaKill);
					Core.Quests.Trigger(QuestType.q_get_n_megakills, 1);
				}
			}
			if (killStreakCounter >= 4)
			{
				Core.UI.battle.killsActions.ShowStreak(playerName, EffectType.Butcher);
				if (isMine)
				{
					Core.Achivements.Butcher();
					Core.UI.battle.ShowEffect(EffectType.Butcher);
					Core.Quests.Trigger(QuestType.q_get_n_butchers, 1);
				}
			}
		}

		private void addKill(bool checkStreak = true)
		{
			if (!isDead)
			{
				Kills++;
				addKillHealth();
				if (isMine)
				{
					Core.UI.battle.KillVignette();
					Core.Achivements.AddKill();
				}
				if (checkStreak)
				{
					checkKillstreak();
				}
				if (onStatsChanged != null)
				{
					onStatsChanged(Kills, Deaths);
				}
			}
		}

		private int healthEachNKills = 2;

		/// <summary>
		/// With the ability, the counter is set to 2 before the increment, so every kill restores
		/// health.
		/// </summary>
		private void addKillHealth()
		{
			if (weapon.chosenSlot.data.HasIncreasedHealthChanceAbility)
			{
				killsFromLastHealth = healthEachNKills;
			}
			killsFromLastHealth++;
			// Without the ability, every second kill restores 1 health up to maxHealth. At full
			// health the counter keeps growing, so the next kill after damage heals.
			if (killsFromLastHealth >= healthEachNKills && health < maxHealth)
			{
				killsFromLastHealth = 0;
				health++;
				if (isMine)
				{
					Core.Quests.Trigger(QuestType.q_get_n_lives, 1);
				}
				onChangeHealthEvent();
			}
		}

		private void addDeath()
		{
			Deaths++;
			if (onStatsChanged != null)
			{
				onStatsChanged(Kills, Deaths);
			}
		}

		private void OnCollisionEnter(Collision collision)
		{
			Collider collider = collision.collider;
			if (collider.tag == "Player")
			{
				Character other = collider.GetComponent<Character>();
				if (other != null && !other.isDead && !isDead)
				{
					Vector3 midpoint = (t.position + other.t.position) / 2f;
					// Both characters are pushed directly away from their midpoint, each with its
					// own collisionForce.
					Vector3 pushDirection = (t.position - midpoint).normalized;
					Vector3 otherPushDirection = (other.t.position - midpoint).normalized;
					collisionVelocity = pushDirection * collisionForce;
					other.collisionVelocity = otherPushDirection * other.collisionForce;
				}
			}
		}

		private enum ControllerType
		{
			Rigidbody = 0,
			CharacterController = 1
		}
	}
}
