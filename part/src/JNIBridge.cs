/*
 * The bridge to the phone's platform side, a component on the Game prefab. On Android every call
 * goes to the Java activity that IntroScene asks for the locale, through its static instance, the
 * same way IntroScene does. On every other platform it answers plainly: locale 0, the
 * market dialog and the purchase do nothing, and the battery level comes from SystemInfo. Nothing
 * here ever marks a product as bought: isProduct0Acquired is set only by the store's callback,
 * Game.SwitchToProductAcquired.
 */
using UnityEngine;

public class JNIBridge : MonoBehaviour {

	/// <summary>
	/// Set by Game.SwitchToProductAcquired when the store reports product 0 as bought; read by
	/// Menu and Monitor to drop the paygate and the trial.
	/// </summary>
	public bool isProduct0Acquired;

	/// <summary>
	/// Assigned only on Android, and used only on Android-guarded paths.
	/// </summary>
	private AndroidJavaClass jc;
	private AndroidJavaObject jo;

	/// <summary>
	/// Called by State in Awake, before the locale is read.
	/// </summary>
	public void Initialize(){
		if(Application.platform == RuntimePlatform.Android){
			jc = new AndroidJavaClass("com.syravia.babyphone.Babyphone");
			jo = jc.GetStatic<AndroidJavaObject>("instance");
		}
	}

	/// <summary>
	/// The language code of the phone; off Android, 0.
	/// </summary>
	public int GetMyLocale(){
		int l = 0;
		if(Application.platform == RuntimePlatform.Android){
			l = jo.Call<int>("getMyLocale");
		}
		return l;
	}

	/// <summary>
	/// Opens the store's rating dialog on Android; elsewhere nothing happens.
	/// </summary>
	public void ShowMarketDialog(){
		if(Application.platform == RuntimePlatform.Android){
			jo.Call("showMarketDialog");
		}
	}

	/// <summary>
	/// Starts the purchase of a product on Android; elsewhere nothing happens. A successful
	/// purchase comes back later through Game.SwitchToProductAcquired.
	/// </summary>
	public void BuyProduct(int id){
		if(Application.platform == RuntimePlatform.Android){
			jo.Call("buyProduct", id);
		}
	}

	/// <summary>
	/// Asks Java on Android. Elsewhere product 0 counts as bought only after the store callback
	/// set isProduct0Acquired, and any other product never does.
	/// </summary>
	public bool IsProductAcquired(int id){
		if(Application.platform == RuntimePlatform.Android){
			return jo.Call<bool>("isProductAcquired", id);
		}
		if(id == 0){
			return isProduct0Acquired;
		}
		return false;
	}

	/// <summary>
	/// Charge between 0 and 1.
	/// </summary>
	public float GetBatteryLevel(){
		if(Application.platform == RuntimePlatform.Android){
			return jo.Call<float>("getBatteryLevel");
		}
		return SystemInfo.batteryLevel;
	}
}
