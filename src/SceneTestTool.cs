/*
 * Instantiates the assigned pool prefab on Awake, without any of the scene hooks.
 */
using UnityEngine;

public class SceneTestTool : MonoBehaviour
{
	private GameObject ObjPoolGame = null;
	public GameObject PrefabGamePool = null;

	public void Awake()
	{
		this.ObjPoolGame = Instantiate (this.PrefabGamePool);
	}

}
