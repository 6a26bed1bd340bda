/*
 * Toggles objLoading, which SceneControlManager shows during scene changes that use the Loading
 * effect.
 */
using UnityEngine;

public class UIManager : MonoSingleton<UIManager>
{
    public GameObject objLoading;

    public void ShowLoading()
    {
        objLoading.SetActive(true);
    }

    public void HideLoading()
    {
        objLoading.SetActive(false);
    }
}
