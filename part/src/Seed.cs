/*
 * Finds the existing Game clone in the scene, or instantiates the prefab if there is none, then
 * initializes that Game with the configured mode.
 */
using UnityEngine;

public class Seed : MonoBehaviour
{
	public GameObject gamePrefab = null;
	public Game.Mode mode;

	private Game game = null;

	private void Awake()
	{
		GameObject o = GameObject.Find("Game(Clone)");
		if (o == null)
		{
			game = (Instantiate(gamePrefab) as GameObject).GetComponent<Game>();
		}
		else
		{
			game = o.GetComponent<Game>();
		}
		game.Initialize(mode);
	}
}
