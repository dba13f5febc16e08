/*
 * Builds the About, Rate Me and Like Me screens in code. Each screen has a root placed far out
 * along x (4000, 5000 and 6000) and its own camera at z -10 looking at that root. Each screen also
 * has localized text lines stacked downward from y 3, clickable buttons, and a manager script that
 * is given the camera. The Rate Me and Like Me roots carry tags named after their managers.
 */
using System.Collections.Generic;
using UnityEngine;
using static Host.SceneKit;

namespace Host
{
    /// <summary>The About screen and the Rate Me and Like Me popups.</summary>
    static class PopupScenes
    {
        public static void BuildAbout()
        {
            var cam = Cam("AboutCamera", "Untagged", null, 4000f);
            // The root and the camera share x 4000, so this camera frames only the About screen.
            var root = Obj("About", null, 4000f, 0, 0);
            Localized("about_about", root.transform, 0, 3f);
            Localized("about_contact", root.transform, 0, 1f);
            Localized("about_more", root.transform, 0, 0.5f);
            Localized("about_information", root.transform, 0, 0f);
            Localized("about_version", root.transform, 0, -1f);
            Button<AboutCloseButton>("AboutClose", root.transform, 2.5f, 5f, 1f, 1f);
            Add<AboutManager>(root, m => m.m_cam = cam);
        }

        public static void BuildRateMe()
        {
            var cam = Cam("RateMeCamera", "Untagged", null, 5000f);
            var root = Obj("RateMe", null, 5000f, 0, 0, "RateMeScreenManager");
            Localized("rate_rateme", root.transform, 0, 3f);
            // The four description lines go to the manager as m_descToRepos, in top-to-bottom
            // order.
            var desc = new List<Transform>
            {
                Localized("rate_would_you", root.transform, 0, 1.5f).transform,
                Localized("rate_to_review", root.transform, 0, 1f).transform,
                Localized("rate_ftl", root.transform, 0, 0.5f).transform,
                Localized("rate_game", root.transform, 0, 0f).transform,
            };
            Button<RateMeClickedButton>("Rate", root.transform, 0, -2f, 3f, 1f);
            Button<RateCloseButton>("RateClose", root.transform, 2.5f, 5f, 1f, 1f);
            Add<RateMeScreenManager>(root, m => { m.m_cam = cam; m.m_descToRepos = desc; });
        }

        public static void BuildLikeMe()
        {
            var root = Obj("LikeMe", null, 6000f, 0, 0, "LikeMeManager");
            // The camera is parented to the root, so it ends up at world x 6000 with local z -10,
            // rather than taking an x of its own like the other two screens.
            var cam = Cam("LikeMeCamera", "Untagged", root.transform);
            Localized("like_likeme", root.transform, 0, 3f);
            Localized("like_follow", root.transform, 0, 1.5f);
            Localized("like_facebook", root.transform, 0, 1f);
            Localized("like_for_lastest", root.transform, 0, 0.5f);
            Localized("like_trick", root.transform, 0, 0f);
            var like = Button<LikeMeGameplayButton>("Like", root.transform, 0, -2f, 3f, 1f);
            // Clicked, Released and ReleasedN2 are empty children of the Like button, handed to
            // its script.
            like.m_clicked = Obj("Clicked", like.transform);
            like.m_released = Obj("Released", like.transform);
            like.m_releasedN2 = Obj("ReleasedN2", like.transform);
            Button<LikeMeCloseButton>("LikeClose", root.transform, 2.5f, 5f, 1f, 1f);
            Add<LikeMeManager>(root, m => m.m_cam = cam);
        }
    }
}
