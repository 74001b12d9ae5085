/*
 * The same Fortumo demo panel as FortumoDemo, but without the currency product: a consumable
 * potion and a non-consumable bonus level, counted in PlayerPrefs. Start loads the counts, and
 * OnGUI draws the buttons and starts payments. Every OnGUI call polls the broadcast queue, where
 * billed responses matched by product name update and store the counts. Its PlayerPrefs keys are
 * the same strings FortumoDemo uses, so both panels read and write the same stored potion count
 * and bonus flag.
 */
using FortumoPay;
using UnityEngine;

public class FortumoDemoNook : MonoBehaviour
{

    public string potionServiceId = "YOUR_POTION_SERVICE_ID";
    public string potionInAppSecret = "YOUR_POTION_APP_SECRET";
    /// <summary>
    /// Responses are matched on this name, so it must equal the product name Fortumo reports back.
    /// </summary>
    public string potionServiceProductName = "UnityNookPotion";

    public string bonusLevelServiceId = "YOUR_BONUS_LEVEL_SERVICE_ID";
    public string bonusLevelInAppSecret = "YOUR_BONUS_LEVEL_APP_SECRET";
    public string bonusLevelServiceProductName = "UnityNookBonusLevel";
     
    /// <summary>
    /// These keys match FortumoDemo's, so purchases made through either panel add to one shared
    /// stored value.
    /// </summary>
    private string PP_KEY_POTIONS = "pp_potions";
    private string PP_KEY_BONUS = "pp_bonus";
    public int potionCount;
    public bool bonusUnlocked;


    private void Start()
    {
        // IMPORTANT:
        // if this is not called, we will not be able to receive results for payments broadcasted; however,
        // direct callbacks will still be called
        Fortumo.EnablePaymentBroadcast("com.yourdomain.permissions.PAYMENT_BROADCAST_PERMISSION");

        Fortumo.SetLoggingEnabled(true);

        potionCount = PlayerPrefs.GetInt(PP_KEY_POTIONS, 0);
        bonusUnlocked = PlayerPrefs.GetInt(PP_KEY_BONUS, 0) == 1;
    }

    /// <summary>
    /// Runs once per GUI event, possibly several times a frame. Button branches act only on a
    /// click, and the poll at the end runs every time.
    /// </summary>
    private void OnGUI()
    {
        GUI.Box(new Rect(10, 10, 180, 430), "Fortumo");
        
        // Button for receiving a potion
        if (GUI.Button(new Rect(30, 40, 140, 60), "Potion"))
        {
            // MakePayment only opens the billing flow. The potion count changes later, when the
            // broadcast result is polled.
            Fortumo.MakePayment(new PaymentRequest()
                                                  {
                                                      serviceId = potionServiceId,
                                                      appSecret = potionInAppSecret,
                                                      productName = potionServiceProductName, 
                                                      displayString = "Health potion", 
                                                      consumable = true
                                                  });

        }
        // Label for potion count
        GUI.Label(new Rect(30, 110, 60, 20), "Potions: ");
        GUI.Label(new Rect(100, 110, 40, 20), potionCount.ToString());

        // Button for receiving a bonus level
        if (GUI.Button(new Rect(30, 140, 140, 60), "Bonus level"))
        {
            // Non-consumable, so Fortumo can later report it as billed through the restore path
            // below.
            Fortumo.MakePayment(new PaymentRequest()
                                                  {
                                                      serviceId = bonusLevelServiceId,
                                                      appSecret = bonusLevelInAppSecret,
                                                      productName = bonusLevelServiceProductName,
                                                      displayString = "Bonus level",
                                                      consumable = false
                                                  });

        }
        
        // Label for bonus level
        GUI.Label(new Rect(30, 210, 60, 20), "unlocked?: ");
        GUI.Label(new Rect(100, 210, 40, 20), (bonusUnlocked) ? "true" : "false");
        
        // Button for retrieving bonus level
        if (GUI.Button(new Rect(30, 240, 140, 60), "restore")) 
        {
            // Synchronous status check. In the editor it reports Billed, so restore unlocks the
            // level there, and any other status leaves the flag unchanged.
            MessageStatus status =
                Fortumo.GetNonConsumablePaymentStatus(bonusLevelServiceId, bonusLevelInAppSecret,
                                                      bonusLevelServiceProductName);
            if (status == MessageStatus.Billed)
            {
                PlayerPrefs.SetInt(PP_KEY_BONUS, 1);
                bonusUnlocked = true;
            }
        }

        // At most one queued message is handled per OnGUI call.
        PollBroadcastMessages();
    }

    private void PollBroadcastMessages()
    {
        // NOTE: Catching result from broadcast is very important as it will return success of payment if users ends up in browser
        // after calling MakePayment
        long messageId = Fortumo.PullBroadcastMessageId();
        // Outside Android the pulled ID is -1, so this branch never runs there.
        if (messageId > 0)
        {
            // we will get the response loaded, what we want since we checked a message queue entry
            Fortumo.QueryPaymentResponse(messageId,
                                         delegate(PaymentResponse response)
                                                 {
                                                     // Null responses and non-billed statuses change
                                                     // nothing.
                                                     if (response != null)
                                                     {
                                                         if (response.billingStatus == MessageStatus.Billed)
                                                         {
                                                             if (response.productName == potionServiceProductName)
                                                             {
                                                                 // Reads the saved count before adding one, so a
                                                                 // stored 4 becomes 5 and 5 is stored.
                                                                 potionCount = PlayerPrefs.GetInt(PP_KEY_POTIONS, 0);
                                                                 potionCount += 1;
                                                                 PlayerPrefs.SetInt(PP_KEY_POTIONS, potionCount);
                                                             }
                                                             // Any billed response with this name sets the flag,
                                                             // including repeats of an earlier purchase.
                                                             if (response.productName == bonusLevelServiceProductName)
                                                             {
                                                                 PlayerPrefs.SetInt(PP_KEY_BONUS, 1);
                                                                 bonusUnlocked = true;
                                                             }
                                                         }
                                                     }
                                                 });
        } 
    }
}
