/*
 * No-op ISavedGames: load and save do nothing, authentication always reads false, loaded state is
 * a plain property.
 */
using UnityEngine;





public class DummySave : MonoBehaviour, ISavedGames
{
	#region ISavedGames implementation

	public void StartLoadingSavedGames (ConflictResolver res)
	{
	}

	public void SaveGame (string saveName)
	{
	}

	public bool p_IsAuthenticated
	{
		get
		{
			return false;
		}
	}

	public string p_loadedGamestate
	{
		get;
		set;
	}
	#endregion
}
