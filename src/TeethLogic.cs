/*
 * Animates a ring of tooth transforms. The teeth slide in from 10 units along each tooth's up axis
 * and slide back out before the object is deactivated. The whole object spins and tilts faster
 * while CharacterDot is moving. Each tooth's TeethTransform keeps its start, its target and a time
 * value t. The coroutines advance t by unscaled time, so the motion still runs when the time scale
 * is zero.
 */
using System.Collections;
using UnityEngine;

public class TeethLogic : MonoBehaviour
{
	public Transform[] teeths;
	private TeethTransform[] teethTranslationInfo;

	public float rotationSpeed = 350;

	public float speed = 45;
	public AnimationCurve teethCurve = new AnimationCurve(new Keyframe[]{new Keyframe(0,0),new Keyframe(1,1)});

	private void Awake()
	{ 
		teethTranslationInfo = new TeethTransform[teeths.Length];
		int i = 0;
		foreach(var teeth in teeths)
		{
			var obj = new TeethTransform
			{
				obj = teeth,
				orginalLocalPos = teeth.localPosition,
				startPos = teeth.localPosition + teeth.up * 10f,
				targetPos = teeth.localPosition,
				t = -0.5f + (i * 0.07f),
			};
			teethTranslationInfo[i++] = obj;
		}
	}

	private void FixedUpdate()
	{
		RotateTeeth();
	}

	public void ShowTeeth()
	{
		int i = 0;
		foreach(var teeth in teethTranslationInfo)
		{
			teeth.t = -0.5f + (i * 0.07f);
			teeth.obj.localPosition = teeth.startPos;
			i++;
		}
		StartCoroutine(MoveTeeth());
	}

	public void HideTeethAndDeactivateObj()
	{
		int i = 0;
		for(int a = teethTranslationInfo.Length -1; a >= 0; a--)
		{
			// The two counters run in opposite directions, so tooth 0 gets the largest offset and
			// the last tooth gets -0.56 and finishes last. With 10 teeth, tooth 0 starts at 0.07.
			teethTranslationInfo[i++].t = -0.56f + (a * 0.07f);
		}
		StartCoroutine(HideTeethCor());
	}

	IEnumerator HideTeethCor()
	{
		// Ends once the last tooth reaches t = 1, then deactivates the object.
		while(teethTranslationInfo[teethTranslationInfo.Length -1].t < 1)
		{
			yield return 0;
			foreach(var teeth in teethTranslationInfo)
			{
				teeth.t +=  Time.unscaledDeltaTime;
				teeth.obj.transform.localPosition = Vector3.LerpUnclamped(teeth.targetPos, teeth.startPos, teethCurve.Evaluate(teeth.t));
			}
		}
		gameObject.SetActive(false);
		yield break;
	}

	IEnumerator MoveTeeth()
	{
		foreach(var teeth in teethTranslationInfo)
		{
			// Teeth sit on layer 18 only while sliding in and return to layer 0 afterwards.
			teeth.obj.gameObject.layer = 18;
			teeth.obj.localPosition = teeth.startPos;
		}
		// Stops when tooth 0 reaches t = 2. Later teeth lag by 0.07 each, so with 10 teeth the
		// last one ends near 1.37.
		while(teethTranslationInfo[0].t < 2)
		{
			foreach(var teeth in teethTranslationInfo)
			{
				teeth.obj.transform.localPosition = Vector3.LerpUnclamped(teeth.startPos, teeth.targetPos, teethCurve.Evaluate(teeth.t));
				teeth.t +=  Time.unscaledDeltaTime;
			}
			yield return 0;
		}
		foreach(var teeth in teethTranslationInfo)
		{
			teeth.obj.gameObject.layer = 0;
		}
		yield return 0;
	}

	void RotateTeeth()
	{
		var rb = GetComponent<Rigidbody2D>();
		var rotationY = 0f;
		var rotationX = 0f;
		if(SingletonPerScene<CharacterDot>.Instance.Moving)
		{
			// The spin target grows with the explode vector's magnitude, clamped to 1, up to six
			// times rotationSpeed, and is capped at 800. With a rotationSpeed of 350 and a
			// magnitude of 0.1 it is 525; with a magnitude of 0.5 it is 800.
			var extraSpeed = Mathf.Min(rotationSpeed + (rotationSpeed * Mathf.Min(SingletonPerScene<CharacterDot>.Instance.p_explodeVector.magnitude,1f) * 5), 800);
			speed = Mathf.Lerp(speed, extraSpeed, Time.unscaledDeltaTime * 5);
			transform.localScale = Vector3.Lerp(transform.localScale, Vector3.one * 1.2f, Time.unscaledDeltaTime);
			rotationX = Mathf.LerpAngle(transform.rotation.eulerAngles.x, Mathf.PingPong(Time.time * 25,100) - 50f,Time.unscaledDeltaTime * 2);
			rotationY = Mathf.LerpAngle(transform.rotation.eulerAngles.y, Mathf.PingPong(Time.time * 60 + 25,60) - 30f, Time.unscaledDeltaTime);
		}
		else
		{
			speed = Mathf.Lerp(speed, 45, Time.unscaledDeltaTime * 2);
			transform.localScale = Vector3.Lerp(transform.localScale, Vector3.one, Time.unscaledDeltaTime * 3);
			rotationX = Mathf.LerpAngle(transform.rotation.eulerAngles.x, 0, Time.unscaledDeltaTime * 3);
			rotationY = Mathf.LerpAngle(transform.rotation.eulerAngles.y, 0, Time.unscaledDeltaTime * 3);
		}
		transform.rotation = Quaternion.Euler (new Vector3 (rotationX, rotationY, transform.eulerAngles.z - (speed * Time.unscaledDeltaTime)));
	}

	private class TeethTransform
	{
		public Transform obj;
		public Vector3 orginalLocalPos;
		public Vector3 startPos;
		public Vector3 targetPos;
		public float t;
	}
}
