using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Starts loading a scene in the background. With allowSceneActivation false the load stops at
/// progress 0.9 until the caller allows it.
/// </summary>
public static class SceneLoader {
    public static AsyncOperation LoadSceneAsync(string scene, bool allowSceneActivation)
    {
        AsyncOperation operation = SceneManager.LoadSceneAsync(scene);
        operation.allowSceneActivation = allowSceneActivation;
        return operation;
    }
}
