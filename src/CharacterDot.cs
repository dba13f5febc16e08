/*
 * Drives the player's dot: it follows the touch while held, starts or resumes the game on touch
 * and pauses it on release. On each trigger contact it checks whether the dot sits on a safe area,
 * and ends the run otherwise. Input arrives as static InputManager events, and GameManager restart
 * and resurrect events reset the dot. Every start, resume and pause is passed on to the
 * ITweenEvent components on m_tweenObject through the SetTweenersState coroutine. Other objects
 * can listen to the static OnDotStartMoving and OnDotStopMoving actions, where the bool is true
 * when the stop is a game over.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

public interface ITweenEvent
{
    /// <summary>
    /// Implemented by the objects in m_tweenObject; CharacterDot calls these members in response to
    /// touches, game over and restarts.
    /// </summary>
    void OnResume();

    void OnRestart();

    void OnStart();

    void OnPause();
}
public class CharacterDot : SingletonPerScene<CharacterDot>
{
    public Collider2D m_clickAreaCollider;
    public ParticleSystem m_movingParticles, m_explodingParticles;
    public static Action OnDotStartMoving;
    public static Action<bool> OnDotStopMoving;
    /// <summary>
    /// Each entry must carry an ITweenEvent component and a MeshRenderer; the renderers are hidden
    /// on game over and shown again on restart.
    /// </summary>
    public Transform[] m_tweenObject;
    /// <summary>
    /// Velocity estimate from the last drag step. It is added to the explosion particles when the
    /// dot dies.
    /// </summary>
    public Vector2 p_explodeVector { get; private set; }
    public float m_explodeVelocityFactor = 1f;
    public float m_explodeMaxVel = 2f;
    private List<ITweenEvent> m_tweenEvents = new List<ITweenEvent>();
    [HideInInspector]
    public bool m_godMode;
    /// <summary>
    /// Bundles the actions for SetTweenersState, because StartCoroutine with a method name accepts
    /// only one argument.
    /// </summary>
    struct TweenData
    {
        public List<Action> actions;
        public bool playParticles;
        public TweenData(List<Action> act, bool play)
        {
            this.playParticles = play;
            this.actions = act;
        }
    }

    private bool m_moving;
    public bool Moving
    {
        get
        { return m_moving; }
        private set
        { m_moving = value; }
    }
    private Vector2 m_previousWorldPoint;
    private float m_levelStartTime;
    /// <summary>
    /// True until the first valid touch after a spawn or restart; trigger checks are skipped while
    /// it is set.
    /// </summary>
    private bool m_notStarted = true;

    void Awake()
    {
        base.Awake();

        // Collects one ITweenEvent per tween object, in the same order as m_tweenObject.
        m_tweenObject.ToList().ForEach(v => 
        {
            m_tweenEvents.Add(v.GetComponent(typeof(ITweenEvent)) as ITweenEvent);
        });

        // The collider stays off until Spawn or resurrection, so no trigger check can run before
        // the dot is placed.
        GetComponent<Collider2D>().enabled = false;
        if (m_godMode)
        {
            StartCoroutine(GodMode());
        }
    }

    /// <summary>
    /// Forces Moving to true on every frame for as long as the object is active.
    /// </summary>
    IEnumerator GodMode()
    {
        while (true)
        {
            Moving = true;
            yield return 0;
        }

    }

    void OnEnable()
    {
        SubscribeInput();
        GameManager.OnGameRestart += this.OnGameRestart;
        GameManager.OnResurrect += this.OnRessurect;
    }
    void OnDisable()
    {
        UnsubscribeInput();
        GameManager.OnGameRestart -= this.OnGameRestart;
        GameManager.OnResurrect -= this.OnRessurect;
    }

    void OnDestroy()
    {
        // Replacing the static actions with empty delegates drops every subscriber from this
        // scene, because static fields outlive the object.
        OnDotStartMoving = delegate { };
        OnDotStopMoving = delegate { };
    }
    void SubscribeInput()
    {
        InputManager.OnStartTouch += this.OnStartTouch;
        InputManager.OnEndTouch += this.OnEndTouch;
        InputManager.OnTouchPositionChanged += this.OnTouchPositionChanged;
    }
    void UnsubscribeInput()
    {
        InputManager.OnStartTouch -= this.OnStartTouch;
        InputManager.OnEndTouch -= this.OnEndTouch;
        InputManager.OnTouchPositionChanged -= this.OnTouchPositionChanged;
    }

    public static Vector3 GetPosition()
    {
        return Instance.transform.position;
    }

    public void Spawn()
    {
        // The spawn point is the DotPlaceholder's local offset added to its parent's Rigidbody2D
        // position. The z value is kept from the dot's own position.
        Vector2 dotPosition = GameObject.FindGameObjectWithTag("DotPlaceholder").transform.parent.GetComponent<Rigidbody2D>().position;
        Vector3 spawnPosition = (Vector3)dotPosition + GameObject.FindGameObjectWithTag("DotPlaceholder").transform.localPosition;
        spawnPosition.z = transform.position.z;
        transform.position = spawnPosition;
        // Turning the particle object off and on again resets the moving trail, so it does not
        // streak from the old position.
        m_movingParticles.gameObject.SetActive(false);
        m_movingParticles.gameObject.SetActive(true);
        // Resetting the previous point means the first drag delta is measured from the spawn
        // point, not from where the dot was before.
        m_previousWorldPoint = p_explodeVector = transform.position;
        GetComponent<Collider2D>().enabled = true;
        m_levelStartTime = Time.time;
        SingletonPerScene<GameManager>.Instance.CharacterDotSpawned();
    }


    /// <summary>
    /// Runs through Invoke 0.1 s after the explosion starts, so the particles exist by then. Each
    /// particle's velocity gets the drag velocity scaled by m_explodeVelocityFactor, with each axis
    /// clamped to m_explodeMaxVel and its sign kept. Example: factor 1, max 2 and an explode vector
    /// of (5, -1) give an offset of (2, -1).
    /// </summary>
    private void ModifyExplodingParticlesVelocity()
    {
        ParticleSystem.Particle[] particles = new ParticleSystem.Particle[m_explodingParticles.particleCount];
        int particlesCount = m_explodingParticles.GetParticles(particles);

        Vector2 fixedExplodeVector = this.p_explodeVector * m_explodeVelocityFactor;
        fixedExplodeVector = new Vector2(Mathf.Min(Mathf.Abs(fixedExplodeVector.x), m_explodeMaxVel) * Mathf.Sign(fixedExplodeVector.x),
                                         Mathf.Min(Mathf.Abs(fixedExplodeVector.y), m_explodeMaxVel) * Mathf.Sign(fixedExplodeVector.y));
        Vector3 velocityOffset = new Vector3(fixedExplodeVector.x, fixedExplodeVector.y, 0);

        for (int i = 0; i < particlesCount; i++)
        {
            particles[i].velocity += velocityOffset;
        }

        m_explodingParticles.SetParticles(particles, particlesCount);
    }

    void OnStartTouch(Vector2 clampedClickPosition, Vector2 clickPosition, Camera cam)
    {
        Vector2 clampedWorldPoint = cam.ScreenToWorldPoint(clampedClickPosition);
        Vector2 worldPoint = cam.ScreenToWorldPoint(clickPosition);

        // Touches within 0.7 s of Spawn or resurrection are ignored.
        if (m_levelStartTime + 0.7f < Time.time) //prevent dot from being moved when restart tween is active
        {
            // The touch counts if either the raw or the clamped world point is inside the click
            // area, so a touch clamped at the screen edge still grabs the dot.
            if (m_clickAreaCollider.OverlapPoint(worldPoint) || m_clickAreaCollider.OverlapPoint(clampedWorldPoint))
            {
                m_moving = true;
                ChangeDotPosition(clampedClickPosition, cam);
                // Stops any pending pause sequence before a start or resume sequence is queued, so
                // the two cannot interleave.
                StopCoroutine("SetTweenersState");
                // The first grab after a spawn or restart starts the game and calls OnStart on the
                // tweens; later grabs resume it and call OnResume.
                if (m_notStarted)
                {
                    SingletonPerScene<GameManager>.Instance.StartGame();
                    m_notStarted = false;
                    List<Action> actions = new List<Action>();
                    m_tweenEvents.ForEach(v =>
                    {
                        actions.Add(v.OnStart);
                    });
                    StartCoroutine("SetTweenersState", new TweenData(actions, true));
                }
                else
                {
                    SingletonPerScene<GameManager>.Instance.ResumeGame();
                    List<Action> actions = new List<Action>();
                    m_tweenEvents.ForEach(v =>
                    {
                        actions.Add(v.OnResume);
                    });
                    StartCoroutine("SetTweenersState", new TweenData(actions, true));
                }

                if (OnDotStartMoving != null)
                {
                    OnDotStartMoving();
                }
            }
        }
    }

    /// <summary>
    /// Started and stopped by its string name, because StopCoroutine with a string only stops
    /// coroutines that were started the same way. It waits 0.15 s and starts the trail when
    /// particles are requested, then waits 0.1 s more and calls each action on a separate frame.
    /// </summary>
    IEnumerator SetTweenersState(TweenData td)
    {
        if (td.playParticles)
        {
            yield return new WaitForSeconds(0.15f);
            m_movingParticles.Play();
        }


        yield return new WaitForSeconds(0.1f);
        foreach (Action a in td.actions)
        {
            a();
            yield return 0;
        }
    }

    void OnEndTouch(Vector2 clampedClickPosition, Camera cam)
    {
        if (m_moving)
        {
            ChangeDotPosition(clampedClickPosition, cam);
            // Releasing the touch pauses the game after the last position update, with tween
            // pauses spread over frames.
            PauseGame(false);
        }
    }

    /// <summary>
    /// With immediately set, every tween's OnPause runs within this call; otherwise the pauses go
    /// through SetTweenersState with no particles.
    /// </summary>
    private void PauseGame(bool immediately)
    {
        m_movingParticles.Stop();
        m_moving = false;
        SingletonPerScene<GameManager>.Instance.PauseGame();
        if (OnDotStopMoving != null)
        {
            OnDotStopMoving(false);
        }
        if (immediately)
        {
            m_tweenEvents.ForEach(v =>
            {
                v.OnPause();
            });
        }
        else
        {
            List<Action> actions = new List<Action>();
            m_tweenEvents.ForEach(v =>
            {
                actions.Add(v.OnPause);
            });
            StopCoroutine("SetTweenersState");
            StartCoroutine("SetTweenersState", new TweenData(actions, false));
        }
    }

    /// <summary>
    /// Losing focus while dragging pauses at once, because there is no touch release to do it. The
    /// tiles' m_actSpeed is set to zero on every focus change, whether gained or lost.
    /// </summary>
    void OnApplicationFocus(bool focusState)
    {
        if (!focusState && m_moving)
        {
            PauseGame(true);
        }

        GameObject.FindGameObjectWithTag("Tiles").GetComponent<TilesManager>().m_actSpeed = 0f;
    }
    void OnTouchPositionChanged(Vector2 clampedClickPosition, Camera cam)
    {
        if (m_moving)
        {
            ChangeDotPosition(clampedClickPosition, cam);
        }
    }
    /// <summary>
    /// Undoes GameOver: it shows the meshes again, re-subscribes the input that GameOver removed,
    /// and sets m_notStarted so the next touch calls StartGame again.
    /// </summary>
    void OnGameRestart()
    {
        m_explodingParticles.Stop();
        foreach (Transform v in m_tweenObject)
        {
            v.GetComponent<MeshRenderer>().enabled = true;
        }
        m_notStarted = true;
        SubscribeInput();
        StopCoroutine("SetTweenersState");
        this.m_tweenEvents.ForEach(v =>
        {
            v.OnRestart();
        });
    }

    /// <summary>
    /// Same reset as Spawn, except that the position comes from a search for a safe spot on screen
    /// instead of the placeholder.
    /// </summary>
    void OnRessurect()
    {
        Vector3 spawnPosition = this.GetResurrectSpawnPoint();
        transform.position = spawnPosition;
        m_movingParticles.gameObject.SetActive(false);
        m_movingParticles.gameObject.SetActive(true);
        m_previousWorldPoint = p_explodeVector = transform.position;
        GetComponent<Collider2D>().enabled = true;
        m_levelStartTime = Time.time;

        this.OnGameRestart();
    }

    /// <summary>
    /// Searches the area from 10% to 90% of the viewport, at the dot's depth, for a point where the
    /// point itself and eight neighbours (at plus or minus offset and plus or minus 0.1 on each
    /// axis) all hit a safe collider or nothing. Each pass starts at the screen centre and steps
    /// 0.1 to the right, wrapping to the next row up. Past the top bound it restarts at the centre
    /// and steps left, wrapping one row down, until it goes below the bottom bound. The offset
    /// shrinks from 0.6 in steps of 0.1, and the screen centre is the fallback.
    /// </summary>
    private Vector3 GetResurrectSpawnPoint()
    {
        Camera cam = Camera.main;
        Vector3 upRightCameraPoint = cam.ViewportToWorldPoint(new Vector3(0.9f, 0.9f, cam.transform.InverseTransformPoint(transform.position).z));
        Vector3 downLeftCameraPoint = cam.ViewportToWorldPoint(new Vector3(0.1f, 0.1f, cam.transform.InverseTransformPoint(transform.position).z));

        Vector3 spawnPosition = cam.ViewportToWorldPoint(Vector3.one * 0.5f);

        // Wider neighbour offsets are tried first, so a spot with more room around it is
        // preferred.
        for (float offset = 0.6f; offset >= 0.1f; offset -= 0.1f)
        {
            spawnPosition = cam.ViewportToWorldPoint(Vector3.one * 0.5f);
            bool radialMovement = true;
            while (spawnPosition.y > downLeftCameraPoint.y)
            {
                bool hit = this.IsRaycastHitPositiveCollider(spawnPosition, true);
                Vector2[] raycastHitPoints = new Vector2[]
                {
                    new Vector2(0,offset),
                    new Vector2(0,-offset),
                    new Vector2(offset,0),
                    new Vector2(-offset,0),
                    new Vector2(0,0.1f),
                    new Vector2(0,-0.1f),
                    new Vector2(0.1f,0),
                    new Vector2(-0.1f,0),

                };

                foreach (Vector2 v2 in raycastHitPoints)
                {
                    bool raycastHit = this.IsRaycastHitPositiveCollider(new Vector2(spawnPosition.x + v2.x, spawnPosition.y + v2.y), true);
                    if (!raycastHit)
                    {
                        hit = false;
                        break;
                    }
                }

                if (hit)
                {
                    spawnPosition.z = transform.position.z;
                    return spawnPosition;
                }

                if (!radialMovement)
                {
                    spawnPosition.x -= 0.1f;
                    if (spawnPosition.x < downLeftCameraPoint.x)
                    {
                        spawnPosition.x = upRightCameraPoint.x;
                        spawnPosition.y -= 0.1f;
                    }
                }
                else
                {
                    spawnPosition.x += 0.1f;
                    if (spawnPosition.x > upRightCameraPoint.x)
                    {
                        spawnPosition.y += 0.1f;
                        spawnPosition.x = downLeftCameraPoint.x;
                    }
                    if (spawnPosition.y > upRightCameraPoint.y)
                    {
                        spawnPosition = cam.ViewportToWorldPoint(Vector3.one * 0.5f);
                        radialMovement = false;
                    }
                }
            }
        }

        spawnPosition = cam.ViewportToWorldPoint(Vector3.one * 0.5f);
        spawnPosition.z = transform.position.z;
        return spawnPosition;

    }

    /// <summary>
    /// After moving the dot to the touch, p_explodeVector becomes the step since the last point,
    /// less this frame's tile travel on y, divided by 0.2. Example: previous point (0, 0), new
    /// point (0.3, 0.1) and a tile travel of 0.1 give (0.3, 0) / 0.2 = (1.5, 0).
    /// </summary>
    private void ChangeDotPosition(Vector2 clickPosition, Camera cam)
    {
        Vector3 vec = cam.ScreenToWorldPoint(clickPosition);
        vec.z = transform.position.z;
        transform.position = vec;

        // Uses unscaled delta time, so the estimate does not change with Time.timeScale.
        float speed = SingletonPerScene<GameManager>.Instance.m_tilesManager.m_speed * Time.unscaledDeltaTime;

        p_explodeVector *= .2f;

        Vector2 finalVector = new Vector2(vec.x, vec.y) - Vector2.up * speed - m_previousWorldPoint;
        p_explodeVector = finalVector / 0.2f;

        m_previousWorldPoint = vec;
    }
    void OnTriggerEnter2D(Collider2D other)
    {
        CheckGameOverCondition(other);
    }

    /// <summary>
    /// Checking on Stay as well catches the dot losing its safe area while it is still inside a
    /// collider it already entered.
    /// </summary>
    void OnTriggerStay2D(Collider2D other)
    {
        CheckGameOverCondition(other);
    }

    private void CheckGameOverCondition(Collider2D other)
    {
        if (m_notStarted)
            return;
        if (m_godMode)
            return;

        // Once the game is in BeforeGameOver or GameOver, further contacts are ignored, so
        // GameOver cannot run twice.
        if (SingletonPerScene<GameManager>.Instance.GameState == E_GameState.BeforeGameOver
            || SingletonPerScene<GameManager>.Instance.GameState == E_GameState.GameOver)
            return;

        if (!IsOnPositiveCollider())
        {
            GameOver(other);
        }
    }

    /// <summary>
    /// Ends the run: it stops the trail, starts the explosion, hides the meshes and drops input. It
    /// then records per-tile hit statistics and finally disables the collider, so no more triggers
    /// arrive.
    /// </summary>
    private void GameOver(Collider2D other)
    {
        Debug.Log(other.name);
        m_movingParticles.Stop();
        m_explodingParticles.Play();

        foreach (Transform v in m_tweenObject)
        {
            v.GetComponent<MeshRenderer>().enabled = false;
        }

        m_moving = false;
        UnsubscribeInput();


        // Walks up to five levels of parents from the collider to find the Tile that owns it.
        Transform t = other.transform;
        Tile tile = t.GetComponent<Tile>();
        for (int i = 0; i < 5 && tile == null; i++)
        {
            tile = t.GetComponent<Tile>();
            t = t.transform.parent;
        }
        Invoke("ModifyExplodingParticlesVelocity", .1f);

        SingletonPerScene<GameManager>.Instance.HasLost();

        // Removing "_mirror" from the name makes a mirrored tile count toward its base tile's Hit
        // and Spawned keys.
        string clearedName = Enum.GetName(typeof(E_TileId), tile.m_id);
        clearedName = clearedName.Replace("_mirror", string.Empty);

        E_TileId id = (E_TileId)Enum.Parse(typeof(E_TileId), clearedName);
        int hit = PlayerPrefs.GetInt("Hit" + clearedName, 0) + 1;
        PlayerPrefs.SetInt("Hit" + clearedName, hit);

        // Selects tiles that have at least 5 spawns
        int spawned = PlayerPrefs.GetInt("Spawned" + clearedName);
        if (spawned >= 5)
        {
            // Stays -100 when the base tile id does not appear in m_allTiles.
            int index = -100;
            for (int i = 0; i < SingletonPerScene<GameManager>.Instance.m_tilesManager.m_allTiles.Length; i++)
            {
                if (SingletonPerScene<GameManager>.Instance.m_tilesManager.m_allTiles[i].m_tile.m_id == id)
                {
                    index = i;
                    break;
                }
            }

            // The hit rate is scaled by 10000 to fit an integer. Example: 3 hits in 12 spawns give
            // 2500.
            int value = (int)(((double)hit / (double)spawned) * 10000);
            GoogleAnalyticsV4.instance.LogEvent("ObstacleHit", index + " : " + tile.m_id.ToString(), index + " : " + tile.m_id.ToString(), value);
        }
        if (OnDotStopMoving != null)
        {
            OnDotStopMoving(true);
        }
        GetComponent<Collider2D>().enabled = false;
    }

    /// <summary>
    /// The centre point counts as safe when it hits a positive collider or nothing. Otherwise any
    /// of four points 0.1 away that lands on a positive collider saves the dot, but empty space
    /// there does not.
    /// </summary>
    private bool IsOnPositiveCollider()
    {
        bool onPosCollider = IsRaycastHitPositiveCollider(this.GetComponent<Rigidbody2D>().position, true);
        if (!onPosCollider)
        {
            Vector2[] raycastHitPoints = new Vector2[]
            {
                    new Vector2(0,0.1f),
                    new Vector2(0,-0.1f),
                    new Vector2(0.1f,0),
                    new Vector2(-0.1f,0),

            };

            foreach (Vector2 v2 in raycastHitPoints)
            {
                bool raycastHit = this.IsRaycastHitPositiveCollider(this.GetComponent<Rigidbody2D>().position + v2, false);
                if (raycastHit)
                {
                    return true;
                }
            }
        }
        return onPosCollider;
    }

    /// <summary>
    /// A raycast with a zero direction works as a point query. PositiveCollider is always in the
    /// mask, Obstacles only while Fly is inactive, and MovingObstacle only while ObstacleDestroy is
    /// inactive. The result is true if the reported collider is on PositiveCollider, or if nothing
    /// is hit and trueIfHitEmpty is set.
    /// </summary>
    private bool IsRaycastHitPositiveCollider(Vector2 rayOrigin, bool trueIfHitEmpty)
    {
        List<String> masks = new List<string>();
        masks.Add("PositiveCollider");

        if (!SingletonPerScene<PowerUpManager>.Instance.IsPowerUpActive(PowerUpManager.PowerUp.Fly))
            masks.Add("Obstacles");

        if (!SingletonPerScene<PowerUpManager>.Instance.IsPowerUpActive(PowerUpManager.PowerUp.ObstacleDestroy))
            masks.Add("MovingObstacle");

        RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.zero, Mathf.Infinity, LayerMask.GetMask(masks.ToArray()));

        return (hit.collider != null && hit.collider.gameObject.layer == LayerMask.NameToLayer("PositiveCollider")) || (trueIfHitEmpty && hit.collider == null);
    }
}
