/*
 * Runs a rhythm runner: each frame the player moves in the direction of its current action, and a
 * touch (or auto-play) commits the queued next action, scores how near the player was to that
 * action's point, and pulls the following action from MapRegenaration. PlayerState holds one
 * action and turns its direction into a unit vector. EnableTouch must run first to place the
 * player at the start or a save point and load the first actions. The run starts only once the
 * music is really playing from the current elapsed time. A periodic raycast ends the run through
 * Die when no tile is under the player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DynamicLight2D;

[System.Serializable]
public class PlayerState
{
    /// <summary>
    /// Cast to int elsewhere: values of 2 or more, like jumps, are the actions a touch must commit.
    /// </summary>
    public MapType mapType;
    public bool isJump;
    public Vector3 point;
    /// <summary>
    /// Seconds into the run, compared against the controller's elapsedTime; auto-play fires from
    /// it.
    /// </summary>
    public float atTime;
    public bool isStar;

    public PlayerState()
    {
        this.mapType = MapType.NORMAL;
        this.isJump = false;
        this.isStar = false;
        this.atTime = 0;
    }

    public Vector3 GetVelocity()
    {
        return GetVelocity((int)mapType);
    }

    /// <summary>
    /// x = -cos(angle) and y = sin(angle), so UP (90) gives (0,1), RIGHT (180) gives (1,0), LEFT
    /// (0) gives (-1,0) and LEFTUP (45) about (-0.71,0.71); any other map type, NORMAL included,
    /// yields the zero vector.
    /// </summary>
    public static Vector3 GetVelocity(int map)
    {
        float angle = 0;
        float xAngle = 0;
        float yAngle = 0;

        switch ((MapType)map) {
            case MapType.UP:
                angle = 90;
                break;
            case MapType.RIGHT:
                angle = 180;
                break;
            case MapType.LEFT:
                angle = 0;
                break;
            case MapType.DOWN:
                angle = -90;
                break;
            case MapType.LEFTUP:
                angle = 45;
                break;
            case MapType.RIGHTUP:
                angle = 135;
                break;
            default:
                angle = -1;
                break;
        }

        if (angle != -1)
        {
            xAngle = -Mathf.Cos(angle * Mathf.Deg2Rad);
            yAngle = Mathf.Sin(angle * Mathf.Deg2Rad);
        }

        return new Vector3(xAngle, yAngle);
    }
}

public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// Movement is velocity * speed * 60 * frame time, so speed 1 moves about one unit per frame at
    /// 60 fps; Jump also derives its duration from it.
    /// </summary>
    public float speed = 1;

    public PlayerState currAction;
    public PlayerState nextAction;
    public int currentLevel;
    public Transform player_efx_00;
    public Transform player_efx_01;
    private Rigidbody2D rg2D;

    public bool isStart;
    public bool isCanTouch;
    public bool isHighScore;
    public bool isPause;
    public bool isCompleted;
    public float savePoint;
    /// <summary>
    /// Frame counter; the ground raycast runs only when it is a multiple of 5.
    /// </summary>
    public int checkRaycastCount;
    public int mapCount;

    public DynamicLight dynLight;
    public PlayerTrail trailPrefabs;
    public CircleEfx perfectEfxPrefab;
    public CircleEfx normalEfxPrefab;
    public CircleEfx starEfxPrefab;
    public ParticleSystem deadEfx;
    public GameObject displayGO;
    public List<PlayerTrail> currTrails;

    /// <summary>
    /// Changes by bonus - 1 per committed action, so a bonus of 1 leaves it unchanged and
    /// CheckPerfect reads 0 as 100%.
    /// </summary>
    private int score;
    /// <summary>
    /// Score snapshot at the latest save point, restored by EnableTouch when restarting there.
    /// </summary>
    private int saveScore;
    private int star;
    private int perfectCount;
    private float elapsedTime;
    private float totalTime;
    private float process;
    public string perfectMes = string.Empty;

    public bool isAutoPlay;
    private float delayAuto;

    private void Awake() {
        rg2D = GetComponent<Rigidbody2D>();
        currAction = new PlayerState();

        // Pools are filled once; trails, effects and stars are then reused through Spawn and
        // Recycle.
        trailPrefabs.CreatePool(20);
        perfectEfxPrefab.CreatePool(10);
        normalEfxPrefab.CreatePool(10);
        starEfxPrefab.CreatePool(5);

        currTrails = new List<PlayerTrail>();
    }

    private float perfectRate;
    public string[] perfectMesList;

    private void Update() {
        if (isStart && !isPause) {
            if (isAutoPlay) {
                // Fires once the clock is within 0.02 s of the action time or past it, e.g.
                // elapsed 3.99 and atTime 4.00 gives -0.01. Setting delayAuto to 0.2 makes the
                // touch run this frame, and the subtraction below keeps later frames from firing
                // until it is set again.
                if (nextAction != null && (elapsedTime - nextAction.atTime) > -0.02f) {
                    delayAuto = 0.2f;
                }
                if (delayAuto >= 0.2f) {
                    PlayerActionInTouch();
                }
                delayAuto -= Time.deltaTime;
            }
            MovementUpdate();
        }
    }

    private void OnTriggerEnter2D(Collider2D collision) {
        if (collision.gameObject.tag == "map") {
            mapCount ++;
        }

        // Progress in percent, e.g. 30 s into a 120 s track gives 25, which GameUIManager maps to
        // a save point.
        float percentRunned = (elapsedTime * 100) / totalTime;
        bool isNewSavePoint = false;
        savePoint = GameUIManager.GetSavePointByProcess(percentRunned, out isNewSavePoint);
        if (isNewSavePoint) {
            // Save score
            saveScore = score;
        }
    }

    public void TouchHandle() {
        // Under auto-play a touch can only start the run; actions are committed by Update instead.
        if (!isAutoPlay) 
            PlayerActionInTouch();
        else if (isStart == false) {
            PlayerActionInTouch();
            return;
        }
    }

    private void PlayerActionInTouch() {
        if (MapRegenaration.instance.isLoading || !isCanTouch || isPause) {
            return;
        }

        // The first touch starts the music and the run instead of committing an action.
        if (isStart == false) {
            StartCoroutine(StartGameAfterMusic());
            return;
        }

        // Touches in the first 0.2 s and touches while the next action is a plain move (type below
        // 2, no jump) change nothing.
        if (elapsedTime > 0.2f && nextAction != null) {
            if ((int)nextAction.mapType >= 2 || nextAction.isJump) {
                float dis = (transform.position - nextAction.point).magnitude;
                int bonus = GameUIManager.GetBonusByRange(dis);
                // A bonus of 1 extends the perfect streak; any other bonus resets perfectCount in
                // the else branch below.
                score += bonus - 1;
                perfectCount += bonus;
                CheckPerfect();

                currAction.mapType = nextAction.mapType;
                currAction.isJump = nextAction.isJump;
                currAction.isStar = nextAction.isStar;
                // The new segment starts from where the player really is, not from the action's
                // point, so MovementUpdate measures from the touch position.
                currAction.point = transform.position;

                if (currAction.isJump) {
                    Jump();
                }

                if (currAction.isStar) {
                    CircleEfx efx = starEfxPrefab.Spawn();
                    efx.Run(nextAction.point);
                }
                else if (bonus == 1) {
                    if (ToastPerfect.instance != null) {
                        CircleEfx efx = perfectEfxPrefab.Spawn();
                        efx.Run(nextAction.point);

                        // Streak messages escalate up to 4. From 5 on, each multiple of 5 shows a
                        // random entry from perfectMesList, and other counts show e.g.
                        // "PERFECTx7".
                        if (perfectCount == 1) {
                            ToastPerfect.instance.Show("GOOD...!");
                        } else if (perfectCount == 2) {
                            ToastPerfect.instance.Show("GREAT...!");
                        } else if (perfectCount == 3) {
                            ToastPerfect.instance.Show("EXCELLENT...!");
                        } else if (perfectCount == 4) {
                            ToastPerfect.instance.Show("PERFECT...!");
                        } else if (perfectCount >= 5) {
                            if (perfectCount % 5 == 0) {
                                int randPerfectMes = Random.Range(0, perfectMesList.Length);
                                perfectMes = perfectMesList[randPerfectMes].ToUpper();
                            } else {
                                perfectMes = "PERFECTx" + perfectCount.ToString();
                            }
                            ToastPerfect.instance.Show(perfectMes, 3);
                        }
                    }
                } else {
                    if (ToastPerfect.instance != null) {
                        ToastPerfect.instance.elapsedTime = 999;
                    }
                    perfectCount = 0;
                    CircleEfx efx = normalEfxPrefab.Spawn();
                    efx.Run(nextAction.point);
                }

                // scaleFactor climbs from 0 to 5 over the track. At the start randFactor is in
                // 0..11, giving 4/12 chance of rotation and 3/12 of zoom. At 80% it is in 0..7,
                // giving 4/8 and 3/8. The rotation is a multiple of (scaleFactor + 2) * 10, e.g.
                // -40..40 in steps of 20 at the start.
                int scaleFactor = Mathf.FloorToInt(elapsedTime * 5 / totalTime);
                int randFactor = Random.Range(0, 12 - scaleFactor);
                if (randFactor <= 3) {
                    int randRotate = Random.Range(-2, 3) * (scaleFactor + 2) * 10;
                    int randSmooth = Random.Range(0, 10) <= 5 ? 1 : 4;
                    CameraFollow.instance.SetRotate(randRotate, randSmooth);
                } else if (randFactor <= 6) {
                    CameraFollow.instance.SetZoom(3);
                }

                // Advances the action queue; the committed action is now in currAction.
                nextAction = MapRegenaration.GetNextAction();

                if (currTrails.Count > 0) {
                    // Only the newest trail, the one still attached to the player, is recoloured.
                    currTrails[currTrails.Count - 1].SetColor(BGColorHelper.GetColor());
                }
            }
        }
    }

    private IEnumerator StartGameAfterMusic() {
        if (!CheckCanPlay()) {
            yield break;
        }

        isCanTouch = false;
        // Wait threshold of about 3.25 frames measured from the frame the coroutine starts, so
        // movement begins only after audio has really advanced.
        float timePerFrame = Time.deltaTime * 3.25f;
        UIManager.instance.musicAudioSource.volume = UIManager.instance.musicVolume.value;
        // Audio starts from elapsedTime, which EnableTouch set to the start map's time, so a
        // restart from a save point resumes the music in sync.
        UIManager.instance.musicAudioSource.time = elapsedTime;
        UIManager.instance.musicAudioSource.Play();
        while (UIManager.instance.musicAudioSource.time < elapsedTime + timePerFrame) {
            // If playback stops before the threshold, the start is abandoned and touch is
            // re-enabled so the player can try again.
            if (!UIManager.instance.musicAudioSource.isPlaying) {
                isStart = false;
                isCanTouch = true;
                yield break;
            }
            yield return 0;
        }

        if (UIManager.instance.musicAudioSource.isPlaying) {
            isStart = true;
            isCanTouch = true;
            StartGame();
        }
        
        yield return 0;
    }

    private void StartGame() {
        if (ToastPerfect.instance != null) {
            ToastPerfect.instance.message.text = string.Empty;
        }
        GameUIManager.instance.status.text = string.Empty;
        GameUIManager.instance.GameResume();
        // A life is spent on every start, including restarts from a save point.
        LifeCountdownHelper.ReduceLife();

        checkRaycastCount = 0;
        perfectCount = 0;
        SpawnTrail();

        isPause = false;
        isCompleted = false;
    }

    private void Die() {
        if (ToastPerfect.instance != null) {
            ToastPerfect.instance.message.text = string.Empty;
        }

        UIManager.MusicFadeOut();

        // Progress percent for stars and the popup, clamped to 0..100 only when shown.
        process = (elapsedTime * 100) / totalTime;
        star = GameUIManager.GetStarByProcess(process);
        CheckPerfect();
        // Stats and the game-over popup wait 2.5 s so the death effect and music fade can play
        // first.
        DOVirtual.DelayedCall(2.5f, delegate {
            GameUIManager.curStage.totalPlay ++;
            GameUIManager.curStage.totalTime += elapsedTime;

            GameUIManager.instance.lifeCanvas.Show();
            GameUIManager.instance.popupGameOver.Show((int)perfectRate, star, (int)Mathf.Clamp(process, 0f, 100f));
        });

        currAction = new PlayerState();
        isStart = false;
        isCanTouch = false;
        isHighScore = false;
        rg2D.velocity = Vector2.zero;
        deadEfx.gameObject.SetActive(true);
        UIManager.instance.PlaySound("Bombexplode");
        // Scale tween to 1 over one second, after which the player sprite is hidden.
        transform.DOScale(1, 1).OnComplete(()=> {
            displayGO.SetActive(false);
        });
        trailPrefabs.RecycleAll();
        currTrails.Clear();

        // On completion the player is snapped onto the end map.
        if (isCompleted) {
            MapChild mc = MapRegenaration.instance.GetEnd();
            if (mc != null) {
                transform.position = mc.transform.position;
            }
        }
    }

    public void Pause() {
        isPause = true;
        UIManager.instance.musicAudioSource.Pause();
    }

    public void Resume() {
        isPause = false;
        UIManager.instance.musicAudioSource.UnPause();
    }

    public void EnableTouch(bool isReset) {
        // A reset drops the save point and scores so GetStart returns the beginning of the track.
        if (isReset) {
            savePoint = 0;
            score = 0;
            saveScore = 0;
        }

        isCanTouch = true;
        isStart = false;
        isPause = false;

        dynLight.Rebuild();

        displayGO.SetActive(true);

        deadEfx.gameObject.SetActive(false);

        int chunkIndex = 0;
        MapChild startMap = MapRegenaration.instance.GetStart(savePoint, out chunkIndex);
        transform.position = startMap.transform.position;
        mapCount = chunkIndex + 1;
        // The clock resumes from the start map's action time, keeping actions and music aligned.
        elapsedTime = startMap.playerState.atTime;
        MapRegenaration.instance.Reset(chunkIndex);
        // At chunk 0 the player starts facing UP. Otherwise the first fetched action describes the
        // tile the player stands on, so it becomes current and the one after it is queued.
        if (chunkIndex == 0) {
            currAction.mapType = MapType.UP;
            nextAction = MapRegenaration.GetNextAction();
        } else {
            PlayerState ps = MapRegenaration.GetNextAction();
            currAction.mapType = ps.mapType;
            currAction.isJump = ps.isJump;
            nextAction = MapRegenaration.GetNextAction();
        }
        currAction.point = transform.position;

        dynLight.transform.position = transform.position;
        CameraFollow.instance.SetRotate(0, 5);
        CameraFollow.instance.SetZoom(5, true);
        player_efx_00.SetRotation2D(0);
        trailPrefabs.RecycleAll();
        currTrails.Clear();
        checkRaycastCount = 0;
        
        // From the beginning, both the saved score and the clock are zeroed.
        if (chunkIndex == 0) {
            saveScore = 0;
            elapsedTime = 0;
        }
        score = saveScore;
        CheckPerfect();
        totalTime = (float)MapRegenaration.instance.midiFile.Duration;
    }

    private void MovementUpdate()
    {
        player_efx_01.SetRotation2D(player_efx_01.GetRotation2D() + 3);
        Vector3 velocity = Vector3.up;

        // A missing next action or one with a zero point means the end is next: head toward the
        // end map, or keep the current direction if there is none.
        if (nextAction == null || nextAction.point == Vector3.zero)
        {
            MapChild endMap = MapRegenaration.instance.GetEnd();
            if (endMap != null) {
                velocity = (endMap.transform.position - currAction.point).normalized;
            }
            else
            {
                velocity = currAction.GetVelocity();
            }
        }
        else
        {
            // Auto-play, or a gap of more than 6 units to the next point, steers straight at that
            // point. Closer points follow the current action's fixed direction.
            if (isAutoPlay || (nextAction.point - currAction.point).magnitude > 6f) {
                velocity = (nextAction.point - currAction.point).normalized;
            }
            else
            {
                velocity = currAction.GetVelocity();
            }
        }

        // Jump scales the player up to 2, so scale above 1 means airborne: no ground check and no
        // facing update.
        if (transform.GetScaleX() <= 1) {
            if (checkRaycastCount % 5 == 0 || isCompleted) {
                CheckRaycastWhileMovement();
            }
            if ((int)currAction.mapType >= 2 && !currAction.isJump) {
                // rotate player_efx_00
                float angle = Mathf.Atan2(velocity.y, velocity.x) * Mathf.Rad2Deg - 90;
                player_efx_00.SetRotation2D(angle);
            }
        }

        checkRaycastCount ++;
        elapsedTime += Time.deltaTime;

        if (isCompleted) {
            // After completion the player stops, but the clock keeps running.
            velocity = Vector3.zero;
        }

        Vector3 move = velocity * speed * 60 * Time.smoothDeltaTime;
        transform.Translate(move);

        dynLight.transform.position = transform.position;
    }

    private void CheckRaycastWhileMovement() {
        // While jumping, the probe sits 0.1 units ahead along the current direction.
        Vector3 jumpSpace = currAction.isJump ? currAction.GetVelocity() * 0.1f : Vector3.zero;
        Vector3 currPos = transform.position + jumpSpace;
        // A zero-direction raycast returns the colliders at that point; the first hit tagged "map"
        // or "start map" decides the outcome.
        RaycastHit2D[] rayHits = Physics2D.RaycastAll(currPos, Vector2.zero, Mathf.Infinity);
        foreach (RaycastHit2D rayHit in rayHits) {
            if (rayHit.collider.gameObject.tag == "map") {
                return;
            } else if (rayHit.collider.gameObject.tag == "start map") {
                // Reaching the start tile again counts as completion only within 0.25 units
                // vertically and after 5 s, so the opening tile doesn't end the run.
                if (rayHit.transform.position.y - transform.position.y < 0.25f && elapsedTime > 5.0f) {
                    Debug.Log("Completed!!!");
                    CircleEfx efx = starEfxPrefab.Spawn();
                    efx.Run(rayHit.transform.position);
                    isCompleted = true;
                    Die();
                }
                return;
            }
        }

        // With no tile under it and not airborne, the player dies.
        if (transform.GetScaleX() <= 1) {
            Die();
        }
    }

    private void CheckNextDirection() {
        Vector3 currPos = transform.position;
        // Casts 10 units along the current direction. The first tile with a turn or jump becomes
        // nextAction. Plain tiles before it set nextAction to a copy of the current action.
        RaycastHit2D[] rayHits = Physics2D.RaycastAll(currPos, currAction.GetVelocity(), 10.0f);
        foreach (RaycastHit2D rayHit in rayHits) {
            if (rayHit.collider.gameObject.tag == "map") {
                MapChild mc = rayHit.collider.gameObject.GetComponent<MapChild>();
                if ((int)mc.playerState.mapType >= 2 || mc.playerState.isJump) {
                    nextAction = new PlayerState() {
                        mapType = mc.playerState.mapType,
                        isJump = mc.playerState.isJump,
                    };
                    break;
                } else {
                    nextAction = new PlayerState() {
                        mapType = currAction.mapType,
                        isJump = currAction.isJump,
                    };
                }
            }
        }
    }

    private void CheckPerfect() {
        // Percent of actions without penalty, e.g. 50 actions and score -5 give (45*100)/50 = 90.
        perfectRate = Mathf.Clamp(((MapRegenaration.instance.totalActions + score) * 100f) / MapRegenaration.instance.totalActions, 0f, 100f);
        if (UIManager.isDebugMode && elapsedTime > 1f && nextAction != null) {
            string t1 = "midi - real: " + (nextAction.atTime - elapsedTime).ToString("0.000");
            string t2 = "audio - real: " + (UIManager.instance.musicAudioSource.time - elapsedTime).ToString("0.000");
            string t3 = "audio - midi: " + (UIManager.instance.musicAudioSource.time - nextAction.atTime).ToString("0.000");

            UILogView.Log(((int)perfectRate).ToString() + "% perfect" + "\n" + t1 + "\n" + t2 + "\n" + t3);
        }
    }

    /// <summary>
    /// Returns false and offers a life purchase when no lives remain.
    /// </summary>
    public bool CheckCanPlay() {
        if (GameUIManager.userData.currentLife > 0) {
            return true;
        }

        // Đưa popup Buy life 
        GameUIManager.instance.popupIAP.Show("Opss...!\nYou don’t have any life left to continue...");

        return false;
    }

    public void CheckAutoPlay(Toggle toggle) {
        isAutoPlay = toggle.isOn;
        if (isAutoPlay) {
            GameUIManager.Toast.ShowNotice("Auto play is turn ON");
        } else {
            GameUIManager.Toast.ShowNotice("Auto play is turn OFF");
        }
    }

    private void Jump() {
        // Adds one full spin in a random direction to the effect's current rotation.
        float angle = player_efx_00.GetRotation2D() + 360 * (Random.Range(0, 2) == 0 ? 1 : -1);
        // Jump time is 4 / (speed * 60) s, about 0.067 s at speed 1. The player grows to 2 over
        // the first 40% and shrinks back from 48% to 88% of it. It then lands, clears isJump and
        // starts a new trail.
        float time = (4f / (speed * 60));
        float timeScale = time * 0.4f;


        transform.DOScale(2, timeScale).SetEase(Ease.Linear);
        transform.DOScale(1, timeScale).SetDelay(time - timeScale * 1.3f).OnComplete(()=> {
            currAction.isJump = false;
            SpawnTrail();
        }).SetEase(Ease.Linear);
        player_efx_00.DOKill();
        player_efx_00.DORotate(Vector3.forward * angle, time, RotateMode.FastBeyond360);
        // Existing trails are detached and fade out, so a jump leaves a gap in the trail.
        for (int i = 0; i < currTrails.Count; i ++) {
            currTrails[i].Kill();
        }
    }

    private void SpawnTrail() {
        // Spawned under the player so it follows until Jump or a reset releases it.
        PlayerTrail trail = trailPrefabs.Spawn(transform);
        trail.SetColor(BGColorHelper.GetColor());
        currTrails.Add(trail);
    }
}
