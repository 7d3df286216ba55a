// Stand-in for Countly analytics (CountlyManager): not the service, it prints each event.
using System;

public class CountlyManager{
	public static void Emit(string key, long count){
		Console.WriteLine(@"analytics: "+key+@" "+count);
	}
}
