/*
 * Applies debug toggles set in the inspector to the game's managers, but only in debug builds; in
 * any other build the object destroys itself as soon as it wakes. Most flags are copied once in
 * Awake, so changing them later in the inspector has no effect. The rate-me flag and the
 * language-test settings are copied again every frame in Update, so they can be toggled live. The
 * language settings go to static fields of LangDetector rather than to one instance.
 */
using UnityEngine;

public class DebugMode : MonoBehaviour {
    // this is a special class for unified spawning of debug stuff

    // public modifiable modes
    public bool m_godMode = false;
    public bool m_sequenceObstacles = false;
    public bool m_allUnlocked = false;
    public bool m_fastUnlock = false;
    public bool m_alwaysShowFullAds = false;
    public bool m_alwaysResurrect = false;
    public bool m_alwaysShowRateMeScreen = false;
    public bool m_langTestMode = false;
    public SystemLanguage m_langToTest;
    public Tile m_segmentToTest = null;

    // references to be modified by the above modes
    public CharacterDot m_characterReference;
    public TilesManager m_tilesReference;
    public AdAdapter m_adManagerReference;
    public RateMeLikeMe m_rateMeReference;
    public PlayFabManager playFabManager;
    public bool playFabOnAwake;

    void Awake() {
        // Destroying the whole GameObject here keeps release builds from applying any of the debug
        // flags below.
        if(!Debug.isDebugBuild)
        {
            Destroy(gameObject);
            return;
        }

        // set references to true/false depending on the mode
        m_characterReference.m_godMode = m_godMode;
        m_tilesReference.DEBUG_allUnlocked = m_allUnlocked;
        m_tilesReference.DEBUG_fastUnlock = m_fastUnlock;


        // override the amount of score to unlock if segment to test is specified
        if (m_segmentToTest != null) {
            // Segment testing shrinks the tile list to its first two entries and puts the test
            // tile in the second slot; the list must already hold at least two entries or the
            // indexing throws.
            m_tilesReference.m_allTiles = new TileMap[2] {
                m_tilesReference.m_allTiles[0],
                m_tilesReference.m_allTiles[1]
            };
            // The test slot gets an unlock score of -1 in place of its normal value.
            m_tilesReference.m_allTiles[1].m_scoreToUnlock = -1;
            m_tilesReference.m_allTiles[1].m_tile = m_segmentToTest;
        }

        // The inspector value of m_adManagerReference is replaced by a scene lookup, and the ad
        // flags are written only when an AdAdapter exists.
        m_adManagerReference = FindObjectOfType<AdAdapter>();
        if (m_adManagerReference) {
            m_adManagerReference.m_showAlways = m_alwaysShowFullAds;
            m_adManagerReference.m_alwaysResurrect = m_alwaysResurrect;
        }

        m_rateMeReference.m_showAlways = m_alwaysShowRateMeScreen;

        m_tilesReference.DEBUG_sequenceObstacles = m_sequenceObstacles;
        // Needs an object tagged Managers that carries a StatsManager; the lookup result is used
        // without a null check.
        GameObject.FindWithTag("Managers").GetComponent<StatsManager>().DEBUG_sequenceObstacles = m_sequenceObstacles;

        LangDetector.m_testMode = m_langTestMode;
        LangDetector.m_langToTest = m_langToTest;
    }

    void Update() {
        if (!Debug.isDebugBuild) {
            return;
        }

        m_rateMeReference.m_showAlways = m_alwaysShowRateMeScreen;

        LangDetector.m_testMode = m_langTestMode;
        LangDetector.m_langToTest = m_langToTest;
    }
}
