using I2.Loc;
using UnityEngine;

/// <summary>
/// Base of the tutorial stages. A stage starts disabled and runs from Initialize until it disables
/// itself; the next stage then starts. While a stage runs, a move that the game refuses shows the
/// stage's disallowed message.
/// </summary>
public abstract class TutorialSequence : MonoBehaviour
{
	[SerializeField]
	protected Callout _targetArrow;
	[SerializeField]
	private TutorialSequence _nextSequence;

	protected Player _player;
	protected WorldArea _worldArea;
	protected string _disallowedMessage;


	public virtual void Initialize()
	{
		enabled = true;

		_player = GameManager.Instance.Player;
		_worldArea = _player.HostWorldArea;
		_disallowedMessage = null;

		GameManager.Instance.PlayerMoveDisallowed += ShowDisallowedAction;
	}

	/// <summary>
	/// A stage that switches itself off hands over to the next one; taking the whole tutorial down
	/// deactivates the object first, so no next stage starts then.
	/// </summary>
	protected virtual void OnDisable(){
		GameManager.Instance.PlayerMoveDisallowed -= ShowDisallowedAction;
		GameManager.Instance.ForcedPlayerTarget = null;

		if(gameObject.activeInHierarchy && _nextSequence != null){
			_nextSequence.Initialize();
		}
	}

	/// <summary>
	/// A null message means the current step blocks nothing worth explaining.
	/// </summary>
	protected void ShowDisallowedAction(){
		if(!string.IsNullOrEmpty(_disallowedMessage)){
			GameManager.Instance.Toaster.Show(ScriptLocalization.Get("TUTORIAL"), _disallowedMessage, MessageBox.GetIcon(IconType.MessageBasic), string.Empty, false);
		}
	}

	protected void EndTutorial(){
		(GameManager.Instance.World as TutorialWorld).EndTutorial();
	}
}
