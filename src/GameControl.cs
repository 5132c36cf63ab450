using UnityEngine;

/// <summary>
/// App-level settings of the running root prefab: which save slot it plays and whether it is the
/// tutorial.
/// </summary>
public class GameControl : MonoBehaviour
{
    [SerializeField]
    private bool _tutorial;

    [SerializeField]
    private int _saveSlotIndex;

    public static GameControl Instance { get; private set; }

    public static bool IsMobile
    {
        get { return Application.isMobilePlatform; }
    }

    public bool Tutorial
    {
        get { return _tutorial; }
    }

    public int SaveSlotIndex
    {
        get { return _saveSlotIndex; }
    }

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }
}
