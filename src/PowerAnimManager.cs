/*
 * Drives two groups of power-up icons. The owned-power-up buttons fly out when the game pauses or
 * a dot spawns. The used-power-up indicators appear while a power-up runs and show its progress.
 * Awake subscribes everything to static GameManager events, and the handlers then call the private
 * helpers. ConfigAdjuster places each icon on one screen side using the viewportSettings slots:
 * owned buttons go on the side away from the dot and used indicators on the dot's side. LateUpdate
 * pushes progress values into the indicators every frame.
 */
using UnityEngine;
using DG.Tweening;
using System.Linq;

public class PowerAnimManager : MonoBehaviour {

	[System.Serializable]
	public struct ButtonGraphic{
		public PowerUpManager.PowerUp powerUpType;
		public Sprite clicked;
		public Sprite released;		
	}
			
	public ButtonGraphic[] buttonGraphics;
	public PowerButtonAnimator[] powerAnimators;
	public PowerUsedAnimator[] powerUsedAnimators;

	/// <summary>
	/// Viewport anchor slots. x is measured from the screen edge the icon is pinned to, and y is
	/// the height.
	/// </summary>
	readonly Vector2[] viewportSettings = {new Vector2(0.72f, 0.82f), 
                                        new Vector2(0.89f, 0.71f),
	                                    new Vector2(0.95f, 0.57f)};
	
	/// <summary>
	/// Priority in which available power-ups are handed to owned buttons.
	/// </summary>
	readonly PowerUpManager.PowerUp[] powerUpsOrder= {	PowerUpManager.PowerUp.ObstacleDestroy,
        											  	PowerUpManager.PowerUp.SlowMotion,
			                                      		PowerUpManager.PowerUp.Fly};
	
	PowerUpManager powerUpManager;
	
	void Awake(){
		// Needs a PowerUpManager in the scene; later calls dereference it.
		powerUpManager = FindObjectOfType<PowerUpManager>();
		SubscribeUsedTriggers();
		SubscribeOwnedTriggers();
	}
	
	void LateUpdate(){
		foreach (PowerUpManager.PowerUp powerUp in System.Enum.GetValues(typeof(PowerUpManager.PowerUp))){
			if(powerUpManager.IsPowerUpActive(powerUp)){
				// Finds the indicator that is currently showing this power-up. Power-ups with no
				// indicator are skipped.
				PowerUsedAnimator button = powerUsedAnimators.FirstOrDefault(v => v.IsPowerUpActived() 
				                                                              && v.GetPowerUp() == powerUp);
				if(button != null)
					button.SetProgress(powerUpManager.FixedPercentToEnd(powerUp));
			}
		}
	}
	
	void SubscribeUsedTriggers(){
		GameManager.OnPowerUpStart += (PowerUpManager.PowerUp powerUp)=>{
			ShowPowerUsedButton(powerUp);
			// When a power-up starts, its own button is hidden at once because its indicator takes
			// its place, and the other buttons shrink away.
			foreach(PowerButtonAnimator b in powerAnimators){
				if(powerUp == b.GetButtonPowerUp()){
					b.KillAnimationAndHide(false);
				}
				else{
					b.KillAnimationAndHide(true);
				}
			}
		};

		GameManager.OnPowerUpEnded += (PowerUpManager.PowerUp powerUp, bool inGameplay)=>{
			HidePowerUsedButton(powerUp);
		};

		// OnGamePause also has the ShowAnimWithDelay handler added in SubscribeOwnedTriggers.
		GameManager.OnGamePause += RefreshUsedPosition;
	}
	
	void SubscribeOwnedTriggers(){
		GameManager.OnGameStart += HideAnim;
		GameManager.OnGameResume += HideAnim;
		GameManager.OnHasLost += HideAnim;
		GameManager.OnGamePause += ()=>{ShowAnimWithDelay (0f);};
		GameManager.OnCharacterDotSpawned += ()=>{ShowAnimWithDelay (1.7f);};
	}
	
	void HidePowerUsedButton(PowerUpManager.PowerUp powerUp){
		PowerUsedAnimator button = powerUsedAnimators.FirstOrDefault(v => v.IsPowerUpActived() 
		                                                              && v.GetPowerUp() == powerUp);
		if(button != null)
			button.KillAnimationAndHide();
		
	}
	
	void RefreshUsedPosition(){
		bool menuOnRight = SingletonPerScene<CharacterDot>.Instance.transform.position.x > Mathf.Epsilon;
		// The slot index counts down as the loop advances, so the i-th indicator always uses slot
		// Length-1-i, the same slot ShowPowerUsedButton gave it.
		int vpIndex = viewportSettings.Length - 1;
		foreach (PowerUsedAnimator p in powerUsedAnimators) {
			bool iconOnRight = p.transform.position.x > Mathf.Epsilon;
            // Only active indicators on the wrong side of the dot are moved. They replay their
            // show animation from their current world position.
            if (p.IsPowerUpActived() && menuOnRight != iconOnRight)
            {
                Vector3 globalPos = p.transform.position;
                ConfigAdjuster(p.transform.parent.GetComponent<GUIAdjuster>(), menuOnRight, viewportSettings[vpIndex]);
                p.ShowAnimation(globalPos);
            }

            vpIndex--;
		}
	}
	
	/// <summary>
	/// Fills the first free indicator. For example, with all indicators free the first one is used
	/// and placed at slot (0.95, 0.57) on the dot's side.
	/// </summary>
	void ShowPowerUsedButton(PowerUpManager.PowerUp powerUp){
		bool menuOnRight = SingletonPerScene<CharacterDot>.Instance.transform.position.x > Mathf.Epsilon;
		int vpIndex = viewportSettings.Length - 1;
        foreach(PowerUsedAnimator p in powerUsedAnimators){
			if(!p.IsPowerUpActived()){
				// First throws if buttonGraphics has no entry for this power-up, so every power-up
				// type needs one.
				ButtonGraphic bg = buttonGraphics.First(v=>v.powerUpType == powerUp);
				p.ActivePowerUp(powerUp, bg.released);
				ConfigAdjuster(p.transform.parent.GetComponent<GUIAdjuster>(), menuOnRight, viewportSettings[vpIndex]);
				// The indicator animates from the owned button's world position.
				// OwnedGlobalPosition uses First, so an on-screen button for this power-up is
				// required.
				p.ShowAnimation(OwnedGlobalPosition(powerUp));
				break;
			}
			vpIndex--;
		}
	}
	
	Vector3 OwnedGlobalPosition(PowerUpManager.PowerUp powerUp){
		PowerButtonAnimator button = powerAnimators.First(v=>v.IsOnScreen()
		                                          && v.GetButtonPowerUp() == powerUp);
		return button.transform.position;
	}
	
	/// <summary>
	/// Returns 0 while any power-up is active, so no owned buttons fly out then. Otherwise it hands
	/// each animator the next power-up in powerUpsOrder that has stock and is not active, and stops
	/// when that order runs out.
	/// </summary>
	int PrepareAndCountIcons(){
		if(powerUpManager.IsAnyPowerUpActived())
			return 0;
		int count = 0;
		int order = -1;
		bool menuOnRight = SingletonPerScene<CharacterDot>.Instance.transform.position.x > Mathf.Epsilon;
		foreach (PowerButtonAnimator a in powerAnimators){
			PowerUpManager.PowerUp powerUp;			
			do{
				order++;
				if(order >= powerUpsOrder.Length)
					return count;
				powerUp = powerUpsOrder[order];
			}
			while(powerUpManager.GetAvailableAmount(powerUp) == 0
			      || powerUpManager.IsPowerUpActive(powerUp));
			
			ButtonGraphic bg = buttonGraphics.First(v=>v.powerUpType == powerUp);
			a.SetButtonTypeAndSprite(powerUp, bg.released, bg.clicked);
			// Buttons go on the side opposite the dot, at slot count. For example, if only
			// SlowMotion and Fly are available, animator 0 gets SlowMotion at (0.72, 0.82),
			// animator 1 gets Fly at (0.89, 0.71), and the search for a third power-up ends the
			// walk, returning 2.
			ConfigAdjuster(a.transform.parent.GetComponent<GUIAdjuster>(), !menuOnRight, viewportSettings[count]);
			count++;
		}
		return count;
	}
	
	/// <summary>
	/// A right pivot uses x as is. A left pivot mirrors it, so the slot (0.72, 0.82) on the left
	/// becomes x 0.28, y 0.82.
	/// </summary>
	void ConfigAdjuster(GUIAdjuster guiObj, bool menuOnRight, Vector3 menuViewportPosition){
		if(menuOnRight){
			guiObj.m_pivot = E_Pivot.RightCenter;
			guiObj.m_Xviewport = menuViewportPosition.x;
		}
		else{
			guiObj.m_pivot = E_Pivot.LeftCenter;
			guiObj.m_Xviewport = 1f - menuViewportPosition.x;
		}
		guiObj.m_Yviewport = menuViewportPosition.y;
		guiObj.AdjustPosition();
	}
	
	void ShowAnimWithDelay(float delay){
		int iconsCount = PrepareAndCountIcons();
		// The first iconsCount animators are the ones PrepareAndCountIcons configured. Their
		// starts are staggered by 0.14 s, so a 1.7 s delay with three icons gives 1.7, 1.84 and
		// 1.98.
		for(int index = 0; index < iconsCount; index++){
			powerAnimators[index]. StartAnimation(delay);
			delay += 0.14f;
		}
	}
	
    void HideAnim()
    {
        foreach(PowerButtonAnimator p in powerAnimators){
			p.KillAnimationAndHide(true);
		}
	}
}
