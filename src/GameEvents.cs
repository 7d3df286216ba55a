// The game's events, each with the fields that its listeners read.

public class EVTLevelComplete : GameEvent{
	/// <summary>
	/// FinishingALevelMergesItsResultIntoTheSave expects the saved score to stay at 120 after a
	/// later result of 80, with the flags of both results kept.
	/// </summary>
	public int score;
	public bool noSlams;
	public bool allCups;
	/// <summary>
	/// The tests pass false here to leave the level uncompleted in the save, and true to save the
	/// result and let ATNextLevel move on.
	/// </summary>
	public bool loadMenu;
	
	public EVTLevelComplete(int score, bool noSlams, bool allCups, bool loadMenu){
		this.score = score;
		this.noSlams = noSlams;
		this.allCups = allCups;
		this.loadMenu = loadMenu;
	}
}

public class EVTMenu : GameEvent{
	public ActionType whatHappens;
	
	public EVTMenu(ActionType whatHappens){
		this.whatHappens = whatHappens;
	}
}

public class EVTCharacter : GameEvent{
	public SendType sendType;
	public CharacterType character;
	
	/// <summary>
	/// Used for questions (STRequest); character keeps its default, CTRabbit, and the tests expect
	/// the answer as a separate STSend event.
	/// </summary>
	public EVTCharacter(SendType sendType){
		this.sendType = sendType;
	}
	
	public EVTCharacter(SendType sendType, CharacterType character){
		this.sendType = sendType;
		this.character = character;
	}
}

public class EVTLoadLevel : GameEvent{
	public string levelName;
	/// <summary>
	/// When true, the scene loads over the current one, and the tests expect
	/// Application.loadedLevelName to stay unchanged.
	/// </summary>
	public bool additive;
	
	public EVTLoadLevel(string levelName, bool additive){
		this.levelName = levelName;
		this.additive = additive;
	}
}

public class EVTExecutionOrder : GameEvent{
	public ExecutionOrderEventType type;
	
	public EVTExecutionOrder(ExecutionOrderEventType type){
		this.type = type;
	}
}

// A question; the answer goes back with the asker's id.
public class EVTRequest : GameEvent{
	public SendRequestType type;
	public int id;
	/// <summary>
	/// Carries the level name for SRTHighScoreOfLevelWithName; with "01_01" and a stored score of
	/// 40 the test expects an answer of 40.
	/// </summary>
	public string _string;
	
	/// <summary>
	/// Chains with id -1 and a null string.
	/// </summary>
	public EVTRequest(SendRequestType type) : this(type, -1, null){
	}
	
	public EVTRequest(SendRequestType type, int id, string _string){
		this.type = type;
		this.id = id;
		this._string = _string;
	}
}

// A value sent out, as an answer to the asker with that id, or to everyone with -1.
public class EVTSend : GameEvent{
	public SendRequestType type;
	public int id;
	/// <summary>
	/// Counts, scores and currency go here; on/off settings go in _bool, as the tests read them.
	/// </summary>
	public int _int;
	public int _int2;
	public bool _bool;
	public string _string;
	
	/// <summary>
	/// Chains with _int2 at 0, _bool false and _string null.
	/// </summary>
	public EVTSend(SendRequestType type, int id, int _int) : this(type, id, _int, 0, false, null){
	}
	
	public EVTSend(SendRequestType type, int id, int _int, int _int2, bool _bool) : this(type, id, _int, _int2, _bool, null){
	}
	
	public EVTSend(SendRequestType type, int id, int _int, int _int2, bool _bool, string _string){
		this.type = type;
		this.id = id;
		this._int = _int;
		this._int2 = _int2;
		this._bool = _bool;
		this._string = _string;
	}
}

public class EVTDie : GameEvent{
	public DieType dieType;
	
	public EVTDie(DieType dieType){
		this.dieType = dieType;
	}
}

public class EVTTakeCurrency : GameEvent{
	public CurrencyShowOption takenType;
	
	public EVTTakeCurrency(CurrencyShowOption takenType){
		this.takenType = takenType;
	}
}

/// <summary>
/// Carries no fields; Events.Raise finds listeners by the exact runtime type, so the type alone is
/// the message.
/// </summary>
public class EVTRestart : GameEvent{
}

public class EVTScore : GameEvent{
	/// <summary>
	/// One class serves both directions: the tests raise the Request kinds and read back only the
	/// kinds whose names end in Send.
	/// </summary>
	public ScoreType scoreType;
	public string levelName;
	public int score;
	
	public EVTScore(ScoreType scoreType, string levelName, int score){
		this.scoreType = scoreType;
		this.levelName = levelName;
		this.score = score;
	}
}

public class EVTLevelItem : GameEvent{
	public int score;
	public bool allCups;
	public bool noSlams;
	public string name;
	/// <summary>
	/// Whether the level's button is open; TheLevelListOpensTheLevelAfterEachCompletedOne reads one
	/// event per level in save order.
	/// </summary>
	public bool activate;
	
	public EVTLevelItem(int score, bool allCups, bool noSlams, string name, bool activate){
		this.score = score;
		this.allCups = allCups;
		this.noSlams = noSlams;
		this.name = name;
		this.activate = activate;
	}
}

public class EVTPause : GameEvent{
	public bool pause;
	
	public EVTPause(bool pause){
		this.pause = pause;
	}
}

public class EVTStartFromCheckpoint : GameEvent{
}
