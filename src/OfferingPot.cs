/*
 * A clearable node that accepts one idol or baby from the player: the action is available while
 * the pot is uncleared and such an item is carried, and making it plays an attack, marks the pot
 * cleared and takes the first such item in slot order. Nothing is given in return.
 */
using UnityEngine;
using System.Collections;

public class OfferingPot : ClearableNode
{
    public override bool HasAction()
    {
        bool hasSatisfactoryOffering = false;
        if(!_clearedHandler.Cleared)
        {
            for (int i = 0; i < _player.Equipment.Length; i++)
            {
                if (_player.Equipment[i] != null)
                {
                    if (_player.Equipment[i].Type == EquipmentType.Idol || 
                        _player.Equipment[i].Type == EquipmentType.Baby)
                    {
                        hasSatisfactoryOffering = true;
                        break;
                    }
                }
            }
        }
        return hasSatisfactoryOffering;
    }

    public override void DoAction()
    {
        StartCoroutine(DoOffer());
    }

    IEnumerator DoOffer()
    {
        _player.PlayAttack();
        yield return new WaitForSeconds(0.3f);

        SoundEffectsController.Play(SoundType.Gravestone3, 1.0f, 1.0f);

        _clearedHandler.Cleared = true;
        Scaler.Pulse();

        for (int i = 0; i < _player.Equipment.Length; i++)
        {
            if (_player.Equipment[i] != null)
            {
                if (_player.Equipment[i].Type == EquipmentType.Idol || 
                    _player.Equipment[i].Type == EquipmentType.Baby)
                {
                    // Only the first matching item is removed, even when the player carries
                    // several.
                    _player.RemoveEquipment(i);
                    break;
                }
            }
        }

        ReportActionComplete();
    }

    public override string GetName()
    {
        return GetTypeName();
    }
}
