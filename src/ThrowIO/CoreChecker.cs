/*
 * On Awake, loads the "First" scene whenever Core.GameData is null.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ThrowIO
{
  public class CoreChecker : MonoBehaviour
  {
    private void Awake()
    {
      if (Core.GameData == null) SceneManager.LoadScene("First");
    }
  }
}
