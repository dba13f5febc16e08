/*
 * Drives a full-screen scrolling background that follows device tilt, scales with the tile speed
 * and fades between palette colors. Start sizes the mesh to the background camera and makes
 * working copies of the materials. LateUpdate scrolls the texture offsets, sets the blur and
 * advances the color fade, with ColorData picking each next pair of target colors. GameManager
 * events subscribed in Awake, plus the public switch methods, start LerpMaterial coroutines that
 * cross-fade the renderer between the gameplay, game-over, saved and white materials.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Background : MonoBehaviour
{
  public Camera m_bgCamera;

  public Material m_gameOverMaterial;

  public Material m_whiteBgMaterial;

  public MeshRenderer m_strokeEdgeLeft;

  public MeshRenderer m_strokeEdgeRight;

  public float speed = 1f;

  public float strokeSpeed = 1f;

  public float m_coloringLenght = 2f;

  private Material m_gamePlayMaterial;

  private Material m_workingMaterial;

  private float tiling_x;

  private float tiling_y;

  /// <summary>
  /// Smoothed accelerometer readings; the Lagged pair trails them, and the gap between the two
  /// drives the blur strength.
  /// </summary>
  private float m_accelValX;

  private float m_accelValY;

  private float m_accelValXLagged;

  private float m_accelValYLagged;

  private Material m_beforeDieMaterial;

  private TilesManager m_tilesManager;

  /// <summary>
  /// Scroll time, advanced only as fast as the tiles currently move.
  /// </summary>
  private float m_t;

  private ColorData m_colorData;

  public AnimationCurve m_animCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));

  public Color[] m_setOne;

  public Color[] m_setTwo;

  private Renderer renderer;

  void Awake()
  {
    renderer = GetComponent<Renderer>();
    // With a power-up active the plain gameplay material is saved for resurrection, otherwise a
    // copy of whatever is showing; the 0.01 s duration makes the switch to game-over almost
    // instant, while the glow pulses.
    GameManager.OnHasLost += delegate
    {
      if (SingletonPerScene<PowerUpManager>.Instance.IsAnyPowerUpActived())
      {
        m_beforeDieMaterial = m_gamePlayMaterial;
      }
      else
      {
        m_beforeDieMaterial = new Material(GetComponent<Renderer>().material);
      }

      StartCoroutine(LerpMaterial(m_gameOverMaterial, m_gameOverMaterial, 0.01f, 0f));
      StartCoroutine(GlowManipulation());
    };
    GameManager.OnGameOver += HandleGameOver;
    GameManager.OnResurrect += delegate { StartCoroutine(LerpMaterial(m_gameOverMaterial, m_beforeDieMaterial, 1f, 0.5f)); };
    // Restarts the color cycle from the gameplay material's colors, then fades to the working
    // material carrying those colors and the gameplay texture.
    GameManager.OnGameRestart += delegate
    {
      m_colorData.m_colorActUp = m_gamePlayMaterial.GetColor("_ColorUp");
      m_colorData.m_colorActDown = m_gamePlayMaterial.GetColor("_ColorDown");
      m_colorData.m_colorT = 0f;
      m_colorData.RandomizeColors();

      m_workingMaterial.SetColor("_ColorUp", m_colorData.m_colorActUp);
      m_workingMaterial.SetColor("_ColorDown", m_colorData.m_colorActDown);
      m_workingMaterial.mainTexture = m_gamePlayMaterial.mainTexture;
      StartCoroutine(LerpMaterial(m_gamePlayMaterial, m_workingMaterial, 0.01f, 0f));
    };
  }

  void Start()
  {
    m_accelValX = m_accelValXLagged = Input.acceleration.x;
    m_accelValY = m_accelValYLagged = Input.acceleration.y;
    m_tilesManager = GameObject.FindGameObjectWithTag("Tiles").GetComponent<TilesManager>();

    tiling_x = renderer.material.mainTextureScale.x;
    tiling_y = renderer.material.mainTextureScale.y;

    transform.position = m_bgCamera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 10f));

    // renderer.material returns the renderer's own instance, which becomes the gameplay reference;
    // the renderer then draws a separate working copy, so fades and color changes leave the
    // gameplay material as it was.
    m_gamePlayMaterial = renderer.material;
    m_workingMaterial = new Material(renderer.material);
    m_workingMaterial.name = "workingMat";
    // Copied so the tiling written below changes only this instance, not the assigned asset.
    m_gameOverMaterial = new Material(m_gameOverMaterial);
    renderer.material = m_workingMaterial;

    Vector3 vector3 = m_bgCamera.ViewportToWorldPoint(new Vector3(0.5f, 0f, 10f));
    Vector3 localScale = transform.localScale;
    // Grows the y scale by the gap from the mesh's lower bound to the viewport's bottom centre,
    // measured in world units per unit of scale; e.g. min.y -4 at scale 1 with target -5 gives -1
    // / -4 = 0.25, so scale becomes 1.25.
    transform.localScale += ((vector3.y - renderer.bounds.min.y) / (renderer.bounds.min.y / transform.localScale.y)) * Vector3.up;

    // Ratio of new to old height, used to multiply the y tiling so the pattern keeps its
    // proportions on the stretched mesh.
    float heightScale = transform.localScale.y / localScale.y;
    float widthScale = transform.localScale.x / localScale.x;

    renderer.material.mainTextureScale = new Vector2(tiling_x * (6.6f / GameManager.CameraAspectRatio()), tiling_y * heightScale);
    m_workingMaterial.mainTextureScale = m_gamePlayMaterial.mainTextureScale = m_gameOverMaterial.mainTextureScale = new Vector2(tiling_x * (6.6f / GameManager.CameraAspectRatio()), tiling_y * heightScale);

    m_colorData = new ColorData(
      m_gamePlayMaterial.GetColor("_ColorUp"),
      m_gamePlayMaterial.GetColor("_ColorDown"),
      m_setOne,
      m_setTwo
    );
  }

  /// <summary>
  /// Reads or writes the tiling of whichever material the renderer shows at the moment.
  /// </summary>
  public Vector2 PatternScale
  {
    get
    {
      return renderer.material.mainTextureScale;
    }

    set
    {
      renderer.material.mainTextureScale = value;
    }
  }

  void LateUpdate()
  {
    float accelMultiplX = 1f;
    float accelMultiplY = 4.5f;

    accelMultiplX *= (300f / 512f);
    accelMultiplY *= (93f / 256f);

    // store past values
    m_accelValXLagged = Mathf.Lerp(m_accelValXLagged, m_accelValX, Time.deltaTime * 5f);
    m_accelValYLagged = Mathf.Lerp(m_accelValYLagged, m_accelValY, Time.deltaTime * 5f);
    // recalculate current accelerometer values
    m_accelValX = Mathf.Lerp(m_accelValX, Mathf.Clamp(Input.acceleration.x * accelMultiplX * 2f, -0.5f, 0.5f), 0.2f);
    m_accelValY = Mathf.Lerp(m_accelValY, Input.acceleration.y * accelMultiplY * 4.5f, 0.2f);

    // Fraction of full tile speed, clamped to 0..1; at half speed, m_t advances 0.5 per second.
    float tileManagerSpeedScale = Mathf.InverseLerp(0, m_tilesManager.m_speed, m_tilesManager.m_actSpeed);

    // Repeat keeps the vertical offset in 0..1 while tilt shifts it; x offset follows tilt only.
    renderer.material.SetTextureOffset("_MainTex", new Vector2(-m_accelValX * 0.5f, Mathf.Repeat(m_t * speed - m_accelValY, 1f)));
    m_strokeEdgeLeft.material.SetTextureOffset("_MainTex", new Vector2(0f, Mathf.Repeat(m_t * strokeSpeed, 1f)));
    m_strokeEdgeRight.material.SetTextureOffset("_MainTex", new Vector2(0f, Mathf.Repeat(m_t * strokeSpeed, 1f)));

    m_t += Time.deltaTime * tileManagerSpeedScale;

    float blurStrengthX = m_accelValXLagged - m_accelValX;
    // Moving tiles add a steady vertical blur on top of tilt changes, so blur stays non-zero at
    // full speed even with a still device.
    float blurStrengthY = m_accelValYLagged - (m_accelValY - (m_tilesManager.m_actSpeed / m_tilesManager.m_speed) * 0.3f);

    // add blur effect to bg tex move
    if (renderer.material.GetInt("_BlurPattern") > 0.9f)
    {
      renderer.material.SetFloat("_BlurStrengthX", blurStrengthX * .7f);
      renderer.material.SetFloat("_BlurStrengthY", blurStrengthY * .7f);
    }

    if (SingletonPerScene<GameManager>.Instance.GameState == E_GameState.Gameplay || SingletonPerScene<GameManager>.Instance.GameState == E_GameState.Pause)
    {
      // With m_coloringLenght 2, a fade takes 2 s; the curve shapes the progress before the lerp.
      m_colorData.m_colorT += Time.deltaTime / m_coloringLenght;
      renderer.material.SetColor("_ColorUp", m_colorData.GetUpColor(m_animCurve.Evaluate(m_colorData.m_colorT)));
      renderer.material.SetColor("_ColorDown", m_colorData.GetDownColor(m_animCurve.Evaluate(m_colorData.m_colorT)));

      // At the end of a fade the reached colors become the new start and fresh targets are picked.
      if (m_colorData.m_colorT >= 1f)
      {
        m_colorData.m_colorT = 0f;
        m_colorData.m_colorActUp = renderer.material.GetColor("_ColorUp");
        m_colorData.m_colorActDown = renderer.material.GetColor("_ColorDown");
        m_colorData.RandomizeColors();
      }
    }


  }

  /// <summary>
  /// Ramps _Glow to 3.5 in about 0.2 s, then back to its start in about 0.5 s, using unscaled time
  /// so it runs even when time scale is slowed or stopped.
  /// </summary>
  IEnumerator GlowManipulation()
  {
    float t = 0f;
    float glowStart = renderer.material.GetFloat("_Glow");
    while (t <= 1f)
    {
      t += Time.unscaledDeltaTime * 5f;
      renderer.material.SetFloat("_Glow", Mathf.Lerp(glowStart, 3.5f, t));
      yield return 0;
    }

    t = 0f;
    while (t <= 1f)
    {
      t += Time.unscaledDeltaTime * 2f;
      renderer.material.SetFloat("_Glow", Mathf.Lerp(3.5f, glowStart, t));
      yield return 0;
    }
  }

  public void SwitchSlowMotion(bool active)
  {
    renderer.material.SetInt("_BlurPattern", active ? 3 : 0);
  }
  /// <summary>
  /// The texture is swapped at once on the working material, so the 1 s fade blends only the other
  /// properties; offset and scale are copied so the pattern does not jump.
  /// </summary>
  public void SwitchToWhiteBG()
  {
    Material mat = new Material(m_whiteBgMaterial);
    mat.SetTextureOffset("_MainTex", m_workingMaterial.mainTextureOffset);
    mat.SetTextureScale("_MainTex", m_workingMaterial.mainTextureScale);
    m_workingMaterial.mainTexture = mat.mainTexture;
    StartCoroutine(LerpMaterial(m_workingMaterial, mat, 1f, 0f));
  }

  public void SwitchToNormalBG()
  {
    Material mat = new Material(m_gamePlayMaterial);
    mat.SetTextureOffset("_MainTex", m_workingMaterial.mainTextureOffset);
    mat.SetTextureScale("_MainTex", m_workingMaterial.mainTextureScale);
    m_workingMaterial.mainTexture = mat.mainTexture;
    StartCoroutine(LerpMaterial(m_workingMaterial, mat, 1f, 0f));
  }

  /// <summary>
  /// After the delay the renderer shows a copy of source and blends it toward dest by unscaled
  /// time, so fades run during pause; once t passes 1 the renderer is given dest itself, so later
  /// per-frame writes land on that material.
  /// </summary>
  IEnumerator LerpMaterial(Material source, Material dest, float duration, float delay)
  {
    yield return new WaitForSeconds(delay);

    renderer.material = new Material(source);

    float t = 0f;
    while (t <= 1f)
    {
      t += Time.unscaledDeltaTime / duration;
      renderer.material.Lerp(source, dest, t);
      yield return 0;
    }
    renderer.material = dest;
  }

  private void InitWithDefaultColors()
  {
    // Each palette holds twelve packed RGB colors, converted by ColorFromInt.
    m_setOne = new Color[]
    {
      ColorData.ColorFromInt(0x3D96D4),
      ColorData.ColorFromInt(0x0093B1),
      ColorData.ColorFromInt(0x783F6B),
      ColorData.ColorFromInt(0xAA418D),
      ColorData.ColorFromInt(0xE54072),
      ColorData.ColorFromInt(0xE94540),
      ColorData.ColorFromInt(0xD16D23),
      ColorData.ColorFromInt(0xFE7C00),
      ColorData.ColorFromInt(0xFEC100),
      ColorData.ColorFromInt(0xFFE400),
      ColorData.ColorFromInt(0x8DBA00),
      ColorData.ColorFromInt(0x3CA6A0)
    };
    m_setTwo = new Color[]
    {
      ColorData.ColorFromInt(0xABCEF1),
      ColorData.ColorFromInt(0xADD2E4),
      ColorData.ColorFromInt(0xA45490),
      ColorData.ColorFromInt(0xD673B7),
      ColorData.ColorFromInt(0xF578A6),
      ColorData.ColorFromInt(0xF86E70),
      ColorData.ColorFromInt(0xE69B5F),
      ColorData.ColorFromInt(0xFFAA42),
      ColorData.ColorFromInt(0xFFDA5A),
      ColorData.ColorFromInt(0xFFED70),
      ColorData.ColorFromInt(0xBADC74),
      ColorData.ColorFromInt(0x93C4C1)
    };
  }

  void HandleGameOver()
  {
    // No delay while resurrecting, otherwise the fade back starts after 1.2 s.
    StartCoroutine(LerpMaterial(m_gameOverMaterial, m_gamePlayMaterial, 1f, SingletonPerScene<GameManager>.Instance.GameState == E_GameState.Resurrect ? 0f : 1.2f));
  }

  /// <summary>
  /// Holds the current start and target colors for the two shader color slots, and alternates new
  /// targets between the two palettes.
  /// </summary>
  class ColorData
  {
    public float m_colorT;

    public Color m_colorActUp;
    public Color m_colorActDown;

    public Color m_colorTargetUp;
    public Color m_colorTargetDown;

    public Color[] m_setOne;
    public Color[] m_setTwo;

    public ColorData(Color colorActUp, Color colorActDown, Color[] setOne, Color[] setTwo)
    {
      m_setOne = setOne;
      m_setTwo = setTwo;

      m_colorT = 0f;
      m_colorActUp = colorActUp;
      m_colorActDown = colorActDown;
      // Seeds the up target from either palette's first entry by a coin flip; RandomizeColors then
      // moves it to the down target.
      m_colorTargetUp = (new System.Random().Next(0, 100) >= 50 ? m_setOne : m_setTwo)[0];

      RandomizeColors();
    }

    public Color GetDownColor(float val)
    {
      return Color.Lerp(m_colorActDown, m_colorTargetDown, val);
    }

    public Color GetUpColor(float val)
    {
      return Color.Lerp(m_colorActUp, m_colorTargetUp, val);
    }

    /// <summary>
    /// Unpacks 0xRRGGBB into 0..1 channels with alpha 1; e.g. 0x804020 gives r 128/255 ≈ 0.502, g
    /// 64/255 ≈ 0.251, b 32/255 ≈ 0.125.
    /// </summary>
    public static Color ColorFromInt(uint val)
    {
      uint r = (val & 0xff0000) >> 16;
      uint g = (val & 0x00ff00) >> 8;
      uint b = (val & 0x0000ff);
      return new Color(r / 255.0f, g / 255.0f, b / 255.0f);
    }

    /// <summary>
    /// The old up target always becomes the down target. If it matches a color in set one, the new
    /// up target comes from set two, else from set one, since FirstOrDefault returns an all-zero
    /// Color when nothing matches.
    /// </summary>
    public void RandomizeColors()
    {
      if (!IsColorZero(m_setOne.FirstOrDefault(v => Mathf.Approximately(v.r, m_colorTargetUp.r) && Mathf.Approximately(v.g, m_colorTargetUp.g) && Mathf.Approximately(v.b, m_colorTargetUp.b))))
      {
        m_colorTargetDown = m_colorTargetUp;
        m_colorTargetUp = m_setTwo[UnityEngine.Random.Range(0, m_setTwo.Length)];
      }
      else
      {
        m_colorTargetDown = m_colorTargetUp;
        m_colorTargetUp = m_setOne[UnityEngine.Random.Range(0, m_setOne.Length)];
      }
    }

    private bool IsColorZero(Color c)
    {
      return Mathf.Approximately(c.r, 0f) && Mathf.Approximately(c.g, 0f) && Mathf.Approximately(c.b, 0f);
    }
  }
}
