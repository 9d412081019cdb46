using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Loads the scene requested
/// </summary>
public class LoadSceneButton : MonoBehaviour, IPointerClickHandler {

    /// <summary>
    /// The name of the scene to load
    /// </summary>
    [SerializeField] private string _sceneName;

    private void Start()
    {
        // Set once when this button starts and not restored.
        Profiler.maxNumberOfSamplesPerFrame = -1;
    }

	public void OnPointerClick(PointerEventData eventData)
	{
        // Loads by name in single mode, replacing the open scenes.
        SceneManager.LoadScene(this._sceneName);
	}
}
