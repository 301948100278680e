/*
 * Waits one frame and then 0.75 seconds before asking GameLoadManager to switch to the menu scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SplashSceneController : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        this.StartCoroutine(DelayToMenu());
    }

    private IEnumerator DelayToMenu()
    {
        yield return null;
        yield return new WaitForSeconds(.75f);
        GameLoadManager.Instance.ChangeScene(SceneConst.S0_MENU);
    }
}
