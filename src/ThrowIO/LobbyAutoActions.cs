/*
 * Init subscribes to UI state changes and scene loads, and each scene load clears questsCalled.
 * Neither handler runs until Init is called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ThrowIO
{
	public class LobbyAutoActions : MonoBehaviour
	{
		private bool questsCalled;

		public void Init()
		{
			Core.UI.onStateChanged += onUIStateChanged;
			SceneManager.sceneLoaded += onSceneLoaded;
		}

		private void onSceneLoaded(Scene scene, LoadSceneMode mode)
		{
			questsCalled = false;
		}

		private void onUIStateChanged(UIState state)
		{
		}
	}
}
