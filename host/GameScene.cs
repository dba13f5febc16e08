/*
 * Builds the main game scene in one pass. First come the debug object and a camera rig with the
 * main camera, then the background and score cameras, then a Managers object carrying each manager
 * with its settings. After these come the tile prefabs, the dot, the background, the score label,
 * the cross-promotion ads, the pause screen with its menu, and the power-up UI. Where one object
 * needs another, the needed one is built first and handed over. The debug object gets its
 * GAME_DEBUG settings and its references at the very end.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CrimsonNotification;
using UnityEngine;
using static Host.SceneKit;

namespace Host
{
    /// <summary>The game's main scene: cameras, managers, the segments, the dot, the background and the pause screen.</summary>
    static class GameScene
    {
        /// <summary>
        /// The height of every segment: it sets the tile bounds and the height of the line and both
        /// edge boxes, so they span the whole segment.
        /// </summary>
        public const float SegmentHeight = 10f;

        public static void Build()
        {
            // Made first, so that its Awake sets the debug flags before the objects it drives wake.
            var debug = Add<DebugMode>(Obj("DEBUG"));

            // The rig that TilesManager scrolls holds the camera at its origin, as a restart puts it.
            var rig = Obj("CameraRig", z: -10);
            var mainCam = Cam("Main Camera", "MainCamera", rig.transform);
            mainCam.transform.localPosition = Vector3.zero;
            // The main camera gets an Animation component of its own, apart from the rig.
            Add<Animation>(mainCam.gameObject);
            // The background and score cameras are not under the rig, unlike the main camera.
            var bgCam = Cam("BG Camera", "BGCamera", null, 100f);
            var scoreCam = Cam("Score Camera", "ScoreCamera", null, 200f);

            // The analytics object is made into a prefab, and the SingletonInitializer below is
            // handed that prefab instead of a live object.
            var analyticsPrefab = Engine.Prefab(Obj("GAv4"));
            Add<GoogleAnalyticsV4>(analyticsPrefab);

            var managers = Obj("Managers", tag: "Managers");
            Add<SingletonInitializer>(managers, s => s.gaPrefab = analyticsPrefab);
            Add<GoogleTagManagerPlugin>(managers);
            var playFab = Add<PlayFabManager>(managers);
            // Driver.Tap reads m_controllerCamera to turn a collider's position into screen
            // coordinates, so taps follow this camera.
            Add<InputManager>(managers, i =>
            {
                i.m_controllerCamera = mainCam;
                i.m_lowerMoveVPBorder = new Vector2(0.05f, 0.08f);
                i.m_upperMoveVPBorder = new Vector2(0.95f, 0.8f);
            });
            Add<RankingCloudAdapter>(managers, r =>
            {
                // The chained assignment puts one array in both platform fields, so a change made
                // through either field shows in both.
                r.m_ANDROIDLeaderboardCfg = r.m_IOSLeaderboardCfg = new[]
                {
                    new LeaderboardCfg { leaderboardEnum = RCLeaderboard.BEST, leaderboardId = "best", leaderboardName = "best" },
                    new LeaderboardCfg { leaderboardEnum = RCLeaderboard.TOTAL, leaderboardId = "total", leaderboardName = "total" },
                };
                // Empty arrays rather than null for the achievements and hidden reveals.
                r.m_ANDROIDAchievementsCfg = r.m_IOSAchievementsCfg = new AchievementsCfg[0];
                r.m_hiddenAchievements = new AchivementReveal[0];
            });
            var stats = Add<StatsManager>(managers);
            // After StatsManager, whose saved totals its Start reports.
            var game = Add<GameManager>(managers);
            Add<SaveLoadManager>(managers);
            // A looping music source under Managers; SoundManager below plays through it as its
            // main source.
            var music = Add<AudioSource>(Obj("Music", managers.transform), a => { a.clip = new AudioClip { name = "music" }; a.loop = true; });
            Add<SoundManager>(managers, s =>
            {
                s.m_mainSource = music;
                s.m_touch = new AudioClip { name = "touch" };
                s.m_levelUnlocked = new AudioClip { name = "levelUnlocked" };
                s.m_scoreCount = new AudioClip { name = "scoreCount" };
                s.m_gameOver = new AudioClip { name = "gameOver" };
                s.m_personalBest = new AudioClip { name = "personalBest" };
            });
            // All three power-ups last 5, and the array is set by field name.
            SetField(Add<PowerUpManager>(managers), "powerUpsConfig", new[]
            {
                new PowerUpManager.PowerUpConfig { powerUp = PowerUpManager.PowerUp.Fly, duration = 5f },
                new PowerUpManager.PowerUpConfig { powerUp = PowerUpManager.PowerUp.ObstacleDestroy, duration = 5f },
                new PowerUpManager.PowerUpConfig { powerUp = PowerUpManager.PowerUp.SlowMotion, duration = 5f },
            });
            // RateMeLikeMe gets 30 as its minimum score.
            var rateMe = Add<RateMeLikeMe>(managers, r => r.m_minimumScores = 30);
            Add<AdAdapter>(managers);
            Add<NetworkChecker>(managers);
            Add<FacebookTwitterManager>(managers);
            Add<LocalNotificationFTL2>(managers);
            Add<LocalNotificationAdapter>(managers);
            Add<ProductManager>(managers, p =>
            {
                p.m_consumable = new ProductModel.Item[0];
                // The single non-consumable has id 0 and the name "Remove Ads", the same name the
                // store item below uses with the id "removeads".
                p.m_nonConsumable = new[] { new ProductModel.Item { id = 0, name = "Remove Ads", description = "No more ads" } };
                p.m_leveled = new ProductModel.ItemLeveled[0];
            });
            Add<ProductStoreManager>(managers, s =>
            {
                s.m_storeItems = new[] { new StoreItem { name = "Remove Ads", storeId = "removeads", amount = 1 } };
                s.m_storeCoins = new StoreItem[0];
            });
            Add<IAPManager>(managers);
            // PlayFabManager's Key is set after the other managers are added, still before the
            // scene finishes building.
            SetField(playFab, "Key", "GamesInfo");

            // The tiles come after the managers, and GameManager is given both the tiles and the
            // PlayFab manager.
            var tiles = BuildTiles(mainCam);
            game.m_tilesManager = tiles;
            SetField(game, "playFabManager", playFab);

            var dot = BuildDot(mainCam);
            // Found by name, so it must match the "ScoreReference" child that BuildDot creates.
            stats.m_scoreReferenceTarget = dot.transform.Find("ScoreReference");
            stats.m_markersPlaceholder = Obj("Markers").transform;
            // Two marker prefabs, one plain and one for the high score, placed under the "Markers"
            // object.
            stats.m_markerPrefab = Marker("Marker");
            stats.m_markerHighscorePrefab = Marker("MarkerHighscore");

            var background = BuildBackground(bgCam);

            // The score text sits under the score camera at y 5.5 and depth 10.
            var score = Obj("Score", scoreCam.transform, 0, 5.5f, 10);
            Text(score, "0");
            Add<ScoreLabel>(score);
            Add<ScorePositioner>(score);

            // The cross-promotion ads wake before the pause screen's button ad, which asks them for content.
            var fullScreen = BuildFullScreenAd(mainCam);
            // The full-screen ad is built first and handed to CustomAdsManager by field name.
            var customAds = Add<CustomAdsManager>(Obj("CustomAds"));
            SetField(customAds, "fullScreenCustomAdsManager", fullScreen);

            // The pause screen hangs from the main camera at depth 5, so it moves with it.
            var pause = Obj("PauseScreen", mainCam.transform, 0, 0, 5);
            Add<PauseScreen>(pause);
            Text(Obj("PausedLabel", pause.transform, 0, 3.5f), "PAUSED");
            // BuildPauseButtons returns the button ad manager, which goes straight into
            // CustomAdsManager.
            SetField(customAds, "buttonCustomAdsManager", BuildPauseButtons(pause.transform, mainCam));
            BuildMenu(pause.transform, mainCam);
            BuildPowerUps(mainCam, background);

            // The fields named in GAME_DEBUG are set before the references below.
            SetDebugModes(debug);
            debug.m_characterReference = dot;
            debug.m_tilesReference = tiles;
            debug.m_rateMeReference = rateMe;
            debug.playFabManager = playFab;
        }

        static void SetDebugModes(DebugMode debug)
        {
            // Names that match no mode are dropped here; only DebugModes' caller sees them through
            // unknown.
            foreach (var (field, value) in DebugModes(out _)) field.SetValue(debug, value);
        }

        /// <summary>
        /// The debug modes that GAME_DEBUG names (comma separated DebugMode fields, as
        /// "m_godMode,m_langTestMode,m_langToTest=French"), as they would be ticked in the scene;
        /// unknown is the first entry that names no mode or no value of it.
        /// </summary>
        public static List<(FieldInfo field, object value)> DebugModes(out string unknown)
        {
            // Each comma-separated entry is trimmed and split at '='. A bare name is taken as true
            // only for a public bool field, and "name=value" only for an enum field whose type
            // parses the value. With "m_godMode,m_langToTest=French,m_godMode=1,nosuch", the first
            // two go in as (m_godMode, true) and (m_langToTest, French). The third and fourth
            // fail, and unknown becomes "m_godMode=1" because ??= keeps the first failure.
            var modes = new List<(FieldInfo, object)>();
            unknown = null;
            foreach (var mode in (System.Environment.GetEnvironmentVariable("GAME_DEBUG") ?? "").Split(',', System.StringSplitOptions.RemoveEmptyEntries))
            {
                // Only the whole entry is trimmed, so "m_godMode = x" looks for a field "m_godMode
                // " and fails. An entry with two '=' signs also fails.
                var parts = mode.Trim().Split('=');
                var field = typeof(DebugMode).GetField(parts[0]);
                object value = true;
                // Enum.TryParse also accepts a number for an enum value and overwrites value. A
                // bare name keeps the true set above.
                if (field != null && (parts.Length == 1 ? field.FieldType == typeof(bool)
                    : parts.Length == 2 && field.FieldType.IsEnum && System.Enum.TryParse(field.FieldType, parts[1], out value)))
                    modes.Add((field, value));
                else unknown ??= mode.Trim();
            }
            return modes;
        }

        /// <summary>The pause menu: sound, about, language and like buttons, the language's code and its flags.</summary>
        static void BuildMenu(Transform pause, Camera cam)
        {
            // The sound button gets four empty child objects, one for each on/off and clicked
            // state.
            var sound = Button<SoundButton>("Sound", pause, -3f, 5.5f, 0.8f, 0.8f);
            sound.m_soundOn = Obj("SoundOn", sound.transform);
            sound.m_soundOff = Obj("SoundOff", sound.transform);
            sound.m_soundOnClicked = Obj("SoundOnClicked", sound.transform);
            sound.m_soundOffClicked = Obj("SoundOffClicked", sound.transform);
            Button<AboutButton>("AboutOpen", pause, -2f, 5.5f, 0.8f, 0.8f);
            var languageButton = Button<LanguageButton>("Language", pause, -1f, 5.5f, 0.8f, 0.8f);
            // The language code text starts empty and is handed to the LanguageManager placed on
            // the pause object.
            var code = Text(Obj("LanguageCode", languageButton.transform, 0, -0.6f), "");
            Add<LanguageManager>(pause.gameObject, m => m.language = code);
            var flags = Obj("LanguageFlags", languageButton.transform);
            Add<LanguageParentManager>(flags);
            // One flag object per value of LanguageManager.Language, named "Flag" plus the value,
            // with its language field set by name.
            foreach (LanguageManager.Language language in System.Enum.GetValues(typeof(LanguageManager.Language)))
                SetField(Add<Language>(Obj("Flag" + language, flags.transform)), "language", language);
            var like = Button<LikeMeGameplayButton>("LikeMeGameplay", pause, 0f, 5.5f, 0.8f, 0.8f);
            like.m_clicked = Obj("Clicked", like.transform);
            like.m_released = Obj("Released", like.transform);
            like.m_releasedN2 = Obj("ReleasedN2", like.transform);
            // Six localized help lines, placed down the pause screen from y -1.2 to -3.5.
            foreach (var (id, y) in new[] { ("game_press_me", -1.2f), ("game_hold_to_move", -1.6f), ("game_stay_on", -2f), ("game_line", -2.5f), ("game_touch", -3f), ("game_edges", -3.5f) })
                Localized(id, pause, 0, y);
        }

        /// <summary>The power-up buttons that fly in on a pause, the icons of the power-ups in use, and their effects.</summary>
        static void BuildPowerUps(Camera cam, Background background)
        {
            var root = Obj("PowerUps");
            var manager = Add<PowerAnimManager>(root);
            // One graphic pair per power-up, with sprites named after it, as "FlyClicked" and
            // "FlyReleased".
            manager.buttonGraphics = new[] { PowerUpManager.PowerUp.Fly, PowerUpManager.PowerUp.ObstacleDestroy, PowerUpManager.PowerUp.SlowMotion }
                .Select(p => new PowerAnimManager.ButtonGraphic { powerUpType = p, clicked = new Sprite { name = p + "Clicked" }, released = new Sprite { name = p + "Released" } }).ToArray();
            // Each holder hangs from the camera at depth 4 and is named with its index, as
            // "PowerButtonHolder0", with a GUIAdjuster bound to that camera.
            GameObject Holder(string name, int i)
            {
                var holder = Obj(name + i, cam.transform, 0, 0, 4);
                Add<GUIAdjuster>(holder, a => a.m_camera = cam);
                return holder;
            }
            // Three button animators and three used animators, the same count as the power-ups
            // listed above.
            manager.powerAnimators = Enumerable.Range(0, 3).Select(i =>
            {
                var animator = Add<PowerButtonAnimator>(Obj("PowerButton" + i, Holder("PowerButtonHolder", i).transform));
                var button = Button<PowerUpButtons>("PowerUp" + i, animator.transform, 0, 0, 0.8f, 0.8f);
                button.m_clicked = Obj("Clicked", button.transform);
                button.m_released = Obj("Released", button.transform);
                Sprite(button.m_clicked);
                Sprite(button.m_released);
                return animator;
            }).ToArray();
            manager.powerUsedAnimators = Enumerable.Range(0, 3).Select(i =>
            {
                var used = Add<PowerUsedAnimator>(Obj("PowerUsed" + i, Holder("PowerUsedHolder", i).transform));
                // The icon and progress bar are private fields set by name; the bar uses the
                // "Custom/Cutoff" shader.
                SetField(used, "icon", Sprite(Obj("Icon", used.transform)));
                SetField(used, "progressBar", Sprite(Obj("Progress", used.transform), "Custom/Cutoff"));
                return used;
            }).ToArray();

            var effect = Obj("PowerUpEffect", cam.transform, 0, 0, 1);
            var teeth = Obj("Teeth", effect.transform);
            // Four teeth at x -1.5 + i: -1.5, -0.5, 0.5 and 1.5, all at y 6.
            var teethLogic = Add<TeethLogic>(teeth, t => t.teeths = Enumerable.Range(0, 4).Select(i => Obj("Tooth" + i, teeth.transform, -1.5f + i, 6f).transform).ToArray());
            Add<PowerUpEffect>(effect, e =>
            {
                e.backgroundScript = background;
                e.obstacleSpr = Sprite(Obj("ObstacleEffect", effect.transform));
                e.flySpr = Sprite(Obj("FlyEffect", effect.transform));
                e.maskBgSpr = Sprite(Obj("MaskBg", effect.transform));
                e.teethLogic = teethLogic;
                // The pitch curve falls from 1 at time 0 to 0.6 at time 1.
                e.slowMoPitchCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0.6f));
            });
        }

        /// <summary>A button made of a collider and its pressed and released looks.</summary>
        static T LookButton<T>(string name, Transform parent, float x, float y, string tag, Camera cam, float xViewport, float yViewport) where T : OneClickButton
        {
            // The holder takes the name and tag and a GUIAdjuster placed at the given viewport
            // point. The button itself is named name + "Button" and carries the clicked and
            // released looks as child sprites.
            var holder = Obj(name, parent, x, y, 0, tag);
            Add<GUIAdjuster>(holder, a => { a.m_camera = cam; a.m_Xviewport = xViewport; a.m_Yviewport = yViewport; });
            var button = Button<T>(name + "Button", holder.transform, 0, 0);
            var clicked = Obj("Clicked", button.transform);
            Sprite(clicked);
            var released = Obj("Released", button.transform);
            Sprite(released);
            button.m_clicked = clicked;
            button.m_released = released;
            return button;
        }

        /// <summary>The pause screen's buttons: remove ads and the cross-promotion button ad.</summary>
        static ButtonCustomAdsManager BuildPauseButtons(Transform pause, Camera cam)
        {
            // Both buttons are at viewport x 0.88, with the ad button 0.1 below the remove-ads
            // button (0.52 against 0.62).
            LookButton<RemoveAdsButton>("RemoveAds", pause, 0, 0, "RemoveAdsButton", cam, 0.88f, 0.62f);
            var racer = LookButton<RacerAdButton>("RacerAd", pause, 0, 0, "RacerAdButton", cam, 0.88f, 0.52f);
            // The holder is the object LookButton named "RacerAd"; the button ad manager sits on
            // it.
            var holder = racer.transform.parent;
            var buttonAd = Add<ButtonCustomAdsManager>(holder.gameObject);
            // The button and its icon show and take touches once the ad has content.
            var content = Obj("Content", holder);
            // Passing false keeps the button's local position, so it stays at the holder's origin
            // once it is under Content.
            racer.transform.SetParent(content.transform, false);
            var icon = Sprite(Obj("Icon", content.transform), "Custom/ImageTex");
            // Content starts inactive, which hides both the button and its icon.
            content.SetActive(false);
            SetField(buttonAd, "icon", icon);
            SetField(buttonAd, "content", content);
            SetField(racer, "buttonCustomAdsManager", buttonAd);
            return buttonAd;
        }

        /// <summary>The full-screen cross-promotion ad: its image (a button that opens the game) and its close button.</summary>
        static FullScreenCustomAdsManager BuildFullScreenAd(Camera cam)
        {
            // The ad hangs from the main camera at depth 2, and its image is tagged "Clickable".
            var root = Obj("FullScreenAd", cam.transform, 0, 0, 2);
            var image = Obj("FullScreenImage", root.transform, 0, 0, 0, "Clickable");
            var sprite = Sprite(image);
            // The image's GUIAdjuster is added but disabled from the start.
            Add<GUIAdjuster>(image, a => { a.m_camera = cam; a.enabled = false; });
            Add<OpenCustomAdButton>(image);
            // The close button is moved 1 toward the camera from where Button places it.
            Button<CloseFullScreenButton>("CloseFullScreen", root.transform, 3f, 5.8f, 0.8f, 0.8f).transform.localPosition += new Vector3(0, 0, -1);
            var manager = Add<FullScreenCustomAdsManager>(root);
            SetField(manager, "adsImage", sprite);
            return manager;
        }

        static Transform Marker(string name)
        {
            // Each marker is a prefab with an empty text. The text is held at viewport x 0.08 with
            // a left-centre pivot and no vertical adjusting, and a "Line" quad child is adjusted
            // to viewport x 0.5.
            var marker = Engine.Prefab(Obj(name));
            Text(marker, "");
            Add<GUIAdjuster>(marker, a => { a.m_Xviewport = 0.08f; a.m_adjustY = false; a.m_pivot = E_Pivot.LeftCenter; });
            Add<DistanceMarker>(marker);
            var label = Obj("Line", marker.transform);
            Quad(label);
            Add<GUIMeshAdjuster>(label, a => a.m_Xviewport = 0.5f);
            return marker.transform;
        }

        static TilesManager BuildTiles(Camera mainCam)
        {
            var root = Obj("Tiles", tag: "Tiles");
            var manager = Add<TilesManager>(root);
            manager.m_sceneFader = Add<SceneFader>(root);
            manager.m_activeTileHolder = Obj("ActiveTiles", root.transform).transform;
            manager.m_nonActiveTileHolder = Obj("NonActiveTiles", root.transform).transform;
            manager.m_cameraGameplay = mainCam;
            manager.m_speed = 3f;
            // The run opens with Segment0, and m_lastestTilesProb has the single value 0.4.
            manager.m_openingTilesId = new[] { E_TileId.Segment0 };
            manager.m_lastestTilesProb = new[] { 0.4f };
            manager.m_gameplayTilesId = new List<E_TileId>();
            // Segments 0 to 3 are open from the start; Segment4 unlocks at a score of 150 and
            // Segment5 at 400.
            manager.m_allTiles = new[]
            {
                new TileMap { m_tile = Segment0(), m_scoreToUnlock = 0 },
                new TileMap { m_tile = Segment1(), m_scoreToUnlock = 0 },
                new TileMap { m_tile = Segment2(), m_scoreToUnlock = 0 },
                new TileMap { m_tile = Segment3(E_TileId.Segment3, 1f), m_scoreToUnlock = 0 },
                new TileMap { m_tile = Segment4(), m_scoreToUnlock = 150 },
                new TileMap { m_tile = Segment5(), m_scoreToUnlock = 400 },
            };
            // The mirrored Segment3 is built with side -1, which flips the x of both pulse
            // obstacles.
            manager.m_customMirroredTiles = new[] { Segment3(E_TileId.Segment3_mirror, -1f) };
            return manager;
        }

        /// <summary>A segment: the line (PositiveCollider) up its middle, the edges (Obstacles) on both sides.</summary>
        static Tile Segment(E_TileId id)
        {
            // Each segment is a prefab with bounds 7.44 wide and SegmentHeight tall, centred on
            // its origin.
            var g = Engine.Prefab(Obj(id.ToString()));
            var tile = Add<Tile>(g, t => { t.m_id = id; t.m_bounds = new Bounds(Vector3.zero, new Vector3(7.44f, SegmentHeight, 0)); });
            Add<Rigidbody2D>(g);
            // The line is 1.4 wide at depth 0.1. With centred boxes, each 3.8-wide edge at x ±2.6
            // spans 0.7 to 4.5 from the centre, starting exactly at the line's border at 0.7.
            var line = Obj("Line", g.transform, 0, 0, 0.1f, layer: LayerMask.NameToLayer("PositiveCollider"));
            Box(line, 1.4f, SegmentHeight);
            Quad(line, "Custom/SolidFadeClip");
            foreach (var side in new[] { -1f, 1f })
            {
                var edge = Obj(side < 0 ? "EdgeLeft" : "EdgeRight", g.transform, side * 2.6f, 0, 0, layer: LayerMask.NameToLayer("Obstacles"));
                Box(edge, 3.8f, SegmentHeight);
            }
            return tile;
        }

        static GameObject Obstacle(string name, Tile tile, float x, float y, float w, float h, string layer = "Obstacles")
        {
            // Obstacles sit at depth -0.5 in their tile and use the Obstacles layer unless another
            // is named.
            var g = Obj(name, tile.transform, x, y, -0.5f, layer: LayerMask.NameToLayer(layer));
            Box(g, w, h);
            Quad(g, "Custom/SolidFadeClip");
            return g;
        }

        static Tile Segment0()
        {
            var tile = Segment(E_TileId.Segment0);
            // The dot's placeholder, the shelter and the start circle share (0, 1.6), at depths 0,
            // -0.2 and -0.3.
            Obj("DotPlaceholder", tile.transform, 0, 1.6f, 0, "DotPlaceholder");
            Add<Animation>(Obj("Intro", tile.transform));
            var shelter = Obj("Shelter", tile.transform, 0, 1.6f, -0.2f);
            // The shelter's material gets 1 for "_MaxY".
            Quad(shelter, "Custom/PinkShelter").sharedMaterial.SetFloat("_MaxY", 1f);
            Add<InitialPinkShelterAnim>(shelter);
            var circle = Obj("StartCircle", tile.transform, 0, 1.6f, -0.3f);
            Quad(circle);
            Add<TweenShowCircle>(circle, c => c.deactivate = false);
            return tile;
        }

        static Tile Segment1()
        {
            var tile = Segment(E_TileId.Segment1);
            // The mover uses the MovingObstacle layer and moves between x -1.8 and 1.8 at y 1,
            // starting on its first bound.
            var mover = Obstacle("Mover", tile, -1.8f, 1f, 1.2f, 0.4f, "MovingObstacle");
            Add<Rigidbody2D>(mover);
            Add<ObstacleMove>(mover, m => { m.m_speed = 0.5f; m.m_firstBounds = new Vector2(-1.8f, 1f); m.m_secondBounds = new Vector2(1.8f, 1f); });
            return tile;
        }

        static Tile Segment2()
        {
            var tile = Segment(E_TileId.Segment2);
            // The bar is 3.6 long, centred at x 1.2 and y -1, and turns at 90 to the right.
            var bar = Obstacle("Rotator", tile, 1.2f, -1f, 3.6f, 0.3f);
            Add<Rigidbody2D>(bar);
            Add<ObstacleRotator>(bar, r => { r.m_speed = 90f; r.m_direction = E_Direction.Right; });
            return tile;
        }

        static Tile Segment3(E_TileId id, float side)
        {
            var tile = Segment(id);
            // With side 1 the pulse group is at x 0.9 and the simple pulse at (-0.9, 3); side -1
            // swaps them.
            var group = Obj("Pulse", tile.transform, 0.9f * side, 0, -0.5f, layer: LayerMask.NameToLayer("Obstacles"));
            Add<Rigidbody2D>(group);
            var mesh = Obj("Mesh", group.transform);
            Quad(mesh);
            // Made as a tile obstacle, then moved under the group; passing false keeps its local
            // (0, 0), so it sits at the group's centre.
            var collider = Obstacle("Collider", tile, 0, 0, 1f, 1f);
            collider.transform.SetParent(group.transform, false);
            // The group scales between 0.2 and 1.2; the simple pulse scales between 0.2 and 1.
            Add<ObstacleScale>(group, s => { s.m_speed = 0.6f; s.m_sourceScale = 0.2f; s.m_destScale = 1.2f; s.m_groups = new[] { collider.transform }; s.m_meshTr = mesh.transform; });
            var simple = Obstacle("PulseSimple", tile, -0.9f * side, 3f, 1f, 1f);
            Add<ObstacleScaleSimple>(simple, s => { s.m_speed = 0.8f; s.m_sourceScale = 0.2f; s.m_destScale = 1f; s.m_colliderTransform = simple.transform; });
            return tile;
        }

        static Tile Segment4()
        {
            var tile = Segment(E_TileId.Segment4);
            var gate = Obstacle("Gate", tile, 0.7f, 0, 1.6f, 0.3f);
            Add<Rigidbody2D>(gate);
            // The gate swings between 0 and 90 at speed 0.4.
            Add<ObstacleRotatorPingPong>(gate, p => { p.m_speed = 0.4f; p.m_sourceAngle = 0f; p.m_destAngle = 90f; });
            return tile;
        }

        static Tile Segment5()
        {
            var tile = Segment(E_TileId.Segment5);
            var cross = Obj("Cross", tile.transform, 0, 0, -0.5f);
            // The cross turns at 45 to the left and carries both arms with it.
            Add<Segment15TileRotator>(cross, r => { r.m_speed = 45f; r.m_direction = E_Direction.Left; });
            foreach (var angle in new[] { 0f, 90f })
            {
                var arm = Obstacle("Arm" + angle, tile, 0, 0, 3f, 0.3f);
                arm.transform.SetParent(cross.transform, false);
                arm.transform.localRotation = Quaternion.Euler(0, 0, angle);
                // Set after the rotation, so both arms are centred 1.9 from the hub along the
                // cross's x and cross each other there, one flat and one upright.
                arm.transform.localPosition = new Vector3(1.9f, 0, 0);
            }
            return tile;
        }

        static CharacterDot BuildDot(Camera mainCam)
        {
            var g = Obj("CharacterDot", null, 0, 0, 0);
            // The body is 0.15 in radius.
            var body = Add<CircleCollider2D>(g, c => c.radius = 0.15f);
            Add<Rigidbody2D>(g);
            Obj("ScoreReference", g.transform);
            // The touch area is 0.9 in radius, six times the body. Its layer is the one
            // Driver.Start keeps out of every collision.
            var click = Obj("ClickArea", g.transform, layer: LayerMask.NameToLayer("TouchArea"));
            var clickCollider = Add<CircleCollider2D>(click, c => c.radius = 0.9f);
            var moving = Add<ParticleSystem>(Obj("MovingParticles", g.transform));
            var exploding = Add<ParticleSystem>(Obj("ExplodingParticles", g.transform));
            var dotTween = Obj("DotTween", g.transform);
            Quad(dotTween);
            Add<TweenShowDot>(dotTween);
            var circleTween = Obj("CircleTween", g.transform);
            Quad(circleTween);
            Add<TweenShowCircle>(circleTween);
            return Add<CharacterDot>(g, d =>
            {
                d.m_clickAreaCollider = clickCollider;
                d.m_movingParticles = moving;
                d.m_explodingParticles = exploding;
                // The dot tween comes first, then the circle tween.
                d.m_tweenObject = new[] { dotTween.transform, circleTween.transform };
            });
        }

        static Background BuildBackground(Camera bgCam)
        {
            // The background hangs from the background camera at depth 10 and is scaled 8 by 14.
            // The strokes at local x ±0.5 therefore sit at ±4 from its centre, on its left and
            // right edges.
            var g = Obj("Background", bgCam.transform, 0, 0, 10);
            g.transform.localScale = new Vector3(8f, 14f, 1f);
            var material = Blank("Custom/Background");
            // These two colours are also the first entries of m_setOne and m_setTwo below.
            material.SetColor("_ColorUp", new Color(0.24f, 0.59f, 0.83f));
            material.SetColor("_ColorDown", new Color(0.67f, 0.81f, 0.95f));
            Add<MeshRenderer>(g, r => r.sharedMaterial = material);
            var left = Quad(Obj("StrokeLeft", g.transform, -0.5f, 0));
            var right = Quad(Obj("StrokeRight", g.transform, 0.5f, 0));
            return Add<Background>(g, b =>
            {
                b.m_bgCamera = bgCam;
                b.m_gameOverMaterial = Blank("Custom/BackgroundGameOver");
                b.m_whiteBgMaterial = Blank("Custom/BackgroundWhite");
                b.m_strokeEdgeLeft = left;
                b.m_strokeEdgeRight = right;
                b.m_setOne = new[] { new Color(0.24f, 0.59f, 0.83f), new Color(0.9f, 0.25f, 0.45f), new Color(0.55f, 0.73f, 0f) };
                b.m_setTwo = new[] { new Color(0.67f, 0.81f, 0.95f), new Color(0.96f, 0.47f, 0.65f), new Color(0.73f, 0.86f, 0.45f) };
            });
        }
    }
}
