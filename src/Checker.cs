using UnityEngine;

public static class Checker
{
	public static void Check()
	{
		foreach (GrassSpawn instance in GrassSpawn.Instances)
		{
			// One pass of the watch at once; a pass that fails quits the process before the line below.
			instance.Watching().MoveNext();
		}
		Debug.Log("Client check passed.");
	}
}
