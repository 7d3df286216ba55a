/*
 * Drives the controller through whole player jobs by raising events and running frames, then
 * checks the save file, the events it raises back and the lines that the engine, ads, store and
 * analytics classes print. Each test gets a fresh controller in the menu scene from GameTest. Most
 * tests call Program.Idle first, so that Start has run and the default save exists. Listeners are
 * added after that setup, so they see only the events of the step under test. Calling
 * Events.instance.Raise directly skips the frames, which lets a test act between a request and
 * what follows it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Soomla.Store;
using UnityEngine;
using Xunit;

// One test a job of ../shared/JOBS.md, with the rules that it rests on.
public class JobTests : GameTest{
	
	[Fact]
	public void FirstStartWritesTheDefaultSaveAndALaterStartReadsIt(){
		Program.Idle();
		LevelPack pack = Saved();
		// 72 levels: three packs of 24, from 01_01 to 03_24.
		Assert.Equal(72, pack.levels.Length);
		Assert.Equal(@"01_01", pack.levels[0].name);
		Assert.Equal(@"03_24", pack.levels[71].name);
		Assert.DoesNotContain(pack.levels, l => l.completed||(l.score!=0));
		// 1000 comes from the initialMoneyAmount that Program.Create sets; each power-up starts at
		// 10.
		Assert.Equal(new[]{1000, 10, 10, 10, 10}, new[]{pack.totalScore, pack.starsCount, pack.bottlesCount, pack.portalsCount, pack.magnetsCount});
		Assert.True(pack.soundEffectsEnabled&&pack.musicEnabled&&pack.showAd&&pack.rabbitActive);
		Assert.Equal(CharacterType.CTRabbit, pack.selectedCharacter);
		Assert.Equal(0.6f, level.GetComponent<AudioSource>().volume);
		Assert.Contains(@"ads: interstitial shown", Told());
		
		// The controller is destroyed before the edit because destroying it writes its own copy of
		// the save, as LeavingWritesTheSave shows; the file written next is the one the second
		// start reads.
		GameObject.Destroy(level.gameObject);
		pack.totalScore = 7;
		pack.musicEnabled = false;
		pack.showAd = false;
		pack.rabbitActive = false;
		pack.selectedCharacter = CharacterType.CTDog;
		pack.Save(folder+@"/xml/levelsData.xml");
		// Added before Create, so the second start's level items are caught, one per level.
		List<EVTLevelItem> items = Listen<EVTLevelItem>();
		level = Program.Create();
		Program.Idle();
		Assert.Equal(72, items.Count);
		pack = Saved();
		Assert.Equal(7, pack.totalScore);
		// The test expects the rabbit to be active and selected again even though the file said
		// otherwise, while the score and the music and ad settings are kept.
		Assert.True(pack.rabbitActive);
		Assert.Equal(CharacterType.CTRabbit, pack.selectedCharacter);
		Assert.Equal(0f, level.GetComponent<AudioSource>().volume);
		Assert.Contains(@"ads: disabled", Told());
	}
	
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void TheLevelListOpensTheLevelAfterEachCompletedOne(bool unlockAll){
		// Set before Idle so that Start sees it.
		level.unlockAllLevels = unlockAll;
		Program.Idle();
		// level.test is the in-memory save; changes to it appear in the next written file.
		level.test.levels[0].completed = true;
		level.test.levels[1].completed = true;
		level.test.levels[23].completed = true;
		List<EVTLevelItem> items = Listen<EVTLevelItem>();
		Menu(ActionType.ATSetLevels);
		// Index 24 is the first level of pack two, so the open level after 01_24 crosses into the
		// next pack.
		Assert.Equal(@"02_01", items[24].name);
		// With levels 0, 1 and 23 completed, levels 0 to 2 and 23 to 24 are open: 3 + 20 + 2 + 47
		// = 72 items. A level is expected open if it is the first, is completed, or follows a
		// completed one.
		string open = unlockAll ? new string('1', 72) : @"111"+new string('0', 20)+@"11"+new string('0', 47);
		Assert.Equal(open, string.Concat(items.Select(i => i.activate ? '1' : '0')));
		// With unlockAll the test also expects the saved currency to become 50000.
		Assert.Equal(unlockAll ? 50000 : 1000, Saved().totalScore);
	}
	
	[Fact]
	public void FinishingALevelMergesItsResultIntoTheSave(){
		Program.Idle();
		// The loaded scene name decides which level the result is credited to, here index 1.
		Application.LoadLevel(@"01_02");
		Raise(new EVTLevelComplete(120, true, false, false));
		Assert.False(Saved().levels[1].completed);
		Raise(new EVTLevelComplete(120, true, false, true));
		// Merged with the earlier result: noSlams stays true from it, allCups becomes true, and
		// the score stays at the higher 120.
		Raise(new EVTLevelComplete(80, false, true, true));
		Level done = Saved().levels[1];
		Assert.True(done.completed&&done.moSlams&&done.allCups);
		Assert.Equal(120, done.score);
		// A scene outside the 72 levels is expected to be appended as a new level at index 72.
		Application.LoadLevel(@"04_01");
		Raise(new EVTLevelComplete(50, false, false, true));
		Assert.Equal(@"04_01", Saved().levels[72].name);
		Assert.True(Saved().levels[72].completed);
	}
	
	[Fact]
	public void CurrencyTakenInALevelIsAddedAndSaved(){
		Program.Idle();
		// 1000 + 250 = 1250.
		Raise(new EVTSend(SendRequestType.SRTCarrotsTakenOnLevel, 0, 250));
		Assert.Equal(1250, Saved().totalScore);
	}
	
	[Fact]
	public void ALoadCoversTheSceneWithTheSplashAndPutsTheMenuBack(){
		// Menu state is set before leaving, so the test can check that the controller puts it back
		// later.
		SCMenuController menu = new GameObject(@"!!!MenuController").AddComponent<SCMenuController>();
		menu.currentState = MenuState.MSShop;
		menu.previosState = MenuState.MSLevels;
		menu.currentLevelPack = 2;
		menu.currentLevelPage = 3;
		Program.Idle();
		List<EVTExecutionOrder> order = Listen<EVTExecutionOrder>();
		Raise(new EVTLoadLevel(@"01_01", false));
		string[] told = Told();
		// InRange also fails if the transition line is missing (-1), so the transition scene must
		// load before 01_01.
		Assert.InRange(Array.IndexOf(told, @"load scene transition"), 0, Array.IndexOf(told, @"load scene 01_01"));
		Assert.Contains(@"ads: interstitial loaded", told);
		Assert.Equal(new[]{ExecutionOrderEventType.EOLevelLoaded, ExecutionOrderEventType.EOSplashDeleted}, order.Select(o => o.type));
		Assert.Contains(@"play forestMusic", told);
		Assert.Null(GameObject.Find(@"!!!SplashScreen"));
		Assert.False(level.GetComponent<MInput>().enabled);
		
		// Raised without running frames, so the new menu controller below is created before the
		// controller's next frame.
		Events.instance.Raise(new EVTLoadLevel(@"00_00", false));
		GameObject back = new GameObject(@"!!!MenuController");
		menu = back.AddComponent<SCMenuController>();
		RestoreProbe probe = back.AddComponent<RestoreProbe>();
		// The camera event is expected to restore the menu state, send the Restore message and
		// turn MInput back on.
		Raise(new EVTExecutionOrder(ExecutionOrderEventType.EOCameraPlaced));
		Assert.Equal(new object[]{MenuState.MSShop, MenuState.MSLevels, 2, 3}, new object[]{menu.currentState, menu.previosState, menu.currentLevelPack, menu.currentLevelPage});
		Assert.True(probe.restored);
		Assert.True(level.GetComponent<MInput>().enabled);
		// Exactly one menu-music line in the whole log across both loads.
		Assert.Single(Told(), @"play menuMusic");
	}
	
	[Fact]
	public void AnOverlayLoadsAdditivelyOverTheLevel(){
		Program.Idle();
		// Created only to check that the overlay load removes it.
		new GameObject(@"!!!TraectoryMarker");
		// Turned off first, so the test can check that the overlay turns it back on.
		level.GetComponent<MInput>().enabled = false;
		List<EVTMenu> menus = Listen<EVTMenu>();
		Raise(new EVTLoadLevel(@"loose_menu", true));
		Assert.Contains(@"load scene loose_menu additively", Told());
		Assert.Equal(@"00_00", Application.loadedLevelName);
		Assert.Equal(ActionType.ATDisableButtons, Assert.Single(menus).whatHappens);
		Assert.Contains(@"ads: banner shown", Told());
		Assert.True(level.GetComponent<MInput>().enabled);
		Assert.Null(GameObject.Find(@"!!!TraectoryMarker"));
	}
	
	[Fact]
	public void ALoadAskedForWhileOneRunsIsDropped(){
		Program.Idle();
		// Raised without Idle, so the loop below stops as soon as the scene switches, while the
		// controller's coroutine may still wait.
		Events.instance.Raise(new EVTLoadLevel(@"01_01", false));
		while(Application.loadedLevelName!=@"01_01"){
			Engine.RunFrame();
		}
		// Application.isLoadingLevel is always false here, so the test expects the controller
		// itself to drop this request.
		Raise(new EVTLoadLevel(@"01_02", false));
		Assert.Equal(@"01_01", Application.loadedLevelName);
		Assert.DoesNotContain(@"load scene 01_02", Told());
	}
	
	[Theory]
	[InlineData(@"02_05", @"play desertMusic")]
	[InlineData(@"03_01", @"play snowMusic")]
	[InlineData(@"00_00", @"play menuMusic")]
	[InlineData(@"bonus", @"play menuMusic")]
	public void TheMusicFollowsThePackPrefix(string scene, string music){
		Program.Idle();
		// Packs 01, 02 and 03 are expected to play forest, desert and snow music; any other name,
		// even one without a pack prefix, plays the menu music.
		Raise(new EVTLoadLevel(scene, false));
		Assert.Contains(music, Told());
	}
	
	[Theory]
	[InlineData(@"01_05", true, @"01_06")]
	[InlineData(@"01_24", true, @"02_01")]
	[InlineData(@"03_24", true, @"00_00")]
	[InlineData(@"01_05", false, @"01_05")]
	public void NextLevelMovesOnOnlyFromACompletedLevel(string from, bool completed, string to){
		Program.Idle();
		Application.LoadLevel(from);
		// The last argument decides whether the level counts as completed; 03_24, the last level,
		// leads back to the menu.
		Raise(new EVTLevelComplete(1, false, false, completed));
		Menu(ActionType.ATNextLevel);
		Assert.Equal(to, Application.loadedLevelName);
	}
	
	[Fact]
	public void NavigationHidesTheBannerAndLoadsTheLevelOrTheMenu(){
		new GameObject(@"!!!MenuController").AddComponent<SCMenuController>();
		Program.Idle();
		Raise(new EVTLoadLevel(@"02_03", false));
		Menu(ActionType.ATRestartLevel);
		// One load for the event and one for the restart.
		Assert.Equal(2, Told().Count(l => l==@"load scene 02_03"));
		// Raised without frames, so the menu controller created next receives the shop state.
		Events.instance.Raise(new EVTMenu(ActionType.ATLoadShop));
		SCMenuController menu = new GameObject(@"!!!MenuController").AddComponent<SCMenuController>();
		Program.Idle();
		Assert.Equal(MenuState.MSShop, menu.currentState);
		Assert.Equal(MenuState.MSLevels, menu.previosState);
		Menu(ActionType.ATLoadLevelAtLevelsPage);
		Menu(ActionType.ATLoadLevelManager);
		// Four menu loads: Program.Create's, then the shop, the levels page and the level manager;
		// each navigation step also hides the banner, which also makes four.
		Assert.Equal(4, Told().Count(l => l==@"load scene 00_00"));
		Assert.Equal(4, Told().Count(l => l==@"ads: banner hidden"));
	}
	
	[Fact]
	public void APauseOpensOnlyInAStartedLevelAndResumeClosesIt(){
		Program.Idle();
		Raise(new EVTLoadLevel(@"01_01", false));
		List<EVTPause> pauses = Listen<EVTPause>();
		// Ignored because the level has not started yet.
		Menu(ActionType.ATPause);
		Assert.Empty(pauses);
		Raise(new EVTDie(DieType.Start));
		Menu(ActionType.ATSlideStart);
		Menu(ActionType.ATPause);
		// A second pause while paused is ignored, so only one EVTPause is raised.
		Menu(ActionType.ATPause);
		Assert.True(Assert.Single(pauses).pause);
		Assert.Contains(@"load scene pause_menu additively", Told());
		Assert.Contains(@"stop slide", Told());
		
		// Tagged so the test can check that resuming removes the pause menu.
		new GameObject(@"PauseButtons").tag = @"PauseMenu";
		List<EVTMenu> menus = Listen<EVTMenu>();
		Menu(ActionType.ATResume);
		Assert.Null(GameObject.FindWithTag(@"PauseMenu"));
		Assert.Contains(menus, m => m.whatHappens==ActionType.ATEnableButtons);
		Assert.False(level.GetComponent<MInput>().enabled);
		Assert.False(pauses[1].pause);
	}
	
	[Fact]
	public void ACharacterIsBoughtOnlyWithEnoughCurrency(){
		Program.Idle();
		List<EVTSend> sends = Listen<EVTSend>();
		List<EVTCharacter> characters = Listen<EVTCharacter>();
		// 1000 is not enough for the dog, so nothing is sent.
		Menu(ActionType.ATBuyDog);
		Assert.Empty(sends);
		// The girl costs all 1000, leaving 0 in the save.
		Menu(ActionType.ATBuyGigl);
		LevelPack pack = Saved();
		Assert.Equal(0, pack.totalScore);
		Assert.True(pack.girlActive);
		Assert.False(pack.dogActive);
		Assert.Equal(new[]{SendRequestType.SRTTotalScore, SendRequestType.SRTDogActive, SendRequestType.SRTRabbitActive, SendRequestType.SRTGrannyActive, SendRequestType.SRTGirlActive}, sends.Select(s => s.type));
		// Buying also broadcasts the current selection, which stays CTRabbit.
		Assert.Equal(CharacterType.CTRabbit, Assert.Single(characters, c => c.sendType==SendType.STSend).character);
	}
	
	[Fact]
	public void TheSelectedCharacterIsSavedAndAnswered(){
		Program.Idle();
		Menu(ActionType.ATSelectDog);
		Assert.Equal(CharacterType.CTDog, Saved().selectedCharacter);
		List<EVTCharacter> characters = Listen<EVTCharacter>();
		Raise(new EVTCharacter(SendType.STRequest));
		Assert.Equal(CharacterType.CTDog, Assert.Single(characters, c => c.sendType==SendType.STSend).character);
	}
	
	[Fact]
	public void APowerUpIsBoughtOneAtATimeUpToTheCap(){
		Program.Idle();
		List<EVTSend> sends = Listen<EVTSend>();
		Menu(ActionType.ATBuyStar);
		// The star costs 500: 1000 - 500 = 500, and 10 + 1 = 11 stars.
		Assert.Equal(new[]{500, 11}, new[]{Saved().totalScore, Saved().starsCount});
		Assert.Equal(new[]{500, 11}, sends.Select(s => s._int));
		level.test.totalScore = 10000;
		level.test.portalsCount = 89;
		Menu(ActionType.ATBuyPortal);
		Menu(ActionType.ATBuyPortal);
		// The first portal brings 89 up to the cap of 90 for 1000; the second buy is refused, so
		// 10000 - 1000 = 9000.
		Assert.Equal(new[]{9000, 90}, new[]{Saved().totalScore, Saved().portalsCount});
	}
	
	[Fact]
	public void APowerUpIsAppliedOnlyWhileOneIsLeft(){
		Program.Idle();
		List<EVTMenu> menus = Listen<EVTMenu>();
		Menu(ActionType.TACheckMagnetCount);
		Menu(ActionType.ATMagnetProceed);
		Assert.Contains(menus, m => m.whatHappens==ActionType.ATApplyMagnet);
		// Applying spends one magnet: 10 - 1 = 9.
		Assert.Equal(9, Saved().magnetsCount);
		level.test.bottlesCount = 0;
		Menu(ActionType.ATCheckBottleCount);
		Assert.DoesNotContain(menus, m => m.whatHappens==ActionType.ATApplyBottle);
		List<EVTSend> sends = Listen<EVTSend>();
		Menu(ActionType.ATPortalProceed);
		Menu(ActionType.ATPortalFail);
		// A portal that proceeds spends one (10 to 9); a failed one returns it (9 to 10).
		Assert.Equal(new[]{9, 10}, sends.Select(s => s._int));
		Assert.Equal(10, Saved().portalsCount);
	}
	
	[Fact]
	public void ACheckpointRestartSpendsAStar(){
		Program.Idle();
		new GameObject(@"LooseButtons").tag = @"LooseMenuObjects";
		level.test.starsCount = 1;
		List<EVTStartFromCheckpoint> restarts = Listen<EVTStartFromCheckpoint>();
		List<EVTMenu> menus = Listen<EVTMenu>();
		Menu(ActionType.ATStartFromCheckpoint);
		Menu(ActionType.ATStartFromCheckpoint);
		// With one star, only the first restart goes through.
		Assert.Single(restarts);
		Assert.Single(menus, m => m.whatHappens==ActionType.ATEnableButtons);
		Assert.Equal(0, Saved().starsCount);
		Assert.Null(GameObject.FindWithTag(@"LooseMenuObjects"));
	}
	
	[Fact]
	public void TheShopOpensOverTheLoseScreenAndGivesItBack(){
		Program.Idle();
		GameObject buttons = new GameObject(@"Buttons");
		buttons.tag = @"CameraButtons";
		GameObject banner = new GameObject(@"!!!LooseMenuBanner");
		banner.tag = @"LooseMenuObjects";
		Animator animator = banner.AddComponent<Animator>();
		banner.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
		List<EVTSend> sends = Listen<EVTSend>();
		List<EVTCharacter> characters = Listen<EVTCharacter>();
		Menu(ActionType.ATLooseAdditive);
		// FindWithTag skips inactive objects, so null means the objects were hidden.
		Assert.Null(GameObject.FindWithTag(@"CameraButtons"));
		Assert.Null(GameObject.FindWithTag(@"LooseMenuObjects"));
		Assert.Contains(@"load scene shop_additive additively", Told());
		Assert.Equal(new[]{SendRequestType.SRTDogActive, SendRequestType.SRTRabbitActive, SendRequestType.SRTGrannyActive, SendRequestType.SRTGirlActive}, sends.Select(s => s.type));
		Assert.Contains(characters, c => (c.sendType==SendType.STSend)&&(c.character==CharacterType.CTRabbit));
		
		sends.Clear();
		new GameObject(@"!!!ShopAdditiveRoot");
		Menu(ActionType.ATBackAdditive);
		Assert.Null(GameObject.Find(@"!!!ShopAdditiveRoot"));
		// The same hidden objects come back, not copies.
		Assert.Same(buttons, GameObject.FindWithTag(@"CameraButtons"));
		Assert.Same(banner, GameObject.FindWithTag(@"LooseMenuObjects"));
		// The banner's scale is expected back at 1 from 0.5, with its animator off.
		Assert.Equal(1f, banner.transform.localScale.x);
		Assert.False(animator.enabled);
		Assert.Equal(new[]{SendRequestType.SRTBottlesCount, SendRequestType.SRTMagnetsCount, SendRequestType.SRTPortalsCount, SendRequestType.SRTStartsCount}, sends.Select(s => s.type));
	}
	
	[Fact]
	public void SettingsToggleSaveAndBroadcast(){
		Program.Idle();
		List<EVTSend> sends = Listen<EVTSend>();
		Menu(ActionType.ATMusic);
		Assert.False(Saved().musicEnabled);
		// Music off sets the volume to 0; on again restores 0.6.
		Assert.Equal(0f, level.GetComponent<AudioSource>().volume);
		Menu(ActionType.ATMusic);
		Assert.Equal(0.6f, level.GetComponent<AudioSource>().volume);
		Menu(ActionType.ATSoundEffects);
		Assert.False(Saved().soundEffectsEnabled);
		// Each toggle broadcasts its new value in _bool.
		Assert.Equal(new[]{false, true, false}, sends.Select(s => s._bool));
	}
	
	[Fact]
	public void EffectsPlayForTheGamesEventsUnlessSwitchedOff(){
		Program.Idle();
		// The splash event starts the menu music.
		Raise(new EVTExecutionOrder(ExecutionOrderEventType.EOSplashDeleted));
		Menu(ActionType.ATButtonPressed);
		Raise(new EVTTakeCurrency(CurrencyShowOption.CSOActive));
		Raise(new EVTTakeCurrency(CurrencyShowOption.CSOGold));
		Raise(new EVTDie(DieType.CheckPoint));
		Raise(new EVTDie(DieType.PushBack));
		Menu(ActionType.ATSlideStart);
		Menu(ActionType.ATSlideEnd);
		Menu(ActionType.ATSlideStart);
		Raise(new EVTRestart());
		Raise(new EVTDie(DieType.Finish));
		// Expected mapping: button press, carrot (CSOActive), paw (CSOGold), checkpoint, slam
		// (PushBack), slide start and end; a restart stops the slide, and Finish stops the music
		// before the win sound.
		string[] heard = {@"play menuMusic", @"play buttonPress", @"play getCarrot", @"play raisePaw", @"play checkpoint", @"play slam",
			@"play slide", @"stop slide", @"play slide", @"stop slide", @"stop menuMusic", @"play win"};
		Assert.Equal(heard, Told().Where(l => l.StartsWith(@"play ")||l.StartsWith(@"stop ")));
		
		Menu(ActionType.ATSoundEffects);
		// Cleared so that only lines after effects were switched off are checked.
		log.GetStringBuilder().Clear();
		Menu(ActionType.ATButtonPressed);
		Raise(new EVTDie(DieType.Horizontal));
		Assert.DoesNotContain(Told(), l => l.StartsWith(@"play "));
	}
	
	[Fact]
	public void QuestionsAreAnswered(){
		Program.Idle();
		level.test.levels[0].completed = true;
		level.test.levels[0].score = 40;
		List<EVTSend> sends = Listen<EVTSend>();
		List<EVTCharacter> characters = Listen<EVTCharacter>();
		foreach(SendRequestType type in Enum.GetValues<SendRequestType>()){
			Raise(new EVTRequest(type, 7, @"01_01"));
		}
		// 16 question kinds but 14 EVTSend answers: SRTSelectedCharacter is answered by
		// EVTCharacter, and SRTCarrotsTakenOnLevel gets none. SRTNoADS and SRTLevelComplete come
		// back with id -1.
		string[] answers = {@"SRTNoADS -1 0 True", @"SRTLevelComplete -1 0 True", @"SRTRabbitActive 7 0 True", @"SRTGirlActive 7 0 False",
			@"SRTGrannyActive 7 0 False", @"SRTDogActive 7 0 False", @"SRTBottlesCount 7 10 False", @"SRTPortalsCount 7 10 False",
			@"SRTMagnetsCount 7 10 False", @"SRTStartsCount 7 10 False", @"SRTTotalScore 7 1000 False", @"SRTSoundEffects 7 0 True",
			@"SRTMusic 7 0 True", @"SRTHighScoreOfLevelWithName 7 40 False"};
		Assert.Equal(answers, sends.Select(s => s.type+@" "+s.id+@" "+s._int+@" "+s._bool));
		Assert.Equal(CharacterType.CTRabbit, Assert.Single(characters, c => c.sendType==SendType.STSend).character);
	}
	
	[Fact]
	public void ScoreQuestionsAreAnswered(){
		Program.Idle();
		level.test.levels[1].score = 70;
		List<EVTScore> scores = Listen<EVTScore>();
		Raise(new EVTScore(ScoreType.STHighScoreRequest, @"01_02", 0));
		Raise(new EVTScore(ScoreType.STTotalScoreRequest, string.Empty, 0));
		// The double space comes from the empty level name in the total-score answer.
		string[] answers = {@"STHighScoreSend 01_02 70", @"STTotalScoreSend  1000"};
		Assert.Equal(answers, scores.Where(s => s.scoreType.ToString().EndsWith(@"Send")).Select(s => s.scoreType+@" "+s.levelName+@" "+s.score));
	}
	
	[Fact]
	public void CurrencyPacksAddOnlyWhenPaidAndBigOnesTurnAdsOff(){
		Program.Idle();
		List<EVTSend> sends = Listen<EVTSend>();
		Menu(ActionType.ATBuy3000);
		// Unpaid, the store prints its message and no currency is sent.
		Assert.Contains(@"store: purchase of carrots_3000 not paid", Told());
		Assert.Empty(sends);
		StoreInventory.paid = true;
		Menu(ActionType.ATBuy1000);
		Assert.True(level.test.showAd);
		Menu(ActionType.ATBuy3000);
		// 1000 + 1000 = 2000, then + 3000 = 5000; only the bigger pack turns ads off.
		Assert.Equal(new[]{2000, 5000}, sends.Select(s => s._int));
		Assert.Equal(5000, Saved().totalScore);
		Assert.False(Saved().showAd);
		Assert.Contains(@"ads: disabled", Told());
	}
	
	/// <summary>
	/// Windows platforms open the iOS pages and emit no analytics, so FirstOrDefault gives null.
	/// </summary>
	[Theory]
	[InlineData(RuntimePlatform.Android, ActionType.ATRateButton, @"open URL rate-android-url", @"analytics: Rate_Android 1")]
	[InlineData(RuntimePlatform.Android, ActionType.ATMoreGamesButton, @"open URL more-games-android-url", @"analytics: MoreGames_Android 1")]
	[InlineData(RuntimePlatform.IPhonePlayer, ActionType.ATRateButton, @"open URL rate-ios-url", @"analytics: Rate_iOS 1")]
	[InlineData(RuntimePlatform.IPhonePlayer, ActionType.ATMoreGamesButton, @"open URL more-games-ios-url", @"analytics: MoreGames_iPhone 1")]
	[InlineData(RuntimePlatform.WindowsPlayer, ActionType.ATRateButton, @"open URL rate-ios-url", null)]
	[InlineData(RuntimePlatform.WindowsPlayer, ActionType.ATMoreGamesButton, @"open URL more-games-ios-url", null)]
	[InlineData(RuntimePlatform.WindowsEditor, ActionType.ATRateButton, @"open URL rate-ios-url", null)]
	[InlineData(RuntimePlatform.WindowsEditor, ActionType.ATMoreGamesButton, @"open URL more-games-ios-url", null)]
	public void RateAndMoreGamesOpenThePlatformsPage(RuntimePlatform platform, ActionType button, string url, string analytics){
		Application.platform = platform;
		Program.Idle();
		Menu(button);
		Assert.Contains(url, Told());
		Assert.Equal(analytics, Told().FirstOrDefault(l => l.StartsWith(@"analytics: ")));
	}
	
	[Fact]
	public void LeavingWritesTheSave(){
		Program.Idle();
		Menu(ActionType.ATPortalProceed);
		// Proceeding spends the portal only in memory; the file still says 10.
		Assert.Equal(10, Saved().portalsCount);
		GameObject.Destroy(level.gameObject);
		Assert.Equal(9, Saved().portalsCount);
	}
}
