/*
 * Keeps a vertical stack of pooled level tiles under a camera that climbs while the character
 * moves. Awake fills a pool with m_prespawnNumber inactive copies of every gameplay tile and of
 * its "_mirror" variant, then stacks an opening patch. While the character moves, each LateUpdate
 * adds at most one randomly chosen tile on top until m_tilesSpawnedTarget is reached, and recycles
 * the bottom tile once it has scrolled below the view. m_topTile and m_bottomTile are the two ends
 * of the stack; m_bottomTile is recomputed after every Deactivate by scanning the active holder
 * for the lowest rigidbody. A restart tears the stack down, waits a few physics steps, pools ids
 * that are new since the last game and rebuilds the opening patch.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Linq;
using System.Collections.Generic;

public class TilesManager : TilesUnlocker
{
		/// <summary>
		/// Copies of each tile instantiated into the pool at startup, and for newly listed ids on
		/// restart.
		/// </summary>
		public int m_prespawnNumber = 2;
		/// <summary>
		/// Number of tiles the stack is kept at, compared against m_tilesSpawnedNow.
		/// </summary>
		public int m_tilesSpawnedTarget = 4;
		public Transform m_activeTileHolder;
		public Transform m_nonActiveTileHolder;
		public Camera m_cameraGameplay;
		public float m_speed = 0.2f;
		public float m_cameraVelocity = 1f;
		public E_TileId[] m_openingTilesId;
		/// <summary>
		/// Weights SpawnRandomTile assigns, in order, to its first candidates.
		/// </summary>
		public float[] m_lastestTilesProb;
		public List<E_TileId> m_gameplayTilesId;
		/// <summary>
		/// Prefabs for "_mirror" ids, found by id; one is needed for every "_mirror" enum name
		/// whose base tile is in m_allTiles, or First throws in Awake.
		/// </summary>
		public Tile[] m_customMirroredTiles;
		/// <summary>
		/// Current climb speed of the camera parent, ramped between 0 and m_speed.
		/// </summary>
		[HideInInspector]
		public float m_actSpeed;

		public SceneFader m_sceneFader;

		/// <summary>
		/// Every instantiated tile, active or pooled; a pooled one is recognised by having
		/// m_nonActiveTileHolder as parent.
		/// </summary>
		private List<Tile> m_spawnedTiles = new List<Tile> ();

		private Tile m_topTile;
		private Tile m_bottomTile;
		/// <summary>
		/// Counts stacked tiles: up on each spawn, down when the bottom tile is recycled.
		/// </summary>
		private int m_tilesSpawnedNow;

		private InputManager m_inputManager;
		/// <summary>
		/// LateUpdate waits 0.2 s after this time before spawning again.
		/// </summary>
		private float m_timeLastDeactivate;

		/// <summary>
		/// The camera's parent is what gets translated, not the camera itself.
		/// </summary>
		private Transform m_cameraGameplayParent;

		public void Awake ()
		{
				base.Awake ();
				m_cameraGameplayParent = m_cameraGameplay.transform.parent;
				// Fills m_gameplayTilesId, which the filter below reads.
				InitVariables ();
				m_inputManager = GameObject.FindGameObjectWithTag ("Managers").GetComponent<InputManager> ();
				List<Tile> allTilesWithMirrored = new List<Tile> ();
				string mirrorIdName;
				foreach (var t in m_allTiles) {
						allTilesWithMirrored.Add (t.m_tile);
						// For an id named "X", checks whether "X_mirror" exists in E_TileId; if it
						// does, that mirrored prefab is listed right after its base tile.
						mirrorIdName = System.Enum.GetName (typeof(E_TileId), t.m_tile.m_id) + "_mirror";
						bool validId = System.Enum.GetNames (typeof(E_TileId)).Contains (mirrorIdName);
						if (validId) {
								allTilesWithMirrored.Add (m_customMirroredTiles.First (v => v.m_id == (E_TileId)System.Enum.Parse (typeof(E_TileId), mirrorIdName)));
						}
				}
				// Keeps a tile whose id is a gameplay id or that id's mirror; Segment0 is only a
				// placeholder, and validId stops it from matching.
				var allUnlockedTiles = allTilesWithMirrored.Where (tile => m_gameplayTilesId.Any (id => {
						string mirrorIdName2 = System.Enum.GetName (typeof(E_TileId), id) + "_mirror";
						var mirrorId = E_TileId.Segment0;
						bool validId = System.Enum.GetNames (typeof(E_TileId)).Contains (mirrorIdName2);
						if (validId) {
								mirrorId = (E_TileId)System.Enum.Parse (typeof(E_TileId), mirrorIdName2);
						}
						return id == tile.m_id || (validId && mirrorId == tile.m_id);
				}));
				var allUnlockedTilesArray = allUnlockedTiles.ToList ();
				foreach (var tile in allUnlockedTilesArray) {
						for (int i = 0; i < m_prespawnNumber; i++) {
								// isNew parks the copy in the pool at once, without the staged
								// teardown used for tiles leaving the stack.
								Deactivate (CreateTile (GetTilePrefab (tile.m_id)), true);
						}
			
				}
				SpawnInitialPatch ();
		}

		public void OnEnable ()
		{	
				GameManager.OnGameRestart += OnRestart;
				GameManager.OnGameOver += OnGameOver;
				GameManager.OnHasLost += OnHasLost;
		}

		public void OnDisable ()
		{
				GameManager.OnGameRestart -= OnRestart;
				GameManager.OnGameOver -= OnGameOver;
				GameManager.OnHasLost -= OnHasLost;
		}

		private void Start ()
		{
				var character = CharacterDot.Instance;
				character.Spawn ();
		}

		/// <summary>
		/// Logs an error for any id found more than limit times in m_spawnedTiles; limit is 2, or 6
		/// when a test segment is set.
		/// </summary>
		private void DebugCode ()
		{
				int limit = 2;
				DebugMode debugMode = GameObject.Find ("DEBUG").GetComponent<DebugMode> ();
				if (debugMode.m_segmentToTest != null) {
						limit = 6;
				}
				m_spawnedTiles.ForEach (spawnedTile => {
						if (m_spawnedTiles.Count (v => (v.m_id == spawnedTile.m_id)) > limit)
								Debug.LogError (spawnedTile.m_id + " is spawned " + m_spawnedTiles.Count (v => (v.m_id == spawnedTile.m_id)) + " times");
				});
		}

		private void LateUpdate ()
		{	
				if (CharacterDot.Instance.Moving) {
						// At most one tile per frame, and not within 0.2 s of a recycle.
						if (m_tilesSpawnedNow < m_tilesSpawnedTarget && m_timeLastDeactivate + 0.2f < Time.time) {
								SpawnRandomTile ();
								m_tilesSpawnedNow++;
						}

						// World y of the viewport's bottom edge at depth 10.
						float maxCameraY = m_cameraGameplay.ViewportToWorldPoint (new Vector3 (0, 0, 10)).y;

						if (m_bottomTile != null) {
								// Recycles the bottom tile only when its top edge, in world space,
								// is below the view, so it is fully off screen.
								if (m_bottomTile.transform.TransformPoint (m_bottomTile.m_bounds.max).y < maxCameraY) {
										m_tilesSpawnedNow--;
										Deactivate (m_bottomTile, false);
										m_timeLastDeactivate = Time.time;
								}
						}

						StatsManager stats = StatsManager.Instance;
						stats.CameraMoved (maxCameraY);

						// Accelerates towards m_speed; with m_speed 0.2 and m_cameraVelocity 1 it
						// gains 0.2 per second and is at full speed after 1 s.
						m_actSpeed += m_speed * Time.deltaTime * m_cameraVelocity;
						m_actSpeed = Mathf.Min (m_speed, m_actSpeed);
						m_cameraGameplayParent.Translate (
				Vector3.up * m_actSpeed * Time.deltaTime
						);	
				} else if (GameManager.Instance.GameState != E_GameState.GameOver) {
						// Slows twice as fast as it speeds up: from 0.2 to 0 in 0.5 s.
						m_actSpeed -= m_speed * Time.deltaTime * 2f * m_cameraVelocity;
						m_actSpeed = Mathf.Max (0f, m_actSpeed);
						m_cameraGameplayParent.Translate (
				Vector3.up * m_actSpeed * Time.deltaTime
						);	
						// When the character is under the input lower border, moving back by the
						// same step cancels this frame's drift.
						if (m_cameraGameplay.WorldToViewportPoint (CharacterDot.Instance.transform.position).y < m_inputManager.m_lowerMoveVPBorder.y) {
								m_cameraGameplayParent.Translate (-Vector3.up * m_actSpeed * Time.deltaTime);
						}
				}
		}

		private void OnHasLost ()
		{
				m_cameraGameplay.GetComponent<Animation> ().Play ();
		}

		private void OnGameOver ()
		{
				m_sceneFader.PlayGameOverSequence (m_activeTileHolder);
		}

		private void OnRestart ()
		{
				m_cameraGameplay.GetComponent<Animation> ().Stop ();
				StartCoroutine (RestartCor ());
		}

		private IEnumerator RestartCor ()
		{
				// A culling mask of 0 hides everything while the stack is rebuilt.
				m_cameraGameplay.cullingMask = 0;
				m_sceneFader.RestartShadersAndAlpha (m_activeTileHolder);
		
				// Each Deactivate unparents the tile and recomputes m_bottomTile, so the loop ends
				// once the active holder is empty.
				while (m_bottomTile != null) {	//deactivate all tiles
						Deactivate (m_bottomTile, false);
				}

				// Gives the DeactivateTile coroutines started above some physics steps to run
				// before tiles are reused.
				for (int i = 0; i < 4; i++) {//wait a few physics frames
						yield return new WaitForFixedUpdate ();
				}

				// The old id list is copied before InitVariables replaces it, so newly listed ids
				// can be told apart.
				var cachedTilesId = m_gameplayTilesId.Select (v => v).ToList ();

				InitVariables ();
				List<Tile> allTilesWithMirrored = new List<Tile> ();
				string mirrorIdName;
				foreach (var t in m_allTiles) {
						allTilesWithMirrored.Add (t.m_tile);
						mirrorIdName = System.Enum.GetName (typeof(E_TileId), t.m_tile.m_id) + "_mirror";
						bool validId = System.Enum.GetNames (typeof(E_TileId)).Contains (mirrorIdName);
						if (validId) {
								allTilesWithMirrored.Add (m_customMirroredTiles.First (v => v.m_id == (E_TileId)System.Enum.Parse (typeof(E_TileId), mirrorIdName)));
						}
				}
				var allUnlockedTiles = allTilesWithMirrored.Where (tile => m_gameplayTilesId.Any (id => {
						string mirrorIdName2 = System.Enum.GetName (typeof(E_TileId), id) + "_mirror";
						var mirrorId = E_TileId.Segment0;
						bool validId = System.Enum.GetNames (typeof(E_TileId)).Contains (mirrorIdName2);
						if (validId) {
								mirrorId = (E_TileId)System.Enum.Parse (typeof(E_TileId), mirrorIdName2);
						}
						// Besides matching, neither the id nor its mirror may be in the old list,
						// so only tiles for newly listed ids get pooled copies.
						return (id == tile.m_id || (validId && mirrorId == tile.m_id)) && !cachedTilesId.Any (v => v == id) && !(validId && cachedTilesId.Any (v => v == mirrorId));
				}));
				var allUnlockedTilesArray = allUnlockedTiles.ToArray ();
				foreach (var tile in allUnlockedTilesArray) {
						for (int i = 0; i < m_prespawnNumber; i++) {
								Deactivate (CreateTile (GetTilePrefab (tile.m_id)), true);
						}
						Debug.Log ("Tile prespawn " + tile.m_id + "  time=" + Time.time);
			
				}
				SpawnInitialPatch ();
		
				yield return new WaitForFixedUpdate ();
				yield return 0;
				m_cameraGameplay.cullingMask = LayerMask.NameToLayer ("Everything");

				var character = CharacterDot.Instance;
				character.Spawn ();
		
				m_sceneFader.PlayRestartSequence (m_activeTileHolder);
				// Sends OnRestart to the bottom tile and all its children.
				m_bottomTile.BroadcastMessage ("OnRestart");
		}

		/// <summary>
		/// m_openingTilesId must not be empty: SpawnRandomTile reads m_topTile, and m_bottomTile is
		/// used at the end. Opening tiles are never mirrored, and the first becomes the bottom.
		/// With one opening tile the counter is 1 at the first random tile, which gets
		/// SegmentStartup; with two or more, no tile gets it.
		/// </summary>
		private void SpawnInitialPatch ()
		{
				m_bottomTile = null;
				foreach (var id in m_openingTilesId) {
						SpawnTile (id, false);
						if (m_bottomTile == null) {
								m_bottomTile = m_topTile;
						}
						m_tilesSpawnedNow++;
				}

				while (m_tilesSpawnedNow < m_tilesSpawnedTarget) {
						SpawnRandomTile ();
						if (m_tilesSpawnedNow == 1) {
								m_topTile.gameObject.AddComponent<SegmentStartup> ();
						}
						m_tilesSpawnedNow++;
				}
				m_bottomTile.gameObject.GetComponentInChildren<Animation> ().Play ();
		}

		/// <summary>
		/// Looks in m_allTiles first and then among the mirrored prefabs; throws if neither has the
		/// id.
		/// </summary>
		private Tile GetTilePrefab (E_TileId id)
		{
				Tile tile;
				TileMap prefab = m_allTiles.FirstOrDefault (v => v.m_tile.m_id == id);
				if (prefab == null) {
						tile = m_customMirroredTiles.First (v => v.m_id == id);
				} else {
						tile = prefab.m_tile;		
				}
				return tile;
		}

		private void InitVariables ()
		{
				m_tilesSpawnedNow = 0;
				m_topTile = m_bottomTile = null;
				// Unlocked tiles except Segment0.
				m_gameplayTilesId = GetTilesIdForGame ();
		}

		private void Activate (Tile tile)
		{
				// StartCoroutine runs SetComponentsState up to its only yield, so the tile is
				// active before it is parented.
				StartCoroutine (SetComponentsState (tile, true));
				// Parenting to the active holder puts the tile in Deactivate's bottom-tile scan.
				tile.transform.parent = m_activeTileHolder;
		}

		private void Deactivate (Tile tile, bool isNew)
		{
				if (isNew) {
						StartCoroutine (SetComponentsState (tile, false));
						tile.transform.parent = m_nonActiveTileHolder;
				} else {
						// Unparents at once so the scan below skips this tile while its teardown
						// is still running.
						tile.transform.parent = null;
						StartCoroutine (DeactivateTile (tile));
				}
		
				Transform newBottomTile = null;
				float minY = float.PositiveInfinity;
				// Walks direct children only, each of which needs a Rigidbody2D on its root.
				foreach (Transform t in m_activeTileHolder) {
						if (minY > t.GetComponent<Rigidbody2D> ().position.y) {
								minY = t.GetComponent<Rigidbody2D> ().position.y;
								newBottomTile = t;
						}
				}
		
				if (newBottomTile != null) {
						m_bottomTile = newBottomTile.GetComponent<Tile> ();
				} else {
						m_bottomTile = null;
				}
		
		}

		/// <summary>
		/// Hides the renderers, moves each child rigidbody to x = 20 one physics step apart, waits
		/// two more steps, and only then returns the tile to the pool asleep and inactive.
		/// </summary>
		private IEnumerator DeactivateTile (Tile tile)
		{
				Renderer[] renderers = tile.transform.GetComponentsInChildren<Renderer> ();
				if (renderers != null) {
						foreach (Renderer r in renderers) {
								r.enabled = false;
						}
				}
		
				yield return new WaitForFixedUpdate ();
				Rigidbody2D[] rigs = tile.GetComponentsInChildren<Rigidbody2D> ();
				foreach (Rigidbody2D r in rigs) {
						r.position = Vector2.right * 20f;
						yield return new WaitForFixedUpdate ();
				}
				yield return new WaitForFixedUpdate ();
				yield return new WaitForFixedUpdate ();
				tile.transform.parent = m_nonActiveTileHolder;
				StartCoroutine (SetComponentsState (tile, false));
		}

		/// <summary>
		/// Every child rigidbody is put to sleep or kept awake before the object is toggled. On
		/// enabling, the renderers DeactivateTile hid are turned back on. All of this happens
		/// before the single yield.
		/// </summary>
		private IEnumerator SetComponentsState (Tile tile, bool _enabled)
		{
		
				Rigidbody2D[] rigs = tile.transform.GetComponentsInChildren<Rigidbody2D> ();
				foreach (Rigidbody2D r in rigs) {
						if (!_enabled) {
								r.sleepMode = RigidbodySleepMode2D.StartAsleep;
								r.Sleep ();
						} else {
								r.sleepMode = RigidbodySleepMode2D.NeverSleep;
								r.WakeUp ();
						}
				}
				tile.gameObject.SetActive (_enabled);
				if (_enabled) {
						Renderer[] renderers = tile.transform.GetComponentsInChildren<Renderer> ();
						if (renderers != null) {
								foreach (Renderer r in renderers) {
										r.enabled = true;
								}
						}
				}
				yield return 0;
		}

		private void SpawnRandomTile ()
		{
				float prob = UnityEngine.Random.value;
				var possible = new List<TileMap> ();
				var remaining = new List<TileMap> ();
				float probMax = 0f;
					
				// Candidates run from the last entry of m_allTiles to the first. Any tile sharing
				// the top tile's base id is skipped, mirrored or not, so a segment never follows
				// itself. The first m_lastestTilesProb.Length matches take those weights in order,
				// and the rest go to a uniform fallback. With weights {0.3, 0.2}, a roll below 0.3
				// picks the first candidate, below 0.5 the second, else a random remaining one, or the first
				// candidate when none remains.
				for (int i = m_allTiles.Length - 1, j = 0; i >= 0; i--) {
						// Ids are compared without "_mirror", so a tile and its mirror count as
						// the same segment.
						E_TileId topTileId = (E_TileId)System.Enum.Parse (typeof(E_TileId), System.Enum.GetName (typeof(E_TileId), m_topTile.m_id).Replace ("_mirror", string.Empty));
						E_TileId checkedTileId = (E_TileId)System.Enum.Parse (typeof(E_TileId), System.Enum.GetName (typeof(E_TileId), m_allTiles [i].m_tile.m_id).Replace ("_mirror", string.Empty));
						if (m_topTile == null || topTileId != checkedTileId) {
								if (m_gameplayTilesId.Any (v => v == m_allTiles [i].m_tile.m_id)) {
										if (j < m_lastestTilesProb.Length) {
												possible.Add (m_allTiles [i]);
												probMax += m_lastestTilesProb [j++];
										} else {
												remaining.Add (m_allTiles [i]);
										}
								}
						}
				}
		
				E_TileId id;
				// With exactly two entries in m_allTiles, the second one's id is always chosen and
				// the weights are ignored.
				if (m_allTiles.Length == 2) {
						id = m_allTiles [1].m_tile.m_id;
				} else if (prob < probMax || remaining.Count == 0) {
						id = possible.First ().m_tile.m_id;
						float probIterator = 0;
						for (int i = 0; i < possible.Count; i++) {
								probIterator += m_lastestTilesProb [i];
								if (prob < probIterator) {
										id = possible.ElementAt (i).m_tile.m_id;
										break;
								}
						}
				} else {
						id = remaining.ElementAt (UnityEngine.Random.Range (0, remaining.Count)).m_tile.m_id;
				}
		
				// The debug sequence steps a shared counter through the enum values, wrapping to
				// 1, until the name without "_mirror" is in m_allTiles; the mirror flag comes from
				// the name.
				if (DEBUG_sequenceObstacles) {
						bool mirrored;
						string nameWoMirror;
						do {
								id = (E_TileId)TilesUnlocker.DEBUG_sequenceCounter;
								mirrored = System.Enum.GetName (typeof(E_TileId), id).Contains ("_mirror");
								nameWoMirror = System.Enum.GetName (typeof(E_TileId), id).Replace ("_mirror", string.Empty);
								TilesUnlocker.DEBUG_sequenceCounter++;
								if (TilesUnlocker.DEBUG_sequenceCounter >= System.Enum.GetNames (typeof(E_TileId)).Length) {
										TilesUnlocker.DEBUG_sequenceCounter = 1;
								}
						} while (!m_allTiles.Any (v => v.m_tile.m_id == (E_TileId)System.Enum.Parse (typeof(E_TileId), nameWoMirror)));
						SpawnTile ((E_TileId)System.Enum.Parse (typeof(E_TileId), nameWoMirror), mirrored);
				} else {
						// A coin flip picks a mirror, but only once more than one tile has been
						// counted.
						SpawnTile (id, UnityEngine.Random.value >= 0.5f && m_tilesSpawnedNow > 1);
				}
		}
	
		/// <summary>
		/// Takes a pooled or new tile, activates it, places it on top of the stack and makes it the
		/// top. It records the tile's world span in the stats and bumps a per-id "Spawned" count in
		/// PlayerPrefs.
		/// </summary>
		private void SpawnTile (E_TileId tileId, bool mirrored = false)
		{
				Tile tile = GetUnusedTile (tileId, mirrored);
				Activate (tile);
				SetPositionOnTop (tile);
				m_topTile = tile;
				StatsManager stats = StatsManager.Instance;
				// Vector3.up.y and Vector3.one.y are both 1, so each bound is offset by the body's
				// y: bounds -5..5 at y 30 give a marker of 25..35.
				stats.PutMarker (tile.m_bounds.min.y + Vector3.up.y * tile.GetComponent<Rigidbody2D> ().position.y, tile.m_bounds.max.y + Vector3.one.y * tile.GetComponent<Rigidbody2D> ().position.y);
				string name = System.Enum.GetName (typeof(E_TileId), tileId);
				PlayerPrefs.SetInt ("Spawned" + name, PlayerPrefs.GetInt ("Spawned" + name, 0) + 1);
		}

		private List<E_TileId> GetTilesIdForGame ()
		{
				return m_allTiles.Where (tileMap => tileMap.IsUnlocked && tileMap.m_tile.m_id != E_TileId.Segment0).Select (tileMap => tileMap.m_tile.m_id).ToList ();
		}

		private Tile GetUnusedTile (E_TileId id, bool mirrored)
		{
				Tile mirroredPrototype = null;
				if (mirrored) {
						// When a "_mirror" prefab exists for the id, its id is used; otherwise the
						// tile falls back to the unmirrored one.
						mirroredPrototype = m_customMirroredTiles.FirstOrDefault (v => {
								string name = System.Enum.GetName (typeof(E_TileId), id) + "_mirror";
								return name.Equals (System.Enum.GetName (typeof(E_TileId), v.m_id));
						});
				}
		
				if (mirroredPrototype != null) {
						id = mirroredPrototype.m_id;
				}
				// Only pooled copies qualify; tiles still in DeactivateTile have no parent and are
				// skipped.
				Tile tile = m_spawnedTiles.FirstOrDefault (v => v.transform.parent == m_nonActiveTileHolder && v.m_id == id);
				if (tile == null) {
						tile = CreateTile (mirroredPrototype != null ? mirroredPrototype : m_allTiles.First (v => v.m_tile.m_id == id).m_tile);
				}
		
		
				return tile;
		}

		private Tile CreateTile (Tile tilePrefab)
		{
				// Spawned at x = 20, the same x that DeactivateTile moves bodies to.
				Tile tile = Instantiate (tilePrefab, Vector2.right * 20f, Quaternion.identity) as Tile;
				m_spawnedTiles.Add (tile);
				return tile;
		}
	
		/// <summary>
		/// The new tile's bottom is made to meet the top tile's top edge. With the top tile at y 10
		/// and bounds max.y 4, its top edge is at 14; a new tile with center.y 0 and min.y -3 is
		/// offset by 3, so it lands at y 17 with its bottom at 14.
		/// </summary>
		private void SetPositionOnTop (Tile tile)
		{
				if (m_topTile != null) {
						Vector2 topTilePositionOffset = m_topTile.m_bounds.max;
						topTilePositionOffset += (Vector2)m_topTile.GetComponent<Rigidbody2D> ().position;
						Vector2 newSpawnTilePositionOffset = tile.m_bounds.center - tile.m_bounds.min;
						tile.GetComponent<Rigidbody2D> ().position = new Vector3 (0, (topTilePositionOffset + newSpawnTilePositionOffset).y, 1);
				} else {
						var cam = m_cameraGameplay;
						// With no top tile, the tile's bottom edge is placed on the view's bottom
						// edge.
						var camMiceY = cam.ViewportToWorldPoint (new Vector3 (0, 0, 10)).y;
						tile.GetComponent<Rigidbody2D> ().position = new Vector3 (0, camMiceY + (tile.m_bounds.center.y - tile.m_bounds.min.y), 1);
				}
		}
}
