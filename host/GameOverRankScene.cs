/*
 * Builds the game-over screen under one root, and its camera and root both take 2000. The score
 * labels, column titles, rank labels, shutters, reward buttons, timer, and social and restart
 * buttons are made first. The last steps hand them to GameOverTextAnim by field name and to
 * GameOverRankManager, which also gets the camera. The fast-forward shutter, the reward group, the
 * timer and the Leaderboards button start inactive, so whatever shows them must turn them on.
 */
using System.Collections.Generic;
using UnityEngine;
using static Host.SceneKit;

namespace Host
{
    /// <summary>The game-over screen: results, progress shutter, rewards, sign-in and restart.</summary>
    static class GameOverRankScene
    {
        public static void Build()
        {
            var cam = Cam("GameOverCamera", "GameOverCamera", null, 2000f);
            var root = Obj("GameOverRank", null, 2000f, 0, 0);
            var t = root.transform;

            // Every label is a text at (x, y) under the root and starts as "0" unless other text
            // is given.
            TextMesh Label(string name, float x, float y, string text = "0") => Text(Obj(name, t, x, y), text);
            Add<TweenShowCircleGameOver>(Quad(Obj("Circle", t, 0, 4f, 0.5f)).gameObject);
            var score = Label("RunScore", 0, 4f);
            // The shadow sits 0.05 to the right of the score and 0.05 below it: (0.05, 3.95)
            // against (0, 4).
            var shadow = Label("RunScoreShadow", 0.05f, 3.95f);

            // The columns' titles fly in from the left to their places, then float there.
            Transform Title(string name, float x, float y)
            {
                // The holder named name + "Place" marks the resting spot, and the title is put 8
                // to its left. m_parentLocalSpace is set because that offset is measured from the
                // holder.
                var title = Obj(name, Obj(name + "Place", t, x, y).transform, -8f, 0);
                Add<TweenShowTxt>(title, s => s.m_parentLocalSpace = true);
                return title.transform;
            }
            var bestTitle = Title("BestTitle", -1.5f, 3f);
            Localized("over_personal", bestTitle, 0, 0.3f);
            Localized("over_best", bestTitle, 0, 0);
            Localized("over_distance", Title("DistanceTitle", 1.5f, 3f), 0, 0.15f);
            var best = Label("BestScore", -1.5f, 2.5f);
            var total = Label("TotalDistance", 1.5f, 2.5f);
            // Both ranks read "-" until something writes them.
            var bestRank = Label("BestRank", -1.5f, 1.8f, "-");
            var totalRank = Label("TotalRank", 1.5f, 1.8f, "-");

            Localized("over_next", t, 0, 0.9f);
            Localized("over_level", t, 0, 0.6f);
            var shutter = Sprite(Obj("SegmentShutter", t, 0, -0.5f), "Custom/Shutter");
            // Same spot as the segment shutter, but hidden at build.
            var fastForward = Sprite(Obj("FastForwardShutter", t, 0, -0.5f), "Custom/Shutter");
            fastForward.gameObject.SetActive(false);

            var rewards = Obj("RewardButtons", t, 0, -2.5f);
            var ctrl = Add<RewardButtonsCtrl>(rewards);
            // Every reward button is placed at the group's origin, so all three overlap, and each
            // is handed the same controller.
            GameObject Reward(string name) => Button<TouchPropagator>(name, rewards.transform, 0, 0, 3f, 1f, p => p.m_rewardButtonsCtrl = ctrl).gameObject;
            // Stores the button in its controller field and gives it a sprite in one step.
            Sprite(ctrl.m_unlockNowBtn = Reward("UnlockNow"));
            Sprite(ctrl.m_doubleBtn = Reward("DoubleMultiplier"));
            Sprite(ctrl.m_fastForwardBtn = Reward("FastForward"));
            rewards.SetActive(false);

            var timer = Obj("X2Timer", t, 0, -3.5f);
            Text(Obj("min", timer.transform, -0.3f, 0), "00:");
            Text(Obj("sec", timer.transform, 0.3f, 0), "00");
            timer.SetActive(false);

            // Login and Leaderboards share (-2.5, -5.5). Only Login is active at build, and the
            // manager receives both.
            var login = Button<SocialButtons>("Login", t, -2.5f, -5.5f, 1f, 1f, b => b.m_buttonType = SocialButtons.ButtonType.GameCenter).gameObject;
            var preloader = Button<SocialButtons>("Leaderboards", t, -2.5f, -5.5f, 1f, 1f, b => b.m_buttonType = SocialButtons.ButtonType.Leaderboards).gameObject;
            preloader.SetActive(false);
            Button<SocialButtons>("LeaderboardBest", t, -1.5f, -6.3f, 1f, 0.6f, b => b.m_buttonType = SocialButtons.ButtonType.Leaderboards_best);
            Button<SocialButtons>("LeaderboardTotal", t, 1.5f, -6.3f, 1f, 0.6f, b => b.m_buttonType = SocialButtons.ButtonType.Leaderboards_total);
            // The share buttons shake now and then to be seen.
            foreach (var (name, x, type) in new[] { ("Facebook", 1.5f, SocialButtons.ButtonType.Facebook), ("Twitter", 2.7f, SocialButtons.ButtonType.Twitter) })
                Add<TweenSocialButtonShake>(Button<SocialButtons>(name, t, x, -5.5f, 1f, 0.6f, b => b.m_buttonType = type).gameObject, s => { s.start_delay = 2f; s.motion_speed = 0.1f; s.m_angle = 15f; });
            Localized("over_play", Button<RestartGameOver>("Restart", t, 0, -4.5f, 2f, 1f).transform, 0, 0);

            var text = Add<GameOverTextAnim>(root);
            // The fields are named by string, so the compiler never checks these names against
            // GameOverTextAnim. The total and best labels go in as one-item lists.
            SetField(text, "m_totalDistanceLabels", new List<TextMesh> { total });
            SetField(text, "m_scoreLabel", score);
            SetField(text, "m_scoreLabelShadow", shadow);
            SetField(text, "m_bestLabels", new List<TextMesh> { best });
            SetField(text, "m_bestRank", bestRank);
            SetField(text, "m_totalRank", totalRank);
            // Bounce settings: 1.5 for the maximum duration, 0.05 for m_singlePointBounceTime, and
            // a 1.2 target scale in x and y with z kept at 1.
            SetField(text, "m_bounceMaxDuration", 1.5f);
            SetField(text, "m_singlePointBounceTime", 0.05f);
            SetField(text, "m_bounceTargetScale", new Vector3(1.2f, 1.2f, 1f));
            Add<GameOverAnimation>(root);
            // Comes last so its lambda can take every object built above.
            Add<GameOverRankManager>(root, m =>
            {
                m.m_cam = cam;
                m.m_segmentShutter = shutter;
                m.m_fastForwardShutter = fastForward;
                m.m_loginButton = login;
                m.m_preloaderButton = preloader;
                m.m_rewardButtonsCtrl = ctrl;
                m.m_x2Timer = timer;
            });
        }
    }
}
