using UnityEngine;
using UnityEngine.SceneManagement;

//This scrip manage all elements in the About scene
public class AboutManager : MonoBehaviour 
{
	public Camera m_cam;				//About Scene camera

	//Runs when scripts is enabled
	void OnEnable()
	{
		//sets the ortographic size from the camera aspect ratio
		m_cam.orthographicSize = GameManager.CameraAspectRatio ();

		//sets all elements positions and size 
		SingletonPerScene<GameManager>.Instance.SetupAboutScreen (m_cam);

		//Calls Method OnAboutClosed whenever OnAboutClosed action is triggered.
		GameManager.OnAboutClosed += OnAboutClosed;
	}

	//unloads the about scene and removes the reference of method.
	void OnAboutClosed()
	{
		// Unsubscribe before unloading, or the static event keeps calling a destroyed manager.
		// OnEnable subscribes again each time the scene is enabled.
		GameManager.OnAboutClosed -= OnAboutClosed;
		SceneManager.UnloadScene ("About");
	}
}
