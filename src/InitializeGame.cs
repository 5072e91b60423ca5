using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
public class InitializeGame : MonoBehaviour {

    /// <summary>
    /// Guards against starting the scene load again on a second key press.
    /// </summary>
    bool didload = false;// since typing space bar twice will move three scenes forward

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {

            if (!didload)
            {
                didload = true;// since typing space bar twice will move three scenes forward

                StartCoroutine(LoadYourAsyncScene());
            }
            
                
        }
        
    }

    IEnumerator LoadYourAsyncScene()
    {
        // Scene is looked up by name and must be in the build settings.
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("StudentLogin");
        while (!asyncLoad.isDone)
        {
            Debug.Log(asyncLoad.progress);
            yield return null;
        }
    }
}
