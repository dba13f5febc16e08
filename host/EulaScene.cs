/*
 * Builds the EULA popup: a camera and a root that both take 1000, and the manager wired to that
 * camera. Below them come a title text and the Accept and Privacy buttons, stacked at 2, -2 and
 * -4.
 */
using UnityEngine;
using static Host.SceneKit;

namespace Host
{
    /// <summary>The EULA popup: its manager, its camera, the accept and privacy buttons.</summary>
    static class EulaScene
    {
        public static void Build()
        {
            var cam = Cam("EulaCamera", "Untagged", null, 1000f);
            var root = Obj("Eula", null, 1000f, 0, 0);
            Add<EulaScreenManager>(root, m => m.m_cam = cam);
            Text(Obj("EulaText", root.transform, 0, 2f), "END USER LICENSE AGREEMENT");
            Button<EulaAcceptButton>("Accept", root.transform, 0, -2f, 3f, 1f);
            Button<PrivacyButton>("Privacy", root.transform, 0, -4f, 3f, 1f);
        }
    }
}
