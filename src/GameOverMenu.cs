/*
 * Fills the game-over screen with the saved run's stats and character parts each time it is
 * enabled. It also lets the player share a screenshot. Capturing deletes any earlier screenshot,
 * takes a new one, waits up to five seconds for the file to appear, and then passes its path to
 * NativeShare.
 */
using System.IO;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameOverMenu : MonoBehaviour
{
    public Transform StatsPanel;

    private CharacterRig _characterRig;
    private Text[] _statTexts;

    private NativeShare share;

    private string pathToImage;
    private string screenshotFilename;

    private void Awake()
    {
        _characterRig = GetComponentInChildren<CharacterRig>();

        // OnEnable writes seven stats to indexes 0 to 6, so the order of these child texts decides
        // which stat each one shows.
        _statTexts = StatsPanel.GetComponentsInChildren<Text>();


        screenshotFilename = "screenshot.png";
        share = GetComponent<NativeShare>();
        pathToImage = Application.persistentDataPath + "/" + screenshotFilename;
    }

    private void OnEnable()
    {
        // The save is reloaded on every enable, so the panel matches the current save slot.
        GameSaveInfo saveData = SaveLoadManager.LoadGameSaveInfo(GameControl.Instance.SaveSlotIndex);

        _characterRig.SetParts(saveData.PlayerRigIndices, saveData.PlayerRigColors);

        _statTexts[0].text = saveData.TotalYears.ToString();
        _statTexts[1].text = saveData.CurrentGeneration.ToString();
        _statTexts[2].text = saveData.TotalFame.ToString();
        _statTexts[3].text = saveData.TotalMoney.ToString();
        _statTexts[4].text = saveData.TotalKills.ToString();
        _statTexts[5].text = saveData.TotalBuilt.ToString();
        _statTexts[6].text = saveData.TotalQuests.ToString();
    }
    
    public void OnClickCapture()
    {
        StartCoroutine("CaptureScreen");
    }
    IEnumerator CaptureScreen()
    {
        // Removing the old file lets the wait loop below tell when the new capture exists.
        if (File.Exists(pathToImage))
        {
            File.Delete(pathToImage);
        }
        Application.CaptureScreenshot(screenshotFilename);

        float startTime = Time.time;

        while (!File.Exists(pathToImage))
        {
            // This is checked once per frame. After five seconds the coroutine ends without
            // sharing.
            if (Time.time - startTime > 5)
            {
                yield break;
            }
            yield return null;
        }

        if (File.Exists(pathToImage))
        {
            share.Share("My #HeroGenerations Legacy game.example", pathToImage, string.Empty, string.Empty);
        }
    }
}
