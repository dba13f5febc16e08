/*
 * Animates one owned-power-up button. While hidden it waits at local x 151. When started after a
 * delay, it flies from the character dot's position along a curved path to its local origin,
 * growing and spinning as it goes, and then floats in place. Every tween is tagged "__VAnimN" plus
 * the instance id, so KillAnimation stops only this button's tweens.
 */
using UnityEngine;
using DG.Tweening;

public class PowerButtonAnimator : MonoBehaviour {

	private PowerUpButtons button;

	void Awake(){
		button = GetComponentInChildren<PowerUpButtons>();
	}

	void Start(){
		transform.localPosition = Vector3.right*151;
		Hide();
	}

	public PowerUpManager.PowerUp GetButtonPowerUp(){
		return button.powerUp;
	}

	public void SetButtonTypeAndSprite(PowerUpManager.PowerUp _powerUp, Sprite released, Sprite clicked){
		button.SetButtonTypeAndSprite(_powerUp, released, clicked);
	}
	
	public void StartAnimation(float delay){
		KillAnimation();
		Hide ();
		// Invoke gives the stagger delay. KillAnimationAndHide cancels it, so a pending flight
		// cannot start after the button is hidden.
		Invoke("DoAnimation", delay);
	}
	
	public void KillAnimationAndHide(bool withAnimation){
		KillAnimation();
		if(IsInvoking("DoAnimation"))
			CancelInvoke("DoAnimation");
		
		// The shrink ends in Hide. Hide resets position and rotation but not scale, and
		// DoAnimation sets the scale itself before the button grows.
		if(withAnimation)
			transform.DOScale(Vector3.zero, 0.5f).SetEase(Ease.OutExpo).
				SetId("__VAnim6"+GetInstanceID()).OnComplete(Hide);
		else Hide();
	}
	
	public bool IsOnScreen(){
		// A hidden button sits at 151 and a shown one near 0, so 100 separates the two states.
		return Mathf.Abs(transform.localPosition.x) < 100;
	}
	
	void KillAnimation(){
		DOTween.Kill("__VAnim1"+GetInstanceID());
		DOTween.Kill("__VAnim2"+GetInstanceID());
		DOTween.Kill("__VAnim3"+GetInstanceID());
		DOTween.Kill("__VAnim4"+GetInstanceID());
		DOTween.Kill("__VAnim5"+GetInstanceID());
		DOTween.Kill("__VAnim6"+GetInstanceID());
	}
	
	
	void Hide(){
		transform.localPosition = Vector3.right*151;
		transform.localRotation = Quaternion.Euler(Vector3.zero);
	}
	
	void DoAnimation(){
		
		Vector3 startPosition = CharacterDot.GetPosition();
		startPosition.z = transform.position.z;
		transform.position = startPosition;
		Vector3 worldLocalPosition = transform.localPosition;
		// The icon is first snapped to the dot's world position, and the path is then built in
		// local space from that point L to the origin.
		Vector3 pathStart = Vector3.zero - transform.localPosition; 
		int quadrantDir = CharacterDot.GetPosition().x > 0 + Mathf.Epsilon?1:-1;
        // The rotation sign follows the dot's side. The two control points are L/2 plus a quarter
        // of -L rotated 135° and 45°. For L = (4, 0) with dir 1, the path runs (4, 0), (2.71,
        // -0.71), (1.29, -0.71), (0, 0), bowing to one side of the straight line.
        Vector3 anglePath1 = Quaternion.AngleAxis(quadrantDir*45, Vector3.forward) * 
			(Vector3.zero - transform.localPosition);
        Vector3 anglePath2 = Quaternion.AngleAxis(quadrantDir*135, Vector3.forward) * 
			(Vector3.zero - transform.localPosition);
        Vector3[] path = {new Vector3(worldLocalPosition.x, worldLocalPosition.y, 0), 
			transform.localPosition/2 + anglePath2*0.25f,
			transform.localPosition/2 + anglePath1*0.25f,
			Vector3.zero};
						
		transform.localScale = Vector3.one*0.2f;
		
		transform.DOScale(Vector3.one, 0.8f).SetEase(Ease.OutExpo).SetId("__VAnim5"+GetInstanceID()); 
		transform.DOLocalRotate(new Vector3(0,0,-720), 1.2f, RotateMode.LocalAxisAdd).
			SetEase(Ease.OutExpo).SetId("__VAnim4"+GetInstanceID());

        // When the path finishes, Floating starts.
        Sequence anim = DOTween.Sequence().OnComplete(Floating);
		anim.Append(transform.DOLocalPath(path, 1.2f, PathType.CatmullRom, PathMode.TopDown2D, 5).SetEase(Ease.OutExpo));
        anim.SetId("__VAnim1" + GetInstanceID()); 
	}    
    
	
	void Floating(){
        // Infinite yoyo drifts with random periods. Only KillAnimation (ids 2 and 3) stops them.
        transform.DOLocalMoveX(-0.1f, Random.Range(2.0f, 3.0f), false).SetLoops(-1, LoopType.Yoyo).SetId("__VAnim2"+GetInstanceID());
		transform.DOLocalMoveY(0.1f, Random.Range(1.0f, 1.5f), false).SetLoops(-1, LoopType.Yoyo).SetId("__VAnim3"+GetInstanceID());
	}
}
