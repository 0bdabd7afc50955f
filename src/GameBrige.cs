/*
 * Adds a GameAndroidListener to the scene object named Main.
 */
using UnityEngine;

public class GameBrige
{
	public static void Init()
	{
		GameObject gameObject = GameObject.Find("Main");
		gameObject.AddComponent<GameAndroidListener> ();
	}
}
