/*
 * Reads the first touch each frame, or the left mouse button when there is no touch, and turns it
 * into one touch phase and one position clamped to a viewport rectangle. It hands that input on
 * two ways. Clickable colliders under the pointer get click callbacks, and the static start, end
 * and position actions are raised. m_clickableTouched tracks the clickables pressed during the
 * current gesture, so they can be cancelled when the pointer leaves or the gesture ends. While
 * IgnoreTouch is set, Update does nothing, Escape included.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class InputManager : MonoBehaviour
{
	/// <summary>
	/// These actions are static and shared by every instance. OnDestroy replaces each one with an
	/// empty lambda, which drops all subscribers and leaves them non-null.
	/// </summary>
	public static Action<Vector2, Camera> OnTouchPositionChanged;
	public static Action<Vector2, Vector2, Camera> OnStartTouch;
	public static Action<Vector2, Camera> OnEndTouch;
	public static Action OnEscapePressed;

	public Camera m_controllerCamera = null;
	public Vector2 m_lowerMoveVPBorder;
	public Vector2 m_upperMoveVPBorder;

	private TouchPhase m_lastTouchPhase = TouchPhase.Canceled;
	private bool m_ignoreTouch = false;
	private List<IGUIClickable> m_clickableTouched = new List<IGUIClickable>();

	public bool IgnoreTouch 
	{
		get
		{
			return m_ignoreTouch;
		}
		set
		{
			if (value)
			{
				// Turning ignoring on also resets the recorded phase to Canceled.
				m_lastTouchPhase = TouchPhase.Canceled;
			}
			m_ignoreTouch = value;
		}
	}

	void Awake()
	{
		IgnoreTouch = false;
	}

	void OnDestroy()
	{
		OnTouchPositionChanged = (v, c) => {};
		OnStartTouch = (v, p, c) => {};
		OnEndTouch = (v, c) => {};
		OnEscapePressed = () => {};

	}

	void Update ()
	{
		if (IgnoreTouch)
			return;

		Vector2 inputPos;
		// A held mouse button is reported as Moved every frame, even when the cursor stays still.
		// Down maps to Began and Up maps to Ended.
		TouchPhase inputPhase = TouchPhase.Stationary;
		if (Input.touchCount > 0)
		{
			Touch t = Input.GetTouch(0);
			inputPos = ClampTouchPosition(t.position);
			inputPhase = t.phase;
			processInput(inputPhase, inputPos);
		}
		else if(Input.GetMouseButton(0)  || Input.GetMouseButtonDown(0)   || Input.GetMouseButtonUp(0) )
		{
			if (Input.GetMouseButtonDown(0)) 
				inputPhase = TouchPhase.Began;
			else if(Input.GetMouseButtonUp(0))
				inputPhase = TouchPhase.Ended;
			else
				inputPhase = TouchPhase.Moved;

			inputPos = ClampTouchPosition(Input.mousePosition);
			processInput(inputPhase, inputPos);
		}
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (OnEscapePressed != null)
			{
				OnEscapePressed();
			}
		}

	}

	private Vector2 ClampTouchPosition(Vector3 inputPos)
	{
		Vector2 viewportPos;
		
		viewportPos = m_controllerCamera.ScreenToViewportPoint(inputPos);
		
		// Example: with borders (0.1, 0.1) and (0.9, 0.9), a viewport point of (0.95, 0.5) becomes
		// (0.9, 0.5) and is then converted back to screen pixels.
		viewportPos = Vector2.Max(m_lowerMoveVPBorder, Vector2.Min(m_upperMoveVPBorder, viewportPos));
		
		return m_controllerCamera.ViewportToScreenPoint(viewportPos);
	}

	void processInput(TouchPhase touchPhase, Vector2 touchPosition)
	{
		m_lastTouchPhase = touchPhase;
		// A zero direction makes the ray a point test. It uses the raw Input.mousePosition, not
		// the clamped touchPosition.
		RaycastHit2D hit = Physics2D.Raycast(m_controllerCamera.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
		if (hit && hit.collider != null) 
		{
			if(hit.collider.CompareTag("Clickable"))
			{
				// Needs an IGUIClickable on every collider tagged "Clickable", because clickC is
				// used without a null check.
				IGUIClickable clickC = hit.collider.GetComponent(typeof(IGUIClickable)) as IGUIClickable;
				if (touchPhase == TouchPhase.Began)
				{
					clickC.OnClickBegan();
					m_clickableTouched.Add(clickC);
				}
				else if (touchPhase == TouchPhase.Ended || touchPhase == TouchPhase.Canceled)
				{        
					clickC.OnClickEnded();
					// When the released clickable was never tracked, the list is emptied first, so
					// no other clickable gets OnClickCanceled. Otherwise every other clickable
					// pressed during the gesture is cancelled.
					if (!m_clickableTouched.Remove(clickC))
					{
						Debug.LogWarning("removing element not in array");
						m_clickableTouched.Clear();
					}
					m_clickableTouched.ForEach(v => v.OnClickCanceled());
					m_clickableTouched.Clear();
				}
				else if (touchPhase == TouchPhase.Moved && !m_clickableTouched.Contains(clickC))
				{
					clickC.OnClickResumed();
					m_clickableTouched.Add(clickC);
				}
			}
			else
			{
				m_clickableTouched.ForEach(v => v.OnClickCanceled());
				m_clickableTouched.Clear();
			}
		}
		else
		{
			m_clickableTouched.ForEach(v => v.OnClickCanceled());
			m_clickableTouched.Clear();
		}


		// Began goes to OnStartTouch and Ended goes to OnEndTouch. Every other phase goes to
		// OnTouchPositionChanged, and so do Began or Ended when their own action is null.
		if (touchPhase == TouchPhase.Began && InputManager.OnStartTouch != null)
		{
			OnStartTouch(touchPosition,Input.mousePosition, m_controllerCamera);

		}
		else if (touchPhase == TouchPhase.Ended && InputManager.OnEndTouch != null)
		{
			OnEndTouch(touchPosition, m_controllerCamera);
		}
		else if (InputManager.OnTouchPositionChanged != null)
		{
			OnTouchPositionChanged(touchPosition, m_controllerCamera);
		}
	}
}
