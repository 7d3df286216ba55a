/*
 * Runs as a persistent game manager that owns the saved progress, the music and sound-effect
 * sources, and scene loading. The saved progress is a LevelPack written to fileName under the
 * persistent data path. Start builds the audio sources, loads or seeds the save file and keeps
 * this object alive across scene loads. From then on, most work arrives as events on
 * Events.instance, subscribed in OnEnable. Request events are answered with EVTSend, EVTCharacter
 * or EVTScore replies read from test, while menu actions change test, call Save and then broadcast
 * the new values. Scene changes go through LoadLevel and the Load coroutine, and store purchases
 * come back through StoreEvents.OnMarketPurchase into PurchaseSuccess.
 */
using System;
using System.Collections; 
using System.Collections.Generic;
using System.Xml.Serialization; 
using System.IO;

using UnityEngine; 

using Soomla;
using Soomla.Store;

[Serializable]
public class MLevel:MonoBehaviour{

	[SerializeField]
	public GameObject loadingScreen;
	
	[SerializeField]
	public AudioClip menuMusic;
	
	[SerializeField]
	public AudioClip forestMusic;
	
	[SerializeField]
	public AudioClip desertMusic;
	
	[SerializeField]
	public AudioClip snowMusic; 
	
	[SerializeField]
	public AudioClip buttonPress;
	
	[SerializeField]
	public AudioClip checkpoint;
	
	[SerializeField]
	public AudioClip getCarrot;
	
	[SerializeField]
	public AudioClip raisePaw;
	
	[SerializeField]
	public AudioClip raiseStar;
	
	[SerializeField]
	public AudioClip slam;
	
	[SerializeField]
	public AudioClip slide;
	
	[SerializeField]
	public AudioClip win;
	
	[SerializeField]
	public CharacterType defaultCharacter;
	
	/// <summary>
	/// When true, SetLevels unlocks every level, ProceedRequest reports every named level as
	/// completed, and a freshly seeded save starts with 50000 instead of initialMoneyAmount.
	/// </summary>
	[SerializeField]
	public bool unlockAllLevels;
	
	/// <summary>
	/// Starting total score written only when Start seeds a new save file; an existing file keeps
	/// its own total.
	/// </summary>
	[SerializeField]
	public int initialMoneyAmount;
	
	/// <summary>
	/// Opened by ATRateButton on Android; Windows player and editor builds open rateiOSURL instead.
	/// </summary>
	[SerializeField]
	public string rateAndroidURL = string.Empty;
	
	[SerializeField]
	public string rateiOSURL = string.Empty;
		
	[SerializeField]
	public string moreGamesAndroidURL = string.Empty;
	
	[SerializeField]
	public string moreGamesiOSURL = string.Empty;
	
	/// <summary>
	/// Set while the Load coroutine runs; a Load started meanwhile exits at once, so that request
	/// is dropped rather than queued.
	/// </summary>
	private bool loading; 
	/// <summary>
	/// Empty until Start sets it to the persistent data path plus "/xml"; every Save and Load joins
	/// it with fileName.
	/// </summary>
	private string path = string.Empty;
	private string fileName = @"levelsData.xml";
	/// <summary>
	/// Menu controller state captured by LoadLevel when leaving scene "00_00" and written back by
	/// Load on return; ATLoadShop overwrites it so the menu reopens on the shop.
	/// </summary>
	private MenuState currentMS = MenuState.MSNone;
	private MenuState previosMS = MenuState.MSNone;
	private bool canProceedLoad = true;
	/// <summary>
	/// True only for the first Load call, which loads an interstitial ad and waits 3 seconds before
	/// doing anything else.
	/// </summary>
	private bool initialLoad = true;
	private AudioSource musicSource;
	private AudioSource effectClick;
	private AudioSource effectCheckpoint;
	private AudioSource effectRaiseCarrot;
	private AudioSource effectRaisePow;
	private AudioSource effectRaiseStar;
	private AudioSource effectSlam;
	private AudioSource effectSlide;
	private AudioSource effectwin;
	private int currentMLevelPack;
	private int currentMLevelScreen;
	/// <summary>
	/// Records that a pause menu is open; ATPause clears it if the tagged pause object has since
	/// been destroyed.
	/// </summary>
	private bool pauseHitted;
	private bool restoreMenuState;
	/// <summary>
	/// Gate for ATPause: set on DieType.Start and ATResume, cleared by ProceedRestart and by every
	/// Load, so pausing is refused until a run has started.
	/// </summary>
	private bool canProceedPause;
	
	public int currentLevelPack;
	 
	/// <summary>
	/// In-memory save data shared by every handler; handlers mutate it, then call Save so the XML
	/// file matches.
	/// </summary>
	public LevelPack test;
	
	/// <summary>
	/// Hold the objects hidden while the shop overlay is open, because FindGameObjectsWithTag does
	/// not return inactive objects and could not find them again to re-activate.
	/// </summary>
	private GameObject[] looseTemp;
	private GameObject[] cameraTemp;
	private GameObject[] winTemp;
	
	//==================================
	//			EventListeners
	void OnEnable(){
		// Every listener added here is removed in OnDisable; a handler left out of either list
		// would keep firing or never fire.
		Events.instance.AddListener<EVTLevelComplete>(this.ProceedLevelComplete);
		Events.instance.AddListener<EVTMenu>(this.ProceedAction);
		Events.instance.AddListener<EVTCharacter>(this.ProceedCharacter);
		Events.instance.AddListener<EVTLoadLevel>(this.LoadLevel);
		Events.instance.AddListener<EVTExecutionOrder>(this.ProceedExecutionOrder);
		Events.instance.AddListener<EVTRequest>(this.ProceedRequest);
		Events.instance.AddListener<EVTSend>(this.ProceedSend);
		Events.instance.AddListener<EVTDie>(this.ProceedDie);
		Events.instance.AddListener<EVTTakeCurrency>(this.ProceedCurrency);
		Events.instance.AddListener<EVTRestart>(this.ProceedRestart);
		Events.instance.AddListener<EVTScore>(this.ProceedScore);
	
		StoreEvents.OnMarketPurchase += PurchaseSuccess;
	}
	
	void OnDisable(){
		Events.instance.RemoveListener<EVTLevelComplete>(this.ProceedLevelComplete);
		Events.instance.RemoveListener<EVTMenu>(this.ProceedAction);
		// Saving on disable writes any change that was only made in memory, such as the portal
		// decrement in ATPortalProceed.
		test.Save(path+@"/"+fileName);
		Events.instance.RemoveListener<EVTCharacter>(this.ProceedCharacter);
		Events.instance.RemoveListener<EVTLoadLevel>(this.LoadLevel);
		Events.instance.RemoveListener<EVTExecutionOrder>(this.ProceedExecutionOrder);
		Events.instance.RemoveListener<EVTRequest>(this.ProceedRequest);
		Events.instance.RemoveListener<EVTSend>(this.ProceedSend);
		Events.instance.RemoveListener<EVTDie>(this.ProceedDie);
		Events.instance.RemoveListener<EVTTakeCurrency>(this.ProceedCurrency);
		Events.instance.RemoveListener<EVTRestart>(this.ProceedRestart);
		Events.instance.RemoveListener<EVTScore>(this.ProceedScore);
		
		StoreEvents.OnMarketPurchase -= PurchaseSuccess;
	}
	
	/// <summary>
	/// Called by Soomla after a market purchase. A pack is matched on either ItemId or ID, and its
	/// carrot amount is added to totalScore. Every pack above 1000 also turns ads off, saves and
	/// disables AdmobAd. The 1000 pack only changes the in-memory total, which reaches disk with
	/// the next Save.
	/// </summary>
	void PurchaseSuccess(PurchasableVirtualItem pvi, string payload, Dictionary<string, string> extra)
    {
		if (pvi.ItemId.Equals(@"carrots_1000") || pvi.ID.Equals(@"carrots_1000")){
			test.totalScore+=1000;
		}else if(pvi.ItemId.Equals(@"carrots_3000") || pvi.ID.Equals(@"carrots_3000")){
			test.totalScore+=3000;
			test.showAd = false;
			test.Save(path+@"/"+fileName);
			AdmobAd.Instance().DisableAd();
		}else if(pvi.ItemId.Equals(@"carrots_7000") || pvi.ID.Equals(@"carrots_7000")){
			test.totalScore+=7000;
			test.showAd = false;
			test.Save(path+@"/"+fileName);
			AdmobAd.Instance().DisableAd();
		}else if(pvi.ItemId.Equals(@"carrots_15000") || pvi.ID.Equals(@"carrots_15000")){
			test.totalScore+=15000;
			test.showAd = false;
			test.Save(path+@"/"+fileName);
			AdmobAd.Instance().DisableAd();
		}else if(pvi.ItemId.Equals(@"carrots_45000") || pvi.ID.Equals(@"carrots_45000")){
			test.totalScore+=45000;
			test.showAd = false;
			test.Save(path+@"/"+fileName);
			AdmobAd.Instance().DisableAd();
		}else if(pvi.ItemId.Equals(@"carrots_95000") || pvi.ID.Equals(@"carrots_95000")){
			test.totalScore+=95000;
			test.showAd = false;
			test.Save(path+@"/"+fileName);
			AdmobAd.Instance().DisableAd();
		}else{
			test.totalScore--; 
		}
		 
		// Broadcast with id -1 so any listener showing the total refreshes, not just one
		// requester.
		Events.instance.Raise(new EVTSend(SendRequestType.SRTTotalScore, -1, test.totalScore));
    }
	
	/// <summary>
	/// A restart blocks pausing until the next DieType.Start and stops the looping slide sound,
	/// which would otherwise keep playing into the new run.
	/// </summary>
	void ProceedRestart(EVTRestart e){
		canProceedPause = false;
		pauseHitted = false;
		effectSlide.Stop();
	}
	
	/// <summary>
	/// CSOActive plays the carrot pickup sound and CSOGold plays the paw sound; any other currency
	/// type is silent.
	/// </summary>
	void ProceedCurrency(EVTTakeCurrency e){
		switch(e.takenType){
			case CurrencyShowOption.CSOActive: StartCoroutine(PlayEffect(EffectType.ETGetCarrot));
											break;
			
			case CurrencyShowOption.CSOGold: StartCoroutine(PlayEffect(EffectType.ETGetPow));
											break;
		}
	}
	
	/// <summary>
	/// DieType.Finish stops the level music before the win jingle so the two do not overlap;
	/// DieType.Start is the only case that enables pausing.
	/// </summary>
	void ProceedDie(EVTDie e){
		switch(e.dieType){
			case DieType.CheckPoint: StartCoroutine(PlayEffect(EffectType.ETCheckPoint));
									break;
									
			case DieType.PushBack: StartCoroutine(PlayEffect(EffectType.ETSlam));
									break;
			
			case DieType.Horizontal: StartCoroutine(PlayEffect(EffectType.ETSlam));
									break;						
			
			case DieType.Finish: musicSource.Stop();
								 StartCoroutine(PlayEffect(EffectType.ETWin));
								break;
								
			case DieType.Start: canProceedPause = true;
								break;						
		}
	}
	
	/// <summary>
	/// Returns on the first step if effects are disabled, reading the saved flag on every call so
	/// ATSoundEffects takes effect at once. Stop before Play restarts a clip from its beginning, so
	/// rapid repeat events retrigger the sound instead of being ignored. With no yield before the
	/// switch, StartCoroutine plays the sound in the same frame.
	/// </summary>
	System.Collections.IEnumerator PlayEffect(EffectType et){
		if(!test.soundEffectsEnabled){	
			yield break;
		}	
		switch(et){
			case EffectType.ETButton: effectClick.Stop();
									 effectClick.Play();
									 break;
									 
			case EffectType.ETCheckPoint: effectCheckpoint.Stop();
										 effectCheckpoint.Play();
										 break;
											 
			case EffectType.ETGetCarrot: effectRaiseCarrot.Stop();
										effectRaiseCarrot.Play();
										break;
									
			case EffectType.ETGetPow: effectRaisePow.Stop();
									 effectRaisePow.Play();
									 break;
									 
			case EffectType.ETGetStar: effectRaiseStar.Stop();
									  effectRaiseStar.Play();
									  break;
								
			case EffectType.ETSlam: effectSlam.Stop();
								   effectSlam.Play();
								   break;
							
			case EffectType.ETSlide: effectSlide.Stop();
									effectSlide.Play();
									break;
						
			case EffectType.ETWin: effectwin.Stop();
								   effectwin.Play();
								   break;
		}	
		yield break;
	}
	
	/// <summary>
	/// Called when the pause menu opens so no effect, including the looping slide, keeps sounding
	/// behind it.
	/// </summary>
	void PauseAllEffects(){
		effectClick.Stop();
		effectCheckpoint.Stop();
		effectRaiseCarrot.Stop();
		effectRaisePow.Stop();
		effectRaiseStar.Stop();
		effectSlam.Stop();
		effectSlide.Stop();
		effectwin.Stop();
	}
	
	void ResumeAllEffects(){
	}
	
	/// <summary>
	/// Answers EVTRequest by reading test and raising an EVTSend with the same type, echoing e.id
	/// so the requester can recognise its reply. SRTSelectedCharacter is answered with an
	/// EVTCharacter instead.
	/// </summary>
	void ProceedRequest(EVTRequest e){
		switch(e.type){
			case SendRequestType.SRTNoADS: Events.instance.Raise(new EVTSend(SendRequestType.SRTNoADS, -1, 0, 0, test.showAd));
										break;
			// A null name sends nothing, and a name not found in levels sends nothing either; the
			// reply carries true for every listed level when unlockAllLevels is set, otherwise
			// that level's completed flag.
			case SendRequestType.SRTLevelComplete: 
										if(e._string!=null){
											foreach(Level lvl in test.levels){
												if(lvl.name.Equals(e._string)){
													if(unlockAllLevels){
														Events.instance.Raise(new EVTSend(SendRequestType.SRTLevelComplete, -1, 0, 0, true, e._string));
													}else{
														Events.instance.Raise(new EVTSend(SendRequestType.SRTLevelComplete, 
																-1, 0, 0, lvl.completed, e._string));
													}
												}
											}
										}
										break;
			case SendRequestType.SRTRabbitActive:
										Events.instance.Raise(new EVTSend(SendRequestType.SRTRabbitActive, e.id, 0, 0, test.rabbitActive));
										break;
			case SendRequestType.SRTGirlActive:
										Events.instance.Raise(new EVTSend(SendRequestType.SRTGirlActive, e.id, 0, 0, test.girlActive));
										break;
			case SendRequestType.SRTGrannyActive:
										Events.instance.Raise(new EVTSend(SendRequestType.SRTGrannyActive, e.id, 0, 0, test.grannyActive));
										break;
			case SendRequestType.SRTDogActive:
										Events.instance.Raise(new EVTSend(SendRequestType.SRTDogActive, e.id, 0, 0, test.dogActive));
										break;
			case SendRequestType.SRTBottlesCount:
										Events.instance.Raise(new EVTSend(SendRequestType.SRTBottlesCount, e.id, test.bottlesCount));
										break;
			case SendRequestType.SRTPortalsCount:
										Events.instance.Raise(new EVTSend(SendRequestType.SRTPortalsCount, e.id, test.portalsCount));
										break;
			case SendRequestType.SRTMagnetsCount:
										Events.instance.Raise(new EVTSend(SendRequestType.SRTMagnetsCount, e.id, test.magnetsCount));
										break;
			case SendRequestType.SRTStartsCount:
										Events.instance.Raise(new EVTSend(SendRequestType.SRTStartsCount, e.id, test.starsCount));
										break;
			case SendRequestType.SRTTotalScore:
										Events.instance.Raise(new EVTSend(SendRequestType.SRTTotalScore, e.id, test.totalScore));
										break;
			
			case SendRequestType.SRTSoundEffects:
										Events.instance.Raise(new EVTSend(SendRequestType.SRTSoundEffects, e.id, 0, 0, test.soundEffectsEnabled));
										break;
											
			case SendRequestType.SRTMusic:
										Events.instance.Raise(new EVTSend(SendRequestType.SRTMusic, e.id, 0, 0, test.musicEnabled));
										break;
			// Every level whose name matches gets a reply carrying its stored score; an unknown
			// name gets no reply.
			case SendRequestType.SRTHighScoreOfLevelWithName:
										foreach(Level lvl in test.levels){
											if(lvl.name.Equals(e._string)){
												Events.instance.Raise(new EVTSend(SendRequestType.SRTHighScoreOfLevelWithName, 
														e.id, lvl.score, 0, false, e._string));
											}
										}
										break;
			case SendRequestType.SRTSelectedCharacter:
										Events.instance.Raise(new EVTCharacter(SendType.STSend, test.selectedCharacter));
										break;
		}
	}
	
	/// <summary>
	/// Only carrots collected on a level are handled: e._int is added to the total and saved at
	/// once, so a crash later in the run keeps them.
	/// </summary>
	void ProceedSend(EVTSend e){
		switch (e.type){
		case SendRequestType.SRTCarrotsTakenOnLevel: test.totalScore = test.totalScore + e._int;
													 test.Save(path+@"/"+fileName);
													 break;
													
		}		
	}
	
	void ProceedExecutionOrder(EVTExecutionOrder e){
		switch(e.type){
			// The splash is destroyed as soon as the camera reports it is placed. EOSplashDeleted,
			// raised here or by Load's timeout, is what starts the music in the next case.
			case ExecutionOrderEventType.EOCameraPlaced: 
										GameObject spl = GameObject.Find("!!!SplashScreen");
										if(spl!=null){
											Destroy(spl);
											Events.instance.Raise(new EVTExecutionOrder(ExecutionOrderEventType.EOSplashDeleted));
										}
									break;
									
			case ExecutionOrderEventType.EOSplashDeleted: musicSource.Play();
														break;
			
			case ExecutionOrderEventType.EOTCanProceedLoad: Debug.Log(@"can proceed level load");
														canProceedLoad = true;
														break;
																			
		}
	}
	
	/// <summary>
	/// Before leaving the menu scene "00_00", the menu controller's state, pack and page are
	/// snapshotted, and restoreMenuState is set. Load writes them back after the menu scene is
	/// loaded again.
	/// </summary>
	void LoadLevel(EVTLoadLevel e){
		if(Application.loadedLevelName.Equals(@"00_00")){
			GameObject menu = GameObject.Find(@"!!!MenuController");
			if(menu!=null){
				currentMS = menu.GetComponent<SCMenuController>().currentState;
				previosMS = menu.GetComponent<SCMenuController>().previosState;
				currentMLevelPack = menu.GetComponent<SCMenuController>().currentLevelPack;
				currentMLevelScreen = menu.GetComponent<SCMenuController>().currentLevelPage;
				restoreMenuState = true;
			}
		}
		StartCoroutine(Load(e.levelName, e.additive));
	}
	
	void ProceedCharacter(EVTCharacter e){
		switch (e.sendType){
		// Replies only once test exists; before Start has run, a request goes unanswered.
		case SendType.STRequest:	if(test!=null){
										Events.instance.Raise(new EVTCharacter(SendType.STSend, test.selectedCharacter));
									}
									break;
								
		}
	}
	
	void ProceedScore(EVTScore e){
		switch (e.scoreType){
		// Replies for the first matching level and returns; if no level matches, no EVTScore is
		// sent.
		case ScoreType.STHighScoreRequest: 
								foreach(Level lvl in test.levels){
									if(lvl.name.Equals(e.levelName)){
										Events.instance.Raise(new EVTScore(ScoreType.STHighScoreSend, lvl.name, lvl.score));
										return;
									}
								}
								break;
		case ScoreType.STTotalScoreRequest:
								// Loads the save from disk when a total is requested before test
								// has been created, and replies only if data is then available.
								if((test==null)&&File.Exists(path+@"/"+fileName)){
									test = LevelPack.Load(path+@"/"+fileName);
								}
								if(test!=null){
									Events.instance.Raise(new EVTScore(ScoreType.STTotalScoreSend, string.Empty, test.totalScore));
								}
								break;
		}
	}
	
	void ProceedAction(EVTMenu e){
		switch(e.whatHappens){
			
			// Android and iPhone builds log an analytics event and open their own URL. Windows
			// player and editor open the iOS URL without logging, and any other platform does
			// nothing.
			case ActionType.ATRateButton: if(Application.platform == RuntimePlatform.Android){
											CountlyManager.Emit(@"Rate_Android", 1L);
											Application.OpenURL(rateAndroidURL);
										}else if(Application.platform == RuntimePlatform.IPhonePlayer){
											CountlyManager.Emit(@"Rate_iOS", 1L);
											Application.OpenURL(rateiOSURL);
										}else if(Application.platform == RuntimePlatform.WindowsPlayer){
											Application.OpenURL(rateiOSURL);
										}else if(Application.platform == RuntimePlatform.WindowsEditor){
											Application.OpenURL(rateiOSURL);
										}
										break;
										
			
			case ActionType.ATMoreGamesButton: if(Application.platform == RuntimePlatform.Android){
												CountlyManager.Emit(@"MoreGames_Android", 1L);
												Application.OpenURL(moreGamesAndroidURL); 
											}else if(Application.platform == RuntimePlatform.IPhonePlayer){
												CountlyManager.Emit(@"MoreGames_iPhone", 1L);
												Application.OpenURL(moreGamesiOSURL);
											}else if(Application.platform == RuntimePlatform.WindowsPlayer){
												Application.OpenURL(moreGamesiOSURL);
											}else if(Application.platform == RuntimePlatform.WindowsEditor){
												Application.OpenURL(moreGamesiOSURL);
											}
											break;
											
			// Only starts the store purchase; currency is granted later in PurchaseSuccess when
			// the market confirms it. Any exception from the store call is swallowed, so a failed
			// start leaves totals unchanged.
			case ActionType.ATBuy1000: try{
											CountlyManager.Emit(@"carrots_1000", 1L);
											StoreInventory.BuyItem(@"carrots_1000");
										} catch(System.Exception){
										
										}	
										break;
			case ActionType.ATBuy3000: try{
											CountlyManager.Emit(@"carrots_3000", 1L);
											StoreInventory.BuyItem(@"carrots_3000");
										} catch(System.Exception){
										
										}	
										break;							
			case ActionType.ATBuy7000: try{
											CountlyManager.Emit(@"carrots_7000", 1L);
											StoreInventory.BuyItem(@"carrots_7000");
										} catch(System.Exception){
										
										}	
										break;
			case ActionType.ATBuy15000: try{
											CountlyManager.Emit(@"carrots_15000", 1L);
											StoreInventory.BuyItem(@"carrots_15000");
										} catch(System.Exception){
										
										}	
										break;
			case ActionType.ATBuy45000: try{
											CountlyManager.Emit(@"carrots_45000", 1L);
											StoreInventory.BuyItem(@"carrots_45000");
										} catch(System.Exception){
										
										}	
										break;
			case ActionType.ATBuy95000: try{
											CountlyManager.Emit(@"carrots_95000", 1L);
											StoreInventory.BuyItem(@"carrots_95000");
										} catch(System.Exception){
										
										}	
										break;
			// Closes the shop overlay and re-activates the camera buttons and lose or win menu
			// objects that ATLooseAdditive or ATWinAdditive hid. The cached arrays are used when
			// present, because inactive objects cannot be found by tag.
			case ActionType.ATBackAdditive: GameObject add = GameObject.Find(@"!!!ShopAdditiveRoot");
											if(add!=null){
												Destroy(add);
											}
											
											
											if(cameraTemp==null){
												cameraTemp = GameObject.FindGameObjectsWithTag(@"CameraButtons");
											}
											
											if(looseTemp==null){
												looseTemp = GameObject.FindGameObjectsWithTag(@"LooseMenuObjects");
											}
											
											if(winTemp==null){
												winTemp = GameObject.FindGameObjectsWithTag(@"WinMenuObjects");
											}
											
											
											
											
											if(cameraTemp!=null){
												foreach(GameObject go in cameraTemp){
													if(go!=null){
														go.SetActive(true);
													}
												}
												
												cameraTemp = null;
											}
											
											if(looseTemp!=null){
												foreach(GameObject go in looseTemp){
													// The banner is put back at scale 1 with its
													// Animator off, so it reappears fully shown instead
													// of replaying its entrance animation.
													if((go!=null)&&(go.name.Equals(@"!!!LooseMenuBanner"))){
														if(go.GetComponent<Animator>()!=null){
															go.GetComponent<Animator>().enabled = false;
														}
														go.transform.localScale = new Vector3(1f, 1f, 1f);
													}								
													
													if(go!=null){
														go.SetActive(true);
													}
												}
												
												// Clearing the cache makes the next shop visit
												// search for the objects afresh.
												looseTemp = null;
											}
											
											if(winTemp!=null){
												foreach(GameObject go in winTemp){
													if((go!=null)&&(go.name.Equals(@"!!!WinMenuBanner"))){
														if(go.GetComponent<Animator>()!=null){
															go.GetComponent<Animator>().enabled = false;
														}
														go.transform.localScale = new Vector3(1f, 1f, 1f);
													}
													
													if(go!=null){
														go.SetActive(true);
													}
												}
												
												winTemp = null;
											}
											
											// Counts are re-broadcast because the shop may have
											// changed them while the overlay was open.
											Events.instance.Raise(new EVTSend(SendRequestType.SRTBottlesCount, -1, test.bottlesCount));
											Events.instance.Raise(new EVTSend(SendRequestType.SRTMagnetsCount, -1, test.magnetsCount));
											Events.instance.Raise(new EVTSend(SendRequestType.SRTPortalsCount, -1, test.portalsCount));
											Events.instance.Raise(new EVTSend(SendRequestType.SRTStartsCount, -1, test.starsCount));
											break;			
			
			// Hides the lose screen and camera buttons and keeps references to them, then loads
			// the shop scene additively on top; ATBackAdditive reverses this.
			case ActionType.ATLooseAdditive: CountlyManager.Emit(@"Shop_At_LooseScreen", 1L);
											if(cameraTemp==null){
												cameraTemp = GameObject.FindGameObjectsWithTag(@"CameraButtons");
											}
											
											if(looseTemp==null){
												looseTemp = GameObject.FindGameObjectsWithTag(@"LooseMenuObjects");
											}
											
											if(cameraTemp!=null){
												foreach(GameObject go in cameraTemp){
													if(go!=null){
														go.SetActive(false);
													}
												}
											}
											
											if(looseTemp!=null){
												foreach(GameObject go in looseTemp){
													if(go!=null){
														go.SetActive(false);
													}
												}
											}
											Events.instance.Raise(new EVTLoadLevel(@"shop_additive", true));
											break;
			
			case ActionType.ATWinAdditive: CountlyManager.Emit(@"Shop_At_WinScreen", 1L);
											if(cameraTemp==null){
												cameraTemp = GameObject.FindGameObjectsWithTag(@"CameraButtons");
											}
											
											if(winTemp==null){
												winTemp = GameObject.FindGameObjectsWithTag(@"WinMenuObjects");
											}
											
											if(cameraTemp!=null){
												foreach(GameObject go in cameraTemp){
													if(go!=null){
														go.SetActive(false);
													}
												}
											}
											
											if(winTemp!=null){
												foreach(GameObject go in winTemp){
													if(go!=null){
														go.SetActive(false);
													}
												}
											}
											Events.instance.Raise(new EVTLoadLevel(@"shop_additive", true));										
											break;	
			
			// Each character purchase spends carrots only when the total covers the price: 1000
			// for the girl or rabbit, 2000 for the granny and 3000 for the dog. With too few
			// carrots nothing happens. After the purchase, all four ownership flags and the
			// selected character are re-broadcast so the shop redraws every character button.
			case ActionType.ATBuyGigl: 	if(test.totalScore>=1000){
											CountlyManager.Emit(@"Gril_Purchase", 1L);
											test.totalScore = test.totalScore - 1000;
											test.girlActive = true;
											test.Save(path+@"/"+fileName);
											
											Events.instance.Raise(new EVTSend(SendRequestType.SRTTotalScore, -1, test.totalScore));
											Events.instance.Raise(new EVTSend(SendRequestType.SRTDogActive, -1, 0, 0, test.dogActive));
											Events.instance.Raise(new EVTSend(SendRequestType.SRTRabbitActive, -1, 0, 0, test.rabbitActive));
											Events.instance.Raise(new EVTSend(SendRequestType.SRTGrannyActive, -1, 0, 0, test.grannyActive));
											Events.instance.Raise(new EVTSend(SendRequestType.SRTGirlActive, -1, 0, 0, test.girlActive));
											Events.instance.Raise(new EVTRequest(SendRequestType.SRTSelectedCharacter));
										}
										break;
										
			case ActionType.ATBuyRabbit: if(test.totalScore>=1000){
											CountlyManager.Emit(@"Rabbit_Purchase", 1L);
											test.totalScore = test.totalScore - 1000;
											test.rabbitActive = true;
											test.Save(path+@"/"+fileName);
											
											Events.instance.Raise(new EVTSend(SendRequestType.SRTTotalScore, -1, test.totalScore));
											Events.instance.Raise(new EVTSend(SendRequestType.SRTDogActive, -1, 0, 0, test.dogActive));
											Events.instance.Raise(new EVTSend(SendRequestType.SRTRabbitActive, -1, 0, 0, test.rabbitActive));
											Events.instance.Raise(new EVTSend(SendRequestType.SRTGrannyActive, -1, 0, 0, test.grannyActive));
											Events.instance.Raise(new EVTSend(SendRequestType.SRTGirlActive, -1, 0, 0, test.girlActive));
											Events.instance.Raise(new EVTRequest(SendRequestType.SRTSelectedCharacter));
										}
										break;
										
			case ActionType.ATBuyGranny: if(test.totalScore>=2000){
											CountlyManager.Emit(@"Granny_Purchase", 1L);
											test.totalScore = test.totalScore - 2000;
											test.grannyActive = true;
											test.Save(path+@"/"+fileName);
											
											Events.instance.Raise(new EVTSend(SendRequestType.SRTTotalScore, -1, test.totalScore));
											Events.instance.Raise(new EVTSend(SendRequestType.SRTDogActive, -1, 0, 0, test.dogActive));
											Events.instance.Raise(new EVTSend(SendRequestType.SRTRabbitActive, -1, 0, 0, test.rabbitActive));
											Events.instance.Raise(new EVTSend(SendRequestType.SRTGrannyActive, -1, 0, 0, test.grannyActive));
											Events.instance.Raise(new EVTSend(SendRequestType.SRTGirlActive, -1, 0, 0, test.girlActive));
											Events.instance.Raise(new EVTRequest(SendRequestType.SRTSelectedCharacter));
										}
										break;
																
			case ActionType.ATBuyDog: 	if(test.totalScore>=3000){
											CountlyManager.Emit(@"Dog_Purchase", 1L);
											test.totalScore = test.totalScore - 3000;
											test.dogActive = true;
											test.Save(path+@"/"+fileName);
											
											Events.instance.Raise(new EVTSend(SendRequestType.SRTTotalScore, -1, test.totalScore));
											Events.instance.Raise(new EVTSend(SendRequestType.SRTDogActive, -1, 0, 0, test.dogActive));
											Events.instance.Raise(new EVTSend(SendRequestType.SRTRabbitActive, -1, 0, 0, test.rabbitActive));
											Events.instance.Raise(new EVTSend(SendRequestType.SRTGrannyActive, -1, 0, 0, test.grannyActive));
											Events.instance.Raise(new EVTSend(SendRequestType.SRTGirlActive, -1, 0, 0, test.girlActive));
											Events.instance.Raise(new EVTRequest(SendRequestType.SRTSelectedCharacter));
										}
										break;										
				
			
			// A consumable purchase needs enough carrots and a count below 90, since count + 10
			// must stay under 100. For example, 89 stars gives 99 < 100, so the buy goes through
			// and leaves 90; at 90, the check 100 < 100 fails.
			case ActionType.ATBuyStar: if((test.totalScore>=500)&&((test.starsCount+10)<100)){
											CountlyManager.Emit(@"ATBuyStar", 1L);
											test.totalScore = test.totalScore - 500;
											test.starsCount = test.starsCount + 1;
											test.Save(path+@"/"+fileName);
											
											Events.instance.Raise(new EVTSend(SendRequestType.SRTTotalScore, -1, test.totalScore));
											Events.instance.Raise(new EVTSend(SendRequestType.SRTStartsCount, -1, test.starsCount));
										}
										break;
											
			case ActionType.ATBuyPortal: if((test.totalScore>=1000)&&((test.portalsCount+10)<100)){
											CountlyManager.Emit(@"ATBuyPortal", 1L);
											test.totalScore = test.totalScore - 1000;
											test.portalsCount = test.portalsCount + 1;
											test.Save(path+@"/"+fileName);
											
											Events.instance.Raise(new EVTSend(SendRequestType.SRTTotalScore, -1, test.totalScore));
											Events.instance.Raise(new EVTSend(SendRequestType.SRTPortalsCount, -1, test.portalsCount));
										}
										break;
										
			// Only checks stock: ATApplyMagnet is raised when at least one magnet is left, and the
			// magnet is deducted later on ATMagnetProceed, so a check with no later proceed costs
			// nothing.
			case ActionType.TACheckMagnetCount:  if(test.magnetsCount>0){
													Events.instance.Raise(new EVTMenu(ActionType.ATApplyMagnet));
												}
												break;
										
			case ActionType.ATMagnetProceed: test.magnetsCount--;
												test.Save(path+@"/"+fileName);
												Events.instance.Raise(new EVTSend(SendRequestType.SRTMagnetsCount, -1, test.magnetsCount));
												break;
												
			case ActionType.ATCheckBottleCount: if(test.bottlesCount>0){
													Events.instance.Raise(new EVTMenu(ActionType.ATApplyBottle));
												}
												break;
												
			case ActionType.ATBottleProceed: test.bottlesCount--;
												test.Save(path+@"/"+fileName);
												Events.instance.Raise(new EVTSend(SendRequestType.SRTBottlesCount, -1, test.bottlesCount));
												break;
			
			case ActionType.ATCheckPortalCount: if(test.portalsCount>0){
														Events.instance.Raise(new EVTMenu(ActionType.ATApplyPortal));
												}
												break;
			
			// Gives back a portal and saves, undoing an earlier ATPortalProceed.
			case ActionType.ATPortalFail: test.portalsCount++;
											test.Save(path+@"/"+fileName);
											Events.instance.Raise(new EVTSend(SendRequestType.SRTPortalsCount, -1, test.portalsCount));
											break;										
			
			case ActionType.ATPortalProceed: test.portalsCount--;
											Events.instance.Raise(new EVTSend(SendRequestType.SRTPortalsCount, -1, test.portalsCount));
											break;
			
			case ActionType.ATBuyMagnet: if((test.totalScore>=2000)&&((test.magnetsCount+10)<100)){
											CountlyManager.Emit(@"ATBuyMagnet", 1L);
											test.totalScore = test.totalScore - 2000;
											test.magnetsCount = test.magnetsCount + 1;
											test.Save(path+@"/"+fileName);
											
											Events.instance.Raise(new EVTSend(SendRequestType.SRTTotalScore, -1, test.totalScore));
											Events.instance.Raise(new EVTSend(SendRequestType.SRTMagnetsCount, -1, test.magnetsCount));
										}
										break;
										
			case ActionType.ATBuyBottle: if((test.totalScore>=3000)&&((test.bottlesCount+10)<100)){
											CountlyManager.Emit(@"ATBuyBottle", 1L);
											test.totalScore = test.totalScore - 3000;
											test.bottlesCount = test.bottlesCount + 1;
											test.Save(path+@"/"+fileName);
											
											
											Events.instance.Raise(new EVTSend(SendRequestType.SRTTotalScore, -1, test.totalScore));
											Events.instance.Raise(new EVTSend(SendRequestType.SRTBottlesCount, -1, test.bottlesCount));
										}
										break;
			
			case ActionType.ATSoundEffects: test.soundEffectsEnabled = !test.soundEffectsEnabled;
											test.Save(path+@"/"+fileName);
											Events.instance.Raise(new EVTSend(SendRequestType.SRTSoundEffects, -1, 0, 0, test.soundEffectsEnabled));
											break;
											
			// Music is muted through volume rather than stopped, so the source keeps playing and
			// turning music back on resumes it at the current position.
			case ActionType.ATMusic: test.musicEnabled = !test.musicEnabled;
									test.Save(path+@"/"+fileName);
									Events.instance.Raise(new EVTSend(SendRequestType.SRTMusic, -1, 0, 0, test.musicEnabled)); 
									if(test.musicEnabled){
										musicSource.volume = 0.6f;
									}else{
										musicSource.volume = 0f;
									}
									break;
									
			case ActionType.ATSlideStart: StartCoroutine(PlayEffect(EffectType.ETSlide));
										break;
										
			// The slide source loops, so it keeps sounding until this explicit stop.
			case ActionType.ATSlideEnd: effectSlide.Stop();
										break;
										
			case ActionType.ATButtonPressed: StartCoroutine(PlayEffect(EffectType.ETButton));
											break;
			
			case ActionType.ATSetLevels: SetLevels();
										break;
										
			
			case ActionType.ATSelectGirl: test.selectedCharacter = CharacterType.CTGirl;
										test.Save(path+@"/"+fileName);
										break;
			case ActionType.ATSelectRabbit: test.selectedCharacter = CharacterType.CTRabbit;
										test.Save(path+@"/"+fileName);
										break;
			case ActionType.ATSelectGranny: test.selectedCharacter = CharacterType.CTGranny;
										test.Save(path+@"/"+fileName);
										break;
			case ActionType.ATSelectDog: test.selectedCharacter = CharacterType.CTDog;
										test.Save(path+@"/"+fileName);
										break;								
			
			case ActionType.ATLoadLevelAtLevelsPage: CountlyManager.Emit(@"Load_Level_At_LevelsPage", 1L);
													AdmobAd.Instance().HideBannerAd();
													Events.instance.Raise(new EVTLoadLevel(@"00_00", false));
													break;
			
			case ActionType.ATLoadLevelManager: CountlyManager.Emit(@"Load_Level_Manager", 1L);
													AdmobAd.Instance().HideBannerAd();
													Events.instance.Raise(new EVTLoadLevel(@"00_00", false));
													break;
			
			// Sets the menu state so the menu scene opens on the shop coming from the levels page.
			// This only reaches the menu if restoreMenuState was set by an earlier LoadLevel from
			// "00_00".
			case ActionType.ATLoadShop: AdmobAd.Instance().HideBannerAd();
										previosMS = MenuState.MSLevels;
										currentMS = MenuState.MSShop;
										Events.instance.Raise(new EVTLoadLevel(@"00_00", false));
										break;
		
			case ActionType.ATRestartLevel: AdmobAd.Instance().HideBannerAd();
											Events.instance.Raise(new EVTLoadLevel(Application.loadedLevelName, false));
											break;
			
			// Destroys every object tagged PauseMenu, re-enables gameplay buttons, turns MInput
			// off and unpauses, then allows the next ATPause.
			case ActionType.ATResume: 
									
									GameObject[] pause = GameObject.FindGameObjectsWithTag(@"PauseMenu");
											if(pause!=null){
												for(int i=0; i<pause.Length; i++){
													Destroy(pause[i]);
												}
											}
									
									Events.instance.Raise(new EVTMenu(ActionType.ATEnableButtons));
									ResumeAllEffects();
									this.gameObject.GetComponent<MInput>().enabled = false;
									Events.instance.Raise(new EVTPause(false));
									pauseHitted = false;
									canProceedPause = true;
									break;
			
			// Moves on only when the current scene is listed in levels and completed. Names are
			// pack_level with two digits each. For example, "02_05" becomes "02_06", "01_24" rolls
			// over to "02_01", and "03_24" returns to the menu "00_00".
			case ActionType.ATNextLevel: AdmobAd.Instance().HideBannerAd();
										foreach(Level lvl in test.levels){
											if(lvl.name.Equals(Application.loadedLevelName)&&(lvl.completed)){
												string nextLev = string.Empty;
												string[] v = Application.loadedLevelName.Split('_');
												int lp = int.Parse(v[0]);
												int ln = int.Parse(v[1]);
												if(ln<24){
													ln+=1;
													nextLev = lp.ToString(@"00") + "_" + ln.ToString(@"00");
												}else if(lp<3){
													lp+=1;
													nextLev = lp.ToString(@"00") + "_01";
												}else if(lp==3){
													nextLev = @"00_00";	
												}
												Events.instance.Raise(new EVTLoadLevel(nextLev, false));
											}
										}
										break;
			
			// If a pause was recorded but the pause menu object is gone, the flag is cleared so
			// the player can pause again.
			case ActionType.ATPause:	if(pauseHitted){
											GameObject pauseO = GameObject.FindWithTag(@"PauseMenu");
											if(pauseO==null){
												pauseHitted = false;
											}
										}
											if((!pauseHitted)&&(canProceedPause)){
											// Gameplay is paused before the pause menu scene is
											// loaded additively; Load then also marks pauseHitted
											// and blocks a second pause.
											Events.instance.Raise(new EVTPause(true));
											Events.instance.Raise(new EVTLoadLevel(@"pause_menu", true));
											PauseAllEffects();
											pauseHitted = true;
										}
										break;
			
			// Continuing from a checkpoint costs one star and works only when at least one star is
			// left. The lose menu objects are destroyed rather than hidden, because the run
			// carries on in the same scene.
			case ActionType.ATStartFromCheckpoint: CountlyManager.Emit(@"At_Start_From_Checkpoint", 1L);
												AdmobAd.Instance().HideBannerAd();
												if(test.starsCount>0){
													Events.instance.Raise(new EVTMenu(ActionType.ATEnableButtons));
													if(looseTemp==null){
														looseTemp = GameObject.FindGameObjectsWithTag(@"LooseMenuObjects");
													}
													
													if(looseTemp!=null){
														foreach(GameObject go in looseTemp){
															if(go!=null){
																Destroy(go);
															}
														}
														looseTemp = null;
													}
													
													test.starsCount--;
													test.Save(path+@"/"+fileName);
													Events.instance.Raise(new EVTStartFromCheckpoint());
													test.Save(path+@"/"+fileName);
												}
												break;																												
		}
	}
	
	/// <summary>
	/// Merges a finished run into the saved record for the current scene, but only when e.loadMenu
	/// is set. The stored score keeps the higher value: stored 120 with a new 90 stays 120. The
	/// noSlams and allCups flags stay true once earned, and completed is set. A scene missing from
	/// levels is appended as a new record. The save is then written and read back, so test holds
	/// exactly what is on disk.
	/// </summary>
	void ProceedLevelComplete(EVTLevelComplete e){
		if(e.loadMenu){
			bool isNewLevel = true;
			if(test.levels!=null){
				for(int i=0; i<test.levels.Length; i++){
					if(test.levels[i].name.Equals(Application.loadedLevelName)){
						isNewLevel = false;
						if(e.score>test.levels[i].score){
							test.levels[i].score = e.score;
						}
						if(!test.levels[i].moSlams){
							test.levels[i].moSlams = e.noSlams;
						}
						if(!test.levels[i].allCups){
							test.levels[i].allCups = e.allCups;
						}
						test.levels[i].completed = true;
						break;
					}
				}
			}
			
			if(isNewLevel){
				Level l = new Level();
				l.name = Application.loadedLevelName;
				l.allCups = e.allCups;
				l.completed = true;
				l.moSlams = e.noSlams;
				l.score = e.score;
				test.AddLevel(l);
			}
			
			test.Save(path+@"/"+fileName);
			test = LevelPack.Load(path+@"/"+fileName);	
		}
	}
	//==================================
	
	// Use this for initialization
	void Start () {
	
		// One AudioSource per sound is added to this object so effects can overlap each other and
		// the music; only the music and slide sources loop.
		musicSource = this.gameObject.AddComponent<AudioSource>();
		musicSource.loop = true;
		musicSource.clip = menuMusic;
		
		effectCheckpoint = this.gameObject.AddComponent<AudioSource>();
		effectCheckpoint.loop = false;
		effectCheckpoint.clip = checkpoint;
		effectCheckpoint.Stop();
		
		effectClick = this.gameObject.AddComponent<AudioSource>();
		effectClick.clip = buttonPress;
		effectClick.loop = false;
		effectClick.Stop();
		
		effectRaiseCarrot = this.gameObject.AddComponent<AudioSource>();
		effectRaiseCarrot.clip = getCarrot;
		effectRaiseCarrot.loop = false;
		effectRaiseCarrot.Stop();
		
		effectRaisePow = this.gameObject.AddComponent<AudioSource>();
		effectRaisePow.clip = raisePaw;
		effectRaisePow.loop = false;
		effectRaisePow.Stop();
		
		effectRaiseStar = this.gameObject.AddComponent<AudioSource>();
		effectRaiseStar.clip = raiseStar;
		effectRaiseStar.loop = false;
		effectRaiseStar.Stop();
		
		effectSlam = this.gameObject.AddComponent<AudioSource>();
		effectSlam.clip = slam;
		effectSlam.loop = false;
		effectSlam.Stop();
		
		effectSlide = this.gameObject.AddComponent<AudioSource>();
		effectSlide.clip = slide;
		effectSlide.loop = true;
		effectSlide.Stop();
		
		effectwin = this.gameObject.AddComponent<AudioSource>();
		effectwin.clip = win;
		effectwin.loop = false;
		effectwin.Stop();
		
		// Turning vSync off lets targetFrameRate cap the game at 60 frames per second.
		QualitySettings.vSyncCount = 0;
		Application.targetFrameRate = 60;
		
		// Keeps this manager, its listeners and its audio sources alive across every scene load
		// done by Load.
		GameObject.DontDestroyOnLoad(this);
		
		test = new LevelPack();
		path = Application.persistentDataPath+@"/xml";
		
		// A missing directory or a missing file both seed a new save. It holds 3 packs of 24
		// levels named "01_01" to "03_24", all locked, with 10 of each consumable, all characters
		// locked and ads on. An existing file is loaded instead.
		if(!Directory.Exists(path)){	
			Directory.CreateDirectory(path);
			for(int i=1; i<=3; i++){
				for(int j=1; j<=24; j++){
					Level l = new Level();
					l.name = i.ToString(@"00")+@"_"+j.ToString(@"00");
					l.allCups = false;
					l.completed = false;
					l.moSlams = false;
					l.score = 0;
					test.AddLevel(l);
				}
			}
			if(unlockAllLevels){
				test.totalScore = 50000;
			}else{
				test.totalScore = initialMoneyAmount;
			}
			test.selectedCharacter = defaultCharacter;
			
			test.starsCount = 10; 
			test.bottlesCount = 10;
			test.portalsCount = 10;
			test.magnetsCount = 10;
			
			test.soundEffectsEnabled = true;
			test.musicEnabled = true;
			
			test.grannyActive = false;
			test.dogActive = false;
			test.girlActive = false;
			test.rabbitActive = false;
			test.showAd = true;
		
			test.Save(path+@"/"+fileName);
		}else if(File.Exists(path+@"/"+fileName)){
			test = LevelPack.Load(path+@"/"+fileName);
			SetLevels();
		}else{
			for(int i=1; i<=3; i++){
				for(int j=1; j<=24; j++){
					Level l = new Level();
					l.name = i.ToString(@"00")+@"_"+j.ToString(@"00");
					l.allCups = false;
					l.completed = false;
					l.moSlams = false;
					l.score = 0;
					test.AddLevel(l);
				}
			}

			if(unlockAllLevels){
				test.totalScore = 50000;
			}else{
				test.totalScore = initialMoneyAmount;
			}
			test.selectedCharacter = defaultCharacter;
			test.starsCount = 10; 
			test.bottlesCount = 10;
			test.portalsCount = 10;
			test.magnetsCount = 10;
			
			test.soundEffectsEnabled = true;
			test.musicEnabled = true;
			
			test.grannyActive = false;
			test.dogActive = false;
			test.girlActive = false;
			test.rabbitActive = false;
			test.showAd = true;
			test.Save(path+@"/"+fileName);
			SetLevels();
		}
		
		if(test.musicEnabled){
			musicSource.volume = 0.6f;
		}else{
			musicSource.volume = 0f;
		}
		
		// Runs on every start, so the default character is always owned and selected, replacing
		// any selection saved by ATSelect* on the last run.
		switch(defaultCharacter){
		case CharacterType.CTRabbit :test.rabbitActive = true;
			break;
		case CharacterType.CTDog : test.dogActive = true;
			break;
		case CharacterType.CTGirl: test.girlActive = true;
			break;
		case CharacterType.CTGranny : test.grannyActive = true;
			break;
		}
		
		test.selectedCharacter = defaultCharacter;
		test.Save(path+@"/"+fileName);
		
		//advertisement
		if(test.showAd){
			AdmobAd.Instance().EnableAd();
			AdmobAd.Instance().ShowInterstitialAd();
		}else{
			AdmobAd.Instance().DisableAd();
		}
	}
	
	/// <summary>
	/// Raises one EVTLevelItem per saved level in stored order. A level is unlocked if it is
	/// completed, is the first level, or follows a completed one. For example, if level 0 is
	/// completed and level 1 is not, level 1 is active and level 2 is inactive unless
	/// unlockAllLevels is set.
	/// </summary>
	void SetLevels(){
		for(int i=0; i<test.levels.Length; i++){
			bool activate = false;
			if(!test.levels[i].completed){
				if(i!=0){
					if(test.levels[i-1].completed){
						activate = true;
					}
				}else{
					activate = true;
				}
			}else{
				activate = true;
			}
			
			if(unlockAllLevels){
				activate = true;
			}
			Events.instance.Raise(new EVTLevelItem(test.levels[i].score, test.levels[i].allCups, test.levels[i].moSlams, test.levels[i].name, activate));
		}
	}
	
	/// <summary>
	/// Runs every scene change: waits once for the first ad, refuses to overlap another load, and
	/// sets input and pause state for the target. A full load shows a splash, picks the music and
	/// loads the scene. It then restores the menu state and waits up to 3 seconds for the splash to
	/// be removed. An additive load just adds the scene on top.
	/// </summary>
	IEnumerator Load(string levelName, bool isAdditive){
		if(initialLoad){
			AdmobAd.Instance().LoadInterstitialAd();
			initialLoad = false;
			yield return new WaitForSeconds(3f);
		}
		if(loading){
			yield break;
		}
		
		loading = true;
		
		// MInput is enabled for the menu scene and the overlay scenes and disabled in gameplay
		// levels.
		if((levelName.Equals(@"00_00"))||(levelName.Equals(@"pause_menu"))||(levelName.Equals(@"win_menu"))
			||(levelName.Equals(@"loose_menu"))||(levelName.Equals(@"shop_additive"))){
			this.GetComponent<MInput>().enabled = true;
		}else{
			this.GetComponent<MInput>().enabled = false;
		}
		
		if((levelName.Equals(@"pause_menu"))||(levelName.Equals(@"win_menu"))||(levelName.Equals(@"loose_menu"))
			||(levelName.Equals(@"shop_additive"))){
			Events.instance.Raise(new EVTMenu(ActionType.ATDisableButtons));
		}
		
		// Win and lose screens leave the pause flags as they are. The pause menu marks a pause as
		// active, and any other scene clears both flags until DieType.Start re-enables pausing.
		if((levelName.Equals(@"win_menu"))||(levelName.Equals(@"loose_menu"))){
		}else if(levelName.Equals(@"pause_menu")){
			canProceedPause = false;
			pauseHitted = true;
		} else{
			canProceedPause = false;
			pauseHitted = false;
		}
		
		
		if(!isAdditive){
			if((musicSource!=null)&&(musicSource.clip!=null)){
				musicSource.Stop();
			}
			
			// The transition scene is loaded first, and the splash is kept across loads and
			// follows the main camera while the target scene loads.
			Application.LoadLevel(@"transition");
			GameObject splash = (GameObject)Instantiate(loadingScreen);
			splash.name = @"!!!SplashScreen";
			GameObject.DontDestroyOnLoad(splash);
			splash.AddComponent<SCTrackMainCamera>();
			
			// Music is chosen by the two-digit pack prefix: "00" and unknown prefixes get menu
			// music, and "01", "02" and "03" get forest, desert and snow. Playback starts only
			// when EOSplashDeleted arrives.
			string[] levelPack = levelName.Split('_');
			if(levelPack!=null){
				if(levelPack[0].Equals(@"00")){
					musicSource.clip = menuMusic;
				}else if(levelPack[0].Equals(@"01")){
					musicSource.clip = forestMusic;
				}else if(levelPack[0].Equals(@"02")){
					musicSource.clip = desertMusic;
				}else if(levelPack[0].Equals(@"03")){
					musicSource.clip = snowMusic;
				}else{
					musicSource.clip = menuMusic;
				}
			}else{
				Debug.Log(@"no level pack");
			}
			
			Application.LoadLevel(levelName);
			while(Application.isLoadingLevel){
					yield return null;
			}
		
			// The short wait gives the loaded scene's objects a moment before the menu controller
			// is looked up and its state written back.
			yield return new WaitForSeconds(0.1f);
			if(restoreMenuState&&Application.loadedLevelName.Equals(@"00_00")){
				GameObject temp = GameObject.Find(@"!!!MenuController");
				if(temp!=null){
					temp.GetComponent<SCMenuController>().currentState = currentMS;
					temp.GetComponent<SCMenuController>().previosState = previosMS;
					temp.GetComponent<SCMenuController>().currentLevelPack = currentMLevelPack;
					temp.GetComponent<SCMenuController>().currentLevelPage = currentMLevelScreen;
					temp.SendMessage(@"Restore", SendMessageOptions.DontRequireReceiver);
				}
			}
			Events.instance.Raise(new EVTExecutionOrder(ExecutionOrderEventType.EOLevelLoaded));
			float timePass = 0;
			// Polls each frame until the splash has been removed by the EOCameraPlaced handler,
			// which sets timePass to 3.1 to leave the loop. After 3 seconds of waiting, Load
			// destroys the splash itself and raises EOSplashDeleted so the music still starts.
			while(timePass < 3){
				if(GameObject.Find(@"!!!SplashScreen")!=null){
					timePass += Time.deltaTime;
				}else{
					timePass = 3.1f;
				}
				yield return null;
			}
			if(GameObject.Find(@"!!!SplashScreen")!=null){
				Destroy(splash);
				Events.instance.Raise(new EVTExecutionOrder(ExecutionOrderEventType.EOSplashDeleted));
			}
			
			
		}else{
			Application.LoadLevelAdditive(levelName);
		}
		
		while(Application.isLoadingLevel){
			yield return null;	
		}
		
		// Banner ads appear only over the win and lose screens, and only while showAd is set.
		if((levelName.Equals(@"win_menu"))||(levelName.Equals(@"loose_menu"))){
			if(test.showAd){
				AdmobAd.Instance().ShowBannerAd();
			}
		}
		
		GameObject traectoryMarker = GameObject.Find(@"!!!TraectoryMarker");
		if(traectoryMarker!=null){
			DestroyImmediate(traectoryMarker);
		}
		
		//apply selected characters
		if(levelName.Equals(@"shop_additive")){
			Events.instance.Raise(new EVTSend(SendRequestType.SRTDogActive, -1, 0, 0, test.dogActive));
			Events.instance.Raise(new EVTSend(SendRequestType.SRTRabbitActive, -1, 0, 0, test.rabbitActive));
			Events.instance.Raise(new EVTSend(SendRequestType.SRTGrannyActive, -1, 0, 0, test.grannyActive));
			Events.instance.Raise(new EVTSend(SendRequestType.SRTGirlActive, -1, 0, 0, test.girlActive));
			Events.instance.Raise(new EVTRequest(SendRequestType.SRTSelectedCharacter));
			Events.instance.Raise(new EVTCharacter(SendType.STRequest));
		}
		loading = false;
		yield break;
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
