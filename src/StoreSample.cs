/*
 * Two sample behaviours: a purchasable item holding title, price and owned text labels, and a
 * store component holding an item prefab and a canvas transform.
 */
using UnityEngine;
using UnityEngine.UI;

public class SampleInGamePurchasableItem : MonoBehaviour
{
    public Text titleUIElement;
    public Text priceUIElement;
    public Text ownedUIElement;

    public void Purchase()
    {
    }
}

public class StoreSampleLogic : MonoBehaviour
{
    public GameObject inGamePurchasableItemPrefab;
    public Transform canvasTransform; 

    void Start() 
    {

    }

    public void ShowDLC()
    {

    }
}
