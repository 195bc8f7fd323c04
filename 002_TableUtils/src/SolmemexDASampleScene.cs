/*
 * A Unity sample scene that demonstrates every ad type. Start initialises the plugin, then builds
 * each ad wrapper once and subscribes logging handlers. OnGUI draws six buttons that trigger the
 * wrappers, and app pause and resume stop and restart the banner. Escape shows the ending ad, and
 * OnDestroy unsubscribes handlers and tears down the ads before destroying the plugin. The ad
 * fields are shared by all of these and are null-checked before use.
 */
using UnityEngine;
using System;
using DraraVo;
using DraraVo.Banner;
using DraraVo.Common;
using DraraVo.Interstitial;
using DraraVo.PopupAd;
using DraraVo.NativeAd;
using DraraVo.OneSpot;

public class SolmemexDASampleScene : MonoBehaviour {

  private Banner bannerAd;
  private Interstitial interstitialAd;
  private PopupAd popupAd;
  private NativeAd nativeAd;
  private OneSpotAd oneSpotAd;

  /// <summary>
  /// Two columns at x 110 and 420 and three rows at y 10, 320 and 630, each 200 by 200 in IMGUI
  /// pixels from the top-left; for example, rectangle_6 covers x 420 to 620 and y 630 to 830.
  /// </summary>
  private Rect rectangle_1= new Rect(110, 10, 200, 200);
  private Rect rectangle_2= new Rect(420, 10, 200, 200);
  private Rect rectangle_3= new Rect(110, 320, 200, 200);
  private Rect rectangle_4= new Rect(420, 320, 200, 200);
  private Rect rectangle_5= new Rect(110, 630, 200, 200);
  private Rect rectangle_6= new Rect(420, 630, 200, 200);

  /// <summary>
  /// Five keys go to ad constructors in makeTestView, while the ending key is passed only when the
  /// ending ad is shown in Update.
  /// </summary>
  private string BANNER_SPOTKEY = "YOUR_BANNER_SPOTKEY";
  private string INTERSTITIAL_SPOTKEY = "YOUR_INTERSTITIAL_SPOTKEY";
  private string POPUP_SPOTKEY = "YOUR_POPUP_SPOTKEY";
  private string ENDING_SPOTKEY = "YOUR_ENDING_SPOTKEY";  
  private string NATIVE_SPOTKEY = "YOUR_NATIVE_SPOTKEY";
  private string ONESPOT_SPOTKEY = "YOUR_ONESPOT_SPOTKEY";
  
  void Awake(){
    Debug.Log("Awake");
    // Keeps this object and the ad wrappers it holds alive across scene loads, so OnDestroy runs
    // only when the object itself is destroyed or the app quits.
    DontDestroyOnLoad(transform.gameObject);
  }

  void Start () {
    Debug.Log("Start");
    // The plugin is initialised before makeTestView builds any ad object or sets the refresh time.
    DraraVoPlugin.init();
    makeTestView();
  }

  void OnDisable(){
    Debug.Log("OnDisable");
  }
  
  /// <summary>
  /// Each wrapper is created and subscribed only while its field is null, so a repeat call neither
  /// duplicates ads nor subscribes handlers twice. The three plugin delegates at the end are
  /// assigned with =, so a repeat call replaces them instead of adding to them.
  /// </summary>
  private void makeTestView(){

    if(bannerAd == null){
      // Set banner ads Spot Key *Required*
      bannerAd = new Banner(BANNER_SPOTKEY,Banner.GRAVITY_BOTTOM);
      // Set banner ads RefreshTime
      DraraVoPlugin.setRefreshTime(30);
      // Interface for Events that occur when the banner ads receive an ad successfully.
      bannerAd.OnBannerAdReceiveSuccess += OnBannerAdReceiveSuccess;
      // Interface for Events that occur when the banner ads receive an ad fails.
      bannerAd.OnBannerAdReceiveFailed += OnBannerAdReceiveFailed; 
    }
    
    if(interstitialAd == null){

      // Contact NORVIVIA Manager for Spot Key issued per Package.Required*
      interstitialAd = new Interstitial(INTERSTITIAL_SPOTKEY);
      
      // Interface for Events that occur when the Interstitial ads receive an ad successfully.
      interstitialAd.OnInterstitialReceiveSuccess += OnInterstitialReceiveSuccess;
      // Interface for Events that occur when the Interstitial ads receive an ad fails.
      interstitialAd.OnInterstitialReceiveFailed += OnInterstitialReceiveFailed;
      // Interface for Events that occur when the interstitial is closed.
      interstitialAd.OnInterstitialClosed += OnInterstitialClosed;
    }

    if(popupAd == null){
      
      popupAd = new PopupAd(POPUP_SPOTKEY);
      popupAd.OnPopupAdReceiveSuccess += OnPopupAdReceiveSuccess;
      popupAd.OnPopupAdReceiveFailed += OnPopupAdReceiveFailed;
      popupAd.OnPopupAdClosed += OnPopupAdClosed;

    }

    if(nativeAd == null){
      nativeAd = new NativeAd(NATIVE_SPOTKEY);
      nativeAd.OnNativeAdRequestSucceeded += OnNativeAdRequestSucceeded;
      nativeAd.OnNativeAdRequestFailed += OnNativeAdRequestFailed;
    }

    if(oneSpotAd == null){
      oneSpotAd = new OneSpotAd(ONESPOT_SPOTKEY);
      oneSpotAd.OnOneSpotAdReceiveSuccess += OnOnespotAdReceiveSuccess;
      oneSpotAd.OnOneSpotAdReceiveFailed += OnOneSpotAdReceiveFailed;
      oneSpotAd.OnOneSpotAdClosed += OnOneSpotAdClosed;
      oneSpotAd.OnVideoComplete += OnVideoComplete;
    }
    
    // Plain assignment replaces any handler set earlier for these static plugin callbacks.
    DraraVoPlugin.OnBtnClickListener = new DraraVoPlugin.onBtnClickListener(mOnBtnClickListener);
    DraraVoPlugin.OnEndingAdFailedToShow = new DraraVoPlugin.onEndingAdFailedToShow(mOnEndingAdFailedToShow);
    DraraVoPlugin.OnEndingAdShowed = new DraraVoPlugin.onEndingAdShowed(mOnEndingAdShowed);
    
  }

  /// <summary>
  /// OnGUI can run several times a frame, but GUI.Button returns true only for the click event
  /// itself, so each press triggers its action once.
  /// </summary>
  void OnGUI()
  {
    if (GUI.Button(rectangle_1, "showBanner"))
    {
      if(bannerAd != null)
      {
        bannerAd.startBannerAd();
      }
    }

    if (GUI.Button(rectangle_2, "showInterstitial"))
    {
      if(interstitialAd != null)
      {
        interstitialAd.showInterstitialAd() ;
      }
      
      /** the example for you to know that interstitial ad show over banner ad 
      *
      */
      bannerAd.setVisibility(true);
    }

    if (GUI.Button(rectangle_3, "showPopupAd"))
    {
      if(popupAd != null)
      {
        // No key is passed here because the popup wrapper received POPUP_SPOTKEY at construction.
        popupAd.showPopupAd() ;
      }
    }

    if (GUI.Button(rectangle_4, "showOneSpotAd"))
    {
      if(oneSpotAd != null)
      {
        oneSpotAd.showOneSpotAd() ;
      }
    }

    if (GUI.Button(rectangle_5, "LoadNativeAd"))
    {
      if(nativeAd != null)
      {
        // The load result comes back through OnNativeAdRequestSucceeded or
        // OnNativeAdRequestFailed, not from this call.
        nativeAd.loadAd() ;
      }
    }

    if (GUI.Button(rectangle_6, "ClickNativeAd"))
    {
      if(nativeAd != null)
      {
        nativeAd.clickAction() ;
      }
    }

  }

  /// <summary>
  /// True pauses the banner and false restarts it with the same call as the showBanner button, so
  /// resuming starts the banner even if that button was never pressed.
  /// </summary>
  void OnApplicationPause(bool pauseStatus) {
    Debug.Log("OnApplicationPause > pauseStatus : "+ pauseStatus );
    if (pauseStatus) {
      // app is paused, do app pausing tasks...
      if(bannerAd != null){         
        bannerAd.pauseBannerAd();
      }
    } else {
      // app resumed, check for save data, and do app resuming tasks...
      if(bannerAd != null){         
        bannerAd.startBannerAd();
      }
    }
  }
  
  void Update () {
    // GetKeyDown is true only in the frame the key goes down, so one press requests one ending ad.
    // Its outcome arrives through the OnEndingAdShowed or OnEndingAdFailedToShow delegates set in
    // makeTestView.
    if (Input.GetKeyDown (KeyCode.Escape)) {
      // Called when showing events after determining the Ending Ad to click the Back button on the device.
      DraraVoPlugin.showEndingAd(ENDING_SPOTKEY); 
    }
  }

  /// <summary>
  /// Handlers are removed so the ad wrappers stop calling into this destroyed component. The banner
  /// is stopped and the native ad is destroyed before the plugin itself.
  /// </summary>
  void OnDestroy()
  {
    /** Events handling */
    if(bannerAd != null){      
      bannerAd.OnBannerAdReceiveSuccess -= OnBannerAdReceiveSuccess;
      bannerAd.OnBannerAdReceiveFailed -= OnBannerAdReceiveFailed;
      // Call on the banner ads shutdown.
      bannerAd.stopBannerAd();
    }
    if(interstitialAd != null){      
      interstitialAd.OnInterstitialReceiveSuccess -= OnInterstitialReceiveSuccess;
      interstitialAd.OnInterstitialReceiveFailed -= OnInterstitialReceiveFailed;
      interstitialAd.OnInterstitialClosed -= OnInterstitialClosed;
    }
    if(popupAd != null){      
      popupAd.OnPopupAdReceiveSuccess -= OnPopupAdReceiveSuccess;
      popupAd.OnPopupAdReceiveFailed -= OnPopupAdReceiveFailed;
      popupAd.OnPopupAdClosed -= OnPopupAdClosed;
    }
    /** End handle Events handling */

    if(nativeAd != null){
      nativeAd.OnNativeAdRequestSucceeded -= OnNativeAdRequestSucceeded;
      nativeAd.OnNativeAdRequestFailed -= OnNativeAdRequestFailed;
      nativeAd.destroyAd();
    }

    // Runs last, after the per-ad cleanup above.
    DraraVoPlugin.destroy();
  }  
  
  /// <summary>
  /// Each handler below only logs. Its parameters must match the event it is subscribed to:
  /// EventArgs for success and closed events, ErrorResult for failures.
  /// </summary>
  public void OnBannerAdReceiveSuccess (object sender, EventArgs args){
    Debug.Log("OnBannerAdReceiveSuccess event received.");
  }

  public void OnBannerAdReceiveFailed (object sender, ErrorResult errorResult){
    Debug.Log("OnBannerAdReceiveFailed event received. > errorCode : " + errorResult.errorCode + ", erroMessage : " + errorResult.errorMessage);
  }
 
  public void OnInterstitialReceiveSuccess (object sender, EventArgs args){
    Debug.Log("OnInterstitialReceiveSuccess event received.");
  }
  
  public void OnInterstitialReceiveFailed  (object sender , ErrorResult errorResult){
    Debug.Log("OnInterstitialReceiveFailed event received. > errorCode : " + errorResult.errorCode + ", erroMessage : " + errorResult.errorMessage);
  }
  
  public void OnInterstitialClosed (object sender, EventArgs args){
    Debug.Log("OnInterstitialClosed event received.");
  }

  public void OnPopupAdReceiveSuccess (object sender, EventArgs args){
    Debug.Log("OnPopupAdReceiveSuccess event received.");
  }
  
  public void OnPopupAdReceiveFailed  (object sender , ErrorResult errorResult){
    Debug.Log("OnPopupAdReceiveFailed event received. > errorCode : " + errorResult.errorCode + ", erroMessage : " + errorResult.errorMessage);
  }
  
  public void OnPopupAdClosed (object sender, EventArgs args){
    Debug.Log("OnPopupAdClosed event received.");
  }

  public void OnOnespotAdReceiveSuccess (object sender, EventArgs args){
    Debug.Log("OnOnespotAdReceiveSuccess event received.");
  }
  
  public void OnOneSpotAdReceiveFailed  (object sender , ErrorResult errorResult){
    Debug.Log("OnOneSpotAdReceiveFailed event received. > errorCode : " + errorResult.errorCode + ", erroMessage : " + errorResult.errorMessage);
  }
  
  public void OnOneSpotAdClosed (object sender, EventArgs args){
    Debug.Log("OnOneSpotAdClosed event received.");
  }
  
  public void OnVideoComplete (object sender, EventArgs args){
    Debug.Log("OnVideoComplete event received.");
  }

  /// <summary>
  /// The finish flag is only logged; nothing here acts on it.
  /// </summary>
  public void mOnBtnClickListener(bool finish){
    Debug.Log("mOnBtnClickListener event received : " + finish);
  }
  public void mOnEndingAdShowed(){
    Debug.Log("mOnEndingAdShowed");
  }
  public void mOnEndingAdFailedToShow(){
    Debug.Log("mOnEndingAdFailedToShow");
  }

  /// <summary>
  /// The impression is reported right away on every successful load, through the wrapper field
  /// rather than through nativeModel, so it is skipped if the field has been cleared.
  /// </summary>
  public void OnNativeAdRequestSucceeded (object sender, NativeAdModel nativeModel){
    // When a native ad loading is successful, call with respect to an impression of the returned NativeModel.
    if(nativeAd != null){      
      nativeAd.impressionAction() ;
    }
  }

  public void OnNativeAdRequestFailed (object sender, ErrorResult errorResult){
    Debug.Log("OnNativeAdRequestFailed event received. > errorCode : " + errorResult.errorCode + ", erroMessage : " + errorResult.errorMessage);
  }

}
