using System;
using UnityEngine;

/// <summary>
/// Shows one loot on a node, and gives it to the player who steps there. Picking the loot up
/// destroys the host.
/// </summary>
public class LootHost : MonoBehaviour
{
    private Loot _loot;
    private SpriteRenderer _renderer;
    private Scaler _scaler;

    public event Action Destroyed;

    public Loot Loot
    {
        get { return _loot; }
        set
        {
            _loot = value;
            Renderer.sprite = _loot != null ? _loot.WorldIcon : null;
        }
    }

    /// <summary>
    /// Fetched on first use, so a host that is not awake yet can already be given its loot.
    /// </summary>
    public SpriteRenderer Renderer
    {
        get
        {
            if (_renderer == null)
            {
                _renderer = GetComponent<SpriteRenderer>();
            }
            return _renderer;
        }
    }

    public Scaler Scaler
    {
        get
        {
            if (_scaler == null)
            {
                _scaler = GetComponent<Scaler>();
            }
            return _scaler;
        }
    }

    void OnEnable()
    {
        if (GameManager.Instance != null && GameManager.Instance.Player != null)
        {
            GameManager.Instance.Player.MoveComplete += OnPlayerMoveComplete;
        }
    }

    void OnDisable()
    {
        if (GameManager.Instance != null && GameManager.Instance.Player != null)
        {
            GameManager.Instance.Player.MoveComplete -= OnPlayerMoveComplete;
        }
    }

    /// <summary>
    /// The player picks the loot up on ending a move on its node, staying put included. Equipment
    /// with no free slot stays where it lies.
    /// </summary>
    void OnPlayerMoveComplete(Character player)
    {
        if (_loot != null && _loot.HostNode != null && player.HostNode == _loot.HostNode && !player.Dead)
        {
            player.ReceiveLoot(_loot);
        }
    }

    void OnDestroy()
    {
        if (Destroyed != null)
        {
            Destroyed();
        }
    }
}
