using System;
using UnityEngine;

/// <summary>
/// Shows one loot on a node. Picking the loot up destroys the host.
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

    void OnDestroy()
    {
        if (Destroyed != null)
        {
            Destroyed();
        }
    }
}
