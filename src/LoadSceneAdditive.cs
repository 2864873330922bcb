/*
 * On Awake, loads every listed scene additively, waits one frame for those loads to complete, then
 * makes the first listed scene active; an empty list does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadSceneAdditive : MonoBehaviour
{ 
    public string[] Scenes;

    private void Awake()
    {
        StartCoroutine(LoadScenes());
    }

    private IEnumerator LoadScenes()
    {
        if(Scenes.Length > 0)
        {
            SceneManager.LoadScene(Scenes[0], LoadSceneMode.Additive);
            for (int i = 1; i < Scenes.Length; i++)
            {
                SceneManager.LoadScene(Scenes[i], LoadSceneMode.Additive);
            }

            yield return null;

            SceneManager.SetActiveScene(SceneManager.GetSceneByName(Scenes[0]));
        }
    }
}
