/*
 * Reloads the active scene by build index, replacing every loaded scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Reload : MonoBehaviour {

	public void ReloadCurrentScene ()
    {
		SceneManager.LoadScene (SceneManager.GetActiveScene().buildIndex);
	}
}
