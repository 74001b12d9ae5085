/*
 * Test screen for the in-app store: it draws buttons that initialize the store or buy a product by
 * its ID, and logs the ID of each successful purchase.
 */
using TordeRel.InAppStore;
using UnityEngine;

public class InAppStoreTest : MonoBehaviour
{
	// Use this for initialization
	void Start ()
    {
		    
	}
	
	// Update is called once per frame
	void Update ()
    {

	}

    private void OnGUI()
    {
        GUILayout.BeginVertical();

        // The GUI is drawn three times larger through the GUI matrix, which is restored at the end
        // so other OnGUI code is unaffected.
        Matrix4x4 backup = GUI.matrix;
        Vector3 GUIScale = new Vector3(3, 3, 3);
        GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, GUIScale);


        InAppStore.OnProductPurchase_Success += OnPurchaseSuccess;

        if (GUILayout.Button("Init InAppStore"))
        {
            InAppStore.Initialize();
        }
        if (GUILayout.Button("Purchase PremiumUpgrade"))
        {
            InAppStore.Purchase("PremiumUpgrade");
        }
        if (GUILayout.Button("Purchase CoinPackage1"))
        {
            InAppStore.Purchase("CoinPackage1");
        }

        GUILayout.EndVertical();

        GUI.matrix = backup;
    }

    private void OnPurchaseSuccess(InAppStoreProduct product, InAppStorePurchaseInfo info)
    {
        Debug.Log("Purchased " + product.productID);
    }
}
