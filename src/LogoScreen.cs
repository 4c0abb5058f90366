/*
 * Shows the logo scene for one second, then loads the menu.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LogoScreen : MonoBehaviour {

    private void Update() {
        if(Time.timeSinceLevelLoad > 1) {
            SceneManager.LoadScene("Menu");
        }
    }
}
