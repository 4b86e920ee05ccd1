/*
 * After five seconds loads a random entry of AdScenes; Random.Range excludes its upper bound,
 * keeping the index valid.
 */
using UnityEngine;

public class SplashScene : MonoBehaviour
{
	public string[] AdScenes;

	// Use this for initialization
	void Start ()
	{
		Invoke("NextScene", 5);
	}
	
	private void NextScene()
	{
		int sceneIndex = Random.Range(0, AdScenes.Length);
		string sceneName = AdScenes[sceneIndex];
		
		Application.LoadLevel(sceneName);
	}
}
