using System;
using System.Collections.Generic;
using System.IO;
using Soomla.Store;
using UnityEngine;
using Xunit;

// The engine stand-in, the bus and the store keep static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test creates the controller as the start does, with the save in a temporary folder, and
// reads what it raises, what it saves and the lines that the stand-ins print.
public class GameTest : IDisposable{
	protected StringWriter log = new StringWriter();
	protected string folder = Directory.CreateTempSubdirectory().FullName;
	protected MLevel level;
	
	public GameTest(){
		Console.SetOut(log);
		Application.persistentDataPath = folder;
		Application.platform = RuntimePlatform.WindowsPlayer;
		Events.instance = new Events();
		level = Program.Create();
	}
	
	public void Dispose(){
		Engine.Reset();
		StoreInventory.paid = false;
		Directory.Delete(folder, true);
	}
	
	protected List<T> Listen<T>() where T : GameEvent{
		List<T> raised = new List<T>();
		Events.instance.AddListener<T>(raised.Add);
		return raised;
	}
	
	protected void Raise(GameEvent e){
		Events.instance.Raise(e);
		Program.Idle();
	}
	
	protected void Menu(ActionType action){
		Raise(new EVTMenu(action));
	}
	
	protected LevelPack Saved(){
		return LevelPack.Load(folder+@"/xml/levelsData.xml");
	}
	
	protected string[] Told(){
		return log.ToString().Split(Environment.NewLine);
	}
}

// Stands for a script of the menu scene that answers the "Restore" message.
public class RestoreProbe : MonoBehaviour{
	public bool restored;
	
	void Restore(){
		restored = true;
	}
}
