/*
 * Runs a tutorial step that opens the ruin's area, pans the camera to the ruin, shows a quests
 * message, then pops the pushed camera state. ActionComplete fires when the message is closed, not
 * when the coroutine ends.
 */
using System.Collections;
using I2.Loc;
using UnityEngine;

public class TutorialQuestDiscovery : MonoBehaviour, IActionable
{
	private WorldArea _worldArea;

	private Ruin _ruin;

	private CameraController _cameraController;

	public event System.Action<IActionable> ActionComplete;

	private void Awake()
	{
		_worldArea = GetComponent<WorldArea>();
		_ruin = _worldArea.GetComponentInChildren<Ruin>();
		_cameraController = GameManager.Instance.CameraController;
	}

	public bool HasAction()
	{
		return true;
	}

	public void DoAction()
	{
		StartCoroutine(ShowQuest());
	}

	private IEnumerator ShowQuest()
	{
		_worldArea.Open(_ruin.WorldAreaCoords);
		_cameraController.PushState();
		_cameraController.TargetPosition = _ruin.transform.position;
		// Waits one frame at a time until the camera pan finishes.
		while (_cameraController.Moving)
		{
			yield return null;
		}
		MessageBox.Show(ScriptLocalization.Get("Quests"), ScriptLocalization.Get("QUESTS Message"), OnQuestsMessageClosed, LootFactory.GetIcon(StatBonusType.Fame));
		// The camera state is popped three seconds later, whether or not the message was closed.
		yield return new WaitForSeconds(3f);
		yield return _cameraController.PopState();
	}

	private void OnQuestsMessageClosed()
	{
		if (this.ActionComplete != null)
		{
			this.ActionComplete(this);
		}
	}
}
