/*
 * Main menu of the music mini-games: buttons load the piano, xylophone or drum scene, and pressing
 * Escape twice within about a second quits the app.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MusicGameMainMenu : MonoBehaviour
{

    public Text exitTip;
    public GameObject btnPiano;
    public GameObject btnDrum;
    public GameObject btnXyiphone;
    float timer;

    // Use this for initialization
    void Start()
    {
        exitTip.enabled = false;
    }

    int downExitCount = 0;
    // Update is called once per frame
    void Update()
    {
        // Once a second has passed on the timer, the press count is cleared and the tip hidden, so
        // a first Escape press arms quitting only until then.
        timer += Time.deltaTime;
        if (timer >= 1f)
        {
            timer = 0f;
            downExitCount = 0;
            exitTip.enabled = false;
        }
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (downExitCount == 0)
            {
                // The first press restarts the timer, giving a full second for the second press.
                timer = 0;
                downExitCount++;
                exitTip.enabled = true;
            }
            else if (downExitCount == 1)
            {
                Application.Quit();
            }
        }
    }

    public void GoPiano()
    {
        SceneManager.LoadScene("piano");
    }


    public void GoXylophone()
    {
        SceneManager.LoadScene("Xylophone");
    }
    public void GoDrum()
    {
        SceneManager.LoadScene("Drum");
    }
    
}
