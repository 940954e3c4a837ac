/*
 * Loads scenes by name: the intro, world select, level select, or a level whose scene is named by
 * its levelID. Each load resets the level's restart count and has UIManager look for cameras
 * again.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelManager : MonoBehaviour
{
	public string introScene = "Intro";
	public string worldSelectScene = "WorldSelect";
	public string levelSelectScene = "LevelSelect";
	
	//The first scene has loaded
	void Start()
	{
		UIManager.Instance.FindCameras();
	}
	
	public void LoadIntro(string worldID, string levelID)
	{
		LoadScene(introScene);
	}
	
	//A level's scene is named by its levelID
	public void LoadLevel(string worldID, string levelID)
	{
		LoadScene(levelID);
	}
	
	public void LoadNextLevel(string levelID)
	{
		// LASTLEVEL as the next id means there is no next level, so level select loads instead.
		if(levelID == "LASTLEVEL")
		{
			LoadLevelSelect();
		}
		else
		{
			LoadScene(levelID);
		}
	}
	
	public void LoadWorldSelect()
	{
		LoadScene(worldSelectScene);
	}
	
	public void LoadLevelSelect()
	{
		LoadScene(levelSelectScene);
	}
	
	private void LoadScene(string sceneName)
	{
		SceneManager.LoadScene(sceneName);
		GameManager.Instance.currentLevelRestarts = 0;
		UIManager.Instance.FindCameras();
	}
}
