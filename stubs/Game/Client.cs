// Stand-ins for the rest of the game client that GrassSpawn calls. The network client has no socket
// and no server is rebuilt: it only keeps whether it is connected and prints what it would send.
using UnityEngine;

public interface IClientComponent
{
}

public interface INeedsToStartDisabled
{
}

public static class MainCamera
{
	public static Camera mainCamera;
}

public static class Bootstrap
{
	public static bool isPresent;
}

public static class GameManager
{
	public static void Destroy(Component component, float delay)
	{
		Object.Destroy(component.gameObject);
	}
}

public static class CoroutineEx
{
	public static WaitForEndOfFrame waitForEndOfFrame = new WaitForEndOfFrame();
}

public static class ConsoleNetwork
{
	public static void ClientRunOnServer(string command)
	{
		Debug.Log("Server command: " + command);
	}
}

namespace Network
{
	public static class Net
	{
		public static Client cl = new Client();
	}

	public class Client
	{
		private bool connected;

		public void Connect(string address)
		{
			connected = true;
			Debug.Log("Connected to " + address);
		}

		public bool IsConnected()
		{
			return connected;
		}

		public void Disconnect(string reason, bool sendReasonToServer)
		{
			connected = false;
			Debug.Log("Disconnected: " + reason);
		}
	}
}
