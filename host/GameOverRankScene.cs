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

            TextMesh Label(string name, float x, float y, string text = "0") => Text(Obj(name, t, x, y), text);
            var score = Label("RunScore", 0, 4f);
            var shadow = Label("RunScoreShadow", 0.05f, 3.95f);
            var best = Label("BestScore", -1.5f, 2.5f);
            var total = Label("TotalDistance", 1.5f, 2.5f);
            Label("BestRankText", -1.5f, 1.8f, "BEST RANK");
            Label("TotalRankText", 1.5f, 1.8f, "TOTAL RANK");
            var bestRank = Label("BestRank", -1.5f, 1.3f, "-");
            var totalRank = Label("TotalRank", 1.5f, 1.3f, "-");

            var shutter = Sprite(Obj("SegmentShutter", t, 0, -0.5f), "Custom/Shutter");
            var fastForward = Sprite(Obj("FastForwardShutter", t, 0, -0.5f), "Custom/Shutter");
            fastForward.gameObject.SetActive(false);

            var rewards = Obj("RewardButtons", t, 0, -2.5f);
            var ctrl = Add<RewardButtonsCtrl>(rewards);
            GameObject Reward(string name) => Button<TouchPropagator>(name, rewards.transform, 0, 0, 3f, 1f, p => p.m_rewardButtonsCtrl = ctrl).gameObject;
            Sprite(ctrl.m_unlockNowBtn = Reward("UnlockNow"));
            Sprite(ctrl.m_doubleBtn = Reward("DoubleMultiplier"));
            Sprite(ctrl.m_fastForwardBtn = Reward("FastForward"));
            rewards.SetActive(false);

            var timer = Obj("X2Timer", t, 0, -3.5f);
            Text(Obj("min", timer.transform, -0.3f, 0), "00:");
            Text(Obj("sec", timer.transform, 0.3f, 0), "00");
            timer.SetActive(false);

            var login = Button<SocialButtons>("Login", t, -2.5f, -5.5f, 1f, 1f, b => b.m_buttonType = SocialButtons.ButtonType.GameCenter).gameObject;
            var preloader = Button<SocialButtons>("Leaderboards", t, -2.5f, -5.5f, 1f, 1f, b => b.m_buttonType = SocialButtons.ButtonType.Leaderboards).gameObject;
            preloader.SetActive(false);
            Button<SocialButtons>("LeaderboardBest", t, -1.5f, -6.3f, 1f, 0.6f, b => b.m_buttonType = SocialButtons.ButtonType.Leaderboards_best);
            Button<SocialButtons>("LeaderboardTotal", t, 1.5f, -6.3f, 1f, 0.6f, b => b.m_buttonType = SocialButtons.ButtonType.Leaderboards_total);
            Button<SocialButtons>("Facebook", t, 1.5f, -5.5f, 1f, 0.6f, b => b.m_buttonType = SocialButtons.ButtonType.Facebook);
            Button<SocialButtons>("Twitter", t, 2.7f, -5.5f, 1f, 0.6f, b => b.m_buttonType = SocialButtons.ButtonType.Twitter);
            Button<RestartGameOver>("Restart", t, 0, -4.5f, 2f, 1f);

            var text = Add<GameOverTextAnim>(root);
            SetField(text, "m_totalDistanceLabels", new List<TextMesh> { total });
            SetField(text, "m_scoreLabel", score);
            SetField(text, "m_scoreLabelShadow", shadow);
            SetField(text, "m_bestLabels", new List<TextMesh> { best });
            SetField(text, "m_bestRank", bestRank);
            SetField(text, "m_totalRank", totalRank);
            SetField(text, "m_bounceMaxDuration", 1.5f);
            SetField(text, "m_singlePointBounceTime", 0.05f);
            SetField(text, "m_bounceTargetScale", new Vector3(1.2f, 1.2f, 1f));
            Add<GameOverAnimation>(root);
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
