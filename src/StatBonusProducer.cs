/*
 * A loot producer whose loot is a stat bonus of the chosen type and value. The loot is built in
 * Awake before the base setup, and it is rebuilt whenever StatValue changes to a different number.
 */
using System.IO;
using UnityEngine;

public class StatBonusProducer : LootProducer
{
    #region Fields

    public StatBonusType StatBonusType;

    [SerializeField]
    int _statValue;
    #endregion

    #region Properties

    public int StatValue
    {
        get { return _statValue; }
        set
        {
            // An equal value skips the rebuild. Changing StatBonusType alone does not rebuild the
            // loot.
            if (_statValue != value)
            {
                _statValue = value;
                Loot = LootFactory.Create(StatBonusType, value);
            }
        }
    }

    #endregion

    #region Methods

    protected override void Awake()
    {
        Loot = LootFactory.Create(StatBonusType, _statValue);
        base.Awake();
    }
    #endregion
}
