/*
 * Coroutine helpers that animate a material float, grow a transform along a curve, and count a
 * TextMesh number between two values with a scale bounce on each change. Each public method starts
 * its private coroutine on this component and yields on it, so a caller can wait for the end,
 * while the work runs on this component rather than on the caller's. Progress is a 0..1 value
 * advanced by frame time divided by the duration.
 */
using System;
using System.Collections;
using UnityEngine;

public class Effects : MonoBehaviour {

    public IEnumerator ShutterManipulate(Material mat, string propertyName, float from, float to, float duration) {
        yield return StartCoroutine(ShutterManipulateCor(mat, propertyName, from, to, duration));
    }

    public IEnumerator BounceText(TextMesh label, int from, int to, string suffix, float bounceMaxDuration, float singlePointBounceTime, Vector3 bounceTargetScale) {
        yield return StartCoroutine(BounceTextCor(label, from, to, suffix, bounceMaxDuration, singlePointBounceTime, bounceTargetScale));
    }

    public IEnumerator ScaleTr(Transform tr, AnimationCurve curve, float duration) {
        yield return StartCoroutine(ScaleTrCor(tr, curve, duration));
    }

    /// <summary>
    /// The loop runs one step past t = 1; Mathf.Lerp clamps t, so the last value written is exactly
    /// to.
    /// </summary>
    IEnumerator ShutterManipulateCor(Material mat, string propertyName, float from, float to, float duration) {
        float t = 0;
        while (t <= 1f) {
            t += Time.deltaTime / duration;
            mat.SetFloat(propertyName, Mathf.Lerp(from, to, t));
            yield return 0;
        }
    }

    IEnumerator ScaleTrCor(Transform tr, AnimationCurve curve, float duration) {
        float t = 0;
        Vector3 startScale = tr.transform.localScale;
        while (t <= 1f) {
            t += Time.deltaTime / duration;
            // Scale is startScale times (1 + curve value), so a curve value of 0 leaves the size
            // unchanged and 1 doubles it.
            tr.transform.localScale = startScale + startScale * curve.Evaluate(t);
            yield return 0;
        }
    }

    IEnumerator BounceTextCor(TextMesh label, int from, int val, string suffix, float bounceMaxDuration, float singlePointBounceTime, Vector3 bounceTargetScale) {

        // The text starts at 0 whatever from is, and because prevVal starts at 0 a counted value
        // of 0 is never written again.
        label.text = 0.ToString() + suffix;
        float t = 0f, bounceT = Mathf.Infinity;
        int prevVal = 0;
        int lastUpdVal = 0;
        var startScale = label.transform.localScale;
        // Duration grows with the distance but is capped: counting from 0 to 50 at 0.05 s per
        // point gives 2.5 s, cut to bounceMaxDuration if that is shorter. Equal values give 0, t
        // becomes infinite, and the loop runs once and shows val.
        var duration = Math.Min(bounceMaxDuration, Mathf.Abs(val - from) * singlePointBounceTime);
        
        while (t <= 1f && label.gameObject.activeInHierarchy) {
            t += Time.deltaTime / duration;
            // Convert.ToInt32 rounds a float to the nearest integer, with ties going to the even
            // one.
            int lastVal = Convert.ToInt32(Mathf.Lerp(from, val, t));

            // bounce reset on every whole change number
            if (lastUpdVal != lastVal && bounceT >= 1f) {
                bounceT = 0f;
                lastUpdVal = lastVal;
            }

            // label update
            if (prevVal != lastVal) {
                prevVal = lastVal;
                label.text = lastVal.ToString("#,##0") + suffix;
            }

            bounceT += Time.deltaTime / singlePointBounceTime;

            DoScale(label, startScale, bounceTargetScale, bounceT);

            yield return 0;
        }

        // Lets the last bounce finish after the count has reached its end; both loops stop early
        // if the label is deactivated.
        while (bounceT <= 1f && label.gameObject.activeInHierarchy)
        {
            bounceT += Time.deltaTime / singlePointBounceTime;
            DoScale(label, startScale, bounceTargetScale, bounceT);
            yield return 0;
        }

        // The scale is reset only on an active label, restoring the size it had before the count
        // began.
        if (label.gameObject.activeInHierarchy) {
            label.transform.localScale = startScale;
        }
    }

    /// <summary>
    /// Maps bounceT 0..0.5 from the start scale to the target scale and 0.5..1 back again; above 1
    /// the scale is left untouched.
    /// </summary>
    void DoScale(TextMesh label, Vector3 bounceStartScale, Vector3 bounceTargetScale, float bounceT)
    {
        if (bounceT <= 0.5f)
        {
            label.transform.localScale = Vector3.Lerp(bounceStartScale, bounceTargetScale, bounceT * 2f);
        }
        else if (bounceT <= 1f)
        {
            label.transform.localScale = Vector3.Lerp(bounceTargetScale, bounceStartScale, (bounceT - 0.5f) * 2f);
        }
    }
}
