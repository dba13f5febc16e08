/*
 * Runs the visual and audio effects for the Fly, ObstacleDestroy and SlowMotion power-ups in
 * response to GameManager's power-up start and end events. Each start launches an intro coroutine
 * and an ending coroutine. The ending coroutine polls PowerUpManager.TimeToEnd and plays its
 * wind-down in the last second. ObstacleDestroy's intro also starts BGColorManip, and keeps its
 * handle in colorCor so the ending can stop that endless loop. OnPowerUpEnded stops every stored
 * handle and restores time scale, music pitch, pattern scale and sprite visibility, so Start must
 * have captured the initial pattern scale beforehand.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class PowerUpEffect : MonoBehaviour
{
    private const float mult = 1.3f;
    public Background backgroundScript;
    public AnimationCurve obstacleDestrColorCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
    public SpriteRenderer obstacleSpr;
    public SpriteRenderer flySpr;
    public SpriteRenderer maskBgSpr;
    public TeethLogic teethLogic;
    public AnimationCurve slowMoPitchCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
    /// <summary>
    /// Captured once in Start. It is restored whenever a power-up ends and is the base of
    /// ObstacleDestroy's pattern zoom.
    /// </summary>
    private Vector2 initialPatternScale;
    /// <summary>
    /// Handles of the running effect coroutines. Each start overwrites them, so they refer to the
    /// most recently started effect.
    /// </summary>
    private Coroutine effectCor;
    private Coroutine colorCor;
    private Coroutine effectEndCor;
    private readonly Color vignetteColor = new Color(0.8f, 0.401568653f, 0.09411765f);

    private void Start()
    {
        GameManager.OnPowerUpEnded += OnPowerUpEnded;
        GameManager.OnPowerUpStart += OnPowerUpStarted;
        initialPatternScale = backgroundScript.PatternScale;
        obstacleSpr.gameObject.SetActive(false);
        flySpr.gameObject.SetActive(false);
        maskBgSpr.gameObject.SetActive(false);
    }

    private void OnPowerUpStarted(PowerUpManager.PowerUp powerUp)
    {
        if (powerUp == PowerUpManager.PowerUp.Fly) FlyEffect();
        else if (powerUp == PowerUpManager.PowerUp.ObstacleDestroy) ObstacleDestroyEffect();
        else if (powerUp == PowerUpManager.PowerUp.SlowMotion) SlowMotionEffect();
    }

    private void OnPowerUpEnded(PowerUpManager.PowerUp powerUp, bool inGameplay)
    {
        // This runs for whichever power-up ended, so all effect state is reset, not just the state
        // of that power-up.
        StopCor(effectCor);
        StopCor(colorCor);
        StopCor(effectEndCor);
        obstacleSpr.gameObject.SetActive(false);
        flySpr.gameObject.SetActive(false);
        maskBgSpr.gameObject.SetActive(false);
        DOTween.Kill("_VVV222" + GetInstanceID());
        SingletonPerScene<StatsManager>.Instance.TimeScaleMultipler = 1f;
        SingletonPerScene<SoundManager>.Instance.SetBGMusicPitch(1f);
        backgroundScript.SwitchSlowMotion(false);
        backgroundScript.PatternScale = initialPatternScale;
        teethLogic.gameObject.SetActive(false);

        // Clearing the handles lets the null check in ObstacleDestroyCor start BGColorManip again
        // on the next use.
        effectCor = null;
        colorCor = null;
        effectEndCor = null;
    }

    private void StopCor(Coroutine cor)
    {
        // Handles are null before any effect has started and after a reset.
        if(cor != null) StopCoroutine(cor);
    }

    private void SlowMotionEffect()
    {
        effectCor = StartCoroutine(SlowCor());
        effectEndCor = StartCoroutine(SlowEndCor());
    }

    private void ObstacleDestroyEffect()
    {
        effectCor = StartCoroutine(ObstacleDestroyCor());
        effectEndCor = StartCoroutine(ObstacleEndCor());
    }

    private void FlyEffect()
    {
        effectCor = StartCoroutine(FlyCor());
        effectEndCor = StartCoroutine(FlyEndCor());
    }

    private IEnumerator SlowCor()
    {
        var t = 0f;
        backgroundScript.SwitchSlowMotion(true);
        SingletonPerScene<SoundManager>.Instance.ForceChangeMusicState(true);
        yield return null;
        // The ramp lasts about 1.5 seconds because t gains deltaTime/1.5 per frame. For example,
        // 0.75 s in, t = 0.5 gives a multiplier of 0.8, and the pitch follows the curve at t.
        while (t < 1f)
        {
            t += Time.deltaTime / 1.5f;
            SingletonPerScene<StatsManager>.Instance.TimeScaleMultipler = Mathf.Lerp(1f, 0.6f, t);
            SingletonPerScene<SoundManager>.Instance.SetBGMusicPitch(slowMoPitchCurve.Evaluate(t));
            yield return null;
        }
        // If play left Gameplay during the ramp, the forced music state is switched off again.
        if(SingletonPerScene<GameManager>.Instance.GameState != E_GameState.Gameplay)
            SingletonPerScene<SoundManager>.Instance.ForceChangeMusicState(false);
    }

    private IEnumerator SlowEndCor()
    {
        // Waits until at most one second remains. TimeToEnd returns -1 once the power-up is no
        // longer active, which also ends the wait.
        while (SingletonPerScene<PowerUpManager>.Instance.TimeToEnd(PowerUpManager.PowerUp.SlowMotion) > 1f)
        {
            yield return null;
        }
        var t = 0f;
        while (t < 1f)
        {
            // Progress only advances in Gameplay, so leaving that state freezes the wind-down.
            if (SingletonPerScene<GameManager>.Instance.GameState == E_GameState.Gameplay)
            {
                t += Time.deltaTime / 1f;
                
                // t * 2 - 1 is negative for the first half second and Lerp clamps it, so the
                // multiplier holds 0.6 until t = 0.5 and then climbs to 1. For example, t = 0.75
                // gives 0.8.
                SingletonPerScene<StatsManager>.Instance.TimeScaleMultipler = Mathf.Lerp(0.6f, 1f, t * 2 - 1);
                // With the default linear curve the pitch moves from 0.9 at t = 0 to 0.3 at t = 1.
                // The line after the loop then sets it to 1.
                SingletonPerScene<SoundManager>.Instance.SetBGMusicPitch(slowMoPitchCurve.Evaluate(0.6f - t * 0.6f) + 0.3f);
            }
            yield return null;
        }
        SingletonPerScene<SoundManager>.Instance.SetBGMusicPitch(1f);
    }

    private IEnumerator FlyEndCor()
    {
        while (SingletonPerScene<PowerUpManager>.Instance.TimeToEnd(PowerUpManager.PowerUp.Fly) > 1f)
        {
            yield return null;
        }

        Sequence seq = DOTween.Sequence();
        // Stretches flySpr back into a thin tall bar over the final second.
        seq.Append(flySpr.transform.DOScale(new Vector3(0.5f, 12f, 1f), 1f).SetEase(Ease.Linear));
        yield return new WaitForSeconds(1f);

        // The normal background returns once that second has passed.
        backgroundScript.SwitchToNormalBG();
        maskBgSpr.gameObject.SetActive(false);
    }

    /// <summary>
    /// Over about 1.3 seconds flySpr grows from nothing into a tall bar at the character, widens to
    /// 12 by 12, switches the background to white with the mask shown, flattens and shrinks to
    /// zero, then is deactivated one frame later.
    /// </summary>
    private IEnumerator FlyCor()
    {
        flySpr.gameObject.SetActive(true);
        flySpr.transform.localScale = Vector3.zero;
        Vector3 newPos = SingletonPerScene<CharacterDot>.Instance.transform.position;
        flySpr.color = Color.white;
        // Keeps the character's x and y but sets the sprite's depth to -9.
        newPos.z = -9;
        flySpr.transform.position = newPos;
        flySpr.transform.DOScale(new Vector3(0.5f, 12f, 1f), 0.1f).SetEase(Ease.InExpo);
        yield return new WaitForSeconds(0.1f);
        flySpr.transform.DOScale(new Vector3(12f, 12f, 1f), 0.4f).SetEase(Ease.InExpo);
        yield return new WaitForSeconds(0.4f);
        // The mask and white background appear only once the sprite has reached full 12 by 12
        // size.
        maskBgSpr.gameObject.SetActive(true);
        backgroundScript.SwitchToWhiteBG();
        flySpr.transform.DOScale(new Vector3(12f, 0.5f, 1f), 0.4f).SetEase(Ease.InOutBounce);
        yield return new WaitForSeconds(0.4f);
        flySpr.transform.DOScale(new Vector3(0f, 0f, 1f), 0.4f).SetEase(Ease.InElastic);
        yield return new WaitForSeconds(0.4f);
        yield return null;
        flySpr.gameObject.SetActive(false);
    }

    private IEnumerator ObstacleEndCor()
    {
        while (SingletonPerScene<PowerUpManager>.Instance.TimeToEnd(PowerUpManager.PowerUp.ObstacleDestroy) > 1f)
        {
            yield return null;
        }

        // Renderer.material returns this renderer's own material instance, so vignette changes
        // here affect only this background.
        var backgroundMaterial = backgroundScript.gameObject.GetComponent<Renderer>().material;
        var t = 0f;

        // Stops the endless BGColorManip loop so it no longer overwrites the vignette and alpha
        // being faded below.
        StopCor(colorCor);
        colorCor = null;

        // The fades start from whatever values the colour loop left behind.
        var startColor = backgroundMaterial.GetColor("_VignetteColor");
        var alphaSprStart = obstacleSpr.color.a;
        var startPatternScale = backgroundScript.PatternScale;

        var hiddenTeeth = false;
        // Over about one second the vignette fades to black, obstacleSpr alpha fades to 0, and the
        // pattern scale returns to its initial value.
        while (t < 1f)
        {
            t += Time.deltaTime;
            backgroundMaterial.SetColor("_VignetteColor", Color.Lerp(startColor, Color.black, t));
            var c = obstacleSpr.color;
            c.a = Mathf.Lerp(alphaSprStart, 0f, t);
            obstacleSpr.color = c;
            backgroundScript.PatternScale = Vector2.Lerp(startPatternScale, initialPatternScale, t);

            // The flag makes the teeth hide exactly once, when the fade passes 40%.
            if (!hiddenTeeth && t > 0.4f)
            {
                hiddenTeeth = true;
                teethLogic.HideTeethAndDeactivateObj();
            }
            yield return null;
        }
        yield return null;

    }

    private IEnumerator ObstacleDestroyCor()
    {
        var origOrtSize = backgroundScript.m_bgCamera.orthographicSize;
        var t = 0f;
        var t2 = 0f;
        // Shake target offset, a random point within radius 0.55, applied around x = 100.
        var randCircle = UnityEngine.Random.insideUnitCircle * (UnityEngine.Random.value > 0.5f ? 1 : -1) * 0.55f;
        obstacleSpr.gameObject.SetActive(true);
        teethLogic.gameObject.SetActive(true);
        teethLogic.ShowTeeth();
        while (t < 1f)
        {
            t += Time.deltaTime;
            if (t > 0.5f)
            {
                // In the second half the camera size returns from orig - 2 to orig while the
                // pattern shrinks to 0.5555556 of its initial scale. BGColorManip starts once,
                // guarded by the null handle.
                backgroundScript.m_bgCamera.orthographicSize = Mathf.Lerp(origOrtSize - 2f, origOrtSize, (t - 0.5f) * 2f);
                backgroundScript.PatternScale = Vector2.Lerp(initialPatternScale, initialPatternScale * 0.5555556f, (t - 0.5f) * 2f);
                if (colorCor == null)
                    colorCor = StartCoroutine(BGColorManip());
            }
            else
            {
                // t * 6 reaches 1 at t ≈ 0.167, so the camera zooms in by 2 within the first sixth
                // of a second and holds there until t = 0.5.
                backgroundScript.m_bgCamera.orthographicSize = Mathf.Lerp(origOrtSize, origOrtSize - 2f, t * 6f);
            }

            // From t = 0.01 to 0.7 the background shakes. Its position eases toward the target as
            // t2 grows by 5 × deltaTime, and after about 0.2 s, when t2 passes 1, a new target is
            // drawn.
            if (t > 0.01f && t < 0.7f)
            {
                t2 += Time.deltaTime * 5;
                backgroundScript.transform.position =
                    Vector3.Lerp(backgroundScript.transform.position, new Vector3(100f + randCircle.x, randCircle.y, 0f), t2);
                var newRot = backgroundScript.transform.rotation.eulerAngles;

                if (t2 > 1f)
                {
                    t2 = 0;
                    randCircle = UnityEngine.Random.insideUnitCircle * (UnityEngine.Random.value > 0.5f ? 1 : -1) * 0.55f;
                }

                // Integer Random.Range excludes the maximum, so the z angle is -1, -0.5, 0 or 0.5
                // degrees. A Lerp factor of 1 applies it directly.
                newRot.z = UnityEngine.Random.Range(-2, 2) * 0.5f;
                backgroundScript.transform.rotation = Quaternion.Lerp(backgroundScript.transform.rotation, Quaternion.Euler(newRot), 1f);
            }
            else if (t > 0.7f)
            {
                // After t = 0.7 the background snaps to (100, 0, 0) with no rotation.
                backgroundScript.transform.position = Vector3.right * 100f;
                backgroundScript.transform.rotation = Quaternion.identity;
            }

            yield return null;
        }
    }

    private IEnumerator BGColorManip()
    {
        var t = 0f;
        while (t < 1f)
        {
            // The first phase lasts about a third of a second and raises alpha from 0 to 0.325.
            t += Time.deltaTime * 3f;
            var c = obstacleSpr.color;
            c.a = Mathf.Lerp(0f, 0.325f, t);
            obstacleSpr.color = c;
            yield return null;
        }

        var backgroundMaterial = backgroundScript.gameObject.GetComponent<Renderer>().material;
        t = 0f;
        while (t < 1f)
        {
            // The second third of a second halves alpha to 0.1625 and fades the vignette from
            // black to vignetteColor.
            t += Time.deltaTime * 3f;
            var c = obstacleSpr.color;
            c.a = Mathf.Lerp(0.325f, 0.325f * 0.5f, t);
            backgroundMaterial.SetColor("_VignetteColor", Color.Lerp(Color.black, vignetteColor, t));
            obstacleSpr.color = c;
            yield return null;
        }

        // Loops until stopped. t carries over from about 1 and gains a third per second, so Repeat
        // gives a 3-second cycle. With the default 0-1-0 curve, alpha swings 0.1625 → 0.39 →
        // 0.1625 and the vignette goes vignetteColor → blue → back.
        while (true)
        {
            t += Time.deltaTime / 3f;
            var c = obstacleSpr.color;
            c.a = Mathf.Lerp(0.325f * 0.5f, 0.325f * 1.2f, obstacleDestrColorCurve.Evaluate(Mathf.Repeat(t, 1f)));
            obstacleSpr.color = c;
            backgroundMaterial.SetColor("_VignetteColor", Color.Lerp(vignetteColor, Color.blue, obstacleDestrColorCurve.Evaluate(Mathf.Repeat(t, 1f))));
            yield return null;
        }
    }
}
