/*
 * Caches the Scaler on its object and exposes a TargetType field.
 */
using UnityEngine;
using UnityEngine.UI;

public class LootCalloutTarget : MonoBehaviour
{
    public Scaler Scaler { get; private set; }

    public TargetType type;


    void Awake()
    {
        Scaler = GetComponent<Scaler>();
    }
}
