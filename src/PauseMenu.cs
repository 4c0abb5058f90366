/*
 * Pause panel that freezes the game by setting timeScale to 0 and hiding the in-game controls, and
 * Resume undoes each step. gameIsPaused is static so other scripts can read it.
 */
using UnityEngine;

public class PauseMenu : MonoBehaviour
{
    public static bool gameIsPaused = false;

    public GameObject pauseButton;

    public void Pause() {
        gameObject.SetActive(true);
        Time.timeScale = 0f;
        gameIsPaused = true;
        LevelController.instance.disableControls();
    }
    public void Resume() {
        gameObject.SetActive(false);
        Time.timeScale = 1f;
        gameIsPaused = false;
        LevelController.instance.enableControls();
    }
}
