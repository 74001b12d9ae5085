/*
 * Decides whether the running app looks pirated and stores the verdict in state, which starts as
 * Unknown. AwakeEx first waits for the base initialization and the AppStoreLink service together.
 * In the editor it then copies returnInEditor; otherwise it runs the Android or iOS check. On
 * other platforms state stays Unknown.
 */
using UnityEngine;
using System.Collections;

namespace TordeRel
{
	public class PiracyDetector : SingletonInitializationBehaviour<PiracyDetector>
	{
		public enum DetectionState
		{
			Unknown,
			NotPirated,
			PossiblyPirated,
			LikelyPirated
		}
		
		public DetectionState state { get; private set; }
		
		public DetectionState returnInEditor;
		
		public bool detectOn_iOS = true;
		
		public int iOS_J_a_i_l_BreakValue { get; private set; }
		public int iOS_StoreKitValidationError{ get; private set; }

		protected override IEnumerable AwakeEx ()
		{
			state = DetectionState.Unknown;
			
			// appStore must be set before DetectAndroid reads its platform, so both waits finish
			// first.
			yield return WaitAll (base.AwakeEx (), GetService(out appStore));
			
			if(Application.isEditor)
			{
				state = returnInEditor;
				yield break;
			}
			
			switch(Application.platform)
			{
				case RuntimePlatform.Android: yield return DetectAndroid (); break;
				case RuntimePlatform.IPhonePlayer: yield return Detect_iOS (); break;
			}
		}
		
		AppStoreLink appStore;

		protected IEnumerable DetectAndroid ()
		{
			// With the TestFairy SDK present, the check stops and state stays Unknown.
			if(TestfairyHelper.IsTestfairySDKPresent())
			{
				Debug.Log("Testfairy found");
				yield break;
			}

			string installerPackageName = string.Empty;
			// Stores other than Google Play and Amazon leave state unchanged.
			switch(appStore.platform)
			{
				case AppStoreLink.Platform.GooglePlayStore:
					if(installerPackageName != "com.android.vending")
						state = DetectionState.LikelyPirated;
					else
						state = DetectionState.NotPirated;				
					break;
				
				case AppStoreLink.Platform.Amazon:
					if(installerPackageName != "com.amazon.venezia")
						state = DetectionState.LikelyPirated;
					else
						state = DetectionState.NotPirated;				
					break;
			}
		}

		protected IEnumerable Detect_iOS ()
		{
			iOS_J_a_i_l_BreakValue = Get_J_a_i_l_b_r_e_a_k_Value();
			
			yield return GetStoreKitValidationValue();
			
			// A code of -2 ends the check with no verdict, so state stays Unknown.
			if(iOS_StoreKitValidationError == -2)
				yield break;
			
			// valid receipt
			if(iOS_StoreKitValidationError == -1)
			{
				Debug.Log("Valid StoreKitReceipt detected with jbvalue=" 
						+ iOS_J_a_i_l_BreakValue);
				state = DetectionState.NotPirated;
				yield break;
			}
			
			// no valid receipt
			state = DetectionState.LikelyPirated;
			bool isJailBroken = iOS_J_a_i_l_BreakValue > 0;
			Debug.Log("No valid StoreKitReceipt with jbvalue=" + iOS_J_a_i_l_BreakValue);

			switch((StoreKitValidation.ValidationError)iOS_StoreKitValidationError)
			{
			case StoreKitValidation.ValidationError.RECEIPTNOTPRESENT:
			case StoreKitValidation.ValidationError.OPENRECEIPTFAILED:
			case StoreKitValidation.ValidationError.BUNDLEVERSIONMISMATCH:
				// A missing, unopenable or version-mismatched receipt is lowered to
				// PossiblyPirated only when the jailbreak value is zero.
				if(!isJailBroken)
					state = DetectionState.PossiblyPirated;
				break;
			}
			
			// in all other cases state remains LikelyPirated
		}

		protected IEnumerable GetStoreKitValidationValue ()
		{
			iOS_StoreKitValidationError = -2;
			return null;
		}

		int Get_J_a_i_l_b_r_e_a_k_Value ()
		{
			int val = (int)StoreKitValidation.is_J_a_i_l_B_r_e_a_k ();
			// Doubling keeps the zero/nonzero meaning: a native result of 1 becomes 2, which the >
			// 0 test still counts as jailbroken.
			val <<= 1;
			return val;
		}		
	}
}
