/*
 * Coroutine for scene changes: it locks Scene, fades out over half of SceneChangeTime, waits the
 * whole time, fades in, unlocks, then calls OnComplete if it was given.
 */
using UnityEngine;
using System.Collections;

public class FadeSceneAnimation : MonoBehaviour {
    
    public static IEnumerator CoSceneFadeAnimation(System.Action OnComplete)
    {
        Scene.Lock();
        GUISceneFader.FadeOut(Scene.SceneChangeTime * 0.5f, 1.0f);
        yield return new WaitForSeconds(Scene.SceneChangeTime);
        GUISceneFader.FadeIn(Scene.SceneChangeTime * 0.5f);
        Scene.Unlock();

        if (null != OnComplete) OnComplete();
    }
}
