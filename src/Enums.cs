/// <summary>
/// Names the values that events carry: menu actions, request and score message kinds, menu states,
/// effect and death kinds, and characters. Program parses each one from an input word by its member
/// name, and XmlSerializer writes CharacterType into the save by name, so renaming a member changes
/// both the input lines and the file.
/// </summary>
public enum ActionType{
	ATRateButton,
	ATMoreGamesButton,
	ATBuy1000,
	ATBuy3000,
	ATBuy7000,
	ATBuy15000,
	ATBuy45000,
	ATBuy95000,
	ATBackAdditive,
	ATLooseAdditive,
	ATWinAdditive,
	ATBuyGigl,
	ATBuyRabbit,
	ATBuyGranny,
	ATBuyDog,
	ATBuyStar,
	ATBuyPortal,
	ATBuyMagnet,
	ATBuyBottle,
	TACheckMagnetCount,
	ATApplyMagnet,
	ATMagnetProceed,
	ATCheckBottleCount,
	ATApplyBottle,
	ATBottleProceed,
	ATCheckPortalCount,
	ATApplyPortal,
	ATPortalFail,
	ATPortalProceed,
	ATSoundEffects,
	ATMusic,
	ATSlideStart,
	ATSlideEnd,
	ATButtonPressed,
	ATSetLevels,
	ATSelectGirl,
	ATSelectRabbit,
	ATSelectGranny,
	ATSelectDog,
	ATLoadLevelAtLevelsPage,
	ATLoadLevelManager,
	ATLoadShop,
	ATRestartLevel,
	ATResume,
	ATEnableButtons,
	ATDisableButtons,
	ATNextLevel,
	ATPause,
	ATStartFromCheckpoint
}

/// <summary>
/// QuestionsAreAnswered walks these members with Enum.GetValues in declaration order and expects
/// its answers in that same order, so reordering them changes that test.
/// </summary>
public enum SendRequestType{
	SRTNoADS,
	SRTLevelComplete,
	SRTRabbitActive,
	SRTGirlActive,
	SRTGrannyActive,
	SRTDogActive,
	SRTBottlesCount,
	SRTPortalsCount,
	SRTMagnetsCount,
	SRTStartsCount,
	SRTTotalScore,
	SRTSoundEffects,
	SRTMusic,
	SRTHighScoreOfLevelWithName,
	SRTSelectedCharacter,
	SRTCarrotsTakenOnLevel
}

public enum MenuState{
	MSNone,
	MSLevels,
	MSShop
}

public enum EffectType{
	ETButton,
	ETCheckPoint,
	ETGetCarrot,
	ETGetPow,
	ETGetStar,
	ETSlam,
	ETSlide,
	ETWin
}

public enum DieType{
	Start,
	CheckPoint,
	PushBack,
	Horizontal,
	Finish
}

public enum CurrencyShowOption{
	CSOActive,
	CSOGold
}

public enum ExecutionOrderEventType{
	EOLevelLoaded,
	EOCameraPlaced,
	EOSplashDeleted,
	EOTCanProceedLoad
}

public enum ScoreType{
	STHighScoreRequest,
	STHighScoreSend,
	STTotalScoreRequest,
	STTotalScoreSend
}

public enum SendType{
	STRequest,
	STSend
}

/// <summary>
/// CTRabbit is member zero, so an EVTCharacter built with only a SendType carries CTRabbit as its
/// character.
/// </summary>
public enum CharacterType{
	CTRabbit,
	CTGirl,
	CTGranny,
	CTDog
}
