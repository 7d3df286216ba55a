// The start: plays the engine's part. It creates the controller in the menu scene "00_00" with
// the inspector's values, runs frames, and raises one event for each line of standard input:
// the event's class name and its constructor's arguments, enums by member name.
using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;

public static class Program{
	
	public static void Main(string[] args){
		Application.platform = (args.Length>0) ? Enum.Parse<RuntimePlatform>(args[0]) : RuntimePlatform.WindowsPlayer;
		PrintEvents();
		MLevel level = Create();
		Idle();
		string line;
		while((line = Console.ReadLine())!=null){
			GameEvent e;
			try{
				e = Parse(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
			}catch(Exception ex){
				Console.WriteLine(@"skipped """+line+@""": "+ex.Message);
				continue;
			}
			Events.instance.Raise(e);
			Idle();
		}
		GameObject.Destroy(level.gameObject);
	}
	
	// The controller's object as the menu scene holds it. Its Start comes with the next frame.
	public static MLevel Create(){
		Application.LoadLevel(@"00_00");
		GameObject go = new GameObject(@"!!!MLevel");
		go.AddComponent<MInput>();
		MLevel level = go.AddComponent<MLevel>();
		level.loadingScreen = new GameObject(@"LoadingScreen");
		foreach(FieldInfo field in typeof(MLevel).GetFields()){
			if(field.FieldType==typeof(AudioClip)){
				AudioClip clip = new AudioClip();
				clip.name = field.Name;
				field.SetValue(level, clip);
			}
		}
		level.defaultCharacter = CharacterType.CTRabbit;
		level.unlockAllLevels = false;
		level.initialMoneyAmount = 1000;
		level.rateAndroidURL = @"rate-android-url";
		level.rateiOSURL = @"rate-ios-url";
		level.moreGamesAndroidURL = @"more-games-android-url";
		level.moreGamesiOSURL = @"more-games-ios-url";
		return level;
	}
	
	// Runs frames until no coroutine waits, for at most a minute of game time.
	public static void Idle(){
		for(int i=0; (i<3600)&&Engine.RunFrame(); i++){
		}
	}
	
	static GameEvent Parse(string[] words){
		Type type = (words.Length>0) ? typeof(GameEvent).Assembly.GetType(words[0]) : null;
		if((type==null)||!type.IsSubclassOf(typeof(GameEvent))){
			throw new ArgumentException(@"no event of that name");
		}
		foreach(ConstructorInfo constructor in type.GetConstructors()){
			ParameterInfo[] parameters = constructor.GetParameters();
			if(parameters.Length==words.Length-1){
				object[] values = new object[parameters.Length];
				for(int i=0; i<values.Length; i++){
					Type t = parameters[i].ParameterType;
					values[i] = t.IsEnum ? Enum.Parse(t, words[i+1]) : Convert.ChangeType(words[i+1], t, CultureInfo.InvariantCulture);
				}
				return (GameEvent)constructor.Invoke(values);
			}
		}
		throw new ArgumentException(type.Name+@" takes no "+(words.Length-1)+@" arguments");
	}
	
	// Every event raised prints its class and public fields.
	static void PrintEvents(){
		MethodInfo add = typeof(Events).GetMethod(@"AddListener");
		MethodInfo print = typeof(Program).GetMethod(@"Print", BindingFlags.Static|BindingFlags.NonPublic);
		foreach(Type type in typeof(GameEvent).Assembly.GetTypes()){
			if(type.IsSubclassOf(typeof(GameEvent))){
				Delegate listener = Delegate.CreateDelegate(typeof(Events.EventDelegate<>).MakeGenericType(type), print);
				add.MakeGenericMethod(type).Invoke(Events.instance, new object[]{listener});
			}
		}
	}
	
	static void Print(GameEvent e){
		string line = e.GetType().Name;
		foreach(FieldInfo field in e.GetType().GetFields()){
			line += @" "+field.Name+@"="+field.GetValue(e);
		}
		Console.WriteLine(line);
	}
}
