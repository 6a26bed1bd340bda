using UnityEngine;

public class UIManager : MonoSingleton<UIManager>
{
    public GameObject objLoading;

    public void ShowLoading()
    {
        if (objLoading)
            objLoading.SetActive(true);
    }

    public void HideLoading()
    {
        if (objLoading)
            objLoading.SetActive(false);
    }
}
