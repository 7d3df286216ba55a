/*
 * Holds the save: every level's best result, plus currency, power-up counts, settings and unlocked
 * characters. XmlSerializer reads and writes it whole. Save replaces any existing file; Load opens
 * an existing one and throws if it is missing.
 */
using System;
using System.IO;
using System.Xml.Serialization;

// One level of the save.
public class Level{
	public string name;
	public int score;
	public bool completed;
	public bool allCups;
	public bool moSlams;
}

// The save: the levels and the player's progress, written as XML.
public class LevelPack{
	public Level[] levels;
	public int totalScore;
	public CharacterType selectedCharacter;
	public int starsCount;
	public int bottlesCount;
	public int portalsCount;
	public int magnetsCount;
	public bool soundEffectsEnabled;
	public bool musicEnabled;
	public bool rabbitActive;
	public bool girlActive;
	public bool grannyActive;
	public bool dogActive;
	public bool showAd;
	
	public void AddLevel(Level level){
		// Starts from a null array and grows by one on each call, copying the array every time.
		Array.Resize(ref levels, (levels==null) ? 1 : levels.Length+1);
		levels[levels.Length-1] = level;
	}
	
	public void Save(string path){
		using(FileStream stream = new FileStream(path, FileMode.Create)){
			new XmlSerializer(typeof(LevelPack)).Serialize(stream, this);
		}
	}
	
	public static LevelPack Load(string path){
		using(FileStream stream = new FileStream(path, FileMode.Open)){
			return (LevelPack)new XmlSerializer(typeof(LevelPack)).Deserialize(stream);
		}
	}
}
