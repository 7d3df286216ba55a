// Stand-in for the Unity engine (UnityEngine): not the engine, a plain replacement with only the
// members that the game's scripts call, so that they build and run outside Unity. It keeps the
// scene's GameObjects, runs frames of 1/60 s with Start and coroutines (Engine.RunFrame), and
// prints what a player would see or hear: scene loads, URLs opened, clips played and stopped,
// and Debug.Log.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine{

	public class SerializeField : Attribute{
	}
	
	public class Object{
		public string name;
		
		// Destroys at once: the object leaves the scene and its enabled components get OnDisable.
		public static void Destroy(Object obj){
			GameObject go = obj as GameObject;
			if((go!=null)&&Engine.objects.Remove(go)){
				foreach(Component c in go.components.ToArray()){
					Behaviour b = c as Behaviour;
					if((b!=null)&&b.enabled){
						Engine.Call(c, @"OnDisable");
					}
				}
			}
		}
		
		public static void DestroyImmediate(Object obj){
			Destroy(obj);
		}
		
		public static Object Instantiate(Object original){
			GameObject copy = new GameObject(original.name+@"(Clone)");
			copy.tag = ((GameObject)original).tag;
			return copy;
		}
		
		public static void DontDestroyOnLoad(Object target){
			Component c = target as Component;
			GameObject go = (c!=null) ? c.gameObject : (GameObject)target;
			go.keep = true;
		}
	}
	
	public class GameObject : Object{
		public string tag = @"Untagged";
		public Transform transform = new Transform();
		internal bool active = true;
		internal bool keep;
		internal List<Component> components = new List<Component>();
		
		public GameObject(string name){
			this.name = name;
			Engine.objects.Add(this);
		}
		
		public void SetActive(bool value){
			active = value;
		}
		
		public T AddComponent<T>() where T : Component, new(){
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			Engine.Call(c, @"OnEnable");
			return c;
		}
		
		public T GetComponent<T>() where T : Component{
			foreach(Component c in components){
				if(c is T){
					return (T)c;
				}
			}
			return null;
		}
		
		public void SendMessage(string methodName, SendMessageOptions options){
			foreach(Component c in components.ToArray()){
				Engine.Call(c, methodName);
			}
		}
		
		public static GameObject Find(string name){
			return Engine.objects.Find(go => go.active&&(go.name==name));
		}
		
		public static GameObject[] FindGameObjectsWithTag(string tag){
			return Engine.objects.FindAll(go => go.active&&(go.tag==tag)).ToArray();
		}
		
		public static GameObject FindWithTag(string tag){
			return Engine.objects.Find(go => go.active&&(go.tag==tag));
		}
	}
	
	public class Component : Object{
		public GameObject gameObject;
		
		public T GetComponent<T>() where T : Component{
			return gameObject.GetComponent<T>();
		}
	}
	
	public class Behaviour : Component{
		public bool enabled = true;
	}
	
	public class MonoBehaviour : Behaviour{
		internal bool started;
		
		public void StartCoroutine(IEnumerator routine){
			Engine.StartCoroutine(this, routine);
		}
	}
	
	public class Transform{
		public Vector3 localScale = new Vector3(1f, 1f, 1f);
	}
	
	public struct Vector3{
		public float x;
		public float y;
		public float z;
		
		public Vector3(float x, float y, float z){
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}
	
	public class Animator : Behaviour{
	}
	
	public class AudioClip : Object{
	}
	
	public class AudioSource : Behaviour{
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;
		private bool playing;
		
		public void Play(){
			if(clip!=null){
				playing = true;
				Console.WriteLine(@"play "+clip.name);
			}
		}
		
		public void Stop(){
			if(playing){
				playing = false;
				Console.WriteLine(@"stop "+clip.name);
			}
		}
	}
	
	public enum RuntimePlatform{
		WindowsEditor,
		WindowsPlayer,
		IPhonePlayer,
		Android
	}
	
	public enum SendMessageOptions{
		DontRequireReceiver
	}
	
	public static class Application{
		public static RuntimePlatform platform = RuntimePlatform.WindowsPlayer;
		public static string persistentDataPath = Environment.CurrentDirectory;
		public static int targetFrameRate;
		public static string loadedLevelName { get; private set; } = string.Empty;
		
		// Scenes switch at once, so no load is ever in progress.
		public static bool isLoadingLevel{
			get{ return false; }
		}
		
		public static void OpenURL(string url){
			Console.WriteLine(@"open URL "+url);
		}
		
		// Every object not kept by DontDestroyOnLoad belongs to the old scene and is destroyed.
		public static void LoadLevel(string name){
			Console.WriteLine(@"load scene "+name);
			loadedLevelName = name;
			foreach(GameObject go in Engine.objects.ToArray()){
				if(!go.keep){
					Object.Destroy(go);
				}
			}
		}
		
		public static void LoadLevelAdditive(string name){
			Console.WriteLine(@"load scene "+name+@" additively");
		}
	}
	
	public static class QualitySettings{
		public static int vSyncCount;
	}
	
	public static class Debug{
		public static void Log(object message){
			Console.WriteLine(message);
		}
	}
	
	public static class Time{
		public static float deltaTime = 1f/60f;
	}
	
	public class WaitForSeconds{
		internal float seconds;
		
		public WaitForSeconds(float seconds){
			this.seconds = seconds;
		}
	}
	
	// The engine's own loop, which Unity runs by itself: the start and the tests run it here.
	public static class Engine{
		internal static List<GameObject> objects = new List<GameObject>();
		private static List<Routine> routines = new List<Routine>();
		private static int frame;
		
		private class Routine{
			public MonoBehaviour owner;
			public IEnumerator body;
			public float resumeAt;
		}
		
		private static float time{
			get{ return frame/60f; }
		}
		
		// One frame: Start for each component that has not had it, then every coroutine whose
		// wait is over. Returns whether a coroutine still waits.
		public static bool RunFrame(){
			frame++;
			foreach(GameObject go in objects.ToArray()){
				foreach(Component c in go.components.ToArray()){
					MonoBehaviour m = c as MonoBehaviour;
					if((m!=null)&&!m.started&&m.enabled&&objects.Contains(go)){
						m.started = true;
						Call(m, @"Start");
					}
				}
			}
			foreach(Routine r in routines.ToArray()){
				if(!objects.Contains(r.owner.gameObject)||((time>=r.resumeAt)&&!Step(r))){
					routines.Remove(r);
				}
			}
			return routines.Count>0;
		}
		
		// Destroys every object and drops every coroutine, so that a test starts from an empty scene.
		public static void Reset(){
			foreach(GameObject go in objects.ToArray()){
				Object.Destroy(go);
			}
			routines.Clear();
		}
		
		internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body){
			Routine r = new Routine();
			r.owner = owner;
			r.body = body;
			if(Step(r)){
				routines.Add(r);
			}
		}
		
		// Runs a coroutine up to its next yield; false once it has ended.
		private static bool Step(Routine r){
			if(!r.body.MoveNext()){
				return false;
			}
			WaitForSeconds wait = r.body.Current as WaitForSeconds;
			r.resumeAt = (wait!=null) ? time+wait.seconds : 0f;
			return true;
		}
		
		internal static void Call(Component c, string method){
			MethodInfo m = c.GetType().GetMethod(method, BindingFlags.Instance|BindingFlags.Public|BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if(m!=null){
				m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, null, null);
			}
		}
	}
}
