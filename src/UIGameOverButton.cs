/*
 * Game-over menu: hidden at start and toggled with Escape. It is forced open every frame once the
 * player ship's water ratio reaches 1, so it cannot be closed then. RestartScene reloads build
 * index 0.
 */
using UnityEngine;

using UnityEngine.SceneManagement;


public class UIGameOverButton : MonoBehaviour
{
    public GameObject mainMenu;

    public void RestartScene()
    {
        Debug.Log("click");
        SceneManager.LoadScene(0);
    }

	// Use this for initialization
	public void Start ()
    {
        mainMenu.SetActive(false);
    }
	
	// Update is called once per frame
	public void Update ()
    {

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            mainMenu.SetActive(!mainMenu.activeSelf);
        }    

        if (Ship.playerShip.WaterLevelRatio() >= 1)
        {

            mainMenu.SetActive(true);
        }

    }
}
