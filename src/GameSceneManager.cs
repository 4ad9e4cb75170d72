using UnityEngine;

/// <summary>
/// Base of the menu and play scene managers: each overrides only the steps its scene has.
/// </summary>
public abstract class GameSceneManager : MonoBehaviour
{
	public enum SceneStatus { IDLE, PLAY, PAUSE, END, PAUSED, SCENE_STATUS_GAME_ON_3 }

	public virtual void OnGamePlay()
	{
	}

	public virtual void OnGamePause()
	{
	}

	public virtual void OnGameResume()
	{
	}

	public virtual void OnGameHomeScreen()
	{
	}

	public virtual void OnGameEnd()
	{
	}

	public virtual void OnGameRestart()
	{
	}

	public virtual void OnGameQuit()
	{
	}

	public virtual void OnShare()
	{
	}

	public virtual bool IsBannerAdShown()
	{
		return false;
	}

	public virtual void UpdateDiamonds()
	{
	}
}
