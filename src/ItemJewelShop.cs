using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One pack of the jewel shop; the values come from the scene.
/// </summary>
public class ItemJewelShop : MonoBehaviour
{
    public int jewelCount;
    public float jewelPrice;        // 달러
    public Text textJewelPrice;
}
