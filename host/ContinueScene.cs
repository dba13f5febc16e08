/*
 * Builds the Continue popup and gives its parts to its manager. The camera and the root both take
 * 3000. Three localized lines are stacked downward, with a progress quad below them. A Continue
 * button carries a two-line localized label, and a close button sits in the top corner.
 */
using UnityEngine;
using static Host.SceneKit;

namespace Host
{
    /// <summary>The Continue popup: a reward ad brings the dot back; its timer or close ends the round.</summary>
    static class ContinueScene
    {
        public static void Build()
        {
            var cam = Cam("ContinueCamera", "Untagged", null, 3000f);
            var root = Obj("ContinueScreen", null, 3000f, 0, 0, "ContinueScreenManager");
            Localized("continue_you_almost", root.transform, 0, 2.8f);
            Localized("continue_do_you_want", root.transform, 0, 2.2f);
            Localized("continue_keep_running", root.transform, 0, 1.7f);
            var progress = Quad(Obj("Progress", root.transform, 0, 0.5f), "Custom/ProgressGradient");
            var resurrect = Button<ContinueResurrectButton>("Continue", root.transform, 0, -1f, 3f, 1f).transform;
            Localized("continue_keep", resurrect, 0, 0.2f);
            Localized("continue_running", resurrect, 0, -0.2f);
            Button<ContinueCloseButton>("Close", root.transform, 2.5f, 3.5f, 1f, 1f);
            // Added last because its lambda fills the camera and progress fields from objects made
            // above.
            Add<ContinueScreenManager>(root, m => { m.m_cam = cam; m.m_progressGradientR = progress; });
        }
    }
}
