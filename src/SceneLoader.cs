/*
 * Keeps one instance alive across scene loads; any later copy destroys its own GameObject in
 * Awake. LoadScenes starts async loads without waiting: the first scene Single, or Additive on
 * request, and the rest Additive.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoader : MonoBehaviour
{
    public static SceneLoader Instance;

    private void Awake()
    {
        if(Instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad(Instance);
        }
    }

    public void LoadScenes(string[] _scenes, bool _loadFirstSceneAdditive = false)
    {
        // Expects at least one scene name, because index 0 is read unconditionally.
        SceneManager.LoadSceneAsync(_scenes[0], _loadFirstSceneAdditive ? LoadSceneMode.Additive : LoadSceneMode.Single);
        for (int i = 1; i < _scenes.Length; i++)
        {
            SceneManager.LoadSceneAsync(_scenes[i], LoadSceneMode.Additive);
        }
    }
}
