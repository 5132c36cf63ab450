using System;
using System.Collections;
using I2.Loc;
using UnityEngine;

/// <summary>
/// Plays the special world events: the camera flies to the source node, the node is revealed with
/// its effect and sound, and a message tells what happened. ActionComplete is raised when the
/// message is closed and the camera is back.
/// </summary>
public class SpecialEventManager : MonoBehaviour, IActionable
{
    public enum SpecialEventType
    {
        Kingdom,
        CaveOfLegend,
        SpiritStatue,
        Eruption
    }

    private SpecialEventType _type;
    private GameObject _source;
    private bool _messageClosed;

    public event Action<IActionable> ActionComplete;

    public void DoEvent(SpecialEventType type, GameObject source)
    {
        _type = type;
        _source = source;
        DoAction();
    }

    public bool HasAction()
    {
        return _source != null;
    }

    public void DoAction()
    {
        StartCoroutine(PlayEvent());
    }

    IEnumerator PlayEvent()
    {
        GameManager.Instance.ClosePanels();

        Node node = _source.GetComponent<Node>();
        Sprite icon = null;
        if (node != null)
        {
            node.HostWorldArea.Open(node.WorldAreaCoords);
            icon = NodeFactory.GetIcon(node.type);
        }

        CameraController cameraController = GameManager.Instance.CameraController;
        cameraController.PushState();
        cameraController.TargetPosition = _source.transform.position;
        while (cameraController.Moving)
        {
            yield return null;
        }

        switch (_type)
        {
            case SpecialEventType.Kingdom:
                SoundEffectsController.Play(SoundType.KingdomHorns);
                break;
            case SpecialEventType.CaveOfLegend:
                SoundEffectsController.Play(SoundType.Haunt);
                break;
            case SpecialEventType.SpiritStatue:
                if (node != null && node.HostWorldArea.Boss != null)
                {
                    SoundEffectsController.PlayBossSound(node.HostWorldArea.Boss.BossClass);
                }
                break;
            case SpecialEventType.Eruption:
                SoundEffectsController.Play(SoundType.Volcano);
                break;
        }
        if (node != null)
        {
            node.PlayEffect(_type == SpecialEventType.Eruption ? "FX/FireParticleFX" : "FX/LevelUpParticleFX", true, 1.5f);
        }

        // The title key is the event type's name and the message key adds " Message", as the
        // tutorial boxes do.
        _messageClosed = false;
        MessageBox.Show(ScriptLocalization.Get(_type.ToString()), ScriptLocalization.Get(_type + " Message"), OnMessageClosed, icon);
        while (!_messageClosed)
        {
            yield return null;
        }

        yield return cameraController.PopState();

        _source = null;
        if (ActionComplete != null)
        {
            ActionComplete(this);
        }
    }

    void OnMessageClosed()
    {
        _messageClosed = true;
    }
}
